/*
 * Holds the header of an actuator configuration file as a data contract and writes it out as an
 * aligned text report. Each property wraps its own private field, except FileVersion, which is an
 * auto-property. Only Guid converts on access, because its value is kept as a raw byte array. The
 * constructor fills in defaults, including a fresh random 8-byte salt, so a new header is usable
 * before any file data is applied. Append walks the fields in a fixed order and writes one
 * labelled line per field through InfoBuilder, printing a placeholder when a value is missing.
 */
using System;
using System.Text;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using Symelor.Garlenor.Common.Misc;
using Symelor.Shared.Common.Timing;
using Symelor.Garlenor.DTO.Utility;
using Symelor.Shared.Common.Extensions;
using Symelor.Garlenor.DTO.Enumerations;

namespace Symelor.Garlenor.DTO.Actuator
{
  /// <summary>
  /// Contains the Actuator configuration file Header data.
  /// </summary>
  [Serializable]
  [PD1364Compatible]
  [PD1460Compatible]
  [DataContract]
  public class ActuatorHeader : IStringBuilderAppendable
  {
    /// <summary>
    /// Stored as raw bytes and marked internal, so other code in this assembly can read or fill it
    /// without the Guid property. If it is set, it must hold exactly 16 bytes, or the Guid
    /// constructor in the getter throws.
    /// </summary>
    internal byte[] _Guid;
    private string _Name;
    private string _KeyPlanName;
    private ushort _DeviceId;
    private UID _ProgrammingMasterUid;
    private ProgrammingMasterType _ProgrammingMasterType;
    private string _ProgrammingMasterName;
    private uint _FileCounter;
    private CryptoType _CryptoType;
    private FileProtection _FileProtection;
    private string _FirmwareVersion;
    private string _Operator;
    private FileType _FileType;
    /// <summary>
    /// Nullable: Append prints an empty value when this is null, not "[None]".
    /// </summary>
    private TimeStamp? _Modified;
    private int _TargetVersion;
    private byte[] _Salt;
    private VirtualMaster _VirtualMaster;
    private uint? _SerialNumber;
    private int _ConfigurationHash;
    private byte[] _BatteryInfo;
    private int? _BatteryLevel;
    /// <summary>
    /// _BatteryType and _BatteryQuantity back properties that have no [DataMember], so
    /// DataContractSerializer leaves them out. Field-based [Serializable] serialization still
    /// includes them.
    /// </summary>
    private BatteryType? _BatteryType;
    private byte? _BatteryQuantity;
    private FileStatus _FileStatus;
    private AdditionalFeature _InfoData;
    private uint _Avc;
    private bool _AvcEnabled;
    private uint _Spc;
    private SpcMode _SpcMode;
    private bool _IsSpecialConfiguration;
    private ActuatorLicenceInfo _LicenceInfo;
    private Periphery? _ConnectedPeriphery;

    /// <summary>
    /// Each member carries PD1364Compatible, PD1460Compatible or both, separately from DataMember.
    /// FileVersion, BatteryType and BatteryQuantity carry none of these attributes.
    /// </summary>
    [PD1364Compatible]
    [PD1460Compatible]
    [DataMember]
    public CryptoType CryptoType
    {
      get { return _CryptoType; }
      set { _CryptoType = value; }
    }

    [PD1364Compatible]
    [DataMember]
    public string Operator
    {
      get { return _Operator; }
      set { _Operator = value; }
    }

    [PD1364Compatible]
    [PD1460Compatible]
    [DataMember]
    public FileType FileType
    {
      get { return _FileType; }
      set { _FileType = value; }
    }

    /// <summary>
    /// Not nullable in files that are downloaded from the actuator, but nullable when the header is created independently of a file
    /// </summary>
    public ushort? FileVersion { get; set; }

    [PD1364Compatible]
    [PD1460Compatible]
    [DataMember]
    public TimeStamp? Modified
    {
      get { return _Modified; }
      set { _Modified = value; }
    }

    [PD1364Compatible]
    [DataMember]
    public FileProtection FileProtection
    {
      get { return _FileProtection; }
      set { _FileProtection = value; }
    }

    [PD1364Compatible]
    [PD1460Compatible]
    [DataMember]
    public string Name
    {
      get { return _Name; }
      set { _Name = value; }
    }

    [PD1364Compatible]
    [PD1460Compatible]
    [DataMember]
    public string KeyPlanName
    {
      get { return _KeyPlanName; }
      set { _KeyPlanName = value; }
    }

