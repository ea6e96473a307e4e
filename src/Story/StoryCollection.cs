/*
 * Holds a scene's story points as an array assigned on the component.
 */
using UnityEngine;

namespace Assets.Scripts.Story
{
    public class StoryCollection : MonoBehaviour
    {
        public StoryPoint[] storyPoints;
    }
}
