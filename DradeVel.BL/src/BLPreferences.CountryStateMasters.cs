/*
 * Seeds and corrects a company's location masters. It adds an Alpha2Code field to Country and
 * fills or creates countries from ISO code data. It adds StateCode and TIN fields to State and
 * writes a fixed list of states, creates cities by name, rewrites the GSTIN fields of masters from
 * GetDamanDiuMastersforUpdate, and registers an ExpImpPoint master type through an HTTP call. Most
 * methods pick their route by HttpRuntime.AppDomainAppId: inside an ASP.NET app domain they load
 * and save through MasterGeneration in-process, otherwise through Connection.CallServeRequest to
 * the Masters service. CreateUpdateCountryMasters calls CreateAlpha2CodeMasterField first, and
 * StateTagCreation ensures its fields before calling StateMastersCreation, so each writer runs
 * after the fields it fills are set up. Lookups and raw SQL reads go through the class's objBLGen
 * and objBLReg members, and failures are mostly logged and swallowed, so callers see at most a
 * bool, an id or an error string.
 */
using System;
using DradeVel.DataStructs;
using Focus.Masters.BL;
using Focus.Masters.DataStructs;
using Focus.Common.DataStructs;
using System.Linq;
using Focus.Conn;
using System.Web;
using System.Net;
using System.IO;
using System.Data;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace DradeVel.BL
{
    public partial class BLPreferences
    {
        /// <summary>
        /// Fills the Alpha2Code field of Country masters from GetCountryISOAlpha2Codes, updating
        /// countries that already exist and creating missing ones. It first ensures the field
        /// exists, then works only while fewer than 260 countries carry a non-empty code: with 259
        /// coded rows it runs, with 260 it does nothing. Nothing is returned and every exception is
        /// logged and swallowed, so a failure part way leaves the items already saved in place and
        /// skips the rest.
        /// </summary>
        public void CreateUpdateCountryMasters(int iCompId, int LoginId, string sSessionId)
        {
            try
            {
                // Stays false unless the field is confirmed to exist and the count check passes;
                // it gates all of the ISO work below.
                bool bAlph2Param = false;
                string sError = string.Empty;

                // Called for its side effect of adding the field when it is absent; the existence
                // check that follows, not this result, decides whether to go on.
                if (!CreateAlpha2CodeMasterField(iCompId, sSessionId, ref sError))
                {

                }

                // Checked after the creation attempt, so the ISO work runs when the field exists
                // in vmCore_Country, whether it was already there or was just added.
                if (objBLGen.CheckMasterFieldExists(iCompId, "Alpha2Code", "vmCore_Country", ref sError))
                {
                    // A failed count comes back as 0, which is below the threshold and so lets the
                    // update run.
                    int iAlph2Count = GetAlpha2CodeCount(iCompId, ref sError);

                    if (iAlph2Count < 260)
                    {
                        bAlph2Param = true;
                    }
                }

                if (bAlph2Param)
                {
                    // A null result means there is no ISO data to apply and the method ends
                    // without changes.
                    FCountryISO objIso = GetCountryISOAlpha2Codes(iCompId);

                    if (objIso != null)
                    {
                        sError = string.Empty;
                        List<ISOAlpha2> objCreateLst = new List<ISOAlpha2>();
                        List<ISOAlpha2> objUpdateLst = new List<ISOAlpha2>();
                        List<ISOAlpha2> objNoMatchedLst = new List<ISOAlpha2>();

                        // Null or empty lists in the ISO data leave the empty lists created above
                        // in place, so the Count checks later never see null.
                        if (objIso.Create != null && objIso.Create.Count > 0)
                        {
                            objCreateLst = objIso.Create;
                        }

                        if (objIso.UpdateISOAlpha2 != null && objIso.UpdateISOAlpha2.Count > 0)
                        {
                            objUpdateLst = objIso.UpdateISOAlpha2;
                        }

                        MasterGeneration objMG = new MasterGeneration(iCompId);
                        MasterCustomization objMCust = new MasterCustomization();
                        // The Country master type id is resolved once and used both to load
                        // existing rows and to build new ones.
                        int _iMasterTypeId = objBLGen.GetMasterTypeId(iCompId, "Country", "Core", ref sError);
                        // Snapshot of existing countries taken before any creation, so countries
                        // created later in this call are not in it and cannot be matched by later
                        // entries.
                        List<IdNamePair> lstOriCountry = objBLGen.GetCountries(iCompId);

                        if (objUpdateLst.Count > 0)
                        {
                            foreach (var item in objUpdateLst)
                            {
                                // Names are compared after ToLower on both sides, so 'India' and
                                // 'INDIA' match the same stored country.
                                if (lstOriCountry.Where(x => x.Name.ToLower().Equals(item.Name.ToLower())).Count() > 0)
                                {
                                    List<IdNamePair> lstMatchedRow = lstOriCountry.Where(x => x.Name.ToLower().Equals(item.Name.ToLower())).ToList();

                                    // Every existing country with the same name is updated, so
                                    // duplicates by name all receive the same code.
                                    foreach (IdNamePair row in lstMatchedRow)
                                    {
                                        int iCountryId = row.ID;

                                        MasterAPI mapi = new MasterAPI();

                                        // AppDomainAppId is non-null only inside an ASP.NET
                                        // application domain; there the master is loaded
                                        // in-process, elsewhere it is requested from the Masters
                                        // service.
                                        if (HttpRuntime.AppDomainAppId != null)
                                        {
                                            string sAPIDataErr = string.Empty;
                                            string sTableInfoErr = string.Empty;
                                            MasterGeneration objMgr = new MasterGeneration(iCompId);
                                            // Loads the stored record of this country, passing the
                                            // table info GetTableInfo resolves for it, so the save
                                            // below starts from the country's stored values.
                                            mapi = objMgr.GetMasterAPIData(_iMasterTypeId, iCountryId, 0, 1, 0, objMgr.GetTableInfo(_iMasterTypeId, iCountryId, ref sTableInfoErr), false, ref sAPIDataErr, iCompId);

                                            // Both load errors are only logged; the loop goes on
                                            // with whatever mapi was returned.
                                            if (!string.IsNullOrEmpty(sTableInfoErr))
                                            {
                                                FConvert.LogFile("Focus8GSTBL.log", System.DateTime.Now.ToString() + " [BLPreferences] CreateUpdateCountryMasters : GetTableInfo - " + sTableInfoErr);
                                            }

                                            if (!string.IsNullOrEmpty(sAPIDataErr))
                                            {
                                                FConvert.LogFile("Focus8GSTBL.log", System.DateTime.Now.ToString() + " [BLPreferences] CreateUpdateCountryMasters : GetMasterAPIData - " + sAPIDataErr);
                                            }
                                        }
                                        else
                                        {
                                            Output objOut = null;
                                            // Service route: the ReturnData of the Masters service
                                            // response is cast to MasterAPI.
                                            objOut = Connection.CallServeRequest(ServiceType.Masters, MastersMethods.GetMasterAPIData, _iMasterTypeId, iCountryId, 0, 0, 0, false);
                                            mapi = (MasterAPI)objOut.ReturnData;
                                        }

                                        if (mapi != null)
                                        {
                                            // AddField sets Alpha2Code on the loaded record's
                                            // header row; a blank ISO code is still written here,
                                            // but the save below is skipped for it.
                                            mapi.HeaderData.MAPIDataRow.AddField("Alpha2Code", item.ISOAlpha2Code);
                                        }

                                        // Only a non-blank code leads to a save, so entries
                                        // without a code leave the existing country as stored.
                                        if (!string.IsNullOrWhiteSpace(item.ISOAlpha2Code))
                                        {
                                            string sUpdateErr = string.Empty;

                                            // The save uses the same route as the load above.
                                            if (HttpRuntime.AppDomainAppId != null)
                                            {
                                                int iret = objMG.SaveMaster(mapi, ref sUpdateErr, iCompId, LoginId);

                                                if (!string.IsNullOrEmpty(sUpdateErr))
                                                {
                                                    FConvert.LogFile("Focus8GSTBL.log", System.DateTime.Now.ToString() + " [BLPreferences] CreateUpdateCountryMasters : Update - SaveMaster (" + item.Name + ") - " + sUpdateErr);
                                                }
                                            }
                                            else
                                            {
                                                // sUpdateErr is passed by value into the request, so it
                                                // stays empty here and this log line does not fire
                                                // from the call's own result.
                                                Output objOut = Connection.CallServeRequest(ServiceType.Masters, MastersMethods.SaveMaster, mapi, sUpdateErr);

                                                if (!string.IsNullOrEmpty(sUpdateErr))
                                                {
                                                    FConvert.LogFile("Focus8GSTBL.log", System.DateTime.Now.ToString() + " [BLPreferences] CreateUpdateCountryMasters : Update - CallServeRequest (" + item.Name + ") - " + sUpdateErr);
                                                }
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // Update entries whose name matches no existing country are
                                    // set aside here; this branch does not create them, only
                                    // entries in the Create list are created.
                                    objNoMatchedLst.Add(item);
                                }
                            }
                        }

                        // Create entries add a country only when no existing one has the same
                        // name, ignoring case.
                        if (objCreateLst.Count > 0)
                        {
                            foreach (var item in objCreateLst)
                            {
                                int iCountryId = 0;
                                if (lstOriCountry.Where(x => x.Name.ToLower().Equals(item.Name.ToLower())).Count() > 0)
                                {
                                    // With several matches only the first row's ID is taken; any
                                    // positive ID means the country exists and the entry is
                                    // skipped.
                                    iCountryId = lstOriCountry.Where(x => x.Name.ToLower().Equals(item.Name.ToLower())).ToList()[0].ID;
                                }

                                if (iCountryId <= 0)
                                {
                                    // A new record: Name and Alias both take the ISO name, Code
                                    // takes the entry's Code, and UserId is 1 as in the other
                                    // creations in this class.
                                    MasterAPI objAPI = new MasterAPI();
                                    objAPI.MasterTypeId = _iMasterTypeId;
                                    objAPI.LanguageId = 0;
                                    objAPI.UserId = 1;
                                    objAPI.Name = item.Name;
                                    objAPI.Alias = item.Name;
                                    objAPI.Code = item.Code;
                                    objAPI.IsGroup = false;
                                    objAPI.HeaderData.MAPIDataRow.AddField("Alpha2Code", item.ISOAlpha2Code);

                                    // A create entry without a code is not saved at all, so no
                                    // country is created for it.
                                    if (!string.IsNullOrWhiteSpace(item.ISOAlpha2Code))
                                    {
                                        string sCreateErr = string.Empty;

                                        if (HttpRuntime.AppDomainAppId != null)
                                        {
                                            int iret = objMG.SaveMaster(objAPI, ref sCreateErr, iCompId, LoginId);

                                            if (!string.IsNullOrEmpty(sCreateErr))
                                            {
                                                FConvert.LogFile("Focus8GSTBL.log", System.DateTime.Now.ToString() + " [BLPreferences] CreateUpdateCountryMasters : Update - SaveMaster (" + item.Name + ") - " + sCreateErr);
                                            }
                                        }
                                        else
                                        {
                                            Output objOut = Connection.CallServeRequest(ServiceType.Masters, MastersMethods.SaveMaster, objAPI, sCreateErr);

                                            if (!string.IsNullOrEmpty(sCreateErr))
                                            {
                                                FConvert.LogFile("Focus8GSTBL.log", System.DateTime.Now.ToString() + " [BLPreferences] CreateUpdateCountryMasters : Create - CallServeRequest (" + item.Name + ") - " + sCreateErr);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception exx)
            {
                // Any exception ends processing of the remaining update and create entries and is
                // only logged.
                FConvert.LogFile("Focus8GSTBL.log", System.DateTime.Now.ToString() + " [BLPreferences] CreateUpdateCountryMasters : " + exx.Message);
            }
        }

        /// <summary>
        /// Adds a two-character Alpha2Code text field to the Country master when vmCore_Country
        /// lacks it, through MasterFieldCreation. It returns true both when the field already
        /// exists and when creation fails without throwing; false comes only from an exception,
        /// with its message in strError. After a failed creation, strError is set only if
        /// MasterFieldCreation reported a non-empty message.
        /// </summary>
        public bool CreateAlpha2CodeMasterField(int iCompId, string sSessionId, ref string strError)
        {
            try
            {
                string sError = string.Empty;
                List<ClsMasterFieldsCreation> lstCreation = new List<ClsMasterFieldsCreation>();
                int _iMasterTypeId = objBLGen.GetMasterTypeId(iCompId, "Country", "Core", ref sError);

                // When the field already exists the list stays empty and nothing is sent for
                // creation.
                if (!objBLGen.CheckMasterFieldExists(iCompId, "Alpha2Code", "vmCore_Country", ref sError))
                {
                    lstCreation.Add(new ClsMasterFieldsCreation()
                    {
                        iMasterTypeId = _iMasterTypeId,
                        sMasterName = "Country",
                        sTabCaption = "",
                        MasterFields = new List<ClsMasterFields>() {
                         new ClsMasterFields() { iDataTypeId = 0, sFieldCaption = "Alpha-2 Code", Alias= "Alpha-2 Code", sFieldName = "Alpha2Code", MaxSize = 2, ReadOnly = false, iDisplayControlId = 0}
                     }
                    });
                }

                if (lstCreation.Count > 0)
                {
                    bool res = false;

                    // A failed creation is logged and reported through strError but does not
                    // change the return value.
                    if (!MasterFieldCreation(iCompId, lstCreation, ref sError))
                    {
                        if (sError != string.Empty)
                        {
                            FConvert.LogFile("Focus8GSTBL.log", System.DateTime.Now.ToString() + " [BLPreferences] CreateAlpha2CodeMasterField : MasterFieldCreation - " + sError);
                            strError = sError;
                        }
                    }
                }

                // True here does not mean the field was created; CreateUpdateCountryMasters checks
                // existence again before using it.
                return true;
            }
            catch (Exception exx)
            {
                // An exception is the only path that returns false.
                FConvert.LogFile("Focus8GSTBL.log", System.DateTime.Now.ToString() + " [BLPreferences] CreateAlpha2CodeMasterField : CreateAlpha2CodeMasterField - " + exx.Message);
                strError = exx.Message;
                return false;
            }
        }

        /// <summary>
        /// Counts Country rows holding a non-empty Alpha2Code through a raw SQL query sent via
        /// objBLReg.GetData. Returns 0 when the query yields no table or no row, and also when it
        /// throws, in which case strError carries the exception message; otherwise strError holds
        /// whatever GetData put there.
        /// </summary>
        public int GetAlpha2CodeCount(int iCompId, ref string strError)
        {
            int icount = 0;
            try
            {
                // ISNULL(Alpha2Code, '') <> '' drops both NULL and empty codes, so a row holding
                // '' is not counted even though COUNT(Alpha2Code) alone would count it.
                string sSql = "select COUNT(Alpha2Code) iCount from vmCore_Country where (ISNULL(Alpha2Code, '') <> '')";
                DataSet ds = objBLReg.GetData(sSql, ref strError, iCompId);

                if (ds != null && ds.Tables.Count > 0)
                {
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        // The aggregate yields one row, read through its alias iCount.
                        icount = Convert.ToInt32(ds.Tables[0].Rows[0]["iCount"]);
                    }
                }
            }
            catch (Exception exx)
            {
                FConvert.LogFile("Focus8GSTBL.log", System.DateTime.Now.ToString() + " [BLPreferences] GetAlpha2CodeCount - " + exx.Message);
                strError = exx.Message;
            }
            return icount;
        }

        /// <summary>
        /// Creates or updates one State master for each entry of a fixed list and writes its TIN
        /// and StateCode fields. For each entry it looks the state up by name, then by TIN, builds
        /// a new record when both fail, and otherwise loads the existing record and renames it to
        /// the list's spelling. Every lookup, load and save error is logged rather than returned,
        /// and an exception stops the remaining entries. StateTagCreation ensures the TIN and
        /// StateCode fields exist before calling this.
        /// </summary>
        public void StateMastersCreation(int iMasterTypeId, int iCompId, int LoginId)
        {
            try
            {
                string sErr = string.Empty;
                string[] sStates = null;

                MasterGeneration objMG = new MasterGeneration(iCompId);
                MasterCustomization objMCust = new MasterCustomization();

                // Each entry has four '/'-separated parts: the name, the TIN, the StateCode and a
                // last code used only in the failure log, so a name containing '/' would shift the
                // parts.
                sStates = new string[] { "JAMMU & KASHMIR/1/JK/14", "HIMACHAL PRADESH/2/HP/13", "PUNJAB/3/PB/26", "CHANDIGARH/4/CH/6", "UTTARAKHAND/5/UT/34", "HARYANA/6/HR/12", "DELHI/7/DL/9", "RAJASTHAN/8/RJ/27", "UTTAR PRADESH/9/UP/31", "BIHAR/10/BH/5", "SIKKIM/11/SK/28", "ARUNACHAL PRADESH/12/AR/3", "NAGALAND/13/NL/23", "MANIPUR/14/MN/20", "MIZORAM/15/MI/22", "TRIPURA/16/TR/30", "MEGHALAYA/17/ME/21", "ASSAM/18/AS/4", "WEST BENGAL/19/WB/32", "JHARKHAND/20/JH/35", "ODISHA/21/OR/24", "CHHATTISGARH/22/CT/33", "MADHYA PRADESH/23/MP/18", "GUJARAT/24/GJ/11", "DAMAN & DIU/25/DD/8", "DADRA & NAGAR HAVELI & DAMAN & DIU/26/DN/7", "MAHARASHTRA/27/MH/19", "KARNATAKA/29/KA/15", "GOA/30/GA/10", "LAKSHADWEEP/31/LD/17", "KERALA/32/KL/16", "TAMILNADU/33/TN/29", "PUDUCHERRY/34/PY/25", "ANDAMAN AND NICOBAR ISLANDS/35/AN/1", "TELANGANA/36/TS/36", "ANDHRA PRADESH/37/AP/2", "LADAKH/38/LA/37", "OTHER TERRITORY/97/OT/97", "OTHER COUNTRY/99/OC/99" };

                foreach (var item in sStates)
                {
                    // For 'PUNJAB/3/PB/26' the split gives sStateName 'PUNJAB', sTIN '3',
                    // sStateCode 'PB' and sSCode '26'.
                    string[] arr = item.Split('/');
                    string sStateName = arr[0];
                    string sTIN = arr[1];
                    string sStateCode = arr[2];
                    string sSCode = arr[3];

                    MasterAPI mapi = new MasterAPI();

                    string sSaveErr = string.Empty;
                    // The first lookup is by the stored name in vmCore_State.
                    int iStateMastiId = objBLGen.GetMasterId(iCompId, "vmCore_State", sStateName, ref sErr);

                    if (!string.IsNullOrEmpty(sErr))
                    {
                        FConvert.LogFile("Focus8GSTBL.log", System.DateTime.Now.ToString() + " [BLPreferences] StateMastersCreation : GetMasterId - " + sErr);
                    }

                    if (iStateMastiId <= 0)
                    {
                        // Falls back to matching the state by its TIN number, so a state stored
                        // under another spelling is still found; Convert.ToInt32 turns '3' into 3,
                        // and every TIN in the list is numeric.
                        iStateMastiId = objBLGen.GetPOSStateiMasterId(Convert.ToInt32(sTIN));
                    }

                    // Neither lookup matched: a new State master is built with Name and Code both
                    // set to the list name.
                    if (iStateMastiId <= 0)
                    {
                        mapi.MasterTypeId = iMasterTypeId;
                        mapi.LanguageId = 0;
                        mapi.UserId = 1;
                        mapi.Name = sStateName;
                        mapi.Code = sStateName;
                        mapi.IsGroup = false;
                        mapi.HeaderData.MAPIDataRow.AddField("TIN", sTIN);
                        mapi.HeaderData.MAPIDataRow.AddField("StateCode", sStateCode);
                    }
                    else
                    {
                        // Existing state: its record is loaded so the name and the two fields can
                        // be changed on it.
                        if (HttpRuntime.AppDomainAppId != null)
                        {
                            string sInfo = string.Empty;
                            string sAPIDataErr = string.Empty;
                            // The in-process route builds its MasterGeneration and loads the
                            // record for the company id held in the current HTTP session under
                            // 'CompanyId', not for iCompId, so it needs HttpContext.Current with a
                            // session.
                            MasterGeneration objWebMasterGen = new MasterGeneration(Convert.ToInt32(HttpContext.Current.Session["CompanyId"]));
                            mapi = objWebMasterGen.GetMasterAPIData(iMasterTypeId, iStateMastiId, 0, 1, 0, objWebMasterGen.GetTableInfo(iMasterTypeId, iStateMastiId, ref sInfo), false, ref sAPIDataErr, Convert.ToInt32(HttpContext.Current.Session["CompanyId"]));

                            if (!string.IsNullOrEmpty(sInfo))
                            {
                                FConvert.LogFile("Focus8GSTBLW.log", System.DateTime.Now.ToString() + " [BLPreferences] StateMastersCreation : GetMasterAPIData - " + sInfo);
                            }

                            if (!string.IsNullOrEmpty(sAPIDataErr))
                            {
                                FConvert.LogFile("Focus8GSTBLW.log", System.DateTime.Now.ToString() + " [BLPreferences] StateMastersCreation : GetMasterAPIData - " + sAPIDataErr);
                            }
                        }
                        else
                        {
                            Output objOut = null;
                            // Service route: the Masters service returns the record in ReturnData.
                            objOut = Connection.CallServeRequest(ServiceType.Masters, MastersMethods.GetMasterAPIData, iMasterTypeId, iStateMastiId, 0, 0, 0, false);
                            mapi = (MasterAPI)objOut.ReturnData;
                        }

                        if (mapi != null)
                        {
                            // Renaming to the list spelling lets later name lookups find the state
                            // directly, and TIN and StateCode are overwritten with the list
                            // values.
                            mapi.Name = sStateName;
                            mapi.HeaderData.MAPIDataRow.AddField("TIN", sTIN);
                            mapi.HeaderData.MAPIDataRow.AddField("StateCode", sStateCode);
                        }
                    }

                    // A record is saved only when it has both a name and a code; new records
                    // always do, since both hold the state name, while a loaded record keeps the
                    // code it already had.
                    if (!string.IsNullOrEmpty(mapi.Name) && !string.IsNullOrEmpty(mapi.Code))
                    {
                        if (HttpRuntime.AppDomainAppId != null)
                        {
                            // The in-process save reports errors only through sSaveErr; its return
                            // value is not checked.
                            int iret = objMG.SaveMaster(mapi, ref sSaveErr, iCompId, LoginId);

                            if (!string.IsNullOrEmpty(sSaveErr))
                            {
                                FConvert.LogFile("Focus8GSTBLW.log", System.DateTime.Now.ToString() + " [BLPreferences] StateMastersCreation : SaveMaster - " + sSaveErr);
                            }
                        }
                        else
                        {
                            // Service route for saving; ReturnData is read as an int below.
                            Output objOut = Connection.CallServeRequest(ServiceType.Masters, MastersMethods.SaveMaster, mapi, sSaveErr);

                            if (!string.IsNullOrEmpty(sSaveErr))
                            {
                                FConvert.LogFile("Focus8GSTBL.log", System.DateTime.Now.ToString() + " [BLPreferences] StateMastersCreation : CallServeRequest - " + sSaveErr);
                            }

                            int iRet = Convert.ToInt32(objOut.ReturnData);

                            // A result of 0 is logged as a failed creation, naming the entry by
                            // its last code.
                            if (iRet == 0)
                            {
                                FConvert.LogFile("Focus8GSTBL.log", System.DateTime.Now.ToString() + " [BLPreferences] StateMasterCreation : '" + sSCode + "' creation failed.");
                            }
                        }
                    }
                }
            }
            catch (Exception exx)
            {
                FConvert.LogFile("Focus8GSTBL.log", System.DateTime.Now.ToString() + " [BLPreferences] StateMasterCreation : " + exx.Message);
            }
        }

        /// <summary>
        /// Gets the State master type, adds StateCode (up to 2 characters) and TIN (up to 60)
        /// fields when GetStatesFieldsareExist reports them missing, and then runs
        /// StateMastersCreation. It returns true even when field creation fails, with the error in
        /// strError; only an exception gives false. When no State master type is found, with an id
        /// of 0 or below, nothing is created.
        /// </summary>
        public bool StateTagCreation(int iCompId, int LoginId, ref string strError)
        {
            try
            {
                string sErr = string.Empty;
                int _iAmsterTypeId = 0;
                _iAmsterTypeId = objBLGen.GetMasterTypeId(iCompId, "State", ref sErr);

                if (!string.IsNullOrEmpty(sErr))
                {
                    FConvert.LogFile("Focus8GSTBL.log", System.DateTime.Now.ToString() + " [BLPreferences] StateTagCreation : GetMasterTypeId - " + sErr);
                }

                if (_iAmsterTypeId > 0)
                {
                    // Both fields are added together in one request under the General tab.
                    if (!objBLGen.GetStatesFieldsareExist(iCompId))
                    {
                        List<ClsMasterFieldsCreation> lstCreation = new List<ClsMasterFieldsCreation>();
                        lstCreation.Add(new ClsMasterFieldsCreation()
                        {
                            iMasterTypeId = _iAmsterTypeId,
                            sMasterName = "State",
                            sTabCaption = "General",
                            MasterFields = new List<ClsMasterFields>() {
                        new ClsMasterFields() { iDataTypeId = 0, sFieldCaption = "State Code", sFieldName = "StateCode", MaxSize = 2, ReadOnly = false },
                         new ClsMasterFields() { iDataTypeId = 0, sFieldCaption = "TIN", sFieldName = "TIN", MaxSize = 60, ReadOnly = false }
                     }
                        });

                        if (lstCreation.Count > 0)
                        {
                            if (!MasterFieldCreation(iCompId, lstCreation, ref sErr))
                            {
                                // strError takes sErr on failure even when sErr is empty, whereas
                                // CreateAlpha2CodeMasterField sets it only for a non-empty
                                // message.
                                strError = sErr;

                                if (!string.IsNullOrEmpty(sErr))
                                {
                                    FConvert.LogFile("Focus8GSTBL.log", System.DateTime.Now.ToString() + " [BLPreferences] StateTagCreation : MasterFieldCreation - " + sErr);
                                }
                            }
                        }
                    }

                    // Runs whether or not field creation succeeded.
                    StateMastersCreation(_iAmsterTypeId, iCompId, LoginId);
                }

                return true;
            }
            catch (Exception exx)
            {
                FConvert.LogFile("Focus8GSTBL.log", System.DateTime.Now.ToString() + " [BLPreferences] StateTagCreation : " + exx.Message);
                strError = exx.Message;
                return false;
            }
        }


        /// <summary>
        /// Returns the id of the City master named City, creating it when absent. It always saves
        /// through MasterGeneration in-process, with no service route. The result is the existing
        /// id, the value SaveMaster returns for a new record, or 0 when an exception occurs;
        /// GetMasterId writes into strError directly, so its errors reach the caller, while save
        /// errors go to sErr and only to the log.
        /// </summary>
        public int CityCreation(int CompId, string City, int LoginId, ref string strError)
        {
            int iret = 0;
            string sErr = string.Empty;

            try
            {
                // A positive id means the city already exists and is returned unchanged.
                iret = objBLGen.GetMasterId(CompId, "vmCore_City", City, ref strError);

                if (iret <= 0)
                {
                    MasterGeneration objMG = new MasterGeneration(CompId);
                    MasterAPI objAPI = new MasterAPI();
                    // The master type id is fixed here rather than looked up by name as the other
                    // methods do; Name and Code both hold the city text.
                    objAPI.MasterTypeId = 10;
                    objAPI.LanguageId = 0;
                    objAPI.UserId = 1;
                    objAPI.Name = City;
                    objAPI.Code = City;
                    objAPI.IsGroup = false;


                    iret = objMG.SaveMaster(objAPI, ref sErr, CompId, LoginId);

                    if (!string.IsNullOrEmpty(sErr))
                    {
                        FConvert.LogFile("Focus8GSTBLW.log", System.DateTime.Now.ToString() + " [BLPreferences] CityCreation : SaveMaster - " + sErr);
                    }

                    // A zero result is logged as a failed creation and returned as is.
                    if (iret == 0)
                    {
                        FConvert.LogFile("Focus8GSTBLW.log", System.DateTime.Now.ToString() + " [BLPreferences] CityCreation : '" + City + "' creation failed.");
                    }
                }
            }
            catch (Exception exx)
            {
                // On an exception the method returns 0 with the message in strError.
                FConvert.LogFile("Focus8GSTBL.log", System.DateTime.Now.ToString() + " [BLPreferences] CityCreation : " + exx.Message);
                strError = exx.Message;
                iret = 0;
            }

            return iret;
        }

        /// <summary>
        /// Rewrites the masters of type iMasterTypeId that GetDamanDiuMastersforUpdate returns. For
        /// each one it loads the record, clears GSTIN, sets StateName to 0 and keeps the previous
        /// values in OLDGSTIN and OLDState, then saves it. Nothing is returned; errors are logged,
        /// and an exception stops the remaining records.
        /// </summary>
        public void UpdateDamanDiuMasters(int iMasterTypeId, int iCompId, int LoginId)
        {
            try
            {
                string sErr = string.Empty;
                MasterGeneration objMG = new MasterGeneration(iCompId);
                MasterCustomization objMCust = new MasterCustomization();

                sErr = string.Empty;
                // Each item supplies the master Id, the old GSTIN value in Name and the old state
                // in Tag, as the AddField calls below use them.
                List<IDNameTag> objIdName = objBLGen.GetDamanDiuMastersforUpdate(iCompId, iMasterTypeId, ref sErr);

                if (objIdName.Count > 0)
                {
                    for (int i = 0; i < objIdName.Count; i++)
                    {
                        MasterAPI mapi = new MasterAPI();

                        string _Error = string.Empty;
                        int iMastiId = objIdName[i].Id;

                        // As in StateMastersCreation, the in-process load uses the session's
                        // company id, while the service route passes only the type and master ids.
                        if (HttpRuntime.AppDomainAppId != null)
                        {
                            string sInfo = string.Empty;
                            string sAPIDataErr = string.Empty;
                            MasterGeneration objWebMasterGen = new MasterGeneration(Convert.ToInt32(HttpContext.Current.Session["CompanyId"]));
                            mapi = objWebMasterGen.GetMasterAPIData(iMasterTypeId, iMastiId, 0, 1, 0, objWebMasterGen.GetTableInfo(iMasterTypeId, iMastiId, ref sInfo), false, ref sAPIDataErr, Convert.ToInt32(HttpContext.Current.Session["CompanyId"]));

                            if (!string.IsNullOrEmpty(sInfo))
                            {
                                FConvert.LogFile("Focus8GSTBLW.log", System.DateTime.Now.ToString() + " [BLPreferences] DamanDiuMastersCreation : GetMasterAPIData - " + sInfo);
                            }

                            if (!string.IsNullOrEmpty(sAPIDataErr))
                            {
                                FConvert.LogFile("Focus8GSTBLW.log", System.DateTime.Now.ToString() + " [BLPreferences] DamanDiuMastersCreation : GetMasterAPIData - " + sAPIDataErr);
                            }
                        }
                        else
                        {
                            Output objOut = null;
                            objOut = Connection.CallServeRequest(ServiceType.Masters, MastersMethods.GetMasterAPIData, iMasterTypeId, iMastiId, 0, 0, 0, false);
                            mapi = (MasterAPI)objOut.ReturnData;
                        }

                        // GSTIN is blanked and StateName reset to 0 while the previous values are
                        // copied to OLDGSTIN and OLDState, so the old data stays on the record
                        // beside the cleared fields.
                        mapi.HeaderData.MAPIDataRow.AddField("GSTIN", "");
                        mapi.HeaderData.MAPIDataRow.AddField("StateName", 0);
                        mapi.HeaderData.MAPIDataRow.AddField("OLDGSTIN", objIdName[i].Name);
                        mapi.HeaderData.MAPIDataRow.AddField("OLDState", objIdName[i].Tag);


                        // The save takes the route matching the load, and a return of 0 from
                        // either route is logged as a failed creation.
                        if (HttpRuntime.AppDomainAppId != null)
                        {
                            int iret = objMG.SaveMaster(mapi, ref _Error, iCompId, LoginId);

                            if (!string.IsNullOrEmpty(_Error))
                            {
                                FConvert.LogFile("Focus8GSTBLW.log", System.DateTime.Now.ToString() + " [BLPreferences] DamanDiuMastersCreation : SaveMaster - " + _Error);
                            }


                            if (iret == 0)
                            {
                                FConvert.LogFile("Focus8GSTBLW.log", System.DateTime.Now.ToString() + " [BLPreferences] DamanDiuMastersCreation : creation failed.");
                            }
                        }
                        else
                        {
                            Output objOut = Connection.CallServeRequest(ServiceType.Masters, MastersMethods.SaveMaster, mapi, _Error);

                            if (!string.IsNullOrEmpty(_Error))
                            {
                                FConvert.LogFile("Focus8GSTBL.log", System.DateTime.Now.ToString() + " [BLPreferences] DamanDiuMastersCreation : CallServeRequest - " + _Error);
                            }

                            // The service result is the save's return value, read as an int from
                            // ReturnData.
                            int iRet = Convert.ToInt32(objOut.ReturnData);

                            if (iRet == 0)
                            {
                                FConvert.LogFile("Focus8GSTBL.log", System.DateTime.Now.ToString() + " [BLPreferences] DamanDiuMastersCreation : creation failed.");
                            }
                        }
                    }
                }
            }
            catch (Exception exx)
            {
                // Any exception, including one from a record that could not be loaded, ends the
                // loop and is only logged.
                FConvert.LogFile("Focus8GSTBL.log", System.DateTime.Now.ToString() + " [BLPreferences] DamanDiuMastersCreation : " + exx.Message);
            }
        }

        /// <summary>
        /// Creates the ExpImpPoint master type when cCore_MasterDef has none, by posting a JSON
        /// description to a CreateMaster HTTP endpoint with the caller's session id in an
        /// fsessionId header. The endpoint comes from sWebServerIP in an ASP.NET app domain,
        /// otherwise from the server name in ERPXML\ServerSettings.xml under the application base
        /// directory. It returns true whenever no exception occurs, including when no URL could be
        /// formed and nothing was sent; the response body is not inspected.
        /// </summary>
        public bool ExpImpPointTagCreation(int iCompId, string sSessionId, string sWebServerIP, ref string strError)
        {
            try
            {
                string sError = string.Empty;
                // A result with no row means the type does not exist yet, leaving MasterTypeId at
                // 0.
                DataSet ds = objBLReg.GetData("select iMasterTypeId from cCore_MasterDef where sMasterName='ExpImpPoint'", ref sError, iCompId);

                if (ds != null)
                {
                    int MasterTypeId = 0;

                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        MasterTypeId = Convert.ToInt32(ds.Tables[0].Rows[0]["iMasterTypeId"]);
                    }

                    // Only a missing type leads to creation, so calling this again after success
                    // sends nothing.
                    if (MasterTypeId <= 0)
                    {
                        ds = objBLReg.GetData("select max(iMenuIndex) + 1 iMenuIndex from mcore_menu", ref sError, iCompId);

                        if (ds != null)
                        {
                            int iMenuIndex = Convert.ToInt32(ds.Tables[0].Rows[0]["iMenuIndex"]);

                            List<Fields> flds = new List<Fields>();
                            Mastercreation info = new Mastercreation();

                            // One entry describes the new master: caption, name and alias, search,
                            // group and revision flags given as strings, view 1, placement under
                            // the mnuMasters menu and the Core module.
                            flds.Add(new Fields() { Caption = "Exp/Imp Point", MasterName = "ExpImpPoint", Alias = "ExpImpPoint", SearchBy = "False", GroupMandatory = "False", iViewId = "1", GroupMenu = "mnuMasters", Module = "Core", AllowRevision = "False" });

                            info.data = flds;

                            // Mastercreation wraps the field list in its data property, and the
                            // whole object is serialized with Json.NET as the request body.
                            string json = JsonConvert.SerializeObject(info);

                            string Result = string.Empty;
                            string sServerIP = string.Empty;

                            using (WebClient client = new WebClient())
                            {
                                // The fsessionId header carries the caller's session to the
                                // endpoint, and the JSON content type matches the serialized body.
                                client.Headers.Add("fsessionId", sSessionId);
                                client.Headers.Add("Content-Type", "application/json");

                                if (HttpRuntime.AppDomainAppId != null)
                                {
                                    // With an empty sWebServerIP no URL is formed and the request
                                    // is skipped.
                                    if (!string.IsNullOrEmpty(sWebServerIP))
                                    {
                                        // The web server value is used as given with
                                        // /Masters/CreateMaster appended, so it must already hold
                                        // the scheme and any application path.
                                        sServerIP = sWebServerIP + "/Masters/CreateMaster";
                                    }
                                }
                                else
                                {
                                    // Outside ASP.NET the settings file is looked for in an ERPXML
                                    // folder under the application's base directory.
                                    string ERPServerSettingsFile = AppDomain.CurrentDomain.BaseDirectory.ToString() + "ERPXML\\ServerSettings.xml";

                                    if (File.Exists(ERPServerSettingsFile))
                                    {
                                        Result = objBLGen.GetServerNameFromServerSettings(ERPServerSettingsFile);

                                        if (!string.IsNullOrEmpty(Result))
                                        {
                                            sServerIP = "http://" + Result + "/Focus8API/Masters/CreateMaster";
                                        }
                                    }
                                    else
                                    {
                                        FConvert.LogFile("Focus8GSTBL.log", System.DateTime.Now.ToString() + " [BLPreferences] ExpImpPointTagCreation : " + AppDomain.CurrentDomain.BaseDirectory.ToString() + " -> ERPXML -> ServerSettings.xml file not found.");
                                    }
                                }

                                // The chosen URL is logged before the call, to the W log inside
                                // the web app domain and to the other log elsewhere.
                                if (!string.IsNullOrEmpty(sServerIP))
                                {
                                    if (HttpRuntime.AppDomainAppId != null)
                                    {
                                        FConvert.LogFile("Focus8GSTBLW.log", System.DateTime.Now.ToString() + " [BLPreferences] ExpImpPointTagCreation : Server Url - " + sServerIP);
                                    }
                                    else
                                    {
                                        FConvert.LogFile("Focus8GSTBL.log", System.DateTime.Now.ToString() + " [BLPreferences] ExpImpPointTagCreation : Server Url - " + sServerIP);
                                    }

                                    // UploadString sends the JSON with POST, WebClient's default,
                                    // and blocks until the reply; an HTTP error status throws a
                                    // WebException that the catch below turns into false.
                                    string returnResult = client.UploadString(sServerIP, json.ToString());
                                }
                            }
                        }
                    }
                }

                return true;
            }
            catch (Exception exx)
            {
                // Any exception, from the queries, the settings file or the HTTP call, is logged
                // and returned through strError with false.
                FConvert.LogFile("Focus8GSTBL.log", System.DateTime.Now.ToString() + " [BLPreferences] ExpImpPointTagCreation : " + exx.Message);
                strError = exx.Message;
                return false;
            }
        }
    }
}
