/*
 * An event that sets the tile set, given as a ConsumableType, and a query that reads the current
 * one.
 */
using Assets.Scripts.Gameplay.Core;

namespace Assets.Scripts.Gameplay.UserProfile
{
	public struct EvSetTileSetType
	{
		public ConsumableType tileSetType;

		public EvSetTileSetType (ConsumableType tileSetType)
		{
			this.tileSetType = tileSetType;
		}
	}

	public class SyncCurrentTileSetType
	{
		public ConsumableType tileSetType;
	}
}
