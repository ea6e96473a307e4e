/*
 * Event raised when the tutorial mask over an anchor is tapped.
 */
namespace Assets.Scripts.Gameplay.Tutorial
{
  public struct EvTutorialAnchorTap
  {
    public readonly TutorialAnchorId id;

    public EvTutorialAnchorTap(TutorialAnchorId id)
    {
      this.id = id;
    }
  }
}
