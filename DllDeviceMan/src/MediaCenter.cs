/*
 * Keeps a registry of media sessions keyed by agent media id, with every access locking the
 * dictionary itself. AddMediaSession builds a session from a MediaReq, taking the time zone from
 * the parent channel in the data center, after first closing any session with the same id.
 * CloseMediaSession removes the session and then sends a MEDIA_CLOSE request through the device
 * center with a fresh sequence id. A one-shot timer logs and zeroes the frame counters on each
 * tick and is rearmed from its own callback. Release deletes all sessions and then disposes the
 * timer.
 */
using System;
using System.Collections.Generic;
using System.Threading;

using CommonLib.IManager;
using CommonLib;
using CommonLib.Control;

using LogLib;


namespace DllDeviceMan
{
    partial class MediaCenter : IDisposable
    {
        public IBaseMan             m_IDevMan;
        /// <summary>
        /// Supplies the sequence ids and sends the close requests built in CloseMediaSession.
        /// </summary>
        public DeviceCenter         m_DevCenter;

        /// <summary>
        /// Key is the agent media id; the dictionary object is also the lock used by every method
        /// here.
        /// </summary>
        public Dictionary<uint, MediaSession> m_dicMediaSess;

        public bool         m_bInit;
        /// <summary>
        /// Read and zeroed together by OnTimer, so each value covers only the time since the
        /// previous tick.
        /// </summary>
        public uint        m_nVideoCnt;
        public uint        m_nAudioCnt;
        public uint        m_nVideoSkipCnt;
        public uint        m_nAudioSkipCnt;

        public Timer m_Timer;
        /// <summary>
        /// Resolves a request's parent uuid to the component whose time zone is copied into a new
        /// session.
        /// </summary>
        public CommonLib.Channels.DataCenter m_DataCenter;

        public MediaCenter(IBaseMan ISysMan, DeviceCenter DevCen, CommonLib.Channels.DataCenter dc)
        {
            m_IDevMan = ISysMan;
            m_DevCenter = DevCen;

            m_dicMediaSess = new Dictionary<uint, MediaSession>();

            Timer tm = new Timer(new TimerCallback(OnTimer));
            m_Timer = tm;
            // A period of 0 makes the timer fire once, 4000 ms after construction; later ticks
            // come only from OnTimer rearming it.
            tm.Change(4000, 0);

            m_DataCenter = dc;
        }

		private void Destroy()
		{
			Release();
		}

        /// <summary>
        /// Sessions are cleared before the timer goes away; m_Timer is set to null even when it was
        /// already null.
        /// </summary>
        public void Release()
        {
            DeleteAllMediaSession();
            if (m_Timer != null)
            {
                EventWaitHandle quit_event = new AutoResetEvent(false);
                // The wait handle is signalled once the timer is disposed and any running callback
                // has finished.
                m_Timer.Dispose(quit_event);
                // Waits at most 2000 ms and then carries on whether or not the handle was
                // signalled.
                quit_event.WaitOne(2000, false);
                quit_event.Close();
            }
            m_Timer = null;
        }

        public MediaSession AddMediaSession(MediaReq MedReq, UInt32 sessId)
        {
            MediaSession    pSess;

            MediaSession p = GetMediaSession(MedReq.m_nAgentMID);
            if (p != null)
            {
                CloseMediaSession(p.m_nMediaID);
            }

            // The cast and the time zone read below sit outside the try, so a channel that is
            // missing or not a BaseComponent throws to the caller before anything is added.
            CommonLib.Channels.BaseComponent cmp = (CommonLib.Channels.BaseComponent)m_DataCenter.GetChannel(MedReq.ParentUuid);
            pSess = new MediaSession();
            pSess.m_ComponentUuid       = MedReq.ParentUuid;


            pSess.m_Uuid                = MedReq.Uuid;
            pSess.m_nMediaID            = MedReq.m_nAgentMID;
            pSess.m_nVideoProfile       = MedReq.m_nProfile;
            pSess.m_nStreamType         = MedReq.m_nStreamType;
            pSess.m_TzInfo              = cmp.m_TimeZone.Copy();
            pSess.m_nSessID             = sessId;

            lock (m_dicMediaSess)
            {
                // If another thread registers the same id between the close above and this lock,
                // Add throws; the error is logged and the session is still returned, though it is
                // not in the dictionary.
                try
                {
                    // Keyed by the agent media id, the same id looked up above, so an existing
                    // session under that id has already been closed and removed before this add.
                    m_dicMediaSess.Add(pSess.m_nMediaID, pSess);

                }
                catch (Exception ex)
                {
                    LogManager.OutputDebugString(LogLib.LEVEL.LEVEL_ERROR, this, String.Format("[EXCEPTION] MediaCenter::AddMediaSession(UInt32 nMediaID) MID({0})", pSess.m_nMediaID) + " : " + ex.Message);
                }
            }
            return  pSess;
        }

