/*
 * Reads CF card usage and identity in one of two ways. It either sends one drive-info request to
 * the device and exposes the parsed reply through the read-only properties, or, with a local path,
 * queries the Windows volume and free-space APIs for the path's root and stores the result in the
 * same signal object. Every property reads from that signal, so they hold real values only after a
 * successful reply or local query.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using Symelor.Garlenor.SmartCom.Communication;
using static Symelor.Garlenor.SmartCom.Communication.Signal;
using Symelor.Garlenor.SmartCom.Control;


namespace Symelor.Garlenor.SmartCom.Jobs
{
	/// <summary>
	/// Summary description for JobFileGetInfo
	/// </summary>
	[Serializable]
	public class JobFileGetInfo : JobFile
	{
		#region vars
		private SignalDriveGetInfo			_SignalDriveGetInfo;

		#endregion vars

		#region properties
		[System.ComponentModel.Category("CF Card usage")]
		public uint SpaceFree
		{
			get { return _SignalDriveGetInfo.Info.Free; }
		}

		[System.ComponentModel.Category("CF Card usage")]
		public uint SpaceTotal
		{
			get { return _SignalDriveGetInfo.Info.Total; }
		}

		[System.ComponentModel.Category("CF Card usage")]
		public uint SpaceUsed
		{
			get { return _SignalDriveGetInfo.Info.Used; }
		}

		[System.ComponentModel.Category("CF Card usage")]
		public uint SpaceBad
		{
			get { return _SignalDriveGetInfo.Info.Bad; }
		}

		[System.ComponentModel.Category("CF Card info")]
		public string CardName
		{
			get { return _SignalDriveGetInfo.Info.Name;} 
		}

		[System.ComponentModel.Category("CF Card info")]
		public CardTypeInfo CardType
		{
			// The raw card type is cast straight onto CardTypeInfo, so the values 0 to 4 map to
			// the listed members.
			get { return (CardTypeInfo)_SignalDriveGetInfo.Info.CardType;} 
		}
		#endregion

		public JobFileGetInfo()
		{
			_SignalDriveGetInfo	= new SignalDriveGetInfo();
		}

		#region ToString
		public override string ToString()
		{
			return "JobFileGetInfo";
		}
		#endregion ToString

		internal override void Build(int instance)
		{
			base.Build(instance);

			_Steps = 0;
			if (_LocalPath != null)
			{
				if (HandleLocal())
				{
					// The local query finishes synchronously, so the job is marked executed right
					// away and no steps are queued.
					_JobState = JobState.Executed;
				}				
				else
				{
					Abort(JobAbortReason.LocalPathNotFound);
				}
				return;
			}

			_SignalListOut.Add(_SignalDriveGetInfo);
			_Steps++;
		}

		protected override bool HandleLocal()
		{
			if (base.HandleLocal())
			{
				// Bad is set to 0 on this path because the free-space call gives no such figure.
				SignalDriveGetInfo.DriveInfo info = new SignalDriveGetInfo.DriveInfo();
				info.Bad = 0;
				info.CardType = 0;

                StringBuilder volumeNameBuffer = new StringBuilder(256);
                StringBuilder fileSystemNameBuffer = new StringBuilder(256);

                long serialNumber = 0;
                long computerSize = 0;
                long fileSystemFlags = 0;

                GetVolumeInformation(Path.GetPathRoot(_LocalPath), volumeNameBuffer, 256,
                                             serialNumber, computerSize, fileSystemFlags,
                                             fileSystemNameBuffer, 256);

                ulong lpTotalNumberOfBytes = 0;
                ulong lpTotalNumberOfFreeBytes = 0;
                ulong lpFreeBytesAvailable = 0;

                // GetDriveSpace throws an IOException when it fails; nothing here catches it, so
                // the exception propagates out of Build.
                GetDriveSpace(Path.GetPathRoot(_LocalPath), ref lpTotalNumberOfBytes, ref lpTotalNumberOfFreeBytes, ref lpFreeBytesAvailable);

                // The 64-bit byte counts are cast unchecked to uint, which keeps only their low 32
                // bits. Used is the total minus the bytes available to the caller, and that can be
                // less than the volume's total free bytes.
                info.Free = (uint)lpFreeBytesAvailable;
				info.Total = (uint)lpTotalNumberOfBytes;
				info.Used = (uint)(lpTotalNumberOfBytes - lpFreeBytesAvailable);
                info.Name = volumeNameBuffer.ToString();

            
                // CardType 1 corresponds to CardTypeInfo.Kef; anything else is reported as 0,
                // which is Fat.
                if (CheckForKefMedia())
                {
                    info.CardType = 1;
                }
                else
                {
                    info.CardType = 0;
                }
				
				_SignalDriveGetInfo.Info = info;
				return true;
			}
			return false;
		}

        [DllImport("kernel32.dll")]
        private static extern long GetVolumeInformation(string strPathName, StringBuilder strVolumeNameBuffer, long lngVolumeNameSize, long lngVolumeSerialNumber, long lngMaximumComponentLength, long lngFileSystemFlags, StringBuilder strFileSystemNameBuffer, long lngFileSystemNameSize);

        public static void GetDriveSpace(string drive, ref ulong totalSize, ref ulong totalSpace, ref ulong userSpace)
        {
            // The arguments are reordered to match the native signature: totalSize receives the
            // volume size, totalSpace the total free bytes, and userSpace the free bytes available
            // to the caller.
            int result = GetDiskFreeSpaceEx(drive, ref userSpace, ref totalSize, ref totalSpace);

            if (result == 0)
            {
                int lastError = Marshal.GetLastWin32Error();

                StringBuilder errorBuffer = new StringBuilder(1024);

                // A zero result means failure, and the system message for the last Win32 error
                // becomes the exception text.
                FormatMessage(FORMAT_MESSAGE_FROM_SYSTEM, null, lastError, 0, errorBuffer, 1024, null);

                throw new System.IO.IOException(errorBuffer.ToString());
            }
        }
	    [DllImport("kernel32.dll", SetLastError=true)]
        private static extern int GetDiskFreeSpaceEx(string lpDirectoryName, ref ulong lpFreeBytesAvailable, ref ulong lpTotalNumberOfBytes, ref ulong lpTotalNumberOfFreeBytes);

        private const int FORMAT_MESSAGE_FROM_SYSTEM = 0x1000;

        [DllImport("kernel32.dll")]
        private static extern int FormatMessage(int dwFlags, string lpSource, int dwMessageId, int dwLanguageId, StringBuilder lpBuffer, int nSize, string[] Arguments);

        internal override bool HandleReceivedSignal(Signal.CommandCode command, byte[] frame)
		{
			if (command == Signal.CommandCode.CommandDriveGetInfo)
			{
				_SignalDriveGetInfo	= new SignalDriveGetInfo();
				_SignalDriveGetInfo.HandleReturn(frame);

				#region check for errors
				// On a bad status, the job aborts with a reason chosen from that status. The
				// signal is then replaced by an empty one so the properties no longer show the
				// failed reply. The method returns without marking the signal executed or calling
				// the base handler.
				if (_SignalDriveGetInfo.Status != CommandState.StatusOK)
				{
				    switch (_SignalDriveGetInfo.Status)
				    {
				        case CommandState.NoCfCard:
				            Abort(JobAbortReason.NoCfCardInserted);
				            break;
				        case CommandState.InvalidCfCard:
				            Abort(JobAbortReason.InvalidCfCardInserted);
				            break;
				        default:
				            Abort(JobAbortReason.RemoteDataNotFound);
				            break;
				    }
					_SignalDriveGetInfo = new SignalDriveGetInfo();
					return true;
				}
				#endregion

                // The finished event is raised only after a successful reply, before the base
                // handler runs.
                ShotFinishedEvent();
			}
			else
			{
				_Log.WriteError("Unhandled signal: " + command.ToString());
			}

			_ActualSignal.State = SignalState.Executed;
			base.HandleReceivedSignal(command, frame);
			return true;
		}

		public enum CardTypeInfo
		{
			Fat			= 0,
			Kef			= 1,
			Activation	= 2,
			Unformatted = 3,
			NoCard      = 4
		}
	}
}
