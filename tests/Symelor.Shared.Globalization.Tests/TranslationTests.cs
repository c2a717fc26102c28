using System;
using System.IO;
using System.Text;
using Symelor.Shared.Globalization.Translation;
using Symelor.Shared.Globalization.Translation.TranslationProviders;
using Xunit;

namespace Symelor.Shared.Globalization.Tests
{
    /// <summary>
    /// Only the WPF-free part of the library (TranslationManager and the text file provider); Mono
    /// has no WPF.
    /// </summary>
    public class TranslationTests
    {
        /// <summary>
        /// As the program joins it: the Languages folder beside the executable first, then a
        /// plug-in's own folder. A key is taken from the first folder that has it; a key that no
        /// file holds comes back as "!KEY!".
        /// </summary>
        [Fact]
        public void TextIsTranslatedFromTheLanguageFilesAndAMissingKeyFallsBack()
        {
            var folder = Path.Combine(Path.GetTempPath(), "TranslationTests" + Guid.NewGuid().ToString("N"));
            var hostFolder = Path.Combine(folder, "Languages");
            var pluginFolder = Path.Combine(folder, "Plugins", "Languages");
            Directory.CreateDirectory(hostFolder);
            Directory.CreateDirectory(pluginFolder);
            try
            {
                File.WriteAllText(Path.Combine(hostFolder, "English.txt"),
                    "LNG_UI_CULTURE_NAME;en-US\r\nLNG_KEY;en\r\nLNG_NAME;English\r\nTaskVersionLabel;Version {0}\r\nWizardNextButton;Next >\r\n", Encoding.Unicode);
                File.WriteAllText(Path.Combine(hostFolder, "Deutsch.txt"),
                    "LNG_UI_CULTURE_NAME;de-DE\r\nLNG_KEY;de\r\nLNG_NAME;Deutsch\r\nTaskVersionLabel;Version {0} (de)\r\n", Encoding.Unicode);
                File.WriteAllText(Path.Combine(pluginFolder, "English.txt"),
                    "LNG_UI_CULTURE_NAME;en-US\r\nLNG_KEY;en\r\nLNG_NAME;English\r\nWizardNextButton;Plug-in next\r\nWizardPdFwFinishedTitle;Update finished;\\nRestart the programmer.\r\n", Encoding.Unicode);

                TranslationManager.RegisterTranslationProvider(new StandardTextTranslationProvider(hostFolder));
                TranslationManager.RegisterTranslationProvider(new StandardTextTranslationProvider(pluginFolder));
                TranslationManager.LoadLanguage("en");

                Assert.Equal("en", TranslationManager.CurrentLanguage.LanguageKey);
                Assert.Equal("Version 2.1", TranslationManager.Translate("TaskVersionLabel", "2.1"));
                Assert.Equal("Next >", TranslationManager.Translate("WizardNextButton"));
                Assert.Equal("Update finished;" + Environment.NewLine + "Restart the programmer.", TranslationManager.Translate("WizardPdFwFinishedTitle"));
                Assert.Equal("!NoSuchKey!", TranslationManager.Translate("NoSuchKey"));
                Assert.False(TranslationManager.ExistsKey("NoSuchKey"));
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        /// <summary>
        /// The English texts shipped beside the program form a complete language file.
        /// </summary>
        [Fact]
        public void ShippedEnglishTextsLoad()
        {
            var provider = new StandardTextTranslationProvider(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Languages"));
            provider.SearchLanguages();
            Assert.Contains(provider.AvailableLanguages, language => language.LanguageKey == "en");

            provider.LoadLanguage("en");
            Assert.Equal("en", provider.CurrentLanguage.LanguageKey);
            Assert.Equal("Current firmware version: 1.2", string.Format((string)provider.Translate("WizardUpdateBNetChooseFileActualFirmwareVersion"), "1.2"));
        }
    }
}
