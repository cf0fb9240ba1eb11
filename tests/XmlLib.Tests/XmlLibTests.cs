using System;
using System.Linq;
using System.Runtime.InteropServices;
using Xunit;

namespace XmlLib.Tests
{
    public class XmlLibTests
    {
        [Fact]
        public void ObjectListRoundTrip()
        {
            ObjectList list = new ObjectList
            {
                MsCamera = new[] { new DataManMS.MsCamera { DbGuid = "7d5c", LiveVideoSource1 = 2 } },
                RecordInfo = new[] { new RecordInfo { RecEncryptKey = "k1" } },
                MsSSLCfg = new[] { new MsSSLCfg { UseSSL = 1, CertFileSize = 1234 } },
                MsSchedule = new[] { new MsSchedule { GUID = "a", RevisionNumber = 3, MsUnit = new MsUnit { UID = 9 } },
                                     new MsSchedule { GUID = "b", RevisionNumber = 4 } },
            };

            ObjectList back = XMLSerializeManager.DeserializeObject<ObjectList>(XMLSerializeManager.SerializeString(list));

            Assert.Equal("7d5c", back.MsCamera[0].DbGuid);
            Assert.Equal(2u, back.MsCamera[0].LiveVideoSource1);
            Assert.Equal("k1", back.RecordInfo[0].RecEncryptKey);
            Assert.Equal(1234u, back.MsSSLCfg[0].CertFileSize);
            Assert.Equal(new[] { "a", "b" }, Array.ConvertAll(back.MsSchedule, s => s.GUID));
            Assert.Equal(9u, back.MsSchedule[0].MsUnit.UID);
            Assert.Equal(4u, back.MsSchedule[1].RevisionNumber);
            Assert.Null(back.Holiday);
        }

        // The callers (schedule sync, camera profile event) test the result for null.
        [Fact]
        public void BadXmlGivesNull()
        {
            Assert.Null(XMLSerializeManager.DeserializeObject<ObjectList>("<ObjectList><MsSchedule>"));
        }

        [DllImport("DecoderLib.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern IntPtr DEC_CreateAudio(int nDecType);
        [DllImport("DecoderLib.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern void DEC_Release(IntPtr hDecID);
        [DllImport("DecoderLib.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern int DEC_EncodeAudio(IntPtr hDecID, byte[] pInBuf, int nInLength, byte[] pOutBuf, ref int pnOutLength);
        [DllImport("DecoderLib.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern int DEC_DecodeAudio(IntPtr hDecID, int nKbps, int nHz, byte[] pInBuf, int nInLength, byte[] pOutBuf, ref int pnOutLength);

        // 4096 is G.711 mu-law, 4097 A-law. PCM 0, 32767, -32768 (little-endian) against the G.711 tables.
        [Theory]
        [InlineData(4096, new byte[] { 0xFF, 0x80, 0x00 }, new short[] { 0, 32124, -32124 })]
        [InlineData(4097, new byte[] { 0xD5, 0xAA, 0x2A }, new short[] { 8, 32256, -32256 })]
        public void DecoderLibG711(int nType, byte[] coded, short[] decoded)
        {
            IntPtr h = DEC_CreateAudio(nType);
            Assert.NotEqual(IntPtr.Zero, h);
            byte[] pcm = { 0x00, 0x00, 0xFF, 0x7F, 0x00, 0x80 };
            byte[] outBuf = new byte[16];
            int n = outBuf.Length;
            Assert.Equal(0, DEC_EncodeAudio(h, pcm, pcm.Length, outBuf, ref n));
            Assert.Equal(coded, outBuf.Take(n).ToArray());

            n = outBuf.Length;
            Assert.Equal(0, DEC_DecodeAudio(h, 64, 8000, coded, coded.Length, outBuf, ref n));
            short[] samples = new short[n / 2];
            Buffer.BlockCopy(outBuf, 0, samples, 0, n);
            Assert.Equal(decoded, samples);
            DEC_Release(h);
        }
    }
}
