/*
 * Defines ProductionOrderSeriesNew, which pairs a prefix flag with a list of ProductionOrderSeries
 * entries that stays null until assigned.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace DravaTra.DataStructs
{
    [Serializable]
    [DataContract]
    public class ProductionOrderSeriesNew
    {
        [DataMember]
        public bool bPrefixProdOrder { get; set; }

        [DataMember]
        public List<ProductionOrderSeries> lstProductionOrderSeries { get; set; }
    }
}
