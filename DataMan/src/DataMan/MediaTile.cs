/*
 * Mutable data holder for one media tile's session, server group, media and camera ids.
 */
using System;
using DataMan.Structs;

namespace DataMan
{
	public sealed class MediaTile
	{
		public UInt32 mediaSessionID = 0;
		public Int32 serverGroupID = 0;
		public UInt32 mediaID = 0;
		public UInt32 multicastMediaID = 0;
		public UInt32 cameraUID = 0;
		/// <summary>
		/// Starts null, unlike the numeric ids above, which start at zero.
		/// </summary>
		public String cameraOID;
		public Enumerations.VNP_MREQ_MTYPE mediaType;
	}
}
