/*
 * Editor record for one hero pose: its start animation, idle animations, random idle delay bounds
 * and transitions to other poses.
 */
using System;
using JetBrains.Annotations;
using Spine.Unity;
using UnityEngine;

namespace Assets.Scripts.Story.Dialogs
{
    [Serializable]
    public struct HeroPoseDesc
    {
        public HeroPoseId id;

        /// <summary>
        /// Both delay bounds are limited to 0 to 8 seconds, and only in the Inspector.
        /// </summary>
        [Range(0, 8)]
        public float minDelayInSec;

        [Range(0, 8)]
        public float maxDelayInSec;

        [SpineAnimation]//contains animation name on pose start without transition
        public string staticAnimation;

        [SpineAnimation]
        public string[] idleAnimations;

        public HeroPoseTranstion[] transitions;
    }

}
