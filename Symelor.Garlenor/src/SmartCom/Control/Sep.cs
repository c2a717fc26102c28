using System;

namespace Symelor.Garlenor.SmartCom.Control
{
	public class Sep
	{
		public static void Activate()
		{
			// Each call sets the state, so a second call leaves it active. Deactivate always forces
			// it to false.
			_Active = true;
		}
		internal static void Deactivate()
		{
			_Active = false;
		}
		#region private

		private static Boolean _Active;

		#endregion
	}
}
