namespace DllCsServerMan
{
    /// <summary>
    /// Frame counts of one camera on one media session, for the media monitor log. The counts are
    /// reset at each monitor tick; an entry that stays idle for LIFE_MAX ticks is dropped.
    /// </summary>
    public class MonitorLog
    {
        public const int LIFE_MAX = 12;

        public string m_sName;
        public uint m_nMID;
        public int m_nVideoCnt = 0;
        public int m_nAudioCnt = 0;
        public int m_nLife = LIFE_MAX;

        public MonitorLog(string strName)
        {
            m_sName = strName;
        }
    }
}
