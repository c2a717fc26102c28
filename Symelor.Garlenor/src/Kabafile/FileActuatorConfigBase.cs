/*
 * Models an actuator configuration file as a list of data blocks inherited from FileBase. The
 * class registers a time-data block and a traceback block in that list and keeps a list of status
 * records collected during loading. Most properties read and write fields of those two blocks
 * directly. The time zone index uses the sentinel 400 in the block, and the public nullable
 * properties show that sentinel as null. During loading, HandleLoadedData receives each block by
 * tag: a traceback block replaces the current one, each status block is added to the status list,
 * and every other tag goes to FileBase.
 */
namespace Symelor.Garlenor.Kabafile
{
    using System;
    using System.Collections.Generic;
    using System.Reflection;

    using Symelor.Garlenor.Kabafile.Domain;
    using static Symelor.Garlenor.Kabafile.Domain.Definitions;
    using Symelor.Garlenor.DTO;
    using Symelor.Garlenor.DTO.Actuator;
    using FileStatus = Symelor.Garlenor.Kabafile.Domain.FileStatus;
    using Media = Symelor.Garlenor.Kabafile.Domain.Media;
    using Symelor.Garlenor.SmartCom.Control;

    using Symelor.Shared.Diagnostics;

    public abstract class FileActuatorConfigBase : FileBase
    {
        /// <summary>
        /// Time settings block, created and added to _Blocks in the constructor; derived classes
        /// read it and may merge newly loaded time data into it.
        /// </summary>
        internal BlockActTimeData _ActTimeData;

        /// <summary>
        /// Starts empty and grows by one entry for each status block met while loading, so repeated
        /// status blocks all appear in the list.
        /// </summary>
        internal List<FileStatus> _StatusList;

        internal BlockActTraceback _TracebackSettings;

        /// <summary>
        /// Value stored in the time block's TimeZoneIndex when no time zone is set; TimeZoneIndex
        /// and WorldTimeZone turn it into null.
        /// </summary>
        public const int InvalidTimeIndexValue = 400;

        public List<FileStatus> DownloadStatusList
        {
            get
            {
                return _StatusList;
            }
        }

        public bool TracebackSettingsAvailable
        {
            get
            {
                return this._TracebackSettings.TracebackSettingsAvailable;
            }
        }

        public Symelor.Garlenor.DTO.Actuator.TracebackSettings TracebackSettings
        {
            get
            {
                // The stored ushort is cast to the enum, and the setter stores the enum's numeric
                // value back as a ushort.
                return (Symelor.Garlenor.DTO.Actuator.TracebackSettings)this._TracebackSettings.TracebackSettings;
            }
            set
            {
                this._TracebackSettings.TracebackSettings = Convert.ToUInt16(value);
            }
        }

        public bool TracebackMediaElolegicEnabled
        {
            get
            {
                return this._TracebackSettings.TracebackMediaElolegicEnabled;
            }
            set
            {
                this._TracebackSettings.TracebackMediaElolegicEnabled = value;
            }
        }

        public bool TracebackMediaVisitorEnabled
        {
            get
            {
                return this._TracebackSettings.TracebackMediaVisitorEnabled;
            }
            set
            {
                this._TracebackSettings.TracebackMediaVisitorEnabled = value;
            }
        }

        public bool TracebackMediaVirtualEnabled
        {
            get
            {
                return this._TracebackSettings.TracebackMediaVirtualEnabled;
            }
            set
            {
                this._TracebackSettings.TracebackMediaVirtualEnabled = value;
            }
        }

        public bool TracebackActuatorEnabled
        {
            get
            {
                return this._TracebackSettings.TracebackActuatorEnabled;
            }
            set
            {
                this._TracebackSettings.TracebackActuatorEnabled = value;
            }
        }

