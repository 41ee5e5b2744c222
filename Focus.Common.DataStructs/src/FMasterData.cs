/*
 * Holds MasterId and ParentId, a ColumnValues string array, three bool flags and a byte Level; it
 * has no behaviour.
 */
using System;
using System.Runtime.Serialization;

namespace Focus.Common.DataStructs
{
    [Serializable, DataContract]
    public class FMasterData
    {
        [DataMember]
        public int MasterId { get; set; }

        [DataMember]
        public int ParentId { get; set; }

        [DataMember]
        public string[] ColumnValues { get; set; }

        [DataMember]
        public bool IsGroup { get; set; }

        [DataMember]
        public bool IsSelected { get; set; }

        /// <summary>
        /// Level is a byte, so it ranges from 0 to 255.
        /// </summary>
        [DataMember]
        public byte Level { get; set; }

        [DataMember]
        public bool IsCollapse { get; set; }
    }
}
