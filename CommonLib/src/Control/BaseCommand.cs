/*
 * Base of the command messages: it marks the data type as COMMAND and records the Win32 tick count
 * at creation, readable through CreateTick.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace CommonLib.Control
{
    [Serializable]
    public class BaseCommand : BaseObj
    {
        private uint m_nCreateTick = Win32API.GetTickCount();

        public BaseCommand()
        {
            m_nDataType = DATA_TYPE.COMMAND;
        }

        public uint CreateTick
        {
            get { return m_nCreateTick; }
        }
    }
}
