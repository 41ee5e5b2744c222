/*
 * Carries a customer's editable data: name, an edit flag, field values as an untyped array and
 * user profile properties.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Focus.Common.DataStructs;

namespace Focus.Masters.DataStructs
{
    [Serializable, DataContract]
    public class EditCustomerDetail
    {
        [DataMember]
        public string CustomerName { get; set; }

        /// <summary>
        /// Elements are typed as object, so the serializer must know their actual types for the
        /// array to round-trip.
        /// </summary>
        [DataMember]
        public object[] FieldDetails { get; set; }

        [DataMember]
        public bool IsEdit { get; set; }

        [DataMember]
        public UserProfileProperties[] UserProfileProperties { get; set; }
    }
}
