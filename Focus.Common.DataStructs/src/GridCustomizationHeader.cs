using System;
using System.Runtime.Serialization;

namespace Focus.Common.DataStructs
{
    /// <summary>
    /// A screen grid's saved layout (tCore_GridCustomizationHeader): the screen, the grid and its
    /// column details.
    /// </summary>
    [Serializable, DataContract]
    public class GridCustomizationHeader
    {
        [DataMember]
        public int CustomizationId { get; set; }

        [DataMember]
        public int ScreenId { get; set; }

        [DataMember]
        public string ScreenName { get; set; }

        [DataMember]
        public int GridId { get; set; }

        [DataMember]
        public GridCustomizationDetails[] CustomizationDetails { get; set; }
    }
}
