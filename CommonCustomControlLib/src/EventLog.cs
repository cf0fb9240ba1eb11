/*
 * Provides the comparers and display helpers behind an event log grid built on DataGridView.
 * PriorityComparer orders rows by the priority held in each row's Tag object. RowComparer orders
 * rows by the Tag of one chosen cell, trying numeric, image, date-time, integer and text
 * comparisons in turn, and breaks ties with the Tag of column 0. Both take DataGridViewRow objects
 * through IComparer, fix their direction when constructed, and put rows with a missing tag after
 * rows that have one, whatever the direction. SystemControl formats times for display, reads event
 * colours from the shared DataCenter event table, and picks an icon for each record,
 * intelligent-video or log type, cropped to at most 18 pixels wide.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using CommonLib;
using CommonLib.Channels;
using CommonCustomControlLib.Properties;

namespace CommonCustomControlLib
{
    #region Custom property sorting interface
    /// <summary>
    /// Orders grid rows by the numeric priority in the EventLogTagObj stored in each row's Tag.
    /// With Ascending, a higher priority value sorts first, because CompareIndex below returns 1
    /// when the first value is the smaller one.
    /// </summary>
    internal class PriorityComparer : IComparer
    {
        /// <summary>
        /// Sign applied to every comparison of two tagged rows: 1 keeps CompareIndex's order and -1
        /// reverses it.
        /// </summary>
        int sortOrderModifier = 1;
        private object _lock = new object();  

        public PriorityComparer(SortOrder sortOrder)
        {
            lock (_lock)
            {
                // Only Descending flips the sign. Ascending and SortOrder.None both leave the
                // modifier at 1.
                if (sortOrder == SortOrder.Descending)
                {
                    sortOrderModifier = -1;
                }
                else if (sortOrder == SortOrder.Ascending)
                {
                    sortOrderModifier = 1;
                }
            }
        }
        #region IComparer Members

        public int Compare(object x, object y)
        {
            // The casts throw InvalidCastException if anything other than DataGridViewRow objects
            // is passed in.
            DataGridViewRow DataGridViewRow1 = (DataGridViewRow)x;
            DataGridViewRow DataGridViewRow2 = (DataGridViewRow)y;

            // The as operator yields null when a row's Tag is missing or of another type, so such
            // rows reach the null branch instead of throwing.
            CommonCustomControlLib.CustomControls.Event.EventLogTagObj tag1 = DataGridViewRow1.Tag as CommonCustomControlLib.CustomControls.Event.EventLogTagObj;
            CommonCustomControlLib.CustomControls.Event.EventLogTagObj tag2 = DataGridViewRow2.Tag as CommonCustomControlLib.CustomControls.Event.EventLogTagObj;

            // This result is returned without sortOrderModifier, so rows lacking a tag stay at the
            // bottom in both directions. Two untagged rows compare equal.
            if (IsContainNull(tag1, tag2))
            {
                int result = CompareNull(tag1, tag2);
                return result;
            }
            // The priorities are read as int and handed to CompareIndex boxed, which parses their
            // string form again as uint.
            int nEventPriority1 = 0;
            int nEventPriority2 = 0;

            if (tag1 != null) nEventPriority1 = tag1.nEventPriority;
            if (tag2 != null) nEventPriority2 = tag2.nEventPriority;

            // Example: priorities 3 and 1 give CompareIndex(3, 1) = -1, so with Ascending the
            // priority-3 row comes first. Descending turns the result into 1 and puts the
            // priority-1 row first.
            return CompareIndex(nEventPriority1, nEventPriority2) * sortOrderModifier;
        }

        /// <summary>
        /// Puts null after non-null. A null x with a set y returns 1, so x sorts later. The reverse
        /// returns -1, and two nulls or two set values return 0.
        /// </summary>
        private int CompareNull(object x, object y)
        {
            if (x == null && y != null)
            {
                return 1;
            }
            else if (x != null && y == null)
            {
                return -1;
            }
            else
            {
                return 0;
            }
        }

        private bool IsContainNull(object x, object y)
        {
            if (x == null || y == null)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Compares the two values as uint through their string form, with the sign reversed: a
        /// smaller first argument returns 1 and a larger one returns -1. If either string does not
        /// parse as uint, for example a negative priority such as -2, the result is 0 and the rows
        /// count as equal.
        /// </summary>
        private int CompareIndex(object x, object y)
        {
            int resultindex = 0;
            uint nX = 0;
            uint nY = 0;
            if (uint.TryParse(x.ToString(), out nX) && uint.TryParse(y.ToString(), out nY))
            {
                if (nX < nY)
                {
                    resultindex = 1;
                }
                else if (nX > nY)
                {
                    resultindex = -1;
                }
                else
                {
                    resultindex = 0;
                }
            }
            return resultindex;
        }

        #endregion
    }

    #endregion

    #region Custom sorting interface
    /// <summary>
    /// Orders grid rows by the Tag of the cell at one column index chosen at construction. The tag
    /// values decide which kind of comparison is used, and the Tag of column 0 settles rows that
    /// tie.
    /// </summary>
    internal class RowComparer : IComparer
    {
        int sortOrderModifier = 1;
        /// <summary>
        /// The column whose cell Tag drives every comparison. It has to be a valid index into each
        /// row's Cells, or the indexer throws when Compare runs.
        /// </summary>
        int nsortOrderColumnIndex = -1;
        private object _lock = new object();  

        public RowComparer(SortOrder sortOrder, int sortOrderColumnIndex)
        {
            lock (_lock)
            {
                // As in PriorityComparer, only Descending reverses the order. The column index is
                // stored on every path, replacing the -1 default.
                if (sortOrder == SortOrder.Descending)
                {
                    sortOrderModifier = -1;
                }
                else if (sortOrder == SortOrder.Ascending)
                {
                    sortOrderModifier = 1;
                }
                nsortOrderColumnIndex = sortOrderColumnIndex;
            }
        }

        #region IComparer Members

        public int Compare(object x, object y)
        {
            // Serialises Compare calls made on this same instance. The lock object belongs to the
            // instance, so separate comparers do not block each other.
            lock (_lock)
            {
                // The casts throw InvalidCastException for anything that is not a DataGridViewRow.
                DataGridViewRow DataGridViewRow1 = (DataGridViewRow)x;
                DataGridViewRow DataGridViewRow2 = (DataGridViewRow)y;

                // These starting values are overwritten by the DateTime.TryParse calls below and
                // only serve as their out targets.
                DateTime time1 = DateTime.Now;
                DateTime time2 = DateTime.Now;

                object Obj1 = DataGridViewRow1.Cells[nsortOrderColumnIndex].Tag;
                object Obj2 = DataGridViewRow2.Cells[nsortOrderColumnIndex].Tag;
                // Rows whose cell Tag is null go to the bottom regardless of direction, because
                // the modifier is not applied to this early result.
                if (IsContainNull(Obj1, Obj2))
                {
                    int result2 = CompareNull(Obj1, Obj2);
                    return result2;
                }
                /// System index time special handling
                if (nsortOrderColumnIndex == 0 || nsortOrderColumnIndex == 5)
                {
                    // Columns 0 and 5 are compared as unsigned numbers when both tags' strings
                    // parse as uint, so 7 sorts before 12 rather than after it as text would put
                    // it. If either tag fails to parse, control falls through to the general
                    // checks below.
                    uint nOne = 0, nTwo = 0;
                    if (uint.TryParse(Obj1.ToString(), out nOne) && uint.TryParse(Obj2.ToString(), out nTwo))
                    {
                        // This class's CompareIndex returns natural order (1 when the first value
                        // is larger), unlike the reversed helper in PriorityComparer.
                        return CompareIndex(DataGridViewRow1.Cells[nsortOrderColumnIndex].Tag, DataGridViewRow2.Cells[nsortOrderColumnIndex].Tag) * sortOrderModifier;
                    }
                }

                // The checks below run in a fixed order and the first match decides: exact Bitmap
                // type, then any tag whose string parses as a date-time, then exact int type, then
                // text. A tag is therefore compared as a date whenever its string parses as one,
                // even if its type is int.
                int result = 0;
                /// Event category, priority etc. sort the picture
                if (DataGridViewRow1.Cells[nsortOrderColumnIndex].Tag.GetType() == typeof(Bitmap) && DataGridViewRow2.Cells[nsortOrderColumnIndex].Tag.GetType() == typeof(Bitmap))
                {
                    if (IsContainNull(DataGridViewRow1.Cells[nsortOrderColumnIndex].Tag, DataGridViewRow2.Cells[nsortOrderColumnIndex].Tag))
                    {
                        result = CompareNull(DataGridViewRow1.Cells[nsortOrderColumnIndex].Tag, DataGridViewRow2.Cells[nsortOrderColumnIndex].Tag);
                        return result;
                    }
                    // Bitmap keeps the default ToString, so both strings are the type name and
                    // this comparison gives 0. Image columns are therefore ordered by the column 0
                    // tie-break below.
                    result = String.Compare(DataGridViewRow1.Cells[nsortOrderColumnIndex].Tag.ToString(), DataGridViewRow2.Cells[nsortOrderColumnIndex].Tag.ToString());
                }
                else if (DateTime.TryParse(DataGridViewRow1.Cells[nsortOrderColumnIndex].Tag.ToString(), out time1) && DateTime.TryParse(DataGridViewRow2.Cells[nsortOrderColumnIndex].Tag.ToString(), out time2))
                {
                    if (IsContainNull(time1, time2))
                    {
                        result = CompareNull(time1, time2);
                        return result;
                    }

                    // DateTime.TryParse read both strings with the current culture, and
                    // DateTime.Compare orders them chronologically, earlier first before the
                    // modifier is applied.
                    result = DateTime.Compare(time1, time2);
                }
                /// event source
                else if (DataGridViewRow1.Cells[nsortOrderColumnIndex].Tag.GetType() == typeof(int) && DataGridViewRow2.Cells[nsortOrderColumnIndex].Tag.GetType() == typeof(int))
                {
                    // Reached only when both tags are boxed int exactly. A uint or long tag goes
                    // to the text branch instead, and Convert.ToInt32 here just unboxes the value.
                    int n1 = Convert.ToInt32(DataGridViewRow1.Cells[nsortOrderColumnIndex].Tag);
                    int n2 = Convert.ToInt32(DataGridViewRow2.Cells[nsortOrderColumnIndex].Tag);
                    if (n1 > n2)
                    {
                        result = 1;
                    }
                    else if (n1 < n2)
                    {
                        result = -1;
                    }
                    else
                    {
                        result = 0;
                    }
                }
                else
                {
                    // Fallback culture-sensitive comparison of the tags' string forms under the
                    // current culture. Numbers stored as strings therefore sort by characters, so
                    // "10" comes before "9".
                    result = String.Compare(DataGridViewRow1.Cells[nsortOrderColumnIndex].Tag.ToString(), DataGridViewRow2.Cells[nsortOrderColumnIndex].Tag.ToString());
                }

                // Tie-break on the column 0 Tag, in ascending numeric order for int and for uint
                // tags. Any other tag type leaves the tie at 0. The tie result is also multiplied
                // by sortOrderModifier below, so tied rows reverse along with the rest.
                if (result == 0 && DataGridViewRow1.Cells[0].Tag.GetType() == typeof(int) && DataGridViewRow2.Cells[0].Tag.GetType() == typeof(int))
                {
                    int n1 = 0;
                    int.TryParse(DataGridViewRow1.Cells[0].Tag.ToString(), out n1);
                    int n2 = 0;
                    int.TryParse(DataGridViewRow2.Cells[0].Tag.ToString(), out n2);
                    if (n1 > n2)
                    {
                        result = 1;
                    }
                    else if (n1 < n2)
                    {
                        result = -1;
                    }
                    else
                    {
                        result = 0;
                    }
                }
                else if (result == 0 && DataGridViewRow1.Cells[0].Tag.GetType() == typeof(uint) && DataGridViewRow2.Cells[0].Tag.GetType() == typeof(uint))
                {
                    uint n1 = 0;
                    uint.TryParse(DataGridViewRow1.Cells[0].Tag.ToString(), out n1);
                    uint n2 = 0;
                    uint.TryParse(DataGridViewRow2.Cells[0].Tag.ToString(), out n2);
                    if (n1 > n2)
                    {
                        result = 1;
                    }
                    else if (n1 < n2)
                    {
                        result = -1;
                    }
                    else
                    {
                        result = 0;
                    }
                }

                // The one place where the direction is applied to a non-null result, covering both
                // the main comparison and the tie-break.
                return result * sortOrderModifier;
            }
        }


        private bool IsContainNull(object x, object y)
        {
            if (x == null || y == null)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Same rule as PriorityComparer's helper: a null first argument returns 1, so it sorts
        /// after a set value.
        /// </summary>
        private int CompareNull(object x, object y)
        {
            if (x == null && y != null)
            {
                return 1;
            }
            else if (x != null && y == null)
            {
                return -1;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Natural ascending order of the two values as uint, so 12 against 7 gives 1. Tags that do
        /// not parse as uint, such as negative or non-numeric strings, give 0.
        /// </summary>
        private int CompareIndex(object x, object y)
        {
            int resultindex = 0;
            uint nX = 0;
            uint nY = 0;
            if (uint.TryParse(x.ToString(), out nX) && uint.TryParse(y.ToString(), out nY))
            {

                if (nX > nY)
                {
                    resultindex = 1;
                }
                else if (nX < nY)
                {
                    resultindex = -1;
                }
                else
                {
                    resultindex = 0;
                }
            }
            return resultindex;
        }
        #endregion
    }
    #endregion
    #region
    /// <summary>
    /// System control value conversion interface
    /// </summary>
    public class SystemControl
    {  /// <summary>
        /// Converts the time to the specified format.
        /// </summary>
        /// <param name="_datetime">The _datetime.</param>
        /// <param name="_format">The _format.</param>
        /// <returns>String.</returns>
        public static String ConvertDateTimeFormat(DateTime _datetime, DATE_FORMAT_TYPE _format, TIME_FORMAT_TYPE _timeformat)
        {
            // The date format sets the order of the date fields, and the time format sets the
            // precision. TIME_FORMAT_24 gives hours and minutes only, any other value adds
            // seconds, and every pattern uses HH, the 00 to 23 hour. A time of 14:05:09 therefore
            // renders as 14:05 or as 14:05:09.
            String strTime;
            if (_format == DATE_FORMAT_TYPE.DATE_FORMAT_MM_DD_YY)
            {
                if (_timeformat == TIME_FORMAT_TYPE.TIME_FORMAT_24)
                {
                    // String.Format uses the current culture, so the ':' in each pattern is
                    // written as that culture's time separator, while '-' is copied literally.
                    strTime = String.Format("{0:MM-dd-yyyy HH:mm}", _datetime);
                }
                else
                {
                    strTime = String.Format("{0:MM-dd-yyyy HH:mm:ss}", _datetime);
                }
            }
            else if (_format == DATE_FORMAT_TYPE.DATE_FORMAT_DD_MM_YY)
            {
                if (_timeformat == TIME_FORMAT_TYPE.TIME_FORMAT_24)
                {
                    strTime = String.Format("{0:dd-MM-yyyy HH:mm}", _datetime);
                }
                else
                {
                    strTime = String.Format("{0:dd-MM-yyyy HH:mm:ss}", _datetime);
                }
            }
            else if (_format == DATE_FORMAT_TYPE.DATE_FORMAT_YY_MM_DD)
            {
                if (_timeformat == TIME_FORMAT_TYPE.TIME_FORMAT_24)
                {
                    strTime = String.Format("{0:yyyy-MM-dd HH:mm}", _datetime);
                }
                else
                {
                    strTime = String.Format("{0:yyyy-MM-dd HH:mm:ss}", _datetime);
                }
            }
            else
            {
                // Any date format not matched above falls back to the same year-first layout as
                // DATE_FORMAT_YY_MM_DD.
                if (_timeformat == TIME_FORMAT_TYPE.TIME_FORMAT_24)
                {
                    strTime = String.Format("{0:yyyy-MM-dd HH:mm}", _datetime);
                }
                else
                {
                    strTime = String.Format("{0:yyyy-MM-dd HH:mm:ss}", _datetime);
                }
            }

            return strTime;

        }

        /// <summary>
        /// Each call goes through DataCenter.GetInstance() and the event table's Get, so the colour
        /// is whatever that table holds for the log type at the time of the call.
        /// </summary>
        public static Color GetEventColor(LOG_TYPE LogType)
        {
            return DataCenter.GetInstance().EvtTable.Get(LogType).m_Color;
        }

        /// <summary>
        /// Maximum width in pixels of every icon that SelectImage returns. Wider sources are
        /// cropped to their left 18 columns, and narrower ones keep their own width. The field is
        /// static and not readonly, so a change affects all three overloads.
        /// </summary>
        static int IMAGE_WIDTH = 18;
        /// <summary>
        /// Returns the corresponding picture by alarm type
        /// </summary>
        /// <param name="recType"></param>
        /// <returns></returns>
        public static Image SelectImage(RECORD_TYPE recType)
        {
            // Maps a recording type to its icon. Both EMMC types share the SD card icon, and any
            // other value gets the group icon.
            Bitmap image1 = null;
            if (recType == RECORD_TYPE.RECORD_TYPE_ALERT)
            {
                image1 = (Resources.bottomframe_icon_alram);
            }
            else if (recType == RECORD_TYPE.RECORD_TYPE_LOST)
            {
                image1 = (Resources.bottomframe_icon_videoloss);
            }
            else if (recType == RECORD_TYPE.RECORD_TYPE_IV)/// intelligent video
            {
                image1 = (Resources.bottomframe_icon_iv);
            }
            else if (recType == RECORD_TYPE.RECORD_TYPE_AD)
            {
                image1 = (Resources.bottomframe_icon_audiodetection);
            }
            else if (recType == RECORD_TYPE.RECORD_TYPE_MOTION)
            {
                image1 = (Resources.bottomframe_icon_motion);
            }
            else if (recType == RECORD_TYPE.RECORD_TYPE_MANUAL)
            {
                image1 = (Resources.bottomframe_icon_manual);
            }
            else if (recType == RECORD_TYPE.RECORD_TYPE_SCHEDULE)
            {
                image1 = (Resources.bottomframe_icon_schedule);
            }
            else if (recType == RECORD_TYPE.RECORD_TYPE_EMMC_JPEG)
            {
                image1 = (Resources.bottomframe_icon_sdcard);
            }
            else if (recType == RECORD_TYPE.RECORD_TYPE_EMMC_H264)
            {
                image1 = (Resources.bottomframe_icon_sdcard);
            }
            else
            {
                image1 = (Resources.setup_tree_icon_group);
            }
            int imageWidth = IMAGE_WIDTH;
            // A missing resource is replaced by a 1×1 bitmap, so the crop and Clone below still
            // have a source instead of failing on null.
            if (image1 == null)
            {
                image1 = new Bitmap(1, 1);
            }
            // Clamps the crop width so the rectangle never extends past the source, which
            // Bitmap.Clone rejects. For example, a 24-pixel-wide icon is cut to 18 columns, and a
            // 16-pixel icon keeps all 16.
            if (imageWidth > image1.Width)
            {
                imageWidth = image1.Width;
            }
            RectangleF cloneRect = new RectangleF(0, 0, imageWidth, image1.Height);

            // Clone returns a new 32-bit ARGB bitmap of the cropped area at full height, so each
            // call hands the caller a separate image.
            Image newImage = image1.Clone(cloneRect, System.Drawing.Imaging.PixelFormat.Format32bppArgb);

            return newImage;
        }

        public static Image SelectImage(IV_EVENT_TYPE ivType)
        {
            // Maps an intelligent-video event type to its icon. Appearing and disappearing share
            // one icon, and abnormal detection gets the same generic IV icon as unlisted types.
            Bitmap image1 = null;
            if (ivType == IV_EVENT_TYPE.IV_EVENT_TYPE_DETECT_FACE)/// Face detection
            {
                image1 = (Resources.event_leftframe_icon_facedetect);
            }
            else if (ivType == IV_EVENT_TYPE.IV_EVENT_TYPE_TRACKING_OBJECT)/// event tracking 
            {
                image1 = (Resources.event_leftframe_icon_tracking);
            }
            else if (ivType == IV_EVENT_TYPE.IV_EVENT_TYPE_PASSING)///through
            {
                image1 = (Resources.bottomframe_icon_passing);
            }
            else if (ivType == IV_EVENT_TYPE.IV_EVENT_TYPE_ENTERING)///enter
            {
                image1 = (Resources.setup_tree_icon_entering);
            }
            else if (ivType == IV_EVENT_TYPE.IV_EVENT_TYPE_EXITING)///exit
            {
                image1 = (Resources.event_leftframe_icon_exiting);
            }
            else if (ivType == IV_EVENT_TYPE.IV_EVENT_TYPE_APPEARING)///Appear
            {
                image1 = (Resources.event_leftframe_icon_appear_diappear);
            }
            else if (ivType == IV_EVENT_TYPE.IV_EVENT_TYPE_DISAPPEARING)///Disappear
            {
                image1 = (Resources.event_leftframe_icon_appear_diappear);
            }
            else if (ivType == IV_EVENT_TYPE.IV_EVENT_TYPE_SCENE_CHANGING)///Scene Change
            {
                image1 = (Resources.bottomframe_icon_scene_change);
            }
            else if (ivType == IV_EVENT_TYPE.IV_EVENT_TYPE_ABNORMAL_DETECTION)///Anomaly detection
            {
                image1 = (Resources.bottomframe_icon_iv);
            }
            else
            {
                image1 = (Resources.bottomframe_icon_iv);
            }
            int imageWidth = IMAGE_WIDTH;
            // Same null guard, width clamp to IMAGE_WIDTH and 32-bit clone as the record-type
            // overload.
            if (image1 == null)
            {
                image1 = new Bitmap(1, 1);
            }
            if (imageWidth > image1.Width)
            {
                imageWidth = image1.Width;
            }
            RectangleF cloneRect = new RectangleF(0, 0, imageWidth, image1.Height);

            Image newImage = image1.Clone(cloneRect, System.Drawing.Imaging.PixelFormat.Format32bppArgb);

            return newImage;
        }

        public static Image SelectImage(LOG_TYPE strTypeName)
        {
            // Explicit log types are matched first in a fixed chain, and the first match wins.
            // Only types not listed anywhere in it reach the unit-type checks further down.
            Bitmap image1 = null;
            if (strTypeName == LOG_TYPE.LOG_TYPE_MOTION_DETECTION)/// motion detection
            {
                image1 = (Resources.bottomframe_icon_motion);
            }
            else if (strTypeName == LOG_TYPE.LOG_TYPE_LOCAL_DEV_LOGIN ||
                strTypeName == LOG_TYPE.LOG_TYPE_LOCAL_DEV_LOGOUT ||
                strTypeName == LOG_TYPE.LOG_TYPE_REMOTE_DEV_LOGIN_ || strTypeName == LOG_TYPE.LOG_TYPE_REMOTE_DEV_LOGIN ||
                strTypeName == LOG_TYPE.LOG_TYPE_REMOTE_DEV_LOGOUT)
            {
                image1 = (Resources.bottomframe_icon_system);
            }
            else if (strTypeName == LOG_TYPE.LOG_TYPE_USER_LOGIN)
            {
                image1 = (Resources.bottomframe_icon_system);
            }
            else if (strTypeName == LOG_TYPE.LOG_TYPE_STORAGE_EVENT_ALERT || strTypeName == LOG_TYPE.LOG_TYPE_SLEEP_EVENT_ALERT)
            {
                image1 = (Resources.bottomframe_icon_alram);
            }
            else if (strTypeName == LOG_TYPE.LOG_TYPE_MAX_ADDR || strTypeName == LOG_TYPE.LOG_TYPE_ALRAM_OUT_START || strTypeName == LOG_TYPE.LOG_TYPE_ALRAM_OUT_END)
            {
                // These three log types all share the alarm-output icon.
                image1 = (Resources.leftframe_icon_alarmout);
            }
            else if (strTypeName == LOG_TYPE.USER_NEW || strTypeName == LOG_TYPE.USER_RIGHT_MODIFY)
            {
                image1 = (Resources.setup_tree_icon_user);
            }// Added video loss log classification and intelligence video classification
            else if (strTypeName == LOG_TYPE.LOG_TYPE_VIDEO_LOSS)
            {
                image1 = (Resources.bottomframe_icon_videoloss);
            }
            else if (strTypeName == LOG_TYPE.LOG_TYPE_ST_SERVER_TIME_SETTING)
            {
                image1 = (Resources.bottomframe_icon_system);
            }
            else if (strTypeName == LOG_TYPE.LOG_TYPE_ST_AUTO_UPDATE_GUID_SETTING)
            {
                image1 = (Resources.bottomframe_icon_system);
            }
            else if (strTypeName == LOG_TYPE.LOG_TYPE_IV_PASSING)
            {
                image1 = (Resources.bottomframe_icon_passing);
            }
            else if (strTypeName == LOG_TYPE.LOG_TYPE_IV_ENTERING)
            {
                image1 = (Resources.setup_tree_icon_entering);
            }
            else if (strTypeName == LOG_TYPE.LOG_TYPE_IV_EXITING)
            {
                image1 = (Resources.event_leftframe_icon_exiting);
            }
            else if (strTypeName == LOG_TYPE.LOG_TYPE_IV_APPEARING)
            {
                image1 = (Resources.event_leftframe_icon_appear_diappear);
            }
            else if (strTypeName == LOG_TYPE.LOG_TYPE_IV_DISAPPEARING)
            {
                image1 = (Resources.event_leftframe_icon_appear_diappear);
            }
            else if (strTypeName == LOG_TYPE.LOG_TYPE_IV_SCENE_CHANGING)///Scene Change
            {
                image1 = (Resources.bottomframe_icon_scene_change);
            }
            else if (strTypeName == LOG_TYPE.LOG_TYPE_ABNORMAL_DETECTION || strTypeName == LOG_TYPE.LOG_TYPE_IV_EVENT_START || strTypeName == LOG_TYPE.LOG_TYPE_IV_EVENT_END ||
                strTypeName == LOG_TYPE.LOG_TYPE_IV_LOG_CODE_TAMPERING_EVENT ||
                strTypeName == LOG_TYPE.LOG_TYPE_IV_LOG_CODE_DEFOCUSED_EVENT_BEGIN || strTypeName == LOG_TYPE.LOG_TYPE_IV_LOG_CODE_DEFOCUSED_EVENT_END ||
                strTypeName == LOG_TYPE.LOG_TYPE_IV_LOG_CODE_UNATTENDED_OBJECT_EVENT_BEGIN || strTypeName == LOG_TYPE.LOG_TYPE_IV_LOG_CODE_UNATTENDED_OBJECT_EVENT_END ||
                strTypeName == LOG_TYPE.LOG_TYPE_IV_LOG_CODE_UNATTENDED_OBJECT_EVENT_REMOVE||
                strTypeName == LOG_TYPE.LOG_TYPE_IV_ARFIELD_EVENT_BEGIN ||strTypeName == LOG_TYPE.LOG_TYPE_IV_ARFIELD_EVENT_END)
            {
                // Tampering, defocus, unattended-object, field and generic IV start and end events
                // all use the generic IV icon.
                image1 = (Resources.bottomframe_icon_iv);
            }
            else if (strTypeName == LOG_TYPE.LOG_TYPE_ST_SD_BACK_BEGIN || strTypeName == LOG_TYPE.LOG_TYPE_ST_SD_BACK_END)
            {
                image1 = (Resources.bottomframe_icon_backup);
            }
            // MESSAGE LOG
            else if (strTypeName == LOG_TYPE.LOG_TYPE_TSM_PW_SUCC || strTypeName == LOG_TYPE.LOG_TYPE_TSM_PW_FAIL || strTypeName == LOG_TYPE.LOG_TYPE_TSM_TSMBASE_OPEN ||
                strTypeName == LOG_TYPE.LOG_TYPE_TSM_TSMBASE_CLOSE || strTypeName == LOG_TYPE.LOG_TYPE_TSM_START || strTypeName == LOG_TYPE.LOG_TYPE_TSM_END ||
                strTypeName == LOG_TYPE.LOG_TYPE_TSM_REBOOT || strTypeName == LOG_TYPE.LOG_TYPE_TSM_DB_RELOAD || strTypeName == LOG_TYPE.LOG_TYPE_TSM_REBOOTTM)
            {
                image1 = (Resources.event_leftframe_icon_tsmsystem);
            }
            else if (strTypeName == LOG_TYPE.LOG_TYPE_STS_POS_RECONNECT || strTypeName == LOG_TYPE.LOG_TYPE_STS_POS_DISCONNECT)
            {
                image1 = (Resources.bottomframe_icon_system);
            }
            else if (strTypeName == LOG_TYPE.LOG_TYPE_IV_FACE_EVENT)
            {
                image1 = (Resources.event_leftframe_icon_facedetect);
            }
            else if(strTypeName == LOG_TYPE.LOG_TYPE_IV_TRACKING)
            {
                image1 = (Resources.event_leftframe_icon_tracking);
            }
            else if (strTypeName == LOG_TYPE.LOG_TYPE_IV_LOG_CODE_DIRECTION_EVENT_BEGIN || strTypeName == LOG_TYPE.LOG_TYPE_IV_LOG_CODE_DIRECTION_EVENT_END ||
                strTypeName == LOG_TYPE.LOG_TYPE_IV_LOG_CODE_LOITERING_EVENT || strTypeName == LOG_TYPE.LOG_TYPE_IV_LOG_CODE_REMOVED_EVENT ||
                strTypeName == LOG_TYPE.LOG_TYPE_IV_LOG_CODE_ENTRY_ALLOW_EVENT)
            {
                // Direction, loitering, removed-object and entry-allowed events use the audio
                // detection icon.
                image1 = (Resources.bottomframe_icon_audiodetection);

            }
            else if (strTypeName == LOG_TYPE.LOG_TYPE_ST_NETWORK_SETTING ||
                strTypeName == LOG_TYPE.LOG_TYPE_ST_PPPOE ||
                strTypeName == LOG_TYPE.LOG_TYPE_ST_DDNS ||
                strTypeName == LOG_TYPE.LOG_TYPE_ST_NTP ||
                strTypeName == LOG_TYPE.LOG_TYPE_ST_FILTER_IP ||
                strTypeName == LOG_TYPE.LOG_TYPE_ST_SMTP ||
                strTypeName == LOG_TYPE.LOG_TYPE_POS2ALRAM ||
                strTypeName == LOG_TYPE.LOG_TYPE_POS2REC ||
                strTypeName == LOG_TYPE.LOG_TYPE_ST_POS_CHANGE ||
                strTypeName == LOG_TYPE.LOG_TYPE_PTZ_SETTING ||
                strTypeName == LOG_TYPE.LOG_TYPE_START_ALERT)
            {
                image1 = (Resources.bottomframe_icon_system);
            }
            else if (strTypeName == LOG_TYPE.LOG_TYPE_CAMERA_CONNECTED ||
                strTypeName == LOG_TYPE.LOG_TYPE_CAMERA_DISCONNECTED ||
                strTypeName == LOG_TYPE.LOG_TYPE_STREAM_CONNECTED ||
                strTypeName == LOG_TYPE.LOG_TYPE_CAM_StreamSwitching ||
                strTypeName == LOG_TYPE.LOG_TYPE_CAM_COMMUNICATION_ERROR ||
                strTypeName == LOG_TYPE.LOG_TYPE_CAM_REBOOT ||
                strTypeName == LOG_TYPE.LOG_TYPE_CAM_CONNECT_TIMEOUT ||
                strTypeName == LOG_TYPE.LOG_TYPE_CAM_SDK_PORT_CHANGE ||
                strTypeName == LOG_TYPE.LOG_TYPE_CAM_SDK_VER_INFO_CHANGE ||
                strTypeName == LOG_TYPE.LOG_TYPE_CAM_CHANGE_MODE ||
                strTypeName == LOG_TYPE.LOG_TYPE_CAM_NIGHT_MODE_CHANGE||
                strTypeName == LOG_TYPE.LOG_TYPE_CAM_SDK_COMMAND_INFORM ||
                strTypeName == LOG_TYPE.LOG_TYPE_COMPRESSION_PROTOCOL||
                strTypeName == LOG_TYPE.LOG_TYPE_NIGHT_MODE_CHANGE_FROM_CAM||
                strTypeName == LOG_TYPE.LOG_TYPE_TEMPERATURE_TOO_HIGH ||
                strTypeName == LOG_TYPE.LOG_TYPE_TEMPGRADIENT_EXCESS_LOG)
            {
                // All camera and stream state events listed here share one camera icon. A stream
                // disconnect is handled separately just below.
                image1 = (Resources.System_camera);
            }
            else if (strTypeName == LOG_TYPE.LOG_TYPE_STREAM_DISCONNECTED)
            {
                image1 = (Resources.setup_tree_icon_cam_disconnect);
            }
            else if (strTypeName == LOG_TYPE.LOG_TYPE_POS_CONNECT_OK)
            {
                image1 = (Resources.posframe_pos_normal_icon);
            }
            else if (strTypeName == LOG_TYPE.LOG_TYPE_CAM_DEFOCUSED)
            {
                image1 = (Resources.bottomframe_icon_defocused);
            }
            else if (DataCenter.GetInstance().EvtTable.Get(strTypeName).m_nUnitType == UNIT_TYPE.UNIT_TYPE_EXTENSION_UNIT)
            {
                image1 = Resources.Intercom_7218;
            }
            else if (DataCenter.GetInstance().EvtTable.Get(strTypeName).m_nUnitType == UNIT_TYPE.UNIT_TYPE_TSM_UNIT)
            {
                image1 = (Resources.bottomframe_icon_system);
            }
            else if (DataCenter.GetInstance().EvtTable.Get(strTypeName).m_nUnitType == UNIT_TYPE.EXTEND_UNIT)
            {
                image1 = (Resources.HIGH_AVAILABILITY);
            }
            else if (DataCenter.GetInstance().EvtTable.Get(strTypeName).m_nUnitType == UNIT_TYPE.UNIT_TYPE_INTRUSION_DETECT)
            {
                image1 = (Resources.Intrusion_Detect_Connect_7218);
            }
            else if (DataCenter.GetInstance().EvtTable.Get(strTypeName).m_nUnitType == UNIT_TYPE.UNIT_TYPE_DOOR_CONTORLLER)
            {
                image1 = (Resources.Door_close);
            }
            else if (DataCenter.GetInstance().EvtTable.Get(strTypeName).m_nUnitType == UNIT_TYPE.UNIT_TYPE_ACS)
            {
                image1 = (Resources.acs_control_connect_7218);
            }
            else
            {
                // Default when neither the log type nor its unit type matched any branch.
                image1 = (Resources.setup_tree_icon_group);
            }
            int imageWidth = IMAGE_WIDTH;
            // Same null guard, width clamp and 32-bit clone as the other overloads, so log icons
            // are also at most IMAGE_WIDTH pixels wide.
            if (image1 == null)
            {
                image1 = new Bitmap(1, 1);
            }
            if (imageWidth > image1.Width)
            {
                imageWidth = image1.Width;
            }
            RectangleF cloneRect = new RectangleF(0, 0, imageWidth, image1.Height);

            Image newImage = image1.Clone(cloneRect, System.Drawing.Imaging.PixelFormat.Format32bppArgb);

            return newImage;
        }

        
    }
    #endregion
}
