using System;

namespace Focus.Common.DataStructs
{
    [Serializable]
    public class RibbonStructure
    {
        public string FormName { get; set; }

        public RibbonGroup[] RibbonGroup { get; set; }
    }
}
