/*
 * Holds the status and device facts reported when a transfer with an actuator starts, as a data
 * contract, and writes part of them out as text. Every property wraps a private field and carries
 * no logic of its own. The constructor sets only Status and Message, so every nullable field
 * starts as null and Transferred holds its default value. Append writes a fixed subset of the
 * fields through InfoBuilder. Uid, BatteryLevel, Version, the two timestamps and the media counts
 * are kept but never printed.
 */
using System;
using System.Text;
using System.Runtime.Serialization;
using Symelor.Garlenor.Common.Misc;
using Symelor.Shared.Common.Timing;
using Symelor.Garlenor.DTO.Utility;
using Symelor.Shared.Common.Extensions;

namespace Symelor.Garlenor.DTO.Actuator
{
  /// <summary>
  /// Actuator information which shall be provided on start of transfer.
  /// </summary>
  [Serializable]
  [PD1364Compatible]
  [PD1460Compatible]
  [DataContract]
  public class ActuatorTransferInfo : IStringBuilderAppendable
  {
    private TransferStatus _Status;
    private TransferStatusMessage _Message;
    private string _MessageInfo;
    private TimeStamp _Transferred;
    private UID _Uid;
    private uint? _SerialNumber;
    /// <summary>
    /// Here the battery level is a ushort?, while ActuatorHeader keeps it as an int?. Converting
    /// between the two needs a check for negative values.
    /// </summary>
    private ushort? _BatteryLevel;
    private ushort? _DeviceId;
    private byte? _Version;
    private string _FirmwareVersion;
    private TimeStamp? _LastProgrammerLogin;
    private TimeStamp? _ClockLastlyAdjusted;
    private ushort? _NumberOfUserMedia;
    private ushort? _UserMediaCapacity;
    private ushort? _NumberOfMasterMedia;
    private ushort? _MasterMediaCapacity;
    private ushort? _SupportedFeatures;
    private ActuatorLicenceInfo _LicenceInfo;

    [PD1364Compatible]
    [PD1460Compatible]
    [DataMember]
    public TransferStatus Status
    {
      get { return _Status; }
      set { _Status = value; }
    }

    [PD1364Compatible]
    [PD1460Compatible]
    [DataMember]
    public TransferStatusMessage Message
    {
      get { return _Message; }
      set { _Message = value; }
    }

    [PD1364Compatible]
    [PD1460Compatible]
    [DataMember]
    public string MessageInfo
    {
      get { return _MessageInfo; }
      set { _MessageInfo = value; }
    }

    [PD1364Compatible]
    [PD1460Compatible]
    [DataMember]
    public TimeStamp Transferred
    {
      get { return _Transferred; }
      set { _Transferred = value; }
    }

    [PD1364Compatible]
    [DataMember]
    public UID Uid
    {
      get { return _Uid; }
      set { _Uid = value; }
    }

    [PD1364Compatible]
    [PD1460Compatible]
    [DataMember]
    public uint? SerialNumber
    {
      get { return _SerialNumber; }
      set { _SerialNumber = value; }
    }

    [PD1364Compatible]
    [DataMember]
    public ushort? BatteryLevel
    {
      get { return _BatteryLevel; }
      set { _BatteryLevel = value; }
    }

    [PD1364Compatible]
    [PD1460Compatible]
    [DataMember]
    public ushort? DeviceId
    {
      get { return _DeviceId; }
      set { _DeviceId = value; }
    }

    [PD1364Compatible]
    [DataMember]
    public byte? Version
    {
      get { return _Version; }
      set { _Version = value; }
    }

    [PD1364Compatible]
    [PD1460Compatible]
    [DataMember]
    public string FirmwareVersion
    {
      get { return _FirmwareVersion; }
      set { _FirmwareVersion = value; }
    }

    [PD1364Compatible]
    [DataMember]
    public TimeStamp? LastProgrammerLogin
    {
      get { return _LastProgrammerLogin; }
      set { _LastProgrammerLogin = value; }
    }

    [PD1364Compatible]
    [DataMember]
    public TimeStamp? ClockLastlyAdjusted
    {
      get { return _ClockLastlyAdjusted; }
      set { _ClockLastlyAdjusted = value; }
    }

    [PD1364Compatible]
    [DataMember]
    public ushort? NumberOfUserMedia
    {
      get { return _NumberOfUserMedia; }
      set { _NumberOfUserMedia = value; }
    }

    [PD1364Compatible]
    [DataMember]
    public ushort? UserMediaCapacity
    {
      get { return _UserMediaCapacity; }
      set { _UserMediaCapacity = value; }
    }

    [PD1364Compatible]
    [DataMember]
    public ushort? NumberOfMasterMedia
    {
      get { return _NumberOfMasterMedia; }
      set { _NumberOfMasterMedia = value; }
    }

    [PD1364Compatible]
    [DataMember]
    public ushort? MasterMediaCapacity
    {
      get { return _MasterMediaCapacity; }
      set { _MasterMediaCapacity = value; }
    }

    [PD1364Compatible]
    [DataMember]
    public ushort? SupportedFeatures
    {
      get { return _SupportedFeatures; }
      set { _SupportedFeatures = value; }
    }

    [PD1460Compatible]
    [DataMember]
    public ActuatorLicenceInfo LicenceInfo
    {
      get { return _LicenceInfo; }
      set { _LicenceInfo = value; }
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="ActuatorTransferInfo"/> class.
    /// </summary>
    public ActuatorTransferInfo()
    {
      // A new instance starts as New with no message. Nothing here changes Status later, so
      // callers must move it forward themselves.
      Status = TransferStatus.New;
      Message = TransferStatusMessage.None;
    }

    /// <summary>
    /// Appends the transfer info to the passed string builder
    /// </summary>
    /// <param name="text">StringBuilder to append information to</param>
    /// <returns>The StringBuilder which is passed as argument</returns>
    public StringBuilder Append(StringBuilder text)
    {
      // These labels are padded to a shorter width than the header report's labels, so the two
      // reports do not share one value column.
      InfoBuilder.AddInfoLine(text, "Transferred    : {0}", Transferred);
      InfoBuilder.AddInfoLine(text, "Status         : {0}", Status);
      InfoBuilder.AddInfoLine(text, "Message        : {0}", Message);
      InfoBuilder.AddInfoLine(text, "MessageInfo    : {0}", MessageInfo);
      // SerialNumber is passed as it is, so a null value adds no "[None]" placeholder and no hex
      // form, unlike in ActuatorHeader.
      InfoBuilder.AddInfoLine(text, "SerialNumber   : {0}", SerialNumber);
      // HasValue is checked before .Value is read, which avoids an InvalidOperationException when
      // DeviceId is null. The non-null path uses the same little-endian hex rendering as
      // ActuatorHeader.
      InfoBuilder.AddInfoLine(text, "DeviceId       : {0}",
        DeviceId.HasValue ? "0x" + DeviceId.Value.ToByteArrayLittleEndian().ToHexStringLittleEndian() : "[None]");

      InfoBuilder.AddInfoLine(text, "FirmwareVersion: {0}", FirmwareVersion);

      // A null LicenceInfo prints "[None]" instead of calling ToString on null.
      if (LicenceInfo == null)
      {
        InfoBuilder.AddInfoLine(text, "LicenceInfo    : [None]");
      }
      else
      {
        InfoBuilder.AddInfoLine(text, "LicenceInfo    : {0}", LicenceInfo.ToString());
      }

      // Returns the builder it received, so the caller can chain further appends onto it.
      return text;
    }
  }
}
