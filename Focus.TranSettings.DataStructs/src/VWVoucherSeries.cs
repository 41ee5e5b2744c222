using System;
using System.Runtime.Serialization;

namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// One part of a voucher numbering series: its kind, the field or text it takes, and where
    /// and how many characters.
    /// </summary>
    [Serializable, DataContract]
    public class VWVoucherSeries
    {
        public VWVoucherSeries()
        {
        }

        public VWVoucherSeries(byte bySequence, short iType, string sFieldValue, short iStartPosition, short iNumberOfChars)
        {
            Sequence = bySequence;
            Type = iType;
            FieldValue = sFieldValue;
            StartPosition = iStartPosition;
            NumberOfChars = iNumberOfChars;
        }

        [DataMember]
        public byte Sequence { get; set; }

        [DataMember]
        public int Type { get; set; }

        [DataMember]
        public string FieldValue { get; set; }

        [DataMember]
        public short NumberOfChars { get; set; }

        [DataMember]
        public short StartPosition { get; set; }

        [DataMember]
        public int VoucherType { get; set; }
    }
}
