/*
 * Carries one product or group entry for display: id, captions, image bytes, display flags, unit
 * data, names and stock or printing flags. Every property is a [DataMember], so all of them cross
 * DataContract serialization.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Focus.Pos.BusinessObjects
{
    [Serializable]
    [DataContract]
    public class CustProductsDisplay
    {
        [DataMember]
        public long ProductId { get; set; }

        [DataMember]
        public bool IsGroup { get; set; }

        [DataMember]
        public string Caption1 { get; set; }

        /// <summary>
        /// Caption2 is a double and Caption3 an int, unlike the string Caption1, so any text
        /// formatting of them happens outside this class.
        /// </summary>
        [DataMember]
        public double Caption2 { get; set; }

        [DataMember]
        public int Caption3 { get; set; }

        /// <summary>
        /// The property keeps the array reference it is given; changes made to that array later
        /// show through here.
        /// </summary>
        [DataMember]
        public byte[] BackGroundImage { get; set; }

        [DataMember]
        public int RowID { get; set; }

        [DataMember]
        public bool IsAttribute { get; set; }

        [DataMember]
        public bool DisplayName { get; set; }

        [DataMember]
        public bool DisplayRate { get; set; }

        [DataMember]
        public bool DisplayQuantity { get; set; }

        [DataMember]
        public int ProductMake { get; set; }

        [DataMember]
        public bool HomeDeliveryNotAllowed { get; set; }

        [DataMember]
        public decimal CutOffPrice { get; set; }

        [DataMember]
        public int ProductUnit { get; set; }

        [DataMember]
        public string ProductUnitName { get; set; }

        /// <summary>
        /// No constructor fills this list, so it stays null until a caller assigns one, and a null
        /// list stays null after a serializer round trip.
        /// </summary>
        [DataMember]
        public List<CustUnitIdNamePair> UnitIdNamePair { get; set; }

        [DataMember]
        public string ProductName { get; set; }

        [DataMember]
        public string ProductAlias { get; set; }

        [DataMember]
        public string ProductCode { get; set; }

        [DataMember]
        public bool DoNotPrintInBill { get; set; }

        [DataMember]
        public bool DonotMaintainStockbyBatch { get; set; }

        [DataMember]
        public bool DonotMaintainStockbyRMA { get; set; }


    }

}
