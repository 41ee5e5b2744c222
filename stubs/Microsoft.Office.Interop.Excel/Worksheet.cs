// Stand-in for Excel's COM automation: a worksheet (its cells, ranges of cells, used range).
using System.Collections.Generic;

namespace Microsoft.Office.Interop.Excel
{
    public class Worksheet : _Worksheet
    {
        private readonly Dictionary<long, Range> m_dicCells = new Dictionary<long, Range>();

        public Worksheet()
        {
            Cells = new CellIndexer(this);
            Range = new RangeIndexer();
            // UsedRange is one fixed range, unlike Excel's, which grows with the cells that get
            // values.
            UsedRange = new Range();
            Columns = new ColumnIndexer();
        }

        public CellIndexer Cells { get; private set; }
        public RangeIndexer Range { get; private set; }
        public Range UsedRange { get; private set; }
        public ColumnIndexer Columns { get; private set; }
        public string Name { get; set; }

        public Range get_Range(object Cell1, object Cell2)
        {
            return Range[Cell1, Cell2];
        }

        /// <summary>The cell at row and column (both from 1); assigning a cell sets its value.</summary>
        public class CellIndexer
        {
            private readonly Worksheet m_objSheet;

            internal CellIndexer(Worksheet objSheet)
            {
                m_objSheet = objSheet;
            }

            public dynamic this[int iRow, int iColumn]
            {
                get
                {
                    long lKey = ((long)iRow << 32) | (uint)iColumn;
                    Range objCell;
                    if (!m_objSheet.m_dicCells.TryGetValue(lKey, out objCell))
                    {
                        objCell = new Range();
                        m_objSheet.m_dicCells[lKey] = objCell;
                    }
                    return objCell;
                }
                set
                {
                    ((Range)this[iRow, iColumn]).Value2 = value;
                }
            }
        }

        /// <summary>A whole column (from 1); the same column gives the same range.</summary>
        public class ColumnIndexer
        {
            private readonly Dictionary<int, Range> m_dicColumns = new Dictionary<int, Range>();

            public Range this[int iColumn]
            {
                get
                {
                    Range objColumn;
                    if (!m_dicColumns.TryGetValue(iColumn, out objColumn))
                    {
                        objColumn = new Range();
                        m_dicColumns[iColumn] = objColumn;
                    }
                    return objColumn;
                }
            }
        }

        /// <summary>The range between two cells.</summary>
        public class RangeIndexer
        {
            public Range this[object Cell1, object Cell2 = null]
            {
                // Each call gives a new range tied to no cells, so values or formats set on it
                // reach neither Cells nor a later call.
                get { return new Range(); }
            }
        }
    }
}
