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
        [CommonLib.Json.MessageDistributor(CommonLib.Json.MessageType.Command)]
        public Dictionary<ADDRESS_TYPE, string> m_lstAddress = new Dictionary<ADDRESS_TYPE, string>();

        [CommonLib.Json.MessageDistributor(CommonLib.Json.MessageType.Command)]
        public Dictionary<ADDRESS_TYPE, ushort> m_lstPort = new Dictionary<ADDRESS_TYPE, ushort>();

        public bool m_bUseSSL = false;

        [CommonLib.Json.MessageDistributor(CommonLib.Json.MessageType.Command)]
        public string m_strMacAddress = "";

        public bool m_bUseDdns = false;

        public string m_strDdnsID = "";

        /// <summary>
        /// Extra passwords the device asks for, in order.
        /// </summary>
        public string[] m_arrAdditionalPassword = new string[3];

        public string m_strModelName = "";

        public string m_strModelType = "";

        /// <summary>
        /// Login the device is reached with.
        /// </summary>
        public string m_strID = "";

        public string m_strPassword = "";

        public void SetAddress(ADDRESS_TYPE nType, string strAddress, ushort nPort)
        {
            m_lstAddress[nType] = strAddress;
            m_lstPort[nType] = nPort;
        }

        /// <summary>
        /// Address and port of that type; false (and "" and 0) when the unit has none.
        /// </summary>
        public bool GetAddress(ADDRESS_TYPE nType, out string strAddress, out ushort nPort)
        {
            if (!m_lstAddress.TryGetValue(nType, out strAddress))
                strAddress = "";
            if (!m_lstPort.TryGetValue(nType, out nPort))
                nPort = 0;
            return m_lstAddress.ContainsKey(nType);
        }

        /// <summary>
        /// Address of that type; "" when the unit has none.
        /// </summary>
        public string GetAddress(ADDRESS_TYPE nType)
        {
            string strAddress;
            ushort nPort;
            GetAddress(nType, out strAddress, out nPort);
            return strAddress;
        }

        /// <summary>
        /// Port of that type; 0 when the unit has none.
        /// </summary>
        public ushort GetPort(ADDRESS_TYPE nType)
        {
            ushort nPort;
            return m_lstPort.TryGetValue(nType, out nPort) ? nPort : (ushort)0;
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
