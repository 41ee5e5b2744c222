/*
 * Supplies the lookup lists that GST screens bind to: business types per voucher type, taxpayer
 * types, product categories, HSN codes, states, countries, units, master types,
 * provisional-assessment data and a month list. Fixed lists are built in memory. The rest come
 * from SQL text run through objBLreg.GetData or from objBLPreferences and objBLGen, with rows
 * copied column by column into IdNamePair, clsAccount, Saperatemaster, ClsMasterFields or
 * clscorProducts objects. Most methods catch exceptions, log them to VelteLor.log and return what
 * they had built, usually an empty list or default object; BindHSNMaster returns null instead, and
 * GetProvAsstPAIdEditData has no catch at all. Several queries read the year-specific preference
 * table whose name ends with YearId, and GetProvastPrdList keeps its result in the shared field
 * objprodutlist.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Data.SqlClient;
using System.Data;
using System.Globalization;
using Focus.Common.DataStructs;
using DradeVel.BL;
using DradeVel.DataStructs;

namespace IxlaBex.GST.BL
{
    public partial class BLGeneralW
    {        
        /// <summary>
        /// Builds the business-type choices for one voucher type. The new list is first handed to
        /// BindBusinessTypes. Then, only when VoucherType is positive, the type is looked up in
        /// eight groups of voucher types, and the first group containing it decides which fixed
        /// entries are appended. A VoucherType of zero or less, or one found in no group, leaves
        /// only what BindBusinessTypes put in.
        /// </summary>
        public List<IdNamePair> BindBusinesstypeinVoucherMapping(int VoucherType)
        {
            List<IdNamePair> lstBusinesstypeinVoucherMapping = new List<IdNamePair>();
            BindBusinessTypes(lstBusinesstypeinVoucherMapping, false);
            int iVType = -1;
            string strValues = "";
            if (VoucherType > 0)
            {
                iVType = VoucherType;
                // Each call passes a comma-separated list of base voucher types and gets back the
                // voucher types built on them. strValues is shared across all eight calls and is
                // logged after each one whenever it is non-empty. All eight lookups run before any
                // comparison, whichever group ends up matching.
                List<IdNamePair> lstVTypesSales = objBLGen.GetVTypesByBaseVType("3328,6144,6912,5632,7424", ref strValues, 0);
                if (!string.IsNullOrEmpty(strValues))
                {
                    FConvert.LogFile("VelteLor.log", DateTime.Now.ToString() + " BLGeneralW : Sales" + " - " + strValues);
                }
                List<IdNamePair> lstVTypesSalesReturns = objBLGen.GetVTypesByBaseVType("1792,2048", ref strValues, 0);
                if (!string.IsNullOrEmpty(strValues))
                {
                    FConvert.LogFile("VelteLor.log", DateTime.Now.ToString() + " BLGeneralW : Sales" + " - " + strValues);
                }
                List<IdNamePair> lstVTypesPurchases = objBLGen.GetVTypesByBaseVType("2560,1280,768,2304,7936,8192", ref strValues, 0);
                if (!string.IsNullOrEmpty(strValues))
                {
                    FConvert.LogFile("VelteLor.log", DateTime.Now.ToString() + " BLGeneralW : Purchases" + " - " + strValues);
                }
                List<IdNamePair> lstVTypesDebitNotesSales = objBLGen.GetVTypesByBaseVType("6400", ref strValues, 0);
                if (!string.IsNullOrEmpty(strValues))
                {
                    FConvert.LogFile("VelteLor.log", DateTime.Now.ToString() + " BLGeneralW : Sales" + " - " + strValues);
                }
                List<IdNamePair> lstVTypesDebitNotes = objBLGen.GetVTypesByBaseVType("3840", ref strValues, 0);
                if (!string.IsNullOrEmpty(strValues))
                {
                    FConvert.LogFile("VelteLor.log", DateTime.Now.ToString() + " BLGeneralW : Debit Notes" + " - " + strValues);
                }
                List<IdNamePair> lstVTypesCreditNotes = objBLGen.GetVTypesByBaseVType("4096", ref strValues, 0);
                if (!string.IsNullOrEmpty(strValues))
                {
                    FConvert.LogFile("VelteLor.log", DateTime.Now.ToString() + " BLGeneralW : Credit Notes" + " - " + strValues);
                }

                List<IdNamePair> lstVTypesReceipt = objBLGen.GetVTypesByBaseVType("4608", ref strValues, 0);
                if (!string.IsNullOrEmpty(strValues))
                {
                    FConvert.LogFile("VelteLor.log", DateTime.Now.ToString() + " BLGeneralW : Receipts" + " - " + strValues);
                }
                List<IdNamePair> lstVTypesPayment = objBLGen.GetVTypesByBaseVType("4864", ref strValues, 0);
                if (!string.IsNullOrEmpty(strValues))
                {
                    FConvert.LogFile("VelteLor.log", DateTime.Now.ToString() + " BLGeneralW : Payments" + " - " + strValues);
                }
                // The groups are tested in this order and the chain stops at the first hit, so a
                // voucher type present in more than one group gets the entries of the earliest
                // one. Every branch starts with an ID 0 entry whose name is empty, giving a blank
                // choice ahead of the named ones.
                if (lstVTypesSales.Where(x => x.ID == iVType).Count() > 0)
                {
                    lstBusinesstypeinVoucherMapping.Add(new IdNamePair() { ID = 0, Name = "" });
                    lstBusinesstypeinVoucherMapping.Add(new IdNamePair() { ID = 1, Name = "B2B" });
                    lstBusinesstypeinVoucherMapping.Add(new IdNamePair() { ID = 2, Name = "B2C" });
                    lstBusinesstypeinVoucherMapping.Add(new IdNamePair() { ID = 3, Name = "EXP" });
                }
                else if (lstVTypesSalesReturns.Where(x => x.ID == iVType).Count() > 0)
                {
                    // Sales returns and credit notes append the same three entries, and the two
                    // debit-note groups likewise share theirs, so a change to one branch may need
                    // the matching change in its twin.
                    lstBusinesstypeinVoucherMapping.Add(new IdNamePair() { ID = 0, Name = "" });
                    lstBusinesstypeinVoucherMapping.Add(new IdNamePair() { ID = 1, Name = "CN-Purchase" });
                    lstBusinesstypeinVoucherMapping.Add(new IdNamePair() { ID = 2, Name = "CN-Sales" });
                }
                else if (lstVTypesPurchases.Where(x => x.ID == iVType).Count() > 0)
                {
                    lstBusinesstypeinVoucherMapping.Add(new IdNamePair() { ID = 0, Name = "" });
                    lstBusinesstypeinVoucherMapping.Add(new IdNamePair() { ID = 1, Name = "B2B" });
                    lstBusinesstypeinVoucherMapping.Add(new IdNamePair() { ID = 2, Name = "IMP" });
                    lstBusinesstypeinVoucherMapping.Add(new IdNamePair() { ID = 3, Name = "Reverse Charge (UR Dealer)" });
                }
                else if (lstVTypesDebitNotesSales.Where(x => x.ID == iVType).Count() > 0)
                {
                    lstBusinesstypeinVoucherMapping.Add(new IdNamePair() { ID = 0, Name = "" });
                    lstBusinesstypeinVoucherMapping.Add(new IdNamePair() { ID = 1, Name = "DN-Purchase" });
                    lstBusinesstypeinVoucherMapping.Add(new IdNamePair() { ID = 2, Name = "DN-Sales" });
                }
                else if (lstVTypesCreditNotes.Where(x => x.ID == iVType).Count() > 0)
                {

                    lstBusinesstypeinVoucherMapping.Add(new IdNamePair() { ID = 0, Name = "" });
                    lstBusinesstypeinVoucherMapping.Add(new IdNamePair() { ID = 1, Name = "CN-Purchase" });
                    lstBusinesstypeinVoucherMapping.Add(new IdNamePair() { ID = 2, Name = "CN-Sales" });
                }
                else if (lstVTypesDebitNotes.Where(x => x.ID == iVType).Count() > 0)
                {
                    lstBusinesstypeinVoucherMapping.Add(new IdNamePair() { ID = 0, Name = "" });
                    lstBusinesstypeinVoucherMapping.Add(new IdNamePair() { ID = 1, Name = "DN-Purchase" });
                    lstBusinesstypeinVoucherMapping.Add(new IdNamePair() { ID = 2, Name = "DN-Sales" });
                }
                else if (lstVTypesReceipt.Where(x => x.ID == iVType).Count() > 0)
                {
                    lstBusinesstypeinVoucherMapping.Add(new IdNamePair() { ID = 0, Name = "" });
                    lstBusinesstypeinVoucherMapping.Add(new IdNamePair() { ID = 1, Name = "Advance Tax" });
                }
                else if (lstVTypesPayment.Where(x => x.ID == iVType).Count() > 0)
                {
                    // Payment types get four entries, and their ID 2 carries the same name as ID 3
                    // in the purchase branch, so the same label maps to different IDs depending on
                    // the voucher type.
                    lstBusinesstypeinVoucherMapping.Add(new IdNamePair() { ID = 0, Name = "" });
                    lstBusinesstypeinVoucherMapping.Add(new IdNamePair() { ID = 1, Name = "Refund Voucher" });
                    lstBusinesstypeinVoucherMapping.Add(new IdNamePair() { ID = 2, Name = "Reverse Charge (UR Dealer)" });
                    lstBusinesstypeinVoucherMapping.Add(new IdNamePair() { ID = 3, Name = "Advance (Reverse Charge Supplies)" });
                }
            }
            // The list returned is the one created at the top, so callers get the
            // BindBusinessTypes entries followed by any appended here.
            return lstBusinesstypeinVoucherMapping;
        }
        /// <summary>
        /// Returns the taxpayer-type list. With bEdit true, a new list of fifteen entries with IDs
        /// 0 to 14 replaces the argument. With bEdit false, the argument is returned exactly as
        /// given, which may be null.
        /// </summary>
        public List<IdNamePair> BindTaxPayes(List<IdNamePair> lstTaxpayers, bool bEdit, bool LyteVersion)
        {
            try
            {
                if (bEdit)
                {
                    // Assigning the parameter does not change the caller's list object, because it
                    // is not passed by ref, so callers must use the return value.
                    lstTaxpayers = new List<IdNamePair>();
                    lstTaxpayers.Add(new IdNamePair() { ID = 0, Name = "Normal" });
                    lstTaxpayers.Add(new IdNamePair() { ID = 1, Name = "Compound Trader" });
                    lstTaxpayers.Add(new IdNamePair() { ID = 2, Name = "Casual" });
                    lstTaxpayers.Add(new IdNamePair() { ID = 3, Name = "Non-Resident" });
                    lstTaxpayers.Add(new IdNamePair() { ID = 4, Name = "Input Service Distributor" });
                    lstTaxpayers.Add(new IdNamePair() { ID = 5, Name = "E-Commerce Operator" });
                    lstTaxpayers.Add(new IdNamePair() { ID = 6, Name = "Aggregator" });
                    lstTaxpayers.Add(new IdNamePair() { ID = 7, Name = "Job-Worker" });
                    lstTaxpayers.Add(new IdNamePair() { ID = 8, Name = "SEZ Unit" });
                    lstTaxpayers.Add(new IdNamePair() { ID = 9, Name = "UIN Holder" });
                    lstTaxpayers.Add(new IdNamePair() { ID = 10, Name = "Exporter / Importer" });
                    lstTaxpayers.Add(new IdNamePair() { ID = 11, Name = "Compound MFG" });
                    lstTaxpayers.Add(new IdNamePair() { ID = 12, Name = "Compound Restaurant" });
                    lstTaxpayers.Add(new IdNamePair() { ID = 13, Name = "Unregistered" });
                    lstTaxpayers.Add(new IdNamePair() { ID = 14, Name = "SEZ Developer" });
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("VelteLor.log", DateTime.Now.ToString() + " BLGeneralW : BindTaxPayes: " + ex.Message);
                // The message is also kept in the class field strError for the caller to read.
                strError = ex.Message;
            }
            return lstTaxpayers;
        }
        /// <summary>
        /// Reads every HSN/SAC code row whose iStatus is not 5 into clsAccount objects, filling
        /// only iMasterId and sName.
        /// </summary>
        public List<clsAccount> BindHSNMaster()
        {
            List<clsAccount> lstAccount = new List<clsAccount>();
            try
            {
                string sQuery = "select iMasterId,sName from mCore_HSNSACCode where iStatus!=5";
                // GetData gets 0 as its last argument here, whereas BindcmbMonth and
                // GetMultientitydata pass iCompId. A null DataSet, or one without tables, throws
                // on Tables[0] and ends in the catch.
                DataSet ds = objBLreg.GetData(sQuery, ref strError, 0);
                for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                {
                    clsAccount objAccount = new clsAccount();
                    // The value goes through ToString before Convert.ToInt32, so a NULL iMasterId
                    // becomes an empty string and throws, ending the whole read.
                    objAccount.iMasterId = Convert.ToInt32(ds.Tables[0].Rows[i]["iMasterId"].ToString());
                    objAccount.sName = ds.Tables[0].Rows[i]["sName"].ToString();
                    lstAccount.Add(objAccount);
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("VelteLor.log", DateTime.Now.ToString() + " BLGeneralW : BindHSNMaster: " + ex.Message);
                // Any failure returns null rather than a partial or empty list, so callers must
                // check for null here.
                return null;
            }
            return lstAccount;
        }
        /// <summary>
        /// Ignores the list passed in and returns a new one with the four business types at IDs 0
        /// to 3. The caller's own list object is left unchanged.
        /// </summary>
        public List<IdNamePair> BusinessType(List<IdNamePair> lstBtypes)
        {
            try
            {
                lstBtypes = new List<IdNamePair>();
                lstBtypes.Add(new IdNamePair() { ID = 0, Name = "B2B" });
                lstBtypes.Add(new IdNamePair() { ID = 1, Name = "B2C" });
                lstBtypes.Add(new IdNamePair() { ID = 2, Name = "EXP" });
                lstBtypes.Add(new IdNamePair() { ID = 3, Name = "IMP" });
            }
            catch (Exception ex)
            {
                FConvert.LogFile("VelteLor.log", DateTime.Now.ToString() + " BLGeneralW : BusinessType: " + ex.Message);
                strError = ex.Message;
            }
            return lstBtypes;
        }
        /// <summary>
        /// Follows the same pattern as BusinessType: the argument is replaced by a new list of six
        /// product categories with IDs 0 to 5.
        /// </summary>
        public List<IdNamePair> ProductCategory(List<IdNamePair> lstBtypes)
        {
            try
            {
                lstBtypes = new List<IdNamePair>();
                lstBtypes.Add(new IdNamePair() { ID = 0, Name = "Normal" });
                lstBtypes.Add(new IdNamePair() { ID = 1, Name = "Capital Goods" });
                lstBtypes.Add(new IdNamePair() { ID = 2, Name = "Exempted" });
                lstBtypes.Add(new IdNamePair() { ID = 3, Name = "Non-GST" });
                lstBtypes.Add(new IdNamePair() { ID = 4, Name = "Reverse Charge" });
                lstBtypes.Add(new IdNamePair() { ID = 5, Name = "Nil" });
            }
            catch (Exception ex)
            {
                FConvert.LogFile("VelteLor.log", DateTime.Now.ToString() + " BLGeneralW : ProductCategory" + ex.Message);
                strError = ex.Message;
            }
            return lstBtypes;
        }
        
        /// <summary>
        /// Lists states that have neither iStatus 1 nor 5, are not groups (bGroup 0) and sit at
        /// iTreeId 0, sorted by name. The CASE turns a NULL or empty TIN into 0, so TIN is "0"
        /// rather than empty when none is stored.
        /// </summary>
        public List<clsAccount> GetStates()
        {
            List<clsAccount> lstStates = new List<clsAccount>();
            try
            {
                string strQry = "select iMasterId,CASE WHEN (ISNULL(TIN, '') = '') THEN 0 ELSE TIN END as TIN,sName,sCode from vmCore_State where (iStatus <> 1 and iStatus <> 5) and bGroup=0 and iTreeId = 0 order by sName";
                DataSet ds = objBLreg.GetData(strQry, ref strError, 0);
                for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                {
                    clsAccount objSE = new clsAccount();
                    objSE.iMasterId = Convert.ToInt32(ds.Tables[0].Rows[i]["iMasterId"]);
                    objSE.TIN = ds.Tables[0].Rows[i]["TIN"].ToString();
                    objSE.sName = ds.Tables[0].Rows[i]["sName"].ToString();
                    objSE.sCode = ds.Tables[0].Rows[i]["sCode"].ToString();
                    lstStates.Add(objSE);
                }
                // On failure the catch returns the same list, holding whatever rows were added
                // before the exception.
                return lstStates;
            }
            catch (Exception ex)
            {
                FConvert.LogFile("VelteLor.log", DateTime.Now.ToString() + " BLGeneralW : GetStates: " + ex.Message);
                return lstStates;
            }
        }

        //GST Units Start
        public List<IdNamePair> GetUnitsData(ref string strError)
        {
            // The ref parameter strError hides the class field of the same name here. Both
            // GetData's error text and a caught exception message therefore go to the caller's
            // variable, and nothing is logged.
            List<IdNamePair> lstUnits = new List<IdNamePair>();
            string sQuery = string.Empty;
            try
            {
                sQuery = "select iUId,sName from mGST_FUnits order by iUId";
                DataSet ds = objBLreg.GetData(sQuery, ref strError, 0);
                // The blank ID 0 entry is added only when GetData returns a DataSet; a null result
                // gives an empty list. Units follow in iUId order, so rows with iUId 1 and 2 give
                // IDs 0, 1, 2.
                if (ds != null)
                {
                    IdNamePair New = new IdNamePair();
                    New.ID = 0;
                    New.Name = "";
                    lstUnits.Add(New);
                    for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                    {
                        IdNamePair IdNamePair = new IdNamePair();
                        IdNamePair.ID = Convert.ToInt32(ds.Tables[0].Rows[i]["iUId"]);
                        IdNamePair.Name = ds.Tables[0].Rows[i]["sName"].ToString();
                        lstUnits.Add(IdNamePair);
                    }
                }
                return lstUnits;
            }
            catch (Exception ex)
            {
                strError = ex.Message;
                return lstUnits;
            }
        }
        //GST Units End

        public List<clsAccount> GetStateCode(int iMasterId)
        {
            // Looks up a state by iMasterId, which is formatted into the SQL text as an integer.
            // Each matching row becomes one entry, and iMasterId itself is not copied into the
            // results.
            List<clsAccount> listStates = new List<clsAccount>();
            try
            {
                DataSet ds = objBLreg.GetData("select sName,scode,TIN From vmCore_State where iMasterId=" + iMasterId.ToString(), ref strError, 0);
                for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                {
                    clsAccount objAc = new clsAccount();
                    objAc.sName = ds.Tables[0].Rows[i]["sName"].ToString();
                    // DataRow column lookup by name falls back to a case-insensitive match, so
                    // "sCode" reads the scode column selected above.
                    objAc.sCode = ds.Tables[0].Rows[i]["sCode"].ToString();
                    objAc.TIN = ds.Tables[0].Rows[i]["TIN"].ToString();
                    listStates.Add(objAc);
                }
                return listStates;
            }
            catch (Exception ex)
            {
                FConvert.LogFile("VelteLor.log", DateTime.Now.ToString() + " BLGeneralW : GetStateCode: " + ex.Message);
                return listStates;
            }
        }

        /// <summary>
        /// Finds the state whose TIN equals the given number. The loop overwrites objAc for each
        /// row, so when several rows share the TIN the last one returned wins. With no matching
        /// row, a default clsAccount comes back with nothing assigned.
        /// </summary>
        public clsAccount GetStateInfo_fromstatename(int Tin)
        {
            clsAccount objAc = new clsAccount();
            try
            {
                DataSet ds = objBLreg.GetData("SELECT iMasterId,sName,scode,TIN FROM vmCore_State WHERE TIN=" + Tin.ToString(), ref strError, 0);
                for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                {
                    objAc.iMasterId = Convert.ToInt32(ds.Tables[0].Rows[i]["iMasterId"]);
                    objAc.sName = ds.Tables[0].Rows[i]["sName"].ToString();
                    objAc.sCode = ds.Tables[0].Rows[i]["sCode"].ToString();
                    objAc.TIN = ds.Tables[0].Rows[i]["TIN"].ToString();
                }
                return objAc;
            }
            catch (Exception ex)
            {
                FConvert.LogFile("VelteLor.log", DateTime.Now.ToString() + " BLGeneralW : GetStateInfo_fromstatename: " + ex.Message);
                // A fresh object is returned rather than objAc, so fields filled before the
                // failure are discarded.
                return new clsAccount();
            }
        }

        /// <summary>
        /// Reads every row of vmCore_Country with no status filter, unlike GetStates.
        /// </summary>
        public List<clsAccount> GetCountries()
        {
            List<clsAccount> listCountries = new List<clsAccount>();
            try
            {
                DataSet dsCountries = objBLreg.GetData("select iMasterId,sName from vmCore_Country", ref strError, 0);
                for (int i = 0; i < dsCountries.Tables[0].Rows.Count; i++)
                {
                    clsAccount objCnt = new clsAccount();
                    objCnt.iMasterId = Convert.ToInt32(dsCountries.Tables[0].Rows[i]["iMasterId"].ToString());
                    objCnt.sName = dsCountries.Tables[0].Rows[i]["sName"].ToString();
                    listCountries.Add(objCnt);
                }
                return listCountries;
            }
            catch (Exception ex)
            {
                FConvert.LogFile("VelteLor.log", DateTime.Now.ToString() + " BLGeneralW : GetCountries: " + ex.Message);
                return listCountries;
            }
        }

        public ProvAsst GetProvAsstPAIdEditData(Int32 iCompId,Int32 PAId)
        {
              ProvAsst objprovast = new ProvAsst();
              // The first provisional-assessment record of the company that matches PAId is read.
              // When none matches, or PAId is zero or negative, a default object is
              // returned.
              if (PAId > 0)
                {
                    // GetProvAsst is called with an empty string and type 1, and the result is
                    // filtered in memory by iPAId.
                    List<ProvAsst> lstBindProvedit = objBLPreferences.GetProvAsst(iCompId, "", 1, ref strError).Where(e => e.iPAId == PAId).ToList();
                    if (lstBindProvedit.Count == 0)
                        return objprovast;
                    objprovast.bProvAsst = Convert.ToBoolean(lstBindProvedit[0].bProvAsst);
                    objprovast.bExtendProvAsst = Convert.ToBoolean(lstBindProvedit[0].bExtendProvAsst);
                    objprovast.iPAId = PAId;
                    objprovast.iCDId = lstBindProvedit[0].iCDId;
                    objprovast.sOrderNo = lstBindProvedit[0].sOrderNo;
                    // Each stored date is an integer that objBLDate.IntToDateTime turns into a
                    // date. The "/" in the format is the current culture's date separator, so 5
                    // March 2018 gives "05/03/2018" only under a culture that uses "/". A
                    // conversion failure here propagates to the caller.
                    objprovast.sOrderDate = Convert.ToDateTime(objBLDate.IntToDateTime(Convert.ToInt32(lstBindProvedit[0].iOrderDate))).ToString("dd/MM/yyyy");
                    objprovast.sProvAsstWef = Convert.ToDateTime(objBLDate.IntToDateTime(Convert.ToInt32(lstBindProvedit[0].iProvAsstWef))).ToString("dd/MM/yyyy");
                    objprovast.sProvAsstWet = Convert.ToDateTime(objBLDate.IntToDateTime(Convert.ToInt32(lstBindProvedit[0].iProvAsstWet))).ToString("dd/MM/yyyy");
                    objprovast.sExtProvAsstWef = Convert.ToDateTime(objBLDate.IntToDateTime(Convert.ToInt32(lstBindProvedit[0].iExtProvAsstWef))).ToString("dd/MM/yyyy");
                    objprovast.sExtProvAsstWet = Convert.ToDateTime(objBLDate.IntToDateTime(Convert.ToInt32(lstBindProvedit[0].iExtProvAsstWet))).ToString("dd/MM/yyyy");
                }
          return objprovast;
        }
        /// <summary>
        /// Lists the master types selected in the year's preference table (iCategory 0, iFieldId
        /// 0), each with its caption from cCore_MasterView. The table name ends with YearId, so
        /// only that year's preferences are read.
        /// </summary>
        public List<ClsMasterFields> GetMultiEntityDropdown()
        {
            List<ClsMasterFields> lstgetmaster = new List<ClsMasterFields>();
            try
            {
                string sQry = "select Pref.iValue,cCore_MasterView.sCaption sMasterName,Pref.iFieldId from cCore_PreferenceVal_" + YearId.ToString() + " Pref JOIN cCore_MasterDef ON cCore_MasterDef.iMasterTypeId = Pref.iValue JOIN cCore_MasterView ON cCore_MasterView.iMasterId = cCore_MasterDef.iMasterTypeId where iCategory = 0 and iFieldId =0";
                DataSet ds = objBLreg.GetData(sQry, ref strError, 0);
                for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                {
                    ClsMasterFields objmaster = new ClsMasterFields();
                    objmaster.iValue = Convert.ToInt32(ds.Tables[0].Rows[i]["iValue"].ToString());
                    objmaster.sMasterName = ds.Tables[0].Rows[i]["sMasterName"].ToString();
                    objmaster.iFieldId = Convert.ToInt32(ds.Tables[0].Rows[i]["iFieldId"].ToString());
                    lstgetmaster.Add(objmaster);
                }
                return lstgetmaster;
            }
            catch (Exception ex)
            {
                FConvert.LogFile("VelteLor.log", DateTime.Now.ToString() + " BLGeneralW : GetMultiEntityDropdown: " + ex.Message);
                return lstgetmaster;
            }
        }
        /// <summary>
        /// Builds the choices for a separate master. A row with ID 0 and an empty caption comes
        /// first, then the distinct Core master types in language 0 that are not already selected
        /// in the year's preferences and are not types 1 or 2. The selected set is the one
        /// GetMultiEntityDropdown lists. With no ORDER BY, the row order is whatever the database
        /// returns.
        /// </summary>
        public List<Saperatemaster> GetSaperateMAsterDetails()
        {
            List<Saperatemaster> lstgetsaperatemaster = new List<Saperatemaster>();
            try
            {
                string sQry = "SELECT 0 iMasterTypeId,'' sCaption UNION SELECT distinct iMasterTypeId,sCaption from v_MasterDef WHERE sModule = 'Core' " +
                             "and iMasterTypeId NOT IN (select iValue from cCore_PreferenceVal_" + YearId.ToString() + " where iCategory = 0 and iFieldId = 0) and iLanguageId=0 AND iMasterTypeId NOT IN (1, 2)";
                DataSet ds = objBLreg.GetData(sQry, ref strError, 0);
                for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                {
                    Saperatemaster objmaster = new Saperatemaster();
                    objmaster.iMasterTypeId = Convert.ToInt32(ds.Tables[0].Rows[i]["iMasterTypeId"].ToString());
                    objmaster.sCaption = ds.Tables[0].Rows[i]["sCaption"].ToString();
                    lstgetsaperatemaster.Add(objmaster);
                }
                return lstgetsaperatemaster;
            }
            catch (Exception ex)
            {
                FConvert.LogFile("VelteLor.log", DateTime.Now.ToString() + " BLGeneralW : GetSaperateMAsterDetails: " + ex.Message);
                return lstgetsaperatemaster;
            }
        }
        /// <summary>
        /// Runs the same kind of query as GetSaperateMAsterDetails but excludes only master type 2,
        /// so type 1 can appear. The rows are wrapped in saperatemasterinfo of one Saperatemaster,
        /// which is not assigned when the query fails.
        /// </summary>
        public Saperatemaster GetEcomSaperateMAsterDetails()
        {
            Saperatemaster objsaperatemaster = new Saperatemaster();
            try
            {
                string sQry = "SELECT 0 iMasterTypeId,'' sCaption UNION SELECT distinct iMasterTypeId,sCaption from v_MasterDef WHERE sModule = 'Core' " +
                             "and iMasterTypeId NOT IN (select iValue from cCore_PreferenceVal_" + YearId.ToString() + " where iCategory = 0 and iFieldId = 0) and iLanguageId=0 AND iMasterTypeId NOT IN (2)";
                DataSet ds = objBLreg.GetData(sQry, ref strError, 0);
                List<Saperatemaster> lstgetsaperatemaster = new List<Saperatemaster>();
                for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                {
                    Saperatemaster objmaster = new Saperatemaster();
                    objmaster.iMasterTypeId = Convert.ToInt32(ds.Tables[0].Rows[i]["iMasterTypeId"].ToString());
                    objmaster.sCaption = ds.Tables[0].Rows[i]["sCaption"].ToString();
                    lstgetsaperatemaster.Add(objmaster);
                }
                objsaperatemaster.saperatemasterinfo = lstgetsaperatemaster;
                return objsaperatemaster;
            }
            catch (Exception ex)
            {
                FConvert.LogFile("VelteLor.log", DateTime.Now.ToString() + " BLGeneralW : GetSaperateMAsterDetails: " + ex.Message);
                return objsaperatemaster;
            }
        }

        /// <summary>
        /// Uses the same query as GetEcomSaperateMAsterDetails but returns the rows as a plain list
        /// instead of wrapping them.
        /// </summary>
        public List<Saperatemaster> GetSaperateMAsterDetailsEinv()
        {
            List<Saperatemaster> lstgetsaperatemaster = new List<Saperatemaster>();
            try
            {
                string sQry = "SELECT 0 iMasterTypeId,'' sCaption UNION SELECT distinct iMasterTypeId,sCaption from v_MasterDef WHERE sModule = 'Core' " +
                             "and iMasterTypeId NOT IN (select iValue from cCore_PreferenceVal_" + YearId.ToString() + " where iCategory = 0 and iFieldId = 0) and iLanguageId=0 AND iMasterTypeId NOT IN (2)";
                DataSet ds = objBLreg.GetData(sQry, ref strError, 0);
                for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                {
                    Saperatemaster objmaster = new Saperatemaster();
                    objmaster.iMasterTypeId = Convert.ToInt32(ds.Tables[0].Rows[i]["iMasterTypeId"].ToString());
                    objmaster.sCaption = ds.Tables[0].Rows[i]["sCaption"].ToString();
                    lstgetsaperatemaster.Add(objmaster);
                }
                return lstgetsaperatemaster;
            }
            catch (Exception ex)
            {
                FConvert.LogFile("VelteLor.log", DateTime.Now.ToString() + " BLGeneralW : GetSaperateMAsterDetails: " + ex.Message);
                return lstgetsaperatemaster;
            }
        }
        public List<ProvAsstProducts> GetProvastPrdList(Int32 iCompId, Int32 PAID)
        {
            // The result lives in the class field objprodutlist, so each call replaces it. A PAID
            // of zero or less leaves it as a new empty list.
            objprodutlist = new List<ProvAsstProducts>();
            try
            {
                if (PAID > 0)
                {
                    Int32 iType = 1;
                    // The products of the provisional assessment are read with type 1.
                    objprodutlist = objBLPreferences.GetProvAsstProducts(iCompId, PAID, iType, ref strError);
                }
                return objprodutlist;
            }
            catch (Exception ex)
            {
                FConvert.LogFile("VelteLor.log", DateTime.Now.ToString() + " BLGeneralW : GetSaperateMAsterDetails: " + ex.Message);
                return objprodutlist;
            }
        }
        /// <summary>
        /// Builds "Month Year" strings for period selection after a leading blank entry. The start
        /// is July 2017, unless the GST preferences give an accounting year other than 2017, in
        /// which case it is April of that year. Months are added one at a time until the current
        /// month is reached or, when next year's GST preferences exist, until March of the
        /// following calendar year.
        /// </summary>
        public List<string> BindcmbMonth(Int32 iCompId)
        {
            try
            {
                BL_Registry objBLRegistry = new BL_Registry();
                List<string> lstMonth = new List<string>();
                string strText = string.Empty;
                string sAccountYr = string.Empty;
                bool bNextYr = false, bMonthChange = false;
                int iyear = FConvert.GetYearId(iCompId);
                System.Int32 iMendAccountYear = 2017;
                int iMMonth = 7;
                lstMonth.Add("");
                // iyear comes from FConvert.GetYearId, not from the static GetYearId in this
                // class.
                GSTPreferences objGSTPref = objBLPreferences.GetPreferencesDetails(iCompId, iyear, ref strError);
                if (objGSTPref != null)
                {
                    sAccountYr = objGSTPref.sAccountingYear; //Acc Yr format (2016-2017)
                    // Only the first four characters are kept, so "2018-2019" gives 2018. A string
                    // shorter than four characters throws, and the method then returns an empty
                    // list.
                    sAccountYr = sAccountYr.Substring(0, 4);
                    if (sAccountYr != "2017")
                    {
                        iMendAccountYear = Convert.ToInt32(sAccountYr);
                        iMMonth = 4;
                    }
                }
                // The query returns 1 only when exactly one cGST_Preferences row exists for the
                // next year id, which makes bNextYr false. Zero or several rows make bNextYr true,
                // and a DataSet with no rows leaves it false.
                int nextFinYear = iyear + 1;
                string qry = "SELECT case when count(*) = 1 then 1 else 0 end db " +
                             "FROM cGST_Preferences WHERE iYearId =" + nextFinYear.ToString();
                DataSet ds = objBLRegistry.GetData(qry, ref strError, iCompId);
                if (ds != null)
                {
                    if (ds.Tables[0].Rows.Count > 0)
                        bNextYr = ((Convert.ToInt32(ds.Tables[0].Rows[0][0]) > 0) ? false : true);
                    // When the next year is not set up and the start year is before 2017, the
                    // start moves to July 2017. For example, accounting year 2016 would otherwise
                    // start at April 2016.
                    if (bNextYr && (iMendAccountYear < 2017))
                    {
                        iMendAccountYear = 2017;
                        iMMonth = 7;
                    }
                }
                // The loop stops once the last added text equals the current month and year, built
                // with the same culture's month names.
                while ((System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(System.DateTime.Now.Month) + " " + System.DateTime.Now.Year.ToString()) != strText)
                {
                    // This is checked before adding, so with next-year preferences present the
                    // list stops at March. Starting from April 2018, it holds April 2018 through
                    // March 2019 and never adds April 2019.
                    if ((bNextYr == false) && ((bMonthChange == true) && (iMMonth == 4)))
                        break;
                    strText = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(iMMonth) + " " + iMendAccountYear.ToString();
                    lstMonth.Add(strText);    
                    // The loop also ends once the added month is at or after the current month,
                    // within a year no later than the current one. For example, starting July 2017
                    // in September 2017, it adds July, August and September 2017 and breaks after
                    // September.
                    if ((System.DateTime.Now.Year <= Convert.ToInt32(iMendAccountYear)) && (System.DateTime.Now.Month <= iMMonth))
                        break; 
                    iMMonth++;
                    // Month 13 wraps to January of the next year and sets bMonthChange, which
                    // enables the April stop above.
                    if (iMMonth == 13)
                    {
                        iMMonth = 1;
                        iMendAccountYear++;
                        bMonthChange = true;
                    }
                }
                return lstMonth;
             }
             catch (Exception ex)
              {
                // Any exception returns a new empty list, without the leading blank entry.
                List<string> lstMon = new List<string>();
                FConvert.LogFile("VelteLor.log", DateTime.Now.ToString() + " BLGeneralW : BindcmbMonth: " + ex.Message);
                return lstMon;
             }
        }
        /// <summary>
        /// Reads the rows of the table named by Tablename for company iCompId, leaving out iStatus
        /// 1 and 5 and keeping only iTreeId 0. The name is spliced into the SQL text, so it is
        /// first checked to contain only letters, digits, underscores, dots and square brackets. An
        /// empty or non-matching name returns an object whose productinfo is not assigned.
        /// </summary>
        public clscorProducts GetMultientitydata(int iCompId, string Tablename) /*Function used to get Masters/Multi entity from cCore_Master tablename*/
        {
            clscorProducts obclscorProducts = new clscorProducts();
            try
            {
                if (string.IsNullOrEmpty(Tablename) || !Regex.IsMatch(Tablename, @"^[A-Za-z0-9_\.\[\]]+$"))
                    return obclscorProducts;
                string strQuery = "select iMasterId,sName,sCode from " + Tablename + " where (iStatus <> 1 and iStatus <> 5) and iTreeId = 0";
                DataSet ds = objBLreg.GetData(strQuery, ref strError, iCompId);
                List<clscorProducts> lstgetproduct = new List<clscorProducts>();
                for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                {
                    clscorProducts objprod = new clscorProducts();
                    objprod.iMasterId = Convert.ToInt32(ds.Tables[0].Rows[i]["iMasterId"].ToString());
                    objprod.sName = ds.Tables[0].Rows[i]["sName"].ToString();
                    objprod.sCode = ds.Tables[0].Rows[i]["sCode"].ToString();
                    lstgetproduct.Add(objprod);
                }
                obclscorProducts.productinfo = lstgetproduct;
                return obclscorProducts;
            }
            catch (Exception ex)
            {
                FConvert.LogFile("VelteLor.log", DateTime.Now.ToString() + " BLGeneralW : GetMultientitydata: " + ex.Message);
                return obclscorProducts;
            }
        }
        /// <summary>
        /// Reduces a company id to a byte by taking the remainder modulo 36, so 40 gives 4 and 36
        /// gives 0, the same as the explicit zero case. A negative id leaves a negative remainder,
        /// which the cast wraps in an unchecked context, so -1 becomes 255.
        /// </summary>
        public static byte GetYearId(Int32 iCompId)
        {
            if (iCompId != 0)
            {
                return (byte)(iCompId % 36);
            }
            else
                return 0;
        }
        
    }
}
