/*
 * Marks a tail sprite with its corner so PinView can show only the one that matches.
 */
using UnityEngine;

namespace Assets.Scripts.Gameplay.Location.Pin
{
    public class PinTail : MonoBehaviour
    {
        public TailType type;
    }
}
