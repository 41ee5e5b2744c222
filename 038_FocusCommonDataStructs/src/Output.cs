using System;

namespace Focus.Common.DataStructs
{
    [Serializable]
    public class Output
    {
        public object ReturnData { get; set; }
    }
}
