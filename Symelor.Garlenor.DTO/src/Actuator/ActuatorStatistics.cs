using System;
using Symelor.Garlenor.Common.Misc;
using Symelor.Garlenor.DTO.Utility;
using Symelor.Shared.Common.Timing;

namespace Symelor.Garlenor.DTO.Actuator
{
    /// <summary>
    /// Represents one actuator statistics file.
    /// </summary>
    /// <remarks>
    /// It is recommended to create only new instance on this class by using <see cref="StandardActuatorFactory.CreateNewStatistic()" />.
    /// </remarks>
    [Serializable]
    [PD1460Compatible]
    [ActuatorFileMapping(FileType.ActBamDiagnostics)]
    public class ActuatorStatistics : ActuatorFileBase
    {
        /// <summary>
        /// Gets or sets the ActuatorHeader of the actuator
        /// </summary>
        /// <value>
        /// The ActuatorHeader of the actuator.
        /// </value>
        [PD1460Compatible]
        public override ActuatorHeader Header { get; set; }

        #region properities of STDB

        /// <summary>
        /// Gets or sets the filed 'Wakeup with no medium counter'
        /// </summary>
        [PD1460Compatible]
        public uint? WakeUpWithNoMediaCount { get; set; }

        /// <summary>
        /// Gets or sets the filed 'Authorized media counter'
        /// </summary>
        [PD1460Compatible]
        public uint? AuthorizedMediaCount { get; set; }

        /// <summary>
        /// Gets or sets the filed 'Authorized media Battery low counter'
        /// </summary>
        [PD1460Compatible]
        public uint? AuthorizedMediaBatteryLowCount { get; set; }

        /// <summary>
        /// Gets or sets the filed 'Unauthorized media counter'
        /// </summary>
        [PD1460Compatible]
        public uint? UnauthorizedMediaCount { get; set; }

        /// <summary>
        /// Gets or sets the filed 'Unauthorized media Battery low counter'
        /// </summary>
        [PD1460Compatible]
        public uint? UnauthorizedMediaBatteryLowCount { get; set; }

        /// <summary>
        /// Gets or sets the filed 'Battery changes counter'
        /// </summary>
        [PD1460Compatible]
        public uint? BatteryChangesCount { get; set; }

        /// <summary>
        /// Gets or sets the filed 'Clock adjustments counter'
        /// </summary>
        [PD1460Compatible]
        public uint? ClockAdjustmentsCount { get; set; }

        /// <summary>
        /// Gets or sets the filed 'Timestamp of last powering on of the actuator'
        /// </summary>
        [PD1460Compatible]
        public TimeStamp? LastlyPoweredOn { get; set; }

        /// <summary>
        /// Gets or sets the filed 'Timestamp of last clock adjustment'
        /// </summary>
        [PD1460Compatible]
        public TimeStamp? ClockLastlyAdjusted { get; set; }

        /// <summary>
        /// Gets or sets the filed 'Duration of last clock adjustment'
        /// </summary>
        [PD1460Compatible]
        public TimeSpan? LastClockAdjustment { get; set; }

        /// <summary>
        /// Gets or sets the filed 'Ini resets counter'
        /// </summary>
        [PD1460Compatible]
        public uint? IniResetsCount { get; set; }

        /// <summary>
        /// Gets or sets the filed 'Timestamp of last performed INI reset'
        /// </summary>
        [PD1460Compatible]
        public TimeStamp? LastIniResetPerformed { get; set; }

        /// <summary>
        /// Gets or sets the filed 'Emergency power actions counter'
        /// </summary>
        [PD1460Compatible]
        public uint? EmergencyPowerActionsCount { get; set; }

        /// <summary>
        /// Gets or sets the filed 'Timestamp of last performed emergency power action'
        /// </summary>
        [PD1460Compatible]
        public TimeStamp? EmergencyPowerActionLastlyPerformed { get; set; }

        /// <summary>
        /// Gets or sets the filed 'Motor failures counter'
        /// </summary>
        [PD1460Compatible]
        public uint? MotorFailuresCount { get; set; }

