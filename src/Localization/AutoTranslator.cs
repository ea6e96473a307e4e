/*
 * Holds key-to-default-text pairs set in the inspector, which LocalizationService uses in the
 * editor as fallback texts.
 */
using System;
using UnityEngine;

namespace Assets.Scripts.Localization
{
	[Serializable]
	public struct TextForTranslation
	{
		public string textId;
		public string defaultTranslation;

		public TextForTranslation (string textId, string defaultTranslation)
		{
			this.textId = textId;
			this.defaultTranslation = defaultTranslation;
		}
	}

	public class AutoTranslator : MonoBehaviour
	{
		[SerializeField]
		public TextForTranslation[] texts = new TextForTranslation[]{};

		public string GetTranslation (string textId)
		{
			// Linear search where the first entry with an equal id wins. A missing id returns an
			// empty string, which the service treats as no entry.
			foreach (var text in texts) {
				if (text.textId == textId) {
					return text.defaultTranslation;
				}
			}
			return string.Empty;
		}
	}
}
