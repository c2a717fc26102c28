using System;

namespace Symelor.Garlenor.Kabafile.Domain
{

	/// <summary>
	/// Alle in Kabafile verwendete TagIDs und Konstanten.
	/// </summary>

	public abstract class Definitions
	{
		#region ENUM Deklarationen

		/// <summary>
		/// Art der Flash-Datei
		/// </summary>
		public enum enumFILETYPE {			///   ID   01234567
			/// <summary>Unbekannter Datei-Type</summary>
			FT_FILETYPE_UNKOWN					= 0x0000,	// "----    " 
			/// <summary>Konfiguration für ein Elo Schloss</summary>
			FT_FILETYPE_ACT_ELO_CONFIG			= 0x0001,	// "CONFELO "
			/// <summary>Konfiguration für einen EST Beschlag</summary>
			FT_FILETYPE_ACT_EST_CONFIG			= 0x0002,	// "CONFEST "
			/// <summary>Resultat einer Aktuator Operation</summary>
			FT_FILETYPE_ACT_RES					= 0x0003,	// "RES     "
			/// <summary>Traceback eines Elo Schloss</summary>
			FT_FILETYPE_ACT_ELO_TRACEBACK		= 0x0004,	// "TRBELO  "
			/// <summary>Mobilfile, wird nur für Elostar Modell benötigt</summary>
			FT_FILETYPE_ACT_ELO_SUMMARY			= 0x0007,	// "SUMELO  "
			/// <summary>Mobilfile, wird nur für Elostar Modell benötigt</summary>
			FT_FILETYPE_ACT_EST_SUMMARY			= 0x0008,	// "SUMEST  "
			/// <summary>Traceback eines Beschlags</summary>
			FT_FILETYPE_ACT_EST_TRACEBACK		= 0x0009,	// "TRBEST  "
			/// <summary>Info eines Elo Schlosses</summary>
			FT_FILETYPE_ACT_ELO_INFO			= 0x000a,	// "INFOELO "
			/// <summary>Info eines Beschlags</summary>
			FT_FILETYPE_ACT_EST_INFO			= 0x000b,	// "INFOEST "
			/// <summary>Generischer Datei-Type für Konfiguration eines Elo Schloss</summary>
			FT_FILETYPE_ACT_ELO_PARTIAL			= 0x000c,	// "PARTELO "
			/// <summary>Genarischer Datei-Type für COnfiguration eines Beschlags</summary>
			FT_FILETYPE_ACT_EST_PARTIAL			= 0x000d,	// "PARTEST "
			/// <summary>Konfiguration für ein ExOS ValidationNode</summary>
			FT_FILETYPE_ACT_EXOS_VN_CONFIG		= 0x000f,	// "CONFEXOS"
			/// <summary>Directory-Listing für ein PD</summary>
			FT_FILETYPE_PD_DIR					= 0x0010	// "DIRHW   "
		};

		/// <summary>
		/// Möglicherweise zusätzliche Einschränkung des Zugriffs
		/// </summary>
		public enum enumFILE_PROTECTION	{
			/// <summary>Voller Zugriff</summary>
			FT_FILE_ACCESS_RW					= 0x00,
			/// <summary>L3 Files dürfen nicht verarbeitet werden</summary>
			FT_FILE_ACCESS_R					= 0x01
		};

		/// <summary>
		/// Datencontainer Typ
		/// </summary>
		public enum enumCRYPTO_TYPE	{
			/// <summary>Datencontainer ist entschlüsselt oder nicht verschlüsselt</summary>
			FT_CYPTO_TYPE_NONE					= 0x00,
			/// <summary>Datencontainer ist mit dem allgemeinen Schlüssel verschlüsselt</summary>
			FT_CYPTO_TYPE_DEFAULT				= 0x01,
			/// <summary>Datencontainer ist mit einem benutzerspezifischen Schlüssel verschlüsselt</summary>		
			FT_CYPTO_TYPE_USER					= 0x02,
			/// <summary>Datencontainer ist mit einem gerätespezifischen Schlüssel verschlüsselt</summary>
			FT_CYPTO_TYPE_UID					= 0x04
		};

		/// <summary>
		///  Resultat eines Datenversandes Hardware -> Symelor
		/// </summary>
		public enum enumDNLD_MESSAGE {
			/// <summary>Kein besonderes Ereignis</summary>
			FT_DNLD_MSG_NONE					= 0x00,
            /// <summary>Reserviert</summary>
			FT_DNLD_MSG_RESERVED				= 0x01,
            /// <summary>DateChunk wurde vom Absender nicht gefunden (nur auf dem CF)</summary>
			FT_DNLD_MSG_CHUNK_NOT_FOUND			= 0x02,
            /// <summary>PD verfügt nicht über Berechtigung (siehe auch &gt;=10 im TB)</summary>
			FT_DNLD_MSG_ERR_PERMISSION			= 0x03,
            /// <summary>Unberechtigter Login Versuch (siehe auch 3 &lt; 10 im TB)</summary>
			FT_DNLD_MSG_ERR_LOGIN				= 0x04,
            /// <summary>Inkompatible Software auf dem PD</summary>
			FT_DNLD_MSG_VERSION_CONFLICT		= 0x05,
            /// <summary>Unvollständiger Datencontainer bzw. defekte Messagefiles</summary>
			FT_DNLD_MSG_CHUNK_ERROR				= 0x06,
            /// <summary>Verfügbare Hardware ist inkompatibel</summary>
			FT_DNLD_MSG_HW_CONFLICT				= 0x07,
            /// <summary>Vorgang wurde vom Benutzer abgebrochen</summary>
			FT_DNLD_MSG_USER_ABORTED			= 0x08,
            /// <summary>Feature wird von Hardware nicht unterstützt</summary>
			FT_DNLD_MSG_NOT_SUPPORTED			= 0x09,
            /// <summary>Kommunikationspartner hat bereits eine gleichnamige Verbindung bereitgestellt</summary>
			FT_DNLD_MSG_NAME_CONFLICT			= 0x0a
		};
    