        /// <summary>
        /// Gets or sets the filed 'Watchdog resets counter'
        /// </summary>
        [PD1460Compatible]
        public uint? WatchdogResetsCount { get; set; }

        /// <summary>
        /// Gets or sets the filed 'Timestamp of last watchdog reset '
        /// </summary>
        [PD1460Compatible]
        public TimeStamp? WatchdogLastlyReset { get; set; }

        /// <summary>
        /// Gets or sets the filed 'Watchdog reset address'
        /// </summary>
        [PD1460Compatible]
        public uint WatchdogResetAdress { get; set; }

        /// <summary>
        /// Gets or sets the filed 'Applied OSS modification counter'
        /// </summary>
        [PD1460Compatible]
        public uint? AppliedModificationsCount { get; set; }

        /// <summary>
        /// Gets or sets the filed 'Call stack watchdog 0'
        /// </summary>
        [PD1460Compatible]
        public uint? CallStackWatchdog0 { get; set; }

        /// <summary>
        /// Gets or sets the filed 'Call stack watchdog 1'
        /// </summary>
        [PD1460Compatible]
        public uint? CallStackWatchdog1 { get; set; }

        /// <summary>
        /// Gets or sets the filed 'Call stack watchdog 2'
        /// </summary>
        [PD1460Compatible]
        public uint? CallStackWatchdog2 { get; set; }

        /// <summary>
        /// Gets or sets the filed 'Call stack watchdog 3'
        /// </summary>
        [PD1460Compatible]
        public uint? CallStackWatchdog3 { get; set; }

        /// <summary>
        /// Gets or sets the filed 'Call stack watchdog 4'
        /// </summary>
        [PD1460Compatible]
        public uint? CallStackWatchdog4 { get; set; }

        #endregion

        #region properities of PROC

        /// <summary>
        /// Gets or sets the filed 'Number of occured COS Errors'
        /// </summary>
        [PD1460Compatible]
        public uint? CosErrorCount { get; set; }

        /// <summary>
        /// Gets or sets the filed 'Timestamp of latest occured COS Errors '
        /// </summary>
        [PD1460Compatible]
        public TimeStamp? LastCosErrorTimestamp { get; set; }

        /// <summary>
        /// Gets or sets the filed 'Reason of latest occured COS Errors'
        /// </summary>
        [PD1460Compatible]
        public uint? LastCosErrorReason { get; set; }

        /// <summary>
        /// Gets or sets the filed 'Event ID of latest occured COS Errors'
        /// </summary>
        [PD1460Compatible]
        public uint? LastCosErrorEvent { get; set; }

        /// <summary>
        /// Gets or sets the filed 'Sender ID of latest occured COS Errors'
        /// </summary>
        [PD1460Compatible]
        public uint? LastCosErrorSender { get; set; }

        /// <summary>
        /// Gets or sets the filed 'Receiver ID of latest occured COS Errors'
        /// </summary>
        [PD1460Compatible]
        public uint? LastCosErrorReceiver { get; set; }

        #endregion

        #region properities of EXCEPTION

        /// <summary>
        /// Gets or sets the filed 'Number of occured exceptions'
        /// </summary>
        [PD1460Compatible]
        public uint? NumberOfExceptions { get; set; }

        /// <summary>
        /// Gets or sets the filed 'Timestamp of latest occured excepton'
        /// </summary>
        [PD1460Compatible]
        public TimeStamp? TimestampOfLastException { get; set; }

        /// <summary>
        /// Gets or sets the filed 'Number of latest occured excepton'
        /// </summary>
        [PD1460Compatible]
        public uint? NumberOfLastException { get; set; }

        /// <summary>
        /// Gets or sets the filed 'Program counter before latest occured excepton'
        /// </summary>
        [PD1460Compatible]
        public uint? ProgramCounterAtLastException { get; set; }

