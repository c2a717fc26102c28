/*
 * Runs a delegate with given arguments on its own background thread, so raising an event does not
 * block the caller. The constructor does all the setup: it numbers the event, logs who created it
 * and starts the thread. ShotEvent then invokes the delegate and logs either completion or the
 * exception.
 */
using System;
using System.Diagnostics;
using System.Threading;

using Symelor.Garlenor.SmartCom.Control;

namespace Symelor.Garlenor.SmartCom
{
	public class EventThread
	{
        private Delegate _Delegate;
        private object[] _Args;
        private static long _Index;
        private long _Id;

		public EventThread(Delegate del, object[] args)
		{
			_Delegate = del;
            _Args = args;
            // The static counter gives each event one number, shared by its creation, start and
            // completion log lines.
            _Id = _Index++;

            StackTrace t = new StackTrace();
            // Frame 1 is the method that called this constructor; it is named in the log as the
            // event's sender.
            string classname = t.GetFrame(1).GetMethod().ReflectedType.Name;
            string methodname = t.GetFrame(1).GetMethod().Name;

            SystemDebugLog.WriteLine("Event # " + _Id.ToString() + " created, sender is: " + classname + "/" + methodname, "SmartCom");

		    Thread newThread = new Thread(ShotEvent);
		    // As a background thread it does not keep the process alive at exit.
		    newThread.IsBackground = true;
		    newThread.Name = "SmartCom Event Thread " + del.ToString();
		    newThread.Priority = ThreadPriority.AboveNormal;
 		    newThread.Start();
        }

        private void ShotEvent()
        {
            try
            {
                SystemDebugLog.WriteLine("Event # " + _Id.ToString() + " as new Thread: " + _Delegate.ToString(), "SmartCom");
                // Exceptions from handlers are caught and logged below, so they end only this
                // thread instead of the process.
                _Delegate.DynamicInvoke(_Args);
                SystemDebugLog.WriteLine("Event # " + _Id.ToString() + " handled", "SmartCom");
            }
            catch (Exception e)
            {
                SystemDebugLog.WriteLine(">>>>>>> Error in ShotEvent  # " + _Id.ToString() + " (" + _Delegate.ToString() + "):\n " + e.Message + "\n" + e.StackTrace, "SmartCom"); 
            }
        }

        public override string ToString()
        {
            return "EventThread";
        }    
    }
}
