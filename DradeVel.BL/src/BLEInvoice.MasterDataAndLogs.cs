/*
 * Reads e-invoice buyer and shipping fields from one master record, looks up a voucher's book
 * number, and writes plain-text log files. Both field readers follow the same path. They keep the
 * mapping rows of one group (1 for buyer, 8 for shipping) and turn each into a SELECT column
 * aliased to a cleaned e-invoice name. They run the query through _BLReg.GetData, convert the rows
 * with _BLGen.ConvertToList and pass the list through ReturnNullHandledObject. Failures are
 * written to a log file, reported through the ref error string, and the readers return null.
 * EInvoiceLogOpen writes a fresh file under the application's DradeVelLog folder and can then open
 * it, while EInvoiceLog appends to a per-day file under the temp folder.
 */
using System;
using SetLog = TelsaRix.Schema.SetLog;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using Focus.Common.DataStructs;
using Focus.Masters.DataStructs;

#region EInvoice

#region exports

using DradeVel.DataStructs;
using DradeVel.BL;
using System.Diagnostics;
using Newtonsoft.Json;

#endregion

namespace DradeVel.BL
{
    #region Masters Level
    public partial class BLEInvoice
    {
        #region Variable

        /// <summary>
        /// Helper instances shared by the methods below: _BLReg runs SQL for a given company id,
        /// and _BLGen converts a DataTable into a typed list.
        /// </summary>
        private BL_General _BLGen = new BL_General();
        BL_DateTime _BLDate = new BL_DateTime();
        BL_Registry _BLReg = new BL_Registry();
        #endregion

        #region Buyer

