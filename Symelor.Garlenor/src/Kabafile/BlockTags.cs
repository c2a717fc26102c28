using Symelor.Garlenor.Kabafile.Domain;

namespace Symelor.Garlenor.Kabafile
{
    /// <summary>
    /// Tags of the header, security and configuration blocks and their elements (see Definitions).
    /// </summary>
    internal enum BlockTag : ushort
    {
        FILE_STARTTAG = Definitions.FT_HEADER,
        CRYPTO_TYPE_1 = Definitions.FT_CRYPTO_TYPE,
        COMPANY = Definitions.FT_OPERATOR,
        FILETYPE_1 = Definitions.FT_FILETYPE,
        FILE_CHANGED_1 = Definitions.FT_CHANGED,
        FILE_PROTECTION_1 = Definitions.FT_FILE_PROTECTION,
        FULL_FILE_NAME_1 = Definitions.FT_FULL_FILE_NAME,
        KEYPLAN_1 = Definitions.FT_KEYPLAN,
        DEVICE_ID_1 = Definitions.FT_DEVICE_ID,
        LIB_CARD_SALT_3 = Definitions.FT_SALT,
        LIB_CARD = Definitions.FT_LOGIN_MASTER,
        VIRTUAL_MASTER_3 = Definitions.FT_VIRTUAL_MASTER,
        CONFIGURATION_CHECK_A_1 = Definitions.FT_CONFIGURATION_HASH,
        FILE_SIZE = Definitions.FT_DIR_INFO_FILE_LENGTH,
        FAT_NAME = Definitions.FT_DIR_INFO_FAT_NAME,
        FILE_SECURITY_1 = Definitions.FT_ACT_SECURITY,
        AVC_1 = Definitions.FT_AVC,
        AVC_ENABLED_1 = Definitions.FT_AVC_ENABLED,
        SPC_1 = Definitions.FT_SPC,
        DATACONSISTENCY_1 = Definitions.FT_DATA_CONSISTENCY,
        DATA_ACTUATOR_MISCELLANEOUS_1 = Definitions.FT_ACT_MISC,
        ACTUATOR_BLACKLIST_1 = Definitions.FT_ACT_BLACKLIST,
        ACTUATOR_EXTERN_MODULE = Definitions.FT_ACT_EXTERN,
        ACTUATOR_CONFIGURATION_1 = Definitions.FT_ACT_BOXLOCK
    }

    /// <summary>
    /// Tags of the user authorisation and ExOS blocks and their elements.
    /// </summary>
    internal enum Tags : ushort
    {
        TAGG_USER_AUTH = Definitions.FT_ACT_USER,
        TAG_AUTH = Definitions.FT_PRIME_USER,
        TAG_AUTH_ELOSTAR = Definitions.FT_STAR_USER,
        TAG_AUTH_OFFLINE = Definitions.FT_PRIME_PART_USER,
        TAGG_AUTH_ELOSTAR = Definitions.FT_STAR_PART_USER,
        TAGG_AUTH_ELOSTAR_NBPARTSTRUCTURE = Definitions.FT_PART_CURRENT_USER_NB,
        TAGG_EXOS = Definitions.FT_ACT_EXOS_VN,
        TAGG_EXOS_SEARCH_STRING = Definitions.FT_EXOS_SEARCH_STRING,
        TAGG_EXOS_SEGMENT_OFFSET = Definitions.FT_EXOS_SEGMENT_OFFSET,
        TAGG_EXOS_ADMIN_AREA_INDEX = Definitions.FT_EXOS_ADMIN_AREA_INDEX,
        TAGG_EXOS_ACTUATOR_INDEX = Definitions.FT_EXOS_ACTUATOR_INDEX,
        TAGG_EXOS_VALID_END_HOUR = Definitions.FT_EXOS_VALID_END_HOUR,
        TAGG_EXOS_VALID_DUR_INDEX = Definitions.FT_EXOS_VALID_DUR_INDEX,
        TAGG_EXOS_TRCB_FULL_VAL = Definitions.FT_EXOS_TRCB_FULL_VAL,
        TAGG_EXOS_VALID_DURATION = Definitions.FT_EXOS_VALID_DURATION,
        TAGG_EXOS_DOOR_GROUPS = Definitions.FT_EXOS_DOOR_GROUPS,
        TAGG_EXOS_VALIDATION_MODE = Definitions.FT_EXOS_VALIDATION_MODE
    }

    /// <summary>
    /// Tags and bit masks of the traceback block.
    /// </summary>
    internal static class ActTracebackControl
    {
        internal enum Tags : ushort
        {
            ActTracebackConfigurationBlock = Definitions.FT_ACT_TRACEBACK,
            ActState = Definitions.FT_TRACEBACK_HEADER,
            ActEventBuffer = Definitions.FT_TRACEBACK_DATA,
            ActConfiguration = Definitions.FT_TRACEBACK_SETTINGS,
            ActCompactEventBufferIntern = Definitions.FT_TRACEBACK_COMPACT_DATA
        }

        /// <summary>
        /// Bits of the traceback settings word; the same bits as DTO TracebackSettings.
        /// </summary>
        internal enum ActConfigurationBitfieldMask : ushort
        {
            DEFAULT = 0x00,
            MEDIA_ELOLEGIC_ONLINE_CHECK_DISABLED = 0x10,
            MEDIA_VISITOR = 0x20,
            MEDIA_VIRTUAL = 0x40,
            ACTUATOR_ON_OFF = 0x80
        }

        /// <summary>
        /// Media byte of a compact traceback entry: media type (1..4) in the low nibble, bolt
        /// closed in the top bit.
        /// </summary>
        internal enum ActTBMediaTypeBitfieldMask : byte
        {
            MEDIA_TYPE = 0x0F,
            MEDIA_EVENT_TYPE = 0x80
        }
    }

    /// <summary>
    /// Tags of the sub-blocks and elements inside the time data block.
    /// </summary>
    internal static class GarlenorTimeControl
    {
        internal enum Tags : ushort
        {
            GarlenorTimeProfileBlock = Definitions.FT_TIME_PROFILE,
            GarlenorTimeWindowFrameIndex = Definitions.FT_TIME_INDEX,
            GarlenorTimeWindow = Definitions.FT_TIME_WINDOW,
            GarlenorTimeProBlock = Definitions.FT_TIME_FUNCTION,
            GarlenorTimeFunction = Definitions.FT_TIME_FUNCTION_FLAG,
            GarlenorTimeProRecreationTime = Definitions.FT_TIME_PRO_RECREATION_TIME,
            GarlenorSpecialDayBlock = Definitions.FT_SPECIAL_DAYS,
            GarlenorSelectedSpecialDay = Definitions.FT_SPECIAL_DAY_DATA,
            GarlenorHolidayBlock = Definitions.FT_HOLIDAY,
            GarlenorHoliday = Definitions.FT_HOLIDAY_DATA,
            GarlenorTimeZoneRule = Definitions.FT_DAYLIGHT_SAVING_DATA,
            GarlenorTimeZoneIndex = Definitions.FT_TIME_ZONE_INDEX
        }
    }

    /// <summary>
    /// Tag of the time data block.
    /// </summary>
    internal static class ActTimeControl
    {
        internal enum Tags : ushort
        {
            ActTimeBlock = Definitions.FT_ACT_TIME_DATA
        }
    }

    /// <summary>
    /// Layout versions of a time window (0x0512).
    /// </summary>
    internal enum FzHeadVersion
    {
        Version1 = 1,
        Version2 = 2,
        Version3 = 3
    }
}
