/*
 * Adds to FieldFeature a single reaction to a successful level completion: it increments a
 * configured integer parameter on the object's Animator.
 */
using System;
using Assets.Scripts.Utils;
using Assets.Scripts.Utils.Timers;
using Assets.Scripts.Utils.Trajectories;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Scripts.Gameplay.Core.Field
{
    /// <summary>
    /// RequireComponent ensures the Animator that Awake caches is present.
    /// </summary>
    [RequireComponent(typeof(Animator))]
    public class FieldFeatureAnimated : FieldFeature
    {
        public string incAnimatorParamererOnComplete;

        private Animator animator;

        [CanBeNull]
        private TrajectoryBase trajectoryOrNull;

        private void Awake()
        {
            animator = GetComponent<Animator>();
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            EventManager.Subscribe<EvCompleteLevel>(OnCompleteLevel);
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            EventManager.Unsubscribe<EvCompleteLevel>(OnCompleteLevel);
        }

        private void OnCompleteLevel(EvCompleteLevel ev)
        {
            // Failed levels and an empty parameter name do nothing. Otherwise the value goes up by
            // one, for example from 2 to 3, and the animator can branch on that value.
            if (!ev.failed && !String.IsNullOrEmpty(incAnimatorParamererOnComplete))
            {
                int currentValue = animator.GetInteger(incAnimatorParamererOnComplete);
                animator.SetInteger(incAnimatorParamererOnComplete, currentValue + 1);
            }
        }
    }
}