        /// <summary>
        /// Builds and runs one SELECT against sMasterTableName for the row whose iMasterId matches
        /// and whose iTreeId is null or 0, using only mapping rows with iBDSIPRE == 1. Returns null
        /// with strError set when GetData yields no DataSet or an exception is thrown.
        /// </summary>
        public List<EInvoiceMasterData> GetEInvoiceBuyerData(Int32 iCompId, String sMasterTableName, int iMasterId, List<EInvoiceMapping> lstEInvoiceMappingData, ref String strError)
        {
            String sError = string.Empty;
            String strQry = string.Empty;
            List<EInvoiceMasterData> lstEInvoiceMasterData = new List<EInvoiceMasterData>();

            try
            {
                StringBuilder sbSelect = new StringBuilder();
                StringBuilder sbColumn = new StringBuilder();
                List<EInvoiceMapping> lstMasterData = lstEInvoiceMappingData;
                List<EInvoiceMapping> lstFieldsData = new List<EInvoiceMapping>();
                int iYearId = GetiYearID.iYearID;
                lstFieldsData = (from x in lstMasterData where x.iBDSIPRE == 1 select x).ToList();
                foreach (EInvoiceMapping objFields in lstFieldsData)
                {
                    Boolean bIsMasterShow = false;
                    int iMasterColumnNo = 0;
                    String strMasterAlias = string.Empty;
                    // The cleaned name becomes the column alias that ConvertToList sees, so
                    // "Lgl_Nm" or "Lgl Nm" both become "LglNm".
                    String strEInvoiceColumn = objFields.sEInvoiceColumn.Replace(" ", "").Replace("-", "").Replace("/", "").Replace("_", "");
                    String strMasterColumn = string.Empty;

                    // A value is read from the master only when sColumn parses to a positive
                    // integer; null, non-numeric, "0" or negative values fall to the empty-string
                    // placeholder below.
                    if (Int32.TryParse(objFields.sColumn, out iMasterColumnNo) && iMasterColumnNo > 0)
                    {
                        bIsMasterShow = true;
                    }

                    strMasterAlias = "masterinfo";
                    if (bIsMasterShow)
                    {
                        strMasterColumn = objFields.sMasterColumn;
                    }

                    // The tag and id columns are added only when a mapping cleans to "Gstin", e.g.
                    // iMasterId 42 appends "1 iMasterTagType,42 MasterId,".
                    if (strEInvoiceColumn == "Gstin")
                    {
                        sbColumn.AppendFormat("{0} iMasterTagType,{1} MasterId,", 1, iMasterId);
                    }

                    if (bIsMasterShow && !string.IsNullOrWhiteSpace(strMasterColumn))
                    {
                        // For sMasterColumn "sGstNo" and alias "Gstin" this appends
                        // "masterinfo.sGstNo Gstin,".
                        sbColumn.AppendFormat("{0}.{1} {2},", strMasterAlias, strMasterColumn, strEInvoiceColumn);

                        // Set Display Name
                        if (objFields.iMasterDataType == (int)FieldDataType.ComboBox)
                        {
                            // A combo-box field also selects the master column with "Name"
                            // appended, e.g. "masterinfo.iStateName StateDisplayName,".
                            sbColumn.AppendFormat("{0}.{1}{3} {2}DisplayName,", strMasterAlias, strMasterColumn, strEInvoiceColumn, "Name");
                        }
                    }
                    else
                    {
                        // An unmapped field still yields a column, an empty string under its
                        // alias, so the result keeps one column per mapping row.
                        sbColumn.AppendFormat("'' {0},", strEInvoiceColumn);

                        // Set Display Name
                        if (objFields.iMasterDataType == (int)FieldDataType.ComboBox)
                        {
                            sbColumn.AppendFormat("'' {0}DisplayName,", strEInvoiceColumn);
                        }
                    }
                }

                sbSelect.AppendFormat("SELECT DISTINCT ");
                String strCln = sbColumn.ToString();
                // Every appended fragment ends in a comma, so only the final one is trimmed before
                // the FROM clause.
                if (strCln.EndsWith(",")) { strCln = strCln.Substring(0, strCln.Length - 1); }
                sbSelect.AppendFormat("{0}", strCln);
                sbSelect.AppendFormat(" FROM {0} masterinfo", sMasterTableName);
                sbSelect.AppendFormat(" WHERE (masterinfo.iMasterId = {0}) AND ISNULL(masterinfo.iTreeId, 0) = 0", iMasterId);

                strQry = sbSelect.ToString();
                DataSet dsT = _BLReg.GetData(strQry, ref sError, iCompId);

                // Only a null DataSet counts as a query failure; a DataSet without tables leaves
                // the list empty and it is returned as is.
                if (dsT != null)
                {
                    if (dsT.Tables.Count > 0)
                    {
                        DataTable dT = dsT.Tables[0];
                        if (dT != null)
                        {
                            lstEInvoiceMasterData = _BLGen.ConvertToList<EInvoiceMasterData>(dT);
                            sError = string.Empty;
                            // The list is replaced only when ReturnNullHandledObject returns
                            // something; otherwise the converted list is kept.
                            var handled = ReturnNullHandledObject(lstEInvoiceMasterData, ref sError);
                            if (handled != null) { lstEInvoiceMasterData = (List<EInvoiceMasterData>)handled; }
                        }
                    }
                }
                else
                {
                    // sError here holds whatever GetData reported, and it is passed back to the
                    // caller through strError.
                    FConvert.LogFile("Almeno8GSTBL.log", DateTime.Now.ToString() + " [BLEInvoice] GetEInvoiceBuyerData : Query Error : " + sError);
                    strError = sError;
                    return null;
                }

                return lstEInvoiceMasterData;

            }
            catch (Exception ex)
            {
                FConvert.LogFile("Almeno8GSTBL.log", DateTime.Now.ToString() + " [BLEInvoice] GetEInvoiceBuyerData : " + ex.Message);
                strError = ex.Message;
                return null;
            }
        }

