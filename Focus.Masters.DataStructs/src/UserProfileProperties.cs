/*
 * Describes one user profile field: its identity, caption, data type, display control, behaviour
 * and default value. It also says where the field is stored, which external table and value and
 * display columns it may look up, and whether the customer portal shows it.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Focus.Common.DataStructs;

namespace Focus.Masters.DataStructs
{
    [Serializable, DataContract]
    public class UserProfileProperties
    {
        [DataMember]
        public int FieldId { get; set; }

        [DataMember]
        public string FieldName { get; set; }

        [DataMember]
        public string FieldCaption { get; set; }

        [DataMember]
        public int DataTypeId { get; set; }

        [DataMember]
        public int DisplayControlTypeId { get; set; }

        [DataMember]
        public int Behaviour { get; set; }

        [DataMember]
        public string DefaultValue { get; set; }

        [DataMember]
        public int LinkMasterId { get; set; }

        [DataMember]
        public string TableName { get; set; }

        [DataMember]
        public string ExternalTableName { get; set; }

        [DataMember]
        public string ExternalValueMember { get; set; }

        [DataMember]
        public string ExternalDisplayMember { get; set; }

        /// <summary>
        /// The two portal flags are independent: EditableInCustomerPortal can be true while
        /// AvailableInCustomerPortal is false, and nothing here enforces an order between them.
        /// </summary>
        [DataMember]
        public bool AvailableInCustomerPortal { get; set; }

        [DataMember]
        public bool EditableInCustomerPortal { get; set; }
    }
}
