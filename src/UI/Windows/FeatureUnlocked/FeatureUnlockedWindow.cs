/*
 * Window context that shows a consumable's title, description and large icon. All three come from
 * the gameplay settings for the type passed to Init.
 */
using Assets.Scripts.Gameplay.Core;
using Assets.Scripts.Utils;
using JetBrains.Annotations;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Windows.FeatureUnlocked
{
    public class FeatureUnlockedWindow : UnityEngine.MonoBehaviour, IWindowContext<ConsumableType>
    {
        public UnityEventString updateTitle;
        public UnityEventString updateDesc;

        [NotNull]
        public Image icon;

        public void Init(ConsumableType type)
        {
            var cfg = GameplaySettings.Instance.GetConsumableSettings(type);
            updateTitle.Invoke(cfg.textTitle);
            updateDesc.Invoke(cfg.textDesc);
            icon.sprite = cfg.icon300;
        }
    }
}
