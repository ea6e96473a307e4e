/*
 * Editor record pairing a product id with its icon sprite.
 */
using System;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Scripts.Gameplay.UserProfile
{
	[Serializable]
	public struct ProductDesc
	{
	    public string id;
		
	    [NotNull]
	    public Sprite icon;
	}
}
