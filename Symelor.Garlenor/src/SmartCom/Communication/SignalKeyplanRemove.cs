using System;
using Symelor.Garlenor.SmartCom.Control;

namespace Symelor.Garlenor.SmartCom.Communication
{
	/// <summary>
	/// Constructs the Keyplan remove signal and its return message.
	/// provides remove function for below keyplan.
	/// keyplan Empty can't be removed. Removed keyplan is not switched
	/// Serial Number	Type	Documentation	Status
	/// 1.1         General Service  Finished
	/// -Date        2003/06/03
	/// -Reason      PD-Commandliste_V1_0-RC1.pdf
	/// -Section     5.9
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
	/// </summary>
	[Serializable()]
	internal class SignalKeyplanRemove:SignalCFBase
	{
		public SignalKeyplanRemove():base()
		{
			_Command			= 	CommandCode.CommandKeyplanRemove;
			_Status				= 	CommandState.StatusExecute;
			_Len				=   0;
			_SignalDescription	= 	"SignalKeyplanRemove";
			// Assigning through the Keyplan property rather than the field, so that the base class
			// setter can build the payload.
			Keyplan				= 	"Empty";
		}

		public override string ToString()
		{
			return _SignalDescription + " Keyplan Name:" + _Keyplan;
		}

		protected override void CreateBinarySignal()
		{
			// 13 bytes hold a 12-character keyplan name plus its terminator.
			_Data = new byte[MaxKeyplanLength];
			int i = 0;
			SystemLib.StringToArray(_Data,ref i,_Keyplan);
		}
	}
}
