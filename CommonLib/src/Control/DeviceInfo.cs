/*
 * Command that carries a device's clock time as a DateTime.
 */
using System;

using Newtonsoft.Json;

namespace CommonLib.Control
{
    [Serializable]
    public class DeviceInfo : BaseCommand
    {
        public DateTime m_tDeviceTime;
    }
}
