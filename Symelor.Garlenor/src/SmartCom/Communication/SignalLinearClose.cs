using System;
using System.ComponentModel;

using Symelor.Garlenor.SmartCom.Control;

namespace Symelor.Garlenor.SmartCom.Communication
{
	/// <summary>
	/// The linear close signal closes a linear channel previously opened with signal "Linear Open."
	/// Serial Number	Type	Documentation	Status
	/// 1.1         General Service  Finished
	/// -Date        2003/06/03
	/// -Reason      PD-Commandliste_V1_1flatten.pdf
	/// -Section     5.10
	/// 	
	/// 1.2         General Service  Verfification
	/// -Date       02/22/04
	/// -Reason     static analysis of source code
	/// -Section     
	/// 					
	/// 2.1          TUnit 2.2 Service  Finished 
	/// -Date        05/18/04
	/// -Reason      Enhancement: Symelor.Garlenor.FileHandler for new PD File DBase. 
	/// -Section     
	///
	/// 2.2          TUnit 2.2 Service  Verification
	/// -Date        06/14/04
	/// -Reason      Static analysis of sourcecode
	/// -Section
	/// 
	/// </summary>
	[Serializable()]
	internal class SignalLinearClose:Signal
	{		
		UInt16	_Channel;

		#region property

		[CategoryAttribute("General")]
		internal UInt16 Channel 
		{
			get{return _Channel;}
		}

		#endregion
		
		/// <summary>
		/// The parameterless constructor leaves everything unset; it is used only to receive a
		/// reply through HandleReturn.
		/// </summary>
		internal SignalLinearClose()
		{
		}

		internal SignalLinearClose(UInt16 channel):base()
		{	int				i;
			_Command		= CommandCode.CommandLinearClose;
			_Status			= CommandState.StatusExecute;
			// The request payload is only the 2-byte channel number.
			_Len			= 2;
			_Data			= new byte[(int)_Len];
			i				= 0;
			_Channel		= channel;
			SystemLib.UShortToArray(_Data,ref i,channel);
			_SignalDescription = "Channel=" + channel.ToString();
		}

		internal override void HandleReturn(byte[] frame)
		{
			int i				= 4;
			_Command			= (CommandCode)SystemLib.ArrayToUShort(frame,ref i);
			_Status				= (CommandState)SystemLib.ArrayToUShort(frame,ref i);
			_Len				= SystemLib.ArrayToUShort(frame,ref i);
			// This length check is looser than the one in the other linear signals and does not
			// include the 10-byte header offset.
			if (frame.Length<_Len+2) throw new ArgumentOutOfRangeException("Frame to short");
			_Channel			= SystemLib.ArrayToUShort(frame,ref i);
			_SignalDescription 	= "Received: Status="+ _Status.ToString() + " Channel=" +_Channel.ToString();
		}

		public override string ToString()
		{
			return  "SignalLinearClose " + _SignalDescription;
		}
	}
}
