using System.Data;
using System.IO;
using ClosedXML.Excel;

namespace DradeVel.UI
{
    /// <summary>
    /// Writes a DataTable as one sheet of a workbook: the column names on the first row, then the
    /// rows, the table's top-left cell iRowOffset rows and iColumnOffset columns from A1.
    /// </summary>
    public class ExcelOperations
    {
        /// <summary>
        /// bNewFile starts a new workbook in sFileName (a file there is replaced); otherwise the
        /// sheet is added to the workbook already at sFileName (a sheet of that name is replaced).
        /// </summary>
        public void ExportDataTableIntoExcel(DataTable dtData, string sFileName, string sSheetName, bool bNewFile, int iRowOffset, int iColumnOffset)
        {
            XLWorkbook objBook;
            if (!bNewFile && File.Exists(sFileName))
            {
                using (FileStream objIn = File.OpenRead(sFileName))
                    objBook = new XLWorkbook(objIn);
            }
            else
            {
                objBook = new XLWorkbook();
            }
            using (objBook)
            {
                if (objBook.Worksheets.Contains(sSheetName))
                {
                    objBook.Worksheets.Delete(sSheetName);
                }
                IXLWorksheet objSheet = objBook.AddWorksheet(sSheetName);
                for (int iC = 0; iC < dtData.Columns.Count; iC++)
                {
                    objSheet.Cell(iRowOffset + 1, iColumnOffset + iC + 1).Value = dtData.Columns[iC].ColumnName;
                }
                for (int iR = 0; iR < dtData.Rows.Count; iR++)
                {
                    for (int iC = 0; iC < dtData.Columns.Count; iC++)
                    {
                        objSheet.Cell(iRowOffset + iR + 2, iColumnOffset + iC + 1).Value = dtData.Rows[iR][iC];
                    }
                }
                // Written through a stream: the GST screens name their workbooks .xls, an extension
                // the workbook's SaveAs(path) does not take.
                using (MemoryStream objOut = new MemoryStream())
                {
                    objBook.SaveAs(objOut);
                    File.WriteAllBytes(sFileName, objOut.ToArray());
                }
            }
        }
    }
}
