/*
 * Event payload that carries one newly captured console log to listeners.
 */
using UnityEngine;

namespace Assets.Scripts.Utils.Diagnostics.Console
{
	public struct EvConsoleLogAdded
	{
		public readonly ConsoleLog log;

		public EvConsoleLogAdded(ConsoleLog log)
		{
			this.log = log;
		}
	}
}
