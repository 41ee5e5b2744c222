/*
 * Supports GST setup and reverse-charge (RCM) self-invoice handling by building SQL text inline
 * and running it through objBLreg.GetData or GetExecute, usually against tables whose names end in
 * the current year id from GetiYearID.iYearID. Most methods report failure through a ref error
 * string plus a sentinel return (null, -1, 0 or an empty string) and write the exception to
 * Focus8GSTBL.log instead of rethrowing. The field checks work in two steps:
 * RetValidFldsQryByField only builds a query, and RetMessageAfterExecuting runs it and merges its
 * messages into a shared StringBuilder. The tag helpers derive master table names by splitting a
 * view name on underscores. The log helpers write to, or open, text files under a DradeVelLog
 * folder beside the application.
 */
using Focus.Common.DataStructs;
using FControls;
using System;
using SetLog = TelsaRix.Schema.SetLog;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Data;
using DradeVel.DataStructs;
using System.Diagnostics;

namespace DradeVel.BL
{
    public partial class BL_General
    {
        /// <summary>
        /// Finds the first table registered under the master's tab captioned GST. Returns the table
        /// name when a row exists, an empty string when none does, and null on failure, with
        /// strError filled.
        /// </summary>
        public string GetMasterExtraFieldsTableName(int iMasterTypeID, ref string strError)
        {

            try
            {
                string sQry = @"select Top(1) MTB.sTablename from cCore_MasterTabs MT join cCore_MasterTables MTB on MT.iTabId = MTB.iTabId
                             where MT.sCaption = 'GST' and MT.iMasterId = " + iMasterTypeID;

                // error is a class-level field passed by ref; its text is what gets handed back in
                // strError when no DataSet comes back.
                DataSet ds = objBLreg.GetData(sQry, ref error, 0);
                if (ds != null)
                {
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        return Convert.ToString(ds.Tables[0].Rows[0][0]);
                    }
                }
                else
                {
                    strError = error;
                    return null;
                }
                // Reached when the query ran but matched no tab, which callers can tell apart from
                // failure because it is empty rather than null.
                return "";
            }
            catch (Exception ex)
            {
                strError = ex.Message;
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BL_General] CheckGSTFieldsValid : " + ex.Message);
                SetLog.Log("Focus8GSTBL", DateTime.Now.ToString() + " CheckGSTFieldsValid : " + ex.Message.ToString());
                return null;
            }

        }

        /// <summary>
        /// Doubles single quotes so the value can sit inside a '...' SQL literal. Null becomes an
        /// empty string.
        /// </summary>
        /// <summary>
        /// Wraps the name in brackets and doubles any closing bracket, so the whole name is read as
        /// one identifier.
        /// </summary>
        private static string QuoteSqlIdentifier(string name)
        {
            // Null becomes "[]". Example: a]b becomes [a]]b], so the bracket inside stays part of
            // the name instead of ending it.
            return "[" + (name ?? string.Empty).Replace("]", "]]") + "]";
        }

        /// <summary>
        /// Re-parses every comma-separated part as an int so only integers reach the IN lists built
        /// from it. Example: " 12, 007" becomes "12,7". An empty string or any non-numeric part
        /// throws FormatException, so callers only pass non-empty lists.
        /// </summary>
        private static string ToIdList(string ids)
        {
            return string.Join(",", ids.Split(',').Select(s => int.Parse(s.Trim()).ToString()));
        }

        /// <summary>
        /// Returns SQL text, not a result; it yields one GSTMissingFields value per voucher field
        /// checked and is meant to be run by RetMessageAfterExecuting. On any exception the builder
        /// comes back empty.
        /// </summary>
        private StringBuilder RetValidFldsQryByField(string sField, string VName, int iVoucherType, int iYearId, bool bHB)
        {
            StringBuilder strEM = new StringBuilder();
            try
            {
                string HBVal = bHB ? "Header" : "Body";
                // bHB picks the header or body extra-data table of the voucher type for that year.
                // Example: type 1280, year 3, header gives tCore_HeaderData1280_3; body gives
                // tCore_Data1280_3.
                string strTable = bHB ? "tCore_HeaderData" + iVoucherType.ToString() + "_" + iYearId.ToString() : "tCore_Data" + iVoucherType.ToString() + "_" + iYearId.ToString();
                // 1 for header, 0 for body; used below to match the bHeader flag of the voucher
                // field row.
                int bIntVal = Convert.ToInt32(bHB);
                // Strips punctuation and spaces so the caption matches the stored column and field
                // name. Example: "Place of Supply" becomes PlaceofSupply and "GST-No." becomes
                // GSTNo.
                string strfld = sField.Replace(",", string.Empty).Replace(".", string.Empty).Replace("/", string.Empty)
                                .Replace(" ", string.Empty).Replace("-", string.Empty).Replace("(", string.Empty)
                                .Replace(")", string.Empty);
                // Outer CASE: when the stripped column exists on the data table, the inner query
                // runs; otherwise the "missed in edit layout" message is produced instead.
                strEM.AppendLine("SELECT CASE WHEN (SELECT 1 FROM INFORMATION_SCHEMA.COLUMNS WHERE COLUMN_NAME LIKE '" + EscapeSqlLiteral(strfld) + "' and  TABLE_NAME = '" + strTable + "') = 1 then ");
                strEM.AppendLine("(SELECT CASE WHEN GSTMissingFields = '' THEN '' ELSE GSTMissingFields +' for GST field ''" + EscapeSqlLiteral(sField) + "'' in edit layout " + bHB + " field of " + EscapeSqlLiteral(VName) + ".' END as GSTMissingFields FROM( ");
                // Inside the inner query a blank string means the field is fine; any non-zero
                // iDataTypeId yields the message that the data type must be Text.
                strEM.AppendLine("select CASE WHEN VF.sFieldName = '" + EscapeSqlLiteral(strfld) + "' THEN (case when F.iDataTypeId <> 0 then ' *Data Type must be [Text]' else '' end ) ");
                strEM.AppendLine("end AS GSTMissingFields ");
                strEM.AppendLine("from cCore_Vouchers_" + iYearId.ToString() + " V join cCore_VoucherFields_" + iYearId.ToString() + " VF on V.iVoucherType = VF.iVoucherType " +
                            "join cCore_Fields F on F.iFieldId=VF.iUniqueId where V.iVoucherType = " + iVoucherType.ToString() + " and VF.sFieldName = '" + EscapeSqlLiteral(strfld) + "' and bHeader in (" + bIntVal + ") ");
                strEM.AppendLine(")T) else ' **Field name [" + EscapeSqlLiteral(sField) + "] is missed in edit layout " + bHB + " field of " + EscapeSqlLiteral(VName) + " voucher.' END AS GSTMissingFields ");
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BL_General] CheckGSTFieldsValid : " + ex.Message);
                return strEM.Clear();
            }
            return (strEM);
        }


        /// <summary>
        /// Runs a query built by RetValidFldsQryByField and appends each non-blank first-column
        /// value to strEM as a line starting with "--&gt;". The same builder is returned, or null
        /// on failure with strError set.
        /// </summary>
        private StringBuilder RetMessageAfterExecuting(string strQ, ref string strError, ref StringBuilder strEM)
        {
            try
            {
                DataSet ds = objBLreg.GetData(strQ, ref error, 0);
                if (ds != null)
                {
                    for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                    {
                        if (!string.IsNullOrWhiteSpace(Convert.ToString(ds.Tables[0].Rows[i][0])))
                        {
                            // De-duplicates by searching the whole accumulated text, so a message
                            // is skipped when "-->" plus that message already appears anywhere,
                            // including as the start of a longer earlier line.
                            if (!strEM.ToString().Contains("-->" + Convert.ToString(ds.Tables[0].Rows[i][0])))
                                strEM.AppendLine("-->" + Convert.ToString(ds.Tables[0].Rows[i][0]));
                        }
                    }
                }
                else
                {
                    strError = error;
                    return null;
                }
            }
            catch (Exception ex)
            {
                strError = ex.Message;
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BL_General] RetMessageAfterExecuting : " + ex.Message);
                return null;
            }
            return (strEM);
        }



        /// <summary>
        /// Returns true when no voucher type has more than one section mapping among the checked
        /// base types; otherwise false with strError listing the voucher type names and an
        /// instruction to delete duplicates.
        /// </summary>
        private bool CheckSalPurRetExcMultipleExist(int iCompId, ref string strError)
        {
            try
            {
                BLPreferences bpref = new BLPreferences();
                string strErr = string.Empty;
                strError = string.Empty;
                List<VoucherMapping> lstVM = bpref.GetSectionsData(iCompId, ref strErr);

                // Voucher types derived from these base voucher types are the only ones whose
                // mappings are checked.
                List<IdNamePair> lstVoucherType = GetVTypesByBaseVType("6400,1792,2048,4096,3840,4608,4864", ref strErr, iCompId);
                if (lstVoucherType == null)
                {
                    strError = strErr;
                    return false;
                }
                lstVM = lstVM.Where(y => lstVoucherType.Any(x => x.ID == y.iVoucherType)).ToList();
                // Mappings to these four sections are left out, so a voucher type may carry one of
                // them alongside another section without being reported.
                lstVM = lstVM.Where(x => x.sSectionName != "CDNURPur" && x.sSectionName != "CDNURSal"  && x.sSectionName != "B2BUR" && x.sSectionName != "Tax Paid").ToList();
                // Dropping the first mapping of each voucher type leaves only types mapped more
                // than once. Example: type 5 mapped to B2B and B2CL and type 6 mapped to B2B only
                // leaves just 5's B2CL entry.
                lstVM = lstVM.GroupBy(s => s.iVoucherType).SelectMany(grp => grp.Skip(1)).ToList();
                // Collapses to one entry per voucher type so each name is listed once even with
                // three or more mappings.
                lstVM = lstVM.GroupBy(x => x.iVoucherType).Select(y => y.FirstOrDefault()).ToList();
                if (lstVM.Count > 0)
                {
                    for (int i = 0; i < lstVM.Count; i++)
                    {
                        string sVchTypeName = bpref.GetVoucherTypeName(iCompId, lstVM[i].iVoucherType);
                        // Builds "NameA, NameB" with a comma only between names.
                        strError = strError + ((string.IsNullOrEmpty(strError)) ? "" : ", ") + sVchTypeName;
                    }
                    strError = strError + " \n* Delete duplicate mappings for above voucher types in mapping.";
                    return false;
                }
            }
            catch (Exception ex)
            {
                strError = ex.Message;
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BL_General] CheckSalPurRetExcMultipleExist : " + ex.Message);
                SetLog.Log("Focus8GSTBL", DateTime.Now.ToString() + " CheckSalPurRetExcMultipleExist : " + ex.Message.ToString());
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns 3 when no section row matches, 1 or 0 from the bBTypeselection flag when one
        /// does, and -1 on failure with strError set.
        /// </summary>
        public int GetBusinessTypeFrom(int iVoucherType, string sSectionName, ref string strError)
        {
            int ibTypeSelection = 3;
            try
            {
                string sgetQ = "select bBTypeselection from cGST_Sections_" + GetiYearID.iYearID.ToString() + " where sSectionName = '" + EscapeSqlLiteral(sSectionName) + "' and iVoucherType = " + iVoucherType;
                DataSet ds = objBLreg.GetData(sgetQ, ref error, 0);
                if (ds != null)
                {
                    if (ds.Tables[0].Rows.Count > 0)
                        ibTypeSelection = Convert.ToInt16(Convert.ToBoolean(ds.Tables[0].Rows[0][0]));
                }
                else
                {
                    strError = error;
                    return -1;
                }
            }
            catch (Exception ex)
            {
                strError = ex.Message.ToString();
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BL_General] GetBusinessTypeFrom : " + ex.Message);
                return -1;
            }
            return ibTypeSelection;
        }



        /// <summary>
        /// Opens today's log file for the given name prefix through Process.Start; the date's
        /// slashes are replaced with dashes to form the file name. Returns an empty string on
        /// success and null on failure, with strErr set.
        /// </summary>
        public string GSTLogOpen(string sPath, ref string strErr)
        {
            try
            {
                string logpath = System.AppDomain.CurrentDomain.BaseDirectory.ToString() + "\\DradeVelLog\\" + sPath + DateTime.Now.ToShortDateString().Replace("/", "-") + ".txt";
                // A missing file for today makes Process.Start throw, so this path ends in the
                // catch.
                System.Diagnostics.Process.Start(logpath);
            }
            catch (Exception ex)
            {
                strErr = ex.Message.ToString();
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BL_General] GSTLogOpen : " + ex.Message);
                return null;
            }
            return "";
        }

        /// <summary>
        /// Same path rule as GSTLogOpen, but a failure only logs and returns null without reporting
        /// any message.
        /// </summary>
        public string OpenGSTExceptionLog(string sFileName, ref string strErr)
        {
            try
            {
                string logpath = System.AppDomain.CurrentDomain.BaseDirectory.ToString() + "\\DradeVelLog\\" + sFileName + DateTime.Now.ToShortDateString().Replace("/", "-") + ".txt";
                System.Diagnostics.Process.Start(logpath);
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BL_General] OpenGSTExceptionLog : " + ex.Message);
                return null;
            }
            return "";
        }

        /// <summary>
        /// Writes the entry and, when bOPen is set, opens the file; exceptions from either step are
        /// logged here and not rethrown.
        /// </summary>
        public void GSTRUploadLogOpen(string sTitle, string sMessage, string sFileName, bool bOPen)
        {
            try
            {
                GSTRUploadLog(sTitle, sMessage, sFileName);

                if (bOPen)
                {
                    GSTRLogOpen(sFileName);
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BL_General] GSTRUploadLogOpen : " + ex.Message);
            }
        }

        /// <summary>
        /// Replaces the named file with a single entry each call, because any existing file is
        /// deleted first. It has no try block, so IO errors reach the caller.
        /// </summary>
        public void GSTRUploadLog(string sTitle, string content, string sFileName)
        {
            string sPath = AppDomain.CurrentDomain.BaseDirectory.ToString() + "DradeVelLog";
            if (!Directory.Exists(sPath))
            {
                // The folder is created on demand so the FileStream below does not fail on a first
                // run.
                Directory.CreateDirectory(sPath);
            }

            if (File.Exists(sPath + "\\" + sFileName))
            {
                File.Delete(sPath + "\\" + sFileName);
            }

            string logpath = sPath + "\\" + sFileName;

            FileStream fs = new FileStream(logpath, FileMode.OpenOrCreate, FileAccess.ReadWrite);
            StreamWriter w = new StreamWriter(fs);
            // Seeking to the end only matters if the file exists; since it was just deleted,
            // writing starts at offset 0.
            w.BaseStream.Seek(0, SeekOrigin.End);

            // Every line break in the content gets the same date, time and title prefix. Example:
            // title T and content "A" newline "B" give two lines, each starting with the timestamp
            // and [T].
            content = content.Replace(Environment.NewLine, Environment.NewLine + DateTime.Now.ToShortDateString() + "-" + DateTime.Now.ToShortTimeString() + " [" + sTitle + "] ");
            w.WriteLine(DateTime.Now.ToShortDateString() + "-" + DateTime.Now.ToShortTimeString() + " [" + sTitle + "] " + content);
            w.Flush();
            w.Close();
        }

        /// <summary>
        /// Opens an existing file in DradeVelLog by exact name; exceptions from Process.Start
        /// propagate to the caller.
        /// </summary>
        public void GSTRLogOpen(string sFileName)
        {

            string sPath = AppDomain.CurrentDomain.BaseDirectory.ToString() + "DradeVelLog";
            if (!Directory.Exists(sPath))
            {
                Directory.CreateDirectory(sPath);
            }
            string logpath = sPath + "\\" + sFileName;

            Process.Start(logpath);
        }

        /// <summary>
        /// Writes HSNSAC and ProductCategory for each product master by iMasterId, one UPDATE per
        /// item. When GSTDBCreation.bLyte_Version is set nothing is written. The returned count
        /// stays 0 on every path.
        /// </summary>
        public int UpdateProductFields(int iCompId, List<clsMastersData> lstDetails, ref string strError)
        {
            int irowaffect = 0;
            try
            {
                if (GSTDBCreation.bLyte_Version)
                {


                }
                else
                {

                    for (int j = 0; j < lstDetails.Count; j++)
                    {
                        string sqry = string.Empty;
                        sqry = "update vmCore_Product set HSNSAC = '" + EscapeSqlLiteral(lstDetails[j].HSNSAC) + "',ProductCategory ='" + lstDetails[j].iPrdCategory +
                            "' where iMasterId =" + lstDetails[j].iMasterId;
                        // Each update runs separately against the given company; a failed
                        // statement does not stop the remaining items.
                        objBLreg.GetExecute(sqry, ref strError, iCompId);
                    }
                }
            }
            catch (Exception)
            {
                // Rethrows with the original stack, so exceptions here are not logged and the
                // caller must handle them.
                throw;
            }
            return irowaffect;
        }

        /// <summary>
        /// Updates GSTIN, business type, taxpayer type and state of one master row. A positive
        /// iSubLedger targets the sub-ledger view; zero or negative targets the account view.
        /// Exceptions are logged and returned in strError, never thrown.
        /// </summary>
        public void UpdateAccountFields(int CompanyId, int iSubLedger, clsMastersData objDetails, ref string strError)
        {
            try
            {
                string sqry = string.Empty;
                if (iSubLedger > 0)
                {
                    sqry = "update vmCore_SubLedger set GSTIN = '" + EscapeSqlLiteral(objDetails.GSTIN) + "',BusinessTypes ='" + objDetails.iBusinessType + "',TypeofTaxpayers ='" + objDetails.iTaxPayer +
                           "',GSTStateName ='" + objDetails.iStateCode + "' where iMasterId =" + objDetails.iMasterId;
                }
                else
                {
                    sqry = "update vmCore_Account set GSTIN = '" + EscapeSqlLiteral(objDetails.GSTIN) + "',BusinessTypes ='" + objDetails.iBusinessType + "',TypeofTaxpayers ='" + objDetails.iTaxPayer +
                           "',GSTStateName ='" + objDetails.iStateCode + "' where iMasterId =" + objDetails.iMasterId;
                }

                objBLreg.GetExecute(sqry, ref strError, CompanyId);
            }
            catch (Exception ex)
            {
                strError = ex.Message;
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BL_General] UpdateAccountFields : " + ex.Message);
            }
        }

        /// <summary>
        /// Looks up a voucher type id by its name in the current year's voucher table. Returns 0
        /// when no name matches and -1 on failure.
        /// </summary>
        public int GetVTypeByName(string Name, ref string strError)
        {
            string sError = string.Empty;
            try
            {
                int ivType = 0;
                // Uses a local error string, so the class-level error field used by other methods
                // is not touched here.
                DataSet ds = objBLreg.GetData("select iVoucherType from cCore_Vouchers_" + GetiYearID.iYearID.ToString() + " where sname='" + EscapeSqlLiteral(Name) + "'", ref sError, 0);
                if (ds != null)
                {
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        ivType = Convert.ToInt32(ds.Tables[0].Rows[0][0]);
                    }
                }
                else
                {
                    strError = sError;
                    return -1;
                }
                return ivType;
            }
            catch (Exception ex)
            {
                strError = ex.Message.ToString();
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BL_General] GetVTypeByName : " + ex.Message);
                return -1;
            }
        }

        /// <summary>
        /// Reads the GSTIN and voucher prefix kept in the GST extension table of a tag master.
        /// Example: vmCore_Branch gives [muCore_Branch_GST] joined to [mCore_Branch]. Voucherprefix
        /// is only written when a row is found; query failures and exceptions both return an empty
        /// string.
        /// </summary>
        public string GetRCMTagGSTIN(int iTagType, string sTagTableName, ref string Voucherprefix)
        {
            string GSTIN = string.Empty;
            string sError = string.Empty;
            try
            {
                string[] TableGrpName = sTagTableName.Split('_');
                // A name with no underscore leaves only one part, so this throws and the method
                // returns an empty GSTIN.
                string sGrpName = TableGrpName[1];
                string CompTableId = "Core";
                if (!string.IsNullOrWhiteSpace(TableGrpName[0]))
                {
                    // A blank first part keeps the default Core; otherwise every "vm" is removed
                    // from it to get the table group.
                    CompTableId = TableGrpName[0].Replace("vm", "");
                }
                // IsNull with 0 makes a NULL GSTIN come back as "0" instead of an empty string, so
                // callers see "0" for an unset value.
                string sqry = "select IsNull(mu.GSTIN,0) GSTIN,mu.Voucherprefix from " + QuoteSqlIdentifier("mu" + CompTableId + "_" + sGrpName + "_GST") + " mu JOIN " + QuoteSqlIdentifier("m" + CompTableId + "_" + sGrpName) + " m on m.iMasterId=mu.iMasterId where m.iMasterId=" + iTagType;

                DataSet ds = objBLreg.GetData(sqry, ref sError, 0);
                if (ds != null)
                {
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        GSTIN = Convert.ToString(ds.Tables[0].Rows[0]["GSTIN"]);
                        Voucherprefix = Convert.ToString(ds.Tables[0].Rows[0]["Voucherprefix"]);
                    }
                }

                return GSTIN;
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BL_General] GetRCMTagGSTIN : " + ex.Message);
                return GSTIN;
            }
        }


        /// <summary>
        /// Like GetRCMTagGSTIN but always uses the Core tables, whatever the first part of the
        /// table name is, and returns only the voucher prefix or an empty string.
        /// </summary>
        public string GetRCMVoucherPrx(int iTagType, string sTagTableName)
        {
            string Voucherprefix = string.Empty;
            string sError = string.Empty;
            try
            {
                string[] TableGrpName = sTagTableName.Split('_');
                string sGrpName = TableGrpName[1];
                string sqry = "select mu.Voucherprefix from " + QuoteSqlIdentifier("muCore_" + sGrpName + "_GST") + " mu JOIN " + QuoteSqlIdentifier("mCore_" + sGrpName) + " m on m.iMasterId=mu.iMasterId where m.iMasterId=" + iTagType;

                DataSet ds = objBLreg.GetData(sqry, ref sError, 0);
                if (ds != null)
                {
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        Voucherprefix = Convert.ToString(ds.Tables[0].Rows[0][0]);
                    }
                }

                return Voucherprefix;
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BL_General] GetRCMVoucherPrx : " + ex.Message);
                return Voucherprefix;
            }
        }


        /// <summary>
        /// Returns the parent id of master iTagType as read from the given tag table, or 0 when no
        /// row is found or on any failure.
        /// </summary>
        public int GetGroupTagId(int iTagType, string sTagTableName)
        {
            int iGTagId = 0;
            string sError = string.Empty;
            try
            {
                string[] TableGrpName = sTagTableName.Split('_');
                string sGrpName = TableGrpName[1];
                string sqry = "select v.iParentId from " + QuoteSqlIdentifier(sTagTableName) + " v JOIN " + QuoteSqlIdentifier("mCore_" + sGrpName) + " m on m.iMasterId = v.iMasterId where m.iMasterId =" + iTagType;
                DataSet ds = objBLreg.GetData(sqry, ref sError, 0);
                if (ds != null)
                {
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        iGTagId = Convert.ToInt32(ds.Tables[0].Rows[0][0]);
                    }
                }

                return iGTagId;
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BL_General] GetGroupTagId : " + ex.Message);
                return iGTagId;
            }
        }

        /// <summary>
        /// Returns the ids of every master whose parent is iTagType, joined with commas. Example:
        /// rows 11, 12 and 15 give "11,12,15", the form ToIdList accepts. No children gives an
        /// empty string.
        /// </summary>
        public string GetRCMTagMasterIds(int iTagType, string sTagTableName)
        {
            string MasterIds = string.Empty;
            string sError = string.Empty;
            try
            {
                string[] TableGrpName = sTagTableName.Split('_');
                string sGrpName = TableGrpName[1];
                // The join keeps only children whose parent row exists in the group's master
                // table.
                string sqry = "select d.iMasterId from " + QuoteSqlIdentifier(sTagTableName) + " d JOIn " + QuoteSqlIdentifier("mCore_" + sGrpName) + " m on m.iMasterId = d.iParentId where d.iParentId = "+ iTagType;
                
                DataSet ds = objBLreg.GetData(sqry, ref sError, 0);
                if (ds != null)
                {
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                        {                            
                            if (i == 0)
                            {
                                MasterIds = Convert.ToString(ds.Tables[0].Rows[i][0]);
                            }
                            else
                            {
                                MasterIds = MasterIds + "," + Convert.ToString(ds.Tables[0].Rows[i][0]); ;
                            }
                        }
                    }
                }

                return MasterIds;
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BL_General] GetRCMTagMasterIds : " + ex.Message);
                return MasterIds;
            }
        }

        /// <summary>
        /// Finds the voucher type with abbreviation RCM and, when it exists, returns
        /// CheckVoucherHdrBodyFldsExist's result for its VNo field with flag 1. Returns 0 when no
        /// RCM type exists.
        /// </summary>
        public int PostRCMDataonlyOnce(int iCompId)
        {
            int iRCMPost = 0; string sErrMsg = string.Empty;
            int iRCM = GetVoucherTypebyAbbr(iCompId, "RCM");
            if (iRCM != 0)
            {
                iRCMPost = CheckVoucherHdrBodyFldsExist(iRCM, ("VNo"), 1, ref sErrMsg);
            }
            return iRCMPost;
        }

        /// <summary>
        /// Returns 1 when an RCM voucher type exists and has no entries in the current year's
        /// header table, and 0 when it has entries or no RCM type exists. It has no try block, so
        /// exceptions propagate.
        /// </summary>
        public int GetRCMData(int iCompId)
        {
            int iRCMPost = 0; string sErrMsg = string.Empty;
            int iRCM = GetVoucherTypebyAbbr(iCompId, "RCM");
            if (iRCM != 0)
            {
                // The query yields icount 1 when any header of that type exists, and the method
                // inverts it below.
                string sQry = "select case when Count(*) > 0 then 1 else 0 end icount from tCore_Header_" + GetiYearID.iYearID.ToString()
                          + " h JOIN cCore_Vouchers_" + GetiYearID.iYearID.ToString()
                          + " v on h.iVoucherType=v.iVoucherType where h.iVoucherType=" + iRCM;
                DataSet ds = objBLreg.GetData(sQry, ref sErrMsg, 0);
                if (ds != null)
                {
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        iRCMPost = Convert.ToInt32(ds.Tables[0].Rows[0]["icount"]);
                    }
                }
                // A failed query leaves iRCMPost at 0, so it also returns 1, the same as having no
                // entries.
                if (iRCMPost == 0)
                {
                    return 1;
                }
                else
                {
                    return 0;
                }
            }
            else
                return 0;
        }


        /// <summary>
        /// Reads the self-invoice-posted flag and iTag from the company's preference row. Returns 1
        /// or 0; sMTag is only set when the row exists. A missing row or any failure returns 0.
        /// </summary>
        public int GetSelfInvPosted(string sCompanyCode, ref string sMTag)
        {
            string sError = ""; int iSelfInvPosted = 0;
            try
            {
                string sPosted = string.Empty;
                string sTag = string.Empty;
                string sQry = "select bSelfInvoicesPosted,iTag from cGST_Preferences where sCompanyCode='"+ EscapeSqlLiteral(sCompanyCode) + "'";
                DataSet ds = objBLreg.GetData(sQry, ref sError, 0);
                if (ds != null)
                {
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        iSelfInvPosted = Convert.ToInt32(Convert.ToBoolean(ds.Tables[0].Rows[0][0]));
                        sTag = Convert.ToString(ds.Tables[0].Rows[0][1]);
                        sMTag = sTag;
                    }                        
                }
            }
            catch (Exception ex)
            {                
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BL_General] GetSelfInvPosted : " + ex.Message);
                return 0;
            }
            return iSelfInvPosted;
        }


        /// <summary>
        /// Returns the distinct voucher numbers of the given voucher type. Without bReverseCharge
        /// every voucher of the type in the year is returned with no date filter; with it only
        /// those in the date range, inclusive, that hold a category 4 product for the given vendor.
        /// With the default dates of 0 only vouchers dated 0 can match.
        /// </summary>
        public List<string> GetSelfInvoiceVoucherNos(int iRCMVType,bool bReverseCharge = false,int iStartDate=0, int iEndDate=0,int iVendor=0)
        {
            string sErrMsg = string.Empty;
            List<string> lstVchNos = new List<string>();
            try
            {
                string sQry = string.Empty;
                if (bReverseCharge)
                {
                    // mup is a LEFT JOIN, but the WHERE on mup.ProductCategory = 4 still drops
                    // lines whose product has no GST row.
                    sQry = "select distinct header.sVoucherNo from tCore_Header_" + GetiYearID.iYearID.ToString() + " header join tCore_HeaderData" + iRCMVType.ToString() + "_" + GetiYearID.iYearID.ToString() + " temp on header.iHeaderId=temp.iHeaderId Join tCore_Data_" + GetiYearID.iYearID.ToString()
                        + " data on header.iHeaderId = data.iHeaderId join tCore_Indta_" + GetiYearID.iYearID.ToString() + " indta on indta.iBodyId = data.iBodyId left join muCore_Product_GST mup on indta.iProduct = mup.iMasterId where header.iVoucherType = " + iRCMVType
                        + " and header.iDate between " + iStartDate + " and " + iEndDate + " and mup.ProductCategory = 4 and temp.VendorAC=" + iVendor;
                }
                else
                {
                    sQry = "select distinct header.sVoucherNo from tCore_Header_" + GetiYearID.iYearID.ToString() + " header "
                        + " JOIN cCore_Vouchers_" + GetiYearID.iYearID.ToString() + " cv on header.iVoucherType = cv.iVoucherType where header.iVoucherType = " + iRCMVType;
                }
                DataSet ds = objBLreg.GetData(sQry, ref sErrMsg, 0);
                if (ds != null)
                {
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        for (int dr = 0; dr < ds.Tables[0].Rows.Count; dr++)
                        {
                            // DISTINCT gives one entry per voucher even when several of its lines
                            // match.
                            lstVchNos.Add(Convert.ToString(ds.Tables[0].Rows[dr]["sVoucherNo"]));
                        }
                    }
                }

                return lstVchNos;
            }
            catch (Exception ex)
            {                
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BL_General] GetSelfInvoiceVoucherNos : " + ex.Message);
                return lstVchNos;
            }
        }

        /// <summary>
        /// Returns distinct voucher numbers of the type across the whole year table, with no date
        /// filter. bRCMMonthly selects vouchers with a category 4 product; otherwise those with
        /// category 0 or 1. The inner join to muCore_Product_GST excludes lines whose product has
        /// no GST row.
        /// </summary>
        public List<string> GetExistSelfInvoiceVoucherNos(int iRCMVType, bool bRCMMonthly)
        {
            string sErrMsg = string.Empty;
            List<string> lstVchNos = new List<string>();
            try
            {
                string sQry = string.Empty;
                if (bRCMMonthly)
                {
                    sQry = "select distinct header.sVoucherNo from tCore_Header_" + GetiYearID.iYearID.ToString() + " header join tCore_Data_" + GetiYearID.iYearID.ToString() 
                        + " data on header.iHeaderId = data.iHeaderId join tCore_Indta_" + GetiYearID.iYearID.ToString() + " indta on indta.iBodyId = data.iBodyId join muCore_Product_GST mup on indta.iProduct = mup.iMasterId"
                        + " where header.iVoucherType = " + iRCMVType + " and mup.ProductCategory = 4";
                }
                else
                {
                    sQry = "select distinct header.sVoucherNo from tCore_Header_" + GetiYearID.iYearID.ToString() + " header join tCore_Data_" + GetiYearID.iYearID.ToString()
                       + " data on header.iHeaderId = data.iHeaderId join tCore_Indta_" + GetiYearID.iYearID.ToString() + " indta on indta.iBodyId = data.iBodyId join muCore_Product_GST mup on indta.iProduct = mup.iMasterId"
                       + " where header.iVoucherType = " + iRCMVType + " and (mup.ProductCategory = 0 or mup.ProductCategory = 1)";
                }
                DataSet ds = objBLreg.GetData(sQry, ref sErrMsg, 0);
                if (ds != null)
                {
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        for (int dr = 0; dr < ds.Tables[0].Rows.Count; dr++)
                        {
                            lstVchNos.Add(Convert.ToString(ds.Tables[0].Rows[dr]["sVoucherNo"]));
                        }
                    }
                }

                return lstVchNos;
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BL_General] GetSelfInvoiceVoucherNos : " + ex.Message);
                return lstVchNos;
            }
        }


        /// <summary>
        /// Returns a comma-separated list of RCM voucher numbers in the date range, or an empty
        /// string when none match or on failure. sErrMsg is set only when an exception occurs;
        /// query failures just leave the list empty.
        /// </summary>
        public string GetRCMSelfInvoiceExistsVoucherNo(int iCompId, bool bReverseCharge, int iStartDate, int iEndDate, string sCondition, ref string sErrMsg, string sVendorMasterIds = "")
        {
            string sRCMVchNos = string.Empty;string sError = string.Empty;
            int iRCM = 0;
            try
            {
                // The RCM voucher type is found by abbreviation; when none exists iRCM stays 0 and
                // that value is used in the table name and filter below.
                string sQry = "SELECT iVoucherType FROM cCore_Vouchers_" + GetiYearID.iYearID.ToString() + " where sAbbr = 'RCM'" ;
                DataSet ds = objBLreg.GetData(sQry, ref sError, 0);
                if(ds != null)
                {
                    if(ds.Tables[0].Rows.Count > 0)
                    {
                        iRCM = Convert.ToInt32(ds.Tables[0].Rows[0]["iVoucherType"]);
                    }
                }

                bool bSubledger = false;
                if(IsSubLedgerEnabledOnGST(iCompId))
                {
                    bSubledger = true;
                }

                StringBuilder stb = new StringBuilder();
                stb.AppendFormat("SELECT DISTINCT header.iVoucherType,header.sVoucherNo");
                stb.AppendFormat(" FROM tCore_Header_{0} header", GetiYearID.iYearID);
                stb.AppendFormat(" JOIN tCore_Data_{0} data on data.iHeaderId = header.iHeaderId JOIN cCore_Vouchers_{0} cv on cv.iVoucherType = header.iVoucherType", GetiYearID.iYearID);
                stb.AppendFormat(" JOIN tCore_Indta_{0} indta on indta.iBodyId = data.iBodyId LEFT JOIN muCore_Product_GST mup on indta.iProduct = mup.iMasterId", GetiYearID.iYearID);
                stb.AppendFormat(" LEFT JOIN tCore_HeaderData{1}_{0} theader on header.iHeaderId = theader.iHeaderId", GetiYearID.iYearID, iRCM);
                // The line-tag join is added only with sub-ledgers enabled, since only that branch
                // filters vendors by tag column iTag50.
                if (bSubledger)
                {
                    //Subledger enabled
                    stb.AppendFormat(" LEFT JOIN tCore_Data_Tags_{0} subledgertag ON (subledgertag.iBodyId = data.iBodyId)", GetiYearID.iYearID);
                }
                stb.AppendFormat(" WHERE header.iDate BETWEEN {0} and {1}", iStartDate, iEndDate);
                stb.AppendFormat(" AND header.iVoucherType = {0}", iRCM);
                // sCondition is inserted as is after the type filter, so it must begin with its
                // own AND or be empty.
                stb.AppendFormat(" {0}",sCondition);
                
                if (bReverseCharge)
                {
                    if (bSubledger)
                    {
                        if(string.IsNullOrEmpty(sVendorMasterIds))
                        {
                            // Without vendor ids every category 4 voucher in the range matches,
                            // whichever sub-ledger tag its lines carry.
                            stb.AppendFormat(" AND (mup.ProductCategory = 4)");
                        }
                        else
                        {
                            stb.AppendFormat(" AND (mup.ProductCategory = 4) AND subledgertag.iTag{0} IN ({1})", 50, ToIdList(sVendorMasterIds));
                        }
                    }
                    else
                    {
                        if(string.IsNullOrEmpty(sVendorMasterIds))
                        {
                            // Without vendor ids only vouchers with no vendor set, NULL or 0, are
                            // returned.
                            stb.AppendFormat(" AND (mup.ProductCategory = 4) AND (theader.VendorAC IS NULL or theader.VendorAC=0)");
                        }
                        else
                        {
                            // ToIdList turns the ids into integers only, so the IN list holds just
                            // numbers and commas.
                            stb.AppendFormat(" AND (mup.ProductCategory = 4) AND theader.VendorAC IN (" + ToIdList(sVendorMasterIds) +")");
                        }
                    }
                }
                else
                {
                    // Rows with no product GST row have a NULL category, which fails this
                    // comparison, so they are excluded here as well.
                    stb.AppendFormat(" AND (mup.ProductCategory <> 4)");
                }
                DataSet dt = objBLreg.GetData(stb.ToString(), ref sError, 0);
                if (dt != null)
                {
                    if (dt.Tables[0].Rows.Count > 0)
                    {
                        for (int dr = 0; dr < dt.Tables[0].Rows.Count; dr++)
                        {
                            // Only the first number goes in without a comma. Since the type is
                            // fixed, DISTINCT on type and number gives each number once.
                            if(string.IsNullOrEmpty(sRCMVchNos))
                            {
                                sRCMVchNos = Convert.ToString(dt.Tables[0].Rows[dr]["sVoucherNo"]);
                            }
                            else
                            {
                                sRCMVchNos = sRCMVchNos + ","+ Convert.ToString(dt.Tables[0].Rows[dr]["sVoucherNo"]);
                            }
                        }
                    }
                }

                return sRCMVchNos;
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BL_General] GetSelfInvoiceVoucherNos : " + ex.Message);
                sErrMsg = ex.Message;
                return string.Empty;
            }
        }
    }
}