		/// <summary>
		/// Dateiendstatus
		/// </summary>
		public enum enumDNLD_STATUS	{
			/// <summary>Neue, noch unbehandelte Datei</summary>
			FT_DNLD_STATUS_NEW					= 0x00,
			/// <summary>Konfiguration hat funktioniert</summary>
			FT_DNLD_STATUS_CONFIG_OK			= 0x01,
			/// <summary>Fehler während Konfiguration</summary>
			FT_DNLD_STATUS_CONFIG_ERROR			= 0x02,
			/// <summary>Datei stammt aus einem erfolgreichen Upload</summary>
			FT_UPLD_STATUS_OK					= 0x10
		};
	
		/// <summary>
		/// Handler für LoginMasterIdType.
		/// Ergänzt um Slave Typen, da bei IDENTITY auf einem Slave ein anderer L3 Handler benötigt wird.
		/// </summary>
		public enum enumLOGIN_MASTER	{
			/// <summary>Identifikation noch nicht stattgefunden</summary>
			FT_UNKOWN							= 0x00,
	    
			//-- Typen für "keine Schlüssel befreite" Sonderrolle
			/// <summary>Elostar Serie</summary>
			FT_ELOSTAR							= 0x01,
			/// <summary>ISO Code 1</summary>
			FT_I_BUTTON							= 0x02,

			//-- normale Typen
			/// <summary>Produkt basierend auf Legic Prime</summary>
			FT_LEGICPRIME						= 0x10,
			/// <summary>Produkt basierend auf ISO 15693</summary>
			FT_ISO15693							= 0x20,
			/// <summary>Produkt basierend auf ISO 14443A</summary>
			FT_ISO14443A  						= 0x30
		};

		/// <summary>
		/// Virtual master types written under the FT_VIRTUAL_MASTER header tag; the values are
		/// sparse, so only the listed codes are defined.
		/// </summary>
		public enum enumVIRTUAL_MASTER {
			FT_VIRTUAL_MASTER_NONE				= 0x00,
			FT_VIRTUAL_MASTER_PD				= 0xA0,
			FT_VIRTUAL_MASTER_ACTUATOR			= 0xB0
		}

		#endregion ENUM Deklarationen

		#region Tag Definitions

		#region COMMON
		#region Basic TAGs
		/// <summary>
		/// Type: Byte<br/>
		/// End of file.
		/// </summary>
		/// <remarks>
		/// Info: Tag counter disabled!<br/>
		/// Tag length: 1 Byte<br/>
		/// </remarks>
   		public const ushort FT_EOF_TAG						= 0x0000;
   
		/// <summary>
		/// Type: None<br/>
		/// Unhandelte Section.
		/// </summary>
		/// <remarks>
		/// For external inserted data.
		/// </remarks>
		public const ushort FT_INVALID_L3_BLOCK				= 0x0003;
		#endregion COMMON (Basic TAGs)

		#region Header
		/// <summary>
		/// Type: None<br/>
		/// L3 Header.
		/// </summary>
		/// <remarks>
		/// <List>
		/// 	<Item>FT_CRYPTO_TYPE</Item>
		/// 	<Item>FT_OPERATOR</Item>
		/// 	<Item>FT_FILETYPE</Item>
		/// 	<Item>FT_CHANGED</Item>
		/// 	<Item>FT_FILE_PROTECTION</Item>
		/// 	<Item>FT_FULL_FILE_NAME</Item>
		/// 	<Item>FT_KEYPLAN</Item>
		/// 	<Item>FT_DEVICE_ID</Item>
		/// 	<Item>FT_SALT</Item>
		/// 	<Item>FT_LOGIN_MASTER</Item>
		/// 	<Item>FT_VIRTUAL_MASTER</Item>
		/// 	<Item>FT_CONFIGURATION_HASH</Item>
		/// 	<Item>FT_ACT_MASTER</Item>
		/// 	<Item>FT_ACT_USER</Item>
		/// 	<Item>FT_ACT_BLACKLIST</Item>
		/// 	<Item>FT_ACT_STATUS</Item>
		/// 	<Item>FT_FOOTER</Item>
		/// </List>
		/// </remarks>
		public const ushort FT_HEADER						= 0x1001;

