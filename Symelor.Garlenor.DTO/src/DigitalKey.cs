using System;
using System.Text.RegularExpressions;

namespace Symelor.Garlenor.DTO
{
    /// <summary>
    /// Represents a custom customer digital key and helps with transforming it to a unique transponder
    /// number (UID) as specified in LEGIC's Customer ID Support specification
    /// See: https://integrate.legic.com/primecls/en/documents/Customer_ID_Support.zip/README_CID.shtml
    /// </summary>
    public class DigitalKey : UID
    {
        public const int DigitalKeyLength = 20;

        /// <summary>
        /// The original representation of the digital key by the customer/hotel.
        /// </summary>
        /// <remarks>Case sensitive. Note that the underlying <see cref="UID.Value"/> is the same, but
        /// deserialized to upper-case first because it later undergoes a manipulation to arrive at
        /// the hotel UID (CID) per LEGIC's Customer ID specification.</remarks>
        public string NativeRepresentation
        {
            get;
            private set;
        }

        /// <summary>
        /// Used for presentation purposes. Returns the lower-cased digital key.
        /// Note that this does not override ToString()
        /// </summary>
        public override string DisplayValue
        {
            get
            {
                // A null NativeRepresentation passes through as null instead of throwing.
                if (this.NativeRepresentation == null) return null;

                return this.NativeRepresentation.ToLower();
            }
        }

        /// <summary>
        /// The base constructor runs before the validity check, so it receives the raw string, and
        /// a null argument reaches ToUpper and throws NullReferenceException.
        /// </summary>
        public DigitalKey(string digitalKey) : base(digitalKey)
        {
            // Upper-casing happens before validation and storage, so AreSame compares keys
            // case-insensitively.
            digitalKey = digitalKey.ToUpper();

            if (!CheckForValidDigitalKey(digitalKey))
            {
                throw new ArgumentOutOfRangeException(nameof(digitalKey));
            }

            this.NativeRepresentation = digitalKey;
        }

        /// <summary>
        /// Input is checked first so that an invalid string returns false instead of the
        /// constructor throwing.
        /// </summary>
        public static bool TryParse(string s, out DigitalKey result)
        {
            if (!CheckForValidDigitalKey(s))
            {
                result = null;

                return false;
            }

            result = new DigitalKey(s);

            return true;
        }

        public static bool AreSame(DigitalKey digitalKey1, DigitalKey digitalKey2)
        {
            if (digitalKey1 == null && digitalKey2 == null) return true;
            if (digitalKey1 == null) return false;
            if (digitalKey2 == null) return false;

            // Both keys are stored upper-case, so for example "abc..." and "ABC..." are equal.
            return String.Equals(digitalKey1.NativeRepresentation, digitalKey2.NativeRepresentation);
        }

        private static bool CheckForValidDigitalKey(string digitalKey)
        {
            if (String.IsNullOrWhiteSpace(digitalKey)) return false;
            // Exactly 20 hex characters are required, which is ten bytes.
            if (digitalKey.Length != DigitalKeyLength) return false;
            if (!Regex.IsMatch(digitalKey, "^[0-9a-fA-F]*$")) return false;

            return true;
        }
    }
}
