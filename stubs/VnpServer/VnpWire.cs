// Stand-in (not the product): the VNP wire format as the DataMan / DataManMS client code reads it.
// Every packet: "VNP", packet type (1 request, 2 response, 3 event, 4 media), the header of its type,
// then `length` body bytes (mostly XML). Little endian, packed.
//   command header 24 bytes: VNP type major minor command command_sub | length(4) session(2) sequence(2)
//                            rescode(4) reserved2 headerCRC reserved3(2)
//   event header   12 bytes: VNP type event_id sub(reserved1) param(reserved2) headerCRC | length(4)
//   media header   38 bytes: VNP type major minor media_type is_extension is_marker reserved
//                            frame_sequence(2) packet_sequence(2) media_session(4) length(4) dev_id(16)
//   a frame's first media packet starts with the 28-byte video header (frame_size(4) width(2) height(2)
//   codec frame_type stream_type reserved rec_time_high(8, s) rec_time_low(4, ms) reserved(4)), the
//   40-byte audio header (frame_size(4) + 36 reserved) or the 8-byte metadata header (media type 4:
//   frame_size(4) metadata_type stream_type frame_type reserved).
using System;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Xml.Linq;

namespace VnpServer
{
    public class VnpCommand
    {
        public const int HeaderSize = 24;
        public byte Type = 2, Command, Sub;
        public ushort Session, Sequence;
        public uint ResCode;
        public byte[] Body = new byte[0];

        public XElement Xml
        {
            get
            {
                int end = Array.IndexOf(Body, (byte)0);
                string text = Encoding.UTF8.GetString(Body, 0, end < 0 ? Body.Length : end).Trim();
                return text.Length == 0 ? null : XElement.Parse(text);
            }
        }

        public byte[] ToBytes()
        {
            byte[] b = new byte[HeaderSize + Body.Length];
            Wire.Start(b, 0, Type);
            b[4] = 2; b[6] = Command; b[7] = Sub;
            BitConverter.GetBytes((uint)Body.Length).CopyTo(b, 8);
            BitConverter.GetBytes(Session).CopyTo(b, 12);
            BitConverter.GetBytes(Sequence).CopyTo(b, 14);
            BitConverter.GetBytes(ResCode).CopyTo(b, 16);
            b[20] = 1; b[21] = 1;
            Body.CopyTo(b, HeaderSize);
            return b;
        }

        /// <summary>
        /// Reads one command packet from the stream; null when the peer closed the link.
        /// </summary>
        public static VnpCommand Read(Stream stream)
        {
            byte[] h = Wire.ReadExactly(stream, HeaderSize);
            if (h == null)
                return null;
            if (h[0] != 'V' || h[1] != 'N' || h[2] != 'P')
                throw new InvalidDataException("not a VNP packet");
            VnpCommand c = new VnpCommand { Type = h[3], Command = h[6], Sub = h[7], Session = BitConverter.ToUInt16(h, 12), Sequence = BitConverter.ToUInt16(h, 14), ResCode = BitConverter.ToUInt32(h, 16) };
            c.Body = Wire.ReadExactly(stream, (int)BitConverter.ToUInt32(h, 8)) ?? new byte[0];
            return c;
        }

        /// <summary>
        /// The reply to this request: same command, sub-command, session and sequence.
        /// </summary>
        public VnpCommand Reply(uint resCode, XElement body)
        {
            return new VnpCommand { Command = Command, Sub = Sub, Session = Session, Sequence = Sequence, ResCode = resCode, Body = body == null ? new byte[0] : Encoding.UTF8.GetBytes(body.ToString(SaveOptions.DisableFormatting)) };
        }
    }

    public static class Wire
    {
        public static void Start(byte[] b, int offset, byte type)
        {
            b[offset] = (byte)'V'; b[offset + 1] = (byte)'N'; b[offset + 2] = (byte)'P'; b[offset + 3] = type;
        }

        public static byte[] Event(byte eventId, byte sub, XElement body)
        {
            return Event(eventId, sub, 0, body);
        }

        /// <summary>
        /// An event packet; sub and detail are the header's reserved1 and reserved2.
        /// </summary>
        public static byte[] Event(byte eventId, byte sub, byte detail, XElement body)
        {
            byte[] xml = Encoding.UTF8.GetBytes(body.ToString(SaveOptions.DisableFormatting));
            byte[] b = new byte[12 + xml.Length];
            Start(b, 0, 3);
            b[4] = eventId; b[5] = sub; b[6] = detail; b[7] = 1;
            BitConverter.GetBytes((uint)xml.Length).CopyTo(b, 8);
            xml.CopyTo(b, 12);
            return b;
        }

        /// <summary>
        /// The media packets of one frame: mediaType 1 video (28-byte header, codec H.264 and the recording time
        /// recTime), 2 audio (40-byte header) or 4 metadata (8-byte header), split into payloads of at most chunk bytes.
        /// </summary>
        public static byte[][] Frame(byte mediaType, uint mediaSession, ushort frameSequence, byte[] frame, ushort width, ushort height, bool keyFrame, DateTime recTime, int chunk)
        {
            int lead = mediaType == 1 ? 28 : mediaType == 4 ? 8 : 40;
            byte[] payload = new byte[lead + frame.Length];
            BitConverter.GetBytes((uint)frame.Length).CopyTo(payload, 0);
            if (mediaType == 1)
            {
                BitConverter.GetBytes(width).CopyTo(payload, 4);
                BitConverter.GetBytes(height).CopyTo(payload, 6);
                payload[8] = 1;                         // codec H.264
                payload[9] = (byte)(keyFrame ? 1 : 2);  // frame type, 1 = key frame
                BitConverter.GetBytes((long)(recTime - new DateTime(1970, 1, 1)).TotalSeconds).CopyTo(payload, 12);
                BitConverter.GetBytes((uint)recTime.Millisecond).CopyTo(payload, 20);
            }
            frame.CopyTo(payload, lead);

            int count = (payload.Length + chunk - 1) / chunk;
            byte[][] packets = new byte[count][];
            for (int i = 0; i < count; i++)
            {
                int size = Math.Min(chunk, payload.Length - i * chunk);
                byte[] p = new byte[38 + size];
                Start(p, 0, 4);
                p[4] = 2; p[6] = mediaType; p[7] = (byte)(i == 0 ? 1 : 0); p[8] = (byte)(i == count - 1 ? 1 : 0);
                BitConverter.GetBytes(frameSequence).CopyTo(p, 10);
                BitConverter.GetBytes((ushort)i).CopyTo(p, 12);
                BitConverter.GetBytes(mediaSession).CopyTo(p, 14);
                BitConverter.GetBytes((uint)size).CopyTo(p, 18);
                Array.Copy(payload, i * chunk, p, 38, size);
                packets[i] = p;
            }
            return packets;
        }

        public static byte[] ReadExactly(Stream stream, int count)
        {
            byte[] b = new byte[count];
            int done = 0;
            while (done < count)
            {
                int n;
                try { n = stream.Read(b, done, count - done); }
                catch (IOException) { return null; }
                catch (ObjectDisposedException) { return null; }
                if (n == 0)
                    return null;
                done += n;
            }
            return b;
        }

        public static void Write(Stream stream, object gate, byte[] bytes)
        {
            lock (gate)
            {
                stream.Write(bytes, 0, bytes.Length);
                stream.Flush();
            }
        }
    }
}
