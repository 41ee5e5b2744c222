/*
 * Bundles lists of GvReg, GiftVoucherSales and DiscountVoucherReg records with a MasterData string
 * into one data contract; each list is null until assigned.
 */
using System;

using System.Collections.Generic;



using System.Xml.Serialization;


using System.Runtime.Serialization;


namespace Focus.Pos.BusinessObjects

{
    /// <summary>

    /// Summary description for MasterClass.

    /// </summary>

    [Serializable]

    [DataContract]

    public class MasterClass

    {

        [DataMember]

        public List<GvReg> GvRegList { get; set; }

        [DataMember]

        public List<GiftVoucherSales> GvSalesList { get; set; }

        [DataMember]

        public List<DiscountVoucherReg> DvRegList { get; set; }

        [DataMember]
        public string MasterData { get; set; }
    }

}
