/*
 * Holds the per-stream state for one media ID: identifiers, stream type, sequence counters, frame
 * size and time zone info. Sessions sort in ascending order of m_nMediaID. IsValidFrameSequence
 * tracks video frame sequence numbers so that gaps in the stream can be detected.
 */
using System;
using System.Runtime.InteropServices;
using CommonLib;

namespace DllDeviceMan
{
    internal class MediaSession : IComparable<MediaSession>, IDisposable
    {
        public uint m_nMediaID;
        public Guid m_ComponentUuid;
        public Guid m_Uuid;
        public uint m_nVideoProfile;
        public byte[] m_aOID;
        public STREAM_TYPE m_nStreamType;
        public uint m_nStatus;
        public ushort m_nVideoSequence;
        public ushort m_nAudioSequence;
        public uint m_nLastXnsVideoSequence;
        public ushort m_nFrameCount;
        public TimeZoneInfo2 m_TzInfo;
        public uint m_nFrameWidth;
        public uint m_nFrameHeight;
        public uint m_nSessID;

        public MediaSession()
        {
            this.m_nMediaID = 0;
            this.m_ComponentUuid = Guid.Empty;
            this.m_Uuid = Guid.Empty;
            this.m_nVideoProfile = 0;
            this.m_nStreamType = default(STREAM_TYPE);
            this.m_nStatus = 0;
            this.m_nVideoSequence = 0;
            this.m_nAudioSequence = 0;
            this.m_nLastXnsVideoSequence = 0;
            this.m_nFrameCount = 0;
            this.m_TzInfo = null;
            this.m_nSessID = 0;
            this.m_aOID = new byte[10];
        }

        /// <summary>
        /// Orders sessions ascending by media ID. With this=5, the result is 1 against 3, 0 against
        /// 5 and -1 against 7.
        /// </summary>
        public virtual int CompareTo(MediaSession session)
        {
            uint nMediaID = session.m_nMediaID;
            uint val = this.m_nMediaID;
            if (nMediaID < val)
            {
                return 1;
            }
            int num = -1;
            if (nMediaID <= val)
            {
                // Reached only when the IDs are equal; ~(-1) is 0.
                num = ~num;
            }
            return num;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsValidFrameSequence(ushort nFrameType, ushort nGOPSize, ushort nPGroupCount, uint nSequence)
        {
            switch (nFrameType)
            {
                // Frame type 1 accepts any sequence, resets the frame count and becomes the new
                // reference for later frames.
                case 1:
                    this.m_nFrameCount = 1;
                    break;
                case 2:
                case 3:
                    // Types 2 and 3 need exactly last+1. With last=10, sequence 11 is accepted,
                    // while 13 is rejected and last stays 10. The uint subtraction wraps, so a
                    // last value of 0xFFFFFFFF followed by 0 still gives 1.
                    if (nSequence - this.m_nLastXnsVideoSequence != 1)
                    {
                        return false;
                    }
                    break;
                default:
                    // Unknown frame types are rejected without touching the stored sequence.
                    return false;
            }
            // Only accepted frames advance the reference sequence.
            this.m_nLastXnsVideoSequence = nSequence;
            return true;
        }

        /// <summary>
        /// No resources are held, so there is nothing to release.
        /// </summary>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
