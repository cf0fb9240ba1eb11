using System;
using System.Collections.Generic;


namespace CommonLib.Channels
{
    /// <summary>
    /// SMTP alert settings and the list of receivers.
    /// </summary>
    [Serializable()]
    public class Email : BaseConfig
    {
        public bool m_bUseSSL = false;	                    //SSL 적용 유무
        /// <summary>
        /// An int, not a bool: 0 sends without login, 1 uses the sender ID and password.
        /// </summary>
        public int m_nUseAuthentication = 0;                //인증 유무(param - 0:no use 1:use)	 
        public string m_strSubject = "";                    //Subject
        public string m_strSenderName = "";                 //Sender - 이름,주소
        public string m_strSenderAddr = "";
        public string m_strSenderServer = "";               //Sender SMTP 서버
        public string m_strSenderID = "";                   //Sender - ID
        public string m_strSenderPwd = "";                  //Sender - PWD	 
        /// <summary>
        /// 25 is the standard SMTP port.
        /// </summary>
        public int m_nSMTPPort = 25;                        //SMTP 포트
        public int m_nSendInterval = 1;                     //Mail Send Interval
        
        public List<Receiver> m_lstReceiver = new List<Receiver>();	//Receiver

        /// <summary>
        /// A receiver is either a linked user (m_nUserGuID) or a plain address; Guid.Empty means no
        /// linked user.
        /// </summary>
        [Serializable]
        public class Receiver
        {
            /// <summary>
            /// True sends this receiver a carbon copy rather than putting it in the To list.
            /// </summary>
            public bool m_bCC = false;
            public Guid m_nUserGuID = Guid.Empty;                   //User Guid
            public string m_strAddress = "";
        }

        public Email()
        { }

        public Email(Guid uuid, Guid parent_uuid)
            : base(uuid, parent_uuid, CONFIGURATION_TYPE.EMAIL)
        { }
    }
}
