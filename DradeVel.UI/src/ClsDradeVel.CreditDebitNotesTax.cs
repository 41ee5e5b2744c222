/*
 * Builds the tax lines of a credit or debit note voucher. It first checks that the voucher type is
 * mapped to a note section and that the needed header and body fields exist. It then turns the tax
 * amounts on each posting row back into percentage rates, lets the user review them in a modal
 * dialog, and rewrites the transaction's header extras and body rows from the dialog's result.
 * Field definitions come back as plain ids, so header ids are ORed with bit 26 and body ids with
 * bit 24 to match the IDs held in HeaderExtra and BodyExtra. The first mapping's section name and
 * the BL_General.bCrDrNewPopup switch decide which fields are read, which dialog opens and what is
 * written back. iCDTax picks the debit-note mapping when it is 1, otherwise the credit-note
 * mapping, and also sets the sign of the amounts written to each row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using FControls;
using Focus.Common.DataStructs;
using DradeVel.BL;
using DradeVel.DataStructs;
using Focus.TranSettings.DataStructs;
using Focus.Transactions.DataStructs;

namespace DradeVel.UI
{
    public partial class ClsDradeVel
    {
        #region CreditNotes/DebitNotes Taxes

        /// <summary>
        /// Returns true when the voucher is suspended, when no single matching mapping applies,
        /// when some fields are missing, and after a completed rebuild. Returns false when the
        /// Inclusive Tax, GST component or Type of Purchase fields are missing, when a supply note
        /// type or invoice check fails, or when anything throws. objTrans is changed in place, but
        /// only on the path that reaches the dialog and produces entries.
        /// </summary>
        private bool PostCreditDebitNotesTax(Focus.Transactions.DataStructs.Transaction objTrans, Focus.TranSettings.DataStructs.VWVoucherSettings objSettings, int iFieldId, string strFieldName, int iRowindex, int iCDTax)
        {
            try
            {
                // A suspended voucher is left as it is and reported as success, before any
                // preference or field lookup is made.
                if (objTrans.Header.Flags.Suspended)
                    return true;

                #region Declaration
                // Working values shared by the reading, dialog and rebuild stages. The tax
                // variables hold amounts while rows are read, then rates after conversion, then
                // amounts again during the rebuild.
                int iParty = 0;
                int iCode = 0;

                // Note amount of the row currently being read; in the inclusive case it can have
                // taxes added back before the rates are derived.
                decimal dCurBalAmt = 0;
                decimal dCGST = 0;
                decimal dSGST = 0;
                decimal dIGST = 0;
                decimal dCess = 0;

                int iCompNature = 0;
                int iPlaceofSupply = 0;
                bool bInclusiveTax = false;
                int iInclusiveTax = 0;
                string sInvNo = string.Empty;
                int idt = 0;
                decimal dInvValue = 0;
                // Flagged id of the Place of Supply header field, used both to read the header
                // value and to write the dialog's state code back.
                int iDestLinkTagId = 0;
                int iInclusiveTaxTagId = 0;
                bool bISWE = false;
                bool banuEdit = false;
                // One entry per posting row. It is filled from the voucher, handed to the dialog
                // and replaced by the dialog's edited list, and its count sets how many body rows
                // the voucher ends with.
                List<ClsNotesTaxRates> lstNoteValues = new List<ClsNotesTaxRates>();
                int iTaggedReasonNote = 0;
                int iNoteSupplyType = 0;

                int iCompId = Convert.ToInt32(Application.Current.Properties["CompId"]);
                int iCDVchType = objTrans.Header.VoucherType;
                int iCDPreFId = CurrentData.get().GetPreferenceValue(PreferenceCategories.VchSpecificPref, 10);

                // banuEdit is passed to both dialogs; the same Editing flag later decides whether
                // the stored Inclusive Tax value is kept.
                banuEdit = objTrans.Header.Flags.Editing;
                //CDNote Return Entry
                int iCDVchLinkId = objBLPref.IsSalesorPurRtns(iCompId, iCDVchType);
                // A positive link id from IsSalesorPurRtns marks the voucher type as a return
                // entry. Such entries take the supply-note validation branch below and leave the
                // method there.
                if (iCDVchLinkId > 0) bISWE = true;

                // Collects every flagged header and body field id that is resolved below.
                List<int> lstPostPropertyIds = new List<int>();
                List<CLsCreditNotesBT> lstCreditNotes = new List<CLsCreditNotesBT>();
                #endregion

                // iCDTax == 1 reads the debit-note mapping for this voucher type and any other
                // value reads the credit-note mapping. sError is filled by reference and is logged
                // if the result is null.
                if (iCDTax == 1)
                    lstCreditNotes = objBLPref.GetVouchersmappingDebitNotes(iCompId, iCDVchType, ref sError);
                else
                    lstCreditNotes = objBLPref.GetVouchersmappingCreditNotes(iCompId, iCDVchType, ref sError);

                // Posting settings per body field for this voucher type. Their bDebitAcctToPost
                // flags decide whether tax amounts are added back to the row amount when rates are
                // derived, or deducted from it when amounts are rebuilt, in the inclusive case.
                List<AccountToPost> chkAcctToPost = objBLGen.GetBodyFieldsPostAccounts(iCDVchType, ref sError);

                // A null mapping list is logged with sError at the end; an empty list falls
                // through to return true with nothing changed.
                if (lstCreditNotes != null)
                {
                    if (lstCreditNotes.Count() > 0)
                    {
                        // Only the first mapping's section name is read, and it drives every sales
                        // and purchase branch below: "CN-Sales", "DN-Sales", "CN-Purchase" or
                        // "DN-Purchase".
                        string sCreditNotes = lstCreditNotes[0].sSectionName;
                        #region Common
                        // Return entries are only validated here. Both outcomes of this block
                        // return, so tax generation below runs only for voucher types that are not
                        // return-linked.
                        if (bISWE)
                        {
                            #region Validation for Supply Note Type

                            // The tag list asks for 'inum','idt','val','SupplyNoteType'. If the
                            // SupplyNoteType field is not defined, the tag check below fails and
                            // the "not exist" message is shown.
                            List<IDNameTag> lstHeaderFldsR = objBLGen.GetFieldsId(iCompId, iCDVchType, "'inum','idt','val','SupplyNoteType'", 1);
                            string strAlertMssg = string.Empty;

                            // Only CN-Sales and DN-Sales sections are checked. A sales section
                            // whose voucher type lacks the Supply Note Type field gets the "not
                            // exist" message.
                            if (sCreditNotes == "CN-Sales" || sCreditNotes == "DN-Sales")
                            {
                                if (lstHeaderFldsR.Where(y => y.Tag == "SupplyNoteType").ToList().Count() > 0)
                                {
                                    // The header extra ID is the field id ORed with 2 << 25, which
                                    // equals 1 << 26, the same flag applied to header ids later.
                                    // If the voucher carries no such header extra, no message is
                                    // set and the check passes.
                                    List<IdNamePair> lstHeaderExtra = objTrans.HeaderExtra.Where(x => x.ID == (lstHeaderFldsR.Where(y => y.Tag == "SupplyNoteType").ToList()[0].Id | (2 << 25))).ToList();
                                    if (lstHeaderExtra.Count > 0)
                                    {
                                        decimal iSNType = 0;
                                        string SNType = Convert.ToString(lstHeaderExtra[0].Tag);
                                        // TryParse leaves iSNType at 0 for a blank or non-numeric
                                        // tag, so those count as not selected, just as 0 or a
                                        // negative value does.
                                        decimal.TryParse(SNType, out iSNType);
                                        if (iSNType <= 0)
                                        {
                                            strAlertMssg = "Supply Note Type is not selected.";
                                        }
                                    }
                                }
                                else
                                {
                                    strAlertMssg = "Supply Note Type field is not exist in header.";
                                }
                            }

                            // Sections other than CN-Sales and DN-Sales never set a message, so
                            // they return true here with the voucher unchanged.
                            if (!string.IsNullOrEmpty(strAlertMssg))
                            {
                                FMessageBox.Show(strAlertMssg, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                                return false;
                            }
                            else
                            {
                                return true;
                            }

                            #endregion
                        }

                        //Generate CN/DN Taxes
                        iParty = objTrans.BodyData[0].Book;
                        // The party comes from the first body row's Book. Without it the user is
                        // told, and true is returned with nothing generated.
                        if (iParty <= 0)
                        {
                            FMessageBox.Show("Customer/Vendor selection is madatory.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                            return true;
                        }
                        // Same check for the first row's account code; the code is read again for
                        // each row in the rate loop.
                        iCode = objTrans.BodyData[0].Code;
                        if (iCode <= 0)
                        {
                            FMessageBox.Show("Account selection is madatory.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                            return true;
                        }

                        // Preferences are fetched for the current company and year; only the new
                        // sales dialog receives this object.
                        GSTPreferences objPref = new GSTPreferences();
                        int iYearId = GetiYearID.iYearID;
                        objPref = objBLPref.GetPreferencesDetails(iCompId, iYearId, ref sError);
                        if (objPref != null)
                        {
                            // When a credit/debit id and a tag are configured and the first row
                            // carries a positive FATag, iStateName is replaced by the master id
                            // that GetMEPOSMasterId returns for that tag value. Otherwise the
                            // stored name stays.
                            if (objPref.iCDId > 0)
                            {
                                if (objPref.iTag > 0)
                                {
                                    int iStateTag = objTrans.BodyData[0].FATag;
                                    if (iStateTag > 0)
                                        objPref.iStateName = objBLGen.GetMEPOSMasterId(iCompId, objPref.iTag, iStateTag, ref sError);
                                }
                            }
                        }

                        #region Validation

                        // The call with trailing 1 supplies header fields and the one with 0
                        // supplies body fields, as their later matching against HeaderExtra and
                        // BodyExtra shows. Each item pairs a Tag with a field Id.
                        List<IDNameTag> lstHeaderFlds = objBLGen.GetFieldsId(iCompId, iCDVchType, "'PlaceofSupply','inum','idt','val','InclusiveTax','SupplyNoteType','ReasonForIssuingNote'", 1);
                        List<IDNameTag> lstBodyFlds = objBLGen.GetFieldsId(iCompId, iCDVchType, "'crt','srt','irt','csrt','TypeofPurchase','InvoiceNo','InvoiceDate','Item','CDUnits','OtherCharges','GSTRate'", 0);

                        // Ordered list of flagged body field ids. It becomes the BodyExtra layout
                        // of any row created during the rebuild, one slot per entry.
                        List<IDNameTag> lstSelectionList = new List<IDNameTag>();

                        // A missing Place of Supply, invoice number/date/value or Reason field is
                        // logged and ends the method with true, leaving the voucher unchanged.
                        if (lstHeaderFlds.Where(y => y.Tag == "PlaceofSupply").ToList().Count <= 0)
                        {
                            FConvert.LogFile("Focus8GSTUI.log", System.DateTime.Now + " [ClsDradeVel] PostCNotesTax : Place of Supply field is not defined.");
                            return true;
                        }
                        if (lstHeaderFlds.Where(y => y.Tag == "inum").ToList().Count <= 0 || lstHeaderFlds.Where(y => y.Tag == "idt").ToList().Count <= 0 || lstHeaderFlds.Where(y => y.Tag == "val").ToList().Count <= 0)
                        {
                            FConvert.LogFile("Focus8GSTUI.log", System.DateTime.Now + " [ClsDradeVel] PostCNotesTax : Invoice No or Invoice Date or Invoice Value fields are not defined.");
                            return true;
                        }
                        // A missing Inclusive Tax field, unlike the checks above, returns false.
                        if (lstHeaderFlds.Where(y => y.Tag == "InclusiveTax").ToList().Count <= 0)
                        {
                            FConvert.LogFile("Focus8GSTUI.log", System.DateTime.Now + " [ClsDradeVel] PostCNotesTax : Inclusive Tax field is not defined.");
                            return false;
                        }
                        if (lstHeaderFlds.Where(y => y.Tag == "ReasonForIssuingNote").ToList().Count <= 0)
                        {
                            FConvert.LogFile("Focus8GSTUI.log", System.DateTime.Now + " [ClsDradeVel] PostCNotesTax : Reason For IssuingNote field is not defined.");
                            return true;
                        }

                        // Each of the four GST component body fields, crt, srt, irt and csrt, must
                        // exist; a missing one is logged and returns false.
                        if (lstBodyFlds.Where(y => y.Tag == "crt").ToList().Count <= 0)
                        {
                            FConvert.LogFile("Focus8GSTUI.log", System.DateTime.Now + " [ClsDradeVel] PostCNotesTax : CGST field is not defined.");
                            return false;
                        }
                        if (lstBodyFlds.Where(y => y.Tag == "srt").ToList().Count <= 0)
                        {
                            FConvert.LogFile("Focus8GSTUI.log", System.DateTime.Now + " [ClsDradeVel] PostCNotesTax: SGST field is not defined.");
                            return false;
                        }
                        if (lstBodyFlds.Where(y => y.Tag == "irt").ToList().Count <= 0)
                        {
                            FConvert.LogFile("Focus8GSTUI.log", System.DateTime.Now + " [ClsDradeVel] PostCNotesTax: IGST field is not defined.");
                            return false;
                        }
                        if (lstBodyFlds.Where(y => y.Tag == "csrt").ToList().Count <= 0)
                        {
                            FConvert.LogFile("Focus8GSTUI.log", System.DateTime.Now + " [ClsDradeVel] PostCNotesTax: Cess field is not defined.");
                            return false;
                        }
                        // Purchase sections need Type of Purchase, and its absence returns false.
                        // Other sections need Supply Note Type only when the new popup is on, and
                        // its absence returns true.
                        if (sCreditNotes == "CN-Purchase" || sCreditNotes == "DN-Purchase")
                        {
                            if (lstBodyFlds.Where(y => y.Tag == "TypeofPurchase").ToList().Count <= 0)
                            {
                                FConvert.LogFile("Focus8GSTUI.log", System.DateTime.Now + " [ClsDradeVel] PostCNotesTax: Type of Purchase field is not defined.");
                                return false;
                            }
                        }
                        else
                        {
                            if (DradeVel.BL.BL_General.bCrDrNewPopup)
                            {
                                if (lstHeaderFlds.Where(y => y.Tag == "SupplyNoteType").ToList().Count <= 0)
                                {
                                    FConvert.LogFile("Focus8GSTUI.log", System.DateTime.Now + " [ClsDradeVel] PostCNotesTax : Supply Note Type field is not defined.");
                                    return true;
                                }
                            }
                        }

                        #endregion

                        // Header ids get bit 26 so they equal HeaderExtra IDs; for example, field
                        // id 5 becomes 5 | 67108864 = 67108869. These [0] lookups find an item
                        // because the tags were checked above.
                        iDestLinkTagId = lstHeaderFlds.Where(y => y.Tag == "PlaceofSupply").ToList()[0].Id;
                        iDestLinkTagId = iDestLinkTagId | (1 << 26);
                        lstPostPropertyIds.Add(iDestLinkTagId);

                        int iInvNoTagId = lstHeaderFlds.Where(y => y.Tag == "inum").ToList()[0].Id;
                        iInvNoTagId = iInvNoTagId | (1 << 26);
                        lstPostPropertyIds.Add(iInvNoTagId);

                        int iInvDateTagId = lstHeaderFlds.Where(y => y.Tag == "idt").ToList()[0].Id;
                        iInvDateTagId = iInvDateTagId | (1 << 26);
                        lstPostPropertyIds.Add(iInvDateTagId);

                        int iInvValueTagId = lstHeaderFlds.Where(y => y.Tag == "val").ToList()[0].Id;
                        iInvValueTagId = iInvValueTagId | (1 << 26);
                        lstPostPropertyIds.Add(iInvValueTagId);

                        // Optional header ids stay 0 when not resolved. Supply Note Type is
                        // resolved only with the new popup on; Reason was validated, so it is
                        // always found.
                        int iNoteSupplyTypeTagId = 0;
                        int iReasonForNoteTagId = 0;

                        if (DradeVel.BL.BL_General.bCrDrNewPopup)
                        {
                            if (lstHeaderFlds.Where(y => y.Tag == "SupplyNoteType").ToList().Count > 0)
                            {
                                iNoteSupplyTypeTagId = lstHeaderFlds.Where(y => y.Tag == "SupplyNoteType").ToList()[0].Id;
                                iNoteSupplyTypeTagId = iNoteSupplyTypeTagId | (1 << 26);
                            }
                        }

                        if (lstHeaderFlds.Where(y => y.Tag == "ReasonForIssuingNote").ToList().Count > 0)
                        {
                            iReasonForNoteTagId = lstHeaderFlds.Where(y => y.Tag == "ReasonForIssuingNote").ToList()[0].Id;
                            iReasonForNoteTagId = iReasonForNoteTagId | (1 << 26);
                        }

                        // Body field ids, flagged below with bit 24. Any id left at 0 belongs to a
                        // field that is not configured or not used by this section.
                        int iFieldCGST = 0;
                        int iFieldSGST = 0;
                        int iFieldIGST = 0;
                        int iFieldCess = 0;
                        int iTypeofPurchaseTagId = 0;
                        int iInvoiceTagId = 0;
                        int iLnDtTagId = 0;
                        int iProductTagId = 0;
                        int iCDUnitsTagId = 0;
                        int iOtherChargesTagId = 0;
                        int iGSTRateTagId = 0;

                        // Sets up the Inclusive Tax header id and the body field layout. The order
                        // in which ids enter lstSelectionList is the order of BodyExtra slots in
                        // newly created rows.
                        if (!bISWE)
                        {
                            iInclusiveTaxTagId = lstHeaderFlds.Where(y => y.Tag == "InclusiveTax").ToList()[0].Id;
                            iInclusiveTaxTagId = iInclusiveTaxTagId | (1 << 26);
                            lstPostPropertyIds.Add(iInclusiveTaxTagId);

                            //Body fields
                            // C,S,I tax
                            iFieldCGST = lstBodyFlds.Where(y => y.Tag == "crt").ToList()[0].Id;
                            // Body ids get bit 24 to equal BodyExtra IDs; for example, body field
                            // id 12 becomes 12 | 16777216 = 16777228.
                            iFieldCGST = iFieldCGST | (1 << 24);
                            lstPostPropertyIds.Add(iFieldCGST);
                            lstSelectionList.Add(new IDNameTag { Id = iFieldCGST, Name = "crt" });

                            iFieldSGST = lstBodyFlds.Where(y => y.Tag == "srt").ToList()[0].Id;
                            iFieldSGST = iFieldSGST | (1 << 24);
                            lstPostPropertyIds.Add(iFieldSGST);
                            lstSelectionList.Add(new IDNameTag { Id = iFieldSGST, Name = "srt" });

                            iFieldIGST = lstBodyFlds.Where(y => y.Tag == "irt").ToList()[0].Id;
                            iFieldIGST = iFieldIGST | (1 << 24);
                            lstPostPropertyIds.Add(iFieldIGST);
                            lstSelectionList.Add(new IDNameTag { Id = iFieldIGST, Name = "irt" });

                            iFieldCess = lstBodyFlds.Where(y => y.Tag == "csrt").ToList()[0].Id;
                            iFieldCess = iFieldCess | (1 << 24);
                            lstPostPropertyIds.Add(iFieldCess);
                            lstSelectionList.Add(new IDNameTag { Id = iFieldCess, Name = "csrt" });

                            // Purchase sections add Type of Purchase, validated above so [0] is
                            // found, and also add Item when the voucher type defines it.
                            if (sCreditNotes == "CN-Purchase" || sCreditNotes == "DN-Purchase")
                            {
                                //Type of Purchase
                                iTypeofPurchaseTagId = lstBodyFlds.Where(y => y.Tag == "TypeofPurchase").ToList()[0].Id;
                                iTypeofPurchaseTagId = iTypeofPurchaseTagId | (1 << 24);
                                lstPostPropertyIds.Add(iTypeofPurchaseTagId);
                                lstSelectionList.Add(new IDNameTag { Id = iTypeofPurchaseTagId, Name = "TypeofPurchase" });

                                if (lstBodyFlds.Where(y => y.Tag == "Item").ToList().Count > 0)
                                {
                                    //Item
                                    iProductTagId = lstBodyFlds.Where(y => y.Tag == "Item").ToList()[0].Id;
                                    iProductTagId = iProductTagId | (1 << 24);
                                    lstSelectionList.Add(new IDNameTag { Id = iProductTagId, Name = "Item" });
                                }
                            }

                            // With the new popup on a sales section, the optional line-level
                            // invoice number, invoice date, item, units and other charges are
                            // added. Each is skipped if the voucher type does not define it.
                            if (DradeVel.BL.BL_General.bCrDrNewPopup)
                            {
                                if (sCreditNotes == "CN-Sales" || sCreditNotes == "DN-Sales")
                                {
                                    //Invoice No
                                    if (lstBodyFlds.Where(y => y.Tag == "InvoiceNo").ToList().Count > 0)
                                    {
                                        iInvoiceTagId = lstBodyFlds.Where(y => y.Tag == "InvoiceNo").ToList()[0].Id;
                                        iInvoiceTagId = iInvoiceTagId | (1 << 24);
                                        lstSelectionList.Add(new IDNameTag { Id = iInvoiceTagId, Name = "InvoiceNo" });
                                    }

                                    //Invoice date
                                    if (lstBodyFlds.Where(y => y.Tag == "InvoiceDate").ToList().Count > 0)
                                    {
                                        iLnDtTagId = lstBodyFlds.Where(y => y.Tag == "InvoiceDate").ToList()[0].Id;
                                        iLnDtTagId = iLnDtTagId | (1 << 24);
                                        lstSelectionList.Add(new IDNameTag { Id = iLnDtTagId, Name = "InvoiceDate" });
                                    }

                                    //Item
                                    if (lstBodyFlds.Where(y => y.Tag == "Item").ToList().Count > 0)
                                    {
                                        iProductTagId = lstBodyFlds.Where(y => y.Tag == "Item").ToList()[0].Id;
                                        iProductTagId = iProductTagId | (1 << 24);
                                        lstSelectionList.Add(new IDNameTag { Id = iProductTagId, Name = "Item" });
                                    }

                                    //Qty and units
                                    if (lstBodyFlds.Where(y => y.Tag == "CDUnits").ToList().Count > 0)
                                    {
                                        iCDUnitsTagId = lstBodyFlds.Where(y => y.Tag == "CDUnits").ToList()[0].Id;
                                        iCDUnitsTagId = iCDUnitsTagId | (1 << 24);
                                        lstSelectionList.Add(new IDNameTag { Id = iCDUnitsTagId, Name = "CDUnits" });
                                    }

                                    //Other Charges
                                    if (lstBodyFlds.Where(y => y.Tag == "OtherCharges").ToList().Count > 0)
                                    {
                                        iOtherChargesTagId = lstBodyFlds.Where(y => y.Tag == "OtherCharges").ToList()[0].Id;
                                        iOtherChargesTagId = iOtherChargesTagId | (1 << 24);
                                        lstSelectionList.Add(new IDNameTag { Id = iOtherChargesTagId, Name = "OtherCharges" });
                                    }
                                }
                            }

                            // GSTRate is not among the fields validated above. If the voucher type
                            // lacks it, the [0] index throws, and the catch block reports the
                            // error and returns false.
                            iGSTRateTagId = lstBodyFlds.Where(y => y.Tag == "GSTRate").ToList()[0].Id;
                            iGSTRateTagId = iGSTRateTagId | (1 << 24);
                            lstPostPropertyIds.Add(iGSTRateTagId);
                            lstSelectionList.Add(new IDNameTag { Id = iGSTRateTagId, Name = "GSTRate" });
                        }

                        // Rates are gathered and the dialog shown only when exactly one mapping
                        // exists and it belongs to this voucher type. Otherwise lstNoteValues
                        // stays empty, the rebuild is skipped and true is returned.
                        if (lstCreditNotes.Count() == 1)
                        {
                            if (lstCreditNotes[0].iVoucherType == iCDVchType)
                            {
                                #region Get the Amount/Values from Voucher

                                // Starting amount from the first row; for vouchers that are not
                                // returns it is overwritten for each posting row in the loop
                                // below.
                                if (bISWE)
                                    dCurBalAmt = System.Math.Abs(objTrans.BodyData[0].Sales.OrigGross);
                                else
                                    dCurBalAmt = System.Math.Abs(objTrans.BodyData[0].OrigAmount);

                                //CN/DN Tax calculation is based on Inclusive Tax or Exclusive Tax.
                                bInclusiveTax = true;
                                // One pass over the header extras picks up invoice number, date,
                                // value, place of supply, inclusive flag, supply note type and
                                // reason by their flagged ids. Convert turns a null Tag into 0 or
                                // an empty string, and a non-numeric Tag throws into the catch
                                // block.
                                for (int i = 0; i < objTrans.HeaderExtra.Count(); i++)
                                {
                                    if (objTrans.HeaderExtra[i].ID == iInvNoTagId)
                                    {
                                        sInvNo = Convert.ToString(objTrans.HeaderExtra[i].Tag);
                                    }
                                    if (objTrans.HeaderExtra[i].ID == iInvDateTagId)
                                    {
                                        idt = Convert.ToInt32(objTrans.HeaderExtra[i].Tag);
                                    }
                                    if (objTrans.HeaderExtra[i].ID == iInvValueTagId)
                                    {
                                        dInvValue = Convert.ToDecimal(objTrans.HeaderExtra[i].Tag);
                                    }
                                    if (objTrans.HeaderExtra[i].ID == iDestLinkTagId)
                                    {
                                        iPlaceofSupply = Convert.ToInt32(objTrans.HeaderExtra[i].Tag);
                                    }
                                    if (objTrans.HeaderExtra[i].ID == iInclusiveTaxTagId)
                                    {
                                        iInclusiveTax = Convert.ToInt32(objTrans.HeaderExtra[i].Tag);
                                    }
                                    if (DradeVel.BL.BL_General.bCrDrNewPopup)
                                    {
                                        if (objTrans.HeaderExtra[i].ID == iNoteSupplyTypeTagId)
                                        {
                                            iNoteSupplyType = Convert.ToInt32(objTrans.HeaderExtra[i].Tag);
                                        }
                                    }
                                    if (objTrans.HeaderExtra[i].ID == iReasonForNoteTagId)
                                    {
                                        iTaggedReasonNote = Convert.ToInt32(objTrans.HeaderExtra[i].Tag);
                                    }
                                }
                                // A new voucher is always treated as exclusive of tax; only an
                                // edited voucher keeps the Inclusive Tax value stored in its
                                // header.
                                if (!objTrans.Header.Flags.Editing)
                                    iInclusiveTax = 0;

                                if (bISWE)// If it is Sales return or Purchase return then get tax rates from trans voucher 
                                {
                                    iInclusiveTax = 0;
                                    for (int i = 0; i < objTrans.BodyData[iRowindex].Sales.ScreenData.Count(); i++)
                                    {
                                        switch (objTrans.BodyData[iRowindex].Sales.ScreenData[i].FieldName)
                                        {
                                            case "CGST":
                                                dCGST = Convert.ToDecimal(objTrans.BodyData[iRowindex].Sales.ScreenData[i].Input);
                                                break;
                                            case "SGST":
                                                dSGST = Convert.ToDecimal(objTrans.BodyData[iRowindex].Sales.ScreenData[i].Input);
                                                break;
                                            case "IGST":
                                                dIGST = Convert.ToDecimal(objTrans.BodyData[iRowindex].Sales.ScreenData[i].Input);
                                                break;
                                            case "Cess":
                                                dCess = Convert.ToDecimal(objTrans.BodyData[iRowindex].Sales.ScreenData[i].Input);
                                                break;
                                            default:
                                                break;
                                        }
                                    }
                                }
                                else
                                {
                                    // Visits every body row and reuses iRowindex as the loop
                                    // index, so the value passed in is not used on this path. Tax
                                    // values and line fields are cleared for each row, while idt
                                    // and dInvValue carry over from row to row.
                                    for (int i = 0; i < objTrans.BodyData.Count(); i++)
                                    {
                                        iRowindex = i;

                                        // -1 marks a row whose Type of Purchase extra is absent.
                                        int iTypeofPurchase = -1;
                                        decimal dOthTax = 0;
                                        dCGST = 0; dSGST = 0; dIGST = 0; dCess = 0;
                                        int iProduct = 0, iCDUnits = 0, iOtherCharges = 0;
                                        bool bNoLineInvoice = true;
                                        iCode = objTrans.BodyData[i].Code;

                                        // Only posting rows yield an entry. Other rows are
                                        // skipped, though iCode has already been taken from them.
                                        if (objTrans.BodyData[iRowindex].RowType == _RowType.PostRow)
                                        {
                                            // The row amount is taken with its sign, unlike the
                                            // Abs used above. dOthTax sums the row's four tax
                                            // amounts to form the inclusive base.
                                            dCurBalAmt = objTrans.BodyData[iRowindex].OrigAmount;
                                            for (int extra = 0; extra < objTrans.BodyData[iRowindex].BodyExtra.Count(); extra++)
                                            {
                                                if (objTrans.BodyData[iRowindex].BodyExtra[extra].ID == iFieldCGST)
                                                {
                                                    dCGST = Convert.ToDecimal(objTrans.BodyData[iRowindex].BodyExtra[extra].Tag); dOthTax += dCGST;
                                                }
                                                if (objTrans.BodyData[iRowindex].BodyExtra[extra].ID == iFieldSGST)
                                                {
                                                    dSGST = Convert.ToDecimal(objTrans.BodyData[iRowindex].BodyExtra[extra].Tag); dOthTax += dSGST;
                                                }
                                                if (objTrans.BodyData[iRowindex].BodyExtra[extra].ID == iFieldIGST)
                                                {
                                                    dIGST = Convert.ToDecimal(objTrans.BodyData[iRowindex].BodyExtra[extra].Tag); dOthTax += dIGST;
                                                }
                                                if (objTrans.BodyData[iRowindex].BodyExtra[extra].ID == iFieldCess)
                                                {
                                                    dCess = Convert.ToDecimal(objTrans.BodyData[iRowindex].BodyExtra[extra].Tag); dOthTax += dCess;
                                                }
                                                // For purchase sections, Type of Purchase and Item
                                                // are read from the same extras.
                                                if (sCreditNotes == "CN-Purchase" || sCreditNotes == "DN-Purchase")
                                                {
                                                    if (objTrans.BodyData[iRowindex].BodyExtra[extra].ID == iTypeofPurchaseTagId)
                                                    {
                                                        iTypeofPurchase = Convert.ToInt32(objTrans.BodyData[iRowindex].BodyExtra[extra].Tag);
                                                    }
                                                    if (objTrans.BodyData[iRowindex].BodyExtra[extra].ID == iProductTagId)
                                                    {
                                                        iProduct = Convert.ToInt32(objTrans.BodyData[iRowindex].BodyExtra[extra].Tag);
                                                    }
                                                }
                                                // With the new popup, a line-level invoice number
                                                // replaces the header one. The line date is used
                                                // only if the invoice entry came earlier in
                                                // BodyExtra of the same row, because
                                                // bNoLineInvoice is reset for every row.
                                                if (DradeVel.BL.BL_General.bCrDrNewPopup && (sCreditNotes == "CN-Sales" || sCreditNotes == "DN-Sales"))
                                                {
                                                    if (objTrans.BodyData[iRowindex].BodyExtra[extra].ID == iInvoiceTagId)
                                                    {
                                                        if (!string.IsNullOrWhiteSpace(Convert.ToString(objTrans.BodyData[iRowindex].BodyExtra[extra].Tag)))
                                                        {
                                                            bNoLineInvoice = false;
                                                            string sLineInvNo = Convert.ToString(objTrans.BodyData[iRowindex].BodyExtra[extra].Tag);
                                                            if (string.IsNullOrWhiteSpace(sInvNo) || !string.IsNullOrWhiteSpace(sLineInvNo))
                                                                sInvNo = sLineInvNo;
                                                        }
                                                    }
                                                    if (objTrans.BodyData[iRowindex].BodyExtra[extra].ID == iLnDtTagId)
                                                    {
                                                        if (!bNoLineInvoice)
                                                            idt = Convert.ToInt32(objTrans.BodyData[iRowindex].BodyExtra[extra].Tag);
                                                    }
                                                    if (objTrans.BodyData[iRowindex].BodyExtra[extra].ID == iProductTagId)
                                                    {
                                                        iProduct = Convert.ToInt32(objTrans.BodyData[iRowindex].BodyExtra[extra].Tag);
                                                    }
                                                    if (objTrans.BodyData[iRowindex].BodyExtra[extra].ID == iCDUnitsTagId)
                                                    {
                                                        iCDUnits = Convert.ToInt32(objTrans.BodyData[iRowindex].BodyExtra[extra].Tag);
                                                    }
                                                    if (objTrans.BodyData[iRowindex].BodyExtra[extra].ID == iOtherChargesTagId)
                                                    {
                                                        iOtherCharges = Convert.ToInt32(objTrans.BodyData[iRowindex].BodyExtra[extra].Tag);
                                                    }
                                                }
                                            }

                                            // Inclusive tax may first add taxes back to the
                                            // amount; each rate is then tax ÷ (amount − all taxes)
                                            // × 100. Example: amount 1000 with CGST 90 and SGST 90
                                            // and the CGST debit flag set gives 1180 − 180 = 1000,
                                            // so CGST = 9.000. With the flag clear, the base is
                                            // 1000 − 180 = 820 and CGST = 10.976.
                                            if (iInclusiveTax == 1)
                                            {
                                                if (chkAcctToPost.Count > 0)
                                                {
                                                    bool bAcctPost = false;
                                                    // The CGST setting is consulted only when both CGST
                                                    // and SGST are positive; otherwise the IGST setting
                                                    // is consulted when IGST is positive. Cess has its
                                                    // own setting, checked separately.
                                                    if (chkAcctToPost.Where(x => x.sFieldName == "CGST").Count() > 0 && dCGST > 0 && dSGST > 0)
                                                    {
                                                        bAcctPost = chkAcctToPost.Where(x => x.sFieldName == "CGST").ToList()[0].bDebitAcctToPost;
                                                    }
                                                    else if (chkAcctToPost.Where(x => x.sFieldName == "IGST").Count() > 0 && dIGST > 0)
                                                    {
                                                        bAcctPost = chkAcctToPost.Where(x => x.sFieldName == "IGST").ToList()[0].bDebitAcctToPost;
                                                    }
                                                    if (bAcctPost)
                                                    {
                                                        dCurBalAmt = dCurBalAmt + dIGST + dCGST + dSGST;
                                                    }
                                                    if (chkAcctToPost.Where(x => x.sFieldName == "Cess").Count() > 0 && dCess > 0)
                                                    {
                                                        if (chkAcctToPost.Where(x => x.sFieldName == "Cess").ToList()[0].bDebitAcctToPost)
                                                        {
                                                            dCurBalAmt += dCess;
                                                        }
                                                    }
                                                }
                                                // CGST and SGST rates are rounded to three decimals,
                                                // IGST and Cess to two. A zero tax keeps rate 0,
                                                // while a zero base with a non-zero tax throws
                                                // DivideByZeroException into the catch block.
                                                if (dCGST != 0)
                                                    dCGST = System.Math.Round(dCGST / (dCurBalAmt - dOthTax) * 100, 3);
                                                if (dSGST != 0)
                                                    dSGST = System.Math.Round(dSGST / (dCurBalAmt - dOthTax) * 100, 3);
                                                if (dIGST != 0)
                                                    dIGST = System.Math.Round(dIGST / (dCurBalAmt - dOthTax) * 100, 2);
                                                if (dCess != 0)
                                                    dCess = System.Math.Round(dCess / (dCurBalAmt - dOthTax) * 100, 2);
                                            }
                                            else
                                            {
                                                // Exclusive tax: rate = tax × 100 ÷ amount; for
                                                // example, 1000 with IGST 180 gives 18.00. No
                                                // posting-flag adjustment is made on this path.
                                                if (dCGST != 0)
                                                    dCGST = System.Math.Round(dCGST * 100 / dCurBalAmt, 3);
                                                if (dSGST != 0)
                                                    dSGST = System.Math.Round(dSGST * 100 / dCurBalAmt, 3);
                                                if (dIGST != 0)
                                                    dIGST = System.Math.Round(dIGST * 100 / dCurBalAmt, 2);
                                                if (dCess != 0)
                                                    dCess = System.Math.Round(dCess * 100 / dCurBalAmt, 2);
                                            }

                                            // Each posting row becomes one entry. Place of supply
                                            // fills both iPlaceofSupply and iStateCode, and the
                                            // header date becomes iDocDate. GSTRate is not set
                                            // here.
                                            ClsNotesTaxRates objNoteRates = new ClsNotesTaxRates();
                                            objNoteRates.iCode = iCode;
                                            objNoteRates.iProduct = iProduct;
                                            objNoteRates.iCDUnits = iCDUnits;
                                            objNoteRates.iOtherCharges = iOtherCharges;
                                            objNoteRates.iDocDate = objTrans.Header.Date;
                                            objNoteRates.iInclusiveTax = iInclusiveTax;
                                            objNoteRates.sInvioceNo = sInvNo;
                                            objNoteRates.iInvDate = idt;
                                            objNoteRates.dInvoiceValue = dInvValue;
                                            objNoteRates.CGST = dCGST;
                                            objNoteRates.SGST = dSGST;
                                            objNoteRates.IGST = dIGST;
                                            objNoteRates.Cess = dCess;
                                            objNoteRates.dCRDRAmount = dCurBalAmt;
                                            objNoteRates.iTypeofPurchase = iTypeofPurchase;
                                            objNoteRates.iPlaceofSupply = iPlaceofSupply;
                                            objNoteRates.iStateCode = iPlaceofSupply;
                                            objNoteRates.iReasonForIssuingNote = iTaggedReasonNote;
                                            objNoteRates.iNoteSupplyType = iNoteSupplyType;
                                            lstNoteValues.Add(objNoteRates);
                                            // Clearing sInvNo means the header invoice number goes
                                            // only into the first posting row's entry. Later rows
                                            // carry a number only if they have their own line
                                            // invoice.
                                            sInvNo = string.Empty;
                                        }
                                    }
                                }

                                #endregion

                                // CN/DN sales with the new popup use the dialog that takes the
                                // preferences and voucher type. Every other case uses the older
                                // dialog with bInclusiveTax true and company nature 0.
                                if (sCreditNotes == "CN-Sales" || sCreditNotes == "DN-Sales")
                                {
                                    if (BL_General.bCrDrNewPopup)
                                    {
                                        wndCalculateCDNotesTaxNew notesdlgNew = new wndCalculateCDNotesTaxNew(objPref, lstNoteValues, sCreditNotes, iParty, banuEdit, iCDVchType); // For CN/DN Sales and CN/DN Purchase calculation
                                        // ShowDialog blocks until the user closes the window; the
                                        // list the dialog exposes afterwards replaces
                                        // lstNoteValues.
                                        notesdlgNew.ShowDialog();
                                        lstNoteValues = notesdlgNew.lstCalNotesTaxDetails;
                                    }
                                    else
                                    {
                                        wndCalculateNotesTax notesdlg = new wndCalculateNotesTax(lstNoteValues, bInclusiveTax, sCreditNotes, iCompNature, false, iParty, banuEdit); // For CN/DN Sales and CN/DN Purchase calculation
                                        notesdlg.ShowDialog();
                                        lstNoteValues = notesdlg.lstCalNotesTaxDetails;
                                    }
                                }
                                else
                                {
                                    wndCalculateNotesTax notesdlg = new wndCalculateNotesTax(lstNoteValues, bInclusiveTax, sCreditNotes, iCompNature, false, iParty, banuEdit);
                                    notesdlg.ShowDialog();
                                    lstNoteValues = notesdlg.lstCalNotesTaxDetails;
                                }

                                // Only the older dialog's result is checked against returns.
                                // GetCNDNReturnsLog gets the document date and invoice details,
                                // and any non-empty text it returns is shown as an error and stops
                                // the method with false.
                                if (!DradeVel.BL.BL_General.bCrDrNewPopup)
                                {
                                    if (lstNoteValues.Count > 0)
                                    {
                                        // The first entry's invoice details stand for the whole
                                        // note in this check.
                                        string strValidation = GetCNDNReturnsLog(objTrans.Header.Date, lstNoteValues[0].sInvioceNo, lstNoteValues[0].iInvDate, lstNoteValues[0].dInvoiceValue);
                                        if (!string.IsNullOrEmpty(strValidation))
                                        {
                                            FMessageBox.Show(strValidation, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                                            return false;
                                        }
                                    }
                                    else
                                    {
                                        // With no entries, the invoice values still held in
                                        // sInvNo, idt and dInvValue are validated instead.
                                        if (!string.IsNullOrEmpty(sInvNo.Trim()) || !string.IsNullOrEmpty(dInvValue.ToString().Trim()))
                                        {
                                            string strValidation = GetCNDNReturnsLog(objTrans.Header.Date, sInvNo, idt, dInvValue);
                                            if (!string.IsNullOrEmpty(strValidation))
                                            {
                                                FMessageBox.Show(strValidation, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                                                return false;
                                            }
                                        }
                                        else
                                        {
                                            FMessageBox.Show("Invoice No, Invoice Date and Invoice Value fields are mandatory.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                                            return false;
                                        }
                                    }
                                }
                            }
                        }

                        // Rebuild: the voucher's body becomes exactly one row per entry, so rows
                        // beyond the entry count are dropped and missing ones are created.
                        if (lstNoteValues.Count() > 0)
                        {
                            if (lstNoteValues != null && lstNoteValues.Count() > 0)
                            {
                                Focus.Transactions.DataStructs.TransBody[] arrBody = new Focus.Transactions.DataStructs.TransBody[lstNoteValues.Count];
                                // arrTransBack is a new array over the same row objects, so rows
                                // reused from it are edited in place.
                                Focus.Transactions.DataStructs.TransBody[] arrTransBack = (from x in objTrans.BodyData select x).ToArray();

                                int FirstTransAcctCode = arrTransBack[0].Code;
                                // TDSOtherCNCnt counts rows that have a BodyExtra array, and
                                // lsttagged keeps their indexes. Together they decide which
                                // original rows are reused for entries after the first.
                                int TDSOtherCNCnt = (from x in arrTransBack where x.BodyExtra != null select x).Count();

                                List<int> lsttagged = new List<int>();
                                for (int i = 0; i < arrTransBack.Length; i++)
                                {
                                    if (arrTransBack[i].BodyExtra != null)
                                        lsttagged.Add(i);
                                }

                                for (int c = 0; c < lstNoteValues.Count; c++)
                                {
                                    bool othLiab = false;
                                    arrBody[c] = null;
                                    int tdsLength = 2;
                                    // Tax amounts are rounded to 2 decimals, or to 5 when both the
                                    // CGST and SGST rates are exactly 0.125.
                                    if (lstNoteValues[c].CGST == Convert.ToDecimal(0.125) && lstNoteValues[c].SGST == Convert.ToDecimal(0.125))
                                        tdsLength = 5;
                                    // Entry 0 always reuses original row 0. Entry c > 0 reuses the
                                    // c-th row that has BodyExtra while c is below that count;
                                    // otherwise it gets a new row with the entry's account code.
                                    // Example: three rows, all with BodyExtra, and four entries
                                    // give rows 0, 1 and 2 plus one new row.
                                    if (c == 0)
                                        arrBody[0] = arrTransBack[0];
                                    else
                                    {
                                        if (c < TDSOtherCNCnt)
                                        {
                                            othLiab = true;
                                            arrBody[c] = arrTransBack[lsttagged[c]];
                                        }
                                        else
                                        {
                                            arrBody[c] = new Focus.Transactions.DataStructs.TransBody();
                                            arrBody[c].Code = lstNoteValues[c].iCode;
                                        }
                                    }

                                    // Exclusive amounts: tax = amount × rate ÷ 100; for example,
                                    // 1000 at CGST 9 gives 90.00.
                                    decimal curAmt = lstNoteValues[c].dCRDRAmount;
                                    dCGST = lstNoteValues[c].CGST;
                                    dCGST = System.Math.Round((curAmt * (dCGST / 100)), tdsLength);
                                    dSGST = lstNoteValues[c].SGST;
                                    dSGST = System.Math.Round((curAmt * (dSGST / 100)), tdsLength);
                                    dIGST = lstNoteValues[c].IGST;
                                    dIGST = System.Math.Round((curAmt * (dIGST / 100)), tdsLength);
                                    dCess = lstNoteValues[c].Cess;
                                    dCess = System.Math.Round((curAmt * (dCess / 100)), tdsLength);

                                    // For inclusive tax, decided for every entry by the first
                                    // entry's flag, each tax is amount × rate ÷ (100 + sum of
                                    // rates). Example: 1180 with CGST 9 and SGST 9 gives factor
                                    // 118 and CGST = SGST = 90. If the CGST debit flag is set,
                                    // curAmt then drops to 1180 − 180 = 1000.
                                    decimal TDSPRINCURAmt = curAmt;
                                    decimal TDSPRINTAXFACT = System.Math.Round(((new decimal(100)) + lstNoteValues[c].CGST + lstNoteValues[c].SGST + lstNoteValues[c].IGST + lstNoteValues[c].Cess), 2);
                                    if (lstNoteValues[0].iInclusiveTax == 1)
                                    {
                                        dCGST = System.Math.Round((TDSPRINCURAmt * lstNoteValues[c].CGST / (TDSPRINTAXFACT)), tdsLength);
                                        dSGST = System.Math.Round((TDSPRINCURAmt * lstNoteValues[c].SGST / (TDSPRINTAXFACT)), tdsLength);
                                        dIGST = System.Math.Round((TDSPRINCURAmt * lstNoteValues[c].IGST / (TDSPRINTAXFACT)), tdsLength);
                                        dCess = System.Math.Round((TDSPRINCURAmt * lstNoteValues[c].Cess / (TDSPRINTAXFACT)), tdsLength);
                                        if (chkAcctToPost.Count > 0)
                                        {
                                            bool bAcctPost = false;
                                            // These checks test the computed tax amounts rather
                                            // than the rates, with the same CGST-then-IGST choice
                                            // and a separate Cess setting.
                                            if (chkAcctToPost.Where(x => x.sFieldName == "CGST").Count() > 0 && dCGST > 0 && dSGST > 0)
                                            {
                                                bAcctPost = chkAcctToPost.Where(x => x.sFieldName == "CGST").ToList()[0].bDebitAcctToPost;
                                            }
                                            else if (chkAcctToPost.Where(x => x.sFieldName == "IGST").Count() > 0 && dIGST > 0)
                                            {
                                                bAcctPost = chkAcctToPost.Where(x => x.sFieldName == "IGST").ToList()[0].bDebitAcctToPost;
                                            }
                                            if (bAcctPost)
                                            {
                                                curAmt -= dIGST + dCGST + dSGST;
                                            }
                                            if (chkAcctToPost.Where(x => x.sFieldName == "Cess").Count() > 0 && dCess > 0)
                                            {
                                                if (chkAcctToPost.Where(x => x.sFieldName == "Cess").ToList()[0].bDebitAcctToPost)
                                                {
                                                    curAmt -= dCess;
                                                }
                                            }
                                        }
                                    }

                                    // Header extras are written once, from the first entry:
                                    // invoice number, date and value, inclusive flag, reason and,
                                    // with the new popup, supply note type. Place of supply is
                                    // written only when it is positive.
                                    if (c == 0)
                                    {
                                        iPlaceofSupply = lstNoteValues[0].iStateCode;
                                        for (int h = 0; h < objTrans.HeaderExtra.Count(); h++)
                                        {
                                            if (objTrans.HeaderExtra[h].ID == iInvNoTagId)
                                                objTrans.HeaderExtra[h].Tag = lstNoteValues[0].sInvioceNo;
                                            if (objTrans.HeaderExtra[h].ID == iInvDateTagId)
                                                objTrans.HeaderExtra[h].Tag = lstNoteValues[0].iInvDate;
                                            if (objTrans.HeaderExtra[h].ID == iInvValueTagId)
                                                objTrans.HeaderExtra[h].Tag = lstNoteValues[0].dInvoiceValue;
                                            if (objTrans.HeaderExtra[h].ID == iDestLinkTagId && iPlaceofSupply > 0)
                                                objTrans.HeaderExtra[h].Tag = iPlaceofSupply;
                                            if (objTrans.HeaderExtra[h].ID == iInclusiveTaxTagId)
                                                objTrans.HeaderExtra[h].Tag = lstNoteValues[0].iInclusiveTax;
                                            if (DradeVel.BL.BL_General.bCrDrNewPopup && objTrans.HeaderExtra[h].ID == iNoteSupplyTypeTagId)
                                                objTrans.HeaderExtra[h].Tag = lstNoteValues[0].iNoteSupplyType;
                                            if (objTrans.HeaderExtra[h].ID == iReasonForNoteTagId)
                                                objTrans.HeaderExtra[h].Tag = lstNoteValues[0].iReasonForIssuingNote;
                                        }
                                    }

                                    // Reused rows keep their BodyExtra array. Each slot whose ID
                                    // equals a field id, with or without bit 24, gets the new
                                    // value, and its ID is normalised to the flagged form. Slots
                                    // for other fields are left untouched.
                                    if (c == 0 || othLiab)
                                    {
                                        for (int d = 0; d < arrBody[c].BodyExtra.Length; d++)
                                        {
                                            // The tax comparisons form one else-if chain, so a
                                            // slot matches at most one of CGST, SGST, IGST, Cess
                                            // and GST rate.
                                            if (iFieldCGST == (arrBody[c].BodyExtra[d].ID | (1 << 24)))
                                            {
                                                arrBody[c].BodyExtra[d].ID = iFieldCGST;
                                                arrBody[c].BodyExtra[d].Tag = dCGST;
                                            }
                                            else if (iFieldSGST == (arrBody[c].BodyExtra[d].ID | (1 << 24)))
                                            {
                                                arrBody[c].BodyExtra[d].ID = iFieldSGST;
                                                arrBody[c].BodyExtra[d].Tag = dSGST;
                                            }
                                            else if (iFieldIGST == (arrBody[c].BodyExtra[d].ID | (1 << 24)))
                                            {
                                                arrBody[c].BodyExtra[d].ID = iFieldIGST;
                                                arrBody[c].BodyExtra[d].Tag = dIGST;
                                            }
                                            else if (iFieldCess == (arrBody[c].BodyExtra[d].ID | (1 << 24)))
                                            {
                                                arrBody[c].BodyExtra[d].ID = iFieldCess;
                                                arrBody[c].BodyExtra[d].Tag = dCess;
                                            }
                                            else if (iGSTRateTagId == (arrBody[c].BodyExtra[d].ID | (1 << 24)))
                                            {
                                                arrBody[c].BodyExtra[d].ID = iGSTRateTagId;
                                                // GSTRate comes from the entry as the dialog
                                                // returned it, since entries built from rows leave
                                                // it unset.
                                                arrBody[c].BodyExtra[d].Tag = lstNoteValues[c].GSTRate;
                                            }
                                            if (sCreditNotes == "CN-Purchase" || sCreditNotes == "DN-Purchase")
                                            {
                                                if (iTypeofPurchaseTagId == (arrBody[c].BodyExtra[d].ID | (1 << 24)))
                                                {
                                                    arrBody[c].BodyExtra[d].ID = iTypeofPurchaseTagId;
                                                    arrBody[c].BodyExtra[d].Tag = lstNoteValues[c].iTypeofPurchase;
                                                }
                                                if (iProductTagId == (arrBody[c].BodyExtra[d].ID | (1 << 24)))
                                                {
                                                    arrBody[c].BodyExtra[d].ID = iProductTagId;
                                                    arrBody[c].BodyExtra[d].Tag = lstNoteValues[c].iProduct;
                                                }
                                            }

                                            // Line invoice number, date, item, units and other
                                            // charges are copied per entry, so each row can carry
                                            // its own invoice.
                                            if (DradeVel.BL.BL_General.bCrDrNewPopup && (sCreditNotes == "CN-Sales" || sCreditNotes == "DN-Sales"))
                                            {
                                                if (iInvoiceTagId == (arrBody[c].BodyExtra[d].ID | (1 << 24)))
                                                {
                                                    arrBody[c].BodyExtra[d].ID = iInvoiceTagId;
                                                    arrBody[c].BodyExtra[d].Tag = lstNoteValues[c].sInvioceNo;
                                                }
                                                if (iLnDtTagId == (arrBody[c].BodyExtra[d].ID | (1 << 24)))
                                                {
                                                    arrBody[c].BodyExtra[d].ID = iLnDtTagId;
                                                    arrBody[c].BodyExtra[d].Tag = lstNoteValues[c].iInvDate;
                                                }
                                                if (iProductTagId == (arrBody[c].BodyExtra[d].ID | (1 << 24)))
                                                {
                                                    arrBody[c].BodyExtra[d].ID = iProductTagId;
                                                    arrBody[c].BodyExtra[d].Tag = lstNoteValues[c].iProduct;
                                                }
                                                if (iCDUnitsTagId == (arrBody[c].BodyExtra[d].ID | (1 << 24)))
                                                {
                                                    arrBody[c].BodyExtra[d].ID = iCDUnitsTagId;
                                                    arrBody[c].BodyExtra[d].Tag = lstNoteValues[c].iCDUnits;
                                                }
                                                if (iOtherChargesTagId == (arrBody[c].BodyExtra[d].ID | (1 << 24)))
                                                {
                                                    arrBody[c].BodyExtra[d].ID = iOtherChargesTagId;
                                                    arrBody[c].BodyExtra[d].Tag = lstNoteValues[c].iOtherCharges;
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // New rows get a fresh BodyExtra with one slot per
                                        // lstSelectionList entry, in the same order, each set to
                                        // the matching field's value.
                                        arrBody[c].BodyExtra = new Focus.Common.DataStructs.IdNamePair[lstSelectionList.Count];
                                        for (int d = 0; d < lstSelectionList.Count; d++)
                                        {
                                            arrBody[c].BodyExtra[d] = new Focus.Common.DataStructs.IdNamePair();
                                            if (iFieldCGST == lstSelectionList[d].Id)
                                            {
                                                arrBody[c].BodyExtra[d].ID = iFieldCGST;
                                                arrBody[c].BodyExtra[d].Tag = dCGST;
                                            }
                                            else if (iFieldSGST == lstSelectionList[d].Id)
                                            {
                                                arrBody[c].BodyExtra[d].ID = iFieldSGST;
                                                arrBody[c].BodyExtra[d].Tag = dSGST;
                                            }
                                            else if (iFieldIGST == lstSelectionList[d].Id)
                                            {
                                                arrBody[c].BodyExtra[d].ID = iFieldIGST;
                                                arrBody[c].BodyExtra[d].Tag = dIGST;
                                            }
                                            else if (iFieldCess == lstSelectionList[d].Id)
                                            {
                                                arrBody[c].BodyExtra[d].ID = iFieldCess;
                                                arrBody[c].BodyExtra[d].Tag = dCess;
                                            }
                                            else if (iGSTRateTagId == lstSelectionList[d].Id)
                                            {
                                                arrBody[c].BodyExtra[d].ID = iGSTRateTagId;
                                                arrBody[c].BodyExtra[d].Tag = lstNoteValues[c].GSTRate;
                                            }
                                            // Purchase and new-popup sales fields are tested apart
                                            // from the tax chain, under the same section
                                            // conditions that added them to the list.
                                            if (sCreditNotes == "CN-Purchase" || sCreditNotes == "DN-Purchase")
                                            {
                                                if (iTypeofPurchaseTagId == lstSelectionList[d].Id)
                                                {
                                                    arrBody[c].BodyExtra[d].ID = iTypeofPurchaseTagId;
                                                    arrBody[c].BodyExtra[d].Tag = lstNoteValues[c].iTypeofPurchase;
                                                }
                                                if (iProductTagId == lstSelectionList[d].Id)
                                                {
                                                    arrBody[c].BodyExtra[d].ID = iProductTagId;
                                                    arrBody[c].BodyExtra[d].Tag = lstNoteValues[c].iProduct;
                                                }
                                            }
                                            if (DradeVel.BL.BL_General.bCrDrNewPopup && (sCreditNotes == "CN-Sales" || sCreditNotes == "DN-Sales"))
                                            {
                                                if (iInvoiceTagId == lstSelectionList[d].Id)
                                                {
                                                    arrBody[c].BodyExtra[d].ID = iInvoiceTagId;
                                                    arrBody[c].BodyExtra[d].Tag = lstNoteValues[c].sInvioceNo;
                                                }
                                                if (iLnDtTagId == lstSelectionList[d].Id)
                                                {
                                                    arrBody[c].BodyExtra[d].ID = iLnDtTagId;
                                                    arrBody[c].BodyExtra[d].Tag = lstNoteValues[c].iInvDate;
                                                }
                                                if (iProductTagId == lstSelectionList[d].Id)
                                                {
                                                    arrBody[c].BodyExtra[d].ID = iProductTagId;
                                                    arrBody[c].BodyExtra[d].Tag = lstNoteValues[c].iProduct;
                                                }
                                                if (iCDUnitsTagId == lstSelectionList[d].Id)
                                                {
                                                    arrBody[c].BodyExtra[d].ID = iCDUnitsTagId;
                                                    arrBody[c].BodyExtra[d].Tag = lstNoteValues[c].iCDUnits;
                                                }
                                                if (iOtherChargesTagId == lstSelectionList[d].Id)
                                                {
                                                    arrBody[c].BodyExtra[d].ID = iOtherChargesTagId;
                                                    arrBody[c].BodyExtra[d].Tag = lstNoteValues[c].iOtherCharges;
                                                }
                                            }
                                        }
                                    }
                                    // OrigAmount takes curAmt after any inclusive deduction.
                                    arrBody[c].OrigAmount = curAmt;

                                    // Debit notes (iCDTax 1) put +amount in the first slot and
                                    // −amount in the second, and credit notes reverse the signs.
                                    // The original-amount pair mirrors them.
                                    if (iCDTax == 1)
                                    {
                                        arrBody[c].Amounts[0] = curAmt;
                                        arrBody[c].Amounts[1] = -curAmt;
                                        arrBody[c].OriginalAmounts[0] = curAmt;
                                        arrBody[c].OriginalAmounts[1] = -curAmt;
                                    }
                                    else
                                    {
                                        arrBody[c].Amounts[0] = -curAmt;
                                        arrBody[c].Amounts[1] = curAmt;
                                        arrBody[c].OriginalAmounts[0] = -curAmt;
                                        arrBody[c].OriginalAmounts[1] = curAmt;
                                    }
                                }
                                // BodyData is replaced as a whole, so rows not carried into
                                // arrBody are gone from the transaction.
                                objTrans.BodyData = null;
                                objTrans.BodyData = arrBody;
                            }
                        }
                        #endregion
                    }
                }
                else
                {
                    // Reached only when the mapping list is null; sError holds whatever the lookup
                    // reported.
                    FConvert.LogFile("Focus8GSTUI.log", System.DateTime.Now + " [ClsDradeVel] PostNotesTax : " + sError);
                }
                // Success covers both a completed rebuild and every path that made no change.
                return true;
            }
            catch (Exception ex)
            {
                // Any exception, including the conversion and index failures noted above, is
                // shown, logged and returned as false. Changes already made to objTrans stay as
                // they are.
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", System.DateTime.Now + " [ClsDradeVel] PostNotesTax : " + ex.Message);
                return false;
            }
        }

        #endregion
    }
}
