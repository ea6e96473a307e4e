/*
 * Keeps a tile face-down until it is selected or about to be removed. ValidateView recomputes the
 * hidden flag from selection and removal state and schedules the flip effect whenever the flag
 * changes. Before removal, a synchronous SyncPrepareTileToRemove lets the tile tell the caller
 * whether it must wait for a reveal effect. EvTileReadyToRemove is broadcast once that effect
 * stops playing.
 */
using System;
using Assets.Scripts.Gameplay.Core.Field.FieldEventHandlers;
using Assets.Scripts.Utils;
using Assets.Scripts.Utils.Audio;
using Assets.Scripts.Utils.Collections;
using UnityEngine;

namespace Assets.Scripts.Gameplay.Core.Field.SpecialTiles
{
    /// <summary>
    /// Synchronous request sent before a tile is removed; the handler for that tile writes
    /// needWaitEffect back into this same object.
    /// </summary>
    public class SyncPrepareTileToRemove
    {
        public readonly Tile tile;

        public bool needWaitEffect; // true if tile is hidden

        public SyncPrepareTileToRemove(Tile tile)
        {
            this.tile = tile;
        }
    }

    /// <summary>
    /// Broadcast once a tile that was being removed has finished its effect.
    /// </summary>
    public struct EvTileReadyToRemove
    {
        public readonly Tile tile;

        public EvTileReadyToRemove(Tile tile)
        {
            this.tile = tile;
        }
    }

    public class HiddenTile : SpecialTileBase
    {
        private bool prepareToRemove;

        public HiddenTile() : base(TileType.Hidden) { }

        public override void Awake()
        {
            base.Awake();
            ValidateView();
        }

        private void OnEnable()
        {
            EventManager.Subscribe<SyncPrepareTileToRemove>(OnSyncPrepareTileToRemove);
            Self.OnBlockedStatusChanged += OnBlockingStatusChanged;
            Self.OnSelectedStatusChanged += OnSelectedStatusChanged;
            Self.OnEffectStatusChanged += OnEffectStatusChanged;
        }

        private void OnDisable()
        {
            EventManager.Unsubscribe<SyncPrepareTileToRemove>(OnSyncPrepareTileToRemove);
            Self.OnBlockedStatusChanged -= OnBlockingStatusChanged;
            Self.OnSelectedStatusChanged -= OnSelectedStatusChanged;
            Self.OnEffectStatusChanged -= OnEffectStatusChanged;
        }

        private void OnEffectStatusChanged(bool isPlaying)
        {
            // Only a tile already marked for removal signals readiness when an effect ends;
            // ordinary flips end silently.
            if(!isPlaying && prepareToRemove)
            {
                EventManager.Broadcast(new EvTileReadyToRemove(Self));
            }
        }

        private void OnSyncPrepareTileToRemove(SyncPrepareTileToRemove ev)
        {
            // Every hidden tile receives the request, so only the tile named in it reacts.
            if(ev.tile == Self)
            {
                // A face-down tile must flip before it goes, so the caller is told to wait and the
                // effect is scheduled.
                if(Self.Hidden)
                {
                    Self.IsEffectScheduled = true;
                    ev.needWaitEffect = true;
                }
                // With prepareToRemove set, ValidateView computes hidden as false and the tile
                // turns face-up.
                prepareToRemove = true;
                ValidateView();
            }
        }

        private void OnSelectedStatusChanged(bool selected)
        {
            ValidateView();
        } 

        private void OnBlockingStatusChanged(bool blocked)
        {
            // Blocking does not enter the hidden formula; the re-check only keeps the view
            // consistent when it fires.
            ValidateView();
        }

        private void ValidateView()
        {
            // Hidden only while neither selected nor being removed; e.g. selecting a face-down
            // tile makes hidden false and schedules a reveal.
            var hidden = !Self.Selected && !prepareToRemove;
            if(hidden != Self.Hidden)
            {
                Self.Hidden = hidden;
                Self.IsEffectScheduled = true;
            }
        }
    }
}
