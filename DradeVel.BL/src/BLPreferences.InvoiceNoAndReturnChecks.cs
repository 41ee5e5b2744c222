/*
 * Checks whether voucher or invoice numbers exist in the per-year voucher header tables and
 * classifies voucher types as sales or purchase returns using the section mappings. It also writes
 * tax fields back onto account and product master records. Every query names its tables with the
 * shared GetiYearID.iYearID suffix, so results depend on which year that static currently holds.
 * Queries run through objBLReg.GetData, and voucher-type and master lookups go through objBLGen.
 * Most methods catch every exception, log it and return their default of 0 or false, so callers
 * cannot tell a failure from a negative answer.
 */
using System;
using System.Collections.Generic;
using DradeVel.DataStructs;
using Focus.Common.DataStructs;
using Focus.Conn;
using System.Data;
using System.Linq;
namespace DradeVel.BL
{
    public partial class BLPreferences
    {
        /// <summary>
        /// Doubles each single quote so a user value can sit inside a quoted SQL string literal;
        /// for example O'Neil becomes O''Neil. A null input stays null, and concatenation then adds
        /// nothing in its place.
        /// </summary>
        private static string EscapeSql(string sValue)
        {
            return sValue == null ? null : sValue.Replace("'", "''");
        }
        /// <summary>
        /// Returns 1 when a voucher numbered sVNo exists in the current year's header table for the
        /// return kind in sBType; otherwise it returns 0. Only "CN-Purchase" and "DN-Sales" build a
        /// query, and any other sBType reaches the else below and sets sErr. Errors from GetData go
        /// to sErr1 and are never passed to the caller.
        /// </summary>
        public int VoucherInvoiceNoExistorNot(int iCompId, string sVNo, string sBType, string sAbbr, ref string sErr)
        {
            int icount = 0;
            string Qry = string.Empty,sErr1=string.Empty;
            string sVType = string.Empty;
            int iVtype = 0;

            try
            {
                if (sBType == "CN-Purchase")
                {                   
                    // With an abbreviation, the search is narrowed to the one resolved voucher
                    // type, and that type must have at least one mapping. Without one, any voucher
                    // type whose masked value matches is accepted.
                    if (sAbbr != "")
                    {
                        iVtype = objBLGen.GetVoucherTypebyAbbr(iCompId,sAbbr);
                        List<int> vouchers=GetVouchersmapping(iCompId, iVtype, ref sErr1);
                        if (vouchers.Count() > 0)
                        {
                            Qry = "select sVoucherNo from tCore_Header_" + GetiYearID.iYearID + " where tCore_Header_" + GetiYearID.iYearID + ".iVoucherType&0xff00 in (768) and sVoucherNo='" + EscapeSql(sVNo) + "' and iVoucherType=" + iVtype + " ";
                        }
                        else
                        {
                            // Qry stays empty on this path, so the empty-query branch further down
                            // writes the same message again and 0 is returned.
                            sErr = "Voucher (i.e " + iVtype + " ) does not mapped in preferences level";                           
                        }                       
                    }
                    else
                    {
                        // This query also selects iVoucherType, but only the row count is read
                        // below.
                        Qry = "select sVoucherNo,iVoucherType from tCore_Header_" + GetiYearID.iYearID + " where tCore_Header_" + GetiYearID.iYearID + ".iVoucherType&0xff00 in (768) and sVoucherNo='" + EscapeSql(sVNo) + "'";
                    }                    
                }
                else if (sBType == "DN-Sales")
                {
                    if (sAbbr != "")
                    {
                        iVtype = objBLGen.GetVoucherTypebyAbbr(iCompId, sAbbr);
                        List<int> vouchers = GetVouchersmapping(iCompId, iVtype, ref sErr1);
                        if (vouchers.Count() > 0)
                        {
                            Qry = "select sVoucherNo from tCore_Header_" + GetiYearID.iYearID + " where tCore_Header_" + GetiYearID.iYearID + ".iVoucherType&0xff00 in (3328) and sVoucherNo='" + EscapeSql(sVNo) + "' and iVoucherType=" + iVtype + " ";
                        }
                        else
                        {
                            sErr = "Voucher (i.e " + iVtype + " ) does not mapped in preferences level";
                        }
                    }
                    else
                    {
                        Qry = "select sVoucherNo  from tCore_Header_" + GetiYearID.iYearID + " where tCore_Header_" + GetiYearID.iYearID + ".iVoucherType&0xff00 in (3328) and sVoucherNo='" + EscapeSql(sVNo) + "'";
                    }                    
                }
                // Qry is empty when sBType is unrecognised or the voucher is unmapped. In the
                // first case iVtype is still 0, so the message reads "(i.e 0 )".
                if (Qry != "")
                {
                    DataSet ds = objBLReg.GetData(Qry, ref sErr1,iCompId);
                    if (ds != null)
                    {
                        // Any matching row counts as existing. If the DataSet has no tables,
                        // indexing Tables[0] throws, and the catch returns 0.
                        if (ds.Tables[0].Rows.Count > 0)
                        {
                            icount = 1;
                        }
                    }
                }
                else
                {
                    sErr = "Voucher (i.e " + iVtype + " ) does not mapped in preferences level";
                }                
                return icount;
            }
            catch (Exception Ex)
            {
                // The catch returns icount as it stands, which is 0 unless the exception came
                // after a match was found.
                FConvert.LogFile("Almeno8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] VoucherInvoiceNoExistornot : " + Ex.Message);
                return icount;
            }
        }
        /// <summary>
        /// Validates that invoice sVNo of the voucher type named by sAbbr can be referenced, and
        /// returns 1 with lstDetails filled when it can. It first looks for an authorised, current,
        /// unsuspended voucher under an outward GST section in this year and then in the previous
        /// year, and loads its details through GetBillwiseAdjVoucherData. If neither year matches,
        /// it accepts a plain voucher of that abbreviation only when its date falls before a fixed
        /// cutoff. iSection is never assigned.
        /// </summary>
        public int VoucherInvoiceNoExistorNotNEW(int iCompId,string sVNo, string sBType, string sAbbr, ref List<ClsNotesTaxRates> lstDetails,ref int iSection, ref string sErr)
        {
            int icount = 0;
            string Qry = string.Empty;
            string sErr1 = string.Empty;
            int iYearID = GetiYearID.iYearID;
            int iVtype = 0;
            try
            {
                // An empty abbreviation skips every lookup and returns 0 without setting sErr.
                if (sAbbr != "")
                {

                    iVtype = objBLGen.GetVoucherTypebyAbbr(iCompId, sAbbr);
                    // GetVoucherTypebyAbbr yields -1 or 0 when the abbreviation resolves to
                    // nothing. Returning early here keeps an invalid type out of the queries
                    // below.
                    if (iVtype == -1 || iVtype == 0)
                    {
                        sErr = "VoucherNo (i.e " + sVNo + ") is entered does not exist";
                        return icount = 0;
                    }

                    // A row qualifies only if it joins to a section with iNatureOfDocument=1 and
                    // one of the listed section names. It must also have bVersion=0, bSuspended=0
                    // and a data line with iAuthStatus=1. The join to tCore_Data can return
                    // several rows for one voucher, and only the first row is read.
                    Qry = "select h.sVoucherNo from cGST_Sections_" + iYearID + " s join tCore_Header_" + iYearID + " h on s.iVoucherType=h.iVoucherType Inner Join tCore_Data_" + iYearID + " d on h.iHeaderId = d.iHeaderId where h.iVoucherType&0xff00 in (2560,1280,768,2304,8192,7936,3328,5632,7424,6144,6912) and s.iNatureOfDocument=1 and s.sSectionName in ('B2B','B2C','IMP','EXP','Reverse Charge (UR Dealer)')  and h.sVoucherNo='" + EscapeSql(sVNo) + "' and h.iVoucherType=" + iVtype + " and h.bVersion = 0 and h.bSuspended = 0 and d.iAuthStatus = 1 ";
                    DataSet ds = objBLReg.GetData(Qry, ref sErr1, iCompId);
                    if (ds != null)
                    {
                        if (ds.Tables[0].Rows.Count > 0)
                        {
                            string sCol = string.Empty;
                            string sVno = Convert.ToString(ds.Tables[0].Rows[0]["sVoucherNo"]);
                            // GetSectionDetailsColumns fills sCol with the column list that
                            // GetBillwiseAdjVoucherData needs. A return of 0 means the type has no
                            // usable section details, so the method stops with that error.
                            int ret = objBLGen.GetSectionDetailsColumns(iVtype, ref sCol, ref sErr1);
                            if (ret == 0)
                            {
                                sErr = sErr1;
                                FConvert.LogFile("Almeno8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] VoucherInvoiceNoExistornot : " + sErr1);
                                return 0;
                            }
                            lstDetails = GetBillwiseAdjVoucherData(iCompId, iVtype, sVno, sCol, ref sErr1);
                            // GetBillwiseAdjVoucherData reports failure through sErr1. Any text
                            // there discards the result, even though lstDetails has already been
                            // overwritten.
                            if (sErr1 != "")
                            {
                                sErr = sErr1;
                                return icount = 0;
                            }
                            icount = 1;
                        }
                        else
                        {
                            // The previous-year tables use the suffix iYearID - 1. The guard keeps
                            // a year ID of 0 from producing a negative suffix. The previous-year
                            // search repeats the same filters and the same detail load as the
                            // current-year search.
                            if (iYearID > 0) 
                            {
                                Qry = "select h.sVoucherNo from cGST_Sections_" + (iYearID - 1) + " s join tCore_Header_" + (iYearID - 1) + " h on s.iVoucherType=h.iVoucherType Inner Join tCore_Data_" + (iYearID - 1) + " d on h.iHeaderId = d.iHeaderId where h.iVoucherType&0xff00 in (2560,1280,768,2304,8192,7936,3328,5632,7424,6144,6912) and s.iNatureOfDocument=1 and s.sSectionName in ('B2B','B2C','IMP','EXP','Reverse Charge (UR Dealer)')  and h.sVoucherNo='" + EscapeSql(sVNo) + "' and h.iVoucherType=" + iVtype + " and h.bVersion = 0 and h.bSuspended = 0 and d.iAuthStatus = 1 ";
                                ds = objBLReg.GetData(Qry, ref sErr1, iCompId);
                                if (ds != null)
                                {
                                    if (ds.Tables[0].Rows.Count > 0)
                                    {
                                        string sCol = string.Empty;
                                        string sVno = Convert.ToString(ds.Tables[0].Rows[0]["sVoucherNo"]);
                                        int ret = objBLGen.GetSectionDetailsColumns(iVtype, ref sCol, ref sErr1);
                                        if (ret == 0)
                                        {
                                            sErr = sErr1;
                                            FConvert.LogFile("Almeno8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] VoucherInvoiceNoExistornot : " + sErr1);
                                            return 0;
                                        }
                                        lstDetails = GetBillwiseAdjVoucherData(iCompId, iVtype, sVno, sCol, ref sErr1);
                                        if (sErr1 != "")
                                        {
                                            sErr = sErr1;
                                            return icount = 0;
                                        }
                                       // Returning here skips the cutoff-date fallback. Reaching
                                       // the code after this block means neither year had a
                                       // matching sectioned voucher.
                                       return icount = 1;
                                    }
                                }
                            }
                            // Fallback path: the voucher is found by abbreviation alone, with no
                            // section filter, and is accepted only if it predates the cutoff. It
                            // is returned as a single summary row rather than section details.
                            List<ClsNotesTaxRates> lstd = new List<ClsNotesTaxRates>();
                            ClsNotesTaxRates st = new ClsNotesTaxRates();
                            int iInvDate = 0;
                            // The cutoff goes through DateToInt so that it can be compared
                            // directly with the integer iDate stored in the header row.
                            int iFy = objBLDate.DateToInt(new DateTime(2017, 7, 1));
                            // This query matches on the abbreviation through cCore_Vouchers, not
                            // on iVtype. ABS(d.mAmount2) makes the invoice value positive whatever
                            // its stored sign.
                            Qry = "select d.iBookNo,h.sVoucherNo,h.iDate,ABS(d.mAmount2) InvoiceValue from cCore_Vouchers_"+iYearID+" c  join tCore_Header_"+iYearID+" h on h.iVoucherType = c.iVoucherType join tCore_Data_"+iYearID+" d on d.iHeaderId = h.iHeaderId where c.sAbbr = '" + EscapeSql(sAbbr) + "' and h.sVoucherNo = '" + EscapeSql(sVNo) + "' and h.bVersion = 0 and h.bSuspended=0 and d.iAuthStatus=1";
                            ds = objBLReg.GetData(Qry, ref sErr1, iCompId);
                            if (ds != null)
                            {
                                // When the current year has no row, ds is replaced by the
                                // previous-year result. The row check after this block then tests
                                // whichever set was fetched last.
                                if (!(ds.Tables[0].Rows.Count > 0))
                                {
                                    if (iYearID > 0)
                                    {
                                        Qry = "select d.iBookNo,h.sVoucherNo,h.iDate,ABS(d.mAmount2) InvoiceValue from cCore_Vouchers_" + (iYearID-1) + " c  join tCore_Header_" + (iYearID-1) + " h on h.iVoucherType = c.iVoucherType join tCore_Data_" + (iYearID-1) + " d on d.iHeaderId = h.iHeaderId where c.sAbbr = '" + EscapeSql(sAbbr) + "' and h.sVoucherNo = '" + EscapeSql(sVNo) + "' and h.bVersion = 0 and h.bSuspended=0 and d.iAuthStatus=1";
                                        ds = objBLReg.GetData(Qry, ref sErr1, iCompId);
                                        // Only a null previous-year result stops here. An empty
                                        // but non-null result falls through to the "not exist"
                                        // branch below.
                                        if (ds == null)
                                        {
                                            sErr = "Invoice No ' " + sVNo + " ' is not exist.";
                                            return icount = 0;
                                        }
                                    }
                                }
                                if (ds.Tables[0].Rows.Count > 0)
                                {
                                    iInvDate = Convert.ToInt32(ds.Tables[0].Rows[0]["iDate"]);
                                    // Example: a voucher dated one day before the cutoff gives
                                    // iInvDate < iFy and is accepted. A voucher dated on or after
                                    // the cutoff is rejected as "not allowed", because it failed
                                    // the sectioned search above.
                                    if (iInvDate < iFy)
                                    {
                                        st = new ClsNotesTaxRates();
                                        st.sInvioceNo = Convert.ToString(ds.Tables[0].Rows[0]["sVoucherNo"]);
                                        st.iInvDate = iInvDate;
                                        st.dInvoiceValue = Convert.ToDecimal(ds.Tables[0].Rows[0]["InvoiceValue"]);
                                        // State code is fixed at 0 because this path never reads a
                                        // party or place of supply.
                                        st.iStateCode = 0;
                                        st.iBook = Convert.ToInt32(ds.Tables[0].Rows[0]["iBookNo"]);
                                        lstd.Add(st);
                                        lstDetails = lstd;
                                        icount = 1;
                                    }
                                    else
                                    {
                                        sErr = "Invoice No ' " + sVNo + " ' is not allowed.";
                                        return icount = 0;
                                    }
                                }
                                else
                                {
                                    sErr = "Invoice No ' " + sVNo + " ' is not exist.";
                                    return icount = 0;
                                }
                            }
                            else
                            {
                                sErr = "Invoice No ' " + sVNo + " ' is not exist.";
                                return icount = 0;
                            }
                        }
                    }
                    else
                    {
                        sErr = "Invoice No ' " + sVNo + " ' is not exist.";
                        return icount = 0;
                    }
                }              
                // Only the success paths fall through to here with icount = 1. Every failure path
                // has already returned 0.
                return icount;
            }
            catch (Exception Ex)
            {
                // The catch returns icount as it stands, so an exception after icount was set to 1
                // still reports success.
                FConvert.LogFile("Almeno8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] VoucherInvoiceNoExistornot : " + Ex.Message);
                return icount;
            }
        }
        /// <summary>
        /// Writes GST fields from each entry of lstDetails onto its master record. sType "Account"
        /// handles accounts and "Product" handles products; any other value touches nothing and
        /// returns 0. It returns 1 if at least one save reported a non-zero id. The last error seen
        /// is left in StrError. Each record is loaded, modified and saved independently, so one
        /// failed record does not stop the rest.
        /// </summary>
        public int SaveMastersFileds(int iCompId, int LoginId, int iSubLedger, List<clsMastersData> lstDetails, string sType,ref string StrError)
        {
            int iReturn = 0;
            string sErr = string.Empty;
            try
            {
                if (lstDetails.Count() > 0)
                {
                    for (int i = 0; i < lstDetails.Count(); i++)
                    {
                        // A non-null HttpRuntime.AppDomainAppId means the code runs inside an
                        // ASP.NET application domain. There the masters are read and saved
                        // in-process through MasterGeneration; elsewhere the same calls go out as
                        // service requests through Connection.CallServeRequest.
                        if (sType == "Account")
                        {
                            Focus.Masters.DataStructs.MasterAPI stDetails = new Focus.Masters.DataStructs.MasterAPI();
                            string strError = string.Empty;
                            Output outData = null;
                            if (System.Web.HttpRuntime.AppDomainAppId != null)
                            {
                                string sTabInfo = string.Empty;

                                Focus.Masters.BL.MasterGeneration objmasgeneration = new Focus.Masters.BL.MasterGeneration(iCompId);
                                int iObserctivetype =1;
                                // A positive iSubLedger selects master type 50 instead of 1 for
                                // the in-process load. The service-request load below always
                                // passes 1.
                                if (iSubLedger > 0)
                                {
                                    iObserctivetype = 50;
                                }
                                // GetTableInfo fills sTabInfo, which is only logged. A load error
                                // in strError is also only logged, and processing continues with
                                // whatever stDetails came back.
                                stDetails = objmasgeneration.GetMasterAPIData(iObserctivetype, lstDetails[i].iMasterId, 0, 0, 0, objmasgeneration.GetTableInfo(1, lstDetails[i].iMasterId,ref sTabInfo), false, ref strError,iCompId);
                                if (!string.IsNullOrEmpty(sTabInfo))
                                {
                                    FConvert.LogFile("Almeno8GSTBW.log", DateTime.Now.ToString() + " [BLPreferences] GetMasterAPIData - TableInfo :" + sTabInfo);
                                }
                                if (!string.IsNullOrEmpty(strError))
                                {
                                    FConvert.LogFile("Almeno8GSTBW.log", DateTime.Now.ToString() + " [BLPreferences] SaveMastersFileds - Master :" + strError);
                                }
                            }
                            else
                            {
                                outData = Connection.CallServeRequest(ServiceType.GeneralRequest, MastersMethods.GetMasterAPIData, 1, lstDetails[i].iMasterId, 0, 0, 0, false);
                                stDetails = (Focus.Masters.DataStructs.MasterAPI)outData.ReturnData;
                            }
                            // If no master data came back, the fields are not added. The
                            // out-of-process branch still submits stDetails to SaveMaster.
                            if (stDetails != null)
                            {
                                Focus.Masters.DataStructs.MasterField stgst = new Focus.Masters.DataStructs.MasterField();
                                stgst.MasterId = lstDetails[i].iStateCode;
                                Focus.Masters.DataStructs.MasterField stct = new Focus.Masters.DataStructs.MasterField();
                                stct.MasterId = lstDetails[i].iCountry;
                                stDetails.Code = lstDetails[i].sCode;
                                // State and country go in as MasterField references that carry
                                // only the master id. iCountry is placed in stct, but stct is
                                // never added to the record.
                                stDetails.HeaderData.MAPIDataRow.AddField("GSTIN", lstDetails[i].GSTIN);
                                stDetails.HeaderData.MAPIDataRow.AddField("GSTStateName", stgst);
                                stDetails.HeaderData.MAPIDataRow.AddField("BusinessTypes", lstDetails[i].iBusinessType);
                                stDetails.HeaderData.MAPIDataRow.AddField("TypeofTaxpayers", lstDetails[i].iTaxPayer);
                            }
                            // In-process, the fields are written by UpdateAccountFields straight
                            // from lstDetails[i]. The stDetails built above is not saved, and
                            // iReturn is not set on this path. StrError is overwritten on every
                            // record, so only the last record's result survives.
                            if (System.Web.HttpRuntime.AppDomainAppId != null)
                            {
                                string sErr1 = string.Empty;
                                objBLGen.UpdateAccountFields(iCompId, iSubLedger, lstDetails[i],ref sErr1);
                                StrError = sErr1;
                                if (!string.IsNullOrEmpty(sErr1))
                                {
                                    FConvert.LogFile("Almeno8GSTBW.log", DateTime.Now.ToString() + " [BLPreferences] SaveMastersFileds :" + sErr1);
                                }
                            }
                            else
                            {

                                // Out-of-process, the modified stDetails is sent to SaveMaster. A
                                // returned id of 0 is logged as a failure for that master id.
                                Output outSaveMaster = Connection.CallServeRequest(ServiceType.GeneralRequest, MastersMethods.SaveMaster, stDetails, strError);
                                if (!string.IsNullOrEmpty(strError))
                                {
                                    FConvert.LogFile("Almeno8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] SaveMastersFileds : CallServeRequest - " + strError);
                                }
                                // If ReturnData is null, Convert.ToInt32 yields 0, and that counts
                                // as a failed save.
                                int iRetId = Convert.ToInt32(outSaveMaster.ReturnData);
                                if (iRetId == 0)
                                {
                                    FConvert.LogFile("Almeno8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] SaveMastersFileds : '" + lstDetails[i].iMasterId.ToString() + "' creation failed.");
                                }
                                else
                                {
                                    iReturn = 1;
                                }
                            }
                        }
                        else if (sType == "Product")
                        {
                            // These preset values are replaced once stDetails is reassigned from
                            // the loaded master data below.
                            Focus.Masters.DataStructs.MasterAPI stDetails = new Focus.Masters.DataStructs.MasterAPI();
                            string strError = string.Empty;
                            Output outData = null;
                            stDetails.MasterTypeId = 2;
                            stDetails.LanguageId = 0;
                            stDetails.UserId = 1;
                            if (System.Web.HttpRuntime.AppDomainAppId != null)
                            {
                                Focus.Masters.BL.MasterGeneration objmasgeneration = new Focus.Masters.BL.MasterGeneration(iCompId);
                                string sTabInfo = string.Empty;

                                // Products load with master type 2 in both branches. Only the
                                // in-process call passes 1 as the third argument; the service
                                // request passes 0.
                                stDetails = objmasgeneration.GetMasterAPIData(2, lstDetails[i].iMasterId, 1, 0, 0, objmasgeneration.GetTableInfo(2, lstDetails[i].iMasterId, ref sTabInfo), false, ref strError, iCompId);
                            }
                            else
                            {
                                outData = Connection.CallServeRequest(ServiceType.GeneralRequest, MastersMethods.GetMasterAPIData, 2, lstDetails[i].iMasterId, 0, 0, 0, false);
                                stDetails = (Focus.Masters.DataStructs.MasterAPI)outData.ReturnData;
                            }
                            if (stDetails != null)
                            {
                                // When GSTDBCreation.bLyte_Version is set, the HSN/SAC code is
                                // also resolved to a master id and attached as a linked field. The
                                // plain HSNSAC text is added in either case.
                                if (GSTDBCreation.bLyte_Version == true)
                                {
                                    List<IdNamePair> iDNameP = new List<IdNamePair>();
                                    Focus.Masters.DataStructs.MasterField stHsn = new Focus.Masters.DataStructs.MasterField();
                                    // An unknown code gives whatever id GetMasterIdByCode returns
                                    // on failure, and its error lands in the method-local sErr,
                                    // which nothing else reads.
                                    int imasterid = objBLGen.GetMasterIdByCode(iCompId, "vmCore_HSNSACCode", lstDetails[i].HSNSAC, ref sErr);
                                    stHsn.MasterId = imasterid;
                                    iDNameP.Add(new IdNamePair(303714, "HSN", stHsn));
                                    stDetails.HeaderData.MAPIDataRow.AddField(iDNameP);
                                    stDetails.HeaderData.MAPIDataRow.AddField("HSNSAC", lstDetails[i].HSNSAC);
                                }
                                else
                                {
                                    stDetails.HeaderData.MAPIDataRow.AddField("HSNSAC", lstDetails[i].HSNSAC);
                                }
                                stDetails.HeaderData.MAPIDataRow.AddField("ProductCategory", lstDetails[i].iPrdCategory);
                            }
                            // Unlike the account path, products are saved through
                            // MasterGeneration.SaveMaster in-process, and any positive id counts
                            // as success.
                            if (System.Web.HttpRuntime.AppDomainAppId != null)
                            {
                                Focus.Masters.BL.MasterGeneration objmasgeneration = new Focus.Masters.BL.MasterGeneration(iCompId);
                                string sErr1 = string.Empty;
                                int iRetId = objmasgeneration.SaveMaster(stDetails, ref sErr1, iCompId, LoginId);
                                if (iRetId > 0)
                                {
                                    iReturn = 1;
                                }
                                if (!string.IsNullOrEmpty(sErr1))
                                {
                                    StrError = sErr1;
                                    FConvert.LogFile("Almeno8GSTBW.log", DateTime.Now.ToString() + " [BLPreferences] SaveMastersFileds :- " + sErr1);
                                }
                            }
                            else
                            {
                                // The out-of-process product save mirrors the account save, but it
                                // also copies strError into StrError.
                                Output outSaveMaster = Connection.CallServeRequest(ServiceType.GeneralRequest, MastersMethods.SaveMaster, stDetails, strError);
                                if (!string.IsNullOrEmpty(strError))
                                {
                                    StrError = strError;
                                    FConvert.LogFile("Almeno8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] SaveMastersFileds : CallServeRequest - " + strError);
                                }
                                int iRetId = Convert.ToInt32(outSaveMaster.ReturnData);
                                if (iRetId == 0)
                                {
                                    FConvert.LogFile("Almeno8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] SaveMastersFileds : '" + lstDetails[i].iMasterId.ToString() + "' creation failed.");
                                }
                                else
                                {
                                    iReturn = 1;
                                }
                            }
                        }
                    }
                }
                // iReturn is 0 when lstDetails is empty, sType is unrecognised, or no save
                // reported success.
                return iReturn;
            }
            catch (Exception Ex)
            {
                FConvert.LogFile("Almeno8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] SaveMastersFileds : " + Ex.Message);
                return iReturn;
            }
        }
        /// <summary>
        /// Returns true when iVoucherType maps to a section named DN-Purchase or DN-Sales and its
        /// masked value is 6400. A failed or empty query gives false.
        /// </summary>
        public bool IsPurchaseRtnorNot(int iCompId, int iVoucherType)
        {
            bool bpur = false;
            try
            {
                string Qry = string.Empty,sErr=string.Empty;
                // Masking with 0xff00 keeps only the second byte of iVoucherType, so every voucher
                // type that shares that byte passes the same test.
                Qry = "select s.iVoucherType, sSectionName from cGST_Sections_" + GetiYearID.iYearID + " s join cCore_Vouchers_" + GetiYearID.iYearID + " v on s.iVoucherType = v.iVoucherType where (sSectionName = 'DN-Purchase' or sSectionName='DN-Sales') and v.iVoucherType & 0xff00 in (6400) and s.iVoucherType = " + iVoucherType + " ";
                DataSet iData = objBLReg.GetData(Qry, ref sErr,iCompId);
                if (iData != null)
                {
                    if (iData.Tables[0].Rows.Count > 0)
                    {
                        bpur = true;
                    }
                }
                return bpur;
            }
            catch (Exception Ex)
            {
                FConvert.LogFile("Almeno8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] IsPurchaseRtnorNot : " + Ex.Message);
                return bpur;
            }
        }
        /// <summary>
        /// Returns true when iVoucherType maps to a CN-Sales or CN-Purchase section and its masked
        /// value is 1792, 2048 or 6400; otherwise it returns false.
        /// </summary>
        public bool IsSalesRtnorNot(int iCompId,int iVoucherType)
        {
            bool bpur = false;
            try
            {
                string Qry = string.Empty,sErr=string.Empty;
                Qry = "select s.iVoucherType,sSectionName from cGST_Sections_" + GetiYearID.iYearID + " s join cCore_Vouchers_" + GetiYearID.iYearID + " v on s.iVoucherType=v.iVoucherType where  (sSectionName='CN-Sales' or sSectionName='CN-Purchase') and v.iVoucherType&0xff00 in (1792,2048,6400) and s.iVoucherType=" + iVoucherType + " ";
                DataSet iData = objBLReg.GetData(Qry, ref sErr, iCompId);
                if (iData != null)
                {
                    if (iData.Tables[0].Rows.Count > 0)
                    {
                        bpur = true;
                    }
                }
                return bpur;
            }
            catch (Exception Ex)
            {
                FConvert.LogFile("Almeno8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] IsSalesRtnorNot : " + Ex.Message);
                return bpur;
            }
        }
        /// <summary>
        /// Combines the two checks above: true when the type maps to any of the four CN/DN section
        /// names and its masked value is 1792, 2048 or 6400.
        /// </summary>
        public bool IsSalPurRtns(int iCompId, int iVoucherType)
        {
            bool bpur = false;
            try
            {
                string Qry = string.Empty, sErr = string.Empty;
                Qry = "select s.iVoucherType,sSectionName from cGST_Sections_"+GetiYearID.iYearID+" s join cCore_Vouchers_"+GetiYearID.iYearID+" v on s.iVoucherType=v.iVoucherType where  sSectionName in ('CN-Sales','CN-Purchase','DN-Sales','DN-Purchase') and v.iVoucherType&0xff00 in (6400,2048,1792) and s.iVoucherType="+iVoucherType+" ";
                DataSet iData = objBLReg.GetData(Qry, ref sErr, iCompId);
                if (iData != null)
                {
                    if (iData.Tables[0].Rows.Count > 0)
                    {
                        bpur = true;
                    }
                }
                return bpur;
            }
            catch (Exception Ex)
            {
                // The log label reuses the IsSalesRtnorNot name, so entries from this method
                // appear under that name.
                FConvert.LogFile("Almeno8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] IsSalesRtnorNot : " + Ex.Message);
                return bpur;
            }
        }
        /// <summary>
        /// Classifies a return voucher type: 1 when the masked value is 1792 or 2048, 2 when it is
        /// 6400, and 0 when no mapped CN/DN section exists or the query fails.
        /// </summary>
        public int IsSalesorPurRtns(int iCompId, int iVoucherType)
        {
            string sErr = string.Empty;
            int iRtype = 0;
            try
            {
                string Qry = string.Empty;
                // The WHERE clause admits only the three masked values that the CASE covers, so
                // SPReturnsType is never NULL for a returned row. If the type has several matching
                // sections, only the first row is used.
                Qry = "select case When  v.iVoucherType&0xff00 in (1792,2048) then 1 when v.iVoucherType&0xff00 =6400 then 2 END as SPReturnsType  from cGST_Sections_" + GetiYearID.iYearID + " s  join cCore_Vouchers_" + GetiYearID.iYearID + " v on s.iVoucherType = v.iVoucherType where (sSectionName = 'CN-Sales' or sSectionName = 'CN-Purchase' or sSectionName = 'DN-Purchase' or sSectionName = 'DN-Sales') and v.iVoucherType&0xff00 in (1792,2048,6400) and s.iVoucherType = " + iVoucherType;               
                DataSet iData = objBLReg.GetData(Qry, ref sErr, iCompId);
                if (iData != null)
                {
                    if (iData.Tables[0].Rows.Count > 0)
                    {
                        iRtype = Convert.ToInt32(iData.Tables[0].Rows[0]["SPReturnsType"]);
                    }
                }
                return iRtype;
            }
            catch (Exception Ex)
            {
                FConvert.LogFile("Almeno8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] IsSalesorPurRtns : " + Ex.Message);
                return iRtype;
            }
        }
        /// <summary>
        /// Runs a caller-built query and returns the first column of the first row as an int. An
        /// empty query, a null result or no rows gives 0. The sErr parameter is never set.
        /// </summary>
        public int GetRMCCalculateExceedorNot(int iCompId,string sQry, ref string sErr)
        {
            int iVoucherno = 0;
            try
            {
                string sErr1 = string.Empty;
                if (sQry != "")
                {
                    DataSet ds = objBLReg.GetData(sQry, ref sErr1,iCompId);
                    if (ds != null)
                    {
                        if (ds.Tables[0].Rows.Count > 0)
                        {
                            // A NULL or non-numeric first cell makes Convert.ToInt32 throw, and
                            // the catch turns that into 0.
                            iVoucherno = Convert.ToInt32(ds.Tables[0].Rows[0][0]);
                        }
                    }
                }
                return iVoucherno;
            }
            catch (Exception Ex)
            {
                FConvert.LogFile("Almeno8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] GetRMCCalculateExceedorNot : " + Ex.Message);
                return iVoucherno;
            }
        }
        /// <summary>
        /// Returns 1 and builds sColumnQry when iVoucherType has a GST section, and returns 0 with
        /// strError set otherwise. sColumnQry takes the form
        /// "field,column^field,column^field,column" from the section-detail rows whose parameters
        /// are crt, srt and irt.
        /// </summary>
        public int GetRMCSectionDetailsColumns(int iCompId, int iVoucherType, ref string sColumnQry, ref string strError)
        {
            int icount = 0;
            try
            {
                string sErr = string.Empty;
                string sQry = string.Empty;
               

                // The CASE collapses any number of section rows to 1 or 0, so icount is a flag and
                // not a count.
                sQry = "select  CASE WHEN COUNT(1) > 0 THEN 1 ELSE 0 END AS  Vouchers from cGST_Sections_" + GetiYearID.iYearID + " where iVoucherType=" + iVoucherType + "";
                DataSet iData = objBLReg.GetData(sQry, ref sErr,iCompId);
                if (iData != null)
                {
                    if (iData.Tables[0].Rows.Count > 0)
                    {
                        icount = Convert.ToInt32(iData.Tables[0].Rows[0][0]);
                    }
                }
                if (icount == 1)
                {
                    // Rows come back in the database's default order, and the string built below
                    // depends on that order.
                    sQry = "select sd.* from cGST_Sections_"+GetiYearID.iYearID+" s Join cGST_Sectiondetails_"+GetiYearID.iYearID+" sd on s.iSId=sd.iSId where s.iVoucherType="+iVoucherType+"";
                    DataSet dsSectionDetails = objBLReg.GetData(sQry, ref sErr,iCompId);
                    if (dsSectionDetails != null)
                    {
                        
                        for (int i = 0; i < dsSectionDetails.Tables[0].Rows.Count; i++)
                        {
                            // A crt row starts the string afresh, so anything appended before it
                            // is discarded. Example: rows crt (A,c1), srt (B,c2), irt (C,c3) give
                            // "A,c1^B,c2^C,c3".
                            if (Convert.ToString(dsSectionDetails.Tables[0].Rows[i]["sParameterName"]) == "crt")
                            {
                                sColumnQry = Convert.ToString(dsSectionDetails.Tables[0].Rows[i]["sFocusFieldName"]) ?? "";
                                sColumnQry = sColumnQry + "," + Convert.ToString(dsSectionDetails.Tables[0].Rows[i]["sColumn"]);
                            }
                            // If no crt row was seen yet, srt and irt are appended to whatever
                            // value the caller passed in.
                            if (Convert.ToString(dsSectionDetails.Tables[0].Rows[i]["sParameterName"]) == "srt")
                            {
                                sColumnQry = sColumnQry + "^" + Convert.ToString(dsSectionDetails.Tables[0].Rows[i]["sFocusFieldName"]);
                                sColumnQry = sColumnQry + "," + Convert.ToString(dsSectionDetails.Tables[0].Rows[i]["sColumn"]);
                            }
                            if (Convert.ToString(dsSectionDetails.Tables[0].Rows[i]["sParameterName"]) == "irt")
                            {
                                sColumnQry = sColumnQry + "^" + Convert.ToString(dsSectionDetails.Tables[0].Rows[i]["sFocusFieldName"]);
                                sColumnQry = sColumnQry + "," + Convert.ToString(dsSectionDetails.Tables[0].Rows[i]["sColumn"]);
                                // Rows after the first irt row are ignored, even another crt.
                                break;
                            }
                        }                       
                    }
                    else
                    {
                        // A null DataSet means GetData failed, and its error is passed back to the
                        // caller.
                        strError = sErr;
                        return 0;
                    }
                }
                else
                {
                    strError = "Against voucher ( i.e. " + iVoucherType + ") is does not mapped in preferences level";
                    return 0;
                }

                // The method returns 1 here even when no crt, srt or irt row existed, leaving
                // sColumnQry as the caller passed it.
                return icount;
            }
            catch (Exception Ex)
            {
                // Unlike most methods here, the exception message also goes back to the caller
                // through strError.
                FConvert.LogFile("Almeno8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] GetRMCSectionDetailsColumns : " + Ex.Message);
                strError = Ex.Message;
                return 0;
            }
        }      
    }
}
