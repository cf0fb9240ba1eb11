/*
 * Describes one I/O module from its hex model string: "1601" gives a 16-channel alarm-in module,
 * and "2601" gives a 16-channel alarm-out module with a cached output array. Any other string
 * leaves the type NONE, the count 0 and the array null.
 */
namespace DataManMoxa.DataStructure
{
    public class ModuleInfo
    {
        public string moduleName = "";

        public Enumerations.MODULE_TYPE moduleType;
        public uint channelCount;
        public bool[] alarmOutArray;

        public uint moduleNumber;      // 같은 종류(Alarm In / Out) 모듈 중 몇번째 모듈인지
        public uint moduleSequence;    // Alarm In + OUT 에 대한 모듈 순서

        public ModuleInfo(string modelName)
        {
            if(modelName == "1601")
            {
                moduleType = Enumerations.MODULE_TYPE.ALARM_IN;
                channelCount = 16;
            }
            else if(modelName == "2601")
            {
                moduleType = Enumerations.MODULE_TYPE.ALARM_OUT;
                channelCount = 16;
                alarmOutArray = new bool[16];
            }
        }
        /// <summary>
        /// Packs the cached outputs into a mask with entry i at bit i; if entries 0 and 3 are true,
        /// the result is 1 | 8 = 9.
        /// </summary>
        public int GetAlarmOutHex()
        {
            int hex = 0;
            for(int i = 0; i < alarmOutArray.Length; i++)
            {
                if (alarmOutArray[i] == true)
                    hex = hex | (1 << i);
            }
            return hex;
        }
    }
}
