/*
 * Plays the animation of two matched tiles. For each tile it takes the tile off the level if
 * needed, puts it into the matching state and flies it to its match slot. When the first tile
 * arrives, a match sound is chosen and onTilesMatched runs, and each tile is destroyed as it
 * arrives. The FieldChoreograpyPlaying mode is switched on once per tile before its flight and off
 * once per arrival, so there are two on and two off broadcasts per match.
 */
using Assets.Scripts.Gameplay.Core.Field.SpecialTiles;
using Assets.Scripts.Gameplay.Core.Mechanics;
using Assets.Scripts.Utils;
using Assets.Scripts.Utils.Audio;
using Assets.Scripts.Utils.Trajectories;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Scripts.Gameplay.Core.Field
{
    public class TileMatchingController : MonoBehaviour
    {
        /// <summary>
        /// Indexed by 0 and 1, so it needs at least two slots; moveToMatchOffsets is indexed the
        /// same way.
        /// </summary>
        [NotNull] public RectTransform[] matchSlots;
        /// <summary>
        /// Passed to MoveToSlots, where slotScale shrinks the slot rect before the tile's scale is
        /// derived from it.
        /// </summary>
        public readonly Vector3 slotShift = new Vector3(-0.17f, 0.17f, 0);
        public readonly float slotScale = 0.8f;


        public Vector3[] moveToSlotOffsets = {
                                                 new Vector3(-3f, 0, 0),
                                                 new Vector3(3f, 0, 0)
                                             };

        public Vector3[] moveToMatchOffsets = {
                                                  new Vector3(-6f, 0, 0),
                                                  new Vector3(6f, 0, 0)
                                              };

        public Vector3 moveTileEffectOffsets = new Vector3(-3f, 0, 0);

        public TrajectoryParameters moveToMatchParameters = new TrajectoryParameters(750, EasingFunction.Ease.Linear, EasingFunction.Ease.Linear);

        public void PlayMatchChoreography(MatchTilesParameters desc)
        {
            EventManager.Broadcast(new EvTileMatchingStarted());

            for (var i = 0; i < 2; ++i)
            {
                EventManager.Broadcast(new EvToggleMode(Mode.FieldChoreograpyPlaying, true));

                // Declared inside the loop, so each callback captures its own value; only the
                // first tile's callback plays the sound and raises onTilesMatched.
                var firstTile = i == 0;
                var tile = firstTile ? desc.tiles.Item1 : desc.tiles.Item2;

                // Tiles already off the field are not unregistered again.
                if (tile.IsOnField)
                {
                    desc.level.UnregisterTile(tile);
                }

                tile.StartMatching();
                tile.MoveToSlots(matchSlots[i],
                                 moveToMatchOffsets[i],
                                 slotShift,
                                 slotScale,
                                 moveToMatchParameters,
                                 () =>
                                 {
                                     if (firstTile)
                                     {
                                         // Sound priority is puzzle, then rabbit, then ordinary.
                                         // The puzzle sound comes from a sync query seeded with
                                         // the ordinary matching sound.
                                         if (EventManager.SyncBroadcast(new SyncContainsPuzzleTiles(new[] { desc.tiles.Item1, desc.tiles.Item2 })).contains)
                                         {
                                             EventManager.Broadcast(new EvPlaySound(EventManager.SyncBroadcast(new SyncPuzzleSoundForMatching(Sound.GameFieldTileMatching))
                                                                                               .sound));
                                         }
                                         else if (desc.tiles.Item1.TileType == TileType.Rabbit || desc.tiles.Item2.TileType == TileType.Rabbit)
                                         {
                                             EventManager.Broadcast(new EvPlaySound(Sound.GameFieldRabbitTileCollect));
                                         }
                                         else
                                         {
                                             EventManager.Broadcast(new EvPlaySound(Sound.GameFieldTileMatching));
                                         }

                                         if (desc.onTilesMatched != null)
                                         {
                                             desc.onTilesMatched();
                                         }
                                     }

                                     // Matched is still false here, because StartMatching does not
                                     // set it, so this plays the disappear effect and destroys the
                                     // tile afterwards.
                                     tile.DisappearAndDestroy();

                                     EventManager.Broadcast(new EvToggleMode(Mode.FieldChoreograpyPlaying, false));
                                 });
            }
        }
    }
}
