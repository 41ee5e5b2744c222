/*
 * Fills an Excel workbook template with month-by-month and full-year tax figures through Office
 * automation, then saves the result under a new file name. UploadDataToExcelTemplateMonthly opens
 * the template and writes three header cells. It then works through the tables in a fixed order.
 * Most tables get twelve month blocks side by side, each taken from the first matching entry in a
 * list in lstData, followed by one block of rows read from the matching on-screen data grid. The
 * two HSN tables insert worksheet rows when they hold more than three codes, and their row
 * counters carry that shift into the tables below them, so the sections must run in this order.
 * Every Excel object the method acquires is released in the finally block, and the outcome is
 * shown in a message box and returned as a bool.
 */
using Microsoft.Office.Interop.Excel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DradeVel.BL;
using DradeVel.DataStructs;
using System.Data;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.IO;
using System.Windows.Forms;
using FControls;
using System.Diagnostics;
using Newtonsoft.Json;
using System.Data.SqlClient;
using System.Windows.Media.Animation;
using Newtonsoft.Json.Linq;
using Focus.GSTN.API;
using System.IO.Compression;

namespace DradeVel.UI
{
    /// <summary>
    /// Interaction logic for grdMainGSTR9.xaml
    /// </summary>
    public partial class grdMainGSTR9 : Grid
    {

