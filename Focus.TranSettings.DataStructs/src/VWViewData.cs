/*
 * Holds a view's field list with three bool switches. Fields is an array of VWVoucherFields and is
 * null when absent.
 */
using System;
using System.Runtime.Serialization;

namespace Focus.TranSettings.DataStructs
{
    [Serializable, DataContract]
    public class VWViewData
    {

        [DataMember]
        public VWVoucherFields[] Fields { get; set; }

        [DataMember]
        public bool BodyReadOnly { get; set; }

        [DataMember]
        public bool AuthorizeOnly { get; set; }

        [DataMember]
        public bool HideNet { get; set; }
    }
}
