/*
 * Flat row for the letter-of-credit lists, carried as a data contract. Unlike
 * LetterOfCreditStruct, it holds Date, ReleaseDate and Status as strings rather than numbers. It
 * also carries name strings beside the IssuedTo, IssuingBank and ReceivingBank ids. Every member
 * is a DataMember property.
 */
using System;
using System.Runtime.Serialization;

namespace Focus.CreditManagement.DataStructs
{
    /// <summary>
    /// A row of the letters-of-credit home screens: dates as shown, the banks' and vendor's names and the
    /// status's name.
    /// </summary>
    [Serializable, DataContract]
    public class LetterOfCreditHome
    {
        [DataMember]
        public int VoucherID { get; set; }

        [DataMember]
        public string VoucherNo { get; set; }

        [DataMember]
        public string Date { get; set; }

        [DataMember]
        public string LCNumber { get; set; }

        [DataMember]
        public string LCDescription { get; set; }

        [DataMember]
        public short TransactionType { get; set; }

        [DataMember]
        public int IssuedTo { get; set; }

        [DataMember]
        public string Vendor { get; set; }

        [DataMember]
        public int IssuingBank { get; set; }

        [DataMember]
        public string IssuingBankName { get; set; }

        [DataMember]
        public int ReceivingBank { get; set; }

        [DataMember]
        public string ReceivingBankName { get; set; }

        [DataMember]
        public string ReleaseDate { get; set; }

        [DataMember]
        public string Status { get; set; }

        [DataMember]
        public string AtsightType { get; set; }

        /// <summary>
        /// This id is a long, like iMarginTransId in LetterOfCreditStruct, while most other ids in
        /// this row are ints.
        /// </summary>
        [DataMember]
        public long AcceptancePDCTransId { get; set; }
    }
}
