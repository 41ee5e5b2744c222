/*
 * Works out which GST, e-way bill, address and reference fields one voucher type still lacks, then
 * creates them in a single batch. VoucherFieldsCreation first loads voucher-type lists with
 * GetVTypesByBaseVType and tests iVType against them. Together with sBtype and the BL_General
 * switches, those tests choose the fixed definitions that apply, and the caller's lstGSTFileds
 * adds more: first the tax amounts, then one entry per loop pass. Each candidate is checked
 * against the voucher with CheckVoucherHdrBodyFlds or CheckVoucherScreenFlds; when it is missing,
 * it is appended to lstVFields for header and body columns or to lstSFields for screen fields. The
 * queued definitions are created only when Focus8FieldCreation receives both lists at the end, and
 * EWayBillVoucherFieldsCreation is a separate call made just before that. sVType is passed by ref
 * to every objBLGen call, and strError is the only channel back to the caller besides the bool
 * result.
 */
using System;
using System.Windows;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using Focus.Common.DataStructs;
using DradeVel.DataStructs;
using Focus.DatabaseFactory;
using FControls;
using Focus.Transactions.DataStructs;
using System.Windows.Controls;
using Focus.GSTN.API;
using Focus.Masters.BL;
using ClosedXML.Excel;
using Focus.Transactions.BL;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Newtonsoft.Json;
using System.Web.Script.Serialization;
using Focus.Masters.DataStructs;

