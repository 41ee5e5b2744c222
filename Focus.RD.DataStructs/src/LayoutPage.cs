using System;
using System.Runtime.Serialization;

namespace Focus.RD.DataStructs
{
    /// <summary>
    /// A page of a print layout: its controls (the labels and body grids of its sections).
    /// </summary>
    [Serializable, DataContract]
    public class LayoutPage
    {
        [DataMember]
        public PageHeader[] PageHeader { get; set; }
    }
}
