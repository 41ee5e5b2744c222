using System;

namespace Focus.Common.DataStructs
{
    [Serializable]
    public class FMasterLayout
    {
        public string Name { get; set; }

        public string AliasName { get; set; }

        public double ColumnWidth { get; set; }
    }
}
