/*
 * Event saying the cooldown of the given power-up type has finished.
 */
using Assets.Scripts.Gameplay.Core;

namespace Assets.Scripts.UI.PowerUps
{
	public struct EvPowerUpCooldownComplete
	{
		public ConsumableType powerUpType;

		public EvPowerUpCooldownComplete(ConsumableType powerUpType)
		{
			this.powerUpType = powerUpType;
		}
	}
}