        /// <summary>
        /// Gets or sets the filed 'Call stack address[0] before latest occured excepton'
        /// </summary>
        [PD1460Compatible]
        public uint? CallStackAddress0BeforeLastException { get; set; }

        /// <summary>
        /// Gets or sets the filed 'Call stack address[1] before latest occured excepton'
        /// </summary>
        [PD1460Compatible]
        public uint? CallStackAddress1BeforeLastException { get; set; }

        /// <summary>
        /// Gets or sets the filed 'Call stack address[2] before latest occured excepton'
        /// </summary>
        [PD1460Compatible]
        public uint? CallStackAddress2BeforeLastException { get; set; }

        /// <summary>
        /// Gets or sets the filed 'Call stack address[3] before latest occured excepton'
        /// </summary>
        [PD1460Compatible]
        public uint? CallStackAddress3BeforeLastException { get; set; }

        /// <summary>
        /// Gets or sets the filed 'Call stack address[4] before latest occured excepton'
        /// </summary>
        [PD1460Compatible]
        public uint? CallStackAddress4BeforeLastException { get; set; }

        #endregion


        #region some more properties

        /// <summary>
        /// Gets or sets the version of the firmware that the actuator has.
        /// </summary>
        /// <value>
        /// Firmeare Version.
        /// </value>
        public string FirmwareVersion { get; set; }

        /// <summary>
        /// Gets or sets the date of production
        /// </summary>
        /// <value>
        /// The date of production
        /// </value>
        public TimeStamp? ProductionTimeStamp { get; set; }

        /// <summary>
        /// Gets or sets the batch number of the devices
        /// </summary>
        /// <value>
        /// The batch number of the devices
        /// </value>
        public uint? ProductionLot { get; set; }

        /// <summary>
        /// Gets or sets the hw version of the lock
        /// </summary>
        /// <value>
        /// The hw version of the lock
        /// </value>
        public ushort? HardwareVersion { get; set; }

        #endregion

        #region IInfo implementation

        /// <summary>
        /// Gets a fully detailed textual description about the content of this container instance.
        /// </summary>
        /// <returns>A multi-line string with multiple values from the container.</returns>
        public string GetInfoText()
        {
            return ToString();
        }

        #endregion //IInfo implementation

        #region Public interface

        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        /// <returns>
        /// A string that represents the current object.
        /// </returns>
        public override string ToString()
        {
            return Append(new System.Text.StringBuilder()).ToString();
        }

