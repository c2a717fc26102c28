/*
 * Describes one language by its key, its display name and a CultureInfo built from the key.
 */
using System.Globalization;

namespace Symelor.Shared.Globalization.Translation
{
    public class LanguageInfo
    {
        public string LanguageKey { get; set; }
        public CultureInfo CultureInfo { get; set; }
        public string LanguageDisplayName { get; set; }

        public LanguageInfo(string languageKey, string languageDisplayName)
        {
            LanguageKey = languageKey;
            LanguageDisplayName = languageDisplayName;
            // Throws for a key that is not a valid culture name.
            // StandardTextTranslationProvider.GetLanguage catches this and treats the file as
            // having no language.
            CultureInfo = new CultureInfo(languageKey);
        }

        public override string ToString()
        {
            return LanguageKey+" - "+LanguageDisplayName;
        }
    }
}
