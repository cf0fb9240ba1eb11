/*
 * Holds the state for one device connection: its connection ID, owning MediaCenter and UUID, plus
 * either a DDNS id or an address and port, depending on which constructor is used. The session
 * also keeps a list of search tokens. Every add, scan and delete locks that list with Monitor, so
 * threads calling these methods see a consistent list. Disposal only drops the 10-byte OID buffer.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Runtime.InteropServices;
using System.Collections.Generic;

namespace DllDeviceMan
{
    class DeviceSession : IDisposable
    {
        public MediaCenter m_MedCen;
        /// <summary>
        /// IsEmptyBaseSearchToken also uses this ID as the key of the session's own base token.
        /// </summary>
        public UInt32 m_nCnxID;
        /// <summary>
        /// Both constructors allocate a 10-byte buffer, and Dispose sets it to null, so code
        /// reading it after disposal gets null.
        /// </summary>
        public Byte[] m_btOID;
        public Guid m_Uuid;
        public String m_strAddress;
        public String m_strDdnsId;
        public Int32 m_nPort;
        /// <summary>
        /// The token methods lock on this list object itself, not on the session.
        /// </summary>
        public List<SearchToken> m_lstSearchToken;
        public bool m_bEventOn;

        /// <summary>
        /// This is the DDNS form, so the address stays empty and the port stays 0.
        /// </summary>
        public DeviceSession(UInt32 nCnxID, MediaCenter MedCen, Guid uuid, String strDdnsId)
        {
            m_nCnxID   = nCnxID;
            m_MedCen   = MedCen;
            m_strAddress = "";
            m_nPort    = 0;
            m_Uuid     = uuid;
            m_strDdnsId = String.Copy(strDdnsId);
            m_btOID    = new Byte[10];
            m_lstSearchToken = new List<SearchToken>();
            m_bEventOn = false;
        }

        /// <summary>
        /// This is the direct address form, so m_strDdnsId is left null.
        /// </summary>
        public DeviceSession(UInt32 nCnxID, MediaCenter MedCen, Guid uuid, String strAddress, Int32 nPort)
        {
            m_nCnxID = nCnxID;
            m_MedCen = MedCen;
            m_strAddress = String.Copy(strAddress);
            m_nPort    = nPort;
            m_Uuid     = uuid;
            m_btOID    = new Byte[10];
            m_lstSearchToken = new List<SearchToken>();
            m_bEventOn = false;
        }

        private void ReleaseResources()
        {
            m_btOID = null;
        }

        public void AddSearchToken(SearchToken token)
        {
            // List를 이용하여 보관
            Monitor.Enter(this.m_lstSearchToken);
            m_lstSearchToken.Add(token);
            Monitor.Exit(this.m_lstSearchToken);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool ExistSearchToken(uint nCnxID)
        {
            // Linear scan by connection ID; the lock is released on both the found and not-found
            // paths.
            Monitor.Enter(this.m_lstSearchToken);
            foreach (SearchToken token in m_lstSearchToken)
            {
                if (token.m_nCnxID == nCnxID)
                {
                    Monitor.Exit(this.m_lstSearchToken);
                    return true;
                }
            }
            Monitor.Exit(this.m_lstSearchToken);
            return false;
        }

        /// <summary>
        /// Matches on m_nSessID rather than the connection ID and returns the first match, or null
        /// if none matches.
        /// </summary>
        public SearchToken GetSearchTokenBySessID(uint nSessID)
        {
            try
            {
                if (this.m_lstSearchToken == null)
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine("[EXCEPTION] DeviceSession::GetSearchTokenBySessID" + ex.Message);
                return null;
            }
            Monitor.Enter(this.m_lstSearchToken);
            foreach (SearchToken item in m_lstSearchToken)
            {
                if (item.m_nSessID == nSessID)
                {
                    Monitor.Exit(this.m_lstSearchToken);
                    return item;
                }
            }
            Monitor.Exit(this.m_lstSearchToken);
            return null;
        }

        /// <summary>
        /// Removes every token with the given connection ID, not just the first one.
        /// </summary>
        public void DeleteSearchToken(uint nCnxID)
        {
            Monitor.Enter(this.m_lstSearchToken);
            for (int i = 0; i < m_lstSearchToken.Count; i++)
            {
                if (m_lstSearchToken[i].m_nCnxID == nCnxID)
                {
                    m_lstSearchToken.RemoveAt(i);
                    // RemoveAt shifts later items down, so the same index is checked again. For
                    // example, deleting ID 5 from [A(5), B(5), C(7)] removes A at index 0, then B,
                    // which has moved to index 0, and C stays.
                    i--;
                }
            }
            Monitor.Exit(this.m_lstSearchToken);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsEmptyBaseSearchToken()
        {
            if (!ExistSearchToken(m_nCnxID))
            {
                return true;
            }
            return false;
        }

        #region IDisposable Support
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // Cleanup runs only when disposing is true.
            if (disposing)
            {
                ReleaseResources();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
