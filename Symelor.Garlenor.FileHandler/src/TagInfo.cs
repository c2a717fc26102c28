/*
 * Holds three fixed lookup tables for the tag-length-value file formats, one for actuator files
 * and two for card configurations, each built once in a static field from a flat list of Tag
 * entries that spell out the full path of every tag. The private constructor files every entry
 * twice, under its identifier and under the text of its path, so a reader can go from the numbers
 * found in a file to the matching Tag (GetTag) and a writer from a name to its Tag or value (the
 * indexer, GetTagValue). GetTagInfo picks the table from the DTO type of the file. Nothing in the
 * class changes a table after it is built.
 */
using System.Collections.Generic;
using Symelor.Garlenor.DTO.MediaApplications.Configurations;

namespace Symelor.Garlenor.FileHandler
{
    /// <summary>
    /// The tag table (TLV lookup table) of one file kind: which tag path holds data and which holds
    /// sub-blocks, and the identifier of each tag. Tag values only need to be unique under the same
    /// parent; identifiers are unique per table.
    /// Values that the older key file format (Kabafile Definitions) names the same way are taken
    /// from there (HEADER 0x1001, FOOTER 0xEEDD, ...); the others are numbered per parent, the high
    /// byte of a child being the low byte of its top-level parent.
    /// </summary>
    internal class TagInfo
    {
        /// <summary>
        /// Top-level tag of all three tables; its children are numbered 0x01xx, the high byte 0x01
        /// being the low byte of 0x1001, e.g. FILE_TYPE 0x0104 with the full path 0x1001 then
        /// 0x0104.
        /// </summary>
        private const ushort HEADER = 0x1001;
        /// <summary>
        /// Same value as SITE and SEGMENT below; no clash arises, since each constant is used in
        /// one table only and a path is always looked up in a single table.
        /// </summary>
        private const ushort ACT_GENERAL = 0x1002;
        private const ushort ACT_USER = 0x1004;
        private const ushort ACT_BLACKLIST = 0x1008;
        private const ushort ACT_CARD_LINK = 0x1009;
        /// <summary>
        /// Its children keep the numbering rule through the low byte: 0x010A gives TRACEBACK
        /// children 0x0A03 and 0x0A04.
        /// </summary>
        private const ushort ACT_TRACEBACK = 0x010A;
        /// <summary>
        /// Worked numbering: low byte 0x0B, so the cabinet lock fields are 0x0B05, 0x0B07 and
        /// 0x0B08, and the full path of CABINETLOCK_NUMBER is 0x100B then 0x0B05.
        /// </summary>
        private const ushort ACT_CABINETLOCK = 0x100B;
        private const ushort ACT_MAINTENANCE_USER = 0x100C;
        /// <summary>
        /// As with ACT_TRACEBACK, the low byte 0x0D gives the children 0x0D01 to 0x0D07.
        /// </summary>
        private const ushort ACT_MISC = 0x010D;
        private const ushort ACT_RF_CONFIG = 0x100E;
        private const ushort ACT_BATTERY = 0x100F;
        /// <summary>
        /// Its children run from 0x1001 to 0x100C, so the first one has the same number as HEADER;
        /// the table keys on the full path (0x1010, 0x1001), which differs from the top-level path
        /// (0x1001).
        /// </summary>
        private const ushort ACT_APPLE_WALLET_ACCESS = 0x1010;
        private const ushort ACT_BLUETOOTH = 0x1011;
        private const ushort ACT_CARD_LINK_UPDATE_COMPLETE = 0x1012;
        private const ushort ACT_MACROS = 0x1013;
        private const ushort ACT_AOC = 0x1014;
        /// <summary>
        /// Low byte 0x20, so its only child FEEDBACK_DATA is 0x2001.
        /// </summary>
        private const ushort ACT_CARD_LINK_UPDATE_FEEDBACK = 0x1020;
        /// <summary>
        /// Closing block of the actuator table; the low byte 0xDD gives its children 0xDD01 and
        /// 0xDD02.
        /// </summary>
        private const ushort FOOTER = 0xEEDD;

        /// <summary>
        /// Top-level block of the first card configuration table. Its own fields are 0x02xx, and
        /// the blocks below sit one level deeper inside it, their fields numbered from the low byte
        /// of that block, e.g. 0x0210 gives 0x1001 to 0x100C.
        /// </summary>
        private const ushort SITE = 0x1002;
        private const ushort DESFIRE_DATA_FILE = 0x0210;
        private const ushort DESFIRE_RECORD_FILE = 0x0211;
        private const ushort DESFIRE_FOREIGN_APPLICATION = 0x0212;
        /// <summary>
        /// Low byte 0x20, so its fields are 0x2001 to 0x200C, and those of the block 0x0221 are
        /// 0x2101 to 0x210C.
        /// </summary>
        private const ushort CLASSIC_DATA_FILE = 0x0220;
        private const ushort CLASSIC_FOREIGN_APPLICATION = 0x0221;
        /// <summary>
        /// Entered under the identifier BADGE_CONFIGURATION, which the third table also uses for
        /// its own top-level block 0x1003; identifiers only have to be unique inside one table. Its
        /// fields are 0x3001 to 0x3003.
        /// </summary>
        private const ushort SITE_BADGE_CONFIGURATION = 0x0230;

