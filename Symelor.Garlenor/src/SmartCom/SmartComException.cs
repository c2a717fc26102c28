/*
 * Application exception that carries a SmartComException.ExceptionID both as its public cause
 * field and as its message text.
 */
using System;
using Symelor.Shared.Common;


namespace Symelor.Garlenor.SmartCom
{
	/// <summary>
	/// Exception for SmartCom application control.
	/// </summary>
    [Serializable]
	public class SmartComException : ApplicationException
	{
		public SmartComException.ExceptionID cause;
		[System.Reflection.Obfuscation(Exclude = true)]
		public enum ExceptionID
		{

			NotInitialised            = 0,

			GeneralNoRegistryKey      = 1,
			ComRemoteNotAvailable     = 2,
			ComChannelClosed          = 3,
			ComAccessDenied           = 4,
			ComInvalidDataReceived    = 5,
			ComInvalidRecordSize      = 6,
			SerialComNotAvailable     = 7,
			HldCarrierNotAvailable    = 8,
			FileInvalidLoginMaster    = 9,
		};
	
		/// <summary>
		/// The message is the enum member's name; for example, ComAccessDenied gives
		/// "ComAccessDenied". Catch code should test cause rather than parse the text.
		/// </summary>
		public SmartComException(SmartComException.ExceptionID message): base(message.ToString())
		{
			cause = message;
		}
	}
}
