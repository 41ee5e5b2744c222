using System;
using System.Runtime.Serialization;

namespace Focus.RD.DataStructs
{
    /// <summary>
    /// A conditional format of a report: when its conditions hold, the column it sets (or the
    /// formula column with its Formula, SetColumnId -2) is shown with its font (a serialized
    /// FontClass), label text or image, on that column only or on the whole row.
    /// </summary>
    [Serializable, DataContract]
    public class _Format
    {
        [DataMember]
        public _Filter[] Conditions { get; set; }

        [DataMember]
        public int SetColumnId { get; set; }

        [DataMember]
        public string Formula { get; set; }

        [DataMember]
        public byte[] Font { get; set; }

        [DataMember]
        public string LabelText { get; set; }

        [DataMember]
        public byte[] LabelImage { get; set; }

        [DataMember]
        public bool DontUseAbsoluteValue { get; set; }

        [DataMember]
        public bool IsApplyOnColumn { get; set; }
    }
}
