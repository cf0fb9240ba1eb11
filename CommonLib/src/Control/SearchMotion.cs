/*
 * Motion search command: a start and end time, a grid size given as columns and rows, a 64 by 64
 * byte grid, and a list of start/end records.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace CommonLib.Control
{
    [Serializable]
    public class SearchMotion : BaseCommand
    {
        [CommonLib.Json.MessageDistributor(CommonLib.Json.MessageType.Command), JsonProperty("StartTime")]
        public SYSTEM_TIME m_tStart = new SYSTEM_TIME();

        [CommonLib.Json.MessageDistributor(CommonLib.Json.MessageType.Command), JsonProperty("EndTime")]
        public SYSTEM_TIME m_tEnd = new SYSTEM_TIME();
        
        /// <summary>
        /// Column and row counts are stored apart from the array, which is allocated 64 by 64
        /// whatever they hold; only indexes 0 to 63 fit in it.
        /// </summary>
        [CommonLib.Json.MessageDistributor(CommonLib.Json.MessageType.Command), JsonProperty("Column")]
        public int m_nGridColumn;
        
        [CommonLib.Json.MessageDistributor(CommonLib.Json.MessageType.Command), JsonProperty("Row")]
        public int m_nGridRow;
        
        /// <summary>
        /// Two-dimensional byte array; Json.NET writes a multidimensional array as nested arrays,
        /// one per first index.
        /// </summary>
        [CommonLib.Json.MessageDistributor(CommonLib.Json.MessageType.Command), JsonProperty("Grid")]
        public byte[,] m_ucGrid = new byte[64,64];

        /// <summary>
        /// Empty by default; each Record holds one start and end time.
        /// </summary>
        [CommonLib.Json.MessageDistributor(CommonLib.Json.MessageType.Command), JsonProperty("RecDataList")]
        public List<Record> m_lstRecData = new List<Record>();

        [Serializable]
        public class Record
        {
            [CommonLib.Json.MessageDistributor(CommonLib.Json.MessageType.Command), JsonProperty("StartTime")]
            public SYSTEM_TIME m_tStart = new SYSTEM_TIME();

            [CommonLib.Json.MessageDistributor(CommonLib.Json.MessageType.Command), JsonProperty("EndTime")]
            public SYSTEM_TIME m_tEnd = new SYSTEM_TIME();
        }
    }
}