        /// <summary>
        /// The base header text comes first, then the statistics, so a dump always begins with the
        /// file header.
        /// </summary>
        public override System.Text.StringBuilder Append(System.Text.StringBuilder text)
        {
            base.Append(text);

            InfoBuilder.AddInfoEmptyLine(text);
            InfoBuilder.AddInfoLine(text, "*** Actuator Statistics ***");
            InfoBuilder.AddInfoLine(text, "---------------------------");
            InfoBuilder.AddInfoEmptyLine(text);

            // A null counter prints as an empty value through the format, so a value missing from
            // the device is shown blank rather than as zero.
            InfoBuilder.AddInfoLine(text, "STDB:");
            InfoBuilder.AddInfoLine(text, InfoBuilder.InfoTextIndent1 + "WakeUpWithNoMediaCount              : {0}", WakeUpWithNoMediaCount);
            InfoBuilder.AddInfoLine(text, InfoBuilder.InfoTextIndent1 + "AuthorizedMediaCount                : {0}", AuthorizedMediaCount);
            InfoBuilder.AddInfoLine(text, InfoBuilder.InfoTextIndent1 + "AuthorizedMediaBatteryLowCount      : {0}", AuthorizedMediaBatteryLowCount);
            InfoBuilder.AddInfoLine(text, InfoBuilder.InfoTextIndent1 + "UnauthorizedMediaCount              : {0}", UnauthorizedMediaCount);
            InfoBuilder.AddInfoLine(text, InfoBuilder.InfoTextIndent1 + "UnauthorizedMediaBatteryLowCount    : {0}", UnauthorizedMediaBatteryLowCount);
            InfoBuilder.AddInfoLine(text, InfoBuilder.InfoTextIndent1 + "BatteryChangesCount                 : {0}", BatteryChangesCount);
            InfoBuilder.AddInfoLine(text, InfoBuilder.InfoTextIndent1 + "ClockAdjustmentsCount               : {0}", ClockAdjustmentsCount);
            InfoBuilder.AddInfoLine(text, InfoBuilder.InfoTextIndent1 + "LastlyPoweredOn                     : {0}", LastlyPoweredOn);
            InfoBuilder.AddInfoLine(text, InfoBuilder.InfoTextIndent1 + "ClockLastlyAdjusted                 : {0}", ClockLastlyAdjusted);
            InfoBuilder.AddInfoLine(text, InfoBuilder.InfoTextIndent1 + "LastClockAdjustment                 : {0}", LastClockAdjustment);
            InfoBuilder.AddInfoLine(text, InfoBuilder.InfoTextIndent1 + "IniResetsCount                      : {0}", IniResetsCount);
            InfoBuilder.AddInfoLine(text, InfoBuilder.InfoTextIndent1 + "LastIniResetPerformed               : {0}", LastIniResetPerformed);
            InfoBuilder.AddInfoLine(text, InfoBuilder.InfoTextIndent1 + "EmergencyPowerActionsCount          : {0}", EmergencyPowerActionsCount);
            InfoBuilder.AddInfoLine(text, InfoBuilder.InfoTextIndent1 + "EmergencyPowerActionLastlyPerformed : {0}", EmergencyPowerActionLastlyPerformed);
            InfoBuilder.AddInfoLine(text, InfoBuilder.InfoTextIndent1 + "MotorFailuresCount                  : {0}", MotorFailuresCount);
            InfoBuilder.AddInfoLine(text, InfoBuilder.InfoTextIndent1 + "WatchdogResetsCount                 : {0}", WatchdogResetsCount);
            InfoBuilder.AddInfoLine(text, InfoBuilder.InfoTextIndent1 + "WatchdogLastlyReset                 : {0}", WatchdogLastlyReset);
            // This is the only non-nullable field in the block, so it is always printed as eight
            // hex digits, e.g. 0x0000ABCD, even if it was never read.
            InfoBuilder.AddInfoLine(text, InfoBuilder.InfoTextIndent1 + "WatchdogResetAdress                 : 0x{0:X08}", WatchdogResetAdress);
            InfoBuilder.AddInfoLine(text, InfoBuilder.InfoTextIndent1 + "AppliedModificationsCount           : {0}", AppliedModificationsCount);
            // Values that look like addresses use DecHex, while the pure counts CosErrorCount and
            // NumberOfExceptions use DecOnly, so counts are never shown as hex.
            InfoBuilder.AddInfoLine(text, InfoBuilder.InfoTextIndent1 + "CallStackWatchdog0                  : {0}", CallStackWatchdog0, Utility.NullableUInt32Format.DecHex);
            InfoBuilder.AddInfoLine(text, InfoBuilder.InfoTextIndent1 + "CallStackWatchdog1                  : {0}", CallStackWatchdog1, Utility.NullableUInt32Format.DecHex);
            InfoBuilder.AddInfoLine(text, InfoBuilder.InfoTextIndent1 + "CallStackWatchdog2                  : {0}", CallStackWatchdog2, Utility.NullableUInt32Format.DecHex);
            InfoBuilder.AddInfoLine(text, InfoBuilder.InfoTextIndent1 + "CallStackWatchdog3                  : {0}", CallStackWatchdog3, Utility.NullableUInt32Format.DecHex);
            InfoBuilder.AddInfoLine(text, InfoBuilder.InfoTextIndent1 + "CallStackWatchdog4                  : {0}", CallStackWatchdog4, Utility.NullableUInt32Format.DecHex);
            InfoBuilder.AddInfoLine(text, InfoBuilder.InfoTextIndent1 + "CosErrorCount                       : {0}", CosErrorCount, Utility.NullableUInt32Format.DecOnly);
            InfoBuilder.AddInfoLine(text, InfoBuilder.InfoTextIndent1 + "LastCosErrorTimestamp               : {0}", LastCosErrorTimestamp);
            InfoBuilder.AddInfoLine(text, InfoBuilder.InfoTextIndent1 + "LastCosErrorReason                  : {0}", LastCosErrorReason, Utility.NullableUInt32Format.DecHex);
            InfoBuilder.AddInfoLine(text, InfoBuilder.InfoTextIndent1 + "LastCosErrorEvent                   : {0}", LastCosErrorEvent, Utility.NullableUInt32Format.DecHex);
            InfoBuilder.AddInfoLine(text, InfoBuilder.InfoTextIndent1 + "LastCosErrorSender                  : {0}", LastCosErrorSender, Utility.NullableUInt32Format.DecHex);
            InfoBuilder.AddInfoLine(text, InfoBuilder.InfoTextIndent1 + "LastCosErrorReceiver                : {0}", LastCosErrorReceiver, Utility.NullableUInt32Format.DecHex);
            InfoBuilder.AddInfoLine(text, InfoBuilder.InfoTextIndent1 + "NumberOfExceptions                  : {0}", NumberOfExceptions, Utility.NullableUInt32Format.DecOnly);
            InfoBuilder.AddInfoLine(text, InfoBuilder.InfoTextIndent1 + "TimestampOfLastException            : {0}", TimestampOfLastException);
            InfoBuilder.AddInfoLine(text, InfoBuilder.InfoTextIndent1 + "NumberOfLastException               : {0}", NumberOfLastException, Utility.NullableUInt32Format.DecHex);
            InfoBuilder.AddInfoLine(text, InfoBuilder.InfoTextIndent1 + "ProgramCounterAtLastException       : {0}", ProgramCounterAtLastException, Utility.NullableUInt32Format.DecHex);
            InfoBuilder.AddInfoLine(text, InfoBuilder.InfoTextIndent1 + "CallStackAddress0BeforeLastException: {0}", CallStackAddress0BeforeLastException, Utility.NullableUInt32Format.DecHex);
            InfoBuilder.AddInfoLine(text, InfoBuilder.InfoTextIndent1 + "CallStackAddress1BeforeLastException: {0}", CallStackAddress1BeforeLastException, Utility.NullableUInt32Format.DecHex);
            InfoBuilder.AddInfoLine(text, InfoBuilder.InfoTextIndent1 + "CallStackAddress2BeforeLastException: {0}", CallStackAddress2BeforeLastException, Utility.NullableUInt32Format.DecHex);
            InfoBuilder.AddInfoLine(text, InfoBuilder.InfoTextIndent1 + "CallStackAddress3BeforeLastException: {0}", CallStackAddress3BeforeLastException, Utility.NullableUInt32Format.DecHex);
            InfoBuilder.AddInfoLine(text, InfoBuilder.InfoTextIndent1 + "CallStackAddress4BeforeLastException: {0}", CallStackAddress4BeforeLastException, Utility.NullableUInt32Format.DecHex);
            InfoBuilder.AddInfoEmptyLine(text);

            InfoBuilder.AddInfoLine(text, "More Tags:");
            InfoBuilder.AddInfoLine(text, InfoBuilder.InfoTextIndent1 + "FirmwareVersion                    : {0}", FirmwareVersion);
            InfoBuilder.AddInfoLine(text, InfoBuilder.InfoTextIndent1 + "ProductionTimeStamp                : {0}", ProductionTimeStamp);
            InfoBuilder.AddInfoLine(text, InfoBuilder.InfoTextIndent1 + "ProductionLot                      : {0}", ProductionLot);
            // X04 pads to four hex digits to cover the full ushort range, for example 0x0102.
            InfoBuilder.AddInfoLine(text, InfoBuilder.InfoTextIndent1 + "HardwareVersion                    : 0x{0:X04}", HardwareVersion);

            return text;
        }
        #endregion Public interface
    }
}
