/*
 * Message types for the player's consumables and shop, sent through EventManager. Sync classes are
 * questions: the constructor fixes what is asked, and a subscribed handler writes the answer into
 * a public field. Because they are classes, the sender sees the handler's write, which a copied
 * struct would lose. Ev structs are one-way notices or requests that carry a consumable type, a
 * count, and a reason and location for the change.
 */
using Assets.Scripts.Gameplay.Core;
using Assets.Scripts.UI.Windows.Common;

namespace Assets.Scripts.Gameplay.UserProfile
{
	public class SyncUserID
	{
		/// <summary>
		/// Stays null when no handler answers.
		/// </summary>
		public string userId;
	}
	
	public class SyncConsumable
	{
		/// <summary>
		/// Written by the handler; stays 0 when no one answers.
		/// </summary>
		public int count;
		public ConsumableType type;

		public SyncConsumable (ConsumableType type)
		{
			this.type = type;
		}
	}

    public class SyncResetPlayerProgress
    {
        /// <summary>
        /// Reads false unless a handler sets it.
        /// </summary>
        public bool success;
    }

	public class SyncConsumableId
	{
		public readonly ConsumableType type;
		public int consumableId;

		public SyncConsumableId (ConsumableType type)
		{
			this.type = type;
		}
	}

	/// <summary>
	/// Asks for the type behind a numeric id: the id and flag are fixed at construction and the
	/// handler writes type.
	/// </summary>
	internal class SyncConsumableType
	{
		public readonly int consumbaleId;
		public readonly bool isCurrency;
		public ConsumableType type;

		public SyncConsumableType (int consumbaleId, bool isCurrency)
		{
			this.consumbaleId = consumbaleId;
			this.isCurrency = isCurrency;
		}
	}

	/// <summary>
	/// Unlike EvConsumableSpent, count and type here are writable fields.
	/// </summary>
	public struct EvConsumableAdded
	{
		public int count;
		public ConsumableType type;
		public readonly PlayerDataUpdateReason reason;
		public readonly PlayerDataUpdateLocation location;

		public EvConsumableAdded (ConsumableType type, int count, PlayerDataUpdateReason reason,
			PlayerDataUpdateLocation location)
		{
			this.type = type;
			this.count = count;
			this.reason = reason;
			this.location = location;
		}
	}

	public struct EvConsumableSpent
	{
		public readonly ConsumableType type;
		public readonly int count;
		public readonly PlayerDataUpdateReason reason;
		public readonly PlayerDataUpdateLocation location;

		public EvConsumableSpent (ConsumableType type, int count, PlayerDataUpdateReason reason,
			PlayerDataUpdateLocation location)
		{
			this.type = type;
			this.count = count;
			this.reason = reason;
			this.location = location;
		}
	}

	public struct EvAddConsumable
	{
		public readonly int count;
		public readonly bool delayed;
		public readonly ConsumableType type;
		public readonly PlayerDataUpdateReason reason;
		public readonly PlayerDataUpdateLocation location;

		public EvAddConsumable (ConsumableType type, int count, bool delayed,
			PlayerDataUpdateReason reason, PlayerDataUpdateLocation location)
		{
			this.type = type;
			this.count = count;
			this.delayed = delayed;
			this.reason = reason;
			this.location = location;
		}
	}

	public class SyncShopEntries
	{
		public readonly ShopType shopType;
		/// <summary>
		/// Stays null when no handler fills it for shopType.
		/// </summary>
		public ConsumableType[] entries;

		public SyncShopEntries (ShopType shopType)
		{
			this.shopType = shopType;
		}
	}

	/// <summary>
	/// Asks for the description of one bundle in one shop, priced in one consumable; the answer
	/// goes into desc.
	/// </summary>
	public class SyncBundleDesc
	{
		public readonly ConsumableType type;
		public readonly ShopType shopType;
		public readonly ConsumableType priceType;
		public BundleDesc desc;

		public SyncBundleDesc (ConsumableType type, ShopType shopType, ConsumableType priceType)
		{
			this.type = type;
			this.shopType = shopType;
			this.priceType = priceType;
		}
	}
}
