/*
 * Abstract actuator configuration file that exposes settings as properties and routes each one to
 * the block that stores it. The miscellaneous, security and extern-module blocks are created in
 * the constructor. The blacklist and box-lock blocks are created when first assigned and removed
 * from the block list when set to null. When a file is loaded, HandleLoadedData swaps in a freshly
 * parsed block for each recognised tag, keeping field and block list in step, and passes any other
 * tag to the base class.
 */
using System;
using Symelor.Garlenor.Kabafile.Domain;
using static Symelor.Garlenor.Kabafile.Domain.Definitions;

namespace Symelor.Garlenor.Kabafile
{
    /// <summary>
    /// Represents a BoxLock/ElostarActuator Configuration file
    /// </summary>
    public abstract class FileActuatorConfig : FileActuatorInfo
    {
        /// <summary>
        /// Stored as ushort. 0 and 1 are off and on, while 0xFFFE and 0xFFFF mark "not set" and "do
        /// not change".
        /// </summary>
        public enum State : ushort
        {
            Off = 0,
            On,
            NotSet = 0xFFFE,
            DoNotChange = 0xFFFF
        }

        /// <summary>
        /// Sentinel bolt open time. As seconds it equals the ushort maximum, so BoltOpenDuration
        /// shows it as 18:12:15.
        /// </summary>
        public const ushort BoltOpenTimeFromPotentiometer = 0xFFFF;

        /// <summary>
        /// These blocks are referenced both here and in _Blocks. Replacing one means removing the
        /// old instance from _Blocks and adding the new one.
        /// </summary>
        internal BlockActMisc _ActMisc;
        internal BlockSecurity _BlockSecurity;
        internal BlockActBlacklist _BlockBlacklist;
        internal BlockActExternModule _BlockExternModule;
        internal BlockBoxLock _BlockBoxLock;

        /// <summary>
        /// Access buzzer operation control
        /// 0 = Off, 1 = On
        /// 65535 = DoNotChange
        /// </summary>
        public State AccessBeep
        {
            get { return this._ActMisc.AccessBuzzerState; }
            set { this._ActMisc.AccessBuzzerState = value; }
        }

        /// <summary>
        /// Hackmode control
        /// 0 = Off, 1 = On
        /// 65535 = DoNotChange
        /// </summary>
        public State Hackmode
        {
            get { return this._ActMisc.HackmodeState; }
            set { this._ActMisc.HackmodeState = value; }
        }

        /// <summary>
        /// Light ring control for LT-Line
        /// 0 = Off, 1 = On
        /// 65535 = DoNotChange
        /// </summary>
        public State LightRing
        {
            get { return this._ActMisc.LightRingState; }
            set { this._ActMisc.LightRingState = value; }
        }

        /// <summary>
        /// Bolt open duration
        /// 0 - 18.2h, 65535 = Bolt open duration directly from potentiometer
        /// </summary>
        public TimeSpan? BoltOpenDuration
        {
            // Seconds are turned into a TimeSpan. Example: the potentiometer sentinel 65535 reads
            // as 18 h 12 min 15 s.
            get { return this.BoltOpenTime != null ? new TimeSpan(0, 0, this.BoltOpenTime.Value) : (TimeSpan?)null; }
            // TotalSeconds is rounded by Convert.ToUInt16, so 90.4 s becomes 90. Durations longer
            // than 65535 s (about 18.2 h) throw OverflowException.
            set { this.BoltOpenTime = value != null ? Convert.ToUInt16(value.Value.TotalSeconds) : (ushort?)null; }
        }

        /// <summary>
        /// Bolt open time in seconds
        /// 0 - 18.2h, 65535 = Bolt open duration directly from potentiometer
        /// </summary>
        public ushort? BoltOpenTime
        {
            get { return this._ActMisc.BoltOpenTime; }
            set { this._ActMisc.BoltOpenTime = value; }
        }

        /// <summary>
        /// Mutation signalisation
        /// </summary>
        public bool? MutationSignalisation
        {
            get { return this._ActMisc.MutationSignalisation; }
            set { this._ActMisc.MutationSignalisation = value; }
        }

        /// <summary>
        /// SPC value
        /// </summary>
        public uint Spc
        {
            get { return this._BlockSecurity.Spc; }
            set { this._BlockSecurity.Spc = value; }
        }

        public BoxLockConfig BoxLockConfiguration
        {
            get { return this._BlockBoxLock?.BoxLockConfiguration; }
            set
            {
                // Null removes the box-lock block from the file entirely.
                if (value == null)
                {
                    if (this._BlockBoxLock != null)
                    {
                        this._Blocks.Remove(this._BlockBoxLock);
                        this._BlockBoxLock = null;
                    }
                    return;
                }
                // Only BoxLock U-Line and T-Line V3 devices accept a configuration. Any other
                // device throws ArgumentException and leaves an existing block untouched.
                if (this.DeviceId != DeviceId.BoxLock_ULine_V3 && this.DeviceId != DeviceId.BoxLock_TLine_V3)
                {
                    throw new ArgumentException("BoxLockConfiguration can only be used for BoxLocks");
                }
                // The block is created and registered on first use.
                if (this._BlockBoxLock == null)
                {
                    this._BlockBoxLock = new BlockBoxLock();
                    this._Blocks.Add(this._BlockBoxLock);
                }
                this._BlockBoxLock.BoxLockConfiguration = value;
            }
        }

