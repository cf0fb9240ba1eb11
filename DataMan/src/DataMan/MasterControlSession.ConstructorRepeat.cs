using System;
using System.Collections.Generic;
using DataMan;
using DataMan.EventArgs;
using DataMan.Structs;
using DataMan.Network;
using DataMan.Enumerations;

namespace DataMan
{
	internal sealed partial class MasterControlSession : ControlSession
	{
		//--------------------------------------------------------------------------------
		/// <summary>
		/// get : List<ObjectList>
		/// </summary>
		/// <value>
		/// 전체 Object List
		/// </value>
		//--------------------------------------------------------------------------------
		public List<VNP_BASE_UNIT> ObjectList
		{
			// Read-only handle; entries change in place as the server adds, changes or deletes
			// objects, so index positions are not stable.
			get
			{
				// The list is held by the session; callers get the same live instance, not a copy,
				// so changes made through it are seen by every holder.
				return (_objectList);
			}
		}

		//--------------------------------------------------------------------------------
		/// <summary>
		/// MasterControlSession
		/// </summary>
		/// <param name="address">연결할 Master Server 의 IP 주소</param>
		/// <param name="controlPort">연결할 Master Server의 Control Port 번호</param>
		/// <param name="userID">연결할 Master Server 로그인 시 사용할 ID</param>
		/// <param name="password">연결할 Master Server 로그인 시 사용할 Password</param>
		//--------------------------------------------------------------------------------
		public MasterControlSession(string address, int controlPort, string userID, string password, VNPE_MODE clientMode) : base(address, controlPort, userID, password, clientMode)	{	}
	}
}