        /// <summary>
        /// Same flow as GetEInvoiceBuyerData but for mapping group 8. It has no iTreeId filter, and
        /// it can blank the party identity fields when bBuyerGstin is true.
        /// </summary>
        public List<EInvoiceMasterData> GetEInvoiceBuyerShippingData(Int32 iCompId, Boolean bBuyerGstin, String sMasterTableName, int iMasterId, List<EInvoiceMapping> lstEInvoiceMappingData, ref String strError)
        {
            String sError = string.Empty;
            String strQry = string.Empty;
            List<EInvoiceMasterData> lstEInvoiceMasterData = new List<EInvoiceMasterData>();

            try
            {
                StringBuilder sbSelect = new StringBuilder();
                StringBuilder sbColumn = new StringBuilder();
                List<EInvoiceMapping> lstMasterData = lstEInvoiceMappingData;
                List<EInvoiceMapping> lstFieldsData = new List<EInvoiceMapping>();
                int iYearId = GetiYearID.iYearID;
                lstFieldsData = (from x in lstMasterData where x.iBDSIPRE == 8 select x).ToList();
                foreach (EInvoiceMapping objFields in lstFieldsData)
                {
                    Boolean bIsMasterShow = false;
                    int iMasterColumnNo = 0;
                    String strMasterAlias = string.Empty;
                    String strEInvoiceColumn = objFields.sEInvoiceColumn.Replace(" ", "").Replace("-", "").Replace("/", "").Replace("_", "");
                    String strMasterColumn = string.Empty;

                    if (Int32.TryParse(objFields.sColumn, out iMasterColumnNo) && iMasterColumnNo > 0)
                    {
                        bIsMasterShow = true;
                    }

                    strMasterAlias = "masterinfo";
                    if (bIsMasterShow)
                    {
                        // Position "1" is read from the master in the buyer query but is forced to
                        // the empty placeholder here. Only the exact text "1" matches, so "01"
                        // still parses to 1 and stays mapped to the master.
                        if (objFields.sColumn == "1")
                        {
                            bIsMasterShow = false;
                        }
                        strMasterColumn = objFields.sMasterColumn;
                    }

                    if (strEInvoiceColumn == "Gstin")
                    {
                        // The tag column carries 8 instead of 1, which tells the shipping rows
                        // apart from buyer rows in a combined list.
                        sbColumn.AppendFormat("{0} iMasterTagType,{1} MasterId,", 8, iMasterId);
                    }

                    // With bBuyerGstin set, Gstin, LglNm and TrdNm are returned empty whatever the
                    // mapping says, and no DisplayName column is added for them even for combo-box
                    // fields.
                    if (bBuyerGstin && (strEInvoiceColumn == "Gstin" || strEInvoiceColumn == "LglNm" || strEInvoiceColumn == "TrdNm"))
                    {
                        sbColumn.AppendFormat("'' {0},", strEInvoiceColumn);
                    }
                    else if (bIsMasterShow && !string.IsNullOrWhiteSpace(strMasterColumn))
                    {
                        sbColumn.AppendFormat("{0}.{1} {2},", strMasterAlias, strMasterColumn, strEInvoiceColumn);

                        // Set Display Name
                        if (objFields.iMasterDataType == (int)FieldDataType.ComboBox)
                        {
                            sbColumn.AppendFormat("{0}.{1}{3} {2}DisplayName,", strMasterAlias, strMasterColumn, strEInvoiceColumn, "Name");
                        }
                    }
                    else
                    {
                        sbColumn.AppendFormat("'' {0},", strEInvoiceColumn);

                        // Set Display Name
                        if (objFields.iMasterDataType == (int)FieldDataType.ComboBox)
                        {
                            sbColumn.AppendFormat("'' {0}DisplayName,", strEInvoiceColumn);
                        }
                    }
                }

                sbSelect.AppendFormat("SELECT DISTINCT ");
                String strCln = sbColumn.ToString();
                if (strCln.EndsWith(",")) { strCln = strCln.Substring(0, strCln.Length - 1); }
                sbSelect.AppendFormat("{0}", strCln);
                sbSelect.AppendFormat(" FROM {0} masterinfo", sMasterTableName);
                sbSelect.AppendFormat(" WHERE (masterinfo.iMasterId = {0})", iMasterId);

                strQry = sbSelect.ToString();
                DataSet dsT = _BLReg.GetData(strQry, ref sError, iCompId);

                if (dsT != null)
                {
                    if (dsT.Tables.Count > 0)
                    {
                        DataTable dT = dsT.Tables[0];
                        if (dT != null)
                        {
                            lstEInvoiceMasterData = _BLGen.ConvertToList<EInvoiceMasterData>(dT);
                            sError = string.Empty;
                            var handled = ReturnNullHandledObject(lstEInvoiceMasterData, ref sError);
                            if (handled != null) { lstEInvoiceMasterData = (List<EInvoiceMasterData>)handled; }
                        }
                    }
                }
                else
                {
                    FConvert.LogFile("Almeno8GSTBL.log", DateTime.Now.ToString() + " [BLEInvoice] GetEInvoiceBuyerShippingData : Query Error : " + sError);
                    strError = sError;
                    return null;
                }

                return lstEInvoiceMasterData;

            }
            catch (Exception ex)
            {
                FConvert.LogFile("Almeno8GSTBL.log", DateTime.Now.ToString() + " [BLEInvoice] GetEInvoiceBuyerShippingData : " + ex.Message);
                strError = ex.Message;
                return null;
            }
        }

