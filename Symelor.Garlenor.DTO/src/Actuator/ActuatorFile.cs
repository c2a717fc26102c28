/*
 * Holds one actuator's configuration as a data-contract object and turns it into a readable info
 * text. The constructor gives a new file a header of type ActBamConfig and empty media,
 * time-profile and holiday lists, and leaves every other list and settings object null. ToString
 * and GetInfoText both run Append on a fresh builder. Append lets the base class write first, then
 * adds the general settings line by line and the lists and settings objects through AppendSection
 * and AppendRanges, which skip null members. StringEncodingPage is static, so one setting applies
 * to all instances.
 */
using Symelor.Garlenor.Common.Misc;
using Symelor.Garlenor.DTO.Utility;

using Symelor.Shared.Common.Extensions;
using Symelor.Shared.Common.Timing;

using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Text;

namespace Symelor.Garlenor.DTO.Actuator
{
    /// <summary>
    /// The configuration file of one actuator: general settings, the media it accepts, time
    /// profiles, holidays and the settings of each function (CardLink, OSS, lockers, ...).
    /// </summary>
    [Serializable]
    [PD1364Compatible]
    [PD1460Compatible]
    [ActuatorFileMapping(new[] { FileType.ActEloConfig, FileType.ActEstConfig, FileType.ActExosVnConfig, FileType.ActBamConfig })]
    [DataContract]
    public class ActuatorFile : ActuatorFileBase
    {
        /// <summary>
        /// The code page the names in the actuator and key plan files are written in.
        /// </summary>
        public static StringEncoding StringEncodingPage { get; set; } = StringEncoding.Iso8859_1;

        // Overrides the base header property; the constructor fills it with a header of file type
        // ActBamConfig, one of the four types in the class's mapping attribute.
        [PD1364Compatible]
        [PD1460Compatible]
        [DataMember]
        public override ActuatorHeader Header { get; set; }

        [PD1460Compatible]
        [DataMember]
        public AccessMode AccessMode { get; set; }

        [PD1460Compatible]
        [DataMember]
        public WhitelistMode WhitelistMode { get; set; }

        // Nullable like BoltOpenDuration, IsPinEnabled and TracebackFlags, so it stays null until
        // set, while non-nullable settings start at their type's default.
        [PD1460Compatible]
        [DataMember]
        public Signalisation? Signalisation { get; set; }

        [PD1460Compatible]
        [DataMember]
        public TimeSpan? BoltOpenDuration { get; set; }

        // Not nullable, so a new file holds TimeSpan.Zero here, while BoltOpenDuration starts as
        // null.
        [PD1460Compatible]
        [DataMember]
        public TimeSpan BoltRecreationTime { get; set; }

        [PD1460Compatible]
        [DataMember]
        public EnabledState LedEnabled { get; set; }

        [PD1460Compatible]
        [DataMember]
        public EnabledState BuzzerEnabled { get; set; }

        [PD1460Compatible]
        [DataMember]
        public EnabledState HackModeEnabled { get; set; }

        // The plain bools from here to IsAnyCidModeEnabled start as false on a new file.
        [PD1460Compatible]
        [DataMember]
        public bool MutationSignalisationEnabled { get; set; }

        [PD1460Compatible]
        [DataMember]
        public bool ModificationsEnabled { get; set; }

        [PD1460Compatible]
        [DataMember]
        public bool DoEnsureDataConsistency { get; set; }

        [PD1460Compatible]
        [DataMember]
        public bool DoNotOverwriteBlacklist { get; set; }

        [PD1460Compatible]
        [DataMember]
        public bool IsAnyCidModeEnabled { get; set; }

        [PD1460Compatible]
        [DataMember]
        public bool? IsPinEnabled { get; set; }

        [PD1460Compatible]
        [DataMember]
        public TracebackFlags? TracebackFlags { get; set; }

        /// <summary>
        /// Created empty with the file.
        /// </summary>
        [PD1364Compatible]
        [PD1460Compatible]
        [DataMember]
        public List<ActuatorUserMedia> UserMedias { get; set; }

