/*
 * Holds the data for one event thumbnail: image stream, event icon, device name, event time,
 * colour and log ID. The constructor derives the icon and colour from the log's m_nType through
 * SystemControl. It takes the UID from the log itself, and it stores the stream exactly as passed.
 */
using System;
using System.IO;
using System.Drawing;
using CommonCustomControlLib.CustomControls.Event;
using CommonLib;
using CommonLib.Control;

namespace CommonCustomControlLib
{
    public class ThumbnailObject
    {
        public MemoryStream ThumbnailStream;//이미지
        public Bitmap ThumbnailIcon;//이벤트 아이콘
        public string strCameraName;//카메라(이벤트 발생 카메라)
        public DateTime dtEventTime;//이벤트 발생시간
        public Color cBackColor;//이벤트 종류에 따른 색상
        public string strLogID;//로그 아이디
        public uint m_nMediaID;
        public Guid m_nUID;
        public EventLogTagObj EvtlogTag;
        public bool bImageUpdate; //이미지 스트림 업데이트
        public ThumbnailObject(Log eventLog, DateTime DevEventTime, string strName, uint m_nMediaID, MemoryStream stream, bool bImageUpdate)
        {
            EvtlogTag = InsertEvents.GetEventLogTagObj(eventLog, 1, false);
            ThumbnailStream = stream;
            ThumbnailIcon = (Bitmap)SystemControl.SelectImage(eventLog.m_nType);
            // This depends on EvtlogTag, so the tag has to be built before this line.
            strCameraName = EvtlogTag.DeviceName;
            dtEventTime = DevEventTime;
            cBackColor = SystemControl.GetEventColor(eventLog.m_nType);
            strLogID = eventLog.m_nLogID;
            this.m_nMediaID = m_nMediaID;
            this.bImageUpdate = bImageUpdate;
            m_nUID = eventLog.Uuid;
        }
    }
}
