/*
 * Carries a screen type id, an iInvTag value and the bPriceBookType flag as one serializable
 * request object.
 */
using System;

namespace Focus.CoreMasters.DataStructs
{
    [Serializable()]
    [System.Runtime.Serialization.DataContract()]
    public class GetGridCustomizationFields
    {
        [System.Runtime.Serialization.DataMember()]
        public int iScreenTypeId { get; set; }
        [System.Runtime.Serialization.DataMember()]
        public int iInvTag { get; set; }
        [System.Runtime.Serialization.DataMember()]
        public Boolean bPriceBookType { get; set; }
    }
}
