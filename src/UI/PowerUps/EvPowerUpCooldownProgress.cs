/*
 * Event carrying the cooldown progress value for the given power-up type.
 */
using Assets.Scripts.Gameplay.Core;

namespace Assets.Scripts.UI.PowerUps
{
	public struct EvPowerUpCooldownProgress
	{
		public ConsumableType powerUpType;
		public float progress;

		public EvPowerUpCooldownProgress(ConsumableType powerUpType, float progress)
		{
			this.powerUpType = powerUpType;
			this.progress = progress;
		}
	}
}
