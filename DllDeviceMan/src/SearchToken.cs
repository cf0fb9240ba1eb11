namespace DllDeviceMan
{
    /// <summary>
    /// A search session open on a device (m_nCnxID, the SDK's search handle) and the console
    /// session that opened it (m_nSessID).
    /// </summary>
    class SearchToken
    {
        public uint m_nCnxID;
        public uint m_nSessID;

        public SearchToken(uint nCnxID, uint nSessID)
        {
            m_nCnxID = nCnxID;
            m_nSessID = nSessID;
        }
    }
}
