using System;

namespace Focus.Common.DataStructs
{
    [Serializable]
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

        public string Name { get; set; }

        public byte TableType { get; set; }

        public string Display { get; set; }

        public short Width { get; set; }

        public byte Alignment { get; set; }
    }
}
