/*
 * Carries one alarm-out request and its result: Module is the number among ALARM_OUT modules,
 * Channel a bit position in the output word, Action on or off. ResCode is set after the write, and
 * the polling thread reuses this type to report output changes.
 */
using System;
using Type = System.String;

namespace DataManMoxa.DataStructure
{
    public class AlarmOutControl
    {
        private int module;
        private int channel;
        private bool action;
        private Enumerations.MOXA_RES_CODE resCode;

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

        public bool Action
        {
            get { return action; }
            set { action = value; }
        }

        public Enumerations.MOXA_RES_CODE ResCode
        {
            get { return resCode; }
            set { resCode = value; }
        }
        #endregion

    }
}
