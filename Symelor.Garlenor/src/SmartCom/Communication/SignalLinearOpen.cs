using System;
using System.ComponentModel;
using Symelor.Garlenor.SmartCom.Control;
using Symelor.Garlenor.Kabafile.Domain;

namespace Symelor.Garlenor.SmartCom.Communication
{
	/// <summary>
	/// 
	/// Crates Open Device, Open Media Signal and their parser routines 
	/// 
	/// Open Device
	/// This linear open command opens a general transmission channel with PHG.
	/// 
	/// Open Media
	/// This linear open command tells the PHG which media should be opened for transmission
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
	internal class SignalLinearOpen:Signal
	{
		/// <summary>
		/// These values are sent as the 16-bit selector in OpenDevice; OpenMedia always sends Media
		/// (2).
		/// </summary>
		public enum MediaType : ushort
		{
			ActuatorElolegic 	= 1, 
			Media             	= 2,
			PD                 	= 3,
			ActuatorElostar		= 4,
		}

		/// <summary>
		/// Media response parameter
		/// </summary>
		internal struct MediaResponseData
		{
			internal byte 		Segment;
			internal Uid 		UID;
			internal byte 		MediaType;
			internal UInt16 	WriteProtectionStart;
			internal byte 		WriteProtectionLength;
		}

		UInt16 _Channel;

		#region Properties

		[CategoryAttribute("General"),DescriptionAttribute("")]
		internal UInt16 Channel 
		{
			get{return _Channel;}
			set{_Channel = value;}
		}
  
		#endregion

		/// <summary>
		/// CONSTRUCTOR
		/// </summary>
		internal SignalLinearOpen()
		{
			_Command			= CommandCode.CommandLinearOpen;
			_Status				= CommandState.StatusExecute;
			_Len				= 0;
			_Data				= null;
			_SignalDescription	= "SignalLinearOpen";
		}

		public override string ToString()
		{
			return  "SignalLinearOpen " + _SignalDescription;
		}

		/// <summary>
		/// 	Forms the openDevice signal
		/// </summary>
		internal void OpenDevice(MediaType mediaType)
		{
			int i				= 0;
			_Len				= 2;
			_Data				= new byte[(int)_Len];
			SystemLib.UShortToArray(_Data,ref i,(UInt16)mediaType);
			_SignalDescription 	= "OpenDevice " + mediaType.ToString();
		}

		/// <summary>
		/// 	Parses the smartcom return signal for openDevice
		/// </summary>
		internal void HandleDeviceReturn(byte[] frame)
		{
			int i				= 4;
			_Command			= (CommandCode)SystemLib.ArrayToUShort(frame,ref i);
			_Status				= (CommandState)SystemLib.ArrayToUShort(frame,ref i);
			_Len				= SystemLib.ArrayToUShort(frame,ref i);
			// The channel number returned here is what later Read, Write and Close calls have to
			// pass.
			_Channel			= SystemLib.ArrayToUShort(frame,ref i);
			_SignalDescription 	= "Received: OpenDevice Status=0x"+ _Status.ToString("X")  + 
				" Channel=" + _Channel.ToString();
		}

		/// <summary>
		/// 		Forms the open media signal
		/// </summary>
		internal void OpenMedia (byte segment, byte[] searchString)
		{
			int i				= 0;
			byte arrayLength	= 0;
			// The search field is a fixed 7 bytes, zero-filled past the given length; a search
			// string longer than 7 bytes throws IndexOutOfRangeException.
			byte[] searchArray	= new byte[7];
			if(searchString == null) 
			{
				arrayLength = 0;
			}
			else 
			{
				arrayLength = (byte)searchString.Length;
				for(int j=0;  j < arrayLength;  j++)
				{
					searchArray[j] = searchString[j];
				}
			}

			// 11 bytes = media selector (2) + segment (1) + search length (1) + search bytes (7).
			_Len				= 11;
			_Data				= new byte[(int)_Len];
			SystemLib.UShortToArray(_Data,ref i,(UInt16)MediaType.Media);
			SystemLib.ByteToArray(_Data,ref i,segment);
			// The length byte holds the true search length (0 for null), while all 7 bytes of the
			// field are sent anyway.
			SystemLib.ByteToArray(_Data,ref i,arrayLength);
			SystemLib.ArrayToArray(_Data,ref i,searchArray);
			_SignalDescription =  "OpenMedia Segment=" + segment.ToString() +
				" Searchstring Size=" + arrayLength.ToString() + " Searchstring=";
			foreach (byte b in searchArray)
			{
				_SignalDescription += b.ToString("X") +" ";
			}
		}

		/// <summary>
		/// parser routine for openMedia 
		/// </summary>
		internal MediaResponseData HandleMediaReturn(byte[] frame)
		{
			int i			= 4;
			_Command		= (CommandCode)SystemLib.ArrayToUShort(frame,ref i);
			_Status			= (CommandState)SystemLib.ArrayToUShort(frame,ref i);
			_Len			= SystemLib.ArrayToUShort(frame,ref i);
			// The frame must hold at least the payload length plus 6 bytes before the channel and
			// the media fields are read.
			if (frame.Length<_Len+6) throw new ArgumentOutOfRangeException("Frame to short");
			_Channel		= SystemLib.ArrayToUShort(frame,ref i);

			// The reply layout after the channel is segment (1), UID (4), media type (1),
			// write-protection start (2) and write-protection length (1).
			MediaResponseData response			= new MediaResponseData();
			response.Segment					= SystemLib.ArrayToByte(frame,ref i);
			response.UID						= new Uid(SystemLib.ArrayToUInt(frame, ref i));
			response.MediaType					= SystemLib.ArrayToByte(frame,ref i);
			response.WriteProtectionStart		= SystemLib.ArrayToUShort(frame,ref i);
			response.WriteProtectionLength		= SystemLib.ArrayToByte(frame, ref i);
			_SignalDescription = "Received: OpenMedia Status=0x"+ _Status.ToString("X")
				+ " Channel=" + _Channel.ToString();
			_SignalDescription +=" Segment=0x" + response.Segment.ToString("X") + 
				"\nMediaUID=" + response.UID.StringValue + " Type=" +response.MediaType
				+ " WRP-Addr=0x" + response.WriteProtectionStart.ToString("x") 
				+ " WRP-Len=0x" + response.WriteProtectionLength.ToString("x");
			return response;
		}
	}
}
