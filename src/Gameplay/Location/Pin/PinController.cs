using Assets.Scripts.Gameplay.Executor.CommandsBarrier;
using Assets.Scripts.Gameplay.Executor.Commands;
using Assets.Scripts.Gameplay.LevelDefinition.LevelResults;
using Assets.Scripts.Gameplay.Location.Pin.Commands;
using Assets.Scripts.Gameplay.Progress;
using Assets.Scripts.Gameplay.Unlocks;
using Assets.Scripts.Gameplay.UserProfile;
using Assets.Scripts.UI.Windows.MapWindow;
using Assets.Scripts.UI.Windows.SkinUnlockWindow;
using Assets.Scripts.Utils;
using Assets.Scripts.Utils.Executor;
using Assets.Scripts.Utils.Executor.Commands;
using Assets.Scripts.Utils.Executor.Conditions;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Scripts.Gameplay.Location.Pin
{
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

    public bool Completed => EventManager.SyncBroadcast(new SyncPin(index)).state == state;
  }
}
