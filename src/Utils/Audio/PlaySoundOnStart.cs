/*
 * Broadcasts one EvPlaySound at Start. The fixed id wins unless it is Sound.None; then one entry
 * of randomSound is picked by Random.Range over its length, and an empty array plays
 * nothing.
 */
using UnityEngine;


namespace Assets.Scripts.Utils.Audio
{
    public class PlaySoundOnStart : MonoBehaviour
    {
        public Sound id;
        public Sound[] randomSound;
        
        private void Start()
        {
            if (id != Sound.None)
            {
                EventManager.Broadcast(new EvPlaySound(id));
            }
            else if (randomSound.Length > 0)
            {
                EventManager.Broadcast(new EvPlaySound(randomSound[Random.Range(0, randomSound.Length)]));
            }
        }
    }
}
