/*
 * Adds events for device responses and for video, audio and metadata streams to Session;
 * subclasses raise them through the protected Fire methods, each of which does nothing when no
 * handler is attached.
 */
using DataManMS.EventArgs;
using System.Net.Sockets;

namespace DataManMS
{
    abstract class MediaSession : Session
    {
        public delegate void DeviceEventSink(DeviceEventArgs e);
        public delegate int MediaEventSink(MediaEventArgs e);

        public event DeviceEventSink Response;
        public event MediaEventSink Video;
        public event MediaEventSink Audio;
        public event MediaEventSink Metadata;

        public bool IsConnect
        {
            get
            {
                // Reads false until a socket connection object exists, so it is safe to check
                // before the connection is created.
                return this._socketConnection != null && this._socketConnection.IsConnection;
            }
        }

        public MediaSession(string address, int port, int sslPort, bool useSsl)
            : base(address, port, sslPort, useSsl)
        {
        }
        
        protected void FireResponse(DeviceEventArgs e)
        {
            if (this.Response != null)
                this.Response(e);
        }

        protected int FireVideo(MediaStream mediaStream)
        {
            // Returns the handler's int result; if several handlers are attached, only the last
            // one's value comes back, and -1 means no handler was attached.
            if (this.Video != null)
                return this.Video(new MediaEventArgs() { MediaStream = mediaStream });
            return -1;
        }

        protected void FireAudio(MediaStream mediaStream)
        {
            if (this.Audio != null)
                this.Audio(new MediaEventArgs() { MediaStream = mediaStream });
        }

        protected void FireMetadata(MediaStream mediaStream)
        {
            if (this.Metadata != null)
                this.Metadata(new MediaEventArgs() { MediaStream = mediaStream });
        }
    }

}
