/*
 * On Start, fetches the log list through a synchronous broadcast and draws it. Each log whose type
 * is selected goes into a Text row spawned under content, and rows are created lazily and reused
 * on every redraw. Each new-log event appends to the list and redraws. ClearLogs broadcasts a
 * clear, empties the list and blanks the rows while keeping them. EnterCommand checks the typed
 * text, and "cp" copies all messages to the clipboard.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Assets.Scripts.Utils.Collections;
using Assets.Scripts.Utils.Enums;
using JetBrains.Annotations;
using Newtonsoft.Json.Utilities;
using UnityEngine;
using UnityEngine.UI;
using Math = System.Math;

namespace Assets.Scripts.Utils.Diagnostics.Console
{
	public class ConsoleView : MonoBehaviour
	{
		private const string PARAM_COPY_LOGS_TO_CLIPBOARD = "cp";
		/// <summary>
		/// Longest message prefix shown in a row; for example, a 1500-character message shows only
		/// its first 1000 characters.
		/// </summary>
		private const int MESSAGE_LEN = 1000;

		[NotNull] public GameObject content;
		[NotNull] public Text logTextPrefab;
		[NotNull] public InputField inputField;
		public int maxLogsCountVisible;
		
		private List<ConsoleLog> logs;
		private readonly List<Text> logsView = new List<Text>();
		private readonly List<LogType> selectedLogType = new List<LogType>
		{
			LogType.Error,
			LogType.Assert,
			LogType.Warning,
			LogType.Log,
			LogType.Exception,
		};

		private void OnEnable()
		{
			EventManager.Subscribe<EvConsoleLogAdded>(OnConsoleLogAdded);
		}

		private void OnDisable()
		{
			EventManager.Unsubscribe<EvConsoleLogAdded>(OnConsoleLogAdded);
		}
		
		private void Start()
		{
			logs = EventManager.SyncBroadcast<SyncConsoleLogs>(new SyncConsoleLogs()).logs;
			UpdateView();
		}

		public void ClearLogs()
		{
			// The broadcast empties the list held by the capturing component, and the local Clear
			// covers the case where this list is a separate object.
			EventManager.Broadcast<EvClearConsoleLogs>(default(EvClearConsoleLogs));
			logs.Clear();
			foreach (Text logText in logsView)
			{
				logText.text = string.Empty;
			} 
			UpdateView();
		}

		[EnumAction(typeof(LogType))]
		public void SetLogType(int logType)
		{
			if (this.selectedLogType.Contains((LogType) logType))
			{
				this.selectedLogType.Remove((LogType) logType);
			}
			else
			{
				this.selectedLogType.AddDistinct((LogType) logType);
			}
			UpdateView();
		}

		public void EnterCommand()
		{
			var text = inputField.text;
			// Any text other than the copy command is ignored, but the field is still cleared
			// afterwards.
			switch (text)
			{
				case PARAM_COPY_LOGS_TO_CLIPBOARD:
					var logsMesssageAccum = new StringBuilder();
					foreach (var log in logs)
					{
						// Messages are joined with no separator and include every log, whether its
						// type is selected or not.
						logsMesssageAccum.Append(log.message);
					}

					GUIUtility.systemCopyBuffer = logsMesssageAccum.ToString();
					break;				
			}
			inputField.text = string.Empty;
		}

		private void OnConsoleLogAdded(EvConsoleLogAdded ev)
		{
			logs.Add(ev.log);
			UpdateView();
		}

		private void UpdateView()
		{
			int row = 0;
			for (int index = 0; index < logs.Count; index++)
			{
				ConsoleLog log = logs[index];
				if (selectedLogType.Contains(log.type))
				{
					// A new row is spawned only when this row has none yet. The
					// worldPositionStays argument of false makes the row take the content layout
					// instead of keeping its world position.
					if (logsView.Count <= row)
					{
						Text logText = Instantiate(logTextPrefab);
						logText.transform.SetParent(content.transform, false);
						logsView.Add(logText);
					}
					logsView[row++].text = log.message.Substring(0, Math.Min(MESSAGE_LEN,log.message.Length));
				}
			}
			// Rows left over from logs whose type is no longer selected are blanked.
			for (; row < logsView.Count; row++)
			{
				logsView[row].text = string.Empty;
			}
		}
	}
}
