/*
 * Editor record assigning a sound to a power-up consumable type.
 */
using System;
using Assets.Scripts.Gameplay.Core;
using Assets.Scripts.Utils.Audio;

namespace Assets.Scripts.UI.PowerUps
{
	[Serializable]
	public struct PowerUpSettings
	{
	    public ConsumableType type;
		public Sound soundId;
	}
}
