/*
 * Defines PlanningWriteOffOptions, bundling a list of IdNamePair sales order vouchers with an
 * array of SalesOrdersPlanningExlude entries; both are null until assigned.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Focus.Common.DataStructs;

namespace DravaTra.DataStructs
{
    [Serializable]
    [DataContract]
    public class PlanningWriteOffOptions
    {
        [DataMember]
        public List<IdNamePair> lstSalesOrderVouchers { get; set; }

        [DataMember]
        public SalesOrdersPlanningExlude[] arrSalesOrdersPlanningExlude { get; set; }
    }
}
