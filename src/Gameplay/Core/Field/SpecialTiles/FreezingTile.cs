/*
 * Freezing special tile on the timed lifecycle. While active, a freeze particle effect plays, and
 * it is swapped for a different freeze effect when the warning stage starts. If the timer expires
 * without a match, a freeze event and a sound are broadcast, the tile is marked frozen and a light
 * effect plays. The current particle effect is removed when the tile is blocked or completes.
 */
using Assets.Scripts.Effects;
using Assets.Scripts.Story;
using Assets.Scripts.Utils;
using Assets.Scripts.Utils.Audio;
using UnityEngine;

namespace Assets.Scripts.Gameplay.Core.Field.SpecialTiles
{
    public class FreezingTile : SpecialTileWithTimer
    {
        private ParticleEffectPlayer freezeEffect;

        public FreezingTile() : base(TileType.Freezing)
        {
        }

        public override void Init(ChapterModel chapterModel)
        {
            // Seconds from the chapter config are scaled by 1000 before reaching the base timer.
            Init(chapterModel.freezingTileConfig.activeTime * 1000, chapterModel.freezingTileConfig.warningTime * 1000);
        }

        protected override void BecomeInactive()
        {
            base.BecomeInactive();

            DestroyFreezeEffect();
        }

        protected override GameObject GetEffectPrefab()
        {
            return GameplaySettings.Instance.freezeBackEffectPrefab;
        }

        protected override void BecomeActive()
        {
            base.BecomeActive();

            freezeEffect = Self.PlayUnityEffect(GameplaySettings.Instance.freezedEffectPrefab);
        }

        protected override void BecomeWarning()
        {
            base.BecomeWarning();

            // Removes the active-stage effect first, so freezeEffect holds only one effect at a
            // time.
            DestroyFreezeEffect();
            freezeEffect = Self.PlayUnityEffect(GameplaySettings.Instance.freezeEffectPrefab);
        }

        protected override void BecomeComplete(bool matched)
        {
            base.BecomeComplete(matched);

            if(!matched)
            {
                EventManager.Broadcast(new EvTileFreezed());

                // Only expiry freezes the tile; a match completes it without freezing.
                Self.Frozen = true;
                Self.PlaySpineEffect(GameplaySettings.Instance.lightEffectPrefab, true);
                EventManager.Broadcast(new EvPlaySound(Sound.GameFieldFreezeTileEffect));
            }

            DestroyFreezeEffect();
        }

        protected void DestroyFreezeEffect()
        {
            // Destroy is deferred and meant for play mode; outside play mode DestroyImmediate is
            // used instead.
            if(Application.isPlaying)
            {
                Destroy(freezeEffect);
            }
            else
            {
                DestroyImmediate(freezeEffect);
            }
        }
    }
}
