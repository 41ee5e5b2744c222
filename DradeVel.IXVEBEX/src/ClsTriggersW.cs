/*
 * Reads GST preferences, master data and voucher data through objBLreg.GetData, which takes the
 * query text, an error string passed by reference and a company id; a null DataSet counts as a
 * failed read. The small lookups return the first row's value, or return zero or an empty string
 * when there is no row, no DataSet or an exception, and they log any exception.
 * GetStateCodefromMultipleEntity chains GetMasterTableName and GetMultipleEntityStateCode: the
 * first turns a master type id into a view name, and the second reads a state id from that view.
 * GetDetailsByVTForSI builds ClsReturnsTax items from the query returned by
 * GetDetailsByVTForSIQuery, can cover both the current and the previous year, and finally folds
 * footer charges into the first item's amount.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace DradeVel.IXVEBEX
{
    public partial class ClsTriggersW
    {
        /// <summary>
        /// Returns 1 when a GST preference row exists for the company and 0 when there is no row,
        /// no DataSet or an exception. The ref outputs are only written on success, and each branch
        /// leaves some outputs untouched: the single-entity branch never sets MultipleEntityTag,
        /// and the multiple-entity branch never sets sStatecode. Callers should therefore start
        /// those outputs at known values.
        /// </summary>
        public int GetPlaceofSupply(int iCompId, ref bool MultipleEntity, ref string MultipleEntityTag, ref string sStatecode, ref string sShipAddIsASeperateMaster)
        {
            try
            {
                string sCompanyCode = Focus.Common.DataStructs.FConvert.CompanyCodeFromId(iCompId);
                string strError = string.Empty;
                // The company code is placed inside a quoted SQL literal with each single quote
                // doubled, so a code such as O'Brien becomes O''Brien and stays one literal; a
                // null code becomes an empty literal.
                string strSql = "Select iTag,iStateName,iShipAddIsASeperateMaster,bTaxRatesPopup from cGST_Preferences where sCompanyCode='" + (sCompanyCode ?? "").Replace("'", "''") + "'";
                DataSet ds = objBLreg.GetData(strSql, ref strError, iCompId);
                if (ds != null)
                {
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        // Column 0 is iTag. The stored text "-1" marks a single entity, whose
                        // state comes straight from iStateName. Any other tag value means the
                        // state is held in a separate master.
                        if (Convert.ToString(ds.Tables[0].Rows[0][0]) == "-1")
                        {
                            MultipleEntity = false;
                            sStatecode = Convert.ToString(ds.Tables[0].Rows[0]["iStateName"]);
                            sShipAddIsASeperateMaster = Convert.ToString(ds.Tables[0].Rows[0]["iShipAddIsASeperateMaster"]);
                        }
                        else
                        {
                            // In the multiple-entity case the tag is passed back as text; the
                            // caller can then resolve it through GetStateCodefromMultipleEntity,
                            // which takes the tag as a master type id.
                            MultipleEntity = true;
                            MultipleEntityTag = Convert.ToString(ds.Tables[0].Rows[0]["iTag"]);
                            sShipAddIsASeperateMaster = Convert.ToString(ds.Tables[0].Rows[0]["iShipAddIsASeperateMaster"]);
                        }
                    }
                    else
                        return 0;
                }
                else
                    return 0;
                // Reached only when a row was read, so 1 is a plain success flag and carries no
                // data.
                return 1;
            }
            catch (Exception ex)
            {
                Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTWBL.log", System.DateTime.Now.ToString() + " [BLGeneral] GetPlaceofSupply : " + ex.Message);
                return 0;
            }
        }
        /// <summary>
        /// Returns the stored iShippingDetails value. The same 0 is returned for "no DataSet" and
        /// for an exception, so a stored 0 cannot be told apart from a failure.
        /// bShipMasterValidateGSTIN is only written when a row exists.
        /// </summary>
        public int GetShippingDetails(int iCompId, ref bool bShipMasterValidateGSTIN)
        {
            try
            {
                string strError = string.Empty;
                string sCompanyCode = Focus.Common.DataStructs.FConvert.CompanyCodeFromId(iCompId);
                int iShippingDetails = 0;
                DataSet ds = objBLreg.GetData("select iShippingDetails,bShipMasterValidateGSTIN from cGST_Preferences where sCompanyCode='" + (sCompanyCode ?? "").Replace("'", "''") + "'", ref strError, iCompId);
                if (ds != null)
                {
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        // Convert.ToInt32 and Convert.ToBoolean throw on a DBNull column; the
                        // catch then logs the error and returns 0, leaving the ref flag unset.
                        iShippingDetails = Convert.ToInt32(ds.Tables[0].Rows[0]["iShippingDetails"]);
                        bShipMasterValidateGSTIN = Convert.ToBoolean(ds.Tables[0].Rows[0]["bShipMasterValidateGSTIN"]);
                    }
                }
                else
                    return 0;
                // An existing DataSet with no rows falls through to here and returns the initial
                // 0.
                return iShippingDetails;
            }
            catch (Exception ex)
            {
                Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTWBL.log", System.DateTime.Now.ToString() + " [BLGeneral] GetShippingDetails : " + ex.Message);
                return 0;
            }
        }
        /// <summary>
        /// Reads the GST state name of an account by joining the account view to its GST extension
        /// on iMasterId. It returns "" when there is no matching row, no DataSet or an exception.
        /// </summary>
        public string GetAccountMasterStateCode(int iMasterId, int iCompID)
        {
            try
            {
                string strError = string.Empty; string sPlaceofSupply = string.Empty;
                // The inner join drops any account that has no GST row, so such an account gives
                // "" rather than an error.
                string strSql = "Select u.GSTStateName from vmCore_Account m join muCore_Account_GST u on m.iMasterId=u.iMasterId where m.iMasterId=" + iMasterId.ToString();
                DataSet ds = objBLreg.GetData(strSql, ref strError, iCompID);
                if (ds != null)
                {
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        // Convert.ToString turns a DBNull state name into "", so a null column and
                        // a missing row give the same result.
                        sPlaceofSupply = Convert.ToString(ds.Tables[0].Rows[0][0]);
                    }
                }
                else
                    return "";
                return sPlaceofSupply;
            }
            catch (Exception ex)
            {
                Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTWBL.log", System.DateTime.Now.ToString() + " [BLGeneral] GetAccountMasterStateCode : " + ex.Message);
                return "";
            }
        }
        /// <summary>
        /// Works the same way as GetAccountMasterStateCode, but reads GSTStateName directly from
        /// the sub-ledger view without a join.
        /// </summary>
        public string GetSubLedgerMasterStateCode(int iMasterId, int iCompID)
        {
            try
            {
                string strError = string.Empty; string sPlaceofSupply = string.Empty;
                string strSql = "Select GSTStateName from vmCore_SubLedger where iMasterId=" + iMasterId.ToString();
                DataSet ds = objBLreg.GetData(strSql, ref strError, iCompID);
                if (ds != null)
                {
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        sPlaceofSupply = Convert.ToString(ds.Tables[0].Rows[0][0]);
                    }
                }
                else
                    return "";
                return sPlaceofSupply;
            }
            catch (Exception ex)
            {
                Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTWBL.log", System.DateTime.Now.ToString() + " [BLGeneral] GetSubLedgerMasterStateCode : " + ex.Message);
                return "";
            }
        }
        /// <summary>
        /// Returns the TIN of a state master, or 0 when the state is not found, when there is no
        /// DataSet or on any exception.
        /// </summary>
        public int GetPOSStateCode(int iCompId, int iMasterId)
        {
            try
            {
                string strError = string.Empty; int iStateTIN = 0;
                string strSql = "select TIN from vmCore_State where iMasterId=" + iMasterId.ToString();
                DataSet ds = objBLreg.GetData(strSql, ref strError, iCompId);
                if (ds != null)
                {
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        // A DBNull or non-numeric TIN makes Convert.ToInt32 throw; the catch then
                        // returns 0, the same value as for a missing state.
                        iStateTIN = Convert.ToInt32(ds.Tables[0].Rows[0][0]);
                    }
                }
                else
                    return 0;
                return iStateTIN;
            }
            catch (Exception ex)
            {
                Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTWBL.log", System.DateTime.Now.ToString() + " [BLGeneral] GetPOSStateCode : " + ex.Message);
                return 0;
            }
        }
        /// <summary>
        /// Returns the master type id held in preference field 1 of category 0 for the company's
        /// current year, or 0 if none is found.
        /// </summary>
        public int GetInventorytag(int iCompId)
        {
            try
            {
                string strError = string.Empty; int iMasterTypeId = 0;
                // The preference table name carries the year id as a suffix. For example, a year
                // id of 3 queries cCore_PreferenceVal_3.
                int iyearID = Focus.Common.DataStructs.FConvert.GetYearId(iCompId);
                // The join to cCore_MasterDef keeps the value only when it names an existing
                // master type. If several rows match, only the first one returned is used.
                DataSet ds = objBLreg.GetData("select Pref.iValue from cCore_PreferenceVal_" + iyearID.ToString() + " Pref JOIN cCore_MasterDef ON cCore_MasterDef.iMasterTypeId = Pref.iValue where iCategory = 0 and iFieldId IN (1)", ref strError, iCompId);
                if (ds != null)
                {
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        iMasterTypeId = Convert.ToInt32(ds.Tables[0].Rows[0][0]);
                    }
                }
                else
                    return 0;
                return iMasterTypeId;
            }
            catch (Exception ex)
            {
                Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTWBL.log", System.DateTime.Now.ToString() + " [BLGeneral] GetShippingDetails : " + ex.Message);
                return 0;
            }
        }
        /// <summary>
        /// Two steps: the tag is resolved to a view name, and that view is then queried for the
        /// row's state. The state master id is returned as a string, and the result is "0" when no
        /// state is found, because GetMultipleEntityStateCode returns 0 in that case.
        /// </summary>
        public string GetStateCodefromMultipleEntity(int iCompId, int iMulEntTag, int iStMasterId)
        {
            string sStateCode = string.Empty; string sError = "";
            try
            {
                // sError is filled here but is not passed back to the caller. A lookup failure
                // only shows up as an empty table name and, in the end, as a "0" result.
                string sTableName = GetMasterTableName(iCompId, iMulEntTag, ref sError);
                sStateCode = Convert.ToString(GetMultipleEntityStateCode(iCompId, sTableName, iStMasterId));
                return sStateCode;
            }
            catch (Exception ex)
            {
                Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTUI.log", System.DateTime.Now.ToString() + " [ClsTriggersW] GetStateCodefromMultipleEntity : " + ex.Message);
                return sStateCode;
            }
        }
        /// <summary>
        /// Returns the view name of a master type, or "" when no definition matches; read failures
        /// are written to sError and not thrown.
        /// </summary>
        public string GetMasterTableName(int iCompId, int iMasterTypeId, ref string sError)
        {
            string sTblName = ""; string strError = "";
            try
            {
                // The name is assembled in SQL as 'vm' + module + '_' + master name. For example,
                // module Core and master Account give vmCore_Account, the same form as the views
                // queried elsewhere in this class.
                string strSql = "select 'vm'+sModule+'_'+sMasterName Tablename from  cCore_MasterDef where iMasterTypeId= "+ iMasterTypeId.ToString();
                DataSet ds = objBLreg.GetData(strSql, ref strError, iCompId);
                if (ds != null)
                {
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        sTblName = Convert.ToString(ds.Tables[0].Rows[0]["Tablename"]);
                    }                    
                }
                else
                {
                    Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTWBL.log", System.DateTime.Now.ToString() + " [BLGeneral] GetMasterTableName : GetData " + strError);
                    // sError is set only when no DataSet comes back. An empty result with no error
                    // therefore means that the master type id has no definition.
                    sError= strError;
                }
            }
            catch (Exception ex)
            {
                Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTWBL.log", System.DateTime.Now.ToString() + " [BLGeneral] GetMasterTableName : " + strError);
                sError = ex.Message;
            }
            return sTblName;
        }
        /// <summary>
        /// Returns the caption of one master from cCore_MasterView, matched on iMasterId, or "" if
        /// there is no match. Errors are reported through sError in the same way as in
        /// GetMasterTableName.
        /// </summary>
        public string GetMasterName(int iCompId, int iMasterTypeId, ref string sError)
        {
            string sTblName = ""; string strError = "";
            try
            {
                string strSql = "select sCaption mName from cCore_MasterView where iMasterId = "+ iMasterTypeId.ToString();
                DataSet ds = objBLreg.GetData(strSql, ref strError, iCompId);
                if (ds != null)
                {
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        sTblName = Convert.ToString(ds.Tables[0].Rows[0]["mName"]);
                    }
                }
                else
                {
                    Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTWBL.log", System.DateTime.Now.ToString() + " [BLGeneral] GetMasterTableName : GetData " + strError);
                    sError = strError;
                }
            }
            catch (Exception ex)
            {
                Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTWBL.log", System.DateTime.Now.ToString() + " [BLGeneral] GetMasterTableName : " + strError);
                sError = ex.Message;
            }
            return sTblName;
        }
        /// <summary>
        /// Looks up the row iMasterId in the given master view and returns the iMasterId of the
        /// state that its StateName column points to. It returns 0 when there is no row, no DataSet
        /// or an exception.
        /// </summary>
        public int GetMultipleEntityStateCode(int iCompId, string sTableName, int iMasterId)
        {
            try
            {
                string strError = string.Empty;
                // The view name goes inside square brackets with each ']' doubled, so the whole
                // name is read as one identifier. The join requires v.StateName to hold a state
                // master id, and the column alias keeps the name StateName even though it holds
                // that id and not a name.
                string strSql = "SELECT s.iMasterId StateName FROM [" + (sTableName ?? "").Replace("]", "]]") + "] v JOIN vmCore_State s ON s.iMasterId = v.StateName WHERE v.iMasterId = " + iMasterId.ToString();
                DataSet ds = objBLreg.GetData(strSql, ref strError, iCompId);
                if (ds != null)
                {
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        // This value is the state's master id, not its TIN; GetPOSStateCode is the
                        // method that turns a state master id into a TIN.
                        return Convert.ToInt32(ds.Tables[0].Rows[0]["StateName"]);
                    }
                }
                else
                {
                    Focus.Common.DataStructs.FConvert.LogFile("NorvaRaBL.log", System.DateTime.Now.ToString() + " [BLGeneral] GetMultipleEntityStateCode : " + strError);
                }
            }
            catch (Exception ex)
            {
                Focus.Common.DataStructs.FConvert.LogFile("NorvaRaBL.log", System.DateTime.Now.ToString() + " [BLGeneral] GetMultipleEntityStateCode : " + ex.Message);
            }
            return 0;
        }
        /// <summary>
        /// Returns the voucher-type-to-section rows for one voucher type, limited to the four
        /// credit and debit note sections. The result is an empty list when nothing matches and
        /// null, with strError set, when the read fails or throws.
        /// </summary>
        public List<DradeVel.DataStructs.CLsCreditNotesBT> GetVouchersmappingReturns(int iCompId, int iVType, ref string strError)
        {
            string sError = string.Empty;
            
            List<DradeVel.DataStructs.CLsCreditNotesBT> lst = new List<DradeVel.DataStructs.CLsCreditNotesBT>();
            DradeVel.DataStructs.CLsCreditNotesBT obj = new DradeVel.DataStructs.CLsCreditNotesBT();
            try
            {
                string sPortalSql = string.Empty;

                // Both table names use DradeVel.BL.GetiYearID.iYearID as their suffix, not a year
                // looked up from iCompId. The inner join keeps only sections whose voucher type
                // exists in that year's voucher table.
                string sSql = "select s.iVoucherType,s.sSectionName from cGST_Sections_" + DradeVel.BL.GetiYearID.iYearID.ToString() + " s  inner join cCore_Vouchers_" + DradeVel.BL.GetiYearID.iYearID.ToString() + " v  on v.iVoucherType = s.iVoucherType where (sSectionName='CN-Purchase' or sSectionName='CN-Sales' or sSectionName='DN-Purchase' or sSectionName='DN-Sales') and v.iVoucherType=" + iVType.ToString() + " ";
                System.Data.DataSet ds = objBLreg.GetData(sSql, ref sError, iCompId);
                if (ds != null)
                {
                    for (int ig = 0; ig < ds.Tables[0].Rows.Count; ig++)
                    {
                        // A new object is created for every row so that each list entry is a
                        // separate instance.
                        obj = new DradeVel.DataStructs.CLsCreditNotesBT();
                        obj.iVoucherType = Convert.ToInt32(ds.Tables[0].Rows[ig]["iVoucherType"]);
                        obj.sSectionName = Convert.ToString(ds.Tables[0].Rows[ig]["sSectionName"]);
                        lst.Add(obj);
                    }
                }
                else
                {
                    Focus.Common.DataStructs.FConvert.LogFile("NorvaRaBL.log", System.DateTime.Now.ToString() + " [ClsTriggersW] GetVouchersmappingNotes : GetData - " + sError);
                    strError = sError; return null;
                }
            }
            catch (Exception ex)
            {
                Focus.Common.DataStructs.FConvert.LogFile("NorvaRaBL.log", System.DateTime.Now.ToString() + " [ClsTriggersW] GetVouchersmappingNotes : " + ex.Message);
                strError = ex.Message;
                lst = null;
                return null;
            }
            return lst;
        }
        /// <summary>
        /// Builds one ClsReturnsTax item for each row returned by the voucher query. On an
        /// exception it returns the items collected so far and sets strError. iBook and iSubLedger
        /// are passed to the query and are then overwritten with each row's values.
        /// </summary>
        public List<DradeVel.DataStructs.ClsReturnsTax> GetDetailsByVTForSI(int iCompanyId, int iSelectediYear, int iVtype, string sVNO, List<DradeVel.DataStructs.GSTFieldsMapping> lstScreenFlds, string sBType, ref string strError, int iBook = 0, int iSubLedger = 0)
        {
            List<DradeVel.DataStructs.ClsReturnsTax> lst = new List<DradeVel.DataStructs.ClsReturnsTax>();
            DradeVel.DataStructs.ClsReturnsTax obj = new DradeVel.DataStructs.ClsReturnsTax();
            try
            {
                System.Text.StringBuilder sSql = new System.Text.StringBuilder();
                string sVt = string.Empty; string VoucherType = string.Empty; string sInvoiceNo = string.Empty; string iDate = string.Empty; string dAmount = string.Empty; string IGSTAmount = string.Empty; string CGSTAmount = string.Empty; string SGSTAmount = string.Empty; string Cess = string.Empty; string TaxableValue = string.Empty; string dBooknos = string.Empty; string dSubLedgerIds = string.Empty; string sFRData = string.Empty; string sPlaceofSupply = string.Empty; string sType = string.Empty;
                string sErrorDesc = ""; string strParamName = "";
                string sBTType = string.Empty;
                string sError = string.Empty; decimal dStateTIN = 0;
                string sExeStatus = string.Empty; string sSchemaName = ""; string sJSONFieldName = ""; string sParams,sVts = ""; string sValues,sQueryParams="";
                System.Text.StringBuilder sbSql = new System.Text.StringBuilder();
                // Although the variable is called ibCustomise, it holds the company's current year
                // id. That id also selects the year used to load the preferences on the next line.
                int ibCustomise = Focus.Common.DataStructs.FConvert.GetYearId(iCompanyId);
                string sFocus8ParameterNames = string.Empty;
                DradeVel.DataStructs.GSTPreferences objPref = objBLPreferences.GetPreferencesDetails(iCompanyId, ibCustomise, ref sError);

                int iLoopCount = 0;
                // A year of -1 means "current and previous year". For example, with a current year
                // id of 5 the code sets iSelectediYear to 4 and makes two passes. If the current
                // year id is 0 or less, it makes a single pass over that year.
                if (iSelectediYear == -1)
                {
                    if (ibCustomise > 0)
                    {
                        iSelectediYear = ibCustomise - 1;
                        iLoopCount = 1;
                    }
                    else
                        iSelectediYear = ibCustomise;
                }

                for (int i = 0; i <= iLoopCount; i++)
                {
                    // In a single pass, the year becomes iSelectediYear. With two passes, pass 0
                    // keeps the current year, for example 5, and pass 1 switches to the previous
                    // year, for example 4.
                    ibCustomise = (iLoopCount == 0 || i == 1) ? iSelectediYear : ibCustomise;
                    if (i >= 1)
                    {
                        // Only the previous-year pass replaces the section name and the screen
                        // field mappings with those stored for that year. The current-year pass
                        // uses the values the caller passed in.
                        List<DradeVel.DataStructs.VoucherMapping> lst1 = objBLPreferences.GetCloseDBSectionsDataforPostReturnValues(iCompanyId, ibCustomise, iVtype, ref sError);
                        if (lst1 != null)
                            if (lst1.Count > 0)
                            {
                                // Only the first returned section is used. If the list is null or
                                // empty, the pass goes ahead with the sBType and lstScreenFlds it
                                // already has.
                                sBType = lst1[0].sSectionName;
                                List<DradeVel.DataStructs.GSTFieldsMapping> lstFields = objBLPreferences.GetCloseDBVoucherMappingDatabyRnVtBt(iCompanyId, ibCustomise, iVtype, sBType, ref sError);
                                if (lstFields == null)
                                {
                                    Focus.Common.DataStructs.FConvert.LogFile("NorvaRaBL.log", System.DateTime.Now.ToString() + " [ClsTriggersW] GetDetailsByVTForSI  - " + sError);
                                }
                                //Need Distinct                        
                                lstFields = lstFields.GroupBy(x => new { x.sFocusFieldName , x.sColumn, x.sTableName }).Select(y => y.First()).ToList<DradeVel.DataStructs.GSTFieldsMapping>();

                                //By Default of All Vts
                                List<string> lstFlds = new List<string>() { "CGSTInp", "SGSTInp", "IGSTInp", "CessInp", "Taxable ValueInp" };
                                // Only the five input-side tax mappings are kept, and each of them
                                // is matched by its exact focus field name.
                                lstFields = lstFields.Where(y => lstFlds.Any(x => x == y.sFocusFieldName)).ToList();

                                List<string> lstType = new List<string>() { "CGST", "SGST", "IGST", "Cess", "Taxable Value" };
                                // When the caller's list has entries, a fresh list replaces it, so
                                // the caller's list is left as it was. When that list is empty,
                                // the entries are added to the caller's own list instance.
                                if (lstScreenFlds.Count > 0)
                                {
                                    lstScreenFlds = new List<DradeVel.DataStructs.GSTFieldsMapping>();
                                }
                                // Each tax type is mapped to the column of its "<type>Inp" field,
                                // for example CGST to the column of CGSTInp. A type with no
                                // mapping gets an empty column so that the query still receives an
                                // entry for it.
                                foreach (var item in lstType)
                                {
                                    if (lstFields.Where(x => x.sFocusFieldName == item + "Inp").Count() > 0)
                                    {
                                        string sColumn = lstFields.Where(x => x.sFocusFieldName == item + "Inp").ToList()[0].sColumn;
                                        // A mapping whose column is blank adds no entry at all for
                                        // that type, which differs from the case where there is no
                                        // mapping.
                                        if (!string.IsNullOrEmpty(sColumn))
                                        {
                                            lstScreenFlds.Add(new DradeVel.DataStructs.GSTFieldsMapping() { sColumn = sColumn, sParameterName = item });
                                        }
                                    }
                                    else
                                    {
                                        lstScreenFlds.Add(new DradeVel.DataStructs.GSTFieldsMapping() { sColumn = "", sParameterName = item });
                                    }
                                }
                            }
                    }
                    // The iBook and iSubLedger passed here come from the parameters on the first
                    // pass. On the second pass they are the values from the last row read in the
                    // first pass.
                    string sQuery = GetDetailsByVTForSIQuery(iCompanyId, ibCustomise, iVtype, sVNO, lstScreenFlds, sBType, iBook, iSubLedger, objPref.bReportTransCurrency, ref strError);
                    DataSet ds = objBLreg.GetData(sQuery, ref sError, iCompanyId);
                    if (ds != null)
                    {
                        // The row count is recorded before this pass adds rows, so the footer
                        // adjustment below can tell whether this is the first pass that put rows
                        // in the list.
                        int iRowsBefore = lst.Count;
                        for (int ig = 0; ig < ds.Tables[0].Rows.Count; ig++)
                        {
                            obj = new DradeVel.DataStructs.ClsReturnsTax();
                            obj.sVt = Convert.ToString(ds.Tables[0].Rows[ig]["sAbbr"]);
                            obj.VoucherType = Convert.ToString(ds.Tables[0].Rows[ig]["sName"]);
                            if (Convert.ToString(ds.Tables[0].Rows[ig]["iVoucherType"]) != "")
                            {
                                obj.iVType = Convert.ToInt32(ds.Tables[0].Rows[ig]["iVoucherType"]);
                            }
                            obj.sInvoiceNo = Convert.ToString(ds.Tables[0].Rows[ig]["InvoiceNo"]);
                            obj.iDate = Convert.ToInt32(ds.Tables[0].Rows[ig]["iDate"]);
                            dAmount = Convert.ToString(ds.Tables[0].Rows[ig]["InvoiceValue"]);
                            IGSTAmount = Convert.ToString(ds.Tables[0].Rows[ig]["IGSTAmount"]);
                            CGSTAmount = Convert.ToString(ds.Tables[0].Rows[ig]["CGSTAmount"]);
                            SGSTAmount = Convert.ToString(ds.Tables[0].Rows[ig]["SGSTAmount"]);
                            Cess = Convert.ToString(ds.Tables[0].Rows[ig]["Cess"]);
                            TaxableValue = Convert.ToString(ds.Tables[0].Rows[ig]["TaxableValue"]);
                            // Convert.ToInt32 throws on a DBNull book or sub-ledger. That
                            // exception ends the whole method through the catch, which returns the
                            // rows read so far.
                            iBook = Convert.ToInt32(ds.Tables[0].Rows[ig]["iBookNo"]);
                            iSubLedger = Convert.ToInt32(ds.Tables[0].Rows[ig]["iSubLedger"]);
                            // The amount is chosen as follows. A non-zero taxable value gives the
                            // sum of the taxes plus the taxable value; otherwise the invoice value
                            // is used; with neither value the amount is 0.
                            if (dAmount != "")
                            {
                                if (Convert.ToString(TaxableValue) != "")
                                {
                                    if (Convert.ToDecimal(TaxableValue) != 0)
                                    {
                                        // For example, IGST 18, CGST 0, SGST 0, Cess 0 and taxable
                                        // value 100 give 118. All five columns must hold numbers,
                                        // because an empty tax string makes Convert.ToDecimal
                                        // throw.
                                        obj.dAmount = Convert.ToDecimal(IGSTAmount) + Convert.ToDecimal(CGSTAmount) + Convert.ToDecimal(SGSTAmount) + Convert.ToDecimal(Cess) + Convert.ToDecimal(TaxableValue);
                                    }
                                    else
                                    {
                                        obj.dAmount = Convert.ToDecimal(dAmount);
                                    }
                                }
                                else
                                {
                                    if (Convert.ToString(dAmount) != "")
                                        obj.dAmount = Convert.ToDecimal(dAmount);
                                }

                            }
                            else if (Convert.ToString(TaxableValue) != "")
                            {
                                // When there is no invoice value and the taxable value is 0,
                                // dAmount keeps its default value, which has the same effect as
                                // the 0 in the last branch.
                                if (Convert.ToDecimal(TaxableValue) != 0)
                                {
                                    obj.dAmount = Convert.ToDecimal(IGSTAmount) + Convert.ToDecimal(CGSTAmount) + Convert.ToDecimal(SGSTAmount) + Convert.ToDecimal(Cess) + Convert.ToDecimal(TaxableValue);
                                }
                            }
                            else
                                obj.dAmount = 0;

                            // The state code is set only when PlaceofSupply is not empty;
                            // otherwise iStateCode keeps its default value.
                            if (Convert.ToString(ds.Tables[0].Rows[ig]["PlaceofSupply"]) != "")
                            {
                                obj.iStateCode = Convert.ToInt32(ds.Tables[0].Rows[ig]["PlaceofSupply"]);
                            }
                            obj.sType = Convert.ToString(ds.Tables[0].Rows[ig]["SPReturnsType"]);
                            obj.iYearID = ibCustomise;
                            obj.iBook = iBook;
                            obj.iSubLedger = iSubLedger;

                            // The footer columns are optional, so each pair is read only when its
                            // column exists. Each flag records whether the charge applies to the
                            // invoice as a whole (1) or row by row.
                            if (ds.Tables[0].Columns.Contains("bFooterRoundOff"))
                            {
                                obj.bFooterRoundOff = Convert.ToInt32(ds.Tables[0].Rows[ig]["bFooterRoundOff"]);
                                if (ds.Tables[0].Columns.Contains("RoundOff"))
                                {
                                    string lRoundOff = Convert.ToString(ds.Tables[0].Rows[ig]["RoundOff"]);
                                    if (!string.IsNullOrWhiteSpace(lRoundOff))
                                    {
                                        // NumberStyles.Any accepts signs, currency symbols,
                                        // thousands separators and parentheses, and the current
                                        // culture applies. A blank value leaves the amount at its
                                        // default.
                                        obj.RoundOff = Decimal.Parse(lRoundOff, System.Globalization.NumberStyles.Any);
                                    }
                                }
                            }

                            if (ds.Tables[0].Columns.Contains("bFooterOthChg"))
                            {
                                obj.bFooterOthChg = Convert.ToInt32(ds.Tables[0].Rows[ig]["bFooterOthChg"]);
                                if (ds.Tables[0].Columns.Contains("OtherCharges"))
                                {
                                    string lOtherCharges = Convert.ToString(ds.Tables[0].Rows[ig]["OtherCharges"]);
                                    if (!string.IsNullOrWhiteSpace(lOtherCharges))
                                    {
                                        obj.OtherCharges = Decimal.Parse(lOtherCharges, System.Globalization.NumberStyles.Any);
                                    }
                                }
                            }

                            if (ds.Tables[0].Columns.Contains("bFooterDiscount"))
                            {
                                obj.bFooterDiscount = Convert.ToInt32(ds.Tables[0].Rows[ig]["bFooterDiscount"]);
                                if (ds.Tables[0].Columns.Contains("Discount"))
                                {
                                    string lDiscount = Convert.ToString(ds.Tables[0].Rows[ig]["Discount"]);
                                    if (!string.IsNullOrWhiteSpace(lDiscount))
                                    {
                                        obj.Discount = Decimal.Parse(lDiscount, System.Globalization.NumberStyles.Any);
                                    }
                                }
                            }

                            lst.Add(obj);
                        }

                        // Footer charges apply once per invoice, so they are folded into the first
                        // row only. This runs once, after the pass that first puts rows in the list.
                        if (lst.Count > 0 && iRowsBefore == 0)
                        {
                            // Worked example: the first row's amount is 118. RoundOff 0.40 with a
                            // flag of 1 gives 118.40. OtherCharges of 5 and 3 on two rows with a
                            // flag of 0 add 8, giving 126.40. A discount of -10 with a flag of 1
                            // subtracts 10, giving 116.40.
                            decimal lInvValue = lst[0].dAmount;
                            if (lst[0].bFooterRoundOff == 1)
                            {
                                lInvValue += lst[0].RoundOff;
                            }
                            else
                            {
                                // When round-off is not an invoice-level charge, the round-off of
                                // every row in the list is added to the first row. In a two-year
                                // run this covers only the rows of the pass that first filled the
                                // list.
                                lInvValue += lst.Sum(x => x.RoundOff);
                            }
                            if (lst[0].bFooterOthChg == 1)
                            {
                                lInvValue += lst[0].OtherCharges;
                            }
                            else
                            {
                                lInvValue += lst.Sum(x => x.OtherCharges);
                            }
                            if (lst[0].bFooterDiscount == 1)
                            {
                                // Math.Abs makes the discount reduce the total whether it is
                                // stored as a positive or a negative number. A discount that is
                                // not flagged as invoice-level is not applied here.
                                lInvValue -= Math.Abs(lst[0].Discount);
                            }
                            lst[0].dAmount = lInvValue;
                        }
                    }
                }
            }
            catch (System.Exception exc)
            {
                // The list is not cleared on an exception, so the caller receives the rows built
                // before the failure together with strError.
                Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTWBL.log", System.DateTime.Now.ToString() + " [BLPreferences] GetDetailsByVTForSI : " + exc.Message);
                strError = exc.Message;
            }
            return lst;
        }
    }
}
