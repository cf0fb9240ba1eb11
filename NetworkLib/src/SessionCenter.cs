/*
 * Holds the live sessions in a dictionary keyed by session ID and guards every access with a
 * monitor on that dictionary. Sessions enter through AddSession or AddSessionEx; the latter also
 * gives the session a callback to this center's DeleteSession. Removal disposes a session before
 * dropping it. Lookups copy the values into a list under the lock and filter that copy, so the
 * result stays usable after the lock is released.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace NetworkLib
{
    /// <summary>
    /// Matches AddSessionEx, which server acceptors get as their handler for new sessions.
    /// </summary>
    public delegate void Dele_AddSession(BaseSession session);
    public delegate void Dele_DeleteSession(uint nSessID);

    internal class SessionCenter
    {
        public SessionCenter()
        {
            m_dicSession = new Dictionary<uint, BaseSession>();
        }

        ~SessionCenter()
        {
            DeleteSessionAll();
        }

        /// <summary>
        /// 添加會話
        /// </summary>
        /// <param name="session">會話</param>
        public void AddSession(BaseSession session)
        {
            lock (m_dicSession)
            {
                // A duplicate ID is silently ignored, and the session already held stays in place.
                if (!m_dicSession.ContainsKey(session.nSessID))
                {
                    m_dicSession.Add(session.nSessID, session);
                }
            }
        }

        /// <summary>
        /// 添加會話
        /// </summary>
        /// <param name="session">會話</param>
        public void AddSessionEx(BaseSession session)
        {
            lock (m_dicSession)
            {
                //添加委託
                session.OnDeleteSession = new Dele_DeleteSession(DeleteSession);

                if (!m_dicSession.ContainsKey(session.nSessID))
                {
                    m_dicSession.Add(session.nSessID, session);
                }
            }
        }

        /// <summary>
        /// 刪除會話
        /// </summary>
        /// <param name="nSessID">會話編號</param>
        public void DeleteSession(uint nSessID)
        {
            lock (m_dicSession)
            {
                BaseSession session;
                // An unknown ID is a no-op. A known session is disposed inside the lock before its
                // entry is removed.
                if (m_dicSession.TryGetValue(nSessID, out session))
                {
                    session.Dispose();
                    m_dicSession.Remove(nSessID);
                }
            }
        }

        /// <summary>
        /// 刪除所有會話
        /// </summary>
        public void DeleteSessionAll()
        {
            lock (m_dicSession)
            {
                foreach (var item in m_dicSession)
                {
                    item.Value.Dispose();
                }

                // Every session is disposed first and the dictionary is then emptied in one step,
                // so no entry is removed while it is being enumerated.
                m_dicSession.Clear();
            }
        }

        /// <summary>
        /// 通過會話編號獲取會話
        /// </summary>
        /// <param name="nSessID">會話編號</param>
        /// <returns>返回：會話</returns>
        public BaseSession GetSession(uint nSessID)
        {
            lock (m_dicSession)
            {
                BaseSession session;
                if(m_dicSession.TryGetValue(nSessID, out session))
                {
                    return session;
                }
                return null;
            }
        }

        public BaseSession GetSessionWithParentSessID(uint nParentSessID)
        {
            lock (m_dicSession)
            {
                List<BaseSession> lstSession = m_dicSession.Values.ToList<BaseSession>();
                if (lstSession != null)
                {
                    // Returns the first match in the dictionary's enumeration order, or null. Use
                    // GetSessionListWithParentSessID when several sessions may share a parent.
                    return lstSession.Find(item => item.nParentSessID == nParentSessID);
                }

                return null;
            }
        }

        public List<BaseSession> GetSessionListWithParentSessID(uint nParentSessID)
        {
            lock (m_dicSession)
            {
                List<BaseSession> lstSession = m_dicSession.Values.ToList<BaseSession>();
                if (lstSession != null)
                {
                    return lstSession.FindAll(item => item.nParentSessID == nParentSessID);
                }

                return null;
            }
        }

        public List<BaseSession> lstSession
        {
            get
            {
                lock (m_dicSession)
                {
                    // A fresh copy is made on each call, so callers can iterate it while sessions
                    // are added or removed.
                    return m_dicSession.Values.ToList<BaseSession>();
                }
            }
        }

        public Dictionary<uint, BaseSession> dicSession
        {
            get
            {
                // Hands out the dictionary itself without locking. Callers iterating it can hold
                // Lock and Unlock around the access.
                return m_dicSession;
            }
        }

        public List<BaseSession> GetSessionListWithType(Type SessType)
        {
            lock (m_dicSession)
            {
                List<BaseSession> lstSession = m_dicSession.Values.ToList<BaseSession>();
                if (lstSession != null)
                {
                    // Compares exact runtime types, so a session of a class derived from SessType
                    // is not included.
                    return lstSession.FindAll(item => item.GetType() == SessType);
                }
                return lstSession;
            }
        }

        /// <summary>
        /// 同步控制-鎖定
        /// </summary>
        public void Lock()
        {
            // Monitor is reentrant, so a thread holding this lock can still call the other methods
            // here. Each Lock needs a matching Unlock on the same thread.
            Monitor.Enter(m_dicSession);
        }

        /// <summary>
        /// 同步控制-解鎖
        /// </summary>
        public void Unlock()
        {
            Monitor.Exit(m_dicSession);
        }

        #region 字段
        private Dictionary<uint, BaseSession> m_dicSession;//<會話編號,會話>
        #endregion
    }
}
