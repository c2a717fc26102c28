using System;
using System.Linq;
using System.Reflection;

using Symelor.Shared.Common.Extensions;
using Symelor.Shared.Diagnostics;

namespace Symelor.Garlenor.PumoriController.Misc
{
    /// <summary>
    /// Structure for holding information about the existing firmware versions.
    /// </summary>
    [Serializable]
    public class FirmwareVersion
    {
        /// <summary>
        /// Gets the original version string.
        /// </summary>
        /// <value>
        /// The version string.
        /// </value>
        public string OriginalVersionString { get; private set; }

        /// <summary>
        /// Gets the product code.
        /// </summary>
        /// <value>
        /// The product code.
        /// </value>
        public string ProductCode { get; private set; }

        /// <summary>
        /// Gets the major version.
        /// </summary>
        /// <value>
        /// The major version.
        /// </value>
        public int MajorVersion { get; private set; }

        /// <summary>
        /// Gets the minor version.
        /// </summary>
        /// <value>
        /// The minor version.
        /// </value>
        public int MinorVersion { get; private set; }

        /// <summary>
        /// Gets the version add.
        /// </summary>
        /// <value>
        /// The version add.
        /// </value>
        public string VersionAdd { get; private set; }

        /// <summary>
        /// Gets the type of the firmware.
        /// </summary>
        /// <value>
        /// The type of the firmware.
        /// </value>
        public FirmwareType FirmwareType { get; private set; }

        /// <summary>
        /// Gets the used code page.
        /// </summary>
        /// <value>
        /// The used code page.
        /// </value>
        public StringEncoding UsedCodePage { get; private set; }

        /// <summary>
        /// Gets the correct number (out of <seealso cref="string"/>).
        /// </summary>
        /// <param name="numberString"></param>
        /// <returns></returns>
        private int GetNumber(string numberString)
        {
            // Convert.ToInt32 returns 0 for null and throws for text that is not a number; the
            // throw is caught, so any unparsable field also reads as 0.
            try
            {
                return Convert.ToInt32(numberString);
            }
            catch
            {
                if (Logger.IsOn)
                {
                    Logger.Log(MethodInfo.GetCurrentMethod(), LogLevel.Warn, string.Format("Could not convert the string '{0}' to a number.", numberString));
                }

                return 0;
            }
        }

        /// <summary>
        /// Gets the type of the firmware from string.
        /// </summary>
        /// <param name="firmwareTypeString"></param>
        /// <returns></returns>
        private FirmwareType GetFirmwareType(string firmwareTypeString)
        {
            // Only a single character is read; anything other than "P" or "T" becomes Undefined.
            switch (firmwareTypeString)
            {
                case "P":
                    return FirmwareType.Release;

                case "T":
                    return FirmwareType.Test;

                default:
                    return FirmwareType.Undefined;
            }
        }

        /// <summary>
        /// Gets the code page.
        /// </summary>
        /// <param name="codePageString"></param>
        /// <returns></returns>
        private StringEncoding GetCodePage(string codePageString)
        {
            // These letters come from a different position of the version string, so "P" here is
            // unrelated to the "P" firmware type. "L" has no mapping.
            switch (codePageString)
            {
                case "A":
                    return StringEncoding.Latin1;
                case "B":
                    return StringEncoding.Latin2;
                case "C":
                    return StringEncoding.Latin3;
                case "D":
                    return StringEncoding.Latin4;
                case "E":
                    return StringEncoding.Cyrillic;
                case "F":
                    return StringEncoding.Arabic;
                case "G":
                    return StringEncoding.Greek;
                case "H":
                    return StringEncoding.Hebrew;
                case "I":
                    return StringEncoding.Turkish;
                case "J":
                    return StringEncoding.Latin6;
                case "K":
                    return StringEncoding.Unicode;
                case "M":
                    return StringEncoding.Cyrillic1251;
                case "N":
                    return StringEncoding.Latin1252;
                case "O":
                    return StringEncoding.SchneiderLatin16one;
                case "P":
                    return StringEncoding.EuroLatin1252;
                default:
                    if (Logger.IsOn)
                    {
                        Logger.Log(MethodInfo.GetCurrentMethod(), LogLevel.Warn, string.Format("Could not resolve the code page. The indicating character is '{0}'.", codePageString));
                    }
                    // Unknown letters fall back to the same encoding as "O", so the result alone
                    // cannot tell a real "O" from an unresolved letter.
                    return StringEncoding.SchneiderLatin16one;
            }
        }

        /// <summary>
        /// Internal constructor.
        /// </summary>
        /// <param name="firmwareVersionString"></param>
        internal FirmwareVersion(string firmwareVersionString)
        {
            OriginalVersionString = firmwareVersionString;

            // Only a string of exactly 12 characters is parsed; for any other length every
            // property except OriginalVersionString keeps its default value. The string must not
            // be null.
            if (firmwareVersionString.Length == 12)
            {
                // Layout by index: 0-2 product code, 4-5 major, 7-8 minor, 9 firmware type, 10
                // code page, 11 version add. Characters 3 and 6 are never read.
                ProductCode = firmwareVersionString.Substring(0, 3);
                // A two-digit field such as "07" yields 7, and a malformed field yields 0 rather
                // than failing construction.
                MajorVersion = GetNumber(firmwareVersionString.Substring(4, 2));
                MinorVersion = GetNumber(firmwareVersionString.Substring(7, 2));
                FirmwareType = GetFirmwareType(firmwareVersionString.Substring(9, 1));
                UsedCodePage = GetCodePage(firmwareVersionString.Substring(10, 1));
                VersionAdd = firmwareVersionString.Substring(11, 1);
            }
        }
    }
}
