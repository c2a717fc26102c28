namespace Symelor.Garlenor.DTO.MediaApplications.Configurations;

using System.Collections.Generic;
using System.Xml.Serialization;

/// <summary>
/// Class defines layout of a key parameter
/// </summary>
[System.Serializable]
public class Key
{
    /// <summary>
    /// Always 0 to 0xF, set through the KeyNumber setter.
    /// </summary>
    private byte keyNumber;

    /// <summary>
    /// Gets or sets the key number.
    /// </summary>
    /// <value>The key number.</value>
    [XmlAttribute("KeyNumber")]
    public byte KeyNumber
    {
        get { return this.keyNumber; }
        set
        {
            // normalize key - otherwise the serialization to Siteconfig xml might fail
            if (value > 0xF)
            {
                // Any number above 0xF is stored as 0xE, not clipped to 0xF, so 0x10 and 0xFF both
                // become key 0xE. AddKey matches on this stored value.
                this.keyNumber = 0xE;
            }
            else
            {
                this.keyNumber = value;
            }
        }
    }

    /// <summary>
    /// Gets or sets the aes key.
    /// </summary>
    /// <value>The aes key.</value>
    [XmlIgnore]
    public List<byte> AesKey { get; set; }

    /// <summary>
    /// Gets or sets the AesKey, represented as an byte-length string.
    /// </summary>
    [XmlElement(ElementName = "AesKey")]
    public string AesKeyString
    {
        get
        {
            // Throws while AesKey is null, e.g. when the aesKey passed to the constructor was
            // null.
            return System.BitConverter.ToString(this.AesKey.ToArray()).Replace("-", "");
        }
        set
        {
            // Shares the same hex rules as PICCKey: an odd length gets a leading zero.
            this.AesKey = new List<byte>(ThirdPartyKeyManagement.StringToByteArray(value));
        }
    }

    /// <summary>
    /// Gets or sets the AES key fingerprint.
    /// </summary>
    /// <value>The AES key fingerprint.</value>
    [XmlIgnore]
    public List<byte> Fingerprint { get; set; }

    /// <summary>
    /// Initializes a new instance of the <see cref="Key"/> class.
    /// </summary>
    public Key()
    {
        // Parameterless form used by XML reading; AesKeyString replaces this list when the element
        // is present.
        this.AesKey = new List<byte>();
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="Key"/> class.
    /// </summary>
    /// <param name="keyNumber">The key number.</param>
    /// <param name="aesKey">The AES key.</param>
    public Key(byte keyNumber, List<byte> aesKey)
    {
        this.KeyNumber = keyNumber;
        // Takes a copy, so the caller's list stays separate; a null aesKey throws here.
        this.AesKey = new List<byte>(aesKey);
    }
}
