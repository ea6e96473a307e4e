/*
 * Defines the request and update messages for level pins and a condition that checks whether a pin
 * is in a given state. The condition asks the pin's responder on every read.
 */
using Assets.Scripts.Gameplay.UserProfile;
using Assets.Scripts.Utils;
using Assets.Scripts.Utils.Executor;
using Assets.Scripts.Utils.Executor.Commands;
using Assets.Scripts.Utils.Executor.Conditions;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Scripts.Gameplay.Location.Pin
{
  /// <summary>
  /// Request object; a responder fills pin and state for the given level index.
  /// </summary>
  public class SyncPin
  {
    public readonly int levelIndex;
    public Pin pin;
    public PinState state;

    public SyncPin(int levelIndex)
    {
      this.levelIndex = levelIndex;
    }
  }
}

namespace Assets.Scripts.Gameplay.Location.Pin
{
  public struct EvUpdatePin
  {
    public int levelIndex;

    public EvUpdatePin(int levelIndex)
    {
      this.levelIndex = levelIndex;
    }
  }
}

namespace Assets.Scripts.Gameplay.Location.Pin
{
  public class ConditionPinInState : ICondition
  {
    private readonly int index;
    private readonly PinState state;

    public ConditionPinInState(int index, PinState state)
    {
      this.index = index;
      this.state = state;
    }

    /// <summary>
    /// Not cached: each read broadcasts a new request and compares the reported state.
    /// </summary>
    public bool Completed => EventManager.SyncBroadcast(new SyncPin(index)).state == state;
  }
}
