/*
 * Builds a tree of condition objects from a boolean expression over tagged condition descriptions.
 * It reports the tree's result through a UnityEvent whenever any condition in the tree signals a
 * change. The expression is converted to reverse Polish notation. Each tag token becomes a leaf
 * made by CreateCondition, and each &, | or ! token wraps popped entries in a ConditionContainer.
 * The component builds the tree once in UpdateState and evaluates it in BecomeActive. Start runs
 * both itself when the game controller already reports initialization, and OnDestroy disposes the
 * tree so the leaves drop their event subscriptions.
 */
using Assets.Scripts.Gameplay.ActivationPrerequisites.Conditions;
using Assets.Scripts.Gameplay.Core;
using Assets.Scripts.Gameplay.Core.Mechanics;
using Assets.Scripts.Gameplay.Location.Pin;
using Assets.Scripts.Gameplay.Score;
using Assets.Scripts.Gameplay.Tutorial;
using Assets.Scripts.Gameplay.UserProfile;
using Assets.Scripts.UI;
using Assets.Scripts.UI.Windows;
using Assets.Scripts.UI.Windows.MysteryBox;
using Assets.Scripts.Utils;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace Assets.Scripts.Gameplay.ActivationPrerequisites
{
    /// <summary>
    /// Query object for a synchronous broadcast. Start reads initialized from it after EventManager
    /// returns it.
    /// </summary>
    public class SyncGameControllerInitialized
    {
        public bool initialized;
    }

    
    /// <summary>
    /// Describes one tagged leaf condition for an expression. conditionTag is the token matched in
    /// the expression, and type decides which of the remaining fields CreateCondition reads. For
    /// example, level and story conditions use id, while anchor and tile conditions use anchorsId.
    /// </summary>
    [Serializable]
    public class ConditionDesc
    {
        /// <summary>
        /// Defaults to A, so a single untouched description matches the controller's default
        /// expression A.
        /// </summary>
        public string conditionTag = "A";

        public ConditionType type;
        public ElementId      id;

        public int index;
        public int storyObjectIndex;
        public int storyObjectStep;


        public WindowID windowId;

        public TutorialAnchorId[] anchorsId;

        public EventTriggerId eventId;

        public UIVisibilityGroup uiID;
        public ConsumableType    consumableType;
        public CheatId           cheatId;
    }

    public class ConditionController : InitializedByEvent<EvGameControllerInitialized>
    {
        /// <summary>
        /// A and B and (C or !D)
        /// </summary>
        public string expression = "A";

        /// <summary>
        /// Searched by tag while parsing. If tags are duplicated, Array.Find returns the first
        /// match.
        /// </summary>
        public ConditionDesc[] conditions;

        /// <summary>
        /// Invoked with the tree's Completed value on every change signal and once on activation.
        /// It is never invoked while the tree is null.
        /// </summary>
        public UnityEventBool onChanged;

        /// <summary>
        /// Root of the built tree. It stays null before UpdateState runs, and also when the
        /// expression is empty or yields no conditions.
        /// </summary>
        ConditionBase conditionOrNull;

        /// <summary>
        /// Returns null for a null or empty expression. Tag tokens push leaves, &amp; and | pop two
        /// entries, and ! pops one. For the tokens A B ! &amp;, A and B are pushed, ! wraps B in a
        /// Not node, and &amp; pops that node and A into an And node that becomes the root.
        /// </summary>
        public static ConditionBase CreateExpression(string expression, ConditionDesc[] conditions, UnityAction callback)
        {
            if (string.IsNullOrEmpty(expression))
            {
                return null;
            }

            Stack<ConditionBase> stack = new Stack<ConditionBase>();

            string[] tokens = ExpressionParsingUtils.InfixToReversePolishNotation(expression).Split(' ');

            foreach (string token in tokens)
            {
                switch (token)
                {
                    case "&":
                        {
                            // The right operand is popped first and stored first. This does not
                            // affect And or Or results, because both operations check all
                            // children.
                            var rhs = stack.Pop();
                            var lhs = stack.Pop();
                            stack.Push(new ConditionContainer
                            (
                                new[]
                                {
                                    rhs, lhs
                                },
                                ConditionOperation.And)
                            );
                        }
                        break;
                    case "|":
                        {
                            var rhs = stack.Pop();
                            var lhs = stack.Pop();
                            stack.Push(new ConditionContainer
                            (
                                new[]
                                {
                                    rhs, lhs
                                },
                                ConditionOperation.Or)
                            );
                        }
                        break;
                    case "!":
                        {
                            // Not takes one operand; its container reports true while that child
                            // is not completed.
                            var target = stack.Pop();
                            stack.Push(new ConditionContainer
                            (
                                new[]
                                {
                                    target
                                },
                                ConditionOperation.Not)
                            );
                        }
                        break;
                    default:
                        {

                            // For a tag with no description, a warning is logged and nothing is
                            // pushed, so the operators that follow see one fewer operand.
                            var desc = Array.Find(conditions, x => x.conditionTag == token);
                            if (desc != null)
                            {
                                stack.Push(CreateCondition(desc));
                            }
                            else
                            {
                                Debug.LogWarningFormat("Description for tag {0} not found", token);
                            }
                        }
                        break;
                }
            }

            // Only the top entry becomes the root and receives the callback. Any entries below it
            // are not returned.
            if (stack.Count > 0)
            {
                ConditionBase condition = stack.Pop();
                // Only the root needs Init here. Each container constructor already hooked its
                // children, so a change in any leaf climbs up to this callback.
                condition.Init(callback);
                return condition;
            }

            return null;
        }

        /// <summary>
        /// Chooses a leaf class from desc.type and passes only the fields that type uses. An
        /// unknown type, or an EventTrigger with a None or unknown event id, logs a warning and
        /// falls back to ConditionEmpty, which is always completed.
        /// </summary>
        public static ConditionBase CreateCondition(ConditionDesc desc)
        {
            switch(desc.type)
            {
                case ConditionType.LastUnlockedLevel:
                    return new ConditionLastUnlockedLevel(desc.id);
                case ConditionType.LevelCompleted:
                    return new ConditionLevelCompleted(desc.id);
                case ConditionType.StoryPointActive:
                    return new ConditionStoryPointActive(desc.id);
                case ConditionType.StoryPointCompleted:
                    return new ConditionStoryPointCompleted(desc.id);
                case ConditionType.StoryObjectStepActive:
                    return new ConditionStoryObjectStepActive(desc.id, desc.storyObjectIndex, desc.storyObjectStep);
                case ConditionType.StoryObjectStepActivated:
                    return new ConditionStoryObjectStepActivated(desc.id, desc.storyObjectIndex, desc.storyObjectStep);
                case ConditionType.WindowOpened:
                    return new ConditionWindowOpened(desc.windowId);
                case ConditionType.EventTrigger:
                    switch(desc.eventId)
                    {
                        case EventTriggerId.TileMatchingStarted:
                            return new ConditionEventTriggered<EvTileMatchingStarted>();
                        case EventTriggerId.TilesMatched:
                            return new ConditionEventTriggered<EvTilesMatched>();
                        case EventTriggerId.PinTouch:
                            return new ConditionEventTriggered<EvPinTouched>();
                        case EventTriggerId.ScreenTap:
                            return new ConditionEventTriggered<EvScreenTap>();
                        case EventTriggerId.ScreenOrAnchorTap:
                            // An Or container of two event leaves, so either a screen tap or a
                            // tutorial anchor tap completes it.
                            return new ConditionContainer(
                                new ConditionBase[]
                                {
                                    new ConditionEventTriggered<EvScreenTap>(),
                                    new ConditionEventTriggered<EvTutorialAnchorTap>()
                                },
                                ConditionOperation.Or
                                );
                        case EventTriggerId.MysteryBoxOpened:
                            return new ConditionEventTriggered<EvMysteryBoxOpened>();
                        case EventTriggerId.ComboIncreased:
                            return new ConditionEventTriggered<EvComboIncreased>();
                        // None and unknown ids break out of the inner switch and reach the
                        // ConditionEmpty return below.
                        case EventTriggerId.None:
                            Debug.LogWarning("Event id couldn't be None");
                            break;
                        default:
                            Debug.LogWarningFormat("Event id not found {0}", desc.eventId);
                            break;
                    }
                    return new ConditionEmpty();
                case ConditionType.ConsumableSpent:
                    return new ConditionConsumableSpent(desc.consumableType);
                case ConditionType.AnchorsAvailable:
                    return new ConditionAnchorsAppeared(desc.anchorsId);
                case ConditionType.AnchorTap:
                    return new ConditionAnchorTap(desc.anchorsId);
                case ConditionType.UIVisibile:
                    return new ConditionUIAppeared(desc.uiID);
                case ConditionType.CurrentLevel:
                    return new ConditionCurrentLevel(desc.id);
                case ConditionType.TileOpened:
                    return new ConditionTileOpened(desc.anchorsId);
                case ConditionType.TileTopBlocked:
                    return new ConditionTileTopBlocked(desc.anchorsId);
                case ConditionType.CheatEnabled:
                    return new ConditionCheatEnabled(desc.cheatId);
                case ConditionType.HasOpenedMysteryBox:
                    return new ConditionHasOpenedMysteryBox();
                case ConditionType.TutorialStepCompleted:
                    return new ConditionTutorialStepCompleted(desc.index);
                case ConditionType.PowerUpCooldownComplete:
                    return new ConditionPowerupCooldownComplete(desc.consumableType);
                default:
                    Debug.LogWarningFormat("Unknown condition type {0}", desc.type);
                    return new ConditionEmpty();
            }
        }

        /// <summary>
        /// Covers a component created after the game controller finished initializing, when the
        /// sync query already reports true. The Initialized check skips this once initialization
        /// has happened.
        /// </summary>
        private void Start()
        {
            if(!Initialized && EventManager.SyncBroadcast(new SyncGameControllerInitialized()).initialized)
            {
                UpdateState();
                BecomeActive();
            }
        }

        /// <summary>
        /// Disposing the root disposes the whole tree and unsubscribes every leaf from
        /// EventManager. Clearing the field makes a later ValidateState call do nothing.
        /// </summary>
        private void OnDestroy()
        {
            if (conditionOrNull != null)
            {
                conditionOrNull.Dispose();
                conditionOrNull = null;
            }
        }

        /// <summary>
        /// The tree is built only once; later calls keep the existing tree and its subscriptions.
        /// </summary>
        protected override void UpdateState()
        {
            if (conditionOrNull == null)
            {
                // ValidateState is passed as the callback, so every change signal in the tree
                // invokes onChanged again.
                conditionOrNull = CreateExpression(expression, conditions, ValidateState);
            }
        }

        protected override void BecomeActive()
        {
            ValidateState();
        }

        /// <summary>
        /// Nothing is torn down here. The tree stays subscribed and can keep invoking onChanged
        /// until OnDestroy.
        /// </summary>
        protected override void BecomeInactive()
        {
        }

        private void ValidateState()
        {
            if (conditionOrNull != null)
            {
                // Completed is recomputed from the tree on each call, so the value sent reflects
                // every leaf at that moment.
                onChanged.Invoke(conditionOrNull.Completed);
            }
        }
    }
}
