namespace NetworkLib
{
    /// <summary>
    /// 連接協議類型
    /// </summary>
    public enum PROTOCOL_TYPE
    {        
        /// <summary>
        /// NONE is 0, the default value of an unset field of this type.
        /// </summary>
        NONE = 0,//未知
        TCP,                  //TCP
        UDP,               //UDP
        UDP_MULTICAST,          //UDP組播
        TCP_SSL,            //TCPSSL
        SSL = TCP_SSL, TYPE_TCP_SSL = TCP_SSL, PTCL_TCP_SSL = TCP_SSL, PTC_UDP = UDP, PTCL_TYPE_UDP = UDP, // other spellings callers use
    }
}
