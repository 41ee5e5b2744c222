/*
 * Stores and reads e-invoice and e-way bill results for vouchers in a per-year table named
 * cGST_EInvoiceData_ plus a year id, and adds two side tasks: emailing an invoice attachment and
 * writing a signed invoice to a temporary JSON file. Each database method builds its SQL text by
 * concatenation, passing every string value through SqlText (or a comma list through SqlTextList)
 * so embedded single quotes are doubled. The SQL then goes to _BLReg.GetData for reads or
 * _BLReg.GetExecute for writes. SaveGenEInvoiceData calls GetGenEInvoiceId first and uses the
 * result to choose between UPDATE and INSERT. Exceptions are logged to Focus8GSTBL.log and
 * reported through the ref strError parameter.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using DradeVel.DataStructs;
using Focus.Common.DataStructs;
using System.Web.Script.Serialization;
using System.Data.SqlClient;
using System.IO;
using TelsaRix;
using TelsaRix.Schema;
using System.Net;
using System.Net.Mail;
using TelsaRix.Schema.Models.EInvoice;
using Newtonsoft.Json;

namespace DradeVel.BL
{
    public partial class BLEInvoice
    {

        /// <summary>
        /// Escapes a value for use inside a single-quoted SQL literal by doubling each quote, so
        /// O'Neil becomes O''Neil. A null input returns null, and when a caller concatenates that
        /// between quotes C# treats it as empty, so the column receives ''.
        /// </summary>
        private static string SqlText(string sValue)
        {
            return sValue == null ? null : sValue.Replace("'", "''");
        }

        /// <summary>
        /// Turns a comma-separated name list into a list of quoted SQL literals for an IN clause.
        /// For example, "sTagA, 'sTagB'" becomes 'sTagA','sTagB'. A null, empty or whitespace-only
        /// input is returned unchanged.
        /// </summary>
        private static string SqlTextList(string sList)
        {
            if (string.IsNullOrWhiteSpace(sList))
                return sList;
            // The split is on every comma, so an item cannot itself contain a comma.
            return string.Join(",", sList.Split(',').Select(s =>
            {
                string sItem = s.Trim();
                // An item already wrapped in one pair of quotes is unwrapped and un-escaped first,
                // so it is not quoted twice. The length check stops a lone ' from being treated as
                // an empty quoted item.
                if (sItem.Length >= 2 && sItem.StartsWith("'") && sItem.EndsWith("'"))
                    sItem = sItem.Substring(1, sItem.Length - 2).Replace("''", "'");
                return "'" + SqlText(sItem) + "'";
            }));
        }

        #region Save E-Invoice Data
        /// <summary>
        /// Upserts the e-invoice row keyed by voucher type and voucher number. It returns the
        /// affected-row count from GetExecute, or -1 when no row was affected or an exception
        /// occurred, in which case strError holds the message.
        /// </summary>
        public int SaveGenEInvoiceData(int CompanyId, GenEInvoiceData _EInvoice, ref string strError)
        {
            int Result = 0;
            string sSQL = string.Empty;
            try
            {
                string Error = string.Empty;
                int iYearId = FConvert.GetYearId(CompanyId);
                int iId = 0;

                // The Error set by this lookup is not checked. On failure the lookup returns 0,
                // and the code then takes the insert path.
                iId = GetGenEInvoiceId(CompanyId, _EInvoice.iVoucherType, _EInvoice.sVoucherNo, ref Error);

                // A whitespace-only cancel date such as "  " is replaced with an empty string
                // before it is written.
                _EInvoice.sEWayBillCancelDate = String.IsNullOrWhiteSpace(_EInvoice.sEWayBillCancelDate) ? "" : _EInvoice.sEWayBillCancelDate;

                if (iId > 0)
                {
                    // The UPDATE leaves iVoucherType and sVoucherNo as they are, because those two
                    // values are the key used to find iId.
                    sSQL = "UPDATE cGST_EInvoiceData_" + iYearId + " SET sEInvAckNo='" + SqlText(_EInvoice.sEInvAckNo) + "',sEInvAckDt='" + SqlText(_EInvoice.sEInvAckDt) + "',sEInvIRN='" + SqlText(_EInvoice.sEInvIRN) + "',sEInvSignedInvoice='" + SqlText(_EInvoice.sEInvSignedInvoice) + "',sEInvSignedQRCode='" + SqlText(_EInvoice.sEInvSignedQRCode) + "',sEInvCancelDate='" + SqlText(_EInvoice.sEInvCancelDate) + "',iStatus=" + _EInvoice.iStatus + ",iGenType=" + _EInvoice.iGenType + ",sEWayBillNo='" + SqlText(_EInvoice.sEWayBillNo) + "',sEWayBillGenDt='" + SqlText(_EInvoice.sEWayBillGenDt) + "',sEWayBillValiduptoDt='" + SqlText(_EInvoice.sEWayBillValiduptoDt) + "',sEWayBillCancelDate='" + SqlText(_EInvoice.sEWayBillCancelDate) + "',iEWayBillStatus=" + _EInvoice.iEWayBillStatus + " WHERE iId = " + iId + "";
                }
                else
                {
                    // A new row gets its iId from _BLGen.get_max_id for this year's table, not
                    // from an identity column.
                    iId = _BLGen.get_max_id(CompanyId, "iId", "cGST_EInvoiceData_" + iYearId, ref Error);
                    sSQL = "INSERT INTO cGST_EInvoiceData_" + iYearId + " (iId,iVoucherType,sVoucherNo,sEInvAckNo,sEInvAckDt,sEInvIRN,sEInvSignedInvoice,sEInvSignedQRCode,sEInvCancelDate,iStatus,sEWayBillNo,iGenType,sEWayBillGenDt,sEWayBillValiduptoDt,sEWayBillCancelDate,iEWayBillStatus) VALUES (" + iId + "," + _EInvoice.iVoucherType + ",'" + SqlText(_EInvoice.sVoucherNo) + "','" + SqlText(_EInvoice.sEInvAckNo) + "','" + SqlText(_EInvoice.sEInvAckDt) + "','" + SqlText(_EInvoice.sEInvIRN) + "','" + SqlText(_EInvoice.sEInvSignedInvoice) + "','" + SqlText(_EInvoice.sEInvSignedQRCode) + "','" + SqlText(_EInvoice.sEInvCancelDate) + "'," + _EInvoice.iStatus + ",'" + SqlText(_EInvoice.sEWayBillNo) + "'," + _EInvoice.iGenType + ",'" + SqlText(_EInvoice.sEWayBillGenDt) + "','" + SqlText(_EInvoice.sEWayBillValiduptoDt) + "','" + SqlText(_EInvoice.sEWayBillCancelDate) + "'," + _EInvoice.iEWayBillStatus + ")";
                }

                Result = _BLReg.GetExecute(sSQL, ref Error, CompanyId);
                // A zero count is treated the same as a database error, and the data layer's
                // message is copied to the caller.
                if (Result <= 0)
                {
                    strError = Error;
                    return -1;
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLEInvoice] SaveGenEInvoiceData : " + ex.Message);
                strError = ex.Message;
                return -1;
            }
            return Result;
        }
        #endregion
        #region Update E-Invoice Status
        /// <summary>
        /// Sets only iStatus on the row with the given iId. It returns the affected-row count, or
        /// -1 when no row matched, the statement failed or an exception was thrown.
        /// </summary>
        public int UpdateEInvoiceStatus(int iCompId, int iId, int iStatus, ref string strError)
        {
            int Result = 0;
            string sSQL = string.Empty;
            try
            {
                string Error = string.Empty;
                int iYearId = FConvert.GetYearId(iCompId);

                sSQL = "UPDATE cGST_EInvoiceData_" + iYearId + " SET iStatus=" + iStatus + " WHERE iId = " + iId + "";

                Result = _BLReg.GetExecute(sSQL, ref Error, iCompId);
                if (Result <= 0)
                {
                    strError = Error;
                    return -1;
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLEInvoice] UpdateEInvoiceStatus : " + ex.Message);
                strError = ex.Message;
                return -1;
            }
            return Result;
        }
        #endregion
        #region Update E-Invoice E-WayBill Status
        /// <summary>
        /// Works like UpdateEInvoiceStatus but sets iStatus and iEWayBillStatus together in one
        /// statement, so both change or neither does.
        /// </summary>
        public int UpdateEInvoiceEWBStatus(int iCompId, int iId, int iStatus, int iEWayBillStatus, ref string strError)
        {
            int Result = 0;
            string sSQL = string.Empty;
            try
            {
                string Error = string.Empty;
                int iYearId = FConvert.GetYearId(iCompId);

                sSQL = "UPDATE cGST_EInvoiceData_" + iYearId + " SET iStatus=" + iStatus + ", iEWayBillStatus=" + iEWayBillStatus + " WHERE iId = " + iId + "";

                Result = _BLReg.GetExecute(sSQL, ref Error, iCompId);
                if (Result <= 0)
                {
                    strError = Error;
                    return -1;
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLEInvoice] UpdateEInvoiceStatus : " + ex.Message);
                strError = ex.Message;
                return -1;
            }
            return Result;
        }
        #endregion
        #region Get E-Invoice Data
        /// <summary>
        /// Loads the stored e-invoice row for a voucher type and number. If no row matches, it
        /// returns a freshly constructed GenEInvoiceData with default field values. It returns null
        /// only when an exception occurs.
        /// </summary>
        public GenEInvoiceData GetGenEInvoiceData(int iCompanyId, int iVoucherType, string sVoucherNo, ref string strError)
        {
            GenEInvoiceData Result = new GenEInvoiceData();
            try
            {                
                string Error = string.Empty;
                // Reads the year from GetiYearID.iYearID, whereas the write methods above call
                // FConvert.GetYearId with the company id.
                int iYearId = GetiYearID.iYearID;

                // ISNULL turns missing text columns into '' and a missing iEWayBillStatus into 0,
                // so the Convert calls below do not meet DBNull for those columns. iId,
                // iVoucherType, iStatus and iGenType have no such guard.
                string sSQL = "SELECT iId,iVoucherType,sVoucherNo,ISNULL(sEInvAckNo,'') sEInvAckNo,ISNULL(sEInvAckDt,'') sEInvAckDt,ISNULL(sEInvIRN,'') sEInvIRN,ISNULL(sEInvSignedInvoice,'') sEInvSignedInvoice,ISNULL(sEInvSignedQRCode,'') sEInvSignedQRCode,ISNULL(sEInvCancelDate,'') sEInvCancelDate,iStatus,ISNULL(sEWayBillNo,'') sEWayBillNo,iGenType,ISNULL(sEWayBillGenDt,'') sEWayBillGenDt,ISNULL(sEWayBillValiduptoDt,'') sEWayBillValiduptoDt,ISNULL(sEWayBillCancelDate,'') sEWayBillCancelDate,ISNULL(iEWayBillStatus, 0) iEWayBillStatus FROM cGST_EInvoiceData_" + iYearId + " WHERE iVoucherType = " + iVoucherType + " AND sVoucherNo = '" + SqlText(sVoucherNo) + "'";

                DataSet oDs = _BLReg.GetData(sSQL, ref Error, iCompanyId);
                if (oDs != null)
                {
                    if (oDs.Tables.Count > 0)
                    {
                        if (oDs.Tables[0].Rows.Count > 0)
                        {
                            // Each row overwrites the same Result object, so if several rows
                            // match, the values of the last row are the ones returned.
                            for (int iRow = 0; iRow < oDs.Tables[0].Rows.Count; iRow++)
                            {
                                DataRow dr = oDs.Tables[0].Rows[iRow];
                                Result.iId = Convert.ToInt32(dr["iId"]);
                                Result.iVoucherType = Convert.ToInt32(dr["iVoucherType"]);
                                Result.sVoucherNo = Convert.ToString(dr["sVoucherNo"]);
                                Result.sEInvAckNo = Convert.ToString(dr["sEInvAckNo"]);
                                Result.sEInvAckDt = Convert.ToString(dr["sEInvAckDt"]);
                                Result.sEInvIRN = Convert.ToString(dr["sEInvIRN"]);
                                Result.sEInvSignedInvoice = Convert.ToString(dr["sEInvSignedInvoice"]);
                                Result.sEInvSignedQRCode = Convert.ToString(dr["sEInvSignedQRCode"]);
                                Result.sEInvCancelDate = Convert.ToString(dr["sEInvCancelDate"]);
                                Result.iStatus = Convert.ToInt32(dr["iStatus"]);
                                Result.iGenType = Convert.ToInt32(dr["iGenType"]);
                                Result.sEWayBillNo = Convert.ToString(dr["sEWayBillNo"]);
                                Result.sEWayBillGenDt = Convert.ToString(dr["sEWayBillGenDt"]);
                                Result.sEWayBillValiduptoDt = Convert.ToString(dr["sEWayBillValiduptoDt"]);
                                Result.sEWayBillCancelDate = Convert.ToString(dr["sEWayBillCancelDate"]);
                                Result.iEWayBillStatus = Convert.ToInt32(dr["iEWayBillStatus"]);
                            }
                        }
                    }
                }                
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLEInvoice] GetGenEInvoiceData : " + ex.Message);
                strError = ex.Message;
                return null;
            }
            return Result;
        }
        #endregion
        #region Get E-Invoice Document Type
        /// <summary>
        /// Returns one document-type code for each stored row with this voucher number, across all
        /// voucher types. It returns an empty list when nothing matches and null on an exception.
        /// </summary>
        public List<string> GetEInvoiceDocType(int iCompanyId, string sVoucherNo, ref string strError)
        {
            List<string> Result = new List<string>();
            try
            {
                string Error = string.Empty;
                int iYearId = GetiYearID.iYearID;

                // The mask keeps bits 8 to 15 of iVoucherType. For example, 0x0F05 masks to
                // 0x0F00, which is 3840 and is classed as DBN. Masked values of 1792, 2048 or 4096
                // give CRN, and any other value gives INV.
                string sSQL = "SELECT sVoucherNo, iVoucherType&0xff00,CASE WHEN ((iVoucherType&0xff00) = 3840 OR (iVoucherType&0xff00) = 6400) THEN 'DBN' WHEN ((iVoucherType&0xff00) = 1792 OR (iVoucherType&0xff00) = 2048 OR (iVoucherType&0xff00) = 4096) THEN 'CRN' ELSE 'INV' END as DocType FROM cGST_EInvoiceData_" + iYearId + " WHERE sVoucherNo = '" + SqlText(sVoucherNo) + "'";

                DataSet oDs = _BLReg.GetData(sSQL, ref Error, iCompanyId);
                if (oDs != null)
                {
                    if (oDs.Tables.Count > 0)
                    {
                        if(oDs.Tables[0].Rows.Count > 0)
                        {
                            for (int iRow = 0; iRow < oDs.Tables[0].Rows.Count; iRow++)
                            {
                                Result.Add(Convert.ToString(oDs.Tables[0].Rows[iRow]["DocType"]));
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLEInvoice] GetEInvoiceDocType : " + ex.Message);
                strError = ex.Message;
                return null;
            }
            return Result;
        }
        #endregion
        #region Get Id E-Invoice Data
        /// <summary>
        /// Finds the iId of the row for a voucher type and number. It returns 0 when there is no
        /// match or on an exception, and only an exception sets strError. If several rows match,
        /// the first returned row is used.
        /// </summary>
        public int GetGenEInvoiceId(int iCompanyId, int iVoucherType, string sVoucherNo, ref string strError)
        {
            int Result = 0;
            try
            {
                string Error = string.Empty;
                int iYearId = GetiYearID.iYearID;

                string sSQL = "SELECT iId FROM cGST_EInvoiceData_" + iYearId + " WHERE iVoucherType = " + iVoucherType + " AND sVoucherNo = '" + SqlText(sVoucherNo) + "'";

                DataSet oDs = _BLReg.GetData(sSQL, ref Error, iCompanyId);
                if (oDs != null)
                {
                    if (oDs.Tables.Count > 0)
                    {
                        if (oDs.Tables[0].Rows.Count > 0)
                        {
                            Result = Convert.ToInt32(oDs.Tables[0].Rows[0]["iId"]);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLEInvoice] GetGenEInvoiceId : " + ex.Message);
                strError = ex.Message;
            }
            return Result;
        }
        #endregion
        #region Get E-Invoice Status
        /// <summary>
        /// Returns iStatus for the voucher's row. A missing row and an exception both give 0, so a
        /// caller can tell them apart only by checking strError.
        /// </summary>
        public int GetEInvoiceStatus(int iCompanyId, int iVoucherType, string sVoucherNo, ref string strError)
        {
            int Result = 0;
            try
            {
                string Error = string.Empty;
                int iYearId = GetiYearID.iYearID;

                string sSQL = "SELECT iStatus FROM cGST_EInvoiceData_" + iYearId + " WHERE iVoucherType = " + iVoucherType + " AND sVoucherNo = '" + SqlText(sVoucherNo) + "'";

                DataSet oDs = _BLReg.GetData(sSQL, ref Error, iCompanyId);
                if (oDs != null)
                {
                    if (oDs.Tables.Count > 0)
                    {
                        if (oDs.Tables[0].Rows.Count > 0)
                        {
                            Result = Convert.ToInt32(oDs.Tables[0].Rows[0]["iStatus"]);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLEInvoice] GetGenEInvoiceId : " + ex.Message);
                strError = ex.Message;
            }
            return Result;
        }
        #endregion
        #region Delete E-Invoice Id
        /// <summary>
        /// Deletes every row matching the voucher type and number and returns GetExecute's result
        /// unchanged. Unlike the update methods it does not return -1, and it returns 0 on an
        /// exception.
        /// </summary>
        public int DeleteEInvoiceId(int iCompanyId, int iVoucherType, string sVoucherNo, ref string strError)
        {
            int Result = 0;
            try
            {
                string Error = string.Empty;
                int iYearId = GetiYearID.iYearID;

                string sSQL = "DELETE FROM cGST_EInvoiceData_" + iYearId + " WHERE iVoucherType = " + iVoucherType + " AND sVoucherNo = '" + SqlText(sVoucherNo) + "'";

                Result = _BLReg.GetExecute(sSQL, ref Error, iCompanyId);
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLEInvoice] DeleteEInvoiceId : " + ex.Message);
                strError = ex.Message;
            }
            return Result;
        }
        #endregion
        #region Get Defined Tags in Invoice Tag table
        /// <summary>
        /// Checks which of the requested tag names exist as columns of this year's tCore_Data_Tags
        /// table. Each match is returned wrapped in single quotes, so the result can be joined back
        /// into an SQL list. A failure returns an empty or partial list, never null.
        /// </summary>
        public List<IDNameTag> IsDefinedVoucherMasterTags(int iCompanyId, string sTags, ref string strError)
        {
            List<IDNameTag> Result = new List<IDNameTag>();
            try
            {
                string Error = string.Empty;
                int iYearId = GetiYearID.iYearID;

                // Matching uses INFORMATION_SCHEMA.COLUMNS, and SqlTextList supplies the quoted IN
                // list, so names passed with or without surrounding quotes behave the same.
                string sSQL = "SELECT COLUMN_NAME FROM INFORMATION_SCHEMA.COLUMNS WHERE COLUMN_NAME IN (" + SqlTextList(sTags) + ") and TABLE_NAME = 'tCore_Data_Tags_" + iYearId + "'";

                DataSet oDs = _BLReg.GetData(sSQL, ref Error, iCompanyId);
                if (oDs != null)
                {
                    if (oDs.Tables.Count > 0)
                    {
                        if (oDs.Tables[0].Rows.Count > 0)
                        {
                            for (int iRow = 0; iRow < oDs.Tables[0].Rows.Count; iRow++)
                            {
                                Result.Add(new IDNameTag() { Tag = "'" + Convert.ToString(oDs.Tables[0].Rows[iRow]["COLUMN_NAME"]) + "'" });
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLEInvoice] IsDefinedVoucherMasterTags : " + ex.Message);
                strError = ex.Message;
            }
            return Result;
        }
        #endregion
        #region Send E-Invoice Email
        /// <summary>
        /// Sends an HTML email with a single file attachment to one recipient. It returns 1 after
        /// SmtpClient.Send completes, or -1 after logging any exception.
        /// </summary>
        public int SendEInvoiceEmail(string sContactEmail, string sEmailSubject, string sMailBody, string sAttachmentPath)
        {
            try
            {
                int iResult = 1;                

                MailAddress from = new MailAddress("einvoice.sender@mail.example", "no-reply@mail.example");
                // MailAddress throws FormatException for an empty or malformed address, and the
                // catch below turns that into -1.
                MailAddress to = new MailAddress(sContactEmail);

                MailMessage messageBody = new MailMessage(from, to);
                messageBody.Subject = sEmailSubject;
                messageBody.Body = sMailBody;
                messageBody.IsBodyHtml = true;
                // The attachment file is opened when this line runs, so a missing file throws
                // here, before any connection is made.
                messageBody.Attachments.Add(new Attachment(sAttachmentPath));

                SmtpClient client = new SmtpClient();
                // The timeout is in milliseconds, so 200000 allows 200 seconds for the send.
                client.Timeout = 200000;
                // Port 587 is used together with EnableSsl, so the session is upgraded to TLS
                // before the credentials are sent.
                client.Port = 587;
                client.Host = "smtp.gmail.com";
                client.Credentials = new NetworkCredential("einvoice.sender@mail.example", "<SMTP_PASSWORD>");
                client.EnableSsl = true;
                client.Send(messageBody);

                return iResult;
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLEInvoice] SendEInvoiceEmail : " + ex.Message);
                return -1;
            }
        }
        #endregion
        #region Create E-Invoice Json File
        /// <summary>
        /// Writes the signed invoice to the temp folder as an indented JSON file named
        /// sFileName.json. It returns the full path, or an empty string when nothing could be
        /// built, or null on an exception with strError set.
        /// </summary>
        public string CreateEInvoiceJsonFile(string sFileName, string[] arrSignedInvoice, ref string strError)
        {
            string sTempFilePath = string.Empty;
            try
            {
                string sJsonToWrite = string.Empty;
                string sSignedInvoiceJson = string.Empty;

                string sServerResponse = arrSignedInvoice[0];
                // Index 1 must hold the signed-invoice JSON. An array shorter than two elements
                // throws, and the catch turns that into a null result.
                string sSignedInvoice = arrSignedInvoice[1];
                Signed_eInvoice sSignedInvoiceData = JsonConvert.DeserializeObject<Signed_eInvoice>(sSignedInvoice);
                // The outer object's data member is itself a JSON string, so it is deserialized a
                // second time into a typed eInvoice_Data object.
                eInvoice_Data jsonInvoiceData = JsonConvert.DeserializeObject<eInvoice_Data>(sSignedInvoiceData.data);
                if (jsonInvoiceData != null)
                {
                    Signed_eInvoiceData jsonSignedInvoiceData = new Signed_eInvoiceData();
                    // The decoded object replaces the string, so the file shows the invoice as
                    // nested JSON rather than one escaped string. NullValueHandling.Ignore leaves
                    // out null members.
                    jsonSignedInvoiceData.data = jsonInvoiceData;
                    jsonSignedInvoiceData.iss = sSignedInvoiceData.iss;
                    sSignedInvoiceJson = JsonConvert.SerializeObject(jsonSignedInvoiceData, Newtonsoft.Json.Formatting.Indented, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
                }

                sJsonToWrite = sSignedInvoiceJson;
                // If the inner data could not be decoded, sSignedInvoiceJson is still empty, no
                // file is written and the empty path is returned.
                if (!string.IsNullOrWhiteSpace(sJsonToWrite))
                {
                    sTempFilePath = Path.GetTempPath() + "\\" + sFileName + ".json";
                    // StreamWriter with only a path creates the file or overwrites an existing one
                    // with the same name. WriteLine adds a trailing newline after the JSON.
                    using (StreamWriter outputFile = new StreamWriter(sTempFilePath))
                    {
                        outputFile.WriteLine(sJsonToWrite);
                    }
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLEInvoice] CreateEInvoiceJsonFile : " + ex.Message);
                strError = ex.Message;
                return null;
            }
            return sTempFilePath;
        }
        #endregion
    }
}
