/*
 * Keeps a client's sessions in one SessionCenter and forwards every add, delete, lookup and lock
 * call to it. Start and Stop only flip a started flag. Stop, also run by the finalizer while
 * started, disposes and clears every held session. Lock and Unlock take the center's monitor, so a
 * caller can group several calls without other threads changing the set in between.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Threading;

namespace NetworkLib
{
    public class NetClientMan
    {
        #region 構造

        public NetClientMan()
        {
            m_SessCenter = new SessionCenter();
        }

        ~NetClientMan()
        {
            // The flag keeps the finalizer from clearing sessions when Start was never called or
            // Stop has already run.
            if (m_bStarted)
            {
                Stop();
            }
        }

        #endregion

        #region 方法

        /// <summary>
        /// 開始
        /// </summary>
        /// <returns>返回：0成功 非0失敗</returns>
        public int Start()
        {
            // Nothing is opened here, so the result is always 0.
            m_bStarted = true;
            return 0;
        }

        /// <summary>
        /// 停止
        /// </summary>
        /// <returns>返回：0成功 非0失敗</returns>
        public int Stop()
        {
            m_bStarted = false;
            m_SessCenter.DeleteSessionAll();
            return 0;
        }

        /// <summary>
        /// 添加連接
        /// </summary>
        /// <param name="Sess"></param>
        public void AddSession(BaseSession Sess)
        {
            // Goes through the center's plain add, so the session gets no delete callback wired. A
            // session whose ID is already held is ignored, and the first one stays.
            m_SessCenter.AddSession(Sess);
        }

        /// <summary>
        /// 刪除連接
        /// </summary>
        /// <param name="nSessID">會話編號</param>
        public void DeleteSession(uint nSessID)
        {
            m_SessCenter.DeleteSession(nSessID);
        }

        /// <summary>
        /// 刪除所有連接
        /// </summary>
        public void DeleteSessionAll()
        {
            m_SessCenter.DeleteSessionAll();
        }

        /// <summary>
        /// 通過會話編號獲取連接
        /// </summary>
        /// <param name="nSessID">會話編號</param>
        /// <returns>返回：連接</returns>
        public BaseSession GetSession(uint nSessID)
        {
            return m_SessCenter.GetSession(nSessID);
        }

        public BaseSession GetSessionWithParentSessID(uint nParentSessID)
        {
            return m_SessCenter.GetSessionWithParentSessID(nParentSessID);
        }

        public List<BaseSession> GetSessionListWithType(Type SessType)
        {
            return m_SessCenter.GetSessionListWithType(SessType);
        }

        /// <summary>
        /// 同步控制-鎖定
        /// </summary>
        public void Lock()
        {
            m_SessCenter.Lock();
        }

        /// <summary>
        /// 同步控制-解鎖
        /// </summary>
        public void Unlock()
        {
            m_SessCenter.Unlock();
        }
        #endregion

        #region 字段

        private SessionCenter m_SessCenter;//會話中心

        private bool m_bStarted;

        #endregion
    }
}
