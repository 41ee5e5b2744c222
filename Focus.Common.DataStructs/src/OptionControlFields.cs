/*
 * Bundles an option control's type, view form, column layout array and id. OptionCntrColumns is
 * null until a caller assigns an array.
 */
using System;
using System.Runtime.Serialization;

namespace Focus.Common.DataStructs
{
    [Serializable, DataContract]
    public class OptionControlFields
    {
        [DataMember]
        public OptionControlType OptionType { get; set; }

        [DataMember]
        public string ViewForm { get; set; }

        [DataMember]
        public OptionControlColumns[] OptionCntrColumns { get; set; }

        [DataMember]
        public int Id { get; set; }
    }
}
