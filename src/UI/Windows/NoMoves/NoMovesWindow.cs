/*
 * Offers a configured power-up when no moves remain, and pauses the game timer while the window is
 * enabled. Start fills in the icon, the title and a description key made from the lowercased type
 * name.
 */
using Assets.Scripts.Gameplay.Core;
using Assets.Scripts.Gameplay.Core.Field;
using Assets.Scripts.Utils;
using Assets.Scripts.Utils.Timers;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Windows.NoMoves
{
    public class NoMovesWindow : Window
    {
        public ConsumableType powerUpType;
        public Image powerUpIcon;
        public UnityEventString powerUpName;
        public UnityEventString powerUpDesc;

        protected override void Start()
        {
            var cfg = GameplaySettings.Instance.GetConsumableSettings(powerUpType);
            powerUpIcon.sprite = cfg.icon180;
            powerUpName.Invoke(cfg.textTitle);
            powerUpDesc.Invoke("ui_window_use_confirmation_" + powerUpType.ToString().ToLower());
        }

        public void UsePowerUp()
        {
            // Close is passed along with the request instead of being called here, so the window
            // stays open until the power-up handler invokes it.
            EventManager.Broadcast(new EvUsePowerUp(GameplaySettings.Instance.GetPowerUpSettings(powerUpType), PowerUpReason.NoMoves, Close));
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            EventManager.Broadcast(new EvToggleGameTimer(false));
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            EventManager.Broadcast(new EvToggleGameTimer(true));
        }
    }
}