        /// <summary>
        /// Null unless the actuator has several outputs: while it is set, the file writer writes these
        /// instead of UserMedias.
        /// </summary>
        [PD1460Compatible]
        [DataMember]
        public List<ActuatorUserMediaMultiOutput> UserMediasMultiOutput { get; set; }

        /// <summary>
        /// Created empty with the file.
        /// </summary>
        [PD1364Compatible]
        [PD1460Compatible]
        [DataMember]
        public List<ActuatorMasterMediaB> MasterMediaBs { get; set; }

        // The constructor does not create this list, so it is null on a new file and Append writes
        // no Blacklist section for it.
        [PD1460Compatible]
        [DataMember]
        public List<ActuatorBlacklistEntry> Blacklist { get; set; }

        /// <summary>
        /// Created empty with the file.
        /// </summary>
        [PD1364Compatible]
        [PD1460Compatible]
        [DataMember]
        public List<ActuatorTimeProfile> TimeProfiles { get; set; }

        // Kept apart from TimeProfiles and left null by the constructor; Append lists it under its
        // own heading only once it is set.
        [PD1460Compatible]
        [DataMember]
        public List<ActuatorTimeProfile> TimeProTimeProfiles { get; set; }

        /// <summary>
        /// Created empty with the file.
        /// </summary>
        [PD1364Compatible]
        [PD1460Compatible]
        [DataMember]
        public List<TimeStampRange> Holidays { get; set; }

        /// <summary>
        /// Created empty with the file.
        /// </summary>
        [PD1364Compatible]
        [PD1460Compatible]
        [DataMember]
        public List<TimeStampRange> SpecialDays1 { get; set; }

        /// <summary>
        /// Created empty with the file.
        /// </summary>
        [PD1460Compatible]
        [DataMember]
        public List<TimeStampRange> SpecialDays2 { get; set; }

        /// <summary>
        /// 14 blocks where used; a block may be null.
        /// </summary>
        [PD1460Compatible]
        [DataMember]
        public ActuatorHolidaySpecialdaysBlock[] HolidaySpecialdaysBlocks { get; set; }

        // Of the lists marked with both compatibility attributes, this is the one the constructor
        // leaves null.
        [PD1364Compatible]
        [PD1460Compatible]
        [DataMember]
        public List<ActuatorTransferInfo> TransferInfos { get; set; }

        [PD1460Compatible]
        [DataMember]
        public List<ExtensionTag> ExtensionTags { get; set; }

        // Carried as a data member, but Append does not write it, so it never appears in the info
        // text.
        [PD1460Compatible]
        [DataMember]
        public List<ActuatorFormattedIdConfiguration> FormattedIdConfiguration { get; set; }

        // An array, so Append passes it through the IEnumerable overload like the lists, with one
        // info line per element.
        [PD1460Compatible]
        [DataMember]
        public ActuatorOutputConfiguration[] OutputConfigurations { get; set; }

        // From here to BluetoothConfiguration, the settings objects are kept as data members but
        // are not written by Append.
        [PD1460Compatible]
        [DataMember]
        public ActuatorAccessOnCard AccessOnCard { get; set; }

        [PD1460Compatible]
        [DataMember]
        public ActuatorAppleWallet AppleWallet { get; set; }

        [PD1460Compatible]
        [DataMember]
        public ActuatorBatteryConfiguration BatteryConfiguration { get; set; }

        [PD1460Compatible]
        [DataMember]
        public ActuatorBluetoothConfiguration BluetoothConfiguration { get; set; }

        // Append writes this as a one-item section when it is set; its type has to implement
        // IStringBuilderAppendable for that call to compile.
        [PD1460Compatible]
        [DataMember]
        public ActuatorCabinetLock CabinetLock { get; set; }

        [PD1460Compatible]
        [DataMember]
        public ActuatorCardLink CardLink { get; set; }

        [PD1460Compatible]
        [DataMember]
        public ActuatorCardLinkUpdate CardLinkUpdate { get; set; }

