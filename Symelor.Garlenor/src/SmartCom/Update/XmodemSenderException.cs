/*
 * Exception carrying an ExceptionID cause, Busy or FileAccessDenied, so handlers can branch on the
 * cause rather than on the message text.
 */
using System;
using System.IO.Ports;
using Symelor.Garlenor.Common;
using Symelor.Garlenor.SmartCom;
using Symelor.Garlenor.DTO;

namespace Symelor.Garlenor.SmartCom.Update
{
	public class XmodemSenderException : Exception 
	{
		public enum ExceptionID
		{
			Busy,
			FileAccessDenied
		}
		public ExceptionID cause;

		public XmodemSenderException(ExceptionID cause, String message) : base(message)
		{
			this.cause = cause;
		}
	}
}
