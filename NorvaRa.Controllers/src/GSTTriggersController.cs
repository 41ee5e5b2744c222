/*
 * Serves JSON endpoints for an update prompt for the NorvaRa patch and for GST place-of-supply
 * checks during voucher entry. The two checks each resolve two states and compare their state
 * TINs. The first state is the company-side place of supply, from a fixed state or a multi entity
 * tag in preferences. The second is the party side, or in IsIGSTDataNew the voucher's own place of
 * supply. Flag 0 means the TINs match, 1 means they differ or a taxpayer type forces it, and -1
 * means no decision was reached. Business reads go through the objBLGen, objTriggers and
 * objBLPreferences members, objPref is reassigned on every check, and the checks and SessionCDID
 * write values into the ASP.NET session.
 */
using DradeVel.BL;
using DradeVel.IXVEBEX;
using Focus.GSTN.API;
using DradeVel.Help;
using DradeVel.DataStructs;
using System;
using System.IO;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Web;
using System.Web.Mvc;
using System.Web.Script.Serialization;
using Focus.Common.DataStructs;


namespace NorvaRa.Controllers
{
    public partial class GSTTriggersController : Controller
    {
        /// <summary>
        /// Returns the default view for this controller with no model.
        /// </summary>
        public ActionResult Index()
        {
            return View();
        }


        /// <summary>
        /// Offers an update when the local NorvaRa.dll version is lower than the published patch
        /// version. It returns the flag, the prompt text and the setup URL. Any failure, including
        /// the download, leaves the flag false and both strings empty.
        /// </summary>
        public ActionResult LoginCall(int iCompId, string sessionid)
        {

            bool flag = false;
            string json1 = string.Empty;


            string strmessage = string.Empty;
            string sUrl = string.Empty;
            // Stays empty when the dll is not found, which later keeps the update prompt from
            // being raised.
            string AppVersion = string.Empty;

            try
            {

                // The dll is looked for in the bin folder under the application's base directory,
                // not under the current working directory.
                string dir = AppDomain.CurrentDomain.BaseDirectory.ToString();
                string dllfilename = dir + "bin\\NorvaRa.dll";

                if (System.IO.File.Exists(dllfilename))
                {
                    
                    AppVersion = new ClsGSTHelp().GetVersionFromDll(dllfilename);
                    
                }

                // Versions are compared part by part as integers, with missing parts taken as 0.
                // For example, local "1.0.5" is lower than live "1.0.6", so the prompt is raised.

                string url = GSTNConstants.GST_PatchVersionweb;

                // The patch version document is fetched synchronously and read whole as text
                // before it is deserialized.
                WebClient wc = new WebClient();
                Stream sr = wc.OpenRead(url);

                StreamReader msr = new StreamReader(sr);
                string result = msr.ReadToEnd();

                // The response text is parsed as JSON into PatchVersions; a null result skips the
                // comparison and leaves the defaults.
                PatchVersions data = (new JavaScriptSerializer()).Deserialize<PatchVersions>(result);

                if (data != null)
                {

                    // Only the NorvaRa member of the response is used as the live version for this
                    // product.
                    string LivePatchver = data.NorvaRa;

                    // Only a local version that compares above 0 can lead to a prompt, so an
                    // unread version never offers an update.
                    if (BL_General.CompareVersions(AppVersion, "0") > 0)
                    {
                        if (BL_General.CompareVersions(AppVersion, LivePatchver) < 0)
                        {
                            flag = true;
                            sUrl = GSTNConstants.GST_ThinClient_Setup;
                            // The prompt text embeds the live version, and sUrl points to the
                            // setup constant the client is expected to open.
                            strmessage = "An update to the DradeVel patch is released(" + LivePatchver + " ). Do you want to upgrade?, Click Yes to Update.";

                        }
                    }
                }
            }
            catch (Exception ex)
            {
            }

            // The flag, message and setup URL are passed to ds in that order and serialized as
            // JSON.
            return Json(new ds<bool, string, string>(flag, strmessage, sUrl));
        }

