/*
 * Presentation styles for a dialog; no member has value 1, so Normal (0) is followed by 2.
 */
namespace Assets.Scripts.Story.Dialogs
{
    public enum DialogType
    {
        Normal = 0,

        /// <summary>
        /// narrative in the bottom of screen
        /// </summary>
        NarrativeBottom = 2,
        CutScene = 3,
        NarrativeAdvanced= 4,
    }

}
