using System;

using Symelor.Garlenor.SmartCom.Control;

namespace Symelor.Garlenor.SmartCom.Communication
{
  /// <summary>
  /// A signal that indicates progress
  /// </summary>
  [Serializable()]
  internal class SignalRemoteProgressInd : Signal
  {
    /// <summary>
    /// the actual progress in percentage
    /// </summary>
    private int _Progress;

    public int Progress
    {
      get { return  _Progress; }
    }

    /// <summary>
    /// constructor with frame
    /// </summary>
    /// <param name="frame"></param>
    public SignalRemoteProgressInd(byte[] frame)
    {
      HandleReturn( frame );
    }

    /// <summary>
    /// Progress is one byte, so the value read is always 0 to 255.
    /// </summary>
    internal override void HandleReturn(byte[] frame)
    {
      int pos = 4;
      _Command		= (CommandCode)SystemLib.ArrayToUShort( frame, ref pos );	
      _Status			= (CommandState)SystemLib.ArrayToUShort( frame, ref pos );		
      _Len			  = SystemLib.ArrayToUShort( frame, ref pos );	
      _Progress   = SystemLib.ArrayToByte( frame, ref pos );	
    }
  }
}