		/// <summary>
		/// Type: Byte<br/>
		/// Flag-type for crypto state. 
		/// </summary>
		/// <remarks>
		/// Info: Tag counter enabled!<br/>
		/// Tag length: 1 Byte<br/>
		/// Crypto Durchschnitt in schwerem Umfeld ?%<br/>
		/// Crypto Durchschnitt in leichtem Umfeld ?%<br/>
		/// Crypto Durchschnitt gesamt ?%
		/// </remarks>
		public const ushort FT_CRYPTO_TYPE					= 0x0102;

		/// <summary>
		/// Type: UInt32<br/>
		/// Operator Login identification from COM.
		/// </summary>
		/// <remarks>
		/// Info: Tag counter disabled!<br/>
		/// Tag length: 4 Byte
		/// </remarks>
		public const ushort FT_OPERATOR						= 0x0103;
	
		/// <summary>
		/// Type: Byte<br/>
		/// Elostar file type
		/// </summary>
		/// <remarks>
		/// Info: Tag counter disabled!<br/>
		/// Tag length: 1 Byte
		/// </remarks>
		public const ushort FT_FILETYPE						= 0x0104;

		/// <summary>
		/// Type: UInt32<br/>
		/// Date of last changes.
		/// </summary>
		/// <remarks>
		/// Info: Tag counter disabled!<br/>
		/// Tag length: 1 Byte
		/// </remarks>
		public const ushort FT_CHANGED						= 0x0105;
	
		/// <summary>
		/// Type: Byte<br/>
		/// Protection status of the file.
		/// </summary>
		/// <remarks>
		/// Info: Tag counter disabled!<br/>
		/// Tag length: 1 Byte
		/// </remarks>
		public const ushort FT_FILE_PROTECTION				= 0x0106;
	
		/// <summary>
		/// Type: String<br/>
		/// Full file name; e.g.  D:\Data\Configuration.ELO_21
		/// </summary>
		/// <remarks>
		/// Info: Tag counter disabled!<br/>
		/// Tag length: variable
		/// </remarks>
		public const ushort FT_FULL_FILE_NAME				= 0x0111;

		/// <summary>
		/// Type: Byte[]<br/>
		/// Keyplan.
		/// </summary>
		/// <remarks>
		/// Info: Tag counter disabled!<br/>
		/// Tag length: 48 Byte
		/// </remarks>
		public const ushort FT_KEYPLAN						= 0x0112;

		/// <summary>
		/// Type: UInt32<br/>
		/// Device hardware ID on Symelor protected portable media (e.g. the MD^TM).
		/// </summary>
		/// <remarks>
		/// Info: Tag counter disabled!<br/>
		/// Tag length: 1 Byte
		/// </remarks>
		public const ushort FT_DEVICE_ID					= 0x0121;

		/// <summary>
		/// Type: Byte[]<br/>
		/// Salt Value payload.
		/// </summary>
		/// <remarks>
		/// Info: Tag counter disabled!<br/>
		/// Tag length: 16 Byte
		/// </remarks>
		public const ushort FT_SALT							= 0x0130;
	
		/// <summary>
		/// Type: Byte<br/>
		/// Master common identifier
		/// </summary>
		/// <remarks>
		/// Info: Tag counter disabled!<br/>
		/// Tag length: 1 Byte (?x)
		/// </remarks>
		public const ushort FT_LOGIN_MASTER					= 0x0132;
	
		/// <summary>
		/// Type: Byte<br/>
		/// Virtual Master type telegram
		/// </summary>
		/// <remarks>
		/// Info: Tag counter disabled!<br/>
		/// Tag length: 1 Byte (?x)
		/// </remarks>
		public const ushort FT_VIRTUAL_MASTER				= 0x0140;
	
		/// <summary>
		/// Type: Byte[20]<br/>
		/// SHA-1 hash over the clear text configuration data.
		/// </summary>
		/// <remarks>
		/// Info: Tag counter disabled!<br/>
		/// Tag length: 20 Byte
		/// </remarks>
		public const ushort FT_CONFIGURATION_HASH					= 0x0150;
		#endregion COMMON (Header)

		#region Data contents TAGS
		#region Part Activities
		/// <summary>
		/// Type: None<br/>
		/// Beginning of Activities SegmentID
		/// </summary>
		/// <remarks>
		/// Info: Tag counter enabled!<br/>
		/// Tag length: variable
		/// </remarks>
		public const ushort FT_ACT_MASTER					= 0x1003;

		/// <summary>
		/// Child tag of the FT_ACT_MASTER segment; the high byte 0x03 groups it with the other
		/// master entries.
		/// </summary>
		public const ushort FT_PRIME_MASTER					= 0x0301;

		/// <summary>
		/// Second master entry kind inside FT_ACT_MASTER, distinguished from FT_PRIME_MASTER only
		/// by the low byte.
		/// </summary>
		public const ushort FT_STAR_MASTER					= 0x0302;
	
		/// <summary>
		/// Type: None<br/>
		/// Beginning of Activities SegmentID
		/// </summary>
		/// <remarks>
		/// Info: Tag counter enabled!<br/>
		/// Tag length: variable
		/// </remarks>
		public const ushort FT_ACT_USER						= 0x1004;

		/// <summary>
		/// User tags share the high byte 0x04; they are children of the FT_ACT_USER segment.
		/// </summary>
		public const ushort FT_PRIME_USER					= 0x0401;

