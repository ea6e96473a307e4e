/*
 * Event structs for buying and spending consumables, and for the delayed-transaction and refresh
 * signals around them. Buy and spend events can carry a UnityAction for the receiver to call. The
 * empty structs carry no data, so their type alone is the message.
 */
using Assets.Scripts.Gameplay.Core;
using UnityEngine.Events;

namespace Assets.Scripts.Gameplay.UserProfile
{
	public struct EvBuyConsumableBundle
	{
		public readonly int bundleId;
		public readonly PlayerDataUpdateReason reason;
		public readonly PlayerDataUpdateLocation location;
		/// <summary>
		/// Callback sent with the request; it may be null.
		/// </summary>
		public readonly UnityAction onBuyConsumable;

		public EvBuyConsumableBundle (int bundleId, PlayerDataUpdateReason reason,
			PlayerDataUpdateLocation location, UnityAction onBuyConsumable)
		{
			this.bundleId = bundleId;
			this.reason = reason;
			this.location = location;
			this.onBuyConsumable = onBuyConsumable;
		}
	}
	
	public struct EvSpendConsumable
	{
		public readonly int count;
		public readonly bool delayed;
		public readonly PlayerDataUpdateReason reason;
		public readonly PlayerDataUpdateLocation location;
		public readonly ConsumableType type;
		public readonly UnityAction onSpendConsumable;

		/// <summary>
		/// Only type and count are required. For example, new EvSpendConsumable(t, 5) builds a
		/// request for 5 of t with delayed false, the default reason and location, and
		/// onSpendConsumable null.
		/// </summary>
		public EvSpendConsumable (ConsumableType type, int count, bool delayed = false,
			PlayerDataUpdateReason reason = default, PlayerDataUpdateLocation location = default, 
			UnityAction onSpendConsumable = null)
		{
			this.type = type;
			this.count = count;
			this.delayed = delayed;
			this.reason = reason;
			this.location = location;
			this.onSpendConsumable = onSpendConsumable;
		}
	}

	public struct EvDelayedTransactionAdded
	{
		public readonly ConsumableType type;

		public EvDelayedTransactionAdded (ConsumableType type)
		{
			this.type = type;
		}
	}

	/// <summary>
	/// Carries only reason and location, so it names no consumable type.
	/// </summary>
	public struct EvRemoveDelayedTransaction
	{
		public readonly PlayerDataUpdateReason reason;
		public readonly PlayerDataUpdateLocation location;

		public EvRemoveDelayedTransaction (PlayerDataUpdateReason reason, 
			PlayerDataUpdateLocation location)
		{
			this.reason = reason;
			this.location = location;
		}
	}

	public struct EvInitUserData
	{
	}

	public struct EvApplyDelayedConsumableChanges
	{
	}

	public struct EvConsumableChanged
	{
	}

	public struct EvCheatsChanged
	{
	}
}
