using System.Text;

namespace Symelor.Garlenor.Common.Misc
{
    /// <summary>
    /// An object that can write its human-readable description into a text.
    /// </summary>
    public interface IStringBuilderAppendable
    {
        /// <summary>
        /// Appends the description to the text and returns the text.
        /// </summary>
        StringBuilder Append(StringBuilder text);
    }
}
