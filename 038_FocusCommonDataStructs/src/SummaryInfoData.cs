using System;

namespace Focus.Common.DataStructs
{
    [Serializable]
    public class SummaryInfoData
    {
        public SummaryInfoData()
        {
        }

        public SummaryInfoData(int iD, string name, decimal value, int noDecimals, object tag)
        {
            ID = iD;
            Name = name;
            Value = value;
            NoDecimals = noDecimals;
            Tag = tag;
        }

        public int ID { get; set; }

        public string Name { get; set; }

        public decimal Value { get; set; }

        public int NoDecimals { get; set; }

        public object Tag { get; set; }

        public byte Effect { get; set; }
    }
}
