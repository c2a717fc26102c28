using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Symelor.Garlenor.DTO.Utility;
using Symelor.Garlenor.Common.Misc;

namespace Symelor.Garlenor.DTO.Actuator
{
    /// <summary>
    /// E39: Open/Shut Sequence
    /// </summary>
    [Serializable]
    [PD1460Compatible]
    public class ActuatorOss: IStringBuilderAppendable
    {
        /// <summary>
        /// This list can contain up to 20 entries
        /// </summary>
        public const int MaxNumberOfDoorGroups = 20;

        private ushort _SiteId;

        private ushort _DoorNumber;

        private ushort _DefaultUnlockTime;

        private ushort _ExtendedUnlockTime;

        /// <summary>
        /// Kept private so every addition goes through AddDoorGroup, which checks for zero,
        /// duplicates and the limit.
        /// </summary>
        private List<ushort> DoorGroupsInternal { get; set; }

        /// <summary>
        /// "SiteID has to be greater than zero, value zero is not possible in an OSS configuration"
        /// This property is mandatory in the Standard Actuator Data Model
        /// </summary>
        public ushort SiteId
        {
            get { return _SiteId; }
            set
            {
                // Zero is not a valid site in an OSS configuration, so it is rejected here.
                if (value == 0)
                {
                    throw new ArgumentOutOfRangeException("value", "Only values bigger than 0 are allowed.");
                }
                _SiteId = value;
            }
        }

        /// <summary>
        /// Must have any value greater than 0
        /// </summary>
        public ushort DoorNumber
        {
            get { return _DoorNumber; }
            set
            {
                // Door number 0 is invalid, so it throws rather than store it.
                if (value == 0)
                {
                    throw new ArgumentOutOfRangeException("value", "Only values bigger than 0 are allowed.");
                }
                _DoorNumber = value;
            }
        }

        /// <summary>
        /// time log, Range 1..1600sec
        /// </summary>
        public ushort DefaultUnlockTime
        {
            get { return _DefaultUnlockTime; }
            set
            {
                // The 1 to 1600 second range is not checked here, so callers must keep values
                // inside it.
                _DefaultUnlockTime = value;
            }
        }

        /// <summary>
        /// time log, Range 1..1600sec
        /// </summary>
        public ushort ExtendedUnlockTime
        {
            get { return _ExtendedUnlockTime; }
            set
            {
                _ExtendedUnlockTime = value;
            }
        }

        /// <summary>
        /// The list containing all door groups. Maximum 20 entries are possible.
        /// </summary>
        public System.Collections.ObjectModel.ReadOnlyCollection<ushort> DoorGroups
        {
            get
            {
                // Sorts the stored list in place on every read, so both the view and the internal
                // order end up ascending.
                DoorGroupsInternal.Sort();
                // The read-only wrapper reflects later additions made through AddDoorGroup.
                return new System.Collections.ObjectModel.ReadOnlyCollection<ushort>(DoorGroupsInternal);
            }
        }

        /// <summary>
        /// C'tor of the OSS class
        /// </summary>
        public ActuatorOss()
        {
            DoorGroupsInternal = new List<ushort>();
        }

        /// <summary>
        /// Adds a new door group to the list.
        /// </summary>
        /// <param name="doorGroup">The door group to add.</param>
        public void AddDoorGroup(ushort doorGroup)
        {
            if (doorGroup == 0)
            {
                throw new ArgumentOutOfRangeException("doorGroup", "Only values bigger than 0 are allowed.");
            }

            // Duplicates throw ArgumentOutOfRangeException rather than being ignored quietly.
            if (DoorGroupsInternal.Any(doorGroupInternal => doorGroupInternal == doorGroup))
            {
                throw new ArgumentOutOfRangeException("doorGroup", "The door group list already contains a door group with the same number!");
            }

            // Checked before adding, so the 21st group throws and the list holds at most 20.
            if (DoorGroupsInternal.Count >= MaxNumberOfDoorGroups)
            {
                throw new ArgumentOutOfRangeException("doorGroup", "The maximum number of 20 door groups has exceeded!");
            }

            DoorGroupsInternal.Add(doorGroup);
        }

        /// <summary>
        /// Add info about this configuration element formatted to an existing StringBuilder.
        /// </summary>
        public StringBuilder Append(StringBuilder text)
        {
            // A new instance has SiteId and DoorNumber at 0, since the setter checks never run in
            // the constructor.
            InfoBuilder.AddInfoLine(text, "SiteId            : {0}", SiteId);
            InfoBuilder.AddInfoLine(text, "DoorNumber        : {0}", DoorNumber);
            InfoBuilder.AddInfoLine(text, "DefaultUnlockTime : {0} seconds", DefaultUnlockTime);
            InfoBuilder.AddInfoLine(text, "ExtendedUnlockTime: {0} seconds", ExtendedUnlockTime);
            InfoBuilder.AddInfoLine(text, "DoorGroups:");
            // Each DoorGroups read sorts the list and makes a new wrapper.
            InfoBuilder.AddInfoLine(text, "{0}Number of Door Groups: {1}", InfoBuilder.InfoTextIndent1, DoorGroups.Count);
            foreach (ushort index in DoorGroups)
            {
                InfoBuilder.AddInfoLine(text, "{0}Index: {1}", InfoBuilder.InfoTextIndent1, index);
            }
                
            return text;
        }
    }
}
