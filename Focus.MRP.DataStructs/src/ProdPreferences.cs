/*
 * Production settings carried as one ProdPreferences object: a round-off amount, a RoundingType, a
 * decimal count for quantities, and costing rows for each output product.
 */
using System;
using System.Runtime.Serialization;
using Focus.Common.DataStructs;
using System.Collections.Generic;

namespace Focus.MRP.DataStructs
{
    [Serializable]
    [DataContract]
    public class ProdPreferences
    {
        [DataMember]
        public decimal GeneralRoundOff { get; set; }
        [DataMember]
        public RoundingType RoundingType { get; set; }
        /// <summary>
        /// A byte, so from 0 to 255 decimals can be stored; the class sets no tighter bound.
        /// </summary>
        [DataMember]
        public byte DecimalsInQty { get; set; }
        [DataMember]
        public List<ProdOutPutCostingPerData> ProdOutPutCostingPercentages { get; set; }
    }

    [Serializable]
    [DataContract]
    public class ProdOutPutCostingPerData
    {
        [DataMember]
        public int iProductId { get; set; }
        [DataMember]
        public string sProductName { get; set; }
        [DataMember]
        public string sProductCode { get; set; }
        /// <summary>
        /// The Org and Mod percentages are stored side by side. The class puts no rule on their
        /// sums or on how many rows set bMainOutPut.
        /// </summary>
        [DataMember]
        public decimal dCostPercentageOrg { get; set; }
        [DataMember]
        public decimal dCostPercentageMod { get; set; }
        [DataMember]
        public bool bMainOutPut { get; set; }
    }
}
