using System;



using Symelor.Shared.Common.Extensions;
using Symelor.Garlenor.DTO.MediaApplications.Configurations.DesFireFiles;
using Symelor.Garlenor.DTO;
using Symelor.Shared.Common.Timing;
using DesFireFileType = Symelor.Garlenor.DTO.MediaApplications.Configurations.DesFireFiles.DesFireFileType;
using EncryptionType = Symelor.Garlenor.DTO.MediaApplications.Configurations.DesFireFiles.EncryptionType;

namespace Symelor.Garlenor.FileHandler.Converter.Json.BaseTypeConverter
{
    /// <summary>
    /// The json extensions class for simplified data type handling.
    /// </summary>
    internal static class JsonExtensions
    {
        /// <summary>
        /// Flag lists are split only on comma plus space, the form Enum.ToString gives for flag
        /// values; "A,B" stays one token and fails to parse.
        /// </summary>
        private const string DefaultEnumerationSeparator = ", ";

        /// <summary>
        /// Converts the specified Nullable<Guid> value to string.
        /// </summary>
        /// <param name="value">The Nullable<Guid> to convert</param>
        /// <returns>The converted string.</returns>
        public static string ConvertToString(this Guid? value)
        {
            // A missing Guid becomes an empty string, which ConvertToGuid turns back into null.
            if (!value.HasValue)
            {
                return string.Empty;
            }

            return value.Value.ToString();
        }

        /// <summary>
        /// Converts the specified string value to Nullable<Guid>.
        /// </summary>
        /// <param name="value">The string to convert</param>
        /// <returns>The converted Nullable<Guid>.</returns>
        public static Guid? ConvertToGuid(this string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return null;
            }

            // Throws on text that is not a Guid; only null and empty are caught.
            return new Guid(value);
        }

        /// <summary>
        /// Converts the specified string value to Nullable.
        /// </summary>
        /// <typeparam name="TEnum">The Enumeration type to convert</typeparam>
        /// <param name="value">The enumeration value to convert.</param>
        /// <returns>The converted Enumeration</returns>
        public static TEnum? ConvertToNullableEnum<TEnum>(this string value) where TEnum : struct
        {
            if (string.IsNullOrEmpty(value))
            {
                return null;
            }

            // Case-insensitive parse; unknown names give null instead of an exception.
            try
            {
                return (TEnum)Enum.Parse(typeof(TEnum), value, true);
            }
            catch (Exception ex)
            {
                return null;
            }
        }


        /// <summary>
        /// Converts the specified string value to Enumeration.
        /// </summary>
        /// <typeparam name="TEnum">The Enumeration type to convert</typeparam>
        /// <param name="value">The enumeration value to convert.</param>
        /// <returns>The converted Enumeration</returns>
        public static TEnum ConvertToEnum<TEnum>(this string value) where TEnum : struct
        {
            // Null, empty or unknown text falls back to the enum's first declared value by numeric
            // order, not to default(TEnum).
            try
            {
                return (TEnum)Enum.Parse(typeof(TEnum), value, true);
            }
            catch (Exception ex)
            {
                return ((TEnum[])Enum.GetValues(typeof(TEnum)))[0];
            }
        }

        /// <summary>
        /// Converts the specified string value to Flagged Enumeration.
        /// </summary>
        /// <typeparam name="TEnum">The Enumeration type to convert</typeparam>
        /// <param name="value">The enumeration value to convert.</param>
        /// <returns>The converted Flagged Enumeration</returns>
        /// <remarks>The string value format has to be "FlaggValue1, FlaggValue2, FlaggValue3".</remarks>
        public static TEnum ConvertToFlaggedEnum<TEnum>(this string value) where TEnum : struct
        {
            try
            {
                // Empty tokens are removed, so an empty string gives zero tokens and the default
                // value. A null string throws inside the try and also gives the default.
                var valuesInText = value.Split(new[] { DefaultEnumerationSeparator }, StringSplitOptions.RemoveEmptyEntries);
                if (valuesInText.Length == 0)
                {
                    return default(TEnum);
                }

                byte enumAsValue = 0x00;
                foreach (var val in valuesInText)
                {
                    // Each flag is cast to byte, so this suits only byte-backed enums; the boxed
                    // byte must match the enum's underlying type or the final unbox throws and the
                    // default is returned.
                    enumAsValue |= (byte)Enum.Parse(typeof(TEnum), val, true);
                }

                // One unparsable name anywhere discards all flags, since the whole result falls
                // back to the default.
                return (TEnum)(object)enumAsValue;
            }
            catch (Exception ex)
            {
                return default(TEnum);
            }
        }


