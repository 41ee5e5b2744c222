/*
 * Describes one credit note offered for reprinting as a plain DataContract with no base class.
 * Unlike its neighbours it has no Serializable mark, so only the DataContract serializer handles
 * it. Its validity and raised dates each appear both as an int and as a string. The holder is
 * recorded either through member fields (id, name, code, phone) or through non-member name and
 * phone, and no property raises a change notification.
 */
using System.Runtime.Serialization;
using Focus.Entity;

namespace Focus.Pos.BusinessObjects
{
    /// <summary>
    /// Credit note that need to be reprinted
    /// </summary>
    [DataContract]
    public class ReprintCreditNote
    {

        [DataMember]
        public int  Id { get; set; }

        [DataMember]
        public  long  VoucherTransactionId { get; set; }

        [DataMember]
        public  string  VoucherNumber { get; set; }

        [DataMember]
        public  string  SalesReturnVoucherNumber { get; set; }

        [DataMember]
        public  decimal VoucherAmount { get; set; }

        [DataMember]
        public  int VoucherValidTill { get; set; }

        [DataMember]
        public  string  VoucherValidTillString { get; set; }

        [DataMember]
        public  int  VoucherRaised { get; set; }

        [DataMember]
        public  string  VoucherRaisedString { get; set; }

        [DataMember]
        public  CreditNoteStatus  VoucherStatus { get; set; }

        [DataMember]
        public  string  VoucherNarration { get; set; }

        [DataMember]
        public  int  VoucherMemberId { get; set; }

        [DataMember]
        public  string  VoucherMemberName { get; set; }

        [DataMember]
        public  string  VoucherMemberCode { get; set; }

        [DataMember]
        public  string  VoucherMemberPhoneNumber { get; set; }

        [DataMember]
        public  string  VoucherNonMemberName { get; set; }

        [DataMember]
        public  string  VoucherNonMemberPhoneNumber { get; set; }


    }
}
