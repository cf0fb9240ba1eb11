/*
 * Per-server dispatcher. Callers subscribe to device events, responses and video, audio and
 * metadata streams, and derived server classes raise them through the OnX methods. Those methods
 * stamp the server's Timezone and Daylight onto the arguments and pass ServerID along with them.
 * The IsSetOnX methods let a caller check for subscribers before building arguments. Connect and
 * Disconnect are empty virtual hooks for derived classes.
 */
using System;
using System.ComponentModel;
using System.Threading;
using DataManMS.EventArgs;
using DataManMS.Structs;

namespace DataManMS
{
    abstract class Server
    {
        public delegate void DeviceEventSink(uint serverID, DeviceEventArgs e);
        DeviceEventSink _event;
        DeviceEventSink _response;

        /// <summary>
        /// Media handlers return an int; with several subscribers, the caller sees only the last
        /// handler's value.
        /// </summary>
        public delegate int MediaEventSink(uint serverID, MediaEventArgs e);
        MediaEventSink _video;
        MediaEventSink _audio;
        MediaEventSink _metadata;

        #region Event
        public event DeviceEventSink Event
        {
            add { Interlocked.Exchange(ref _event, (DeviceEventSink)Delegate.Combine(_event, value)); }
            remove { Interlocked.Exchange(ref _event, (DeviceEventSink)Delegate.Remove(_event, value)); }
        }
        public event DeviceEventSink Response
        {
            add { Interlocked.Exchange(ref _response, (DeviceEventSink)Delegate.Combine(_response, value)); }
            remove { Interlocked.Exchange(ref _response, (DeviceEventSink)Delegate.Remove(_response, value)); }
        }
        public event MediaEventSink Video
        {
            add { Interlocked.Exchange(ref _video, (MediaEventSink)Delegate.Combine(_video, value)); }
            remove { Interlocked.Exchange(ref _video, (MediaEventSink)Delegate.Remove(_video, value)); }
        }
        public event MediaEventSink Audio
        {
            add { Interlocked.Exchange(ref _audio, (MediaEventSink)Delegate.Combine(_audio, value)); }
            remove { Interlocked.Exchange(ref _audio, (MediaEventSink)Delegate.Remove(_audio, value)); }
        }
        public event MediaEventSink Metadata
        {
            add { Interlocked.Exchange(ref _metadata, (MediaEventSink)Delegate.Combine(_metadata, value)); }
            remove { Interlocked.Exchange(ref _metadata, (MediaEventSink)Delegate.Remove(_metadata, value)); }
        }
        #endregion

        #region Variables
        /// <summary>
        /// Stays 0 when built with the parameterless constructor; only the constructor taking an id
        /// sets it.
        /// </summary>
        [DefaultValue(0)]
        public uint ServerID { get; private set; }
        public abstract string UserID { get; set; }
        public abstract string Password { get; set; }

        /// <summary>
        /// Each OnX method copies this and Daylight into the arguments before invoking; only
        /// derived classes set them.
        /// </summary>
        public int Timezone { get; protected set; }
        public byte Daylight { get; protected set; }
        #endregion

        #region Constructor
        public Server()
        {
        }

        public Server(uint serverID)
        {
            ServerID = serverID;
        }
        #endregion

        #region Method
        /// <summary>
        /// Does nothing by default; this overload takes control ports and an object id, the next
        /// one also takes media ports.
        /// </summary>
        public virtual void Connect(string address, int controlPort, int controlSSLPort, VNP_SSL_CONFIG sslInfo, string userID, string password, byte[] objectid)
        {
        }
        public virtual void Connect(string address, int controlPort, int controlSSLPort, int mediaPort, int mediaSSLPort, VNP_SSL_CONFIG sslInfo, string userID, string password)
        {
        }
        public virtual void Disconnect()
        {
        }
        public virtual bool IsSetOnEvent()
        {
            return _event == null ? false : true;
        }
        public virtual void OnEvent(DeviceEventArgs e)
        {
            if (_event != null) 
            {
                // The arguments are changed in place, so the caller's DeviceEventArgs carries this
                // server's Timezone and Daylight afterwards; nothing is set when there is no
                // subscriber.
                e.Timezone = this.Timezone;
                e.Daylight = this.Daylight;
                _event.Invoke(ServerID, e);
            }
        }

        public virtual bool IsSetOnResponse()
        {
            return _response == null ? false : true;
        }
        public virtual void OnResponse(DeviceEventArgs e)
        {
            if (_response != null)
            {
                e.Timezone = this.Timezone;
                e.Daylight = this.Daylight;
                _response.Invoke(ServerID, e);
            }
        }
        public virtual bool IsSetOnVideo()
        {
            return _video == null ? false : true;
        }
        public virtual int OnVideo(MediaEventArgs e)
        {
            if (_video != null)
            {
                e.Timezone = this.Timezone;
                e.Daylight = this.Daylight;
                return _video.Invoke(ServerID, e);
            }
            // -1 is returned when no video handler is subscribed; a handler may also return -1, so
            // IsSetOnVideo is what tells the two cases apart.
            return -1;
        }
        public virtual bool IsSetOnAudio()
        {
            return _audio == null ? false : true;
        }
        public virtual int OnAudio(MediaEventArgs e)
        {
            if (_audio != null)
            {
                e.Timezone = this.Timezone;
                e.Daylight = this.Daylight;
                return _audio.Invoke(ServerID, e);
            }
            return -1;
        }
        public virtual bool IsSetOnMetadata()
        {
            return _metadata == null ? false : true;
        }
        public virtual int OnMetadata(MediaEventArgs e)
        {
            if (_metadata != null)
            {
                e.Timezone = this.Timezone;
                e.Daylight = this.Daylight;
                return _metadata.Invoke(ServerID, e);
            }
            return -1;
        }
        #endregion
    }

}
