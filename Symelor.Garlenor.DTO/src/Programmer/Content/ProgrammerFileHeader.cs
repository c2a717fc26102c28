/*
 * Describes one programmer file as a header object that both the binary formatter (through its
 * private fields) and DataContract serialization (through its DataMember properties) can persist.
 * Many values are nullable, so a header can leave them unset. The companion comparer sorts headers
 * by one chosen field. Headers that are null, and headers whose chosen value is missing, sort
 * first in ascending order. Device id, modification time, battery level and file status fall back
 * to Name when they tie. Descending order is produced by inverting any non-zero result to -1 or
 * +1.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Symelor.Shared.Common.Timing;
using Symelor.Garlenor.DTO.Enumerations;
using Symelor.Garlenor.DTO.Actuator;
using Symelor.Garlenor.Common.Misc;

namespace Symelor.Garlenor.DTO.Programmer.Content
{
    /// <summary>
    /// The class carries both attributes. Binary serialization writes the private fields by their
    /// names, while DataContract serialization writes only the DataMember properties by their
    /// property names, so renaming either kind of member changes a different stored form.
    /// </summary>
    [Serializable]
    [DataContract]
    public class ProgrammerFileHeader
    {
        private string _Name;
        /// <summary>
        /// PD1364, PD1460
        /// </summary>
        [PD1364Compatible, PD1460Compatible]
        [DataMember]
        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }

        private ushort _DeviceId;
      /// <summary>
        /// PD1364, PD1460
        /// </summary>
        [PD1364Compatible, PD1460Compatible]
        [DataMember]
        public ushort DeviceId
        {
            get { return _DeviceId; }
            set { _DeviceId = value; }
        }

        private ProgrammerFileKind _FileKind;
        /// <summary>
        /// PD1364, PD1460
        /// </summary>
        [PD1364Compatible, PD1460Compatible]
        [DataMember]
        public ProgrammerFileKind FileKind
        {
            get { return _FileKind; }
            set { _FileKind = value; }
        }

        private FileType _FileType;
        /// <summary>
        /// PD1364, PD1460
        /// </summary>
        [PD1364Compatible, PD1460Compatible]
        [DataMember]
        public FileType FileType
        {
            get { return _FileType; }
            set { _FileType = value; }
        }

        private string _KeyPlanName;

        /// <summary>
        /// PD1364, PD1460
        /// </summary>
        [PD1364Compatible, PD1460Compatible]
        [DataMember]
        public string KeyPlanName
        {
            get { return _KeyPlanName; }
            set { _KeyPlanName = value; }
        }

        private string _FirmwareVersion;
        /// <summary>
        /// PD1364, PD1460
        /// </summary>
        [PD1364Compatible, PD1460Compatible]
        [DataMember]
        public string FirmwareVersion
        {
            get { return _FirmwareVersion; }
            set { _FirmwareVersion = value; }
        }

        private FileStatus? _FileStatus;
        /// <summary>
        /// PD1364, PD1460
        /// </summary>
        [PD1364Compatible, PD1460Compatible]
        [DataMember]
        public FileStatus? FileStatus
        {
            get { return _FileStatus; }
            set { _FileStatus = value; }
        }

        private uint? _SerialNumber;
        /// <summary>
        /// PD1364, PD1460
        /// </summary>
        [PD1364Compatible, PD1460Compatible]
        [DataMember]
        public uint? SerialNumber
        {
            get { return _SerialNumber; }
            set { _SerialNumber = value; }
        }

        private Guid? _Guid;
        /// <summary>
        /// PD1460
        /// </summary>
        [PD1460Compatible]
        [DataMember]
        public Guid? Guid
        {
            get { return _Guid; }
            set { _Guid = value; }
        }

        /// <summary>
        /// Stored as a nullable DateTime but exposed as a nullable TimeStamp. The getter and setter
        /// depend on explicit conversions between the two types, lifted over nullable, so null maps
        /// to null in both directions and binary serialization keeps the DateTime form.
        /// </summary>
        private DateTime? _Modified;
        /// <summary>
        /// PD1364, PD1460
        /// </summary>
        [PD1364Compatible, PD1460Compatible]
        [DataMember]
        public TimeStamp? Modified
        {
            get { return (TimeStamp?)_Modified; }
            set { _Modified = (DateTime?)value; }
        }

        private int? _BatteryLevel;
        /// <summary>
        /// PD1364, PD1460
        /// </summary>
        [PD1364Compatible, PD1460Compatible]
        [DataMember]
        public int? BatteryLevel
        {
            get { return _BatteryLevel; }
            set { _BatteryLevel = value; }
        }

        private BatteryType? _BatteryType;
        /// <summary>
        /// PD1460
        /// </summary>
        [PD1460Compatible]
        [DataMember]
        public BatteryType? BatteryType
        {
            get { return _BatteryType; }
            set { _BatteryType = value; }
        }

        private byte? _BatteryQuantity;
        /// <summary>
        /// PD1460
        /// </summary>
        [PD1460Compatible]
        [DataMember]
        public byte? BatteryQuantity
        {
            get { return _BatteryQuantity; }
            set { _BatteryQuantity = value; }
        }

        private int? _ConfigurationHash;
        /// <summary>
        /// File Checksum/Hash
        /// PD1364, PD1460
        /// </summary>
        [PD1364Compatible, PD1460Compatible]
        [DataMember]
        public int? ConfigurationHash
        {
            get { return _ConfigurationHash; }
            set { _ConfigurationHash = value; }
        }

        private ulong? _FileSize;
        /// <summary>
        /// PD1364
        /// </summary>
        [PD1364Compatible]
        [DataMember]
        public ulong? FileSize
        {
            get { return _FileSize; }
            set { _FileSize = value; }
        }

        private string _Operator;
        /// <summary>
        /// PD1364
        /// </summary>
        [PD1364Compatible]
        [DataMember]
        public string Operator
        {
            get { return _Operator; }
            set { _Operator = value; }
        }

        private FileProtection? _FileProtection;
        /// <summary>
        /// PD1364
        /// </summary>
        [PD1364Compatible]
        [DataMember]
        public FileProtection? FileProtection
        {
            get { return _FileProtection; }
            set { _FileProtection = value; }
        }

        private VirtualMaster? _VirtualMaster;
        /// <summary>
        /// PD1364
        /// </summary>
        [PD1364Compatible]
        [DataMember]
        public VirtualMaster? VirtualMaster
        {
            get { return _VirtualMaster; }
            set { _VirtualMaster = value; }
        }

        private int? _ActuatorVersion;

        /// <summary>
        /// PD1364
        /// </summary>
        [PD1364Compatible]
        [DataMember]
        public int? ActuatorVersion
        {
            get { return _ActuatorVersion; }
            set { _ActuatorVersion = value; }
        }

        /// <summary>
        /// Both programming master fields are declared together here; their properties follow
        /// directly below.
        /// </summary>
        private UID _ProgrammingMasterUid;
        private ProgrammingMasterType _ProgrammingMasterType;
        /// <summary>
        /// PD1364, PD1460
        /// </summary>
        [PD1364Compatible, PD1460Compatible]
        [DataMember]
        public UID ProgrammingMasterUid
        {
            get { return _ProgrammingMasterUid; }
            set { _ProgrammingMasterUid = value; }
        }
        /// <summary>
        /// PD1364, PD1460
        /// </summary>
        [PD1364Compatible, PD1460Compatible]
        [DataMember]
        public ProgrammingMasterType ProgrammingMasterType
        {
            get { return _ProgrammingMasterType; }
            set { _ProgrammingMasterType = value; }
        }

        /// <summary>
        /// The field name differs from the property name ProgrammingMasterName. The binary form
        /// therefore uses _ProgrammingMasterDesignation, and the data contract uses
        /// ProgrammingMasterName.
        /// </summary>
        private string _ProgrammingMasterDesignation;
        /// <summary>
        /// PD1460
        /// </summary>
        [PD1460Compatible]
        [DataMember]
        public string ProgrammingMasterName
        {
            get { return _ProgrammingMasterDesignation; }
            set { _ProgrammingMasterDesignation = value; }
        }

        private string _FileName;

        /// <summary>
        /// Name of the File
        /// PD1364, PD1460
        /// </summary>
        [PD1364Compatible, PD1460Compatible]
        [DataMember]
        public string FileName
        {
            get { return _FileName; }
            set { _FileName = value; }
        }

        private ushort _FileId;

        /// <summary>
        /// FileId
        /// </summary>
        [PD1460Compatible]
        [DataMember]
        public ushort FileId
        {
            get { return _FileId; }
            set { _FileId = value; }
        }

        /// <summary>
        /// This feature needs evaluation
        /// </summary>
        private AdditionalFeature _InfoData;

        /// <summary>
        /// This feature needs evaluation
        /// </summary>
        [PD1460Compatible]
        [DataMember]
        public AdditionalFeature InfoData
        {
            get { return _InfoData; }
            set { _InfoData = value; }
        }

        private uint _Spc;

        /// <summary>
        /// System Protection Code
        /// </summary>
        [PD1460Compatible]
        [DataMember]
        public uint Spc
        {
            get { return _Spc; }
            set { _Spc = value; }
        }

        private SpcMode _SpcMode;

        /// <summary>
        /// System Protection Code
        /// </summary>
        [PD1460Compatible]
        [DataMember]
        public SpcMode SpcMode
        {
            get { return _SpcMode; }
            set { _SpcMode = value; }
        }

        private uint _FileCounter;

        /// <summary>
        /// File Cycle Counter
        /// </summary>
        [PD1460Compatible]
        [DataMember]
        public uint FileCounter
        {
            get { return _FileCounter; }
            set { _FileCounter = value; }
        }

    }

    #region Comparer

    /// <summary>
    /// Compares two ProgrammerFileHeaders for sorting it descending or ascending.
    /// </summary>
    public class ProgrammerFileHeaderComparer : IComparer<ProgrammerFileHeader>
    {
        /// <summary>
        /// The six fields a header list can be sorted by; CompareProgrammerFileHeader has a case
        /// for each one.
        /// </summary>
        public enum SortField { Name, SerialNumber, DeviceId, Modified, BatteryInfo, FileStatus }

        /// <summary>
        /// Set only by the constructor, so one comparer instance always sorts by the same field and
        /// in the same direction.
        /// </summary>
        private SortField Field { get; set; }

        private System.ComponentModel.ListSortDirection SortDirection { get; set; }

        /// <summary>
        /// Constructor for the ProgrammerFileHeaderComparer class.
        /// </summary>
        /// <param name="sortField">Defines which attribute should be compared.</param>
        /// <param name="sortDirection">Sorting direction (ascending/decending).</param>
        public ProgrammerFileHeaderComparer(SortField sortField, System.ComponentModel.ListSortDirection sortDirection)
        {
            Field = sortField;
            SortDirection = sortDirection;
        }

        /// <summary>
        /// Handles a compare operator for sorting.
        /// </summary>
        /// <param name="x">First header to compare.</param>
        /// <param name="y">Second header to compare.</param>
        /// <returns>An integer which expresses the relationship between both items.</returns>
        public int Compare(ProgrammerFileHeader x, ProgrammerFileHeader y)
        {
            // Computes the ascending result first; direction is applied only afterwards.
            int result = CompareProgrammerFileHeader(x, y);

            // Descending = flip the result.
            if ((SortDirection == System.ComponentModel.ListSortDirection.Descending) && ((result > 0) || (result < 0)))
            {
                // Zero is already excluded above, so this branch is reached only for positive
                // results.
                if (result >= 0)
                {
                    return -1;
                }
                else
                {
                    return 1;
                }
            }

            return result;
        }

        /// <summary>
        /// Compares a ProgrammerFileHeader with another ProgrammerFileHeader
        /// </summary>
        private int CompareProgrammerFileHeader(ProgrammerFileHeader x, ProgrammerFileHeader y)
        {
            // Null handling comes before any property access. Two nulls are equal, and a null
            // header ranks below any non-null header, so nulls sort first in ascending order.
            if ((x == null) && (y == null))
            {
                return 0;
            }
            if (x == null)
            {
                return -1;
            }
            if (y == null)
            {
                return 1;
            }
            // Holds the primary result for the cases that need a second key.
            int result = 0;
            switch (Field)
            {
                case SortField.Name:
                    // Name sorting has no secondary key; CompareName handles null names itself.
                    return CompareName(x, y);

                case SortField.SerialNumber:
                    // Serial number sorting has no secondary key either. Headers with equal serial
                    // numbers compare as 0, and their relative order is left to the sort routine.
                    return CompareSerialNumber(x, y);

                case SortField.DeviceId:
                    // DeviceId is never null, so ties are common; in that case Name decides. For
                    // example, device ids 3 and 3 with names "B" and "A" give a positive result,
                    // placing "A" first.
                    result =  CompareDeviceId(x, y);
                    // 2nd Level: Name
                    if (result == 0)
                        result = CompareName(x, y);
                    return result;
                case SortField.Modified:
                    result = CompareModified(x, y);
                    // 2nd Level: Name
                    if (result == 0)
                        result = CompareName(x, y);
                    return result;
                case SortField.BatteryInfo:
                    result = CompareBatteryLevel(x, y);
                    // 2nd Level: Name
                    if (result == 0)
                        result = CompareName(x, y);
                    return result;

                case SortField.FileStatus:
                    result = CompareFileStatus(x, y);
                    // 2nd Level: Name
                    if (result == 0)
                        result = CompareName(x, y);
                    return result;

                default:
                    // Reached only when Field holds a value outside the six enum names, such as an
                    // integer cast to SortField. An assert is logged only while the logger is on,
                    // and returning 0 makes every pair compare equal for such a field.
                    if (Symelor.Shared.Diagnostics.Logger.IsOn)
                    {
                        Symelor.Shared.Diagnostics.Logger.LogAssert(System.Reflection.MethodBase.GetCurrentMethod(), "This field is yet not implemented to sort!");
                    }
                    return 0;
            }
        }

        /// <summary>
        /// Compares the Name between two ProgrammerFileHeaders
        /// </summary>
        public static int CompareName(ProgrammerFileHeader x, ProgrammerFileHeader y)
        {
            // A null Name sorts before any non-null Name, and two null Names compare equal,
            // because string.Compare ranks null lowest.
            return string.Compare(x.Name, y.Name);
        }

        /// <summary>
        /// Compares the SerialNumber between two ProgrammerFileHeaders
        /// </summary>
        public static int CompareSerialNumber(ProgrammerFileHeader x, ProgrammerFileHeader y)
        {
            // Two headers without a serial number are equal. A header without one ranks below a
            // header with one; for example, missing against 7 gives -1.
            if (!x.SerialNumber.HasValue && !y.SerialNumber.HasValue)
            {
                return 0;
            }
            if (!x.SerialNumber.HasValue)
            {
                return -1;
            }
            if (!y.SerialNumber.HasValue)
            {
                return 1;
            }
            // Both values are present here, so plain unsigned integer ordering applies.
            return x.SerialNumber.Value.CompareTo(y.SerialNumber.Value);
        }

        /// <summary>
        /// Compares the DeviceId between two ProgrammerFileHeaders
        /// </summary>
        public static int CompareDeviceId(ProgrammerFileHeader x, ProgrammerFileHeader y)
        {
            // DeviceId is a non-nullable ushort, so no null handling is needed.
            return x.DeviceId.CompareTo(y.DeviceId);
        }
        /// <summary>
        /// Compares the Modified between two ProgrammerFileHeaders
        /// </summary>
        public static int CompareModified(ProgrammerFileHeader x, ProgrammerFileHeader y)
        {
            // Same missing-value rule as for serial numbers: an unset modification time sorts
            // before any set one.
            if (!x.Modified.HasValue && !y.Modified.HasValue)
            {
                return 0;
            }
            if (!x.Modified.HasValue)
            {
                return -1;
            }
            if (!y.Modified.HasValue)
            {
                return 1;
            }
            // Both timestamps are present, so the ordering comes from TimeStamp's own CompareTo.
            return x.Modified.Value.CompareTo(y.Modified.Value);
        }

        /// <summary>
        /// Compares the BatteryLevel between two ProgrammerFileHeaders
        /// </summary>
        public static int CompareBatteryLevel(ProgrammerFileHeader x, ProgrammerFileHeader y)
        {
            // An unset battery level ranks below any reported level, including 0.
            if (!x.BatteryLevel.HasValue && !y.BatteryLevel.HasValue)
            {
                return 0;
            }
            if (!x.BatteryLevel.HasValue)
            {
                return -1;
            }
            if (!y.BatteryLevel.HasValue)
            {
                return 1;
            }
            // Both levels are present, so plain integer ordering applies; for example, 20 against
            // 80 gives a negative result.
            return x.BatteryLevel.Value.CompareTo(y.BatteryLevel.Value);
        }

        /// <summary>
        /// Compares the FileStatus between two ProgrammerFileHeaders
        /// </summary>
        public static int CompareFileStatus(ProgrammerFileHeader x, ProgrammerFileHeader y)
        {
            // An unset file status ranks below every status value.
            if (!x.FileStatus.HasValue && !y.FileStatus.HasValue)
            {
                return 0;
            }
            if (!x.FileStatus.HasValue)
            {
                return -1;
            }
            if (!y.FileStatus.HasValue)
            {
                return 1;
            }
            // Enum CompareTo orders by the underlying numeric values, so the order of statuses
            // follows their declared numbers, not their names.
            return x.FileStatus.Value.CompareTo(y.FileStatus.Value);
        }
    }

    #endregion //Comparer
}
