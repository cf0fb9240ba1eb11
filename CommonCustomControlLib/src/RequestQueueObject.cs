/*
 * Records a request for a media ID under a Guid, stamped with the local time it was created.
 */
using System;

namespace CommonCustomControlLib
{
    public class RequestQueueObject
    {
        public Guid m_nUID;
        public uint iMediaID;
        public DateTime RequestTime;
        public RequestQueueObject(Guid nUID, uint m_nMediaID)
        {
            this.m_nUID = nUID;
            iMediaID = m_nMediaID;
            RequestTime = DateTime.Now;
        }
    }
}
