/*
 * Request object for a synchronous broadcast; the handler fills logs and the caller reads them
 * back.
 */
using System.Collections.Generic;

namespace Assets.Scripts.Utils.Diagnostics.Console
{
	public class SyncConsoleLogs
	{
		public List<ConsoleLog> logs = new List<ConsoleLog>();
	}
}