        /// <summary>
        /// Top-level block of the third table, again 0x1002; its fields are 0x02xx, and some of its
        /// sub-blocks (0x0270 to 0x0277) are written as literals in the table instead of constants.
        /// </summary>
        private const ushort SEGMENT = 0x1002;
        /// <summary>
        /// Top-level in the third table; low byte 0x03, so BADGE_CONFIGURATION_NAME is 0x0301.
        /// </summary>
        private const ushort BADGE_CONFIGURATION = 0x1003;
        /// <summary>
        /// Sub-block inside SEGMENT; low byte 0x60 gives its fields 0x6001 to 0x6003.
        /// </summary>
        private const ushort SUB_DIVIDED_SEGMENT = 0x0260;
        /// <summary>
        /// Sub-block inside BADGE_CONFIGURATION; its fields 0x0201 and 0x0202 repeat the numbers of
        /// SEGMENT_FUNCTION and SEGMENT_ID, and are told apart only by their parent path.
        /// </summary>
        private const ushort BADGE_CONFIGURATION_REFERENCE = 0x0302;

        /// <summary>
        /// Built during type initialization. A repeated identifier or path in this list makes the
        /// constructor throw, so the TagInfo type fails to initialize and every later use of it
        /// throws TypeInitializationException. In all three lists each parent comes before its
        /// children, and the entries given false are exactly those that have children listed; the
        /// key plan header and the traceback file share this one table.
        /// </summary>
        private static readonly TagInfo _InstanceActuator = new TagInfo(
            // Header (also the key plan file header)
            new Tag("HEADER", false, HEADER),
            new Tag("CRYPTO_TYPE", true, HEADER, 0x0102),
            new Tag("FILE_TYPE", true, HEADER, 0x0104),
            new Tag("MODIFIED", true, HEADER, 0x0105),
            new Tag("FILE_VERSION", true, HEADER, 0x0107),
            new Tag("FILE_STATUS", true, HEADER, 0x0108),
            new Tag("ACTUATOR_NAME", true, HEADER, 0x0111),
            new Tag("KEYPLAN", true, HEADER, 0x0112),
            new Tag("DEVICE_ID", true, HEADER, 0x0121),
            new Tag("ACTUATOR_SERIAL_NB", true, HEADER, 0x0122),
            new Tag("ACTUATOR_GUID", true, HEADER, 0x0123),
            new Tag("SALT", true, HEADER, 0x0130),
            new Tag("PROGRAMMING_MASTER_UID", true, HEADER, 0x0133),
            new Tag("PROGRAMMING_MASTER_TYPE", true, HEADER, 0x0134),
            new Tag("PROGRAMMING_MASTER_NAME", true, HEADER, 0x0135),
            new Tag("CONFIGURATION_HASH", true, HEADER, 0x0150),
            new Tag("BATTERY_LEVEL", true, HEADER, 0x0160),
            new Tag("BATTERY_TYPE", true, HEADER, 0x0161),
            new Tag("BATTERY_QUANTITY", true, HEADER, 0x0162),
            new Tag("INFO_DATA", true, HEADER, 0x0170),
            new Tag("FILE_COUNTER", true, HEADER, 0x0180),
            new Tag("SPECIAL_CONFIG", true, HEADER, 0x0181),
            new Tag("FIRMWARE_VERSION", true, HEADER, 0x0190),
            new Tag("SYSTEM_LEVEL_VERSION", true, HEADER, 0x01A0),
            new Tag("SYSTEM_LEVEL", true, HEADER, 0x01A1),
            new Tag("FUNCTION_FLAGS", true, HEADER, 0x01A2),
            new Tag("CONNECTED_PERIPHERY", true, HEADER, 0x01B0),
            new Tag("SPC", true, HEADER, 0x0C10),
            new Tag("SPC_MODE", true, HEADER, 0x0C12),

            // General settings
            new Tag("ACT_GENERAL", false, ACT_GENERAL),
            new Tag("GEN_BOLT_OPEN_TIME", true, ACT_GENERAL, 0x0201),
            new Tag("GEN_BOLT_RECREATION_TIME", true, ACT_GENERAL, 0x0202),
            new Tag("SIGNALISATION", true, ACT_GENERAL, 0x0203),
            new Tag("WHITELIST_MODE", true, ACT_GENERAL, 0x0204),
            new Tag("ACCESS_MODE", true, ACT_GENERAL, 0x0205),
            new Tag("MODIFICATION_ENABLE", true, ACT_GENERAL, 0x0206),
            new Tag("PIN_ENABLE", true, ACT_GENERAL, 0x0207),
            new Tag("DATA_CONSISTENCY", true, ACT_GENERAL, 0x0C11),

            // Misc settings
            new Tag("ACT_MISC", false, ACT_MISC),
            new Tag("MISC_BOLT_OPEN_TIME", true, ACT_MISC, 0x0D01),
            new Tag("MISC_LED_ENABLED", true, ACT_MISC, 0x0D02),
            new Tag("MISC_BUZZER_ENABLED", true, ACT_MISC, 0x0D03),
            new Tag("MISC_HACK_MODE_ENABLED", true, ACT_MISC, 0x0D04),
            new Tag("MISC_MUTATION_SIGNAL", true, ACT_MISC, 0x0D07),

            // Whitelist
            new Tag("ACT_USER", false, ACT_USER),
            new Tag("MIFARE_USER", true, ACT_USER, 0x0401),
            new Tag("MULTI_OUTPUT_USER", true, ACT_USER, 0x0402),

            new Tag("ACT_MAINTENANCE_USER", false, ACT_MAINTENANCE_USER),
            new Tag("MAINTENANCE_USER", true, ACT_MAINTENANCE_USER, 0x0C01),

            new Tag("ACT_CABINETLOCK", false, ACT_CABINETLOCK),
            new Tag("CABINETLOCK_NUMBER", true, ACT_CABINETLOCK, 0x0B05),
            new Tag("CABINETLOCK_OPERATION_MODE", true, ACT_CABINETLOCK, 0x0B07),
            new Tag("CABINETLOCK_SETTINGS", true, ACT_CABINETLOCK, 0x0B08),

            new Tag("ACT_BLACKLIST", false, ACT_BLACKLIST),
            new Tag("MIFARE_BLACKLIST", true, ACT_BLACKLIST, 0x0801),

            // Traceback settings (actuator file) and traceback data (traceback file)
            new Tag("ACT_TRACEBACK", false, ACT_TRACEBACK),
            new Tag("ACT_TRCB_DATA", true, ACT_TRACEBACK, 0x0A03),
            new Tag("TRACEBACK_FLAGS", true, ACT_TRACEBACK, 0x0A04),

            // Card link
            new Tag("ACT_CARD_LINK", false, ACT_CARD_LINK),
            new Tag("CLS_ADMIN_AREA_INDEX", true, ACT_CARD_LINK, 0x0903),
            new Tag("CLS_ACTUATOR_INDEX", true, ACT_CARD_LINK, 0x0904),
            new Tag("CLS_VALID_END_HOUR", true, ACT_CARD_LINK, 0x0905),
            new Tag("CLS_VALID_DUR_INDEX", true, ACT_CARD_LINK, 0x0906),
            new Tag("CLS_TRACEBACK_FULL_THRESHOLD", true, ACT_CARD_LINK, 0x0907),
            new Tag("CLS_VALID_DURATION", true, ACT_CARD_LINK, 0x0910),
            new Tag("CLS_DOOR_GROUPS", true, ACT_CARD_LINK, 0x09A0),
            new Tag("CARD_LINK_VALIDATION_MODE", true, ACT_CARD_LINK, 0x09A1),
            new Tag("CLS_TERMINAL_MODE", true, ACT_CARD_LINK, 0x09A2),
            new Tag("CLS_TERMINAL_LAG_TIME", true, ACT_CARD_LINK, 0x09A3),
            new Tag("CLS_UPDATE_ENABLE", true, ACT_CARD_LINK, 0x09A4),

            // RF configuration
            new Tag("ACT_RF_CONFIG", false, ACT_RF_CONFIG),
            new Tag("ACT_RF_MIFARE", true, ACT_RF_CONFIG, 0x0E01),
            new Tag("ACT_RF_MIFARE_EX", true, ACT_RF_CONFIG, 0x0E02),
            new Tag("ACT_RF_MIFARE_IDENTIFICATION", true, ACT_RF_CONFIG, 0x0E03),
            new Tag("ACT_RF_LEGIC_ADVANT_STAMPS", true, ACT_RF_CONFIG, 0x0E10),
            new Tag("ACT_RF_LEGIC_ADVANT_SETTINGS", true, ACT_RF_CONFIG, 0x0E11),
            new Tag("ACT_RF_LEGIC_ADVANT_CID_INDEXES", true, ACT_RF_CONFIG, 0x0E12),
            new Tag("ACT_RF_FORMATTED_ID_FILE", true, ACT_RF_CONFIG, 0x0E20),
            new Tag("ACT_RF_LEA_SETTINGS_TECHNOLOGY_PRIORITY", true, ACT_RF_CONFIG, 0x0E30),
            new Tag("ACT_RF_LEA_SETTINGS_TECHNOLOGY_ACTIVATION", true, ACT_RF_CONFIG, 0x0E31),
            new Tag("ACT_RF_LEA_SETTINGS_EXTENSION", true, ACT_RF_CONFIG, 0x0E32),
            new Tag("ACT_RF_LEA_SETTINGS_OIF_SENSITIVITY", true, ACT_RF_CONFIG, 0x0E33),
            new Tag("ACT_RF_LEA_SETTINGS_OIF_INTERVAL", true, ACT_RF_CONFIG, 0x0E34),
            new Tag("ACT_RF_LEA_SETTINGS_OIF_DYNAMIC_PERIOD", true, ACT_RF_CONFIG, 0x0E35),

            new Tag("ACT_BATTERY", false, ACT_BATTERY),
            new Tag("BATTERY_CONFIG", true, ACT_BATTERY, 0x0F01),

            new Tag("ACT_APPLE_WALLET_ACCESS", false, ACT_APPLE_WALLET_ACCESS),
            new Tag("APPLE_WALLET_ACCESS_ACTIVATED", true, ACT_APPLE_WALLET_ACCESS, 0x1001),
            new Tag("APPLE_WALLET_ACCESS_USER_INTERACTION", true, ACT_APPLE_WALLET_ACCESS, 0x1002),
            new Tag("APPLE_WALLET_ACCESS_TERMINAL_TYPE", true, ACT_APPLE_WALLET_ACCESS, 0x1003),
            new Tag("APPLE_WALLET_ACCESS_TERMINAL_SUB_TYPE", true, ACT_APPLE_WALLET_ACCESS, 0x1004),
            new Tag("APPLE_WALLET_ACCESS_TCI", true, ACT_APPLE_WALLET_ACCESS, 0x1005),
            new Tag("APPLE_WALLET_ACCESS_PRIVACY_KEY_NUMBER", true, ACT_APPLE_WALLET_ACCESS, 0x1006),
            new Tag("APPLE_WALLET_ACCESS_AUTH_KEY_NUMBER", true, ACT_APPLE_WALLET_ACCESS, 0x1007),
            new Tag("APPLE_WALLET_ACCESS_AID", true, ACT_APPLE_WALLET_ACCESS, 0x1008),
            new Tag("APPLE_WALLET_ACCESS_FILE_ID", true, ACT_APPLE_WALLET_ACCESS, 0x1009),
            new Tag("APPLE_WALLET_ACCESS_CID_TYPE_INDEX", true, ACT_APPLE_WALLET_ACCESS, 0x100A),
            new Tag("APPLE_WALLET_ACCESS_CID_OFFSET", true, ACT_APPLE_WALLET_ACCESS, 0x100B),
            new Tag("APPLE_WALLET_ACCESS_CID_LENGTH", true, ACT_APPLE_WALLET_ACCESS, 0x100C),

            new Tag("ACT_BLUETOOTH", false, ACT_BLUETOOTH),
            new Tag("BLUETOOTH_BASIC_CONFIGURATION", true, ACT_BLUETOOTH, 0x1101),
            new Tag("BLUETOOTH_SCAN_DURATION", true, ACT_BLUETOOTH, 0x1102),
            new Tag("BLUETOOTH_MIN_SCAN_DURATION", true, ACT_BLUETOOTH, 0x1103),
            new Tag("BLUETOOTH_MIN_RSSI_FILTERING", true, ACT_BLUETOOTH, 0x1104),
            new Tag("BLUETOOTH_OPTIONAL_FILTERING_FLAGS", true, ACT_BLUETOOTH, 0x1105),
            new Tag("BLUETOOTH_TX_POWER_LEVEL", true, ACT_BLUETOOTH, 0x1106),
            new Tag("BLUETOOTH_COMMUNICATION_TECHNOLOGY_PRIO", true, ACT_BLUETOOTH, 0x1107),
            new Tag("BLUETOOTH_ROLE_BITMAP", true, ACT_BLUETOOTH, 0x1108),
            new Tag("BLUETOOTH_RSSI_SELECTION", true, ACT_BLUETOOTH, 0x1109),

            new Tag("ACT_CARD_LINK_UPDATE_COMPLETE", false, ACT_CARD_LINK_UPDATE_COMPLETE),
            new Tag("CREATION_INFORMATION", true, ACT_CARD_LINK_UPDATE_COMPLETE, 0x1201),
            new Tag("ADD_MODIFY_ENTRY", true, ACT_CARD_LINK_UPDATE_COMPLETE, 0x1202),

            new Tag("ACT_CARD_LINK_UPDATE_FEEDBACK", false, ACT_CARD_LINK_UPDATE_FEEDBACK),
            new Tag("FEEDBACK_DATA", true, ACT_CARD_LINK_UPDATE_FEEDBACK, 0x2001),

            new Tag("ACT_MACROS", false, ACT_MACROS),
            new Tag("MACRO_SET_APP_BLOCK", true, ACT_MACROS, 0x1301),
            new Tag("MACRO_SET_FAB_BLOCK", true, ACT_MACROS, 0x1302),
            new Tag("MACRO_SET_BIT", true, ACT_MACROS, 0x1303),

            new Tag("ACT_AOC", false, ACT_AOC),
            new Tag("AOC_CONFIG", true, ACT_AOC, 0x1401),

            new Tag("FOOTER", false, FOOTER),
            new Tag("FOOTER_HASH", true, FOOTER, 0xDD01),
            new Tag("FOOTER_PWD_VERIFICATION", true, FOOTER, 0xDD02));

