/*
 * Timer-bonus special tile on the timed lifecycle. When matched before expiry, it synchronously
 * asks for the level timer view. If a view exists, an effect flies from the tile to it along a
 * Bezier path. On arrival, a particle effect plays on the timer, the timer is refilled by the
 * configured bonus and a sound plays. Field choreography mode is on for the whole flight.
 */
using Assets.Scripts.Effects;
using Assets.Scripts.Gameplay.Core.Mechanics;
using Assets.Scripts.Story;
using UnityEngine;
using Assets.Scripts.Utils;
using Assets.Scripts.Utils.Audio;
using Assets.Scripts.UI;
using Spine.Unity;
using Assets.Scripts.Utils.Collections;
using Assets.Scripts.Utils.Trajectories;
using Assets.Scripts.Utils.Timers;

namespace Assets.Scripts.Gameplay.Core.Field.SpecialTiles
{
    public class TimerBonusTile : SpecialTileWithTimer
    {
        private int timeBonus;

        private SkeletonAnimation skeletonAnimation;

        public TimerBonusTile() : base(TileType.TimerBonus)
        {
        }

        public override void Init(ChapterModel chapterModel)
        {
            Init(chapterModel.timerBonusTileConfig.activeTime * 1000, chapterModel.timerBonusTileConfig.warningTime * 1000);
            // The bonus is passed to EvRefillTimer unchanged, unlike the stage times, which are
            // scaled by 1000.
            timeBonus = chapterModel.timerBonusTileConfig.timeBonus;
        }

        protected override GameObject GetEffectPrefab()
        {
            return GameplaySettings.Instance.timerBonusEffectPrefab;
        }

        protected override void BecomeComplete(bool matched)
        {
            base.BecomeComplete(matched);

            if(matched)
            {
                var timerView = EventManager.SyncBroadcast(new SyncLevelTimer()).view;
                // Without a timer view there is no flight and no refill.
                if(timerView)
                {
                    CreateTimeBonusEffect(Self.transform, timerView.gameObject, timeBonus);
                }
            }
        } 

        private static void CreateTimeBonusEffect(Transform tileTransform, GameObject timerView, int timeBonus)
        {
            // Static, so the flight needs nothing from this component, which the base call has
            // already asked to destroy.
            var effectGo = Instantiate(GameplaySettings.Instance.timerBonusApplyEffectPrefab, tileTransform.position + Level.tileUnityEffectOffset, tileTransform.rotation);
            // Choreography mode stays on until the flyer's completion callback switches it off.
            EventManager.Broadcast(new EvToggleMode(Mode.FieldChoreograpyPlaying, true));
 
            // The path starts at the effect's position plus a configured offset and ends at the
            // timer view's world position, after a configured delay.
            var trajectory = new BezierTrajectory(TimerType.GameGraphic, effectGo.transform,
                effectGo.transform.localPosition + GameplaySettings.Instance.timerBonusEffectOffsets, timerView.transform.position,
                effectGo.transform.localScale, GameplaySettings.Instance.moveTileEffectParameters, GameplaySettings.Instance.timerBonusMoveDelay);

            FlyController.AddFlyer(effectGo, trajectory, () => 
                {
                    // The particle player is added to the timer view itself and plays centred on
                    // it.
                    var particlePlayer = timerView.AddComponent<ParticleEffectPlayer>();
                    particlePlayer.Init(GameplaySettings.Instance.timerEffectPrefab, timerView.transform, Vector3.zero);
                    EventManager.Broadcast(new EvRefillTimer(RefillTimerReason.TimerBonusTile, timeBonus));
                    EventManager.Broadcast(new EvPlaySound(Sound.GameFieldTimeBonusTileEffect));
                    EventManager.Broadcast(new EvToggleMode(Mode.FieldChoreograpyPlaying, false));
                });
        }
    }
}
