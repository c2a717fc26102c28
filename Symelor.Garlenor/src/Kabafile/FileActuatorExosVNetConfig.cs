/*
 * Configuration file for Exos VNet actuators, built on FileActuatorConfig plus one BlockExosVNet
 * that nearly all properties here pass through to. Load clears a failure flag and then runs the
 * base load, which sends each tag to HandleLoadedData. That handler swaps in a newly parsed Exos
 * block and sets the flag if parsing throws. Load succeeds only if the base load succeeds, the
 * flag is still clear and AssignTimeProfiles links each door group to a time profile object
 * without error. File protection is always read-only.
 */
namespace Symelor.Garlenor.Kabafile
{
    using System;

    using Symelor.Garlenor.Kabafile.Domain;
    using static Symelor.Garlenor.Kabafile.Domain.Definitions;
    using Symelor.Garlenor.DTO.Actuator;
    using Symelor.Garlenor.SmartCom.Control;

    [ActuatorFileMapping(DTO.Actuator.FileType.ActExosVnConfig)]
    public sealed class FileActuatorExosVNetConfig : FileActuatorConfig
    {
        /// <summary>
        /// Converted to and from enumEXOS_VALIDATION_MODE by numeric value, so each number here
        /// must match the corresponding member there.
        /// </summary>
        public enum ValidationModes
        {
            Default = 0,

            OnlyOne = 1,

            Media = 2,

            Actuator = 3,
        }

        public const int ValidationEndHourNull = -1;

        public const byte TraceFullThresholdDisabled = 0;

        /// <summary>
        /// Created in the constructor and replaced as a whole whenever a TAGG_EXOS block is loaded.
        /// </summary>
        private BlockExosVNet _BlockExosVNet;

        /// <summary>
        /// Cleared at the start of each Load and set by HandleLoadedData when a TAGG_EXOS block
        /// cannot be parsed. Because that handler swallows its exceptions, this flag is the only
        /// way Load learns of the failure.
        /// </summary>
        private bool _ExosVNetLoadFailed;

        public byte[] SegmentSearchString
        {
            get 
            {
                return this._BlockExosVNet.SegmentSearchString;
            }

            set 
            {
                this._BlockExosVNet.SegmentSearchString = value;
            }
        }

        public ushort SegmentOffset
        {
            get 
            {
                return this._BlockExosVNet.SegmentOffset;
            }

            set
            {
                this._BlockExosVNet.SegmentOffset = value;
            }
        }

        public byte AdministrationAreaIndex
        {
            get
            {
                return this._BlockExosVNet.AdministrationAreaIndex;
            }

            set
            {
                this._BlockExosVNet.AdministrationAreaIndex = value;
            }
        }

        public ushort ActuatorIndex
        {
            get 
            {
                return this._BlockExosVNet.ActuatorIndex;
            }

            set 
            {
                this._BlockExosVNet.ActuatorIndex = value;
            }
        }

        /// <summary>
        /// Gets or Sets last time valid authorisation
        /// </summary>
        public int ValidationEndHour
        {
            get
            {
                return this._BlockExosVNet.ValidationEndHour;
            }

            set
            {
                this._BlockExosVNet.ValidationEndHour = value;
            }
        }

        /// <summary>
        /// Gets Validation End Hour with Check
        /// </summary>
        public bool HasValidationEndHour
        {
            get
            {
                return this._BlockExosVNet.HasValidationEndHour;
            }
        }

        /// <summary>
        /// Gets or Sets Validation Durations
        /// </summary>
        public ValidationDurationCollection ValidationDurations
        {
            get
            {
                return this._BlockExosVNet.ValidationDurations;
            }

            set
            {
                this._BlockExosVNet.ValidationDurations = value;
            }
        }

        /// <summary>
        /// Gets or Sets validation Mode
        /// </summary>
        public ValidationModes ValidationMode
        {
            get
            {
                return (ValidationModes)this._BlockExosVNet.ValidationMode;
            }

            set
            {
                this._BlockExosVNet.ValidationMode = (enumEXOS_VALIDATION_MODE)value;
            }
        }

        /// <summary>
        /// Get the index of the validation duration for actuator validation to last. From 0 to (ValidationDurations count-1)
        /// </summary>
        public byte ActuatorValidationDurationIndex
        {
            get
            {
                return this._BlockExosVNet.ActuatorValidationDurationIndex;
            }

            set
            {
                this._BlockExosVNet.ActuatorValidationDurationIndex = value;
            }
        }

        /// <summary>
        /// Gets or Sets Door Group List
        /// </summary>
        public DoorGroupCollection DoorGroups
        {
            get
            {
                // Every read sorts the stored collection in place before returning the same
                // instance.
                this._BlockExosVNet.DoorGroups.Sort();
                return this._BlockExosVNet.DoorGroups;
            }

            set
            {
                this._BlockExosVNet.DoorGroups = value;
            }
        }

