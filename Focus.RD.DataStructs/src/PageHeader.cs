using System;
using System.Runtime.Serialization;

namespace Focus.RD.DataStructs
{
    /// <summary>
    /// A control on a layout page: its id (the ids up to LayoutPageHeader.Detail are the body
    /// controls of the detail section and above), its kind, its text (a label's field, e.g.
    /// "Miscellaneous.Ageing month-wise") and, for a body grid, its columns and body settings.
    /// </summary>
    [Serializable, DataContract]
    public class PageHeader
    {
        [DataMember]
        public int UID { get; set; }

        [DataMember]
        public ControlType Type { get; set; }

        [DataMember]
        public string Text { get; set; }

        [DataMember]
        public PageBody[] PageBody { get; set; }

        [DataMember]
        public PageBodyClass PageBodyClass { get; set; }
    }
}
