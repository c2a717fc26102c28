namespace Symelor.Garlenor.DTO.MediaApplications.Configurations;

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Serialization;
using Symelor.Garlenor.DTO.Configurations;

/// <summary>
/// Class defines layout of an Application configuration (Non-file data)
/// </summary>
[Serializable]
public class DesFireApplication
{
    #region DesFire Application Attributes
    /// <summary>
    /// Set to AES for applications created by AddKey.
    /// </summary>
    public DesfireAppEncryption AppEncryption { get; set; }

    /// <summary>
    /// Gets or sets the application ID.
    /// </summary>
    /// <value>The application ID.</value>
    [XmlIgnore]
    public uint ApplicationID { get; set; }

    /// <summary>
    /// Gets or sets the ApplicationID, represented as an uppercase string
    /// </summary>
    [XmlAttribute("ApplicationID")]
    public string ApplicationIDString
    {
        // Uppercase hex with no leading zeros, e.g. 0xF75000 gives "F75000".
        get { return this.ApplicationID.ToString("X"); }
        // Reads hex with no "0x" prefix; empty text or a value above 0xFFFFFFFF throws during XML
        // reading.
        set { this.ApplicationID = UInt32.Parse(value, NumberStyles.HexNumber); }
    }

    /// <summary>
    /// 1-14
    /// </summary>
    public byte NoOfKeys { get; set; }

    /// <summary>
    /// e.g. list of keys that can got unlocked by the key of number 0...
    /// This item is calculated from the key unlock bit map.
    /// </summary>
    public byte KeyAccessRights { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether [configuration changeable]-file attributes can be updated.
    /// </summary>
    public bool ConfigurationChangeable { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether adding or deleting files is free of authentication.
    /// </summary>
    /// <value>
    ///   <c>true</c> if [free create delete]; otherwise, <c>false</c>.
    /// </value>
    public bool FreeCreateDelete { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether [free directory list access].
    /// </summary>
    /// <value>
    ///   <c>true</c> if [free directory list access]; otherwise, <c>false</c>.
    /// </value>
    public bool FreeDirectoryListAccess { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether [allow master key change].
    /// </summary>
    /// <value>
    /// 	<c>true</c> if [allow master key change]; otherwise, <c>false</c>.
    /// </value>
    public bool AllowMasterKeyChange { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether [allow ISO file ids in application].
    /// </summary>
    public bool AllowISOFileIDsInApp { get; set; }

    /// <summary>
    /// Gets or sets the keys available in the application
    /// </summary>
    public List<Key> Keys { get; set; }

    #endregion

    /// <summary>
    /// Initializes a new instance of the <see cref="DesFireApplication"/> class.
    /// </summary>
    public DesFireApplication()
    {
        // Keys is never null after either constructor, so AddKey can append to it directly.
        this.Keys = new List<Key>();
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="DesFireApplication"/> class.
    /// </summary>
    /// <param name="encryption">The encryption.</param>
    /// <param name="applicationID">The application ID.</param>
    public DesFireApplication(DesfireAppEncryption encryption, uint applicationID)
    {
        this.AppEncryption = encryption;
        this.ApplicationID = applicationID;
        this.Keys = new List<Key>();
    }


}
