using System;
using Symelor.Garlenor.SmartCom.Control;

namespace Symelor.Garlenor.SmartCom.Communication
{
	/// <summary>
	/// Enables or disables forwarding of all NL packets containing a LegicData signal
	/// Serial Number	Type	Documentation	Status
	/// 1.1         Batlev 1.5    Finished
	/// -Date        2003/06/03
	/// -Reason      PD-Commandliste_V1_0-RC1.pdf
	/// -Section     5.35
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
	/// 3.1          9990105    Finished                               
	/// -Date        2005/01/05 
	/// -Reason      Hybrid release          
	/// -Section 
	/// 
	/// 3.2          9990105      Verification
	/// -Date        2005/01/06 
	/// -Reason      Static analysis of sourcecode
	/// -Section
	/// </summary>
	internal class SignalLegicEnable:Signal
	{
		public SignalLegicEnable(bool enable):base()
		{
			_Command		= CommandCode.CommandEnableLegicData;
			_Status			= CommandState.StatusExecute;
			_Len			= 1;
			// The payload is a single byte, 1 to enable forwarding and 0 to disable it.
			if (enable)
			{
				_Data		= new byte[1]{1};		
			}
			else
			{
				_Data		= new byte[1];
			}
		}
		
		/// <summary>
		/// This constructor builds the object from a received frame and parses it with the base
		/// HandleReturn.
		/// </summary>
		public SignalLegicEnable(byte[]frame)
		{
			base.HandleReturn(frame);
		}

		public override string ToString()
		{
			return "SignalLegicEnable";
		}
	}
}
