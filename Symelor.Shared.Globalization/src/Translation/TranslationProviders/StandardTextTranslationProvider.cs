/*
 * Reads translations from UTF-16 ".txt" files in a folder, by default "Languages" next to the
 * entry assembly. Each line has the form key;value. A file counts as a language only once it
 * defines the LNG_UI_CULTURE_NAME, LNG_KEY and LNG_NAME entries. Loading rescans the folder and
 * picks the file whose key matches. Failing a match, it tries the UI culture, then "en", then the
 * first file, and fills the dictionary that Translate reads.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;

namespace Symelor.Shared.Globalization.Translation.TranslationProviders
{
    public class StandardTextTranslationProvider : ITranslationProvider
    {
        /// <summary>
        /// If this folder does not exist, no languages are found and loading leaves the dictionary
        /// empty.
        /// </summary>
        public string Path { get; set; }

        /// <summary>
        /// Null until SearchLanguages runs.
        /// </summary>
        public List<LanguageInfo> AvailableLanguages { get; private set; }

        /// <summary>
        /// Set from the header of the loaded file. LoadLanguageInternal leaves it unchanged when
        /// the folder holds no files, even though it clears the translations.
        /// </summary>
        public LanguageInfo CurrentLanguage { get; private set; }

        /// <summary>
        /// Values are Translation objects keyed by their own key; Translate casts them back.
        /// </summary>
        private Dictionary<string, object> Translations { get; set; }

        private readonly string Extension = "txt";
        private readonly char[] TextDelimiters = new char[] { ';' };
        private readonly string CultureKey = "LNG_UI_CULTURE_NAME";
        private readonly string LanguageKey = "LNG_KEY";
        private readonly string LanguageName = "LNG_NAME";

        public StandardTextTranslationProvider()
        {
            Translations = new Dictionary<string, object>();
            // When Location is empty, Path stays null, and Directory.Exists(null) returns false,
            // so no files are ever found.
            string executableFilePath = Assembly.GetEntryAssembly().Location;
            if (!string.IsNullOrEmpty(executableFilePath))
            {
                Path = new FileInfo(executableFilePath).DirectoryName + "\\Languages";
            }
        }

        public StandardTextTranslationProvider(string path)
        {
            Translations = new Dictionary<string, object>();
            Path = path;
        }

        public void SearchLanguages()
        {
            // Null means the folder is missing; this yields an empty list rather than a null one.
            string[] filesFullPath = GetLanguageFiles();

            if (filesFullPath != null)
            {
                List<LanguageInfo> foundLanguages = new List<LanguageInfo>();

                foreach (string fullFileName in filesFullPath)
                {
                    // Each file is opened and read up to the end of its header; files missing any
                    // of the three header entries are left out.
                    LanguageInfo languageInfo = GetLanguage(fullFileName);
                    if (languageInfo != null)
                    {
                        foundLanguages.Add(languageInfo);
                    }
                }
                AvailableLanguages = foundLanguages;
            }
            else
            {
                AvailableLanguages = new List<LanguageInfo>();
            }
        }

        public void LoadLanguage(LanguageInfo requestedLanguage)
        {
            LoadLanguageInternal(requestedLanguage.LanguageKey);
        }
        public void LoadLanguage(string languageKey)
        {
            LoadLanguageInternal(languageKey);
        }

        public object Translate(string key)
        {
            if (Translations.ContainsKey(key))
            {
                // Returns the text, which may be empty. Null is returned only for an absent key,
                // which lets the manager try the next provider.
                return (Translations[key] as Translation).Text;
            }
            return null;
        }

        private void LoadLanguageInternal(string languageKey)
        {
            // Cleared first, so if the folder has no files the provider ends up with no
            // translations at all.
            Translations.Clear();
            string[] languageFiles = GetLanguageFiles();

            if (languageFiles != null && languageFiles.Length > 0)
            {
                bool found = false;

                if (languageKey != null)
                {
                    foreach (var item in languageFiles)
                    {
                        // The null-conditional skips files without a valid header rather than
                        // throwing.
                        if (languageKey.Equals(GetLanguage(item)?.LanguageKey))
                        {
                            found = true;
                            LoadLanguageFile(item);
							break;
                        }
                    }
                }

                // A null key, or one matching no file, falls through to the default rules.
                if (!found)
                {
                    LoadDefaultLanguage(languageFiles);
                }
            }
        }

        private void LoadDefaultLanguage(string[] languageFiles)
        {
            // get system language if existing
            string cultureLanguageKey = Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName;
            // Compares only the two-letter code, for example "fr" for fr-CA, against each file's
            // LNG_KEY value.
            foreach (string languageFile in languageFiles)
            {
                if (cultureLanguageKey.Equals(GetLanguage(languageFile)?.LanguageKey))
                {
                    LoadLanguageFile(languageFile);
                    return;
                }
            }

            // if not found, then default to EN or first one available
            cultureLanguageKey = "en";
            foreach (string languageFile in languageFiles)
            {
                if (cultureLanguageKey.Equals(GetLanguage(languageFile)?.LanguageKey))
                {
                    LoadLanguageFile(languageFile);
                    return;
                }
            }

            // if not found, just load the first one.
            LoadLanguageFile(languageFiles[0]);
            return;
        }

        private LanguageInfo GetLanguage(string fullFileName)
        {
            if (File.Exists(fullFileName))
            {
                // Reads the file as UTF-16 (Encoding.Unicode); a byte order mark, if present, lets
                // StreamReader switch to the marked encoding.
                using (StreamReader reader = new StreamReader(fullFileName, Encoding.Unicode))
                {
                    string line;
                    string languageKey = null;
                    string cultureInfoName = null;
                    string languageName = null;

                    while ((line = reader.ReadLine()) != null)
                    {
                        Translation translation = GetTranslation(line);
                        if (translation != null)
                        {
                            if (translation.Key.Equals(CultureKey))
                                cultureInfoName = translation.Text;
                            if (translation.Key.Equals(LanguageKey))
                                languageKey = translation.Text;
                            if (translation.Key.Equals(LanguageName))
                                languageName = translation.Text;
                        }

                        // Returns as soon as all three header values are seen, so later lines are
                        // not read. The culture entry is required, but the LanguageInfo culture is
                        // built from LNG_KEY.
                        if (cultureInfoName != null && languageKey != null && languageName != null)
                        {
                            try
                            {
                                // The LanguageInfo constructor throws for a key that is not a
                                // culture name; such a file is then treated as having no language.
                                return new LanguageInfo(languageKey, languageName);
                            }
                            catch
                            {
                                return null;
                            }
                        }
                    }
                }
            }
            return null;
        }

        private string[] GetLanguageFiles()
        {
            if (Directory.Exists(Path))
            {
                return Directory.GetFiles(Path, "*." + Extension);
            }
            return null;
        }

        private Translation GetTranslation(string line)
        {
            if (!string.IsNullOrEmpty(line))
            {
                // Splits at the first ';' only, so values may contain semicolons: "MSG;a;b" gives
                // key "MSG" and value "a;b".
                int delimiterIndex = line.IndexOf(TextDelimiters[0], 0, line.Length);
                // Index 0 (empty key) and -1 (no delimiter) both discard the line.
                if (delimiterIndex > 0)
                {
                    string key = line.Remove(delimiterIndex, line.Length - delimiterIndex);
                    string value = line.Remove(0, delimiterIndex + 1);

                    // Tabulator
                    value = value.Replace(@"\t", "+*+");
                    // The two-character escape \t becomes a real tab by way of the marker "+*+".
                    // Any "+*+" already in the text becomes a tab as well.
                    value = value.Replace("+*+", "\t");
                    // LineBreak
                    value = value.Replace(@"\n", Environment.NewLine);

                    // Both the \n escape and {LineBreak} become Environment.NewLine.
                    return new Translation(key, value.Replace("{LineBreak}", Environment.NewLine));
                }
            }
            return null;
        }
        private void LoadLanguageFile(string fullFileName)
        {
            Translations.Clear();

            using (StreamReader reader = new StreamReader(fullFileName, Encoding.Unicode))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    Translation translation = GetTranslation(line);
                    if (translation != null)
                    {
                        // Add throws ArgumentException if a key repeats within one file.
                        Translations.Add(translation.Key, translation);
                    }
                }
            }
            // Reads the file a second time to take CurrentLanguage from its header. A file without
            // a valid header sets it to null, and TranslationManager then raises no change events.
            CurrentLanguage = GetLanguage(fullFileName);
        }
	}
}
