/*
 * Picks the active locale and answers translation queries. On enable it settles the locale: the
 * default in edit mode, otherwise the saved preference, otherwise the system language. It then
 * asks Applanga to update texts and subscribes to SyncTranslation and EvSetLocale. Setting
 * CurrentLocale to a new value saves it and broadcasts EvLocaleChanged, after which each
 * LocalizedText asks again. In the editor's play mode, an AutoTranslator supplies default texts to
 * pass to Applanga.
 */
using System.Collections.Generic;
using UnityEngine;
using Assets.Scripts.Utils;
using ApplangaSDK;
using ApplangaSDK.Unity;
using Assets.Scripts.Utils.Enums;

namespace Assets.Scripts.Localization
{
	public struct EvSetLocale
	{
		public readonly Locales locale;

		public EvSetLocale(Locales locale)
		{
			this.locale = locale;
		}
	}

	public class SyncTranslation
	{
		public readonly string key;
		public readonly object[] formatArgs;
		/// <summary>
		/// Starts empty, so a LocalizedText shows empty text when no service is listening.
		/// </summary>
		public string result = string.Empty;

		public SyncTranslation (string key, params object[] formatArgs)
		{
			this.key = key;
			this.formatArgs = formatArgs;
		}
	}

	[ExecuteInEditMode]
	public class LocalizationService : MonoBehaviour
	{
		[GameObject (typeof(AutoTranslator), true)]
		public UnityEngine.GameObject autoTranslatorPrefab;

		const Locales DEFAULT_LOCALE = Locales.en;
		const string USER_PREFERENCE_LOCALE_KEY = "LocalizeId";
		const string DEFAULT_TRANSLATION = "NO TRANSLATION";

		Locales currentLocale;
		AutoTranslator autoTranslatorOrNull;

		public Locales CurrentLocale
		{
			get
			{
				return currentLocale;
			}
			set
			{
				// Setting the current value again does nothing: no save and no broadcast.
				if (currentLocale != value)
				{
					currentLocale = value;
					PlayerPrefs.SetString(USER_PREFERENCE_LOCALE_KEY, currentLocale.ToString());
					EventManager.Broadcast(new EvLocaleChanged());
				}
			}
		}

		public void OnEnable ()
		{
			// Runs only in play mode inside the editor, and only once. ExecuteInEditMode also runs
			// this method in edit mode, where no translator is made.
			if (Application.isPlaying && Application.isEditor && !autoTranslatorOrNull) {
				autoTranslatorOrNull = Instantiate (autoTranslatorPrefab).GetComponent<AutoTranslator> ();
				DontDestroyOnLoad (autoTranslatorOrNull.gameObject);
			}
			RefreshTexts ();
			EventManager.Subscribe<SyncTranslation>(OnSyncTranslation);
			EventManager.Subscribe<EvSetLocale>(OnSetLocale);
		}

		public void OnDisable ()
		{
			EventManager.Unsubscribe<SyncTranslation>(OnSyncTranslation);
			EventManager.Unsubscribe<EvSetLocale>(OnSetLocale);
        }

		void OnSetLocale (EvSetLocale ev)
		{
			CurrentLocale = ev.locale;
        }

		public void RefreshTexts ()
		{
			ValidateCurrentLocale();
            // The update asks only for the current locale; the callback just logs whether it
            // worked.
            List<string> platforms = new List<string>() { CurrentLocale.ToString() };
			Applanga.Update(new List<string>(), platforms, (success) => 
			{
                Debug.LogFormat("Update texts completed for {0} success: {1}", CurrentLocale, success);
            });
		}

        void ValidateCurrentLocale()
        {
            if (!Application.isPlaying)
            {
                CurrentLocale = DEFAULT_LOCALE;
            }
            else
            {
                // A saved value wins; with nothing saved, the system language's locale name is
                // parsed instead.
                string strLocale = PlayerPrefs.GetString(USER_PREFERENCE_LOCALE_KEY, SystemLocale.ToString());
                try
                {
                    CurrentLocale = EnumUtils.Parse<Locales>(strLocale);
                }
                catch(System.ArgumentException)
                {
                    // A saved string that fails to parse falls back to the system language.
                    CurrentLocale = SystemLocale;
                }
            }
        }

        static Locales SystemLocale
        {
            get
            {
                // Only English and German map to their own locale; every other language gives en.
                switch(Application.systemLanguage)
                {
                    case SystemLanguage.English:
                        return Locales.en;
                    case SystemLanguage.German:
                        return Locales.de;
                }
                return Locales.en;
            }
        }

		void OnSyncTranslation (SyncTranslation ev)
		{
			// The editor's default text for the key is passed to Applanga as the fallback. Without
			// a translator or a non-empty entry, the fallback is "NO TRANSLATION".
			if (autoTranslatorOrNull)
			{
				string translation = autoTranslatorOrNull.GetTranslation(ev.key);
				if(!string.IsNullOrEmpty(translation))
				{
                    ev.result = Applanga.GetString(ev.key, translation, ev.formatArgs);
                    return;
				}
			}
            ev.result = Applanga.GetString(ev.key, DEFAULT_TRANSLATION, ev.formatArgs);
        }
    }
}