        /// <summary>
        /// Maps the sentinel to null in both directions: a stored 400 reads as null and assigning
        /// null stores 400, while a stored 5 reads as 5.
        /// </summary>
        public ushort? TimeZoneIndex
        {
            get
            {
                if (this._ActTimeData.TimeZoneIndex != InvalidTimeIndexValue)
                {
                    return this._ActTimeData.TimeZoneIndex;
                }

                return null;
            }

            set
            {
                this._ActTimeData.TimeZoneIndex = !value.HasValue ? (ushort)InvalidTimeIndexValue : Convert.ToUInt16(value.Value);
            }
        }

        public DaylightSavingTimeRule DaylightSavingTime
        {
            get
            {
                return this._ActTimeData.DaylightSavingTime;
            }

            set
            {
                this._ActTimeData.DaylightSavingTime = value;
            }
        }

        /// <summary>
        /// Builds a new WorldTimeZone on every read from the stored index: GMT offset and
        /// designation come from the static lookup, and the DST rule comes from the time block. It
        /// returns null when no index is set, and also when the lookup throws; in that case the
        /// exception is logged only if the logger is on.
        /// </summary>
        public WorldTimeZone WorldTimeZone
        {
            get
            {
                WorldTimeZone ret = null;
                try
                {
                    if (this.TimeZoneIndex != null)
                    {
                        // The int cast truncates any fractional minutes of the GMT deviation; for
                        // example, an offset of 5.5 hours gives 330.
                        ret = new WorldTimeZone(this.TimeZoneIndex.Value, (int)WorldTimeZone.GetWorldTimeZone(this.TimeZoneIndex.Value).GmtDeviation.TotalMinutes, this.DaylightSavingTime, WorldTimeZone.GetWorldTimeZone(this.TimeZoneIndex.Value).Designation);
                    }
                }
                catch (Exception ex)
                {
                    if (Logger.IsOn)
                    {
                        Logger.LogCatch(MethodInfo.GetCurrentMethod(), ex);
                    }
                }

                return ret;
            }

            set
            {
                // Assigning null clears both the index, which goes back to the sentinel, and the
                // daylight saving rule.
                this.TimeZoneIndex = value == null ? (ushort)InvalidTimeIndexValue : value.Index;
                this.DaylightSavingTime = value == null ? null : value.DaylightSavingTimeRule;
            }
        }

        /// <summary>
        /// New files start with no time zone, because the sentinel is passed on as the initial
        /// index.
        /// </summary>
        public FileActuatorConfigBase(DeviceId deviceId, int version, enumFILETYPE fileType)
            : this(deviceId, version, fileType, InvalidTimeIndexValue)
        {
        }

        public FileActuatorConfigBase(DeviceId deviceId, int version, enumFILETYPE fileType, ushort timeZoneIndex)
            : base(deviceId, version, fileType)
        {
            // Both blocks are added to the inherited block list right after the FileBase
            // constructor, before any block a derived constructor adds.
            this._ActTimeData = new BlockActTimeData(version);
            this._Blocks.Add(this._ActTimeData);

            this._TracebackSettings = new BlockActTraceback();
            this._Blocks.Add(this._TracebackSettings);

            this._StatusList = new List<FileStatus>();

            this._ActTimeData.TimeZoneIndex = timeZoneIndex;
            // No daylight saving rule until one is assigned or loaded.
            this._ActTimeData.DaylightSavingTime = null; 
        }

        /// <summary>
        /// Each tag is handled once per loaded block. The old traceback block is removed before the
        /// new one is added, so the list holds a single traceback block. The new block is parsed
        /// with MediaTechnology.None.
        /// </summary>
        internal override void HandleLoadedData(ushort tag, byte[] data)
        {
            switch (tag)
            {
                // traceback type
                case (ushort)ActTracebackControl.Tags.ActTracebackConfigurationBlock: 
                    this._Blocks.Remove(this._TracebackSettings);
                    this._TracebackSettings = new BlockActTraceback(data, Media.MediaTechnology.None);
                    this._Blocks.Add(this._TracebackSettings);
                    break;

                // status
                case Definitions.FT_ACT_STATUS: 
                    BlockActStatus blockStatus = new BlockActStatus(data);
                    this._StatusList.Add(blockStatus.Status);
                    break;
                default:
                    base.HandleLoadedData(tag, data);
                    break;
            }
        }
    }
}