         /// <summary>
         /// Opens the template at ExcelPath and saves the filled copy as sFileName; the template is
         /// closed without saving. Reads WPF controls (the year combo and the dgPT* grids), so it
         /// has to run on the thread that owns them. Returns false only when an exception is thrown
         /// during the Excel work.
         /// </summary>
         public bool UploadDataToExcelTemplateMonthly(string ExcelPath, string sFileName, GSTR9DataListM lstData)
        {
            bool IsSuccess = true;
            // IsSAAR is set to true here and never changed, so every "IsSAAR == false ? a : b"
            // below takes the second row number.
            bool IsSAAR = true;

            #region Export

            // With an empty or null sFileName no workbook is touched, and execution goes straight
            // to the result handling at the end.
            if (!string.IsNullOrEmpty(sFileName))
            {
                // Each COM object is kept in its own variable, so the finally block can release
                // every one of them even when a step fails partway through.
                Microsoft.Office.Interop.Excel.Application xlApp = null;
                Microsoft.Office.Interop.Excel.Workbooks xlWorkbooks = null;
                Microsoft.Office.Interop.Excel._Workbook xlWorkbook = null;
                Microsoft.Office.Interop.Excel._Worksheet xlWorksheet = null;
                Microsoft.Office.Interop.Excel.Range xlRange = null;
                // For the HSN tables, iEndTbl6 holds a table's first data row and iEndTbl7 its
                // insertion or last row. Both are carried forward because inserted rows move every
                // table beneath them.
                int iEndTbl6 = 0, iEndTbl7 = 0;
                try
                {
                    String filename = sFileName;
                    int i = 0;

                    #region Comented

                    // Interactive is switched off so that user input cannot reach this Excel
                    // instance while cells are written. It is switched back on once the workbook
                    // is saved.
                    xlApp = new Microsoft.Office.Interop.Excel.Application();
                    xlApp.ODBCTimeout = 0;
                    xlApp.Interactive = false;
                    Thread.Sleep(10);
                    xlWorkbooks = xlApp.Workbooks;

                    String FileName = ExcelPath;

                    // Only the path is given; every other Open argument is Missing.Value, so Excel
                    // applies its own defaults.
                    xlWorkbook = xlWorkbooks.Open(FileName, //Filename
                    Missing.Value, // UpdateLinks
                    Missing.Value, //ReadOnly
                    Missing.Value, //Format
                    Missing.Value, //Password
                    Missing.Value, //WritebResPassword
                    Missing.Value, //IgnoreReadOnlyRecommended
                    Missing.Value, //Origin(File Designed for)
                    Missing.Value, //Delimiter
                    Missing.Value, //Editable
                    Missing.Value, //Notify
                    Missing.Value, //Converter
                    Missing.Value, //AddToMru
                    Missing.Value, //Local
                    Missing.Value);//CorruptLoad

                    // Excel sheet indexes start at 1, so this is the workbook's first sheet, and
                    // every cell address below refers to it.
                    xlWorksheet = (Worksheet)xlWorkbook.Sheets[1];

                    // Header block in column D, rows 8 to 10. The year is the text currently shown
                    // in the year combo box.
                    xlWorksheet.Cells[8, 4] = ((System.Windows.Controls.ComboBox)fcboYear).Text;
                    xlWorksheet.Cells[9, 4] = sPrefGSTIN;
                    xlWorksheet.Cells[10, 4] = sLegalNameCompanyName;

                    #region 4 - Outward Supplies

                    // Table 4 begins at row 17 (IsSAAR is true) and covers 14 rows, 17 to 30.
                    i = IsSAAR == false ? 16 : 17;

                    int iEnd = 0;

                    if (lstData.lst4 != null)
                    {
                        // The twelve values 4 to 15 are turned into month keys by
                        // objBLGen.GetMonthFromApr. The column blocks therefore follow the order
                        // in which that method maps these numbers.
                        for (int iMonth = 4; iMonth < 16; iMonth++)
                        {
                            string sMonth = objBLGen.GetMonthFromApr(iMonth);
                            // Only lstTmp[0] is used, so a second entry with the same sMonth is
                            // ignored. A month with no entry leaves its block empty, but iEnd
                            // still advances, so later months keep their own columns.
                            List<GSTR9DGV> lstTmp = lstData.lst4.Where(x => x.sMonth == sMonth).ToList();

                            if (lstTmp.Count > 0)
                            {
                                // Assumes lstG9 has at least 14 entries. A shorter list throws
                                // ArgumentOutOfRangeException, which ends up in the catch below,
                                // so the whole export fails.
                                for (int iCnt = 0; iCnt < 14; iCnt++)
                                {
                                    // Month k (0 to 11) fills columns 7+5k to 11+5k: the first
                                    // month uses G to K (7 to 11), the twelfth uses columns 62 to
                                    // 66.
                                    xlWorksheet.Cells[i + iCnt, iEnd + 7] = lstTmp[0].lstG9[iCnt].TaxableValue;
                                    xlWorksheet.Cells[i + iCnt, iEnd + 8] = lstTmp[0].lstG9[iCnt].CGST;
                                    xlWorksheet.Cells[i + iCnt, iEnd + 9] = lstTmp[0].lstG9[iCnt].SGST;
                                    xlWorksheet.Cells[i + iCnt, iEnd + 10] = lstTmp[0].lstG9[iCnt].IGST;
                                    xlWorksheet.Cells[i + iCnt, iEnd + 11] = lstTmp[0].lstG9[iCnt].Cess;
                                }
                            }

                            // Five columns per month, so iEnd is 60 after the twelve months, and
                            // the year block starts at column 67.
                            iEnd = iEnd + 5;
                        }

                        // The grid rows go into columns 67 to 71 on the same rows as the months.
                        // Their count comes from the grid, not the fixed 14, and this runs only
                        // when lstData.lst4 is not null.
                        for (int iCnt = 0; iCnt < dgPTII4.Items.Count; iCnt++)
                        {
                            DGVGSTR9 obj = (DGVGSTR9)dgPTII4.Items[iCnt];

                            xlWorksheet.Cells[i + iCnt, iEnd + 7] = Convert.ToString(obj.TaxableValue);
                            xlWorksheet.Cells[i + iCnt, iEnd + 8] = Convert.ToString(obj.CGST);
                            xlWorksheet.Cells[i + iCnt, iEnd + 9] = Convert.ToString(obj.SGST);
                            xlWorksheet.Cells[i + iCnt, iEnd + 10] = Convert.ToString(obj.IGST);
                            xlWorksheet.Cells[i + iCnt, iEnd + 11] = Convert.ToString(obj.Cess);
                        }
                    }
                    #endregion

                    #region 5 - Outward Supplies on reverse charge

                    // Table 5 starts at row 35 and uses the same 14-row, five-column layout as
                    // table 4, with totals from dgPTII5.
                    i = IsSAAR == false ? 33 : 35;

                    iEnd = 0;

                    if (lstData.lst5 != null)
                    {
                        for (int iMonth = 4; iMonth < 16; iMonth++)
                        {
                            string sMonth = objBLGen.GetMonthFromApr(iMonth);
                            List<GSTR9DGV> lstTmp = lstData.lst5.Where(x => x.sMonth == sMonth).ToList();

                            if (lstTmp.Count > 0)
                            {
                                for (int iCnt = 0; iCnt < 14; iCnt++)
                                {
                                    xlWorksheet.Cells[i + iCnt, iEnd + 7] = lstTmp[0].lstG9[iCnt].TaxableValue;
                                    xlWorksheet.Cells[i + iCnt, iEnd + 8] = lstTmp[0].lstG9[iCnt].CGST;
                                    xlWorksheet.Cells[i + iCnt, iEnd + 9] = lstTmp[0].lstG9[iCnt].SGST;
                                    xlWorksheet.Cells[i + iCnt, iEnd + 10] = lstTmp[0].lstG9[iCnt].IGST;
                                    xlWorksheet.Cells[i + iCnt, iEnd + 11] = lstTmp[0].lstG9[iCnt].Cess;
                                }
                            }

                            iEnd = iEnd + 5;
                        }

                        for (int iCnt = 0; iCnt < dgPTII5.Items.Count; iCnt++)
                        {
                            DGVGSTR9 obj = (DGVGSTR9)dgPTII5.Items[iCnt];

                            xlWorksheet.Cells[i + iCnt, iEnd + 7] = Convert.ToString(obj.TaxableValue);
                            xlWorksheet.Cells[i + iCnt, iEnd + 8] = Convert.ToString(obj.CGST);
                            xlWorksheet.Cells[i + iCnt, iEnd + 9] = Convert.ToString(obj.SGST);
                            xlWorksheet.Cells[i + iCnt, iEnd + 10] = Convert.ToString(obj.IGST);
                            xlWorksheet.Cells[i + iCnt, iEnd + 11] = Convert.ToString(obj.Cess);
                        }
                    }

                    #endregion

                    #region 6 - ITC availed for the Year

                    // Table 6 starts at row 54 and covers 22 rows. It has four values per month
                    // starting at column 8, with no taxable value.
                    i = IsSAAR == false ? 51 : 54;

                    iEnd = 0;

                    if (lstData.lst6 != null)
                    {
                        for (int iMonth = 4; iMonth < 16; iMonth++)
                        {
                            string sMonth = objBLGen.GetMonthFromApr(iMonth);
                            List<GSTR9DGV> lstTmp = lstData.lst6.Where(x => x.sMonth == sMonth).ToList();

                            if (lstTmp.Count > 0)
                            {
                                // Needs at least 22 entries in lstG9 for any month that is
                                // present.
                                for (int iCnt = 0; iCnt < 22; iCnt++)
                                {
                                    xlWorksheet.Cells[i + iCnt, iEnd + 8] = lstTmp[0].lstG9[iCnt].CGST;
                                    xlWorksheet.Cells[i + iCnt, iEnd + 9] = lstTmp[0].lstG9[iCnt].SGST;
                                    xlWorksheet.Cells[i + iCnt, iEnd + 10] = lstTmp[0].lstG9[iCnt].IGST;
                                    xlWorksheet.Cells[i + iCnt, iEnd + 11] = lstTmp[0].lstG9[iCnt].Cess;
                                }
                            }

                            // Four columns per month, so month k uses columns 8+4k to 11+4k. After
                            // the loop iEnd is 48, so the dgPTIII6 totals land in columns 56 to
                            // 59.
                            iEnd = iEnd + 4;
                        }

                        for (int iCnt = 0; iCnt < dgPTIII6.Items.Count; iCnt++)
                        {
                            DGVGSTR9 obj = (DGVGSTR9)dgPTIII6.Items[iCnt];

                            xlWorksheet.Cells[i + iCnt, iEnd + 8] = Convert.ToString(obj.CGST);
                            xlWorksheet.Cells[i + iCnt, iEnd + 9] = Convert.ToString(obj.SGST);
                            xlWorksheet.Cells[i + iCnt, iEnd + 10] = Convert.ToString(obj.IGST);
                            xlWorksheet.Cells[i + iCnt, iEnd + 11] = Convert.ToString(obj.Cess);
                        }
                    }

                    #endregion

                    #region 7 - ITC Reversed

                    // Table 7 starts at row 80 and covers 10 rows, in the same four-column layout
                    // as table 6.
                    i = IsSAAR == false ? 76 : 80;

                    iEnd = 0;

                    if (lstData.lst7 != null)
                    {
                        for (int iMonth = 4; iMonth < 16; iMonth++)
                        {
                            string sMonth = objBLGen.GetMonthFromApr(iMonth);
                            List<GSTR9DGV> lstTmp = lstData.lst7.Where(x => x.sMonth == sMonth).ToList();

                            if (lstTmp.Count > 0)
                            {
                                for (int iCnt = 0; iCnt < 10; iCnt++)
                                {
                                    xlWorksheet.Cells[i + iCnt, iEnd + 8] = lstTmp[0].lstG9[iCnt].CGST;
                                    xlWorksheet.Cells[i + iCnt, iEnd + 9] = lstTmp[0].lstG9[iCnt].SGST;
                                    xlWorksheet.Cells[i + iCnt, iEnd + 10] = lstTmp[0].lstG9[iCnt].IGST;
                                    xlWorksheet.Cells[i + iCnt, iEnd + 11] = lstTmp[0].lstG9[iCnt].Cess;
                                }
                            }

                            iEnd = iEnd + 4;
                        }

                        for (int iCnt = 0; iCnt < dgPTIII7.Items.Count; iCnt++)
                        {
                            DGVGSTR9 obj = (DGVGSTR9)dgPTIII7.Items[iCnt];

                            xlWorksheet.Cells[i + iCnt, iEnd + 8] = Convert.ToString(obj.CGST);
                            xlWorksheet.Cells[i + iCnt, iEnd + 9] = Convert.ToString(obj.SGST);
                            xlWorksheet.Cells[i + iCnt, iEnd + 10] = Convert.ToString(obj.IGST);
                            xlWorksheet.Cells[i + iCnt, iEnd + 11] = Convert.ToString(obj.Cess);

                        }
                    }
                    #endregion

                    #region 8 - ITCav-red

                    // Table 8 starts at row 94 and covers 11 rows, in the same four-column layout;
                    // totals come from dgPTIII8.
                    i = IsSAAR == false ? 89 : 94;

                    iEnd = 0;

                    if (lstData.lst8 != null)
                    {
                        for (int iMonth = 4; iMonth < 16; iMonth++)
                        {
                            string sMonth = objBLGen.GetMonthFromApr(iMonth);
                            List<GSTR9DGV> lstTmp = lstData.lst8.Where(x => x.sMonth == sMonth).ToList();

                            if (lstTmp.Count > 0)
                            {
                                for (int iCnt = 0; iCnt < 11; iCnt++)
                                {
                                    xlWorksheet.Cells[i + iCnt, iEnd + 8] = lstTmp[0].lstG9[iCnt].CGST;
                                    xlWorksheet.Cells[i + iCnt, iEnd + 9] = lstTmp[0].lstG9[iCnt].SGST;
                                    xlWorksheet.Cells[i + iCnt, iEnd + 10] = lstTmp[0].lstG9[iCnt].IGST;
                                    xlWorksheet.Cells[i + iCnt, iEnd + 11] = lstTmp[0].lstG9[iCnt].Cess;
                                }
                            }

                            iEnd = iEnd + 4;
                        }

                        for (int iCnt = 0; iCnt < dgPTIII8.Items.Count; iCnt++)
                        {
                            DGVGSTR9 obj = (DGVGSTR9)dgPTIII8.Items[iCnt];

                            xlWorksheet.Cells[i + iCnt, iEnd + 8] = Convert.ToString(obj.CGST);
                            xlWorksheet.Cells[i + iCnt, iEnd + 9] = Convert.ToString(obj.SGST);
                            xlWorksheet.Cells[i + iCnt, iEnd + 10] = Convert.ToString(obj.IGST);
                            xlWorksheet.Cells[i + iCnt, iEnd + 11] = Convert.ToString(obj.Cess);
                        }
                    }

                    #endregion

                    #region 9 - Tax paid

                    // Table 9 starts at row 109 and covers 4 rows.
                    i = IsSAAR == false ? 103 : 109;

                    iEnd = 0;

                    if (lstData.lst9 != null)
                    {
                        for (int iMonth = 4; iMonth < 16; iMonth++)
                        {
                            string sMonth = objBLGen.GetMonthFromApr(iMonth);
                            List<GSTR9DGV> lstTmp = lstData.lst9.Where(x => x.sMonth == sMonth).ToList();

                            if (lstTmp.Count > 0)
                            {
                                // Only TaxPayable is written for each month, in the first column
                                // of the month's block.
                                for (int iCnt = 0; iCnt < 4; iCnt++)
                                {
                                    xlWorksheet.Cells[i + iCnt, iEnd + 7] = lstTmp[0].lstG9[iCnt].TaxPayable;
                                }
                            }

                            // Blocks are six columns wide, so month k's value sits in column 7+6k.
                            // After the loop iEnd is 72, and the grid fills all six columns, 79 to
                            // 84.
                            iEnd = iEnd + 6;
                        }

                        for (int iCnt = 0; iCnt < dgPTIV9.Items.Count; iCnt++)
                        {
                            DGVGSTR9 obj = (DGVGSTR9)dgPTIV9.Items[iCnt];

                            xlWorksheet.Cells[i + iCnt, iEnd + 7] = Convert.ToString(obj.TaxPayable);
                            xlWorksheet.Cells[i + iCnt, iEnd + 8] = Convert.ToString(obj.Paidthroughcash);
                            xlWorksheet.Cells[i + iCnt, iEnd + 9] = Convert.ToString(obj.CGST);
                            xlWorksheet.Cells[i + iCnt, iEnd + 10] = Convert.ToString(obj.SGST);
                            xlWorksheet.Cells[i + iCnt, iEnd + 11] = Convert.ToString(obj.IGST);
                            xlWorksheet.Cells[i + iCnt, iEnd + 12] = Convert.ToString(obj.Cess);
                        }
                    }

                    #endregion

                    #region 10

                    // Table 10 starts at row 120 and has no month blocks. lst10 is only checked
                    // for null; the values come from dgPTV10.
                    i = IsSAAR == false ? 113 : 120;

                    // A fixed offset of 60 puts the values in columns 67 to 71, the same
                    // year-total columns used by table 4.
                    iEnd = 60;

                    if (lstData.lst10 != null)
                    {
                        for (int iCnt = 0; iCnt < dgPTV10.Items.Count; iCnt++)
                        {
                            DGVGSTR9 obj = (DGVGSTR9)dgPTV10.Items[iCnt];

                            xlWorksheet.Cells[i + iCnt, iEnd + 7] = Convert.ToString(obj.TaxableValue);
                            xlWorksheet.Cells[i + iCnt, iEnd + 8] = Convert.ToString(obj.CGST);
                            xlWorksheet.Cells[i + iCnt, iEnd + 9] = Convert.ToString(obj.SGST);
                            xlWorksheet.Cells[i + iCnt, iEnd + 10] = Convert.ToString(obj.IGST);
                            xlWorksheet.Cells[i + iCnt, iEnd + 11] = Convert.ToString(obj.Cess);
                        }
                    }
                    #endregion

                    #region 14 - Differential % of Tax Paid - 14(Payable only)

                    // Table 14 starts at row 126 and, like table 10, is filled from its grid
                    // alone, with the same offset of 60.
                    i = IsSAAR == false ? 119 : 126;

                    iEnd = 60;

                    if (lstData.lst14 != null)
                    {
                        for (int iCnt = 0; iCnt < dgPTV14.Items.Count; iCnt++)
                        {
                            DGVGSTR9 obj = (DGVGSTR9)dgPTV14.Items[iCnt];

                            // Payable goes in column 67 and Paid in column 69; column 68 is not
                            // written.
                            xlWorksheet.Cells[i + iCnt, iEnd + 7] = Convert.ToString(obj.Payable);

                            xlWorksheet.Cells[i + iCnt, iEnd + 9] = Convert.ToString(obj.Paid);
                        }
                    }

                    #endregion

                    #region 15 - Payment of Tax via Demand & Seizure Order

                    // Table 15 starts at row 136 and is filled from dgPTVI15 only.
                    i = IsSAAR == false ? 128 : 136;

                    // An offset of 84 places its seven values in columns 91 to 97.
                    iEnd = 84;

                    if (lstData.lst15 != null)
                    {
                        for (int iCnt = 0; iCnt < dgPTVI15.Items.Count; iCnt++)
                        {
                            DGVGSTR9 obj = (DGVGSTR9)dgPTVI15.Items[iCnt];

                            xlWorksheet.Cells[i + iCnt, iEnd + 7] = Convert.ToString(obj.CGST);
                            xlWorksheet.Cells[i + iCnt, iEnd + 8] = Convert.ToString(obj.SGST);
                            xlWorksheet.Cells[i + iCnt, iEnd + 9] = Convert.ToString(obj.IGST);
                            xlWorksheet.Cells[i + iCnt, iEnd + 10] = Convert.ToString(obj.Cess);
                            xlWorksheet.Cells[i + iCnt, iEnd + 11] = Convert.ToString(obj.Interest);
                            xlWorksheet.Cells[i + iCnt, iEnd + 12] = Convert.ToString(obj.Penalty);
                            xlWorksheet.Cells[i + iCnt, iEnd + 13] = Convert.ToString(obj.latefeeOthers);
                        }
                    }

                    #endregion

                    #region 16 - Supplies received from unregistered person

                    // Table 16 starts at row 147 and covers 3 rows.
                    i = IsSAAR == false ? 138 : 147;

                    iEnd = 0;

                    if (lstData.lst16 != null)
                    {
                        for (int iMonth = 4; iMonth < 16; iMonth++)
                        {
                            string sMonth = objBLGen.GetMonthFromApr(iMonth);
                            List<GSTR9DGV> lstTmp = lstData.lst16.Where(x => x.sMonth == sMonth).ToList();

                            if (lstTmp.Count > 0)
                            {
                                // Only TaxableValue is written for each month, in column 7+5k. The
                                // year block from dgPTVI16 then fills all five columns, 67 to 71.
                                for (int iCnt = 0; iCnt < 3; iCnt++)
                                {
                                    xlWorksheet.Cells[i + iCnt, iEnd + 7] = lstTmp[0].lstG9[iCnt].TaxableValue;
                                }
                            }

                            // Still five columns per month, so the year block starts at column 67,
                            // as in table 4.
                            iEnd = iEnd + 5;
                        }

                        for (int iCnt = 0; iCnt < dgPTVI16.Items.Count; iCnt++)
                        {
                            DGVGSTR9 obj = (DGVGSTR9)dgPTVI16.Items[iCnt];

                            xlWorksheet.Cells[i + iCnt, iEnd + 7] = Convert.ToString(obj.TaxableValue);
                            xlWorksheet.Cells[i + iCnt, iEnd + 8] = Convert.ToString(obj.CGST);
                            xlWorksheet.Cells[i + iCnt, iEnd + 9] = Convert.ToString(obj.SGST);
                            xlWorksheet.Cells[i + iCnt, iEnd + 10] = Convert.ToString(obj.IGST);
                            xlWorksheet.Cells[i + iCnt, iEnd + 11] = Convert.ToString(obj.Cess);
                        }
                    }
                    #endregion

                    #region 17, 18 - 

                    // With IsSAAR true, table 17's data starts at row 154, and row 156, its third
                    // data row, is where extra rows are inserted.
                    if (IsSAAR == false)
                    {
                        iEndTbl6 = 144;
                        iEndTbl7 = 146;
                    }
                    else
                    {
                        iEndTbl6 = 154;
                        iEndTbl7 = 156;
                    }

                    // The rows needed for table 17 are the most HSN codes in any single month.
                    // The dgPTVI17 grid row count is counted as well.
                    int iCntR = 0;
                    // The null check sits in the loop condition, so a missing list leaves iCntR at
                    // 0 without querying any month.
                    for (int iMonth = 4; lstData.lstHSNOutward != null && iMonth < 16; iMonth++)
                    {
                        string sMonth = objBLGen.GetMonthFromApr(iMonth);
                        List<GSTR9DGV> lstTmpHSN = lstData.lstHSNOutward.Where(x => x.sMonth == sMonth).ToList();

                        if (lstTmpHSN.Count > 0)
                        {
                            // Keeps the largest per-month code count. For example, months with 2,
                            // 6 and 4 codes give 6.
                            iCntR = iCntR < lstTmpHSN[0].lstG9.Count ? lstTmpHSN[0].lstG9.Count : iCntR;
                        }
                    }

                    if (iCntR < dgPTVI17.Items.Count)
                        iCntR = dgPTVI17.Items.Count;

                    // The insertion point is A156 while no rows have been inserted yet.
                    xlRange = (Microsoft.Office.Interop.Excel.Range)xlWorksheet.get_Range("A" + iEndTbl7, Type.Missing);

                    // Rows 154 to 156 hold up to three codes without any change. Each further code
                    // needs one more row, inserted at xlRange with the cells below shifted down,
                    // which moves everything under table 17. For example, iCntR = 5 gives two
                    // inserts.
                    if (iCntR > 3)
                    {
                        for (int d = 0; d < iCntR - 3; d++)
                        {
                            xlRange.EntireRow.Insert(XlInsertShiftDirection.xlShiftDown, Type.Missing);
                            // After the last pass this equals iEndTbl6 + iCntR - 1, the table's
                            // last data row. For iCntR = 5 it is 154 + 1 + 3 = 158; with three or
                            // fewer codes it stays 156.
                            iEndTbl7 = iEndTbl6 + d + 3;
                        }
                    }

                    // Table 17 writes into columns starting from 2 rather than 7, so the offset is
                    // reset before the month blocks.
                    iEnd = 0;
                    if (lstData.lstHSNOutward != null)
                    {
                        for (int iMonth = 4; iMonth < 16; iMonth++)
                        {
                            string sMonth = objBLGen.GetMonthFromApr(iMonth);
                            List<GSTR9DGV> lstTmpHSN = lstData.lstHSNOutward.Where(x => x.sMonth == sMonth).ToList();

                            if (lstTmpHSN.Count > 0)
                            {
                                for (int iCnt = 0; iCnt < lstTmpHSN[0].lstG9.Count; iCnt++)
                                {
                                    // The leading apostrophe makes Excel keep the HSN code as
                                    // text, for example keeping leading zeros. Month k uses
                                    // columns 2+9k to 10+9k, and each month writes as many rows as
                                    // it has codes.
                                    xlWorksheet.Cells[iEndTbl6 + iCnt, iEnd + 2] = "'" + lstTmpHSN[0].lstG9[iCnt].HSNCode;
                                    xlWorksheet.Cells[iEndTbl6 + iCnt, iEnd + 3] = lstTmpHSN[0].lstG9[iCnt].UQC;
                                    xlWorksheet.Cells[iEndTbl6 + iCnt, iEnd + 4] = lstTmpHSN[0].lstG9[iCnt].TotalQuantity;
                                    xlWorksheet.Cells[iEndTbl6 + iCnt, iEnd + 5] = lstTmpHSN[0].lstG9[iCnt].TaxableValue;
                                    xlWorksheet.Cells[iEndTbl6 + iCnt, iEnd + 6] = lstTmpHSN[0].lstG9[iCnt].RateofTax;
                                    xlWorksheet.Cells[iEndTbl6 + iCnt, iEnd + 7] = lstTmpHSN[0].lstG9[iCnt].CGST;
                                    xlWorksheet.Cells[iEndTbl6 + iCnt, iEnd + 8] = lstTmpHSN[0].lstG9[iCnt].SGST;
                                    xlWorksheet.Cells[iEndTbl6 + iCnt, iEnd + 9] = lstTmpHSN[0].lstG9[iCnt].IGST;
                                    xlWorksheet.Cells[iEndTbl6 + iCnt, iEnd + 10] = lstTmpHSN[0].lstG9[iCnt].Cess;
                                }
                            }

                            // Nine columns per month, so after the loop iEnd is 108, and the grid
                            // totals go into columns 110 to 118.
                            iEnd = iEnd + 9;
                        }

                        // Written from row iEndTbl6 like the months. dgPTVI17's row count was
                        // already included in iCntR, so its rows fit in the space made above.
                        for (int iCnt = 0; iCnt < dgPTVI17.Items.Count; iCnt++)
                        {
                            DGVGSTR9 obj = (DGVGSTR9)dgPTVI17.Items[iCnt];
                            xlWorksheet.Cells[iEndTbl6 + iCnt, iEnd + 2] = "'" + Convert.ToString(obj.HSNCode);
                            xlWorksheet.Cells[iEndTbl6 + iCnt, iEnd + 3] = Convert.ToString(obj.UQC);
                            xlWorksheet.Cells[iEndTbl6 + iCnt, iEnd + 4] = Convert.ToString(obj.TotalQuantity);
                            xlWorksheet.Cells[iEndTbl6 + iCnt, iEnd + 5] = Convert.ToString(obj.TaxableValue);
                            xlWorksheet.Cells[iEndTbl6 + iCnt, iEnd + 6] = Convert.ToString(obj.RateofTax);
                            xlWorksheet.Cells[iEndTbl6 + iCnt, iEnd + 7] = Convert.ToString(obj.CGST);
                            xlWorksheet.Cells[iEndTbl6 + iCnt, iEnd + 8] = Convert.ToString(obj.SGST);
                            xlWorksheet.Cells[iEndTbl6 + iCnt, iEnd + 9] = Convert.ToString(obj.IGST);
                            xlWorksheet.Cells[iEndTbl6 + iCnt, iEnd + 10] = Convert.ToString(obj.Cess);
                        }
                    }
                    #endregion

                    #region 18 - 

                    // Table 18 starts five rows below table 17's last data row: 158 gives 163.
                    // iEndTbl7 becomes that start + 2, the third data row.
                    iEndTbl6 = iEndTbl7 + 5;
                    iEndTbl7 = iEndTbl6 + 2;
                    // The insertion point is again the table's third data row, fixed before the
                    // code count is known.
                    xlRange = (Microsoft.Office.Interop.Excel.Range)xlWorksheet.get_Range("A" + (iEndTbl6 + 2), Type.Missing);

                    iCntR = 0;
                    // Same count as for table 17, using the inward HSN list.
                    for (int iMonth = 4; lstData.lstHSNInward != null && iMonth < 16; iMonth++)
                    {
                        string sMonth = objBLGen.GetMonthFromApr(iMonth);
                        List<GSTR9DGV> lstTmpHSN = lstData.lstHSNInward.Where(x => x.sMonth == sMonth).ToList();

                        if (lstTmpHSN.Count > 0)
                        {
                            iCntR = iCntR < lstTmpHSN[0].lstG9.Count ? lstTmpHSN[0].lstG9.Count : iCntR;
                        }
                    }

                    // As for table 17, the grid row count also widens table 18, so yearly totals
                    // with more codes than any month still fit.
                    if (iCntR < dgPTVI18.Items.Count)
                        iCntR = dgPTVI18.Items.Count;

                    // Same rule as table 17: only codes beyond three cause inserted rows.
                    if (iCntR > 3)
                    {
                        for (int d = 0; d < iCntR - 3; d++)
                        {
                            xlRange.EntireRow.Insert(XlInsertShiftDirection.xlShiftDown, Type.Missing);
                            // Ends on table 18's last data row, using the same formula as table
                            // 17, so table 19 can be placed from it.
                            iEndTbl7 = iEndTbl6 + d + 3;
                        }
                    }

                    // Table 18 uses the nine-column month blocks from column 2, as table 17 does.
                    iEnd = 0;
                    if (lstData.lstHSNInward != null)
                    {
                        for (int iMonth = 4; iMonth < 16; iMonth++)
                        {
                            string sMonth = objBLGen.GetMonthFromApr(iMonth);
                            List<GSTR9DGV> lstTmpHSN = lstData.lstHSNInward.Where(x => x.sMonth == sMonth).ToList();

                            if (lstTmpHSN.Count > 0)
                            {
                                for (int iCnt = 0; iCnt < lstTmpHSN[0].lstG9.Count; iCnt++)
                                {
                                    xlWorksheet.Cells[iEndTbl6 + iCnt, iEnd + 2] = "'" + lstTmpHSN[0].lstG9[iCnt].HSNCode;
                                    xlWorksheet.Cells[iEndTbl6 + iCnt, iEnd + 3] = lstTmpHSN[0].lstG9[iCnt].UQC;
                                    xlWorksheet.Cells[iEndTbl6 + iCnt, iEnd + 4] = lstTmpHSN[0].lstG9[iCnt].TotalQuantity;
                                    xlWorksheet.Cells[iEndTbl6 + iCnt, iEnd + 5] = lstTmpHSN[0].lstG9[iCnt].TaxableValue;
                                    xlWorksheet.Cells[iEndTbl6 + iCnt, iEnd + 6] = lstTmpHSN[0].lstG9[iCnt].RateofTax;
                                    xlWorksheet.Cells[iEndTbl6 + iCnt, iEnd + 7] = lstTmpHSN[0].lstG9[iCnt].CGST;
                                    xlWorksheet.Cells[iEndTbl6 + iCnt, iEnd + 8] = lstTmpHSN[0].lstG9[iCnt].SGST;
                                    xlWorksheet.Cells[iEndTbl6 + iCnt, iEnd + 9] = lstTmpHSN[0].lstG9[iCnt].IGST;
                                    xlWorksheet.Cells[iEndTbl6 + iCnt, iEnd + 10] = lstTmpHSN[0].lstG9[iCnt].Cess;
                                }
                            }

                            iEnd = iEnd + 9;
                        }

                        // The year totals from dgPTVI18 go into columns 110 to 118, below the same
                        // start row as the months.
                        for (int iCnt = 0; iCnt < dgPTVI18.Items.Count; iCnt++)
                        {
                            DGVGSTR9 obj = (DGVGSTR9)dgPTVI18.Items[iCnt];

                            xlWorksheet.Cells[iEndTbl6 + iCnt, iEnd + 2] = "'" + Convert.ToString(obj.HSNCode);
                            xlWorksheet.Cells[iEndTbl6 + iCnt, iEnd + 3] = Convert.ToString(obj.UQC);
                            xlWorksheet.Cells[iEndTbl6 + iCnt, iEnd + 4] = Convert.ToString(obj.TotalQuantity);
                            xlWorksheet.Cells[iEndTbl6 + iCnt, iEnd + 5] = Convert.ToString(obj.TaxableValue);
                            xlWorksheet.Cells[iEndTbl6 + iCnt, iEnd + 6] = Convert.ToString(obj.RateofTax);
                            xlWorksheet.Cells[iEndTbl6 + iCnt, iEnd + 7] = Convert.ToString(obj.CGST);
                            xlWorksheet.Cells[iEndTbl6 + iCnt, iEnd + 8] = Convert.ToString(obj.SGST);
                            xlWorksheet.Cells[iEndTbl6 + iCnt, iEnd + 9] = Convert.ToString(obj.IGST);
                            xlWorksheet.Cells[iEndTbl6 + iCnt, iEnd + 10] = Convert.ToString(obj.Cess);
                        }
                    }

                    #endregion

                    #region 19 - Tax Paid as declared in returns filed during the Financial year

                    // Table 19 starts five rows below table 18's last row. With no inserted rows
                    // the chain is 156, 161, 163, 168.
                    iEndTbl6 = iEndTbl7 + (IsSAAR == false ? 4 : 5);

                    // An offset of 48 puts Payable in column 55 and Paid in column 57.
                    iEnd = 48;

                    if (lstData.lst19 != null)
                    {
                        for (int iCntT = 0; iCntT < dgPTVI19.Items.Count; iCntT++)
                        {
                            DGVGSTR9 obj = (DGVGSTR9)dgPTVI19.Items[iCntT];

                            xlWorksheet.Cells[iEndTbl6 + iCntT, iEnd + 7] = Convert.ToString(obj.Payable);
                            xlWorksheet.Cells[iEndTbl6 + iCntT, iEnd + 9] = Convert.ToString(obj.Paid);
                        }
                    }

                    #endregion

                    #endregion

                    // Missing.Value leaves every optional SaveAs argument at Excel's default.
                    object misValue = System.Reflection.Missing.Value;
                    // Saves the filled workbook to sFileName in shared access mode. The workbook
                    // stays open under the new name until the Close below.
                    xlWorkbook.SaveAs((String)filename, misValue, misValue, misValue, misValue, misValue, XlSaveAsAccessMode.xlShared, misValue, misValue, misValue, misValue, misValue);

                    // false closes without saving again, since the data is already written by
                    // SaveAs.
                    xlWorkbook.Close(false, misValue, misValue);

                    // Interactive is restored before the finally block quits Excel.
                    xlApp.Interactive = true;

                }
                catch (Exception ex)
                {
                    // Any failure, including COM errors and the index errors noted above, is shown
                    // to the user and turns the result to false. The finally block still runs.
                    FMessageBox.Show(ex.Message, "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                    IsSuccess = false;
                }
                finally
                {
                    // xlApp is null only when creating Excel failed, and then there is nothing to
                    // quit.
                    if (xlApp != null)
                    {
                        try
                        {
                            // Alerts are turned off so that Quit cannot stop on a prompt, for
                            // instance for a workbook left open after a failure. A COMException
                            // from Quit is swallowed so the releases below still run.
                            xlApp.DisplayAlerts = false;
                            xlApp.Quit();
                        }
                        catch (COMException)
                        {
                        }
                    }

                    // Released from the most nested object (range) up to the application, using
                    // the class's ReleaseComObject.
                    ReleaseComObject(xlRange);
                    ReleaseComObject(xlWorksheet);
                    ReleaseComObject(xlWorkbook);
                    ReleaseComObject(xlWorkbooks);
                    ReleaseComObject(xlApp);

                    // Clearing the locals drops the last managed references, so the collections
                    // below can reclaim the wrappers.
                    xlApp = null;
                    xlWorkbooks = null;
                    xlWorkbook = null;
                    xlWorksheet = null;
                    xlRange = null;

                    // Collect, wait for finalizers, then collect again. This also reclaims
                    // wrappers that only became unreachable after their finalizers ran, so Excel
                    // is not kept alive by them.
                    GC.Collect();
                    GC.WaitForPendingFinalizers();
                    GC.Collect();
                }
            }

            // The confirmation and the opening of the file happen only when IsSuccess is still
            // true.
            if (IsSuccess)
            {
                FMessageBox.Show("Exported successfully.", "Almeno8GST", MessageBoxButton.OK, MessageBoxImage.Information);

                // Opening is attempted only when the saved file exists at sFileName.
                if (File.Exists(sFileName))
                {
                    try
                    {
                        // Starting a process with the file path opens it in the program associated
                        // with its type. A COMException here is ignored and does not change the
                        // returned result.
                        System.Diagnostics.Process.Start(sFileName);
                    }
                    catch (System.Runtime.InteropServices.COMException)
                    {
                    }
                }
            }
            // true also covers the case where the saved file could not be opened afterwards.
            return IsSuccess;

            #endregion
        }
    }
}
