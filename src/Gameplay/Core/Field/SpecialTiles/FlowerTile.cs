/*
 * Flower special tile built on the timed special-tile lifecycle. Its timings and a pair count come
 * from the chapter's flower config. While active, a flower Spine animation replaces the tile
 * symbol; while blocked, the symbol shows a small flower. When the timer runs out without a match,
 * it asks the field to add that many basic pairs. The flower animation pauses and resumes with the
 * game timer and freezes on level completion.
 */
using Assets.Scripts.Effects;
using Assets.Scripts.Gameplay.Core.Field.FieldEventHandlers;
using Assets.Scripts.Story;
using Assets.Scripts.Utils;
using Assets.Scripts.Utils.Audio;
using Assets.Scripts.Utils.Timers;
using Spine.Unity;
using UnityEngine;

namespace Assets.Scripts.Gameplay.Core.Field.SpecialTiles
{
    public class FlowerTile : SpecialTileWithTimer
    {
        private int pairsForSpawningCount;

        private SkeletonAnimation flowerSkeletonAnimation;

        public FlowerTile() : base(TileType.Flower)
        {
        }

        public override void Init(ChapterModel chapterModel)
        {
            // Config times are scaled by 1000 before reaching the base timer, e.g. activeTime 10
            // and warningTime 3 become 10000 and 3000.
            Init(chapterModel.flowerTileConfig.activeTime * 1000, chapterModel.flowerTileConfig.warningTime * 1000);
            pairsForSpawningCount = chapterModel.flowerTileConfig.pairsCount;
        }

        protected override GameObject GetEffectPrefab()
        {
            return GameplaySettings.Instance.flowerBackEffectPrefab;
        }

        protected override void BecomeActive()
        {
            // The base call creates the back effect and starts the first stage timer; the flower
            // animation is layered on top and the plain symbol is hidden.
            base.BecomeActive();

            flowerSkeletonAnimation = Self.PlaySpineEffect(GameplaySettings.Instance.flowerEffectPrefab);
            Self.symbolSprite.gameObject.SetActive(false);
            Self.PlaySpineEffect(GameplaySettings.Instance.lightEffectPrefab, true);
        }

        protected override void BecomeInactive()
        {
            base.BecomeInactive();

            // Blocking removes the flower animation but keeps the symbol visible, now showing the
            // small flower.
            DestroyEffect();
            Self.symbolSprite.gameObject.SetActive(true);
            Self.symbolSprite.sprite = GameplaySettings.Instance.flowerSmallSprite;
        }

        protected override void BecomeComplete(bool matched)
        {
            base.BecomeComplete(matched);

            // Only expiry spawns the extra basic pairs, with a light flash and a sound as
            // feedback; a match skips this branch.
            if(!matched)
            {
                EventManager.Broadcast(new EvAddPairs(TileType.Basic, pairsForSpawningCount));
                Self.PlaySpineEffect(GameplaySettings.Instance.lightEffectPrefab, true);
                EventManager.Broadcast(new EvPlaySound(Sound.GameFieldFlowerTileEffect));
            }
            // In both cases the symbol comes back as the big flower sprite.
            Self.symbolSprite.gameObject.SetActive(true);
            Self.symbolSprite.sprite = GameplaySettings.Instance.flowerBigSprite;
            DestroyEffect();
        }

        protected override void OnCompleteLevel(EvCompleteLevel ev)
        {
            // Freezes the flower animation before the base class stops the timer and removes this
            // component.
            if(flowerSkeletonAnimation)
            {
                flowerSkeletonAnimation.timeScale = 0f;
            }
            base.OnCompleteLevel(ev);
        } 

        protected override void OnToggleGameTimer(EvToggleGameTimer ev)
        {
            if(flowerSkeletonAnimation)
            {
                // The flower animation follows the game timer: it stops while the timer is
                // disabled and runs at normal speed when it is enabled again.
                flowerSkeletonAnimation.timeScale = ev.enabled ? 1f : 0f;
            }
            base.OnToggleGameTimer(ev);
        } 

        private void DestroyEffect()
        {
            if(flowerSkeletonAnimation)
            {
                Destroy(flowerSkeletonAnimation.gameObject);
            }
        }
    }
}
