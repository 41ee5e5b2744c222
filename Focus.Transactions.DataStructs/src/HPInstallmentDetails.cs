/*
 * Holds one hire-purchase installment row as a serializable data contract with amounts, cheque
 * details, voucher and reference ids, plus optional arrays of IdNameTag values and field names.
 * The constructor seeds defaults, so a new object has zero amounts and empty cheque and bank
 * strings instead of nulls.
 */
using System;
using System.Runtime.Serialization;
using Focus.Common.DataStructs;

namespace Focus.Transactions.DataStructs
{
    
    [Serializable]
    [DataContract]
    [KnownType(typeof(IdNameTag))]
    public class HPInstallmentDetails
    {
        /// <summary>
        /// VoucherNo, both arrays, TotalEmi, InterestAmount and HirePurchaseId are not set here and
        /// keep null or zero.
        /// </summary>
        public HPInstallmentDetails()
        {
            InstallmentDate = (int)0;             
            TransactionId = (long)0.0;
            InstallmentAmount = new decimal(0);
            PrincipleAmount = new decimal(0);
            InstallmentChequeNumber = string.Empty;
            DrawnOn = "";
            Book = (int)0;
            iRef = (long)0;

        }

        [DataMember]
        public int HirePurchaseId { get; set; }

        [DataMember]
        public long TransactionId { get; set; }

        [DataMember]
        public string VoucherNo { get; set; }

        [DataMember]
        public int InstallmentDate { get; set; }

        [DataMember]
        public decimal TotalEmi { get; set; }

        [DataMember]
        public decimal PrincipleAmount { get; set; }

        [DataMember]
        public decimal InterestAmount { get; set; }

        [DataMember]
        public string InstallmentChequeNumber { get; set; }

        [DataMember]
        public string DrawnOn { get; set; }

        [DataMember]
        public int Book { get; set; }

        [DataMember]
        public decimal InstallmentAmount { get; set; }

        [DataMember]
        public IdNameTag[] ObjNameTag { get; set; }

        [DataMember]        
        public string[] FieldsName { get; set; }

        [DataMember]
        public bool BRS { get; set; }

        [DataMember]
        public long iRef { get; set; }
    }
}
