/*
 * Reads GST settings and master records from the company database and hands them back as plain
 * values or filled objects. Each method builds SQL text by joining table names and ids into
 * strings, runs it through objBLreg.GetData and reads only the first row it needs. The
 * GetiYearID.iYearID number is added to the end of several table names. The shared error field
 * collects the error text from GetMasterTableName and some GetData calls. When a query or
 * conversion fails, the method writes to Focus8GSTBL.log or to SetLog and returns null, an empty
 * string, zero or false instead of throwing. GetPlaceofSupply decides between one state code and a
 * multi-entity tag; the state lookups then turn state ids, TINs and names into one another.
 */
using Focus.Common;
using Focus.Common.DataStructs;
using DradeVel.DataStructs;
using FControls;
using System;
using SetLog = TelsaRix.Schema.SetLog;
using System.Collections.Generic;
using System.Data;
using QRCodeBankData = TelbeDex.QRCodeBankData;
using System.Text;
using System.Windows;

namespace DradeVel.BL
{
    public partial class BL_General
    {
        /// <summary>
        /// Reads one entity master row for e-invoice dispatch details. It returns null when iTag is
        /// zero or negative, when GetData returns no dataset, or when any conversion throws. A
        /// query that matches no row still returns the new, empty EInvoicePreferencesData. Only the
        /// first matching row is used, because the loop always stops at the break after one pass.
        /// Failure text goes to strErr, but the table-name lookup writes to the shared error field.
        /// </summary>
        public EInvoicePreferencesData GetMultiEnityMasterData(int iCompId, int iTag, int iMasterId, ref string strErr)
        {
            EInvoicePreferencesData obj = new EInvoicePreferencesData();

            try
            {

                if (iTag <= 0)
                {
                    return null;
                }
                // iTag chooses the master table. Its name is put straight into the FROM clause
                // below, so every column named in the query must exist on that table.
                string strTName = GetMasterTableName(iCompId, iTag, ref error);
                StringBuilder strBuilder = new StringBuilder();

                // Each column is wrapped in ISNULL, so Convert.ToString and Convert.ToInt32 below
                // get '' or 0 instead of DBNull. DispatchLoc is the city id, not a name, and is
                // turned into a string.
                strBuilder.AppendFormat("SELECT ISNULL(vd.GSTIN,'') DispatchGstin,ISNULL(vd.LegalName,'') DispatchLglNm,ISNULL(vd.CompanyName,'') DispatchTrdNm,ISNULL(vd.Address,'') DispatchAddr1,ISNULL(vd.Address1,'') DispatchAddr2,ISNULL(vd.iCity,0) DispatchLoc,");
                strBuilder.AppendFormat(" ISNULL(vd.District,'') DispatchDst,ISNULL(vd.PIN,0) DispatchPin,ISNULL(vs.TIN,0) DispatchStcd,ISNULL(vd.Mobile,'') DispatchPh,ISNULL(vd.Email,'') DispatchEm,");
                strBuilder.AppendFormat(" ISNULL(vd.iCityName,'') sPrefCityName,ISNULL(vd.StateName,0) iPrefStateMasterId,ISNULL(vd.StateNameName,'') sPrefStateName");
                strBuilder.AppendFormat(" FROM {0} vd", strTName);
                // A LEFT JOIN keeps the entity row when it has no matching state. DispatchStcd
                // then falls back to 0 through ISNULL, not to an empty string.
                strBuilder.AppendFormat(" LEFT JOIN vmCore_State vs ON vs.iMasterId = vd.StateName");

                // Records whose iStatus is 1 or 5 are left out, so asking for such an id returns
                // the empty object rather than null.
                strBuilder.AppendFormat(" WHERE vd.iMasterId = {0} and (vd.iStatus <> 1 and vd.iStatus <> 5)", iMasterId);

                DataSet dsData = objBLreg.GetData(strBuilder.ToString(), ref error, iCompId);
                if (dsData != null)
                {


                    if (dsData.Tables[0].Rows.Count > 0)
                    {
                        for (int iRow = 0; iRow < dsData.Tables[0].Rows.Count; iRow++)
                        {
                            obj.DispatchGstin = Convert.ToString(dsData.Tables[0].Rows[iRow]["DispatchGstin"]);
                            obj.DispatchLglNm = Convert.ToString(dsData.Tables[0].Rows[iRow]["DispatchLglNm"]);
                            // Trade name and second address line are set only when not empty. When
                            // they are empty, those properties keep whatever the new object starts
                            // with.
                            if (Convert.ToString(dsData.Tables[0].Rows[iRow]["DispatchTrdNm"]) != "")
                                obj.DispatchTrdNm = Convert.ToString(dsData.Tables[0].Rows[iRow]["DispatchTrdNm"]);
                            obj.DispatchAddr1 = Convert.ToString(dsData.Tables[0].Rows[iRow]["DispatchAddr1"]);
                            if (Convert.ToString(dsData.Tables[0].Rows[iRow]["DispatchAddr2"]) != "")
                                obj.DispatchAddr2 = Convert.ToString(dsData.Tables[0].Rows[iRow]["DispatchAddr2"]);
                            obj.DispatchLoc = Convert.ToString(dsData.Tables[0].Rows[iRow]["DispatchLoc"]);
                            obj.DispatchDst = Convert.ToString(dsData.Tables[0].Rows[iRow]["DispatchDst"]);
                            // The PIN is cleaned before parsing: "400 001" loses its spaces,
                            // becomes "400001" and parses to 400001. A value that still fails to
                            // parse leaves pin at 0, because TryParse writes 0 on failure, so
                            // DispatchPin is never left unset.
                            int pin = 0;
                            if (!string.IsNullOrWhiteSpace(Convert.ToString(dsData.Tables[0].Rows[iRow]["DispatchPin"])))
                            {
                                string sPin = Convert.ToString(dsData.Tables[0].Rows[iRow]["DispatchPin"]);
                                sPin = sPin.Replace(" ", "");
                                if (int.TryParse(sPin, out pin))
                                {
                                }
                            }
                            obj.DispatchPin = pin;
                            obj.DispatchStcd = Convert.ToString(dsData.Tables[0].Rows[iRow]["DispatchStcd"]);
                            obj.DispatchPh = Convert.ToString(dsData.Tables[0].Rows[iRow]["DispatchPh"]);
                            obj.DispatchEm = Convert.ToString(dsData.Tables[0].Rows[iRow]["DispatchEm"]);
                            obj.sPrefCityName = Convert.ToString(dsData.Tables[0].Rows[iRow]["sPrefCityName"]);
                            // The state master id comes from ISNULL(...,0), so it is numeric in
                            // normal rows. A value that is not an integer throws here and ends in
                            // the catch, which returns null.
                            obj.iPrefStateMasterId = Convert.ToInt32(dsData.Tables[0].Rows[iRow]["iPrefStateMasterId"]);
                            obj.sPrefStateName = Convert.ToString(dsData.Tables[0].Rows[iRow]["sPrefStateName"]);
                            break;
                        }
                    }
                }
                else
                {
                    // A null dataset counts as a query failure. The shared error field, filled by
                    // GetData, is copied into strErr.
                    FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] GetMultiEnityMasterData : GetData - " + error);
                    strErr = error;
                    return null;
                }



            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] GetMultiEnityMasterData : " + ex.Message);
                strErr = ex.Message;
                return null;
            }
            return obj;
        }

        #region Testing
        /// <summary>
        /// Reads the bank and UPI fields of an entity master row into a QRCodeBankData, using the
        /// same table lookup as GetMultiEnityMasterData. This query has no status filter and no
        /// state join, so any row with the id matches. It returns null when iTag is zero or
        /// negative, when the dataset is null, or on an exception. A query with no matching row
        /// returns an empty object.
        /// </summary>
        public QRCodeBankData GetMEQRCodeBankData(int iCompId, int iTag, int iMasterId, ref string strErr)
        {
            QRCodeBankData obj = new QRCodeBankData();

            try
            {

                if (iTag <= 0)
                {
                    return null;
                }
                string strTName = GetMasterTableName(iCompId, iTag, ref error);
                StringBuilder strBuilder = new StringBuilder();

                // The GSTIN column is aliased sGSTIN, but legal and trade names reuse the Dispatch
                // aliases. The reads below must use these exact alias strings.
                strBuilder.AppendFormat("SELECT ISNULL(vd.GSTIN,'') sGSTIN,ISNULL(vd.LegalName,'') DispatchLglNm,ISNULL(vd.CompanyName,'') DispatchTrdNm,ISNULL(vd.AccountNo,'') AccountNo,ISNULL(vd.BranchIFSC,'') BranchIFSC,");
                strBuilder.AppendFormat(" ISNULL(vd.UPIID,'') UPIID");
                strBuilder.AppendFormat(" FROM {0} vd", strTName);

                strBuilder.AppendFormat(" WHERE vd.iMasterId = {0}", iMasterId);

                DataSet dsData = objBLreg.GetData(strBuilder.ToString(), ref error, iCompId);
                if (dsData != null)
                {


                    if (dsData.Tables[0].Rows.Count > 0)
                    {
                        for (int iRow = 0; iRow < dsData.Tables[0].Rows.Count; iRow++)
                        {
                            // Legal name is always copied. Company name, GSTIN, account number,
                            // IFSC and UPI id are copied only when not empty, so blank columns
                            // leave the object's starting values in place.
                            obj.sLegalName = Convert.ToString(dsData.Tables[0].Rows[iRow]["DispatchLglNm"]);
                            if (Convert.ToString(dsData.Tables[0].Rows[iRow]["DispatchTrdNm"]) != "")
                                obj.sCompanyName = Convert.ToString(dsData.Tables[0].Rows[iRow]["DispatchTrdNm"]);
                            if (Convert.ToString(dsData.Tables[0].Rows[iRow]["sGSTIN"]) != "")
                                obj.sGSTIN = Convert.ToString(dsData.Tables[0].Rows[iRow]["sGSTIN"]);
                            if (Convert.ToString(dsData.Tables[0].Rows[iRow]["AccountNo"]) != "")
                                obj.sAccountNo = Convert.ToString(dsData.Tables[0].Rows[iRow]["AccountNo"]);
                            if (Convert.ToString(dsData.Tables[0].Rows[iRow]["BranchIFSC"]) != "")
                                obj.sBranchIFSC = Convert.ToString(dsData.Tables[0].Rows[iRow]["BranchIFSC"]);
                            if (Convert.ToString(dsData.Tables[0].Rows[iRow]["UPIID"]) != "")
                                obj.sUPIID = Convert.ToString(dsData.Tables[0].Rows[iRow]["UPIID"]);


                            // Only the first row is used.
                            break;
                        }
                    }

                }
                else
                {
                    SetLog.Log("DradeVelBL", " [BLGeneral] GetMultiEnityMasterData : GetData - " + strErr);
                    strErr = sError;
                    return null;
                }



            }
            catch (Exception ex)
            {
                SetLog.Log("DradeVelBL", "[BL_General] GetMultiEnityMasterData : " + ex.Message);

                strErr = ex.Message;
                return null;
            }
            return obj;
        }
        #endregion
        /// <summary>
        /// Is group or child
        /// </summary>
        /// <param name="iCompId">Comp Id</param>
        /// <param name="iTag">iMtag</param>
        /// <param name="iMTag">Group or chid</param>
        /// <returns>True is group or false is child</returns>
        public Boolean GetIsGrouporChild(int iCompId, int iTag, int iMTag)
        {
            // The result stays false unless a row is found with a non-zero bGroup. So a missing
            // table row or a null dataset reads as child, not group.
            Boolean isGroup = false;
            int iIsGroup = 0;
            try
            {
                // iTag picks the master table and iMTag is the record id inside it. Both are
                // joined into the query as numbers.
                string strTableName = GetMasterTableName(iCompId, iTag, ref error);

                string strQry = "select bGroup from " + strTableName + " where iMasterId = " + iMTag.ToString();
                DataSet dsD = objBLreg.GetData(strQry, ref error, iCompId);
                if (dsD != null)
                {
                    if (dsD.Tables[0].Rows.Count > 0)
                    {
                        // bGroup is read as an integer. Any non-zero value, not only 1, makes the
                        // method return true.
                        iIsGroup = Convert.ToInt32((dsD.Tables[0].Rows[0]["bGroup"]));
                    }
                }
                if (iIsGroup == 0)
                {
                    isGroup = false;
                }
                else
                {
                    isGroup = true;
                }
                return isGroup;
            }
            catch (Exception ex)
            {

                // On an exception the method logs it and returns false, so callers cannot tell a
                // failure from a child record.
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] GetIsGrouporChild : " + ex.Message);
                return isGroup;
            }
        }
        /// <summary>
        /// Get voucher abbr name from vouchertype
        /// </summary>
        /// <param name="VoucherType">Voucher type</param>
        /// <param name="strError">Pass by refernce error</param>
        /// <returns>abbr of voucher</returns>
        public String GetsAbbrByVType(int VoucherType, ref string strError)
        {
            try
            {
                string sAbbr = string.Empty;

                // The voucher table name ends with the current year id, and company id 0 is passed
                // to GetData. Only the first column of the first matching row is used.
                DataSet dsSt = objBLreg.GetData("select sAbbr from cCore_Vouchers_" + GetiYearID.iYearID + " where iVoucherType =" + VoucherType, ref error, 0);
                // The three outcomes differ. A null dataset gives "" with strError set. An
                // exception gives null with strError set. A voucher type with no row gives "" and
                // leaves strError untouched.
                if (dsSt != null)
                {
                    if (dsSt.Tables[0].Rows.Count > 0)
                    {
                        sAbbr = Convert.ToString(dsSt.Tables[0].Rows[0][0]);
                    }
                }
                else
                {
                    FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] GetsAbbrByVType : GetData - " + error);
                    strError = error;
                    return "";
                }
                return sAbbr;
            }
            catch (Exception ex)
            {

                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] GetsAbbrByVType : " + ex.Message);
                strError = ex.Message;
                return null;
            }
        }
        /// <summary>
        /// Get place of supply
        /// </summary>
        /// <param name="iDocDate">iDocDate, if > 0 then get only one State code for validation and creation</param>
        /// <param name="MultipleEntity">pass by refer true - multipleentity located, false  - No multipleentity located</param>
        /// <param name="MultipleEntityTag">Return multi entity tag</param>
        /// <param name="sStatecode">return state code</param>
        /// <param name="sShipAddIsASeperateMaster">shipping account add is a seperate master</param>
        /// <returns>1 is sucess else 0</returns>
        public int GetPlaceofSupply(int iDocDate, ref bool MultipleEntity, ref string MultipleEntityTag, ref string sStatecode,
            ref string sShipAddIsASeperateMaster, ref int iTaxsPopup, int iCompanyId = 0)
        {
            try
            {
                string strQry = string.Empty;
                string sError = string.Empty;
                string sOLDStateCode = string.Empty;
                // A positive iCompanyId selects the preferences row by id. Otherwise the company
                // is taken from the application-wide "CompId" property and looked up by its
                // company code, which requires a running WPF Application.
                if (iCompanyId > 0)
                {
                    strQry = "Select iTag,sStateCode,iShipAddIsASeperateMaster,bTaxRatesPopup,sOLDStateCode from cGST_Preferences where iCompanyId=" + iCompanyId;
                }
                else
                {
                    int iCompanyid = Convert.ToInt32(Application.Current.Properties["CompId"]);
                    string sCodeCompany = FConvert.CompanyCodeFromId(iCompanyid);
                    strQry = "Select iTag,sStateCode,iShipAddIsASeperateMaster,bTaxRatesPopup,sOLDStateCode from cGST_Preferences where sCompanyCode='" + sCodeCompany + "'";
                }
                // Only row 0 of the preferences result is read, so this needs at most one
                // preferences row per company.
                DataSet dsRefNo = objBLreg.GetData(strQry, ref sError, 0);
                if (dsRefNo != null)
                {
                    if (dsRefNo.Tables[0].Rows.Count > 0)
                    {
                        // A stored iTag of "-1" means no multi-entity master. In that case the
                        // state code comes straight from preferences and MultipleEntityTag is not
                        // touched.
                        if (Convert.ToString(dsRefNo.Tables[0].Rows[0]["iTag"]) == "-1")
                        {
                            MultipleEntity = false;
                            sStatecode = Convert.ToString(dsRefNo.Tables[0].Rows[0]["sStateCode"]);
                            sShipAddIsASeperateMaster = Convert.ToString(dsRefNo.Tables[0].Rows[0]["iShipAddIsASeperateMaster"]);
                            // bTaxRatesPopup is a boolean column and becomes 1 for true and 0 for
                            // false.
                            iTaxsPopup = Convert.ToInt32(Convert.ToBoolean(dsRefNo.Tables[0].Rows[0]["bTaxRatesPopup"]));
                            sOLDStateCode = Convert.ToString(dsRefNo.Tables[0].Rows[0]["sOLDStateCode"]);

                            // For a positive document date at or below the fixed threshold, the
                            // stored old state code replaces the current one, but only when the
                            // old code is not blank. With iDocDate 0, the check fails at its first
                            // test and the current code is kept. iDocDate above the threshold also
                            // keeps the current code.
                            if (iDocDate > 0 && iDocDate <= 132384543 && !string.IsNullOrWhiteSpace(sOLDStateCode))
                            {
                                sStatecode = sOLDStateCode;
                            }
                        }
                        else
                        {
                            // Any other iTag is returned as the multi-entity tag. In this branch
                            // sStatecode is left as the caller passed it, because the state must
                            // be found per entity record.
                            MultipleEntity = true;
                            MultipleEntityTag = Convert.ToString(dsRefNo.Tables[0].Rows[0]["iTag"]);
                            sShipAddIsASeperateMaster = Convert.ToString(dsRefNo.Tables[0].Rows[0]["iShipAddIsASeperateMaster"]);
                            iTaxsPopup = Convert.ToInt32(Convert.ToBoolean(dsRefNo.Tables[0].Rows[0]["bTaxRatesPopup"]));
                        }
                    }
                }
                else
                {
                    // Only a null dataset returns 0. A company with no preferences row still
                    // returns 1 and leaves every ref argument unchanged.
                    return 0;
                }
                return 1;
            }
            catch (Exception ex)
            {

                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] GetPlaceofSupply : " + ex.Message);
                return 0;
            }
        }
        /// <summary>
        /// Multipleentity get Statecode
        /// </summary>
        /// <param name="sTableName">Table name</param>
        /// <param name="iMasterId">Master Id</param>
        /// <returns>Return multientity statecode</returns>
        public String GetMultipleEntityStateCode(string sTableName, int iMasterId)
        {
            string multiTag = String.Empty;
            try
            {
                string strTName = sTableName;
                string strError = string.Empty;
                // The inner JOIN to vmCore_State means an entity with no state, or whose state has
                // iStatus 1 or 5, gives no row and an empty string. The status filter applies to
                // the state, not to the entity record.
                string strQry = "SELECT s.TIN TIN FROM " + strTName + " v JOIN vmCore_State s ON s.iMasterId = v.StateName WHERE v.iMasterId = " + iMasterId + " and (s.iStatus <> 1 and s.iStatus <> 5)";

                DataSet dsRefNo = objBLreg.GetData(strQry, ref strError, 0);
                if (dsRefNo != null)
                {
                    if (dsRefNo.Tables[0].Rows.Count > 0)
                    {
                        // The TIN column is returned as text, so a numeric TIN such as 27 comes
                        // back as "27".
                        multiTag = Convert.ToString(dsRefNo.Tables[0].Rows[0]["TIN"]);

                    }
                }
                else
                {
                    return "";
                }
                return multiTag;
            }

            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] GetMultipleEntityStateCode : " + ex.Message);
                return multiTag;
            }
        }
        /// <summary>
        /// Get shipping master GSTIN
        /// </summary>
        /// <param name="sTableName">Table name</param>
        /// <param name="iMasterId">masterid</param>
        /// <returns>GSTIN</returns>

        public String GetShippingMaster_GSTIN(string sTableName, int iMasterId)
        {
            string sgstin = String.Empty;
            try
            {

                // The table name passed in gets "_" plus the year id added to its end, so callers
                // pass the base name without the year. ISNULL turns a missing GSTIN into "".
                DataSet dsgstin = objBLreg.GetData("select isnull(GSTIN,'') from " + sTableName + "_" + GetiYearID.iYearID + " where iMasterId = " + iMasterId, ref error, 0);
                if (dsgstin != null)
                {
                    if (dsgstin.Tables[0].Rows.Count > 0)
                    {
                        // The first column of the first row is read by position, because the
                        // ISNULL expression has no alias.
                        sgstin = Convert.ToString(dsgstin.Tables[0].Rows[0][0]);
                    }
                }
                else
                {
                    FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] GetShippingMaster_GSTIN : GetData - " + error);
                    return "";
                }
                return sgstin;


            }
            catch (Exception ex)
            {

                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] GetShippingMaster_GSTIN : " + ex.Message);
                return sgstin;
            }
        }
        /// <summary>
        /// Reads the shipping-details preference for the company held in the application's "CompId"
        /// property and returns it as an integer. The same query sets bShipMasterValidateGSTIN.
        /// When the dataset is null, no row exists, or an exception occurs, the method returns 0
        /// and the ref flag keeps the value the caller passed in.
        /// </summary>
        public int GetShippingDetails(ref bool bShipMasterValidateGSTIN)
        {
            try
            {
                string strError = string.Empty;
                int iCompanyid = Convert.ToInt32(Application.Current.Properties["CompId"]);
                string sCodeCompany = FConvert.CompanyCodeFromId(iCompanyid);
                int iShippingDetails = 0;

                DataSet dsRefNo = objBLreg.GetData("select iShippingDetails,bShipMasterValidateGSTIN from cGST_Preferences where sCompanyCode='" + sCodeCompany + "'", ref strError, 0);
                if (dsRefNo != null)
                {
                    if (dsRefNo.Tables[0].Rows.Count > 0)
                    {
                        iShippingDetails = Convert.ToInt32(dsRefNo.Tables[0].Rows[0]["iShippingDetails"]);
                        bShipMasterValidateGSTIN = Convert.ToBoolean(dsRefNo.Tables[0].Rows[0]["bShipMasterValidateGSTIN"]);
                    }

                }
                else
                {
                    return 0;
                }
                return iShippingDetails;


            }
            catch (Exception ex)
            {

                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] GetShippingDetails : " + ex.Message);
                return 0;
            }
        }
        /// <summary>
        /// Get statecode from account master
        /// </summary>
        /// <param name="iMasterId">Master Id</param>
        /// <returns>Statecode string</returns>
        public String GetAccountMasterStateCode(int iMasterId)
        {
            try
            {
                string sStateCode = string.Empty;
                string strError = string.Empty;
                // The account view is joined with its GST extension table on iMasterId. An account
                // with no extension row therefore gives no result and an empty string.
                string strQry = "Select u.GSTStateName from vmCore_Account m join muCore_Account_GST u on m.iMasterId=u.iMasterId where m.iMasterId=" + iMasterId;

                // GetData's error text goes into sStateCode, which is not returned. The state
                // value is read into strError below and that variable is what the method returns.
                DataSet dsRefNo = objBLreg.GetData(strQry, ref sStateCode, 0);
                if (dsRefNo != null)
                {
                    if (dsRefNo.Tables[0].Rows.Count > 0)
                    {
                        strError = Convert.ToString(dsRefNo.Tables[0].Rows[0][0]);
                    }
                }
                else
                {
                    return "";
                }
                return strError;
            }
            catch (Exception ex)
            {

                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] GetAccountMasterStateCode : " + ex.Message);
                return "";
            }

        }
        /// <summary>
        /// Get State TIN
        /// </summary>
        /// <param name="iMasterID">MasterId</param>
        /// <returns>TIN number</returns>

        public Int32 GetStateTIN(Int32 iMasterID)
        {
            try
            {

                string strError = string.Empty;
                int TIN = 0;
                string strQry = "select TIN from vmCore_State where iMasterId=" + iMasterID + " and (iStatus <> 1 and iStatus <> 5)";

                DataSet dsRefNo = objBLreg.GetData(strQry, ref strError, 0);
                if (dsRefNo != null)
                {
                    if (dsRefNo.Tables[0].Rows.Count > 0)
                    {
                        // A DBNull TIN gives "" from ToString, so it maps to 0 instead of throwing
                        // in Convert.ToInt32. Zero is also what a missing or inactive state
                        // returns.
                        TIN = dsRefNo.Tables[0].Rows[0][0].ToString() == "" ? 0 : Convert.ToInt32(dsRefNo.Tables[0].Rows[0][0]);
                    }
                }
                else
                {
                    return 0;
                }
                return TIN;
            }
            catch (Exception ex)
            {

                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] GetStateTIN : " + ex.Message);
                return 0;
            }
        }

        /// <summary>
        /// Get StateName From Name
        /// </summary>
        /// <param name="sStateName">State Name</param>
        /// <returns>TIN number</returns>
        public Int32 GetStateTINFromName(String sStateName)
        {
            try
            {

                string strError = string.Empty;
                int TIN = 0;
                // A null name is treated as "" and each single quote is doubled, so "A'B" becomes
                // the literal 'A''B' inside the query. The row with iMasterid 0 and rows with
                // iStatus 1 or 5 are left out.
                string strQry = "select TIN from vmCore_State where sName='" + (sStateName ?? "").Replace("'", "''") + "' and iMasterid != 0 and (iStatus <> 1 and iStatus <> 5)";

                DataSet dsRefNo = objBLreg.GetData(strQry, ref strError, 0);
                if (dsRefNo != null)
                {
                    if (dsRefNo.Tables[0].Rows.Count > 0)
                    {
                        TIN = dsRefNo.Tables[0].Rows[0][0].ToString() == "" ? 0 : Convert.ToInt32(dsRefNo.Tables[0].Rows[0][0]);
                    }
                }
                else
                {
                    return 0;
                }
                return TIN;
            }
            catch (Exception ex)
            {

                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] GetStateTINFromName : " + ex.Message);
                return 0;
            }
        }
        /// <summary>
        /// Same name lookup and filters as GetStateTINFromName, but it returns the state's
        /// iMasterId. A blank value, no match, a null dataset or an exception gives 0. If several
        /// active states share the name, the first row returned wins.
        /// </summary>
        public Int32 GetStateMasterIdFromName(String sStateName)
        {
            try
            {

                string strError = string.Empty;
                int statemasterid = 0;
                string strQry = "select iMasterId from vmCore_State where sName='" + (sStateName ?? "").Replace("'", "''") + "' and iMasterid != 0 and (iStatus <> 1 and iStatus <> 5)";

                DataSet dsRefNo = objBLreg.GetData(strQry, ref strError, 0);
                if (dsRefNo != null)
                {
                    if (dsRefNo.Tables[0].Rows.Count > 0)
                    {
                        statemasterid = dsRefNo.Tables[0].Rows[0][0].ToString() == "" ? 0 : Convert.ToInt32(dsRefNo.Tables[0].Rows[0][0]);
                    }
                }
                else
                {
                    return 0;
                }
                return statemasterid;
            }
            catch (Exception ex)
            {

                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] GetStateMasterIdFromName : " + ex.Message);
                return 0;
            }
        }
        /// <summary>
        /// Get POS iMasterId comparing tin value
        /// </summary>
        /// <param name="TIN">TIN Value</param>
        /// <returns>iMasterId if success else return zero</returns>
        public Int32 GetPOSStateiMasterId(Int32 TIN)
        {
            try
            {

                string strError = string.Empty;
                int itin = 0;
                // This is the reverse of GetStateTIN: a TIN in, a state master id out. The query
                // has no ORDER BY, so if several active states share a TIN, which id comes back
                // depends on the row order the database returns.
                string strQry = "select iMasterId from vmCore_State where TIN=" + TIN + " and (iStatus <> 1 and iStatus <> 5)";

                DataSet dsRefNo = objBLreg.GetData(strQry, ref strError, 0);
                if (dsRefNo != null)
                {
                    if (dsRefNo.Tables[0].Rows.Count > 0)
                    {
                        itin = Convert.ToInt32(dsRefNo.Tables[0].Rows[0][0]);
                    }
                }
                else
                {
                    return 0;
                }
                return itin;
            }
            catch (Exception ex)
            {

                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] GetPOSStateiMasterId : " + ex.Message);
                return 0;
            }
        }

        /// <summary>
        /// Get product master tag
        /// </summary>
        /// <returns>Tag</returns>
        public Int32 GetInventorytag()
        {
            try
            {

                string strError = string.Empty;
                int tag = 0;
                // Reads preference values with category 0 and field id 1 from the year-specific
                // preference table. The join to cCore_MasterDef keeps only values that match an
                // existing master type id. The first such value is returned, or 0 when there is
                // none.
                DataSet dsRefNo = objBLreg.GetData("select Pref.iValue from cCore_PreferenceVal_" + GetiYearID.iYearID + " Pref JOIN cCore_MasterDef ON cCore_MasterDef.iMasterTypeId = Pref.iValue where iCategory = 0 and iFieldId IN (1)", ref strError, 0);
                if (dsRefNo != null)
                {
                    if (dsRefNo.Tables[0].Rows.Count > 0)
                    {
                        tag = Convert.ToInt32(dsRefNo.Tables[0].Rows[0][0]);
                    }
                }
                else
                {
                    return 0;
                }
                return tag;
            }
            catch (Exception ex)
            {

                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] GetInventorytag : " + ex.Message);
                return 0;
            }
        }
        /// <summary>
        /// Get City Name
        /// </summary>
        /// <param name="iMasterID">MasterId</param>
        /// <returns>City name</returns>
        public String GetCityMasterValue(Int32 iMasterID)
        {
            // sCity starts empty and is returned for a null dataset, no active row or an
            // exception, so this method never returns null and has no separate failure value.
            String sCity = string.Empty;
            try
            {

                string strError = string.Empty;
                string strQry = "select sName from vmCore_City where iMasterId=" + iMasterID + " and (iStatus <> 1 and iStatus <> 5)";

                DataSet dsRefNo = objBLreg.GetData(strQry, ref strError, 0);
                if (dsRefNo != null)
                {
                    if (dsRefNo.Tables[0].Rows.Count > 0)
                    {
                        sCity = Convert.ToString(dsRefNo.Tables[0].Rows[0]["sName"]);
                    }
                }
            }
            catch (Exception ex)
            {

                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] GetCityMasterValue : " + ex.Message);
            }
            return sCity;
        }
        #region TAXSOFT MAPPING
        /// <summary>
        /// Get Section Details Columns
        /// </summary>
        /// <param name="iVoucherType">Voucher type</param>
        /// <param name="sColumnQry">Column Query</param>
        /// <param name="strError">pass by refernce error</param>
        /// <returns>1 is success else 0</returns>
        public int GetSectionDetailsColumns(int iVoucherType, ref string sColumnQry, ref string strError)
        {
            try
            {
                int bIsPrefFieldMapped = 0;
                string sErrorPref = string.Empty;
                string strQrySec = string.Empty;

                // The first query only checks whether the voucher type has any section rows. COUNT
                // gives a single row holding 1 or 0, which decides whether the detail query runs
                // at all.
                strQrySec = "select  CASE WHEN COUNT(1) > 0 THEN 1 ELSE 0 END AS  Vouchers from cGST_Sections_" + GetiYearID.iYearID + " where iVoucherType=" + iVoucherType;
                DataSet dsRefNoSec = objBLreg.GetData(strQrySec, ref sErrorPref, 0);
                if (dsRefNoSec != null)
                {
                    if (dsRefNoSec.Tables[0].Rows.Count > 0)
                    {
                        bIsPrefFieldMapped = Convert.ToInt32(dsRefNoSec.Tables[0].Rows[0][0]);
                    }
                }
                if (bIsPrefFieldMapped == 1)
                {
                    // Section rows are joined with their details on iSId. There is no ORDER BY, so
                    // the loop below sees detail rows in the order the database returns them.
                    strQrySec = "select sSectionName,sd.* from cGST_Sections_" + GetiYearID.iYearID + " s Join cGST_Sectiondetails_" + GetiYearID.iYearID + " sd on s.iSId=sd.iSId where s.iVoucherType=" + iVoucherType;

                    DataSet dsSectionDetails = objBLreg.GetData(strQrySec, ref sErrorPref, 0);

                    if (dsSectionDetails != null)
                    {
                        // Builds "field,column" pairs joined by "^". For example, a non-IMP
                        // section with rows crt(F1,C1), srt(F2,C2) and csrt(F4,C4) gives
                        // "F1,C1^F2,C2^F4,C4". The crt row, or irt in an IMP section, starts the
                        // string over, so anything added before it is lost. A csrt row adds its
                        // pair and ends the loop.
                        for (int iSec = 0; iSec < dsSectionDetails.Tables[0].Rows.Count; iSec++)
                        {
                            // In the "IMP" section only the irt and csrt parameters are used.
                            // Every other section also uses crt and srt, with crt as the starting
                            // pair.
                            if (Convert.ToString(dsSectionDetails.Tables[0].Rows[iSec]["sSectionName"]) == "IMP")
                            {
                                if (Convert.ToString(dsSectionDetails.Tables[0].Rows[iSec]["sParameterName"]) == "irt")
                                {
                                    sColumnQry = Convert.ToString(dsSectionDetails.Tables[0].Rows[iSec]["sFocusFieldName"]) ?? "";
                                    sColumnQry = sColumnQry + "," + Convert.ToString(dsSectionDetails.Tables[0].Rows[iSec]["sColumn"]);
                                }
                                if (Convert.ToString(dsSectionDetails.Tables[0].Rows[iSec]["sParameterName"]) == "csrt")
                                {
                                    sColumnQry = sColumnQry + "^" + Convert.ToString(dsSectionDetails.Tables[0].Rows[iSec]["sFocusFieldName"]);
                                    sColumnQry = sColumnQry + "," + Convert.ToString(dsSectionDetails.Tables[0].Rows[iSec]["sColumn"]);
                                    break;
                                }
                            }
                            else
                            {
                                if (Convert.ToString(dsSectionDetails.Tables[0].Rows[iSec]["sParameterName"]) == "crt")
                                {
                                    sColumnQry = Convert.ToString(dsSectionDetails.Tables[0].Rows[iSec]["sFocusFieldName"]) ?? "";
                                    sColumnQry = sColumnQry + "," + Convert.ToString(dsSectionDetails.Tables[0].Rows[iSec]["sColumn"]);
                                }
                                if (Convert.ToString(dsSectionDetails.Tables[0].Rows[iSec]["sParameterName"]) == "srt")
                                {
                                    sColumnQry = sColumnQry + "^" + Convert.ToString(dsSectionDetails.Tables[0].Rows[iSec]["sFocusFieldName"]);
                                    sColumnQry = sColumnQry + "," + Convert.ToString(dsSectionDetails.Tables[0].Rows[iSec]["sColumn"]);
                                }

                                if (Convert.ToString(dsSectionDetails.Tables[0].Rows[iSec]["sParameterName"]) == "irt")
                                {
                                    sColumnQry = sColumnQry + "^" + Convert.ToString(dsSectionDetails.Tables[0].Rows[iSec]["sFocusFieldName"]);
                                    sColumnQry = sColumnQry + "," + Convert.ToString(dsSectionDetails.Tables[0].Rows[iSec]["sColumn"]);
                                }
                                if (Convert.ToString(dsSectionDetails.Tables[0].Rows[iSec]["sParameterName"]) == "csrt")
                                {
                                    sColumnQry = sColumnQry + "^" + Convert.ToString(dsSectionDetails.Tables[0].Rows[iSec]["sFocusFieldName"]);
                                    sColumnQry = sColumnQry + "," + Convert.ToString(dsSectionDetails.Tables[0].Rows[iSec]["sColumn"]);
                                    break;
                                }
                            }
                        }
                    }
                    else
                    {
                        // A null detail dataset returns 0 and passes on the GetData error.
                        // sColumnQry keeps whatever the caller passed in.
                        strError = sErrorPref;
                        return 0;
                    }
                }
                else
                {
                    // Reached when the count query gave 0 or returned no dataset. Both cases give
                    // the same message and return 0.
                    strError = "Against voucher ( i.e. " + iVoucherType + ") is does not mapped in preferences level";
                    return 0;
                }

                // Returns 1 here, because this line runs only after the mapped check passed.
                // sColumnQry may still be unchanged if no detail row matched a known parameter
                // name.
                return bIsPrefFieldMapped;
            }
            catch (Exception ex)
            {

                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] GetSectionDetailsColumns : " + ex.Message);
                strError = ex.Message;
                return 0;
            }
        }
        /// <summary>
        /// Lists top-level group records (bGroup=1, iTreeId=0) with account type 5, 6 or 7 that are
        /// not in status 1 or 5, in iSequence order. bSubLedger switches the source from the
        /// account view to the sub-ledger view. An exception, including a null dataset hitting
        /// .Tables[0], returns null with sError set. Otherwise a list is returned, which may be
        /// empty.
        /// </summary>
        public List<IdNamePair> GetAccountsGrp(ref string sError, bool bSubLedger = false)
        {
            List<IdNamePair> listRes = new List<IdNamePair>();
            try
            {
                string strError = String.Empty;
                string strQry = string.Empty;
                if (bSubLedger)
                {
                    strQry = "select iMasterId,sName from vmCore_SubLedger where iAccountType in(5,6,7) and (iStatus <> 1 and iStatus <> 5) and bGroup=1 and iTreeId = 0 order by iSequence";
                }
                else
                {
                    strQry = "select iMasterId,sName from vmCore_Account where iAccountType in(5,6,7) and (iStatus <> 1 and iStatus <> 5) and bGroup=1 and iTreeId = 0 order by iSequence";
                }
                // Tables[0] is read straight from GetData's result. A null dataset therefore
                // throws here and is handled by the catch, not by the else branch below.
                DataTable dt = objBLreg.GetData(strQry, ref strError, 0).Tables[0];
                if (dt != null)
                {
                    for (int iRow = 0; iRow < dt.Rows.Count; iRow++)
                    {
                        listRes.Add(new IdNamePair
                        {
                            ID = Convert.ToInt32(dt.Rows[iRow]["iMasterId"]),
                            Name = Convert.ToString(dt.Rows[iRow]["sName"])
                        });
                    }
                    return listRes;
                }
                else
                {
                    sError = strError;
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] GetSectionDetailsColumns : " + ex.Message);
                sError = ex.Message;
                return null;
            }
            return listRes;
        }

        /// <summary>
        /// Lists top-level product group records (bGroup=1, iTreeId=0) not in status 1 or 5,
        /// ordered by iSequence, as id and name pairs. It returns null with sError set when any
        /// exception occurs, including a null dataset. Otherwise it returns the list, which is
        /// empty when no product groups match.
        /// </summary>
        public List<IdNamePair> GetProductsGrp(ref string sError)
        {
            List<IdNamePair> listRes = new List<IdNamePair>();
            try
            {
                string strError = String.Empty;

                String strQry = "select iMasterId,sName from vmCore_Product where  (iStatus <> 1 and iStatus <> 5) and bGroup=1 and iTreeId = 0 order by iSequence ";
                // As in GetAccountsGrp, a null dataset fails on .Tables[0] and ends in the catch.
                DataTable dt = objBLreg.GetData(strQry, ref strError, 0).Tables[0];
                if (dt != null)
                {
                    for (int iRow = 0; iRow < dt.Rows.Count; iRow++)
                    {
                        listRes.Add(new IdNamePair
                        {
                            ID = Convert.ToInt32(dt.Rows[iRow]["iMasterId"]),
                            Name = Convert.ToString(dt.Rows[iRow]["sName"])
                        });
                    }
                    return listRes;
                }
                else
                {
                    sError = strError;
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] GetSectionDetailsColumns : " + ex.Message);
                sError = ex.Message;
                return null;
            }
            return listRes;
        }
        #endregion

    }
}
