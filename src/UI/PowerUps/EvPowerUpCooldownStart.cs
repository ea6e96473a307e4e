/*
 * Event saying a cooldown has begun for the given power-up type.
 */
using Assets.Scripts.Gameplay.Core;

namespace Assets.Scripts.UI.PowerUps
{
	public struct EvPowerUpCooldownStart
	{
		public ConsumableType powerUpType;

		public EvPowerUpCooldownStart(ConsumableType powerUpType)
		{
			this.powerUpType = powerUpType;
		}
	}
}
