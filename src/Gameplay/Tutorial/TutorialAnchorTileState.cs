/*
 * Tutorial anchor attached to a Tile. Besides the usual anchor queries, it answers
 * SyncTileWithAnchor requests with its tile and broadcasts EvTileAnchorStateChanged when the tile
 * reports a false blocked or top-blocked status. Mask expansion and offset come from the gameplay
 * settings.
 */
using System;
using UnityEngine;
using Assets.Scripts.Gameplay.Core;
using Assets.Scripts.Gameplay.Core.Field;
using Assets.Scripts.Utils;

namespace Assets.Scripts.Gameplay.Tutorial
{
  public struct EvTileAnchorStateChanged
  {
    public readonly TutorialAnchorId id;

    public EvTileAnchorStateChanged(TutorialAnchorId id)
    {
      this.id = id;
    }
  }

  public class SyncTileWithAnchor
  {
    public readonly TutorialAnchorId id;
    public Tile tile { get; set; }

    public SyncTileWithAnchor(TutorialAnchorId id)
    {
      this.id = id;
    }
  }

  public class TutorialAnchorTile : TutorialAnchor
  {
    private Tile self;

    public TutorialAnchorTile()
    {
    }

    private void Awake()
    {
      // Overwrites any inspector values for the mask bounds with the shared settings.
      expandBoundingArea = GameplaySettings.Instance.tutorialTileMaskExpand;
      boundingAreaOffset = GameplaySettings.Instance.tutorialTileMaskOffset;
      self = GetComponent<Tile>();
    }

    protected override void BecomeActive()
    {
      EventManager.Subscribe<SyncTileWithAnchor>(OnSyncTileWithAnchor);
      base.BecomeActive();
    }

    protected override void BecomeInactive()
    {
      EventManager.Unsubscribe<SyncTileWithAnchor>(OnSyncTileWithAnchor);
      base.BecomeInactive();
    }

    protected override void UpdateState()
    {
      self.OnBlockedStatusChanged += OnStatusChanged;
      self.OnTopBlockedStatusChanged += OnStatusChanged;
      // Reports the current state once after subscribing, so a tile that is already unblocked
      // announces itself immediately.
      OnStatusChanged(self.Blocked);
      base.UpdateState();
    }

    private void OnDestroy()
    {
      self.OnBlockedStatusChanged -= OnStatusChanged;
      self.OnTopBlockedStatusChanged -= OnStatusChanged;
    }

    private void OnSyncTileWithAnchor(SyncTileWithAnchor ev)
    {
      if (id != ev.id)
        return;
      ev.tile = self;
    }

    private void OnStatusChanged(bool value)
    {
      // Only a false value is broadcast, and both the blocked and the top-blocked changes feed
      // this handler.
      if (value)
        return;
      EventManager.Broadcast(new EvTileAnchorStateChanged(id));
    }
  }
}
