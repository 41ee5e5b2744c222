/*
 * Resolves the invoice reference typed on a return note's header and either fills the note's
 * invoice number, date, value, supply note type and place of supply from the matched voucher, or
 * resets those fields when nothing is resolved. Control passes from the note's returns mapping and
 * GST preferences to one of three lookup routes: an abbreviated reference with year ID 0, an
 * abbreviated reference with a later year ID, or a bare number that may match zero, one or several
 * vouchers, the last settled through a selection dialog. Each route builds the same five-control
 * tax mapping for the invoice's voucher type before asking for invoice details. In the new popup
 * mode, each route also derives a supply type name from the upload section mappings and turns it
 * into an ID. All data comes through objBLGen and objBLPref, the shared field sError is passed by
 * ref through every lookup, and field IDs must carry the ProtectedField flag before they are
 * compared with header extras.
 */
using System;
using FControls;
using Microsoft.Win32;
using System.Windows;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using DradeVel.DataStructs;
using DradeVel.BL;
using Focus.GSTN;
using Focus.GSTN.API;
using Focus.Common.DataStructs;
using Focus.TranSettings.DataStructs;
using Focus.Conn;
using Focus.Transactions.DataStructs;
using DradeVel.UI;
using TelsaRix.Schema;

using Newtonsoft.Json;
using Microsoft.Win32.SafeHandles;
using System.Security.Authentication;

