/*
 * Shows a reward's icon and a "+count" label, and attaches itself through the required
 * BoneFollower to the box skeleton's item_attach bone. Init uses the follower that Awake fetches.
 */
using Assets.Scripts.Gameplay.Core;
using Assets.Scripts.Utils;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Windows.MysteryBox
{
    [RequireComponent(typeof(BoneFollower))]
    public class MysteryBoxRewardView : MonoBehaviour
    {
        public Image image;
        public Text text;

        private BoneFollower follower;

        private void Awake()
        {
            follower = GetComponent<BoneFollower>();
        }

        public void Init(SkeletonRenderer renderer, RewardDesc cfg)
        {
            image.sprite = GameplaySettings.Instance.GetConsumableSettings(cfg.type).icon180;
            image.SetNativeSize();
            text.text = "+" + cfg.count;

            follower.skeletonRenderer = renderer;
            follower.boneName = "item_attach";
            follower.followLocalScale = true;
        }
    }
}