		/// <summary>
		/// The value 0x0402 is not defined between FT_PRIME_USER and FT_STAR_USER, so it must not
		/// be assumed to be free.
		/// </summary>
		public const ushort FT_STAR_USER					= 0x0403;

		/// <summary>
		/// Partial user entry; pairs with FT_PART_CURRENT_USER_NB in partial configuration files.
		/// </summary>
		public const ushort FT_PRIME_PART_USER				= 0x0404;

		/// <summary>
		/// Partial user entry of the second kind, next to FT_PRIME_PART_USER.
		/// </summary>
		public const ushort FT_STAR_PART_USER				= 0x0405;

		/// <summary>
		/// Child of FT_ACT_USER like the other 0x04xx tags.
		/// </summary>
		public const ushort FT_PART_CURRENT_USER_NB			= 0x0406;
		#region Time Profile Activities

		/// <summary>
		/// Type: None<br/>
		/// Beginning of Activities SegmentID
		/// </summary>
		/// <remarks>
		/// Info: Tag counter enabled!<br/>
		/// Tag length: variable
		/// </remarks>
		public const ushort FT_ACT_TIME_DATA			= 0x1005;

		/// <summary>
		/// Time tags use the high byte 0x05; the ones with a second nibble (0x051x, 0x052x, ...)
		/// sit below the 0x050x tag of the same digit.
		/// </summary>
		public const ushort FT_TIME_PROFILE				= 0x0501;

		/// <summary>
		/// Nested under FT_TIME_PROFILE, shown by the shared digit 1 in 0x0511.
		/// </summary>
		public const ushort FT_TIME_INDEX				= 0x0511;

		/// <summary>
		/// Nested under FT_TIME_PROFILE together with FT_TIME_INDEX.
		/// </summary>
		public const ushort FT_TIME_WINDOW				= 0x0512;

		/// <summary>
		/// Second time section; its children use 0x052x.
		/// </summary>
		public const ushort FT_TIME_FUNCTION			= 0x0502;

		/// <summary>
		/// Child of FT_TIME_FUNCTION.
		/// </summary>
		public const ushort FT_TIME_FUNCTION_FLAG		= 0x0521;

		/// <summary>
		/// Child of FT_TIME_FUNCTION; 0x0522 is not defined.
		/// </summary>
		public const ushort FT_TIME_PRO_RECREATION_TIME	= 0x0523;

		/// <summary>
		/// Special days section; its entries use 0x053x.
		/// </summary>
		public const ushort FT_SPECIAL_DAYS				= 0x0503;

		/// <summary>
		/// Entry of FT_SPECIAL_DAYS.
		/// </summary>
		public const ushort FT_SPECIAL_DAY_DATA			= 0x0531;

		/// <summary>
		/// Holiday section; its entries use 0x054x.
		/// </summary>
		public const ushort FT_HOLIDAY					= 0x0504;

		/// <summary>
		/// Entry of FT_HOLIDAY.
		/// </summary>
		public const ushort FT_HOLIDAY_DATA				= 0x0541;

		/// <summary>
		/// Stand-alone time tag without a child range.
		/// </summary>
		public const ushort FT_DAYLIGHT_SAVING_DATA		= 0x0505;

		/// <summary>
		/// Stand-alone time tag without a child range.
		/// </summary>
		public const ushort FT_TIME_ZONE_INDEX			= 0x0506;
		#endregion COMMON (Time Profile Activities)

		#region Mobile Key Activities

		/// <summary>
		/// Type: None<br/>
		/// Beginning of Activities SegmentID<br/>
		/// Reserved for Virtual Master Activities
		/// </summary>
		/// <remarks>
		/// Info: Tag counter enabled!<br/>
		/// Tag length: variable
		/// </remarks>
		public const ushort FT_ACT_MOBILE					= 0x1007;

		/// <summary>
		/// Mobile tags use the high byte 0x07 and belong to the FT_ACT_MOBILE segment.
		/// </summary>
		public const ushort FT_MOBILE_FLAGS					= 0x0701;

		/// <summary>
		/// Child of FT_ACT_MOBILE.
		/// </summary>
		public const ushort FT_MASTER_I_UID					= 0x0702;

		/// <summary>
		/// Child of FT_ACT_MOBILE.
		/// </summary>
		public const ushort FT_VK							= 0x0703;

		/// <summary>
		/// Child of FT_ACT_MOBILE; distinct from FT_TIME_ZONE_INDEX in the time segment.
		/// </summary>
		public const ushort FT_TIME_ZONE_INFO				= 0x0704;
		#endregion COMMON (Mobile Key Activities)

		#region Elostar released ID´s
		#endregion COMMON (Elostar released ID´s)

		#region Traceback Activities

		/// <summary>
		/// Type: none<br/>
		/// Reserved for Traceback activities
		/// </summary>
		/// <remarks>
		/// Info: Tag counter disabled!<br/>
		/// Tag length: variable<br/>
		/// </remarks>
		public const ushort FT_ACT_TRACEBACK			= 0x010A;

