using System;
using System.Collections.Generic;

namespace CommonLib
{
    /// <summary>
    /// Network addresses of a unit, one address and port per ADDRESS_TYPE.
    /// </summary>
    [Serializable]
    public class NetworkInfo
    {
        public Dictionary<ADDRESS_TYPE, string> m_lstAddress = new Dictionary<ADDRESS_TYPE, string>();

        public Dictionary<ADDRESS_TYPE, ushort> m_lstPort = new Dictionary<ADDRESS_TYPE, ushort>();

        public bool m_bUseSSL = false;

        public void SetAddress(ADDRESS_TYPE nType, string strAddress, ushort nPort)
        {
            m_lstAddress[nType] = strAddress;
            m_lstPort[nType] = nPort;
        }

        /// <summary>
        /// True when the address of that type is strAddress (case-insensitive) on nPort.
        /// </summary>
        public bool ContainAddress(ADDRESS_TYPE nType, string strAddress, ushort nPort)
        {
            string strAddr;
            ushort nStoredPort;
            return m_lstAddress.TryGetValue(nType, out strAddr) &&
                   m_lstPort.TryGetValue(nType, out nStoredPort) &&
                   string.Compare(strAddr, strAddress, true) == 0 && nStoredPort == nPort;
        }

        /// <summary>
        /// Copy with its own address and port tables.
        /// </summary>
        public NetworkInfo Copy()
        {
            NetworkInfo info = (NetworkInfo)this.MemberwiseClone();
            info.m_lstAddress = new Dictionary<ADDRESS_TYPE, string>(m_lstAddress);
            info.m_lstPort = new Dictionary<ADDRESS_TYPE, ushort>(m_lstPort);
            return info;
        }
    }
}