    [PD1364Compatible]
    [PD1460Compatible]
    [DataMember]
    public ushort DeviceId
    {
      get { return _DeviceId; }
      set { _DeviceId = value; }
    }

    [PD1364Compatible]
    [DataMember]
    public int TargetVersion
    {
      get { return _TargetVersion; }
      set { _TargetVersion = value; }
    }

    [PD1364Compatible]
    [PD1460Compatible]
    [DataMember]
    public byte[] Salt
    {
      get { return _Salt; }
      set { _Salt = value; }
    }

    [PD1364Compatible]
    [DataMember]
    public VirtualMaster VirtualMaster
    {
      get { return _VirtualMaster; }
      set { _VirtualMaster = value; }
    }

    [PD1460Compatible]
    [DataMember]
    public Guid? Guid
    {
      // Builds a new Guid from the stored bytes on every read, so a caller cannot change the
      // stored value through the returned struct.
      get { return _Guid != null ? (Guid?)new Guid(_Guid) : null; }
      // Assigning null clears the bytes. Any other value is stored as its 16-byte array form.
      set { _Guid = value != null ? value.Value.ToByteArray() : null; }
    }

    [PD1460Compatible]
    [DataMember]
    public uint? SerialNumber
    {
      get { return _SerialNumber; }
      set { _SerialNumber = value; }
    }

    [PD1364Compatible]
    [PD1460Compatible]
    [DataMember]
    public int ConfigurationHash
    {
      get { return _ConfigurationHash; }
      set { _ConfigurationHash = value; }
    }

    /// <summary>
    /// Raw battery bytes. Append prints them only next to BatteryLevel, and only when BatteryLevel
    /// has a value.
    /// </summary>
    [PD1460Compatible]
    [DataMember]
    public byte[] BatteryInfo
    {
      get { return _BatteryInfo; }
      set { _BatteryInfo = value; }
    }

    /// <summary>
    /// A plain stored value: nothing in this class derives it from BatteryInfo. Append expects
    /// BatteryInfo to be set whenever this is non-null.
    /// </summary>
    [PD1460Compatible]
    [DataMember]
    public int? BatteryLevel
    {
      get { return _BatteryLevel; }
      set { _BatteryLevel = value; }
    }

    /// <summary>
    /// Battery type.
    /// 
    /// Null if unknown or not applicable.
    /// </summary>
    public BatteryType? BatteryType
    {
      get
      {
        return _BatteryType;
      }
      set
      {
        _BatteryType = value;
      }
    }

    /// <summary>
    /// Number of batteries in the lock.
    /// 
    /// 0 means: Actuator is powered by an external voltage supply.
    /// 
    /// Null if unknown or not applicable.
    /// </summary>
    public byte? BatteryQuantity
    {
      get
      {
        return _BatteryQuantity;
      }
      set
      {
        _BatteryQuantity = value;
      }
    }

    [PD1460Compatible]
    [DataMember]
    public FileStatus FileStatus
    {
      get { return _FileStatus; }
      set { _FileStatus = value; }
    }

    [PD1460Compatible]
    [DataMember]
    public AdditionalFeature InfoData
    {
      get { return _InfoData; }
      set { _InfoData = value; }
    }

    [PD1364Compatible]
    [PD1460Compatible]
    [DataMember]
    public UID ProgrammingMasterUid
    {
      get { return _ProgrammingMasterUid; }
      set { _ProgrammingMasterUid = value; }
    }

    [PD1364Compatible]
    [PD1460Compatible]
    [DataMember]
    public ProgrammingMasterType ProgrammingMasterType
    {
      get { return _ProgrammingMasterType; }
      set { _ProgrammingMasterType = value; }
    }

    [PD1460Compatible]
    [DataMember]
    public string ProgrammingMasterName
    {
      get { return _ProgrammingMasterName; }
      set { _ProgrammingMasterName = value; }
    }

    /// <summary>
    /// ActuatorFileMapping lists the file types a value belongs to. Avc and AvcEnabled name only
    /// ActEloConfig.
    /// </summary>
    [PD1364Compatible]
    [ActuatorFileMapping(new FileType[] { FileType.ActEloConfig })]
    [DataMember]
    public uint Avc
    {
      get { return _Avc; }
      set { _Avc = value; }
    }

