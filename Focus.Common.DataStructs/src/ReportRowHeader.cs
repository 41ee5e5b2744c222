using System;

namespace Focus.Common.DataStructs
{
    /// <summary>
    /// The first, hidden cell of a report row: the id of what the row shows, the kind of row and
    /// its place in the tree.
    /// </summary>
    [Serializable]
    public class ReportRowHeader
    {
        public int Id { get; set; }
        public ReportRowType RowType { get; set; }
        public ReportTreeInfo TreeData { get; set; }
    }
}
