using System;
//-------------------------------------------------------------------------
/// <summary>
/// class for DataMan (class for Session in commmunication)
/// </summary>
/// <remarks>
///  ClassName : MediaSession
/// </remarks>
//-------------------------------------------------------------------------
namespace DataMan
{
    /// <summary>
    /// Base for sessions that carry media; subclasses raise responses, video and audio through the
    /// protected Fire methods.
    /// </summary>
    internal abstract class MediaSession : Session
    {
        //-------------------------------------------------------------------------
		/// <summary>
		/// for user
		/// </summary>
		/// <remarks>
		/// "FireResponse" function is declared on this class
		/// </remarks>
		//-------------------------------------------------------------------------
		public delegate void DeviceEventSink(EventArgs.DeviceEventArgs e);
		//-------------------------------------------------------------------------
		/// <summary>
		/// for user
		/// </summary>
		/// <remarks>
		/// "FireVideo" function and "FireAudio" function are declared on this class
		/// </remarks>
		//-------------------------------------------------------------------------		
		public delegate int MediaEventSink(EventArgs.MediaEventArgs e);

        #region -----< Event Variables >-----		
		public event DeviceEventSink Response;
		public event MediaEventSink Video, Audio;
		#endregion

		#region -----< Constructor >-----
		//-------------------------------------------------------------------------
		/// <summary>
		/// constructor function for "MediaSession" class
		/// </summary>
		/// <param name="address">connecting address</param>
		/// <param name="port">media port</param> 
		//-------------------------------------------------------------------------
        public MediaSession(string address, int port) : base(address, port) { }
        #endregion
        //--------------------------------------------------------------------------------
		/// <summary>
		/// get : bool
		/// </summary>
		/// <value>
		/// return true if connected successfully
		/// </value>
		//--------------------------------------------------------------------------------  
        public bool IsConnect
        {
            get
            {
                // Null before the first connect, so both the field and its state are checked.
                return (_socketConnection != null && _socketConnection.IsConnection);
            }
        }

        #region -----< Protected Methods >-----
		//-------------------------------------------------------------------------
		/// <summary>
		/// resposne function
		/// </summary>
		/// <param name="e">the variable with the value of command etc.</param>
		//-------------------------------------------------------------------------
		protected void FireResponse(EventArgs.DeviceEventArgs e)
		{
			// With no subscriber the response is dropped.
			if (Response != null)
				Response(e);
		}
		//-------------------------------------------------------------------------
		/// <summary>
		/// function for when video received
		/// </summary>
		/// <param name="mediaStream">the variable with video data etc.</param>
		//-------------------------------------------------------------------------
		protected int FireVideo(MediaStream mediaStream)
		{
			// The subscriber's return value is passed back to the caller; -1 means no video
			// handler was attached.
			if (Video != null)
				return (Video(new EventArgs.MediaEventArgs() { MediaStream = mediaStream }));
			return (-1);
		}
		//-------------------------------------------------------------------------
		/// <summary>
		/// function for when audio received
		/// </summary>
		/// <param name="mediaStream">the variable with audio data etc.</param>
		//-------------------------------------------------------------------------
		protected void FireAudio(MediaStream mediaStream)
		{
			// Unlike video, audio handler results are discarded.
			if (Audio != null)
				Audio(new EventArgs.MediaEventArgs() { MediaStream = mediaStream });
        }
        #endregion
    }
}
