/*
 * Checks the RTP packetisers for H.264, H.265, Motion JPEG and G.711, and the PCM to G.711
 * transcoder. Each test builds one frame, packetises it and reads the packets back byte by byte.
 * Each packetiser takes a MediaObj and a sequence counter by reference, returns the packet list
 * and leaves the counter after the last number used, so consecutive calls continue the numbering.
 * The helpers decode the fixed RTP header and strip it, with any header extension, so the tests
 * can reassemble the payloads and compare them with the input.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonLib;
using RTPLib;
using Xunit;

public class RtpTests
{
    /// <summary>
    /// Reproducible pseudo-random data from the seed. Bytes 0 and 1 are raised to 2 so no start
    /// code can appear inside the data, and the first byte is the seed, which serves as the NAL
    /// header or marker byte.
    /// </summary>
    static byte[] Bytes(int n, byte seed) { var r = new Random(seed); var b = new byte[n]; r.NextBytes(b); for (int i = 0; i < n; i++) if (b[i] < 2) b[i] = 2; b[0] = seed; return b; }
    static MediaObj Obj(BaseFrame f, byte[] data, uint ms) { f.m_btFrame = data; f.m_nTimeStamp = ms; var o = new MediaObj(); o.m_lstFrame.Add(f); return o; }
    static byte[] Cat(params byte[][] parts) => parts.SelectMany(p => p).ToArray();
    /// <summary>
    /// The sequence number and timestamp are read big-endian from header bytes 2-3 and 4-7.
    /// </summary>
    static int Seq(byte[] p) => (p[2] << 8) | p[3];
    static uint Ts(byte[] p) => (uint)((p[4] << 24) | (p[5] << 16) | (p[6] << 8) | p[7]);
    /// <summary>
    /// With the X bit (0x10 of byte 0) set, skips the 12-byte header, the 4-byte extension header
    /// and 4 bytes per extension word counted at bytes 14-15; otherwise it skips 12.
    /// </summary>
    static byte[] Payload(byte[] p) => p.Skip((p[0] & 0x10) != 0 ? 16 + 4 * ((p[14] << 8) | p[15]) : 12).ToArray();

    // Version 2, payload type, consecutive sequence numbers from nFirst (wrapping), one timestamp, marker only on the last.
    static void CheckHeaders(List<byte[]> lst, int nPt, ushort nFirst, uint nTs, bool bMarker = true)
    {
        for (int i = 0; i < lst.Count; i++)
        {
            Assert.Equal(2, lst[i][0] >> 6);
            Assert.Equal(nPt, lst[i][1] & 0x7F);
            // The cast to ushort makes numbering wrap: 65535 + 1 is 0.
            Assert.Equal((ushort)(nFirst + i), Seq(lst[i]));
            Assert.Equal(nTs, Ts(lst[i]));
            Assert.Equal(bMarker && i == lst.Count - 1, (lst[i][1] & 0x80) != 0);
            Assert.True(lst[i].Length <= 1400);
        }
    }

    [Fact]
    public void H264_SplitsAtBothStartCodes_FuA_Reassembles_SeqWraps()
    {
        byte[] sps = Bytes(10, 0x67), pps = Bytes(4, 0x68), idr = Bytes(3000, 0x65);
        // Three NAL units follow a 4-byte, a 3-byte and a 4-byte start code, so both start code
        // lengths must be recognised.
        var obj = Obj(new VideoFrame(), Cat(new byte[] { 0, 0, 0, 1 }, sps, new byte[] { 0, 0, 1 }, pps, new byte[] { 0, 0, 0, 1 }, idr), 1000);
        ushort seq = 65534;
        var lst = RtpH264Standard.GetH264(obj, ref seq);
        Assert.Equal(5, lst.Count);                       // SPS, PPS, 3 FU-A
        Assert.Equal(3, seq);                             // 65534, 65535, 0, 1, 2
        // A timestamp of 1000 ms on the 90 kHz video clock gives 90000.
        CheckHeaders(lst, 98, 65534, 90000);
        Assert.Equal(sps, Payload(lst[0]));
        Assert.Equal(pps, Payload(lst[1]));
        var fu = lst.Skip(2).Select(Payload).ToList();
        // The FU indicator keeps the NRI bits of 0x65 (0x60) and uses type 28.
        Assert.All(fu, p => Assert.Equal(0x60 | 28, p[0]));
        // FU headers are the start bit plus type 5 (0x85), a middle fragment (0x05), and the end
        // bit plus type 5 (0x45).
        Assert.Equal(new[] { 0x85, 0x05, 0x45 }, fu.Select(p => (int)p[1]));
        // Rebuilds the NAL header from the indicator's top three bits and the header's type (0x60
        // | 0x05 = 0x65), then appends each fragment's bytes after its two FU bytes; the result
        // must equal the IDR unit.
        Assert.Equal(idr, Cat(new byte[] { (byte)((fu[0][0] & 0xE0) | (fu[0][1] & 0x1F)) }, Cat(fu.Select(p => p.Skip(2).ToArray()).ToArray())));

        // Quick search: the first slice runs to the end, a second slice stays inside it.
        byte[] slice2 = Bytes(50, 0x41);
        var two = Obj(new VideoFrame(), Cat(new byte[] { 0, 0, 1 }, Bytes(60, 0x41), new byte[] { 0, 0, 0, 1 }, slice2), 0);
        seq = 7;
        // The full search gives one packet per slice and moves seq from 7 to 9.
        Assert.Equal(2, RtpH264Standard.GetH264(two, ref seq).Count);
        var quick = RtpH264Standard.GetH264_2(two, ref seq);
        Assert.Single(quick);                             // smaller than MTU: one packet with marker
        CheckHeaders(quick, 98, 9, 0);
        // The single payload is everything after the first start code, second start code and slice
        // included.
        Assert.Equal(Cat(Bytes(60, 0x41), new byte[] { 0, 0, 0, 1 }, slice2), Payload(quick[0]));
    }

    [Fact]
    public void H265_FragmentationUnits_Reassemble()
    {
        byte[] vps = Bytes(20, 0x40), idr = Bytes(2000, 0x26);
        idr[1] = 0x01;
        // A VPS (0x40, type 32) and an IDR unit (0x26, type 19) follow 4-byte start codes; 40 ms
        // gives 3600 at 90 kHz.
        var obj = Obj(new VideoFrame(), Cat(new byte[] { 0, 0, 0, 1 }, vps, new byte[] { 0, 0, 0, 1 }, idr), 40);
        ushort seq = 100;
        var lst = RtpH265Standard.GetH265(obj, ref seq);
        CheckHeaders(lst, 98, 100, 3600);
        Assert.Equal(vps, Payload(lst[0]));
        var fu = lst.Skip(1).Select(Payload).ToList();
        Assert.Equal(2, fu.Count);
        // Each FU payload header has type 49 in bits 1-6 and copies the unit's second byte.
        Assert.All(fu, p => { Assert.Equal(49, (p[0] >> 1) & 0x3F); Assert.Equal(0x01, p[1]); });
        // The 2000-byte unit needs two fragments: start bit with type 19, then end bit with type
        // 19.
        Assert.Equal(new[] { 0x80 | 19, 0x40 | 19 }, fu.Select(p => (int)p[2]));
        // The first byte takes F and the high layer bit (0x81) from the payload header and type 19
        // shifted back into bits 1-6, giving 0x26.
        byte[] header = { (byte)((fu[0][0] & 0x81) | (19 << 1)), fu[0][1] };
        Assert.Equal(idr, Cat(header, Cat(fu.Select(p => p.Skip(3).ToArray()).ToArray())));
    }

    [Fact]
    public void MJpeg_HeaderTablesAndScan()
    {
        byte[] q0 = Bytes(64, 3), q1 = Bytes(64, 4), scan = Bytes(3000, 5);
        // SOI, a DQT of length 132 holding tables 0 and 1, an SOF0 for 320x240 with sampling 0x22,
        // 0x11, 0x11 (4:2:0), an SOS of length 12, the scan and EOI.
        byte[] jpeg = Cat(new byte[] { 0xFF, 0xD8, 0xFF, 0xDB, 0, 132, 0x00 }, q0, new byte[] { 0x01 }, q1,
            new byte[] { 0xFF, 0xC0, 0, 17, 8, 0, 240, 1, 64, 3, 1, 0x22, 0, 2, 0x11, 1, 3, 0x11, 1 },
            new byte[] { 0xFF, 0xDA, 0, 12, 3, 1, 0, 2, 0x11, 3, 0x11, 0, 63, 0 }, scan, new byte[] { 0xFF, 0xD9 });
        var f = new VideoFrame { m_nCodecType = CODEC_TYPE.MJPEG };
        ushort seq = 1;
        var lst = RtpMJpegStandard.GetMJPEG(Obj(f, jpeg, 200), ref seq);
        // Payload type 26; 200 ms is 18000 at 90 kHz.
        CheckHeaders(lst, 26, 1, 18000);
        var body = new List<byte>();
        for (int i = 0; i < lst.Count; i++)
        {
            byte[] p = Payload(lst[i]);
            Assert.Equal(body.Count, (p[1] << 16) | (p[2] << 8) | p[3]);      // fragment offset
            Assert.Equal(new byte[] { 1, 255, 320 / 8, 240 / 8 }, p.Skip(4).Take(4));  // type 1 (4:2:0), Q 255, size
            // Every payload has the 8-byte JPEG header; the first also has a 4-byte quantization
            // header and 128 table bytes, 140 in all.
            int nData = 8;
            if (i == 0)
            {
                // The quantization header holds a zero byte, precision 0 and length 128 for two
                // 64-byte tables.
                Assert.Equal(new byte[] { 0, 0, 0, 128 }, p.Skip(8).Take(4));
                Assert.Equal(Cat(q0, q1), p.Skip(12).Take(128));
                nData = 140;
            }
            body.AddRange(p.Skip(nData));
        }
        // The fragments joined by offset give the scan only, without markers or EOI.
        Assert.Equal(scan, body.ToArray());
    }

    [Fact]
    public void G711_PayloadType_Split_Rectime()
    {
        var a = new AudioFrame { m_nCodecType = CODEC_TYPE.G711_ALAW };
        byte[] data = Bytes(3000, 9);
        ushort seq = 10;
        var lst = RtpG711Standard.GetG711(Obj(a, data, 125), ref seq);
        // 3000 one-byte samples at 1388 payload bytes per 1400-byte packet give 1388, 1388 and
        // 224.
        Assert.Equal(3, lst.Count);
        for (int i = 0; i < 3; i++)
        {
            Assert.Equal(8, lst[i][1]);                   // PCMA, no marker
            // 125 ms at 8 kHz is 1000, and each packet advances by the samples sent before it.
            Assert.Equal(1000u + (uint)(i * 1388), Ts(lst[i]));
        }
        Assert.Equal(data, Cat(lst.Select(Payload).ToArray()));

        var u = new AudioFrame { m_nCodecType = CODEC_TYPE.G711_ULAW };
        // seq is 13 after the three packets above; the time value and the offset -300 go into a
        // header extension.
        var rec = RtpG711StandardRectime.GetG711(Obj(u, Bytes(160, 1), 0), ref seq, 1700000000u, -300);
        CheckHeaders(rec, 0, 13, 0, false);
        Assert.Equal(0x90, rec[0][0]);                   // X bit: profile, 2 words, time_t, offset minutes
        // The extension holds the profile bytes, a length of 2 words, the time big-endian, then
        // -300 as 16-bit two's complement 0xFED4 and two zero bytes.
        Assert.Equal(Cat(new byte[] { 0x52, 0x54, 0, 2 }, BitConverter.GetBytes(1700000000u).Reverse().ToArray(), new byte[] { 0xFE, 0xD4, 0, 0 }), rec[0].Skip(12).Take(12));
        Assert.Equal(Bytes(160, 1), Payload(rec[0]));
    }

    [Fact]
    public void Transcode_Pcm_To_MuLaw_And_ALaw()
    {
        // Silence, both extremes, a mid value and -1, as little-endian 16-bit samples.
        short[] pcm = { 0, 32767, -32768, 1000, -1 };
        byte[] raw = pcm.SelectMany(BitConverter.GetBytes).ToArray();
        var t = new AudioTranscoder();
        var f = new AudioFrame { m_nCodecType = CODEC_TYPE.PCM, m_btFrame = raw };
        t.TranscodeToG711(ref f);
        // PCM with no target codec becomes µ-law.
        Assert.Equal(new byte[] { 0xFF, 0x80, 0x00, 0xCE, 0x7F }, f.m_btFrame);
        Assert.Equal(CODEC_TYPE.G711_ULAW, f.m_nCodecType);
        t.TranscodeToG711(ref f, CODEC_TYPE.G711_ALAW);                 // µ-law -> A-law through linear
        // The last two bytes differ from the direct A-law result below because the µ-law step
        // already rounded 1000 and -1.
        Assert.Equal(new byte[] { 0xD5, 0xAA, 0x2A, 0xFB, 0xD5 }, f.m_btFrame);
        var a = new AudioFrame { m_nCodecType = CODEC_TYPE.PCM, m_btFrame = raw };
        t.TranscodeToG711(ref a, CODEC_TYPE.G711_ALAW);
        Assert.Equal(new byte[] { 0xD5, 0xAA, 0x2A, 0xFA, 0x55 }, a.m_btFrame);

        // 16 kHz stereo: channels averaged, pairs of samples averaged to 8 kHz.
        short[] st = { 1000, 3000, 1000, 3000, -500, -500, -1500, -1500 };
        var s = new AudioFrame { m_nCodecType = CODEC_TYPE.PCM, m_nChannel = 2, m_nSampling = 16000, m_btFrame = st.SelectMany(BitConverter.GetBytes).ToArray() };
        t.TranscodeToG711(ref s, CODEC_TYPE.G711_ALAW);
        // Each stereo pair is averaged, (1000+3000)/2 = 2000 twice, then each two samples are
        // averaged: 2000 and (-500-1500)/2 = -1000.
        Assert.Equal(new byte[] { 0xEA, 0x7A }, s.m_btFrame);        // 2000, -1000
        Assert.Equal(8000, s.m_nSampling);
        // G.726 input is not transcoded and throws NotSupportedException.
        Assert.Throws<NotSupportedException>(() => { var g = new AudioFrame { m_nCodecType = CODEC_TYPE.G726_32, m_btFrame = new byte[4] }; t.TranscodeToG711(ref g); });
    }
}
