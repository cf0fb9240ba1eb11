using System;

namespace CommonLib
{
    /// <summary>
    /// Kind of unit an event type belongs to in the event table.
    /// </summary>
    public enum UNIT_TYPE : uint
    {
        NONE = 0,
        MEDIA_DEVICE,
        DIVICE_SYSTEM,
        CAMERA,
        VIDEO_INPUT,
        INPUT_UNIT,
        OUTPUT_UNIT,
        COM_UNIT,
        INTERNAL_OUTPUT_UNIT,
        EXTEND_UNIT,
        CMS_DEVICE,
        CMS_RFID_READER,
        TSM_SERVER,
        GMAP_TSM,
        UNIT_TYPE_TSM_UNIT,
        UNIT_TYPE_ACS,
        UNIT_TYPE_DOOR_CONTORLLER,
        UNIT_TYPE_INTRUSION_DETECT,
        UNIT_TYPE_EXTENSION_UNIT,
        UN_ENGINE_VCA_LOG_AREA,
        UN_ENGINE_VCA_LOG_VFD,
        UN_ENGINE_VCA_LOG_LINE,
        UN_ENGINE_VCA_LOG_TRIPWIRE,
        UN_CHEMICAL_ERROR,
    }

    /// <summary>
    /// State of a stored log entry in the event viewer.
    /// </summary>
    public enum CONFIRM_STATUS : uint
    {
        NONE = 0,
        LOG = 1,
        NEW = 2,
        TRANSFER = 4,
        CONFIRMED = 16,
    }

    /// <summary>
    /// Order of the date parts in the client's date texts.
    /// </summary>
    public enum DATE_FORMAT_TYPE : uint
    {
        DATE_FORMAT_YY_MM_DD = 0,
        DATE_FORMAT_MM_DD_YY,
        DATE_FORMAT_DD_MM_YY,
        DATE_GENERAL = DATE_FORMAT_YY_MM_DD,
        TYPE1 = DATE_FORMAT_YY_MM_DD,
    }

    /// <summary>
    /// Time part of the client's date texts: TIME_FORMAT_24 shows hours and minutes only.
    /// </summary>
    public enum TIME_FORMAT_TYPE : uint
    {
        TIME_FORMAT_24_HOURS = 0,
        TIME_FORMAT_24,
        TIME_GENERAL = TIME_FORMAT_24_HOURS,
        TYPE1 = TIME_FORMAT_24_HOURS,
    }

    /// <summary>
    /// Licensed capabilities.
    /// </summary>
    public enum LICENSE_CAP : uint
    {
        NONE = 0,
        CAP_ALBUM,
        CAP_CHEMICAL,
        MEDIAGW_TRANSC,
        TRANSACTIONANALYZE,
        // The mobile transcoding that MediaAgent checks is the gateway's transcoder licence.
        LC_MOBILE_TRANSCODING = MEDIAGW_TRANSC,
    }

    /// <summary>
    /// Features of the licence key the gateway logs in to.
    /// </summary>
    public enum LICENSE_FEATURE_ID : int
    {
        TRANSCODER = 1,
    }

    /// <summary>
    /// Switches of the client's ini file.
    /// </summary>
    public static class INI_VALUE
    {
        /// <summary>
        /// Lets the user type into the editable entry of a drop-down list.
        /// </summary>
        public static bool CONSOLE_USEGOPGUI = false;
    }
}
