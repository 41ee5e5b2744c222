/*
 * Reads and writes filing status on voucher headers in the year-specific tCore_Header table, and
 * logs GST API calls in a year-specific payload table. Status lives in bits 4 to 7 of iGSTFlag:
 * reads extract it by masking with 0xF0 and dividing by 16, and writes store the status times 16.
 * Bulk updates pass the IDNameTag list as XML built by SerializeToXml, and a MERGE reads the Id
 * and Name of each entry back as VType and InvNo. SaveGSTR2AStatus maps tags to status numbers and
 * sends one batch per tag through SaveReturnsFilingStatus. SaveAPIDetails wraps
 * SavePayloadAPIDetails to insert a new log row or update the status of an existing one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DradeVel.DataStructs;
using Focus.Common.DataStructs;
using System.Data;
using System.IO;
using System.Xml.Serialization;
using System.Xml;

namespace DradeVel.BL
{
    public class BLReturnsFiling
    {
        /// <summary>
        /// One BL_Registry instance is reused by every query this object sends.
        /// </summary>
        private BL_Registry objBLreg = new BL_Registry();
        string sError = string.Empty;

        private static string EscapeSql(string sValue)
        {
            return sValue == null ? null : sValue.Replace("'", "''");
        }

        /// <summary>
        /// Returns the status held in bits 4 to 7 of iGSTFlag for one voucher. It returns 0 when no
        /// header matches and -1 when GetData returns null or throws.
        /// </summary>
        public int GetReturnsFilingStatus(int iCompId,int iVType, string sVNo, ref string strErr)
        {
            int iFlag = 0;
            string sResult = string.Empty;
            try
            {
                // The mask keeps bits 4 to 7 and the division shifts them down. For example,
                // iGSTFlag 53 (0x35) gives 53 & 0xF0 = 48, and 48 / 16 = 3.
                string sQuery = "select isnull((iGSTFlag&0xF0)/POWER(2,4),0) Flag from tCore_Header_" + GetiYearID.iYearID.ToString() + " where iVoucherType=" + iVType.ToString() + " and sVoucherNo = '" + EscapeSql(sVNo) + "'";
                DataSet ds = objBLreg.GetData(sQuery, ref sError, iCompId);
                if (ds != null)
                {
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        iFlag = Convert.ToInt32(ds.Tables[0].Rows[0]["Flag"]);
                    }
                }
                else
                {
                    strErr = sError;
                    iFlag = -1;
                }
                return iFlag;
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLReturnsFiling] GetReturnsFilingStatus : " + ex.Message);
                strErr = ex.Message;
                return -1;
            }
        }

        /// <summary>
        /// Sets the status of every voucher in lstFD, matched by voucher type and number, to
        /// iReturnsFlag. It returns 1 on success and when serialization yields nothing, and -1 on
        /// failure.
        /// </summary>
        public int SaveReturnsFilingStatus(int iCompId, int iReturnsFlag, List<IDNameTag> lstFD, ref string strErr)
        {
            try
            {
                Returns R = new Returns();
                R.Return = lstFD;

                string sFiledDet = SerializeToXml(R);
                if (!string.IsNullOrWhiteSpace(sFiledDet))
                {
                    int iyearid = GetiYearID.iYearID;
                    // SerializeToXml omits its own declaration, so this fixed declaration is added
                    // before the text is embedded in SQL.
                    sFiledDet = "<?xml version=\"1.0\" standalone=\"yes\"?>" + sFiledDet;
                    StringBuilder sbQuery = new StringBuilder();
                    sbQuery.AppendFormat("BEGIN");
                    sbQuery.AppendFormat(" SET NOCOUNT ON;");
                    sbQuery.AppendFormat(" DECLARE @xml XML;");
                    // The XML goes inside a SQL string literal, so any quote in a voucher number
                    // must be doubled or the batch text breaks.
                    sbQuery.AppendFormat(" SET @xml = '{0}'", sFiledDet.Replace("'", "''"));
                    sbQuery.AppendFormat(" MERGE tCore_Header_{0} AS S", iyearid);
                    // Each Return element supplies VType and InvNo. VType comes from the entry's
                    // Id and InvNo from its Name, and they are matched against iVoucherType and
                    // sVoucherNo.
                    sbQuery.AppendFormat(" USING (SELECT iVoucherType = [Table].[Column].value('VType[1]', 'INT'),sVoucherNo = [Table].[Column].value('InvNo[1]', 'VARCHAR(100)')");
                    sbQuery.AppendFormat(" FROM @xml.nodes('/Returns/Return') AS [Table]([Column])) AS T(iVoucherType, sVoucherNo)");
                    sbQuery.AppendFormat(" ON (T.iVoucherType = S.iVoucherType AND T.sVoucherNo = S.sVoucherNo)");
                    // The whole iGSTFlag is replaced by the status times 16, so any low-bit value
                    // is cleared. For example, status 1 stores 16 and status 12 stores 192.
                    // Entries with no matching header are ignored.
                    sbQuery.AppendFormat(" WHEN MATCHED THEN UPDATE SET S.iGSTFlag={0}*POWER(2,4);", iReturnsFlag);
                    sbQuery.AppendFormat(" END");

                    string query = sbQuery.ToString();
                    // Success is judged only by whether BL_Registry wrote error text. The field is
                    // cleared first so that text left by an earlier call is not read as a new
                    // failure.
                    sError = string.Empty;
                    objBLreg.GetExecute(query, ref sError, iCompId);
                    if (!string.IsNullOrEmpty(sError))
                    {
                        FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLReturnsFiling] SaveReturnsFilingStatus Error : " + sError);
                        strErr = sError;
                        return -1;
                    }
                }

                return 1;
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLReturnsFiling] SaveReturnsFilingStatus : " + ex.Message);
                strErr = ex.Message;
                return -1;
            }
        }

        /// <summary>
        /// Lists vouchers whose status in bits 4 to 7 equals 1 as IDNameTag pairs, with the voucher
        /// type as Id and the number as Name. Errors are logged and leave the list as built so far.
        /// </summary>
        public List<IDNameTag> GetSaveFilingStatusVouchers(int iCompId, string sSEDates, ref string strErr)
        {
            List<IDNameTag> lstFD = new List<IDNameTag>();
            try
            {
                string sQuery = "select ISNULL(iVoucherType,0) VType,ISNULL(sVoucherNo,'') InvNo from tCore_Header_" + GetiYearID.iYearID.ToString() + " where (ISNULL((iGSTFlag&0xF0)/POWER(2,4),0) = 1)";
                // sSEDates is appended after the WHERE condition without change, so it must start
                // with a continuation such as an AND clause. When it is empty, no query runs and
                // an empty list is returned.
                if (!string.IsNullOrEmpty(sSEDates))
                {
                    sQuery = sQuery + " " + sSEDates;
                }
                else
                {
                    return new List<IDNameTag>();
                }
                DataSet ds = objBLreg.GetData(sQuery, ref  sError, iCompId);
                if (ds != null)
                {
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                        {
                            int iVType=Convert.ToInt32(ds.Tables[0].Rows[i]["VType"]);
                            string sInvNo = Convert.ToString(ds.Tables[0].Rows[i]["InvNo"]);
                            // Rows with a non-positive type or a blank number are left out,
                            // because the isnull defaults above map missing values to 0 and an
                            // empty string.
                            if (iVType > 0 && !string.IsNullOrWhiteSpace(sInvNo))
                            {
                                lstFD.Add(new IDNameTag { Id = iVType, Name = sInvNo });
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLReturnsFiling] GetSaveFilingStatusVouchers : " + ex.Message);
                strErr = ex.Message;
            }
            return lstFD;
        }

        /// <summary>
        /// Writes 0 to the whole iGSTFlag of one voucher, which clears its status. It returns the
        /// row count from GetExecute, or -1 only when an exception occurs, in which case strErr is
        /// set.
        /// </summary>
        public int ResetGSTFilingStatus(int iCompId, int iVoucherType, string sVoucherNo, ref string strErr)
        {
            try
            {
                int iyearid = GetiYearID.iYearID;
                string sQuery = string.Format("UPDATE tCore_Header_{0} SET iGSTFlag=0*POWER(2,4) where iVoucherType={1} and sVoucherNo = '{2}'",iyearid, iVoucherType, EscapeSql(sVoucherNo));
                 int ires = objBLreg.GetExecute(sQuery, ref sError, iCompId);
                return ires;
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLReturnsFiling] ResetGSTFilingStatus : " + ex.Message);
                strErr = ex.Message;
                return -1;
            }
        }

        /// <summary>
        /// Groups lstFD by Tag and writes one status per group in the order of lstStatus. It stops
        /// at the first failed group, and groups already written stay written.
        /// </summary>
        public int SaveGSTR2AStatus(int iCompId, List<IDNameTag> lstFD, ref string strErr)
        {
            int ires = 0;
            try
            {
                List<string> lstStatus = new List<string>();
                // Tags are compared with case-sensitive equality. Entries whose Tag is not in this
                // list are never written.
                lstStatus.AddRange(new List<string> { "Accept", "Delete", "Modify", "Pending", "Reject", "Undo Accept" });

                foreach (string strCondition in lstStatus)
                {
                    if (lstFD.Where(x => x.Tag == strCondition).Count() > 0)
                    {
                        ires = 0;
                        List<IDNameTag> lstfilterdata = lstFD.Where(x => x.Tag == strCondition).ToList();
                        if (lstfilterdata.Count > 0)
                        {
                            // Accept through Reject map to 8 to 12. Undo Accept has no branch, so
                            // ires stays 0 and its vouchers get iGSTFlag 0. For example, tags
                            // Accept and Reject produce two MERGE batches that store 128 and 192.
                            if (strCondition == "Accept")
                            {
                                ires = 8;
                            }
                            else if (strCondition == "Delete")
                            {
                                ires = 9;
                            }
                            else if (strCondition == "Modify")
                            {
                                ires = 10;
                            }
                            else if (strCondition == "Pending")
                            {
                                ires = 11;
                            }
                            else if (strCondition == "Reject")
                            {
                                ires = 12;
                            }
                            strErr = string.Empty;
                            if (SaveReturnsFilingStatus(iCompId, ires, lstfilterdata, ref strErr) == -1)
                            {
                                return -1;
                            }
                        }
                    }
                }
                return 1;
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLReturnsFiling] SaveGSTR2AStatus : " + ex.Message);
                strErr = ex.Message;
                return -1;
            }
        }

        /// <summary>
        /// Copies each entry's Name into FiledDate of the row in sHdrTblName whose iHeaderId equals
        /// the entry's Id. The XML VType field carries the header id here, not a voucher type.
        /// sHdrTblName is inserted into the SQL text as given.
        /// </summary>
        public int UpdateGSTR2BFilingDate(int iCompId,string sHdrTblName, List<IDNameTag> lstFD, ref string strErr)
        {
            try
            {
                Returns R = new Returns();
                R.Return = lstFD;

                string sFiledDet = SerializeToXml(R);
                if (!string.IsNullOrWhiteSpace(sFiledDet))
                {
                    sFiledDet = "<?xml version=\"1.0\" standalone=\"yes\"?>" + sFiledDet;
                    StringBuilder sbQuery = new StringBuilder();
                    sbQuery.AppendFormat("BEGIN");
                    sbQuery.AppendFormat(" SET NOCOUNT ON;");
                    sbQuery.AppendFormat(" DECLARE @xml XML;");
                    sbQuery.AppendFormat(" SET @xml = '{0}'", sFiledDet.Replace("'", "''"));
                    sbQuery.AppendFormat(" MERGE {0} AS S", sHdrTblName);
                    sbQuery.AppendFormat(" USING (SELECT iVoucherType = [Table].[Column].value('VType[1]', 'INT'),sVoucherNo = [Table].[Column].value('InvNo[1]', 'VARCHAR(100)')");
                    sbQuery.AppendFormat(" FROM @xml.nodes('/Returns/Return') AS [Table]([Column])) AS T(iVoucherType, sVoucherNo)");
                    // The match uses only the header id, so entries with the same Id update the
                    // same row.
                    sbQuery.AppendFormat(" ON (T.iVoucherType = S.iHeaderId)");
                    sbQuery.AppendFormat(" WHEN MATCHED THEN UPDATE SET S.FiledDate = T.sVoucherNo;");
                    sbQuery.AppendFormat(" END");

                    string query = sbQuery.ToString();
                    sError = string.Empty;
                    objBLreg.GetExecute(query, ref sError, iCompId);
                    if (!string.IsNullOrEmpty(sError))
                    {
                        FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLReturnsFiling] UpdateGSTR2BFilingDate Error : " + sError);
                        strErr = sError;
                        return -1;
                    }
                }

                return 1;
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLReturnsFiling] UpdateGSTR2AFilingDate : " + ex.Message);
                strErr = ex.Message;
                return -1;
            }
        }

        /// <summary>
        /// Serializes a Returns object as XML text. The empty prefix-to-namespace mapping stops the
        /// serializer from adding xmlns attributes, and the declaration is omitted so callers can
        /// add their own.
        /// </summary>
        public static string SerializeToXml(Returns DataObject)
        {
            var serializer = new XmlSerializer(typeof(Returns));
            var ns = new XmlSerializerNamespaces();
            ns.Add("", "");
            using (var sww = new StringWriter())
            {
                var settings = new XmlWriterSettings();
                settings.OmitXmlDeclaration = true;
                using (XmlWriter writer = XmlWriter.Create(sww, settings))
                {
                    serializer.Serialize(writer, DataObject, ns);
                    string strresult = sww.ToString();

                    writer.Flush();
                    writer.Close();

                    sww.Flush();
                    sww.Close();

                    return strresult;
                }
            }
        }

        /// <summary>
        /// Packs the call details into a PayloadAPIDetails and saves it. bstatus true inserts a new
        /// row, and false updates the status of a matching existing row. Both timestamps get the
        /// same converted CurrentDT value. It returns the save result, or 0 on an exception.
        /// </summary>
        public int SaveAPIDetails(int iCompanyId, string GSTIN, string GSTINuserid, string Period, string APIName, string APIAction,
            string ReferenceId, string Status, string MachineName, DateTime CurrentDT, bool bstatus)
        {
            try
            {
                PayloadAPIDetails objAPI = new PayloadAPIDetails();
                objAPI.sGSTN = GSTIN;
                objAPI.sGSTNUserName = GSTINuserid;
                objAPI.RetPeriod = Period;
                objAPI.APIName = APIName;
                objAPI.APIAction = APIAction;
                objAPI.ReferenceId = ReferenceId;
                objAPI.Status = Status;
                objAPI.MachineName = MachineName;
                objAPI.iCreatedDateTime = UpdateDatabase.DateTimeToInt(CurrentDT);
                objAPI.iModifiedDateTime = UpdateDatabase.DateTimeToInt(CurrentDT);

                int ires = SavePayloadAPIDetails(iCompanyId, objAPI, bstatus, ref sError);
                // Any text in sError is logged, including text left in the shared field by an
                // earlier call.
                if (sError != "")
                {
                    FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLReturnsFiling] SaveAPIDetails Error: " + sError);
                }
                return ires;
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLReturnsFiling] SaveAPIDetails : " + ex.Message);
                return 0;
            }
        }
        /// <summary>
        /// Inserts or updates one row in the year's tGST_PayloadAPIDetails table. It returns
        /// GetExecute's count, -1 on failure, and 0 when objAPI is null.
        /// </summary>
        public int SavePayloadAPIDetails(int iCompanyId, PayloadAPIDetails objAPI, bool bnewrecord, ref string strError)
        {
            int i = 0;
            try
            {
                BL_General blGen = new BL_General();

                int iyearid = GetiYearID.iYearID;
                if (objAPI != null)
                {
                    // The new key comes from get_max_id on the Pid column. It is computed on the
                    // update path too, where the lookup below replaces it.
                    int ipkid = blGen.get_max_id(iCompanyId, "Pid", "tGST_PayloadAPIDetails_" + iyearid.ToString(), ref sError);
                    string sq2 = "";
                    if (bnewrecord)
                    {
                        sq2 = "INSERT INTO tGST_PayloadAPIDetails_" + iyearid.ToString() + "(Pid,sGSTN,sUserName,sRetPeriod,sAPIName,sAPIAction,sRefAckId,sStatus,sMachineName,iCreatedDateTime,iModifiedDateTime) VALUES(" + ipkid.ToString() + ",'" + EscapeSql(objAPI.sGSTN) + "','" + EscapeSql(objAPI.sGSTNUserName) + "','" + EscapeSql(objAPI.RetPeriod) + "','" + EscapeSql(objAPI.APIName) + "','" + EscapeSql(objAPI.APIAction) + "','" + EscapeSql(objAPI.ReferenceId) + "','" + EscapeSql(objAPI.Status) + "','" + EscapeSql(objAPI.MachineName) + "'," + objAPI.iCreatedDateTime.ToString() + "," + objAPI.iModifiedDateTime.ToString() + ")";
                    }
                    else
                    {
                        // Locates the existing row by period, GSTIN, user name and reference id,
                        // and uses the first row returned. Only sStatus and iModifiedDateTime are
                        // changed. When no row matches, no UPDATE text is built.
                        DataSet ds = objBLreg.GetData("select Pid from tGST_PayloadAPIDetails_" + iyearid.ToString() + " where sRetPeriod='" + EscapeSql(objAPI.RetPeriod) + "' and sGSTN='" + EscapeSql(objAPI.sGSTN) + "' and sUserName='" + EscapeSql(objAPI.sGSTNUserName) + "' and sRefAckId='" + EscapeSql(objAPI.ReferenceId) + "'", ref sError, iCompanyId);
                        System.Data.DataTable dt = ds.Tables[0];
                        if (dt.Rows.Count > 0)
                        {
                            ipkid = Convert.ToInt32(dt.Rows[0][0].ToString());
                            sq2 = "UPDATE tGST_PayloadAPIDetails_" + iyearid.ToString() + " set sStatus ='" + EscapeSql(objAPI.Status) + "',iModifiedDateTime =" + objAPI.iModifiedDateTime.ToString() + " where Pid=" + ipkid.ToString() + " ";
                        }
                    }

                    i = objBLreg.GetExecute(sq2, ref sError, iCompanyId);
                    // A count of zero or less is logged as failure. Only the exception path copies
                    // text into strError.
                    if (i <= 0)
                    {
                        FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLReturnsFiling] SavePayloadAPIDetails Error : " + sError);
                        return -1;
                    }
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLReturnsFiling] SavePayloadAPIDetails : " + ex.Message);
                strError = ex.Message;
                return -1;
            }

            return i;
        }

        /// <summary>
        /// Returns log rows filtered by whichever of GSTIN, user name and return period are
        /// non-blank. When all three are blank it returns every row in the year's table.
        /// </summary>
        public List<PayloadAPIDetails> GetPayloadAPIDetails(int iCompId, string sGSTIN, string sUserName, string sReturnPeriod, ref string strError)
        {
            List<PayloadAPIDetails> lst_API = new List<PayloadAPIDetails>();
            try
            {
                int iyearid = GetiYearID.iYearID;
                string sq2 = "SELECT Pid,sGSTN,sUserName,sRetPeriod,sAPIName,sAPIAction,ISNULL(sRefAckId,'') sRefAckId,ISNULL(sStatus,0) sStatus,sMachineName,iCreatedDateTime,iModifiedDateTime FROM tGST_PayloadAPIDetails_" + iyearid.ToString();
                // The condition is true when any of the three filters is non-blank. WHERE 1=1 lets
                // each filter be added as an AND clause. For example, a user name of u1 alone
                // gives WHERE 1=1 AND sUserName = 'u1'.
                if (!(string.IsNullOrWhiteSpace(sGSTIN) && string.IsNullOrWhiteSpace(sUserName)) || !string.IsNullOrWhiteSpace(sReturnPeriod))
                {
                    sq2 = sq2 + " WHERE 1=1";
                }
                if (!string.IsNullOrWhiteSpace(sGSTIN))
                {
                    sq2 = sq2 + " AND sGSTN = '" + EscapeSql(sGSTIN) + "'";
                }
                if (!string.IsNullOrWhiteSpace(sUserName))
                {
                    sq2 = sq2 + " AND sUserName = '" + EscapeSql(sUserName) + "'";
                }
                if (!string.IsNullOrWhiteSpace(sReturnPeriod))
                {
                    sq2 = sq2 + " AND sRetPeriod = '" + EscapeSql(sReturnPeriod) + "'";
                }
                DataSet ds = objBLreg.GetData(sq2, ref sError, iCompId);
                if (ds != null)
                {
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                        {
                            PayloadAPIDetails objAPIdet = new PayloadAPIDetails();
                            objAPIdet.Pid = Convert.ToInt32(ds.Tables[0].Rows[i]["Pid"]);
                            objAPIdet.sGSTN = Convert.ToString(ds.Tables[0].Rows[i]["sGSTN"]);
                            objAPIdet.sGSTNUserName = Convert.ToString(ds.Tables[0].Rows[i]["sUserName"]);
                            objAPIdet.RetPeriod = Convert.ToString(ds.Tables[0].Rows[i]["sRetPeriod"]);
                            objAPIdet.APIName = Convert.ToString(ds.Tables[0].Rows[i]["sAPIName"]);
                            objAPIdet.APIAction = Convert.ToString(ds.Tables[0].Rows[i]["sAPIAction"]);
                            objAPIdet.ReferenceId = Convert.ToString(ds.Tables[0].Rows[i]["sRefAckId"]);
                            // A null status comes back from the query as 0 and arrives here as the
                            // text 0.
                            objAPIdet.Status = Convert.ToString(ds.Tables[0].Rows[i]["sStatus"]);
                            objAPIdet.MachineName = Convert.ToString(ds.Tables[0].Rows[i]["sMachineName"]);
                            // The timestamps are read as 64-bit integers, the same form
                            // SaveAPIDetails stores through DateTimeToInt.
                            objAPIdet.iCreatedDateTime = Convert.ToInt64(ds.Tables[0].Rows[i]["iCreatedDateTime"]);
                            objAPIdet.iModifiedDateTime = Convert.ToInt64(ds.Tables[0].Rows[i]["iModifiedDateTime"]);

                            lst_API.Add(objAPIdet);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLReturnsFiling] GetPayloadAPIDetails : " + ex.Message);
                strError = ex.Message;
            }
            return lst_API;
        }

    }
}
