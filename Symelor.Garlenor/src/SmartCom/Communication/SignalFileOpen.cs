using System;
using Symelor.Garlenor.SmartCom.Data;
using Symelor.Garlenor.SmartCom.Control;
using Symelor.Garlenor.Kabafile.Domain;
using static Symelor.Garlenor.Kabafile.Domain.Definitions;

namespace Symelor.Garlenor.SmartCom.Communication
{
	/// <summary>
	/// Opens the file specified by the filename after setting access mode 
	/// (Read access (0), Write access (1), Delete access (2)) and device 
	/// types (0 = WRITER, 1 = SC, 2 = PHG, 3 = SC pro)
	/// 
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
	/// 3.1          TUnit 4.22 Service Finished 
	/// -Date        08/14/08
	/// -Reason      Modified to transitional new PD File acess
	/// -Section     6.2.3.3
	/// 
	/// 3.2          TUnit 4.22 Service Verification 
	/// -Date        08/15/08
	/// -Reason      Static anlaysis of sourcecode
	/// -Section
	/// </summary>
	[Serializable()]
	internal class SignalFileOpen:SignalCFBase
    {	
		string		            _FileName;
		PDFileAccess            _Access;
		UInt16		            _Channel;
		int			_FileSize;
		byte	_FileType;
		
		#region property

	    internal string FileName 
		{
			get{return _FileName;}
			set
			{
				// File names are cut to 32 characters; together with a terminating zero they fill
				// the 33-byte name field.
				if (value.Length > 32)
				{
					_FileName = value.Substring(0,32);
				}
				else
				{
					_FileName = value;
				}
				CreateBinarySignal();
			}
		}

	    internal int FileSize 
		{
			get{return _FileSize;}
		}

        internal byte FileType
        {
            get { return _FileType; }
            // Setting FileType does not rebuild the payload, so set it before Access or FileName,
            // which do rebuild it.
            set
            {
                _FileType = value;
            }
        }

	    internal PDFileAccess Access
	    {
			get
			{
				return _Access;
			}
			set
			{
				_Access = value;
				CreateBinarySignal();
			}
		}

	    internal UInt16 Channel 
		{
			get{return _Channel;}
		}

		#endregion

	    /// <summary>
	    /// Contructor
	    /// </summary>
	    public SignalFileOpen():base()
	    {
			_Command				=CommandCode.CommandFileOpen;
			_Status					=CommandState.StatusExecute;
			_Len					=0;
		    // File type 1 is the default until the caller sets FileType.
		    _FileType               = 1;
		    _Keyplan				=PDKeyplanInfo.DefaultKeyplanName;
			_SignalDescription		="SignalFileOpen";
			_Access					=PDFileAccess.Read;
			_FileName				="";
			CreateBinarySignal	    ();
	    }

	    public override string ToString()
	    {
		    return _SignalDescription + " Type:"+ _Access + " FileType:"+ _FileType.ToString("X") + " Keyplan:"+ _Keyplan +" File:"+_FileName;
	    }

	    protected override void CreateBinarySignal()
	    {
		    // The 56-byte layout is access (1 byte), file type (1 byte), file name zero-padded to
		    // 33 bytes, and keyplan zero-padded to 21 bytes: 1+1+33+21 = 56.
		    _Data				= new byte[56];
		    int i				= 0;
            SystemLib.ByteToArray(_Data, ref i, (byte)_Access); //1
		    SystemLib.ByteToArray(_Data, ref i, _FileType);

		    SystemLib.StringToArray(_Data, ref i, _FileName); //32
		    // The padding runs from the name's length up to 33, so a 10-character name gets 23
		    // zero bytes and the keyplan always starts at offset 35.
		    for (int j=_FileName.Length; j<MaxLogicalFilenameLength; j++)
		    {
			    SystemLib.ByteToArray(_Data,ref i,0);
		    }
		    SystemLib.StringToArray(_Data, ref i, _Keyplan); //12
		    // The keyplan field is padded to 21 bytes, although the comment above it gives 12 as
		    // the name length.
		    for (int j=_Keyplan.Length; j<21;j++)
		    {
			    SystemLib.ByteToArray(_Data,ref i,0);
		    }
	    }

	    /// <summary>
	    /// parses the smartcom return projekt
	    /// </summary>
	    internal override void HandleReturn(byte[] frame)
	    {
		    int i	= 4;
		    _Command = (CommandCode)SystemLib.ArrayToUShort(frame,ref i);
		    _Status	= (CommandState)SystemLib.ArrayToUShort(frame,ref i);
		    _Len	= SystemLib.ArrayToUShort(frame,ref i);
		    // The channel is read before the status is checked, so it holds whatever the device
		    // sent even when the open fails; FileSize is only updated on StatusOK.
		    _Channel= SystemLib.ArrayToUShort(frame,ref i);
		    if (_Status == CommandState.StatusOK)
		    {
			    _FileSize=(int)SystemLib.ArrayToUInt(frame,ref i);
		    }
	    }
    }
}
