using System;
using Symelor.Garlenor.SmartCom.Control;
using static Symelor.Garlenor.Kabafile.Domain.Definitions;

namespace Symelor.Garlenor.SmartCom.Communication
{
	/// <summary>
	/// Purpose is to report back the number of files of a specific type in a keyplan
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
	internal class SignalKeyplanGetFileNb:SignalCFBase
	{
	    enumFILETYPE _FileType;
        UInt16					_Files;

        #region property

	    public enumFILETYPE FileType 
		{
			get
			{
				return _FileType;			
			}
			set
			{
				_FileType = value;
				CreateBinarySignal();
			}
		}

	    public UInt16 FilesNb 
		{
			get{return _Files;}
		}

	    #endregion

	    /// <summary>
	    /// Constructor
	    /// </summary>
	    public SignalKeyplanGetFileNb():base()
	    {
			_Command				= CommandCode.CommandKeyplanGetFileNb;
			_Status					= CommandState.StatusExecute;
			_Len					= 0;
			_Data					= null;
			_SignalDescription		= "SignalKeyplanGetFileNb";
			// No payload is built here; FileType has to be set, which builds it, before the signal
			// is sent.
			_Keyplan				= "";
	    }

	    protected override void CreateBinarySignal()
	    {
		    int i					= 0;
		    // 14 bytes hold the file type byte and 13 bytes of keyplan name with its terminator.
		    _Data					= new byte[14];
            SystemLib.ByteToArray(_Data, ref i, (byte)_FileType);
            SystemLib.StringToArray(_Data, ref i, _Keyplan);
	    }

	    internal override void HandleReturn(byte[] frame)
	    {
		    int i=4;
		    _Command	= (CommandCode)SystemLib.ArrayToUShort(frame, ref i);
		    _Status		= (CommandState)SystemLib.ArrayToUShort(frame,ref i);
		    _Len		= SystemLib.ArrayToUShort(frame,ref i);
		    if (_Status == CommandState.StatusOK)
		    {
			    _Files =SystemLib.ArrayToUShort(frame,ref i);
		    }
		    else
		    {
			    // A failed query reports zero files, so the caller cannot tell an error from an
			    // empty keyplan by FilesNb alone and has to check the status.
			    _Files=0;
		    }
	    }
	}
}
