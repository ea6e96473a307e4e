/*
 * Locked special tile whose lock counts down as neighbouring tiles leave the field. Init sets the
 * turn budget. When the field activates or the tiles are shuffled, the budget is capped by the
 * number of tiles around the cell. After that it drops by one for each neighbour that leaves and
 * rises by one, up to the cap, for each neighbour that returns. Each write to TurnsLeft notifies
 * OnTurnsCountChanged and re-validates state: at zero the tile unlocks with a sound, above zero it
 * stays locked. Level completion, or a zero budget at field activation, removes the behaviour.
 */
using System;
using Assets.Scripts.UI;
using Assets.Scripts.Utils;
using Assets.Scripts.Utils.Audio;
using Assets.Scripts.Utils.Collections;
using UnityEngine;

namespace Assets.Scripts.Gameplay.Core.Field.SpecialTiles
{
    public class LockedTile : SpecialTileBase
    {
        /// <summary>
        /// Listeners receive the current turnsLeft on every change and on every UI toggle.
        /// </summary>
        public Action<int> OnTurnsCountChanged;

        public int turnsLeft;

        /// <summary>
        /// Upper bound for TurnsLeft; after Init it is only ever lowered.
        /// </summary>
        private int effectDurationInTurns;

        /// <summary>
        /// Starts as None, so the first ValidateState always applies a state, and BecomeInactive
        /// from None plays no unlock sound.
        /// </summary>
        private State state;

        public LockedTile() : base(TileType.Locked) { }

        public void Init(int maxEffectDurationInTurns)
        {
            this.effectDurationInTurns = maxEffectDurationInTurns;
            this.turnsLeft = maxEffectDurationInTurns;
        }

        public override void Awake()
        {
            base.Awake();

            // Locks the tile and shows its special UI as soon as the component exists, before the
            // field sets a turn count.
            ToggleEffect(true);
            ToggleUI(true);
        }

        public void OnEnable()
        {
            Self.OnAppeared += OnAppeared;
            Self.OnShuffle += OnShuffle;
            EventManager.Subscribe<EvTileOnFieldStateChanged>(OnTileOnFieldStateChanged);
            EventManager.Subscribe<EvFieldActivated>(OnFieldActivated);
            EventManager.Subscribe<EvCompleteLevel>(OnCompleteLevel);
        }

        public void OnDisable()
        {
            Self.OnAppeared -= OnAppeared;
            Self.OnShuffle -= OnShuffle;
            EventManager.Unsubscribe<EvTileOnFieldStateChanged>(OnTileOnFieldStateChanged);
            EventManager.Unsubscribe<EvFieldActivated>(OnFieldActivated);
            EventManager.Unsubscribe<EvCompleteLevel>(OnCompleteLevel);
        }

        private void OnFieldActivated(EvFieldActivated ev)
        {
            InitState(true);
        }

        private void InitState(bool firstInit)
        {
            var coord = Self.CellCoord;
            // Synchronous query for how many tiles surround this cell; the lock lasts at most that
            // many turns, e.g. Init(8) with 3 tiles around gives a cap of 3.
            var tilesAroundCount = EventManager.SyncBroadcast(new SyncTilesAroundCount(coord)).count;
            effectDurationInTurns = Math.Min(effectDurationInTurns, tilesAroundCount);

            // After a shuffle, the remaining turns are only clamped to the new cap and never
            // raised; on first activation they restart from the cap.
            if(!firstInit)
            {
                TurnsLeft = Mathf.Min(TurnsLeft, effectDurationInTurns);
            }
            else
            {
                TurnsLeft = effectDurationInTurns;
            }
            ValidateState();
            // A tile with no tiles around it gets zero turns and drops its behaviour at once.
            if(TurnsLeft == 0)
            {
                DestroySelf();
            }
        }

        private void OnAppeared(Tile tile)
        {
            ValidateState();
        }

        private void OnShuffle(Tile tile)
        {
            InitState(false);
        }

        protected virtual void OnCompleteLevel(EvCompleteLevel ev)
        {
            ToggleUI(false);
            // Level completion removes the behaviour without going through BecomeInactive, so no
            // unlock sound plays.
            DestroySelf();
        }

        private void BecomeActive()
        {
            if(state == State.Active)
            {
                return;
            }

            state = State.Active;

            ToggleEffect(true);
            ToggleUI(true);
        }

        private void BecomeInactive()
        {
            if(state == State.Inactive)
            {
                return;
            }

            // The unlock sound plays only on a real change from Active to Inactive.
            if(state == State.Active)
            {
                EventManager.Broadcast(new EvPlaySound(Sound.GameFieldLockedTileUnlock));
            }

            state = State.Inactive;

            ToggleEffect(false);
            ToggleUI(false);
        }

        private void OnTileOnFieldStateChanged(EvTileOnFieldStateChanged ev)
        {
            // Only live tiles react, and only to neighbours. A leaving neighbour takes one turn
            // off (not below 0) and a returning one adds one back (not above the cap). E.g. with
            // cap 3 and TurnsLeft 1, a return gives 2, while two removals give 0 and then stay at
            // 0.
            if(Self.Alive && ev.tile.IsNeighborOf(Self))
            {
                TurnsLeft = ev.isOnField ? Math.Min(effectDurationInTurns, TurnsLeft + 1) : Math.Max(0,TurnsLeft - 1);
            }
        }

        private void ValidateState()
        {
            if(TurnsLeft == 0)
            {
                BecomeInactive();
            }
            else
            {
                BecomeActive();
            }
        }

        private void ToggleEffect(bool active)
        {
            Self.Locked = active;
        }

        protected override void ToggleUI(bool active)
        {
            base.ToggleUI(active);

            if(OnTurnsCountChanged != null)
            {
                OnTurnsCountChanged(turnsLeft);
            }
        }

        public int TurnsLeft
        {
            get { return turnsLeft; }
            // Listeners are notified before re-validation, so the count display updates even when
            // the lock state does not change.
            set
            {
                turnsLeft = value;

                if(OnTurnsCountChanged != null)
                {
                    OnTurnsCountChanged(turnsLeft);
                }

                ValidateState();
            }
        }

        private enum State
        {
            None,
            Inactive,
            Active
        }
    }
}
