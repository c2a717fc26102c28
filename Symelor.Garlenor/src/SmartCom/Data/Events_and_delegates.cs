/*
 * Handler signatures, with the event arguments first and then the sender, for media-insert
 * requests, existing actuator files and actuator time shifts.
 */
namespace Symelor.Garlenor.SmartCom.Data
{
	using Symelor.Garlenor.Kabafile.Domain;

	public delegate void InsertMediaDelegate(MediaInsertEventArgs args, object sender);

	public delegate void FileExistsDelegate(ActuatorFileExistsEventArgs eventArgs, object sender);

	public delegate void ActuatorTimeShiftDelegate(ActuatorTimeShiftEventArgs eventArgs, object sender);

}
