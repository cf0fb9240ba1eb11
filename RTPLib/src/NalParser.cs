using System;
using System.Collections.Generic;

namespace RTPLib
{
    /// <summary>
    /// Splits an Annex-B byte stream (H.264/H.265) at its 3-byte (00 00 01) and 4-byte
    /// (00 00 00 01) start codes into NAL units, given as {offset, length}.
    /// </summary>
    internal static class NalParser
    {
        /// <summary>
        /// Bytes before the first start code are skipped; a buffer with no start code is one NAL.
        /// Trailing zero bytes (the first byte of a 4-byte start code) are not part of a NAL.
        /// With IsLastSearched given, the search ends at the first NAL it accepts: that NAL runs
        /// to the end of the buffer, so slice data is never scanned.
        /// </summary>
        public static List<int[]> Split(byte[] bt, Func<byte, bool> IsLastSearched)
        {
            List<int[]> lstNal = new List<int[]>();
            int nStart = FindStartCode(bt, 0);
            if (nStart < 0)
            {
                if (bt.Length > 0)
                    lstNal.Add(new int[] { 0, bt.Length });
                return lstNal;
            }

            nStart += 3;
            while (nStart < bt.Length)
            {
                int nNext = (IsLastSearched != null && IsLastSearched(bt[nStart])) ? -1 : FindStartCode(bt, nStart);
                int nEnd = nNext < 0 ? bt.Length : nNext;
                while (nEnd > nStart && bt[nEnd - 1] == 0)
                    nEnd--;
                if (nEnd > nStart)
                    lstNal.Add(new int[] { nStart, nEnd - nStart });
                if (nNext < 0)
                    break;
                nStart = nNext + 3;
            }
            return lstNal;
        }

        /// <summary>
        /// Index of the next 00 00 01 from nIndex on, or -1. A third byte above 1 rules out a
        /// start code at any of the three positions, so the scan steps by 3 there.
        /// </summary>
        private static int FindStartCode(byte[] bt, int nIndex)
        {
            while (nIndex + 2 < bt.Length)
            {
                if (bt[nIndex + 2] > 1)
                    nIndex += 3;
                else if (bt[nIndex + 2] == 1 && bt[nIndex + 1] == 0 && bt[nIndex] == 0)
                    return nIndex;
                else
                    nIndex++;
            }
            return -1;
        }
    }
}
