/*
 * Request contract whose only member is the screen type id used to look up grid customization
 * fields.
 */
using System;
using System.Runtime.Serialization;

namespace Focus.CoreTransaction.DataStructs
{
    [Serializable, DataContract]
    public class GetGridCustomizationFields
    {
        [DataMember]
        public int iScreenTypeId { get; set; }

    }
}
