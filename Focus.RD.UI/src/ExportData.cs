using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Focus.Common.DataStructs;
using Focus.Conn;
using Focus.RD.DataStructs;

namespace Focus.RD.UI
{
    /// <summary>
    /// A report written to a file: the report the request names is read from the report service
    /// a page at a time (RDMethods.GetReportData until EndOfFile, then EndReport) and its rows
    /// written out (010's day end and EOD summary: the day's outlet sales as a CSV file).
    /// </summary>
    public class ExportData
    {
        private readonly RepRecord m_objRec;

        public ExportData(RepRecord objRec)
        {
            m_objRec = objRec;
        }

        /// <summary>
        /// Writes the report to strFileName: a line of the shown columns' names, then a line per
        /// row, the values comma-separated (quoted where they hold a comma, a quote or a line
        /// break).
        /// </summary>
        public void ExportToCSV(string strFileName)
        {
            ReportColumn[] arrColumns = null;
            List<LineData> lstRows = new List<LineData>();
            m_objRec.CurrentPage = 0;
            m_objRec.IsStartOfReport = true;
            ReportMatrix objMatrix;
            do
            {
                objMatrix = (ReportMatrix)Connection.CallServeRequest(ServiceType.RDService, RDMethods.GetReportData, m_objRec).ReturnData;
                if (objMatrix == null)
                    break;
                if (objMatrix.Error)
                    throw new Exception(objMatrix.Message);
                m_objRec.UniqueId = objMatrix.UniqueId;
                m_objRec.IsStartOfReport = false;
                if (arrColumns == null)
                    arrColumns = objMatrix.Columns;
                if (objMatrix.ColumnData != null)
                    lstRows.AddRange(objMatrix.ColumnData);
            } while (!objMatrix.EndOfFile);
            if (!string.IsNullOrEmpty(m_objRec.UniqueId))
                Connection.CallServeRequest(ServiceType.RDService, RDMethods.EndReport, m_objRec.UniqueId);

            StringBuilder sbFile = new StringBuilder();
            int[] arrShown = arrColumns == null ? null : Enumerable.Range(0, arrColumns.Length).Where(i => !arrColumns[i].Hidden).ToArray();
            if (arrShown != null)
                sbFile.AppendLine(string.Join(",", arrShown.Select(i => CsvValue(arrColumns[i].Name))));
            foreach (LineData objRow in lstRows)
            {
                object[] arrCells = objRow.CellData ?? new object[0];
                IEnumerable<int> lstCells = arrShown ?? Enumerable.Range(0, arrCells.Length);
                sbFile.AppendLine(string.Join(",", lstCells.Select(i => CsvValue(i < arrCells.Length ? Convert.ToString(arrCells[i]) : string.Empty))));
            }
            File.WriteAllText(strFileName, sbFile.ToString());
        }

        private static string CsvValue(string strValue)
        {
            if (strValue == null)
                return string.Empty;
            if (strValue.IndexOfAny(new[] { ',', '"', '\r', '\n' }) < 0)
                return strValue;
            return "\"" + strValue.Replace("\"", "\"\"") + "\"";
        }
    }
}
