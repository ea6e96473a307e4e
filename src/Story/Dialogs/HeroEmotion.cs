/*
 * Emotion ids for dialog heroes, matched to Spine attachments.
 */
namespace Assets.Scripts.Story.Dialogs
{
    public enum HeroEmotion
    {
        Neutral1 = 0,
        Neutral2,
        Happy1,
        Sad1,
        Angry1,
        Bitchy,
        Fear,
        /// <summary>
        /// None sits at 7 in the middle of the list, not at 0, so the default value is Neutral1.
        /// </summary>
        None,
        Drunk,
        Jealous,
        Smirking,
        Resentful,
        Lying,
        FakeSmile,
        Angry2,
        Sad2,
        Happy2,
        Drunk2,
    }
}
