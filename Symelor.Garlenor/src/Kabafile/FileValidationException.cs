/*
 * Exception with a fixed message reporting an invalid hash.
 */
using System;

namespace Symelor.Garlenor.Kabafile
{
    public class FileValidationException : Exception
    {
        public FileValidationException() : base("Invalid hash detected")
        {
        }
    }
}