        #endregion

        #region Voucher

        /// <summary>
        /// Returns the book number of the first data row found for the voucher type and number. It
        /// returns 0 when nothing is found, when GetData returns null, or on an exception, which
        /// also sets strErr.
        /// </summary>
        public int GetEInvBookId(int iCompanyId, Int32 iVoucherType, String sVoucherNo, ref String strErr)
        {
            int iBookNo = 0;

            try
            {

                string strError = string.Empty;
                int iYearId = FConvert.GetYearId(iCompanyId);

                // Single quotes in the voucher number are doubled before it is placed in the SQL
                // literal, so "A'1" is sent as 'A''1'; a null number becomes ''.
                string strQry = "select TOP 1 d.iBookNo from tCore_Header_0 h JOIN tCore_Data_0 d ON d.iHeaderId = h.iHeaderId " +
                    "where h.iVoucherType = " + iVoucherType.ToString() + " and sVoucherNo = '" + (sVoucherNo ?? string.Empty).Replace("'", "''") + "'";
                DataSet dsTemp = _BLReg.GetData(strQry, ref strError, iCompanyId);
                if (dsTemp != null)
                {
                    // Tables[0] is read without checking the table count; an exception from that
                    // read lands in the catch and the method returns 0.
                    if (dsTemp.Tables[0].Rows.Count > 0)
                    {
                        iBookNo = Convert.ToInt32(dsTemp.Tables[0].Rows[0]["iBookNo"]);
                    }
                }

            }
            catch (Exception ex)
            {
                FConvert.LogFile("Almeno8GSTBL.log", DateTime.Now.ToString() + " [BLEInvoice] GetEInvBookId : " + ex.Message);
                strErr = ex.Message;
            }
            return iBookNo;
        }

        #endregion
      
