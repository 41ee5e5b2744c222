/*
 * Defines ProductionOrderSeries, one serializable series entry. It holds a voucher type, sequence,
 * type and a field-or-value string, plus two ints for a starting character and a character count.
 * It also carries an array of ProductionOrderVoucherExtraFields and a product list.
 * ProductionOrderSeriesNew holds a list of these entries.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace DravaTra.DataStructs
{
    [Serializable]
    [DataContract]
    public class ProductionOrderSeries
    {
        [DataMember]
        public int VoucherType { get; set; }

     
        /// <summary>
        /// Stored as given; no member here orders entries by it.
        /// </summary>
        [DataMember]
        public int Seq { get; set; }

   
        [DataMember]
        public int Type { get; set; }

     
        [DataMember]
        public string FieldOrValue { get; set; }

     
        [DataMember]
        public int StartingChatacter { get; set; }

       
        [DataMember]
        public int NoOFChatacter { get; set; }

        [DataMember]
        public ProductionOrderVoucherExtraFields[] VoucherExtraFields { get; set; }

 
        /// <summary>
        /// Null until assigned, like VoucherExtraFields above.
        /// </summary>
        [DataMember]
        public List<IdNamepairedorder> lstProducts { get; set; }

 
        [DataMember]
        public bool bPrefixPoChk { get; set; }


        [DataMember]
        public int iFieldId { get; set; }

 
        [DataMember]
        public int iScreenId { get; set; }
    }
}
