/*
 * Tracks per-feature unlock conditions and reports newly unlocked features. After initialization,
 * ContentUnlockController builds one condition per configured feature. Whenever a condition or the
 * cheat state changes, it marks features complete, broadcasts EvFeatureUnlocked once for each, and
 * queues those that want an unlock window. CmdShowUnlockedFeatures drains that queue through
 * SyncUnlockedFeatures and shows one window per type on its own executor before completing.
 * SyncFeatureIsLocked lets other code ask whether a feature type is still locked.
 */
using System.Collections.Generic;
using Assets.Scripts.Gameplay.ActivationPrerequisites;
using Assets.Scripts.Gameplay.ActivationPrerequisites.Conditions;
using Assets.Scripts.Gameplay.Core;
using Assets.Scripts.Gameplay.UserProfile;
using Assets.Scripts.UI.Windows;
using Assets.Scripts.UI.Windows.FeatureUnlocked;
using Assets.Scripts.Utils;
using Assets.Scripts.Utils.Enums;
using Assets.Scripts.Utils.Executor;
using Assets.Scripts.Utils.Executor.Commands;
using UnityEngine.Events;

namespace Assets.Scripts.Gameplay
{
    public class SyncFeatureIsLocked
    {
        public readonly ConsumableType type;
        /// <summary>
        /// Left false when no configured feature has the requested type.
        /// </summary>
        public bool locked;

        public SyncFeatureIsLocked(ConsumableType type)
        {
            this.type = type;
        }
    }

    public struct EvFeatureUnlocked
    {
        public readonly ConsumableType type;

        public EvFeatureUnlocked(ConsumableType type)
        {
            this.type = type;
        }
    }

    public class SyncUnlockedFeatures
    {
        public ConsumableType[] unlockedTypesOrNull;
    }

    public class CmdShowUnlockedFeatures : ICommand
    {
        readonly Executor ownExecutor = new Executor("CmdShowUnlockedFeatures");

        public void Execute(Executor executor)
        {
            var unlockedTypesOrNull = EventManager.SyncBroadcast(new SyncUnlockedFeatures()).unlockedTypesOrNull;
            if(unlockedTypesOrNull != null)
            {
                foreach(var type in unlockedTypesOrNull)
                {
                    ownExecutor.AddCommand(new CmdShowWindow<FeatureUnlockedWindow, ConsumableType>(WindowID.FeatureUnlocked, type));
                }
            }
            // Queued after the windows so Completed is set before the outer executor is asked to
            // check completion.
            ownExecutor.AddCommand(new CmdInvokeUnityAction(MarkComplete));
            ownExecutor.AddCommand(new CmdInvokeUnityAction(executor.ValidateCompletion));
        }

        public bool Completed { get; private set; }
        public void Dispose() { ownExecutor.Dispose(); }

        void MarkComplete()
        {
            Completed = true;
        }
    }

    public class ContentUnlockController : InitializedByEvent<EvGameControllerInitialized>
    {
        public UnlockConfig[] features;

        /// <summary>
        /// Parallel to features and conditions by index; a feature marked complete stays complete
        /// until UpdateState rebuilds the arrays.
        /// </summary>
        bool[] completed;
        /// <summary>
        /// Starts empty so DisposeConditions works before UpdateState has run.
        /// </summary>
        ConditionBase[] conditions = new ConditionBase[0];

        readonly List<ConsumableType> unlockedConsumables = new List<ConsumableType>();

        protected override void BecomeActive()
        {
            EventManager.Subscribe<SyncUnlockedFeatures>(OnSyncUnlockedFeatures);
            EventManager.Subscribe<SyncFeatureIsLocked>(OnSyncFeatureIsLocked);
            EventManager.Subscribe<EvCheatsChanged>(OnCheatChanged);
        }

        protected override void BecomeInactive()
        {
            EventManager.Unsubscribe<SyncUnlockedFeatures>(OnSyncUnlockedFeatures);
            EventManager.Unsubscribe<SyncFeatureIsLocked>(OnSyncFeatureIsLocked);
            EventManager.Unsubscribe<EvCheatsChanged>(OnCheatChanged);
        }

        void OnCheatChanged(EvCheatsChanged ev)
        {
            OnConditionChanged();
        }

        void OnDestroy()
        {
            DisposeConditions();
        }

        void DisposeConditions()
        {
            foreach (var condition in conditions)
                condition.Dispose();

            System.Array.Clear(conditions, 0, conditions.Length);
        }

        protected override void UpdateState()
        {
            System.Array.Resize(ref completed, features.Length);
            System.Array.Resize(ref conditions, features.Length);

            for(int i = 0; i < features.Length; ++i)
            {
                var feature = features[i];
                conditions[i] = ConditionController.CreateCondition(feature.condition);
                // Seeded from the condition's current state, so a feature already met at setup
                // neither broadcasts nor queues a window.
                completed[i] = conditions[i].Completed;
                // Init hands the condition the callback it uses to report changes.
                conditions[i].Init(OnConditionChanged);
            }
        }

        void OnConditionChanged()
        {
            for(int i = 0; i < features.Length; ++i)
            {
                // With the unlock cheat active, every incomplete feature is completed at once, but
                // none is queued for a window.
                var cheatUnlockFeatures = EventManager.SyncBroadcast(new SyncCheatState(CheatId.CheatUnlockFeatures)).active;
                if(!completed[i])
                {
                    if (conditions[i].Completed || cheatUnlockFeatures)
                    {
                        completed[i] = true;
                        // The Contains check keeps a type queued once even if several features
                        // share it.
                        if (!unlockedConsumables.Contains(features[i].type) && features[i].showUnlockWindow && !cheatUnlockFeatures)
                            unlockedConsumables.Add(features[i].type);

                        EventManager.Broadcast(new EvFeatureUnlocked(features[i].type));
                    }
                }
            }
        }

        void OnSyncUnlockedFeatures(SyncUnlockedFeatures ev)
        {
            // Hands over the queue and empties it, so a later query gets an empty array rather
            // than the same types again.
            ev.unlockedTypesOrNull = unlockedConsumables.ToArray();
            unlockedConsumables.Clear();
        }

        void OnSyncFeatureIsLocked(SyncFeatureIsLocked ev)
        {
            for(int i = 0; i < features.Length; ++i)
            {
                var feature = features[i];
                if (feature.type == ev.type)
                {
                    // Reads the live condition rather than completed[]; when several features
                    // share the type, the last match decides.
                    ev.locked = !conditions[i].Completed && !EventManager.SyncBroadcast(new SyncCheatState(CheatId.CheatUnlockFeatures)).active;
                }
            }
        }
    }
}
