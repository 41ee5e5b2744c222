/*
 * Data-contract record for one product's unit conversion: base unit, conversion unit, XFactor,
 * dimension figures, AdditionalQuantity and RoundOff. Twelve DataMember properties wrap private
 * fields; BaseUnitId and ProductId are auto-properties instead, and both styles serialize alike.
 * The seven properties from CreatedDate on carry no DataMember, so data-contract serialization
 * drops them, while [Serializable] marks every field, these included, for runtime serialization.
 */
using System;

namespace Focus.CoreMasters.DataStructs
{
    [System.Runtime.Serialization.DataContract, Serializable]
    public class UnitConversionStruct
    {
        /// <summary>
        /// A DataMember without a Name goes on the wire under the property name, so renaming any of
        /// these properties changes the serialized contract.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public int UnitConversionId { get { return iUnitConversionId; } set { iUnitConversionId = value; } }

        [System.Runtime.Serialization.DataMember]
        public int BaseUnitId { get; set; }

        /// <summary>
        /// Backed by strUnitName, not by a field named for the base unit.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string BaseUnitName { get { return strUnitName; } set { strUnitName = value; } }

        [System.Runtime.Serialization.DataMember]
        public decimal XFactor { get { return dXFactor; } set { dXFactor = value; ; } }

        [System.Runtime.Serialization.DataMember]
        public decimal Length { get { return dLength; } set { dLength = value; } }

        [System.Runtime.Serialization.DataMember]
        public decimal Width { get { return dWidth; } set { dWidth = value; } }

        [System.Runtime.Serialization.DataMember]
        public decimal Height { get { return dHeight; } set { dHeight = value; } }

        [System.Runtime.Serialization.DataMember]
        public decimal CBM { get { return dCBM; } set { dCBM = value; } }

        [System.Runtime.Serialization.DataMember]
        public decimal AdditionalQuantity { get { return dAdditionalQuantity; } set { dAdditionalQuantity = value; } }

        [System.Runtime.Serialization.DataMember]
        public decimal RoundOff { get { return dRoundOff; } set { dRoundOff = value; } }

        [System.Runtime.Serialization.DataMember]
        public int ProductId { get; set; }

        [System.Runtime.Serialization.DataMember]
        public string ProductName { get { return strProductName; } set { strProductName = value; } }

        [System.Runtime.Serialization.DataMember]
        public int ConversionUnitId { get { return iConversionUnitId; } set { iConversionUnitId = value; } }

        [System.Runtime.Serialization.DataMember]
        public string ConversionUnitName { get { return strConversionUnitName; } set { strConversionUnitName = value; } }

        /// <summary>
        /// CreatedDate, ModifiedDate and SyncReceivedDate are held as long, not DateTime.
        /// </summary>
        public long CreatedDate { get; set; }

        public long ModifiedDate { get; set; }

        public bool IsDeleted { get; set; }

        public bool IsEditedFrom { get; set; }

        public int LocationId { get; set; }

        public long SyncReceivedDate { get; set; }

        public int EditingLocation { get; set; }

        /// <summary>
        /// Backing fields for the wrapped properties; a new instance starts with decimals at zero
        /// and strings at null.
        /// </summary>
        private int iUnitConversionId;

        private string strUnitName;

        private decimal dXFactor;

        private decimal dAdditionalQuantity;

        private decimal dRoundOff;

        private decimal dLength;

        private decimal dWidth;

        private decimal dHeight;

        private decimal dCBM;

        private string strProductName;

        private int iConversionUnitId;

        private string strConversionUnitName;

    }
}
