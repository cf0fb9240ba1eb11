/*
 * Payload of an ALARM_TRIGGER event: Module is the number among ALARM_IN modules, and Channel is
 * the position of the set bit.
 */
using System;
using Type = System.String;

namespace DataManMoxa.DataStructure
{
    public class AlarmStatus
    {
        private int module;
        private int channel;    

        #region Getter/Setter
        public int Module
        {
            get { return module; }
            set { module = value; }
        }

        public int Channel
        {
            get { return channel; }
            set { channel = value; }
        }
        #endregion
    }
}
