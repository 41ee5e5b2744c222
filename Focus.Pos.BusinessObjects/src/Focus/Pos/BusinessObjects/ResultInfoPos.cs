/*
 * Pairs a long result code with a string value, and is reused for saving, posting and void-failure
 * results.
 */
using System;
using System.Runtime.Serialization;

namespace Focus.Pos.BusinessObjects
{
    [Serializable]
    [DataContract]
    public class ResultInfoPos
    {
        [DataMember]
        public long iResult { get; set; }
        [DataMember]
        public string sValue { get; set; }
    }
}
