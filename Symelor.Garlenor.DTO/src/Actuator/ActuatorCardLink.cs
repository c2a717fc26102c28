using System;
using System.Collections.Generic;
using System.Text;

using Symelor.Garlenor.Common.Misc;
using Symelor.Garlenor.DTO.Utility;

using Symelor.Shared.Common.Extensions;

namespace Symelor.Garlenor.DTO.Actuator
{
    /// <summary>
    /// Contains all CardLink specific data that must be written into the ACT individually by Kamino
    /// </summary> 
    [PD1364Compatible]
    [PD1460Compatible]
    [Serializable]
    public class ActuatorCardLink : IStringBuilderAppendable
    {
        #region Constants

        /// <summary>
        /// Value that disables the traceback full threshold percent feature
        /// </summary>
        public const byte TracebackFullThresholdPercentDisabled = 0; // feature init value disabled

        /// <summary>
        /// this is a constant because this value is hardcoded int command centre/BAM limited
        /// </summary>
        public const Int32 MaxNumberOfValidationDurations = 5;

        /// <summary>
        /// Maximum number of Door Groups that can be linked.
        /// This value reflects the maximum number of segments in the CardLink segment file that System40 supports.
        /// </summary>
        public const int MaxNumberOfDoorGroups = 512;

        #endregion

        private UInt16 _AdministrationAreaIndex;
        private UInt16 _ActuatorIndex;
        private CardLinkValidationMode _ValidationMode;
        private List<ActuatorValidationDuration> _ValidationDurations;
        private Boolean _IsCardLinkUpdateEnabled;
        private UInt16 _ActuatorValidationDurationIndex;
        private List<ActuatorDoorGroup> _DoorGroups;
        private Byte[] _SegmentSearchString;
        private UInt16 _SegmentOffset;
        private UInt16 _ValidationEndHour;
        private UInt16 _TracebackFullThresholdPercent;
        private Boolean _ValidationTerminalEnabled;
        private TimeSpan? _ValidationTerminalLag;

        /// <summary>
        /// Hex string (e.g. 06134F9B) used to locate the CardLink segment on a wrist PUD (CL#40 - CL61).
        /// Its used to link a CardLink to an individually personalized mifarePlus PUD or DesFire.
        /// The SegmentSearchString is usually the card-ID
        /// </summary>
        [PD1364Compatible]
        public Byte[] SegmentSearchString { get => _SegmentSearchString; set => _SegmentSearchString = value; }

        /// <summary>
        /// Offset after which the CardLink segment starts on the wrist PUD
        /// </summary> 
        [PD1364Compatible]
        [PD1460Compatible]
        public UInt16 SegmentOffset { get => _SegmentOffset; set => _SegmentOffset = value; }

        /// <summary>
        /// Index (starting at 0) to the administration area of the BTerminal that authorizes for access
        /// </summary>
        [PD1364Compatible]
        [PD1460Compatible]
        public UInt16 AdministrationAreaIndex { get => _AdministrationAreaIndex; set => _AdministrationAreaIndex = value; }

        /// <summary>
        /// Actuator index used in personalized PUDs (starts at 1) to link this ACT with the PUD
        /// </summary> 
        [PD1364Compatible]
        [PD1460Compatible]
        public UInt16 ActuatorIndex { get => _ActuatorIndex; set => _ActuatorIndex = value; }

        /// <summary>
        /// Validation mode on the ACT: 0 = None (ignore ValDurationIndex), 1 = use ACT validation,
        /// 2 use PUD validation, ...
        /// </summary>
        [PD1364Compatible]
        [PD1460Compatible]
        public CardLinkValidationMode ValidationMode { get => _ValidationMode; set => _ValidationMode = value; }

        /// <summary>
        /// Hour at which the Validity duration ends
        /// </summary>
        [PD1364Compatible]
        [PD1460Compatible]
        public UInt16 ValidationEndHour { get => _ValidationEndHour; set => _ValidationEndHour = value; }

        /// <summary>
        /// Currently used Validation time upon data-transfer (see ValidationDurations list)
        /// </summary>  
        [PD1364Compatible]
        [PD1460Compatible]
        public UInt16 ActuatorValidationDurationIndex { get => _ActuatorValidationDurationIndex; set => _ActuatorValidationDurationIndex = value; }

        /// <summary>
        /// List of Validation durations to configure on one ACT (see MaxNumberOfValidationDurations) 
        /// </summary>
        [PD1364Compatible]
        [PD1460Compatible]
        public List<ActuatorValidationDuration> ValidationDurations { get => _ValidationDurations; set => _ValidationDurations = value; }

        /// <summary>
        /// Enables or Disables CardLink Updates over BAM (The hashes are always checked)
        /// </summary>  
        [PD1460Compatible]
        public Boolean IsCardLinkUpdateEnabled { get => _IsCardLinkUpdateEnabled; set => _IsCardLinkUpdateEnabled = value; }

