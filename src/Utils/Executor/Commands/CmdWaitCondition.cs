/*
 * Waits for a gameplay condition and completes once that condition reports done. The condition is
 * either built from an expression and condition descriptions, or passed in ready-made and
 * initialised in Execute. Either way it calls back into the same completion check, which marks
 * Completed and notifies the executor.
 */
using Assets.Scripts.Gameplay.ActivationPrerequisites;
using Assets.Scripts.Gameplay.ActivationPrerequisites.Conditions;
using UnityEngine;

namespace Assets.Scripts.Utils.Executor.Commands
{
	public class CmdWaitCondition : ICommand
	{
		public bool Completed { get; set; }
		
		private readonly string expression;
		private readonly ConditionDesc[] conditions;
		
		private ConditionBase conditionOrNull;
		private Executor executorOrNull;
		
		public CmdWaitCondition(string expression, ConditionDesc[] conditions)
		{
			this.expression = expression;
			this.conditions = conditions;
		}
		
		public CmdWaitCondition(ConditionBase condition)
		{
			conditionOrNull = condition;
		}
		
		public void Execute(Executor executor)
		{
			executorOrNull = executor;
			
			if (conditionOrNull == null)
			{
				conditionOrNull = ConditionController.CreateExpression(expression, conditions, ValidateCompleteon);
			}
			else
			{
				conditionOrNull.Init(ValidateCompleteon);
			}
			
			// Checked immediately in case the condition already holds when it is created.
			ValidateCompleteon();
		}
		
		private void ValidateCompleteon()
		{
			// A null condition counts as met, and nothing in this class resets Completed once it
			// is set.
			if (conditionOrNull == null || conditionOrNull.Completed)
			{
				Completed = true;
				if (executorOrNull != null)
				{
					executorOrNull.ValidateCompletion();
				}
			}
		}
		
		public void Dispose()
		{
			if (conditionOrNull != null)
			{
				conditionOrNull.Dispose();
				conditionOrNull = null;
			}
		}
	}
}