namespace DradeVel.BL
{
    public partial class BLPreferences
    {
        /// <summary>
        /// Builds the GST header, body and screen field definitions that a voucher type lacks, then
        /// passes them all to Focus8FieldCreation in one call at the end. Each definition is added
        /// only when CheckVoucherHdrBodyFlds or CheckVoucherScreenFlds reports the field missing,
        /// so a rerun against a voucher that already has a field adds nothing for it. Returns true
        /// on success; on any exception it returns false, sets strError and creates none of the
        /// queued fields.
        /// </summary>
        public bool VoucherFieldsCreation(int iCompanyId, int iVType, string sBtype, string[] arrBTypes, List<IDNameTag> lstGSTFileds, bool bGroup, bool bEWayBill, bool bValidateGSTIN, ref string strError, List<GSTFieldsMapping> lstScrAcctFields = null)
        {
            // Every step up to and including the batch call sits inside this try, so an exception
            // from any list lookup, field check, master lookup or from Focus8FieldCreation itself
            // ends in the catch below. If the exception is raised after the e-way bill step,
            // EWayBillVoucherFieldsCreation has already been called, and nothing in this method
            // undoes what that call did.
            try
            {
                // Replacing null with an empty list lets the account lookups at 223 run without a
                // null check; every screen field then gets accounts 0.
                if (lstScrAcctFields == null)
                    lstScrAcctFields = new List<GSTFieldsMapping>();
                // sVType is handed by ref to every objBLGen call in this method. The method never
                // reads it itself, so whatever one call leaves in it is simply what the next call
                // receives. Its starting value is empty.
                string sVType = string.Empty;
                string sIUDescB2CL = string.Empty;
                string sIUDescB2CS = string.Empty;
                string sIUDesc = string.Empty;
                string sGSTFCVType = string.Empty;
                string sVoucherAccess = string.Empty;
                // Starts false and is set true only by the switch test below. Each hidden twin
                // field (Reason For Issuing Note, Inclusive Tax, Place of Supply) is considered
                // only while this flag differs from bDocTypeHdr. Because bDocTypeHdr stays false,
                // that means only while this flag is true.
                bool bNRBodyFields = false;
                // Initialised false and never reassigned in this method. Every expression that
                // appends "b" or picks flag 0 from bDocTypeHdr therefore gives the plain header
                // name, flag 1 and bBody false. For example, Place of Supply is always checked and
                // queued as the header field PlaceofSupply, and Supply Note Type always goes in
                // the header.
                bool bDocTypeHdr = false;
                // Collects header and body column definitions, with bBody on each entry saying
                // which. Entries are only ever appended, never removed or merged, and the whole
                // list goes to Focus8FieldCreation in one call at the end. The order of the blocks
                // below is therefore the order in which definitions are handed over.
                List<ClsVoucherFieldsCreation> lstVFields = new List<ClsVoucherFieldsCreation>();
                // Collects screen-field definitions. Only the tax-amount block adds to this list,
                // and only for voucher types outside lstImport. For every other kind of voucher it
                // reaches Focus8FieldCreation empty.
                List<ClsVoucherFieldsCreation> lstSFields = new List<ClsVoucherFieldsCreation>();
                // Voucher types whose base type is one of the ids in the comma-separated string.
                // Membership is always tested by matching IdNamePair.ID to iVType, so the order of
                // the returned list and any repeats in it make no difference to the result.
                List<IdNamePair> lstSCDN = objBLGen.GetVTypesByBaseVType("1792,2048,6400", ref sVType, 0);
                // lstB2CL is tested again in many later conditions. It decides the sales and
                // purchase note fields, the body Item column, the Inclusive Tax and GST Rate
                // fields, the note-reason fields, and, together with the switch just below,
                // whether the hidden twins go in the body.
                List<IdNamePair> lstB2CL = objBLGen.GetVTypesByBaseVType("4096,3840", ref sVType, 0);
                // bNRBodyFields is true only when the BL_General.bCrDrbodyFlds switch is on and
                // this voucher type is in lstB2CL. It decides whether the hidden twins of Reason
                // For Issuing Note, Inclusive Tax and Place of Supply go into the body with a "b"
                // suffix.
                if (BL_General.bCrDrbodyFlds)
                {
                    // If this lookup returns null, bNRBodyFields simply stays false, and every
                    // hidden twin check further down is then skipped.
                    if (lstB2CL != null)
                    {
                        // Any single match on ID is enough. The count only tells whether iVType
                        // appears at all, so a type listed twice still sets the flag once.
                        if (lstB2CL.Where(x => x.ID == iVType).Count() > 0)
                        {
                            // The flag is set before any field is queued, so the Reason For
                            // Issuing Note, Inclusive Tax and Place of Supply twins all see the
                            // same value.
                            bNRBodyFields = true;
                        }
                    }
                }
                // Export and import types are looked up separately because later blocks treat them
                // differently. Only export gets the editable Inclusive Tax, only import gets the
                // editable tax body columns and the business-type fields, both get the body Item
                // column, and both are kept out of the Is IGST block.
                List<IdNamePair> lstExportList = objBLGen.GetVTypesByBaseVType("4608", ref sVType, 0);
                // lstImport is tested again on every pass of the tax-amount loop rather than once.
                // Since iVType does not change, the answer is the same for every entry of that
                // loop.
                List<IdNamePair> lstImport = objBLGen.GetVTypesByBaseVType("4864", ref sVType, 0);
                // strError is passed by ref, so a message written here stays in it unless a later
                // step replaces it, and the caller can see such text even when the method returns
                // true. lstGSTFileds must not be null: the filter that follows would throw, and
                // the catch would turn that into a false result.
                List<IDNameTag> lstEWB = GetEWayBillFields(ref strError);
                // This keeps only the requested fields whose names also appear in the e-way bill
                // field list. It is used only to decide whether EWayBillVoucherFieldsCreation runs
                // at 1422.
                var lstEWBFields = lstGSTFileds.Where(y => lstEWB.Any(x => x.Name == y.Name)).ToList();
                // Export and import voucher types both need an Item body column linked to master
                // type 2, with "iMasterId,sName" as the mandatory fields.
                if (lstExportList.Count(x => x.ID == iVType) > 0 || lstImport.Count(x => x.ID == iVType) > 0)
                {
                    // Throughout this method flag 1 is paired with bBody false and flag 0 with
                    // bBody true, so the flag chooses whether the header or the body is searched.
                    // The check looks only at fields the voucher already has, not at lstVFields,
                    // so a name queued by an earlier block is not seen by a later block in the
                    // same run.
                    if (!objBLGen.CheckVoucherHdrBodyFlds(iCompanyId, iVType, "Item", 0, ref sVType))
                    {
                        // Item is the only body field linked to master type 2. Both iMasterTypeId
                        // and iMasterLink are fixed at 2, and sMandatoryFields follows the same
                        // pattern as the State, City and Country links. The int column holds the
                        // link rather than text.
                        lstVFields.Add(new ClsVoucherFieldsCreation { sCaption = "Item", sFieldName = "Item", iVoucherType = iVType, iMasterTypeId = 2, iDataTypeId = 12, iDisplayControlId = 4, 
                        bBody = true, sColumnToType = "int", iMaxSize = 0, bReadOnly = false, bHidden = false, FormulaBehaviour = 0, iMasterLink = 2, sMandatoryFields = "iMasterId,sName" });
                    }
                }
                // Sales credit/debit notes in lstB2CL get the same Item body column, but only when
                // BL_General.bCrDrNewPopup is on.
                if (BL_General.bCrDrNewPopup && (sBtype == "CN-Sales" || sBtype == "DN-Sales") && lstB2CL.Where(x => x.ID == iVType).Count() > 0)
                {
                    // The same body Item check as for export and import types. Here it applies
                    // only when the popup switch is on, sBtype is exactly CN-Sales or DN-Sales,
                    // and iVType is in lstB2CL. A purchase note never reaches this branch.
                    if (!objBLGen.CheckVoucherHdrBodyFlds(iCompanyId, iVType, "Item", 0, ref sVType))
                    {
                        lstVFields.Add(new ClsVoucherFieldsCreation { sCaption = "Item", sFieldName = "Item", iVoucherType = iVType, iMasterTypeId = 2, iDataTypeId = 12, iDisplayControlId = 4,
                        bBody = true, sColumnToType = "int", iMaxSize = 0, bReadOnly = false, bHidden = false, FormulaBehaviour = 0, iMasterLink = 2, sMandatoryFields = "iMasterId,sName" });
                    }
                }
                // Purchase credit/debit notes in lstB2CL get header Bill No and Bill Date plus the
                // Item body column, regardless of the popup switch.
                if ((sBtype == "CN-Purchase" || sBtype == "DN-Purchase") && lstB2CL.Where(x => x.ID == iVType).Count() > 0)
                {
                    // Bill No is checked in the header (flag 1) and queued as 60-character text
                    // with the fixed caption Bill No. The same name can also be requested through
                    // lstGSTFileds, and in that case the caption comes from the entry's Name.
                    if (!objBLGen.CheckVoucherHdrBodyFlds(iCompanyId, iVType, "BillNo", 1, ref sVType))
                    {
                        lstVFields.Add(new ClsVoucherFieldsCreation { sCaption = "Bill No", sFieldName = "BillNo", iVoucherType = iVType, iDataTypeId = 0, iDisplayControlId = 0, 
                        bBody = false, sColumnToType = "nvarchar(60)", iMaxSize = 60, bReadOnly = false, bHidden = false, FormulaBehaviour = 0 });
                    }
                    // Bill Date uses data type 4 in an int column of size 4. That is the same
                    // shape given to every date-captioned field in this method, such as idt, sbdt,
                    // Trans Date, InvoiceDate and Ref.Date.
                    if (!objBLGen.CheckVoucherHdrBodyFlds(iCompanyId, iVType, "BillDate", 1, ref sVType))
                    {
                        lstVFields.Add(new ClsVoucherFieldsCreation { sCaption = "Bill Date", sFieldName = "BillDate", iVoucherType = iVType, iDataTypeId = 4, iDisplayControlId = 0, 
                        bBody = false, sColumnToType = "int", iMaxSize = 4, bReadOnly = false, bHidden = false, FormulaBehaviour = 0 });
                    }
                    // Unlike the sales-note case above, the body Item column goes on purchase
                    // notes in lstB2CL whatever BL_General.bCrDrNewPopup says.
                    if (!objBLGen.CheckVoucherHdrBodyFlds(iCompanyId, iVType, "Item", 0, ref sVType))
                    {
                        lstVFields.Add(new ClsVoucherFieldsCreation { sCaption = "Item", sFieldName = "Item", iVoucherType = iVType, iMasterTypeId = 2, iDataTypeId = 12, iDisplayControlId = 4, 
                        bBody = true, sColumnToType = "int", iMaxSize = 0, bReadOnly = false, bHidden = false, FormulaBehaviour = 0, iMasterLink = 2, sMandatoryFields = "iMasterId,sName" });
                    }
                }
                // Export vouchers get a header Inclusive Tax choice. Its list "0,No,1,Yes" stores
                // 0 or 1 in an int column.
                if (lstExportList.Count(x => x.ID == iVType) > 0)
                {
                    // A header check only. For an export type this is the single fixed field
                    // queued before the business-type list and the requested GST fields are
                    // handled.
                    if (!objBLGen.CheckVoucherHdrBodyFlds(iCompanyId, iVType, "InclusiveTax", 1, ref sVType))
                    {
                        // Unlike the Inclusive Tax that lstB2CL types get later, this one is
                        // editable (bReadOnly false) and has no hidden twin.
                        lstVFields.Add(new ClsVoucherFieldsCreation { sCaption = "Inclusive Tax", sFieldName = "InclusiveTax", iVoucherType = iVType, iDataTypeId = 9, iDisplayControlId = 2, 
                        bBody = false, sColumnToType = "int", iMaxSize = 4, bReadOnly = false, bHidden = false, sDefaultValue = "0,No,1,Yes", FormulaBehaviour = 0 });
                    }
                }

                // For import voucher types, the fields added depend on the business type. Only the
                // three names below add anything here.
                if (lstImport.Count(x => x.ID == iVType) > 0)
                {
                    // sBtype is compared with exact, case-sensitive strings. An import type whose
                    // sBtype matches none of the three names gets nothing from this block.
                    if (sBtype == "Refund Voucher")
                    {
                        // Here Reason For Issuing Note is a header field. The credit/debit-note
                        // block later checks the same header name for lstB2CL and lstSCDN types.
                        if (!objBLGen.CheckVoucherHdrBodyFlds(iCompanyId, iVType, "ReasonForIssuingNote", 1, ref sVType))
                        {
                            // The list values are index,label pairs. The int column stores the
                            // index, so, for example, "Others" is stored as 6.
                            lstVFields.Add(new ClsVoucherFieldsCreation
                            {
                                sCaption = "Reason For Issuing Note",
                                sFieldName = "ReasonForIssuingNote",
                                iVoucherType = iVType,
                                iDataTypeId = 9,
                                iDisplayControlId = 2,
                                bBody = false,
                                sColumnToType = "int",
                                iMaxSize = 4,
                                bReadOnly = false,
                                bHidden = false,
                                sDefaultValue = "0,Sales Return,1,Post sale discount,2,Deficiency in service,3,Correction in invoice,4,Change in POS,5,Finalization of Provisional assessment,6,Others",
                                FormulaBehaviour = 0
                            });
                        }
                    }
                    else if (sBtype == "Reverse Charge (UR Dealer)")
                    {
                        // Units is checked in the body (flag 0) and queued as a 60-character text
                        // column with an empty default. It is the only field this block puts in
                        // the body.
                        if (!objBLGen.CheckVoucherHdrBodyFlds(iCompanyId, iVType, "Units", 0, ref sVType))
                        {
                            lstVFields.Add(new ClsVoucherFieldsCreation
                            {
                                sCaption = "Units",
                                sFieldName = "Units",
                                iVoucherType = iVType,
                                iDataTypeId = 0,
                                iDisplayControlId = 0,
                                bBody = true,
                                sColumnToType = "nvarchar(60)",
                                iMaxSize = 60,
                                bReadOnly = false,
                                bHidden = false,
                                sDefaultValue = "",
                                FormulaBehaviour = 0
                            });
                        }
                    }
                    else if (sBtype == "Advance (Reverse Charge Supplies)")
                    {
                        // The same editable header Inclusive Tax definition that export vouchers
                        // get, reached here through an import type whose sBtype is Advance
                        // (Reverse Charge Supplies).
                        if (!objBLGen.CheckVoucherHdrBodyFlds(iCompanyId, iVType, "InclusiveTax", 1, ref sVType))
                        {
                            lstVFields.Add(new ClsVoucherFieldsCreation { sCaption = "Inclusive Tax", sFieldName = "InclusiveTax", iVoucherType = iVType, iDataTypeId = 9, iDisplayControlId = 2, 
                            bBody = false, sColumnToType = "int", iMaxSize = 4, bReadOnly = false, bHidden = false, sDefaultValue = "0,No,1,Yes", FormulaBehaviour = 0 });
                        }
                    }
                }

                // With grouping on, the fields are created under the "GST" group name. Otherwise
                // the group name stays empty.
                if (bGroup)
                    sGSTFCVType = "GST";

                // Holds the cleaned etin field name. It is overwritten on each etin pass and read
                // only right after it is built, so nothing carries over between passes.
                string sGSTScrFileds = string.Empty;
                string strblank = string.Empty;
                string schapapp = string.Empty;
                string schapapp1 = string.Empty;
                ExtraFieldCreation EFldCr = new ExtraFieldCreation();
                // When a voucher serves more than one business type, a header list lets each
                // voucher pick its own. The stored value is the index in
                // "0,B2B,1,B2C,2,EXP,3,IMP", so, for example, EXP is stored as 2.
                if (arrBTypes.Count() > 1)
                {
                    // arrBTypes must not be null, because Count() on null throws and the catch
                    // then returns false. With zero entries or one entry no Business Types field
                    // is queued.
                    if (!objBLGen.CheckVoucherHdrBodyFlds(iCompanyId, iVType, "BusinessTypes", 1, ref sVType))
                    {
                        // A header list field using data type 9 with control 2 and an int column
                        // of size 4. Every index,label list in this method has that same shape.
                        lstVFields.Add(new ClsVoucherFieldsCreation
                        {
                            sCaption = "Business Types",
                            sFieldName = "BusinessTypes",
                            iVoucherType = iVType,
                            iDataTypeId = 9,
                            iDisplayControlId = 2,
                            bBody = false,
                            sColumnToType = "int",
                            iMaxSize = 4,
                            bReadOnly = false,
                            bHidden = false,
                            sDefaultValue = "0,B2B,1,B2C,2,EXP,3,IMP",
                            FormulaBehaviour = 0
                        });
                    }
                }

                // The tax amount fields are handled here, not in the loop below. Import vouchers
                // get them as editable float body columns named by Tag. Every other type listed
                // here gets them as screen fields named by Name. Voucher types outside this
                // condition keep these names in lstGSTFileds for the loop at 242.
                if (sBtype == "B2B" || sBtype == "B2C" || sBtype == "EXP" || sBtype == "IMP" || sBtype == "Reverse Charge (UR Dealer)" || lstSCDN.Where(x => x.ID == iVType).Count() > 0)
                {
                    // Names are matched exactly and case-sensitively. An entry spelled
                    // differently, such as "cgst", is not picked up here, survives the removal
                    // below and reaches the per-field loop, where only its Tag can make it match a
                    // branch.
                    List<IDNameTag> lstGSTScrFileds = lstGSTFileds.Where(x => x.Name == "CGST" || x.Name == "SGST" || x.Name == "IGST" || x.Name == "Cess"
                        || x.Name == "Taxable Value").ToList();

                    // When none of the five names is requested, nothing is queued here, but the
                    // removal below still runs and leaves lstGSTFileds as it was.
                    if (lstGSTScrFileds.Count > 0)
                    {
                        // lstGSTScrFileds keeps the caller's order, so the amount fields are
                        // queued in the order they were requested.
                        for (int i = 0; i < lstGSTScrFileds.Count; i++)
                        {
                            // For an import type the amounts become body columns checked and named
                            // by Tag. Every other type in this block gets screen fields checked by
                            // Name, so Tag plays no part for them.
                            if (lstImport.Count(x => x.ID == iVType) > 0)
                            {
                                // Checked in the body (flag 0) under the entry's Tag, while the
                                // caption is its Name. An entry named CGST, for example, is looked
                                // up and created under its Tag, and the column header reads CGST.
                                if (!objBLGen.CheckVoucherHdrBodyFlds(iCompanyId, iVType, lstGSTScrFileds[i].Tag, 0, ref sVType))
                                {
                                    // A float column of size 8 with two decimals and a 0.00
                                    // default. The rate columns and GST Rate use the same shape.
                                    lstVFields.Add(new ClsVoucherFieldsCreation
                                    {
                                        sCaption = lstGSTScrFileds[i].Name,
                                        sFieldName = lstGSTScrFileds[i].Tag,
                                        iVoucherType = iVType,
                                        iDataTypeId = 6,
                                        iDisplayControlId = 0,
                                        bBody = true,
                                        sColumnToType = "float",
                                        iMaxSize = 8,
                                        bReadOnly = false,
                                        bHidden = false,
                                        sDefaultValue = "0.00",
                                        iNoDecimal = 2,
                                        FormulaBehaviour = 0
                                    });
                                }
                            }
                            else // Not for Import Voucher
                            {
                                // Screen fields are looked up by display name because the
                                // screen-field definition built here has no sFieldName.
                                if (!objBLGen.CheckVoucherScreenFlds(iVType, lstGSTScrFileds[i].Name, 0, ref sVType))
                                {
                                    // The debit and credit accounts come from the first
                                    // lstScrAcctFields entry whose sParameterName equals this
                                    // field's name. With no match, or with a null
                                    // lstScrAcctFields, both accounts are 0.
                                    lstSFields.Add(new ClsVoucherFieldsCreation
                                    {
                                        sCaption = lstGSTScrFileds[i].Name,
                                        iFieldTypeID = 1,
                                        iOutputCalculationId = 1,
                                        iFieldBodyorFooter = 1,
                                        iVoucherType = iVType,
                                        sDefaultValue = "0.00",
                                        iDrAccount = lstScrAcctFields.Where(x => x.sParameterName == lstGSTScrFileds[i].Name).ToList().Count <= 0 ? 0 : lstScrAcctFields.Where(x => x.sParameterName == lstGSTScrFileds[i].Name).ToList()[0].iDrAccount,
                                        iCrAccount = lstScrAcctFields.Where(x => x.sParameterName == lstGSTScrFileds[i].Name).ToList().Count <= 0 ? 0 : lstScrAcctFields.Where(x => x.sParameterName == lstGSTScrFileds[i].Name).ToList()[0].iCrAccount
                                    });
                                }
                            }
                        }
                    }
                    // The tax amount names are removed after use so the per-field loop never
                    // treats CGST, SGST, IGST, Cess or Taxable Value as header fields as well.
                    lstGSTFileds = lstGSTFileds.Where(x => x.Name != "CGST" && x.Name != "SGST" && x.Name != "IGST" && x.Name != "Cess"
                        && x.Name != "Taxable Value").ToList();
                }

                // The loop handles one requested GST field per pass. The etin, ITC-rate,
                // RCMCalculate and EXP checks are separate ifs, so one entry can pass several of
                // them. The rest form else-if chains keyed on Tag or Name, and only the first
                // match in each chain applies.
                for (int i = 0; i < lstGSTFileds.Count(); i++)
                {
                    // An etin entry gets a header text field whose name is built from its Name
                    // instead of being taken from its Tag. It is the only entry in the loop named
                    // that way.
                    if (lstGSTFileds[i].Tag == "etin")
                    {
                        // The field name is the display name with commas, dots, slashes, spaces,
                        // hyphens and brackets removed. For example, "Ship. No (A/B)" becomes
                        // "ShipNoAB". The caption keeps the original text.
                        sGSTScrFileds = lstGSTFileds[i].Name.Replace(",", strblank).Replace(".", strblank).Replace("/", strblank).Replace(" ", strblank).Replace("-", strblank)
                            .Replace("(", strblank).Replace(")", strblank);
                        // The cleaned name is what gets checked, so only a header field already
                        // stored under the cleaned name stops this one from being queued.
                        if (!objBLGen.CheckVoucherHdrBodyFlds(iCompanyId, iVType, sGSTScrFileds, 1, ref sVType))
                        {
                            lstVFields.Add(new ClsVoucherFieldsCreation
                            {
                                sCaption = lstGSTFileds[i].Name,
                                sFieldName = sGSTScrFileds,
                                iVoucherType = iVType,
                                iDataTypeId = 0,
                                iDisplayControlId = 0,
                                bBody = false,
                                sColumnToType = "nvarchar(60)",
                                iMaxSize = 60,
                                bReadOnly = false,
                                bHidden = false,
                                sDefaultValue = "",
                                FormulaBehaviour = 0
                            });
                        }
                    }
                    // For ITC
                    if ((sBtype == "CN-Purchase" || sBtype == "DN-Purchase" || sBtype == "CN-Sales" || sBtype == "DN-Sales" || sBtype == "Advance Tax" || sBtype == "Refund Voucher" || sBtype == "Advance (Reverse Charge Supplies)")
                        && lstSCDN.Where(x => x.ID == iVType).Count() <= 0)
                    {
                        // A rate field is recognised only by these four tags; other entries pass
                        // through to the later checks.
                        if (lstGSTFileds[i].Tag == "crt" || lstGSTFileds[i].Tag == "srt" || lstGSTFileds[i].Tag == "irt" || lstGSTFileds[i].Tag == "csrt")
                        {
                            // Rate entries become editable float body columns only for the listed
                            // note and advance business types, and only when iVType is not in
                            // lstSCDN. For a lstSCDN type, or any other sBtype, these Tags match
                            // no later branch, so the entry adds nothing in this loop.
                            if (!objBLGen.CheckVoucherHdrBodyFlds(iCompanyId, iVType, lstGSTFileds[i].Tag, 0, ref sVType))
                            {
                                lstVFields.Add(new ClsVoucherFieldsCreation
                                {
                                    sCaption = lstGSTFileds[i].Name,
                                    sFieldName = lstGSTFileds[i].Tag,
                                    iVoucherType = iVType,
                                    iDataTypeId = 6,
                                    iDisplayControlId = 0,
                                    bBody = true,
                                    sColumnToType = "float",
                                    iMaxSize = 8,
                                    bReadOnly = false,
                                    bHidden = false,
                                    sDefaultValue = "0.00",
                                    iNoDecimal = 2,
                                    FormulaBehaviour = 0
                                });
                            }
                        }
                    }
                    // The inum test stands alone, ahead of the idt chain. An inum entry is still
                    // tested against idt, val, OtherCharges and every later branch, none of which
                    // can match the same Tag.
                    if (lstGSTFileds[i].Tag == "inum")
                    {
                        // The literal name inum is used instead of the entry's Tag. The two are
                        // equal whenever this branch is reached, and the caption still comes from
                        // the entry's Name.
                        if (!objBLGen.CheckVoucherHdrBodyFlds(iCompanyId, iVType, "inum", 1, ref sVType))
                        {
                            lstVFields.Add(new ClsVoucherFieldsCreation
                            {
                                sCaption = lstGSTFileds[i].Name,
                                sFieldName = "inum",
                                iVoucherType = iVType,
                                iDataTypeId = 0,
                                iDisplayControlId = 0,
                                bBody = false,
                                sColumnToType = "nvarchar(60)",
                                iMaxSize = 60,
                                bReadOnly = false,
                                bHidden = false,
                                FormulaBehaviour = 0
                            });
                        }
                        // The body-level InvoiceNo column is added next to the header inum only
                        // for sales credit/debit notes in lstB2CL, when BL_General.bCrDrNewPopup
                        // is on.
                        if (BL_General.bCrDrNewPopup && ((sBtype == "CN-Sales" || sBtype == "DN-Sales") && lstB2CL.Where(x => x.ID == iVType).Count() > 0))
                        {
                            // InvoiceNo is a body column (flag 0) with a fixed caption. It is
                            // queued in addition to the header inum, not in its place, and only
                            // under the popup and sales-note condition.
                            if (!objBLGen.CheckVoucherHdrBodyFlds(iCompanyId, iVType, "InvoiceNo", 0, ref sVType))
                            {
                                lstVFields.Add(new ClsVoucherFieldsCreation
                                {
                                    sCaption = "InvoiceNo",
                                    sFieldName = "InvoiceNo",
                                    iVoucherType = iVType,
                                    iDataTypeId = 0,
                                    iDisplayControlId = 0,
                                    bBody = true,
                                    sColumnToType = "nvarchar(60)",
                                    iMaxSize = 60,
                                    bReadOnly = false,
                                    bHidden = false,
                                    FormulaBehaviour = 0
                                });
                            }
                        }
                    }
                    // idt, val and OtherCharges form one else-if chain. The header idt field gets
                    // the same date shape as Bill Date, and its caption comes from the entry's
                    // Name.
                    if (lstGSTFileds[i].Tag == "idt")
                    {
                        if (!objBLGen.CheckVoucherHdrBodyFlds(iCompanyId, iVType, "idt", 1, ref sVType))
                        {

                            lstVFields.Add(new ClsVoucherFieldsCreation
                            {
                                sCaption = lstGSTFileds[i].Name,
                                sFieldName = "idt",
                                iVoucherType = iVType,
                                iDataTypeId = 4,
                                iDisplayControlId = 0,
                                bBody = false,
                                sColumnToType = "int",
                                iMaxSize = 4,
                                bReadOnly = false,
                                bHidden = false,
                                FormulaBehaviour = 0
                            });
                        }
                        // This mirrors the InvoiceNo rule at 313. The same note types get a
                        // body-level InvoiceDate beside the header idt.
                        if (BL_General.bCrDrNewPopup && ((sBtype == "CN-Sales" || sBtype == "DN-Sales") && lstB2CL.Where(x => x.ID == iVType).Count() > 0))
                        {
                            // InvoiceDate is the body counterpart of idt: the same date shape, but
                            // checked with flag 0 and created with bBody true.
                            if (!objBLGen.CheckVoucherHdrBodyFlds(iCompanyId, iVType, "InvoiceDate", 0, ref sVType))
                            {
                                lstVFields.Add(new ClsVoucherFieldsCreation
                                {
                                    sCaption = "InvoiceDate",
                                    sFieldName = "InvoiceDate",
                                    iVoucherType = iVType,
                                    iDataTypeId = 4,
                                    iDisplayControlId = 0,
                                    bBody = true,
                                    sColumnToType = "int",
                                    iMaxSize = 4,
                                    bReadOnly = false,
                                    bHidden = false,
                                    FormulaBehaviour = 0
                                });
                            }
                        }
                    }
                    else if (lstGSTFileds[i].Tag == "val")
                    {
                        // The val field is created hidden, so it is held on the voucher but not
                        // shown.
                        if (!objBLGen.CheckVoucherHdrBodyFlds(iCompanyId, iVType, "val", 1, ref sVType))
                        {
                            // iNoDecimal is left unset here, unlike the rate columns and GST Rate,
                            // which set 2, so this field keeps the class default for that
                            // property.
                            lstVFields.Add(new ClsVoucherFieldsCreation
                            {
                                sCaption = lstGSTFileds[i].Name,
                                sFieldName = "val",
                                iVoucherType = iVType,
                                iDataTypeId = 6,
                                iDisplayControlId = 0,
                                bBody = false,
                                sColumnToType = "float",
                                iMaxSize = 8,
                                bReadOnly = false,
                                bHidden = true,
                                FormulaBehaviour = 0
                            });
                        }
                    }
                    else if (lstGSTFileds[i].Tag == "OtherCharges")
                    {
                        // OtherCharges is created only under the same popup and sales-note
                        // condition. In any other case the entry adds nothing.
                        if (BL_General.bCrDrNewPopup && ((sBtype == "CN-Sales" || sBtype == "DN-Sales") && lstB2CL.Where(x => x.ID == iVType).Count() > 0))
                        {
                            // Checked and created in the body (flag 0) under the entry's Tag, as a
                            // No/Yes list where No is stored as 0 and Yes as 1.
                            if (!objBLGen.CheckVoucherHdrBodyFlds(iCompanyId, iVType, lstGSTFileds[i].Tag, 0, ref sVType))
                            {
                                lstVFields.Add(new ClsVoucherFieldsCreation
                                {
                                    sCaption = lstGSTFileds[i].Name,
                                    sFieldName = lstGSTFileds[i].Tag,
                                    iVoucherType = iVType,
                                    iDataTypeId = 9,
                                    iDisplayControlId = 2,
                                    bBody = true,
                                    sColumnToType = "int",
                                    iMaxSize = 4,
                                    bReadOnly = false,
                                    bHidden = false,
                                    sDefaultValue = "0,No,1,Yes",
                                    FormulaBehaviour = 0
                                });
                            }
                        }
                    }

                    // RCMCalculate is created read-only, so users see its Yes/No value but do not
                    // enter it.
                    if (lstGSTFileds[i].Tag == "RCMCalculate")
                    {
                        // A header field under the entry's Tag, with the same 0 for No and 1 for
                        // Yes list as Inclusive Tax.
                        if (!objBLGen.CheckVoucherHdrBodyFlds(iCompanyId, iVType, lstGSTFileds[i].Tag, 1, ref sVType))
                        {
                            lstVFields.Add(new ClsVoucherFieldsCreation
                            {
                                sCaption = lstGSTFileds[i].Name,
                                sFieldName = lstGSTFileds[i].Tag,
                                iVoucherType = iVType,
                                iDataTypeId = 9,
                                iDisplayControlId = 2,
                                bBody = false,
                                sColumnToType = "int",
                                iMaxSize = 4,
                                bReadOnly = true,
                                bHidden = false,
                                sDefaultValue = "0,No,1,Yes",
                                FormulaBehaviour = 0
                            });
                        }
                    }

                    // This depends only on sBtype, not on the current entry, so it is checked on
                    // the first pass of the loop only.
                    if (sBtype == "EXP" && i == 0)
                    {
                        // Worked case: if sBtype is EXP and only CGST, SGST and IGST were
                        // requested, the tax block removes all three, the loop body never runs,
                        // and Claim Refund is not queued. If any entry is left, the field is
                        // checked on the first pass, whatever that entry is.
                        if (!objBLGen.CheckVoucherHdrBodyFlds(iCompanyId, iVType, "ClaimRefund", 1, ref sVType))
                        {
                            // This list orders its indexes differently from the Yes/No lists: NA
                            // is stored as 0, No as 1 and Yes as 2.
                            lstVFields.Add(new ClsVoucherFieldsCreation
                            {
                                sCaption = "Claim Refund",
                                sFieldName = "ClaimRefund",
                                iVoucherType = iVType,
                                iDataTypeId = 9,
                                iDisplayControlId = 2,
                                bBody = false,
                                sColumnToType = "int",
                                iMaxSize = 4,
                                bReadOnly = false,
                                bHidden = false,
                                sDefaultValue = "0,NA,1,No,2,Yes",
                                FormulaBehaviour = 0
                            });
                        }
                    }

                    // A second else-if chain starts here and runs through the address names down
                    // to ExpImpPointPin. Only the first matching test in it applies, so an entry
                    // whose Tag is ex_tp is never also treated as an address, even if its Name is
                    // City.
                    if (lstGSTFileds[i].Tag == "ex_tp")
                    {
                        if (!objBLGen.CheckVoucherHdrBodyFlds(iCompanyId, iVType, lstGSTFileds[i].Tag, 1, ref sVType))
                        {
                            // A header list under the entry's Tag. Its stored value runs from 0
                            // for WPAY to 4 for DE, so SEWP, for example, is stored as 2.
                            lstVFields.Add(new ClsVoucherFieldsCreation
                            {
                                sCaption = lstGSTFileds[i].Name,
                                sFieldName = lstGSTFileds[i].Tag,
                                iVoucherType = iVType,
                                iDataTypeId = 9,
                                iDisplayControlId = 2,
                                bBody = false,
                                sColumnToType = "int",
                                iMaxSize = 4,
                                bReadOnly = false,
                                bHidden = false,
                                sDefaultValue = "0,WPAY,1,WOPAY,2,SEWP,3,SEWOP,4,DE",
                                FormulaBehaviour = 0
                            });
                        }
                    }
                    else if (lstGSTFileds[i].Tag == "sbnum")
                    {
                        // sbnum, sbdt and sbpcode are all header fields named and checked by their
                        // Tags and captioned by their Names. sbnum and sbpcode are 60-character
                        // text; sbdt uses the date shape.
                        if (!objBLGen.CheckVoucherHdrBodyFlds(iCompanyId, iVType, lstGSTFileds[i].Tag, 1, ref sVType))
                        {
                            lstVFields.Add(new ClsVoucherFieldsCreation
                            {
                                sCaption = lstGSTFileds[i].Name,
                                sFieldName = lstGSTFileds[i].Tag,
                                iVoucherType = iVType,
                                iDataTypeId = 0,
                                iDisplayControlId = 0,
                                bBody = false,
                                sColumnToType = "nvarchar(60)",
                                iMaxSize = 60,
                                bReadOnly = false,
                                bHidden = false,
                                FormulaBehaviour = 0
                            });
                        }
                    }
                    else if (lstGSTFileds[i].Tag == "sbdt")
                    {
                        if (!objBLGen.CheckVoucherHdrBodyFlds(iCompanyId, iVType, lstGSTFileds[i].Tag, 1, ref sVType))
                        {
                            lstVFields.Add(new ClsVoucherFieldsCreation
                            {
                                sCaption = lstGSTFileds[i].Name,
                                sFieldName = lstGSTFileds[i].Tag,
                                iVoucherType = iVType,
                                iDataTypeId = 4,
                                iDisplayControlId = 0,
                                bBody = false,
                                sColumnToType = "int",
                                iMaxSize = 4,
                                bReadOnly = false,
                                bHidden = false,
                                FormulaBehaviour = 0
                            });
                        }
                    }
                    else if (lstGSTFileds[i].Tag == "sbpcode")
                    {
                        if (!objBLGen.CheckVoucherHdrBodyFlds(iCompanyId, iVType, lstGSTFileds[i].Tag, 1, ref sVType))
                        {
                            lstVFields.Add(new ClsVoucherFieldsCreation
                            {
                                sCaption = lstGSTFileds[i].Name,
                                sFieldName = lstGSTFileds[i].Tag,
                                iVoucherType = iVType,
                                iDataTypeId = 0,
                                iDisplayControlId = 0,
                                bBody = false,
                                sColumnToType = "nvarchar(60)",
                                iMaxSize = 60,
                                bReadOnly = false,
                                bHidden = false,
                                FormulaBehaviour = 0
                            });
                        }
                    }
                    else if (lstGSTFileds[i].Tag == "BillNo")
                    {
                        // Bill No requested through the list is checked by Tag in the header and
                        // queued with the entry's Name as caption. For purchase notes in lstB2CL
                        // the fixed block near the top has already checked the same header name
                        // earlier in this run.
                        if (!objBLGen.CheckVoucherHdrBodyFlds(iCompanyId, iVType, lstGSTFileds[i].Tag, 1, ref sVType))
                        {
                            lstVFields.Add(new ClsVoucherFieldsCreation
                            {
                                sCaption = lstGSTFileds[i].Name,
                                sFieldName = lstGSTFileds[i].Tag,
                                iVoucherType = iVType,
                                iDataTypeId = 0,
                                iDisplayControlId = 0,
                                bBody = false,
                                sColumnToType = "nvarchar(60)",
                                iMaxSize = 60,
                                bReadOnly = false,
                                bHidden = false,
                                FormulaBehaviour = 0
                            });
                        }
                    }
                    else if (lstGSTFileds[i].Tag == "BillDate")
                    {
                        if (!objBLGen.CheckVoucherHdrBodyFlds(iCompanyId, iVType, lstGSTFileds[i].Tag, 1, ref sVType))
                        {
                            lstVFields.Add(new ClsVoucherFieldsCreation
                            {
                                sCaption = lstGSTFileds[i].Name,
                                sFieldName = lstGSTFileds[i].Tag,
                                iVoucherType = iVType,
                                iDataTypeId = 4,
                                iDisplayControlId = 0,
                                bBody = false,
                                sColumnToType = "int",
                                iMaxSize = 4,
                                bReadOnly = false,
                                bHidden = false,
                                FormulaBehaviour = 0
                            });
                        }
                    }
                    else if (lstGSTFileds[i].Tag == "BillofEntryNumber")
                    {
                        // Bill of Entry number and date are header fields named by their Tags: the
                        // number as 60-character text, the date in the int date shape.
                        if (!objBLGen.CheckVoucherHdrBodyFlds(iCompanyId, iVType, lstGSTFileds[i].Tag, 1, ref sVType))
                        {
                            lstVFields.Add(new ClsVoucherFieldsCreation
                            {
                                sCaption = lstGSTFileds[i].Name,
                                sFieldName = lstGSTFileds[i].Tag,
                                iVoucherType = iVType,
                                iDataTypeId = 0,
                                iDisplayControlId = 0,
                                bBody = false,
                                sColumnToType = "nvarchar(60)",
                                iMaxSize = 60,
                                bReadOnly = false,
                                bHidden = false,
                                FormulaBehaviour = 0
                            });
                        }
                    }
                    else if (lstGSTFileds[i].Tag == "BillofEntryDate")
                    {
                        if (!objBLGen.CheckVoucherHdrBodyFlds(iCompanyId, iVType, lstGSTFileds[i].Tag, 1, ref sVType))
                        {

                            lstVFields.Add(new ClsVoucherFieldsCreation
                            {
                                sCaption = lstGSTFileds[i].Name,
                                sFieldName = lstGSTFileds[i].Tag,
                                iVoucherType = iVType,
                                iDataTypeId = 4,
                                iDisplayControlId = 0,
                                bBody = false,
                                sColumnToType = "int",
                                iMaxSize = 4,
                                bReadOnly = false,
                                bHidden = false,
                                FormulaBehaviour = 0
                            });
                        }
                    }
                    else if (lstGSTFileds[i].Tag == "BillofEntryValue")
                    {
                        if (!objBLGen.CheckVoucherHdrBodyFlds(iCompanyId, iVType, lstGSTFileds[i].Tag, 1, ref sVType))
                        {
                            // This value is a float column with a maximum size of 6, unlike the
                            // size 8 used for the other float fields.
                            lstVFields.Add(new ClsVoucherFieldsCreation
                            {
                                sCaption = lstGSTFileds[i].Name,
                                sFieldName = lstGSTFileds[i].Tag,
                                iVoucherType = iVType,
                                iDataTypeId = 6,
                                iDisplayControlId = 0,
                                bBody = false,
                                sColumnToType = "float",
                                iMaxSize = 6,
                                bReadOnly = false,
                                bHidden = false,
                                FormulaBehaviour = 0
                            });
                        }
                    }
                    else if (lstGSTFileds[i].Name == "Shipping Address1" || lstGSTFileds[i].Name == "Shipping Address2" || lstGSTFileds[i].Name == "City" || lstGSTFileds[i].Name == "State Name")
                    {
                        // This branch covers the address entries. Nothing is added when a field
                        // with this entry's Tag already exists in the header. The State and City
                        // master type ids are read once per matching entry, before the specific
                        // branch is chosen.
                        if (!objBLGen.CheckVoucherHdrBodyFlds(iCompanyId, iVType, lstGSTFileds[i].Tag, 1, ref sVType))
                        {
                            // Both lookups use the Core module name. The Place of Supply block
                            // later repeats the State lookup on its own, so the id used here and
                            // the one used there come from separate calls.
                            int iStateMasterId = objBLGen.GetMasterTypeId(iCompanyId, "State", "Core", ref sVType);
                            // Only the City branch below uses this result. When it is 0, City is
                            // created as plain text with no master link.
                            int iCityID = objBLGen.GetMasterTypeId(iCompanyId, "City", "Core", ref sVType);
                            // The outer condition does not include "State Code", so entries named
                            // that way never reach this branch.
                            if (lstGSTFileds[i].Name == "State Code")
                            {
                                if (!objBLGen.CheckVoucherHdrBodyFlds(iCompanyId, iVType, lstGSTFileds[i].Tag, 1, ref sVType))
                                {
                                    lstVFields.Add(new ClsVoucherFieldsCreation
                                    {
                                        sCaption = lstGSTFileds[i].Name,
                                        sFieldName = lstGSTFileds[i].Tag,
                                        iVoucherType = iVType,
                                        iDataTypeId = 0,
                                        iDisplayControlId = 0,
                                        bBody = false,
                                        sColumnToType = "int",
                                        iMaxSize = 3,
                                        bReadOnly = false,
                                        bHidden = false,
                                        FormulaBehaviour = 0
                                    });
                                }
                            }
                            else if (lstGSTFileds[i].Name == "State Name")
                            {
                                if (!objBLGen.CheckVoucherHdrBodyFlds(iCompanyId, iVType, lstGSTFileds[i].Tag, 1, ref sVType))
                                {
                                    // When the State master type id is 0, the field falls back to
                                    // a plain text field (data type 0, control 0) with no master
                                    // link. The same rule applies to the Country, City, Place of
                                    // Supply and GSTIN State fields.
                                    lstVFields.Add(new ClsVoucherFieldsCreation
                                    {
                                        sCaption = lstGSTFileds[i].Name,
                                        sFieldName = lstGSTFileds[i].Tag,
                                        iVoucherType = iVType,
                                        iMasterTypeId = iStateMasterId,
                                        iDataTypeId = iStateMasterId > 0 ? 12 : 0,
                                        iDisplayControlId = iStateMasterId > 0 ? 4 : 0,
                                        bBody = false,
                                        sColumnToType = "nvarchar(60)",
                                        iMaxSize = 60,
                                        bReadOnly = false,
                                        bHidden = false,
                                        FormulaBehaviour = 0,
                                        iMasterLink = iStateMasterId,
                                        sMandatoryFields = "iMasterId,sName"
                                    });
                                }
                                // Export vouchers also get a Country header field next to State
                                // Name. It is linked to the Country master when that master's id
                                // is found.
                                if (sBtype == "EXP")
                                {
                                    // Country is reached only when the State Name header field was
                                    // missing, because this code sits inside the outer check. If
                                    // State Name already exists, Country is not queued even when
                                    // iGSTCountry is missing.
                                    int iCountryMasterId = objBLGen.GetMasterTypeId(iCompanyId, "Country", "Core", ref sVType);
                                    // The name iGSTCountry is fixed and does not come from the
                                    // entry's Tag, and the caption is always Country.
                                    if (!objBLGen.CheckVoucherHdrBodyFlds(iCompanyId, iVType, "iGSTCountry", 1, ref sVType))
                                    {
                                        lstVFields.Add(new ClsVoucherFieldsCreation
                                        {
                                            sCaption = "Country",
                                            sFieldName = "iGSTCountry",
                                            iVoucherType = iVType,
                                            iMasterTypeId = iCountryMasterId,
                                            iDataTypeId = iCountryMasterId > 0 ? 12 : 0,
                                            iDisplayControlId = iCountryMasterId > 0 ? 4 : 0,
                                            bBody = false,
                                            sColumnToType = "nvarchar(60)",
                                            iMaxSize = 60,
                                            bReadOnly = false,
                                            bHidden = false,
                                            FormulaBehaviour = 0,
                                            iMasterLink = iCountryMasterId,
                                            sMandatoryFields = "iMasterId,sName"
                                        });
                                    }
                                }
                            }
                            else if (lstGSTFileds[i].Name == "City")
                            {
                                // City links to the City master when iCityID is above 0 and uses
                                // the same master-link shape as State Name.
                                if (!objBLGen.CheckVoucherHdrBodyFlds(iCompanyId, iVType, lstGSTFileds[i].Tag, 1, ref sVType))
                                {
                                    lstVFields.Add(new ClsVoucherFieldsCreation
                                    {
                                        sCaption = lstGSTFileds[i].Name,
                                        sFieldName = lstGSTFileds[i].Tag,
                                        iVoucherType = iVType,
                                        iMasterTypeId = iCityID,
                                        iDataTypeId = iCityID > 0 ? 12 : 0,
                                        iDisplayControlId = iCityID > 0 ? 4 : 0,
                                        bBody = false,
                                        sColumnToType = "nvarchar(60)",
                                        iMaxSize = 60,
                                        bReadOnly = false,
                                        bHidden = false,
                                        FormulaBehaviour = 0,
                                        iMasterLink = iCityID,
                                        sMandatoryFields = "iMasterId,sName"
                                    });
                                }
                            }
                            else
                            {
                                // Reached by Shipping Address1 and Shipping Address2, which become
                                // 60-character header text fields under their Tags with no master
                                // link.
                                if (!objBLGen.CheckVoucherHdrBodyFlds(iCompanyId, iVType, lstGSTFileds[i].Tag, 1, ref sVType))
                                {
                                    lstVFields.Add(new ClsVoucherFieldsCreation
                                    {
                                        sCaption = lstGSTFileds[i].Name,
                                        sFieldName = lstGSTFileds[i].Tag,
                                        iVoucherType = iVType,
                                        iDataTypeId = 0,
                                        iDisplayControlId = 0,
                                        bBody = false,
                                        sColumnToType = "nvarchar(60)",
                                        iMaxSize = 60,
                                        bReadOnly = false,
                                        bHidden = false,
                                        FormulaBehaviour = 0
                                    });
                                }
                            }
                        }
                        // PIN is tied to the City entry and is added only when e-way bill is on.
                        // It is added whether or not City itself was created on this run.
                        if (lstGSTFileds[i].Name == "City")
                        {
                            if (bEWayBill)
                            {
                                // PIN belongs to the E-Way Bill group even though it is queued
                                // from the address branch. The check is on the literal header name
                                // PIN, not on any entry's Tag.
                                if (!objBLGen.CheckVoucherHdrBodyFlds(iCompanyId, iVType, "PIN", 1, ref sVType))
                                {
                                    // The column allows 10 characters but entry is capped at 6.
                                    lstVFields.Add(new ClsVoucherFieldsCreation
                                    {
                                        sGroupName = "E-Way Bill",
                                        sCaption = "PIN",
                                        sFieldName = "PIN",
                                        iVoucherType = iVType,
                                        iDataTypeId = 0,
                                        iDisplayControlId = 0,
                                        bBody = false,
                                        sColumnToType = "nvarchar(10)",
                                        iMaxSize = 6,
                                        bReadOnly = false,
                                        bHidden = false,
                                        FormulaBehaviour = 0
                                    });
                                }
                            }
                        }
                    }
                    else if (lstGSTFileds[i].Tag == "TypeofDeliveryNote")
                    {
                        // Caption and name are fixed, so the entry's Name plays no part. The list
                        // stores 0 for Job Work through 4 for None; Liquid Gas, for example, is
                        // stored as 2.
                        if (!objBLGen.CheckVoucherHdrBodyFlds(iCompanyId, iVType, "TypeofDeliveryNote", 1, ref sVType))
                        {
                            lstVFields.Add(new ClsVoucherFieldsCreation
                            {
                                sCaption = "Type of Delivery Note",
                                sFieldName = "TypeofDeliveryNote",
                                iVoucherType = iVType,
                                iDataTypeId = 9,
                                iDisplayControlId = 2,
                                bBody = false,
                                sColumnToType = "int",
                                iMaxSize = 4,
                                bReadOnly = false,
                                bHidden = false,
                                sDefaultValue = "0,Job Work,1,Supply on approval,2,Liquid Gas,3,Intra-State,4,None",
                                FormulaBehaviour = 0
                            });
                        }
                    }
                    // For EWay Bill           
                    else if (lstGSTFileds[i].Tag == "eTransType")
                    {
                        // From this branch on, each e-way bill entry gets the E-Way Bill group, a
                        // fixed caption and a field name equal to its Tag. The entry's Name is not
                        // used for any of them.
                        if (!objBLGen.CheckVoucherHdrBodyFlds(iCompanyId, iVType, lstGSTFileds[i].Tag, 1, ref sVType))
                        {
                            // The labels carry the e-way bill codes. The stored value is only the
                            // index, from 0 to 16.
                            lstVFields.Add(new ClsVoucherFieldsCreation
                            {
                                sGroupName = "E-Way Bill",
                                sCaption = "eTrans Type",
                                sFieldName = "eTransType",
                                iVoucherType = iVType,
                                iDataTypeId = 9,
                                iDisplayControlId = 2,
                                bBody = false,
                                sColumnToType = "int",
                                iMaxSize = 4,
                                bReadOnly = false,
                                bHidden = false,
                                sDefaultValue = "0,NA,1,OSUP–Outward Supply,2,OEXP–Outward Export,3,OJOB–Outward Job Work,4,OSCD–Outward SKD/CKD,5,ORNK–Outward Recipient Not Known,6,OFOU-Outward For Own Use,7,OEOF-Outward Exhibitions & Fairs,8,OLNS-Outward Line Sales,9,OOTH-Outward Others,10,ISUP-Inward Supply,11,IIMP-Inward Import,12,ISCD-Inward SKD/CKD,13,IJWR-Inward Job Work Returns,14,ISLR-Inward Sales Returns,15,IEOF-Inward Exhibitions & Fairs,16,IOTH-Inward Others",
                                FormulaBehaviour = 0
                            });
                        }
                    }
                    else if (lstGSTFileds[i].Tag == "TransMode")
                    {
                        // Trans Mode stores 0 for NA and 1 to 6 for the listed modes, so Air, for
                        // example, is stored as 3.
                        if (!objBLGen.CheckVoucherHdrBodyFlds(iCompanyId, iVType, lstGSTFileds[i].Tag, 1, ref sVType))
                        {
                            lstVFields.Add(new ClsVoucherFieldsCreation
                            {
                                sGroupName = "E-Way Bill",
                                sCaption = "Trans Mode",
                                sFieldName = "TransMode",
                                iVoucherType = iVType,
                                iDataTypeId = 9,
                                iDisplayControlId = 2,
                                bBody = false,
                                sColumnToType = "int",
                                iMaxSize = 4,
                                bReadOnly = false,
                                bHidden = false,
                                sDefaultValue = "0,NA,1,Road-Regular,2,Rail,3,Air,4,Ship,5,Road-ODC,6,Ship-ODC",
                                FormulaBehaviour = 0
                            });
                        }
                    }
                    else if (lstGSTFileds[i].Tag == "VehicleNo")
                    {
                        // The column is declared 60 characters wide, but iMaxSize caps entry at
                        // 20. The same split between column width and entry cap applies to E-Way
                        // bill No, Trans Name, Trans Id and Trans DocNo, each with its own cap.
                        if (!objBLGen.CheckVoucherHdrBodyFlds(iCompanyId, iVType, lstGSTFileds[i].Tag, 1, ref sVType))
                        {
                            lstVFields.Add(new ClsVoucherFieldsCreation
                            {
                                sGroupName = "E-Way Bill",
                                sCaption = "Vehicle No",
                                sFieldName = "VehicleNo",
                                iVoucherType = iVType,
                                iDataTypeId = 0,
                                iDisplayControlId = 0,
                                bBody = false,
                                sColumnToType = "nvarchar(60)",
                                iMaxSize = 20,
                                bReadOnly = false,
                                bHidden = false,
                                FormulaBehaviour = 0
                            });
                        }
                    }
                    else if (lstGSTFileds[i].Tag == "ApproxKM")
                    {
                        if (!objBLGen.CheckVoucherHdrBodyFlds(iCompanyId, iVType, lstGSTFileds[i].Tag, 1, ref sVType))
                        {
                            // Approx KM uses data type 6 but an int column.
                            lstVFields.Add(new ClsVoucherFieldsCreation
                            {
                                sGroupName = "E-Way Bill",
                                sCaption = "Approx KM",
                                sFieldName = "ApproxKM",
                                iVoucherType = iVType,
                                iDataTypeId = 6,
                                iDisplayControlId = 0,
                                bBody = false,
                                sColumnToType = "int",
                                iMaxSize = 8,
                                bReadOnly = false,
                                bHidden = false,
                                FormulaBehaviour = 0
                            });
                        }
                    }
                    else if (lstGSTFileds[i].Tag == "EWaybillNo")
                    {
                        // Entry is capped at 50 characters in a 60-character column.
                        if (!objBLGen.CheckVoucherHdrBodyFlds(iCompanyId, iVType, lstGSTFileds[i].Tag, 1, ref sVType))
                        {
                            lstVFields.Add(new ClsVoucherFieldsCreation
                            {
                                sGroupName = "E-Way Bill",
                                sCaption = "E-Way bill No",
                                sFieldName = "EWaybillNo",
                                iVoucherType = iVType,
                                iDataTypeId = 0,
                                iDisplayControlId = 0,
                                bBody = false,
                                sColumnToType = "nvarchar(60)",
                                iMaxSize = 50,
                                bReadOnly = false,
                                bHidden = false,
                                FormulaBehaviour = 0
                            });
                        }
                    }
                    else if (lstGSTFileds[i].Tag == "TransName")
                    {
                        // Entry is capped at 25 characters in a 60-character column.
                        if (!objBLGen.CheckVoucherHdrBodyFlds(iCompanyId, iVType, lstGSTFileds[i].Tag, 1, ref sVType))
                        {
                            lstVFields.Add(new ClsVoucherFieldsCreation
                            {
                                sGroupName = "E-Way Bill",
                                sCaption = "Trans Name",
                                sFieldName = "TransName",
                                iVoucherType = iVType,
                                iDataTypeId = 0,
                                iDisplayControlId = 0,
                                bBody = false,
                                sColumnToType = "nvarchar(60)",
                                iMaxSize = 25,
                                bReadOnly = false,
                                bHidden = false,
                                FormulaBehaviour = 0
                            });
                        }
                    }
                    else if (lstGSTFileds[i].Tag == "TransId")
                    {
                        // Entry is capped at 15 characters in a 60-character column.
                        if (!objBLGen.CheckVoucherHdrBodyFlds(iCompanyId, iVType, lstGSTFileds[i].Tag, 1, ref sVType))
                        {
                            lstVFields.Add(new ClsVoucherFieldsCreation
                            {
                                sGroupName = "E-Way Bill",
                                sCaption = "Trans Id",
                                sFieldName = "TransId",
                                iVoucherType = iVType,
                                iDataTypeId = 0,
                                iDisplayControlId = 0,
                                bBody = false,
                                sColumnToType = "nvarchar(60)",
                                iMaxSize = 15,
                                bReadOnly = false,
                                bHidden = false,
                                FormulaBehaviour = 0
                            });
                        }
                    }
                    else if (lstGSTFileds[i].Tag == "TransDocNo")
                    {
                        // Entry is capped at 20 characters in a 60-character column, the same as
                        // Vehicle No.
                        if (!objBLGen.CheckVoucherHdrBodyFlds(iCompanyId, iVType, lstGSTFileds[i].Tag, 1, ref sVType))
                        {
                            lstVFields.Add(new ClsVoucherFieldsCreation
                            {
                                sGroupName = "E-Way Bill",
                                sCaption = "Trans DocNo",
                                sFieldName = "TransDocNo",
                                iVoucherType = iVType,
                                iDataTypeId = 0,
                                iDisplayControlId = 0,
                                bBody = false,
                                sColumnToType = "nvarchar(60)",
                                iMaxSize = 20,
                                bReadOnly = false,
                                bHidden = false,
                                FormulaBehaviour = 0
                            });
                        }
                    }
                    else if (lstGSTFileds[i].Tag == "TransDate")
                    {
                        // Trans Date uses the same int date shape as Bill Date and idt, inside the
                        // E-Way Bill group.
                        if (!objBLGen.CheckVoucherHdrBodyFlds(iCompanyId, iVType, lstGSTFileds[i].Tag, 1, ref sVType))
                        {
                            lstVFields.Add(new ClsVoucherFieldsCreation
                            {
                                sGroupName = "E-Way Bill",
                                sCaption = "Trans Date",
                                sFieldName = "TransDate",
                                iVoucherType = iVType,
                                iDataTypeId = 4,
                                iDisplayControlId = 0,
                                bBody = false,
                                sColumnToType = "int",
                                iMaxSize = 4,
                                bReadOnly = false,
                                bHidden = false,
                                FormulaBehaviour = 0
                            });
                        }
                    }
                    else if (lstGSTFileds[i].Tag == "SupplyType")
                    {
                        // A header list with a fixed caption and the name SupplyType, in the E-Way
                        // Bill group.
                        if (!objBLGen.CheckVoucherHdrBodyFlds(iCompanyId, iVType, lstGSTFileds[i].Tag, 1, ref sVType))
                        {
                            // This list stores 0 for Inward and 1 for Outward.
                            lstVFields.Add(new ClsVoucherFieldsCreation
                            {
                                sGroupName = "E-Way Bill",
                                sCaption = "Supply Type",
                                sFieldName = "SupplyType",
                                iVoucherType = iVType,
                                iDataTypeId = 9,
                                iDisplayControlId = 2,
                                bBody = false,
                                sColumnToType = "int",
                                iMaxSize = 4,
                                bReadOnly = false,
                                bHidden = false,
                                sDefaultValue = "0,Inward,1,Outward",
                                FormulaBehaviour = 0
                            });
                        }
                    }
                    else if (lstGSTFileds[i].Tag == "SubType")
                    {
                        // Sub Type stores its index from 0 for Supply to 11 for Exhibition or
                        // Fairs; Sales Return, for example, is stored as 6.
                        if (!objBLGen.CheckVoucherHdrBodyFlds(iCompanyId, iVType, lstGSTFileds[i].Tag, 1, ref sVType))
                        {
                            lstVFields.Add(new ClsVoucherFieldsCreation
                            {
                                sGroupName = "E-Way Bill",
                                sCaption = "Sub Type",
                                sFieldName = "SubType",
                                iVoucherType = iVType,
                                iDataTypeId = 9,
                                iDisplayControlId = 2,
                                bBody = false,
                                sColumnToType = "int",
                                iMaxSize = 4,
                                bReadOnly = false,
                                bHidden = false,
                                sDefaultValue = "0,Supply,1,Import,2,Export,3,Job Work,4,For Own Use,5,Job work Returns,6,Sales Return,7,Others,8,SKD/CKD/Lots,9,Line Sales,10,Recipient  Not Known,11,Exhibition or Fairs",
                                FormulaBehaviour = 0
                            });
                        }
                    }
                    else if (lstGSTFileds[i].Tag == "DocType")
                    {
                        // Doc Type stores 0 for Tax Invoice through 5 for Others; Credit Note, for
                        // example, is stored as 4.
                        if (!objBLGen.CheckVoucherHdrBodyFlds(iCompanyId, iVType, lstGSTFileds[i].Tag, 1, ref sVType))
                        {
                            lstVFields.Add(new ClsVoucherFieldsCreation
                            {
                                sGroupName = "E-Way Bill",
                                sCaption = "Doc Type",
                                sFieldName = "DocType",
                                iVoucherType = iVType,
                                iDataTypeId = 9,
                                iDisplayControlId = 2,
                                bBody = false,
                                sColumnToType = "int",
                                iMaxSize = 4,
                                bReadOnly = false,
                                bHidden = false,
                                sDefaultValue = "0,Tax Invoice,1,Bill of Supply,2,Bill of Entry,3,Challan,4,Credit Note,5,Others",
                                FormulaBehaviour = 0
                            });
                        }
                    }
                    else if (lstGSTFileds[i].Tag == "TransactionType")
                    {
                        if (!objBLGen.CheckVoucherHdrBodyFlds(iCompanyId, iVType, lstGSTFileds[i].Tag, 1, ref sVType))
                        {
                            // Index 0 has an empty label, so a voucher can leave the transaction
                            // type blank.
                            lstVFields.Add(new ClsVoucherFieldsCreation
                            {
                                sGroupName = "E-Way Bill",
                                sCaption = "Transaction Type",
                                sFieldName = "TransactionType",
                                iVoucherType = iVType,
                                iDataTypeId = 9,
                                iDisplayControlId = 2,
                                bBody = false,
                                sColumnToType = "int",
                                iMaxSize = 4,
                                bReadOnly = false,
                                bHidden = false,
                                sDefaultValue = "0,,1,Regular,2,Bill To-Ship To,3,Bill From-Ship From,4,Combination of 2 and 3",
                                FormulaBehaviour = 0
                            });
                        }
                    }
                    else if (lstGSTFileds[i].Tag == "ExpImpPointPin")
                    {
                        if (!objBLGen.CheckVoucherHdrBodyFlds(iCompanyId, iVType, lstGSTFileds[i].Tag, 1, ref sVType))
                        {
                            // The same 10-character column with a 6-character entry cap as PIN at
                            // 769.
                            lstVFields.Add(new ClsVoucherFieldsCreation
                            {
                                sGroupName = "E-Way Bill",
                                sCaption = "ExpImp Point Pin",
                                sFieldName = "ExpImpPointPin",
                                iVoucherType = iVType,
                                iDataTypeId = 0,
                                iDisplayControlId = 0,
                                bBody = false,
                                sColumnToType = "nvarchar(10)",
                                iMaxSize = 6,
                                bReadOnly = false,
                                bHidden = false,
                                FormulaBehaviour = 0
                            });
                        }
                    }
                }

                // This block runs for credit/debit-note voucher types (lstB2CL or lstSCDN). The
                // "b" suffix, with flag 0 instead of 1, gives the body copy of a field its own
                // name. When the suffix flag is false, the header name is used and the header
                // check applies.
                if (lstB2CL.Where(x => x.ID == iVType).Count() > 0 || lstSCDN.Where(x => x.ID == iVType).Count() > 0)
                {
                    // For lstB2CL and lstSCDN types this always checks the header field
                    // ReasonForIssuingNote, because bDocTypeHdr is false. The visible field is
                    // therefore always in the header.
                    if (!objBLGen.CheckVoucherHdrBodyFlds(iCompanyId, iVType, "ReasonForIssuingNote" + (bDocTypeHdr == true ? "b" : ""), bDocTypeHdr == true ? 0 : 1, ref sVType))
                    {
                        lstVFields.Add(new ClsVoucherFieldsCreation
                        {
                            sCaption = "Reason For Issuing Note",
                            sFieldName = "ReasonForIssuingNote" + (bDocTypeHdr == true ? "b" : ""),
                            iVoucherType = iVType,
                            iDataTypeId = 9,
                            iDisplayControlId = 2,
                            bBody = bDocTypeHdr,
                            sColumnToType = "int",
                            iMaxSize = 4,
                            bReadOnly = false,
                            bHidden = false,
                            sDefaultValue = "0,Sales Return,1,Post sale discount,2,Deficiency in service,3,Correction in invoice,4,Change in POS,5,Finalization of Provisional assessment,6,Others",
                            FormulaBehaviour = 0
                        });
                    }
                    // This is the hidden twin of the field above. When bNRBodyFields is true it
                    // becomes a body column named ReasonForIssuingNoteb; otherwise it would carry
                    // the same header name as the visible one, so it is not added.
                    if (bNRBodyFields != bDocTypeHdr && !objBLGen.CheckVoucherHdrBodyFlds(iCompanyId, iVType, "ReasonForIssuingNote" + (bNRBodyFields == true ? "b" : ""), bNRBodyFields == true ? 0 : 1, ref sVType))
                    {
                        // Worked case: with BL_General.bCrDrbodyFlds on and iVType in lstB2CL,
                        // bNRBodyFields is true, so the visible header ReasonForIssuingNote and a
                        // hidden body ReasonForIssuingNoteb are each queued when missing. For a
                        // type only in lstSCDN, bNRBodyFields stays false and only the visible
                        // field is considered.
                        lstVFields.Add(new ClsVoucherFieldsCreation
                        {
                            sCaption = "Reason For Issuing Note",
                            sFieldName = "ReasonForIssuingNote" + (bNRBodyFields == true ? "b" : ""),
                            iVoucherType = iVType,
                            iDataTypeId = 9,
                            iDisplayControlId = 2,
                            bBody = bNRBodyFields,
                            sColumnToType = "int",
                            iMaxSize = 4,
                            bReadOnly = false,
                            bHidden = true,
                            sDefaultValue = "0,Sales Return,1,Post sale discount,2,Deficiency in service,3,Correction in invoice,4,Change in POS,5,Finalization of Provisional assessment,6,Others",
                            FormulaBehaviour = 0
                        });
                    }
                }
                // Voucher types in lstB2CL get a read-only Inclusive Tax field, a hidden twin of
                // it, and a body GST Rate column with 2 decimals.
                if (lstB2CL.Where(x => x.ID == iVType).Count() > 0)
                {
                    // Because bDocTypeHdr is false, the visible Inclusive Tax for lstB2CL types is
                    // a read-only header field.
                    if (!objBLGen.CheckVoucherHdrBodyFlds(iCompanyId, iVType, "InclusiveTax" + (bDocTypeHdr == true ? "b" : ""), bDocTypeHdr == true ? 0 : 1, ref sVType))
                    {
                        lstVFields.Add(new ClsVoucherFieldsCreation
                        {
                            sCaption = "Inclusive Tax",
                            sFieldName = "InclusiveTax" + (bDocTypeHdr == true ? "b" : ""),
                            iVoucherType = iVType,
                            iDataTypeId = 9,
                            iDisplayControlId = 2,
                            bBody = bDocTypeHdr,
                            sColumnToType = "int",
                            iMaxSize = 4,
                            bReadOnly = true,
                            bHidden = false,
                            sDefaultValue = "0,No,1,Yes",
                            FormulaBehaviour = 0
                        });
                    }
                    // The hidden twin of Inclusive Tax follows the same bNRBodyFields naming rule
                    // as the Reason For Issuing Note twin at 1132.
                    if (bNRBodyFields != bDocTypeHdr && !objBLGen.CheckVoucherHdrBodyFlds(iCompanyId, iVType, "InclusiveTax" + (bNRBodyFields == true ? "b" : ""), bNRBodyFields == true ? 0 : 1, ref sVType))
                    {
                        // With bNRBodyFields true, this queues the hidden, read-only body column
                        // InclusiveTaxb.
                        lstVFields.Add(new ClsVoucherFieldsCreation
                        {
                            sCaption = "Inclusive Tax",
                            sFieldName = "InclusiveTax" + (bNRBodyFields == true ? "b" : ""),
                            iVoucherType = iVType,
                            iDataTypeId = 9,
                            iDisplayControlId = 2,
                            bBody = bNRBodyFields,
                            sColumnToType = "int",
                            iMaxSize = 4,
                            bReadOnly = true,
                            bHidden = true,
                            sDefaultValue = "0,No,1,Yes",
                            FormulaBehaviour = 0
                        });
                    }
                    // GST Rate is a body column checked with flag 0 and queued for every lstB2CL
                    // type, whatever the switches say.
                    if (!objBLGen.CheckVoucherHdrBodyFlds(iCompanyId, iVType, "GSTRate", 0, ref sVType))
                    {
                        lstVFields.Add(new ClsVoucherFieldsCreation
                        {
                            sCaption = "GST Rate",
                            sFieldName = "GSTRate",
                            iVoucherType = iVType,
                            iDataTypeId = 6,
                            iDisplayControlId = 0,
                            bBody = true,
                            sColumnToType = "float",
                            iMaxSize = 8,
                            bReadOnly = false,
                            bHidden = false,
                            sDefaultValue = "0.00",
                            iNoDecimal = 2,
                            FormulaBehaviour = 0
                        });
                    }
                }

                // Supply Note Type is added only for sales credit/debit notes in lstSCDN or
                // lstB2CL, and only when BL_General.bCrDrNewPopup is on. Its stored index runs
                // from 0 to 9, and 0 has an empty label.
                if (BL_General.bCrDrNewPopup && (sBtype == "CN-Sales" || sBtype == "DN-Sales") && (lstSCDN.Where(x => x.ID == iVType).Count() > 0 || lstB2CL.Where(x => x.ID == iVType).Count() > 0))
                {
                    // Checked in the header with flag 1, and bBody takes bDocTypeHdr, which is
                    // false, so the check and the definition both point to the header.
                    if (!objBLGen.CheckVoucherHdrBodyFlds(iCompanyId, iVType, "SupplyNoteType", 1, ref sVType))
                    {
                        lstVFields.Add(new ClsVoucherFieldsCreation
                        {
                            sCaption = "Supply Note Type",
                            sFieldName = "SupplyNoteType",
                            iVoucherType = iVType,
                            iDataTypeId = 9,
                            iDisplayControlId = 2,
                            bBody = bDocTypeHdr,
                            sColumnToType = "int",
                            iMaxSize = 4,
                            bReadOnly = false,
                            bHidden = false,
                            sDefaultValue = "0,,1,Regular,2,B2CS,3,B2CL,4,EXPWP,5,EXPWOP,6,SEWP,7,SEWOP,8,DE,9,IntraState IGST",
                            FormulaBehaviour = 0
                        });
                    }
                }

                // Place of Supply is added for every voucher type. Its State master id is looked
                // up once and reused for the GSTIN State field at 1337.
                int iID = objBLGen.GetMasterTypeId(iCompanyId, "State", "Core", ref sVType);
                //Start ================= PoS ==============================
                if (!objBLGen.CheckVoucherHdrBodyFlds(iCompanyId, iVType, "PlaceofSupply" + (bDocTypeHdr == true ? "b" : ""), bDocTypeHdr == true ? 0 : 1, ref sVType))
                {
                    // Every voucher type that reaches this point is considered. When iID is above
                    // 0 the field links to the State master; when it is 0 the field is plain
                    // 60-character text.
                    lstVFields.Add(new ClsVoucherFieldsCreation
                    {
                        sCaption = "Place of Supply",
                        sFieldName = "PlaceofSupply" + (bDocTypeHdr == true ? "b" : ""),
                        iVoucherType = iVType,
                        iMasterTypeId = iID,
                        iDataTypeId = iID > 0 ? 12 : 0,
                        iDisplayControlId = iID > 0 ? 4 : 0,
                        bBody = bDocTypeHdr,
                        sColumnToType = "nvarchar(60)",
                        iMaxSize = 60,
                        bReadOnly = false,
                        bHidden = false,
                        FormulaBehaviour = 0,
                        iMasterLink = iID,
                        sMandatoryFields = "iMasterId,sName"
                    });
                }

                // The hidden twin of Place of Supply follows the same bNRBodyFields naming rule as
                // the other twins.
                if (bNRBodyFields != bDocTypeHdr && !objBLGen.CheckVoucherHdrBodyFlds(iCompanyId, iVType, "PlaceofSupply" + (bNRBodyFields == true ? "b" : ""), bNRBodyFields == true ? 0 : 1, ref sVType))
                {
                    // Queued only when bNRBodyFields is true, as the hidden body column
                    // PlaceofSupplyb with the same State link, or the same plain-text fallback, as
                    // the visible field.
                    lstVFields.Add(new ClsVoucherFieldsCreation
                    {
                        sCaption = "Place of Supply",
                        sFieldName = "PlaceofSupply" + (bNRBodyFields == true ? "b" : ""),
                        iVoucherType = iVType,
                        iMasterTypeId = iID,
                        iDataTypeId = iID > 0 ? 12 : 0,
                        iDisplayControlId = iID > 0 ? 4 : 0,
                        bBody = bNRBodyFields,
                        sColumnToType = "nvarchar(60)",
                        iMaxSize = 60,
                        bReadOnly = false,
                        bHidden = true,
                        FormulaBehaviour = 0,
                        iMasterLink = iID,
                        sMandatoryFields = "iMasterId,sName"
                    });
                }
                //End ================= Place of Supply ==============================
                if (!(lstB2CL.Where(x => x.ID == iVType).Count() > 0) && !(lstSCDN.Where(x => x.ID == iVType).Count() > 0) && !(lstImport.Where(x => x.ID == iVType).Count() > 0) && !(lstExportList.Where(x => x.ID == iVType).Count() > 0))
                {
                    // Is IGST is offered only to types outside lstB2CL, lstSCDN, lstImport and
                    // lstExportList. It is a No/Yes header list with No stored as 0 and Yes as 1.
                    if (!objBLGen.CheckVoucherHdrBodyFlds(iCompanyId, iVType, "IsIGST", 1, ref sVType))
                    {
                        lstVFields.Add(new ClsVoucherFieldsCreation
                        {
                            sCaption = "Is IGST",
                            sFieldName = "IsIGST",
                            iVoucherType = iVType,
                            iDataTypeId = 9,
                            iDisplayControlId = 2,
                            bBody = false,
                            sColumnToType = "int",
                            iMaxSize = 4,
                            bReadOnly = false,
                            bHidden = false,
                            sDefaultValue = "0,No,1,Yes",
                            FormulaBehaviour = 0
                        });
                    }
                }
                // Vendor Name, GSTIN and GSTIN State are added only for B2B and purchase notes,
                // and only when GSTIN validation is requested.
                if (sBtype == "B2B" || sBtype == "CN-Purchase" || sBtype == "DN-Purchase")
                {
                    // Without bValidateGSTIN none of these three fields is queued, whatever sBtype
                    // is.
                    if (bValidateGSTIN)
                    {
                        if (!objBLGen.CheckVoucherHdrBodyFlds(iCompanyId, iVType, "VendorName", 1, ref sVType))
                        {
                            // Vendor Name is the one field in this method sized at 100 characters,
                            // for both the column and the entry cap.
                            lstVFields.Add(new ClsVoucherFieldsCreation
                            {
                                sCaption = "Vendor Name",
                                sFieldName = "VendorName",
                                iVoucherType = iVType,
                                iDataTypeId = 0,
                                iDisplayControlId = 0,
                                bBody = false,
                                sColumnToType = "nvarchar(100)",
                                iMaxSize = 100,
                                bReadOnly = false,
                                bHidden = false,
                                FormulaBehaviour = 0
                            });
                        }
                        if (!objBLGen.CheckVoucherHdrBodyFlds(iCompanyId, iVType, "GSTIN", 1, ref sVType))
                        {
                            // GSTIN is a 60-character header text field with no master link.
                            lstVFields.Add(new ClsVoucherFieldsCreation
                            {
                                sCaption = "GSTIN",
                                sFieldName = "GSTIN",
                                iVoucherType = iVType,
                                iDataTypeId = 0,
                                iDisplayControlId = 0,
                                bBody = false,
                                sColumnToType = "nvarchar(60)",
                                iMaxSize = 60,
                                bReadOnly = false,
                                bHidden = false,
                                FormulaBehaviour = 0
                            });
                        }
                        // GSTIN State reuses the iID fetched for Place of Supply, so both fields
                        // either link to the same State master or both fall back to plain text.
                        if (!objBLGen.CheckVoucherHdrBodyFlds(iCompanyId, iVType, "GSTINState", 1, ref sVType))
                        {
                            lstVFields.Add(new ClsVoucherFieldsCreation
                            {
                                sCaption = "GSTIN State",
                                sFieldName = "GSTINState",
                                iVoucherType = iVType,
                                iMasterTypeId = iID,
                                iDataTypeId = iID > 0 ? 12 : 0,
                                iDisplayControlId = iID > 0 ? 4 : 0,
                                bBody = false,
                                sColumnToType = "nvarchar(60)",
                                iMaxSize = 60,
                                bReadOnly = false,
                                bHidden = false,
                                FormulaBehaviour = 0,
                                iMasterLink = iID,
                                sMandatoryFields = "iMasterId,sName"
                            });
                        }
                    }
                }
                // Type of Purchase and Filed Date go on these purchase-side voucher types, and
                // also on credit/debit-note types when the business type is a purchase note.
                List<IdNamePair> lstGVVTypes = objBLGen.GetVTypesByBaseVType("2560,1280,768,6400,2304,7936,8192", ref sVType, 0);
                // A type qualifies in one of two ways: through lstGVVTypes, whatever sBtype is, or
                // through lstSCDN or lstB2CL when sBtype is exactly CN-Purchase or DN-Purchase.
                if (lstGVVTypes.Where(x => x.ID == iVType).Count() > 0 || ((lstSCDN.Count(x => x.ID == iVType) > 0 || lstB2CL.Count(x => x.ID == iVType) > 0)
                    && (sBtype == "CN-Purchase" || sBtype == "DN-Purchase"))) // For ITC
                {
                    // Type of Purchase is a body column, so each line can carry its own category.
                    // The stored value is the index, from 0 to 6.
                    if (!objBLGen.CheckVoucherHdrBodyFlds(iCompanyId, iVType, "TypeofPurchase", 0, ref sVType))
                    {
                        // Type of Purchase stores the index, so, for example, For Taxable Supply
                        // (T4) is stored as 3.
                        lstVFields.Add(new ClsVoucherFieldsCreation
                        {
                            sCaption = "Type of Purchase",
                            sFieldName = "TypeofPurchase",
                            iVoucherType = iVType,
                            iDataTypeId = 9,
                            iDisplayControlId = 2,
                            bBody = true,
                            sColumnToType = "int",
                            iMaxSize = 4,
                            bReadOnly = false,
                            bHidden = false,
                            sDefaultValue = "0,For Other than Business (T1),1,For Exempt  Supply (T2),2,For Credit not available (T3),3,For Taxable Supply (T4),4,For Common Credit - Non Business,5,For Common Credit - Exempt Supply,6,For Ineligible Credit Section 17(5)",
                            FormulaBehaviour = 0
                        });
                    }
                    // Filed Date is held as text of up to 10 characters, not as a date field.
                    if (!objBLGen.CheckVoucherHdrBodyFlds(iCompanyId, iVType, "FiledDate", 1, ref sVType))
                    {
                        // The column is declared 60 characters wide, while entry is capped at 10.
                        lstVFields.Add(new ClsVoucherFieldsCreation
                        {
                            sCaption = "Filed Date",
                            sFieldName = "FiledDate",
                            iVoucherType = iVType,
                            iDataTypeId = 0,
                            iDisplayControlId = 0,
                            bBody = false,
                            sColumnToType = "nvarchar(60)",
                            iMaxSize = 10,
                            bReadOnly = false,
                            bHidden = false,
                            FormulaBehaviour = 0
                        });
                    }
                    // ITC Eligible is added only for B2B, IMP and CN-Purchase within the voucher
                    // types accepted at 1358.
                    if (sBtype == "B2B" || sBtype == "IMP" || sBtype == "CN-Purchase")// For ITC
                    {
                        // ITC Eligible stores 0 for NA through 4 for Rule 37-Reclaimed; 16(4), for
                        // example, is stored as 2.
                        if (!objBLGen.CheckVoucherHdrBodyFlds(iCompanyId, iVType, "ITCEligible", 1, ref sVType))
                        {
                            lstVFields.Add(new ClsVoucherFieldsCreation
                            {
                                sCaption = "ITC Eligible",
                                sFieldName = "ITCEligible",
                                iVoucherType = iVType,
                                iDataTypeId = 9,
                                iDisplayControlId = 2,
                                bBody = false,
                                sColumnToType = "int",
                                iMaxSize = 4,
                                bReadOnly = false,
                                bHidden = false,
                                sDefaultValue = "0,NA,1,POS,2,16(4),3,Rule 37-Reversed,4,Rule 37-Reclaimed",
                                FormulaBehaviour = 0
                            });
                        }
                    }
                }
                // The e-way bill creation is a separate call, not part of lstVFields. It runs
                // before Focus8FieldCreation and only when e-way bill is on and at least one
                // requested field is an e-way bill field.
                if (bEWayBill)
                {
                    // lstEWBFields was built from the caller's full list before the tax-amount
                    // names were removed, so it reflects everything requested. The e-way bill
                    // helper gets only the company, voucher type and sBtype, not this list.
                    if (lstEWBFields.Count() > 0) // if only EWB fields
                    {
                        // An error from this call is written into strError, but this method still
                        // goes on and returns true unless an exception is thrown.
                        EWayBillVoucherFieldsCreation(iCompanyId, iVType, sBtype, ref strError);
                    }
                }

                //Start ================= ORef Fields ==============================
                List<IdNamePair> lstORefVTypes = objBLGen.GetVTypesByBaseVType("3328,5632,7424,6144,6912", ref sVType, 0);
                // Voucher types built on these base types get header Ref.Doc and Ref.Date fields.
                if (lstORefVTypes.Where(x => x.ID == iVType).Count() > 0) // ORef Fields
                {
                    // Ref.Doc is header text with a 60-character column and entry capped at 50.
                    if (!objBLGen.CheckVoucherHdrBodyFlds(iCompanyId, iVType, "RefDoc", 1, ref sVType))
                    {
                        lstVFields.Add(new ClsVoucherFieldsCreation
                        {
                            sCaption = "Ref.Doc",
                            sFieldName = "RefDoc",
                            iVoucherType = iVType,
                            iDataTypeId = 0,
                            iDisplayControlId = 0,
                            bBody = false,
                            sColumnToType = "nvarchar(60)",
                            iMaxSize = 50,
                            bReadOnly = false,
                            bHidden = false,
                            FormulaBehaviour = 0
                        });
                    }

                    // Ref.Date uses the same int date shape as the other date fields in this
                    // method.
                    if (!objBLGen.CheckVoucherHdrBodyFlds(iCompanyId, iVType, "RefDate", 1, ref sVType))
                    {
                        lstVFields.Add(new ClsVoucherFieldsCreation
                        {
                            sCaption = "Ref.Date",
                            sFieldName = "RefDate",
                            iVoucherType = iVType,
                            iDataTypeId = 4,
                            iDisplayControlId = 0,
                            bBody = false,
                            sColumnToType = "int",
                            iMaxSize = 4,
                            bReadOnly = false,
                            bHidden = false,
                            FormulaBehaviour = 0
                        });
                    }
                }
                //End ================= ORef Fields ==============================
                Focus8FieldCreation(sGSTFCVType, lstVFields, lstSFields);
                // This point is reached only after Focus8FieldCreation has returned without
                // throwing.
                return true;
            }
            catch (Exception ex)
            {
                // Only the exception message is logged, with a timestamp. The same message is
                // passed back through strError.
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] GetGSTFields : " + ex.Message);
                // This replaces any text an earlier call left in strError, so after a failure the
                // caller sees only the exception message.
                strError = ex.Message;
                // false is returned for any exception, whichever step raised it.
                return false;
            }
        }
    }
}
