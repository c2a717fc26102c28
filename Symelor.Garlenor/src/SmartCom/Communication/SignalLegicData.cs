using System;
using Symelor.Garlenor.SmartCom.Data;
using Symelor.Garlenor.SmartCom.Control;

namespace Symelor.Garlenor.SmartCom.Communication
{
	/// <summary>
	/// Serial Number	Type	Documentation	Status
	/// 1.1         Batlev 1.5    Finished
	/// -Date        2003/06/03
	/// -Reason      PD-Commandliste_V1_0-RC1.pdf
	/// -Section     5.35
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
	/// 3.1          9990105    Finished                               
	/// -Date        2005/01/05 
	/// -Reason      Hybrid release          
	/// -Section                         
	/// 
	/// 3.2          9990105      Verification
	/// -Date        2005/01/06 
	/// -Reason      Static analysis of sourcecode
	/// -Section
	/// </summary>
	internal class SignalLegicData:Signal
	{
		byte[]	_LegicData;

		/// <summary>
		/// This is the largest LEGIC payload that fits in one link-layer frame once the signal
		/// overhead is taken off; it is read from the data link instance 0.
		/// </summary>
		public static int MaxLegicDataLength 
		{
			get{return ComDataLink.GetInstance(0).MaxPayloadLength - ((int)OverheadSize);}
		}

		#region property

		public byte[] LegicData 
		{
			get{return _LegicData;}
			set
			{
				_LegicData = value;
				CreateSignal();
			}
		}

		#endregion
	
		/// <summary>
		/// This constructor sets the command and ack flag through CreateSignal; a null array fails
		/// there on Length.
		/// </summary>
		public SignalLegicData(byte[] legicData)
		{
			_LegicData = legicData;
			CreateSignal();
		}

		public SignalLegicData()
		{
			_Command = CommandCode.CommandLegicData;
			_AckNeeded = true;
		}

		void CreateSignal()
		{
			_AckNeeded = true;
			_Command = CommandCode.CommandLegicData;
			_Status = CommandState.StatusExecute;
			// The data is sent as given and not copied, so later changes to the caller's array
			// change the payload.
			_Len = (UInt16)_LegicData.Length;
			_Data = _LegicData;
		}

		internal override void HandleReturn(byte[] frame)
		{
			int i=4;
			_Command = (CommandCode)SystemLib.ArrayToUShort(frame,ref i);
			_Status	 = (CommandState)SystemLib.ArrayToUShort(frame,ref i);
			_Len	 = SystemLib.ArrayToUShort(frame,ref i);
			if (_Status == CommandState.StatusOK)
			{
				// The payload length is checked against the frame before copying, so a truncated
				// reply throws instead of reading past the end.
				if (frame.Length < i + _Len) throw new ArgumentOutOfRangeException("Frame to short");
				_LegicData = new byte[_Len];
				for (int j=0;j<_Len;j++)
				{
					_LegicData[j] = frame[i+j];
				}
				_Data = _LegicData;
			}
			else
			{
				// A failed reply leaves LegicData holding the previous data while Data is cleared.
				_Data = null;
			}
		}
	}
}
