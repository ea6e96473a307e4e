/*
 * Regenerates lives over real time up to the configured maximum. On activation it credits lives
 * for the time since a saved timestamp. While the count is below the maximum it keeps one Timer
 * running; each completion credits lives and restarts the cycle, and reaching the maximum disposes
 * the timer. Progress is published as EvLifeTimerStarted and EvLifeTimerChanged events.
 */
using System;
using Assets.Scripts.Gameplay.Core;
using Assets.Scripts.Gameplay.UserProfile;
using Assets.Scripts.Localization;
using Assets.Scripts.Utils;
using Assets.Scripts.Utils.Timers;

namespace Assets.Scripts.Gameplay.LifeSystem
{
  public class LifeSystem : InitializedByEvent<EvInitLifeSystem>
  {
    /// <summary>
    /// Cached life count; while a timer runs, only consumable changes and lives added here update
    /// it.
    /// </summary>
    private int currentLivesCount;
    private Timer timer;

    protected override void BecomeActive()
    {
      var result = EventManager.SyncBroadcast(new SyncLifeTimer());
      // Time since the saved timestamp, or 0 when none was saved; the difference is capped at
      // int.MaxValue before the int cast.
      var elapsedTime = result.savedTime != 0 ? (int)Math.Min(GlobalTimer.GetCurentTime(TimerType.RealLogic) - result.savedTime, int.MaxValue) : 0;

      ValidateLifesForTime(elapsedTime);

      EventManager.Subscribe<EvConsumableChanged>(OnConsumableChanged);
      EventManager.Subscribe<EvDelayedTransactionAdded>(OnDelayedTransactionAdded);
    }

    protected override void BecomeInactive()
    {
      EventManager.Unsubscribe<EvConsumableChanged>(OnConsumableChanged);
      EventManager.Unsubscribe<EvDelayedTransactionAdded>(OnDelayedTransactionAdded);
    }

    protected override void UpdateState()
    {
      // Refreshes the cached count only while no timer is running.
      if (timer == null)
      {
        currentLivesCount = EventManager.SyncBroadcast(new SyncConsumable(ConsumableType.Life)).count;
      }
    }

    private void OnConsumableChanged(EvConsumableChanged ev)
    {
      currentLivesCount = EventManager.SyncBroadcast(new SyncConsumable(ConsumableType.Life)).count;

      // Passing 0 means a timer started here begins a full period, and a count at or above the
      // maximum stops a running timer.
      ValidateTimer(0);
    }

    private void OnDelayedTransactionAdded(EvDelayedTransactionAdded ev)
    {
      if (ev.type == ConsumableType.Life && currentLivesCount >= GameplaySettings.Instance.sharedConfig.maxLivesCount)
      {
        // At the maximum no timer runs, so this reports a start value of minus one full period in
        // milliseconds.
        EventManager.Broadcast(new EvLifeTimerStarted(-GameplaySettings.Instance.sharedConfig.lifeGenerationPeriodInSeconds * 1000));
      }
    }

    private void ValidateLifesForTime(int elapsedTime)
    {
      var lifeTimeIntervals = elapsedTime / (GameplaySettings.Instance.sharedConfig.lifeGenerationPeriodInSeconds * 1000);
      // Whole periods, capped at the lives still missing and kept within 0..max, so a count
      // already above the maximum adds nothing. With a 300 s period, 750000 ms gives 2 periods: at
      // 1 of 5 lives both are added and the 150000 ms remainder seeds the next timer; at 4 of 5
      // only 1 is added and no timer starts.
      var newLifeCount = (MathUtils.Clamp(Math.Min(lifeTimeIntervals, GameplaySettings.Instance.sharedConfig.maxLivesCount - currentLivesCount), 0, GameplaySettings.Instance.sharedConfig.maxLivesCount));

      if (newLifeCount > 0)
      {
        EventManager.Broadcast(new EvAddConsumable(ConsumableType.Life, newLifeCount, false, PlayerDataUpdateReason.EventReward, PlayerDataUpdateLocation.LifeTimer));
        currentLivesCount = EventManager.SyncBroadcast(new SyncConsumable(ConsumableType.Life)).count;
      }

      ValidateTimer(elapsedTime % (GameplaySettings.Instance.sharedConfig.lifeGenerationPeriodInSeconds * 1000));
    }

    private void ValidateTimer(int elapsedTime)
    {
      if (timer == null)
      {
        if (currentLivesCount < GameplaySettings.Instance.sharedConfig.maxLivesCount)
        {
          // The elapsed offset shortens the first period, so the timer completes after period
          // minus elapsedTime.
          timer = new Timer(TimerType.RealLogic, GameplaySettings.Instance.sharedConfig.lifeGenerationPeriodInSeconds * 1000, elapsedTime, OnComplete, OnUpdate);

          EventManager.Broadcast(new EvLifeTimerStarted(elapsedTime));
          EventManager.Broadcast(new EvLifeTimerChanged(GameplaySettings.Instance.sharedConfig.lifeGenerationPeriodInSeconds * 1000 - elapsedTime));
        }
      }
      else
      {
        if (currentLivesCount >= GameplaySettings.Instance.sharedConfig.maxLivesCount)
        {
          timer.Dispose();
          timer = null;

          EventManager.Broadcast(new EvLifeTimerStarted(0));
          EventManager.Broadcast(new EvLifeTimerChanged(0));
        }
      }
    }

    private void OnComplete()
    {
      // Read before clearing the field, because ValidateTimer only creates a new timer when it is
      // null; this time is credited and its remainder starts the next period.
      var elapsedTime = timer.ElapsedTime;

      timer = null;

      ValidateLifesForTime(elapsedTime);
    }

    private void OnUpdate()
    {
      EventManager.Broadcast(new EvLifeTimerChanged(timer.EstimatedTime));
    }
  }
}
