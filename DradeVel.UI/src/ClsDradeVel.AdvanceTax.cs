/*
 * Turns the ledger rows of an open voucher into advance-tax rows. It checks the company's
 * place-of-supply and registration settings, resolves the shipping and company state codes, reads
 * each ledger row's bill amount and its stored CGST, SGST, IGST and Cess amounts, and turns those
 * amounts into rates shown in a calculation window. When the window hands back a non-empty list,
 * objTrans.BodyData is rebuilt in place: an advance row comes first when an Advance bill reference
 * was found, then one row per returned entry, each with a single new bill reference. Lookups go
 * through the class's objBLGen, objBLDate and objBLPref objects and the sError field. Every exit
 * jumps to one return, and the early exits are written to a log file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using DradeVel.DataStructs;
using DradeVel.BL;
using Focus.Common.DataStructs;
using FControls;
using Focus.TranSettings.DataStructs;
using Transactions = Focus.Transactions;

namespace DradeVel.UI
{
    public partial class ClsDradeVel
    {
        /// <summary>
        /// Returns true on the normal rebuild, on a declined prompt, on most skipped cases
        /// (unregistered company, account not customer or vendor, multi-row rules, missing shipping
        /// or preference data, voucher type not mapped) and when nothing is posted. Returns false
        /// when an exception is caught, or when the Place of Supply field, the Inclusive Tax field,
        /// the field mapping list or a body tax field is missing. Only objTrans is read and
        /// changed: on success its BodyData array and two header extra tags are replaced.
        /// </summary>
        public bool PostAdvanceTax(Focus.Transactions.DataStructs.Transaction objTrans, VWVoucherSettings objSettings, int iFieldId, string strFieldName, int iRowindex)
        {
            // Starts false, but nearly every exit assigns it before jumping to LastLine. The
            // fall-through path at the end of the method sets it to true.
            bool bHavetax = false;
            try
            {
                long iBillwiseReference = 0;
                int iProductId = 0;
                decimal dAmount = 0, dCGST = 0, dSGST = 0, dIGST = 0, dCess = 0;
                int iPOS = 0;
                string strCompGSTIN = "", strCompanyGSTIN = "";
                int iCompStateCode = 0;
                bool bILPosted = false, bAGAINSTADVPOSTED = false;
                decimal dAdvanceAmount = 0;
                string strBilwiseRef = string.Empty;
                int iRows = 0;
                int iShippingTag = -1, iStateid = 0;
                bool bDocChanged = false;
                int iAccountType = 0;
                bool bSaveStatus = true, bAgerement = false;
                string strShipping = string.Empty;
                bool bIsRegistered = false;
                // Company id comes from the WPF application's property bag. Convert.ToInt32 on a
                // null object yields 0, so an absent key gives company 0 rather than an exception.
                int iCmpid = Convert.ToInt32(Application.Current.Properties["CompId"]);

                // Gets one entry per ledger row that has a nonzero New or Against bill amount.
                // After the calculation window closes, this list is replaced by the one the window
                // exposes.
                List<ClsAdvanceTax> AdvanceTaxDetails = new List<ClsAdvanceTax>();

                // Reference to the original body array, captured before BodyData is reassigned
                // near the end. Its first row's extra fields become the template for every rebuilt
                // row.
                var arrBodyold = objTrans.BodyData;
                int iVtId = objTrans.Header.VoucherType;
                // Chooses which multi-row rule applies below. A new voucher may hold only one
                // ledger row, while an edited voucher may hold several rows as long as they share
                // one account.
                bool bEditing = objTrans.Header.Flags.Editing;

                iRows = ((objTrans.BodyData).Count());
                // Preference value read once here and later written into each new bill reference's
                // iCurrencyId.
                int iCalMethodID = CurrentData.get().GetPreferenceValue(Focus.TranSettings.DataStructs.PreferenceCategories.GSTCommon, (int)Focus.Transactions.UI.StaticResources.IDCommon.CalSelection);
                // Account code and Book of the first body row. Every rebuilt row and bill
                // reference reuses them, so the first row stands for the whole voucher.
                var iBodyId = objTrans.BodyData[0].Code;
                var dCurrencyCategory = objTrans.BodyData[0].Book;
                int iVocDate = objTrans.Header.Date;
                // A positive return means place-of-supply preferences exist. The call also fills
                // the ref arguments that the branches below read: bAgerement, strCompGSTIN,
                // strCompanyGSTIN, strShipping and iShippingTag.
                int iPOSMultiEntityID = objBLGen.GetPlaceofSupply(iVocDate, ref bAgerement, ref strCompGSTIN, ref strCompanyGSTIN, ref strShipping, ref iShippingTag, 0);

                // A non-positive id skips all processing and reaches the final else, which logs
                // and returns true.
                if (iPOSMultiEntityID > 0)
                {
                    // With the agreement flag set, registration is checked against strCompGSTIN
                    // and the first row's FATag. Without it, the check uses the fixed arguments
                    // "-1" and 0.
                    if (bAgerement == true)
                    {
                        // A strCompGSTIN of "-1" skips the check, leaving bIsRegistered false.
                        if (strCompGSTIN != "-1")
                        {

                            // A zero FATag only logs and leaves bIsRegistered false. For vouchers
                            // dated after the cutoff below, that ends processing with true.
                            int iFATag = objTrans.BodyData[0].FATag;
                            if (iFATag != 0)
                            {
                                bIsRegistered = objBLGen.AggregateTurnoverLY(iCmpid, strCompGSTIN, iFATag);
                            }
                            else
                            {
                                FConvert.LogFile("BeldaVikUI.log", DateTime.Now.ToString() + " PostAdvanceTax : FATag not found in voucher level ");
                            }
                        }
                    }
                    else
                    {
                        bIsRegistered = objBLGen.AggregateTurnoverLY(iCmpid, "-1", 0);
                    }
                    // A fixed cutoff date is parsed through objBLDate and turned into the same
                    // integer form as Header.Date, so the two can be compared directly.
                    Focus.Common.DataStructs.Date dcomGst = objBLDate.StringToDate("12-10-2017");
                    int icomGst = objBLDate.DateToInt(dcomGst);
                    // Only vouchers dated after the cutoff need a registered result. Vouchers on
                    // or before the cutoff carry on even when bIsRegistered is false.
                    if (iVocDate > icomGst)
                    {
                        if (bIsRegistered != true)
                        {
                            bHavetax = true;
                            goto LastLine;
                        }
                    }
                    // A first-row code of 0 skips the lookup and leaves iAccountType at 0. Either
                    // way, a result of 0 is treated as "not a customer or vendor account" and ends
                    // processing with true.
                    if (iBodyId != 0)
                    {
                        iAccountType = objBLGen.IsCustomerVendor(iBodyId);
                    }
                    if (iAccountType == 0)
                    {
                        FConvert.LogFile("BeldaVikUI.log", DateTime.Now.ToString() + " [ClsDradeVel] PostAdvanceTax : Selected Account is not customer/vendor type while calculate GST");
                        bHavetax = true;
                        goto LastLine;
                    }
                    // Single-row vouchers skip these account checks.
                    if (iRows > 1)
                    {    // Bill By BIll Account Check Same or not
                        bool bIsDifferAccount = false;
                        int iBillbybillid = 0, iIndex = 0;
                        int iBodyCount = 0;
                        string sRotrandom = string.Empty;
                        // Counts the ledger rows and flags any ledger row whose account differs
                        // from the previous ledger row's account. For codes 5, 5, 7,
                        // bIsDifferAccount is set at the third row. iIndex stays 0 until the first
                        // ledger row is seen, so that row is never compared with anything.
                        for (int i = 0; i < iRows; i++)
                        {
                            if (objTrans.BodyData[i].RowType == Focus.Common.DataStructs._RowType.AccLedger)
                            {
                                iBodyCount++;
                                iBillbybillid = objTrans.BodyData[i].Code;
                                if (iIndex > 0)
                                {
                                    if (iBillbybillid != iIndex)
                                    {
                                        bIsDifferAccount = true;
                                    }
                                }
                                iIndex = iBillbybillid;
                            }
                        }
                        // New voucher: a second ledger row aborts even when it has the same
                        // account. Editing: several rows pass only when they all share one
                        // account.
                        if (bEditing == false)
                        {
                            if (iBodyCount > 1)
                            {
                                bSaveStatus = false;
                                FConvert.LogFile("BeldaVikUI.log", DateTime.Now.ToString() + " [ClsDradeVel] PostAdvanceTax : Body records more than one not allowed in new voucher.");
                                bHavetax = true;
                                goto LastLine;
                            }
                        }
                        else
                        {
                            if (bIsDifferAccount)
                            {
                                bSaveStatus = false;
                                FConvert.LogFile("BeldaVikUI.log", DateTime.Now.ToString() + " [ClsDradeVel] PostAdvanceTax : Accounts are different in the Body.");
                                bHavetax = true;
                                goto LastLine;
                            }
                        }
                    }
                    // idt, strShippingPOS and iShiptag are filled by whichever shipping branch
                    // runs. strShippingType is only text appended to log messages, saying where
                    // the state came from.
                    int idt = 0;
                    string strShippingPOS = "", strShippingType = "";
                    int iShiptag = 0;
                    // Reads the place-of-supply settings again. Its ref outputs, especially
                    // strShipping and bAgerement, feed the shipping branches and the company-state
                    // step.
                    iPOSMultiEntityID = objBLGen.GetPlaceofSupply(iVocDate, ref bAgerement, ref strCompGSTIN, ref strCompanyGSTIN, ref strShipping, ref iShippingTag, 0);

                    if (iPOSMultiEntityID > 0)
                    {
                        strShippingType = "in Account master";
                        bool bShipMasterValidateGSTIN = false;
                        // The status picks the source of the shipping state: 0 is the account
                        // master, 1 is an inventory tag, 2 is a header field of the voucher. Any
                        // other value leaves strShippingPOS empty, which skips the state
                        // validation further down.
                        int iShippStatus = objBLGen.GetShippingDetails(ref bShipMasterValidateGSTIN);
                        if (iShippStatus == 0) // Information Master
                        {
                            // The account's stored state code is turned into its TIN through
                            // GetStateTIN. An empty code is passed as 0. With no account on the
                            // first row, the branch only logs and continues with an empty state.
                            if (iBodyId > 0)
                            {
                                strShippingPOS = objBLGen.GetAccountMasterStateCode(iBodyId);
                                strShippingPOS = Convert.ToString(objBLGen.GetStateTIN(strShippingPOS == "" ? 0 : Convert.ToInt32(strShippingPOS)));
                            }
                            else
                            {
                                FConvert.LogFile("BeldaVikUI.log", DateTime.Now.ToString() + " [ClsDradeVel] PostAdvanceTax : State is empty in selected Account account  ");
                            }
                        }
                        else if (iShippStatus == 1)         // Inventory Master
                        {
                            // strShipping carries the id of the shipping tag field as text. It is
                            // compared with tag column ids and tag entry ids below.
                            int iShippingFieldId = Convert.ToInt32(strShipping);
                            // The first row's InvTag is the first candidate for the shipping tag
                            // value.
                            iShiptag = objTrans.BodyData[0].InvTag;
                            if (iShiptag != 0)
                            {
                                // A zero inventory tag column means none is set up; the branch
                                // logs and ends processing with true.
                                int iTagColumnID = objBLGen.GetInventorytag();
                                if (iTagColumnID != 0)
                                {
                                    // When the voucher's inventory tag column is itself the
                                    // shipping field, InvTag already identifies the shipping
                                    // record and is looked up directly. Otherwise the shipping
                                    // value is searched for in the row's Tags.
                                    if (iTagColumnID == iShippingFieldId)
                                    {
                                        // Reads the sCode field of that shipping record, with
                                        // sError receiving any error text. The value "NA" makes
                                        // the code fall back to the account master state.
                                        string strshippingdetails = objBLGen.GetMasterTagFieldValue(iCmpid, iShippingFieldId, iShiptag, "sCode", ref sError);
                                        if (strshippingdetails == "NA")
                                        {
                                            if (iBodyId > 0)
                                            {
                                                strShippingPOS = objBLGen.GetAccountMasterStateCode(iBodyId);
                                                strShippingPOS = Convert.ToString(objBLGen.GetStateTIN(strShippingPOS == "" ? 0 : Convert.ToInt32(strShippingPOS)));
                                            }
                                            else
                                            {
                                                FConvert.LogFile("BeldaVikUI.log", DateTime.Now.ToString() + " [ClsDradeVel] PostAdvanceTax : State is empty in selected Account account");
                                            }
                                        }
                                        else
                                        {
                                            // A real code derives the state from the shipping
                                            // record through GetStateCodefromMultipleEntity, and
                                            // the log label becomes "in Shipping tag".
                                            strShippingPOS = GetStateCodefromMultipleEntity(iCmpid, iShippingFieldId, Convert.ToInt32(iShiptag));
                                            strShippingType = "in Shipping tag";
                                        }
                                        // Jumps straight to the company-state step. On this
                                        // inventory-column path, the shipping-state validation
                                        // below does not run.
                                        goto MultiEntityCheck;
                                    }
                                    else
                                    {
                                        // The last tag in row 0 whose ID equals the shipping field
                                        // wins. If none matches, iShiptag keeps the nonzero InvTag
                                        // value.
                                        for (int j = 0; j < (objTrans.BodyData[0].Tags).Count(); j++)
                                        {
                                            if (Convert.ToInt32(objTrans.BodyData[0].Tags[j].ID) == iShippingFieldId)
                                            {
                                                iShiptag = Convert.ToInt32(objTrans.BodyData[0].Tags[j].Tag);
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    FConvert.LogFile("BeldaVikUI.log", DateTime.Now.ToString() + " [ClsDradeVel] PostAdvanceTax : Shipping details tag is not defined in voucher level");
                                    bHavetax = true;
                                    goto LastLine;
                                }
                            }
                            else
                            {
                                // With InvTag 0, the shipping value must come from the row's Tags.
                                // If no tag matches, iShiptag stays 0 and the check below ends
                                // processing.
                                for (int j = 0; j < (objTrans.BodyData[0].Tags).Count(); j++)
                                {
                                    if (Convert.ToInt32(objTrans.BodyData[0].Tags[j].ID) == iShippingFieldId)
                                    {
                                        iShiptag = Convert.ToInt32(objTrans.BodyData[0].Tags[j].Tag);
                                    }
                                }
                            }
                            // Both 0 and -1 count as "no shipping tag selected". The lookup that
                            // follows mirrors the inventory-column path, including the "NA"
                            // fallback to the account master.
                            if (iShiptag != 0 && iShiptag != -1) // Salleser Master
                            {
                                string strShipdetails = objBLGen.GetMasterTagFieldValue(iCmpid, iShippingFieldId, iShiptag, "sCode", ref sError);
                                if (strShipdetails == "NA")
                                {
                                    if (iBodyId > 0)
                                    {
                                        strShippingPOS = objBLGen.GetAccountMasterStateCode(iBodyId);
                                        strShippingPOS = Convert.ToString(objBLGen.GetStateTIN(strShippingPOS == "" ? 0 : Convert.ToInt32(strShippingPOS)));
                                    }
                                    else
                                    {
                                        FConvert.LogFile("BeldaVikUI.log", DateTime.Now.ToString() + " [ClsDradeVel] PostAdvanceTax : State is empty in selected account");
                                    }
                                }
                                else
                                {
                                    strShippingPOS = GetStateCodefromMultipleEntity(iCmpid, iShippingFieldId, Convert.ToInt32(iShiptag));
                                    strShippingType = "in Shipping tag";
                                }
                            }
                            else
                            {
                                FConvert.LogFile("BeldaVikUI.log", DateTime.Now.ToString() + " [ClsDradeVel] PostAdvanceTax : Shipping details tag is not defined in voucher level ");
                                bHavetax = true;
                                goto LastLine;
                            }
                        }
                        else if (iShippStatus == 2) // Voucher Level
                        {
                            // Header field id of StateName; header lookups here pass 1 and body
                            // lookups pass 0. IDIsBillFirstAttributes is OR-ed in so the id can be
                            // compared with HeaderExtra IDs.
                            int TagFieldIDState = objBLGen.getFieldId(iCmpid, iVtId, "StateName", 1);
                            int TagFieldIDStateFlag = TagFieldIDState;
                            TagFieldIDState = (TagFieldIDState | (int)Focus.Transactions.UI.StaticResources.DefaultFieldIDs.IDIsBillFirstAttributes);
                            // Tests the copy taken before the flag was added, so a lookup result
                            // of 0 still reads as "field not defined".
                            if (TagFieldIDStateFlag == 0)
                            {
                                FConvert.LogFile("BeldaVikUI.log", DateTime.Now.ToString() + " [ClsDradeVel] PostAdvanceTax : State fileld is not defined in voucher level ");
                                bHavetax = true;
                                goto LastLine;
                            }
                            // The last matching header field wins. idt stays 0 when the field is
                            // absent or holds no state, and that ends processing with true.
                            for (int hID = 0; hID < (objTrans.HeaderExtra).Count(); hID++)   // Header Extra Field
                            {
                                if (objTrans.HeaderExtra[hID].ID == TagFieldIDState)
                                {
                                    idt = Convert.ToInt32(objTrans.HeaderExtra[hID].Tag);
                                }
                            }
                            if (idt > 0)
                            {
                                strShippingPOS = Convert.ToString(objBLGen.GetStateTIN(idt));
                                strShippingType = "in Voucher level";
                            }
                            else
                            {
                                FConvert.LogFile("BeldaVikUI.log", DateTime.Now.ToString() + " [ClsDradeVel] PostAdvanceTax : State is not select in voucher level");
                                bHavetax = true;
                                goto LastLine;
                            }
                        }
                        // An empty strShippingPOS skips the validation instead of failing. This
                        // happens, for example, when the first row has no account, or when the
                        // status is outside 0 to 2.
                        if (!string.IsNullOrWhiteSpace(strShippingPOS))
                        {
                            // The GSTIN argument is empty, so only the state code is checked
                            // against the voucher date. Any non-empty message ends processing with
                            // true, and the log names where the state came from.
                            string ssError = objBLGen.ValidateGSTINTIN_Damanand_Diu(iVocDate, "", Convert.ToInt32(strShippingPOS));
                            if (!string.IsNullOrEmpty(ssError))
                            {
                                FConvert.LogFile("BeldaVikUI.log", DateTime.Now.ToString() + " [ClsDradeVel] PostAdvanceTax : " + ssError + strShippingType);
                                bHavetax = true;
                                goto LastLine;
                            }

                        }
                    }
                    else
                    {
                        // Second place-of-supply read returned no preferences.
                        FConvert.LogFile("BeldaVikUI.log", DateTime.Now.ToString() + " [ClsDradeVel] PostAdvanceTax : No data available in Preferences ");
                        bHavetax = true;
                        goto LastLine;
                    }
                // Reached by falling through from the shipping checks, and also directly from the
                // inventory-column branch.
                MultiEntityCheck:
                    if (bAgerement == true)
                    {
                        // Without agreement, or with strCompGSTIN equal to "-1", strCompanyGSTIN
                        // keeps the value GetPlaceofSupply wrote into it.
                        if (strCompGSTIN != "-1")
                        {
                            int iFATag = objTrans.BodyData[0].FATag;
                            if (iFATag != 0)
                            {
                                // strCompGSTIN is used here as a field id, and the first row's
                                // FATag selects the record. The result replaces strCompanyGSTIN
                                // and is validated the same way as the shipping state.
                                strCompanyGSTIN = GetStateCodefromMultipleEntity(iCmpid, Convert.ToInt32(strCompGSTIN), iFATag);
                                if (!string.IsNullOrWhiteSpace(strCompanyGSTIN))
                                {
                                    string ssError = objBLGen.ValidateGSTINTIN_Damanand_Diu(iVocDate, "", Convert.ToInt32(strCompanyGSTIN));
                                    if (!string.IsNullOrEmpty(ssError))
                                    {
                                        FConvert.LogFile("BeldaVikUI.log", DateTime.Now.ToString() + " [ClsDradeVel] ISIGSTPOS : " + ssError + "in Multi Entity Tag");
                                        bHavetax = true;
                                        goto LastLine;
                                    }
                                }

                            }
                            else
                            {
                                FConvert.LogFile("BeldaVikUI.log", DateTime.Now.ToString() + " [ClsDradeVel] PostAdvanceTax : FATag not found in voucher level ");
                            }
                        }
                    }
                    // iCompStateCode stays 0 when no company state text was found. Non-numeric
                    // text makes Convert.ToInt32 throw, and the catch returns false.
                    if (strCompanyGSTIN.Trim() != string.Empty)
                    {
                        iCompStateCode = Convert.ToInt32(strCompanyGSTIN);
                    }


                    List<int> lstVouchers = new List<int>();
                    // Voucher types mapped for advance tax for this company. When null comes back,
                    // sError holds the reason, which is logged.
                    lstVouchers = objBLPref.GetVouchersmappingAT(iCmpid, iVtId, ref sError);

                    if (lstVouchers == null)
                    {
                        FConvert.LogFile("BeldaVikUI.log", DateTime.Now.ToString() + " [ClsDradeVel] PostAdvanceTax : " + sError);
                        bHavetax = true;
                        goto LastLine;
                    }
                    if (lstVouchers.Count() <= 0)
                    {
                        FConvert.LogFile("BeldaVikUI.log", DateTime.Now.ToString() + " [ClsDradeVel] PostAdvanceTax : Voucher does not mapped in preferences level.");
                        bHavetax = true;
                        goto LastLine;
                    }
                    else
                    {
                        // Only the first list entry equal to this voucher type does the work; the
                        // break at the end of its block stops the loop. If no entry matches, the
                        // loop runs out and the method falls through to return true.
                        for (int i = 0; i < lstVouchers.Count(); i++)
                        {
                            if (lstVouchers[i] == iVtId)
                            {
                                // Place of Supply and Inclusive Tax are header fields (last
                                // argument 1). Unlike most earlier checks, a missing field here
                                // returns false.
                                int TagPOS = objBLGen.getFieldId(iCmpid, iVtId, "PlaceofSupply", 1);
                                int TagFlag = TagPOS;
                                if (TagFlag == 0)
                                {
                                    FConvert.LogFile("BeldaVikUI.log", DateTime.Now.ToString() + " [ClsDradeVel] PostAdvanceTax : Place of Supply field is not defined.");
                                    bHavetax = false;
                                    goto LastLine;
                                }
                                // The flag is added only after the zero test, so the test sees the
                                // raw lookup result. TagPOS and TagInclField are then compared
                                // with HeaderExtra IDs when reading and writing the header.
                                TagPOS = (TagPOS | (int)Focus.Transactions.UI.StaticResources.DefaultFieldIDs.IDIsBillFirstAttributes);
                                int TagInclField = objBLGen.getFieldId(iCmpid, iVtId, "InclusiveTax", 1);
                                int TagInclFlag = TagInclField;
                                if (TagInclFlag == 0)
                                {
                                    FConvert.LogFile("BeldaVikUI.log", DateTime.Now.ToString() + " [ClsDradeVel] PostAdvanceTax : Inclusive Tax field is not defined.");
                                    bHavetax = false;
                                    goto LastLine;
                                }
                                TagInclField = (TagInclField | (int)Focus.Transactions.UI.StaticResources.DefaultFieldIDs.IDIsBillFirstAttributes);
                                // Field mapping rows for the "Advance Tax" section of this voucher
                                // type. A null list is logged with sError and returns false.
                                List<GSTFieldsMapping> lstFieldMapping = new BLPreferences().GetVoucherMappingDatabyVtBt(iCmpid, iVtId, "Advance Tax", ref sError);

                                if (lstFieldMapping == null)
                                {
                                    FConvert.LogFile("BeldaVikUI.log", DateTime.Now.ToString() + " [ClsDradeVel] PostAdvanceTax : " + sError);
                                    bHavetax = false;
                                    goto LastLine;
                                }
                                string sTagBodyCGST = string.Empty, sTagBodySGST = string.Empty, sTagBodyIGST = string.Empty, sTagBodyCess = string.Empty;
                                // Drops duplicates that share the field name, column and table,
                                // keeping the first of each group. Then keeps only the four tax
                                // parameter codes.
                                lstFieldMapping = lstFieldMapping.GroupBy(x => new { x.sFocusFieldName, x.sColumn, x.sTableName }).Select(y => y.First()).ToList();
                                lstFieldMapping = lstFieldMapping.Where(x => x.sParameterName == "crt" || x.sParameterName == "srt" || x.sParameterName == "irt" || x.sParameterName == "csrt").ToList();
                                // At least four mappings are required. The first mapping of each
                                // code supplies the body column name: crt for CGST, srt for SGST,
                                // irt for IGST and csrt for Cess.
                                if (lstFieldMapping.Count() > 3)
                                {
                                    sTagBodyCGST = (lstFieldMapping.Where(x => x.sParameterName == "crt").ToList())[0].sColumn;
                                    sTagBodySGST = (lstFieldMapping.Where(x => x.sParameterName == "srt").ToList())[0].sColumn;
                                    sTagBodyIGST = (lstFieldMapping.Where(x => x.sParameterName == "irt").ToList())[0].sColumn;
                                    sTagBodyCess = (lstFieldMapping.Where(x => x.sParameterName == "csrt").ToList())[0].sColumn;
                                }
                                else
                                {
                                    FConvert.LogFile("BeldaVikUI.log", DateTime.Now.ToString() + " [ClsDradeVel] PostAdvanceTax : 1.Voucher fields are not mapped correctly.");
                                    bHavetax = true;
                                    goto LastLine;
                                }
                                // A blank column name counts as mis-mapped and ends processing
                                // with true.
                                if (string.IsNullOrWhiteSpace(sTagBodyCGST) || string.IsNullOrWhiteSpace(sTagBodySGST) || string.IsNullOrWhiteSpace(sTagBodyIGST) || string.IsNullOrWhiteSpace(sTagBodyCess))
                                {
                                    FConvert.LogFile("BeldaVikUI.log", DateTime.Now.ToString() + " [ClsDradeVel] PostAdvanceTax : 2.Voucher fields are not mapped correctly.");
                                    bHavetax = true;
                                    goto LastLine;
                                }
                                // Body field ids (last argument 0). Each raw id is kept before
                                // IDIsBodyAttributes is OR-ed in, and the zero checks below test
                                // the raw copies. The flagged ids are what the BodyExtra IDs are
                                // compared with.
                                int TagBCGSTID = objBLGen.getFieldId(iCmpid, iVtId, sTagBodyCGST, 0);
                                int TagBCGST = TagBCGSTID;
                                TagBCGSTID = (TagBCGST | (int)Focus.Transactions.UI.StaticResources.DefaultFieldIDs.IDIsBodyAttributes);
                                int TagBSGSTID = objBLGen.getFieldId(iCmpid, iVtId, sTagBodySGST, 0);
                                int TagBSGST = TagBSGSTID;
                                TagBSGSTID = (TagBSGSTID | (int)Focus.Transactions.UI.StaticResources.DefaultFieldIDs.IDIsBodyAttributes);
                                int TagBIGSTID = objBLGen.getFieldId(iCmpid, iVtId, sTagBodyIGST, 0);
                                int TagBIGST = TagBIGSTID;
                                TagBIGSTID = (TagBIGSTID | (int)Focus.Transactions.UI.StaticResources.DefaultFieldIDs.IDIsBodyAttributes);
                                int TagBCessID = objBLGen.getFieldId(iCmpid, iVtId, sTagBodyCess, 0);
                                int TagBCess = TagBCessID;
                                TagBCessID = (TagBCessID | (int)Focus.Transactions.UI.StaticResources.DefaultFieldIDs.IDIsBodyAttributes);
                                // The Item field is flagged the same way but has no zero check.
                                // When no body extra matches it, iProductId keeps the value it
                                // already had.
                                int TagItemID = objBLGen.getFieldId(iCmpid, iVtId, "Item", 0);
                                TagItemID = (TagItemID | (int)Focus.Transactions.UI.StaticResources.DefaultFieldIDs.IDIsBodyAttributes);
                                if (TagBCGST == 0)
                                {
                                    FConvert.LogFile("BeldaVikUI.log", DateTime.Now.ToString() + " [ClsDradeVel] PostAdvanceTax : CGST field is not defined in body.");
                                    bHavetax = false;
                                    goto LastLine;
                                }
                                if (TagBSGST == 0)
                                {
                                    FConvert.LogFile("BeldaVikUI.log", DateTime.Now.ToString() + " [ClsDradeVel] PostAdvanceTax : SGST field is not defined in body.");
                                    bHavetax = false;
                                    goto LastLine;
                                }
                                if (TagBIGST == 0)
                                {
                                    FConvert.LogFile("BeldaVikUI.log", DateTime.Now.ToString() + " [ClsDradeVel] PostAdvanceTax : IGST field is not defined in body.");
                                    bHavetax = false;
                                    goto LastLine;
                                }
                                if (TagBCess == 0)
                                {
                                    FConvert.LogFile("BeldaVikUI.log", DateTime.Now.ToString() + " [ClsDradeVel] PostAdvanceTax : Cess field is not defined in body.");
                                    bHavetax = false;
                                    goto LastLine;
                                }
                                //================= Multiple Billallocation Amount Validation ===================//
                                List<IDNameTag> lstadjamount = new List<IDNameTag>();

                                // First pass over the ledger rows: records each row's bill amount
                                // and whether it has a New or Against reference. Rows of any other
                                // type are left out of lstadjamount.
                                for (int iRow = 0; iRow < iRows; iRow++)
                                {
                                    if (objTrans.BodyData[iRow].RowType == Focus.Common.DataStructs._RowType.AccLedger)
                                    {
                                        // The flag and amount are reset per row so each entry in
                                        // lstadjamount says whether that row had any New or Against
                                        // reference, and holds that row's own amount.
                                        bILPosted = false;
                                        dAmount = 0;
                                        // A New reference replaces the running amount, while
                                        // Against adds to it, so their order matters. Against 300
                                        // then Against 200 gives 500; New 1000 then Against 200
                                        // gives 1200; Against 200 then New 1000 gives 1000.
                                        for (int j = 0; j < objTrans.BodyData[iRow].BillwiseData.Count(); j++)
                                        {
                                            if (objTrans.BodyData[iRow].BillwiseData != null)
                                            {
                                                iBillwiseReference = (objTrans.BodyData[iRow].BillwiseData[j].iRefType);
                                                if (iBillwiseReference == (long)Focus.Transactions.DataStructs.ReferenceType.New)
                                                {
                                                    dAmount = objTrans.BodyData[iRow].BillwiseData[j].mBATDBaseCurrency;  //Bill Amount
                                                    bILPosted = true;
                                                }
                                                else if (iBillwiseReference == (long)Focus.Transactions.DataStructs.ReferenceType.Against)
                                                {
                                                    dAmount = dAmount + objTrans.BodyData[iRow].BillwiseData[j].mBATDBaseCurrency;   //Bill Amount
                                                    bILPosted = true;
                                                }
                                                else if (iBillwiseReference == (long)Focus.Transactions.DataStructs.ReferenceType.Advance)
                                                {
                                                    // Advance amounts are not summed. dAdvanceAmount is
                                                    // not reset per row, so the last Advance reference
                                                    // seen in any ledger row decides it.
                                                    dAdvanceAmount = objTrans.BodyData[iRow].BillwiseData[j].mAAIDBaseCurrency;   //Advance Amount
                                                    bAGAINSTADVPOSTED = true;
                                                }
                                            }
                                        }
                                        // The amount and flag are stored as strings in IDNameTag
                                        // and parsed back in the second pass. Id keeps the body
                                        // row index so the row's extra fields can be found again.
                                        lstadjamount.Add(new IDNameTag { Id = iRow, Name = Convert.ToString(dAmount), Tag = Convert.ToString(bILPosted) });
                                    }
                                }
                                // The prompt appears only when at least one row has a New or
                                // Against reference. Answering No ends processing with true before
                                // anything changes. With no such row, no entries are built later
                                // and the method falls through to return true.
                                if (lstadjamount.Where(x => Convert.ToBoolean(x.Tag)).Count() > 0)
                                {
                                    var result = FMessageBox.Show("Do you want to calculate GST?", "BeldaVik", MessageBoxButton.YesNo, MessageBoxImage.Question);
                                    if (result == MessageBoxResult.No)
                                    {
                                        bHavetax = true;
                                        goto LastLine;
                                    }
                                }
                                List<ClsAdvanceTax> Agerementtaxlist = new List<ClsAdvanceTax>();
                                List<int> lstAdvRowID = new List<int>();
                                // Second pass, by position in lstadjamount rather than by body
                                // row. Rows without a New or Against reference are logged and
                                // skipped, rows with a zero amount are logged, and every other row
                                // yields one ClsAdvanceTax entry.
                                for (int j = 0; j < lstadjamount.Count; j++)
                                {
                                    dAmount = Convert.ToDecimal(lstadjamount[j].Name);
                                    bILPosted = Convert.ToBoolean(lstadjamount[j].Tag);
                                    if (bILPosted == false)
                                    {
                                        FConvert.LogFile("BeldaVikUI.log", DateTime.Now.ToString() + " [ClsDradeVel] PostAdvanceTax : Billwise Adjustment does not allowed at row " + j.ToString());
                                        continue;
                                    }
                                    // Check the amount not equal to zero
                                    if (dAmount != 0)
                                    {
                                        // The tax amounts and their total are reset for each row.
                                        // iPOS, iStateid and iProductId are not reset, so a row
                                        // lacking those fields reuses the previous row's values.
                                        dCGST = 0; dSGST = 0; dIGST = 0; dCess = 0; decimal dTotalAmountBodyExtra = 0;
                                        //Get Header Data
                                        for (int hID = 0; hID < (objTrans.HeaderExtra).Count(); hID++)   // Header Extra Field
                                        {
                                            // The header Place of Supply holds a state master id,
                                            // which is converted to a TIN. Only positive tags
                                            // replace iPOS.
                                            if (objTrans.HeaderExtra[hID].ID == TagPOS)
                                            {
                                                if (Convert.ToInt32(objTrans.HeaderExtra[hID].Tag) > 0)
                                                {
                                                    iPOS = Convert.ToInt32(objTrans.HeaderExtra[hID].Tag);
                                                    iPOS = objBLGen.GetStateTIN(iPOS);
                                                }
                                            }
                                            if (objTrans.HeaderExtra[hID].ID == TagInclField)
                                            {
                                                // The Inclusive Tax header value is kept in
                                                // iStateid. A value of 1 selects the inclusive
                                                // formulas below, and the value is written back to
                                                // the header when posting.
                                                iStateid = Convert.ToInt32(objTrans.HeaderExtra[hID].Tag);
                                            }
                                        }
                                        // Get Body body extra
                                        for (int bID = 0; bID < (objTrans.BodyData[lstadjamount[j].Id].BodyExtra).Count(); bID++)// For body extra field
                                        {
                                            // Reads this ledger row's stored tax amounts and adds
                                            // them up. For an inclusive amount, that sum is the
                                            // tax part that gets removed to find the base.
                                            if (objTrans.BodyData[lstadjamount[j].Id].BodyExtra[bID].ID == TagBCGSTID)
                                            {
                                                dCGST = Convert.ToDecimal(objTrans.BodyData[lstadjamount[j].Id].BodyExtra[bID].Tag);
                                                dTotalAmountBodyExtra = dTotalAmountBodyExtra + dCGST;
                                            }
                                            if (objTrans.BodyData[lstadjamount[j].Id].BodyExtra[bID].ID == TagBSGSTID)
                                            {
                                                dSGST = Convert.ToDecimal(objTrans.BodyData[lstadjamount[j].Id].BodyExtra[bID].Tag);
                                                dTotalAmountBodyExtra = dTotalAmountBodyExtra + dSGST;
                                            }
                                            if (objTrans.BodyData[lstadjamount[j].Id].BodyExtra[bID].ID == TagBIGSTID)
                                            {
                                                dIGST = Convert.ToDecimal(objTrans.BodyData[lstadjamount[j].Id].BodyExtra[bID].Tag);
                                                dTotalAmountBodyExtra = dTotalAmountBodyExtra + dIGST;
                                            }
                                            if (objTrans.BodyData[lstadjamount[j].Id].BodyExtra[bID].ID == TagBCessID)
                                            {
                                                dCess = Convert.ToDecimal(objTrans.BodyData[lstadjamount[j].Id].BodyExtra[bID].Tag);
                                                dTotalAmountBodyExtra = dTotalAmountBodyExtra + dCess;
                                            }
                                            if (objTrans.BodyData[lstadjamount[j].Id].BodyExtra[bID].ID == TagItemID)
                                            {
                                                iProductId = Convert.ToInt32(objTrans.BodyData[lstadjamount[j].Id].BodyExtra[bID].Tag);
                                            }
                                        }
                                        // Calculation tax from percentage
                                        if (iStateid == 1)
                                        {
                                            if (dCGST != 0)
                                                dCGST = Math.Round(dCGST / (dAmount - dTotalAmountBodyExtra) * 100, 2);
                                            if (dSGST != 0)
                                                dSGST = Math.Round(dSGST / (dAmount - dTotalAmountBodyExtra) * 100, 2);
                                            if (dIGST != 0)
                                                dIGST = Math.Round(dIGST / (dAmount - dTotalAmountBodyExtra) * 100, 2);
                                            if (dCess != 0)
                                                dCess = Math.Round(dCess / (dAmount - dTotalAmountBodyExtra) * 100, 2);
                                        }
                                        else
                                        {
                                            if (dCGST != 0)
                                                dCGST = Math.Round(dCGST * 100 / dAmount, 2);
                                            if (dSGST != 0)
                                                dSGST = Math.Round(dSGST * 100 / dAmount, 2);
                                            if (dIGST != 0)
                                                dIGST = Math.Round(dIGST * 100 / dAmount, 2);
                                            if (dCess != 0)
                                                dCess = Math.Round(dCess * 100 / dAmount, 2);
                                        }
                                        //Create object to assign the tax authority
                                        ClsAdvanceTax objClsAdvanceTax = new ClsAdvanceTax();
                                        bDocChanged = true;
                                        objClsAdvanceTax.iDocDate = objTrans.Header.Date;
                                        objClsAdvanceTax.iCompStateCode = iCompStateCode;
                                        objClsAdvanceTax.iShippingPOS = Convert.ToInt32(strShippingPOS);
                                        objClsAdvanceTax.iStateCode = iPOS;
                                        objClsAdvanceTax.iInclusiveTax = iStateid;
                                        objClsAdvanceTax.iProduct = iProductId;
                                        objClsAdvanceTax.CGST = dCGST;
                                        objClsAdvanceTax.SGST = dSGST;
                                        objClsAdvanceTax.IGST = dIGST;
                                        objClsAdvanceTax.Cess = dCess;
                                        objClsAdvanceTax.dAmount = dAmount;
                                        AdvanceTaxDetails.Add(objClsAdvanceTax);
                                    }
                                    else
                                    {
                                        FConvert.LogFile("BeldaVikUI.log", DateTime.Now.ToString() + " [ClsDradeVel] PostAdvanceTax : Amount not defined at row." + j.ToString());
                                    }
                                }

                                // The window opens only when at least one entry was built and the
                                // first row has an account. Otherwise the method falls through to
                                // return true.
                                if (AdvanceTaxDetails.Count > 0 && iBodyId > 0)
                                {
                                    // Opened modally. After it closes, the list it exposes
                                    // replaces AdvanceTaxDetails and drives the posting. A null or
                                    // empty list leaves objTrans untouched and the method returns
                                    // true.
                                    wndCalculateAdvanceTax objwndADT = new wndCalculateAdvanceTax(AdvanceTaxDetails, iVtId, bDocChanged, bSaveStatus);
                                    objwndADT.ShowDialog();
                                    AdvanceTaxDetails = objwndADT.lstCalTaxDetails;
                                    if (AdvanceTaxDetails != null && AdvanceTaxDetails.Count() > 0)
                                    {
                                        int iOldFATag = objTrans.BodyData[0].FATag;
                                        int iOldInvTag = objTrans.BodyData[0].InvTag;
                                        int iOldCurrencyId = objTrans.BodyData[0].CurrencyId;
                                        IdNamePair[] arrOldTags = objTrans.BodyData[0].Tags;
                                        List<IdNamePair> lstOldTags = arrOldTags.ToList();
                                        // Copy of the old row references, taken before BodyData is
                                        // replaced. The account, tags and bill data of old row 0
                                        // stay reachable through it after the array is swapped.
                                        List<Transactions.DataStructs.TransBody> lstBodyOld = objTrans.BodyData.ToList();
                                        // Extra-field template for every new row, taken from the
                                        // original first row.
                                        List<IdNamePair> arrBodyExtraold = arrBodyold[0].BodyExtra.ToList();
                                        // One row per returned entry, plus one leading advance row
                                        // when an advance amount was found. Two entries and an
                                        // advance give three rows.
                                        int iNewRowCount = AdvanceTaxDetails.Count;
                                        if (dAdvanceAmount > 0)
                                            iNewRowCount++;
                                        // Replaces the body array. From here on, objTrans.BodyData
                                        // holds only the new rows, and iBodyRow is the next free
                                        // slot.
                                        objTrans.BodyData = new Focus.Transactions.DataStructs.TransBody[iNewRowCount];
                                        int iBodyRow = 0;
                                        //To assign the tax authority Values
                                        for (int j = 0; j < AdvanceTaxDetails.Count; j++)
                                        {
                                            // The entry's rates are turned back into amounts.
                                            // Exclusive tax = amount * rate / 100, so 1000 at 9
                                            // gives 90.00.
                                            dAmount = AdvanceTaxDetails[j].dAmount;
                                            dCGST = AdvanceTaxDetails[j].CGST;
                                            dCGST = Math.Round(dAmount * (dCGST / 100), 2);

                                            dSGST = AdvanceTaxDetails[j].SGST;
                                            dSGST = Math.Round(dAmount * (dSGST / 100), 2);

                                            dIGST = AdvanceTaxDetails[j].IGST;
                                            dIGST = Math.Round(dAmount * (dIGST / 100), 2);

                                            dCess = AdvanceTaxDetails[j].Cess;
                                            dCess = Math.Round(dAmount * (dCess / 100), 2);

                                            decimal dOrgAmt = dAmount;
                                            // Divisor for inclusive amounts: 100 plus all four
                                            // rates. CGST 9 and SGST 9 give 118.
                                            decimal dTotalTaxPer = Math.Round(100 + AdvanceTaxDetails[j].CGST + AdvanceTaxDetails[j].SGST + AdvanceTaxDetails[j].IGST + AdvanceTaxDetails[j].Cess, 2);
                                            // Inclusive entries recompute each tax as amount *
                                            // rate / total, replacing the exclusive values above.
                                            // 1180 * 9 / 118 gives 90.00.
                                            if (AdvanceTaxDetails[j].iInclusiveTax == 1)
                                            {


                                                dCGST = Math.Round((dOrgAmt * AdvanceTaxDetails[j].CGST) / dTotalTaxPer, 2);
                                                dSGST = Math.Round((dOrgAmt * AdvanceTaxDetails[j].SGST) / dTotalTaxPer, 2);
                                                dIGST = Math.Round((dOrgAmt * AdvanceTaxDetails[j].IGST) / dTotalTaxPer, 2);
                                                dCess = Math.Round((dOrgAmt * AdvanceTaxDetails[j].Cess) / dTotalTaxPer, 2);
                                            }
                                            // The header Place of Supply and Inclusive Tax are
                                            // written only once, from the first entry. States and
                                            // flags of later entries do not reach the header.
                                            if (j == 0)
                                            {
                                                for (int hID = 0; hID < (objTrans.HeaderExtra).Count(); hID++)
                                                {
                                                    if (objTrans.HeaderExtra[hID].ID == TagPOS)
                                                    {
                                                        // The TIN stored in the entry is converted back into
                                                        // a state master id, because the header field holds
                                                        // master ids.
                                                        objTrans.HeaderExtra[hID].Tag = objBLGen.GetPOSStateiMasterId(AdvanceTaxDetails[j].iStateCode); //Place of Supply
                                                    }
                                                    if (objTrans.HeaderExtra[hID].ID == TagInclField)
                                                    {
                                                        objTrans.HeaderExtra[hID].Tag = AdvanceTaxDetails[j].iInclusiveTax;//Inclusive Tax Field
                                                    }
                                                }
                                            }
                                            // For the first entry, when an advance amount exists,
                                            // the loop body runs twice. The first pass builds row
                                            // 0 and then turns it into the advance row; the second
                                            // pass builds the entry's own row at index 1. In every
                                            // other case it runs once.
                                            bool bAdvanceRow = false;
                                            do
                                            {
                                                #region Advance Datail Posting

                                                // Each new row copies the account, tags, FATag,
                                                // InvTag, currency and Book from the old first row.
                                                objTrans.BodyData[iBodyRow] = new Focus.Transactions.DataStructs.TransBody();
                                                objTrans.BodyData[iBodyRow].Book = dCurrencyCategory;
                                                objTrans.BodyData[iBodyRow].FATag = lstBodyOld[0].FATag;
                                                objTrans.BodyData[iBodyRow].InvTag = lstBodyOld[0].InvTag;
                                                objTrans.BodyData[iBodyRow].CurrencyId = lstBodyOld[0].CurrencyId;
                                                objTrans.BodyData[iBodyRow].Code = lstBodyOld[0].Code;
                                                objTrans.BodyData[iBodyRow].Tags = lstBodyOld[0].Tags;
                                                // One new extra field per template field. Template
                                                // IDs are compared with IDIsBodyAttributes added, so
                                                // a stored ID matches whether or not it already
                                                // carries that flag.
                                                objTrans.BodyData[iBodyRow].BodyExtra = new IdNamePair[(arrBodyExtraold).Count()];
                                                for (int iBodyE = 0; iBodyE < (arrBodyExtraold).Count(); iBodyE++)
                                                {
                                                    objTrans.BodyData[iBodyRow].BodyExtra[iBodyE] = new IdNamePair();
                                                    if (TagBCGSTID == (arrBodyExtraold[iBodyE].ID | (int)Focus.Transactions.UI.StaticResources.DefaultFieldIDs.IDIsBodyAttributes))
                                                    {
                                                        int iNewTagBCGSTID = objBLGen.getFieldId(iCmpid, iVtId, sTagBodyCGST, 0);
                                                        objTrans.BodyData[iBodyRow].BodyExtra[iBodyE].ID = TagBCGSTID;
                                                        objTrans.BodyData[iBodyRow].BodyExtra[iBodyE].Tag = dCGST;
                                                    }
                                                    else if (TagBSGSTID == (arrBodyExtraold[iBodyE].ID | (int)Focus.Transactions.UI.StaticResources.DefaultFieldIDs.IDIsBodyAttributes))
                                                    {
                                                        objTrans.BodyData[iBodyRow].BodyExtra[iBodyE].ID = TagBSGSTID;
                                                        objTrans.BodyData[iBodyRow].BodyExtra[iBodyE].Tag = dSGST;
                                                    }
                                                    else if (TagBIGSTID == (arrBodyExtraold[iBodyE].ID | (int)Focus.Transactions.UI.StaticResources.DefaultFieldIDs.IDIsBodyAttributes))
                                                    {
                                                        objTrans.BodyData[iBodyRow].BodyExtra[iBodyE].ID = TagBIGSTID;
                                                        objTrans.BodyData[iBodyRow].BodyExtra[iBodyE].Tag = dIGST;
                                                    }
                                                    else if (TagBCessID == (arrBodyExtraold[iBodyE].ID | (int)Focus.Transactions.UI.StaticResources.DefaultFieldIDs.IDIsBodyAttributes))
                                                    {
                                                        objTrans.BodyData[iBodyRow].BodyExtra[iBodyE].ID = TagBCessID;
                                                        objTrans.BodyData[iBodyRow].BodyExtra[iBodyE].Tag = dCess;
                                                    }
                                                    else if (TagItemID == (arrBodyExtraold[iBodyE].ID | (int)Focus.Transactions.UI.StaticResources.DefaultFieldIDs.IDIsBodyAttributes))
                                                    {
                                                        objTrans.BodyData[iBodyRow].BodyExtra[iBodyE].ID = TagItemID;
                                                        objTrans.BodyData[iBodyRow].BodyExtra[iBodyE].Tag = AdvanceTaxDetails[j].iProduct;
                                                    }
                                                    else if (j == 0 && dAdvanceAmount <= 0)
                                                    {
                                                        // Fields other than the taxes and the item keep the
                                                        // template's value, found by looking up the flagged
                                                        // ID in the template.
                                                        objTrans.BodyData[iBodyRow].BodyExtra[iBodyE].ID = arrBodyExtraold[iBodyE].ID | (int)Focus.Transactions.UI.StaticResources.DefaultFieldIDs.IDIsBodyAttributes;
                                                        objTrans.BodyData[iBodyRow].BodyExtra[iBodyE].Tag = (((arrBodyExtraold).Where(x => x.ID == (arrBodyExtraold[iBodyE].ID | (int)Focus.Transactions.UI.StaticResources.DefaultFieldIDs.IDIsBodyAttributes)).ToList())[0]).Tag;
                                                    }
                                                    else
                                                    {
                                                        objTrans.BodyData[iBodyRow].BodyExtra[iBodyE].ID = arrBodyExtraold[iBodyE].ID | (int)Focus.Transactions.UI.StaticResources.DefaultFieldIDs.IDIsBodyAttributes;
                                                        objTrans.BodyData[iBodyRow].BodyExtra[iBodyE].Tag = (((arrBodyExtraold).Where(x => x.ID == (arrBodyExtraold[iBodyE].ID | (int)Focus.Transactions.UI.StaticResources.DefaultFieldIDs.IDIsBodyAttributes)).ToList())[0]).Tag;
                                                    }
                                                }
                                                // Amounts[0] gets the amount and Amounts[1] its
                                                // negation, and OriginalAmounts mirrors them. For
                                                // the advance row, these are overwritten just below.
                                                objTrans.BodyData[iBodyRow].OrigAmount = dAmount;
                                                objTrans.BodyData[iBodyRow].Amounts[0] = dAmount;
                                                objTrans.BodyData[iBodyRow].Amounts[1] = -dAmount;
                                                objTrans.BodyData[iBodyRow].OriginalAmounts[0] = dAmount;
                                                objTrans.BodyData[iBodyRow].OriginalAmounts[1] = -dAmount;
                                                #endregion
                                                #region Advance Amount Posting

                                                // True only on the very first pass when an advance
                                                // amount exists. On the second pass iBodyRow is 1,
                                                // so the do-while stops.
                                                bAdvanceRow = (j == 0 && iBodyRow == 0 && dAdvanceAmount > 0);
                                                if (bAdvanceRow)
                                                {
                                                    // Replaces the extra fields just built. The advance
                                                    // row carries zero tax amounts and the first entry's
                                                    // product, with all other fields taken from the
                                                    // template.
                                                    objTrans.BodyData[iBodyRow].BodyExtra = new IdNamePair[(arrBodyExtraold).Count()];
                                                    for (int iBodyE = 0; iBodyE < (arrBodyExtraold).Count(); iBodyE++)
                                                    {
                                                        objTrans.BodyData[iBodyRow].BodyExtra[iBodyE] = new IdNamePair();
                                                        if (TagBCGSTID == (arrBodyExtraold[iBodyE].ID | (int)Focus.Transactions.UI.StaticResources.DefaultFieldIDs.IDIsBodyAttributes))
                                                        {
                                                            int iNewTagBCGSTID = objBLGen.getFieldId(iCmpid, iVtId, sTagBodyCGST, 0);
                                                            objTrans.BodyData[iBodyRow].BodyExtra[iBodyE].ID = TagBCGSTID;
                                                            objTrans.BodyData[iBodyRow].BodyExtra[iBodyE].Tag = 0;
                                                        }
                                                        else if (TagBSGSTID == (arrBodyExtraold[iBodyE].ID | (int)Focus.Transactions.UI.StaticResources.DefaultFieldIDs.IDIsBodyAttributes))
                                                        {
                                                            objTrans.BodyData[iBodyRow].BodyExtra[iBodyE].ID = TagBSGSTID;
                                                            objTrans.BodyData[iBodyRow].BodyExtra[iBodyE].Tag = 0;
                                                        }
                                                        else if (TagBIGSTID == (arrBodyExtraold[iBodyE].ID | (int)Focus.Transactions.UI.StaticResources.DefaultFieldIDs.IDIsBodyAttributes))
                                                        {
                                                            objTrans.BodyData[iBodyRow].BodyExtra[iBodyE].ID = TagBIGSTID;
                                                            objTrans.BodyData[iBodyRow].BodyExtra[iBodyE].Tag = 0;
                                                        }
                                                        else if (TagBCessID == (arrBodyExtraold[iBodyE].ID | (int)Focus.Transactions.UI.StaticResources.DefaultFieldIDs.IDIsBodyAttributes))
                                                        {
                                                            objTrans.BodyData[iBodyRow].BodyExtra[iBodyE].ID = TagBCessID;
                                                            objTrans.BodyData[iBodyRow].BodyExtra[iBodyE].Tag = 0;
                                                        }
                                                        else if (TagItemID == (arrBodyExtraold[iBodyE].ID | (int)Focus.Transactions.UI.StaticResources.DefaultFieldIDs.IDIsBodyAttributes))
                                                        {
                                                            objTrans.BodyData[iBodyRow].BodyExtra[iBodyE].ID = TagItemID;
                                                            objTrans.BodyData[iBodyRow].BodyExtra[iBodyE].Tag = AdvanceTaxDetails[j].iProduct;
                                                        }
                                                        else
                                                        {
                                                            objTrans.BodyData[iBodyRow].BodyExtra[iBodyE].ID = arrBodyExtraold[iBodyE].ID | (int)Focus.Transactions.UI.StaticResources.DefaultFieldIDs.IDIsBodyAttributes;
                                                            objTrans.BodyData[iBodyRow].BodyExtra[iBodyE].Tag = (((arrBodyExtraold).Where(x => x.ID == (arrBodyExtraold[iBodyE].ID | (int)Focus.Transactions.UI.StaticResources.DefaultFieldIDs.IDIsBodyAttributes)).ToList())[0]).Tag;
                                                        }
                                                    }

                                                    // The advance row's amounts are the advance amount,
                                                    // not the entry amount.
                                                    objTrans.BodyData[iBodyRow].OrigAmount = dAdvanceAmount;
                                                    objTrans.BodyData[iBodyRow].Amounts[0] = dAdvanceAmount;
                                                    objTrans.BodyData[iBodyRow].Amounts[1] = -dAdvanceAmount;
                                                    objTrans.BodyData[iBodyRow].OriginalAmounts[0] = dAdvanceAmount;
                                                    objTrans.BodyData[iBodyRow].OriginalAmounts[1] = -dAdvanceAmount;
                                                    // Row 0's only bill reference is the first
                                                    // Advance-type reference of the old first row,
                                                    // carried over as it was.
                                                    objTrans.BodyData[0].BillwiseData = new Focus.Transactions.DataStructs.BillAdjustment[1];
                                                    objTrans.BodyData[0].BillwiseData[0] = (((lstBodyOld[0].BillwiseData).Where(x => x.iRefType == (byte)Focus.Transactions.DataStructs.ReferenceType.Advance)).ToList())[0];
                                                    // Moves to the next slot, so the second pass builds
                                                    // the entry's own row there.
                                                    iBodyRow++;
                                                }
                                                #endregion
                                            } while (bAdvanceRow);

                                            #region Bill Amount Posting


                                            // Each entry row gets exactly one new bill reference,
                                            // with most values copied from the old first row's
                                            // first bill reference. On the advance path this is
                                            // the row at index 1, not the advance row.
                                            objTrans.BodyData[iBodyRow].BillwiseData = new Focus.Transactions.DataStructs.BillAdjustment[1];
                                            objTrans.BodyData[iBodyRow].BillwiseData[0] = new Focus.Transactions.DataStructs.BillAdjustment();
                                            objTrans.BodyData[iBodyRow].BillwiseData[0].BillBaseInfo = lstBodyOld[0].BillwiseData[0].BillBaseInfo;
                                            objTrans.BodyData[iBodyRow].BillwiseData[0].CurrentRow = lstBodyOld[0].BillwiseData[0].CurrentRow;
                                            objTrans.BodyData[iBodyRow].BillwiseData[0].MaintainInInviceCurrency = lstBodyOld[0].BillwiseData[0].MaintainInInviceCurrency;
                                            objTrans.BodyData[iBodyRow].BillwiseData[0].NegetiveAmount = lstBodyOld[0].BillwiseData[0].NegetiveAmount;
                                            objTrans.BodyData[iBodyRow].BillwiseData[0].OriginalAmount = lstBodyOld[0].BillwiseData[0].OriginalAmount;
                                            objTrans.BodyData[iBodyRow].BillwiseData[0].PaymentTerm = lstBodyOld[0].BillwiseData[0].PaymentTerm;
                                            objTrans.BodyData[iBodyRow].BillwiseData[0].Select = lstBodyOld[0].BillwiseData[0].Select;
                                            objTrans.BodyData[iBodyRow].BillwiseData[0].dActualDiscountAmount = lstBodyOld[0].BillwiseData[0].dActualDiscountAmount;
                                            objTrans.BodyData[iBodyRow].BillwiseData[0].dDiscountAmount = lstBodyOld[0].BillwiseData[0].dDiscountAmount;
                                            objTrans.BodyData[iBodyRow].BillwiseData[0].dDiscountPercentage = lstBodyOld[0].BillwiseData[0].dDiscountPercentage;
                                            objTrans.BodyData[iBodyRow].BillwiseData[0].dDueDate = lstBodyOld[0].BillwiseData[0].dDueDate;
                                            objTrans.BodyData[iBodyRow].BillwiseData[0].iAPTag = lstBodyOld[0].BillwiseData[0].iAPTag;
                                            objTrans.BodyData[iBodyRow].BillwiseData[0].iARTag = lstBodyOld[0].BillwiseData[0].iARTag;
                                            // iAccount takes the old first row's Book, iCode its
                                            // account, and iCurrencyId the preference value read
                                            // at the start.
                                            objTrans.BodyData[iBodyRow].BillwiseData[0].iAccount = dCurrencyCategory;
                                            objTrans.BodyData[iBodyRow].BillwiseData[0].iBodyId = 0;
                                            objTrans.BodyData[iBodyRow].BillwiseData[0].iCode = iBodyId;
                                            objTrans.BodyData[iBodyRow].BillwiseData[0].iCurrencyId = iCalMethodID;
                                            objTrans.BodyData[iBodyRow].BillwiseData[0].iFlag = lstBodyOld[0].BillwiseData[0].iFlag;
                                            objTrans.BodyData[iBodyRow].BillwiseData[0].iLocalCurrencyId = lstBodyOld[0].BillwiseData[0].iLocalCurrencyId;
                                            objTrans.BodyData[iBodyRow].BillwiseData[0].iMasterTypeId = 0;
                                            objTrans.BodyData[iBodyRow].BillwiseData[0].iPayAccountId = lstBodyOld[0].BillwiseData[0].iPayAccountId;
                                            // The reference number and text are cleared, and
                                            // iRefType is set to 0, which the code marks as the
                                            // new type. The bill amounts become the entry amount.
                                            objTrans.BodyData[iBodyRow].BillwiseData[0].iRef = 0;
                                            objTrans.BodyData[iBodyRow].BillwiseData[0].iRefType = 0; //new type
                                            objTrans.BodyData[iBodyRow].BillwiseData[0].iTag = lstBodyOld[0].BillwiseData[0].iTag;
                                            objTrans.BodyData[iBodyRow].BillwiseData[0].iYearId = lstBodyOld[0].BillwiseData[0].iYearId;
                                            objTrans.BodyData[iBodyRow].BillwiseData[0].mAAdIDBaseCurrency = lstBodyOld[0].BillwiseData[0].mAAdIDBaseCurrency;
                                            objTrans.BodyData[iBodyRow].BillwiseData[0].mAAdIDInvoiceCurrency = lstBodyOld[0].BillwiseData[0].mAAdIDInvoiceCurrency;
                                            objTrans.BodyData[iBodyRow].BillwiseData[0].mAAdIDLocalCurrency = lstBodyOld[0].BillwiseData[0].mAAdIDLocalCurrency;
                                            objTrans.BodyData[iBodyRow].BillwiseData[0].mAAIDBaseCurrency = lstBodyOld[0].BillwiseData[0].mAAIDBaseCurrency;
                                            objTrans.BodyData[iBodyRow].BillwiseData[0].mAAIDInvoiceCurrency = lstBodyOld[0].BillwiseData[0].mAAIDInvoiceCurrency;
                                            objTrans.BodyData[iBodyRow].BillwiseData[0].mAAIDLocalCurrency = lstBodyOld[0].BillwiseData[0].mAAIDLocalCurrency;
                                            objTrans.BodyData[iBodyRow].BillwiseData[0].mBAIDConversionRate = lstBodyOld[0].BillwiseData[0].mBAIDConversionRate;
                                            objTrans.BodyData[iBodyRow].BillwiseData[0].mBAIDInvoiceCurrency = lstBodyOld[0].BillwiseData[0].mBAIDInvoiceCurrency;
                                            objTrans.BodyData[iBodyRow].BillwiseData[0].mBAIDLocalConversionRate = lstBodyOld[0].BillwiseData[0].mBAIDLocalConversionRate;
                                            objTrans.BodyData[iBodyRow].BillwiseData[0].mBAIDLocalCurrency = lstBodyOld[0].BillwiseData[0].mBAIDLocalCurrency;
                                            objTrans.BodyData[iBodyRow].BillwiseData[0].mBATDBaseCurrency = dAmount;
                                            objTrans.BodyData[iBodyRow].BillwiseData[0].mBATDBillCurrency = dAmount;
                                            objTrans.BodyData[iBodyRow].BillwiseData[0].mBATDConversionRate = lstBodyOld[0].BillwiseData[0].mBATDConversionRate;
                                            objTrans.BodyData[iBodyRow].BillwiseData[0].mBATDLocalConversionRate = lstBodyOld[0].BillwiseData[0].mBATDLocalConversionRate;
                                            objTrans.BodyData[iBodyRow].BillwiseData[0].mBATDLocalCurrency = lstBodyOld[0].BillwiseData[0].mBATDLocalCurrency;
                                            objTrans.BodyData[iBodyRow].BillwiseData[0].mExchangeDifference = lstBodyOld[0].BillwiseData[0].mExchangeDifference;
                                            objTrans.BodyData[iBodyRow].BillwiseData[0].sNarration = lstBodyOld[0].BillwiseData[0].sNarration;
                                            objTrans.BodyData[iBodyRow].BillwiseData[0].sReference = "";
                                            // Moves past this entry's row. After the last entry,
                                            // iBodyRow equals the length of the new array.
                                            iBodyRow++;
                                            #endregion
                                        }

                                        // The rebuilt voucher stays in objTrans for the caller,
                                        // and the method returns true.
                                        bHavetax = true;
                                        goto LastLine;

                                    }
                                }
                                // Reached when no entries were built or the window returned none.
                                // It ends the mapping loop and falls through to return true.
                                break;
                            }
                        }
                    }
                }
                else
                {
                    // First place-of-supply read returned no preferences.
                    FConvert.LogFile("BeldaVikUI.log", DateTime.Now.ToString() + "  PostAdvanceTax : No data available in Preferences ");
                    bHavetax = true;
                    goto LastLine;
                }
            }
            catch (Exception excep)
            {
                // Any exception, including format or index errors from the conversions and lookups
                // above, is shown, logged and returns false. A body rebuild already under way
                // stays as it was left in objTrans.
                FMessageBox.Show(excep.Message, "BeldaVik", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("BeldaVikUI.log", DateTime.Now.ToString() + " [ClsDradeVel] PostAdvanceTax : " + excep.Message);
                bHavetax = false;
                goto LastLine;

            }
            // Reached only when the try block finishes without a jump, for example when the
            // voucher type is not mapped or nothing was posted. The catch path jumps past this
            // line and keeps false.
            bHavetax = true;
        LastLine:
            return bHavetax;
        }



    }
}
