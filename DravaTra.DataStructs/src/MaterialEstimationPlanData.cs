/*
 * Declares an empty internal class named after the file and two data-contract row types.
 * BomConsolidated pairs a variant and product with an int quantity, a unit and a BOM name and
 * code. MaterialEstimationPlanImportData pairs a product code, product, variant and BOM name and
 * code with a decimal quantity.
 */
using System;
using System.Runtime.Serialization;

namespace DravaTra.DataStructs
{
    /// <summary>
    /// With no access modifier this class is internal, and it has no members.
    /// </summary>
    class MaterialEstimationPlanData
    {
    }

    [DataContract]
    [Serializable]
    public class BomConsolidated
    {
        #region Fields

        [DataMember]
        public int iVariantId
        {
            get;
            set;
        }

        /// <summary>
        /// Quantity is int here but decimal on the import row below, so an imported 1.5 cannot be
        /// copied into this field without losing the fraction.
        /// </summary>
        [DataMember]
        public int iQuantity
        {
            get;
            set;
        }

        [DataMember]
        public int iProductId
        {
            get;
            set;
        }

        [DataMember]
        public int iUnitId
        {
            get;
            set;
        }

        [DataMember]
        public string sProductName
        {
            get;
            set;
        }
        [DataMember]
        public string sProductCode
        {
            get;
            set;
        }

        [DataMember]
        public string sBOMName
        {
            get;
            set;
        }

        [DataMember]
        public string sBOMCode
        {
            get;
            set;
        }

        #endregion
    }

    [DataContract]
    [Serializable]
    public class MaterialEstimationPlanImportData
    {
        #region Fields

        [DataMember]
        public string sProductCode
        {
            get;
            set;
        }

        /// <summary>
        /// iProduct and iVarient are carried beside sProductCode, and nothing here checks that the
        /// code and the id match.
        /// </summary>
        [DataMember]
        public int iProduct
        {
            get;
            set;
        }

        [DataMember]
        public int iVarient
        {
            get;
            set;
        }

        [DataMember]
        public string sBOMName
        {
            get;
            set;
        }

        [DataMember]
        public decimal dQuantity
        {
            get;
            set;
        }

        [DataMember]
        public string sBOMCode
        {
            get;
            set;
        }

        #endregion
    }
}