        #region e-Invoice Logs
        /// <summary>
        /// Writes the message to sFileName under DradeVelLog and, when bOPen is true, opens that
        /// file. Any exception is logged through SetLog rather than thrown.
        /// </summary>
        public void EInvoiceLogOpen(string title, string sMessage, string sFileName, bool bOPen)
        {
            try
            {
                EInvoiceLogDesk(title, sMessage, sFileName);

                if (bOPen)
                {
                    LogOpen(sFileName);
                }
            }
            catch (Exception ex)
            {
                SetLog.Log("DradeVelBL", DateTime.Now.ToString() + "[BLGSTR1] GSTR1UploadLogOpen : " + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Replaces any existing sFileName with a new file holding only this message, so each call
        /// leaves one entry rather than a growing history.
        /// </summary>
        public void EInvoiceLogDesk(string title, string content, string sFileName)
        {
            //To create Folder if not found
            string sFolderPath = AppDomain.CurrentDomain.BaseDirectory.ToString() + "DradeVelLog";
            if (!Directory.Exists(sFolderPath))
            {
                Directory.CreateDirectory(sFolderPath);
            }

            if (File.Exists(sFolderPath + "\\" + sFileName))
            {
                File.Delete(sFolderPath + "\\" + sFileName);
            }

            //To create text file & write data into text file
            string sLogPath = sFolderPath + "\\" + sFileName;
            // OpenOrCreate plus the seek to the end would append, but the file was just deleted,
            // so writing always starts in an empty file.
            FileStream fs = new FileStream(sLogPath, FileMode.OpenOrCreate, FileAccess.ReadWrite);
            StreamWriter m_streamWriter = new StreamWriter(fs);
            m_streamWriter.BaseStream.Seek(0, SeekOrigin.End);
            // Every embedded line break is followed by the timestamp and title, so each line is
            // stamped. With title "X", "A\r\nB" becomes two lines that each begin with the
            // date-time and " [X] ".
            content = content.Replace(Environment.NewLine, Environment.NewLine + DateTime.Now.ToShortDateString() + "-" + DateTime.Now.ToShortTimeString() + " [" + title + "] ");
            m_streamWriter.WriteLine(DateTime.Now.ToShortDateString() + "-" + DateTime.Now.ToShortTimeString() + " [" + title + "] " + content);
            m_streamWriter.Flush();
            m_streamWriter.Close();
        }

        /// <summary>
        /// Ensures the DradeVelLog folder exists, then hands the file path to Process.Start so the
        /// system opens it.
        /// </summary>
        public void LogOpen(string sFileName)
        {
            //To create Folder if not found
            string sFolderPath = AppDomain.CurrentDomain.BaseDirectory.ToString() + "DradeVelLog";
            if (!Directory.Exists(sFolderPath))
            {
                Directory.CreateDirectory(sFolderPath);
            }

            //To Open text file
            string sLogPath = sFolderPath + "\\" + sFileName;
            System.Diagnostics.Process.Start(sLogPath);
        }

        /// <summary>
        /// Appends one line to sFileName inside a per-day folder under the temp directory and
        /// returns the full path written.
        /// </summary>
        public string EInvoiceLog(string title, string content, string sFileName)
        {
            String strPath = string.Empty;

            //To create Folder if not found
            // User Profile->AppData->Local->Temp->eInvoiceLog folder
            strPath = Path.GetTempPath() + @"eInvoiceLog";
            if (!Directory.Exists(strPath))
            {
                Directory.CreateDirectory(strPath);
            }

            // Folder names use day-month-year, so a new folder is created on the first write of
            // each day and later writes that day share it.
            string sFolderPath = DateTime.Now.ToString("dd-MM-yyyy");
            if (!Directory.Exists(strPath + "\\" + sFolderPath))
            {
                Directory.CreateDirectory(strPath + "\\" + sFolderPath);
            }

            //To create text file & write data into text file
            string sLogPath = strPath + "\\" + sFolderPath + "\\" + sFileName;
            // OpenOrCreate with a seek to the end appends to an existing file instead of
            // truncating it.
            FileStream fs = new FileStream(sLogPath, FileMode.OpenOrCreate, FileAccess.ReadWrite);
            StreamWriter m_streamWriter = new StreamWriter(fs);
            m_streamWriter.BaseStream.Seek(0, SeekOrigin.End);
            // Every line carries the fixed tag "[e-Invoice]" after the short date and time.
            m_streamWriter.WriteLine(DateTime.Now.ToShortDateString() + "-" + DateTime.Now.ToShortTimeString() + " [e-Invoice] " + content);
            m_streamWriter.Flush();
            m_streamWriter.Close();

            return sLogPath;
        }
        #endregion
    }
    #endregion
}
#endregion
