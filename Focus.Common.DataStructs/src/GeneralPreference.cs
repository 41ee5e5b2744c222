using System;
using System.Runtime.Serialization;

namespace Focus.Common.DataStructs
{
    /// <summary>
    /// The company's general preferences (kept in Application.Current.Properties["Pref"]).
    /// </summary>
    [Serializable, DataContract]
    public class GeneralPreference
    {
        /// <summary>
        /// How digits are grouped in amounts: 0 Indian (12,34,567.00), otherwise international
        /// (1,234,567.00).
        /// </summary>
        [DataMember]
        public int NumericSeparator { get; set; }

        /// <summary>
        /// Status messages are shown in the alert popup rather than in the status bar.
        /// </summary>
        [DataMember]
        public bool IsShowStatusMessageInAlert { get; set; }

        /// <summary>
        /// The master type of the tag departments are kept in (the fixed-asset tag), and its name.
        /// </summary>
        [DataMember]
        public int FATag { get; set; }

        [DataMember]
        public string FATagName { get; set; }

        /// <summary>
        /// Decimal places quantities are shown with.
        /// </summary>
        [DataMember]
        public byte DecimalsInQty { get; set; }

        /// <summary>
        /// The master type of the inventory tag.
        /// </summary>
        [DataMember]
        public int InvTag { get; set; }

        /// <summary>
        /// The inventory tag's name (empty when there is none), as FATagName is the fixed-asset tag's.
        /// </summary>
        [DataMember]
        public string InvTagName { get; set; }

        /// <summary>
        /// How batches are handled in vouchers.
        /// </summary>
        [DataMember]
        public BatchOptions BatchOptions { get; set; } = new BatchOptions();

        /// <summary>
        /// The expense account the non-recoverable part of a proportionate input VAT goes to (the
        /// voucher entry's local VAT preference).
        /// </summary>
        [DataMember]
        public int ProportionateExpenseAccount { get; set; }

        /// <summary>
        /// Bills picked by hand in the bill-wise popup take their parent's reference.
        /// </summary>
        [DataMember]
        public bool ManualBillParent { get; set; }
    }
}
