/*
 * Event payload carrying the cut scene event id that broadcasters send and listeners compare
 * against.
 */
namespace Assets.Scripts.Story.CutScenes
{
	public struct EvCutSceneEvent
	{
		public readonly CutSceneEvent eventId;

		public EvCutSceneEvent(CutSceneEvent eventId)
		{
			this.eventId = eventId;
		}
	}
}
