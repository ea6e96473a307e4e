/*
 * Messages about activating a field and about its tiles. The Ev structs carry fixed values from
 * sender to receivers. Each Sync class is a reference type: its constructor sets the input (a cell
 * or a tile), and its public result field (tilesCount, count or overlapped) starts at 0 or false
 * until something writes it. A sender can therefore read the answer back from the same object, as
 * the SyncBroadcast calls elsewhere here do.
 */
using Assets.Scripts.Gameplay.Core.Field.FieldEventHandlers;
using Assets.Scripts.Gameplay.Core.Field.SpecialTiles;
using Assets.Scripts.Story;
using Assets.Scripts.Utils;
using Assets.Scripts.Utils.Collections;
using Assets.Scripts.Utils.Timers;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Scripts.Gameplay.Core.Field
{
    public struct EvActivateField
    {
        public readonly Level level;
        /// <summary>
        /// Stored exactly as given with no check, so it can be null.
        /// </summary>
        public readonly SharedLevelConfig sharedLevelConfigOrNull;
        public readonly ChapterModel chapterModel;
        public readonly int attemptsCount;

        public EvActivateField(Level level, SharedLevelConfig sharedLevelConfigOrNull, ChapterModel chapterModel,
            int attemptsCount)
        {
            this.level = level;
            this.sharedLevelConfigOrNull = sharedLevelConfigOrNull;
            this.chapterModel = chapterModel;
            this.attemptsCount = attemptsCount;
        }
    }

    public struct EvFieldActivationStarted
    {
        /// <summary>
        /// Writable, unlike EvActivateField's readonly fields; a copy of this struct still refers
        /// to the same Field object.
        /// </summary>
        public Field field;

        public EvFieldActivationStarted(Field field)
        {
            this.field = field;
        }
    }

    public struct EvFieldActivated
    {
        public Field field;

        public EvFieldActivated(Field field)
        {
            this.field = field;
        }
    }

    public class SyncTilesCount
    {
        public int tilesCount;
    }

    public class SyncTilesAroundCount
    {
        public VectorInt3 cellCoord;
        public int count;

        public SyncTilesAroundCount(VectorInt3 cellCoord)
        {
            this.cellCoord = cellCoord;
        }
    }

    public class SyncTileTopOverlapped
    {
        public readonly Tile tile;
        public bool overlapped;

        public SyncTileTopOverlapped(Tile tile)
        {
            this.tile = tile;
        }
    }

    public struct EvTileOnFieldStateChanged
    {
        public readonly bool isOnField;
        public readonly Tile tile;

        public EvTileOnFieldStateChanged(Tile tile, bool isOnField)
        {
            this.tile = tile;
            this.isOnField = isOnField;
        }
    }
}
