/*
 * Wraps a parameter read request and the reply it produces. The request constructor builds a
 * 4-byte body of source byte, type byte and ushort index. The frame constructor parses a reply
 * through HandleReturn, and Payload then exposes the parsed value bytes.
 */
using Symelor.Garlenor.SmartCom.Control;

namespace Symelor.Garlenor.SmartCom.Communication
{
  internal class SignalParamGet : SignalParam
  {
    #region properties

    public byte[] Payload
    {
      get 
      { 
        // Before a reply is parsed, _Data holds the request body, so Payload returns those four
        // header bytes instead.
        if (_Data != null)
        {
          int iPointer = 0;
          int iCount = _Data.Length;
          // Reads _Data from offset 0 for its whole length.
          return SystemLib.ArrayToArray( _Data, ref iPointer, iCount );
        }
        else
        {
          return null;
        }
      }
    }
    #endregion



    public SignalParamGet(byte source, DataTypes type, ushort index ) : base (source, index)
    {
      _DataType      = type;
      _Data	= new byte[4];   
      int iPointer = 0;
      SystemLib.ByteToArray( _Data, ref iPointer, source );
      SystemLib.ByteToArray( _Data, ref iPointer, (byte)type);
      SystemLib.UShortToArray( _Data, ref iPointer, index);

      _Command	= CommandCode.CommandParamGet;
      _Status		= CommandState.StatusExecute;
      _Len			= 4;
    }

    public SignalParamGet( byte[] frame)
    {
      HandleReturn( frame );
    }

    #region override

    internal override void HandleReturn(byte[] frame)
    {
      // The first four frame bytes are skipped; command, status and length follow as ushorts, then
      // the one-byte data type.
      int iPointer = 4;
      _Command = (CommandCode)SystemLib.ArrayToUShort( frame, ref iPointer );
      _Status  = (CommandState)SystemLib.ArrayToUShort( frame, ref iPointer );
      _Len     = SystemLib.ArrayToUShort( frame, ref iPointer );
      _DataType= (DataTypes)SystemLib.ArrayToByte( frame, ref iPointer );

      // The value is the length field less one, which accounts for the type byte already read.
      _Data    = SystemLib.ArrayToArray(frame, ref iPointer, _Len-1);
    }

    #endregion
  }
}
