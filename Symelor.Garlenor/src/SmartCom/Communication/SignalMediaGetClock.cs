using System;
using Symelor.Garlenor.SmartCom.Control;

namespace Symelor.Garlenor.SmartCom.Communication
{
	/// <summary>
	/// Handel the signalMediaGetClock signal.
	/// Serial Number	Type	Documentation	Status
	/// 1.1         T2.0 Design 4.0  Finished
	/// -Date        2003/09/04
	/// -Reason      PD-Commandliste_V1_2flatten.pdf
	/// -Section     5.47
	///
	/// 1.0         General service  Verification
	/// -Date       2004/02/22
	/// -Reason     Static analysis of sourcecode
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
	/// </summary>
	internal class SignalMediaGetClock : Signal
	{	
		DateTime			_MediaDateTime;

		byte				_Version;

		public DateTime MediaDateTime {get{return _MediaDateTime;}}

		public byte Version {get{return _Version;}}

		public SignalMediaGetClock() : base()
		{
			_Command = CommandCode.CommandMediaGetClock;
			_Status = CommandState.StatusExecute;
			_Len = 0;
			_Data = null;
			// MinValue marks "no valid clock" both before a reply arrives and after a failed one.
			_MediaDateTime		= DateTime.MinValue;
			_SignalDescription = "SignalMediaGetClock";
		}

		public override string ToString()
		{
			return "SignalMediaGetClock";
		}

		internal override void HandleReturn(byte [] frame)
		{
			int i = 4;
			_Command = (CommandCode)SystemLib.ArrayToUShort(frame,ref i);
			_Status = (CommandState)SystemLib.ArrayToUShort(frame,ref i);
			_Len = SystemLib.ArrayToUShort(frame,ref i);
			
			if (_Status == CommandState.StatusOK)
			{
				// Reply layout: version (1 byte), day (1), month (1), year (2), then two more
				// bytes.
				_Version			= SystemLib.ArrayToByte(frame, ref i);
				int day				= SystemLib.ArrayToByte(frame,ref i);
				int month			= SystemLib.ArrayToByte(frame,ref i);
				int year			= SystemLib.ArrayToUShort(frame,ref i);
				int hour			= SystemLib.ArrayToByte(frame,ref i);
				int second			= SystemLib.ArrayToByte(frame,ref i);

				try
				{
					// The sixth byte goes into the minute slot and seconds are set to 0, so the
					// variable name and its place in the DateTime do not match.
					_MediaDateTime = new DateTime(year,month,day,hour,second,0);
				}
				catch 
				{
					_MediaDateTime = DateTime.MinValue;
				}
			}
			else
			{
				_MediaDateTime		= DateTime.MinValue;
			    _Version			= 0;
			}
		}
	}
}
