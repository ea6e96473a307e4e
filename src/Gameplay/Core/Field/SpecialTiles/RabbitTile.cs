/*
 * Rabbit special tile on the timed lifecycle, with times and a pair count taken from the chapter's
 * rabbit config. Matching it before it expires broadcasts a change of pair options (the rabbit
 * option with that count) and plays a sound. Expiry does nothing beyond the base cleanup.
 */
using Assets.Scripts.Gameplay.Core.Field.FieldEventHandlers;
using Assets.Scripts.Story;
using Assets.Scripts.Utils;
using Assets.Scripts.Utils.Audio;
using UnityEngine;

namespace Assets.Scripts.Gameplay.Core.Field.SpecialTiles
{
    public class RabbitTile : SpecialTileWithTimer
    {
        private int pairsCount;

        public RabbitTile() : base(TileType.Rabbit)
        {
        }

        public override void Init(ChapterModel chapterModel)
        {
            Init(chapterModel.rabbitTileConfig.activeTime * 1000, chapterModel.rabbitTileConfig.warningTime * 1000);
            pairsCount = chapterModel.rabbitTileConfig.pairsCount;
        }

        protected override GameObject GetEffectPrefab()
        {
            return GameplaySettings.Instance.rabbitEffectPrefab;
        }

        protected override void BecomeComplete(bool matched)
        {
            base.BecomeComplete(matched);

            // The reward fires only on a match, not on expiry.
            if(matched)
            {
                EventManager.Broadcast(new EvChangePairsOptions(GameplaySettings.rabbitTileOption, pairsCount));
                EventManager.Broadcast(new EvPlaySound(Sound.GameFieldRabbitTileEffect));
            }
        }
    }
}
