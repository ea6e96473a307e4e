/*
 * Named poses a hero can hold; None is 0.
 */
namespace Assets.Scripts.Story.Dialogs
{
    public enum HeroPoseId
    {
        None = 0,

        Idle1,
        Idle2,

		TalkOnPhone,
		StandWithEnvelope,
    }
}
