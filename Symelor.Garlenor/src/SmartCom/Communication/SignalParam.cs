using System;

using Symelor.Garlenor.SmartCom.Control;

namespace Symelor.Garlenor.SmartCom.Communication
{
  /// <summary>
  /// Base for parameter signals; source, data type and index form the 4-byte head of every
  /// parameter payload.
  /// </summary>
  internal abstract class SignalParam : Signal
  {
    #region enumeration

    /// <summary>
    /// status for a write-protected device
    /// </summary>
    public const ushort StatusWriteProtected	= 0x0101;

    /// <summary>
    /// status for invalid params
    /// </summary>
    public const ushort StatusInvalidParams	= 0x0102;

    /// <summary>
    /// The enum values are written as a single byte on the wire, so each must stay below 0x100.
    /// </summary>
    public enum DataTypes  { Byte=0x00, UnsignedInt16=0x01, UnsignedLong=0x02
                             , String=0x10, DateTime=0x11, BinaryData=0x20}

    #endregion

    /// <summary>
    /// the responding party
    /// </summary>
    protected byte      _Source;

    /// <summary>
    /// the datatype of the concerned parameter
    /// </summary>
    protected DataTypes _DataType;


    protected ushort    _Index;


    #region properties

    public byte Source
    {
      get { return _Source;}
      set { _Source = value;}
    }

    public DataTypes DataType
    {
      get { return _DataType;}
      set { _DataType = value;}
    }

    public ushort Index
    {
      get { return _Index;}
      set { _Index = value;}
    }

    #endregion


    public SignalParam()
    {
    }

    /// <summary>
    /// The data type is left for the derived class to set before it builds the payload.
    /// </summary>
    public SignalParam(byte source, ushort index) 
    {
      _Source = source;
      _Index  = index;

    }

 }
}
