/*
 * Broadcasts a switch to music theme id each time the attached animator state is entered, leaving
 * playback to listeners of EvSwitchMusicTheme.
 */
using Assets.Scripts.Utils;
using Assets.Scripts.Utils.Audio;
using UnityEngine;

namespace Assets.Scripts.AnimationState
{
    public class PlayMusicOnEnter : StateMachineBehaviour
    {
        public MusicTheme id;

        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            EventManager.Broadcast(new EvSwitchMusicTheme(id));
        }
    }
}
