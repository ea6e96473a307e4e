/*
 * Query for one power-up type. If nobody answers, cooldown stays false and progress stays zero.
 */
using Assets.Scripts.Gameplay.Core;

namespace Assets.Scripts.UI.PowerUps
{
	public class SyncPowerUpCooldown
	{
		public ConsumableType powerUpType;

		public bool cooldown;
		public float progress;

		public SyncPowerUpCooldown(ConsumableType powerUpType)
		{
			this.powerUpType = powerUpType;
		}
	}
}
