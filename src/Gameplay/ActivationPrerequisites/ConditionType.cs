/*
 * Kinds of checks an activation prerequisite can test: progress, story state, UI, input events,
 * tiles, cheats and tutorial steps.
 */
namespace Assets.Scripts.Gameplay.ActivationPrerequisites
{
    /// <summary>
    /// Values follow declaration order from 0, so inserting a member shifts every later one.
    /// </summary>
    public enum ConditionType
    {
        LevelCompleted,
        StoryPointCompleted,
        StoryObjectStepActivated,
        LastUnlockedLevel,
        StoryObjectStepActive,
        StoryPointActive,
        WindowOpened,
        EventTrigger,
        ConsumableSpent,
        AnchorsAvailable,
        UIVisibile,
        CurrentLevel,
        AnchorTap,
        TileOpened,
        TileTopBlocked,
        CheatEnabled,
        HasOpenedMysteryBox,
        TutorialStepCompleted,
        PowerUpCooldownComplete,
    }
}
