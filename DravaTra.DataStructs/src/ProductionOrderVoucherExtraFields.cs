/*
 * Defines a serializable extra voucher field entry with a field string, id, name and caption;
 * ProductionOrderSeries holds an array of these in VoucherExtraFields.
 */
using System;
using System.Runtime.Serialization;


namespace DravaTra.DataStructs
{
    [Serializable]
    [DataContract]
    public class ProductionOrderVoucherExtraFields
    {
        [DataMember]
        public string vExtraField { get; set; }


        [DataMember]
        public int iFieldId { get; set; }

    
        [DataMember]
        public string sFieldName { get; set; }

  
        [DataMember]
        public string sCaption { get; set; }
    }
}
