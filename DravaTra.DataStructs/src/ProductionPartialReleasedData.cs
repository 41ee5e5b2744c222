using System;
using System.Runtime.Serialization;

namespace DravaTra.DataStructs
{
    /// <summary>
    /// One partial release of a production order as raising it reads them back: the vendor (for
    /// an outsourced release), the date, the quantity and its description.
    /// </summary>
    [Serializable, DataContract]
    public class ProductionPartialReleasedData
    {
        [DataMember]
        public int VendorID { get; set; }
        [DataMember]
        public int iDate { get; set; }
        [DataMember]
        public decimal Quantity { get; set; }
        [DataMember]
        public bool bOutSourced { get; set; }
        [DataMember]
        public string sDescription { get; set; }
    }
}
