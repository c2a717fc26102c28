using System;
using System.Security.Cryptography;
using Symelor.Garlenor.SmartCom.Control;
using Symelor.Garlenor.SmartCom.Security;

namespace Symelor.Garlenor.SmartCom.Communication
{
	/// <summary>
	/// The signal that is sent to the master to set the
	/// actual time in the media
	/// </summary>
	internal class SignalMediaSetClock : Signal
	{
		private ErZeQuattro _CryptoContainer;
		private DateTime _MediaDateTime;

		public SignalMediaSetClock()
		{
			_Command		= CommandCode.CommandMediaSetClock;
			_Status			= CommandState.StatusExecute;
			_Len			= 0;
			_Data			= null;
			// _MediaDateTime takes the local time of construction, not the time being sent.
			_MediaDateTime  = DateTime.Now;
			_SignalDescription = "SignalMediaSetClock";
		}

		/// <summary>
		/// The crypto container must not be null, since its session key encrypts the payload below.
		/// </summary>
		public SignalMediaSetClock(ErZeQuattro cryptoContainer, DateTime mediaTime)
		{ 
			_CryptoContainer = cryptoContainer;
			_Command		= CommandCode.CommandMediaSetClock;
			_Status			= CommandState.StatusExecute;
			_Len			= 0;
			_MediaDateTime  = DateTime.Now;  
			_SignalDescription = "SignalMediaSetClock";

			//now create a new cleartext in DES format
			_Data     = new byte[8];
			int iPointer = 0;

			//create a new random value for the des message
			byte[] randomValue = new byte[1];
			using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
			{
				rng.GetBytes( randomValue );
			}
			SystemLib.ByteToArray( _Data, ref iPointer, randomValue[0] );
      
			//now add the new time
			SystemLib.ByteToArray( _Data, ref iPointer, (byte)mediaTime.Day );
			SystemLib.ByteToArray( _Data, ref iPointer, (byte)mediaTime.Month );
			SystemLib.UShortToArray( _Data, ref iPointer, (ushort)mediaTime.Year );
			SystemLib.ByteToArray( _Data, ref iPointer, (byte)mediaTime.Hour );
			SystemLib.ByteToArray( _Data, ref iPointer, (byte)mediaTime.Minute );
			SystemLib.ByteToArray( _Data, ref iPointer, (byte)mediaTime.Second );

			//now encrypt the message with the session key
			_Data     = _CryptoContainer.SessionCrypt(_Data);
		}

		public override string ToString()
		{
			return "SignalMediaSetClock";
		}
	}
}
