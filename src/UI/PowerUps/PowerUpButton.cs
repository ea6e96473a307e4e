using Assets.Scripts.Gameplay.Core;
using Assets.Scripts.Gameplay.Core.Field;
using Assets.Scripts.Utils;
using UnityEngine;

namespace Assets.Scripts.UI.PowerUps
{
	/// <summary>
	/// A game HUD power-up button: uses its power-up through PowerUps (EvUsePowerUp) unless its handler
	/// still reports a cooldown (SyncPowerUpCooldown), and shows the cooldown the handlers report (asked again each time the game HUD shows).
	/// </summary>
	public class PowerUpButton : MonoBehaviour
	{
		public ConsumableType type;
		public UnityEventBool cooldown;

		private void OnEnable()
		{
			EventManager.Subscribe<EvPowerUpCooldownStart>(OnCooldownStart);
			EventManager.Subscribe<EvPowerUpCooldownComplete>(OnCooldownComplete);
			EventManager.Subscribe<EvGameHUDEnabled>(OnGameHUDEnabled);
		}

		private void OnDisable()
		{
			EventManager.Unsubscribe<EvPowerUpCooldownStart>(OnCooldownStart);
			EventManager.Unsubscribe<EvPowerUpCooldownComplete>(OnCooldownComplete);
			EventManager.Unsubscribe<EvGameHUDEnabled>(OnGameHUDEnabled);
		}

		private void OnGameHUDEnabled(EvGameHUDEnabled ev)
		{
			cooldown.Invoke(EventManager.SyncBroadcast(new SyncPowerUpCooldown(type)).cooldown);
		}

		private void OnCooldownStart(EvPowerUpCooldownStart ev)
		{
			if (ev.powerUpType == type)
			{
				cooldown.Invoke(true);
			}
		}

		private void OnCooldownComplete(EvPowerUpCooldownComplete ev)
		{
			if (ev.powerUpType == type)
			{
				cooldown.Invoke(false);
			}
		}

		public void UsePowerUp()
		{
			if (!EventManager.SyncBroadcast(new SyncPowerUpCooldown(type)).cooldown)
			{
				EventManager.Broadcast(new EvUsePowerUp(GameplaySettings.Instance.GetPowerUpSettings(type), PowerUpReason.None, null));
			}
		}
	}
}
