/*
 * Describes one column of an option list, with the same members as OptionControlColumns in a
 * different order. The two-argument constructor sets only Name and Display, so TableType, Width
 * and Alignment stay 0 until the caller sets them.
 */
using System;
using System.Runtime.Serialization;

namespace Focus.Common.DataStructs
{
    [Serializable, DataContract]
    public class OptionFlds
    {
        public OptionFlds()
        {
        }

        public OptionFlds(string name, string display)
        {
            Name = name;
            Display = display;
        }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public byte TableType { get; set; }

        [DataMember]
        public string Display { get; set; }

        [DataMember]
        public int Width { get; set; }

        [DataMember]
        public byte Alignment { get; set; }
    }
}
