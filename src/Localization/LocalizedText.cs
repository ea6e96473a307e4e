/*
 * Puts the translation of key into whichever of Text, TextMesh and TMP_Text sit on the same
 * object. It asks on Start, on each EvLocaleChanged, and whenever key or args change, by sending
 * SyncTranslation and using its result.
 */
using UnityEngine;
using Assets.Scripts.Utils;
using UnityEngine.UI;
using TMPro;

namespace Assets.Scripts.Localization
{
	[ExecuteInEditMode]
	public class LocalizedText : MonoBehaviour
	{
		public string key;
		/// <summary>
		/// Passed on as the format arguments; null until UpdateArgs sets it.
		/// </summary>
		public object[] args;
		Text uiText;
		TextMesh meshText;
		TMP_Text tmpText;

		public string Key
		{
			get
			{
				return key;
			}
		}

		public void Refresh ()
		{
			Localize ();
		}

		void Awake ()
		{
			uiText = gameObject.GetComponent<Text> ();
			meshText = gameObject.GetComponent<TextMesh> ();
			tmpText = gameObject.GetComponent<TMP_Text>();
		}

		void Start ()
		{
			Localize ();
		}

		void OnEnable ()
		{
			EventManager.Subscribe<EvLocaleChanged> (OnLocaleChanged);
		}

		void OnDisable ()
		{
			EventManager.Unsubscribe<EvLocaleChanged> (OnLocaleChanged);
		}

		void Localize ()
		{
			// Warns in play mode but still asks, so an empty key gets the service's fallback text.
			if (Application.isPlaying && string.IsNullOrEmpty (key)) {
				Debug.LogWarningFormat ("No key for localized text");
			}

			SetTextValue (EventManager.SyncBroadcast (new SyncTranslation (key, args)).result);
		}

		void SetTextValue (string text)
		{
			// Each component that is present gets the text, so more than one can be updated.
			if (uiText != null) {
				uiText.text = text;
			}
			if (meshText != null) {
				meshText.text = text;
			}
			if(tmpText != null) {
                tmpText.text = text;
            }
		}

		void OnLocaleChanged (EvLocaleChanged ev)
		{
			Localize ();
		}

		public void UpdateKey (string key)
		{
			this.key = key;
			Localize ();
		}

		public void UpdateArgs (object[] args)
		{
			this.args =args;
			Localize();
		}
    }
}
