using Newtonsoft.Json;
using System;

namespace Symelor.Garlenor.FileHandler.Converter.Json.Domain
{
    /// <summary>
    /// The json header class.
    /// </summary>
    internal class JsonHeader
    {
        /// <summary>
        /// Gets or sets the name of the header.
        /// </summary>
        /// <value>
        /// The name of the header.
        /// </value>
        public string name { get; set; }

        /// <summary>
        /// Gets or sets the guid as string.
        /// </summary>
        /// <value>
        /// The guid.
        /// </value>
        public string guid { get; set; }

        /// <summary>
        /// Gets or sets the serial number.
        /// </summary>
        /// <value>
        /// The serial number.
        /// </value>
        public uint? serialNumber { get; set; }

        /// <summary>
        /// Gets or sets the crypto type as string.
        /// </summary>
        /// <value>
        /// The crypto type.
        /// </value>
        public string cryptoType { get; set; }

        /// <summary>
        /// Gets or sets the name of the operator.
        /// </summary>
        /// <value>
        /// The name of the operator.
        /// </value>
        public string operatorName { get; set; }

        /// <summary>
        /// Gets or sets the file type as string.
        /// </summary>
        /// <value>
        /// The file type.
        /// </value>
        public string fileType { get; set; }

        /// <summary>
        /// Gets or sets the modified timestamp.
        /// </summary>
        /// <value>
        /// The modified timestamp.
        /// </value>
        public DateTime? modified { get; set; }

        /// <summary>
        /// Gets or sets the file protection as string.
        /// </summary>
        /// <value>
        /// The file protection.
        /// </value>
        public string fileProtection { get; set; }

        /// <summary>
        /// Gets or sets the name of key plan.
        /// </summary>
        /// <value>
        /// The name of key plan.
        /// </value>
        public string keyPlanName { get; set; }

        /// <summary>
        /// Gets or sets the device identifier.
        /// </summary>
        /// <value>
        /// The device identifier.
        /// </value>
        public ushort deviceId { get; set; }

        /// <summary>
        /// Gets or sets the target version.
        /// </summary>
        /// <value>
        /// The target version.
        /// </value>
        public int targetVersion { get; set; }

        /// <summary>
        /// Gets or sets the salt.
        /// </summary>
        /// <value>
        /// The salt.
        /// </value>
        public string salt { get; set; }

        /// <summary>
        /// Gets or sets the configuration hash.
        /// </summary>
        /// <value>
        /// The configuration hash.
        /// </value>
        public int configurationHash { get; set; }

        /// <summary>
        /// Gets or sets the configurator battery information as string.
        /// </summary>
        /// <value>
        /// The configurator battery information.
        /// </value>
        public string batteryInfo { get; set; }

        /// <summary>
        /// Gets or sets the battery level.
        /// </summary>
        /// <value>
        /// The battery level.
        /// </value>
        public int? batteryLevel { get; set; }

        /// <summary>
        /// Gets or sets the type of the battery as string.
        /// </summary>
        /// <value>
        /// The type of the battery.
        /// </value>
        public string batteryType { get; set; }

        /// <summary>
        /// Gets or sets the battery quantity.
        /// </summary>
        /// <value>
        /// The battery quantity.
        /// </value>
        public byte? batteryQuantity { get; set; }

        /// <summary>
        /// Gets or sets the file status as string.
        /// </summary>
        /// <value>
        /// The file status.
        /// </value>
        public string fileStatus { get; set; }

        /// <summary>
        /// Gets or sets the firmware version as string.
        /// </summary>
        /// <value>
        /// The firmware version.
        /// </value>
        public string firmwareVersion { get; set; }

        /// <summary>
        /// Gets or sets the information data.
        /// </summary>
        /// <value>
        /// The information data.
        /// </value>
        public uint infoData { get; set; }

        /// <summary>
        /// Gets or sets the virtual master as string.
        /// </summary>
        /// <value>
        /// The virtual master.
        /// </value>
        public string virtualMaster { get; set; }

        /// <summary>
        /// Gets or sets the programming master UID as string.
        /// </summary>
        /// <value>
        /// The programming master UID.
        /// </value>
        public string programmingMasterUid { get; set; }

        /// <summary>
        /// Gets or sets the type of the programming master as string.
        /// </summary>
        /// <value>
        /// The type of the programming master.
        /// </value>
        public string programmingMasterType { get; set; }

        /// <summary>
        /// Gets or sets the name of the programming master.
        /// </summary>
        /// <value>
        /// The name of the programming master.
        /// </value>
        public string programmingMasterName { get; set; }

        /// <summary>
        /// Gets or sets the authentication value counter.
        /// </summary>
        /// <value>
        /// The authentication value counter.
        /// </value>
        public uint avc { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether authentication value counter is enabled.
        /// </summary>
        /// <value>
        ///   <c>true</c> if authentication value counter is enabled; otherwise, <c>false</c>.
        /// </value>
        public bool avcEnabled { get; set; }

        /// <summary>
        /// Gets or sets the programming session counter.
        /// </summary>
        /// <value>
        /// The programming session counter.
        /// </value>
        public uint spc { get; set; }

        /// <summary>
        /// Gets or sets the programming session counter mode as string.
        /// </summary>
        /// <value>
        /// The programming session counter mode.
        /// </value>
        public string spcMode { get; set; }

        /// <summary>
        /// Gets or sets the file counter.
        /// </summary>
        /// <value>
        /// The file counter.
        /// </value>
        public uint fileCounter { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the configuration is special configuration.
        /// </summary>
        /// <value>
        ///   <c>true</c> if the configuration is special configuration; otherwise, <c>false</c>.
        /// </value>
        public bool isSpecialConfiguration { get; set; }

        /// <summary>
        /// Gets or sets the information for licence differentiation and function enabling.
        /// </summary>
        /// <value>
        /// The TypeInfo.
        /// </value>
        public JsonLicenceInfo licenceInfo { get; set; }

        /// <summary>
        /// Kept as raw text; no conversion for it is shown.
        /// </summary>
        public string connectedPeriphery { get; set; }
    }

    /// <summary>
    /// holds the RawTypeInfo of the HeaderData
    /// </summary>
    internal class JsonLicenceInfo
    {
        /// <summary>
        /// Gets or sets the version of the TypeInfo.
        /// </summary>
        /// <value>
        /// The version.
        /// </value>
        public byte version { get; set; }

        /// <summary>
        /// Gets or sets the system level.
        /// </summary>
        /// <value>
        /// The system level.
        /// </value>
        public string systemLevel { get; set; }

        /// <summary>
        /// Gets or sets the function flags.
        /// </summary>
        /// <value>
        /// The function flags.
        /// </value>
        public string functionFlags { get; set; }
    }
}
