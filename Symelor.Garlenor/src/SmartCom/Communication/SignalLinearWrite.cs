/*
 * Builds linear-write requests and parses the device's acknowledgement. Each request carries a
 * channel, a target start address, a length and the bytes to write. FragmentRequest cuts a data
 * array into requests that fit the link payload. It uses the slice constructor, so each request
 * copies only its own part of the source array. HandleReturn records the channel and length echoed
 * back, not any data.
 */
using System;
using System.ComponentModel;
using Symelor.Garlenor.SmartCom.Control;

namespace Symelor.Garlenor.SmartCom.Communication
{
	/// <summary>
	/// 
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
	internal class SignalLinearWrite:Signal
	{		
		UInt16	_Channel;
		UInt16	_DataLength;

		#region Properties

		[CategoryAttribute("General"),DescriptionAttribute("")]
		internal UInt16 Channel {get{return _Channel;}}
  
		[CategoryAttribute("General"),DescriptionAttribute("")]
		internal UInt16 DataLength {get{return _DataLength;}}
  
		#endregion

		internal SignalLinearWrite()
		{
			_Command = CommandCode.CommandLinearWrite;
			_Status = CommandState.StatusExecute;
			_Len = 0;
			_Data = null;
			_SignalDescription = "SignalLinearWrite";
		}

		internal SignalLinearWrite(UInt16 channel, UInt32 start, byte[] data) 
		{
			_SignalDescription = "Channel=" + channel.ToString() + "; Start=0x" + start.ToString("X") + "; Length=0x" + data.Length.ToString("X");
			_Command = CommandCode.CommandLinearWrite;
			_Status = CommandState.StatusExecute;
			// The payload is 8 parameter bytes (channel 2, start 4, length 2) followed by the
			// data, so a 20-byte array gives a _Len of 28.
			_Len = (ushort)(8+data.Length);
			_Data = new byte[(int)_Len];
			_Channel = channel;
			_DataLength = (ushort)data.Length;
			int i=0;
			SystemLib.UShortToArray(_Data,ref i,channel);
			SystemLib.UIntToArray(_Data,ref i,start);
			SystemLib.UShortToArray(_Data,ref i,_DataLength);
			// j holds offset 8, where the data begins, so data[i-j] maps payload position 8 to
			// source index 0.
			int j=i;
			for (;i<_Data.Length;i++)
			{
				_Data[i] = data[i-j];
			}
		}

		internal SignalLinearWrite(UInt16 channel, UInt32 start, byte[] data, uint startInArray, uint lengthInArray) 
		{
			_SignalDescription = "Channel=" + channel.ToString() + " Start=0x" + start.ToString("X") + " Length=0x" + lengthInArray.ToString("X");
			_Command = CommandCode.CommandLinearWrite;
			_Status = CommandState.StatusExecute;
			_Len = (ushort)(8+lengthInArray);
			_Data = new byte[(int)_Len];
			_Channel = channel;
			_DataLength = (ushort)lengthInArray;
			int i=0;
			SystemLib.UShortToArray(_Data,ref i,channel);
			SystemLib.UIntToArray(_Data,ref i,start);
			SystemLib.UShortToArray(_Data,ref i,_DataLength);
			// Copies lengthInArray bytes from the source, beginning at startInArray. With
			// startInArray 100 and lengthInArray 50, payload positions 8..57 receive
			// data[100..149].
			int j=i;
			for (;i<_Data.Length;i++)
			{
				_Data[i] = data[startInArray+i-j];
			}
		}

		internal override void HandleReturn(byte[] frame)
		{
			int i=4;
			_Command		= (CommandCode)SystemLib.ArrayToUShort(frame,ref i);
			_Status			= (CommandState)SystemLib.ArrayToUShort(frame,ref i);
			_Len			= SystemLib.ArrayToUShort(frame,ref i);
			if (frame.Length<_Len+4) throw new ArgumentOutOfRangeException("Frame to short");
			_Channel		= SystemLib.ArrayToUShort(frame,ref i);
			// Only the channel and length are read from the reply; _Data keeps the payload that
			// was sent.
			_DataLength		= SystemLib.ArrayToUShort(frame,ref i);
			_SignalDescription = "Received: Status=" + _Status.ToString() + " Channel=" +_Channel.ToString() + " Length=0x" + _DataLength.ToString("X");
		}

		internal static SignalLinearWrite[] FragmentRequest(UInt16 channel, uint start, byte[] data, int maxL2PayloadLength)
		{
			// The 8 bytes subtracted match the parameter bytes each request carries ahead of its
			// data, so mtu is the amount of data that fits in one fragment.
			uint mtu = (uint)(maxL2PayloadLength - Signal.OverheadSize -8);  //OVH-SIZE - 2*4 (start + length)
			uint missing = (uint)data.Length;
			uint nextStart = start;
			uint dataStart = 0;

			// Rounds up the same way as the read: 250 bytes with an mtu of 100 give 3 fragments.
			int nrOfFragments = (int)(missing / mtu);
			if ((missing%mtu)>0) nrOfFragments++;

			int counter = 0;
			SignalLinearWrite [] theFragmentedRequest = new SignalLinearWrite[nrOfFragments];

			while(missing>0)
			{
				if (missing > mtu)
				{
					// The device address and the source offset advance together, so fragment k
					// writes data from index k*mtu onward to address start + k*mtu. An empty data
					// array gives an empty result array.
					theFragmentedRequest[counter] = new SignalLinearWrite(channel,nextStart,data,dataStart,mtu);
					nextStart += mtu;
					missing -= mtu;
					dataStart += mtu;
				}
				else
				{
					theFragmentedRequest[counter] = new SignalLinearWrite(channel,nextStart,data,dataStart, (ushort)missing);
					nextStart += missing;
					dataStart += missing;
					missing = 0;
				}
				counter++;
			}
			return theFragmentedRequest;
		}

		public override string ToString()
		{
			return "SignalLinearWrite " + _SignalDescription;
		}
	}
}
