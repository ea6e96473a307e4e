/*
 * Component holding an inspector-assigned array of Level entries.
 */
using Assets.Scripts.Gameplay.Core.Field;
using UnityEngine;

namespace Assets.Scripts.Story
{
    public class LevelsCollection : MonoBehaviour
    {
        public Level[] levels;
    }
}