    [PD1364Compatible]
    [ActuatorFileMapping(new FileType[] { FileType.ActEloConfig })]
    [DataMember]
    public bool AvcEnabled
    {
      get { return _AvcEnabled; }
      set { _AvcEnabled = value; }
    }

    /// <summary>
    /// Spc names three file types, unlike Avc, which names only one.
    /// </summary>
    [PD1364Compatible]
    [PD1460Compatible]
    [ActuatorFileMapping(new FileType[] { FileType.ActEstConfig,
                                          FileType.ActEloConfig,
                                          FileType.ActBamConfig })]
    [DataMember]
    public uint Spc
    {
      get { return _Spc; }
      set { _Spc = value; }
    }

    [PD1460Compatible]
    [DataMember]
    public SpcMode SpcMode
    {
      get { return _SpcMode; }
      set { _SpcMode = value; }
    }

    [PD1460Compatible]
    [DataMember]
    public uint FileCounter
    {
      get { return _FileCounter; }
      set { _FileCounter = value; }
    }

    [PD1460Compatible]
    [DataMember]
    public bool IsSpecialConfiguration
    {
      get { return _IsSpecialConfiguration; }
      set { _IsSpecialConfiguration = value; }
    }

    [PD1460Compatible]
    [DataMember]
    public string FirmwareVersion
    {
      get { return _FirmwareVersion; }
      set { _FirmwareVersion = value; }
    }

    [PD1460Compatible]
    [DataMember]
    public ActuatorLicenceInfo LicenceInfo
    {
      get { return _LicenceInfo; }
      set { _LicenceInfo = value; }
    }

