/*
 * Pan-tilt-zoom command: a command code and action, a two-corner pair, a single X/Y/Z point,
 * history, speed, float pan/tilt/zoom, channel subtype, two install-type fields, a list of named
 * position items, profile, sub-view index and session ids. Every field carries a JSON name, and
 * both lists start empty. The nested ListItem holds one indexed position with pan, tilt, zoom,
 * sub-view index and name.
 */
using System;
using System.Collections.Generic;
using CommonLib.Channels;
using CommonLib.Channels.Entities;
using Newtonsoft.Json;

namespace CommonLib.Control
{
    [Serializable]
    public class PtzCtrl : BaseCommand
    {
        [CommonLib.Json.MessageDistributor(CommonLib.Json.MessageType.Command), JsonProperty("Command")]
        public PTZ_COMMAND m_nCommand;
        
        [CommonLib.Json.MessageDistributor(CommonLib.Json.MessageType.Command), JsonProperty("Action")]
        public PTZ_ACTION m_nAction;
        
        /// <summary>
        /// The corner pair is serialized as X1/Y1 and X2/Y2, separate from the single X, Y and Z
        /// fields below.
        /// </summary>
        [CommonLib.Json.MessageDistributor(CommonLib.Json.MessageType.Command), JsonProperty("X1")]
        public int m_nX1;
        
        [CommonLib.Json.MessageDistributor(CommonLib.Json.MessageType.Command), JsonProperty("Y1")]
        public int m_nY1;
        
        [CommonLib.Json.MessageDistributor(CommonLib.Json.MessageType.Command), JsonProperty("X2")]
        public int m_nX2;
        
        [CommonLib.Json.MessageDistributor(CommonLib.Json.MessageType.Command), JsonProperty("Y2")]
        public int m_nY2;
        
        [CommonLib.Json.MessageDistributor(CommonLib.Json.MessageType.Command), JsonProperty("X")]
        public int m_nX;
        
        [CommonLib.Json.MessageDistributor(CommonLib.Json.MessageType.Command), JsonProperty("Y")]
        public int m_nY;
        
        /// <summary>
        /// Integer X/Y/Z travel in the same message as the float pan, tilt and zoom; a reader picks
        /// which set to use.
        /// </summary>
        [CommonLib.Json.MessageDistributor(CommonLib.Json.MessageType.Command), JsonProperty("Z")]
        public int m_nZ;
        
        [CommonLib.Json.MessageDistributor(CommonLib.Json.MessageType.Command), JsonProperty("History")]
        public int m_nHistory;
        
        [CommonLib.Json.MessageDistributor(CommonLib.Json.MessageType.Command), JsonProperty("Speed")]
        public int m_nSpeed;
        
        /// <summary>
        /// Float pan, tilt and zoom, all 0 unless set.
        /// </summary>
        [CommonLib.Json.MessageDistributor(CommonLib.Json.MessageType.Command), JsonProperty("Pan")]
        public float m_fPan;
        
        [CommonLib.Json.MessageDistributor(CommonLib.Json.MessageType.Command), JsonProperty("Tilt")]
        public float m_fTilt;
        
        [CommonLib.Json.MessageDistributor(CommonLib.Json.MessageType.Command), JsonProperty("Zoom")]
        public float m_fZoom;

        [CommonLib.Json.MessageDistributor(CommonLib.Json.MessageType.Command), JsonProperty("ChannelSubType")]
        public CHANNEL_SUB_TYPE m_nChSubType;

        /// <summary>
        /// Two install-type fields: CAMERA_INSTALL_TYPE under CameraInstallType and
        /// PTZ_INSTALL_TYPE under PtzInstallType; m_nCamInstTypeV2 holds the latter.
        /// </summary>
        [CommonLib.Json.MessageDistributor(CommonLib.Json.MessageType.Command), JsonProperty("CameraInstallType")]
        public CAMERA_INSTALL_TYPE m_nCamInstType;

        [CommonLib.Json.MessageDistributor(CommonLib.Json.MessageType.Command), JsonProperty("PtzInstallType")]
        public PTZ_INSTALL_TYPE m_nCamInstTypeV2;

        /// <summary>
        /// Starts empty, so code can iterate it without a null check unless a deserializer replaces
        /// it with null.
        /// </summary>
        [CommonLib.Json.MessageDistributor(CommonLib.Json.MessageType.Command), JsonProperty("ItemList")]
        public List<ListItem> m_lstItem = new List<ListItem>();

        /// <summary>
        /// Profile is a ushort here, while the media commands use uint for Profile.
        /// </summary>
        [CommonLib.Json.MessageDistributor(CommonLib.Json.MessageType.Command), JsonProperty("Profile")]
        public ushort m_nProfile;

        [CommonLib.Json.MessageDistributor(CommonLib.Json.MessageType.Command), JsonProperty("SubViewIndex")]
        public uint m_nSubViewIndex;

        /// <summary>
        /// Session ids as uint, empty by default.
        /// </summary>
        [CommonLib.Json.MessageDistributor(CommonLib.Json.MessageType.Command), JsonProperty("SessionIDList")]
        public List<uint> m_lstSessID = new List<uint>();

        /// <summary>
        /// One named position entry; its name starts as an empty string.
        /// </summary>
        [Serializable]
        public class ListItem
        {
            [CommonLib.Json.MessageDistributor(CommonLib.Json.MessageType.Command), JsonProperty("Index")]
            public uint m_nIndex;
            
            [CommonLib.Json.MessageDistributor(CommonLib.Json.MessageType.Command), JsonProperty("Pan")]
            public float m_fPan;
            
            [CommonLib.Json.MessageDistributor(CommonLib.Json.MessageType.Command), JsonProperty("Tilt")]
            public float m_fTilt;
            
            [CommonLib.Json.MessageDistributor(CommonLib.Json.MessageType.Command), JsonProperty("Zoom")]
            public float m_fZoom;
            
            [CommonLib.Json.MessageDistributor(CommonLib.Json.MessageType.Command), JsonProperty("SubViewIndex")]
            public uint m_nSubViewIndex;
            
            /// <summary>
            /// Name starts as "", not null.
            /// </summary>
            [CommonLib.Json.MessageDistributor(CommonLib.Json.MessageType.Command), JsonProperty("Name")]
            public string m_strName = "";
        }
    }
}
