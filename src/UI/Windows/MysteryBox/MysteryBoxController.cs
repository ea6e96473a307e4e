/*
 * Runs the mystery box window, which prices the boxes, picks and grants rewards, and closes
 * through a queued command sequence. When a box is tapped, the handler first charges coins if the
 * current price is non-zero, then opens the box. The reward pool can be a level-specific pool from
 * the chapter config for the first three boxes; otherwise the shared pool is used. That pool is
 * filtered before a reward is selected. Init must run before any box opens, because reward choice
 * reads levelId and chapter.
 */
using System.Linq;
using Assets.Scripts.Gameplay;
using Assets.Scripts.Gameplay.Core;
using Assets.Scripts.Gameplay.Core.Field;
using Assets.Scripts.Gameplay.UserProfile;
using Assets.Scripts.Story;
using Assets.Scripts.UI.Windows.MysteryBox;
using Assets.Scripts.Utils;
using Assets.Scripts.Utils.Audio;
using Assets.Scripts.Utils.Executor;
using Assets.Scripts.Utils.Executor.Commands;
using Newtonsoft.Json.Utilities;
using UnityEngine;

namespace Assets.Scripts.UI.Windows.MysteryBox
{
    public struct MysteryBoxControllerInfo
    {
        public readonly ElementId levelId;
        public readonly ChapterModel chapter;

        public MysteryBoxControllerInfo(ElementId levelId, ChapterModel chapter)
        {
            this.levelId = levelId;
            this.chapter = chapter;
        }
    }

    public class MysteryBoxController : Window, IWindowContext<MysteryBoxControllerInfo>
    {
        public UnityEventBool showDesc;
        public UnityEventBool showTakeButton;

        /// <summary>
        /// Used when no entry in rewardSounds matches the reward type.
        /// </summary>
        public Sound defaultRewardSound = Sound.MysteryBoxReceiveRegularItem;
        public RewardSound[] rewardSounds;

        public MysteryBox[] boxes;
        [GameObject(typeof(Canvas), true)]
        public GameObject mysteryBoxShadowPrefab;
        private GameObject mysteryBoxShadow;

        private readonly ConsumableHelper consumableHelper = new ConsumableHelper(true);
        private readonly Executor executor = new Executor(nameof(MysteryBoxController));

        private ElementId levelId;
        private ChapterModel chapter;

        protected override void Start()
        {
            base.Start();
            // Instantiated without a parent, so OnDestroy destroys it explicitly, along with
            // disposing the executor.
            mysteryBoxShadow = Instantiate(mysteryBoxShadowPrefab);
            UpdateView();
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            EventManager.Subscribe<EvOpenMysteryBox>(OnMysteryBoxOpen);
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            EventManager.Unsubscribe<EvOpenMysteryBox>(OnMysteryBoxOpen);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            Destroy(mysteryBoxShadow);
            executor.Dispose();
        }

        public void Init(MysteryBoxControllerInfo info)
        {
            levelId = info.levelId;
            chapter = info.chapter;
        }

        public void TakeReward()
        {
            // Player input stays locked while the delayed consumable changes are applied, the
            // screen fader is shown and the window closes. The final command unlocks it again.
            executor.AddCommand(new CmdBroadcastEvent<EvToggleMode>(new EvToggleMode(Mode.PlayerInputLocked, true)));
            executor.AddCommand(new CmdBroadcastEvent<EvApplyDelayedConsumableChanges>(new EvApplyDelayedConsumableChanges()));
            executor.AddCommand(new CmdToggleUI(UIVisibilityGroup.ScreenFader, true, false));
            executor.AddCommand(new CmdInvokeUnityAction(Close));
            executor.AddCommand(new CmdBroadcastEvent<EvToggleMode>(new EvToggleMode(Mode.PlayerInputLocked,
                false)));
        }

        private void OnMysteryBoxOpen(EvOpenMysteryBox ev)
        {
            // A price of 0 opens the box at once. Any other price opens it only from the callback
            // of a successful coin spend.
            if (OpenCoinsPrice == 0)
                OpenMysteryBox(ev.mysteryBox);
            else
            {
                consumableHelper.SpendConsumable(ConsumableType.Coins, OpenCoinsPrice,
                    reason: PlayerDataUpdateReason.ItemBought,
                    location: PlayerDataUpdateLocation.MysteryBox,
                    onSuccessCallback: () => OpenMysteryBox(ev.mysteryBox));
            }
        }

