/*
 * Contract for a translation source that finds languages, loads one by key or by info, and returns
 * a translation object for a key, or null when it has none.
 */
using System.Collections.Generic;

namespace Symelor.Shared.Globalization.Translation
{
    public interface ITranslationProvider
    {
        List<LanguageInfo> AvailableLanguages { get; }
        LanguageInfo CurrentLanguage { get; }

        void SearchLanguages();
        void LoadLanguage(LanguageInfo language);
        void LoadLanguage(string languageKey);

        object Translate(string key);
    }
}
