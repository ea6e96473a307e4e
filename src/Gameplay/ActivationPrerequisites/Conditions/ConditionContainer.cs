/*
 * Combines child conditions with And, Or or Not and acts as a single condition in the tree. Its
 * constructor gives each child a callback that forwards to its own MarkChanged, so a change in any
 * child climbs to the root. Completed is not stored; it is recomputed from the children on every
 * read. Dispose disposes every child.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using System.Linq;

namespace Assets.Scripts.Gameplay.ActivationPrerequisites.Conditions
{
    public class ConditionContainer : ConditionBase
    {
        private readonly ConditionBase[]  conditions;
        private readonly ConditionOperation operation;

        public ConditionContainer(ConditionBase[] conditions, ConditionOperation operation)
        {
            this.conditions = conditions;
            foreach(ConditionBase condition in conditions)
            {
                // Init overwrites each child's earlier callback, so a child reports only to the
                // last container that hooked it.
                condition.Init(() => ValidateCompletion());
            }
            this.operation = operation;
        }

        public override bool Completed
        {
            get
            {
                return CheckConditions();
            }
        }

        public override void Dispose()
        {
            foreach (ConditionBase condition in conditions)
            {
                condition.Dispose();
            }

            // Clearing sets the slots to null, so Completed must not be read after Dispose.
            Array.Clear(conditions, 0, conditions.Length);
            base.Dispose();
        }

        public void ValidateCompletion()
        {
            MarkChanged();
        }

        private bool CheckConditions()
        {
            bool result = false;
            switch (operation)
            {
                case ConditionOperation.Or:
                    result = conditions.Any(x => x.Completed);
                    break;
                case ConditionOperation.And:
                    result = conditions.All(x => x.Completed);
                    break;
                case ConditionOperation.Not:
                    // Not is true only when no child is completed. With the single child the
                    // parser gives it, this is plain negation.
                    result = !conditions.Any(x => x.Completed);
                    break;
                default:
                    // An unknown operation logs a warning and yields false.
                    Debug.LogWarningFormat("Unknown operation type {0}", operation);
                    break;
            }
            return result;
        }
    }
}
