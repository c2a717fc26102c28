namespace Symelor.Garlenor.PumoriController.EventArguments
{
	/// <summary>
	///     Defines the result of a PIN dialog.
	/// </summary>
	public enum PinStatus
	{
		/// <summary>
		///     Operation successfully finished.
		/// </summary>
		PinEnterOk,

		/// <summary>
		///     PIN entered is wrong.
		/// </summary>
		PinEnterWrong,

		/// <summary>
		///     Operation cancelled.
		/// </summary>
		PinEnterCanceled
	}
}
