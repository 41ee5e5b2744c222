/*
 * Holds one denomination line for a printed bill: a currency name and code, an amount, a
 * denomination and its code, a count and a total. Every property is a data member, so the whole
 * record goes through data contract serialization.
 */
using System;
using System.Runtime.Serialization;
namespace Focus.Pos.BusinessObjects
{
    /// <summary> 
    /// BillPrintDenomination containting  BillPrintDenomination
    /// </summary>
    [Serializable]
    [DataContract]
    public class BillPrintDenomination
    {
        [DataMember]
        public string CurrencyName { get; set; }
        [DataMember]
        public string CurrencyCode { get; set; }
        [DataMember]
        public decimal Amount { get; set; }
        [DataMember]
        public string DenominationCode { get; set; }
        [DataMember]
        public string Denomination { get; set; }
        [DataMember]
        public decimal Count { get; set; }
        [DataMember]
        public decimal TotalVaue { get; set; }
    }
}
