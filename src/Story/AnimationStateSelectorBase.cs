/*
 * Creates one condition per entry in conditionsDesc and gives each one ValidateState as its
 * callback. ValidateState runs on those callbacks and on each location-enable event, and passes
 * the subclass an animation index. The index is that of the last completed condition in list
 * order, or -1 when no condition is completed.
 */
using System.Collections.Generic;
using Assets.Scripts.Gameplay;
using Assets.Scripts.Gameplay.ActivationPrerequisites;
using Assets.Scripts.Gameplay.ActivationPrerequisites.Conditions;
using Assets.Scripts.Gameplay.Location;
using Assets.Scripts.Utils;
using UnityEngine;

namespace Assets.Scripts.Story
{
	public abstract class AnimationStateSelectorBase : InitializedByEvent<EvInitLocationObjects>
	{
		public ConditionDesc[] conditionsDesc = new ConditionDesc[0];
		private readonly List<ConditionBase> conditions = new List<ConditionBase>();

		protected abstract void TriggerAnim(int index);

		protected virtual void Awake()
		{
			foreach (ConditionDesc desc in conditionsDesc)
			{
				// Conditions are added in conditionsDesc order, so index i passed to TriggerAnim
				// matches conditionsDesc[i].
				conditions.Add(ConditionController.CreateCondition(desc));
			}
		}

		protected override void BecomeActive()
		{
			EventManager.Subscribe<EvEnableLocationObjects>(OnEnableLocationObjects);
		}

		protected override void BecomeInactive()
		{
			EventManager.Unsubscribe<EvEnableLocationObjects>(OnEnableLocationObjects);
		}

		private void OnDestroy()
		{
			foreach (ConditionBase condition in conditions)
			{
				condition.Dispose();
			}
			conditions.Clear();
		}

		protected override void UpdateState()
		{
			foreach (ConditionBase condition in conditions)
			{
				condition.Init(ValidateState);
			}
		}

		protected virtual void OnEnableLocationObjects(EvEnableLocationObjects ev)
		{
			ValidateState();
		}

		protected void ValidateState()
		{
			// Scanning from the end lets a later condition win: with conditions 0 and 2 completed,
			// TriggerAnim(2) is called and the loop returns.
			for (int index = conditions.Count - 1; index >= 0; index--)
			{
				if (conditions[index].Completed)
				{
					TriggerAnim(index);
					return;
				}
			}
			TriggerAnim(-1);
		}
	}
}
