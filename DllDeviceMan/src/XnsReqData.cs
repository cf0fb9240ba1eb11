/*
 * Holds one pending request: a sequence id starting at 0, a command code, the RequestObj, and the
 * GetTickCount value at creation.
 */
using System;

using CommonLib;

namespace DllDeviceMan
{
    public class XnsReqData
    {
        public uint m_nSeqID;
        public uint m_nXnsCmd;

        public RequestObj m_ReqObj;
        public UInt32       m_tRegTime;

        public XnsReqData()
        {
            m_nSeqID = 0;

            m_tRegTime = CommonLib.Win32API.GetTickCount();
        }
    }
}
