using System;
using System.Runtime.Serialization;

namespace Focus.Common.DataStructs
{
    /// <summary>
    /// Whether a grid customization was saved, and the errors when not.
    /// </summary>
    [Serializable, DataContract]
    public class GridCustomizationRetData
    {
        [DataMember]
        public bool bStatus { get; set; }

        [DataMember]
        public string strErrorMessage { get; set; }
    }
}