        /// <summary>
        /// In this mode the Actuator will ignore all ACT-Card-Updates if the memory utilization would exceed
        /// this threshold. After that the user is decline on every door, where he needs a not updated ACT cardlink. 
        /// </summary>
        [PD1364Compatible]
        [PD1460Compatible]
        public UInt16 TracebackFullThresholdPercent
        {
            get => _TracebackFullThresholdPercent;
            set => _TracebackFullThresholdPercent = value;
        }

        /// <summary>
        /// Enables or disables the Validation Terminal status
        /// </summary>  
        [PD1460Compatible]
        public Boolean ValidationTerminalEnabled
        {
            get => _ValidationTerminalEnabled;
            set => _ValidationTerminalEnabled = value;
        }

        /// <summary>
        /// Specifies the lag, when the validation terminal Status is reset to not enabled in days 
        /// </summary>  
        [PD1460Compatible]
        public TimeSpan? ValidationTerminalLag { get => _ValidationTerminalLag; set => _ValidationTerminalLag = value; }

        /// <summary>
        /// List of all DoorGroups to link
        /// </summary>
        [PD1364Compatible]
        [PD1460Compatible]
        public List<ActuatorDoorGroup> DoorGroups { get => _DoorGroups; set => _DoorGroups = value; }

        public ActuatorCardLink()
        {
            // The capacities only presize the lists and never cap them; nothing here rejects a
            // sixth validation duration or a 513th door group.
            ValidationDurations = new List<ActuatorValidationDuration>(MaxNumberOfValidationDurations);
            DoorGroups = new List<ActuatorDoorGroup>(MaxNumberOfDoorGroups);
        }

        /// <summary>
        /// Prints some AFD info of DUT
        /// </summary>
        /// <returns></returns>
        public StringBuilder Append(StringBuilder text)
        {
            // A null search string prints as an empty value instead of failing inside the hex
            // conversion.
            var segmentSearchStr = this.SegmentSearchString is null ? null : this.SegmentSearchString.ToHexStringDebugBigEndian();
            InfoBuilder.AddInfoLine(text, "SegmentSearchString            : {0}", segmentSearchStr);
            InfoBuilder.AddInfoLine(text, "SegmentOffset                  : {0}", this.SegmentOffset);
            InfoBuilder.AddInfoLine(text, "AdministrationAreaIndex        : {0}", this.AdministrationAreaIndex);
            InfoBuilder.AddInfoLine(text, "IsCardLinkUpdateEnabled        : {0}", this.IsCardLinkUpdateEnabled);
            InfoBuilder.AddInfoLine(text, "ActuatorIndex                  : {0}", this.ActuatorIndex);
            InfoBuilder.AddInfoLine(text, "ValidationMode                 : {0}", this.ValidationMode);
            // The hour is padded to two digits and given a fixed ":00", so 7 prints as "07:00";
            // values of 24 or more print unchanged.
            InfoBuilder.AddInfoLine(text, "ValidationEndHour              : {0:D2}:00", this.ValidationEndHour);
            // This line is built by interpolation, unlike the format-argument lines around it, so
            // the value is already in the text passed in.
            InfoBuilder.AddInfoLine(text, $"ActuatorValidationDurationIndex: {this.ActuatorValidationDurationIndex}");

            InfoBuilder.AddInfoLine(text, "ValidationDurations:");
            // Each duration appends its own lines; this loop throws if ValidationDurations has
            // been set to null after construction.
            foreach (var validationDuration in ValidationDurations)
                validationDuration.Append(text);

            // Zero is the only value treated as disabled; any other percentage, including values
            // over 100, prints as enabled.
            var enabled = this.TracebackFullThresholdPercent != TracebackFullThresholdPercentDisabled;
            InfoBuilder.AddInfoLine(text, $"TracebackFullThresholdPercent  : {this.TracebackFullThresholdPercent}%" +
                (enabled ? " (enabled)" : " (disabled)"));
            InfoBuilder.AddInfoLine(text, "ValidationTerminalEnabled      : {0}", this.ValidationTerminalEnabled);
            // Only the whole Days part of the lag is printed, so a lag of 36 hours shows as "1
            // Days".
            if (this.ValidationTerminalLag.HasValue)
                InfoBuilder.AddInfoLine(text, $"ValidationTerminalLag          : {this.ValidationTerminalLag.Value.Days} Days");
            else
                InfoBuilder.AddInfoLine(text, "ValidationTerminalLag          : {0}", this.ValidationTerminalLag);

            InfoBuilder.AddInfoLine(text, "DoorGroups:");
            // The count is printed before the entries so a reader can check the list length; a
            // null DoorGroups list throws here.
            var numDoorGroups = DoorGroups.Count;
            InfoBuilder.AddInfoLine(text, "{0}Number of Door Groups: {1}", InfoBuilder.InfoTextIndent1, numDoorGroups);
            foreach (var dg in DoorGroups)
                dg.Append(text);
            return text;
        }
    }
}