        // This, LegicAdvantSettings, MifareConfiguration, TimePro, TimeZone, SModule and
        // MobileAccess do not appear in Append's text.
        [PD1460Compatible]
        [DataMember]
        public ActuatorLegicAdvantConfiguration LegicAdvantConfiguration { get; set; }

        [PD1460Compatible]
        [DataMember]
        public ActuatorLegicAdvantSettings LegicAdvantSettings { get; set; }

        [PD1364Compatible]
        [PD1460Compatible]
        [DataMember]
        public ActuatorLockerLock LockerLock { get; set; }

        [PD1460Compatible]
        [DataMember]
        public ActuatorMifareConfiguration MifareConfiguration { get; set; }

        [PD1460Compatible]
        [DataMember]
        public ActuatorOss Oss { get; set; }

        [PD1460Compatible]
        [DataMember]
        public ActuatorSpecialTags SpecialTags { get; set; }

        [PD1460Compatible]
        [DataMember]
        public ActuatorZigBee ZigBee { get; set; }

        [PD1364Compatible]
        [PD1460Compatible]
        [DataMember]
        public ActuatorTimePro TimePro { get; set; }

        [PD1364Compatible]
        [PD1460Compatible]
        [DataMember]
        public ActuatorTimeZone TimeZone { get; set; }

        [PD1364Compatible]
        [PD1460Compatible]
        [DataMember]
        public ActuatorSModule SModule { get; set; }

        [PD1460Compatible]
        [DataMember]
        public ActuatorMobileAccess MobileAccess { get; set; }

        /// <summary>
        /// A new configuration file with empty lists of media, time profiles and holidays.
        /// </summary>
        public ActuatorFile()
        {
            // A new file is typed ActBamConfig; any other mapped file type has to be set on Header
            // afterwards.
            Header = new ActuatorHeader { FileType = FileType.ActBamConfig };
            // DataContractSerializer does not run constructors, so a deserialized instance can
            // still hold null in these lists when the data lacks them.
            UserMedias = new List<ActuatorUserMedia>();
            MasterMediaBs = new List<ActuatorMasterMediaB>();
            TimeProfiles = new List<ActuatorTimeProfile>();
            Holidays = new List<TimeStampRange>();
            SpecialDays1 = new List<TimeStampRange>();
            SpecialDays2 = new List<TimeStampRange>();
        }

        /// <summary>
        /// Returns the info text of this file.
        /// </summary>
        public string GetInfoText()
        {
            // Gives the same text as ToString, rebuilt from the current property values on each
            // call.
            return this.ToString();
        }

        public override string ToString()
        {
            // Uses a fresh builder on every call, so repeated calls never accumulate text.
            return Append(new StringBuilder()).ToString();
        }

