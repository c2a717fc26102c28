using System;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Windows;
using Symelor.Shared.Globalization.Translation;

namespace Symelor.Est.Plugin.ActuatorUpdate.Logic.ActuatorFirmware
{
    /// <summary>
    /// Checks the signature of a package's actuator firmware file (RSA with SHA1) against the
    /// embedded public key and tells the user when a package is refused.
    /// </summary>
    public static class FirmwareSignatureVisualizer
    {
        private static RSACryptoServiceProvider PublicCryptoProvider { get; set; }

        static FirmwareSignatureVisualizer()
        {
            Assembly executingAssembly = Assembly.GetExecutingAssembly();
            StreamReader reader = new StreamReader(executingAssembly.GetManifestResourceStream("Symelor.Est.Plugin.ActuatorUpdate.Resources.PublicOnlyKey.txt"));

            PublicCryptoProvider = new RSACryptoServiceProvider();
            PublicCryptoProvider.FromXmlString(reader.ReadToEnd());
        }

        /// <summary>
        /// True when the package was read and its firmware file is signed; otherwise, unless
        /// silent, a message says why the file is refused.
        /// </summary>
        public static bool CheckAndShowMessage(ActuatorFirmwareData data, string fullFileName, bool isSilent)
        {
            string messageKey;

            if (data == null)
            {
                messageKey = "WizardUpdateActuatorChooseFilesFileInvalidMsg";
            }
            else if (CheckSignature(data))
            {
                return true;
            }
            else
            {
                messageKey = "WizardUpdateActuatorChooseFilesNoOrWrongSignatureMsg";
            }

            if (!isSilent)
            {
                ShowMessage(messageKey, fullFileName);
            }

            return false;
        }

        private static bool CheckSignature(ActuatorFirmwareData data)
        {
            if (data.ActuatorFirmwareFileInfo != null && data.Signature != null)
            {
                return PublicCryptoProvider.VerifyData(data.ActuatorFirmwareFileInfo.Data, new SHA1CryptoServiceProvider(), data.Signature);
            }

            return false;
        }

        private static void ShowMessage(string messageKey, string fullFileName)
        {
            MessageBox.Show(String.Format(TranslationManager.Translate(messageKey), fullFileName),
                TranslationManager.Translate("MainWindowApplicationName"), MessageBoxButton.OK, MessageBoxImage.Hand);
        }
    }
}
