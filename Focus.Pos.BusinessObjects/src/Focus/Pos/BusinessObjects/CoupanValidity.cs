namespace Focus.Pos.BusinessObjects
{

    // Type of CoupanValidity
    using System.Runtime.Serialization;
    using System;

    /// <summary>
    /// Both attributes are applied because DataContract serialization writes only the DataMember
    /// properties, while Serializable covers binary formatters. ValidTillInt is nullable, so it can
    /// be left unset.
    /// </summary>
    [Serializable]
    [DataContract]
    public class CoupanValidity
    { 
        // Coupan No Property
        [DataMember]
        public string CoupanNo { get; set; } 

        // amount Property
        [DataMember]
        public decimal Amount { get; set; } 

        // valid Property
        [DataMember]
        public bool Valid { get; set; } 

            // isUsed Property
        [DataMember]
        public bool IsUsed { get; set; }

            // Valid int Property
        [DataMember]
        public int? ValidTillInt { get; set; }

    } 
}