namespace DradeVel.UI
{
    public partial class ClsDradeVel
    {
        /// <summary>
        /// Runs when the original-invoice reference is entered on a credit or debit note. It finds
        /// that invoice, checks it belongs to the party on the first body row, and copies its
        /// number, date, value, place of supply and note supply type into the header extra fields.
        /// It returns false only when a lookup reports an error or an exception is caught. Every
        /// other outcome, including a validation message shown to the user, returns true so the
        /// entry can go on.
        /// </summary>
        public bool PostReturnsValues(Transaction objTrans,VWVoucherSettings objSettings, int iFieldId, string strFieldName, int iRowindex)
        {
            // Everything below runs inside this try, so an exception thrown by any lookup,
            // conversion or list access ends in the catch at the bottom, which shows the message
            // and returns false instead of letting the exception leave the method.
            try
            {
                // bPlaceofSupply, sPlaceofSupply, sPOSStateCode, sPOSEntityName and iStateCode are
                // all filled by GetPlaceofSupply through ref parameters. Only bPlaceofSupply,
                // sPlaceofSupply and sPOSStateCode are read afterwards, to choose between the
                // entity-wise state and the plain place-of-supply state.
                bool bPlaceofSupply = false;
                string sPlaceofSupply = string.Empty, sPOSStateCode = string.Empty, sPOSEntityName = string.Empty;
                int iStateCode = 0;
                // sValue later receives the section name of the note's own returns mapping, such
                // as "CN-Sales" or "DN-Purchase". Every sales-or-purchase decision further down
                // tests it with a lower-case Contains on "sales" or "pur", and the final
                // place-of-supply switch compares it exactly.
                string sValue = string.Empty;
                // The company ID is read from application-wide properties. Convert.ToInt32 on a
                // missing property gives 0 rather than throwing, so every company-scoped lookup
                // below would then run for company 0.
                int iCompId = Convert.ToInt32(Application.Current.Properties["CompId"]);
                // sNoteSupplyType collects the supply type name chosen by the section rules. It
                // stays empty when no rule applies, and iNoteSupplyType then keeps its starting
                // value 0, which is what gets written to the supply note type field.
                string sNoteSupplyType = "";
                // newNoteSupplyType_fieldId starts at -1 and keeps that value when the popup mode
                // is off, when preferences are null, or when the first body row has no tag. In the
                // B2C test below, any invoice state other than -1 then counts as a different state
                // from the company's, so only the amount decides.
                int iNoteSupplyType = 0, newNoteSupplyType_fieldId = -1;
                // Translation table from supply type names to the IDs stored in the supply note
                // type field. Lookups use exact, case-sensitive equality, so a name coming from
                // invoice data, such as an export type, becomes an ID only if it matches one of
                // these spellings; for example "B2CL" maps to 3, while an unlisted name is never
                // mapped.
                List<IDName> NoteSupplyTypeList = new List<IDName>()
                    {
                        new IDName () { ID = 0, Name = "" },
                        new IDName () { ID = 1, Name = "Regular" },
                        new IDName () { ID = 2, Name = "B2CS" },
                        new IDName () { ID = 3, Name = "B2CL" },
                        new IDName () { ID = 4, Name = "EXPWP" },
                        new IDName () { ID = 5, Name = "EXPWOP" },
                        new IDName () { ID = 6, Name = "SEWP" },
                        new IDName () { ID = 7, Name = "SEWOP" },
                        new IDName () { ID = 8, Name = "DE"},
                        new IDName () { ID = 9, Name = "IntraState IGST"}
                    };

                // Both IDs start at 0. iFieldId_supplytype is looked up only for sales-side notes
                // in popup mode, so for every other note it stays 0 when the fill and reset loops
                // compare against it.
                int iFieldId_POS = 0, iFieldId_supplytype = 0;

                // Each flagged field ID is appended here as soon as it has been combined with the
                // ProtectedField flag.
                List<int> lstProtectedFields = new List<int>();

                List<CLsCreditNotesBT> lstBt = new List<CLsCreditNotesBT>();
                // sError is a member shared with the rest of the class. It is cleared here and
                // again only on the dialog route, so every other emptiness test of it reads
                // whatever text the most recent ref call left, including calls made earlier on the
                // same route.
                sError = string.Empty;
                // iType is the kind of the note's own voucher type. It is read only in the final
                // switch, where kinds 3 and 5 copy the invoice's state into the place-of-supply
                // field.
                int iType = objBLGen.GetTypeOfVoucher(objTrans.Header.VoucherType, ref sError);
                // The returns mapping for the current voucher type. Its first entry supplies both
                // the voucher type compared with the current voucher before any lookup and the
                // section name kept in sValue.
                lstBt = objBLPref.GetVouchersmappingReturns(iCompId, objTrans.Header.VoucherType , ref sError);
                
                // A null mapping falls through to the final return true, and an empty one returns
                // true in the else branch, so vouchers with no returns mapping are left untouched.
                if (lstBt != null)
                {
                    // Only the first mapping entry is used from here on; further entries for the
                    // same voucher type are ignored.
                    if (lstBt.Count() > 0)
                    {
                        // A return value of 1 means place-of-supply settings apply. With
                        // entity-wise place of supply, "-1" means no entity is configured.
                        // Otherwise the state comes from the entity tagged on the first body row,
                        // and a tag of 0 leaves it empty.
                        int iIsPOS = objBLGen.GetPlaceofSupply(objTrans.Header.Date, ref bPlaceofSupply, ref sPlaceofSupply, ref sPOSStateCode, ref sPOSEntityName, ref iStateCode, 0);
                        // sStateCode stays empty unless place-of-supply settings apply. It is
                        // written to the place-of-supply field only for notes whose kind and
                        // section do not take the invoice's own state.
                        string sStateCode = "";
                        if (iIsPOS == 1)
                        {
                            if (bPlaceofSupply)
                            {
                                if (sPlaceofSupply != "-1")
                                {
                                    // The FATag of the first body row picks the entity whose state
                                    // applies. The same row also provides the party through Book
                                    // further down.
                                    int iTag = objTrans.BodyData[0].FATag;
                                    if (iTag != 0)
                                    {
                                        // sPlaceofSupply is converted to int at this point, so
                                        // whenever it is not "-1" it must hold a number. A
                                        // non-numeric value throws and the catch returns false.
                                        sStateCode = GetStateCodefromMultipleEntity(iCompId, Convert.ToInt32(sPlaceofSupply), iTag);
                                    }
                                }
                            }
                            else
                                sStateCode = sPOSStateCode;

                            // An empty state code becomes "0" so the integer conversion cannot
                            // fail.
                            if (sStateCode == "")
                            {
                                // For example, entity-wise place of supply with a first-row tag of
                                // 0 leaves sStateCode empty. It becomes "0" here and is then
                                // passed to GetPOSStateiMasterId as 0.
                                sStateCode = "0";
                            }
                            // sStateCode now holds the master ID of the state, which is the form
                            // the place-of-supply field stores.
                            sStateCode = Convert.ToString(objBLGen.GetPOSStateiMasterId(Convert.ToInt32((sStateCode))));
                        }

                        GSTPreferences objGSTPreferences = new GSTPreferences();
                        // The preference record is read for the current company and the year ID
                        // held by GetiYearID. compID repeats the company lookup already stored in
                        // iCompId.
                        int iYearId = GetiYearID.iYearID;
                        int compID = Convert.ToInt32(Application.Current.Properties["CompId"]);
                        objGSTPreferences = objBLPref.GetPreferencesDetails(compID, iYearId, ref sError);
                        // newNoteSupplyType_fieldId holds the company's own state for the B2CL
                        // test. It comes from the multi-entity tag when one is configured, or from
                        // the preference state otherwise. It stays -1 if the first body row has no
                        // tag.
                        if (BL.BL_General.bCrDrNewPopup)
                        {
                            // A null preference record leaves newNoteSupplyType_fieldId at -1
                            // here. The later test of bInvNoValidate reads the same record again.
                            if (objGSTPreferences != null)
                            {
                                // A positive iCDId together with a positive iTag selects the
                                // multi-entity path. Any other combination falls back to
                                // iStateName, the single state stored in preferences.
                                if (objGSTPreferences.iCDId > 0)
                                {
                                    if (objGSTPreferences.iTag > 0)
                                    {
                                        int NSUMe = objTrans.BodyData[0].FATag;
                                        if (NSUMe > 0)
                                        {
                                            // GetMEPOSMasterId resolves the company's state from
                                            // the preference tag and the first row's FATag. This
                                            // keeps the B2CL test comparing like with like when
                                            // several entities exist.
                                            newNoteSupplyType_fieldId = objBLGen.GetMEPOSMasterId(iCompId, objGSTPreferences.iTag, NSUMe, ref sError);
                                        }
                                    }
                                    else
                                    {
                                        newNoteSupplyType_fieldId = objGSTPreferences.iStateName;
                                    }

                                }
                                else
                                {
                                    newNoteSupplyType_fieldId = objGSTPreferences.iStateName;
                                }
                            }
                        }

                        // With invoice-number validation turned off in preferences, the method
                        // leaves every field untouched.
                        if (objGSTPreferences.bInvNoValidate)
                        {
                            return true; 
                        }
                        // getFieldId returns 0 when the named header field does not exist for this
                        // voucher type, which the check further down relies on. The trailing 1 is
                        // passed in the same way for every field looked up in this method.
                        iFieldId_POS= objBLGen.getFieldId(iCompId, objTrans.Header.VoucherType, "PlaceofSupply", 1);
                        int iPOS_fieldId = iFieldId_POS;
                        // Header extra IDs carry the ProtectedField flag, so the flagged ID is
                        // what the loops below compare against. The unflagged value is kept in
                        // iPOS_fieldId for the "not defined" test.
                        iFieldId_POS = (int)((long)iFieldId_POS |
                         (long)Focus.Transactions.DataStructs.VchFieldType.ProtectedField);
                        // The flagged place-of-supply ID is the key used both by the fill loop and
                        // by the reset loops.
                        lstProtectedFields.Add(iFieldId_POS);

                        // The invoice number, date and value fields are flagged in the same way.
                        // These three IDs are the keys used when the reference is read and when
                        // HeaderExtra is filled or cleared.
                        int iInvNum_fieldId = objBLGen.getFieldId(iCompId, objTrans.Header.VoucherType, "inum", 1);
                        iInvNum_fieldId = (int)((long)iInvNum_fieldId |
                            (long)Focus.Transactions.DataStructs.VchFieldType.ProtectedField);
                        lstProtectedFields.Add(iInvNum_fieldId);

                        int iInvDate_FieldId = objBLGen.getFieldId(iCompId, objTrans.Header.VoucherType, "idt", 1);
                        iInvDate_FieldId = (int)((long)iInvDate_FieldId |
                            (long)Focus.Transactions.DataStructs.VchFieldType.ProtectedField);
                        lstProtectedFields.Add(iInvDate_FieldId);

                        int iInvVal_FieldId = objBLGen.getFieldId(iCompId, objTrans.Header.VoucherType, "val", 1);
                        iInvVal_FieldId = (int)((long)iInvVal_FieldId |
                            (long)Focus.Transactions.DataStructs.VchFieldType.ProtectedField);
                        lstProtectedFields.Add(iInvVal_FieldId);

                        // This must test the unflagged ID. After the OR with ProtectedField,
                        // iFieldId_POS is no longer zero even when the field does not exist.
                        if (iPOS_fieldId == 0)
                        {
                            // Returning true here lets entry continue with no header field
                            // changed, because the invoice can only be resolved when a
                            // place-of-supply field exists.
                            Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [ClsDradeVel] PostCNotesTax : Place of Supply field is not defined.");
                            return true;
                        }

                        if (BL.BL_General.bCrDrNewPopup)
                        {
                            // The debit-note mapping is read for the current voucher type. Only
                            // its first entry is examined, and its section name decides whether
                            // the supply note type field must exist.
                            List<CLsCreditNotesBT> lst = objBLPref.GetVouchersmappingDebitNotes(iCompId, objTrans.Header.VoucherType, ref sError);
                            if (lst.Count > 0)
                            {
                                // When the first entry belongs to a different voucher type, no
                                // supply type field is looked up, and iFieldId_supplytype stays 0.
                                if (lst[0].iVoucherType == objTrans.Header.VoucherType)
                                {
                                    // Purchase notes have no supply note type field, so only sales
                                    // notes need it to exist.
                                    if (lst[0].sSectionName != "DN-Purchase" && lst[0].sSectionName != "CN-Purchase")
                                    {
                                        // The field is looked up only for sales-side notes, and it
                                        // is flagged like the other IDs so that the fill and reset
                                        // loops can match it.
                                        iFieldId_supplytype = objBLGen.getFieldId(iCompId, objTrans.Header.VoucherType, "SupplyNoteType", 1);
                                        int iSupplyType_fieldId = iFieldId_supplytype;
                                        iFieldId_supplytype = (int)((long)iFieldId_supplytype |
                                            (long)Focus.Transactions.DataStructs.VchFieldType.ProtectedField);
                                        lstProtectedFields.Add(iFieldId_supplytype);

                                        if (iSupplyType_fieldId == 0)
                                        {
                                            Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [ClsDradeVel] PostCNotesTax : Supply Note Type field is not defined.");
                                            // As with place of supply, a sales-side note without
                                            // this field stops here before any lookup, leaving all
                                            // header fields as they are.
                                            return true;
                                        }
                                    }
                                }
                            }
                        }

                        // The supplier or customer is read from the book of the first body row.
                        // Without one, invoice ownership cannot be checked.
                        if (lstBt[0].iVoucherType == objTrans.Header.VoucherType)
                        {
                            // prvInvNo receives the raw reference the user typed, for example
                            // "SI:0042" or "0042". Its form picks the lookup route below.
                            string prvInvNo = string.Empty;
                            sValue = lstBt[0].sSectionName;
                            // Book on the first body row identifies the selected customer or
                            // vendor. Every invoice lookup below is either limited to this value
                            // or checked against the iBook of its result.
                            int icbposition = objTrans.BodyData[0].Book;

                            if (icbposition <= 0)
                            {
                                // The message is shown and true returned, so the reference stays
                                // as typed until a party is chosen and the field is posted again.
                                FControls.FMessageBox.Show("Customer/Vendor selection is madatory.", "Focus8GST", MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                                return true;
                            }

                            // The reference typed by the user is read from the invoice-number
                            // field before that field is overwritten with the resolved number.
                            for (int j = 0; j < objTrans.HeaderExtra.Count(); j++)
                            {
                                // The comparison uses the flagged ID, because header extras carry
                                // the ProtectedField flag in their IDs.
                                if (objTrans.HeaderExtra[j].ID == iInvNum_fieldId)
                                {
                                    // Convert.ToString turns a null Tag into an empty string, so a
                                    // field that was never filled counts as an empty reference and
                                    // leads to the reset below.
                                    prvInvNo = Convert.ToString(objTrans.HeaderExtra[j].Tag);
                                    break;
                                }

                            }

                            // lstReturnsTax receives the detailed invoice row from whichever route
                            // resolves the reference. Whether it is empty at the end decides
                            // between filling and resetting the header fields.
                            List<ClsReturnsTax> lstReturnsTax = new List<ClsReturnsTax>();

                            // An empty or whitespace reference skips all lookups and goes straight
                            // to the reset after this block.
                            if (!string.IsNullOrWhiteSpace (prvInvNo))
                            {
                                // An "ABBR:number" reference is resolved here only when the year
                                // ID is 0. Any other reference, including "ABBR:number" with a
                                // year ID above 0, goes to the else branch.
                                if (prvInvNo.Contains(":") && GetiYearID.iYearID == 0)
                                {
                                    // The part before the first colon is the voucher abbreviation
                                    // and the rest is the invoice number. For "SI:0042", the
                                    // abbreviation is "SI" and the number is "0042".
                                    string sVoucherAbbr = prvInvNo.Substring(0, prvInvNo.IndexOf(":"));
                                    // IndexOf finds the first colon, so for "SI:A:7" the
                                    // abbreviation is "SI" and the number is "A:7". An input
                                    // starting with a colon gives an empty abbreviation.
                                    string sInvNo = prvInvNo.Substring(prvInvNo.IndexOf(":") + 1);
                                    // The abbreviation is resolved to a voucher type of this
                                    // company, and that type's kind is then read for the section
                                    // check.
                                    int iVType = objBLGen.GetVoucherTypebyAbbr(iCompId, sVoucherAbbr);
                                    int itype = objBLGen.GetTypeOfVoucher(iVType, ref sError);
                                    // The referenced voucher must match the note's section. A
                                    // sales section needs voucher type 1 and a purchase section
                                    // needs type 2. Otherwise the reference is rejected as not
                                    // valid.
                                    if ((sValue.ToLower().Contains("sales") && itype == 1) ||
                                    (sValue.ToLower().Contains("pur") && itype == 2))
                                    {
                                        // Only the first section mapping for the invoice's voucher
                                        // type is used. With no mapping, sectionName stays empty
                                        // and an empty lstfmapping is passed to the detail lookup.
                                        List<VoucherMapping> lstVoucherMapping = objBLPref.GetSectionsDataforPostReturnValues(iCompId, iVType, ref sError);
                                        List<GSTFieldsMapping> lstfmapping = new List<GSTFieldsMapping>();
                                        string sectionName = string.Empty;
                                        if (lstVoucherMapping != null)
                                        {
                                            if (lstVoucherMapping.Count > 0)
                                            {
                                                sectionName = lstVoucherMapping[0].sSectionName;
                                                // Field mappings for that voucher type and section.
                                                // A null result is logged together with sError and
                                                // replaced by an empty list, so the filter and the
                                                // control loop still run and add all five controls
                                                // with empty columns.
                                                List<GSTFieldsMapping> lstFmaping = objBLPref.GetVoucherMappingDatabyRnVtBt(iCompId, iVType, sectionName, ref sError);
                                                if (lstFmaping == null)
                                                {
                                                    SetLog.Log("DradeVelUI", DateTime.Now.ToString() + " PostReturnsValues - " + sError);
                                                    lstFmaping = new List<GSTFieldsMapping>();
                                                }

                                                // Duplicate mappings for the same field, column and
                                                // table are reduced to the first one, so each tax
                                                // control resolves to a single column.
                                                lstFmaping = lstFmaping.GroupBy(x => new { x.sFocusFieldName, x.sColumn, x.sTableName })
                                                        .Select(y => y.First()
                                                        ).ToList();

                                                List<string> lstProFields = new List<string>() { "CGSTInp", "SGSTInp", "IGSTInp", "CessInp", "Taxable ValueInp" };
                                                // Only the five input-side tax fields are kept, and
                                                // any other mapped field is dropped before the
                                                // control loop runs.
                                                lstFmaping = lstFmaping.Where(y => lstProFields.Any(x => x == y.sFocusFieldName)).ToList();

                                                List<string> lstControls = new List<string>() { "CGST", "SGST", "IGST", "Cess", "Taxable Value" };
                                                // Every one of the five tax controls ends up in
                                                // lstfmapping unless it is mapped to an empty
                                                // column. A control with no mapping at all is still
                                                // added, with an empty column. For example, if only
                                                // CGSTInp maps to a column, CGST gets that column
                                                // and SGST, IGST, Cess and Taxable Value each get
                                                // "".
                                                foreach (string sControl in lstControls)
                                                {
                                                    // The match adds the "Inp" suffix to the control
                                                    // name, so the control "Taxable Value" looks for
                                                    // "Taxable ValueInp".
                                                    if (lstFmaping.Where(x => x.sFocusFieldName == (sControl + "Inp")).Count() > 0)
                                                    {
                                                        string sCol = lstFmaping.Where(x => x.sFocusFieldName == (sControl + "Inp")).ToList()[0].sColumn;

                                                        if (!string.IsNullOrEmpty(sCol))
                                                        {
                                                            // sParameterName is the control name without the
                                                            // suffix. For example, a mapping of "IGSTInp" to
                                                            // some column becomes an entry with that column and
                                                            // parameter "IGST".
                                                            lstfmapping.Add(new GSTFieldsMapping() { sColumn = sCol, sParameterName = sControl });
                                                        }
                                                    }
                                                    else
                                                    {
                                                        lstfmapping.Add(new GSTFieldsMapping() { sColumn = "", sParameterName = sControl });
                                                    }
                                                }
                                            }
                                        }

                                        // Year -1 is passed along with the invoice's voucher type,
                                        // the number part after the colon, the tax mapping, its
                                        // section and the selected party. The result row supplies
                                        // the invoice number, date, amount, state, book and
                                        // voucher type used below.
                                        lstReturnsTax = objBLPref.GetDetailsByVTForSI(iCompId, -1, iVType, sInvNo, lstfmapping, sectionName, ref sError, icbposition);

                                        // An empty result with an error text is treated as a
                                        // failed lookup and returns false. An empty result with no
                                        // error only means the invoice was not found.
                                        if (lstReturnsTax.Count() <= 0)
                                        {
                                            // sError may also hold text left by the mapping
                                            // lookups above, because it is not cleared between
                                            // those calls and this one.
                                            if (sError != "")
                                            {
                                                SetLog.Log("DradeVelUI", DateTime.Now.ToString() + " [PostReturnsValues] :" + sError);
                                                return false;
                                            }
                                            // After this message, control falls through with
                                            // lstReturnsTax empty, so the header fields are reset
                                            // and true is returned.
                                            FControls.FMessageBox.Show("Invoice Number '" + prvInvNo + "' is not available in Focus.", "Focus8GST", MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                                        }
                                        else if (icbposition != lstReturnsTax[0].iBook)
                                        {
                                            FControls.FMessageBox.Show("Invoice number is not respective to selected customer/Vendor.", "Focus8GST", MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                                            return true;
                                        }
                                        else
                                        {

                                            // Supply type derivation runs only in the new popup
                                            // mode. When the mode is off, iNoteSupplyType stays 0
                                            // and the supply type field is never written.
                                            if (BL.BL_General.bCrDrNewPopup)
                                            {
                                                // The upload section mappings of the whole company
                                                // are read. The entries for the invoice's voucher
                                                // type decide how its supply type is found.
                                                List<VoucherMapping> ExcelUploadlstvoucher1 = objBLPref.GetSectionsDataforExcelUpload(iCompId, ref sError);
                                                // A non-positive iVType skips derivation entirely,
                                                // so the fill loop later writes a supply type of 0.
                                                if (iVType > 0)
                                                {
                                                    // When exactly one upload mapping exists for the
                                                    // invoice's voucher type, its section name decides
                                                    // the note supply type directly. With several, the
                                                    // invoice's own business type is read, and
                                                    // bBTypeselection chooses the first argument, 0 or
                                                    // 1, passed to the lookup.
                                                    if (ExcelUploadlstvoucher1.Where(x => x.iVoucherType == iVType).Count() == 1)
                                                    {
                                                        // With exactly one upload mapping for this voucher
                                                        // type, its section name alone decides the result,
                                                        // without reading the invoice's business type.
                                                        sectionName = ExcelUploadlstvoucher1.Where(y => y.iVoucherType == iVType).ToList()[0].sSectionName;
                                                        if (!string.IsNullOrEmpty(sectionName))
                                                        {
                                                            if (sectionName == "B2B")
                                                            {
                                                                // A single B2B mapping always gives "Regular", which
                                                                // is ID 1 in the table above.
                                                                sNoteSupplyType = "Regular";
                                                            }
                                                            else if (sectionName == "B2C")
                                                            {
                                                                // The note is B2CL only when the invoice state
                                                                // differs from the company state and the absolute
                                                                // amount is over 250000. Examples: 300000 from
                                                                // another state gives B2CL. -260000 from another
                                                                // state also gives B2CL. Exactly 250000, or any
                                                                // amount within the same state, gives B2CS.
                                                                if ((lstReturnsTax[0].iStateCode != newNoteSupplyType_fieldId) &&
                                                                    ((lstReturnsTax[0].dAmount > 250000) || (lstReturnsTax[0].dAmount < -250000)))
                                                                {
                                                                    // B2CL depends on both the invoice's iStateCode and
                                                                    // its dAmount from the detailed row. For example, a
                                                                    // state of 7 against a company state of 9 with an
                                                                    // amount of 300000 gives B2CL.
                                                                    sNoteSupplyType = "B2CL";

                                                                }
                                                                else
                                                                {
                                                                    // Any B2C invoice that fails either part of the
                                                                    // test, such as one from the company's own state,
                                                                    // gets B2CS, which is ID 2.
                                                                    sNoteSupplyType = "B2CS";
                                                                }
                                                            }
                                                            else if (sectionName == "EXP")
                                                            {
                                                                // Single quotes in the invoice number are doubled so
                                                                // the number stays inside the SQL string literal.
                                                                string query = "tCore_Header_" + GetiYearID.iYearID.ToString() + ".iVoucherType = " + iVType.ToString() + " and tCore_Header_" + GetiYearID.iYearID.ToString() + ".sVoucherNo = '" + sInvNo.Replace("'", "''") + "'";
                                                                // This call passes 1 and true, the same pair used on
                                                                // the bBTypeselection route when an EXP mapping
                                                                // exists. An empty result leaves the supply type
                                                                // empty.
                                                                List<AdjustedInvoiceData> lstAdjustedInvoices = objBLPref.GetCNDNAdjustedInvoiceData(1, true, iVType, query, ref sError, iCompId);
                                                                if (lstAdjustedInvoices.Count > 0)
                                                                {
                                                                    // ExcelExportType is used as the supply type name
                                                                    // directly, so it becomes an ID only if it matches a
                                                                    // name in NoteSupplyTypeList, such as "EXPWP".
                                                                    sNoteSupplyType = lstAdjustedInvoices[0].ExcelExportType;
                                                                }
                                                            }
                                                        }
                                                    }
                                                    else if (ExcelUploadlstvoucher1.Where(x => x.iVoucherType == iVType).Count() > 0)
                                                    {
                                                        // Only the first matching mapping's bBTypeselection
                                                        // is read, even when several upload mappings share
                                                        // this voucher type.
                                                        bool Btypeeselction = ExcelUploadlstvoucher1.Where(y => y.iVoucherType == iVType).ToList()[0].bBTypeselection;
                                                        if (!Btypeeselction)
                                                        {
                                                            List<AdjustedInvoiceData> lstExcelAdata = new List<AdjustedInvoiceData>();
                                                            // This filter is built in the same way as the EXP
                                                            // filter above, matching the header table of the
                                                            // current year by voucher type and quoted number.
                                                            string query = "tCore_Header_" + GetiYearID.iYearID.ToString() + ".iVoucherType = " + iVType.ToString() + " and tCore_Header_" + GetiYearID.iYearID.ToString() + ".sVoucherNo = '" + sInvNo.Replace("'", "''") + "'";
                                                            // An EXP mapping for this voucher type sets the
                                                            // second argument to true for the adjusted-invoice
                                                            // lookup.
                                                            if (ExcelUploadlstvoucher1.Where(x => x.iVoucherType == (iVType) && x.sSectionName == "EXP").Count() > 0)
                                                            {
                                                                lstExcelAdata = objBLPref.GetCNDNAdjustedInvoiceData(0, true, iVType, query, ref sError, iCompId);

                                                            }
                                                            else
                                                            {
                                                                lstExcelAdata = objBLPref.GetCNDNAdjustedInvoiceData(0, false, iVType, query, ref sError, iCompId);

                                                            }
                                                            // An empty result leaves sNoteSupplyType empty, so
                                                            // the supply type field later receives 0.
                                                            if (lstExcelAdata.Count > 0)
                                                            {
                                                                // The invoice's own BusinessType replaces the
                                                                // section name, so a voucher type mapped to several
                                                                // sections is classified invoice by invoice.
                                                                sectionName = lstExcelAdata[0].BusinessType;
                                                                if (sectionName == "B2B")
                                                                {
                                                                    // A B2B invoice of type "Deemed Exp" takes its
                                                                    // export type from the invoice data instead of
                                                                    // "Regular".
                                                                    if (lstExcelAdata[0].InvType == "Deemed Exp")
                                                                    {
                                                                        sNoteSupplyType = lstExcelAdata[0].ExcelExportType;
                                                                    }
                                                                    else
                                                                    {
                                                                        // Any B2B invoice type other than "Deemed Exp" gets
                                                                        // "Regular", just as with a single B2B mapping.
                                                                        sNoteSupplyType = "Regular";
                                                                    }
                                                                }
                                                                else if (sectionName == "B2C")
                                                                {
                                                                    if ((lstReturnsTax[0].iStateCode != newNoteSupplyType_fieldId) &&
                                                                          ((lstReturnsTax[0].dAmount > 250000) || (lstReturnsTax[0].dAmount < -250000)))
                                                                    {
                                                                        sNoteSupplyType = "B2CL";

                                                                    }
                                                                    else
                                                                    {
                                                                        sNoteSupplyType = "B2CS";
                                                                    }

                                                                }
                                                                else if (sectionName == "EXP")
                                                                {
                                                                    // An EXP business type takes the export type name
                                                                    // from the invoice data, and that name must match
                                                                    // the table to become an ID.
                                                                    sNoteSupplyType = lstExcelAdata[0].ExcelExportType;
                                                                }
                                                            }
                                                        }
                                                        else
                                                        {
                                                            // The classification here is the same as in the
                                                            // branch above. The only difference is the first
                                                            // argument 1 passed to GetCNDNAdjustedInvoiceData.
                                                            List<AdjustedInvoiceData> lstExcelAdata = new List<AdjustedInvoiceData>();
                                                            string query = "tCore_Header_" + GetiYearID.iYearID.ToString() + ".iVoucherType = " + iVType.ToString() + " and tCore_Header_" + GetiYearID.iYearID.ToString() + ".sVoucherNo = '" + sInvNo.Replace("'", "''") + "'";
                                                            if (ExcelUploadlstvoucher1.Where(x => x.iVoucherType == (iVType) && x.sSectionName == "EXP").Count() > 0)
                                                            {
                                                                lstExcelAdata = objBLPref.GetCNDNAdjustedInvoiceData(1, true, iVType, query, ref sError, iCompId);

                                                            }
                                                            else
                                                            {
                                                                lstExcelAdata = objBLPref.GetCNDNAdjustedInvoiceData(1, false, iVType, query, ref sError, iCompId);

                                                            }
                                                            // A business type other than B2B, B2C or EXP leaves
                                                            // the supply type empty.
                                                            if (lstExcelAdata.Count > 0)
                                                            {
                                                                sectionName = lstExcelAdata[0].BusinessType;
                                                                if (sectionName == "B2B")
                                                                {
                                                                    if (lstExcelAdata[0].InvType == "Deemed Exp")
                                                                    {
                                                                        sNoteSupplyType = lstExcelAdata[0].ExcelExportType;
                                                                    }
                                                                    else
                                                                    {
                                                                        sNoteSupplyType = "Regular";
                                                                    }
                                                                }
                                                                else if (sectionName == "B2C")
                                                                {
                                                                    if ((lstReturnsTax[0].iStateCode != newNoteSupplyType_fieldId) &&
                                                                          ((lstReturnsTax[0].dAmount > 250000) || (lstReturnsTax[0].dAmount < -250000)))
                                                                    {
                                                                        sNoteSupplyType = "B2CL";
                                                                    }
                                                                    else
                                                                    {
                                                                        sNoteSupplyType = "B2CS";
                                                                    }
                                                                }
                                                                else if (sectionName == "EXP")
                                                                {
                                                                    sNoteSupplyType = lstExcelAdata[0].ExcelExportType;
                                                                }
                                                            }
                                                        }
                                                    }

                                                    if (!string.IsNullOrEmpty(sNoteSupplyType))
                                                    {
                                                        // The name is mapped to its ID in
                                                        // NoteSupplyTypeList. A name that is not in the list
                                                        // leaves iNoteSupplyType at 0, which is written to
                                                        // the field later.
                                                        if (NoteSupplyTypeList.Where(x => x.Name == sNoteSupplyType).Count() > 0)
                                                        {
                                                            iNoteSupplyType = NoteSupplyTypeList.Where(x => x.Name == sNoteSupplyType).ToList()[0].ID;
                                                            // The ID is also stored on the detailed result row,
                                                            // next to the header field that is written later
                                                            // from iNoteSupplyType.
                                                            lstReturnsTax[0].iNoteSupplyType = iNoteSupplyType;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // A reference whose voucher kind does not match the note's
                                        // section is rejected. lstReturnsTax stays empty, so the
                                        // reset below follows.
                                        FControls.FMessageBox.Show("Invoice Number '" + prvInvNo + "' is not valid.", "Focus8GST", MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                                    }
                                }
                                else
                                {
                                    // This route handles a bare number, or an abbreviated
                                    // reference when a year ID above 0 is set. lstReturnsTax1
                                    // holds candidate vouchers that are filtered and, when exactly
                                    // one remains, looked up again for details.
                                    List<ClsReturnsTax> lstReturnsTax1 = new List<ClsReturnsTax>();
                                    // query starts as the whole reference and is narrowed to the
                                    // part after the colon for abbreviated input. It is the number
                                    // passed to every later lookup on this route.
                                    string query = prvInvNo;
                                    int iVType = 0;
                                    // bValidInvNo becomes false only when the abbreviation names a
                                    // voucher of the wrong kind. That skips all candidate handling
                                    // and leads to the reset.
                                    bool bValidInvNo = true;
                                    if (prvInvNo.Contains(":") && GetiYearID.iYearID > 0)
                                    {
                                        string sVoucherAbbr = prvInvNo.Substring(0, prvInvNo.IndexOf(":"));
                                        // For "SI:0042", query becomes "0042" and iVType becomes
                                        // the voucher type whose abbreviation is "SI".
                                        query = prvInvNo.Substring(prvInvNo.IndexOf(":") + 1);
                                        iVType = objBLGen.GetVoucherTypebyAbbr(iCompId, sVoucherAbbr);
                                        int itype = objBLGen.GetTypeOfVoucher(iVType, ref sError);
                                        // This is the same kind check as on the year-0 route: a
                                        // sales section requires voucher kind 1 and a purchase
                                        // section requires kind 2.
                                        if ((sValue.ToLower().Contains("sales") && itype == 1) ||
                                    (sValue.ToLower().Contains("pur") && itype == 2))
                                        {
                                            // The tax mapping is built exactly as on the year-0
                                            // route, for the voucher type named by the
                                            // abbreviation.
                                            List<VoucherMapping> lstVoucherMapping = objBLPref.GetSectionsDataforPostReturnValues(iCompId, iVType, ref sError);
                                            List<GSTFieldsMapping> lstfmapping = new List<GSTFieldsMapping>();
                                            string sectionName = string.Empty;
                                            if (lstVoucherMapping != null)
                                            {
                                                if (lstVoucherMapping.Count > 0)
                                                {
                                                    sectionName = lstVoucherMapping[0].sSectionName;
                                                    List<GSTFieldsMapping> lstFmaping = objBLPref.GetVoucherMappingDatabyRnVtBt(iCompId, iVType, sectionName, ref sError);
                                                    if (lstFmaping == null)
                                                    {
                                                        SetLog.Log("DradeVelUI", DateTime.Now.ToString() + " PostReturnsValues - " + sError);
                                                        lstFmaping = new List<GSTFieldsMapping>();
                                                    }

                                                    lstFmaping = lstFmaping.GroupBy(x => new { x.sFocusFieldName, x.sColumn, x.sTableName })
                                                            .Select(y => y.First()
                                                            ).ToList();

                                                    List<string> lstProFields = new List<string>() { "CGSTInp", "SGSTInp", "IGSTInp", "CessInp", "Taxable ValueInp" };
                                                    lstFmaping = lstFmaping.Where(y => lstProFields.Any(x => x == y.sFocusFieldName)).ToList();

                                                    List<string> lstControls = new List<string>() { "CGST", "SGST", "IGST", "Cess", "Taxable Value" };
                                                    foreach (string sControl in lstControls)
                                                    {
                                                        if (lstFmaping.Where(x => x.sFocusFieldName == (sControl + "Inp")).Count() > 0)
                                                        {
                                                            string sCol = lstFmaping.Where(x => x.sFocusFieldName == (sControl + "Inp")).ToList()[0].sColumn;

                                                            if (!string.IsNullOrEmpty(sCol))
                                                            {
                                                                lstfmapping.Add(new GSTFieldsMapping() { sColumn = sCol, sParameterName = sControl });
                                                            }
                                                        }
                                                        else
                                                        {
                                                            lstfmapping.Add(new GSTFieldsMapping() { sColumn = "", sParameterName = sControl });
                                                        }
                                                    }
                                                }
                                            }
                                            // Unlike the year-0 route, this result is treated as a
                                            // candidate list. It still passes the party and kind
                                            // filters below and, if one candidate remains, a
                                            // second detail lookup using that candidate's voucher
                                            // type.
                                            lstReturnsTax1 = objBLPref.GetDetailsByVTForSI(iCompId, -1, iVType, query, lstfmapping, sectionName, ref sError, icbposition);
                                        }
                                        else
                                        {
                                            FControls.FMessageBox.Show("Invoice Number '" + prvInvNo + "' is not valid.", "Focus8GST", MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                                            // Clearing the flag skips every candidate check below,
                                            // so lstReturnsTax stays empty and the fields are
                                            // reset.
                                            bValidInvNo = false;
                                        }
                                    }
                                    else
                                    {
                                        // A plain number with no abbreviation is looked up across
                                        // all voucher types (-1) without field mapping, limited to
                                        // the selected party.
                                        lstReturnsTax1 = objBLPref.GetDetailsByVTForSI(iCompId, -1, -1, query, null, "", ref sError, icbposition);
                                    }
                                    if (bValidInvNo)
                                    {
                                        // An empty candidate list means either a failed lookup,
                                        // signalled by text in sError, or a number not found for
                                        // this party.
                                        if (lstReturnsTax1.Count() <= 0)
                                        {
                                            if (sError != "")
                                            {
                                                SetLog.Log("DradeVelUI", DateTime.Now.ToString() + " [PostReturnsValues] :" + sError);
                                                // Returning false here leaves the header fields
                                                // unchanged, unlike the not-found case, which resets
                                                // them.
                                                return false;
                                            }
                                            // When nothing matched the selected party, the search
                                            // is repeated with party 0. If the number exists for
                                            // another party of the same kind (sales "1" or
                                            // purchase "2"), the user is told it belongs to a
                                            // different party rather than that it is missing.
                                            lstReturnsTax1 = objBLPref.GetDetailsByVTForSI(iCompId, -1, -1, query, null, "", ref sError, 0);
                                            if (sValue.ToLower().Contains("sales"))
                                            {
                                                lstReturnsTax1 = lstReturnsTax1.Where(x => x.sType == "1").ToList();
                                            }
                                            else if (sValue.ToLower().Contains("pur"))
                                            {
                                                lstReturnsTax1 = lstReturnsTax1.Where(x => x.sType == "2").ToList();
                                            }
                                            if (lstReturnsTax1.Count() > 0)
                                            {
                                                FControls.FMessageBox.Show("Invoice number is not respective to selected customer/Vendor.", "Focus8GST", MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                                                // The reference stays as typed, because the method
                                                // returns before the reset branch.
                                                return true;
                                            }
                                            // A number missing under every party, or found only
                                            // for the other kind, leads here. lstReturnsTax is
                                            // still empty, so the fields are then reset.
                                            FControls.FMessageBox.Show("Invoice Number '" + prvInvNo + "' is not available in Focus.", "Focus8GST", MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                                        }
                                        else
                                        {
                                            // It is enough that any candidate matches the selected
                                            // party. Candidates for other parties stay in the list
                                            // for the type filter below.
                                            if (lstReturnsTax1.Where(x => x.iBook == icbposition).Count() <= 0)
                                            {
                                                FControls.FMessageBox.Show("Invoice number is not respective to selected customer/Vendor.", "Focus8GST", MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                                                // When no candidate belongs to the selected party,
                                                // the method returns before the kind filter and
                                                // leaves the fields as typed.
                                                return true;
                                            }
                                            // Only vouchers of the note's own kind are kept: sType
                                            // "1" for sales and "2" for purchase. The remaining
                                            // count decides whether the number is missing, unique
                                            // or ambiguous.
                                            if (sValue.ToLower().Contains("sales"))
                                            {
                                                lstReturnsTax1 = lstReturnsTax1.Where(x => x.sType == "1").ToList();
                                            }
                                            else if (sValue.ToLower().Contains("pur"))
                                            {
                                                lstReturnsTax1 = lstReturnsTax1.Where(x => x.sType == "2").ToList();
                                            }
                                            // For example, three candidates of which two are sales
                                            // vouchers give a count of 2 on a sales note, which
                                            // opens the selection dialog.
                                            int prvcountinv = lstReturnsTax1.Count();

                                            if (prvcountinv == 0)
                                            {
                                                // Candidates existed for this party, but none of the
                                                // note's kind, so lstReturnsTax stays empty and the
                                                // fields are reset.
                                                FControls.FMessageBox.Show("Invoice Number '" + prvInvNo + "' is not available in Focus.", "Focus8GST", MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                                            }
                                            else if (prvcountinv == 1)
                                            {
                                                // With exactly one candidate, its voucher type is
                                                // used to rebuild the tax-column mapping and to
                                                // fetch the full invoice details.
                                                int iVType2 = lstReturnsTax1[0].iVType;
                                                string typeGroup = objBLGen.GetsAbbrByVType(iVType2, ref sError);
                                                string sectionName = string.Empty;
                                                // The tax mapping is rebuilt exactly as on the
                                                // year-0 route, this time for the candidate's
                                                // voucher type iVType2.
                                                List<VoucherMapping> lstVoucherMapping = objBLPref.GetSectionsDataforPostReturnValues(iCompId, iVType2, ref sError);
                                                List<GSTFieldsMapping> lstfmapping = new List<GSTFieldsMapping>();

                                                if (lstVoucherMapping != null)
                                                {
                                                    if (lstVoucherMapping.Count > 0)
                                                    {
                                                        sectionName = lstVoucherMapping[0].sSectionName;
                                                        List<GSTFieldsMapping> lstFmaping = objBLPref.GetVoucherMappingDatabyRnVtBt(iCompId, iVType2, sectionName, ref sError);
                                                        if (lstFmaping == null)
                                                        {
                                                            SetLog.Log("DradeVelUI", DateTime.Now.ToString() + " PostReturnsValues - " + sError);
                                                            lstFmaping = new List<GSTFieldsMapping>();
                                                        }

                                                        lstFmaping = lstFmaping.GroupBy(x => new { x.sFocusFieldName, x.sColumn, x.sTableName })
                                                                .Select(y => y.First()
                                                                ).ToList();

                                                        List<string> lstProFields = new List<string>() { "CGSTInp", "SGSTInp", "IGSTInp", "CessInp", "Taxable ValueInp" };
                                                        lstFmaping = lstFmaping.Where(y => lstProFields.Any(x => x == y.sFocusFieldName)).ToList();

                                                        List<string> lstControls = new List<string>() { "CGST", "SGST", "IGST", "Cess", "Taxable Value" };
                                                        foreach (string sControl in lstControls)
                                                        {
                                                            if (lstFmaping.Where(x => x.sFocusFieldName == (sControl + "Inp")).Count() > 0)
                                                            {
                                                                string sCol = lstFmaping.Where(x => x.sFocusFieldName == (sControl + "Inp")).ToList()[0].sColumn;

                                                                if (!string.IsNullOrEmpty(sCol))
                                                                {
                                                                    lstfmapping.Add(new GSTFieldsMapping() { sColumn = sCol, sParameterName = sControl });
                                                                }
                                                            }
                                                            else
                                                            {
                                                                lstfmapping.Add(new GSTFieldsMapping() { sColumn = "", sParameterName = sControl });
                                                            }
                                                        }
                                                    }
                                                }
                                                // This is the detail lookup for the single
                                                // candidate, with year -1 and the bare number in
                                                // query. Its result replaces the empty
                                                // lstReturnsTax.
                                                lstReturnsTax = objBLPref.GetDetailsByVTForSI(iCompId, -1, iVType2, query, lstfmapping, sectionName, ref sError, icbposition);

                                                if (BL.BL_General.bCrDrNewPopup)
                                                {
                                                    // The upload mappings are read again, and the rules
                                                    // that follow match those of the year-0 route, with
                                                    // query in place of sInvNo.
                                                    List<VoucherMapping> ExcelUploadlstvoucher = objBLPref.GetSectionsDataforExcelUpload(iCompId, ref sError);
                                                    // iVType was 0 on this path. It is set here so the
                                                    // supply-type lookups below query the invoice's
                                                    // actual voucher type.
                                                    iVType = iVType2;
                                                    if (iVType > 0)
                                                    {
                                                        // The derivation below indexes lstReturnsTax[0]
                                                        // without checking its count, so it relies on the
                                                        // detail lookup having returned a row.
                                                        if (ExcelUploadlstvoucher.Where(x => x.iVoucherType == iVType).Count() == 1)
                                                        {
                                                            sectionName = ExcelUploadlstvoucher.Where(y => y.iVoucherType == iVType).ToList()[0].sSectionName;
                                                            if (!string.IsNullOrEmpty(sectionName))
                                                            {
                                                                if (sectionName == "B2B")
                                                                {
                                                                    sNoteSupplyType = "Regular";
                                                                }
                                                                else if (sectionName == "B2C")
                                                                {
                                                                    if ((lstReturnsTax[0].iStateCode != newNoteSupplyType_fieldId) &&
                                                                        ((lstReturnsTax[0].dAmount > 250000) || (lstReturnsTax[0].dAmount < -250000)))
                                                                    {
                                                                        sNoteSupplyType = "B2CL";

                                                                    }
                                                                    else
                                                                    {
                                                                        sNoteSupplyType = "B2CS";
                                                                    }
                                                                }
                                                                else if (sectionName == "EXP")
                                                                {
                                                                    // query holds the bare number on this route. It is
                                                                    // quoted after any single quotes are doubled, in the
                                                                    // same way as on the year-0 route.
                                                                    string query2 = "tCore_Header_" + GetiYearID.iYearID.ToString() + ".iVoucherType = " + iVType.ToString() + " and tCore_Header_" + GetiYearID.iYearID.ToString() + ".sVoucherNo = '" + query.Replace("'", "''") + "'";
                                                                    List<AdjustedInvoiceData> lstAdjustedInvoices = objBLPref.GetCNDNAdjustedInvoiceData(1, true, iVType, query2, ref sError, iCompId);
                                                                    if (lstAdjustedInvoices.Count > 0)
                                                                    {
                                                                        sNoteSupplyType = lstAdjustedInvoices[0].ExcelExportType;
                                                                    }
                                                                }
                                                            }
                                                        }
                                                        else if (ExcelUploadlstvoucher.Where(x => x.iVoucherType == iVType).Count() > 0)
                                                        {
                                                            // As before, only the first matching upload mapping
                                                            // decides which of the two lookup variants is used.
                                                            bool Btypeeselction = ExcelUploadlstvoucher.Where(y => y.iVoucherType == iVType).ToList()[0].bBTypeselection;
                                                            if (!Btypeeselction)
                                                            {
                                                                List<AdjustedInvoiceData> lstExcelAdata = new List<AdjustedInvoiceData>();
                                                                string query3 = "tCore_Header_" + GetiYearID.iYearID.ToString() + ".iVoucherType = " + iVType.ToString() + " and tCore_Header_" + GetiYearID.iYearID.ToString() + ".sVoucherNo = '" + query.Replace("'", "''") + "'";
                                                                if (ExcelUploadlstvoucher.Where(x => x.iVoucherType == (iVType) && x.sSectionName == "EXP").Count() > 0)
                                                                {
                                                                    lstExcelAdata = objBLPref.GetCNDNAdjustedInvoiceData(0, true, iVType, query3, ref sError, iCompId);

                                                                }
                                                                else
                                                                {
                                                                    lstExcelAdata = objBLPref.GetCNDNAdjustedInvoiceData(0, false, iVType, query3, ref sError, iCompId);

                                                                }
                                                                if (lstExcelAdata.Count > 0)
                                                                {
                                                                    sectionName = lstExcelAdata[0].BusinessType;
                                                                    if (sectionName == "B2B")
                                                                    {
                                                                        if (lstExcelAdata[0].InvType == "Deemed Exp")
                                                                        {
                                                                            sNoteSupplyType = lstExcelAdata[0].ExcelExportType;
                                                                        }
                                                                        else
                                                                        {
                                                                            sNoteSupplyType = "Regular";
                                                                        }
                                                                    }
                                                                    else if (sectionName == "B2C")
                                                                    {
                                                                        if ((lstReturnsTax[0].iStateCode != newNoteSupplyType_fieldId) &&
                                                                              ((lstReturnsTax[0].dAmount > 250000) || (lstReturnsTax[0].dAmount < -250000)))
                                                                        {
                                                                            sNoteSupplyType = "B2CL";
                                                                        }
                                                                        else
                                                                        {
                                                                            sNoteSupplyType = "B2CS";
                                                                        }
                                                                    }
                                                                    else if (sectionName == "EXP")
                                                                    {
                                                                        sNoteSupplyType = lstExcelAdata[0].ExcelExportType;
                                                                    }
                                                                }
                                                            }
                                                            else
                                                            {
                                                                List<AdjustedInvoiceData> lstExcelAdata = new List<AdjustedInvoiceData>();
                                                                string query3 = "tCore_Header_" + GetiYearID.iYearID.ToString() + ".iVoucherType = " + iVType.ToString() + " and tCore_Header_" + GetiYearID.iYearID.ToString() + ".sVoucherNo = '" + query.Replace("'", "''") + "'";
                                                                if (ExcelUploadlstvoucher.Where(x => x.iVoucherType == (iVType) && x.sSectionName == "EXP").Count() > 0)
                                                                {
                                                                    lstExcelAdata = objBLPref.GetCNDNAdjustedInvoiceData(1, true, iVType, query3, ref sError, iCompId);

                                                                }
                                                                else
                                                                {
                                                                    lstExcelAdata = objBLPref.GetCNDNAdjustedInvoiceData(1, false, iVType, query3, ref sError, iCompId);

                                                                }
                                                                if (lstExcelAdata.Count > 0)
                                                                {
                                                                    sectionName = lstExcelAdata[0].BusinessType;
                                                                    if (sectionName == "B2B")
                                                                    {
                                                                        if (lstExcelAdata[0].InvType == "Deemed Exp")
                                                                        {
                                                                            sNoteSupplyType = lstExcelAdata[0].ExcelExportType;
                                                                        }
                                                                        else
                                                                        {
                                                                            sNoteSupplyType = "Regular";
                                                                        }
                                                                    }
                                                                    else if (sectionName == "B2C")
                                                                    {
                                                                        if ((lstReturnsTax[0].iStateCode != newNoteSupplyType_fieldId) &&
                                                                              ((lstReturnsTax[0].dAmount > 250000) || (lstReturnsTax[0].dAmount < -250000)))
                                                                        {
                                                                            sNoteSupplyType = "B2CL";
                                                                        }
                                                                        else
                                                                        {
                                                                            sNoteSupplyType = "B2CS";
                                                                        }
                                                                    }
                                                                    else if (sectionName == "EXP")
                                                                    {
                                                                        sNoteSupplyType = lstExcelAdata[0].ExcelExportType;
                                                                    }
                                                                }
                                                            }
                                                        }

                                                        if (!string.IsNullOrEmpty(sNoteSupplyType))
                                                        {
                                                            if (NoteSupplyTypeList.Where(x => x.Name == sNoteSupplyType).Count() > 0)
                                                            {
                                                                iNoteSupplyType = NoteSupplyTypeList.Where(x => x.Name == sNoteSupplyType).ToList()[0].ID;
                                                                // The supply type ID is stored on the detailed row
                                                                // before the party check below, which can still
                                                                // discard the whole result.
                                                                lstReturnsTax[0].iNoteSupplyType = iNoteSupplyType;
                                                            }
                                                        }
                                                    }
                                                }

                                                // The party is checked again on the detailed result.
                                                // A mismatch returns before any field is filled.
                                                if (lstReturnsTax.Count() > 0)
                                                {
                                                    if (icbposition != lstReturnsTax[0].iBook)
                                                    {
                                                        FControls.FMessageBox.Show("Invoice number is not respective to selected customer/Vendor.", "Focus8GST", MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                                                        return true;
                                                    }
                                                }
                                            }
                                            else if (prvcountinv > 1)
                                            {
                                                // typeGroup first holds the section name from the
                                                // voucher mapping and is passed to the detail
                                                // lookup. It is then reused for the upload section
                                                // or the BusinessType during supply type derivation.
                                                string typeGroup = string.Empty;
                                                // Several vouchers share this number, so the user
                                                // picks one in a dialog. A selected voucher type of
                                                // 0 leaves lstReturnsTax empty, which resets the
                                                // fields below.
                                                wndReturnsPosting obj = new wndReturnsPosting(lstReturnsTax1);
                                                // ShowDialog blocks until the window closes, and the
                                                // selected voucher type and year are read only after
                                                // that.
                                                obj.ShowDialog();
                                                int idvoucherType = obj.iSelectVType;
                                                int iSelYear = obj.iSelectedYearID;
                                                // A selected voucher type of 0 skips everything
                                                // below, so lstReturnsTax stays empty and the fields
                                                // are reset.
                                                if (idvoucherType != 0)
                                                {
                                                    // sError is cleared before the lookups of this
                                                    // route, so only text from these lookups can remain.
                                                    sError = string.Empty;
                                                    List<VoucherMapping> lstVoucherMapping = objBLPref.GetSectionsDataforPostReturnValues(iCompId, idvoucherType, ref sError);
                                                    List<GSTFieldsMapping> lstfmapping = new List<GSTFieldsMapping>();
                                                    if (lstVoucherMapping != null)
                                                    {
                                                        if (lstVoucherMapping.Count > 0)
                                                        {
                                                            // Only the first section mapping for the chosen
                                                            // voucher type is used, just as on the other routes.
                                                            typeGroup = lstVoucherMapping[0].sSectionName;
                                                            sError = string.Empty;
                                                            List<GSTFieldsMapping> lstFmaping = objBLPref.GetVoucherMappingDatabyRnVtBt(iCompId, idvoucherType, typeGroup, ref sError);
                                                            if (lstFmaping == null)
                                                            {
                                                                SetLog.Log("DradeVelUI", DateTime.Now.ToString() + " PostReturnsValues - " + sError);
                                                                lstFmaping = new List<GSTFieldsMapping>();
                                                            }

                                                            lstFmaping = lstFmaping.GroupBy(x => new { x.sFocusFieldName, x.sColumn, x.sTableName })
                                                                    .Select(y => y.First()
                                                                    ).ToList();

                                                            List<string> lstProFields = new List<string>() { "CGSTInp", "SGSTInp", "IGSTInp", "CessInp", "Taxable ValueInp" };
                                                            lstFmaping = lstFmaping.Where(y => lstProFields.Any(x => x == y.sFocusFieldName)).ToList();

                                                            List<string> lstControls = new List<string>() { "CGST", "SGST", "IGST", "Cess", "Taxable Value" };
                                                            foreach (string sControl in lstControls)
                                                            {
                                                                if (lstFmaping.Where(x => x.sFocusFieldName == (sControl + "Inp")).Count() > 0)
                                                                {
                                                                    string sCol = lstFmaping.Where(x => x.sFocusFieldName == (sControl + "Inp")).ToList()[0].sColumn;

                                                                    if (!string.IsNullOrEmpty(sCol))
                                                                    {
                                                                        lstfmapping.Add(new GSTFieldsMapping() { sColumn = sCol, sParameterName = sControl });
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    // A control with no mapping still gets an entry with
                                                                    // an empty column, so the detail lookup always sees
                                                                    // the unmapped controls.
                                                                    lstfmapping.Add(new GSTFieldsMapping() { sColumn = "", sParameterName = sControl });
                                                                }
                                                            }
                                                        }
                                                    }
                                                    // The detail lookup uses the year chosen in the
                                                    // dialog instead of -1, so an invoice from another
                                                    // year can be resolved.
                                                    lstReturnsTax = objBLPref.GetDetailsByVTForSI(iCompId, iSelYear, idvoucherType, query, lstfmapping, typeGroup, ref sError, icbposition);

                                                    // An empty detailed result skips both the party
                                                    // check and supply type derivation, and the reset
                                                    // branch then clears the fields.
                                                    if (lstReturnsTax.Count() > 0)
                                                    {
                                                        if (icbposition != lstReturnsTax[0].iBook)
                                                        {
                                                            FControls.FMessageBox.Show("Invoice number is not respective to selected customer/Vendor.", "Focus8GST", MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                                                            return true;
                                                        }
                                                        // On this route the party check runs before supply
                                                        // type derivation, so a mismatch returns without
                                                        // deriving it.
                                                        if (BL.BL_General.bCrDrNewPopup)
                                                        {
                                                            List<VoucherMapping> ExcelUploadlstvoucher1 = objBLPref.GetSectionsDataforExcelUpload(iCompId, ref sError);
                                                            // iVType is taken from the detailed row, so it
                                                            // reflects the voucher type the detail lookup
                                                            // returned for the selection.
                                                            iVType = lstReturnsTax[0].iVType;
                                                            if (iVType > 0)
                                                            {
                                                                if (ExcelUploadlstvoucher1.Where(x => x.iVoucherType == iVType).Count() == 1)
                                                                {
                                                                    typeGroup = ExcelUploadlstvoucher1.Where(y => y.iVoucherType == iVType).ToList()[0].sSectionName;
                                                                    if (!string.IsNullOrEmpty(typeGroup))
                                                                    {
                                                                        if (typeGroup == "B2B")
                                                                        {
                                                                            sNoteSupplyType = "Regular";
                                                                        }
                                                                        else if (typeGroup == "B2C")
                                                                        {
                                                                            if ((lstReturnsTax[0].iStateCode != newNoteSupplyType_fieldId) &&
                                                                                ((lstReturnsTax[0].dAmount > 250000) || (lstReturnsTax[0].dAmount < -250000)))
                                                                            {
                                                                                sNoteSupplyType = "B2CL";

                                                                            }
                                                                            else
                                                                            {
                                                                                sNoteSupplyType = "B2CS";
                                                                            }
                                                                        }
                                                                        else if (typeGroup == "EXP")
                                                                        {
                                                                            // The table name uses the current year ID from
                                                                            // GetiYearID, not the year chosen in the dialog.
                                                                            string query2 = "tCore_Header_" + GetiYearID.iYearID.ToString() + ".iVoucherType = " + iVType.ToString() + " and tCore_Header_" + GetiYearID.iYearID.ToString() + ".sVoucherNo = '" + query.Replace("'", "''") + "'";
                                                                            List<AdjustedInvoiceData> lstAdjustedInvoices = objBLPref.GetCNDNAdjustedInvoiceData(1, true, iVType, query2, ref sError, iCompId);
                                                                            if (lstAdjustedInvoices.Count > 0)
                                                                            {
                                                                                sNoteSupplyType = lstAdjustedInvoices[0].ExcelExportType;
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                                else if (ExcelUploadlstvoucher1.Where(x => x.iVoucherType == iVType).Count() > 0)
                                                                {
                                                                    // As on the other routes, the first matching upload
                                                                    // mapping's bBTypeselection chooses between the 0
                                                                    // and 1 lookup variants.
                                                                    bool Btypeeselction = ExcelUploadlstvoucher1.Where(y => y.iVoucherType == iVType).ToList()[0].bBTypeselection;
                                                                    if (!Btypeeselction)
                                                                    {
                                                                        List<AdjustedInvoiceData> lstExcelAdata = new List<AdjustedInvoiceData>();
                                                                        string query3 = "tCore_Header_" + GetiYearID.iYearID.ToString() + ".iVoucherType = " + iVType.ToString() + " and tCore_Header_" + GetiYearID.iYearID.ToString() + ".sVoucherNo = '" + query.Replace("'", "''") + "'";
                                                                        if (ExcelUploadlstvoucher1.Where(x => x.iVoucherType == (iVType) && x.sSectionName == "EXP").Count() > 0)
                                                                        {
                                                                            lstExcelAdata = objBLPref.GetCNDNAdjustedInvoiceData(0, true, iVType, query3, ref sError, iCompId);

                                                                        }
                                                                        else
                                                                        {
                                                                            lstExcelAdata = objBLPref.GetCNDNAdjustedInvoiceData(0, false, iVType, query3, ref sError, iCompId);

                                                                        }
                                                                        if (lstExcelAdata.Count > 0)
                                                                        {
                                                                            // BusinessType from the invoice data replaces
                                                                            // typeGroup, and the same B2B, B2C and EXP rules
                                                                            // apply.
                                                                            typeGroup = lstExcelAdata[0].BusinessType;
                                                                            if (typeGroup == "B2B")
                                                                            {
                                                                                if (lstExcelAdata[0].InvType == "Deemed Exp")
                                                                                {
                                                                                    sNoteSupplyType = lstExcelAdata[0].ExcelExportType;
                                                                                }
                                                                                else
                                                                                {
                                                                                    sNoteSupplyType = "Regular";
                                                                                }
                                                                            }
                                                                            else if (typeGroup == "B2C")
                                                                            {
                                                                                if ((lstReturnsTax[0].iStateCode != newNoteSupplyType_fieldId) &&
                                                                              ((lstReturnsTax[0].dAmount > 250000) || (lstReturnsTax[0].dAmount < -250000)))
                                                                                {
                                                                                    sNoteSupplyType = "B2CL";
                                                                                }
                                                                                else
                                                                                {
                                                                                    sNoteSupplyType = "B2CS";
                                                                                }
                                                                            }
                                                                            else if (typeGroup == "EXP")
                                                                            {
                                                                                sNoteSupplyType = lstExcelAdata[0].ExcelExportType;
                                                                            }
                                                                        }
                                                                    }
                                                                    else
                                                                    {
                                                                        List<AdjustedInvoiceData> lstExcelAdata = new List<AdjustedInvoiceData>();
                                                                        string query3 = "tCore_Header_" + GetiYearID.iYearID.ToString() + ".iVoucherType = " + iVType.ToString() + " and tCore_Header_" + GetiYearID.iYearID.ToString() + ".sVoucherNo = '" + query.Replace("'", "''") + "'";
                                                                        if (ExcelUploadlstvoucher1.Where(x => x.iVoucherType == (iVType) && x.sSectionName == "EXP").Count() > 0)
                                                                        {
                                                                            lstExcelAdata = objBLPref.GetCNDNAdjustedInvoiceData(1, true, iVType, query3, ref sError, iCompId);

                                                                        }
                                                                        else
                                                                        {
                                                                            lstExcelAdata = objBLPref.GetCNDNAdjustedInvoiceData(1, false, iVType, query3, ref sError, iCompId);

                                                                        }
                                                                        if (lstExcelAdata.Count > 0)
                                                                        {
                                                                            typeGroup = lstExcelAdata[0].BusinessType;
                                                                            if (typeGroup == "B2B")
                                                                            {
                                                                                if (lstExcelAdata[0].InvType == "Deemed Exp")
                                                                                {
                                                                                    sNoteSupplyType = lstExcelAdata[0].ExcelExportType;
                                                                                }
                                                                                else
                                                                                {
                                                                                    sNoteSupplyType = "Regular";
                                                                                }
                                                                            }
                                                                            else if (typeGroup == "B2C")
                                                                            {
                                                                                if ((lstReturnsTax[0].iStateCode != newNoteSupplyType_fieldId) &&
                                                                              ((lstReturnsTax[0].dAmount > 250000) || (lstReturnsTax[0].dAmount < -250000)))
                                                                                {
                                                                                    sNoteSupplyType = "B2CL";
                                                                                }
                                                                                else
                                                                                {
                                                                                    sNoteSupplyType = "B2CS";
                                                                                }
                                                                            }
                                                                            else if (typeGroup == "EXP")
                                                                            {
                                                                                sNoteSupplyType = lstExcelAdata[0].ExcelExportType;
                                                                            }
                                                                        }
                                                                    }
                                                                }

                                                                if (!string.IsNullOrEmpty(sNoteSupplyType))
                                                                {
                                                                    // As on the other routes, only a name present in
                                                                    // NoteSupplyTypeList changes iNoteSupplyType. An
                                                                    // unknown name leaves it at 0.
                                                                    if (NoteSupplyTypeList.Where(x => x.Name == sNoteSupplyType).Count() > 0)
                                                                    {
                                                                        iNoteSupplyType = NoteSupplyTypeList.Where(x => x.Name == sNoteSupplyType).ToList()[0].ID;
                                                                        lstReturnsTax[0].iNoteSupplyType = iNoteSupplyType;
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                // All matched fields are filled from the first result row. The
                                // supply type is written only when the new popup mode is on.
                                if (lstReturnsTax.Count() > 0)
                                {
                                    // Each header extra is compared with every flagged ID in one
                                    // pass, and fields that are absent from HeaderExtra are never
                                    // written.
                                    for (int j = 0; j < objTrans.HeaderExtra.Count(); j++)
                                    {
                                        if (objTrans.HeaderExtra[j].ID == iInvNum_fieldId)
                                        {
                                            // The typed reference is overwritten with sInvoiceNo
                                            // from the detailed row, so a later post of this field
                                            // reads the resolved number.
                                            objTrans.HeaderExtra[j].Tag = lstReturnsTax[0].sInvoiceNo;
                                        }

                                        if (objTrans.HeaderExtra[j].ID == iInvDate_FieldId)
                                        {
                                            // The invoice date from the detailed row is written as
                                            // iDate, in the form it was returned.
                                            objTrans.HeaderExtra[j].Tag = lstReturnsTax[0].iDate;
                                        }

                                        if (objTrans.HeaderExtra[j].ID == iInvVal_FieldId)
                                        {
                                            // dAmount is the same amount that the B2CL test
                                            // compared against 250000.
                                            objTrans.HeaderExtra[j].Tag = lstReturnsTax[0].dAmount;
                                        }

                                        if (BL.BL_General.bCrDrNewPopup)
                                        {
                                            if (objTrans.HeaderExtra[j].ID == iFieldId_supplytype)
                                            {
                                                // iNoteSupplyType is 0 unless a derived name matched
                                                // the table, so in that case the field receives 0.
                                                objTrans.HeaderExtra[j].Tag = iNoteSupplyType;
                                            }
                                        }

                                        // Place of supply is written last in each pass, using
                                        // either the invoice state or sStateCode, which was
                                        // derived at the start.
                                        if (objTrans.HeaderExtra[j].ID == iFieldId_POS)
                                        {
                                            // Voucher types 3 and 5, and sales credit or debit
                                            // notes, take the original invoice's state. Other
                                            // notes keep the place of supply derived from the
                                            // current voucher.
                                            switch (iType)
                                            {
                                                case 3:
                                                case 5:
                                                    // Voucher kinds 3 and 5 always take the invoice's
                                                    // iStateCode, whatever the section name is.
                                                    objTrans.HeaderExtra[j].Tag = lstReturnsTax[0].iStateCode;
                                                    break;
                                                default:
                                                    // The comparison is exact and case-sensitive, unlike
                                                    // the Contains tests used elsewhere, so only these
                                                    // two section names take the invoice's state here.
                                                    if (sValue == "DN-Sales" || sValue == "CN-Sales")
                                                    {
                                                        objTrans.HeaderExtra[j].Tag = lstReturnsTax[0].iStateCode;
                                                    }
                                                    else
                                                        objTrans.HeaderExtra[j].Tag = sStateCode;
                                                    break;
                                            }
                                        }
                                    }

                                    // Returning true after filling lets entry continue with the
                                    // resolved values in place.
                                    return true;
                                }
                                else
                                {
                                    // When the invoice was not resolved, the reference and value
                                    // are cleared, the date is set to today as an integer date,
                                    // and the supply type and place of supply are set to 0.
                                    for (int j = 0; j < objTrans.HeaderExtra.Count(); j++)
                                    {
                                        if (objTrans.HeaderExtra[j].ID == iInvNum_fieldId)
                                        {
                                            // The typed reference is cleared, so the user has to
                                            // enter it again.
                                            objTrans.HeaderExtra[j].Tag = "";
                                        }

                                        if (objTrans.HeaderExtra[j].ID == iInvDate_FieldId)
                                        {
                                            // Date.DateToInt turns today's date into the integer
                                            // form that is stored in the date field.
                                            int iDate = Date.DateToInt(DateTime.Now);
                                            objTrans.HeaderExtra[j].Tag = iDate;
                                        }

                                        if (objTrans.HeaderExtra[j].ID == iInvVal_FieldId)
                                        {
                                            objTrans.HeaderExtra[j].Tag = 0;
                                        }

                                        if (BL.BL_General.bCrDrNewPopup)
                                        {
                                            if (objTrans.HeaderExtra[j].ID == iFieldId_supplytype)
                                            {
                                                // The supply type is reset to 0, which is the entry
                                                // with an empty name in NoteSupplyTypeList.
                                                objTrans.HeaderExtra[j].Tag = 0;
                                            }
                                        }

                                        if (objTrans.HeaderExtra[j].ID == iFieldId_POS)
                                        {
                                            // Place of supply is cleared to 0 here, rather than
                                            // set to sStateCode.
                                            objTrans.HeaderExtra[j].Tag = 0;
                                        }
                                    }
                                    // Even after a reset, true is returned, so entry can continue.
                                    return true;
                                }
                            }
                            // This is reached when the mapping's voucher type differs from the
                            // current voucher, or when the reference was empty. The same reset is
                            // applied as above.
                            for (int j = 0; j < objTrans.HeaderExtra.Count(); j++)
                            {
                                if (objTrans.HeaderExtra[j].ID == iInvNum_fieldId)
                                {
                                    objTrans.HeaderExtra[j].Tag = "";
                                }

                                if (objTrans.HeaderExtra[j].ID == iInvDate_FieldId)
                                {
                                    int iDate = Date.DateToInt(DateTime.Now);
                                    // This is the same integer date for today as in the reset
                                    // branch above.
                                    objTrans.HeaderExtra[j].Tag = iDate;
                                }

                                if (objTrans.HeaderExtra[j].ID == iInvVal_FieldId)
                                {
                                    objTrans.HeaderExtra[j].Tag = 0;
                                }

                                if (BL.BL_General.bCrDrNewPopup)
                                {
                                    if (objTrans.HeaderExtra[j].ID == iFieldId_supplytype)
                                    {
                                        objTrans.HeaderExtra[j].Tag = 0;
                                    }
                                }

                                if (objTrans.HeaderExtra[j].ID == iFieldId_POS)
                                {
                                    objTrans.HeaderExtra[j].Tag = 0;
                                }
                            }
                            // After this reset, the method returns true, just as on the other
                            // non-error paths.
                            return true;
                        }
                    }
                    else
                    {
                        // An empty returns mapping leaves every field untouched.
                        return true;
                    }
                }
                // A null mapping list ends here with no field changed.
                return true;
            }
            catch (Exception ex)
            {
                // Any exception is shown to the user and logged. Returning false marks the step as
                // failed.
                FControls.FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                // The log line names the method and records the exception message, next to the log
                // entries written on the earlier error paths.
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [ClsDradeVel] PostReturnsValues : " + ex.Message);
                return false;
            }
        }
    }
}
