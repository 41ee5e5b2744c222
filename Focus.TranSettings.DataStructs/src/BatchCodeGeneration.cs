using System;

namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// One part of the batch-number pattern (a row of cCore_BatchCodeGeneration): its place in
    /// the sequence, its kind, the field or text it takes, and which characters of it.
    /// </summary>
    [Serializable]
    public class BatchCodeGeneration
    {
        public byte Sequence { get; set; }
        public int Type { get; set; }
        public string FieldValue { get; set; }
        public short StartPosition { get; set; }
        public short NumberOfChars { get; set; }
    }
}
