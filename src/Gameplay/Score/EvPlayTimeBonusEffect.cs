/*
 * Event payload for a time bonus effect, carrying the current bonus, a time to complete and an
 * optional completion callback that defaults to null.
 */
using UnityEngine.Events;

namespace Assets.Scripts.Gameplay.Score
{
  public struct EvPlayTimeBonusEffect
  {
    public readonly int curTimeBonus;
    public readonly UnityAction callbackOnCompleteOrNull;
    public readonly int timeToComplete;

    public EvPlayTimeBonusEffect(int curTimeBonus, int timeToComplete, UnityAction callbackOnCompleteOrNull = null)
    {
      this.curTimeBonus = curTimeBonus;
      this.timeToComplete = timeToComplete;
      this.callbackOnCompleteOrNull = callbackOnCompleteOrNull;
    }
  }
}