        /// <summary>
        /// Returns null when no session has that id.
        /// </summary>
        public MediaSession GetMediaSession(UInt32 nMediaID)
        {
            MediaSession    pSess = null;

            lock (m_dicMediaSess)
            {
                try
                {
                    m_dicMediaSess.TryGetValue(nMediaID, out pSess);
                }
                catch (Exception ex)
                {
                    LogManager.OutputDebugString(LogLib.LEVEL.LEVEL_ERROR, this, String.Format("[EXCEPTION] MediaCenter::GetMediaSession(UInt32 nMediaID) MID({0})", nMediaID) + " : " + ex.Message);
                }
            }
            return  pSess;
        }

        /// <summary>
        /// Returns -1 when no session has the id, otherwise 0 whatever the device center does with
        /// the request.
        /// </summary>
        public int CloseMediaSession(UInt32 nMediaID)
        {
            MediaSession    pSess;

            pSess = GetMediaSession(nMediaID);
            if (pSess == null) return -1;

            RequestObj      pObj = new RequestObj();

            MediaReq mReq = new MediaReq();

            mReq.ParentUuid = pSess.m_ComponentUuid;
            mReq.Uuid = pSess.m_Uuid;
            mReq.m_nProfile = pSess.m_nVideoProfile;
            mReq.m_nAgentMID = pSess.m_nMediaID;
            mReq.m_nStreamType = pSess.m_nStreamType;

            pObj.m_nCommand = REQ_TYPE.MEDIA_CLOSE;
            pObj.m_nSeqID = m_DevCenter.GetNextSeqID();
            pObj.m_lstData.Add(mReq);

            mReq.ParentUuid = pSess.m_ComponentUuid;
            mReq.Uuid = pSess.m_Uuid;
            mReq.m_nProfile = pSess.m_nVideoProfile;
            mReq.m_nStreamType = pSess.m_nStreamType;


            // The session is removed before the close request goes out, so lookups made while it
            // is being sent no longer find it.
            DeleteMediaSession(nMediaID);

            m_DevCenter.Req_MediaClose(pObj);

            return 0;
        }

        /// <summary>
        /// Looks up by video uid and stream type but removes by the found session's media id;
        /// returns -1 when none matches, and 0 if an exception is caught and logged.
        /// </summary>
        public int DeleteMediaSession(UInt32 nVideoUID, STREAM_TYPE nType)
        {
            MediaSession    pSess;
            int ret = 0;
            try
            {
                pSess = GetMediaSession(nVideoUID, nType);
                if (pSess == null)
                {
                    ret = -1;
                }
                else
                {
                    lock (m_dicMediaSess)
                    {
                        m_dicMediaSess.Remove(pSess.m_nMediaID);
                    }
                }

            }
            catch (Exception ex)
            {
                LogManager.OutputDebugString(LogLib.LEVEL.LEVEL_ERROR, this, String.Format("[EXCEPTION] MediaCenter::DeleteMediaSession(UInt32 nVideoUID, STREAM_TYPE nType) VideoUID({0}), StreamType({1})", nVideoUID, nType) + " : " + ex.Message);
            }
            finally
            {
            }
            return ret;
        }

        /// <summary>
        /// Lookup and removal happen under one lock, so no other thread can remove the entry
        /// between them; returns 0 when removed, -1 when absent.
        /// </summary>
        public int DeleteMediaSession(UInt32 nMediaID)
        {
            int ret = 0;
            MediaSession pSess = null;
            ret = 0;
            lock (m_dicMediaSess)
            {
                try                
                {
                    if (m_dicMediaSess.TryGetValue(nMediaID, out pSess))
                    {
                        m_dicMediaSess.Remove(nMediaID);
                        ret = 0;
                    }
                    else
                    {
                        ret = -1;
                    }
                }
                catch (Exception ex)
                {
                    LogManager.OutputDebugString(LogLib.LEVEL.LEVEL_ERROR, this, String.Format("[EXCEPTION] MediaCenter::DeleteMediaSession(UInt32 nMediaID) MID({0})", nMediaID) + " : " + ex.Message);
                }
            }
            return ret;
        }

        /// <summary>
        /// The log line is formatted before the counters are zeroed, so it reports the totals for
        /// the window just ended: 4000 ms for the first tick.
        /// </summary>
        public void OnTimer(object state)
        {
            string   st = String.Format("### Monitor Receive Frame TV({0}),TA({1}),SkipV({2}),SkipA({3})", m_nVideoCnt, m_nAudioCnt, m_nVideoSkipCnt, m_nAudioSkipCnt);

            m_nVideoCnt = 0;
            m_nAudioCnt = 0;
            m_nVideoSkipCnt = 0;
            m_nAudioSkipCnt = 0;

            LogManager.OutputDebugString(LogLib.LEVEL.LEVEL_INFO, this, st, LogLib.DEBUG_LOG_TYPE.DEBUG_LOG_IMAGE);

            // Rearms with 5000 ms from inside the callback, which keeps the timer firing after its
            // one-shot start.
            CommUtil.RearmTimer(m_Timer, 5000);

        }

        /// <summary>
        /// Only the explicit Dispose path, with disposing true, releases sessions and the timer.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing) {
                this.Destroy();
            }
        }

        #region IDisposable Members
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion

    }
}
