using System;

namespace Focus.Common.DataStructs
{
    [Serializable]
    public class FilterHeaderStruct
    {
        public int FilterId { get; set; }

        public string FilterName { get; set; }
    }
}
