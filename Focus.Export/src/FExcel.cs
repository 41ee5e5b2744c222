using System;
using System.IO;
using ClosedXML.Excel;

namespace Focus.Export
{
    /// <summary>
    /// An Excel workbook (.xlsx) read or written cell by cell, rows and columns numbered from 1 on
    /// its first sheet. new FExcel(path) starts an empty workbook that Save writes to path;
    /// new FExcel(path, bVisible, bReadOnly) opens the workbook at path.
    /// </summary>
    public class FExcel
    {
        private readonly string m_strPath;
        private readonly XLWorkbook m_objBook;
        private IXLWorksheet m_objSheet;

        public FExcel(string strPath)
        {
            m_strPath = strPath;
            m_objBook = new XLWorkbook();
            m_objSheet = m_objBook.AddWorksheet("Sheet1");
        }

        public FExcel(string strPath, bool bVisible, bool bReadOnly)
        {
            m_strPath = strPath;
            using (FileStream objStream = new FileStream(strPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                m_objBook = new XLWorkbook(objStream);
            m_objSheet = m_objBook.Worksheet(1);
        }

        /// <summary>
        /// The cell's value; DBNull.Value for an empty cell.
        /// </summary>
        public object GetCellText(int iRow, int iCol)
        {
            IXLCell objCell = m_objSheet.Cell(iRow, iCol);
            if (objCell.IsEmpty())
                return DBNull.Value;
            return objCell.Value;
        }

        public void SetCellText(int iRow, int iCol, object objValue)
        {
            m_objSheet.Cell(iRow, iCol).Value = objValue;
        }

        public void SetColumnWidth(int iCol, double dWidth)
        {
            m_objSheet.Column(iCol).Width = dWidth;
        }

        /// <summary>
        /// The last used row and column of the sheet counted from iStartRow/iStartCol (0 when the
        /// sheet is empty).
        /// </summary>
        public void ReadArray(int iStartRow, int iStartCol, ref int iRows, ref int iCols)
        {
            IXLCell objLast = m_objSheet.LastCellUsed();
            iRows = objLast == null ? 0 : Math.Max(0, objLast.Address.RowNumber - iStartRow + 1);
            iCols = objLast == null ? 0 : Math.Max(0, m_objSheet.LastColumnUsed().ColumnNumber() - iStartCol + 1);
        }

        public void Save()
        {
            m_objBook.SaveAs(m_strPath);
        }

        /// <summary>
        /// Writes the workbook to strPath.
        /// </summary>
        public void Save(string strPath)
        {
            m_objBook.SaveAs(strPath);
        }

        /// <summary>
        /// The names of the workbook's sheets in their order (the open workbook's; strPath names it).
        /// </summary>
        public string[] SheetsName(string strPath)
        {
            string[] arrNames = new string[m_objBook.Worksheets.Count];
            for (int i = 0; i < arrNames.Length; i++)
                arrNames[i] = m_objBook.Worksheet(i + 1).Name;
            return arrNames;
        }

        /// <summary>
        /// Makes the sheet at iSheet (numbered from 1) the one cells are read from and written to.
        /// </summary>
        public void SelectWorkSheet(int iSheet)
        {
            m_objSheet = m_objBook.Worksheet(iSheet);
        }

        /// <summary>
        /// Ends the work on the workbook (it is read whole when opened; nothing is written).
        /// </summary>
        public void Close()
        {
            m_objBook.Dispose();
        }
    }
}
