/*
 * MOXA_COMMAND values travel as DeviceEventArgs.Command. MOXA_RES_CODE reports results, and its
 * NOERR value of 0 is also compared directly with MXIO return codes, so 0 means success.
 */
namespace DataManMoxa.Enumerations
{
    public enum MOXA_COMMAND : uint
    {
        NONE = 0,
        DEVICE_CONNECT = 1,
        DEVICE_DISCONNECT = 2,
        OBJECT_LIST = 3,
        ALARM_TRIGGER = 4,
        ALARMOUT_CONTROL = 5
    };
    public enum MODULE_TYPE : uint
    {
        NONE = 0,
        ALARM_IN = 1,
        ALARM_OUT = 2
    }
    public enum MOXA_RES_CODE : uint
    {
        NOERR                   = 0,
        ERR_NETWORK             = 1,
        ERR_LOGIN_PW            = 2,
        ERR_LOGIN_ID            = 3,
        ERR_DEVICE_MODEL_MISMATCH = 4
    }
}
