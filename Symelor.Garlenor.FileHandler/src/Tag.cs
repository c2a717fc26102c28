/*
 * Holds one row of the tag table. A row has an identifier, a flag saying whether the block holds
 * raw data rather than children, a path of tag values from the top level down, and compatibility
 * attributes. Block looks rows up by its tag path and reads IsDataTag to decide whether
 * SymelorFileParser splits its data further.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Text;

namespace Symelor.Garlenor.FileHandler
{
    // A Tag represents a row of the tag table (TLV lookup table)
    [SuppressMessage("StyleCopPlus.StyleCopPlusRules", "SP2102:CodeMustNotContainMultipleBlankLinesInARow", Justification = "Reviewed. Suppression is OK here.")]
    internal class Tag
    {
        /// <summary>
        /// The identifier that SymelorFileInterpreter uses for blocks whose tag value has no row in
        /// the table.
        /// </summary>
        public static readonly string CatchAllIdentifier = "*";

        private ushort[] _TagPath;
        private bool _IsDataTag;
        private string _Identifier;
        private Attribute[] _Compatibility;

        /// <summary>
        /// The last path element is the block's own value. Level is 1 for a top-level tag.
        /// </summary>
        public ushort TagValue => _TagPath[_TagPath.Length - 1];

        /// <summary>
        /// Returns a clone, so callers cannot change the row. The constructor also copies the input
        /// array.
        /// </summary>
        public ushort[] TagPath => (ushort[])_TagPath.Clone();

        public string TagPathAsString => ConvertPathToString(_TagPath);

        public int Level => _TagPath.Length;

        public bool IsDataTag => _IsDataTag;

        public string Identifier => _Identifier;

        public Attribute[] Compatibility => _Compatibility;

        /// <summary>
        /// The one-, two- and three-value overloads build the path array and forward it to the
        /// array constructor.
        /// </summary>
        public Tag(string identifier, bool isDataTag, ushort tagValue1, params Attribute[] compatibility)
            : this(identifier, isDataTag, new[] { tagValue1 }, compatibility)
        {
        }

        public Tag(string identifier, bool isDataTag, ushort tagValue1, ushort tagValue2, params Attribute[] compatibility)
            : this(identifier, isDataTag, new[] { tagValue1, tagValue2 }, compatibility)
        {
        }

        public Tag(string identifier, bool isDataTag, ushort tagValue1, ushort tagValue2, ushort tagValue3, params Attribute[] compatibility)
            : this(identifier, isDataTag, new[] { tagValue1, tagValue2, tagValue3 }, compatibility)
        {
        }

        public Tag(string identifier, bool isDataTag, ushort[] tagValues, params Attribute[] compatibility)
        {
            // An empty path is rejected, because TagValue reads the last element.
            if (tagValues == null || tagValues.Length == 0)
                throw new ArgumentException("At least one tag value must be supplied.", "tagValues");

            _Identifier = identifier;
            _IsDataTag = isDataTag;
            _TagPath = new ushort[tagValues.Length];
            Array.Copy(tagValues, _TagPath, tagValues.Length);
            // The compatibility array is stored as passed, not copied.
            _Compatibility = compatibility;
        }

        /// <summary>
        /// Returns the tag tagValues converted into a string represenation.
        /// </summary>
        /// <param name="tagValues">Tag hierarchy.</param>
        /// <returns>String conversion.</returns>
        public static string ConvertPathToString(params ushort[] tagValues)
        {
            string path = string.Empty;
            if (tagValues != null && tagValues.Length > 0)
            {
                // Each value becomes four uppercase hex digits with no separator: {0x0100, 0x0002}
                // gives "01000002". A null or empty input gives an empty string.
                var strBuilder = new StringBuilder(4 * tagValues.Length);
                for (var i = 0; i < tagValues.Length; i++)
                {
                    strBuilder.AppendFormat(CultureInfo.InvariantCulture, "{0:X4}", tagValues[i]);
                }

                path = strBuilder.ToString();
            }

            return path;
        }

        public override string ToString()
        {
            // For an identifier X with path {0x0100}, this returns "X (Path: 0x0100)".
            return Identifier + " (Path: 0x" + TagPathAsString + ")";
        }
    }
}
