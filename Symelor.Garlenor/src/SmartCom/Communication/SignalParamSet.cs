/*
 * Builds a parameter write request whose body is always a 4-byte header (source byte, type byte,
 * ushort index) followed by the value in a layout chosen by the overload. Each typed constructor
 * chains to the private constructor to store source and index, then calls the matching
 * SetParamData. That method rebuilds _Data from the current _Source and _Index, so changing Source
 * or Index afterwards has no effect until SetParamData is called again. Replies are handled by the
 * base class.
 */
using System;

using Symelor.Garlenor.SmartCom.Control;

namespace Symelor.Garlenor.SmartCom.Communication
{
  internal class SignalParamSet : SignalParam
  {
    /// <summary>
    /// Source and Index keep their default of zero here unless they are set through the properties
    /// before SetParamData is called.
    /// </summary>
    public SignalParamSet()
    {
      _Command  = CommandCode.CommandParamSet;
      _Status   = CommandState.StatusExecute;
    }

    /// <summary>
    /// Shared by the typed constructors to store source and index and set the command and status.
    /// </summary>
    private SignalParamSet(byte source, ushort index) : base (source, index)
    {
      _Command  = CommandCode.CommandParamSet;
      _Status   = CommandState.StatusExecute;
    }

    public SignalParamSet(byte source, ushort index, byte val) : this(source, index)
    {
      _DataType = DataTypes.Byte;
      SetParamData(val);
    }

    public SignalParamSet(byte source, ushort index, ushort val) : this (source, index)
    {
      _DataType = DataTypes.UnsignedInt16;
      SetParamData(val);
    }

    public SignalParamSet(byte source, ushort index, uint val) : this( source, index)
    {
      _DataType = DataTypes.UnsignedLong;
      SetParamData(val);
    }

    public SignalParamSet(byte source, ushort index, string val) : this(source, index)
    {
      _DataType = DataTypes.String;
      SetParamData(val);
    }

    public SignalParamSet(byte source, ushort index, byte[] val) : this(source, index)
    {
      _DataType = DataTypes.BinaryData;
      SetParamData(val);
    }

    public SignalParamSet(byte source, ushort index, DateTime val) : this (source, index)
    {
      _DataType = DataTypes.DateTime;
      SetParamData(val);
    }

    #region set

    public void SetParamData( byte val )
    {
      // Each overload overwrites the data type itself, so the type byte always matches the value
      // written, whichever constructor ran.
      DataType  = DataTypes.Byte;
      int iPointer = 0;
      // 4 header bytes plus 1 value byte.
      _Data     = new byte[5];
      SystemLib.ByteToArray( _Data, ref iPointer, _Source);
      SystemLib.ByteToArray( _Data, ref iPointer, (byte)_DataType);
      SystemLib.UShortToArray( _Data, ref iPointer, _Index);

      SystemLib.ByteToArray( _Data, ref iPointer, val);
    }

    public void SetParamData( ushort val)
    {
      DataType = DataTypes.UnsignedInt16;
      int iPointer = 0;
      // 4 header bytes plus a 2-byte value.
      _Data     = new byte[6];
      SystemLib.ByteToArray( _Data, ref iPointer, _Source);
      SystemLib.ByteToArray( _Data, ref iPointer, (byte)_DataType);
      SystemLib.UShortToArray( _Data, ref iPointer, _Index);

      SystemLib.UShortToArray( _Data, ref iPointer, val);
    }

    public void SetParamData( uint val)
    {
      DataType = DataTypes.UnsignedLong;
      int iPointer = 0;
      // 4 header bytes plus a 4-byte value.
      _Data     = new byte[8];
      SystemLib.ByteToArray( _Data, ref iPointer, _Source);
      SystemLib.ByteToArray( _Data, ref iPointer, (byte)_DataType);
      SystemLib.UShortToArray( _Data, ref iPointer, _Index);

      SystemLib.UIntToArray( _Data, ref iPointer, val);
    }

    public void SetParamData( string val)
    {
      // Strings are capped at 31 characters, so the body is at most 4 + 31 + 1 = 36 bytes.
      if (val.Length > 31)
      {
        val = val.Substring(0, 31);
      }
      DataType = DataTypes.String;
      int iPointer = 0;
      // The array is sized at one byte per character plus a zero terminator; for "ABC" this gives
      // 4 + 3 + 1 = 8 bytes.
      _Data = new byte[4+ val.Length + 1];
      SystemLib.ByteToArray( _Data, ref iPointer, _Source);
      SystemLib.ByteToArray( _Data, ref iPointer, (byte)_DataType);
      SystemLib.UShortToArray( _Data, ref iPointer, _Index);

      SystemLib.StringToArray( _Data, ref iPointer, val);
      SystemLib.ByteToArray( _Data, ref iPointer, 0);
    }

    public void SetParamData( byte[] val)
    {
      DataType = DataTypes.BinaryData;
      int iPointer = 0;
      // No length prefix is written; the value length is implied by the array size. A null val
      // throws at val.Length.
      _Data = new byte[4 + val.Length];
      SystemLib.ByteToArray( _Data, ref iPointer, _Source);
      SystemLib.ByteToArray( _Data, ref iPointer, (byte)_DataType);
      SystemLib.UShortToArray( _Data, ref iPointer, _Index);

      SystemLib.ArrayToArray(_Data, ref iPointer, val);
    }

    public void SetParamData(DateTime val)
    {
      DataType = DataTypes.DateTime;

      // 4 header bytes plus day, month, a 2-byte year, hour, minute and second, which is 11.
      _Data     = new byte[11];
      int iPointer = 0;
      SystemLib.ByteToArray( _Data, ref iPointer, _Source);
      SystemLib.ByteToArray( _Data, ref iPointer, (byte)_DataType);
      SystemLib.UShortToArray( _Data, ref iPointer, _Index);

      SystemLib.ByteToArray( _Data, ref iPointer, Convert.ToByte( val.Day));
      SystemLib.ByteToArray( _Data, ref iPointer, Convert.ToByte( val.Month));
      SystemLib.UShortToArray( _Data, ref iPointer, Convert.ToUInt16( val.Year));
      SystemLib.ByteToArray( _Data, ref iPointer, Convert.ToByte( val.Hour));
      SystemLib.ByteToArray( _Data, ref iPointer, Convert.ToByte( val.Minute));
      SystemLib.ByteToArray( _Data, ref iPointer, Convert.ToByte( val.Second));
    }
    #endregion

    #region override

    internal override void HandleReturn(byte[] frame)
    {
      // No extra reply fields are parsed for a write.
      base.HandleReturn (frame);
    }

    public override string ToString()
    {
      return "SignalParamSet Source=" + _Source.ToString() + " Type=" + _DataType.ToString() + " Index=" + _Index.ToString();
    }

    #endregion
  }
}
