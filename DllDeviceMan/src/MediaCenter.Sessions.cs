using System;
using System.Collections.Generic;
using CommonLib;

namespace DllDeviceMan
{
    partial class MediaCenter
    {
        /// <summary>
        /// The stream the device knows by this media handle (m_nSessID) and of this type; null
        /// when there is none.
        /// </summary>
        public MediaSession GetMediaSession(UInt32 nSessID, STREAM_TYPE nType)
        {
            lock (m_dicMediaSess)
            {
                foreach (MediaSession pSess in m_dicMediaSess.Values)
                {
                    if (pSess.m_nSessID == nSessID && pSess.m_nStreamType == nType)
                        return pSess;
                }
            }
            return null;
        }

        /// <summary>
        /// Forgets every stream; nothing is sent to the devices.
        /// </summary>
        public void DeleteAllMediaSession()
        {
            lock (m_dicMediaSess)
            {
                m_dicMediaSess.Clear();
            }
        }

        /// <summary>
        /// The streams of one camera.
        /// </summary>
        public List<MediaSession> GetMediaSessionList(Guid cameraUuid)
        {
            lock (m_dicMediaSess)
            {
                return new List<MediaSession>(m_dicMediaSess.Values).FindAll(s => s.m_Uuid == cameraUuid);
            }
        }
    }
}
