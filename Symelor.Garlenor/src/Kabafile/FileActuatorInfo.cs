/*
 * Abstract base for actuator info files that adds views over the inherited time-data block: time
 * profiles, the TimePro function and its recreation time, special days and holidays. When a time
 * block is loaded, it is merged into the existing time-data instance instead of replacing it. That
 * way the block object the inherited properties point to stays the same. Destroy drops the time
 * block and the status list after the base cleanup.
 */
namespace Symelor.Garlenor.Kabafile
{
    using System;

    using Symelor.Garlenor.Kabafile.Domain;
    using static Symelor.Garlenor.Kabafile.Domain.Definitions;
    using Symelor.Garlenor.SmartCom.Control;

    public abstract class FileActuatorInfo : FileActuatorConfigBase
    {
        private TimeProfileCollection _TimeProfiles;

        public TimeProfileCollection TimeProfileList
        {
            get
            {
                // Every read sorts the stored collection in place and returns that same instance.
                this._ActTimeData.TimeProfileList.Sort();
                return this._ActTimeData.TimeProfileList;
            }

            set
            {
                this._ActTimeData.TimeProfileList = value;
            }
        }

        public TimeFunction TimePro
        {
            get
            {
                return this._ActTimeData.TimePro;
            }

            set
            {
                this._ActTimeData.TimePro = value;
            }
        }

        /// <summary>
        /// Recreation time is stored as whole minutes in a byte, and it reads as zero when there is
        /// no TimePro or no value is set. The setter rounds TotalMinutes with Convert.ToByte, so
        /// 90.4 minutes becomes 90; values below zero or above 255 minutes throw. Assigning zero
        /// while no TimePro exists does nothing. Any other value first creates a Standard TimePro
        /// if none exists.
        /// </summary>
        public TimeSpan TimeProRecreationTime
        {
            get
            {
                int minutes = this.TimePro != null && this.TimePro.TimeProRecreationTime.HasValue
                                  ? this.TimePro.TimeProRecreationTime.Value
                                  : 0;
                return TimeSpan.FromMinutes(minutes);
            }

            set
            {
                byte timerecreationtime = Convert.ToByte(value.TotalMinutes);
                if (timerecreationtime == 0 && this.TimePro == null)
                {
                    return;
                }

                if (this.TimePro == null)
                {
                    this.TimePro = new TimeFunction
                    {
                        Function = TimeFunction.TimeProFunction.Standard
                    };
                }

                this.TimePro.TimeProRecreationTime = timerecreationtime;
            }
        }

        public SpecialDayCollection SpecialDays
        {
            get
            {
                return this._ActTimeData.SpecialDayList;
            }

            set
            {
                this._ActTimeData.SpecialDayList = value;
            }
        }

        public HolidayCollection Holidays
        {
            get
            {
                return this._ActTimeData.HolidayList;
            }

            set
            {
                this._ActTimeData.HolidayList = value;
            }
        }
        
        public FileActuatorInfo(DeviceId deviceId, int version, enumFILETYPE fileType)
            : base(deviceId, version, fileType)
        {
            this._TimeProfiles = new TimeProfileCollection();
        }

        /// <summary>
        /// The base cleanup runs first, then the time block and the status list are dropped.
        /// </summary>
        protected override void Destroy()
        {
            base.Destroy();
            this._ActTimeData = null;
            this._StatusList = null;
        }

        /// <summary>
        /// A time block is parsed with the header's version and merged into the current instance,
        /// so properties keep pointing at the same block object. The block is removed before
        /// merging, and the finally clause adds it back so it stays registered even if Merge
        /// throws. Exceptions are written to the debug log and not rethrown.
        /// </summary>
        internal override void HandleLoadedData(ushort tag, byte[] data)
        {
            try
            {
                switch (tag)
                {
                    // actuator time data
                    case (ushort)ActTimeControl.Tags.ActTimeBlock:
                        var loadedTimeData = new BlockActTimeData(this._Header.Version, data);
                           this._Blocks.Remove(this._ActTimeData);
                        try
                        {
                            this._ActTimeData.Merge(loadedTimeData);
                        }
                        finally
                        {
                            this._Blocks.Add(this._ActTimeData);
                        }
                        break;
                    
                    default:
                        base.HandleLoadedData(tag, data);
                        break;
                }
            }
            catch (Exception ex)
            {
                SystemDebugLog.WriteLine("Error: " + ex.Message + " Source: " + ex.Source);
            }
        }
    }
}
