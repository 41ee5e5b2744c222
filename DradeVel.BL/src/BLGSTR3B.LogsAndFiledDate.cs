/*
 * Writes GSTR3B log files into a DradeVelLog folder under the application base directory and opens
 * them with the shell. It also checks whether any voucher type mapped to the B2B, IMP, CN-Purchase
 * or DN-Purchase sections has headers with a filled FiledDate in a given period. The log writer
 * deletes any earlier file with the same name, so each call leaves a single entry. The check
 * returns an empty string when such rows exist, a fixed message when none do, and the exception
 * message if anything throws.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using DradeVel.DataStructs;
using TelsaRix.Schema;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Focus.Transactions.DataStructs;

namespace DradeVel.BL
{
    public partial class BLGSTR3B
    {
        BussinessEntities objBE = new BussinessEntities();
        BL_DateTime objBLDt = new BL_DateTime();
        BL_Registry objBLReg = new BL_Registry();
        BL_General objBLGen = new BL_General();
        BLPreferences objBLPref = new BLPreferences();
        /// <summary>
        /// Get_GSTR3BBasedonFiledDate has a parameter with this same name, so its query uses the
        /// caller's year and not this field.
        /// </summary>
        int iYearId = GetiYearID.iYearID;


        #region For Logs
        public void GSTR3BUploadLog(string content, string sFileName)
        {
            string logDir;
            logDir = AppDomain.CurrentDomain.BaseDirectory.ToString() + "DradeVelLog";
            if (!Directory.Exists(logDir))
            {
                Directory.CreateDirectory(logDir);
            }
            // Deleting first means each call rewrites the file from scratch, so the seek to the
            // end below has nothing to skip.
            if (File.Exists(logDir + "\\" + sFileName))
            {
                File.Delete(logDir + "\\" + sFileName);
            }
            string filepath = logDir + "\\" + sFileName;
            FileStream fs = new FileStream(filepath, FileMode.OpenOrCreate, FileAccess.ReadWrite);
            StreamWriter m_streamWriter = new StreamWriter(fs);
            m_streamWriter.BaseStream.Seek(0, SeekOrigin.End);
            // Each line break inside content gets the same date, time and [GSTR3B] prefix, so
            // "a\r\nb" is written as two stamped lines.
            content = content.Replace(Environment.NewLine, Environment.NewLine + DateTime.Now.ToShortDateString() + "-" + DateTime.Now.ToShortTimeString() + " [GSTR3B] ");
            m_streamWriter.WriteLine(DateTime.Now.ToShortDateString() + "-" + DateTime.Now.ToShortTimeString() + " [GSTR3B] " + content);
            m_streamWriter.Flush();
            m_streamWriter.Close();
        }
        public void GSTR3BLogOpen(string sFileName)
        {
            string logDir = AppDomain.CurrentDomain.BaseDirectory.ToString() + "DradeVelLog";
            if (!Directory.Exists(logDir))
            {
                Directory.CreateDirectory(logDir);
            }
            string filepath = logDir + "\\" + sFileName;
            // Only the folder is ensured here; the file itself must already have been written by
            // GSTR3BUploadLog.
            Process.Start(filepath);
        }
        #endregion

        #region Get GSTR3B Based on FiledDate
        public string Get_GSTR3BBasedonFiledDate(int iCompId, int iYearId, string sSEDate)
        {
            try
            {
                bool isData = false;
                string sErr = string.Empty;

                var dTblSectionMapping = GetSectionsDatafor3B(iCompId, ref sErr);

                List<string> lstBtype = new List<string>() { "B2B", "IMP", "CN-Purchase", "DN-Purchase" };
                // Keeps only the mappings whose section name exactly matches one of the four
                // listed names.
                dTblSectionMapping = dTblSectionMapping
                     .Where(y => lstBtype.Any(x => x == y.sSectionName))
                     .ToList();
                if (dTblSectionMapping.Count > 0)
                {
                    for (int i = 0; i < dTblSectionMapping.Count; i++)
                    {
                        int iVouType = dTblSectionMapping[i].iVoucherType;

                        // Only voucher types whose header defines a FiledDate field are queried,
                        // because the others have no such column to count.
                        if (objBLGen.CheckVoucherHdrBodyFlds(iCompId, iVouType, "FiledDate", 1, ref sErr) == true)
                        {
                            StringBuilder sbCond = new StringBuilder();
                            sbCond.AppendFormat("SELECT COUNT(theader.FiledDate) RCount");
                            sbCond.AppendFormat(" FROM tCore_Header_{0}", iYearId);
                            sbCond.AppendFormat(" LEFT JOIN tCore_HeaderData{0}_{1} theader ON theader.iHeaderId = tCore_Header_{1}.iHeaderId", iVouType, iYearId);
                            // sSEDate is inserted verbatim as the first WHERE predicate, so it
                            // must be a complete SQL condition. Header rows with no matching data
                            // row come through the LEFT JOIN as NULL and are excluded along with
                            // empty dates.
                            sbCond.AppendFormat(" WHERE {0} AND tCore_Header_{1}.iVoucherType = {2} AND (ISNULL(theader.FiledDate, '') <> '')", sSEDate, iYearId, iVouType);

                            DataSet dSet = objBLReg.GetData(sbCond.ToString(), ref sErr, iCompId);
                            if (dSet != null)
                            {
                                // A NULL RCount counts as 0. The first voucher type with a
                                // positive count sets isData and ends the loop.
                                if (dSet.Tables.Count > 0 && dSet.Tables[0].Rows.Count > 0
                                    && Convert.ToInt32(dSet.Tables[0].Rows[0]["RCount"] == DBNull.Value ? 0 : dSet.Tables[0].Rows[0]["RCount"]) > 0)
                                {
                                    isData = true;
                                    break;
                                }
                            }
                        }
                    }
                }

                // This is also reached when no section mappings remain after filtering.
                if (isData == false)
                {
                    return "As GSTR2B reconciliation has been not done for the selected period, the ITC shown blank. Remove the tick \'Based on Filed Date\' to view the ITC as per Accounts.";
                }

            }
            catch (Exception ex)
            {
                // Any exception becomes its message text, which the caller receives in the same
                // string slot as the no-data message.
                return ex.Message.ToString();
            }

            return "";
        }
        #endregion
    }
}
