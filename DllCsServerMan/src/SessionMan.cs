/*
 * Declares the enumerations for session handling. SESSION_STAT is an internal list of connection
 * states whose values come from declaration order, starting at 0. VNPE_COMMAND_ID is a public enum
 * in which every member carries an explicit value, running from 0 through 115 with no gaps and no
 * repeats. Only constants are declared here, and neither enum holds state or runs code.
 */
using System.Security.Cryptography;

using NetworkLib;
using CommonLib;
using LogLib;


using Newtonsoft.Json;
using Newtonsoft.Json.Linq;


namespace DllCsServerMan
{
    /// <summary>
    /// The underlying type is int and the members get implicit values: STAT_INIT 0, STAT_CONNECTING
    /// 1, STAT_CONNECTED 2, STAT_DISCONNECTING 3, STAT_DISCONNECTED 4 and STAT_UNKNOWN 5. Inserting
    /// a member anywhere but the end shifts every later value, which matters wherever these numbers
    /// are stored or compared as integers.
    /// </summary>
    enum SESSION_STAT : int {
        STAT_INIT = 0,           // ÃÊ±â±¸µ¿ ½ÃÁ¡
        STAT_CONNECTING,     // ¿¬°á ÁøÇàÁß ÀÎÁö?
        STAT_CONNECTED,      // ¿¬°á ¿Ï·á ÈÄ
        STAT_DISCONNECTING,  // ¿¬°á Á¾·á ÁøÇàÁß 
        STAT_DISCONNECTED,   // ¿¬°á Á¾·á ¿Ï·á
        /// <summary>
        /// STAT_UNKNOWN is 5, one past STAT_DISCONNECTED; the trailing comma after it is allowed by
        /// C# and adds no member.
        /// </summary>
        STAT_UNKNOWN,
    }

	/// <summary>
	/// Numeric command identifiers exchanged with the server; the explicit values are what is
	/// carried, so existing numbers must not be changed or reused.
	/// </summary>
	public enum VNPE_COMMAND_ID
    {
        /// <summary>
        /// 0 means no command.
        /// </summary>
        CMD_NONE                    =      0,
        /// <summary>
        /// Login and logout are 1 and 2, and each value from here through 16 is one more than the
        /// member before it, so the order in source matches the numbers.
        /// </summary>
        CMD_LOGIN                   =      1,
        CMD_LOGOUT                  =      2,
        CMD_GET_CAPACITY            =      3,
        CMD_OBJECT_LIST             =      4,
        CMD_GET_OBJECT              =      5,
        CMD_ADD_OBJECT              =      6,
        CMD_DELETE_OBJECT           =      7,
        CMD_UPDATE_OBJECT           =      8,
        CMD_EXOBJECT_LIST           =      9,
        CMD_DATA_SEARCH_TOKEN       =      10,
        CMD_DATA_SEARCH             =      11,
        CMD_MEDIA_INFO              =      12,
        CMD_MEDIA_REQUEST           =      13,
        CMD_MEDIA_TALK_CONTROL      =      14,
        CMD_MEDIA_CONTROL           =      15,
        CMD_DEVICE_EVENT            =      16,

        /// <summary>
        /// Commands 17 to 26 cover camera menu, PTZ, preset, scan, pattern, OSD and HTTP download
        /// control.
        /// </summary>
        CMD_MENU                    =      17,
        CMD_PTZ                     =      18,
        CMD_PTZ_PWR                 =      19,
        CMD_PRESET                  =      20,
        CMD_AUTOPAN                 =      21,
        CMD_SCAN                    =      22,
        CMD_PATTERN                 =      23,
        CMD_OSD_TEXT                =      24,
        CMD_OSD_IMAGE               =      25,
        CMD_HTTP_DOWNLOAD           =      26,

