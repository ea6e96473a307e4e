/*
 * Shows the remaining life-timer time as MM:SS text, updating on every EvLifeTimerChanged while
 * enabled.
 */
using System;
using Assets.Scripts.Localization;
using Assets.Scripts.Utils;

namespace Assets.Scripts.Gameplay.LifeSystem
{
  public class LifeTimerDataProvider : TextTemplate
  {
    protected override void OnEnable()
    {
      base.OnEnable();

      EventManager.Subscribe<EvLifeTimerChanged>(OnTimerChanged);
    }

    protected override void OnDisable()
    {
      base.OnDisable();

      EventManager.Unsubscribe<EvLifeTimerChanged>(OnTimerChanged);
    }

    private void OnTimerChanged(EvLifeTimerChanged ev)
    {
      OnTimerChanged(ev.timeLeft);
    }

    private void OnTimerChanged(int timeLeft)
    {
      // Only the Minutes and Seconds components are formatted, so 3723000 ms (1 h 2 min 3 s) shows
      // as "02:03".
      var timeSpan = TimeSpan.FromMilliseconds(timeLeft);

      UpdateValue(string.Format("{0:D2}:{1:D2}", timeSpan.Minutes, timeSpan.Seconds));
    }
  }
}
