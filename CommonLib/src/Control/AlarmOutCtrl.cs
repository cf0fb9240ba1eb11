/*
 * Command that carries one alarm-output status value under the JSON name "Status".
 */
using System;
using Newtonsoft.Json;

namespace CommonLib.Control
{
    [Serializable]
    public class AlarmOutCtrl : BaseCommand
    {
        [CommonLib.Json.MessageDistributor(CommonLib.Json.MessageType.Command), JsonProperty("Status")]
        public int m_nStatus;
    }
}
