/*
 * Builds linear-read requests over an opened channel and parses their replies into a byte buffer.
 * A request carries a channel, a start address and a length. FragmentRequest splits a large range
 * into several requests, each small enough for the link payload. Each reply's HandleReturn places
 * the returned bytes in _Data. The parameterless constructor gives an empty object to parse
 * replies into; the other one builds a request to send.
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
	/// </summary>
	[Serializable()]
	internal class SignalLinearRead:Signal
	{		
		UInt16	_Channel;
		UInt32	_Start;
		UInt16	_Length;

		#region Properties

		[CategoryAttribute("General")]
		internal UInt16 Channel {get{return _Channel;}}
  
		[CategoryAttribute("General")]
		internal UInt32 Start {get{return _Start;}}
  
		[CategoryAttribute("General")]
		internal UInt16 Length {get{return _Length;}}

		#endregion

		internal SignalLinearRead()
		{
			_Command = CommandCode.CommandLinearRead;
			_Status = CommandState.StatusExecute;
			_Len = 0;
			_Data = null;
			_SignalDescription = "SignalLinearRead";
		}

		internal SignalLinearRead(UInt16 channel, UInt32 start, UInt16 length)
		{
			_SignalDescription = "Channel=" + channel.ToString() + " Start=0x" + start.ToString("X") + " Length=0x"+ length.ToString("X");
			_Command = CommandCode.CommandLinearRead;
			_Status = CommandState.StatusExecute;
			// The payload is 8 bytes, packed in this order: channel (2), start (4), length (2).
			_Len = 8;
			_Data = new byte[(int)_Len];
			_Channel = channel;
			_Start = start;
			_Length = length;
			int i=0;
			SystemLib.UShortToArray(_Data,ref i,channel);
			SystemLib.UIntToArray(_Data,ref i,_Start);
			SystemLib.UShortToArray(_Data,ref i,_Length);
		}

		internal override void HandleReturn(byte[] frame)
		{
			// Parsing starts at offset 4 with command, status and length. Channel follows at
			// offset 10 and the returned length at 12, so the data begins at offset 14.
			int i=4;
			_Command		= (CommandCode)SystemLib.ArrayToUShort(frame,ref i);
			_Status			= (CommandState)SystemLib.ArrayToUShort(frame,ref i);
			_Len			= SystemLib.ArrayToUShort(frame,ref i);
			if (frame.Length<_Len+4) throw new ArgumentOutOfRangeException("Frame to short");
			_Channel		= SystemLib.ArrayToUShort(frame,ref i);
			_Length			= SystemLib.ArrayToUShort(frame,ref i);
			// Checks the frame before copying, so a reply that announces more bytes than it holds
			// throws instead of reading past the end of the frame.
			if (frame.Length < i + _Length) throw new ArgumentOutOfRangeException("Frame to short");
			_Data			= new byte[_Length];
			for (int j				= 0; j<_Length;j++)
			{
				_Data[j]			= frame[i+j];
			}
			_SignalDescription = "Received: Status=0x"+ _Status.ToString("X")  + " Channel=" +_Channel.ToString() + " Length=0x" + _Length.ToString("X");
		}

		internal static SignalLinearRead[] FragmentRequest(UInt16 channel, uint start, uint length, int maxL2PayloadLength)
		{
			uint mtu = (uint)(maxL2PayloadLength - Signal.OverheadSize - 8);//OVH-SIZE - 2*4 (start + length)

			uint missing = length;
			uint nextStart = start;

			// The fragment count is the length divided by mtu, rounded up. With an mtu of 100 and
			// a length of 250, that gives 3 requests at start, start+100 and start+200, reading
			// 100, 100 and 50 bytes. A length of 0 gives an empty array.
			int nrOfFragments = (int)(missing / mtu);
			if ((missing%mtu)>0) nrOfFragments++;

			int counter = 0;
			SignalLinearRead [] theFragmentedRequest = new SignalLinearRead[nrOfFragments];

			while(missing>0)
			{
				if (missing > mtu)
				{
					theFragmentedRequest[counter] = new SignalLinearRead(channel,nextStart,(ushort)mtu);
					nextStart += mtu;
					missing -= mtu;
				}
				else
				{
					theFragmentedRequest[counter] = new SignalLinearRead(channel,nextStart,(ushort)missing);
					nextStart += missing;
					missing = 0;
				}
				counter++;
			}
			return theFragmentedRequest;
		}

		public override string ToString()
		{
			return "SignalLinearRead " + _SignalDescription;
		}
	}
}
