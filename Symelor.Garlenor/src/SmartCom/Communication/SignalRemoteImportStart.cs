/*
 * Builds the import-start request payload: one file type byte followed by the keyplan name,
 * zero-padded to a fixed field of 1 + MaxKeyplanLength bytes. The parameterless constructor sets
 * command, status, file type 0x01 and the default keyplan before building the payload; the frame
 * constructor parses a reply through the base HandleReturn.
 */
using System;

using Symelor.Garlenor.SmartCom.Control;
using Symelor.Garlenor.SmartCom.Data;

namespace Symelor.Garlenor.SmartCom.Communication
{
  /// <summary>
  /// Signal CommandImportStart
  /// </summary>
  [Serializable()]
  internal class SignalRemoteImportStart : SignalCFBase
  {
    private byte    _FileType;

    /// <summary>
    /// Setting FileType does not rebuild _Data, so the payload keeps the type it was built with.
    /// </summary>
    internal byte FileType
    {
      get { return _FileType;}
      set { _FileType = value;}
    }


    public SignalRemoteImportStart()
    {
      _Command		= CommandCode.CommandImportStart;
      _Status			= CommandState.StatusExecute;
      _Len			= 0;
      _FileType   = 0x01;
      _Keyplan    = PDKeyplanInfo.DefaultKeyplanName;
      _SignalDescription = "SignalRemoteImportStart";

      CreateBinarySignal();

    }

    public SignalRemoteImportStart( byte[] frame )
    {
      HandleReturn(frame);
    }

    #region override

    public override string ToString()
    {
      return _SignalDescription + " FileType:" + _FileType.ToString("X") + " Keyplan:" + _Keyplan;
    }

    protected override void CreateBinarySignal()
    {
      _Data	= new byte[1 + MaxKeyplanLength];  

      //the file type and the keyplan
      int iPointer = 0;
      SystemLib.ByteToArray( _Data, ref iPointer, System.Convert.ToByte(_FileType) );
      SystemLib.StringToArray( _Data, ref iPointer, _Keyplan );
      // Padding counts from the keyplan's character count, so a keyplan of exactly
      // MaxKeyplanLength characters gets no zero byte after it.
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
