/*
 * Tutorial event and query types. SyncTutorialCompleted defaults to true, so a query that nobody
 * answers reports completion.
 */
using UnityEngine;

namespace Assets.Scripts.Gameplay.Tutorial
{
  public struct EvTutorialPromoted
  {
    public int currentStep;
    public bool tutorialCompleted;

    public EvTutorialPromoted(int currentStep, bool tutorialCompleted)
    {
      this.currentStep = currentStep;
      this.tutorialCompleted = tutorialCompleted;
    }
  }

  public class SyncTutorialCompleted
  {
    public bool tutorialCompleted = true;
  }

  public struct EvStartTutorial
  {
  }

  public struct EvScreenTap
  {
  }
}