        private void OpenMysteryBox(MysteryBox mysteryBox)
        {
            // Gives -1 when the chapter has no entry for this level's index, and then the shared
            // pool stays in use.
            var levelSpecificConfigIndex = chapter.sharedConfig.levelSpecificRewards
                .IndexOf(x => x.levelIndex == levelId.Index);

            var rewards = GameplaySettings.Instance.sharedConfig.mysteryBoxRewards;
            if (levelSpecificConfigIndex != -1)
            {
                var levelSpecificRewards = chapter.sharedConfig.levelSpecificRewards[levelSpecificConfigIndex];
                // Counted before this box is opened, so the first box sees 0 and uses
                // firstBoxRewards. An empty slot array, or a fourth box, falls back to the shared
                // pool.
                var openedBoxesCount = boxes.Count(b => b.Opened);
                if (openedBoxesCount == 0 &&
                    levelSpecificRewards.firstBoxRewards.Length > 0)
                {
                    rewards = levelSpecificRewards.firstBoxRewards;
                }
                else if (openedBoxesCount == 1 &&
                         levelSpecificRewards.secondBoxRewards.Length > 0)
                {
                    rewards = levelSpecificRewards.secondBoxRewards;
                }
                else if (openedBoxesCount == 2 &&
                         levelSpecificRewards.thirdBoxRewards.Length > 0)
                {
                    rewards = levelSpecificRewards.thirdBoxRewards;
                }
            }

            // A tile-set reward is dropped once the owned count reaches the default coin bundle's
            // count, for example 3 owned with a bundle of 3. Types reported as locked are also
            // dropped.
            var rewardsFiltered = rewards.Where(r =>
            {
                if (ConsumableSettings.IsTileSet(r.type))
                {
                    var count = EventManager.SyncBroadcast(new SyncConsumable(r.type)).count;
                    var max = EventManager.SyncBroadcast(new SyncBundleDesc(r.type, ShopType.Default, ConsumableType.Coins)).desc.count;
                    return count < max;
                }

                return true;
            }).Where(x => !EventManager.SyncBroadcast(new SyncFeatureIsLocked(x.type)).locked).ToArray();

            var reward = RewardSelector.SelectReward(rewardsFiltered);

            var rewardSound = defaultRewardSound;
            // The whole array is scanned, so the last entry that matches the reward type wins.
            foreach (var sound in rewardSounds)
            {
                if (sound.type == reward.type)
                    rewardSound = sound.sound;
            }

            // The box opens first, then the reward is credited and EvMysteryBoxOpened is sent.
            // UpdateView runs last so that prices use the new opened count.
            mysteryBox.Open(reward, rewardSound);
            consumableHelper.AddConsumable(reward.type, reward.count, true, PlayerDataUpdateReason.LevelComplete,
                PlayerDataUpdateLocation.MysteryBox);
            EventManager.Broadcast(new EvMysteryBoxOpened(levelId));

            UpdateView();
        }

        private int OpenCoinsPrice
        {
            get
            {
                // The price is indexed by the opened count. With prices [0, 50, 100], the first
                // box is free, the second costs 50, the third costs 100, and any later box costs
                // 0.
                var openedBoxesCount = boxes.Count(b => b.Opened);
                if (GameplaySettings.Instance.sharedConfig.mysteryBoxOpenPrices.Length > openedBoxesCount)
                    return GameplaySettings.Instance.sharedConfig.mysteryBoxOpenPrices[openedBoxesCount];
                return 0;
            }
        }

        private void UpdateView()
        {
            var openedBoxesCount = boxes.Count(b => b.Opened);
            foreach (var box in boxes)
            {
                if (!box.Opened)
                    box.UpdatePrice(OpenCoinsPrice);
            }

            // The description shows until the first box opens, and then the take button replaces
            // it.
            showDesc.Invoke(openedBoxesCount == 0);
            showTakeButton.Invoke(openedBoxesCount > 0);
        }
    }
}
