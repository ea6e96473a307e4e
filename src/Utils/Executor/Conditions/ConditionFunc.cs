/*
 * Wraps a boolean callback as a condition that is evaluated again on every read; invert true
 * negates the result.
 */
using System;

namespace Assets.Scripts.Utils.Executor.Conditions
{
	public class ConditionFunc : ICondition
	{
		private readonly Func<Boolean> checker;
		private readonly bool invert;

		public ConditionFunc(Func<Boolean> checker, bool invert = false)
		{
			this.checker = checker;
			this.invert = invert;
		}

		public Boolean Completed
		{
			get { return invert != checker.Invoke(); }
		}
	}
}
