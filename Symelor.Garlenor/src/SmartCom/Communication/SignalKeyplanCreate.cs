using System;
using Symelor.Garlenor.SmartCom.Control;

namespace Symelor.Garlenor.SmartCom.Communication
{
	/// <summary>
	/// Contructs the SignalKeyplanCreate signal
	/// KeyplanCreate signal creates a named keyplan with specified designation. 
	/// If not keyplan exits it sets the current keyplan to the new created one.
	/// Serial Number	Type	Documentation	Status
	/// 1.1         General Service  Finished
	/// -Date        2003/06/02
	/// -Reason      PD-Commandliste_V1_0-RC1.pdf
	/// -Section     5.7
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
	internal class SignalKeyplanCreate:SignalCFBase
	{
		string		_Designation;

		#region property

		public string Designation 
		{
			get
			{
				return _Designation;
			}
			set
			{
				_Designation = value;
				if (_Designation == null)
				{
					_Designation="";    
				}
				// Designations longer than 21 characters are cut to 20 characters plus an explicit
				// zero terminator.
				if (_Designation.Length > MaxDesignationLength)
				{
					_Designation=_Designation.Substring(0,20);
					_Designation +="\0";
				}
				CreateBinarySignal();
			}
		}

		#endregion

		/// <summary>
		/// constructor
		/// </summary>
		public SignalKeyplanCreate():base()
		{
			_Command	 = CommandCode.CommandKeyplanCreate;
			_Status		 = CommandState.StatusExecute;
			_Len		 = 0;
			_SignalDescription = "SignalKeyplanCreate";
			// "Empty" is the keyplan name used when the caller gives none.
			_Keyplan	 = "Empty";
			_Designation = "";
			CreateBinarySignal();
		}

		public override string ToString()
		{
			return _SignalDescription + " Keyplan Name:"+ _Keyplan;
		}

		protected override void CreateBinarySignal()
		{	int i			= 0;
			// 34 bytes hold 13 bytes of keyplan plus 21 bytes of designation.
			_Data = new byte[34];
			if (_Keyplan.Length > 12)
			{
				_Keyplan = _Keyplan.Substring(0,12);
			}
			// An empty designation is replaced by the keyplan name in the built signal.
			string designation = _Designation;
			if (designation.Length == 0)
			{
				designation = _Keyplan;
			}
			SystemLib.StringToArray(_Data, ref i,_Keyplan);
			// The designation always starts at offset 13, after the 12-byte keyplan field and its
			// terminator, whatever the keyplan's length.
			i=MaxKeyplanLength;
			SystemLib.StringToArray(_Data, ref i, designation);
		}
	}
}