		/// <summary>
		/// Traceback tags use 0x0Axx, the same values as FT_EXTERN_MODE/ACTION/DELAY_TIME, so a tag
		/// can only be read by the segment it appears in.
		/// </summary>
		public const ushort FT_TRB_READ					= 0x0A01;

		/// <summary>
		/// Child of FT_ACT_TRACEBACK.
		/// </summary>
		public const ushort FT_TRACEBACK_HEADER			= 0x0A02;

		/// <summary>
		/// Child of FT_ACT_TRACEBACK.
		/// </summary>
		public const ushort FT_TRACEBACK_DATA			= 0x0A03;

		/// <summary>
		/// Child of FT_ACT_TRACEBACK.
		/// </summary>
		public const ushort FT_TRACEBACK_SETTINGS		= 0x0A04;

		/// <summary>
		/// Child of FT_ACT_TRACEBACK; it is placed apart at 0x0A10, leaving 0x0A05 to 0x0A0F
		/// unused.
		/// </summary>
		public const ushort FT_TRACEBACK_COMPACT_DATA	= 0x0A10;
		#endregion COMMON (Traceback Activities)

		#region Status Activities

		/// <summary>
		/// Type: None<br/>
		/// Beginning of Status Segment
		/// </summary>
		/// <remarks>
		/// Info: Tag counter enabled!<br/>
		/// Tag length: variable
		/// </remarks>
		public const ushort FT_ACT_STATUS				= 0x010B;

		/// <summary>
		/// Status tags use 0x0Bxx and overlap the FT_BOXLOCK_* values, so the enclosing segment
		/// decides the meaning. The value is an enumDNLD_STATUS.
		/// </summary>
		public const ushort FT_DNLD_STATUS				= 0x0B01;

		/// <summary>
		/// The value is an enumDNLD_MESSAGE.
		/// </summary>
		public const ushort FT_DNLD_MESSAGE				= 0x0B02;

		/// <summary>
		/// Child of FT_ACT_STATUS.
		/// </summary>
		public const ushort FT_DNLD_MESSAGE_INFO		= 0x0B03;

		/// <summary>
		/// Child of FT_ACT_STATUS.
		/// </summary>
		public const ushort FT_DNLD_TIMESTAMP			= 0x0B04;

		/// <summary>
		/// Child of FT_ACT_STATUS.
		/// </summary>
		public const ushort FT_DNLD_UID					= 0x0B05;

		/// <summary>
		/// Child of FT_ACT_STATUS.
		/// </summary>
		public const ushort FT_DNLD_SERIAL				= 0x0B06;

		/// <summary>
		/// Child of FT_ACT_STATUS.
		/// </summary>
		public const ushort FT_DNLD_BATTERY				= 0x0B07;

		/// <summary>
		/// Status copy of the device ID, separate from the FT_DEVICE_ID header tag.
		/// </summary>
		public const ushort FT_DNLD_DEVICE_ID			= 0x0B08;

		/// <summary>
		/// Child of FT_ACT_STATUS.
		/// </summary>
		public const ushort FT_DNLD_VERSION				= 0x0B09;

		/// <summary>
		/// Child of FT_ACT_STATUS.
		/// </summary>
		public const ushort FT_DNLD_LAST_PROGRAMMER_LOGIN	= 0x0B0A;

		/// <summary>
		/// Child of FT_ACT_STATUS.
		/// </summary>
		public const ushort FT_DNLD_LAST_CLOCK_SET		= 0x0B0B;

		/// <summary>
		/// Info tags start at 0x0B10, leaving a gap after 0x0B0B.
		/// </summary>
		public const ushort FT_DNLD_INFO_USER			= 0x0B10;

		/// <summary>
		/// Child of FT_ACT_STATUS.
		/// </summary>
		public const ushort FT_DNLD_INFO_MASTER			= 0x0B11;

		/// <summary>
		/// Child of FT_ACT_STATUS.
		/// </summary>
		public const ushort FT_DNLD_INFO_DATA			= 0x0B12;
		#endregion COMMON (Status Activities)

		#region Footer Activities

		/// <summary>
		/// Type: None<br/>
		/// Beginning of Footer Segment
		/// </summary>
		/// <remarks>
		/// Info: Tag counter enabled!<br/>
		/// Tag length: variable
		/// </remarks>
		public const ushort FT_FOOTER					= 0xEEDD;


		/// <summary>
		/// Type: UInt16<br/>
		/// CRC of whole file
		/// </summary>
		/// <remarks>
		/// Info: Tag counter disabled!<br/>
		/// Tag length: 2 Byte
		/// </remarks>
		public const ushort FT_FOOTER_HASH					= 0xDD01;

		/// <summary>
		/// Type: UInt32<br/>
		/// Master Identifier<br/>
		/// </summary>
		/// <remarks>
		/// Info: Tag counter disabled!<br/>
		/// Tag length: 4 Byte
		/// </remarks>
		public const ushort FT_FOOTER_PWD_VERIFICATION		= 0xDD02;

		#endregion COMMON (Footer Activities)
		#endregion BOTH TAGs (Data contents)
		#endregion COMMON

		#region ELO_CONFIG
		#region CONFIG
		#region Security TAGs
		#region Security Activities

