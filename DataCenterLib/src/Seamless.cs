namespace DataCenterLib.Seamless
{
    /// <summary>
    /// Media-server commands of the recording data kept across a camera's removal.
    /// </summary>
    public enum SEAMLESS_REC_MSG_TYPE : uint
    {
        eDel_Camera = 7,
    }
}

namespace DataCenterLib
{
    /// <summary>
    /// How a unit's data came to the gateway (EventObj.m_nParam2 of an update).
    /// </summary>
    public enum EDataTransType : int
    {
        Normal = 0,
        Discovery = 1,
    }
}
