/*
 * Groups fixed string names as static readonly fields in three classes: a media gateway name, the
 * keys for temporary parameters, and one further parameter key. Most values repeat their field
 * name, so code can refer to these strings without repeating literals.
 */
namespace DataCenterLib
{
	public class NAME_DEFINE
	{
		public static readonly string MEDIA_GATEWAY = "MediaGateway";
	}

    public class TEMP_PARAM_KEY
    {
        public static readonly string OID = "OID";
        public static readonly string PARENT_OID = "PARENT_OID";
        public static readonly string LICENSE_KEY = "LICENSE_KEY";
        public static readonly string EVENT_REC_ON = "EVENT_REC_ON";
        public static readonly string DELETE_REC_DATA = "DELETE_REC_DATA";
        public static readonly string FORCED_CONNECT = "FORCED_CONNECT";
        public static readonly string LICENSE_FEATURE_ID = "LICENSE_FEATURE_ID";

    }

    public class PARAM_KEY
    {
        public static readonly string SM_UPDATE_CHECK = "SM_UPDATE_CHECK";
    }
}