        /// <summary>
        /// Three levels deep: every entry repeats its whole path from the top, so a field inside a
        /// block inside SITE carries three values, e.g. 0x1002, 0x0210, 0x1003.
        /// </summary>
        private static readonly TagInfo _InstanceMifareCardConfiguration = new TagInfo(
            new Tag("HEADER", false, HEADER),
            new Tag("CARD_CONFIGURATION_NAME", true, HEADER, 0x0101),
            new Tag("SITE_KEY_STATES", true, HEADER, 0x0102),

            new Tag("SITE", false, SITE),
            new Tag("SITE_KEY_INDEX", true, SITE, 0x0201),
            new Tag("SITE_NAME", true, SITE, 0x0202),
            new Tag("MODIFIED", true, SITE, 0x0203),
            new Tag("SITE_SCHEMA_VERSION", true, SITE, 0x0204),
            new Tag("CREATE_APPLICATION_COUNTER", true, SITE, 0x0205),
            new Tag("CREATE_APPLICATION_EXPIRATION", true, SITE, 0x0206),
            new Tag("SITE_MAINTENANCEKEY", true, SITE, 0x0207),

            new Tag("DESFIRE_DATA_FILE", false, SITE, DESFIRE_DATA_FILE),
            new Tag("DESFIRE_DATA_FILE_FUNCTION", true, SITE, DESFIRE_DATA_FILE, 0x1001),
            new Tag("DESFIRE_DATA_NAME", true, SITE, DESFIRE_DATA_FILE, 0x1002),
            new Tag("DESFIRE_DATA_SIZE", true, SITE, DESFIRE_DATA_FILE, 0x1003),
            new Tag("DESFIRE_DATA_FILE_ID", true, SITE, DESFIRE_DATA_FILE, 0x1004),
            new Tag("DESFIRE_DATA_APPLYING_SITEKEY", true, SITE, DESFIRE_DATA_FILE, 0x1005),
            new Tag("DESFIRE_DATA_MAINTENANCEKEY", true, SITE, DESFIRE_DATA_FILE, 0x1006),
            new Tag("DESFIRE_DATA_SIZE_DOORGROUPS", true, SITE, DESFIRE_DATA_FILE, 0x1007),
            new Tag("DESFIRE_DATA_SIZE_SINGLERIGHTS", true, SITE, DESFIRE_DATA_FILE, 0x1008),
            new Tag("DESFIRE_DATA_SIZE_RESERVATIONRIGHTS", true, SITE, DESFIRE_DATA_FILE, 0x1009),
            new Tag("DESFIRE_DATA_AID", true, SITE, DESFIRE_DATA_FILE, 0x100A),
            new Tag("DESFIRE_DATA_APPLICATION_INDEX", true, SITE, DESFIRE_DATA_FILE, 0x100B),
            new Tag("DESFIRE_DATA_ID", true, SITE, DESFIRE_DATA_FILE, 0x100C),

            new Tag("DESFIRE_RECORD_FILE", false, SITE, DESFIRE_RECORD_FILE),
            new Tag("DESFIRE_RECORD_FILE_FUNCTION", true, SITE, DESFIRE_RECORD_FILE, 0x1101),
            new Tag("DESFIRE_RECORD_NAME", true, SITE, DESFIRE_RECORD_FILE, 0x1102),
            new Tag("DESFIRE_RECORD_SIZE", true, SITE, DESFIRE_RECORD_FILE, 0x1103),
            new Tag("DESFIRE_RECORD_NUMBER", true, SITE, DESFIRE_RECORD_FILE, 0x1104),
            new Tag("DESFIRE_RECORD_FILE_ID", true, SITE, DESFIRE_RECORD_FILE, 0x1105),
            new Tag("DESFIRE_RECORD_APPLYING_SITEKEY", true, SITE, DESFIRE_RECORD_FILE, 0x1106),
            new Tag("DESFIRE_RECORD_MAINTENANCEKEY", true, SITE, DESFIRE_RECORD_FILE, 0x1107),
            new Tag("DESFIRE_RECORD_ID", true, SITE, DESFIRE_RECORD_FILE, 0x1108),
            new Tag("DESFIRE_RECORD_AID", true, SITE, DESFIRE_RECORD_FILE, 0x1109),
            new Tag("DESFIRE_RECORD_APPLICATION_INDEX", true, SITE, DESFIRE_RECORD_FILE, 0x110A),

            new Tag("DESFIRE_FOREIGN_APPLICATION", false, SITE, DESFIRE_FOREIGN_APPLICATION),
            new Tag("DESFIRE_APP_SITE_KEY_INDEX", true, SITE, DESFIRE_FOREIGN_APPLICATION, 0x1201),
            new Tag("DESFIRE_APP_NAME", true, SITE, DESFIRE_FOREIGN_APPLICATION, 0x1202),
            new Tag("DESFIRE_APP_SIZE", true, SITE, DESFIRE_FOREIGN_APPLICATION, 0x1203),
            new Tag("DESFIRE_APP_AID", true, SITE, DESFIRE_FOREIGN_APPLICATION, 0x1204),
            new Tag("DESFIRE_APP_CID_POINTERS", true, SITE, DESFIRE_FOREIGN_APPLICATION, 0x1205),
            new Tag("DESFIRE_APP_ID", true, SITE, DESFIRE_FOREIGN_APPLICATION, 0x1206),
            new Tag("DESFIRE_APP_APPLYING_SITEKEY", true, SITE, DESFIRE_FOREIGN_APPLICATION, 0x1207),
            new Tag("DESFIRE_APP_FILE_ID", true, SITE, DESFIRE_FOREIGN_APPLICATION, 0x1208),
            new Tag("DESFIRE_APP_MAINTENANCEKEY", true, SITE, DESFIRE_FOREIGN_APPLICATION, 0x1209),
            new Tag("DESFIRE_APP_FOREIGN_APPLICATIONKEY_INDEX", true, SITE, DESFIRE_FOREIGN_APPLICATION, 0x120A),
            new Tag("DESFIRE_APP_CID_ENCODING", true, SITE, DESFIRE_FOREIGN_APPLICATION, 0x120B),
            new Tag("DESFIRE_APP_KEY_USAGE", true, SITE, DESFIRE_FOREIGN_APPLICATION, 0x120C),

            new Tag("CLASSIC_DATA_FILE", false, SITE, CLASSIC_DATA_FILE),
            new Tag("CLASSIC_FILE_FUNCTION", true, SITE, CLASSIC_DATA_FILE, 0x2001),
            new Tag("CLASSIC_NAME", true, SITE, CLASSIC_DATA_FILE, 0x2002),
            new Tag("CLASSIC_SIZE", true, SITE, CLASSIC_DATA_FILE, 0x2003),
            new Tag("CLASSIC_APPLYING_SITEKEY", true, SITE, CLASSIC_DATA_FILE, 0x2004),
            new Tag("CLASSIC_MAINTENANCEKEY", true, SITE, CLASSIC_DATA_FILE, 0x2005),
            new Tag("CLASSIC_SIZE_DOORGROUPS", true, SITE, CLASSIC_DATA_FILE, 0x2006),
            new Tag("CLASSIC_SIZE_SINGLERIGHTS", true, SITE, CLASSIC_DATA_FILE, 0x2007),
            new Tag("CLASSIC_SIZE_RESERVATIONRIGHTS", true, SITE, CLASSIC_DATA_FILE, 0x2008),
            new Tag("CLASSIC_AID", true, SITE, CLASSIC_DATA_FILE, 0x2009),
            new Tag("CLASSIC_MADLESS_BITFIELD", true, SITE, CLASSIC_DATA_FILE, 0x200A),
            new Tag("CLASSIC_APPLICATION_INDEX", true, SITE, CLASSIC_DATA_FILE, 0x200B),
            new Tag("CLASSIC_ID", true, SITE, CLASSIC_DATA_FILE, 0x200C),

            new Tag("CLASSIC_FOREIGN_APPLICATION", false, SITE, CLASSIC_FOREIGN_APPLICATION),
            new Tag("CLASSIC_APP_SITE_KEY_INDEX", true, SITE, CLASSIC_FOREIGN_APPLICATION, 0x2101),
            new Tag("CLASSIC_APP_NAME", true, SITE, CLASSIC_FOREIGN_APPLICATION, 0x2102),
            new Tag("CLASSIC_APP_SIZE", true, SITE, CLASSIC_FOREIGN_APPLICATION, 0x2103),
            new Tag("CLASSIC_APP_AID", true, SITE, CLASSIC_FOREIGN_APPLICATION, 0x2104),
            new Tag("CLASSIC_APP_CID_POINTERS", true, SITE, CLASSIC_FOREIGN_APPLICATION, 0x2105),
            new Tag("CLASSIC_APP_ID", true, SITE, CLASSIC_FOREIGN_APPLICATION, 0x2106),
            new Tag("CLASSIC_APP_APPLYING_SITEKEY", true, SITE, CLASSIC_FOREIGN_APPLICATION, 0x2107),
            new Tag("CLASSIC_APP_MAINTENANCEKEY", true, SITE, CLASSIC_FOREIGN_APPLICATION, 0x2108),
            new Tag("CLASSIC_APP_FOREIGN_APPLICATIONKEY", true, SITE, CLASSIC_FOREIGN_APPLICATION, 0x2109),
            new Tag("CLASSIC_APP_CID_ENCODING", true, SITE, CLASSIC_FOREIGN_APPLICATION, 0x210A),
            new Tag("CLASSIC_APP_KEY_USAGE", true, SITE, CLASSIC_FOREIGN_APPLICATION, 0x210B),
            new Tag("CLASSIC_APP_MADLESS_BITFIELD", true, SITE, CLASSIC_FOREIGN_APPLICATION, 0x210C),

            new Tag("BADGE_CONFIGURATION", false, SITE, SITE_BADGE_CONFIGURATION),
            new Tag("BADGE_CONFIGURATION_TYPE", true, SITE, SITE_BADGE_CONFIGURATION, 0x3001),
            new Tag("BADGE_CONFIGURATION_NAME", true, SITE, SITE_BADGE_CONFIGURATION, 0x3002),
            new Tag("BADGE_CONFIGURATION_REFERENCED_IDS", true, SITE, SITE_BADGE_CONFIGURATION, 0x3003));

