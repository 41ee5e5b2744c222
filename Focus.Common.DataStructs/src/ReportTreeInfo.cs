using System;

namespace Focus.Common.DataStructs
{
    /// <summary>
    /// Where a report row sits in the tree of a grid that shows its rows as a tree: a group (that
    /// can be expanded and collapsed) or not, and its level.
    /// </summary>
    [Serializable]
    public class ReportTreeInfo
    {
        public bool IsGroup { get; set; }
        public int GroupLevel { get; set; }
    }
}
