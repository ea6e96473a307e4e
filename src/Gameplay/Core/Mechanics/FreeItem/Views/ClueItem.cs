/*
 * Animates a clue item toward its current grid cell and reports the result. When the animation
 * ends it broadcasts EvClueItemFreed if the item now sits on its target's cell, otherwise
 * EvClueItemMoved; the free-item controller answers either with its next move attempt.
 */
using Assets.Scripts.Gameplay.Core.Field;
using Assets.Scripts.Utils;
using Assets.Scripts.Utils.Audio;
using Assets.Scripts.Utils.Collections;
using Assets.Scripts.Utils.Trajectories;
using Assets.Scripts.Utils.Timers;
using UnityEngine;

namespace Assets.Scripts.Gameplay.Core.Mechanics.FreeItem.Views
{
    public struct EvClueItemFreed
    {
        public ClueItem clueItem;
        public EvClueItemFreed(ClueItem clueItem)
        {
            this.clueItem = clueItem;
        }
    }
    
    [SelectionBase, RequireComponent(typeof(Collider))]
    public class ClueItem : EmbeddedFieldObject
    {
        public ClueTarget target;
        public Sound soundOnMovementStart;
        public Sound soundOfMovement;
        public bool isFree
        {
            get
            {
                return CellCoord == target.CellCoord;
            }
        }

        /// <summary>
        /// CellCoord must already hold the destination. Any running trajectory is dropped before a
        /// new linear one starts from the current transform.
        /// </summary>
        public void MoveToCellCoord()
        {
            EventManager.Broadcast(new EvPlaySound(soundOnMovementStart));
            SafeDestroyTrajectory();
            Vector3 targetPosition = Level.ToLocalCoord(CellCoord);
            targetPosition -= GetCoordShift();
            trajectoryOrNull = new LinearTrajectory(TimerType.GameGraphic, transform, targetPosition, transform.localScale,
                GameplaySettings.Instance.clueItemMoveParameters, MoveToComplete);
        }

        void MoveToComplete()
        {
            EventManager.Broadcast(new EvPlaySound(soundOfMovement));
            SafeDestroyTrajectory();
            if (isFree)
            {
                EventManager.Broadcast(new EvClueItemFreed(this));
            }
            else
            {
                EventManager.Broadcast(new EvClueItemMoved());
            }
        }

        /// <summary>
        /// Puts the item straight on the given cell with no animation and no events, dropping any
        /// running trajectory.
        /// </summary>
        public void UndoMove(VectorInt3 cellCoord)
        {
            SafeDestroyTrajectory();
            CellCoord = cellCoord;
            transform.localPosition = Level.ToLocalCoord(CellCoord) - GetCoordShift();
        }
    }
}