        /// <summary>
        /// Its top-level blocks are 0x1001, 0x1002 and 0x1003. Inside SEGMENT the sub-blocks
        /// 0x0270, 0x0271, 0x0273, 0x0274, 0x0276 and 0x0277 are mixed with plain data fields such
        /// as 0x0272, 0x0275 and 0x0278 to 0x027A, each sub-block numbering its fields from its own
        /// low byte, e.g. 0x0273 gives 0x7301 to 0x7304.
        /// </summary>
        private static readonly TagInfo _InstanceLegicCardConfiguration = new TagInfo(
            new Tag("HEADER", false, HEADER),
            new Tag("CONFIGURATION_NAME", true, HEADER, 0x0101),
            new Tag("VERSION", true, HEADER, 0x0102),
            new Tag("MODIFIED", true, HEADER, 0x0103),

            new Tag("SEGMENT", false, SEGMENT),
            new Tag("SEGMENT_FUNCTION", true, SEGMENT, 0x0201),
            new Tag("SEGMENT_ID", true, SEGMENT, 0x0202),
            new Tag("SEGMENT_STAMP_LENGTH", true, SEGMENT, 0x0203),
            new Tag("SEGMENT_STAMP_DATA", true, SEGMENT, 0x0204),
            new Tag("DATA_AND_ACCESS_SEGMENT_CRC_TYPE", true, SEGMENT, 0x0210),
            new Tag("DATA_AND_ACCESS_SEGMENT_CRC_FLAGS", true, SEGMENT, 0x0211),
            new Tag("DATA_AND_ACCESS_SEGMENT_CRC_ADR", true, SEGMENT, 0x0212),
            new Tag("DATA_SEGMENT_ENCRYPTION", true, SEGMENT, 0x0220),
            new Tag("DATA_SEGMENT_READ_ONLY_LENGTH", true, SEGMENT, 0x0221),
            new Tag("DATA_SEGMENT_IS_WHOLE_SEGMENT_READ_ONLY", true, SEGMENT, 0x0222),
            new Tag("DATA_SEGMENT_W_R_PROTECTION_KEY_LENGTH", true, SEGMENT, 0x0223),
            new Tag("DATA_SEGMENT_DATA_LENGTH", true, SEGMENT, 0x0224),
            new Tag("LEGIC_ACCESS_SEGMENT_R_O_LENGTH_ID_UD", true, SEGMENT, 0x0230),
            new Tag("LEGIC_ACCESS_SEGMENT_W_PROT_KEY_LENGTH", true, SEGMENT, 0x0231),
            new Tag("LEGIC_ACCESS_SEGMENT_ID_NUMBER", true, SEGMENT, 0x0232),
            new Tag("LEGIC_ACCESS_SEGMENT_MEDIA_VERSION", true, SEGMENT, 0x0233),
            new Tag("LEGIC_ACCESS_SEGMENT_TMPF", true, SEGMENT, 0x0234),
            new Tag("EDATA_IDENT_SEGMENT_CUSTOMER_NR", true, SEGMENT, 0x0240),
            new Tag("SUB_DIVIDED_SEGMENT", false, SEGMENT, SUB_DIVIDED_SEGMENT),
            new Tag("SUB_DIVIDED_SEGMENT_PART_TYPE", true, SEGMENT, SUB_DIVIDED_SEGMENT, 0x6001),
            new Tag("SUB_DIVIDED_SEGMENT_PART_OFFSET", true, SEGMENT, SUB_DIVIDED_SEGMENT, 0x6002),
            new Tag("SUB_DIVIDED_SEGMENT_PART_LENGTH", true, SEGMENT, SUB_DIVIDED_SEGMENT, 0x6003),
            new Tag("CUSTOM_IDENT_SEGMENT_CID_DATA", false, SEGMENT, 0x0270),
            new Tag("CUSTOM_IDENT_SEGMENT_CID_DATA_S", true, SEGMENT, 0x0270, 0x7001),
            new Tag("CUSTOM_IDENT_SEGMENT_CID_DATA_L", true, SEGMENT, 0x0270, 0x7002),
            new Tag("CUSTOM_IDENT_SEGMENT_CID_DATA_MANUAL", true, SEGMENT, 0x0270, 0x7003),
            new Tag("CUSTOM_IDENT_SEGMENT_CID_DATA_SOURCE", true, SEGMENT, 0x0270, 0x7004),
            new Tag("CUSTOM_IDENT_SEGMENT_CID_INDEX", false, SEGMENT, 0x0271),
            new Tag("CUSTOM_IDENT_SEGMENT_CID_INDEX_S", true, SEGMENT, 0x0271, 0x7101),
            new Tag("CUSTOM_IDENT_SEGMENT_CID_INDEX_L", true, SEGMENT, 0x0271, 0x7102),
            new Tag("CUSTOM_IDENT_SEGMENT_CID_ENC", true, SEGMENT, 0x0272),
            new Tag("CUSTOM_IDENT_SEGMENT_CN_DATA", false, SEGMENT, 0x0273),
            new Tag("CUSTOM_IDENT_SEGMENT_CN_DATA_S", true, SEGMENT, 0x0273, 0x7301),
            new Tag("CUSTOM_IDENT_SEGMENT_CN_DATA_L", true, SEGMENT, 0x0273, 0x7302),
            new Tag("CUSTOM_IDENT_SEGMENT_CN_DATA_MANUAL", true, SEGMENT, 0x0273, 0x7303),
            new Tag("CUSTOM_IDENT_SEGMENT_CN_DATA_SOURCE", true, SEGMENT, 0x0273, 0x7304),
            new Tag("CUSTOM_IDENT_SEGMENT_CN_INDEX", false, SEGMENT, 0x0274),
            new Tag("CUSTOM_IDENT_SEGMENT_CN_INDEX_S", true, SEGMENT, 0x0274, 0x7401),
            new Tag("CUSTOM_IDENT_SEGMENT_CN_INDEX_L", true, SEGMENT, 0x0274, 0x7402),
            new Tag("CUSTOM_IDENT_SEGMENT_CN_ENC", true, SEGMENT, 0x0275),
            new Tag("CUSTOM_IDENT_SEGMENT_PIN_DATA", false, SEGMENT, 0x0276),
            new Tag("CUSTOM_IDENT_SEGMENT_PIN_DATA_S", true, SEGMENT, 0x0276, 0x7601),
            new Tag("CUSTOM_IDENT_SEGMENT_PIN_DATA_L", true, SEGMENT, 0x0276, 0x7602),
            new Tag("CUSTOM_IDENT_SEGMENT_PIN_DATA_MANUAL", true, SEGMENT, 0x0276, 0x7603),
            new Tag("CUSTOM_IDENT_SEGMENT_PIN_DATA_SOURCE", true, SEGMENT, 0x0276, 0x7604),
            new Tag("CUSTOM_IDENT_SEGMENT_PIN_INDEX", false, SEGMENT, 0x0277),
            new Tag("CUSTOM_IDENT_SEGMENT_PIN_INDEX_S", true, SEGMENT, 0x0277, 0x7701),
            new Tag("CUSTOM_IDENT_SEGMENT_PIN_INDEX_L", true, SEGMENT, 0x0277, 0x7702),
            new Tag("CUSTOM_IDENT_SEGMENT_PIN_ENC", true, SEGMENT, 0x0278),
            new Tag("CUSTOM_IDENT_SEGMENT_INFO_LENGTH", true, SEGMENT, 0x0279),
            new Tag("CUSTOM_IDENT_SEGMENT_INFO_DATA", true, SEGMENT, 0x027A),

            new Tag("BADGE_CONFIGURATION", false, BADGE_CONFIGURATION),
            new Tag("BADGE_CONFIGURATION_NAME", true, BADGE_CONFIGURATION, 0x0301),
            new Tag("BADGE_CONFIGURATION_REFERENCE", false, BADGE_CONFIGURATION, BADGE_CONFIGURATION_REFERENCE),
            new Tag("BADGE_CONFIGURATION_REFERENCED_ORDER", true, BADGE_CONFIGURATION, BADGE_CONFIGURATION_REFERENCE, 0x0201),
            new Tag("BADGE_CONFIGURATION_REFERENCED_ID", true, BADGE_CONFIGURATION, BADGE_CONFIGURATION_REFERENCE, 0x0202));

