/*
 * Runs a server's listeners and keeps the sessions they create in one SessionCenter. Each acceptor
 * is bound to the center's AddSessionEx unless it already has a handler, so accepted sessions
 * arrive with a callback that removes them again. A started flag records whether listening is on.
 * StartListen and StopListen apply it to every acceptor held, and AddAcceptor uses it to start a
 * late-added acceptor at once. Stopping disposes every session but keeps the acceptors, so
 * StartListen can resume them.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Threading;
using System.Net.Security;

namespace NetworkLib
{
    /// <summary>
    /// 網絡服務端管理器
    /// </summary>
    public class NetServerMan
    {
        #region 構造

        public NetServerMan()
        {
            m_SessCenter = new SessionCenter();
            m_lstAcceptor = new List<BaseAcceptor>();
        }

        ~NetServerMan()
        {
            DeleteAcceptorAll();
        }

        #endregion

        #region 方法

        /// <summary>
        /// 開始監聽
        /// </summary>
        /// <returns>返回：0成功 非0失敗</returns>
        public int StartListen()
        {
            m_bStarted = true;

            //啟動監聽器
            foreach (var item in m_lstAcceptor)
            {
                item.StartListen();
            }

            return 0;
        }

        /// <summary>
        /// 停止監聽
        /// </summary>
        /// <returns>返回：0成功 非0失敗</returns>
        public int StopListen()
        {
            m_bStarted = false;

            //關閉監聽器
            foreach (var item in m_lstAcceptor)
            {
                item.StopListen();
            }

            // Acceptors stay in the list after stopping; only the sessions are disposed and
            // dropped.
            m_SessCenter.DeleteSessionAll();

            return 0;
        }

        /// <summary>
        /// 添加監聽器
        /// </summary>
        /// <param name="Acceptor">監聽器</param>
        public void AddAcceptor(BaseAcceptor Acceptor)
        {
            //如果已存在該類型的監聽器則替換之

            var existAcceptor = GetAcceptor(Acceptor.SessionType, Acceptor.nProtocolType, Acceptor.nPort);
            // Acceptors are keyed by session type, protocol and port together. An existing one
            // with the same three values is stopped and released first, so the list holds at most
            // one acceptor per key. For example, a second TCP acceptor on port 8000 for the same
            // session type replaces the first, while a UDP one on port 8000 sits beside it.
            if (existAcceptor != null)
            {
                existAcceptor.StopListen();
                DeleteAcceptor(existAcceptor.SessionType, existAcceptor.nProtocolType, existAcceptor.nPort);
            }

            // A handler set by the caller is kept. Sessions from this acceptor then reach the
            // center only if that handler adds them.
            if (Acceptor.OnAddSessionEx == null)
            {
                Acceptor.OnAddSessionEx = new Dele_AddSession(m_SessCenter.AddSessionEx);
            }

            // Before StartListen has run, or after StopListen, the acceptor is only stored and
            // starts with the next StartListen.
            if (m_bStarted)
            {
                Acceptor.StartListen();
            }

            m_lstAcceptor.Add(Acceptor);
        }
        /// <summary>
        /// 刪除監聽器
        /// </summary>
        /// <param name="nPort">端口</param>
        /// <param name="nPtclType">協議類型</param>
        public void DeleteAcceptor(Type SessionType, PROTOCOL_TYPE nPtclType, int nPort)
        {
            foreach (var Acceptor in m_lstAcceptor)
            {
                // Only the first match is released and removed. The loop breaks right after
                // Remove, so the changed list is not enumerated again. No match leaves the list
                // unchanged.
                if (Acceptor.SessionType == SessionType && Acceptor.nProtocolType == nPtclType && Acceptor.nPort == nPort)
                {
                    Acceptor.Release();
                    m_lstAcceptor.Remove(Acceptor);
                    break;
                }
            }
        }

        /// <summary>
        /// 刪除所有監聽器
        /// </summary>
        public void DeleteAcceptorAll()
        {
            // Walking from the end means RemoveAt never shifts an index still to visit. With three
            // acceptors, indices 2, 1 and 0 are released and removed in turn.
            for (int i = m_lstAcceptor.Count - 1; i >= 0 ; --i)
            {
                m_lstAcceptor[i].Release();
                m_lstAcceptor.RemoveAt(i);
            }
        }

        /// <summary>
        /// 獲取監聽器
        /// </summary>
        /// <param name="nPort">端口</param>
        /// <param name="nPtclType">協議類型</param>
        /// <returns>返回：監聽器</returns>
        public BaseAcceptor GetAcceptor(Type SessionType, PROTOCOL_TYPE nPtclType, int nPort)
        {
            foreach (BaseAcceptor item in m_lstAcceptor)
            {
                // Returns the first acceptor matching all three values, or null when none does.
                if (item.SessionType == SessionType && item.nProtocolType == nPtclType && item.nPort == nPort)
                {
                    return item;
                }
            }
            return null;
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

        /// <summary>
        /// 通過父會話編號獲取連接
        /// </summary>
        /// <param name="nParentSessID">父會話編號</param>
        /// <returns>返回：連接</returns>
        public BaseSession GetSessionWithParentSessID(uint nParentSessID)
        {
            return m_SessCenter.GetSessionWithParentSessID(nParentSessID);
        }

        /// <summary>
        /// Unlike GetSessionWithParentSessID, this returns every session with that parent ID, and
        /// an empty list if there is none.
        /// </summary>
        public List<BaseSession> GetSessionListWithParentSessID(uint nParentSessID)
        {
            return m_SessCenter.GetSessionListWithParentSessID(nParentSessID);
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

        private List<BaseAcceptor> m_lstAcceptor;//接受管理器列表

        #endregion
    }

}
