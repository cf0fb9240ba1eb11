using System.Collections.Generic;
using DataMan.Network;
using DataMan.Enumerations;
using DataMan.Structs;
using System.ComponentModel;
//-------------------------------------------------------------------------
/// <summary>
/// class for DataMan (class for media stream)
/// </summary>
/// <remarks>
///  ClassName : MediaStream
/// </remarks>
//-------------------------------------------------------------------------
namespace DataMan
{
    /// <summary>
    /// One frame assembled from media packets; session ID and frame sequence come from the first
    /// packet's header.
    /// </summary>
    public abstract class MediaStream
    {
       	/// <summary>
		/// the list variable for media packet,
		/// It would be better to use a "List" not Queue<> because this variable is a candidate for an upgrade in that we need to use one reference expression.
		/// </summary>      
        public List<Packet<VNP_MEDIA_HEADER>> _packetList = new List<Packet<VNP_MEDIA_HEADER>>();
       	/// <summary>
		/// the int variable for media stream length
		/// </summary>        
        public uint _streamLength = 0;
       	/// <summary>
		/// the int variable for media frame size. this variable is a candidate for removal during the upgrade
		/// </summary>               
        public uint _frameSize;
		/// <summary>
		/// the byte[] variable for media frame. this variable is a candidate for removal during the upgrade
		/// </summary>      
        public byte[] _frame;
        
        /// <summary>
        /// DefaultValue is metadata only; the property starts false because bool defaults to false,
        /// not because of the attribute.
        /// </summary>
        [DefaultValue(false)]
        public bool StreamComplete { get; protected set; }
        //--------------------------------------------------------------------------------
		/// <summary>
		/// get : uint
		/// </summary>
		/// <value>
		/// get Media Session ID
		/// </value>
		//--------------------------------------------------------------------------------  
        public uint MediaSessionID
        {
            get
            {
                // With no packets yet both header-based properties return 0, which can't be told
                // apart from a real zero value.
                if (_packetList.Count > 0)
                    return _packetList[0].PacketHeader.media_session;
                else
                    return (0);
            }
        }
        //--------------------------------------------------------------------------------
		/// <summary>
		/// get : ushort
		/// </summary>
		/// <value>
		/// Frame Sequence of Media Packet
		/// </value>
		//--------------------------------------------------------------------------------         
        public ushort FrameSequence
        {
            get
            {
                if (_packetList.Count > 0)
                    return _packetList[0].PacketHeader.frame_sequence;
                else
                    return (0);
            }
        }
        //-------------------------------------------------------------------------
		/// <summary>
		/// constructor function
		/// </summary>
		//-------------------------------------------------------------------------
        protected MediaStream() { }
    }  
}
