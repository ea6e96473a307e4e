/*
 * An empty event struct; receivers react to its type only.
 */
namespace Assets.Scripts.Utils.Diagnostics.Console
{
	public struct EvClearConsoleLogs
	{
	}
}
