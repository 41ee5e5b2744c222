/*
 * One filter row of a field, held as a column name, a field id and name, a link field, and integer
 * codes for the column value, operator, comparison and conjunction. FieldsDtls.QcFieldCriteria and
 * FormFields.FilterCriteria carry arrays of it.
 */
using System;
using System.Runtime.Serialization;

namespace Focus.Masters.DataStructs
{
    [Serializable, DataContract]
    public class FilterCriteria
    {

        [DataMember]
        public string FilterOnColumn { get; set; }

        [DataMember]
        public int FilterFieldID { get; set; }

        [DataMember]
        public string FilterField { get; set; }

        [DataMember]
        public int FilterOnColumnValue { get; set; }

        [DataMember]
        public int OperatorID { get; set; }

        [DataMember]
        public int CompareWith { get; set; }

        [DataMember]
        public int Conjunction { get; set; }

        [DataMember]
        public string LinkField { get; set; }
    }
}
