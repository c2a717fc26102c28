/*
 * Holds one key/text pair parsed from a language file, plus a Windows Forms Shortcut that the
 * constructor leaves at its default.
 */
using System.Windows.Forms;

namespace Symelor.Shared.Globalization.Translation
{
    public class Translation
    {
        public string Key { get; set; }
        public string Text { get; set; }
        public Shortcut Shortcut { get; set; }

        public Translation(string key, string text)
        {
            Key = key;
            Text = text;
        }
    }
}