        /// <summary>
        /// Converts the specified string value to Flagged Enumeration.
        /// </summary>
        /// <typeparam name="TEnum">The Enumeration type to convert</typeparam>
        /// <param name="value">The enumeration value to convert.</param>
        /// <returns>The converted Flagged Enumeration</returns>
        /// <remarks>The string value format has to be "FlaggValue1, FlaggValue2, FlaggValue3".</remarks>
        public static TEnum ConvertToFlaggedEnumUInt16<TEnum>(this string value) where TEnum : struct
        {
            try
            {
                var valuesInText = value.Split(new[] { DefaultEnumerationSeparator }, StringSplitOptions.RemoveEmptyEntries);
                if (valuesInText.Length == 0)
                {
                    return default(TEnum);
                }

                ushort enumAsValue = 0x00;
                foreach (var val in valuesInText)
                {
                    // The ushort variant of the flag parse, for enums backed by UInt16.
                    enumAsValue |= (ushort)Enum.Parse(typeof(TEnum), val, true);
                }

                return (TEnum)(object)enumAsValue;
            }
            catch (Exception ex)
            {
                return default(TEnum);
            }
        }

        /// <summary>
        /// Converts the specified string value to Nullable Flagged Enumerations.
        /// </summary>
        /// <typeparam name="TEnum">The Enumeration type to convert</typeparam>
        /// <param name="value">The enumeration value to convert.</param>
        /// <returns>The converted Nullable Flagged Enumeration</returns>
        public static TEnum? ConvertToFlaggedNullableEnum<TEnum>(this string value) where TEnum : struct
        {
            if (string.IsNullOrEmpty(value))
            {
                return null;
            }

            // Non-empty text that fails to parse gives default(TEnum), not null.
            return ConvertToFlaggedEnum<TEnum>(value);
        }

        /// <summary>
        /// Converts the specified string value to Nullable Flagged Enumerations.
        /// </summary>
        /// <typeparam name="TEnum">The Enumeration type to convert</typeparam>
        /// <param name="value">The enumeration value to convert.</param>
        /// <returns>The converted Nullable Flagged Enumeration</returns>
        public static TEnum? ConvertToFlaggedNullableEnumUInt16<TEnum>(this string value) where TEnum : struct
        {
            if (string.IsNullOrEmpty(value))
            {
                return null;
            }

            return ConvertToFlaggedEnumUInt16<TEnum>(value);
        }

        /// <summary>
        /// Converts the specified enumeration value to string array.
        /// </summary>
        /// <typeparam name="TEnum">The Enumeration type to convert</typeparam>
        /// <param name="value">The enumeration value to convert.</param>
        /// <returns>The converted string array</returns>
        /// <remarks>Each array item contains the converted string flagged enumeration value.</remarks>
        public static string[] ConvertToStringArray<TEnum>(this TEnum[] value) where TEnum : struct
        {
            // Null maps to null, while an empty array gives an empty array.
            if (value == null)
            {
                return null;
            }

            var result = new string[value.Length];
            for (var enumIndex = 0; enumIndex < value.Length; enumIndex++)
            {
                result[enumIndex] = value[enumIndex].ToString();
            }

            return result;
        }

        /// <summary>
        /// Converts the specified string array to enumeration values array.
        /// </summary>
        /// <typeparam name="TEnum">The Enumeration type to convert</typeparam>
        /// <param name="value">The string array to convert.</param>
        /// <returns>The converted enumeration value array</returns>
        /// <remarks>Each string array item will be converted to the corresponding enumeration value. </remarks>
        public static TEnum[] ConvertToEnumArray<TEnum>(this string[] value) where TEnum : struct
        {
            if (value == null)
            {
                return null;
            }

            var result = new TEnum[value.Length];
            for (var textIndex = 0; textIndex < value.Length; textIndex++)
            {
                // Each item falls back separately to the first enum value when it does not parse,
                // so the output length always equals the input length.
                result[textIndex] = ConvertToEnum<TEnum>(value[textIndex]);
            }

            return result;
        }

