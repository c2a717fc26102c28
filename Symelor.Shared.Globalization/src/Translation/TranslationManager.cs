/*
 * Static front end over an ordered list of translation providers, held by a lazily created
 * singleton. Each key is looked up in the providers in registration order. The first registered
 * provider alone decides the current and available languages, so those properties throw until a
 * provider is registered. Loading a language loads it in every provider, then sets the thread's UI
 * culture and raises three events in a fixed order.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using Symelor.Shared.Common;

namespace Symelor.Shared.Globalization.Translation
{
    public class TranslationManager
    {
        public delegate void LanguageChangedEvent();

        private static readonly object _LockObj = new object();
        private static TranslationManager _Instance;
        public static event LanguageChangedEvent LanguageChanged;
        public static event LanguageChangedEvent LanguageChangedPriority;
        public static event EventHandler<Common.EventArgs<CultureInfo>> LanguageChangedExtended;

        private TranslationManager()
        { }

        public static LanguageInfo CurrentLanguage
        {
            get
            {
                // Index 0 is the first registered provider; with none registered, this throws
                // ArgumentOutOfRangeException.
                return Instance.TranslationProviders[0].CurrentLanguage;
            }
        }

        public static List<LanguageInfo> AvailableLanguages
        {
            get
            {
                // Rescans on every read, so each access goes back to the provider's storage.
                Instance.TranslationProviders[0].SearchLanguages();
                return Instance.TranslationProviders[0].AvailableLanguages;
            }
        }

        /// <summary>
        /// Created under the lock on first access together with its empty provider list, so the
        /// list is never null.
        /// </summary>
        internal static TranslationManager Instance
        {
            get
            {
                lock (_LockObj)
                {
                    if (_Instance == null)
                    {
                        _Instance = new TranslationManager();
                        _Instance.TranslationProviders = new List<ITranslationProvider>();
                    }
                    return _Instance;
                }
            }
        }

        private IList<ITranslationProvider> TranslationProviders { get; set; }

        public static void RegisterTranslationProvider(ITranslationProvider provider)
        {
            if(!Instance.TranslationProviders.Contains(provider))
            {
                Instance.TranslationProviders.Add(provider);
                // A new provider at once loads the language for the UI culture's two-letter code,
                // for example "de" for de-DE, so it can translate before any LoadLanguage call.
                provider.LoadLanguage(CultureInfo.CurrentUICulture.TwoLetterISOLanguageName);
            }
        }

        public static void LoadLanguage(LanguageInfo languageInfo)
        {
            LoadLanguage(languageInfo.LanguageKey);
        }
        public static void LoadLanguage(string languageKey)
        {
            foreach(ITranslationProvider provider in Instance.TranslationProviders)
            {
                provider.LoadLanguage(languageKey);
            }
            // Only the first provider's CurrentLanguage decides whether the culture switches and
            // the events fire; if it is null, nothing is raised.
            LanguageInfo currentLanguageInfo = Instance.TranslationProviders[0].CurrentLanguage;
            if (currentLanguageInfo != null)
            {
                // Changes the UI culture of the calling thread only.
                Thread.CurrentThread.CurrentUICulture = currentLanguageInfo.CultureInfo;
                Instance.OnCurrentLanguageChanged(currentLanguageInfo);
            }
        }

        public static bool ExistsKey(string key)
        {
            if (string.IsNullOrEmpty(key)) return false;
            foreach (ITranslationProvider provider in Instance.TranslationProviders)
            {
                if (provider.Translate(key) != null)
                    return true;
            }
            return false;
        }

        public static string Translate(string key)
        {
            foreach (ITranslationProvider provider in Instance.TranslationProviders)
            {
                object translation = provider.Translate(key);
                if (translation != null)
                {
                    // A translation that is not a string comes back as null here, and the search
                    // stops rather than moving on to later providers.
                    return translation as string;
                }
            }
            // Unknown keys come back framed in exclamation marks, for example "!Save!", so they
            // stand out in the interface.
            return "!" + key + "!";
        }
        public static string Translate(string key, object arg0)
        {
            // Placeholders such as {0} are taken from the translated text, so the format string
            // varies with the loaded language.
            return string.Format(Translate(key), arg0);
        }
        public static string Translate(string key, object arg0, object arg1)
        {
            return string.Format(Translate(key), arg0, arg1);
        }
        public static string Translate(string key, object arg0, object arg1, object arg2)
        {
            return string.Format(Translate(key), arg0, arg1, arg2);
        }
        public static string Translate(string key, object[] args)
        {
            return string.Format(Translate(key), args);
        }
		public static string TranslateOrNull(string key)
		{
			if (key == null)
				return null;

			string translatedString = Translate(key);
			// Any result framed by '!' counts as missing, whether it is the marker from Translate
			// or real text shaped the same way.
			if (translatedString.StartsWith("!") && translatedString.EndsWith("!"))
			{
				return null;
			}
			else
			{
				return translatedString;
			}
		}

        private void OnCurrentLanguageChanged(LanguageInfo languageInfo)
        {
            // Priority handlers run first, then the extended event that
            // LanguageChangedEventManager forwards to weak listeners, then ordinary handlers.
            if (LanguageChangedPriority != null)
                LanguageChangedPriority();
            
            if (LanguageChangedExtended != null)
                LanguageChangedExtended(this, new Common.EventArgs<CultureInfo>() { Data = languageInfo.CultureInfo });

            if(LanguageChanged != null)
                LanguageChanged();
        }
    }
}
