using System;

namespace Focus.Common.DataStructs
{
    [Serializable]
    public class Input
    {
        public object Params { get; set; }
    }
}
