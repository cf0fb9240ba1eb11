/*
 * Holds what MoxaDevice.SetDeviceInfo learns about one adapter: its network settings, the model
 * string read from slot 0 and the modules found in the later slots, in slot order. The counting
 * methods sum channelCount over that list. SetModuleNumber must run after the list is filled,
 * because GetModule matches on the numbers it assigns. MoxaDevice locks this object while its
 * polling thread and AlarmOutControl use the modules.
 */
using System;
using System.Collections.Generic;
using Type = System.String;

namespace DataManMoxa.DataStructure
{
    public class MoxaInfo
    {
        #region Properties
        private string ipAddress;
        private int port;
        private string macAddress;
        private string subnet;
        private string gateway;
        private string deviceName;
        private string description;
        private string modelName;
        private string modelType;

        public bool[] alarmOutStatus;

        /// <summary>
        /// Kept in slot-scan order; SetModuleNumber derives moduleSequence from this order.
        /// </summary>
        public List<ModuleInfo> moduleList = new List<ModuleInfo>();
        #endregion

        /// <summary>
        /// Adds one to the channel total of all modules, whatever their type; two 16-channel
        /// modules give 33, and an empty list gives 1.
        /// </summary>
        public uint GetObjectCount()
        {
            uint total = 0;
            foreach (ModuleInfo info in moduleList)
            {
                total += info.channelCount;
            }

            return 1 + total;    
        }

        /// <summary>
        /// Sums channels of ALARM_IN modules only, so NONE modules and an empty list contribute 0.
        /// </summary>
        public uint GetAlarmInCount()
        {
            uint total = 0;
            foreach (ModuleInfo info in moduleList)
            {
                if (info.moduleType == Enumerations.MODULE_TYPE.ALARM_IN)
                {
                    total += info.channelCount;
                }
            }

            return total;
        }

        public uint GetAlarmOutCount()
        {
            uint total = 0;
            foreach (ModuleInfo info in moduleList)
            {
                if (info.moduleType == Enumerations.MODULE_TYPE.ALARM_OUT)
                {
                    total += info.channelCount;
                }
            }

            return total;
        }
        /// <summary>
        /// Numbers each type's modules from 0 in list order and gives every module a sequence
        /// starting at 1. For [IN, OUT, IN], the numbers are 0, 0, 1 and the sequences are 1, 2, 3.
        /// A NONE module receives a sequence but keeps its old number. AlarmOutControl writes to
        /// the slot given by the sequence.
        /// </summary>
        public void SetModuleNumber()
        {
            uint DICnt = 0;
            uint DOCnt = 0;
            uint moduleSquence= 1;

            foreach (ModuleInfo info in moduleList)
            {                
                if(info.moduleType == Enumerations.MODULE_TYPE.ALARM_IN)
                {
                    info.moduleNumber = DICnt;
                    DICnt++;
                }
                else if (info.moduleType == Enumerations.MODULE_TYPE.ALARM_OUT)
                {
                    info.moduleNumber = DOCnt;
                    DOCnt++;
                }
                info.moduleSequence = moduleSquence++;                
            }
        }
        /// <summary>
        /// Linear search that returns the first module of that type with that number, or null when
        /// none matches.
        /// </summary>
        public ModuleInfo GetModule(uint moduleNumber, Enumerations.MODULE_TYPE moduleType)
        {
            foreach (ModuleInfo info in moduleList)
            {
                if (info.moduleNumber == moduleNumber && info.moduleType == moduleType)
                {
                    return info;
                }
            }

            return null;

        }
        #region Getter/Setter
        public string IpAddress
        {
            get { return ipAddress; }
            set { ipAddress = value; }
        }

        public int Port
        {
            get { return port; }
            set { port = value; }
        }

        public string MacAddress
        {
            get { return macAddress; }
            set { macAddress = value; }
        }

        public string Subnet
        {
            get { return subnet; }
            set { subnet = value; }
        }

        public string Gateway
        {
            get { return gateway; }
            set { gateway = value; }
        }

        public string DeviceName
        {
            get { return deviceName; }
            set { deviceName = value; }
        }

        public string Description
        {
            get { return description; }
            set { description = value; }
        }

        public string ModelName
        {
            get { return modelName; }
            set { modelName = value; }
        }

        public string ModelType
        {
            get { return modelType; }
            set { modelType = value; }
        }

        #endregion

    }
}
