namespace Symelor.Garlenor.SmartCom.Data
{
	using Symelor.Garlenor.Kabafile.Domain;
	using Symelor.Garlenor.SmartCom.Control;
	using System;

	#region PDFileAccess
	/// <summary>
	/// Access mode for reading and writing PD files.
	/// </summary>
	public enum PDFileAccess
	{
		/// <summary>
		/// Flags for TestPD and DownloadPD
		/// </summary>
		CreateWrite = 0,

		/// <summary>
		/// Flags for TestPD and DownloadPD
		/// </summary>
		Read = 1,
	}
	#endregion
}
