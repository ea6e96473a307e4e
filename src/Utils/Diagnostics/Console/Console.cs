/*
 * Collects every engine log message into a list through the registered log callback, and registers
 * it only while the component is enabled. The list is emptied when a clear event arrives, and it
 * is handed out when a sync request arrives.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Utils.Diagnostics.Console
{
	public class Console : MonoBehaviour
	{
		private readonly List<ConsoleLog> logs = new List<ConsoleLog>();

		private void Awake()
		{
			Destroy(this);
		}
		
		private void OnEnable()
		{
			Application.RegisterLogCallback(HandleLog);
			EventManager.Subscribe<EvClearConsoleLogs>(OnClearConsoleLogs);
			EventManager.Subscribe<SyncConsoleLogs>(OnSyncConsoleLogs);
		}

		private void OnDisable()
		{
			// Passing null removes the callback that was registered in OnEnable.
			Application.RegisterLogCallback(null);
			EventManager.Unsubscribe<EvClearConsoleLogs>(OnClearConsoleLogs);
			EventManager.Unsubscribe<SyncConsoleLogs>(OnSyncConsoleLogs);
		}

		private void OnClearConsoleLogs(EvClearConsoleLogs ev)
		{
			logs.Clear();
		}

		private void OnSyncConsoleLogs(SyncConsoleLogs ev)
		{
			// Hands over the list instance itself, not a copy, so later additions and clears here
			// are seen through the caller's reference.
			ev.logs = logs;
		}

		private void HandleLog(string message, string stackTrace, LogType type)
		{
			logs.Add(new ConsoleLog() { message = message, stackTrace = stackTrace, type = type });
		}
	}
}