		/// <summary>
		/// Type: None<br/>
		/// Beginning of Security Activities
		/// </summary>
		/// <remarks>
		/// Info: Tag counter enabled!<br/>
		/// Tag length: variable
		/// </remarks>
		public const ushort FT_ACT_SECURITY					= 0x010C;

		/// <summary>
		/// Type: Byte<br/>
		/// Anti Vandal protection level
		/// </summary>
		/// <remarks>
		/// Info: Tag counter disabled!<br/>
		/// Tag length: 1 Byte
		/// </remarks>
		public const ushort FT_AVC							= 0x0C01;
	
		/// <summary>
		/// Type: Byte<br/>
		/// Anti Vandal Protection.
		/// </summary>
		/// <remarks>
		/// Info: Tag counter disabled!<br/>
		/// Tag length: 1 Byte
		/// </remarks>
		public const ushort FT_AVC_ENABLED					= 0x0C02;

		/// <summary>
		/// Type: None<br/>
		/// Beginning of Status Segment
		/// </summary>
		/// <remarks>
		/// Info: Tag counter disabled!<br/>
		/// Tag length: variable
		/// </remarks>
		public const ushort FT_SPC							= 0x0C10;
	
		/// <summary>
		/// Type: Byte<br/>
		/// This flag is used for SymelorPlus and SignoPlus extention
		/// </summary>
		/// <remarks>
		/// Info: Tag counter disabled!<br/>
		/// Tag length: 1 Byte
		/// </remarks>
		public const ushort FT_DATA_CONSISTENCY				= 0x0C11;
		#endregion ELO CONFIG (Security Activities)

		#region Miscellaneous Activities

		/// <summary>
		/// Type: None<br/>
		/// Beginning of Miscellaneous Activities SegmentID
		/// </summary>
		/// <remarks>
		/// Info: Tag counter enabled!<br/>
		/// Tag length: variable
		/// </remarks>
		public const ushort FT_ACT_MISC						= 0x010D;

		/// <summary>
		/// Type: Byte<br/>
		/// Bolt oopenening time.
		/// If the locking system has a bolt as an interface to the operator, as with metal cabinet locks, the bolt can be locked for a specific period of time.
		/// </summary>
		/// <remarks>
		/// Info: Tag counter disabled!<br/>
		/// Tag length: 1 Byte
		/// </remarks>
		public const ushort FT_MISC_BOLT_OPEN_TIME			= 0x0D01;
	
		/// <summary>
		/// Type: Byte<br/>
		/// Leg LED Enable.
		/// </summary>
		/// <remarks>
		/// Info: Tag counter disabled!<br/>
		/// Tag length: 1 Byte
		/// </remarks>
		public const ushort FT_MISC_LED_ENABLED				= 0x0D02;

		/// <summary>
		/// Type: Byte<br/>
		/// Bolt acknowledge signal.
		/// </summary>
		/// <remarks>
		/// Info: Tag counter disabled!<br/>
		/// Tag length: 1 Byte
		/// </remarks>
		public const ushort FT_MISC_BUZZER_ENABLED			= 0x0D03;

		/// <summary>
		/// Type: Byte<br/>
		/// Auto response mode enable.
		/// </summary>
		/// <remarks>
		/// Info: Tag counter disabled!<br/>
		/// Tag length: 1 Byte
		/// </remarks>
		public const ushort FT_MISC_HACK_MODE_ENABLED		= 0x0D04;

		/// <summary>
		/// Type: Byte[]<br/>
		/// Programmer UID.  
		/// Used for CF-Card Download feature with fingerprint screen.
		/// </summary>
		/// <remarks>
		/// Info: Tag counter disabled!<br/>
		/// Tag length: variable
		/// </remarks>
		public const ushort FT_MISC_MODE_MODULE_UID			= 0x0D05;

		/// <summary>
		/// Type: Byte[]<br/>
		/// Configuration of the screen display messages.
		/// Controls the behavior of the clock at power restore.
		/// </summary>
		/// <remarks>Info: Tag counter disabled!<br/>Tag length: variable</remarks>
		public const ushort FT_MISC_TWIN_TIME_TERMINAL_MODE = 0x0D06;
		/// <summary>
		/// Child of FT_ACT_MISC with the next free 0x0Dxx value.
		/// </summary>
		public const ushort FT_MISC_MUATION_SIGNAL= 0x0D07;

		#endregion ELO CONFIG (Miscellaneous Activities)

		#region Blacklist Activities

		/// <summary>
		/// Type: None<br/>
		/// Beginning of Blacklist Activities SegmentID
		/// </summary>
		/// <remarks>
		/// Info: Tag counter enabled!<br/>
		/// Tag length: variable
		/// </remarks>
		public const ushort FT_ACT_BLACKLIST		= 0x1008;
		#region PRIME section
		/// <summary>
		/// Only blacklist child tag; it uses the 0x08xx range of FT_ACT_BLACKLIST.
		/// </summary>
		public const ushort FT_PRIME_BLACKLIST		= 0x0801;
		#endregion
		#endregion COMMON (Miscellaneous Activities)
		#endregion CONFIG
		#endregion ELO_CONFIG

		#region EST_CONFIG
		#region ExOS Activities

