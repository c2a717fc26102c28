/*
 * Carries a time-shift indication in both directions. The incoming frame holds the actuator's
 * time. The reply holds a flag byte (1 to set the time, 0 not to) and a time. Both use the same
 * 7-byte time layout: day, month, 2-byte year, hour, minute, second.
 */
using System;
using Symelor.Garlenor.SmartCom.Control;


namespace Symelor.Garlenor.SmartCom.Communication
{
  /// <summary>
  /// Summary description for SignalTimeShiftInd.
  /// </summary>
  [Serializable()]
  internal class SignalRemoteTimeShiftInd : Signal
  {
    #region members
    private DateTime	_ActuatorTime;
    #endregion

    #region properties

    public DateTime ActuatorTime
    {
      get { return _ActuatorTime; }
    }

    #endregion

    public SignalRemoteTimeShiftInd(bool setTime, DateTime time)
    {
      _Command		  = CommandCode.CommandTimeShiftInd;
      _Status       = CommandState.StatusOK;
      _Len          = 0;
      _SignalDescription = "SignalRemoteTimeShiftInd, set Time:" + setTime.ToString() + " Time:" + time.ToString();

      // 1 flag byte plus the 7-byte time.
      _Data	= new byte[8];
      int pos = 0;

      if ( setTime )
      {
        SystemLib.ByteToArray( _Data, ref pos, 1);
      }
      else
      {
        SystemLib.ByteToArray( _Data, ref pos, 0);
      }
      SystemLib.ByteToArray( _Data, ref pos, System.Convert.ToByte(time.Day ) );
      SystemLib.ByteToArray( _Data, ref pos, System.Convert.ToByte(time.Month ) );
      SystemLib.UShortToArray( _Data, ref pos, System.Convert.ToUInt16(time.Year ) );
      SystemLib.ByteToArray( _Data, ref pos, System.Convert.ToByte(time.Hour ) );
      SystemLib.ByteToArray( _Data, ref pos, System.Convert.ToByte(time.Minute ) );
      SystemLib.ByteToArray( _Data, ref pos, System.Convert.ToByte(time.Second ) );

    }

    public SignalRemoteTimeShiftInd(byte[] frame)
    {
      HandleReturn(frame);
    }


    internal override void HandleReturn(byte[] frame)
    {
      // The time starts at offset 10, after the skipped four bytes and the three ushort header
      // fields.
      int pos = 4;
      _Command		= (CommandCode)SystemLib.ArrayToUShort( frame, ref pos );	
      _Status			= (CommandState)SystemLib.ArrayToUShort( frame, ref pos );		
      _Len			  = SystemLib.ArrayToUShort( frame, ref pos );	
      int day			= SystemLib.ArrayToByte( frame, ref pos );		
      int month		= SystemLib.ArrayToByte( frame, ref pos );	
      int year		= SystemLib.ArrayToUShort( frame, ref pos );	
      int hour		= SystemLib.ArrayToByte( frame, ref pos );		
      int minute	= SystemLib.ArrayToByte( frame, ref pos );	
      int second	= SystemLib.ArrayToByte( frame, ref pos );
      // Out-of-range fields from the frame, such as a zero month, make the DateTime constructor
      // throw ArgumentOutOfRangeException.
      _ActuatorTime   = new DateTime(year, month, day, hour, minute, second);

    }

    public override string ToString()
    {
      // Only the sending constructor sets the description, so for a parsed frame this returns
      // whatever the base class holds.
      return _SignalDescription;
    }



  }
}
