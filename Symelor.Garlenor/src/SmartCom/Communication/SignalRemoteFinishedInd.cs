/*
 * Parses a finished indication, reading the standard header and then a ushort result code at
 * offset 10.
 */
using System;

using Symelor.Garlenor.SmartCom.Control;

namespace Symelor.Garlenor.SmartCom.Communication
{
  /// <summary>
  /// Signal FinishedInd
  /// </summary>
  [Serializable()]
  internal class SignalRemoteFinishedInd : Signal
  {
    /// <summary>
    /// The raw result code from the frame, not mapped to any enumeration here.
    /// </summary>
    private ushort	_Result;

    public ushort Result
    {
      get { return  _Result; }
    }

     public SignalRemoteFinishedInd( byte[] frame )
    {
      HandleReturn(frame);
    }

    internal override void HandleReturn(byte[] frame)
    {
      int pos = 4;
      _Command		= (CommandCode)SystemLib.ArrayToUShort( frame, ref pos );	
      _Status			= (CommandState)SystemLib.ArrayToUShort( frame, ref pos );		
      _Len			  = SystemLib.ArrayToUShort( frame, ref pos );	
      _Result     = SystemLib.ArrayToUShort( frame, ref pos );	
    }
  }
}
