using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using ClosedXML.Excel;
using Focus.Common.DataStructs;

namespace DradeVel.BL
{
    public partial class BLPreferences
    {
        /// <summary>
        /// The PIN codes and their states (the state master's data the PIN look-ups read,
        /// cGST_Pincodes) from the workbook the program ships beside it, All_India_pincodes.xlsx.
        /// </summary>
        public void Savedata_Fromexcel(int iCompId)
        {
            SaveSeedFromExcel(iCompId, "All_India_pincodes.xlsx", "cGST_Pincodes", "iPincode int, sStatename varchar(100)", new[] { "pin", "state" },
                arrCells => { int iPin; return int.TryParse(arrCells[0], out iPin) && arrCells[0].Length == 6 && arrCells[1] != "" ? new object[] { iPin, arrCells[1] } : null; });
        }

        /// <summary>
        /// The HSN/SAC codes the products' HSN check looks up (cGST_HSNSAC) from the workbook
        /// HSN_SAC List Complete.xlsx; iType 2 for a service (SAC, a code starting 99, as the check
        /// tells services), 1 for goods.
        /// </summary>
        public void Savedata_FromHSNSACExcel(int iCompId)
        {
            SaveSeedFromExcel(iCompId, "HSN_SAC List Complete.xlsx", "cGST_HSNSAC", "iType int, sHSNSAC varchar(20)", new[] { "code" },
                arrCells => arrCells[0] != "" && arrCells[0].All(char.IsDigit) ? new object[] { arrCells[0].StartsWith("99") ? 2 : 1, arrCells[0] } : null);
        }

        /// <summary>
        /// The port codes (the export/import ports) from the workbook Port Codes.xlsx, into
        /// cGST_PortCodes (no source names the table), which BL_General.IsPortCodeExists reads.
        /// </summary>
        public void Savedata_FromPortcodeExcel(int iCompId)
        {
            SaveSeedFromExcel(iCompId, "Port Codes.xlsx", "cGST_PortCodes", "sPortCode varchar(20), sPortName varchar(200)", new[] { "code", "name" },
                arrCells => arrCells[0] != "" ? new object[] { arrCells[0], arrCells[1] } : null);
        }

        /// <summary>
        /// Loads a seed table once: when the table (created when missing) holds no rows, the rows
        /// of the workbook in the program's folder whose sheets have a heading (first row) holding
        /// each of arrHeadings (the first such column, any case), as fnRow turns their texts into
        /// the table's values (null skips a row); inserted with parameters, 500 rows a statement.
        /// A missing workbook or a failure is logged.
        /// </summary>
        private void SaveSeedFromExcel(int iCompId, string sFileName, string sTable, string sColumnDefs, string[] arrHeadings, Func<string[], object[]> fnRow)
        {
            try
            {
                string sError = string.Empty;
                string sFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, sFileName);
                if (!File.Exists(sFile))
                {
                    FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] Savedata : " + sFile + " not found.");
                    return;
                }
                DataSet ds = objBLReg.GetData("if object_id('" + sTable + "') is null create table " + sTable + "(" + sColumnDefs + ") select count(*) from " + sTable, ref sError, iCompId);
                if (ds == null || Convert.ToInt32(ds.Tables[0].Rows[0][0]) > 0)
                {
                    return;
                }
                List<object[]> lstRows = new List<object[]>();
                using (XLWorkbook wb = new XLWorkbook(sFile))
                {
                    foreach (IXLWorksheet ws in wb.Worksheets)
                    {
                        IXLRange rng = ws.RangeUsed();
                        if (rng == null)
                        {
                            continue;
                        }
                        List<string> lstHead = rng.FirstRow().Cells().Select(c => c.GetString().Trim().ToLower()).ToList();
                        int[] arrCols = arrHeadings.Select(h => lstHead.FindIndex(x => x.Contains(h)) + 1).ToArray();
                        if (arrCols.Any(c => c == 0))
                        {
                            continue;
                        }
                        foreach (IXLRangeRow row in rng.RowsUsed().Skip(1))
                        {
                            object[] arrValues = fnRow(arrCols.Select(c => row.Cell(c).GetString().Trim()).ToArray());
                            if (arrValues != null)
                            {
                                lstRows.Add(arrValues);
                            }
                        }
                    }
                }
                string[] arrColumns = sColumnDefs.Split(',').Select(x => x.Trim().Split(' ')[0]).ToArray();
                for (int i = 0; i < lstRows.Count; i += 500)
                {
                    StringBuilder sbSql = new StringBuilder("insert into " + sTable + "(" + string.Join(",", arrColumns) + ") values ");
                    List<object> lstParams = new List<object>();
                    foreach (object[] arrValues in lstRows.Skip(i).Take(500))
                    {
                        int iRow = lstParams.Count / (2 * arrValues.Length);
                        sbSql.Append((iRow > 0 ? "," : "") + "(" + string.Join(",", arrValues.Select((v, j) => "@p" + iRow + "_" + j)) + ")");
                        for (int j = 0; j < arrValues.Length; j++)
                        {
                            lstParams.Add("@p" + iRow + "_" + j);
                            lstParams.Add(arrValues[j]);
                        }
                    }
                    if (objBLReg.GetData(sbSql.ToString() + " select @@ROWCOUNT", ref sError, iCompId, lstParams.ToArray()) == null)
                    {
                        FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] Savedata : " + sTable + " - " + sError);
                        return;
                    }
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] Savedata : " + sFileName + " - " + ex.Message);
            }
        }
    }
}
