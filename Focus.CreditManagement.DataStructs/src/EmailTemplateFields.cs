using System;
using System.Runtime.Serialization;

namespace Focus.CreditManagement.DataStructs
{
    /// <summary>
    /// The account and voucher fields a reminder e-mail template can show.
    /// </summary>
    [Serializable, DataContract]
    public class EmailTemplateFields
    {
        [DataMember]
        public FieldValuePair[] arrAccountFieldValuePairs { get; set; }

        [DataMember]
        public FieldValuePair[] arrVoucherFieldValuePairs { get; set; }
    }
}
