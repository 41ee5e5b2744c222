using System;

namespace Focus.Common.DataStructs
{
    [Serializable]
    public class RibbonData
    {
        public string Caption { get; set; }

        public string ResourceName { get; set; }
    }
}
