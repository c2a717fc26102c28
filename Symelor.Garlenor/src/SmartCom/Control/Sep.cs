using System;

namespace Symelor.Garlenor.SmartCom.Control
{
	public class Sep
	{
		public static void Activate()
		{
			// Each call flips the state, so two calls leave it inactive. Deactivate always forces
			// it to false.
			_Active = !_Active;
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
