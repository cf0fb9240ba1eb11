/*
 * Command carrying only a motion grid: column and row counts and a 64 by 64 byte array, under the
 * same JSON names SearchMotion uses.
 */
using System;
using Newtonsoft.Json;

namespace CommonLib.Control
{
    [Serializable]
    public class SearchMotionGrid : BaseCommand
    {
        [CommonLib.Json.MessageDistributor(CommonLib.Json.MessageType.Command), JsonProperty("Column")]
        public int m_nGridColumn;

        [CommonLib.Json.MessageDistributor(CommonLib.Json.MessageType.Command), JsonProperty("Row")]
        public int m_nGridRow;
        
        /// <summary>
        /// Allocated 64 by 64 regardless of the column and row values.
        /// </summary>
        [CommonLib.Json.MessageDistributor(CommonLib.Json.MessageType.Command), JsonProperty("Grid")]
        public byte[,] m_ucGrid = new byte[64, 64];
    }
}
