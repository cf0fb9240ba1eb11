using System;
using System.Collections.Generic;

namespace CommonLib
{
    /// <summary>
    /// Extra information of an event that came through the message queue, as named parameters
    /// ("message", "name", "name2" ...).
    /// </summary>
    [Serializable]
    public class MQ_Event
    {
        public Dictionary<string, string> Parameter = new Dictionary<string, string>();
    }
}
