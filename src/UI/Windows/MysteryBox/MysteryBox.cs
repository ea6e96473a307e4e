/*
 * Animates one mystery box and passes player actions on it through the event bus. While enabled,
 * the box adds itself to any SyncMysteryBox query. On start it plays its appear animation and then
 * a looping idle one. A tap broadcasts EvOpenMysteryBox rather than opening the box, and the
 * handler of that event calls Open with the chosen reward and sound. After that, price updates and
 * open requests are ignored.
 */
using Assets.Scripts.UI.Windows.MysteryBox;
using Assets.Scripts.Utils;
using Assets.Scripts.Utils.Audio;
using Spine.Unity;
using UnityEngine;

namespace Assets.Scripts.UI.Windows.MysteryBox
{
    [RequireComponent(typeof (SkeletonAnimation))]
    public class MysteryBox : MonoBehaviour
    {
        [SpineAnimation] public string appear = "appear";
        [SpineAnimation] public string idle = "idle";
        [SpineAnimation] public string open = "open";
        [SpineAnimation] public string opening = "opening";

        public UnityEventBool showPrice;
        public UnityEventString coinsPrice;

        public RewardDesc RewardCfg { get; private set; }
        public bool Opened { get; private set; }

        private SkeletonAnimation skeletonAnimation;

        private Sound soundOnOpen;

        public MysteryBoxRewardView rewardContentPrefab;
        public float appearDelay;

        private void Awake()
        {
            skeletonAnimation = GetComponent<SkeletonAnimation>();
        }

        private void OnEnable()
        {
            EventManager.Subscribe<SyncMysteryBox>(OnSyncMysteryBox);
        }

        private void OnDisable()
        {
            EventManager.Unsubscribe<SyncMysteryBox>(OnSyncMysteryBox);
        }

        private void OnSyncMysteryBox(SyncMysteryBox sync)
        {
            // Adds this box to the query's list, so a SyncMysteryBox broadcast collects every
            // enabled box.
            sync.boxes.Add(this);
        }

        private void Start()
        {
            EventManager.Broadcast(new EvToggleUI(UIVisibilityGroup.GameFieldBackground, true));
            skeletonAnimation.AnimationState.ClearTracks();
            skeletonAnimation.AnimationState.AddAnimation(0, appear, false, appearDelay);
            // Subscribed after the appear entry is queued and removed on its first call, so the
            // appear sound plays once, when the first entry starts after appearDelay.
            skeletonAnimation.AnimationState.Start += OnAppearStarted;
            // Queued behind appear with zero delay, so idle starts looping when appear ends.
            skeletonAnimation.AnimationState.AddAnimation(0, idle, true, 0f);
        }

        private void OnAppearStarted(Spine.TrackEntry trackentry)
        {
            skeletonAnimation.AnimationState.Start -= OnAppearStarted;
            EventManager.Broadcast(new EvPlaySound(Sound.MysteryBoxAppear));
        }

        public void UpdatePrice(int price)
        {
            // Opened boxes keep their price hidden. For an unopened box, a price of 0 hides the
            // price display.
            if (Opened) return;

            showPrice.Invoke(price > 0);
            coinsPrice.Invoke(price.ToString());
        }

        public void TryOpen()
        {
            if (Opened) return;

            // Does not open the box here. The handler chooses the reward and may charge coins
            // before it calls Open.
            EventManager.Broadcast(new EvOpenMysteryBox(this));
        }

        public void Open(RewardDesc cfg, Sound soundOnOpen)
        {
            RewardCfg = cfg;
            this.soundOnOpen = soundOnOpen;
            Opened = true;

            EventManager.Broadcast(new EvPlaySound(Sound.MysteryBoxOpen));

            SpineUtils.Play(skeletonAnimation, opening);
            // The open animation loops after the opening one, and soundOnOpen plays when that
            // looping entry starts.
            var track = skeletonAnimation.AnimationState.AddAnimation(0, open, true, 0f);
            track.Start += OnOpenAnimationStarted;

            showPrice.Invoke(false);
            EventManager.Broadcast(new EvMysteryBoxChanged());

            // The reward view is created as a sibling of the box and is given this skeleton so it
            // can follow one of its bones.
            var rewardView = Instantiate(rewardContentPrefab, gameObject.transform.parent);
            rewardView.Init(skeletonAnimation, RewardCfg);
        }

        private void OnOpenAnimationStarted(Spine.TrackEntry trackentry)
        {
            EventManager.Broadcast(new EvPlaySound(soundOnOpen));
        }
    }

    /// <summary>
    /// Carries a level id in and a mysteryBoxReceived flag for a handler to fill in.
    /// </summary>
    public class SyncMysteryBoxReceived
    {
        public readonly ElementId levelId;
        public bool mysteryBoxReceived;

        public SyncMysteryBoxReceived(ElementId levelId)
        {
            this.levelId = levelId;
        }
    }

    /// <summary>
    /// Broadcast by the controller with its level id after a reward has been credited.
    /// </summary>
    public struct EvMysteryBoxOpened
    {
        public readonly ElementId levelId;

        public EvMysteryBoxOpened(ElementId levelId)
        {
            this.levelId = levelId;
        }
    }

    /// <summary>
    /// Sent by a box's TryOpen and handled by the controller, which decides whether and how the box
    /// opens.
    /// </summary>
    public struct EvOpenMysteryBox
    {
        public MysteryBox mysteryBox;

        public EvOpenMysteryBox(MysteryBox mysteryBox)
        {
            this.mysteryBox = mysteryBox;
        }
    }
}
