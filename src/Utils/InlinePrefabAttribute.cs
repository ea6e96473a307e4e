/*
 * Parameterless inspector marker attribute; only its presence on a field carries meaning.
 */
using UnityEngine;

namespace Assets.Scripts.Utils
{
	public class InlinePrefabAttribute : PropertyAttribute
	{
		public InlinePrefabAttribute()
		{
		}
	}
}
