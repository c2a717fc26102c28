using System;
using Symelor.Garlenor.SmartCom.Data;
using Symelor.Garlenor.SmartCom.Control;
using static Symelor.Garlenor.Kabafile.Domain.Definitions;
using Symelor.Garlenor.Kabafile.Domain;

namespace Symelor.Garlenor.SmartCom.Communication
{
	/// <summary>
	/// Searches a keplan for a specific file (the next, or the one specified by the Index)
	/// Serial Number	Type	Documentation	Status
	/// 1.1         General Service  Finished
	/// -Date        2003/06/03
	/// -Reason      PD-Commandliste_V1_0-RC1.pdf
	/// -Section     5.6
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
	internal class SignalFileFind:Signal
	{	
		PDFileInfo		_FileInfo;
		UInt16			_Index;
		string			_Keyplan;
		enumFILETYPE	_FileType;
		UInt16			_FilesFound;

		#region property

		internal PDFileInfo FileInfo {get{return _FileInfo;}}
			
		public enumFILETYPE FileType 
		{
			get{return _FileType;}
			set{_FileType=value; BuildSignal();}
		}

		public string Keyplan 
		{
			get
			{
				return _Keyplan;
			}
			set
			{
				_Keyplan=value;
				// Keyplan names are cut to 12 characters so that they fit in the 16-byte request
				// after the type byte and the index.
				if (_Keyplan.Length>12)
				{
					_Keyplan=_Keyplan.Substring(0,12);
				}
				BuildSignal();
			}
		}

		internal UInt16 Index
		{
			get
			{
				return _Index;
			}
			set
			{
				_Index=value;
				BuildSignal();
			}
		}

		internal UInt16 FilesFound {get{return _FilesFound;}}

		#endregion

		/// <summary>
		/// CONSTRUCTOR
		/// </summary>
		public SignalFileFind():base()
		{
			_Command			= CommandCode.CommandFileFind;
			// The status stays StatusExecute until HandleReturn overwrites it with the device's
			// reply.
			_Status				= CommandState.StatusExecute;
			_Len				= 0;
			// No payload exists until FileType, Index or Keyplan is set, because only their
			// setters call BuildSignal.
			_Data				= null;

			_FileInfo			=new PDFileInfo();
			_Keyplan			="";
			_SignalDescription	="SignalFileGetFileNb";
		}

		/// <summary>
		/// The request is laid out as file type (1 byte), index (2 bytes), then the keyplan string
		/// from offset 3, in a fixed 16-byte buffer.
		/// </summary>
		void BuildSignal()
		{   int count			=0;
			_Data				= new Byte[16];
			SystemLib.ByteToArray	(_Data,ref count,System.Convert.ToByte(_FileType));
			SystemLib.UShortToArray	(_Data,ref count,System.Convert.ToUInt16(_Index));
			SystemLib.StringToArray	(_Data,ref count,_Keyplan);
		}

		public override string ToString()
		{
			return "SignalFileFind";
		}

		/// <summary>
		///  Parses the return signal from Smartcom
		/// </summary>
		/// <param name="frame"> contains the data from sc</param>
		internal override void HandleReturn(byte[] frame)
		{
			// The reply header starts at offset 4; command, status and length follow as 16-bit
			// values, and the payload starts at offset 10.
			int i			= 4;
			_Command		= (CommandCode)SystemLib.ArrayToUShort(frame,ref i);
			_Status			= (CommandState)SystemLib.ArrayToUShort(frame,ref i);
			_Len			= SystemLib.ArrayToUShort(frame,ref i);
			_FileInfo		= new PDFileInfo();
			// On any status other than StatusOK, FileInfo stays an empty PDFileInfo and FilesFound
			// keeps its previous value.
			if (_Status == CommandState.StatusOK)
			{
				_FilesFound						 = SystemLib.ArrayToUShort(frame,ref i);
				// The reply carries no keyplan name, so the name from the request is copied into
				// the result.
				_FileInfo.Keyplan 				 = _Keyplan;
				_FileInfo.Type	  				 = (enumFILETYPE)SystemLib.ArrayToByte(frame,ref i);
				_FileInfo.DeviceIdInternal       = (DeviceId)SystemLib.ArrayToByte(frame,ref i);
				_FileInfo.Version				 = SystemLib.ArrayToByte(frame,ref i);

				// The login master medium is sent as a media-type byte, a 32-bit UID and a
				// technology byte, and these three values are combined into one Media.
				byte	media				     = SystemLib.ArrayToByte(frame,ref i);
				UInt32 	uID					     = SystemLib.ArrayToUInt(frame,ref i);
				byte	technology		         = SystemLib.ArrayToByte(frame,ref i);
				_FileInfo.LoginMasterInternal    = new Media((Media.MediaTypes)media,new Uid(uID),(Media.MediaTechnology)technology);

				_FileInfo.SizeInternal			 = SystemLib.ArrayToUInt(frame,ref i);
				// The FAT name field is a fixed 13 bytes and the logical name field a fixed 33
				// bytes, so the read offsets only line up if these widths match the device's.
				_FileInfo.FatNameInternal		 = SystemLib.ArrayToString(frame,ref i,13);
				_FileInfo.LogicalName      	     = SystemLib.ArrayToString(frame,ref i,33);
			}
		}
	}
}