        /// <summary>
        /// Commands from 27 on cover system administration: recording, backup, upgrade, time, PTZ
        /// positioning and device connection.
        /// </summary>
        CMD_GET_OBJECT_INFO         =      27,
        CMD_MEDIA_LINK              =      28,
        CMD_RECORD                  =      29,
        CMD_ALARM_OUT_CONTROL       =      30,
        CMD_AUTO_SCAN               =      31,
        CMD_IP_INSTALL              =      32,
        CMD_CONFIG_IMPORT           =      33,
        CMD_CONFIG_EXPORT           =      34,
        CMD_SW_UPGRADE              =      35,
        CMD_SYSTEM_INIT             =      36,
        CMD_LOG_SEARCH              =      37,
        CMD_BACKUP_CALCULATE        =      38,
        CMD_BACKUP_MANUAL           =      39,
        CMD_GET_INTERNET_TIME       =      40,
        CMD_SYSTEM_SHUT_DOWN        =      41,
        CMD_DELETE_RECORD_DATA      =      42,
        CMD_BACKUP_FTP_TEST         =      43,
        CMD_DDNS_TEST               =      44,
        CMD_BACKUP_CANCEL           =      45,
        CMD_AUTO_DISK_DIST          =      46,
        CMD_DEVICE_CONNECT          =      47,
        CMD_SERVICE_RESTART         =      48,
        CMD_EMAIL_TEST              =      49,
        /// <summary>
        /// CMD_HEARTBEAT is 50. Because every value is written out, moving lines around changes
        /// nothing that is carried, but editing the number does.
        /// </summary>
        CMD_HEARTBEAT               =      50,
        CMD_WINDOWS_LOGON           =      51,
        CMD_LOG_DELETE              =      52,
        CMD_GET_IV_RULE             =      53,
        CMD_PTZ_AREA_ZOOM           =      54,
        CMD_PTZ_ZOOM_1x             =      55,
        CMD_DEVICE_RECONNECT        =      56,
        CMD_AREA_ZOOM_HISTORY       =      57,
        CMD_PTZ_SWING               =      58,
        CMD_PTZ_TOUR                =      59,
        CMD_PANORAMA_GET            =      60,
        CMD_PANORAMA_CREATE         =      61,
        CMD_GET_TIMEZONE_INFO       =      62,
        CMD_AREA_ZOOM_ABSOLUTE      =      63,
        CMD_PTZ_IMAGE_GET           =      64,
        CMD_NTP_SERVER_START        =      65,
        CMD_NTP_SERVER_STOP         =      66,
        CMD_GET_SETUP_AUTH          =      67,
        CMD_RET_SETUP_AUTH          =      68,
        CMD_GET_ABS_SETUP_AUTH      =      69,
        CMD_GET_EXTERNAL_CONTROL_INFO=     70,
        CMD_EXTERNAL_CONTROL        =      71,
        CMD_PTZ_AUTORUN             =      72,
        /// <summary>
        /// Position commands come in get/set pairs with the get on the lower value: 73/74 plain,
        /// 76/77 with speed, 81/82 with speed and focus, and 102/103 normalized.
        /// </summary>
        CMD_PTZ_GET_POS             =      73,
        CMD_PTZ_SET_POS             =      74,
        CMD_DEVICE_POWER_RESTART    =      75,
        CMD_PTZ_GET_POS_SPEED       =      76,
        CMD_PTZ_SET_POS_SPEED       =      77,
        CMD_OVERLAP_TRACK_NUM       =      78,
        CMD_DAY_NIGHT_GET           =      79,
        CMD_DAY_NIGHT_SET           =      80,
        CMD_PTZ_GET_POS_SPEED_FOCUS =      81,
        CMD_PTZ_SET_POS_SPEED_FOCUS =      82,
        /// <summary>
        /// CMD_DEVICE_DISCONNECT is 83, a separate identifier from CMD_DEVICE_CONNECT at 47 and
        /// CMD_DEVICE_RECONNECT at 56.
        /// </summary>
        CMD_DEVICE_DISCONNECT       =      83,
        CMD_GET_SNMP                =      84,
        CMD_MG_CONNECT_COMPLETED    =      85,
        /// <summary>
        /// The *_RES_OK identifiers are separate commands from the requests they follow (36, 33,
        /// 111), each with its own number.
        /// </summary>
        CMD_SYSTEM_INIT_RES_OK      =      86,        
        CMD_CONFIG_IMPORT_RES_OK    =      87,
		CMD_FORENSIC_SEARCH         =      88,
        /// <summary>
        /// CMD_MEDIA_REQUEST2 is a separate identifier from CMD_MEDIA_REQUEST (13); both stay
        /// defined.
        /// </summary>
        CMD_MEDIA_REQUEST2          =      89,
        /// <summary>
        /// Image and tracking commands 90 to 101 group an options query with get and set.
        /// Enhancements use 90/91/92 and camera uses 93/94/95. Autotracking uses 96 for options, 97
        /// for control, 98 for get and 99 for set, and focus uses 100/101 for options and control.
        /// </summary>
        CMD_IMAGE_ENHANCEMENTS_OPTION=     90,
        CMD_IMAGE_ENHANCEMENTS_GET  =      91,
        CMD_IMAGE_ENHANCEMENTS_SET  =      92,
        CMD_IMAGE_CAMERA_OPTIONS    =      93,
		CMD_IMAGE_CAMERA_GET        =      94,
        CMD_IMAGE_CAMERA_SET        =      95,
        CMD_AUTOTRACKING_OPTIONS    =      96,
        CMD_AUTOTRACKING_CONTROL    =      97,
        CMD_AUTOTRACKING_GET        =      98,
        CMD_AUTOTRACKING_SET        =      99,
        CMD_IMAGE_FOCUS_OPTIONS     =     100,
        CMD_IMAGE_FOCUS_CONTROL     =     101,
        CMD_PTZ_GET_POS_NORMALIZE   =     102,
        CMD_PTZ_SET_POS_NORMALIZE   =     103,
        CMD_DEFOG                   =     104,
        /// <summary>
        /// Bookmark commands 105 to 108 run add, update, delete and get, in that numeric order.
        /// </summary>
        CMD_ADD_BOOKMARK            =     105,
        CMD_UPDATE_BOOKMARK         =     106,
        CMD_DELETE_BOOKMARK         =     107,
        CMD_GET_BOOKMARK            =     108,
        CMD_THUMBNAIL               =     109,
        CMD_GET_MONITORING_INFO     =     110,
        CMD_CAMERA_CONFIG_IMPORT    =     111,      
        CMD_CAMERA_CONFIG_EXPORT    =     112,        
        /// <summary>
        /// 113 is the RES_OK partner of CMD_CAMERA_CONFIG_IMPORT at 111; it sits two above it
        /// because CMD_CAMERA_CONFIG_EXPORT takes 112.
        /// </summary>
        CMD_CAMERA_CONFIG_IMPORT_RES_OK=  113,
        CMD_ALARM_OUT_SETUP         =     114,
        /// <summary>
        /// New commands belong after 115 so existing values stay the same.
        /// </summary>
        CMD_GET_THUMBNAIL_LIST		= 	  115,

    }
}
