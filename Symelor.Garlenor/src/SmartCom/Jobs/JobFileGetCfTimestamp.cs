/*
 * Job that asks the device for its Cf timestamp with a single SignalDriveGetTimeStamp request and
 * keeps the decoded value in Timestamp, which stays 0 until a successful reply arrives and is
 * reset to 0 on any failure status.
 */
using System;
using Symelor.Garlenor.SmartCom.Communication;
using Symelor.Garlenor.SmartCom.Control;

namespace Symelor.Garlenor.SmartCom.Jobs
{
    public class JobFileGetCfTimestamp : Job
    {
        UInt32 _Timestamp;

        public UInt32 Timestamp 
        {
            get { return _Timestamp; }
        }

        public JobFileGetCfTimestamp()
            : base()
        {
            _Timestamp = 0;
        }


        internal override void Build(int instance)
        {
            // One step with one outgoing signal; the instance argument is not used.
            _Steps = 1;
            _SignalListOut.Add(new SignalDriveGetTimeStamp());

        }

        internal override bool HandleReceivedSignal(Signal.CommandCode command, byte[] frame)
        {
            if (command == Signal.CommandCode.CommandDriveGetTimeStamp)
            {
                SignalDriveGetTimeStamp signal = new SignalDriveGetTimeStamp();
                signal.HandleReturn(frame);
                // A failure status aborts the job: a missing or invalid card each get their own
                // reason, and every other status becomes RemoteAccessDenied.
                if (signal.Status != Communication.Signal.CommandState.StatusOK)
                {
                    switch (signal.Status)
                    {
                        case Signal.CommandState.NoCfCard:
                            Abort(JobAbortReason.NoCfCardInserted);
                            break;
                        case Communication.Signal.CommandState.InvalidCfCard:
                            Abort(JobAbortReason.InvalidCfCardInserted);
                            break;
                        default:
                            Abort(JobAbortReason.RemoteAccessDenied);
                            break;
                    }
                    _Timestamp = 0;
                }
                else
                {
                    _Timestamp = signal.TimeStamp;
                }
            }
            else
            {
                _Log.WriteError("Unhandled signal: " + command.ToString());
            }
            // Every reply, including an unexpected command that was only logged, marks the current
            // signal executed before the base class handles it, and the method always reports the
            // signal as consumed.
            _ActualSignal.State = Communication.Signal.SignalState.Executed;
            base.HandleReceivedSignal(command, frame);
            return true;
        }
    }
}
