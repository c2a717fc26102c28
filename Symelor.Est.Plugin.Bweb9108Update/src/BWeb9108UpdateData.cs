/*
 * Plain data holder with one settable string property, FullFileName, and no logic of its own.
 */
using Symelor.Shared.Globalization.Translation;

namespace Symelor.Est.Plugin.Bweb9108Update
{
    #region Classes

    public class BWeb9108UpdateData
    {
        #region Properties

        public string FullFileName
        {
            get;
            set;
        }

        #endregion
    }

    #endregion
}
