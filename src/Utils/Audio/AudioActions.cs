/*
 * Turns calls that take no argument or an int into EventManager audio broadcasts; EnumAction ties
 * PlaySound's int to the Sound enum.
 */
using UnityEngine;
using Assets.Scripts.Utils.Audio;
using Assets.Scripts.Utils.Enums;

namespace Assets.Scripts.Utils.Audio
{
    public class AudioActions : MonoBehaviour
    {
        public void ToggleMusic()
        {
            EventManager.Broadcast(new EvToggleMusic());
        }

        public void ToggleSound()
        {
            EventManager.Broadcast(new EvToggleSound());
        }

        [EnumAction(typeof (Sound))]
        public void PlaySound(int id)
        {
            // The int is cast to Sound without a range check.
            EventManager.Broadcast(new EvPlaySound((Sound) id));
        }
    }
}
