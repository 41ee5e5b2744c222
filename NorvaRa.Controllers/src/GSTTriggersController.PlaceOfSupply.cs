/*
 * Works out the place of supply state for sales vouchers and for receipt or payment vouchers, and
 * returns it to the screen as JSON state TINs. Each action first reads the POS preferences through
 * GetPlaceofSupply. It then takes the state from the source that GetShippingDetails selects,
 * converts it with GetStateTIN and checks it with ValidateGSTINTIN_Damanand_Diu for the voucher
 * date; a failed check turns into POS 0 plus a message. The ME variants also read a state through
 * the voucher's tag and can stop advance receipts on a turnover check. The reload and reference
 * actions prepare tax rows and parse posted references.
 */
using DradeVel.BL;
using DradeVel.DataStructs;
using IxlaBex.GST.BL;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using DradeVel.Help;
using Focus.Common.DataStructs;
using Date = Focus.Common.DataStructs.Date;
using FControls;
using Focus.GSTN.API;
using DradeVel.UI;
using DradeVel.IXVEBEX;

namespace NorvaRa.Controllers
{
    public partial class GSTTriggersController : Controller
    {
        /// <summary>
        /// To decide whether to show POS or not
        /// </summary>
        public JsonResult IsPlaceofSupply(int iCompId, int iCustVendId, int iFATag, int iInvTag, int iPOS, int iVoucherType, int iShippingTagMasterid, int iState, bool bEditing = false, int iVDate = 0, int iSubLedger = 0)
        {
            
            // Returns early in three cases: no preferences (ErrCode 0), POS captured as a tag, and
            // sub ledgers enabled with none chosen (ErrCode 0). Otherwise ErrCode stays 1 even
            // when no state is found. Only a failed date validation sets it to 0.
            Session["CompanyId"] = iCompId;
            string strMessage = string.Empty;
            string strMasterPOS = ""; string strMasterState = ""; string strVoucherPOS = ""; string strFATag = "";
            bool bShowPOS = false;
            string AccountState = string.Empty;
            int iErrorCode = 1;
            // strPOS is the suffix added to a validation message to say where the state came from.
            // Only the shipping-tag and voucher-level paths change it.
            string strPOS = "in Account master";

            // GetPlaceofSupply fills by ref the show-POS flag, the POS tag id, the master state
            // and the shipping or FA tag id. A status of 0 or less means the company has no
            // preferences.
            int iStatus = objTriggers.GetPlaceofSupply(iCompId, ref bShowPOS, ref strMasterPOS,
               ref strMasterState,  ref strFATag);
            if(iStatus <= 0)
            {
                var jsonError = new
                {
                    ErrCode = 0,
                    ErrorMsg = "No data available in Preferences"
                };
                return Json(jsonError, JsonRequestBehavior.AllowGet);

            }
            if (bShowPOS)
            {
                // When POS is captured as a tag, only the name of the FA tag's master and the flag
                // are returned. No state lookup runs and AccountState is sent empty.
                string sFATagMaster = objTriggers.GetMasterName(iCompId, iFATag, ref strMessage);
                var jsonError = new
                {
                    sFATagMaster = sFATagMaster,
                    bShowPOS = bShowPOS,
                    AccountState = ""
                };
                return Json(jsonError, JsonRequestBehavior.AllowGet);
            }

            bool bUseShippingDetail = false;
            bool bSubLedger = false;
            // chkz selects the state source below: 0 is the sub ledger or account master, 1 is the
            // shipping tag master and 2 is voucher level. Any other value leaves strVoucherPOS
            // empty, so POSState is 0.
            int chkz = objTriggers.GetShippingDetails(iCompId, ref bUseShippingDetail);

            // With sub ledgers enabled on GST a sub ledger must be chosen. Without one the call
            // stops with ErrCode 0 before any state is read.
            if  (objBLGen.IsSubLedgerEnabledOnGST(iCompId))
            {
                bSubLedger = true;
                if (iSubLedger <= 0)
                {
                    var jsonError = new
                    {
                        ErrCode = 0,
                        ErrorMsg = "Sub Legder is not selected"
                    };
                    return Json(jsonError, JsonRequestBehavior.AllowGet);
                }
            }

            // Account Master
            if (chkz == 0)
            {
                // Sub Ledger
                if (bSubLedger)
                {
                    if(iSubLedger > 0)
                    {
                        strVoucherPOS = objTriggers.GetSubLedgerMasterStateCode(iSubLedger, iCompId);
                        // An empty master state code is passed to GetStateTIN as 0. Any other code
                        // must be numeric for Convert.ToInt32.
                        strVoucherPOS = Convert.ToString(objBLGen.GetStateTIN(strVoucherPOS == "" ? 0 : Convert.ToInt32(strVoucherPOS)));
                    }
                    else
                    {
                        AccountState = "State is empty in selected Sub Ledger master.";
                    }
                }
                else
                {
                    //State Code from Supplier
                    if (iCustVendId != 0)
                    {
                        // Without sub ledgers the state comes from the customer or vendor account.
                        // An iCustVendId of 0 leaves the POS empty and only sets the message.
                        strVoucherPOS = objTriggers.GetAccountMasterStateCode(iCustVendId, iCompId);
                        strVoucherPOS = Convert.ToString(objBLGen.GetStateTIN(strVoucherPOS == "" ? 0 : Convert.ToInt32(strVoucherPOS)));
                    }
                    else
                    {
                        AccountState = "State is empty in selected customer account.";
                    }
                }
                    
            }
            else if(chkz == 1)
            {
                // In shipping tag master
                int iShippingTag = Convert.ToInt32(strFATag);
                // The shipping tag id comes from strFATag, the last value GetPlaceofSupply
                // returned, and must be numeric. A non-zero invoice tag goes through the
                // shipping-condition check. With no invoice tag, the state is read straight from
                // the shipping tag master.
                int iInvoiceTag = iInvTag;
                if (iInvoiceTag != 0)
                {
                    
                    int iInventoryTag = objBLGen.GetInventorytag();

                    if(iInvTag != 0)
                    {
                        int iShipTagMasterId=0;
                        // When the inventory tag is also the shipping tag, the invoice tag's own
                        // master id is the shipping master. Otherwise the shipping master id
                        // posted by the screen is used.
                        if (iInventoryTag == iShippingTag)
                        {
                            iShipTagMasterId = Convert.ToInt32(iInvoiceTag);
                        }
                        else
                        {
                            iShipTagMasterId = Convert.ToInt32(iShippingTagMasterid);
                        }
                        // The shipping master's sCode decides the source. "NA" falls back to the
                        // sub ledger or account master. Any other code reads the state from the
                        // shipping master through GetStateCodefromMultipleEntity.
                        string strShippingCondition = objBLGen.GetMasterTagFieldValue(iCompId, iShippingTag, iShipTagMasterId, "sCode", ref strMessage);
                        if (strShippingCondition == "NA")
                        {
                            // Account Master
                            if (bSubLedger)
                            {
                                // Sub Ledger
                                if (iSubLedger > 0)
                                {
                                    strVoucherPOS = objTriggers.GetSubLedgerMasterStateCode(iSubLedger, iCompId);
                                    strVoucherPOS = Convert.ToString(objBLGen.GetStateTIN(strVoucherPOS == "" ? 0 : Convert.ToInt32(strVoucherPOS)));
                                }
                                else
                                {
                                    AccountState = "State is empty in selected Sub Ledger master.";
                                }
                            }
                            else
                            {
                                //State Code from Supplier
                                if (iCustVendId != 0)
                                {
                                    strVoucherPOS = objTriggers.GetAccountMasterStateCode(iCustVendId, iCompId);
                                    strVoucherPOS = Convert.ToString(objBLGen.GetStateTIN(strVoucherPOS == "" ? 0 : Convert.ToInt32(strVoucherPOS)));
                                }
                                else
                                {
                                    AccountState = "State is empty in selected customer account.";
                                }
                            }

                        }
                        else
                        {
                            strPOS = "in Shipping tag";
                            // At this point strVoucherPOS still holds a raw state code. It becomes
                            // a TIN at the strPOS check after the branches.
                            strVoucherPOS = objTriggers.GetStateCodefromMultipleEntity(iCompId, iShippingTag, iShipTagMasterId);
                        }
                    }
                    else
                    {
                        strPOS = "in Shipping tag";
                        strVoucherPOS = objTriggers.GetStateCodefromMultipleEntity(iCompId, iShippingTag, Convert.ToInt32(iShippingTagMasterid));
                    }

                         
                }
                else
                {
                    // With no invoice tag, the shipping master id posted by the screen is used
                    // directly.
                    strPOS = "in Shipping tag";
                    strVoucherPOS = objTriggers.GetStateCodefromMultipleEntity(iCompId,iShippingTag, Convert.ToInt32(iShippingTagMasterid));
                }
                // Only shipping-tag results still hold a raw state code here. The account-master
                // paths have already converted theirs to a TIN and leave strPOS unchanged, so no
                // code is converted twice.
                if (strPOS == "in Shipping tag")
                    strVoucherPOS = Convert.ToString(objBLGen.GetStateTIN(strVoucherPOS == "" ? 0 : Convert.ToInt32(strVoucherPOS)));
            }
            else if (chkz == 2)
            {
                // In voucher level
                if (iPOS > 0)
                    strVoucherPOS = Convert.ToString(iPOS);
                else
                    strVoucherPOS = Convert.ToString(iState);

                // At voucher level the voucher's POS is used when it is set, otherwise its state.
                // Example: iPOS 0 with iState 7 looks up the TIN for 7.
                strPOS = "in Voucher level";
                strVoucherPOS = Convert.ToString(objBLGen.GetStateTIN(strVoucherPOS == "" ? 0 : Convert.ToInt32(strVoucherPOS)));
            }

            // While editing, a saved POS overrides whatever source was derived above and is
            // converted to its TIN.
            if(bEditing && iPOS > 0)
            {
                strVoucherPOS = Convert.ToString(iPOS);
                strVoucherPOS = Convert.ToString(objBLGen.GetStateTIN(strVoucherPOS == "" ? 0 : Convert.ToInt32(strVoucherPOS)));
            }

            if (!string.IsNullOrWhiteSpace(strVoucherPOS))
            {
                // A non-empty message rejects the state for this voucher date. POS becomes 0,
                // ErrCode becomes 0, and AccountState gets the message followed by the source
                // suffix, such as "in Shipping tag".
                string strValMsg = objBLGen.ValidateGSTINTIN_Damanand_Diu(iVDate, "", Convert.ToInt32(strVoucherPOS));
                if(!string.IsNullOrEmpty(strValMsg))
                {
                    iErrorCode = 0;
                    strVoucherPOS = "0";
                    AccountState = strValMsg +  strPOS;
                }
            }


            // POSState and MasterState are TINs, and an empty code is sent as 0. AccountState
            // carries any missing-state or validation message.
            var json = new
            {
                ErrCode = iErrorCode,
                POSState = strVoucherPOS == ""? 0: Convert.ToInt32(strVoucherPOS),
                MasterState = strMasterState == ""? 0: objBLGen.GetStateTIN(Convert.ToInt32(strMasterState)),
                bShowPOS = bShowPOS,
                AccountState = AccountState,
            };
            return Json(json, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// check POS for ME intra state
        /// </summary>
        [HttpGet]
        public JsonResult IsPOSMEData(int iTagId, int iCompId, int iCustVendId, int iFATag, int iInvTag, int iPOS, int iVoucherType, int iShippingTagMasterid, int iVDate, bool bAdvRec, int iSubLedger=0)
        {

            // Unlike IsPlaceofSupply, missing preferences or a missing sub ledger do not cause an
            // early return. The message goes to err, and the response still carries POSState and
            // strState.
            Session["CompanyId"] = iCompId;
            int iErrCode = 0; string strErrorMsg = string.Empty;
            string strMasterPOS = ""; string strMasterState = ""; string strVoucherPOS = ""; string strFATag = "";
            bool bShowPOS = false;
            bool AgregationOfTurnover = false;
            bool bSubLedger = false;
            string strPOS = "in Account master";

            int iStatus = objTriggers.GetPlaceofSupply(iCompId, ref bShowPOS, ref strMasterPOS,
               ref strMasterState, ref strFATag);
            if(iStatus <= 0)
            {
                iErrCode = 0; strErrorMsg = "No data available in Preferences";
            }
            else
            {
                // Aggregation of Turnover
                if (bShowPOS && strMasterPOS != "-1")
                {
                    // When POS is captured as a tag (strMasterPOS is the tag id, and -1 means
                    // none), the master state is read from the voucher's tag value iTagId. For
                    // advance receipts the turnover check sets AgregationOfTurnover; for other
                    // vouchers it is set to true.
                    if (iTagId > 0)
                    {
                        strMasterState = objTriggers.GetStateCodefromMultipleEntity(iCompId, Convert.ToInt32(strMasterPOS), iTagId);
                        if (bAdvRec)
                        {
                            AgregationOfTurnover = objBLGen.AggregateTurnoverLY(iCompId, strMasterPOS, iTagId);
                        }
                        else
                        {
                            AgregationOfTurnover = true;
                        }

                    }
                    else
                    {
                        iErrCode = 0; strErrorMsg = "FATag not found in voucher level.";
                    }
                }
                // AgregationOfTurnover starts false. So an advance receipt dated after the fixed
                // mandatory date stops with err "Stop" whenever the tag branch above did not set
                // it true, for example when iTagId is 0. The stop response carries the raw master
                // state code, not a TIN.
                if (bAdvRec)
                {
                    // The fixed date string is parsed and turned into the same integer form as
                    // iVDate, so the two compare directly.
                    Date dtGSTR11MandatoryDate = objBLDate.StringToDate("12-10-2017");
                    int iGSTR11MandatoryDate = objBLDate.DateToInt(dtGSTR11MandatoryDate);

                    if (iVDate > iGSTR11MandatoryDate)
                    {
                        if (!AgregationOfTurnover)
                        {
                            var jsonError = new
                            {
                                ErrCode = iErrCode,
                                POSStateCode = strMasterState,
                                strState = 0,
                                err = "Stop"
                            };
                            return Json(jsonError, JsonRequestBehavior.AllowGet);
                        }
                    }
                }

                // Sub Ledger
                if (objBLGen.IsSubLedgerEnabledOnGST(iCompId))
                {
                    // Here an enabled sub ledger only selects the source. A missing sub ledger
                    // becomes a message, not an early return.
                    bSubLedger = true;
                }

                bool bUseShippingDetail = false;
                // chkz selects the source just as in IsPlaceofSupply. Here every branch leaves a
                // raw state code, which is converted once after the branches.
                int chkz = objTriggers.GetShippingDetails(iCompId, ref bUseShippingDetail);

                // Account Master
                if (chkz == 0)
                {
                    // Sub Ledger
                    if (bSubLedger)
                    {
                        if(iSubLedger > 0)
                        {
                            // In these ME branches a posted iPOS takes precedence over the
                            // master's state code.
                            if(iPOS == 0)
                                strVoucherPOS = objTriggers.GetSubLedgerMasterStateCode(iSubLedger, iCompId);
                            else
                                strVoucherPOS = Convert.ToString(iPOS);
                        }
                        else
                        {
                            strErrorMsg = "State is empty in selected Sub Ledger master.";
                        }
                    }
                    else
                    {
                        //State Code from Supplier
                        if (iCustVendId != 0)
                        {
                            // An iCustVendId of 0 leaves the POS empty and records the
                            // missing-state message in err.
                            if(iPOS == 0)
                                strVoucherPOS = objTriggers.GetAccountMasterStateCode(iCustVendId, iCompId);
                            else
                                strVoucherPOS = Convert.ToString(iPOS);
                        }
                        else
                        {
                            strErrorMsg = "State is empty in selected customer account.";
                        }
                    }
                }
                else if (chkz == 1)
                {
                    // In shipping tag master
                    int iShippingTag = Convert.ToInt32(strFATag);
                    int iShipTagMasterId = Convert.ToInt32(iShippingTagMasterid);

                    // Here the inventory tag comes from objTriggers for this company. The invoice
                    // tag replaces the shipping master id only when the two tags match.
                    int iInventoryTag = objTriggers.GetInventorytag(iCompId);
                    if(iInventoryTag == iShippingTag)
                    {
                        iShipTagMasterId = Convert.ToInt32(iInvTag);
                    }

                    // Cleared because GetMasterTagFieldValue writes its message into strErrorMsg
                    // by ref. That replaces any earlier message, such as a missing FA tag.
                    strErrorMsg = string.Empty;
                    string strShippingCondition = objBLGen.GetMasterTagFieldValue(iCompId, iShippingTag, iShipTagMasterId, "sCode", ref strErrorMsg);
                    // "NA" falls back to the sub ledger or account master, still with a posted
                    // iPOS taking precedence.
                    if (strShippingCondition == "NA")
                    {
                        // Account Master
                        if (bSubLedger)
                        {
                            // Sub Ledger
                            if (iSubLedger > 0)
                            {
                                if(iPOS == 0)
                                    strVoucherPOS = objTriggers.GetSubLedgerMasterStateCode(iSubLedger, iCompId);
                                else
                                    strVoucherPOS = Convert.ToString(iPOS);

                            }
                            else
                            {
                                strErrorMsg = "State is empty in selected Sub Ledger master.";
                            }
                        }
                        else
                        {
                            //State Code from Supplier
                            if (iCustVendId != 0)
                            {
                                if(iPOS == 0)
                                    strVoucherPOS = objTriggers.GetAccountMasterStateCode(iCustVendId, iCompId);
                                else
                                    strVoucherPOS = Convert.ToString(iPOS);
                            }
                            else
                            {
                                strErrorMsg = "State is empty in selected customer account.";
                            }
                        }

                    }
                    else
                    {
                        if(iPOS == 0)
                        {
                            strPOS = "in Shipping tag";
                            // With no posted POS the state is read from the shipping master, and
                            // the suffix names the shipping tag.
                            strVoucherPOS = objTriggers.GetStateCodefromMultipleEntity(iCompId, iShippingTag, iShipTagMasterId);
                        }
                        else
                            strVoucherPOS = iPOS.ToString();

                    }
                }
                else if (chkz == 2)
                {
                    // In voucher level
                    if (iPOS > 0)
                    {
                        // At voucher level only a positive iPOS sets the state. Otherwise POSState
                        // stays 0 and err is unchanged.
                        strPOS = "in Voucher level";
                        strVoucherPOS = Convert.ToString(iPOS);
                    }
                        
                }
            }
            if (!string.IsNullOrWhiteSpace(strVoucherPOS))
            {
                int iVoucherPOS = 0;
                // TryParse leaves iVoucherPOS at 0 when the code is not numeric, so GetStateTIN
                // then receives 0.
                if (int.TryParse(strVoucherPOS, out iVoucherPOS))
                {
                    strVoucherPOS = iVoucherPOS.ToString();
                }
                else
                {
                    strVoucherPOS = "0";
                }

                // From here strVoucherPOS holds the TIN. The validation below still checks the raw
                // state code held in iVoucherPOS.
                strVoucherPOS = Convert.ToString(objBLGen.GetStateTIN(iVoucherPOS));

                // A rejected state for this voucher date sets POS to 0 and err to the message plus
                // the source suffix.
                string strValMsg = objBLGen.ValidateGSTINTIN_Damanand_Diu(iVDate, "", iVoucherPOS);
                if (!string.IsNullOrEmpty(strValMsg))
                {
                    strVoucherPOS = "0";
                    strErrorMsg = strValMsg + strPOS;
                }

            }


            // strState is the TIN of the master state read through the tag, or of the preferences'
            // master state when no tag was read. err holds the last message set along the way.
            var json = new
            {
                POSState = string.IsNullOrWhiteSpace(strVoucherPOS) ? 0 : Convert.ToInt32(strVoucherPOS), 
                strState = strMasterState == "" ? 0 : objBLGen.GetStateTIN(Convert.ToInt32(strMasterState)),
                err = strErrorMsg,
            };
            return Json(json, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Opens the payments tax view with a single empty ClsAdvanceTax row (product 1, state 0,
        /// all taxes and the amount 0), an empty product list and no state preselected.
        /// </summary>
        public ViewResult PostPaymentsTax()
        {
            ViewBag.GetProduct = new List<clscorProducts>();
            List<ClsAdvanceTax> irddet = new List<ClsAdvanceTax>();

            ClsAdvanceTax ird = new ClsAdvanceTax();
            ird.iStateCode = 0;
            ird.iInclusiveTax = 0;
            ird.iProduct = 1;
            ird.CGST = 0;
            ird.SGST = 0;
            ird.IGST = 0;
            ird.Cess = 0;
            ird.dAmount = 0;
            irddet.Add(ird);

            ViewBag.ValueStateCode = 0;
            return View(irddet);

        }
        public JsonResult IsPaymentsPlaceofSupply(int iCompId, int iCustVendId, int iFATag, int iInvTag, int iPOS, int iVoucherType, int iShippingTagMasterid, int iState, bool bEditing = false, int iVDate = 0, int iSubLedger = 0)
        {

            // Has the same early returns as IsPlaceofSupply, except that the bShowPOS response has
            // no AccountState. The state never comes from a shipping tag or from voucher level:
            // only the sub ledger or account master is used.
            Session["CompanyId"] = iCompId;
            string strMessage = string.Empty;
            string strMasterPOS = ""; string strMasterState = ""; string strVoucherPOS = ""; string strFATag = "";
            bool bShowPOS = false;
            bool bSubLedger = false;
            string AccountState = string.Empty;
            int iErrorCode = 1;
            string strPOS = "in Account master";

            int iStatus = objTriggers.GetPlaceofSupply(iCompId, ref bShowPOS, ref strMasterPOS,
               ref strMasterState, ref strFATag);
            if (iStatus <= 0)
            {
                var jsonError = new
                {
                    ErrCode = 0,
                    ErrorMsg = "No data available in Preferences"
                };
                return Json(jsonError, JsonRequestBehavior.AllowGet);

            }
            if (bShowPOS)
            {
                string sFATagMaster = objTriggers.GetMasterName(iCompId, iFATag, ref strMessage);
                var jsonError = new
                {
                    sFATagMaster = sFATagMaster,
                    bShowPOS = bShowPOS
                };
                return Json(jsonError, JsonRequestBehavior.AllowGet);
            }

            if (objBLGen.IsSubLedgerEnabledOnGST(iCompId))
            {
                bSubLedger = true;
                if (iSubLedger <= 0)
                {
                    var jsonError = new
                    {
                        ErrCode = 0,
                        ErrorMsg = "Sub Legder is not selected"
                    };
                    return Json(jsonError, JsonRequestBehavior.AllowGet);
                }
            }
            // While editing with a saved POS, the voucher POS is still the master's state.
            // strMasterState takes the saved POS, so MasterState reports its TIN.
            if (bEditing && iPOS > 0)
            {
                // Display the master state
                if (bSubLedger)
                {
                    // Sub Ledger
                    if (iSubLedger > 0)
                    {
                        strVoucherPOS = objTriggers.GetSubLedgerMasterStateCode(iSubLedger, iCompId);
                        strVoucherPOS = Convert.ToString(objBLGen.GetStateTIN(strVoucherPOS == "" ? 0 : Convert.ToInt32(strVoucherPOS)));
                    }
                    else
                    {
                        AccountState = "State is empty in selected Sub Ledger master.";
                    }
                }
                else
                {
                    //State Code from Supplier
                    if (iCustVendId != 0)
                    {
                        strVoucherPOS = objTriggers.GetAccountMasterStateCode(iCustVendId, iCompId);
                        strVoucherPOS = Convert.ToString(objBLGen.GetStateTIN(strVoucherPOS == "" ? 0 : Convert.ToInt32(strVoucherPOS)));
                    }
                    else
                    {
                        AccountState = "State is empty in selected customer account.";
                    }
                }
                strMasterState = Convert.ToString(iPOS);

            }
            else
            {
                // by default from Voucher
                strVoucherPOS = Convert.ToString(objBLGen.GetStateTIN(strMasterState == "" ? 0 : Convert.ToInt32(strMasterState)));
                // The TIN of the preferences' master state, set just above, is only a default. It
                // is replaced when a sub ledger or customer account state is found. It is kept
                // when iCustVendId is 0, and the empty-state message is sent alongside it.
                if (bSubLedger)
                {
                    // Sub Ledger
                    if (iSubLedger > 0)
                    {
                        strVoucherPOS = objTriggers.GetSubLedgerMasterStateCode(iSubLedger, iCompId);
                        strVoucherPOS = Convert.ToString(objBLGen.GetStateTIN(strVoucherPOS == "" ? 0 : Convert.ToInt32(strVoucherPOS)));
                    }
                    else
                    {
                        AccountState = "State is empty in selected Sub Ledger master.";
                    }
                }
                else
                {
                    //State Code from Supplier
                    if (iCustVendId != 0)
                    {
                        strVoucherPOS = objTriggers.GetAccountMasterStateCode(iCustVendId, iCompId);
                        strVoucherPOS = Convert.ToString(objBLGen.GetStateTIN(strVoucherPOS == "" ? 0 : Convert.ToInt32(strVoucherPOS)));
                    }
                    else
                    {
                        AccountState = "State is empty in selected customer account.";
                    }
                }

            }


            if (!string.IsNullOrWhiteSpace(strVoucherPOS))
            {
                // strVoucherPOS already holds a TIN here, and that TIN is what gets validated. A
                // rejection sets ErrCode 0, POS 0 and the message with the account-master suffix.
                string strValMsg = objBLGen.ValidateGSTINTIN_Damanand_Diu(iVDate, "", Convert.ToInt32(strVoucherPOS));
                if (!string.IsNullOrEmpty(strValMsg))
                {
                    iErrorCode = 0;
                    strVoucherPOS = "0";
                    AccountState = strValMsg + strPOS;
                }
            }


            // MasterState is the TIN of either the preferences' master state or, while editing,
            // the saved POS.
            var json = new
            {
                ErrCode = iErrorCode,
                POSState = strVoucherPOS == "" ? 0 : Convert.ToInt32(strVoucherPOS),
                MasterState = strMasterState == "" ? 0 : objBLGen.GetStateTIN(Convert.ToInt32(strMasterState)),
                bShowPOS = bShowPOS,
                AccountState = AccountState,
            };
            return Json(json, JsonRequestBehavior.AllowGet);
        }
        /// <summary>
        /// check POS for ME intra state
        /// </summary>
        [HttpGet]
        public JsonResult IsPaymentsPOSMEData(int iTagId, int iCompId, int iCustVendId, int iFATag, int iInvTag, int iPOS, int iVoucherType, int iShippingTagMasterid, int iVDate, bool bAdvRec, int iSubLedger = 0)
        {
            // Works like IsPOSMEData without the turnover stop. All messages collect in
            // AccountState, which is returned as err.
            Session["CompanyId"] = iCompId;
            string strMasterPOS = ""; string strMasterState = ""; string strFATag = ""; string strVoucherPOS = "";
            bool bShowPOS = false;
            bool bSubLedger = false;
            string AccountState = string.Empty;
            string strPOS = "in Account master";

            int iStatus = objTriggers.GetPlaceofSupply(iCompId, ref bShowPOS, ref strMasterPOS,
               ref strMasterState, ref strFATag);
            if (iStatus <= 0)
            {
                AccountState = "No data available in Preferences";
            }
            else
            {
                // When POS is captured as a tag, the master state is read through the voucher's
                // tag value. Without a tag value only a message is recorded.
                if (bShowPOS && strMasterPOS != "-1")
                {
                    if (iTagId > 0)
                    {
                        strMasterState = objTriggers.GetStateCodefromMultipleEntity(iCompId, Convert.ToInt32(strMasterPOS), iTagId);

                    }
                    else
                    {
                        AccountState = "FATag not found in voucher level.";
                    }

                }

                
                // A positive posted POS replaces the master state, so strState then reports the
                // TIN of iPOS.
                if(iPOS > 0)
                {
                    strMasterState = Convert.ToString(iPOS);
                }


                // Sub Ledger
                if (objBLGen.IsSubLedgerEnabledOnGST(iCompId))
                {
                    bSubLedger = true;
                }

                bool bUseShippingDetail = false;
                // chkz selects the source as in the other actions. The branches leave a raw state
                // code, which is converted once after the branches.
                int chkz = objTriggers.GetShippingDetails(iCompId, ref bUseShippingDetail);

                // Account Master
                if (chkz == 0)
                {
                    // Sub Ledger
                    if (bSubLedger)
                    {
                        // Unlike IsPOSMEData, iPOS does not override the master's state code in
                        // these branches. It only sets the voucher POS at voucher level.
                        if (iSubLedger > 0)
                        {
                            strVoucherPOS = objTriggers.GetSubLedgerMasterStateCode(iSubLedger, iCompId);
                        }
                        else
                        {
                            AccountState = "State is empty in selected Sub Ledger master.";
                        }
                    }
                    else
                    {
                        //State Code from Supplier
                        if (iCustVendId != 0)
                        {
                            strVoucherPOS = objTriggers.GetAccountMasterStateCode(iCustVendId, iCompId);
                        }
                        else
                        {
                            AccountState = "State is empty in selected customer account.";
                        }
                    }
                }
                else if (chkz == 1)
                {
                    // In shipping tag master
                    int iShippingTag = Convert.ToInt32(strFATag);
                    int iShipTagMasterId = Convert.ToInt32(iShippingTagMasterid);

                    int iInventoryTag = objTriggers.GetInventorytag(iCompId);
                    if (iInventoryTag == iShippingTag)
                    {
                        // To get correct customer
                        iShipTagMasterId = Convert.ToInt32(iInvTag);
                    }
                    AccountState = string.Empty;
                    // AccountState is cleared and passed by ref, so the lookup's message replaces
                    // earlier ones such as a missing FA tag.
                    string strShippingCondition = objBLGen.GetMasterTagFieldValue(iCompId, iShippingTag, iShipTagMasterId, "sCode", ref AccountState);
                    if (strShippingCondition == "NA")
                    {
                        // Account Master
                        if (bSubLedger)
                        {
                            // Sub Ledger
                            if (iSubLedger > 0)
                            {
                                strVoucherPOS = objTriggers.GetSubLedgerMasterStateCode(iSubLedger, iCompId);
                            }
                            else
                            {
                                AccountState = "State is empty in selected Sub Ledger master.";
                            }
                        }
                        else
                        {
                            //State Code from Supplier
                            if (iCustVendId != 0)
                            {
                                strVoucherPOS = objTriggers.GetAccountMasterStateCode(iCustVendId, iCompId);
                            }
                            else
                            {
                                AccountState = "State is empty in selected customer account.";
                            }
                        }

                    }
                    else
                    {
                        strPOS = "in Shipping tag";
                        // For any sCode other than "NA", the state comes from the shipping master,
                        // and the suffix names the shipping tag.
                        strVoucherPOS = objTriggers.GetStateCodefromMultipleEntity(iCompId, iShippingTag, iShipTagMasterId);
                    }
                }
                else if (chkz == 2)
                {
                    // In voucher level
                    if (iPOS > 0)
                    {
                        strPOS = "in Voucher level";
                        // Only a positive iPOS sets the voucher-level state. Otherwise POSState
                        // stays 0.
                        strVoucherPOS = Convert.ToString(iPOS);
                    }
                        
                }
            }

            if (!string.IsNullOrWhiteSpace(strVoucherPOS))
            {
                int iVoucherPOS = 0;
                // A non-numeric code leaves iVoucherPOS at 0, so GetStateTIN receives 0. The raw
                // code is what gets validated.
                if (int.TryParse(strVoucherPOS, out iVoucherPOS))
                {
                    strVoucherPOS = iVoucherPOS.ToString();
                }
                else
                {
                    strVoucherPOS = "0";
                }

                strVoucherPOS = Convert.ToString(objBLGen.GetStateTIN(iVoucherPOS));

                // A rejected state for this voucher date sets POS to 0 and puts the message plus
                // the source suffix in err.
                string strValMsg = objBLGen.ValidateGSTINTIN_Damanand_Diu(iVDate, "", iVoucherPOS);
                if (!string.IsNullOrEmpty(strValMsg))
                {
                    strVoucherPOS = "0";
                    AccountState = strValMsg + strPOS;
                }

            }

            // POSState is the TIN of the voucher state, strState is the TIN of the master state or
            // of the posted POS, and err is any collected message.
            var json = new
            {
                POSState = string.IsNullOrWhiteSpace(strVoucherPOS) ? 0 : Convert.ToInt32(strVoucherPOS),
                strState = strMasterState == "" ? 0 : objBLGen.GetStateTIN(Convert.ToInt32(strMasterState)),
                err = AccountState,
            };
            return Json(json, JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        public ActionResult PostRctPmtsTaxReload(bool bFocusVersion, int iCompanyId, int iVoucherType, string InvoiceNo, int iVDate, bool bAdvRec)
        {
            // States and products are loaded first, so every response, including the Stop ones,
            // carries them.
            Session["CompanyId"] = iCompanyId;
            //to get places of suppply and products
            List<clsAccount> states = objBlWGen.GetStates();
            List<clscorProducts> products = objBlWGen.GetProducts(iCompanyId);

            List<ClsAdvanceTax> irddet = new List<ClsAdvanceTax>();

            if (bFocusVersion)
            {
                // On this version, a voucher whose JSON is already generated is answered only with
                // the JsonInfo marker.
                bool IsJSON = objBLGen.CheckJSONGenerated(iCompanyId, iVoucherType, InvoiceNo);
                if (IsJSON)
                {
                    string strResponse = string.Empty;
                    return Json(new { InformationMessage = "JsonInfo" }, JsonRequestBehavior.AllowGet);
                }
            }

            bool bShowPOS = false;
            string strMasterPOS = "";
            string strMasterState = ""; string strVoucherPOS = "";


            bool bAgregationOfTurnover = false;
            // A failed preferences read is logged to Focus8GSTWUI.log with a timestamp and
            // answered with err "Stop" and an empty row list.
            int iStatus = objTriggers.GetPlaceofSupply(iCompanyId, ref bShowPOS, ref strMasterPOS,
                ref strMasterState, ref strVoucherPOS);
            if (iStatus <= 0)
            {
                FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + "  PostAdvanceTax : No data available in Preferences ");
                return Json(new { ird = irddet, states = states, products = products, err = "Stop" }, JsonRequestBehavior.AllowGet);
            }
            // Aggregation of Turnover
            if (!bShowPOS)
            {
                // The turnover check runs only when POS is not captured as a tag and the voucher
                // is an advance receipt; -1 and 0 pass no tag. A voucher dated after the fixed
                // mandatory date stops with "Stop" when the check fails.
                if (bAdvRec)
                {
                    bAgregationOfTurnover = objBLGen.AggregateTurnoverLY(iCompanyId, "-1", 0);
                    Date dtGSTR11MandatoryDate = objBLDate.StringToDate("12-10-2017");
                    int iGSTR11MandatoryDate = objBLDate.DateToInt(dtGSTR11MandatoryDate);

                    if (iVDate > iGSTR11MandatoryDate)
                    {
                        if (!bAgregationOfTurnover)
                        {
                            return Json(new { ird = irddet, states = states, products = products, err = "Stop" }, JsonRequestBehavior.AllowGet);
                        }
                    }
                }
            }
            // Otherwise the grid starts with one empty row: product 1, state 0, and all taxes and
            // the amount 0. err is sent empty.
            ClsAdvanceTax ird = new ClsAdvanceTax();
            ird.iStateCode = 0;
            ird.iInclusiveTax = 0;
            ird.iProduct = 1;
            ird.CGST = 0;
            ird.SGST = 0;
            ird.IGST = 0;
            ird.Cess = 0;
            ird.dAmount = 0;
            irddet.Add(ird);

            ViewBag.ValueStateCode =0;

            return Json(new { ird = irddet, states = states, products = products, err = "" }, JsonRequestBehavior.AllowGet);

        }

        /// <summary>
        /// Parses the posted reference array the same way ReferenceJSON does, but computes no
        /// totals. JSON nulls leave member defaults in place, and unknown members are skipped
        /// instead of failing the parse.
        /// </summary>
        public ClsReferences GetReferenceDetails(string strReference)
        {
            var settings = new JsonSerializerSettings()
            {
                NullValueHandling = NullValueHandling.Ignore,
                MissingMemberHandling = MissingMemberHandling.Ignore
            };

            string strReferenceJson = "{\"data\":" + strReference + "}";
            return JsonConvert.DeserializeObject<ClsReferences>(strReferenceJson, settings);

        }

    }
}
