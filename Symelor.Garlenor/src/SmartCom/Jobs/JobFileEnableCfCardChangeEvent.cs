/*
 * Sends a single request that switches the device's CF card change events on or off according to
 * Enable, and accepts the device's reply only when it answers the command that is currently
 * outstanding.
 */
using Symelor.Garlenor.SmartCom.Communication;
using static Symelor.Garlenor.SmartCom.Communication.Signal;

namespace Symelor.Garlenor.SmartCom.Jobs
{
	/// <summary>
	/// Summary description for JobFileEnableCfCardChangeEvent
	/// </summary>
	public class JobFileEnableCfCardChangeEvent : JobFile
	{
		#region variables
	
		private bool _Enable;
		#endregion variables
	
		#region properties
		public bool Enable
		{
			get { return _Enable; }
			set { _Enable = value; }
		}
		#endregion properties
	
		public JobFileEnableCfCardChangeEvent()
		{

		}

		public JobFileEnableCfCardChangeEvent(bool enabled)
		{
			_Enable = enabled;
		}
	
	
		#region ToString
		public override string ToString()
		{
			return "JobFileEnableCfCardChangeEvent";
		}
		#endregion ToString

		internal override void Build(int instance)
		{
			base.Build(instance);

			_Steps = 1;

			_SignalListOut.Add(new SignalEnableCfEvents(_Enable));
		}

		internal override bool HandleReceivedSignal(Signal.CommandCode command, byte[] frame)
		{
			// A reply for a different command is rejected with false, and the outstanding signal
			// stays unexecuted.
			if (_ActualSignal.Command != command)
			{
				_Log.WriteError("Wrong command received: " + command.ToString());
				return false;
			}

			// Only this command's reply is parsed and kept in the incoming list, but the signal is
			// marked executed either way.
			if (command == Signal.CommandCode.CommandEnableCfEvents)
			{
				_SignalListIn.Add(new SignalEnableCfEvents(frame));
			}

			_ActualSignal.State = Signal.SignalState.Executed;
			base.HandleReceivedSignal(command, frame);
			return true;
		}
	}
}
