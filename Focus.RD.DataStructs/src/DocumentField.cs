using System;
using System.Runtime.Serialization;

namespace Focus.RD.DataStructs
{
    /// <summary>
    /// A field of a document (voucher) type as the report service lists it
    /// (RDMethods.RetriveOtherFields): its id, name and data type.
    /// </summary>
    [Serializable, DataContract]
    public class DocumentField
    {
        [DataMember]
        public int iFieldId { get; set; }

        [DataMember]
        public string sFieldName { get; set; }

        [DataMember]
        public int iDataTypeId { get; set; }
    }
}
