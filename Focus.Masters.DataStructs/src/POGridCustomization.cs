using System;
using System.Runtime.Serialization;

namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// A column of the customer/vendor portal's purchase order grid (cCore_PortalPOCustomization):
    /// the voucher field, its caption and place, and whether the portal's setup holds it (Exist).
    /// </summary>
    [Serializable, DataContract]
    public class POGridCustomization
    {
        [DataMember]
        public bool Exist { get; set; }
        [DataMember]
        public int FieldId { get; set; }
        [DataMember]
        public string InternalFieldName { get; set; }
        [DataMember]
        public string FieldName { get; set; }
        [DataMember]
        public string HeaderText { get; set; }
        [DataMember]
        public int Width { get; set; }
        [DataMember]
        public int ColumnIndex { get; set; }
        [DataMember]
        public int DataType { get; set; }
    }
}
