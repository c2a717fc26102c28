namespace Symelor.Garlenor.SmartCom.Data
{
	#region FileTransferProgress
	/// <summary>
	/// This delegate type is used to register for the FileTransferProgress event.
	/// </summary>
	public delegate void FileTransferProgressHandler(FileProgressEventArgs args);

	#endregion
}