        /// <summary>
        /// Stores the given CDID in the session, replacing any earlier value, and always answers
        /// with true.
        /// </summary>
        [HttpPost]
        public ActionResult SessionCDID(string sCDID )
        {
            Session["CDID"] = sCDID;

            return Json(new j<bool>(true));
        }
        /// <summary>
        /// Resolves the place-of-supply state and the party-side state and returns returnval, flag
        /// and msg in that order. On the inward path returnval is tempId, the place-of-supply state
        /// id. On the other paths it is the result of GetPOSStateiMasterId for the party-side TIN.
        /// Validation failures return early through du with flag -1 and a message.
        /// </summary>
        [HttpPost]
        public JsonResult IsIGSTPOSDataNew(int iCompanyId, int iVoucherType, int iMultiTagVal, int iPOS, int iBook, int iShippingTagMasterid, int iStateName, int iGSTINState, int iDocDate, int iSubLedger)
        {
            // returnval is 0 and flag is -1 until a comparison succeeds; -1 tells the caller that
            // no same-state or different-state decision was made.
            int returnval = 0;
            int flag = -1;
            string msg = string.Empty;
            string strt = string.Empty;
            // Stays 0 unless preferences supply a taxpayer type, either directly or through the
            // multi entity tag chosen on the voucher.
            int TypeofTaxPayer= 0;
            try 
            { 
                // The company id is written to the session on every call before any check, so it
                // is set even when preferences are missing.
                Session["CompanyId"] = iCompanyId;
                bool isSubLedger = false;
                // This suffix is appended to date-validation errors to say where the offending
                // state came from; each party-state branch overwrites it.
                string strpartsupplymsg = "in Account master";

                // Without preferences for the company, the call returns (0, -1, "") at once.
                if (objBLGen.IsPreferencesExists(iCompanyId))
                {
                    int typeoftax = 0;

                   
                // The ref msg filled here can survive to the final response if no later step
                // overwrites it.
                bool isValidatevoucherGSTINwithPSupply = objBLGen.Is_ValidateGSTINfromvoucher(iVoucherType, ref msg);
                    if (isValidatevoucherGSTINwithPSupply)
                    {
                        typeoftax = 1;
                    }
                    else
                    {
                        // typeoftax ends up nonzero when the GSTIN is validated from the voucher,
                        // or when the selected sub ledger or account is recognised as a customer
                        // or vendor.
                        if (objBLGen.IsSubLedgerEnabledOnGST(iCompanyId))
                        {
                            isSubLedger = true;
                            if (iSubLedger > 0)
                            {
                                typeoftax = objBLGen.IsSubLedgerCustomerVendor(iSubLedger);
                            }
                            else
                            {
                                msg = "Sub Ledger master is not selected";
                            }
                        }
                        else
                        {
                            typeoftax = objBLGen.IsCustomerVendor(iBook);
                        }
                    }
                   
                    // With typeoftax 0 all state resolution is skipped; returnval stays 0 and msg
                    // keeps what earlier steps set, such as the missing sub ledger text.
                    if (typeoftax != 0)
                    {
                        // IsVoucherMapped may also write into msg; when it fails nothing below
                        // runs and flag keeps -1.
                        if (objBLGen.IsVoucherMapped(iVoucherType, ref msg))
                        {
                            int pos = 0;
                            int iMasterId = 0;
                            int shippingEntity = 0;
                            int tempId = 0;
                            int stateid = 0;
                            string stateName = "";
                            string strTagId = "";
                            string tagvalue = "";
                            string sCode = "";
                            bool lbaddressenable = false;
                            string strMultiEntityTag = string.Empty;
                            string strmultitagcode = string.Empty;

                            // A non-positive result means the place of supply is not set up in
                            // preferences. The ref values supply the address flag, the tag id
                            // (strTagId), the fixed state (tagvalue) and the billing master id
                            // (sCode).
                            int iTag = objTriggers.GetPlaceofSupply(iCompanyId, ref lbaddressenable, ref strTagId, ref tagvalue, ref sCode);
                            if (!(iTag > 0))
                            {
                                msg = "No data available in Preferences";
                                return Json(new du<int, string>(flag, msg), JsonRequestBehavior.AllowGet);
                            }

                            if (lbaddressenable)
                            {
                                // strTagId must be numeric here. Any other text throws, and the
                                // exception message becomes the result.
                                pos = Convert.ToInt32(strTagId);
                            }


                            // A positive pos means the place of supply comes from a multi entity
                            // tag picked on the voucher; otherwise the fixed state in tagvalue is
                            // used.
                            if (pos > 0)
                            {
                                if (iMultiTagVal > 0)
                                {
                                    string spos = objTriggers.GetStateCodefromMultipleEntity(iCompanyId, pos, iMultiTagVal);

                                    // The state returned for the tag must be numeric; an empty or
                                    // non-positive value leads to the 'not selected' message.
                                    tempId = Convert.ToInt32(spos);

                                    if (!(tempId > 0))
                                    {
                                        msg = "State name is not selected in Multi entity tag";
                                        return Json(new du<int, string>(flag, msg), JsonRequestBehavior.AllowGet);
                                    }
                                    int siTN = objBLGen.GetStateTIN(tempId);
                                    // A non-empty result from ValidateGSTINTIN_Damanand_Diu for
                                    // the document date and the state TIN is treated as an error
                                    // text and returned with a location suffix.
                                    string strdate = objBLGen.ValidateGSTINTIN_Damanand_Diu(iDocDate, "", siTN);
                                    if (!string.IsNullOrEmpty(strdate))
                                    {
                                        return Json(new du<int, string>(flag, strdate + "in Multi Entity tag"), JsonRequestBehavior.AllowGet);
                                    }
                                }
                                else
                                {
                                    // A tag-based place of supply with no tag value on the voucher
                                    // ends the call with flag -1 and whatever msg holds from the
                                    // earlier ref calls.
                                    return Json(new du<int, string>(flag, msg), JsonRequestBehavior.AllowGet);
                                }
                            }

                            else
                            {
                                // An empty tagvalue leaves tempId at 0 and skips the date check
                                // for the preference-level state.
                                if (!string.IsNullOrEmpty(tagvalue))
                                {
                                    tempId = Convert.ToInt32(tagvalue);

                                    int siTN = objBLGen.GetStateTIN(tempId);

                                    string strdate = objBLGen.ValidateGSTINTIN_Damanand_Diu(iDocDate, "", siTN);
                                    if (!string.IsNullOrEmpty(strdate))
                                    {
                                        return Json(new du<int, string>(flag, strdate + "in Preferences level"), JsonRequestBehavior.AllowGet);
                                    }
                                }
                            }
                            // Preferences are read for the company's current year id and stored in
                            // objPref, which later steps read.
                            int res = FConvert.GetYearId(iCompanyId);
                            string msgg = string.Empty;
                            objPref = objBLPreferences.GetPreferencesDetails(iCompanyId, res, ref msgg);

                            // With multi tag enabled but no tag value on the voucher,
                            // TypeofTaxPayer stays 0 and the final override switch below leaves
                            // flag alone.
                            if (objPref.iTag > 0) // Multi Tag is Enabled in preferences
                            {
                                if (iMultiTagVal > 0)
                                {
                                    //based on voucher PlaceOfSupply TagId tagmaster id typeoftaxpayer is getting
                                    msgg = string.Empty;
                                    TypeofTaxPayer = objBLGen.GetMultiEnityTagTypeOfTaxpayer(iCompanyId, objPref.iTag, iMultiTagVal, ref msgg);    //Used MultiEntityTag TypeOfTaxPayer

                                }
                            }
                            else
                            {
                                TypeofTaxPayer = objPref.iTypeofTaxPayer;
                            }

                            // Inward vouchers compare against the party's own state and return
                            // here; all other vouchers go on to the shipping setup below.
                            bool isinward = objBLGen.IsInwardSupplyVoucher(iVoucherType, ref msgg); // Is Inward Voucher

                            if (isinward)
                            {
                                // For inward vouchers the returned id is the place-of-supply state
                                // id itself, not a value mapped through GetPOSStateiMasterId.
                                returnval = tempId;
                                if (isValidatevoucherGSTINwithPSupply)
                                {
                                    // When the GSTIN is validated from the voucher, the state
                                    // comes from the voucher's GSTIN State field, and 0 there is
                                    // rejected.
                                    stateName = Convert.ToString(iGSTINState);
                                    strpartsupplymsg = "in GSTIN State field";
                                    if (iGSTINState == 0)
                                    {
                                        return Json(new du<int, string>(flag, "GSTIN State field is empty."), JsonRequestBehavior.AllowGet);
                                    }
                                }
                                else
                                {
                                    if (isSubLedger)
                                    {
                                        if (iSubLedger > 0)
                                        {
                                            stateName = objTriggers.GetSubLedgerMasterStateCode(iSubLedger, iCompanyId);
                                        }
                                        strpartsupplymsg = "in Sub Ledger master";
                                    }
                                    else
                                    {
                                        if (iBook != 0)
                                        {
                                            stateName = objTriggers.GetAccountMasterStateCode(iBook, iCompanyId);
                                        }
                                        strpartsupplymsg = "in Account master";
                                    }
                                }
                                // An empty state string is turned into "0" so Convert.ToInt32 does
                                // not throw and the empty-state message is returned instead.
                                stateName = string.IsNullOrEmpty(stateName) ? "0" : stateName;
                                if (Convert.ToInt32(stateName) > 0)
                                {
                                    stateid = objBLGen.GetStateTIN(Convert.ToInt32(stateName));

                                    string strdate = objBLGen.ValidateGSTINTIN_Damanand_Diu(iDocDate, "", stateid);
                                    if (!string.IsNullOrEmpty(strdate))
                                    {
                                        return Json(new du<int, string>(flag, strdate + strpartsupplymsg), JsonRequestBehavior.AllowGet);
                                    }
                                }
                                else
                                {
                                    msg = "State is empty in selected customer/vendor account.";
                                    return Json(new du<int, string>(flag, msg), JsonRequestBehavior.AllowGet);
                                }
                                // Both sides are compared as TINs. For example, a place of supply
                                // with TIN 27 and a party with TIN 27 give flag 0, while a party
                                // with TIN 29 gives flag 1.
                                if (objBLGen.GetStateTIN(returnval) == stateid)
                                {
                                    flag = 0;
                                }

                                else
                                {
                                    flag = 1;
                                }

                                // Even when the states match, a party whose taxpayer type is UNB,
                                // CCD or OIE turns flag into 1.
                                if (flag == 0)
                                {
                                    if (isSubLedger)
                                    {
                                        if (iSubLedger > 0)
                                        {
                                            string sAccountError = string.Empty;
                                            MAccount objMAccount = objBLGen.GetSubLedgerMasterDetails(iSubLedger, ref sAccountError);
                                            if (objMAccount != null)
                                            {
                                                if (objMAccount.TypeofTaxpayer == (int)GSTTaxPayerType.UNB || objMAccount.TypeofTaxpayer == (int)GSTTaxPayerType.CCD || objMAccount.TypeofTaxpayer == (int)GSTTaxPayerType.OIE)
                                                {
                                                    flag = 1;
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        if (iBook > 0)
                                        {
                                            string sAccountError = string.Empty;
                                            MAccount objMAccount = objBLGen.GetAccountMasterDetails(iBook, ref sAccountError);
                                            if (objMAccount != null)
                                            {
                                                if (objMAccount.TypeofTaxpayer == (int)GSTTaxPayerType.UNB || objMAccount.TypeofTaxpayer == (int)GSTTaxPayerType.CCD || objMAccount.TypeofTaxpayer == (int)GSTTaxPayerType.OIE)
                                                {
                                                    flag = 1;
                                                }
                                            }
                                        }
                                    }
                                }

                                // A company or tag taxpayer type of UNB or CCD forces flag 1
                                // whatever the comparison gave; OIE is not part of this switch.
                                switch (TypeofTaxPayer)
                                {
                                    case (int)GSTTaxPayerType.UNB:
                                    case (int)GSTTaxPayerType.CCD:
                                        flag = 1;
                                        break;
                                    default:
                                        break;
                                }

                             
                           

                                // The inward path returns here with an empty message, so none of
                                // the shipping logic below applies to it.
                                return Json(new dv<int, int, string>(returnval, flag, ""), JsonRequestBehavior.AllowGet);
                            }
                            bool isMultiEntityTagAPPlicable = false;
                            shippingEntity = objTriggers.GetShippingDetails(iCompanyId, ref isMultiEntityTagAPPlicable);

                            // Shipping entity values other than the three cases leave stateid at
                            // 0, so no date check runs and returnval is built from 0.
                            switch (shippingEntity)
                        {
                            // The party-side state is read from the sub ledger or the account
                            // master. An empty state only sets msg and leaves stateid 0, so the
                            // message reaches the final response rather than returning early.
                            case (int)GSTShippingEntity.SameAsCustomerVendor:
                                if (isSubLedger)
                                {
                                    if (iSubLedger > 0)
                                    {
                                        stateName = objTriggers.GetSubLedgerMasterStateCode(iSubLedger, iCompanyId);
                                        stateName = string.IsNullOrEmpty(stateName) ? "0" : stateName;

                                        if (Convert.ToInt32(stateName) > 0)
                                        {
                                            strpartsupplymsg = "in Sub Ledger master";
                                            stateid = objBLGen.GetStateTIN(Convert.ToInt32(stateName));
                                        }
                                        else
                                        {
                                            msg = "State is empty in selected Sub Ledger.";
                                        }
                                    }
                                }
                                else
                                {
                                    if (iBook != 0)
                                    {

                                        stateName = objTriggers.GetAccountMasterStateCode(iBook, iCompanyId);
                                        stateName = string.IsNullOrEmpty(stateName) ? "0" : stateName;

                                        if (Convert.ToInt32(stateName) > 0)
                                        {
                                            strpartsupplymsg = "in Account master";
                                            stateid = objBLGen.GetStateTIN(Convert.ToInt32(stateName));
                                        }
                                        else
                                        {
                                            msg = "State is empty in selected customer/vendor account.";
                                        }
                                    }
                                }
                                break;

                            case (int)GSTShippingEntity.SameAsBilling:
                                // sCode from GetPlaceofSupply is used as the billing master id;
                                // empty is read as 0, which skips this case entirely.
                                iMasterId = Convert.ToInt32(string.IsNullOrEmpty(sCode) ? "0" : sCode);

                                if (iMasterId > 0 && iShippingTagMasterid > 0)
                                {
                                    // Reads the sCode field of the shipping tag for this billing
                                    // master; "NA" makes the party's own state stand in for the
                                    // shipping state.
                                    string s0GSTCode = objBLGen.GetMasterTagFieldValue(iCompanyId, iMasterId, iShippingTagMasterid, "sCode", ref msgg);

                                    // This unbraced if governs the whole isSubLedger if/else that
                                    // follows, and the else further down pairs with it.
                                    if (s0GSTCode == "NA")

                                        if (isSubLedger)
                                        {
                                            if (iSubLedger > 0)
                                            {
                                                stateName = objTriggers.GetSubLedgerMasterStateCode(iSubLedger, iCompanyId);
                                                stateName = string.IsNullOrEmpty(stateName) ? "0" : stateName;

                                                if (Convert.ToInt32(stateName) > 0)
                                                {
                                                    strpartsupplymsg = "in Sub Ledger master";
                                                    stateid = objBLGen.GetStateTIN(Convert.ToInt32(stateName));
                                                }
                                                else
                                                {
                                                    msg = "State is empty in selected Sub Ledger.";
                                                }
                                            }
                                        }
                                        else
                                        {
                                            if (iBook != 0)
                                            {

                                                stateName = objTriggers.GetAccountMasterStateCode(iBook, iCompanyId);
                                                stateName = string.IsNullOrEmpty(stateName) ? "0" : stateName;

                                                if (Convert.ToInt32(stateName) > 0)
                                                {
                                                    strpartsupplymsg = "in Account master";
                                                    stateid = objBLGen.GetStateTIN(Convert.ToInt32(stateName));
                                                }
                                                else
                                                {
                                                    msg = "State is empty in selected customer/vendor account.";
                                                }
                                            }
                                        }
                                    else
                                    {
                                        // The shipping tag's state is returned as a state id and
                                        // turned into a TIN below before it is compared.
                                        stateName = objTriggers.GetStateCodefromMultipleEntity(iCompanyId, iMasterId, iShippingTagMasterid);

                                        stateName = string.IsNullOrEmpty(stateName) ? "0" : stateName;

                                        if (Convert.ToInt32(stateName) > 0)
                                        {
                                            strpartsupplymsg = "in Shipping tag";
                                            stateid = Convert.ToInt32(stateName);

                                            stateid = objBLGen.GetStateTIN(stateid);
                                        }
                                        else
                                        {
                                            msg = "State is empty in selected shipping address as separate master.";
                                        }
                                    }
                                }
                                break;
                            case (int)GSTShippingEntity.PartyRef:

                                // iStateName is the state chosen on the voucher; GetStateTIN must
                                // give a positive TIN, or the 'not select' message is kept.
                                stateid = objBLGen.GetStateTIN(iStateName);


                                if (!(stateid > 0))
                                {
                                    msg = "State is not select in voucher level";
                                }
                                else
                                {
                                    strpartsupplymsg = "in Voucher level";
                                }

                                break;
                        }

                        // From here returnval holds a TIN; GetPOSStateiMasterId below maps it
                        // before it is returned.
                        returnval = stateid;

                            // A date-validation error ends the call with flag -1 and the suffix
                            // saying which source supplied the state.
                            if (stateid > 0 )
                            {
                                string strdate = objBLGen.ValidateGSTINTIN_Damanand_Diu(iDocDate, "", stateid);
                                if (!string.IsNullOrEmpty(strdate))
                                {
                                    return Json(new du<int, string>(flag, strdate + strpartsupplymsg), JsonRequestBehavior.AllowGet);
                                }
                            }

                            // This unbraced if holds the following if/else, so a tempId of 0
                            // leaves flag at -1 with no comparison made.
                            if (tempId > 0)
                                if (objBLGen.GetStateTIN(tempId) == stateid)
                                {
                                    flag = 0;
                                }

                                else
                                {
                                    flag = 1;
                                }

                            // Runs even when stateid is 0, so the result of GetPOSStateiMasterId
                            // for 0 is what gets returned.
                            returnval = objBLGen.GetPOSStateiMasterId(returnval);
                        }
                    }

                   

                    // Only the non-inward path reaches these overrides; they mirror the checks
                    // already applied before the inward return.
                    if (flag == 0)
                    {
                        if (isSubLedger)
                        {
                            if (iSubLedger > 0)
                            {
                                string msgg = string.Empty;
                                MAccount objMAccount = objBLGen.GetSubLedgerMasterDetails(iSubLedger, ref msgg);
                                if (objMAccount != null)
                                {
                                    if (objMAccount.TypeofTaxpayer == (int)GSTTaxPayerType.UNB || objMAccount.TypeofTaxpayer == (int)GSTTaxPayerType.CCD || objMAccount.TypeofTaxpayer == (int)GSTTaxPayerType.OIE)
                                    {
                                        flag = 1;
                                    }
                                }
                            }
                        }
                        else
                        {
                            if (iBook > 0)
                            {
                                string msgg = string.Empty;
                                MAccount objMAccount = objBLGen.GetAccountMasterDetails(iBook, ref msgg);
                                if (objMAccount != null)
                                {
                                    if (objMAccount.TypeofTaxpayer == (int)GSTTaxPayerType.UNB || objMAccount.TypeofTaxpayer == (int)GSTTaxPayerType.CCD || objMAccount.TypeofTaxpayer == (int)GSTTaxPayerType.OIE)
                                    {
                                        flag = 1;
                                    }
                                }
                            }
                        }
                    }

                    // Like the inward path, a company or tag taxpayer type of UNB or CCD makes
                    // flag 1 even when the TINs matched.
                    switch (TypeofTaxPayer)
                    {
                        case (int)GSTTaxPayerType.UNB:
                        case (int)GSTTaxPayerType.CCD:
                            flag = 1;
                            break;
                        default:
                            break;
                    }

                }
                else
                {
                    // Missing preferences return returnval 0, flag -1 and an empty message without
                    // touching any master data.
                    return Json(new dv<int, int, string>(returnval, flag, string.Empty), JsonRequestBehavior.AllowGet);
                }
            }
            catch (Exception ex)
            {
                // The log entry holds only the time and method name; the exception text is
                // returned to the caller in msg instead.
                FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [GSTTriggersController] IsIGSTPOSDataNew");
                msg = ex.Message;
            }
            // Any msg left by a ref call or a branch without early return is sent along with
            // returnval and flag.
            return Json(new dv<int, int, string>(returnval, flag, msg), JsonRequestBehavior.AllowGet);
        }


        /// <summary>
        /// Decides whether a voucher's place of supply, iPOS, is in the same state as the
        /// company-side state, or for inward vouchers the party's state. Returns flag and msg
        /// through du with the same 0, 1 and -1 meaning as IsIGSTPOSDataNew.
        /// </summary>
        [HttpPost]
        public JsonResult IsIGSTDataNew(int iCompanyId, int iVoucherType, int iMultiTagVal, int iPOS, int iBook, int iShippingTagMasterid, int iStateName, int iGSTINState, int iSubLedger)
        {
            int flag = -1;
            string msg = string.Empty;
            string strt = string.Empty;

            int TypeofTaxPayer = 0;

            try
            {
                // As in IsIGSTPOSDataNew, the company id goes into the session before any check
                // runs.
                Session["CompanyId"] = iCompanyId;

                if (objBLGen.IsPreferencesExists(iCompanyId))
                {
                    if (objBLGen.IsVoucherMapped(iVoucherType, ref msg))
                    {
                        int pos = 0;
                        int gstvoucherPOS = 0;
                        int tempId = 0;
                        int place_StateCodeFromGSTIN = 0;
                        string stateName = "";
                        string strTagId = "";
                        string tagvalue = "";
                        string sCode = "";
                        bool lbaddressenable = false;
                        string strMultiEntityTag = string.Empty;
                        bool isSubLedger = false;
                        string strmultitagcode = string.Empty;

                        // Here the sub ledger setting only chooses where the party state is read;
                        // there is no customer or vendor check before the comparison.
                        if (objBLGen.IsSubLedgerEnabledOnGST(iCompanyId))
                        {
                            isSubLedger = true;
                        }

                        int iTag = objTriggers.GetPlaceofSupply(iCompanyId, ref lbaddressenable, ref strTagId, ref tagvalue, ref sCode);
                        if (!(iTag > 0))
                        {
                            msg = "No data available in Preferences";
                            return Json(new du<int, string>(flag, msg), JsonRequestBehavior.AllowGet);
                        }
                        // The voucher's place of supply is turned into a TIN once, and every
                        // comparison below is against this value.
                        gstvoucherPOS = objBLGen.GetStateTIN(iPOS);

                        if (lbaddressenable)
                        {
                            // strTagId must be numeric when the address is enabled; other text
                            // throws and the exception message is returned with flag -1.
                            pos = Convert.ToInt32(strTagId);
                        }

                        if (pos > 0)
                        {
                            if (iMultiTagVal > 0)
                            {
                                string spos = objTriggers.GetStateCodefromMultipleEntity(iCompanyId, pos, iMultiTagVal);

                                tempId = Convert.ToInt32(spos);

                                if (!(tempId > 0))
                                {
                                    msg = "State name is not selected in Multi entity tag";
                                    return Json(new du<int, string>(flag, msg), JsonRequestBehavior.AllowGet);
                                }
                            }
                            else
                            {
                                // A tag-based place of supply with no tag value on the voucher
                                // returns flag -1 with whatever msg holds.
                                return Json(new du<int, string>(flag, msg), JsonRequestBehavior.AllowGet);
                            }
                        }

                        else
                        {
                            // tagvalue must hold a number here; an empty or non-numeric value
                            // throws, and the caught exception message becomes msg.
                            tempId = Convert.ToInt32(tagvalue);
                        }
                        // From this point tempId holds a TIN rather than a state id.
                        tempId = objBLGen.GetStateTIN(tempId);
                        int res = FConvert.GetYearId(iCompanyId);
                        string msgg = string.Empty;
                        objPref = objBLPreferences.GetPreferencesDetails(iCompanyId, res, ref msgg);

                        if (objPref.iTag > 0) // Multi Tag is Enabled in preferences
                        {
                            if (iMultiTagVal > 0)
                            {
                                //based on voucher PlaceOfSupply TagId tagmaster id typeoftaxpayer is getting
                                msgg = string.Empty;
                                TypeofTaxPayer = objBLGen.GetMultiEnityTagTypeOfTaxpayer(iCompanyId, objPref.iTag, iMultiTagVal, ref msgg);    //Used MultiEntityTag TypeOfTaxPayer
                            }
                        }
                        else
                        {
                            TypeofTaxPayer = objPref.iTypeofTaxPayer;
                        }

                        bool isinward = objBLGen.IsInwardSupplyVoucher(iVoucherType, ref msgg); // Is Inward Voucher

                        // For inward vouchers tempId is replaced by the party's state TIN, so the
                        // comparison becomes party state against voucher place of supply.
                        if (isinward)
                        {
                            // The ref msg may be filled here and is kept if nothing later
                            // overwrites it.
                            bool isValidateGSTINwithPSupply = objBLGen.Is_ValidateGSTINfromvoucher(iVoucherType, ref msg);

                            if (isValidateGSTINwithPSupply)
                            {
                                stateName = Convert.ToString(iGSTINState);

                                if (iGSTINState == 0)
                                {
                                    return Json(new du<int, string>(flag, "GSTIN State field is empty."), JsonRequestBehavior.AllowGet);
                                }
                            }
                            else
                            {

                                if (isSubLedger)
                                {
                                    if (iSubLedger > 0)
                                    {
                                        stateName = objTriggers.GetSubLedgerMasterStateCode(iSubLedger, iCompanyId);
                                    }
                                }
                                else
                                {
                                    if (iBook != 0)
                                    {
                                        stateName = objTriggers.GetAccountMasterStateCode(iBook, iCompanyId);
                                    }
                                }
                            }
                            // An empty state becomes "0", so the empty-state message is returned
                            // instead of a conversion error.
                            stateName = string.IsNullOrEmpty(stateName) ? "0" : stateName;
                            if (Convert.ToInt32(stateName) > 0)
                            {
                                place_StateCodeFromGSTIN = objBLGen.GetStateTIN(Convert.ToInt32(stateName));
                            }
                            else
                            {
                                msg = "State is empty in selected customer/vendor account.";
                                return Json(new du<int, string>(flag, msg), JsonRequestBehavior.AllowGet);
                            }
                            tempId = place_StateCodeFromGSTIN;
                        }
                        // When tempId is not positive no comparison is made and flag stays -1.
                        if (tempId > 0)
                        {
                            // For example, iPOS with TIN 27 against a tempId of 27 gives flag 0,
                            // and against 29 gives flag 1.
                            if (tempId == gstvoucherPOS)
                            {
                                flag = 0;
                            }

                            else
                            {
                                flag = 1;
                            }

                            // A match is still turned into 1 when the party's taxpayer type is
                            // UNB, CCD or OIE.
                            if (flag == 0)
                            {
                                if (isSubLedger)
                                {
                                    if (iSubLedger > 0)
                                    {
                                        string sAccountError = string.Empty;
                                        MAccount objMAccount = objBLGen.GetSubLedgerMasterDetails(iSubLedger, ref sAccountError);
                                        if (objMAccount != null)
                                        {
                                            if (objMAccount.TypeofTaxpayer == (int)GSTTaxPayerType.UNB || objMAccount.TypeofTaxpayer == (int)GSTTaxPayerType.CCD || objMAccount.TypeofTaxpayer == (int)GSTTaxPayerType.OIE)
                                            {
                                                flag = 1;
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    if (iBook > 0)
                                    {
                                        string sAccountError = string.Empty;
                                        MAccount objMAccount = objBLGen.GetAccountMasterDetails(iBook, ref sAccountError);
                                        if (objMAccount != null)
                                        {
                                            if (objMAccount.TypeofTaxpayer == (int)GSTTaxPayerType.UNB || objMAccount.TypeofTaxpayer == (int)GSTTaxPayerType.CCD || objMAccount.TypeofTaxpayer == (int)GSTTaxPayerType.OIE)
                                            {
                                                flag = 1;
                                            }
                                        }
                                    }
                                }

                            }

                            // A company or tag taxpayer type of UNB or CCD forces flag 1 after the
                            // comparison, whatever the states were.
                            switch (TypeofTaxPayer)
                            {
                                case (int)GSTTaxPayerType.UNB:
                                case (int)GSTTaxPayerType.CCD:
                                    flag = 1;
                                    break;
                                default:
                                    break;
                            }

                        }
                    }

                }
                else
                {
                    // Missing preferences give flag -1 with an empty message.
                    msg = string.Empty;
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [GSTTriggersController] IsIGSTDataNew");
                msg = ex.Message;
            }

            // Only flag and msg are returned; the resolved state ids are not sent back.
            return Json(new du<int, string>(flag, msg), JsonRequestBehavior.AllowGet);
        }
    }
}
