using System;
using System.Linq;
using System.Runtime.Serialization;

namespace Focus.CoreTransaction.DataStructs
{
    /// <summary>
    /// A post-dated cheque the PDC conversion lists and converts (008's PDCToVoucherConversion): the
    /// cheque voucher's row, its accounts and amounts, the voucher type it converts into, and its
    /// extra columns. A row grouped from several cheques holds their ids and amounts comma-separated.
    /// </summary>
    [Serializable, DataContract]
    public class PDCDetails
    {
        public PDCDetails()
        {
        }

        public PDCDetails(Property[] arrProperties)
        {
            Properties = arrProperties;
        }

        [DataMember]
        public bool Select { get; set; }

        [DataMember]
        public int HeaderId { get; set; }

        [DataMember]
        public string BodyId { get; set; }

        [DataMember]
        public string TransactionId { get; set; }

        [DataMember]
        public int VoucherType { get; set; }

        [DataMember]
        public string VoucherNo { get; set; }

        [DataMember]
        public int ConvertedVoucherType { get; set; }

        [DataMember]
        public string ReassignedVNo { get; set; }

        [DataMember]
        public int MaturityDate { get; set; }

        [DataMember]
        public string MDate { get; set; }

        [DataMember]
        public int YearId { get; set; }

        [DataMember]
        public int DebitAccount { get; set; }

        [DataMember]
        public int CreditAccount { get; set; }

        [DataMember]
        public string CrAccount { get; set; }

        [DataMember]
        public int ChangedAccount { get; set; }

        [DataMember]
        public string CustAcc { get; set; }

        [DataMember]
        public string sCustAcc { get; set; }

        [DataMember]
        public decimal DebitAmt { get; set; }

        [DataMember]
        public string CreditAmt { get; set; }

        [DataMember]
        public decimal TotalCreditAmt { get; set; }

        [DataMember]
        public decimal SumAmt { get; set; }

        [DataMember]
        public string Amount { get; set; }

        [DataMember]
        public string FATag { get; set; }

        [DataMember]
        public bool UpdatFA { get; set; }

        [DataMember]
        public string PDCDisc { get; set; }

        [DataMember]
        public int PDCEntryId { get; set; }

        [DataMember]
        public int iNoOfDecimals { get; set; }

        [DataMember]
        public bool bIsNumericSeparator { get; set; }

        [DataMember]
        public Property[] Properties { get; set; }

        /// <summary>
        /// The values of the grid's extra (customized) columns, carried along with the cheque
        /// (010's PDC voucher details copy them from row to row).
        /// </summary>
        [DataMember]
        public object[] ExtraColumns { get; set; }

        /// <summary>
        /// The cheque's PDC number: its voucher number.
        /// </summary>
        public string PDCNo
        {
            get { return VoucherNo; }
        }

        /// <summary>
        /// The cheque number: the row's sChequeNo column, or null when it has none.
        /// </summary>
        public string sCheqNo
        {
            get
            {
                Property objCheque = Properties == null ? null : Properties.FirstOrDefault(p => p.FieldName == "sChequeNo");
                return objCheque == null ? null : Convert.ToString(objCheque.Value);
            }
        }
    }
}
