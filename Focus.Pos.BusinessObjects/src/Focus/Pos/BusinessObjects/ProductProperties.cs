namespace Focus.Pos.BusinessObjects
{
    using System.Runtime.Serialization;
    using System.Windows;
    using System.Windows.Media;

    /// <summary>
    /// Only members marked as data members travel with the contract. Unset strings and arrays
    /// arrive as null, and unset numbers arrive as zero.
    /// </summary>
    [DataContract]
    public class ProductProperties
    {
        #region Properties
        /// <summary>
        /// For qty embedded bar codes.
        /// </summary>
        [DataMemberAttribute()]
        public decimal QuantityTag
        {
            get;
            set;
        }

        /// <summary>
        /// For batch
        /// </summary>
        [DataMemberAttribute()]
        public string Batch
        {
            get;
            set;
        }

        /// <summary>
        /// To store the item alias
        /// </summary>
        [DataMemberAttribute()]
        public string ItemAlias
        {
            get;
            set;
        }

        /// <summary>
        /// To store the A/c Royality
        /// </summary>
        [DataMemberAttribute()]
        public string Caption2
        {
            get;
            set;
        }

        /// <summary>
        /// To store the QM/MFG
        /// </summary>
        [DataMemberAttribute()]
        public string Caption3
        {
            get;
            set;
        }

        /// <summary>
        /// For price embedded bar codes
        /// </summary>
        [DataMemberAttribute()]
        public double ProductRateTag
        {
            // This is a double, unlike the decimal QuantityTag.
            get;
            set;
        }

        /// <summary>
        /// For extra fields
        /// </summary>
        [DataMemberAttribute()]
        public object[] ExtraFields
        {
            // Elements are typed as object, so each runtime type stored here has to be known to
            // the data contract serializer on both sides for the array to round-trip.
            get;
            set;
        }

        /// <summary>
        /// To store Product Image
        /// </summary>
        [IgnoreDataMember]
        public ImageSource Image
        {
            get;
            set;
        }

        /// <summary>
        /// To store Product barcode Qty Incase of CLF
        /// </summary>
        [DataMemberAttribute()]
        public double BarcodeQuantity
        {
            // This is a double while QuantityTag is a decimal, so combining the two needs an
            // explicit cast.
            get;
            set;
        }
        #endregion Properties
    }
}
