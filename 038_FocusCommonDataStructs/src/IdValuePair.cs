using System;

namespace Focus.Common.DataStructs
{
    [Serializable]
    public class IdValuePair
    {
        public IdValuePair()
        {
        }

        public IdValuePair(int iD, object value)
        {
            ID = iD;
            Value = value;
        }

        public int ID { get; set; }

        public object Value { get; set; }
    }
}