    [PD1460Compatible]
    [DataMember]
    public Periphery? ConnectedPeriphery
    {
      get { return _ConnectedPeriphery; }
      set { _ConnectedPeriphery = value; }
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="ActuatorHeader"/> class.
    /// </summary>
    public ActuatorHeader()
    {
      // FileType defaults to ActBamConfig and FileStatus to Downloaded, so a header built here
      // reads as a downloaded BAM configuration until the caller sets other values.
      CryptoType = CryptoType.None;
      FileType = FileType.ActBamConfig;
      FileStatus = FileStatus.Downloaded;
      // The timestamp is taken when the object is constructed, so two headers built at different
      // moments differ here even if every other field matches.
      Modified = TimeStamp.Now;
      FileProtection = FileProtection.FileAccessReadWrite;
      // A new 8-byte salt is drawn for every instance. A header that is deserialized or copied
      // from a file must have its Salt overwritten to keep the file's value.
      var key = new byte[8];
      // The using block disposes the random number provider once the bytes have been filled.
      using (var rng = new RNGCryptoServiceProvider())
      {
        rng.GetBytes(key);
      }
      Salt = key;

      VirtualMaster = VirtualMaster.None;
      SpcMode = SpcMode.Disabled;
      // Zero is shown as "0 (Off)" by Append.
      FileCounter = 0;
    }

    /// <summary>
    /// Appends the header information to the passed string builder
    /// </summary>
    /// <param name="text">StringBuilder to append information to</param>
    /// <returns>The StringBuilder which is passed as argument</returns>
    public StringBuilder Append(StringBuilder text)
    {
      // Every label is padded to the same width before the colon, so the values line up in one
      // column. Keep that width when adding a line.
      InfoBuilder.AddInfoLine(text, "Name                  : " + Name);
      InfoBuilder.AddInfoLine(text, "Guid                  : " + (Guid != null ? Guid.Value.ToString() : "[None]"));
      // Prints the decimal value with group separators, then an eight-digit hex form. For example,
      // 305419896 prints as "305,419,896 (0x12345678)" under an en-US culture.
      InfoBuilder.AddInfoLine(text, "SerialNumber          : " + (SerialNumber != null ? SerialNumber.Value.ToString("N0") + string.Format(" (0x{0:X8})", SerialNumber.Value) : "[None]"));
      InfoBuilder.AddInfoLine(text, "CryptoType            : " + CryptoType);
      InfoBuilder.AddInfoLine(text, "Operator              : " + Operator);
      InfoBuilder.AddInfoLine(text, "FileType              : " + FileType);
      InfoBuilder.AddInfoLine(text, "FileVersion           : " + (FileVersion != null ? FileVersion.Value.ToString() : "[None]"));
      // Shows the represented date with weekday and time, plus the total seconds in parentheses.
      InfoBuilder.AddInfoLine(text, "Modified              : " + (Modified != null ? string.Format("{0:ddd, dd.MM.yyyy HH:mm:ss} ({1:N0} seconds)", Modified.Value.RepresentedDateTime, Modified.Value.TotalSeconds) : string.Empty));
      InfoBuilder.AddInfoLine(text, "FileProtection        : " + FileProtection);
      // A null and an empty KeyPlanName both print "[None]".
      InfoBuilder.AddInfoLine(text, "KeyPlanName           : " + (string.IsNullOrEmpty(KeyPlanName) ? "[None]" : KeyPlanName));
      InfoBuilder.AddInfoLine(text, "DeviceId              : " + "0x" + DeviceId.ToByteArrayLittleEndian().ToHexStringLittleEndian());
      InfoBuilder.AddInfoLine(text, "TargetVersion         : {0}", TargetVersion);
      InfoBuilder.AddInfoLine(text, "Salt                  : " + (Salt == null ? "[None]" : Salt.ToHexStringDebugBigEndian()));
      InfoBuilder.AddInfoLine(text, "ConfigurationHash     : " + ConfigurationHash);

      // The percentage is followed by the raw BatteryInfo bytes. Without a level, neither is
      // printed.
      if (BatteryLevel != null)
      {
        InfoBuilder.AddInfoLine(text, "BatteryLevel          : " + string.Format("{0}%", BatteryLevel) + string.Format(" ({0})", BatteryInfo.ToHexStringDebugBigEndian()));
      }
      else
      {
        InfoBuilder.AddInfoLine(text, "BatteryLevel          : [None]");
      }

      // The battery fields print "N/A" when missing, while most other fields print "[None]".
      InfoBuilder.AddInfoLine(text, "BatteryType           : " + (BatteryType == null ? "N/A" : BatteryType.ToString()));
      InfoBuilder.AddInfoLine(text, "BatteryQuantity       : " + (BatteryQuantity == null ? "N/A" : BatteryQuantity.ToString()));
      InfoBuilder.AddInfoLine(text, "FileStatus            : " + FileStatus);
      InfoBuilder.AddInfoLine(text, "Firmware Version      : " + (string.IsNullOrEmpty(FirmwareVersion) ? "[None]" : FirmwareVersion));
      InfoBuilder.AddInfoLine(text, "InfoData              : " + InfoData);
      InfoBuilder.AddInfoLine(text, "VirtualMaster         : " + VirtualMaster);
      InfoBuilder.AddInfoLine(text, "ProgrammingMasterUid  : " + (ProgrammingMasterUid == null ? "[None]" : ProgrammingMasterUid.DisplayValue));
      InfoBuilder.AddInfoLine(text, "ProgrammingMasterType : " + ProgrammingMasterType);
      InfoBuilder.AddInfoLine(text, "ProgrammingMasterName : " + (string.IsNullOrEmpty(ProgrammingMasterName) ? "[None]" : ProgrammingMasterName));
      // X06 sets a minimum width of six hex digits, so Avc 0x1A2B prints as "0x001A2B". Values
      // above 0xFFFFFF print more digits. Spc below uses a width of eight.
      InfoBuilder.AddInfoLine(text, "Avc                   : 0x{0:X06}", Avc);
      InfoBuilder.AddInfoLine(text, "AvcEnabled            : {0}", AvcEnabled);
      InfoBuilder.AddInfoLine(text, "Spc                   : 0x{0:X08}", Spc);
      InfoBuilder.AddInfoLine(text, "SpcMode               : {0}", SpcMode);
      InfoBuilder.AddInfoLine(text, "FileCounter           : {0}", FileCounter == 0 ? "0 (Off)" : FileCounter.ToString());
      InfoBuilder.AddInfoLine(text, "IsSpecialConfiguration: {0}", IsSpecialConfiguration);

      // LicenceInfo is checked for null first, because it is printed through its ToString call.
      if (LicenceInfo == null)
      {
        InfoBuilder.AddInfoLine(text, "LicenceInfo           : [None]");
      }
      else
      {
        InfoBuilder.AddInfoLine(text, "LicenceInfo           : {0}", LicenceInfo.ToString());
      }

      // Boxing a null Periphery? does not fail here, because the null case is caught first and
      // prints "N/A".
      InfoBuilder.AddInfoLine(text, "ConnectedPeriphery    : {0}", ConnectedPeriphery == null ? "N/A" : ConnectedPeriphery.ToString());

      // Returns the same builder it was given, so calls can be chained.
      return text;
    }
  }
}
