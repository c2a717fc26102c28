namespace Symelor.Garlenor.DTO.MediaApplications.Configurations;

using System;
using Symelor.Shared.Common.Timing;
using Symelor.Garlenor.DTO.Configurations;
using System.Collections.Generic;
using System.Text;
using System.Xml.Serialization;

/// <summary>
/// Contains key management data, which can be included in site configuration (SrqConfig)
/// </summary>
[Serializable]
public class ThirdPartyKeyManagement
{
    #region Attributes
    /// <summary>
    /// Version that is used to identify pre 1.0. Previous versions did not have a schema version.
    /// </summary>
    /// <remarks>should always be defined </remarks>
    public const ushort ThirdPartyConfigurationSchemaVersion = 1;

    /// <summary>
    /// Built lazily on first read of DefaultThirdPartyKeyManagement and then shared by every
    /// caller, so changes made through the returned instance are seen by all later readers. No
    /// locking, so two threads reading it first at the same time may each build one.
    /// </summary>
    private static ThirdPartyKeyManagement _DefaultThirdPartyKeyManagement = null;

    /// <summary>
    /// Default key to remain PICC-Level authority in AES-enabled unwritten cards
    /// </summary>
    public static readonly List<byte> OSSDefaultPICCKey = new List<byte>
            {
                (byte)0x00, (byte)0x00, (byte)0x00, (byte)0x00, (byte)0x00, (byte)0x00, (byte)0x00, (byte)0x00,
                (byte)0x00, (byte)0x00, (byte)0x00, (byte)0x00, (byte)0x00, (byte)0x00, (byte)0x00, (byte)0x00
            };

    /// <summary>
    /// Default key to remain Application-Level authority in AES-enabled unwritten cards
    /// </summary>
    public static readonly List<byte> OSSDefaultAppMasterKey = new List<byte>
            {
                (byte)0x00, (byte)0x00, (byte)0x00, (byte)0x00, (byte)0x00, (byte)0x00, (byte)0x00, (byte)0x00,
                (byte)0x00, (byte)0x00, (byte)0x00, (byte)0x00, (byte)0x00, (byte)0x00, (byte)0x00, (byte)0x00
            };

    /// <summary>
    /// Stored as key number 1 of the default application by DefaultThirdPartyKeyManagement.
    /// </summary>
    public static readonly List<byte> OSSDefaultKey1 = new List<byte>
            {
                (byte)0x00, (byte)0x00, (byte)0x00, (byte)0x00, (byte)0x00, (byte)0x00, (byte)0x00, (byte)0x00,
                (byte)0x00, (byte)0x00, (byte)0x00, (byte)0x00, (byte)0x00, (byte)0x00, (byte)0x00, (byte)0x00
            };

    /// <summary>
    /// Default Key - all zeroes
    /// </summary>
    public static readonly List<byte> DefaultKey = new List<byte>
            {
                (byte)0x00, (byte)0x00, (byte)0x00, (byte)0x00, (byte)0x00, (byte)0x00, (byte)0x00, (byte)0x00,
                (byte)0x00, (byte)0x00, (byte)0x00, (byte)0x00, (byte)0x00, (byte)0x00, (byte)0x00, (byte)0x00
            };

    /// <summary>
    /// Default OSS application Id
    /// </summary>
    public const int OSSDefaultApplicationID = 0xF75000;

    /// <summary>
    /// Backing list for Applications; Reset swaps in a new list instead of clearing this one, so a
    /// list taken earlier from Applications keeps its old content.
    /// </summary>
    private List<DesFireApplication> _Applications;
    #endregion

    #region Configuration Properties
    /// <summary>
    /// Gets or sets the name of the "read key" profile. This is the unique descriptive name of the profile.
    /// </summary>
    /// <value>The name.</value>
    public string Name { get; set; }

    /// <summary>
    /// Gets or sets the schema version of the ThirdParty file
    /// If unavailable during deserialization, assume site configuration is prior to schema versioning
    /// </summary>
    public ushort SiteSchemaVersion { get; set; }

    /// <summary>
    /// Gets or sets the modified date
    /// </summary>
    public TimeStamp Modified { get; set; }

    /// <summary>
    /// Gets or sets the default MasterKey in AES encryption that
    /// authenticates the PICC-level on a DesFire card
    /// </summary>
    [XmlIgnore]
    public List<byte> PICCMasterKey { get; set; }