		/// <summary>
		/// Type: None<br/>
		/// Beginning of ExOS Activities SegmentID
		/// </summary>
		/// <remarks>
		/// Info: Tag counter enabled!<br/>
		/// Tag length: variable
		/// </remarks>
		public const ushort FT_ACT_EXOS_VN					= 0x1009;
	
		/// <summary>
		/// Type: Byte[]<br/>
		/// Search string validity
		/// </summary>
		/// <remarks>
		/// Info: Tag counter disabled!<br/>
		/// Tag length: variable
		/// </remarks>
		public const ushort FT_EXOS_SEARCH_STRING			= 0x0901;
	
		/// <summary>
		/// Type: UInt32<br/>
		/// Segment offset address
		/// </summary>
		/// <remarks>
		/// Info: Tag counter disabled!<br/>
		/// Tag length: 4 Byte
		/// </remarks>
		public const ushort FT_EXOS_SEGMENT_OFFSET			= 0x0902;
	
		/// <summary>
		/// Type: Byte<br/>
		/// Administrative area index<br/>
		/// Ein Elo Schloss kann immer mit genau einem Block im ExOS synchronisiert werden.
		/// </summary>
		/// <remarks>
		/// Info: Tag counter disabled!<br/>
		/// Tag length: 1 Byte
		/// </remarks>
		public const ushort FT_EXOS_ADMIN_AREA_INDEX		= 0x0903;
	
		/// <summary>
		/// Type: UInt16<br/>
		/// Actuator index<br/>
		/// Aktuatoren können mit mehreren Schlössern gleichzeitig synchronisiert werden.
		/// </summary>
		/// <remarks>
		/// Info: Tag counter disabled!<br/>
		/// Tag length: 2 Byte
		/// </remarks>
		public const ushort FT_EXOS_ACTUATOR_INDEX			= 0x0904;
	
		/// <summary>
		/// Type: Byte<br/>
		/// Validation end hour
		/// </summary>
		/// <remarks>
		/// Info: Tag counter disabled!<br/>
		/// Tag length: 1 Byte
		/// </remarks>
		public const ushort FT_EXOS_VALID_END_HOUR			= 0x0905;

		/// <summary>
		/// Type: Byte<br/>
		/// Validation duration index
		/// </summary>
		/// <remarks>
		/// Info: Tag counter disabled!<br/>
		/// Tag length: 1 Byte
		/// </remarks>
		public const ushort FT_EXOS_VALID_DUR_INDEX			= 0x0906;
	
		/// <summary>
		/// Type: UInt32<br/>
		/// Traceback full value
		/// </summary>
		/// <remarks>
		/// Info: Tag counter disabled!<br/>
		/// Tag length: 4 Byte
		/// </remarks>
		public const ushort FT_EXOS_TRCB_FULL_VAL			= 0x0907;
	
		/// <summary>
		/// Type: Byte<br/>
		/// Validation duration
		/// </summary>
		/// <remarks>
		/// Info: Tag counter disabled!<br/>
		/// Tag length: 1 Byte
		/// </remarks>
		public const ushort FT_EXOS_VALID_DURATION			= 0x0910;

		/// <summary>
		/// Type: Byte<br/>
		/// Actuator door groups (bit mask)
		/// </summary>
		/// <remarks>
		/// Info: Tag counter disabled!<br/>
		/// Tag length: 1 Byte
		/// Not evaluated for KA version YA05.00.xx.xx
		/// </remarks>
		public const ushort FT_EXOS_DOOR_GROUPS				= 0x09A0;
	
		/// <summary>
		/// Type: Byte<br/>
		/// Actuator open mode (bit mask)
		/// </summary>
		/// <remarks>
		/// Info: Tag counter disabled!<br/>
		/// Tag length: 1 Byte
		/// Not evaluated for KA version YA05.00.xx.xx
		/// </remarks>
		public const ushort FT_EXOS_VALIDATION_MODE			= 0x09A1;

		/// <summary>
		/// Values of FT_EXOS_VALIDATION_MODE, a single byte.
		/// </summary>
		public enum enumEXOS_VALIDATION_MODE {
			FT_VALIDATION_DEFAULT			= 0x00,
			FT_VALIDATION_ONE				= 0x01,
			FT_VALIDATION_MEDIA				= 0x02,
			FT_VALIDATION_ACTUATOR			= 0x03,
		}
    #endregion COMMON (ExOS Activities)
    #endregion EST_CONFIG

		#region PD_DIR
		#region Directory Activities

		/// <summary>
		/// Type: None<br/>
		/// Eine Directory Info aus dem Flash eines PD
		/// </summary>
		/// <remarks>
		/// Info: Tag counter enabled!<br/>
		/// Tag length: variable
		/// </remarks>
		public const ushort FT_PD_DIR_INFO					= 0x2001;

		/// <summary>
		/// Child of FT_PD_DIR_INFO; only these 0x02xx tags belong to the directory listing.
		/// </summary>
		public const ushort FT_DIR_INFO_FILE_LENGTH			= 0x0201;

		/// <summary>
		/// Child of FT_PD_DIR_INFO.
		/// </summary>
		public const ushort FT_DIR_INFO_FAT_NAME			= 0x0202;
		
		#endregion COMMON (Directory Activities)
		#endregion PD_DIR

		#region EXTERN

