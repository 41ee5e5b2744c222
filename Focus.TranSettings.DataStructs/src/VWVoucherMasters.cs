/*
 * Ties one MasterType to one VoucherType, with Position and Sequence as bytes from 0 to 255, a
 * dependent master given both as an int and as an IdNamePair array, a field name, a group and a
 * mandatory-selection flag.
 */
using Focus.Common.DataStructs;
using System;
using System.Runtime.Serialization;

namespace Focus.TranSettings.DataStructs
{
    [Serializable, DataContract]
    public class VWVoucherMasters
    {

        [DataMember]
        public int MasterType { get; set; }

        [DataMember]
        public int VoucherType { get; set; }

        [DataMember]
        public byte Position { get; set; }

        [DataMember]
        public byte Sequence { get; set; }

        [DataMember]
        public int DependentMaster { get; set; }

        [DataMember]
        public string FieldName { get; set; }

        [DataMember]
        public string Group { get; set; }

        [DataMember]
        public bool IsMandatorySelection { get; set; }

        /// <summary>
        /// Sits beside the single DependentMaster int, and nothing here keeps the two in step.
        /// </summary>
        [DataMember]
        public IdNamePair[] ArrDependentMaster { get; set; }
    }
}