        /// <summary>
        /// Converts the specified des fire file type to string.
        /// </summary>
        /// <param name="value">The DesFireFileType to convert</param>
        /// <returns>The converted string.</returns>
        public static string ConvertToString(this DesFireFileType value)
        {
            // Unlisted values write as "StandardFile", so they read back as StandardFile.
            switch (value)
            {
                case DesFireFileType.StandardFile:
                default:
                    return "StandardFile";

                case DesFireFileType.BackupDataFile:
                    return "BackupDataFile";

                case DesFireFileType.CyclicRecordFile:
                    return "CyclicRecordFile";

                case DesFireFileType.LinearRecordFile:
                    return "LinearRecordFile";

                case DesFireFileType.ValueFile:
                    return "ValueFile";

            }
        }

        /// <summary>
        /// Converts the specified string value to DesFireFileType.
        /// </summary>
        /// <param name="value">The string to convert</param>
        /// <returns>The converted DesFireFileType.</returns>
        public static DesFireFileType ConvertToDesFireFileType(this string value)
        {
            // Matching is exact and case-sensitive; unknown text, and also null, give
            // StandardFile.
            switch (value)
            {
                case "StandardFile":
                default:
                    return DesFireFileType.StandardFile;

                case "BackupDataFile":
                    return DesFireFileType.BackupDataFile;

                case "CyclicRecordFile":
                    return DesFireFileType.CyclicRecordFile;

                case "LinearRecordFile":
                    return DesFireFileType.LinearRecordFile;

                case "ValueFile":
                    return DesFireFileType.ValueFile;
            }
        }

        /// <summary>
        /// Converts the specified encryption type to string.
        /// </summary>
        /// <param name="value">The EncryptionType to convert</param>
        /// <returns>The converted string.</returns>
        public static string ConvertToString(this EncryptionType value)
        {
            switch (value)
            {
                case EncryptionType.Plain:
                default:
                    return "Plain";

                case EncryptionType.PlainAndMac:
                    return "PlainAndMac";

                case EncryptionType.Enciphered:
                    return "Enciphered";

            }
        }

        /// <summary>
        /// Converts the specified string value to Encryption type.
        /// </summary>
        /// <param name="value">The string to convert</param>
        /// <returns>The converted EncryptionType.</returns>
        public static EncryptionType ConvertToEncryptionType(this string value)
        {
            // Exact match; unknown or null text gives Plain.
            switch (value)
            {
                case "Plain":
                default:
                    return EncryptionType.Plain;

                case "PlainAndMac":
                    return EncryptionType.PlainAndMac;

                case "Enciphered":
                    return EncryptionType.Enciphered;
            }
        }

        /// <summary>
        /// Converts the specified byte[] value to string.
        /// </summary>
        /// <param name="value">The byte[] to convert</param>
        /// <returns>The converted string.</returns>
        public static string ConvertToString(this byte[] value)
        {
            if (value == null)
            {
                return null;
            }

            return value.ToHexStringBigEndian();
        }

        /// <summary>
        /// Converts the specified string value to byte[].
        /// </summary>
        /// <param name="value">The string value to convert</param>
        /// <returns>The converted byte[].</returns>
        public static byte[] ConvertToByteArray(this string value)
        {
            // Empty text gives null rather than an empty array, matching ConvertToString, which
            // returns null for a null array.
            if (string.IsNullOrEmpty(value))
            {
                return null;
            }

            return value.ToHexByteArray();
        }

        /// <summary>
        /// Converts the specified UID value to string.
        /// </summary>
        /// <param name="value">The UID value to convert</param>
        /// <returns>The converted string.</returns>
        public static string ConvertToString(this UID value)
        {
            if (value == null)
            {
                return null;
            }

            return value.ValueAsString;
        }

        /// <summary>
        /// Converts the specified string value to UID.
        /// </summary>
        /// <param name="value">The string value to convert</param>
        /// <returns>The converted UID.</returns>
        public static UID ConvertToUid(this string value)
        {
            if (value == null)
            {
                return null;
            }

            return new UID(value, false);
        }

        /// <summary>
        /// Always eight characters, such as "07:05:09", the length ConvertToTime requires.
        /// </summary>
        public static string ConvertToString(this Time value)
        {
            return $"{value.Hour:00}:{value.Minute:00}:{value.Second:00}";
        }

        public static Time ConvertToTime(this string value)
        {
            // Any text not exactly eight characters long gives midnight rather than an error.
            if (string.IsNullOrEmpty(value) || value.Length != 8)
            {
                return new Time(0, 0, 0);
            }

            // Eight-character text without colons, or with non-numeric parts, still throws here.
            string[] timeParts = value.Split(new[] { ":" },StringSplitOptions.None);
            return new Time(int.Parse(timeParts[0]), int.Parse(timeParts[1]), int.Parse(timeParts[2]));
        }
    }
}