		#region Extern
		/// <summary>
		/// Type: None<br/>
		/// Beginning of Extern SegmentID, released ID
		/// </summary>
		/// <remarks>
		/// Info: Tag counter enabled!<br/>
		/// Tag length: variable
		/// </remarks>
		public const ushort FT_ACT_EXTERN					= 0x100A;


		/// <summary>
		/// These share 0x0A01 to 0x0A03 with FT_TRB_READ and the traceback tags, so they are only
		/// valid inside FT_ACT_EXTERN. The mode value is an enumEXTERN_MODE.
		/// </summary>
		public const ushort FT_EXTERN_MODE	   				= 0x0A01;
		/// <summary>
		/// The value is an enumEXTERN_ACTION.
		/// </summary>
		public const ushort FT_EXTERN_ACTION				= 0x0A02;
		/// <summary>
		/// Extern delay time.
		/// </summary>
		public const ushort FT_EXTERN_DELAY_TIME			= 0x0A03;

		/// <summary>
		/// Byte values of FT_EXTERN_MODE.
		/// </summary>
		public enum enumEXTERN_MODE {
			FT_EXTERN_MODE_OFF				= 0x00,
			FT_EXTERN_MODE_PRESSED			= 0x01,
			FT_EXTERN_MODE_DELAY			= 0x02,
			FT_EXTERN_MODE_TOGGLE			= 0x03,
		}

		/// <summary>
		/// Byte values of FT_EXTERN_ACTION.
		/// </summary>
		public enum enumEXTERN_ACTION {
			FT_EXTERN_ACTION_OPEN			= 0x00,
			FT_EXTERN_ACTION_CLOSED			= 0x01,
			FT_EXTERN_ACTION_MEDIA			= 0x02,
			FT_EXTERN_ACTION_ALLOWED		= 0x03,
		}
		#endregion EXTERN

		#region BOXLOCK
		#region Boxlock
		/// <summary>
		/// Type: None<br/>
		/// Beginning of Boxlock SegmentID
		/// </summary>
		/// <remarks>
		/// Info: Tag counter enabled!<br/>
		/// Tag length: variable
		/// </remarks>
		public const ushort FT_ACT_BOXLOCK						= 0x100B;
	
		/// <summary>
		/// Type: Byte[]<br/>
		/// Search string validity
		/// </summary>
		/// <remarks>
		/// Info: Tag counter disabled!<br/>
		/// Tag length: variable
		/// </remarks>
		public const ushort FT_BOXLOCK_SEARCH_STRING			= 0x0B01;
	
		/// <summary>
		/// Type: UInt32<br/>
		/// Segment offset address
		/// </summary>
		/// <remarks>
		/// Info: Tag counter disabled!<br/>
		/// Tag length: 4 Byte
		/// </remarks>
		public const ushort FT_BOXLOCK_SEGMENT_OFFSET			= 0x0B02;

		/// <summary>
		/// Boxlock tags reuse the FT_DNLD_* values 0x0B01 to 0x0B07, so they only have meaning
		/// inside FT_ACT_BOXLOCK.
		/// </summary>
		public const ushort FT_BOXLOCK_OPERATION_TIME			= 0x0B03;

		/// <summary>
		/// Child of FT_ACT_BOXLOCK.
		/// </summary>
		public const ushort FT_BOXLOCK_MAX_USAGE_DUR			= 0x0B04;

		/// <summary>
		/// Child of FT_ACT_BOXLOCK.
		/// </summary>
		public const ushort FT_BOXLOCK_NUMBER					= 0x0B05;

		/// <summary>
		/// The value is an enumBOXLOCK_TIME_MODE.
		/// </summary>
		public const ushort FT_BOXLOCK_TIME_MODE				= 0x0B06;

		/// <summary>
		/// The value is an enumBOXLOCK_OPERATION_MODE.
		/// </summary>
		public const ushort FT_BOXLOCK_OPERATION_MODE			= 0x0B07;

		/// <summary>
		/// Starts at 0x01, so 0 is not a valid time mode.
		/// </summary>
		public enum enumBOXLOCK_TIME_MODE {
			FT_BL_TM_NONE					= 0x01,
			FT_BL_TM_MANUAL					= 0x02,
			FT_BL_TM_USER_OPENS				= 0x03,
			FT_BL_TM_NO_USER_RIGHTS			= 0x04,
			FT_BL_TM_MAX_USAGE_DUR			= 0x05,
		}

		/// <summary>
		/// Starts at 0x01, so 0 is not a valid operation mode.
		/// </summary>
		public enum enumBOXLOCK_OPERATION_MODE {
			FT_BL_OP_TOGGLE					= 0x01,
			FT_BL_OP_MIXED					= 0x02,
			FT_BL_OP_STANDARD				= 0x03,
		}
		#endregion BOXLOCK
		#endregion



		/// <summary>
		/// Type: None<br/>
		/// End of Status Segment
		/// </summary>
		/// <remarks>
		/// Info: Tag counter disabled!<br/>
		/// Tag length: 0 Byte
		/// </remarks>
		public const ushort FT_END_TAG						= 0xFFAA;
    #endregion CFG

		#endregion COMM
		#endregion Tag Definitions

		#endregion Definitions
	}
}
