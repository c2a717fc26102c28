/*
 * Exception that carries, besides its message, a cause code telling whether the sender was busy or
 * file access was denied.
 */
using System;
using System.IO.Compression;
using Symelor.Garlenor.PumoriController.Communication;
using Symelor.Garlenor.PumoriController.Driver;
using Symelor.Garlenor.PumoriController.EventArguments;
using Symelor.Garlenor.PumoriController.Jobs;
using Symelor.Garlenor.PumoriController.Misc;
using Symelor.Garlenor.PumoriController.ResultCodes;

namespace Symelor.Garlenor.PumoriController.FirmwareUpdate
{
	public class XmodemSenderException : Exception
	{
		/// <summary>
		/// Set by the constructor from its first argument, so handlers can switch on the cause
		/// without parsing the message.
		/// </summary>
		public XmodemSenderException.ExceptionID cause;
		public enum ExceptionID
		{
			Busy,
			FileAccessDenied
		}
		public XmodemSenderException(XmodemSenderException.ExceptionID cause, string message) : 
			base(message)
		{
			this.cause = cause;
		}
	}
}
