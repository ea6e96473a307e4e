/*
 * Event raised when the tutorial anchor with the given id becomes triggered or untriggered.
 */
namespace Assets.Scripts.Gameplay.Tutorial
{
  public struct EvTutorialAnchorChanged
  {
    public readonly TutorialAnchorId id;
    public readonly bool triggered;

    public EvTutorialAnchorChanged(TutorialAnchorId id, bool triggered)
    {
      this.id = id;
      this.triggered = triggered;
    }
  }
}
