using System;

namespace Focus.Common.DataStructs
{
    [Serializable]
    public class FilterItem
    {
        public int ItemId { get; set; }

        public string ItemName { get; set; }
    }
}