        /// <summary>
        /// Identifier to tag, compared with the default case-sensitive string comparer, so a name
        /// must match the table's spelling exactly.
        /// </summary>
        private readonly Dictionary<string, Tag> _TagsByIdentifier = new Dictionary<string, Tag>();
        /// <summary>
        /// Keyed by the text of the full path; a lookup only finds a tag if Tag.ConvertPathToString
        /// gives the same text as Tag.TagPathAsString for the same sequence of values.
        /// </summary>
        private readonly Dictionary<string, Tag> _TagsByPath = new Dictionary<string, Tag>();

        /// <summary>
        /// Static and read-only, so every caller shares the one table object, built before its
        /// first use.
        /// </summary>
        public static TagInfo InstanceActuator => _InstanceActuator;

        /// <summary>
        /// Table for the first card configuration class; chosen by GetTagInfo for that class and
        /// its subclasses.
        /// </summary>
        public static TagInfo InstanceMifareCardConfiguration => _InstanceMifareCardConfiguration;

        /// <summary>
        /// Table for the second card configuration class; chosen by GetTagInfo for that class and
        /// its subclasses.
        /// </summary>
        public static TagInfo InstanceLegicCardConfiguration => _InstanceLegicCardConfiguration;

        /// <summary>
        /// Throws KeyNotFoundException for an identifier that is not in the table.
        /// </summary>
        public Tag this[string identifier] => _TagsByIdentifier[identifier];

