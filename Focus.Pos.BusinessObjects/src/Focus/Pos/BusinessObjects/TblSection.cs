/*
 * A serializable seating section with an id, name, code, colour, image, default price value,
 * security type, and cover and premium charges.
 */
using System;
using System.Runtime.Serialization;
namespace Focus.Pos.BusinessObjects
{
    #region Namespaces

    #endregion

    [Serializable]
    [DataContract]
    public class TblSection
    {
        #region Properties
        [DataMember]
        public int Id { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string Code { get; set; }

        [DataMember]
        public string Color { get; set; }

        [DataMember]
        public byte[] Image { get; set; }

        /// <summary>
        /// DefaultPriceValue is a string, so callers must parse it before doing arithmetic with it.
        /// </summary>
        [DataMember]
        public string DefaultPriceValue { get; set; }

        [DataMember]
        public short SecurityType { get; set; }

        [DataMember]
        public decimal MinimumCoverChargesPerPAX { get; set; }
        /// <summary>
        /// ExtraPremiumCharge is a short (-32768 to 32767), while ExtraPremiumCharges next to it is
        /// a decimal.
        /// </summary>
        [DataMember]
        public short ExtraPremiumCharge { get; set; }
        [DataMember]
        public decimal ExtraPremiumCharges { get; set; }
        #endregion
    }
}
