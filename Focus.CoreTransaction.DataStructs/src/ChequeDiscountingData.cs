/*
 * Data contract returning cheque-discounting results as a jagged object array, together with the
 * bank list and the column customizations used to lay out the display.
 */
using Focus.Common.DataStructs;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;


namespace Focus.CoreTransaction.DataStructs
{
    [Serializable, DataContract]
    public class ChequeDiscountingData
    {
        [DataMember]
        public object[][] DataArray { get; set; }

        [DataMember]
        public List<IdNamePair> lstBanks { get; set; }

        /// <summary>
        /// This is a field, not a property. DataContractSerializer does not run constructors or
        /// field initializers when it deserializes, so it is null if the payload omits it.
        /// </summary>
        [DataMember]
        public List<GridCustomization> lstTreeCustomization = new List<GridCustomization>();
    }
}