    /// <summary>
    /// XML form of PICCMasterKey as uppercase hex with no separators, e.g. bytes 0x0A,0xFF give
    /// "0AFF". Reading this throws while PICCMasterKey is null, which the constructor taking a key
    /// allows.
    /// </summary>
    [XmlElement(ElementName = "PICCMasterKey")]
    public string PICCKey
    {
        // BitConverter gives "0A-FF"; removing the dashes yields the compact form that
        // StringToByteArray reads back.
        get { return BitConverter.ToString(PICCMasterKey.ToArray()).Replace("-", ""); }
        // Replaces the list instead of filling it, so a list shared with another owner is left as
        // it was.
        set { this.PICCMasterKey = new List<byte>(StringToByteArray(value)); }
    }

    /// <summary>
    /// Gets or sets the PICC master key encryption type
    /// </summary>
    public DesfireAppEncryption PICCMasterKeyEncryption { get; set; }

    /// <summary>
    /// Gets or sets a list of Application objects
    /// </summary>
    public List<DesFireApplication> Applications
    {
        get { return _Applications; }
        set { _Applications = value; }
    }
    #endregion

    #region Constructor
    /// <summary>
    /// Gets the OSS default third party key management.
    /// </summary>
    public static ThirdPartyKeyManagement DefaultThirdPartyKeyManagement
    {
        get
        {
            // The instance is built in full before it is returned, so callers only see it complete
            // once setup has run.
            if (_DefaultThirdPartyKeyManagement == null)
            {
                // The constructor already sets SiteSchemaVersion to the same constant, so the next
                // line repeats it.
                _DefaultThirdPartyKeyManagement = new ThirdPartyKeyManagement();
                _DefaultThirdPartyKeyManagement.SiteSchemaVersion = ThirdPartyKeyManagement.ThirdPartyConfigurationSchemaVersion;

                // Key 0: Master key; Key 1: Access Key 1
                _DefaultThirdPartyKeyManagement.AddKey(OSSDefaultApplicationID, 0, ThirdPartyKeyManagement.OSSDefaultAppMasterKey);
                // AddKey creates the application on the first call, so Applications[0] below
                // exists only because these calls run first on an empty list.
                _DefaultThirdPartyKeyManagement.AddKey(OSSDefaultApplicationID, 1, ThirdPartyKeyManagement.OSSDefaultKey1);   
                // Assume all AES authentication keys initialized by HID SAM have been initialized with Default AES Application Master Key
                _DefaultThirdPartyKeyManagement.PICCMasterKey = new List<byte>(OSSDefaultPICCKey);

                // Applications[0] is the OSS default application, the only one added on the empty
                // instance above.
                _DefaultThirdPartyKeyManagement.PICCMasterKeyEncryption = DesfireAppEncryption.AesEncryption;
                _DefaultThirdPartyKeyManagement.Applications[0].AllowISOFileIDsInApp = false;
                _DefaultThirdPartyKeyManagement.Applications[0].AllowMasterKeyChange = true;
                _DefaultThirdPartyKeyManagement.Applications[0].AppEncryption = DesfireAppEncryption.AesEncryption;
                _DefaultThirdPartyKeyManagement.Applications[0].ConfigurationChangeable = true;
                _DefaultThirdPartyKeyManagement.Applications[0].FreeCreateDelete = true; // For OSS Compatibility Testing, set to True due to HID Evo Non Programmed cards
                _DefaultThirdPartyKeyManagement.Applications[0].FreeDirectoryListAccess = true; // For OSS Compatibility Testing, set to True due to HID Evo Non Programmed cards
                // Matches the two keys, numbers 0 and 1, added above.
                _DefaultThirdPartyKeyManagement.Applications[0].NoOfKeys = 2; // For OSS Compatibility Testing
                _DefaultThirdPartyKeyManagement.Applications[0].KeyAccessRights = 0; // For OSS Compatibility Testing.
            }
            // Later reads skip setup and return the same object.
            return _DefaultThirdPartyKeyManagement;
        }
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="ThirdPartyKeyManagement"/> class.
    /// </summary>
    public ThirdPartyKeyManagement()
    {
        // Starts with no applications and an empty PICC key, so the hex getter returns "" instead
        // of throwing.
        this._Applications = new List<DesFireApplication>();
        this.Modified = TimeStamp.Now;
        // New instances always claim the current schema version; XML that carries
        // SiteSchemaVersion overwrites it while being read.
        this.SiteSchemaVersion = ThirdPartyConfigurationSchemaVersion;

        this.PICCMasterKey = new List<byte>();

    }

    /// <summary>
    /// Initializes a new instance of the <see cref="ThirdPartyKeyManagement"/> class.
    /// </summary>
    /// <param name="piccMasterKey"> The AES PICC master key.</param>
    public ThirdPartyKeyManagement(List<byte> piccMasterKey)
    {
        this._Applications = new List<DesFireApplication>();
        this.Modified = TimeStamp.Now;
        this.SiteSchemaVersion = ThirdPartyConfigurationSchemaVersion;

        // Keeps the caller's list itself, not a copy, so later edits to that list show up here.
        // Null is accepted.
        this.PICCMasterKey = piccMasterKey;

    }

    #endregion
    #region Internal Support Functions
    /// <summary>
    /// For key input << v3.0 compatibility 
    /// </summary>
    /// <param name="input">Hex string (0xAABBCC)</param>
    /// <returns>byte array, MSB first</returns>
    internal static byte[] StringToByteArray(string input)
    {
        // An odd length gets a leading zero, so "ABC" reads as 0x0A,0xBC. A "0x" prefix is not
        // stripped and fails in Convert.ToByte; null throws on Length; "" gives an empty array.
        if (input.Length % 2 != 0)
            input = "0" + input;

        // Two hex digits per byte, first byte from the leftmost pair.
        byte[] ret = new byte[input.Length / 2];

        for (int i = 0; i < input.Length; i += 2)
            ret[i / 2] = Convert.ToByte(input.Substring(i, 2), 16);

        return ret;
    }
    #endregion
    #region Public Methods

    /// <summary> 
    /// Adds AES key to application.
    /// </summary>
    /// <param name="applicationID"> ISO ID of Application in which the new key is to be added. Doubled
    /// ISO codes are also configured with the corresponding singular ISO code </param>
    /// <param name="keyNumber"> New key number. Useful for when retrieving keys, or tracking them </param>
    /// <param name="key"> New key. Array length is not strictly validated yet. </param>
    public void AddKey(uint applicationID, byte keyNumber, List<byte> key)
    {
        // Applications are matched by ApplicationID; if IDs repeat, only the first match is used.
        if (_Applications.Exists(x => x.ApplicationID == applicationID))
        {
            int applicationIndex = _Applications.FindIndex(x => x.ApplicationID == applicationID);
            // Key numbers are unique within one application: a repeated number replaces the stored
            // key instead of adding another entry.
            if (!_Applications[applicationIndex].Keys.Exists(x => x.KeyNumber == keyNumber))
            {
                // Key copies the caller's list, so later edits to that list do not reach the
                // stored key.
                _Applications[applicationIndex].Keys.Add(new Key(keyNumber, key));
            }
            else
            {
                // The replace path stores the caller's list itself, not a copy as the add path
                // does.
                _Applications[applicationIndex].Keys[_Applications[applicationIndex].Keys.FindIndex(x => x.KeyNumber == keyNumber)].AesKey = key;
            }

        }
        else
        {
            // A missing application is created with AES encryption and the other settings left at
            // their defaults.
            _Applications.Add(new DesFireApplication(DesfireAppEncryption.AesEncryption, applicationID));
            _Applications[_Applications.FindIndex(x => x.ApplicationID == applicationID)].Keys.Add(new Key(keyNumber, key));
        }
    }

    /// <summary> 
    /// Gets AES key from application.
    /// </summary>
    /// <param name="applicationID"> ISO ID of Application in which the new key is to be added. Doubled
    /// ISO codes are also configured with the corresponding singular ISO code </param>
    /// <param name="keyNumber"> Key number. Useful for when retrieving keys, or tracking them </param>
    /// <returns> Key array. </returns>
    public List<byte> GetKey(uint applicationID, byte keyNumber)
    {
        // Returns null both when the application is missing and when the key number is missing.
        if (_Applications.Exists(x => x.ApplicationID == applicationID))
        {
            int applicationIndex = _Applications.FindIndex(x => x.ApplicationID == applicationID);
            if (_Applications[applicationIndex].Keys.Exists(x => x.KeyNumber == keyNumber))
            {
                // Returns the stored list, not a copy, so the caller can change the key in place.
                return _Applications[applicationIndex].Keys[_Applications[applicationIndex].Keys.FindIndex(x => x.KeyNumber == keyNumber)].AesKey;
            }
            else
            {
                return null;
            }
        }
        else
        {
            return null;
        }

    }

    /// <summary> 
    /// Clear out all application keys
    /// </summary>
    public void Reset()
    {
        // Also drops every application setting, not only the keys.
        _Applications = new List<DesFireApplication>();
    }

    /// <summary> 
    /// Print status
    /// </summary>
    /// <returns> string containing status </returns>
    public override string ToString()
    {
        // Only the schema version is printed; keys and applications are left out.
        StringBuilder sb = new StringBuilder();
        sb.AppendLine("-----------------------------------");
        sb.AppendLine("- Key CONFIGURATION -");
        sb.AppendLine("-----------------------------------");
        sb.Append("Schemaversion: ");
        sb.AppendLine(this.SiteSchemaVersion.ToString());
        sb.AppendLine();
        return sb.ToString();
    }
    #endregion
}
