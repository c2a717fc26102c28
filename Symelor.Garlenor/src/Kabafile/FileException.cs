/*
 * Exception for file handling errors that carries a reason and, for tag mismatches, the start and
 * end tags involved.
 */
using System;

namespace Symelor.Garlenor.Kabafile
{
    public class FileException : Exception
    {
        public enum ExceptionReason
        {
            TagMismatch,
            FileAccessDenied,
            StreamError
        }
        ushort _StartTag;

        public ExceptionReason Reason
        {
            get { return _Reason; }
        }
        ushort _EndTag;
        ExceptionReason _Reason;

        public FileException(String message, ushort startTag, ushort endTag) : base(message)
        {
            this._StartTag = startTag;
            this._EndTag = endTag;
            this._Reason = ExceptionReason.TagMismatch;
        }

        /// <summary>
        /// StartTag and EndTag stay at 0 here, so they only carry data when Reason is TagMismatch.
        /// </summary>
        public FileException(String message, ExceptionReason reason) : base(message)
        {
            this._Reason = reason;
        }

        public ushort StartTag
        {
            get { return _StartTag; }
        }

        public ushort EndTag
        {
            get { return _EndTag; }
        }
 
    }
}