        /// <summary>
        /// Gets or Sets traceback full event percentage
        /// </summary>
        public byte TracebackFullThresholdPercent
        {
            get
            {
                return this._BlockExosVNet.TracebackFullThresholdPercent;
            }
            
            set
            {
                this._BlockExosVNet.TracebackFullThresholdPercent = value;
            }
        }

        public bool TracebackFullEventEnabled
        {
            get
            {
                return this._BlockExosVNet.TracebackFullEventEnabled;
            }
        }

        /// <summary>
        /// Gets or Sets File Protection
        /// </summary>
        public override enumFILE_PROTECTION FileProtection
        {
            // The setter ignores the value it is given and always stores read-only access, so this
            // file can never be given any other protection.
            get
            {
                return base.FileProtection;
            }

            set
            {
                base.FileProtection = enumFILE_PROTECTION.FT_FILE_ACCESS_R;
            }
        }

        #region Construction

        /// <summary>
        /// Version 0 is what the parameterless constructor passes. The Exos block is created here
        /// and added after the blocks registered by the base constructors.
        /// </summary>
        public FileActuatorExosVNetConfig(DeviceId deviceId, int version)
            : base(deviceId, version, enumFILETYPE.FT_FILETYPE_ACT_EXOS_VN_CONFIG)
        {
            this.FileProtection = enumFILE_PROTECTION.FT_FILE_ACCESS_R;
            this._BlockExosVNet = new BlockExosVNet();
            this._Blocks.Add(this._BlockExosVNet);
        }

        public FileActuatorExosVNetConfig()
            : this(default(DeviceId), 0)
        {
        }

        #endregion

        #region Methods

        /// <summary>
        /// Replaces each door group's profile reference with the profile object from the time
        /// block's array at the same index. A missing profile, or index 0, becomes null. For
        /// example, a group whose profile index is 4 is given tp[4]. An index past the end of the
        /// array throws, and Load catches that and returns false. If the time block has no profile
        /// array, the door groups are left as they are.
        /// </summary>
        private void AssignTimeProfiles()
        {
            TimeProfile[] tp = this._ActTimeData.TimeProfileList.TimeProfiles;

            if (tp != null)
            {
                foreach (DoorGroup doorgroup in this._BlockExosVNet.DoorGroups)
                {
                    if (doorgroup.TimeProfile == null || doorgroup.TimeProfile.Index == 0)
                    {
                        doorgroup.TimeProfile = null;
                    }
                    else
                    {
                        doorgroup.TimeProfile = tp[doorgroup.TimeProfile.Index];
                    }
                }
            }
        }

        /// <summary>
        /// The flag is reset before the base load so that a failure from an earlier load does not
        /// carry over.
        /// </summary>
        internal override bool Load(string fileName)
        {
            this._ExosVNetLoadFailed = false;
            if (base.Load(fileName) && !this._ExosVNetLoadFailed)
            {
                try
                {
                    this.AssignTimeProfiles();
                    return true;
                }
                catch(Exception e)
                {
                    SystemDebugLog.WriteLine("Error: " + e.Message + " Source: " + e.Source + "\n" + e.StackTrace);
                    return false;
                }
            }

            return false;
        }

        /// <summary>
        /// Same sequence as the file-name overload, but loads from a byte array.
        /// </summary>
        internal override bool Load(byte[] data)
        {
            this._ExosVNetLoadFailed = false;
            if (base.Load(data) && !this._ExosVNetLoadFailed)
            {
                try
                {
                    this.AssignTimeProfiles();
                    return true;
                }
                catch (Exception e)
                {
                    SystemDebugLog.WriteLine("Error: " + e.Message + " Source: " + e.Source + "\n" + e.StackTrace);
                    return false;
                }
            }

            return false;
        }

        internal override void HandleLoadedData(ushort tag, byte[] data)
        {
            try
            {
                switch (tag)
                {
                    case (ushort)Tags.TAGG_EXOS:
                        // The new block is parsed before the current one is removed, so a parse
                        // failure leaves the previous Exos block in place and registered.
                        BlockExosVNet block = new BlockExosVNet(data);
                        this._Blocks.Remove(this._BlockExosVNet);
                        this._BlockExosVNet = block;
                        this._Blocks.Add(this._BlockExosVNet);
                        break;

                    default:
                        base.HandleLoadedData(tag, data);
                        break;
                }
            }
            catch (Exception ex)
            {
                SystemDebugLog.WriteLine("Error: " + ex.Message + " Source: " + ex.Source + "\n" + ex.StackTrace);
                // Only an Exos block failure marks the load as failed; failures in tags handled by
                // the base classes are only logged.
                if (tag == (ushort)Tags.TAGG_EXOS)
                {
                    this._ExosVNetLoadFailed = true;
                }
            }
        }


        #endregion
    }
}
