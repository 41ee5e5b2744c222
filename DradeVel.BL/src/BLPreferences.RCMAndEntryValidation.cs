/*
 * Gathers reverse-charge and GST return data for one company and the current financial year by
 * building SQL strings and running them through objBLReg.GetData or GetExecute. Table names carry
 * the year id from GetiYearID.iYearID as a suffix, so every query reads only that year's tables.
 * One method reads the self-invoice lines of one RCM voucher. Others list voucher types by GST
 * section, register the reverse-charge trigger modules on a voucher type, delete self-invoice
 * vouchers, and find a voucher prefix by climbing a master hierarchy. Errors are logged to one log
 * file and come back as empty, null or zero results, not as exceptions.
 */
using Focus.Common.DataStructs;
using Focus.Conn;
using DradeVel.DataStructs;
using Focus.Masters.BL;
using Focus.Transactions.BL;
using Focus.Transactions.DataStructs;
using FControls;
using System;
using SetLog = TelsaRix.Schema.SetLog;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Web;
using System.Windows;

namespace DradeVel.BL
{
    public partial class BLPreferences
    {
        
        /// <summary>
        /// Reads every line of one voucher whose type has the abbreviation "RCM" and turns each row
        /// into a ClsRMCVoucherData. When no such voucher type exists, the result is an empty list.
        /// On an exception, the rows already added stay in the list, the message goes to strError,
        /// and that partial list is returned.
        /// </summary>
        public List<ClsRMCVoucherData> GetSelfInvoicesData(int iCompId, string sVoucherNo, ref string strError)
        {
            string sTable = string.Empty;
            List<ClsRMCVoucherData> lstReturn = new List<ClsRMCVoucherData>();
            try
            {
                StringBuilder sResult = new StringBuilder();
                // The voucher type id also names the type-specific tables
                // tCore_HeaderData{type}_{year} and tCore_Data{type}_{year} joined below, so every
                // later step depends on it being positive.
                int iVType = objBLGen.GetVoucherTypebyAbbr(iCompId,"RCM");
                if (iVType > 0)
                {
                    bool bSubLedgerEnabled = false;
                    if (iCompId > 0)
                    {
                        if (objBLGen.IsSubLedgerEnabledOnGST(iCompId))
                        {
                            bSubLedgerEnabled = true;
                        }
                    }

                    int iYearId = GetiYearID.iYearID;
                    // ISNULL turns a missing date or vendor account into 0 and a missing narration
                    // into an empty string, so the Convert calls in the row loop do not meet
                    // DBNull for those columns.
                    sResult.AppendFormat("SELECT v.sName VName,h.iVoucherType VType,h.sVoucherNo InvNo,ISNULL(h.iDate, 0) InvDate,d.iFaTag,d.iBookNo,ISNULL(sNarration,'') sNarration,ISNULL(VendorAC,0) VendorAC,");
                    // The subledger column is selected only when the matching joins are added
                    // further down. Otherwise a constant 0 keeps the iSubLedger column present, so
                    // the row mapping is the same in both cases.
                    if (bSubLedgerEnabled)
                    {
                        sResult.AppendFormat("subledger.iMasterId iSubLedger,");
                    }
                    else
                    {
                        sResult.AppendFormat("0 iSubLedger,");
                    }
                    // ABS and CAST to decimal(20,2) give quantity and gross as positive values
                    // rounded to two places. For example, a stored -12.345 comes back as 12.35
                    // under SQL Server's rounding cast.
                    sResult.AppendFormat("ISNULL(a.iProduct,0) iProduct,ISNULL(a.iUnit,0) iUnit,ISNULL(CAST(ABS(a.fQuantityInBase) as decimal(20,2)),0) Quantity,ISNULL(CAST(ABS(a.mGross) as decimal(20, 2)),0) Gross,");
                    // The three input tax columns of the body screen data are read as CGST, SGST
                    // and IGST in that order, and a line without screen data gives 0 for each.
                    sResult.AppendFormat("CAST(ISNULL(TBS.mInput0,0) as decimal(20,2)) CGST,CAST(ISNULL(TBS.mInput1,0) as decimal(20,2)) SGST,CAST(ISNULL(TBS.mInput2,0) as decimal(20,2)) IGST,");
                    sResult.AppendFormat("ISNULL(tbody.BillNo, '') as BillNo,ISNULL(tbody.BillDate,0) BillDate,ISNULL(tbody.VNO, '') as VNo,ISNULL(tbody.Remarks, '') as Remarks");
                    sResult.AppendFormat(" FROM tCore_Header_{0} h ", iYearId);
                    sResult.AppendFormat(" JOIN cCore_Vouchers_{0} v on v.iVoucherType=h.iVoucherType ", iYearId);
                    sResult.AppendFormat(" JOIN tCore_Data_{0} d on d.iHeaderId=h.iHeaderId ", iYearId);
                    // The item and screen data joins are LEFT joins, so a line with no item still
                    // returns a row, with product, unit, quantity and gross at 0.
                    sResult.AppendFormat(" LEFT JOIN tCore_Indta_{0} a on a.iBodyId= d.iBodyId ", iYearId);
                    sResult.AppendFormat(" LEFT JOIN tCore_HeaderData{0}_{1} theader  ON theader.iHeaderId = h.iHeaderId", iVType, iYearId);
                    sResult.AppendFormat(" LEFT JOIN tCore_Data{0}_{1} tbody  ON tbody.iBodyId = d.iBodyId", iVType, iYearId);
                    sResult.AppendFormat(" LEFT JOIN tCore_IndtaBodyScreenData_{0} TBS on TBS.iBodyId=d.iBodyId", iYearId);
                    if (bSubLedgerEnabled)
                    {
                        //iTag50
                        sResult.AppendFormat(" LEFT JOIN tCore_Data_Tags_{0} subledgertag ON (subledgertag.iBodyId = d.iBodyId)", iYearId);//left join to support Items and vendor account
                        // Format index {1} takes the second argument, so this produces
                        // subledgertag.iTag50 and the year id passed as {0} is not used in this
                        // fragment.
                        sResult.AppendFormat(" LEFT JOIN vmCore_SubLedger subledger ON subledger.iMasterId = subledgertag.iTag{1} ", iYearId, 50);
                    }
                    // Single quotes in the voucher number are doubled so that the value stays
                    // inside the quoted literal. A null voucher number becomes an empty string,
                    // which matches no voucher.
                    sResult.AppendFormat(" WHERE h.iVoucherType={0} AND h.sVoucherNo='{1}'", iVType, (sVoucherNo ?? string.Empty).Replace("'", "''"));
                    if (bSubLedgerEnabled)
                    {
                        // With the subledger joins in place, rows are kept only when the linked
                        // subledger has no tree id or no subledger matched at all.
                        sResult.AppendFormat(" AND (ISNULL(subledger.iTreeId, 0) = 0)");
                    }
                    string sSQL = sResult.ToString();

                    // sTable is passed by reference as the error or table argument of GetData and
                    // is not read again afterwards.
                    DataSet ds = objBLReg.GetData(sSQL, ref sTable, iCompId);

                    if (ds != null)
                    {
                        if (ds.Tables.Count > 0)
                        {
                            for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                            {
                                ClsRMCVoucherData objRMCVData = new ClsRMCVoucherData();

                                DataRow dr = ds.Tables[0].Rows[i];
                                objRMCVData.iVoucherType=Convert.ToInt32(dr["VType"]);
                                objRMCVData.Date = Convert.ToInt32(dr["InvDate"]);
                                objRMCVData.sVoucherName = Convert.ToString(dr["VName"]);
                                objRMCVData.sVNO = Convert.ToString(dr["InvNo"]);
                                objRMCVData.sBillNo = Convert.ToString(dr["BillNo"]);
                                objRMCVData.iBillDate = Convert.ToInt32(dr["BillDate"]);
                                // The vendor account column is stored in iBookNo, not the iBookNo
                                // column selected from the body data.
                                objRMCVData.iBookNo = Convert.ToInt32(dr["VendorAC"]);
                                objRMCVData.sCutsVendor = "";
                                objRMCVData.iSubLedger = Convert.ToInt32(dr["iSubLedger"]);
                                objRMCVData.Amount = Convert.ToDecimal(dr["Gross"]);
                                objRMCVData.iProductCode = Convert.ToInt32(dr["iProduct"]);
                                objRMCVData.iUnits = Convert.ToInt32(dr["iUnit"]);
                                objRMCVData.dQty = Convert.ToDecimal(dr["Quantity"]);
                                objRMCVData.CGST = Convert.ToDecimal(dr["CGST"]);
                                objRMCVData.SGST = Convert.ToDecimal(dr["SGST"]);
                                objRMCVData.IGST = Convert.ToDecimal(dr["IGST"]);
                                objRMCVData.snarration = Convert.ToString(dr["sNarration"]);
                                objRMCVData.sRemarks = Convert.ToString(dr["Remarks"]);
                                objRMCVData.iTagValue = Convert.ToInt32(dr["iFaTag"]);
                                objRMCVData.SelfInvVoucherNo = Convert.ToString(dr["VNo"]);
                                lstReturn.Add(objRMCVData);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Almeno8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] GetSelfInvoicesData : " + ex.Message);
                strError = ex.Message;
            }
            return lstReturn;
        }
        /// <summary>
        /// Lists voucher types for reverse charge, each tagged by source. Types from the 'Reverse
        /// Charge (UR Dealer)' section get tag 1 when their masked type equals 4864 and tag 0
        /// otherwise. The voucher type with abbreviation 'RCM' gets tag 2.
        /// </summary>
        public List<IdNameTag> GetRCMVouchersSections(int iCompId, ref string sErrMsg)
        {
            int iYearId = GetiYearID.iYearID;
            List<IdNameTag> objReturn = new List<IdNameTag>();
            try
            {
                string strErrMsg = string.Empty;
                // iVoucherType&0xff00 keeps only the high byte of the type. For example, 0x1305
                // masks to 0x1300, which is 4864, so it passes the IN filter and gets PurPmtType
                // 1. UNION removes duplicate rows across both halves.
                string strSql = "SELECT distinct s.iVoucherType,v.sName,CASE WHEN (s.iVoucherType&0xff00 = 4864) THEN 1 ELSE 0 END as PurPmtType FROM cGST_Sections_" + GetiYearID.iYearID.ToString() + " s JOIN cCore_Vouchers_" + GetiYearID.iYearID.ToString() + " v on v.iVoucherType = s.iVoucherType WHERE s.sSectionName = 'Reverse Charge (UR Dealer)' AND s.iVoucherType&0xff00 in (768,1280,2304,2560,7936,8192,4864) AND (s.iNatureOfDocument <> 2) UNION SELECT distinct iVoucherType,sName,2 as PurPmtType FROM cCore_Vouchers_" + GetiYearID.iYearID.ToString() + " WHERE sAbbr = 'RCM'";
                DataSet ds = objBLReg.GetData(strSql, ref strErrMsg, iCompId);
                // An empty result leaves the list empty, and the caller gets the same empty list
                // it would get from a failed query.
                if (ds.Tables[0].Rows.Count > 0)
                {
                    for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                    {
                        IdNameTag objIDName = new IdNameTag();
                        objIDName.ID = Convert.ToInt32(ds.Tables[0].Rows[i]["iVoucherType"]);
                        objIDName.Name = Convert.ToString(ds.Tables[0].Rows[i]["sName"]);
                        objIDName.Tag = Convert.ToInt32(ds.Tables[0].Rows[i]["PurPmtType"]);
                        objReturn.Add(objIDName);
                    }
                }
                return objReturn;
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Almeno8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] GetRCMVouchersSections : " + ex.Message);
                sErrMsg = ex.Message;
                return objReturn;
            }
        }
        /// <summary>
        /// Registers two external modules on voucher type iVType, then sets detailed posting on
        /// that type. The return value is the result of that final update. sErr is set to "RCM
        /// Trigger Not Inserted" when the last registration call did not return 1.
        /// </summary>
        public int IsTriggerRCM(int iCompId, int iVType, string sFunctionName, ref string sErr, string swebURL = "")
        {
            int iYearId = GetiYearID.iYearID;
            int iSaved = 0;
            try
            {
                string strErrMsg = string.Empty;
                string strCreate = string.Empty;
                // A non-null AppDomainAppId means the code runs inside an ASP.NET application.
                // That host gets script modules (module type 3), and any other host gets methods
                // in DradeVel.UI.dll (module type 0).
                if (HttpRuntime.AppDomainAppId != null)                
                {
                    //Scripts
                    strCreate = "IF NOT EXISTS(select * from cCore_ExternalModule where sModuleName = 'NorvaRa/Scripts/Triggers/RCMExceed.js' and iModuleType = 3 and iLinkTypeId = " + iVType + ") BEGIN" +
                                   " DECLARE @iCallingOrder int SELECT @iCallingOrder = ISNULL(max(iCallingOrder) + 1, 1) from cCore_ExternalModule where iLinkTypeId=" + iVType + ""
                                    + " INSERT INTO cCore_ExternalModule(iOnEvent, sButton, iModuleType, sModuleName, sClassName, sFunctionName, iCallingOrder, iLinkTypeId, iLinkType, iAvailableIn, iExecuteOnServer) VALUES(3, '', 3, 'NorvaRa/Scripts/Triggers/RCMExceed.js', '', 'RCMExceedPost', @iCallingOrder, " + iVType + ", 5,0, 0) END";
                    // iSaved is overwritten by each call, so only the second script insert decides
                    // whether the check below sets the error.
                    iSaved = objBLReg.GetExecute(strCreate, ref strErrMsg, iCompId);
                    strCreate = "IF NOT EXISTS(select * from cCore_ExternalModule where sModuleName = 'NorvaRa/Scripts/Triggers/ReverseChargeDelete.js' and iModuleType=3 and iLinkTypeId=" + iVType + ") BEGIN" +
                                   " DECLARE @iCallingOrder int SELECT @iCallingOrder = ISNULL(max(iCallingOrder) + 1, 1) from cCore_ExternalModule where iLinkTypeId=" + iVType + ""
                                    + " INSERT INTO cCore_ExternalModule(iOnEvent, sButton, iModuleType, sModuleName, sClassName, sFunctionName, iCallingOrder, iLinkTypeId, iLinkType,iAvailableIn, iExecuteOnServer) VALUES(5, '', 3, 'NorvaRa/Scripts/Triggers/ReverseChargeDelete.js', '', 'RCMDelete', @iCallingOrder, " + iVType + ", 5, 0, 0) END";
                    iSaved = objBLReg.GetExecute(strCreate, ref strErrMsg, iCompId);

                }
                else
                {
                    //Dlls
                    strCreate = "IF NOT EXISTS(select * from cCore_ExternalModule where sFunctionName = 'ReverseChargeExceed' and iLinkTypeId=" + iVType + ") BEGIN" +
                                   " DECLARE @iCallingOrder int SELECT @iCallingOrder = ISNULL(max(iCallingOrder) + 1, 1) from cCore_ExternalModule where iLinkTypeId=" + iVType + ""
                                    + " INSERT INTO cCore_ExternalModule(iOnEvent, sButton, iModuleType, sModuleName, sClassName, sFunctionName, iCallingOrder, iLinkTypeId, iLinkType, iExecuteOnServer) VALUES(3, '', 0, 'DradeVel.UI.dll', 'ClsDradeVel', 'ReverseChargeExceed', @iCallingOrder, " + iVType + ", 5, 0) END";
                    iSaved = objBLReg.GetExecute(strCreate, ref strErrMsg, iCompId);
                    strCreate = "IF NOT EXISTS(select * from cCore_ExternalModule where sFunctionName = 'ReverseChargeDelete' and iLinkTypeId=" + iVType + ") BEGIN" +
                                   " DECLARE @iCallingOrder int SELECT @iCallingOrder = ISNULL(max(iCallingOrder) + 1, 1) from cCore_ExternalModule where iLinkTypeId=" + iVType + ""
                                    + " INSERT INTO cCore_ExternalModule(iOnEvent, sButton, iModuleType, sModuleName, sClassName, sFunctionName, iCallingOrder, iLinkTypeId, iLinkType, iExecuteOnServer) VALUES(5, '', 0, 'DradeVel.UI.dll', 'ClsDradeVel', 'ReverseChargeDelete', @iCallingOrder, " + iVType + ", 5, 0) END";
                    iSaved = objBLReg.GetExecute(strCreate, ref strErrMsg, iCompId);
                }


                // A failed or skipped insert does not stop the method. The detailed posting update
                // still runs, and its result replaces iSaved.
                if (iSaved != 1)
                {
                    sErr = "RCM Trigger Not Inserted";
                    FConvert.LogFile("Almeno8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] IsTriggerRCM : " + strErrMsg);
                }
                // Sets detailed posting on the same voucher type in the year's voucher table.
                // RCMEnableDetailPosting runs this same update on its own.
                string str = "update cCore_Vouchers_" + iYearId.ToString() + " set bDetailedPosting = 1 where iVoucherType = " + iVType + "";
                iSaved = objBLReg.GetExecute(str, ref strErrMsg, iCompId);
                return iSaved;
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Almeno8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] IsTriggerRCM : " + ex.Message);
                return iSaved;
            }
        }
        /// <summary>
        /// Runs only the detailed posting update done at the end of IsTriggerRCM and returns the
        /// GetExecute result, or 0 when an exception is caught.
        /// </summary>
        public int RCMEnableDetailPosting(int iCompId, int iVType, ref string sErr, string swebURL = "")
        {
            int iYearId = GetiYearID.iYearID;
            int iSaved = 0;
            try
            {
                string strErrMsg = string.Empty;
                string str = "update cCore_Vouchers_" + iYearId.ToString() + " set bDetailedPosting = 1 where iVoucherType = " + iVType + "";
                iSaved = objBLReg.GetExecute(str, ref strErrMsg, iCompId);
                return iSaved;
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Almeno8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] RCMEnableDetailPosting : " + ex.Message);
                return iSaved;
            }
        }
        /// <summary>
        /// Returns 1 when voucher type iVType has at least one section detail row under 'Reverse
        /// Charge (UR Dealer)' and its masked type equals 768. Otherwise it returns 0, including
        /// after a caught exception.
        /// </summary>
        public int IsPurchseURDorNot(int iCompId, int iVType)
        {
            int iYearId = GetiYearID.iYearID;
            int iRCMFlag = 0;
            try
            {
                string strErrMsg = string.Empty;
                // COUNT always yields exactly one row, so the result is decided by the CASE value,
                // not by the row count checked below.
                string str = "select  CASE WHEN COUNT(1) > 0 THEN 1 ELSE 0 END AS  Vouchers from cGST_Sections_" + iYearId.ToString() +
                    " s   Join cGST_Sectiondetails_" + iYearId.ToString() + " sd on s.iSId = sd.iSId Join cCore_Vouchers_" + iYearId.ToString() + " v on v.iVoucherType = s.iVoucherType where v.iVoucherType&0xff00 in (768) and v.iVoucherType =" + iVType.ToString() + "  and sSectionName = 'Reverse Charge (UR Dealer)'";
                DataSet ds = objBLReg.GetData(str, ref strErrMsg, iCompId);
                if (ds != null)
                {
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        iRCMFlag = Convert.ToInt32(ds.Tables[0].Rows[0][0]);
                    }
                }
                return iRCMFlag;
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Almeno8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] IsTriggerRCM : " + ex.Message);
                return iRCMFlag;
            }
        }
        /// <summary>
        /// Returns 1 when either reverse-charge calculation preference, per voucher or monthly, is
        /// set for this company and year, and 0 otherwise. A caught exception, such as a missing
        /// preferences row, also gives 0.
        /// </summary>
        public int GetRCMcalculateDetails(int iCompId)
        {
            string sErrMsg = string.Empty;
            int iYearId = GetiYearID.iYearID;
            int iRCMcalculate = 0;
            try
            {
                string strSql = string.Empty;

                strSql = "SELECT CASE WHEN (bRCMcalculate = 1 OR bRCMMonthlycalculate = 1) THEN 1 ELSE 0 END as bRCMcalculate FROM cGST_Preferences WHERE iCompanyId=" + iCompId + " and iYearId=" + iYearId;
                DataSet ds = objBLReg.GetData(strSql, ref sErrMsg, iCompId);
                if (ds != null)
                {
                    // Only the first row is read, because the query filters on company and year
                    // and so expects one preference row.
                    iRCMcalculate = Convert.ToInt32(ds.Tables[0].Rows[0]["bRCMcalculate"]);
                }
                else
                {
                    FConvert.LogFile("Almeno8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] GetPreferencesDetails : GetData - " + sErrMsg);

                }
                return iRCMcalculate;
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Almeno8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] GetPreferencesDetails : " + ex.Message);
                return 0;
            }
        }
        /// <summary>
        /// Deletes each listed voucher of type iRCMVType in list order and returns 1 if at least
        /// one delete call gave back a status object. It does not inspect what that status
        /// contains. An exception ends the loop, so deletions already done stay done and the
        /// current iReturn is returned.
        /// </summary>
        public int DeleteSInvVouchers(int iRCMVType, List<string> lstRCMVoucherNos, TransVoucherW objTrVoucherW = null)
        {
            int iReturn = 0;
            try
            {
                if (lstRCMVoucherNos != null)
                {
                    if (lstRCMVoucherNos.Count() > 0)
                    {
                        for (int i = 0; i < lstRCMVoucherNos.Count(); i++)
                        {
                            VoucherDeleteStatus iTranResult = null;                            

                            // Inside a web host, the delete runs through the transactions business
                            // layer directly with the log, company and login ids from
                            // objTrVoucherW. So a caller on that path has to pass objTrVoucherW.
                            if (HttpRuntime.AppDomainAppId != null)
                            {
                                Focus.Transactions.BL.Transactions objBLTrans = new Focus.Transactions.BL.Transactions();
                                iTranResult = objBLTrans.DeleteVoucher(iRCMVType, Convert.ToString(lstRCMVoucherNos[i]), objTrVoucherW.iLogId, objTrVoucherW.iCompId, objTrVoucherW.iLoginId);
                            }
                            else
                            {
                                // Outside a web host, the delete goes through a service request
                                // with the log id kept in the WPF Application properties, and the
                                // returned data is cast to VoucherDeleteStatus. An unexpected type
                                // gives null.
                                Output objOut = Connection.CallServeRequest(ServiceType.Transaction, TransMethods.DeleteVoucher, iRCMVType, Convert.ToString(lstRCMVoucherNos[i]), (Convert.ToInt32(Application.Current.Properties["LogId"])));
                                iTranResult = objOut.ReturnData as VoucherDeleteStatus;
                            }
                            if (iTranResult != null)
                            {
                                iReturn = 1;
                            }
                        }
                    }
                }
                return iReturn;
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Almeno8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] DeleteSInvVouchers : " + ex.Message);
                return iReturn;
            }
        }

        /// <summary>
        /// Finds the voucher prefix for a master of tag iTag. It starts at iMasterId and climbs
        /// through parent ids until it reaches a master with a GSTIN or a group. It then reads the
        /// prefix and name of the master where it stopped, returning the name through sTagName. It
        /// returns null when a lookup row is missing, a read fails or an exception is caught.
        /// </summary>
        public string GetVoucherPrefixbyTag(int iCompId, int iTag, int iMasterId, ref string sTagName)
        {
            try
            {
                string strErrMsg = string.Empty;
                // The tag number is mapped to its master table name, and that name is pasted into
                // every query in this method.
                string sRetTable = objBLGen.GetMasterTableName(iCompId, iTag, ref strErrMsg);
                int bGroup = 0;
                string sVoucherPrx = string.Empty;
                string sGSTIN = string.Empty;
                bool bRootIN = false;
                // The loop ends either through the GSTIN break, which keeps the current master, or
                // when a row has bGroup set, which keeps that group. For example, item 15 with no
                // GSTIN, not a group and parent 7, followed by group 7, ends on 7.
                while (bGroup == 0)
                {
                    string strSql = "select ISNULL(GSTIN,'') GSTIN,ISNULL(iParentId,0) iParentId,bGroup from " + sRetTable + " where iMasterId = " + iMasterId.ToString() + "";
                    DataSet ds = objBLReg.GetData(strSql, ref strErrMsg, iCompId);
                    if (ds != null)
                    {
                        if (ds.Tables[0].Rows.Count > 0)
                        {
                            sGSTIN = Convert.ToString(ds.Tables[0].Rows[0]["GSTIN"]);
                            if (!string.IsNullOrWhiteSpace(sGSTIN))
                            {
                                // A master with its own GSTIN stops the climb at once, and the
                                // prefix is read from that same master even if it is not a group.
                                break;
                            }
                            bGroup = Convert.ToInt32(ds.Tables[0].Rows[0]["bGroup"]);
                            bRootIN = true;
                            // This moves up to the parent. If the last row read was a group, the
                            // prefix is taken from that group itself. A parent id of 0 skips the
                            // prefix lookup and returns an empty string.
                            if (bGroup == 0)
                            {
                                iMasterId = Convert.ToInt32(ds.Tables[0].Rows[0]["iParentId"]);
                            }
                        }
                        else
                        {
                            // A master id with no row returns null, which the caller can tell
                            // apart from the empty string returned when the prefix lookup itself
                            // fails.
                            return null;
                        }

                    }
                    else
                    {
                        FConvert.LogFile("Almeno8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] GetVoucherPrefixbyTag : GetData - " + strErrMsg);
                        return null;
                    }
                }
                // A master id of 0 skips the prefix query, and sVoucherPrx stays an empty string
                // with sTagName unchanged.
                if (iMasterId != 0)
                {
                    string strSql = "select ISNULL(Voucherprefix,'') VoucherPrx,sName from " + sRetTable + " where iMasterId = " + iMasterId.ToString() + "";
                    DataSet ds = objBLReg.GetData(strSql, ref strErrMsg, iCompId);
                    if (ds != null)
                    {
                        if (ds.Tables[0].Rows.Count > 0)
                        {
                            sVoucherPrx = Convert.ToString(ds.Tables[0].Rows[0]["VoucherPrx"]);
                            sTagName = Convert.ToString(ds.Tables[0].Rows[0]["sName"]);
                        }
                        else
                        {
                            FConvert.LogFile("Almeno8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] GetVoucherPrefixbyTag : - Voucher Prefix not defined");
                            // A missing prefix row is logged and returns an empty string, not
                            // null.
                            return "";
                        }
                    }
                    else
                    {
                        FConvert.LogFile("Almeno8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] GetVoucherPrefixbyTag : GetData - " + strErrMsg);
                        return "";
                    }
                }
                return sVoucherPrx;
            }
            catch (Exception ex)
            {

                FConvert.LogFile("Almeno8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] GetMultiEnityTagGSTINIsGroup : " + ex.Message);
                return null;
            }
        }
        /// <summary>
        /// Returns voucher types that belong to the GST sections used by the named return, plus a
        /// blank entry with ID 0. sRetrunName selects one of three section filters: "GSTR1",
        /// "GSTR2" or "Ewaybill". Any other name leaves the query text empty. A null DataSet
        /// returns null and copies GetData's message into strError.
        /// </summary>
        public List<IdNamePair> GetGSTRVTypes(int iCompId,string sRetrunName, ref string strError)
        {
            string sErrMsg, str;
            List<IdNamePair> objIDNameGst,objReturn;
            try
            {
                sErrMsg = string.Empty;
                str = string.Empty;
                if (sRetrunName == "GSTR1")
                {
                    str = "select DISTINCT s.iVoucherType VoucherType,v.sName from cGST_Sections_" + GetiYearID.iYearID.ToString() + " s JOIN cCore_Vouchers_" + GetiYearID.iYearID.ToString() + " v on v.iVoucherType = s.iVoucherType WHERE (s.sSectionName IN ('B2C', 'EXP', 'Refund Voucher', 'Advance Tax', 'CN-Sales', 'DN-Sales') OR (s.sSectionName IN ('B2B') AND s.sRetrunName ='GSTR1')) and (s.iNatureOfDocument <> 2) order by v.sName";
                }
                else if (sRetrunName == "GSTR2")
                {
                    str = "select DISTINCT s.iVoucherType VoucherType,v.sName from cGST_Sections_" + GetiYearID.iYearID.ToString() + " s JOIN cCore_Vouchers_" + GetiYearID.iYearID.ToString() + " v on v.iVoucherType = s.iVoucherType WHERE (s.sSectionName IN ('IMP', 'Reverse Charge (UR Dealer)', 'Advance (Reverse Charge Supplies)', 'CN-Purchase', 'DN-Purchase') OR (s.sSectionName IN ('B2B') AND s.sRetrunName ='GSTR2')) and (s.iNatureOfDocument <> 2) order by v.sName";
                }
                else if (sRetrunName == "Ewaybill")
                {
                    str = "select DISTINCT s.iVoucherType VoucherType,v.sName from cGST_Sections_" + GetiYearID.iYearID.ToString() + " s JOIN cCore_Vouchers_" + GetiYearID.iYearID.ToString() + " v on v.iVoucherType = s.iVoucherType WHERE bEWaybill = 1 order by v.sName";
                }

                DataSet ds = objBLReg.GetData(str, ref sErrMsg, iCompId);
                if (ds != null)
                {
                    objIDNameGst = objBLGen.DsToList(ds);
                    // The blank entry lets a list control show no selection. Sorting by ID puts it
                    // first when all voucher type ids are positive, and it replaces the name order
                    // from the query with id order.
                    objIDNameGst.Add(new IdNamePair { ID = 0, Name = "" });
                    objReturn = objIDNameGst.OrderBy(x => x.ID).ToList();
                }
                else
                {
                    strError = sErrMsg;
                    objReturn = null;
                }
             }
            catch (Exception ex)
            {
                FConvert.LogFile("Almeno8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] GetGSTR1VTypes : " + ex.Message);
                objReturn = null;
            }
            return objReturn;
        }

        /// <summary>
        /// Returns the voucher types mapped to the fixed set of sales, purchase, export, import,
        /// advance and note sections used for entry validation. Like GetGSTRVTypes, it adds a blank
        /// ID 0 entry and sorts by id. It returns null when the DataSet is null or an exception is
        /// caught.
        /// </summary>
        public List<IdNamePair> GetVTypesforEntryValidation(int iCompId, ref string strError)
        {
            string sErrMsg, str;
            List<IdNamePair> objIDNameGst, objReturn;
            try
            {
                sErrMsg = string.Empty;
                str = string.Empty;
                // Documents whose nature is 2 are left out, and DISTINCT keeps a voucher type
                // mapped to several of these sections only once.
                str = "select DISTINCT s.iVoucherType VoucherType,v.sName from cGST_Sections_" + GetiYearID.iYearID.ToString() + " s JOIN cCore_Vouchers_" + GetiYearID.iYearID.ToString() + " v on v.iVoucherType = s.iVoucherType WHERE (s.sSectionName IN ('B2B','B2C', 'EXP', 'IMP', 'Refund Voucher', 'Advance Tax', 'Advance (Reverse Charge Supplies)', 'CN-Sales', 'DN-Sales', 'CN-Purchase', 'DN-Purchase')) and (s.iNatureOfDocument <> 2) order by v.sName";

                DataSet ds = objBLReg.GetData(str, ref sErrMsg, iCompId);
                if (ds != null)
                {
                    objIDNameGst = objBLGen.DsToList(ds);
                    objIDNameGst.Add(new IdNamePair { ID = 0, Name = "" });
                    objReturn = objIDNameGst.OrderBy(x => x.ID).ToList();
                }
                else
                {
                    strError = sErrMsg;
                    objReturn = null;
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Almeno8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] GetVTypesforEntryValidation : " + ex.Message);
                objReturn = null;
            }
            return objReturn;
        }

        /// <summary>
        /// Builds the fixed list of base voucher categories with ids 0 to 10, where 0 is a blank
        /// entry. Nothing is read from the database, so strError is never set. The list is already
        /// in id order, so OrderBy only produces a sorted copy of it.
        /// </summary>
        public List<IdNamePair> GetBaseVTypesforEntryValidation(ref string strError)
        {
            List<IdNamePair> objIDNameGst, objReturn;
            try
            {
                objIDNameGst = new List<IdNamePair>();
                objIDNameGst.Add(new IdNamePair { ID = 0, Name = "" });
                objIDNameGst.Add(new IdNamePair { ID = 1, Name = "Sales" });
                objIDNameGst.Add(new IdNamePair { ID = 2, Name = "Purchases" });
                objIDNameGst.Add(new IdNamePair { ID = 3, Name = "Sales Returns" });
                objIDNameGst.Add(new IdNamePair { ID = 4, Name = "Purchases Returns" });
                objIDNameGst.Add(new IdNamePair { ID = 5, Name = "Credit Notes" });
                objIDNameGst.Add(new IdNamePair { ID = 6, Name = "Debit Notes" });
                objIDNameGst.Add(new IdNamePair { ID = 7, Name = "Receipts" });
                objIDNameGst.Add(new IdNamePair { ID = 8, Name = "Payments" });
                objIDNameGst.Add(new IdNamePair { ID = 9, Name = "Excesses in Stocks" });
                objIDNameGst.Add(new IdNamePair { ID = 10, Name = "Shortages in Stock" });
                objReturn = objIDNameGst.OrderBy(x => x.ID).ToList();
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Almeno8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] GetBaseVTypesforEntryValidation : " + ex.Message);
                objReturn = null;
            }
            return objReturn;
        }

        /// <summary>
        /// Reads every section row for one voucher type among B2B, B2C, EXP, IMP and 'Reverse
        /// Charge (UR Dealer)', excluding nature of document 2. Each row becomes a VoucherMapping.
        /// An empty result gives an empty list, and a null DataSet or a caught exception gives
        /// null.
        /// </summary>
        public List<VoucherMapping> GetSectionsDataforPostReturnValues(int iCompId, int iVoucherType, ref string strError)
        {
            string sErrMsg = "";
            List<VoucherMapping> objSVMapping = new List<VoucherMapping>();
            try
            {
                VoucherMapping objVM = new VoucherMapping();
                string strSql = "select s.iSId,s.sRetrunName,s.sSectionName,s.iNatureOfDocument,s.iVoucherType,s.bBTypeselection,s.bCreateExtrafieldsIndiffTab,s.bEWaybill  " + 
                                "from cGST_Sections_" + GetiYearID.iYearID.ToString() + " s " +
                                "JOIN cCore_Vouchers_" + GetiYearID.iYearID.ToString() + " v ON v.iVoucherType= s.iVoucherType " +
                                "where s.sSectionName IN ('B2B', 'B2C', 'EXP', 'IMP', 'Reverse Charge (UR Dealer)') " +
                                "and(iNatureOfDocument <> 2) and s.iVoucherType =" + iVoucherType + " ";

                DataSet ds = objBLReg.GetData(strSql, ref sErrMsg, iCompId);
                if (ds != null)
                {
                    for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                    {
                        objVM = new VoucherMapping();
                        DataRow dr = ds.Tables[0].Rows[i];
                        objVM.iSId = Convert.ToInt32(dr["iSId"]);
                        objVM.sRetrunName = Convert.ToString(dr["sRetrunName"]);
                        objVM.sSectionName = Convert.ToString(dr["sSectionName"]);
                        objVM.iVoucherType = Convert.ToInt32(dr["iVoucherType"]);
                        // Convert.ToString on DBNull gives an empty string, so an empty nature of
                        // document becomes 0 instead of making Convert.ToInt32 throw.
                        objVM.iNatureOfDocument = Convert.ToInt32(string.IsNullOrEmpty(Convert.ToString(dr["iNatureOfDocument"])) ? 0 : dr["iNatureOfDocument"]);
                        // The three flags go straight to Convert.ToBoolean, so these columns are
                        // expected to hold a value on every returned row.
                        objVM.bBTypeselection = Convert.ToBoolean(dr["bBTypeselection"]);
                        objVM.bCreateExtrafieldsIndiffTab = Convert.ToBoolean(dr["bCreateExtrafieldsIndiffTab"]);
                        objVM.bEWaybill = Convert.ToBoolean(dr["bEWaybill"]);

                        objSVMapping.Add(objVM);
                    }
                }
                else
                {
                    strError = sErrMsg;
                    return null;
                }
            }
            catch (Exception ex)
            {
                // This catch logs through SetLog.Log instead of FConvert.LogFile, and it leaves
                // strError unchanged, unlike the null DataSet branch.
                SetLog.Log("Almeno8GSTBL.log", DateTime.Now.ToString() + " GetSectionsDataByRetrunName : " + ex.Message.ToString());
                return null;
            }
            return objSVMapping;
        }
    }
}
