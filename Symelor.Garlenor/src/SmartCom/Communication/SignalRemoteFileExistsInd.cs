/*
 * Handles the file-exists exchange in both directions. The frame constructor parses the incoming
 * indication carrying a 32-byte file name. The bool constructor builds the reply, a single byte of
 * 1 to overwrite or 0 to cancel.
 */
using System;

using Symelor.Garlenor.SmartCom.Control;

namespace Symelor.Garlenor.SmartCom.Communication
{
  /// <summary>
  /// Signal FileExistsInd
  /// </summary>
  [Serializable()]
  internal class SignalRemoteFileExistsInd : Signal
  {
    private string	_FileName;

    public string FileName
    {
      get { return _FileName; }
    }

    public SignalRemoteFileExistsInd( byte[] frame )
    {
      HandleReturn(frame);
    }


    public SignalRemoteFileExistsInd( bool overwrite )
    {
      // The command is set through a virtual method, so a derived override runs here before the
      // derived constructor body.
      SetCommandCode();
      _Status			= CommandState.StatusOK;
      _Len			= 0;  
      // The description calls ToString, which is overridable, so a subclass's text would appear
      // here.
      _SignalDescription = ToString() + ", overwrite:" + overwrite.ToString();

      _Data	= new byte[1];
      int pos = 0;
      if ( overwrite )
      {
        //1 for overwrite
        SystemLib.ByteToArray( _Data, ref pos, 1);
      }
      else
      {
        //0 for cancellation
        SystemLib.ByteToArray( _Data, ref pos, 0);
      }

    }

    protected virtual void SetCommandCode()
    {
      _Command		= CommandCode.CommandFileExistsInd;
    }

    internal override void HandleReturn(byte[] frame)
    {
      // Command, status and length are read as ushorts after the first four bytes, then a 32-byte
      // file name at offset 10.
      int pos = 4;
      _Command		= (CommandCode)SystemLib.ArrayToUShort( frame, ref pos );	
      _Status			= (CommandState)SystemLib.ArrayToUShort( frame, ref pos );		
      _Len			  = SystemLib.ArrayToUShort( frame, ref pos );	
      _FileName   = SystemLib.ArrayToString( frame, ref pos, 32 );

    }


    #region Override

    public override string ToString()
    {
      return "SignalRemoteFileExistsInd";
    }
    #endregion

  }
}
