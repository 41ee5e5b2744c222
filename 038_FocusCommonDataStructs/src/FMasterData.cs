using System;

namespace Focus.Common.DataStructs
{
    [Serializable]
    public class FMasterData
    {
        public int MasterId { get; set; }

        public int ParentId { get; set; }

        public string[] ColumnValues { get; set; }

        public bool IsGroup { get; set; }

        public bool IsSelected { get; set; }

        public byte Level { get; set; }
    }
}
