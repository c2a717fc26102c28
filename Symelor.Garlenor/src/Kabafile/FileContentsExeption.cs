/*
 * Exception type that carries only a message, passed straight to Exception.
 */
using System;

namespace Symelor.Garlenor.Kabafile
{
    public class FileContentsExeption : Exception
    {
        #region Constructors

        public FileContentsExeption(string msg)
            : base(msg)
        {
        }
        #endregion
    }
}