        public bool? DataConsistency
        {
            get { return this._BlockSecurity.DataConsistencySet ? (bool?)this._BlockSecurity.DataConsistency : null; }
            set
            {
                // Null is stored as false, and assigning also marks the flag as set. After
                // assigning null, the getter therefore returns false, not null.
                if (value == null)
                {
                    this._BlockSecurity.DataConsistency = false;
                }
                else
                {
                    this._BlockSecurity.DataConsistency = value.Value;
                }
            }
        }

        public virtual BlacklistCollection Blacklist
        {
            get { return this._BlockBlacklist?.Blacklist; }
            // A non-null list reuses the existing block or creates one. Null detaches the block
            // and drops it.
            set
            {
                if (value != null)
                {
                    if (this._BlockBlacklist == null)
                    {
                        this._BlockBlacklist = new BlockActBlacklist();
                        this._Blocks.Add(this._BlockBlacklist);
                    }
                    this._BlockBlacklist.Blacklist = value;
                }
                else
                {
                    if (this._BlockBlacklist != null)
                    {
                        this._Blocks.Remove(this._BlockBlacklist);
                    }
                    this._BlockBlacklist = null;
                }
            }
        }

        /// <summary>
        /// Represents the configuration required for external modules (Delayed Opening for e.g. IEM)
        /// </summary>
        public ExternModule ExternModule
        {
            get
            {
                // An inactive module reads as null.
                return this._BlockExternModule.ExternModule.Mode != ExternModule.ExternModuleMode.Inactive ? this._BlockExternModule.ExternModule : null;
            }
            set
            {
                // Null is replaced by a new ExternModule, so the block holds an object whose Mode
                // the getter can read.
                this._BlockExternModule.ExternModule = value == null ? new ExternModule() : value;
            }
        }
        public FileActuatorConfig(DeviceId deviceId, int version, enumFILETYPE fileType) : base(deviceId, version, fileType)
        {
            this._ActMisc = new BlockActMisc();
            this._Blocks.Add(this._ActMisc);
            this._BlockSecurity = new BlockSecurity();
            this._Blocks.Add(this._BlockSecurity);
            // Blacklist and box-lock start absent and appear only when assigned or loaded.
            this._BlockBlacklist = null;
            this._BlockExternModule = new BlockActExternModule();
            this._Blocks.Add(this._BlockExternModule);
            this._BlockBoxLock = null;
        }

        internal override void HandleLoadedData(ushort tag, byte[] data)
        {
            try
            {
                // Each recognised tag replaces the current block. The old instance is removed from
                // _Blocks before the parsed one is added, so a file with a repeated tag keeps only
                // the last block.
                switch (tag)
                {
                    case (ushort)BlockTag.FILE_SECURITY_1:
                        {
                            this._Blocks.Remove(this._BlockSecurity);
                            this._BlockSecurity = new BlockSecurity(data);
                            this._Blocks.Add(this._BlockSecurity);
                            break;
                        }
                    case (ushort)BlockTag.DATA_ACTUATOR_MISCELLANEOUS_1:
                        {
                            this._Blocks.Remove(this._ActMisc);
                            this._ActMisc = new BlockActMisc(data);
                            this._Blocks.Add(this._ActMisc);
                            break;
                        }
                    case (ushort)BlockTag.ACTUATOR_BLACKLIST_1:
                        {
                            if (this._BlockBlacklist != null)
                            {
                                this._Blocks.Remove(this._BlockBlacklist);
                            }
                            this._BlockBlacklist = new BlockActBlacklist(data);
                            this._Blocks.Add(this._BlockBlacklist);
                            break;
                        }
                    case (ushort)BlockTag.ACTUATOR_EXTERN_MODULE:
                        {
                            this._Blocks.Remove(this._BlockExternModule);
                            this._BlockExternModule = new BlockActExternModule(data);
                            this._Blocks.Add(this._BlockExternModule);
                            break;
                        }
                    case (ushort)BlockTag.ACTUATOR_CONFIGURATION_1:
                        {
                            if (this._BlockBoxLock != null)
                            {
                                this._Blocks.Remove(this._BlockBoxLock);
                            }
                            this._BlockBoxLock = new BlockBoxLock(data);
                            this._Blocks.Add(this._BlockBoxLock);
                            break;
                        }
                    default:
                        base.HandleLoadedData(tag, data);
                        break;
                }
            }
            catch (Exception ex)
            {
                // Parsing exceptions are logged with message, source and stack trace and are not
                // rethrown to the caller.
                Symelor.Garlenor.SmartCom.Control.SystemDebugLog.WriteLine("Error: " + ex.Message + " Source: " + ex.Source + "\nTrace: " + ex.StackTrace);
            }
        }

        protected override void Destroy()
        {
            base.Destroy();
            this._ActTimeData = null;
            this._StatusList = null;
            this._ActMisc = null;

        }
    }
}
