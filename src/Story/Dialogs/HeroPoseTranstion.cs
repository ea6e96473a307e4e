/*
 * One transition out of a pose: the target pose, a maximum wait and the Spine animation to play.
 */
using System;
using Spine.Unity;

namespace Assets.Scripts.Story.Dialogs
{
    [Serializable]
    public struct HeroPoseTranstion
    {
        public int to;//pose point

        public float delayInSec;//max delay after first pose animation end

        [SpineAnimation]
        public string anim;//transition animation
    }
}
