using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Controls;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using DradeVel.DataStructs;
using Focus.Common.DataStructs;

namespace DradeVel.UI
{
    /// <summary>
    /// The members of the e-way bill screen that its pieces call and no piece holds: the sort key
    /// of the document numbers and the fill of the e-way bill preparation tool's template.
    /// </summary>
    public partial class grdEWayBill : System.Windows.Controls.Grid
    {
        /// <summary>
        /// Pads every run of digits to ten places, so that a text sort orders document numbers by
        /// value ("INV9" before "INV10"), as the returns windows sort theirs.
        /// </summary>
        public static string PadNumbers(string input)
        {
            return Regex.Replace(input, "[0-9]+", match => match.Value.PadLeft(10, '0'));
        }

        /// <summary>
        /// Copies the template at ExcelPath to sFileName and fills the copy's first sheet: the
        /// company's header (GSTIN, legal name, address, place, state, PIN) in rows 1 to 6, the
        /// lines' column names in row 8 and the lines from row 9, as the e-way bill upload sheet
        /// of 220 lays them out. The template's other parts (its macros) stay as they are. On an
        /// error the message goes to the log sLogFileName and false is returned.
        /// </summary>
        private bool UploadDataToExcelTemplate(string ExcelPath, string sFileName, EWayBillExcelHeader objHeader, DataTable dtLines, string sLogFileName)
        {
            try
            {
                File.Copy(ExcelPath, sFileName, true);
                using (SpreadsheetDocument doc = SpreadsheetDocument.Open(sFileName, true))
                {
                    WorkbookPart wbPart = doc.WorkbookPart;
                    Sheet sheet = wbPart.Workbook.Descendants<Sheet>().First();
                    SheetData data = ((WorksheetPart)wbPart.GetPartById(sheet.Id)).Worksheet.GetFirstChild<SheetData>();

                    string[,] arrHeader = { { "GSTIN", objHeader.GSTIN }, { "Legal Name", objHeader.LegalName }, { "Address", objHeader.Address }, { "Place", objHeader.Place }, { "State", objHeader.State }, { "Pin Code", objHeader.PinCode } };
                    for (int i = 0; i < arrHeader.GetLength(0); i++)
                    {
                        SetCell(data, (uint)i + 1, 1, arrHeader[i, 0]);
                        SetCell(data, (uint)i + 1, 2, arrHeader[i, 1] ?? "");
                    }
                    for (int c = 0; c < dtLines.Columns.Count; c++)
                    {
                        SetCell(data, 8, c + 1, dtLines.Columns[c].ColumnName);
                    }
                    for (int r = 0; r < dtLines.Rows.Count; r++)
                    {
                        for (int c = 0; c < dtLines.Columns.Count; c++)
                        {
                            SetCell(data, (uint)r + 9, c + 1, dtLines.Rows[r][c]);
                        }
                    }
                    wbPart.Workbook.Save();
                }
                return true;
            }
            catch (Exception ex)
            {
                FConvert.LogFile(sLogFileName, DateTime.Now.ToString() + " [grdEWayBill] UploadDataToExcelTemplate : " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Writes a value into the cell at (iRow, iCol) of the sheet, keeping rows and cells in
        /// order: numbers as numbers, anything else as text.
        /// </summary>
        private static void SetCell(SheetData data, uint iRow, int iCol, object value)
        {
            string sRef = DradeVel.BL.BL_General.GetExcelColumnName(iCol) + iRow;

            Row row = data.Elements<Row>().FirstOrDefault(x => x.RowIndex == iRow);
            if (row == null)
            {
                row = new Row() { RowIndex = iRow };
                Row next = data.Elements<Row>().FirstOrDefault(x => x.RowIndex > iRow);
                if (next != null) data.InsertBefore(row, next); else data.Append(row);
            }
            Cell cell = row.Elements<Cell>().FirstOrDefault(x => x.CellReference == sRef);
            if (cell == null)
            {
                cell = new Cell() { CellReference = sRef };
                Cell after = row.Elements<Cell>().FirstOrDefault(x => ColumnIndex(x.CellReference) > iCol);
                if (after != null) row.InsertBefore(cell, after); else row.Append(cell);
            }
            cell.RemoveAllChildren();
            if (value is decimal || value is int || value is long || value is double)
            {
                cell.DataType = CellValues.Number;
                cell.CellValue = new CellValue(Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture));
            }
            else
            {
                cell.DataType = CellValues.InlineString;
                cell.InlineString = new InlineString(new Text(Convert.ToString(value)));
            }
        }

        private static int ColumnIndex(string sRef)
        {
            int iCol = 0;
            foreach (char ch in sRef.TakeWhile(char.IsLetter))
            {
                iCol = iCol * 26 + (ch - 'A' + 1);
            }
            return iCol;
        }
    }
}