        /// <summary>
        /// The header first, then the general settings, then each section that is set.
        /// </summary>
        public override StringBuilder Append(StringBuilder text)
        {
            // The base class writes its part into the same builder first, and everything below
            // follows it.
            base.Append(text);

            InfoBuilder.AddInfoEmptyLine(text);
            InfoBuilder.AddInfoLine(text, "*** Actuator Configuration ***");
            InfoBuilder.AddInfoLine(text, "------------------------------");
            // Each general setting takes one line, with its value as a format argument; the labels
            // are padded to one width so the colons line up.
            InfoBuilder.AddInfoLine(text, "AccessMode                  : {0}", AccessMode);
            InfoBuilder.AddInfoLine(text, "WhitelistMode               : {0}", WhitelistMode);
            InfoBuilder.AddInfoLine(text, "Signalisation               : {0}", Signalisation);
            InfoBuilder.AddInfoLine(text, "BoltOpenDuration            : {0}", BoltOpenDuration);
            InfoBuilder.AddInfoLine(text, "BoltRecreationTime          : {0}", BoltRecreationTime);
            InfoBuilder.AddInfoLine(text, "Led / Buzzer / HackMode     : {0} / {1} / {2}", LedEnabled, BuzzerEnabled, HackModeEnabled);
            InfoBuilder.AddInfoLine(text, "MutationSignalisation       : {0}", MutationSignalisationEnabled);
            InfoBuilder.AddInfoLine(text, "ModificationsEnabled        : {0}", ModificationsEnabled);
            InfoBuilder.AddInfoLine(text, "DoEnsureDataConsistency     : {0}", DoEnsureDataConsistency);
            InfoBuilder.AddInfoLine(text, "DoNotOverwriteBlacklist     : {0}", DoNotOverwriteBlacklist);
            InfoBuilder.AddInfoLine(text, "IsAnyCidModeEnabled         : {0}", IsAnyCidModeEnabled);
            InfoBuilder.AddInfoLine(text, "IsPinEnabled                : {0}", IsPinEnabled);
            InfoBuilder.AddInfoLine(text, "TracebackFlags              : {0}", TracebackFlags);

            // Null sections are skipped entirely, but an empty list still writes its heading with
            // nothing under it; a new file therefore shows empty User Media, Master Media B, Time
            // Profiles, Holidays, Special Days 1 and Special Days 2 headings.
            AppendSection(text, "User Media", UserMedias);
            // When both user media lists are set, both are written; Append does not choose between
            // them.
            AppendSection(text, "User Media Multi Output", UserMediasMultiOutput);
            AppendSection(text, "Master Media B", MasterMediaBs);
            AppendSection(text, "Blacklist", Blacklist);
            AppendSection(text, "Time Profiles", TimeProfiles);
            AppendSection(text, "TimePro Time Profiles", TimeProTimeProfiles);
            // Time ranges go through AppendRanges, which indents each range instead of passing the
            // item straight to the info line.
            AppendRanges(text, "Holidays", Holidays);
            AppendRanges(text, "Special Days 1", SpecialDays1);
            AppendRanges(text, "Special Days 2", SpecialDays2);
            AppendSection(text, "Transfer Infos", TransferInfos);
            AppendSection(text, "Extension Tags", ExtensionTags);
            // The array binds to the IEnumerable overload; the single objects from CabinetLock on
            // bind to the IStringBuilderAppendable overload.
            AppendSection(text, "Output Configurations", OutputConfigurations);
            AppendSection(text, "Cabinet Lock", CabinetLock);
            AppendSection(text, "CardLink", CardLink);
            AppendSection(text, "CardLink Update", CardLinkUpdate);
            AppendSection(text, "Locker Lock", LockerLock);
            AppendSection(text, "OSS", Oss);
            AppendSection(text, "Special Tags", SpecialTags);
            AppendSection(text, "ZigBee", ZigBee);

            // Returns the builder it was given, so callers can keep appending to it.
            return text;
        }

        // Wraps the object in a one-element array so it is written exactly like a list with one
        // entry; the call resolves to the generic overload with T as IStringBuilderAppendable, not
        // back to this one.
        private static void AppendSection(StringBuilder text, string title, IStringBuilderAppendable section)
        {
            if (section != null)
            {
                AppendSection(text, title, new[] { section });
            }
        }

        // Writes a blank line, the heading in asterisks and one info line per item in enumeration
        // order; an empty sequence writes only the blank line and heading.
        private static void AppendSection<T>(StringBuilder text, string title, IEnumerable<T> items) where T : IStringBuilderAppendable
        {
            if (items == null)
            {
                return;
            }
            InfoBuilder.AddInfoEmptyLine(text);
            InfoBuilder.AddInfoLine(text, "*** " + title + " ***");
            foreach (T item in items)
            {
                InfoBuilder.AddInfoLine(text, item);
            }
        }

        // Uses the same layout as AppendSection, but each line is InfoTextIndent1 followed by the
        // range, so the ranges sit one indent level in.
        private static void AppendRanges(StringBuilder text, string title, List<TimeStampRange> ranges)
        {
            if (ranges == null)
            {
                return;
            }
            InfoBuilder.AddInfoEmptyLine(text);
            InfoBuilder.AddInfoLine(text, "*** " + title + " ***");
            foreach (TimeStampRange range in ranges)
            {
                InfoBuilder.AddInfoLine(text, "{0}{1}", InfoBuilder.InfoTextIndent1, range);
            }
        }
    }
}
