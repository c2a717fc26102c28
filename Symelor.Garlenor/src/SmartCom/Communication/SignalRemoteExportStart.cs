/*
 * Builds an export start request whose body is a file type byte, the file name zero-padded to
 * MaxLogicalFilenameLength and the keyplan zero-padded to MaxKeyplanLength. The default
 * constructor uses file type 0x01, the default keyplan name and an empty file name. Setting
 * FileName rebuilds the body, but setting FileType does not. Any FileType change must therefore
 * come before the last FileName assignment, or it will not reach _Data.
 */
using System;

using Symelor.Garlenor.SmartCom.Control;
using Symelor.Garlenor.SmartCom.Data;

namespace Symelor.Garlenor.SmartCom.Communication
{
  /// <summary>
  /// Signal CommandExportStart
  /// </summary>
  [Serializable()]
  internal class SignalRemoteExportStart : SignalCFBase
  {
    // Signal CommandExportStart
    private string	_FileName;          /*!< FileName */
    private byte    _FileType;

    internal string FileName
    {
      get{ return _FileName; }
      // Names longer than 32 characters are cut to their first 32.
      set { if (value.Length > 32)
            {
              _FileName = value.Substring(0, 32);
            }
            else
            {
              _FileName = value;
            }
            CreateBinarySignal();
          }
    }

    internal byte FileType
    {
      get { return _FileType;}
      set { _FileType = value;}
    }


    public SignalRemoteExportStart()
    {
      _Command		= CommandCode.CommandExportStart;
      _Status		= CommandState.StatusExecute;
      _Len			= 0;
      _FileType   = 0x01;
      _Keyplan    = PDKeyplanInfo.DefaultKeyplanName;
      _SignalDescription = "SignalExportStart";

      _FileName   = "";
      CreateBinarySignal();

    }

    public SignalRemoteExportStart( byte[] frame )
    {
      HandleReturn(frame);
    }

    #region override

    public override string ToString()
    {
      // The file type is shown in hex, so 0x01 prints as "1".
      return _SignalDescription + " FileType:" + _FileType.ToString("X") + " Keyplan:" + _Keyplan + " File:" + _FileName;
    }

    protected override void CreateBinarySignal()
    {
      _Data	= new byte[1+MaxLogicalFilenameLength+MaxKeyplanLength];  

      //the filename
      int iPointer = 0;
      SystemLib.ByteToArray( _Data, ref iPointer, System.Convert.ToByte(_FileType) );
      SystemLib.StringToArray( _Data, ref iPointer, _FileName );
      // Padding starts at the name's length, so a 5-character name gets MaxLogicalFilenameLength -
      // 5 zero bytes and the keyplan always begins at the same offset.
      for (int i=_FileName.Length; i<MaxLogicalFilenameLength; i++)
      {
        SystemLib.ByteToArray( _Data, ref iPointer, 0);
      }

      //now the keyplan
      SystemLib.StringToArray( _Data, ref iPointer, _Keyplan );
      for (int i=_Keyplan.Length; i<MaxKeyplanLength; i++)
      {
        SystemLib.ByteToArray( _Data, ref iPointer, 0);
      }
    }


    internal override void HandleReturn(byte[] frame)
    {
      base.HandleReturn (frame);

    }

    #endregion
  }
}