        /// <summary>
        /// Private, so the three static tables are the only instances; the params list lets each
        /// table be written as one long argument list.
        /// </summary>
        private TagInfo(params Tag[] tags)
        {
            // The order of the list does not matter for lookups; both dictionaries are keyed on
            // values, not positions.
            foreach (var tag in tags)
            {
                // Add rather than the indexer, so a repeated identifier throws instead of silently
                // replacing the earlier tag.
                _TagsByIdentifier.Add(tag.Identifier, tag);
                // A repeated path throws here as well, which keeps every path unique within one
                // table; since the exception aborts the whole static initializer, no half-filled
                // table is ever handed out.
                _TagsByPath.Add(tag.TagPathAsString, tag);
            }
        }

        /// <summary>
        /// Card configurations have their own tables; every other file kind uses the actuator table.
        /// </summary>
        public static TagInfo GetTagInfo<T>()
        {
            // Checked first; IsAssignableFrom also accepts any subclass of the card configuration
            // class, and a type matching neither card class falls through to the actuator table.
            if (typeof(MifareCardConfiguration).IsAssignableFrom(typeof(T)))
                return InstanceMifareCardConfiguration;

            // Reached only when T is not a subclass of the first card class.
            if (typeof(LegicCardConfiguration).IsAssignableFrom(typeof(T)))
                return InstanceLegicCardConfiguration;

            // Every other T, including types unrelated to any file, gets the actuator table; an
            // unknown type raises no error.
            return InstanceActuator;
        }

        /// <summary>
        /// The tag of a full tag path (top level first), or null if the path is not in the table.
        /// </summary>
        public Tag GetTag(params ushort[] path)
        {
            // A null or empty path is answered with null before any key is built.
            if (path == null || path.Length == 0)
                return null;

            // Only a full path matches: in the actuator table GetTag(0x100B, 0x0B05) returns
            // CABINETLOCK_NUMBER, while GetTag(0x0B05) alone returns null because no top-level tag
            // has that value. On a miss TryGetValue leaves tag null.
            _TagsByPath.TryGetValue(Tag.ConvertPathToString(path), out var tag);
            return tag;
        }

        /// <summary>
        /// Unlike the indexer, an identifier missing from the table gives null instead of throwing
        /// KeyNotFoundException, so callers can test whether a table knows a field.
        /// </summary>
        public ushort? GetTagValue(string identifier)
        {
            return _TagsByIdentifier.TryGetValue(identifier, out var tag) ? tag.TagValue : (ushort?)null;
        }
    }
}
