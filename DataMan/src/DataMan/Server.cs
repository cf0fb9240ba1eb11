using System;
using System.ComponentModel;
using DataMan.Structs;
using DataMan.Network;
using DataMan.Enumerations;
//------------------------------------------------------------------
/// <summary>
/// class for DataMan (class for Server)
/// </summary>
/// <remarks>
///  ClassName : Server
/// </remarks>
//------------------------------------------------------------------
namespace DataMan
{
	/// <summary>
	/// Base for server wrappers; adds the server ID and time zone to each event before passing it
	/// to subscribers.
	/// </summary>
	internal abstract class Server
	{
		#region -----< Event Declarations >-----
		//-------------------------------------------------------------------------
		/// <summary>
		/// for user
		/// </summary>
		/// <remarks>
		/// "OnEvent" function is declared on this class
		/// </remarks>
		//-------------------------------------------------------------------------
		public delegate void DeviceEventSink(uint serverID, EventArgs.DeviceEventArgs e);
		//-------------------------------------------------------------------------
		/// <summary>
		/// for user
		/// </summary>
		/// <remarks>
		/// "OnVideo" function and "OnAudio" function are declared on this class
		/// </remarks>
		//-------------------------------------------------------------------------
		public delegate int MediaEventSink(uint serverID, global::DataMan.EventArgs.MediaEventArgs e);

        public event DeviceEventSink Event, Response;
		public event MediaEventSink Video, Audio;
		#endregion

		#region -----< Public Variables & Methods >-----
		//-------------------------------------------------------------------------
		/// <summary>
		/// the uint variable to reading server ID.
		/// </summary>
		//-------------------------------------------------------------------------
        [DefaultValue(0)]
        public uint ServerID{ get; private set; }
        /// <summary>
        /// Stamped onto every event and media argument passed out, so handlers can read server
        /// times in the server's zone.
        /// </summary>
        public int Timezone { get; protected set; }
        public byte Daylight { get; protected set; }
		#endregion

		#region -----< Properties >-----
		//-------------------------------------------------------------------------
		/// <summary>
		/// the string variable to put user id
		/// </summary>
		//-------------------------------------------------------------------------
        public abstract string UserID { get; set; }
		//-------------------------------------------------------------------------
		/// <summary>
		/// the string variable to put user password.
		/// </summary>
		//-------------------------------------------------------------------------
		public abstract string Password { get; set; }
		#endregion

		#region -----< Constructor >-----
		/// <summary>
		/// Construct a empty Server
		/// </summary>
		public Server() { }

        //-------------------------------------------------------------------------
		/// <summary>
		/// Construct a Server with a serverID
		/// </summary>
		/// <param name="serverID">serverID</param>
		//-------------------------------------------------------------------------
		public Server(uint serverID)
        {
            ServerID = serverID;
        }
		#endregion

		#region -----< Methods for Connection >-----
		//-------------------------------------------------------------------------
		/// <summary>
		/// Connect
		/// </summary>
		/// <param name="address">IP Address</param>
		/// <param name="controlPort">Control Port</param>
		/// <param name="userID">User ID</param>
		/// <param name="password">Password</param>
		//-------------------------------------------------------------------------
		public virtual void Connect(string address, int controlPort, string userID, string password)
		{
		}

		//-------------------------------------------------------------------------
		/// <summary>
		/// Connect
		/// </summary>
		/// <param name="address">IP Address</param>
		/// <param name="controlPort">Control Port</param>
		/// <param name="mediaPort">Media Port</param>
		/// <param name="userID">User ID</param>
		/// <param name="password">Password</param>
		//-------------------------------------------------------------------------
		public virtual void Connect(string address, int controlPort, int mediaPort, string userID, string password)
		{
		}
		//-------------------------------------------------------------------------
		/// <summary>
		/// Disconnect
		/// </summary>
		//-------------------------------------------------------------------------
		public virtual void Disconnect() { }
		#endregion
		#region -----< Methods for Event & Response >-----

		//-------------------------------------------------------------------------
		/// <summary>
		/// function for when generate event.
		/// </summary>
		/// <param name="e">the variable with the value of command etc.</param>
		//-------------------------------------------------------------------------
		public virtual void OnEvent(EventArgs.DeviceEventArgs e)
		{
            // The time zone is written into the argument object itself, so the caller's instance
            // is changed as a side effect.
            if (Event != null)
            {
                // Set only when a handler exists; without one the argument keeps whatever values
                // it had.
                e.Timezone = Timezone;
                e.Daylight = Daylight;

                Event(ServerID, e);
            }
		}
		//-------------------------------------------------------------------------
		/// <summary>
		/// function for when receive response.
		/// </summary>
		/// <param name="e">the variable with the value of command etc.</param>
		//-------------------------------------------------------------------------
		public virtual void OnResponse(EventArgs.DeviceEventArgs e)
		{
			if (Response != null)
			{
                e.Timezone = Timezone;
                e.Daylight = Daylight;

				Response(ServerID, e);
			}
		}
		//-------------------------------------------------------------------------
		/// <summary>
		/// function for when generate video event.
		/// </summary>
		/// <param name="e">the variable with the value of command etc.</param>
		//-------------------------------------------------------------------------
		public virtual int OnVideo(EventArgs.MediaEventArgs e)
		{
            if (Video != null)
            {
                e.Timezone = Timezone;
                e.Daylight = Daylight;

                return (Video(ServerID, e));
            }
            // -1 tells the media source that no one consumed the frame.
            return (-1);
		}
		//-------------------------------------------------------------------------
		/// <summary>
		/// function for when generate audio event.
		/// </summary>
		/// <param name="e">the variable with the value of command etc.</param>
		//-------------------------------------------------------------------------
		public virtual int OnAudio(EventArgs.MediaEventArgs e)
		{
            if (Audio != null)
            {
                e.Timezone = Timezone;
                e.Daylight = Daylight;

                return (Audio(ServerID, e));
            }
            return (-1);
		}
		#endregion

    }
}
