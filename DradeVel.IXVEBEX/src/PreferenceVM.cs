/*
 * Turns a user's field choices for a voucher type into GST section field mappings and saves them.
 * It also sets up related master fields, voucher custom fields, and per-voucher SMS, email and
 * terms settings through direct SQL. SaveVoucherData and EwayBillSavedData classify the voucher
 * type and pick section names from the business type. For each section they call
 * GetGSTOutwardFields or GetGSTInwardFields, which start from a fixed template and append the user
 * fields built by FocusFields or EwayBillSave; GSTMandatoryFields then adds any missing core
 * fields before BLPreferences stores the list. The builders rename the shared user-field objects
 * in place, and most calls report errors through the shared strError field.
 */
using FControls;
using Focus.Common;
using Focus.Common.DataStructs;
using DradeVel.BL;
using DradeVel.DataStructs;
using Focus.Masters.BL;
using Focus.Masters.DataStructs;
using Focus.Transactions.BL;
using Focus.Transactions.DataStructs;
using Focus.TranSettings.BL;
using Focus.TranSettings.DataStructs;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace DradeVel.IXVEBEX
{
    /// <summary>
    /// Each public method works on its own. The only state kept between calls is the helper objects
    /// and the strError buffer, so two calls running on one instance would write to the same
    /// buffer.
    /// </summary>
    public class PreferenceVM
    {
        #region HelperClasses

        GSTDBCreation tblcreate = new GSTDBCreation();
        /// <summary>
        /// Supplies section data, voucher field descriptors, business-type and GSTIN field
        /// creation, and the mapping save used by SaveVoucherData and EwayBillSavedData. One
        /// instance serves every method.
        /// </summary>
        BLPreferences objBLPreferences = new BLPreferences();
        BL_DateTime objBLDate = new BL_DateTime();
        BL_General objBLGen = new BL_General();
        /// <summary>
        /// Runs raw SQL text. GetData serves reads and returns a DataSet, which the callers test
        /// for null as their failure signal. GetExecute serves writes, and callers treat its
        /// integer result as a row count in which zero or less means failure.
        /// </summary>
        BL_Registry objBLReg = new BL_Registry();
        /// <summary>
        /// Shared error buffer passed by ref into most BL calls. It is never reset to empty in this
        /// class, so a logged message can come from an earlier call when the latest call left the
        /// buffer untouched.
        /// </summary>
        string strError = "";
        #endregion

        /// <summary>
        /// Saves the GST field mappings of one voucher type for every section implied by txtbtype.
        /// voucherFields, focusfld, debitfields and creditfields are parallel arrays, one slot per
        /// grid row. Returns the number of sections saved. It returns -1 when a voucher-type
        /// lookup, the mandatory-field step or a section save fails. It returns 0 when the
        /// screen-field lookup, the section read or the business-type field creation fails, when an
        /// exception escapes, and when txtbtype names no known section. Sections saved before a
        /// failure are not undone here.
        /// </summary>
        public int SaveVoucherData(int CompanyId, int valvouchertype, string txtvoucher, string txtbtype, int businessvalue, int Naturedocval, int btypeselection, bool chkExFldDiffTab, bool chkEWayBill
            , bool chkValidatePurGSTIN, string[] voucherFields, string[] focusfld, int[] debitfields, int[] creditfields)
        {
            try
            {
                // -1 means the type is in neither the sale nor the purchase list. The section loop
                // then runs no builder, so each section is saved with only the mandatory fields
                // that GSTMandatoryFields adds to the carried-over list.
                int iOpType = -1;
                int iDocType = 0;
                string sBType = txtbtype;
                string sVType = txtvoucher;
                int result = -1;
                // Convert.ToInt32 of an int returns the value unchanged, so iVoucherType always
                // equals valvouchertype, and the later conversions of iVoucherType are likewise
                // identity conversions.
                int iVoucherType = Convert.ToInt32(valvouchertype);
                int shippingvalue = 0;

                // shippingvalue becomes 2 only when businessvalue is 3 and the lookup for this
                // voucher type returns one of the five listed IDs. Any other non-null lookup gives
                // 1. It stays 0 when valvouchertype is not positive, or when the lookup returns
                // null, which is only logged and does not stop the save.
                if (valvouchertype > 0)
                {
                    // The lookup takes its base types as a comma-separated string; here that
                    // string holds just this voucher type, and any failure text lands in strError
                    // for the log line below.
                    var lstvoucherIds = objBLGen.GetVTypesByBaseVType(Convert.ToInt32(iVoucherType).ToString(), ref strError, 0);
                    if (lstvoucherIds != null)
                    {
                        if (lstvoucherIds.Where(x => x.ID == 768 || x.ID == 1280 || x.ID == 2560 || x.ID == 6400 || x.ID == 2304).Count() > 0 && businessvalue == 3)
                            shippingvalue = 2;
                        else
                            shippingvalue = 1;
                    }
                    else
                        FConvert.LogFile("Focus8GSTWBL.log", DateTime.Now.ToString() + " PreferenceVM : saveVoucherdata - " + strError);
                }

                // A zero or negative Naturedocval leaves the nature of document at 0, and that 0
                // is what every section save below receives.
                if (Naturedocval > 0)
                    iDocType = Naturedocval;

                // The sale and purchase lists decide iOpType. Each of the six lookups in this
                // block returns -1 from the whole method when it comes back null, after logging
                // strError, so no section is saved in that case.
                List<IdNamePair> _liSaleVType = objBLGen.GetVTypesByBaseVType("3328,6144,5632,1792,7424,2048", ref strError);
                if (_liSaleVType == null)
                {
                    FConvert.LogFile("Focus8GSTWBL.log", DateTime.Now.ToString() + " PreferenceVM  : saveVoucherGrid - " + strError);
                    return result;
                }

                List<IdNamePair> _liPurVType = objBLGen.GetVTypesByBaseVType("2560,1280,768,6400,2304,7936,8192", ref strError);
                if (_liPurVType == null)
                {
                    FConvert.LogFile("Focus8GSTWBL.log", DateTime.Now.ToString() + " PreferenceVM  : saveVoucherGrid - " + strError);
                    return result;
                }

                List<IdNamePair> _liIsdTVType = objBLGen.GetVTypesByBaseVType("3840", ref strError);
                if (_liIsdTVType == null)
                {
                    FConvert.LogFile("Focus8GSTWBL.log", DateTime.Now.ToString() + " PreferenceVM  : saveVoucherGrid - " + strError);
                    return result;
                }

                List<IdNamePair> _liExpVType = objBLGen.GetVTypesByBaseVType("4096", ref strError);
                if (_liExpVType == null)
                {
                    FConvert.LogFile("Focus8GSTWBL.log", DateTime.Now.ToString() + " PreferenceVM : saveVoucherGrid - " + strError);
                    return result;
                }

                List<IdNamePair> _liImpVType = objBLGen.GetVTypesByBaseVType("4608", ref strError);
                if (_liImpVType == null)
                {
                    FConvert.LogFile("Focus8GSTWBL.log", DateTime.Now.ToString() + " PreferenceVM : saveVoucherGrid - " + strError);
                    return result;
                }

                // The advance list is consulted once more, for the Refund Voucher and Reverse
                // Charge (UR Dealer) branch of the section choice below.
                List<IdNamePair> _liAdvTVType = objBLGen.GetVTypesByBaseVType("4864", ref strError);
                if (_liAdvTVType == null)
                {
                    FConvert.LogFile("Focus8GSTWBL.log", DateTime.Now.ToString() + " PreferenceVM  : saveVoucherGrid - " + strError);
                    return result;
                }

                // Sale membership is tested first, so a type present in both lists is treated as
                // outward (0). For example, a type found only in the purchase list gets iOpType 1,
                // and the B2B case below then also adds B2BUR.
                if (_liSaleVType.Where(x => x.ID == Convert.ToInt32(iVoucherType)).Count() > 0)
                    iOpType = 0;
                else if (_liPurVType.Where(x => x.ID == Convert.ToInt32(iVoucherType)).Count() > 0)
                    iOpType = 1;

                bool chkVendorValue = false;
                // Any btypeselection other than 0 or 1 leaves chkVendorValue false, the same as 0.
                // The value is saved with every section, and when it is true the section-count
                // check after the loop is skipped.
                if (btypeselection == 0)
                    chkVendorValue = false;
                else if (btypeselection == 1)
                    chkVendorValue = true;

                // Builds one mapping per grid row, including blank ones. GetGSTOutwardFields and
                // GetGSTInwardFields later rename these objects' parameter names in place, and the
                // crt/srt/irt/csrt filter after a successful save depends on that rename having
                // happened.
                List<GSTFieldsMapping> lstGFM = FocusFields(CompanyId, voucherFields, focusfld, debitfields, creditfields, valvouchertype);
                List<string> lstSectionnames = new List<string>();
                List<GSTFieldsMapping> lstSGFM = new List<GSTFieldsMapping>();
                string sbtype = txtbtype;
                // The business-type text chooses the section names and, for notes, overrides
                // iOpType. DN-Purchase and CN-Sales use the outward builder (2) and add CDNURSal;
                // CN-Purchase and DN-Sales use the inward builder (3) and add CDNURPur. Neither
                // builder has a branch for CDNURPur, so that section carries only user fields and
                // mandatory fields.
                if (sbtype == "DN-Purchase" || sbtype == "CN-Sales")
                {
                    iOpType = 2;
                    lstSectionnames.Add(sbtype);
                    lstSectionnames.Add("CDNURSal");
                }

                else if (sbtype == "CN-Purchase" || sbtype == "DN-Sales")
                {
                    iOpType = 3;
                    lstSectionnames.Add(sbtype);
                    lstSectionnames.Add("CDNURPur");
                }

                else if (_liAdvTVType.Where(x => x.ID == iVoucherType).Count() > 0 && (sbtype == "Refund Voucher" || sbtype == "Reverse Charge (UR Dealer)"))
                {
                    iOpType = 2;
                    lstSectionnames.Add(sbtype);
                }
                else
                {
                    // The switch reads txtbtype, which equals sbtype here. For example, B2C gives
                    // three sections, B2C, B2CS and B2CL, each built and saved in turn from the
                    // same user-field objects.
                    switch (txtbtype)
                    {
                        // On purchase vouchers (iOpType 1), B2B also adds B2BUR, and both go
                        // through the inward builder. On sale vouchers only B2B is added.
                        case "B2B":
                            lstSectionnames.Add("B2B");
                            if (iOpType == 1)
                                lstSectionnames.Add("B2BUR");
                            break;
                        case "B2C":
                            lstSectionnames.Add("B2C");
                            lstSectionnames.Add("B2CS");
                            lstSectionnames.Add("B2CL");
                            break;
                        // Only the outward builder has an EXP template, so on a purchase voucher
                        // this section is saved with just user and mandatory fields.
                        case "EXP":
                            lstSectionnames.Add("EXP");
                            break;
                        // IMP itself has no template branch in either builder, so it is saved with
                        // only user and mandatory fields. The two import sections get templates
                        // only from the inward builder.
                        case "IMP":
                            lstSectionnames.Add("IMP");
                            lstSectionnames.Add("Importofgoods");
                            lstSectionnames.Add("Impofservicesbills");
                            break;
                        // The case text is Advanced Tax while the section names are Advance Tax
                        // and Tax Paid. Both sections go through the outward builder because
                        // iOpType is forced to 2.
                        case "Advanced Tax":
                            iOpType = 2;
                            lstSectionnames.Add("Advance Tax");
                            lstSectionnames.Add("Tax Paid");
                            break;
                        case "Reverse Charge (UR Dealer)":
                            lstSectionnames.Add("Reverse Charge (UR Dealer)");
                            break;
                        // An unrecognised business type adds no section, so the loop below does
                        // nothing and the method returns 0.
                        default:
                            break;
                    }                    
                }

                // Counts the sections whose mapping save returned 1; this count becomes the
                // method's return value.
                int iRes = 0;
                // lstSGFM is reassigned by the builder for the iOpType in force. When iOpType is
                // -1 it keeps the previous section's list, mandatory fields included.
                foreach (string item in lstSectionnames)
                {
                    #region Outward

                    if (iOpType == 0)
                    {
                        // A null result from the builder (failed lookup or exception inside it)
                        // makes GSTMandatoryFields throw on null input and return null, which ends
                        // the save with -1 below.
                        lstSGFM = GetGSTOutwardFields(CompanyId, iVoucherType, item, lstGFM);
                    }

                    #endregion Outward

                    #region Inward

                    else if (iOpType == 1)
                    {
                        // Purchase-type vouchers use the inward templates, with the same null
                        // handling as the outward call.
                        lstSGFM = GetGSTInwardFields(CompanyId, iVoucherType, item, lstGFM);
                    }

                    #endregion Inward

                    #region CDNR Sales

                    else if (iOpType == 2)
                    {
                        // iOpType 2 reuses the outward builder for the note, refund,
                        // reverse-charge and advance-tax sections chosen above.
                        lstSGFM = GetGSTOutwardFields(CompanyId, iVoucherType, item, lstGFM);
                    }

                    #endregion CDNR Sales

                    #region CDNR Purchase

                    else if (iOpType == 3)
                    {
                        // iOpType 3 reuses the inward builder for CN-Purchase, DN-Sales and
                        // CDNURPur.
                        lstSGFM = GetGSTInwardFields(CompanyId, iVoucherType, item, lstGFM);
                    }
                    #endregion CDNR Purchase

                    #region Mandatory fields
                    // Only entries whose focus field name is absent from lstSGFM come back, so the
                    // concatenation never duplicates a core field already present. For example,
                    // when the template already holds VNo and VDate mappings, MnVNo and MnDate are
                    // not added.
                    List<GSTFieldsMapping> lstMandatoryFields = GSTMandatoryFields(lstSGFM);
                    if (lstMandatoryFields == null)
                    {
                        FConvert.LogFile("Focus8GSTWBL.log", DateTime.Now.ToString() + " Vouchersave : saveVoucherGrid - " + strError);
                        return result;
                    }
                    lstSGFM = lstSGFM.Concat(lstMandatoryFields).ToList();
                    #endregion

                    // After the mandatory entries are added the count is normally positive. A
                    // section is skipped only when both the template list and the mandatory list
                    // are empty.
                    if (lstSGFM != null && lstSGFM.Count > 0)
                    {
                        // The save must return exactly 1. Any other value returns -1 at once, and
                        // the remaining sections are not attempted.
                        int iRes2 = objBLPreferences.SaveGSTFieldsMappingData(CompanyId, valvouchertype, item, iDocType, chkVendorValue, chkExFldDiffTab, chkEWayBill, chkValidatePurGSTIN, lstSGFM, ref strError);
                        if (iRes2 == 1)
                        {
                            // The count rises before the account sync below, so an exception in
                            // that sync is logged by the inner catch and the section still counts
                            // as saved.
                            iRes++;

                            try
                            {
                                // Picks the renamed tax-rate rows crt, srt, irt and csrt. The
                                // builders changed these names from CGST, SGST, IGST and Cess, so
                                // this filter finds those rows only after a builder has run on
                                // lstGFM.
                                List<GSTFieldsMapping> lstScrAcctFields = lstGFM;
                                lstScrAcctFields = lstScrAcctFields.Where(x => x.sParameterName == "crt" || x.sParameterName == "srt" || x.sParameterName == "irt" || x.sParameterName == "csrt").ToList();

                                // A null screen-field list ends the whole method with 0, even
                                // though this section's mapping is already saved and no later
                                // section is attempted.
                                List<ClsVoucherFields> lstVfields = objBLGen.GetScreenFieldsPostAccounts(valvouchertype, ref strError);
                                if (lstVfields == null)
                                {
                                    return 0;
                                }
                                List<ClsVoucherFields> lstUpFields = new List<ClsVoucherFields>();
                                if (lstScrAcctFields.Count > 0)
                                {
                                    if (lstVfields.Count > 0)
                                    {
                                        for (int j = 0; j < lstScrAcctFields.Count; j++)
                                        {
                                            // First case: a screen field whose caption equals the
                                            // parameter name holds different debit or credit
                                            // accounts from the grid, so the grid accounts are
                                            // queued for update. For example, screen field crt
                                            // with debit 10 against a grid debit of 12 gives an
                                            // entry carrying debit 12.
                                            if (lstVfields.Where(x => x.sCaption == lstScrAcctFields[j].sParameterName && (x.iDebitAccount != lstScrAcctFields[j].iDrAccount || x.iCreditAccount != lstScrAcctFields[j].iCrAccount)).Count() > 0)
                                            {
                                                lstUpFields.Add(new ClsVoucherFields
                                                {
                                                    bPostToAccount = 1,
                                                    iFieldId = lstVfields.Where(x => x.sCaption == lstScrAcctFields[j].sParameterName).ToList()[0].iFieldId,
                                                    sCaption = lstScrAcctFields[j].sParameterName,
                                                    iDebitAccount = lstScrAcctFields[j].iDrAccount,
                                                    iCreditAccount = lstScrAcctFields[j].iCrAccount
                                                });
                                            }
                                            else if (lstScrAcctFields.Where(x => x.sParameterName == lstScrAcctFields[j].sParameterName).Count() > 0)
                                            {
                                                // Otherwise the grid row is queued whenever it
                                                // carries a positive debit or credit account. If no
                                                // screen field has that caption, the [0] lookup
                                                // throws, the catch below logs it, and the section
                                                // still counts as saved.
                                                if (lstScrAcctFields[j].iDrAccount > 0 || lstScrAcctFields[j].iCrAccount > 0)
                                                {
                                                    lstUpFields.Add(new ClsVoucherFields
                                                    {
                                                        bPostToAccount = 1,
                                                        iFieldId = lstVfields.Where(x => x.sCaption == lstScrAcctFields[j].sParameterName).ToList()[0].iFieldId,
                                                        sCaption = lstScrAcctFields[j].sParameterName,
                                                        iDebitAccount = lstScrAcctFields[j].iDrAccount,
                                                        iCreditAccount = lstScrAcctFields[j].iCrAccount
                                                    });
                                                }
                                            }
                                        }
                                    }
                                }
                                // Accounts are written back only when at least one field is
                                // queued. The log line appears only when the update reports a
                                // positive result.
                                if (lstUpFields.Count > 0)
                                {
                                    if (objBLGen.UpdateScreenFeildsPostAccounts(CompanyId, valvouchertype, lstUpFields, ref strError) > 0)
                                    { FConvert.LogFile("Focus8GSTWBL.log", DateTime.Now.ToString() + " PreferenceVM :Screen fields accounts updated."); }
                                }
                            }
                            catch (Exception ex) { FConvert.LogFile("Focus8GSTWBL.log", DateTime.Now.ToString() + " PreferenceVM : Savevoucherdata : " + ex.Message); }
                            
                        }
                        else
                            return result;
                    }
                }

                // The post-steps run only when at least one section was saved; with iRes at 0 the
                // method returns 0 directly.
                if (iRes > 0)
                {
                    List<string> lstSN = new List<string>();
                    if (!chkVendorValue)
                    {
                        // Reads all section rows and keeps those of B2B, B2C, EXP and IMP. When
                        // this voucher type is mapped to more than one of them, the business-type
                        // status field is created. For example, a voucher mapped to B2B and EXP
                        // gives lstSN of two names and triggers BTypeFieldCreation, whose failure
                        // returns 0.
                        List<VoucherMapping> lstVMapping = objBLPreferences.GetSectionsData(CompanyId, ref strError);
                        if (lstVMapping != null)
                        {
                            lstVMapping = lstVMapping.Where(x => x.sSectionName == "B2B" || x.sSectionName == "B2C" || x.sSectionName == "EXP" || x.sSectionName == "IMP").ToList();
                            if (lstVMapping.Where(x => x.iVoucherType == iVoucherType).Count() > 0)
                            {
                                lstSN = lstVMapping.Where(x => x.iVoucherType == iVoucherType).Select(x => x.sSectionName).ToList();
                                if (lstSN.Count() > 1)
                                {
                                    if (!objBLPreferences.BTypeFieldCreation(CompanyId, iVoucherType, chkExFldDiffTab, ref strError))
                                    {
                                        FConvert.LogFile("Focus8GSTWBL.log", DateTime.Now.ToString() + " PreferenceVM : BTypeStatusFieldsCreation -" + strError);
                                        return 0;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // A failed section read also returns 0, even though the mappings were
                            // already saved.
                            FConvert.LogFile("Focus8GSTWBL.log", DateTime.Now.ToString() + " PreferenceVM : GetSectionsData -" + strError);
                            return 0;
                        }
                    }
                    if (chkValidatePurGSTIN)
                    {
                        // Failure to create the GSTIN validation fields is only logged and leaves
                        // the result unchanged.
                        if (!objBLPreferences.ValidateGSTINFieldCreation(CompanyId, iVoucherType, ref strError))
                        {
                            FConvert.LogFile("Focus8GSTWBL.log", DateTime.Now.ToString() + " PreferenceVM : ValidateGSTINFieldCreation -" + strError);
                        }
                    }
                    else
                    {
                        // Without GSTIN validation, the VendorName, GSTIN and GSTINState header
                        // fields are made optional, each only when CheckVoucherHdrBodyFlds reports
                        // that it exists. This local objBLReg hides the class field for the rest
                        // of the block.
                        BL_Registry objBLReg = new BL_Registry();
                        string strQuery = string.Empty;
                        if (objBLGen.CheckVoucherHdrBodyFlds(CompanyId, iVoucherType, "VendorName", 1, ref strError))
                        {
                            // Voucher field tables are split by year, so the table name is built
                            // from GetiYearID.iYearID. The voucher type is an int and is
                            // concatenated without quoting, while the field name is a fixed
                            // literal.
                            strQuery = "update cCore_VoucherFields_" + GetiYearID.iYearID + "  set bMandatory=0 where iVoucherType=" + iVoucherType + " and bHeader=1 and sFieldName='VendorName'";
                            objBLReg.GetExecute(strQuery, ref strError, CompanyId);
                        }
                        if (objBLGen.CheckVoucherHdrBodyFlds(CompanyId, iVoucherType, "GSTIN", 1, ref strError))
                        {
                            strQuery = "update cCore_VoucherFields_" + GetiYearID.iYearID + " set bMandatory=0 where iVoucherType=" + iVoucherType + " and bHeader=1 and sFieldName='GSTIN'";
                            objBLReg.GetExecute(strQuery, ref strError, CompanyId);
                        }
                        if (objBLGen.CheckVoucherHdrBodyFlds(CompanyId, iVoucherType, "GSTINState", 1, ref strError))
                        {
                            strQuery = "update cCore_VoucherFields_" + GetiYearID.iYearID + " set bMandatory=0 where iVoucherType=" + iVoucherType + " and bHeader=1 and sFieldName='GSTINState'";
                            objBLReg.GetExecute(strQuery, ref strError, CompanyId);
                        }
                    }
                }
                result = iRes;
                return result;
            }
            catch (Exception ex)
            {
                // Any exception returns 0, including an index error from a too-short parallel
                // array in FocusFields. That is the same value as when no section was saved.
                FConvert.LogFile("Focus8GSTWBL.log", DateTime.Now.ToString() + " PreferenceVM :saveVoucherdata : " + ex.Message);
                return 0;
            }
        }

        /// <summary>
        /// Zips the parallel grid arrays into one mapping per row. focusflds, debitfields and
        /// creditfields must be at least as long as Fields, or the indexing throws; there is no
        /// catch here, so the exception reaches the caller. For example, Fields {CGST, ""} with
        /// debitfields {12, 0} gives a CGST mapping with sColumn CGST and iDrAccount 12, followed
        /// by an all-default mapping.
        /// </summary>
        public List<GSTFieldsMapping> FocusFields(int iCompId, string[] Fields, string[] focusflds, int[] debitfields, int[] creditfields, int voucherselectedid)
        {
            List<GSTFieldsMapping> lstGFM = new List<GSTFieldsMapping>();
            // A null Fields array yields an empty list, so the builders then produce template and
            // mandatory entries only.
            if (Fields != null)
            {
                List<ClsVoucherFields> lstVfieldsDB = objBLPreferences.GetVoucherFieldsByVoucherTypeFrmDb(iCompId, voucherselectedid, ref strError);
                if (Fields.Length > 0)
                {
                    for (int i = 0; i < Fields.Length; i++)
                    {
                        GSTFieldsMapping GFM = new GSTFieldsMapping();
                        // Rows with an empty name still add a default mapping, which keeps list
                        // positions aligned with the grid rows.
                        if (!string.IsNullOrEmpty(Fields[i]))
                        {
                            GFM.sParameterName = Convert.ToString(Fields[i]);
                            GFM.sTableName = "";
                            if (!string.IsNullOrEmpty(focusflds[i]))
                            {
                                GFM.sFocusFieldName = Convert.ToString(focusflds[i]);
                            }
                            GFM.sColumn = Convert.ToString(Fields[i]);
                            // Zero account ids are not copied; the mapping keeps its default,
                            // which the account sync in SaveVoucherData treats as no account.
                            if (debitfields[i] != 0)
                            {
                                GFM.iDrAccount = debitfields[i];
                            }
                            if (creditfields[i] != 0)
                            {
                                GFM.iCrAccount = creditfields[i];
                            }
                        }
                        lstGFM.Add(GFM);
                    }
                }
            }
            return lstGFM;
        }

        #region Outward

        /// <summary>
        /// Builds the mapping list for one outward-style section: a fixed template chosen by
        /// sSectionName, then one or two entries for each user field that matches a voucher field
        /// by focus field name. Returns null when either lookup fails or an exception is thrown. As
        /// a side effect it renames the parameter names of lstGFM's objects, and those names
        /// persist for later sections and for the caller.
        /// </summary>
        private List<GSTFieldsMapping> GetGSTOutwardFields(int iCompId, int iVoucherType, string sSectionName, List<GSTFieldsMapping> lstGFM)
        {
            List<GSTFieldsMapping> lstSGFM = new List<GSTFieldsMapping>();
            List<GSTFieldsMapping> lstVoucherFields;
            bool bExport;
            string invNoField = string.Empty;
            string invDtField = string.Empty;
            string invValField = string.Empty;
            try
            {
                // These are the voucher's field descriptors. Each user field is resolved against
                // them by sFocusFieldName, and the first match supplies table, column, join data
                // and iHBSFM.
                lstVoucherFields = objBLPreferences.GetVoucherFieldsByVoucherType_(iCompId, iVoucherType, ref strError);
                if (lstVoucherFields == null)
                {
                    FConvert.LogFile("Focus8GSTWBL.log", DateTime.Now.ToString() + " [PreferenceVM] GetGSTOutwardFields : " + strError);
                    return null;
                }
                bExport = false;
                // bExport is true when the voucher type is in the list returned for these four
                // base types. It changes how the amount companion of a tax-rate field is added in
                // the loop below.
                List<IdNamePair> lisVTypes = objBLGen.GetVTypesByBaseVType("4096,3840,4608,4864", ref strError);
                if (lisVTypes == null)
                {
                    FConvert.LogFile("Focus8GSTWBL.log", DateTime.Now.ToString() + " [PreferenceVM] GetGSTOutwardFields : " + strError);
                    return null;
                }
                if (lisVTypes.Where(x => x.ID == iVoucherType).Count() > 0)
                    bExport = true;
                invNoField = string.Empty;
                invDtField = string.Empty;
                invValField = string.Empty;
                // B2B-style sections share the invoice and item blocks plus oinum and oidt. Refund
                // Voucher is matched here, before the note branch that also lists it.
                if (sSectionName == "B2B" || sSectionName == "B2BUR" || sSectionName == "Refund Voucher" || sSectionName == "Reverse Charge (UR Dealer)")
                {
                    lstSGFM.Add(new GSTFieldsMapping { sParameterName = "ctin", sFocusFieldName = "GSTIN", sColumn = "GSTIN", sTableName = "vmCore_Account", sTablePkey = "iMasterId", sJoinTableName = "", sJoinPKey = "", iHBSFM = 5, bCustField = true });
                    // RetInvFields and RetItemsFields build new lists on each call, so
                    // concatenating and later filtering never alters a template used by another
                    // section.
                    lstSGFM = lstSGFM.Concat(RetInvFields()).ToList();
                    lstSGFM = lstSGFM.Concat(RetItemsFields()).ToList();
                    lstSGFM.Add(new GSTFieldsMapping { sParameterName = "oinum", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                    lstSGFM.Add(new GSTFieldsMapping { sParameterName = "oidt", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                }
                else if (sSectionName == "B2C")
                {
                    // B2C uses Mn-prefixed names for state and customer, while B2CL below uses
                    // state_cd and cname for the same columns.
                    lstSGFM.Add(new GSTFieldsMapping { sParameterName = "Mnstate_cd", sFocusFieldName = "State Code", sColumn = "StateName", sTableName = "vmCore_Account", sTablePkey = "iMasterId", sJoinTableName = "", sJoinPKey = "", iHBSFM = 5 });
                    lstSGFM.Add(new GSTFieldsMapping { sParameterName = "Mncname", sFocusFieldName = "Customer/Vendor", sColumn = "sName", sTableName = "vmCore_Account", sTablePkey = "iMasterId", sJoinTableName = "tCore_Data", sJoinPKey = "iBookNo", iHBSFM = 5, bCustField = true });
                    lstSGFM = lstSGFM.Concat(RetInvFields()).ToList();
                    lstSGFM = lstSGFM.Concat(RetItemsFields()).ToList();
                }
                else if (sSectionName == "B2CL")
                {
                    // B2CL follows the B2B layout with state and customer added. Its CGST/SGST
                    // entries and rchrg are removed after the user fields are added.
                    lstSGFM.Add(new GSTFieldsMapping { sParameterName = "state_cd", sFocusFieldName = "State Code", sColumn = "StateName", sTableName = "vmCore_Account", sTablePkey = "iMasterId", sJoinTableName = "", sJoinPKey = "", iHBSFM = 5 });
                    lstSGFM.Add(new GSTFieldsMapping { sParameterName = "cname", sFocusFieldName = "Customer/Vendor", sColumn = "sName", sTableName = "vmCore_Account", sTablePkey = "iMasterId", sJoinTableName = "tCore_Data", sJoinPKey = "iBookNo", iHBSFM = 5, bCustField = true });
                    lstSGFM = lstSGFM.Concat(RetInvFields()).ToList();
                    lstSGFM = lstSGFM.Concat(RetItemsFields()).ToList();
                    lstSGFM.Add(new GSTFieldsMapping { sParameterName = "oinum", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                    lstSGFM.Add(new GSTFieldsMapping { sParameterName = "oidt", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                }
                else if (sSectionName == "B2CS")
                {
                    // B2CS is built by hand rather than from RetInvFields. It adds the o-prefixed
                    // entries after the item block and gives pos no iHBSFM.
                    lstSGFM.Add(new GSTFieldsMapping { sParameterName = "flag", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                    lstSGFM.Add(new GSTFieldsMapping { sParameterName = "chksum", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                    lstSGFM.Add(new GSTFieldsMapping { sParameterName = "sply_ty", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                    lstSGFM.Add(new GSTFieldsMapping { sParameterName = "state_cd", sFocusFieldName = "State Code", sColumn = "StateName", sTableName = "vmCore_Account", sTablePkey = "iMasterId", sJoinTableName = "", sJoinPKey = "", iHBSFM = 5 });
                    lstSGFM.Add(new GSTFieldsMapping { sParameterName = "ty", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                    lstSGFM.Add(new GSTFieldsMapping { sParameterName = "hsn_sc", sFocusFieldName = "HSN/SAC", sColumn = "HSNSAC", sTableName = "vmCore_Product", sTablePkey = "iMasterId", sJoinTableName = "tCore_Indta_", sJoinPKey = "iProduct", iHBSFM = 5 });
                    lstSGFM = lstSGFM.Concat(RetItemsFields()).ToList();
                    lstSGFM.Add(new GSTFieldsMapping { sParameterName = "prs", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                    lstSGFM.Add(new GSTFieldsMapping { sParameterName = "od_num", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                    lstSGFM.Add(new GSTFieldsMapping { sParameterName = "od_dt", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                    lstSGFM.Add(new GSTFieldsMapping { sParameterName = "etin", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                    lstSGFM.Add(new GSTFieldsMapping { sParameterName = "pos", sFocusFieldName = "State Code", sColumn = "StateName", sTableName = "vmCore_Account", sTablePkey = "iMasterId", sJoinTableName = "", sJoinPKey = "" });
                    lstSGFM.Add(new GSTFieldsMapping { sParameterName = "typ", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                    lstSGFM.Add(new GSTFieldsMapping { sParameterName = "omon", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                    lstSGFM.Add(new GSTFieldsMapping { sParameterName = "oty", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                    lstSGFM.Add(new GSTFieldsMapping { sParameterName = "ohsn_sc", sFocusFieldName = "Original HSN/SAC", sColumn = "HSNSAC", sTableName = "vmCore_Product", sTablePkey = "iMasterId", sJoinTableName = "tCore_Indta_", sJoinPKey = "iProduct", iHBSFM = 5 });
                    lstSGFM.Add(new GSTFieldsMapping { sParameterName = "osupst_cd", sFocusFieldName = "Original State", sColumn = "StateName", sTableName = "vmCore_Account", sTablePkey = "iMasterId", sJoinTableName = "", sJoinPKey = "", iHBSFM = 5 });
                }
                else if (sSectionName == "CN-Purchase" || sSectionName == "DN-Purchase" || sSectionName == "CN-Sales" || sSectionName == "DN-Sales" || sSectionName == "Refund Voucher")
                {
                    // Note sections take number and date from the voucher header (nt_num, nt_dt).
                    // They also carry rchrg under the focus name Reverse Charge, which stops
                    // GSTMandatoryFields from adding its own rchrg.
                    lstSGFM.Add(new GSTFieldsMapping { sParameterName = "ctin", sFocusFieldName = "GSTIN", sColumn = "GSTIN", sTableName = "vmCore_Account", sTablePkey = "iMasterId", sJoinTableName = "", sJoinPKey = "", iHBSFM = 5, bCustField = true });
                    lstSGFM.Add(new GSTFieldsMapping { sParameterName = "cfs", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "", iHBSFM = 5, bCustField = true });
                    lstSGFM.Add(new GSTFieldsMapping { sParameterName = "flag", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                    lstSGFM.Add(new GSTFieldsMapping { sParameterName = "chksum", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                    lstSGFM.Add(new GSTFieldsMapping { sParameterName = "ntty", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                    lstSGFM.Add(new GSTFieldsMapping { sParameterName = "nt_num", sFocusFieldName = "VNo", sColumn = "sVoucherNo", sTableName = "tCore_Header_", sTablePkey = "", sJoinTableName = "", sJoinPKey = "", iHBSFM = 1, bCustField = true });
                    lstSGFM.Add(new GSTFieldsMapping { sParameterName = "nt_dt", sFocusFieldName = "VDate", sColumn = "iDate", sTableName = "tCore_Header_", sTablePkey = "", sJoinTableName = "", sJoinPKey = "", iHBSFM = 1, bCustField = true });
                    lstSGFM.Add(new GSTFieldsMapping { sParameterName = "rchrg", sFocusFieldName = "Reverse Charge", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                    lstSGFM.Add(new GSTFieldsMapping { sParameterName = "val", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                    lstSGFM.Add(new GSTFieldsMapping { sParameterName = "pos", sFocusFieldName = "State Code", sColumn = "StateName", sTableName = "vmCore_Account", sTablePkey = "iMasterId", sJoinTableName = "", sJoinPKey = "", iHBSFM = 5 });
                    lstSGFM.Add(new GSTFieldsMapping { sParameterName = "num", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                    lstSGFM.Add(new GSTFieldsMapping { sParameterName = "etin", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                    lstSGFM.Add(new GSTFieldsMapping { sParameterName = "ont_num", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                    lstSGFM.Add(new GSTFieldsMapping { sParameterName = "ont_dt", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                    lstSGFM.Add(new GSTFieldsMapping { sParameterName = "inum", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                    lstSGFM.Add(new GSTFieldsMapping { sParameterName = "idt", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                }
                else if (sSectionName == "CDNURSal")
                {
                    // CDNURSal reads rsn from the narration column and val from mAmount2, both as
                    // custom header-level fields with iHBSFM 1.
                    lstSGFM.Add(new GSTFieldsMapping { sParameterName = "flag", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                    lstSGFM.Add(new GSTFieldsMapping { sParameterName = "chksum", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                    lstSGFM.Add(new GSTFieldsMapping { sParameterName = "mon", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                    lstSGFM.Add(new GSTFieldsMapping { sParameterName = "cname", sFocusFieldName = "Customer/Vendor", sColumn = "sName", sTableName = "vmCore_Account", sTablePkey = "iMasterId", sJoinTableName = "tCore_Data", sJoinPKey = "iBookNo", iHBSFM = 5, bCustField = true });
                    lstSGFM.Add(new GSTFieldsMapping { sParameterName = "state_cd", sFocusFieldName = "State Code", sColumn = "StateName", sTableName = "vmCore_Account", sTablePkey = "iMasterId", sJoinTableName = "", sJoinPKey = "", iHBSFM = 5 });
                    lstSGFM.Add(new GSTFieldsMapping { sParameterName = "ntty", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                    lstSGFM.Add(new GSTFieldsMapping { sParameterName = "rsn", sFocusFieldName = "Narration", sColumn = "sNarration", sTableName = "tCore_HeaderData-_", sTablePkey = "iHeaderId", sJoinTableName = "tCore_Data_", sJoinPKey = "iHeaderId", iHBSFM = 1, bCustField = true });
                    lstSGFM.Add(new GSTFieldsMapping { sParameterName = "val", sFocusFieldName = "Inv Value", sColumn = "mAmount2", sTableName = "tCore_Data_", sTablePkey = "iBodyId", sJoinTableName = "tCore_Header_", sJoinPKey = "iHeaderId", iHBSFM = 1, bCustField = true });
                    lstSGFM.Add(new GSTFieldsMapping { sParameterName = "etin", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                    lstSGFM.Add(new GSTFieldsMapping { sParameterName = "omon", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                    lstSGFM.Add(new GSTFieldsMapping { sParameterName = "ocname", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                }
                else if (sSectionName == "EXP")
                {
                    // EXP starts from the invoice block and removes pos and etin from it; rchrg is
                    // not in that block. The items and oinum/oidt are then added.
                    lstSGFM = lstSGFM.Concat(RetInvFields()).ToList();
                    lstSGFM = lstSGFM.Where(x => x.sParameterName != "pos" && x.sParameterName != "rchrg" && x.sParameterName != "etin").ToList();
                    lstSGFM = lstSGFM.Concat(RetItemsFields()).ToList();
                    lstSGFM.Add(new GSTFieldsMapping { sParameterName = "oinum", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                    lstSGFM.Add(new GSTFieldsMapping { sParameterName = "oidt", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });

                }
                else if (sSectionName == "Advance Tax")
                {
                    // Advance Tax takes party data from the account master and number and date
                    // from the header. The num entry from RetItemsFields is removed again, leaving
                    // ty and hsn_sc.
                    lstSGFM.Add(new GSTFieldsMapping { sParameterName = "flag", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                    lstSGFM.Add(new GSTFieldsMapping { sParameterName = "chksum", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                    lstSGFM.Add(new GSTFieldsMapping { sParameterName = "typ", sFocusFieldName = "Business Types", sColumn = "BusinessTypes", sTableName = "vmCore_Account", sTablePkey = "iMasterId", sJoinTableName = "tCore_Data_", sJoinPKey = "iBookNo", iHBSFM = 5, bCustField = true });
                    lstSGFM.Add(new GSTFieldsMapping { sParameterName = "cpty", sFocusFieldName = "GSTIN", sColumn = "GSTIN", sTableName = "vmCore_Account", sTablePkey = "iMasterId", sJoinTableName = "tCore_Data_", sJoinPKey = "iBookNo", iHBSFM = 5, bCustField = true });
                    lstSGFM.Add(new GSTFieldsMapping { sParameterName = "state_cd", sFocusFieldName = "State Code", sColumn = "StateName", sTableName = "vmCore_Account", sTablePkey = "iMasterId", sJoinTableName = "", sJoinPKey = "", iHBSFM = 5 });
                    lstSGFM.Add(new GSTFieldsMapping { sParameterName = "pos", sFocusFieldName = "State Code", sColumn = "StateName", sTableName = "vmCore_Account", sTablePkey = "iMasterId", sJoinTableName = "", sJoinPKey = "", iHBSFM = 5 });
                    lstSGFM.Add(new GSTFieldsMapping { sParameterName = "doc_num", sFocusFieldName = "VNo", sColumn = "sVoucherNo", sTableName = "tCore_Header_", sTablePkey = "", sJoinTableName = "", sJoinPKey = "", iHBSFM = 1, bCustField = true });
                    lstSGFM.Add(new GSTFieldsMapping { sParameterName = "doc_dt", sFocusFieldName = "VDate", sColumn = "iDate", sTableName = "tCore_Header_", sTablePkey = "", sJoinTableName = "", sJoinPKey = "", iHBSFM = 1, bCustField = true });
                    lstSGFM.Add(new GSTFieldsMapping { sParameterName = "ad_amt", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                    lstSGFM = lstSGFM.Concat(RetItemsFields()).ToList();
                    lstSGFM = lstSGFM.Where(x => x.sParameterName != "num").ToList();
                    lstSGFM.Add(new GSTFieldsMapping { sParameterName = "ocpty", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                    lstSGFM.Add(new GSTFieldsMapping { sParameterName = "odoc_num", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                    lstSGFM.Add(new GSTFieldsMapping { sParameterName = "odoc_dt", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                    lstSGFM.Add(new GSTFieldsMapping { sParameterName = "omon", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                }
                else if (sSectionName == "Tax Paid")
                {
                    // Tax Paid maps inum and idt to the header number and date. doc_num and doc_dt
                    // keep empty columns but are flagged as custom header-level fields.
                    lstSGFM.Add(new GSTFieldsMapping { sParameterName = "flag", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                    lstSGFM.Add(new GSTFieldsMapping { sParameterName = "chksum", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                    lstSGFM.Add(new GSTFieldsMapping { sParameterName = "typ", sFocusFieldName = "Business Types", sColumn = "BusinessTypes", sTableName = "vmCore_Account", sTablePkey = "iMasterId", sJoinTableName = "tCore_Data_", sJoinPKey = "iBookNo", iHBSFM = 5, bCustField = true });
                    lstSGFM.Add(new GSTFieldsMapping { sParameterName = "cpty", sFocusFieldName = "GSTIN", sColumn = "GSTIN", sTableName = "vmCore_Account", sTablePkey = "iMasterId", sJoinTableName = "tCore_Data_", sJoinPKey = "iBookNo", iHBSFM = 5, bCustField = true });
                    lstSGFM.Add(new GSTFieldsMapping { sParameterName = "state_cd", sFocusFieldName = "State Code", sColumn = "StateName", sTableName = "vmCore_Account", sTablePkey = "iMasterId", sJoinTableName = "", sJoinPKey = "", iHBSFM = 5 });
                    lstSGFM.Add(new GSTFieldsMapping { sParameterName = "inum", sFocusFieldName = "VNo", sColumn = "sVoucherNo", sTableName = "tCore_Header_", sTablePkey = "", sJoinTableName = "", sJoinPKey = "", iHBSFM = 1, bCustField = true });
                    lstSGFM.Add(new GSTFieldsMapping { sParameterName = "idt", sFocusFieldName = "VDate", sColumn = "iDate", sTableName = "tCore_Header_", sTablePkey = "", sJoinTableName = "", sJoinPKey = "", iHBSFM = 1, bCustField = true });
                    lstSGFM.Add(new GSTFieldsMapping { sParameterName = "doc_num", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "", iHBSFM = 1, bCustField = true });
                    lstSGFM.Add(new GSTFieldsMapping { sParameterName = "doc_dt", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "", iHBSFM = 1, bCustField = true });
                    lstSGFM.Add(new GSTFieldsMapping { sParameterName = "pos", sFocusFieldName = "State Code", sColumn = "StateName", sTableName = "vmCore_Account", sTablePkey = "iMasterId", sJoinTableName = "", sJoinPKey = "", iHBSFM = 5 });
                    lstSGFM.Add(new GSTFieldsMapping { sParameterName = "ad_amt", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                    lstSGFM = lstSGFM.Concat(RetItemsFields()).ToList();
                    lstSGFM = lstSGFM.Where(x => x.sParameterName != "num").ToList();
                }
                // Every section, including one with no template branch, receives one mapping whose
                // members all keep their defaults.
                lstSGFM.Add(new GSTFieldsMapping { });

                List<GSTFieldsMapping> lstVoucherFieldsins = new List<GSTFieldsMapping>();
                // For each user field, the voucher fields sharing its focus field name are found
                // before the rename. Matching uses sFocusFieldName, not the parameter name, so the
                // rename cannot affect it.
                for (int ii = 0; ii < lstGFM.Count; ii++)
                {
                    lstVoucherFieldsins = lstVoucherFields.Where(x => x.sFocusFieldName == lstGFM[ii].sFocusFieldName).ToList();
                    // Grid names become section parameter names in place on the caller's objects.
                    // A second pass leaves them unchanged, because each new name either matches no
                    // case or maps to itself. This switch accepts unspaced spellings such as
                    // ShippingBillNo, while the inward builder matches spaced ones.
                    switch (lstGFM[ii].sParameterName)
                    {
                        case "CGST": lstGFM[ii].sParameterName = "crt"; break;
                        case "SGST": lstGFM[ii].sParameterName = "srt"; break;
                        case "IGST": lstGFM[ii].sParameterName = "irt"; break;
                        case "Cess": lstGFM[ii].sParameterName = "csrt"; break;
                        case "Taxable Value":
                        case "TaxableValue": lstGFM[ii].sParameterName = "txval"; break;
                        case "Round Off":
                        case "RoundOff": lstGFM[ii].sParameterName = "roundoff"; break;
                        case "Other Charges":
                        case "OtherCharges": lstGFM[ii].sParameterName = "OtherCharges"; break;
                        case "Cess Non-Advol":
                        case "CessNonAdvol": lstGFM[ii].sParameterName = "CesNonAdVal"; break;
                        case "State Cess Rate":
                        case "StateCessRate": lstGFM[ii].sParameterName = "StateCes"; break;
                        case "State Cess Non-Advol":
                        case "StateCessNonAdvol": lstGFM[ii].sParameterName = "StateCesNonAdvlAmt"; break;
                        case "ExportType": lstGFM[ii].sParameterName = "ex_tp"; break;
                        case "ShippingBillNo": lstGFM[ii].sParameterName = "sbnum"; break;
                        case "ShippingBillDate": lstGFM[ii].sParameterName = "sbdt"; break;
                        case "PortCode": lstGFM[ii].sParameterName = "sbpcode"; break;
                        case "BillofEntryNumber": lstGFM[ii].sParameterName = "BillofEntryNumber"; break;
                        case "BillofEntryDate": lstGFM[ii].sParameterName = "BillofEntryDate"; break;
                        case "BillofEntryValue": lstGFM[ii].sParameterName = "BillofEntryValue"; break;
                        case "CVType": lstGFM[ii].sParameterName = "Type"; break;
                        case "sNarration": lstGFM[ii].sParameterName = "rsn";break;
                        default: break;
                    }
                    // Tax-rate and amount names take the branch below. Every other name is copied
                    // only when a voucher field matches.
                    if (lstGFM[ii].sParameterName == "crt" || lstGFM[ii].sParameterName == "srt" || lstGFM[ii].sParameterName == "irt" || lstGFM[ii].sParameterName == "csrt" || lstGFM[ii].sParameterName == "txval" || lstGFM[ii].sParameterName == "roundoff" || lstGFM[ii].sParameterName == "OtherCharges" || lstGFM[ii].sParameterName == "Discount" || lstGFM[ii].sParameterName == "CesNonAdVal" || lstGFM[ii].sParameterName == "StateCes" || lstGFM[ii].sParameterName == "StateCesNonAdvlAmt")
                    {
                        // crt, srt, irt and csrt need a matching voucher field. The amount names
                        // (txval, roundoff, OtherCharges, Discount and the cess variants) are
                        // handled even without one, and then get a blank placeholder entry.
                        if (lstVoucherFieldsins.Count > 0 || lstGFM[ii].sParameterName == "txval" || lstGFM[ii].sParameterName == "roundoff" || lstGFM[ii].sParameterName == "OtherCharges" || lstGFM[ii].sParameterName == "Discount" || lstGFM[ii].sParameterName == "CesNonAdVal" || lstGFM[ii].sParameterName == "StateCes" || lstGFM[ii].sParameterName == "StateCesNonAdvlAmt")
                        {
                            string strOp = string.Empty;
                            string strColname = string.Empty;
                            // strColname names the companion amount entry for a rate: irt gives
                            // iamt, crt camt, srt samt, csrt csamt, roundoff roundoffamt. The
                            // other amount names get none.
                            if (lstGFM[ii].sParameterName == "irt")
                            {
                                strColname = "iamt";
                            }
                            else if (lstGFM[ii].sParameterName == "crt")
                            {
                                strColname = "camt";
                            }
                            else if (lstGFM[ii].sParameterName == "srt")
                            {
                                strColname = "samt";
                            }
                            else if (lstGFM[ii].sParameterName == "csrt")
                            {
                                strColname = "csamt";
                            }
                            else if (lstGFM[ii].sParameterName == "roundoff")
                            {
                                strColname = "roundoffamt";
                            }

                            string sGST = string.Empty;
                            // 3 is the iHBSFM used for the blank placeholder when no voucher field
                            // matched; a match overwrites it with the voucher field's own value.
                            int sType = 3;
                            if (lstVoucherFieldsins.Count > 0)
                            {
                                sType = lstVoucherFieldsins[0].iHBSFM;
                                // The rate entry keeps the voucher field's table and join data,
                                // appends Inp to its focus name, and carries the grid's debit and
                                // credit accounts. For example, voucher field CGST with column
                                // mInput2 becomes crt with focus name CGSTInp and column mInput2.
                                lstSGFM.Add(new GSTFieldsMapping { sParameterName = lstGFM[ii].sParameterName, sFocusFieldName = lstVoucherFieldsins[0].sFocusFieldName + "Inp", sColumn = lstVoucherFieldsins[0].sColumn, sTableName = lstVoucherFieldsins[0].sTableName, sTablePkey = lstVoucherFieldsins[0].sTablePkey, sJoinTableName = lstVoucherFieldsins[0].sJoinTableName, sJoinPKey = lstVoucherFieldsins[0].sJoinPKey, iDrAccount = lstGFM[ii].iDrAccount, iCrAccount = lstGFM[ii].iCrAccount, iHBSFM = sType, bCustField = true });
                                sGST = lstVoucherFieldsins[0].sColumn;
                                // The companion column is derived by text replacement, so mInput2
                                // becomes mVal2. A column without mInput is used unchanged.
                                sGST = sGST.Replace("mInput", "mVal");
                            }
                            else
                            {
                                lstSGFM.Add(new GSTFieldsMapping { sParameterName = lstGFM[ii].sParameterName, sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "", iDrAccount = 0, iCrAccount = 0, iHBSFM = sType, bCustField = true });
                            }
                            // For export-type vouchers the companion is added whenever a voucher
                            // field matched, with iHBSFM fixed at 3, even when strColname is empty
                            // as for txval. Otherwise it is added only with a non-empty strColname
                            // and takes the voucher field's iHBSFM.
                            if (bExport && lstVoucherFieldsins.Count > 0)
                                lstSGFM.Add(new GSTFieldsMapping { sParameterName = strColname, sFocusFieldName = lstVoucherFieldsins[0].sFocusFieldName, sColumn = sGST, sTableName = lstVoucherFieldsins[0].sTableName, sTablePkey = lstVoucherFieldsins[0].sTablePkey, sJoinTableName = lstVoucherFieldsins[0].sJoinTableName, sJoinPKey = lstVoucherFieldsins[0].sJoinPKey, iHBSFM = 3, bCustField = true });
                            else
                            {
                                if (lstVoucherFieldsins.Count() > 0 && !string.IsNullOrEmpty(strColname))
                                {
                                    sType = lstVoucherFieldsins[0].iHBSFM;
                                    lstSGFM.Add(new GSTFieldsMapping { sParameterName = strColname, sFocusFieldName = lstVoucherFieldsins[0].sFocusFieldName, sColumn = sGST, sTableName = lstVoucherFieldsins[0].sTableName, sTablePkey = lstVoucherFieldsins[0].sTablePkey, sJoinTableName = lstVoucherFieldsins[0].sJoinTableName, sJoinPKey = lstVoucherFieldsins[0].sJoinPKey, iHBSFM = sType, bCustField = true });
                                }
                            }
                        }
                    }
                    else
                    {
                        // Non-amount fields such as ex_tp or rsn are copied from the matching
                        // voucher field with iHBSFM 1 and no accounts. Unmatched ones add nothing.
                        if (lstVoucherFieldsins.Count > 0)
                        {
                            lstSGFM.Add(new GSTFieldsMapping { sParameterName = lstGFM[ii].sParameterName, sFocusFieldName = lstVoucherFieldsins[0].sFocusFieldName, sColumn = lstVoucherFieldsins[0].sColumn, sTableName = lstVoucherFieldsins[0].sTableName, sTablePkey = lstVoucherFieldsins[0].sTablePkey, sJoinTableName = lstVoucherFieldsins[0].sJoinTableName, sJoinPKey = lstVoucherFieldsins[0].sJoinPKey, iHBSFM = 1 });
                        }
                    }
                }
                // B2CL drops the CGST and SGST rate and amount entries and rchrg, and keeps the
                // IGST and cess ones. Because this runs after the user fields are added,
                // user-mapped crt and srt entries are removed too.
                if (sSectionName == "B2CL")
                {
                    lstSGFM = lstSGFM.Where(x => x.sParameterName != "crt" && x.sParameterName != "camt" && x.sParameterName != "srt" && x.sParameterName != "samt" && x.sParameterName != "rchrg").ToList();
                }

            }
            catch (Exception ex)
            {
                // Any exception returns null, which SaveVoucherData turns into a failed
                // mandatory-field step and a -1 result.
                FConvert.LogFile("Focus8GSTWBL.log", DateTime.Now.ToString() + " [PreferenceVM] GetGSTOutwardFields : " + ex.Message);
                return null;
            }
            return lstSGFM;
        }

        /// <summary>
        /// Invoice block shared by B2B, B2C, B2CL and EXP. Number and date come from the voucher
        /// header, value from mAmount2 of the body joined to the header, and pos from the account
        /// state; the other entries have blank columns.
        /// </summary>
        private List<GSTFieldsMapping> RetInvFields()
        {
            List<GSTFieldsMapping> lstInv = new List<GSTFieldsMapping>();
            lstInv.Add(new GSTFieldsMapping { sParameterName = "flag", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
            lstInv.Add(new GSTFieldsMapping { sParameterName = "chksum", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
            lstInv.Add(new GSTFieldsMapping { sParameterName = "inum", sFocusFieldName = "VNo", sColumn = "sVoucherNo", sTableName = "tCore_Header_", sTablePkey = "", sJoinTableName = "", sJoinPKey = "", iHBSFM = 1, bCustField = true });
            lstInv.Add(new GSTFieldsMapping { sParameterName = "idt", sFocusFieldName = "VDate", sColumn = "iDate", sTableName = "tCore_Header_", sTablePkey = "", sJoinTableName = "", sJoinPKey = "", iHBSFM = 1, bCustField = true });
            lstInv.Add(new GSTFieldsMapping { sParameterName = "val", sFocusFieldName = "Inv Value", sColumn = "mAmount2", sTableName = "tCore_Data_", sTablePkey = "iBodyId", sJoinTableName = "tCore_Header_", sJoinPKey = "iHeaderId", iHBSFM = 1, bCustField = true });
            lstInv.Add(new GSTFieldsMapping { sParameterName = "pos", sFocusFieldName = "State Code", sColumn = "StateName", sTableName = "vmCore_Account", sTablePkey = "iMasterId", sJoinTableName = "", sJoinPKey = "" });
            lstInv.Add(new GSTFieldsMapping { sParameterName = "prs", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
            lstInv.Add(new GSTFieldsMapping { sParameterName = "od_num", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
            lstInv.Add(new GSTFieldsMapping { sParameterName = "od_dt", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
            lstInv.Add(new GSTFieldsMapping { sParameterName = "etin", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
            lstInv.Add(new GSTFieldsMapping { sParameterName = "inv_typ", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
            return lstInv;
        }

        /// <summary>
        /// Item block of num, ty and hsn_sc. hsn_sc reads HSNSAC from the product master, joined
        /// through iProduct.
        /// </summary>
        private List<GSTFieldsMapping> RetItemsFields()
        {
            List<GSTFieldsMapping> lstItems = new List<GSTFieldsMapping>();
            lstItems.Add(new GSTFieldsMapping { sParameterName = "num", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
            lstItems.Add(new GSTFieldsMapping { sParameterName = "ty", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
            lstItems.Add(new GSTFieldsMapping { sParameterName = "hsn_sc", sFocusFieldName = "HSN/SAC", sColumn = "HSNSAC", sTableName = "vmCore_Product", sTablePkey = "iMasterId", sJoinTableName = "tCore_Indta_", sJoinPKey = "iProduct", iHBSFM = 5 });
            return lstItems;
        }

        #endregion Outward

        #region Inward

        /// <summary>
        /// Inward counterpart of GetGSTOutwardFields with purchase templates. The user-field loop
        /// is the same apart from the spaced spellings in its rename switch, and the final filter
        /// removes CGST and SGST entries from the two import sections. Returns null on a failed
        /// lookup or an exception, and also renames lstGFM's objects in place.
        /// </summary>
        private List<GSTFieldsMapping> GetGSTInwardFields(int iCompId, int iVoucherType, string sSectionName, List<GSTFieldsMapping> lstGFM)
        {
            List<GSTFieldsMapping> lstSGFM = new List<GSTFieldsMapping>();
            List<GSTFieldsMapping> lstVoucherFields;
            bool bExport;

            string invNoField = string.Empty;
            string invDtField = string.Empty;
            string invValField = string.Empty;
            try
            {
                lstVoucherFields = objBLPreferences.GetVoucherFieldsByVoucherType_(iCompId, iVoucherType, ref strError);
                if (lstVoucherFields == null)
                {
                    FConvert.LogFile("Focus8GSTWBL.log", DateTime.Now.ToString() + " [PreferenceVM] GetGSTInwardFields : " + strError);
                    return null;
                }
                bExport = false;
                List<IdNamePair> lisVTypes = objBLGen.GetVTypesByBaseVType("4096,3840,4608,4864", ref strError);
                if (lisVTypes == null)
                {
                    FConvert.LogFile("Focus8GSTWBL.log", DateTime.Now.ToString() + " [PreferenceVM] GetGSTInwardFields : " + strError);
                    return null;
                }
                if (lisVTypes.Where(x => x.ID == iVoucherType).Count() > 0)
                    bExport = true;
                invNoField = string.Empty;
                invDtField = string.Empty;
                invValField = string.Empty;

               // B2B adds ctin ahead of the inward invoice and item blocks.
               if (sSectionName == "B2B")
                {
                    lstSGFM.Add(new GSTFieldsMapping { sParameterName = "ctin", sFocusFieldName = "GSTIN", sColumn = "GSTIN", sTableName = "vmCore_Account", sTablePkey = "iMasterId", sJoinTableName = "", sJoinPKey = "", iHBSFM = 5, bCustField = true });
                    lstSGFM = lstSGFM.Concat(RetInvFieldsInw()).ToList();
                    lstSGFM = lstSGFM.Concat(RetItemsFieldsInw()).ToList();
                }
                else if (sSectionName == "B2BUR")
                {
                    // B2BUR has no ctin. The customer name is appended after the item block
                    // instead.
                    lstSGFM = lstSGFM.Concat(RetInvFieldsInw()).ToList();
                    lstSGFM = lstSGFM.Concat(RetItemsFieldsInw()).ToList();
                    lstSGFM.Add(new GSTFieldsMapping { sParameterName = "cname", sFocusFieldName = "Customer/Vendor", sColumn = "sName", sTableName = "vmCore_Account", sTablePkey = "iMasterId", sJoinTableName = "tCore_Data", sJoinPKey = "iBookNo", iHBSFM = 5, bCustField = true });
                }
                else if (sSectionName == "Impofservicesbills")
                {
                    // Impofservicesbills and Importofgoods both end with elg and the tx/tc
                    // entries. Services use inum, idt and ival, while goods use boe_num, boe_dt
                    // and boe_val for the same header and body columns.
                    lstSGFM.Add(new GSTFieldsMapping { sParameterName = "flag", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                    lstSGFM.Add(new GSTFieldsMapping { sParameterName = "chksum", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                    lstSGFM.Add(new GSTFieldsMapping { sParameterName = "inum", sFocusFieldName = "VNo", sColumn = "sVoucherNo", sTableName = "tCore_Header_", sTablePkey = "", sJoinTableName = "", sJoinPKey = "", iHBSFM = 1, bCustField = true });
                    lstSGFM.Add(new GSTFieldsMapping { sParameterName = "idt", sFocusFieldName = "VDate", sColumn = "iDate", sTableName = "tCore_Header_", sTablePkey = "", sJoinTableName = "", sJoinPKey = "", iHBSFM = 1, bCustField = true });
                    lstSGFM.Add(new GSTFieldsMapping { sParameterName = "ival", sFocusFieldName = "Inv Value", sColumn = "mAmount2", sTableName = "tCore_Data_", sTablePkey = "iBodyId", sJoinTableName = "tCore_Header_", sJoinPKey = "iHeaderId", iHBSFM = 1, bCustField = true });
                    lstSGFM.Add(new GSTFieldsMapping { sParameterName = "hsn_sc", sFocusFieldName = "HSN/SAC", sColumn = "HSNSAC", sTableName = "vmCore_Product", sTablePkey = "iMasterId", sJoinTableName = "tCore_Indta_", sJoinPKey = "iProduct", iHBSFM = 5 });
                    lstSGFM.Add(new GSTFieldsMapping { sParameterName = "elg", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                    lstSGFM.Add(new GSTFieldsMapping { sParameterName = "tx_i", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                    lstSGFM.Add(new GSTFieldsMapping { sParameterName = "tc_i", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                    lstSGFM.Add(new GSTFieldsMapping { sParameterName = "tx_cs", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                    lstSGFM.Add(new GSTFieldsMapping { sParameterName = "tc_cs", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                }

                else if (sSectionName == "Importofgoods")
                {
                    lstSGFM.Add(new GSTFieldsMapping { sParameterName = "flag", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                    lstSGFM.Add(new GSTFieldsMapping { sParameterName = "chksum", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                    lstSGFM.Add(new GSTFieldsMapping { sParameterName = "boe_num", sFocusFieldName = "VNo", sColumn = "sVoucherNo", sTableName = "tCore_Header_", sTablePkey = "", sJoinTableName = "", sJoinPKey = "", iHBSFM = 1, bCustField = true });
                    lstSGFM.Add(new GSTFieldsMapping { sParameterName = "boe_dt", sFocusFieldName = "VDate", sColumn = "iDate", sTableName = "tCore_Header_", sTablePkey = "", sJoinTableName = "", sJoinPKey = "", iHBSFM = 1, bCustField = true });
                    lstSGFM.Add(new GSTFieldsMapping { sParameterName = "boe_val", sFocusFieldName = "Inv Value", sColumn = "mAmount2", sTableName = "tCore_Data_", sTablePkey = "iBodyId", sJoinTableName = "tCore_Header_", sJoinPKey = "iHeaderId", iHBSFM = 1, bCustField = true });
                    lstSGFM.Add(new GSTFieldsMapping { sParameterName = "hsn_sc", sFocusFieldName = "HSN/SAC", sColumn = "HSNSAC", sTableName = "vmCore_Product", sTablePkey = "iMasterId", sJoinTableName = "tCore_Indta_", sJoinPKey = "iProduct", iHBSFM = 5 });
                    lstSGFM.Add(new GSTFieldsMapping { sParameterName = "elg", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                    lstSGFM.Add(new GSTFieldsMapping { sParameterName = "tx_i", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                    lstSGFM.Add(new GSTFieldsMapping { sParameterName = "tc_i", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                    lstSGFM.Add(new GSTFieldsMapping { sParameterName = "tx_cs", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                    lstSGFM.Add(new GSTFieldsMapping { sParameterName = "tc_cs", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                }
                else if (sSectionName == "CN-Purchase" || sSectionName == "DN-Purchase" || sSectionName == "CN-Sales" || sSectionName == "DN-Sales")
                {
                    // Purchase-side notes map both nt_num and i_num to the voucher number, and
                    // reuse the boe_dt and boe_val names for date and value.
                    lstSGFM.Add(new GSTFieldsMapping { sParameterName = "cgstin", sFocusFieldName = "GSTIN", sColumn = "GSTIN", sTableName = "vmCore_Account", sTablePkey = "iMasterId", sJoinTableName = "", sJoinPKey = "", iHBSFM = 5, bCustField = true });
                    lstSGFM.Add(new GSTFieldsMapping { sParameterName = "typ", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                    lstSGFM.Add(new GSTFieldsMapping { sParameterName = "cname", sFocusFieldName = "Customer/Vendor", sColumn = "sName", sTableName = "vmCore_Account", sTablePkey = "iMasterId", sJoinTableName = "tCore_Data", sJoinPKey = "iBookNo", iHBSFM = 5, bCustField = true });
                    lstSGFM.Add(new GSTFieldsMapping { sParameterName = "flag", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                    lstSGFM.Add(new GSTFieldsMapping { sParameterName = "ty", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                    lstSGFM.Add(new GSTFieldsMapping { sParameterName = "chksum", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                    lstSGFM.Add(new GSTFieldsMapping { sParameterName = "nt_num", sFocusFieldName = "VNo", sColumn = "sVoucherNo", sTableName = "tCore_Header_", sTablePkey = "", sJoinTableName = "", sJoinPKey = "", iHBSFM = 1, bCustField = true });
                    lstSGFM.Add(new GSTFieldsMapping { sParameterName = "i_num", sFocusFieldName = "VNo", sColumn = "sVoucherNo", sTableName = "tCore_Header_", sTablePkey = "", sJoinTableName = "", sJoinPKey = "", iHBSFM = 1, bCustField = true });
                    lstSGFM.Add(new GSTFieldsMapping { sParameterName = "boe_dt", sFocusFieldName = "VDate", sColumn = "iDate", sTableName = "tCore_Header_", sTablePkey = "", sJoinTableName = "", sJoinPKey = "", iHBSFM = 1, bCustField = true });
                    lstSGFM.Add(new GSTFieldsMapping { sParameterName = "boe_val", sFocusFieldName = "Inv Value", sColumn = "mAmount2", sTableName = "tCore_Data_", sTablePkey = "iBodyId", sJoinTableName = "tCore_Header_", sJoinPKey = "iHeaderId", iHBSFM = 1, bCustField = true });
                    lstSGFM.Add(new GSTFieldsMapping { sParameterName = "hsn_sc", sFocusFieldName = "HSN/SAC", sColumn = "HSNSAC", sTableName = "vmCore_Product", sTablePkey = "iMasterId", sJoinTableName = "tCore_Indta_", sJoinPKey = "iProduct", iHBSFM = 5 });
                    lstSGFM.Add(new GSTFieldsMapping { sParameterName = "elg", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                    lstSGFM.Add(new GSTFieldsMapping { sParameterName = "tia", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                    lstSGFM.Add(new GSTFieldsMapping { sParameterName = "tx_i", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                    lstSGFM.Add(new GSTFieldsMapping { sParameterName = "tc_i", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
                }

                // Same resolution loop as the outward builder: rate entries with an Inp focus name
                // and accounts, companion amount entries, placeholders for unmatched amount names,
                // and copies of matched plain fields.
                List<GSTFieldsMapping> lstVoucherFieldsins = new List<GSTFieldsMapping>();
                for (int ii = 0; ii < lstGFM.Count; ii++)
                {
                    lstVoucherFieldsins = lstVoucherFields.Where(x => x.sFocusFieldName == lstGFM[ii].sFocusFieldName).ToList();
                    switch (lstGFM[ii].sParameterName)
                    {
                        case "CGST": lstGFM[ii].sParameterName = "crt"; break;
                        case "SGST": lstGFM[ii].sParameterName = "srt"; break;
                        case "IGST": lstGFM[ii].sParameterName = "irt"; break;
                        case "Cess": lstGFM[ii].sParameterName = "csrt"; break;
                        case "Taxable Value":
                        case "TaxableValue": lstGFM[ii].sParameterName = "txval"; break;
                        case "Round Off":
                        case "RoundOff": lstGFM[ii].sParameterName = "roundoff"; break;
                        case "Other Charges":
                        case "OtherCharges": lstGFM[ii].sParameterName = "OtherCharges"; break;
                        case "Cess Non-Advol":
                        case "CessNonAdvol": lstGFM[ii].sParameterName = "CesNonAdVal"; break;
                        case "State Cess Rate":
                        case "StateCessRate": lstGFM[ii].sParameterName = "StateCes"; break;
                        case "State Cess Non-Advol":
                        case "StateCessNonAdvol": lstGFM[ii].sParameterName = "StateCesNonAdvlAmt"; break;
                        // Unlike the outward switch, these cases use spaced names such as Export
                        // Type, Shipping Bill No and Bill of Entry No. An unspaced grid name
                        // passes through unchanged and is added only if a voucher field matches
                        // its focus name.
                        case "Export Type": lstGFM[ii].sParameterName = "ex_tp"; break;
                        case "Shipping Bill No": lstGFM[ii].sParameterName = "sbnum"; break;
                        case "Shipping Bill Date": lstGFM[ii].sParameterName = "sbdt"; break;
                        case "Port Code": lstGFM[ii].sParameterName = "sbpcode"; break;
                        case "Bill of Entry No": lstGFM[ii].sParameterName = "BillofEntryNumber"; break;
                        case "Bill of Entry Date": lstGFM[ii].sParameterName = "BillofEntryDate"; break;
                        case "Bill of Entry Value": lstGFM[ii].sParameterName = "BillofEntryValue"; break;
                        case "CVType": lstGFM[ii].sParameterName = "Type"; break;
                        case "sNarration": lstGFM[ii].sParameterName = "rsn";break;
                        default: break;
                    }
                    if (lstGFM[ii].sParameterName == "crt" || lstGFM[ii].sParameterName == "srt" || lstGFM[ii].sParameterName == "irt" || lstGFM[ii].sParameterName == "csrt" || lstGFM[ii].sParameterName == "txval" || lstGFM[ii].sParameterName == "roundoff" || lstGFM[ii].sParameterName == "OtherCharges" || lstGFM[ii].sParameterName == "Discount" || lstGFM[ii].sParameterName == "CesNonAdVal" || lstGFM[ii].sParameterName == "StateCes" || lstGFM[ii].sParameterName == "StateCesNonAdvlAmt")
                    {
                        if (lstVoucherFieldsins.Count > 0 || lstGFM[ii].sParameterName == "txval" || lstGFM[ii].sParameterName == "roundoff" || lstGFM[ii].sParameterName == "OtherCharges" || lstGFM[ii].sParameterName == "Discount" || lstGFM[ii].sParameterName == "CesNonAdVal" || lstGFM[ii].sParameterName == "StateCes" || lstGFM[ii].sParameterName == "StateCesNonAdvlAmt")
                        {
                            string strOp = string.Empty;
                            string strColname = string.Empty;
                            if (lstGFM[ii].sParameterName == "irt")
                            {
                                strColname = "iamt";
                            }
                            else if (lstGFM[ii].sParameterName == "crt")
                            {
                                strColname = "camt";
                            }
                            else if (lstGFM[ii].sParameterName == "srt")
                            {
                                strColname = "samt";
                            }
                            else if (lstGFM[ii].sParameterName == "csrt")
                            {
                                strColname = "csamt";
                            }
                            else if (lstGFM[ii].sParameterName == "roundoff")
                            {
                                strColname = "roundoffamt";
                            }

                            string sGST = string.Empty;
                            int sType = 3;
                            if (lstVoucherFieldsins.Count > 0)
                            {
                                sType =lstVoucherFieldsins[0].iHBSFM;
                                lstSGFM.Add(new GSTFieldsMapping { sParameterName = lstGFM[ii].sParameterName, sFocusFieldName = lstVoucherFieldsins[0].sFocusFieldName + "Inp", sColumn = lstVoucherFieldsins[0].sColumn, sTableName = lstVoucherFieldsins[0].sTableName, sTablePkey = lstVoucherFieldsins[0].sTablePkey, sJoinTableName = lstVoucherFieldsins[0].sJoinTableName, sJoinPKey = lstVoucherFieldsins[0].sJoinPKey, iDrAccount = lstGFM[ii].iDrAccount, iCrAccount = lstGFM[ii].iCrAccount, iHBSFM = sType, bCustField = true });
                                sGST = lstVoucherFieldsins[0].sColumn;
                                sGST = sGST.Replace("mInput", "mVal");
                            }
                            else
                            {
                                lstSGFM.Add(new GSTFieldsMapping { sParameterName = lstGFM[ii].sParameterName, sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "", iDrAccount = 0, iCrAccount = 0, iHBSFM = sType, bCustField = true });
                            }

                            if (bExport && lstVoucherFieldsins.Count > 0)
                            {
                                lstSGFM.Add(new GSTFieldsMapping { sParameterName = strColname, sFocusFieldName = lstVoucherFieldsins[0].sFocusFieldName, sColumn = sGST, sTableName = lstVoucherFieldsins[0].sTableName, sTablePkey = lstVoucherFieldsins[0].sTablePkey, sJoinTableName = lstVoucherFieldsins[0].sJoinTableName, sJoinPKey = lstVoucherFieldsins[0].sJoinPKey, iHBSFM = 3, bCustField = true });
                            }
                            else
                            {
                                if (lstVoucherFieldsins.Count() > 0 && !string.IsNullOrEmpty(strColname))
                                {
                                    sType = lstVoucherFieldsins[0].iHBSFM;
                                    lstSGFM.Add(new GSTFieldsMapping { sParameterName = strColname, sFocusFieldName = lstVoucherFieldsins[0].sFocusFieldName, sColumn = sGST, sTableName = lstVoucherFieldsins[0].sTableName, sTablePkey = lstVoucherFieldsins[0].sTablePkey, sJoinTableName = lstVoucherFieldsins[0].sJoinTableName, sJoinPKey = lstVoucherFieldsins[0].sJoinPKey, iHBSFM = sType, bCustField = true });
                                }
                            }
                        }
                    }
                    else
                    {
                        if (lstVoucherFieldsins.Count() > 0)
                        {
                            lstSGFM.Add(new GSTFieldsMapping { sParameterName = lstGFM[ii].sParameterName, sFocusFieldName = lstVoucherFieldsins[0].sFocusFieldName, sColumn = lstVoucherFieldsins[0].sColumn, sTableName = lstVoucherFieldsins[0].sTableName, sTablePkey = lstVoucherFieldsins[0].sTablePkey, sJoinTableName = lstVoucherFieldsins[0].sJoinTableName, sJoinPKey = lstVoucherFieldsins[0].sJoinPKey, iHBSFM = 1 });
                        }
                    }
                }
                // Import sections drop the CGST and SGST rate and amount entries, leaving IGST and
                // cess ones.
                if (sSectionName == "Impofservicesbills" || sSectionName == "Importofgoods")
                {
                    lstSGFM = lstSGFM.Where(x => x.sParameterName != "crt" && x.sParameterName != "camt" && x.sParameterName != "srt" && x.sParameterName != "samt").ToList();
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTWBL.log", DateTime.Now.ToString() + " [PreferenceVM] GetGSTInwardFields : " + ex.Message);
                return null;
            }
            return lstSGFM;
        }

        /// <summary>
        /// Inward invoice block. It differs from RetInvFields by giving pos iHBSFM 5 and prs the
        /// focus name Y, and by leaving out od_num, od_dt, etin and inv_typ.
        /// </summary>
        private List<GSTFieldsMapping> RetInvFieldsInw()
        {
            List<GSTFieldsMapping> lstInv = new List<GSTFieldsMapping>();
            lstInv.Add(new GSTFieldsMapping { sParameterName = "flag", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
            lstInv.Add(new GSTFieldsMapping { sParameterName = "chksum", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
            lstInv.Add(new GSTFieldsMapping { sParameterName = "inum", sFocusFieldName = "VNo", sColumn = "sVoucherNo", sTableName = "tCore_Header_", sTablePkey = "", sJoinTableName = "", sJoinPKey = "", iHBSFM = 1, bCustField = true });
            lstInv.Add(new GSTFieldsMapping { sParameterName = "idt", sFocusFieldName = "VDate", sColumn = "iDate", sTableName = "tCore_Header_", sTablePkey = "", sJoinTableName = "", sJoinPKey = "", iHBSFM = 1, bCustField = true });
            lstInv.Add(new GSTFieldsMapping { sParameterName = "val", sFocusFieldName = "Inv Value", sColumn = "mAmount2", sTableName = "tCore_Data_", sTablePkey = "iBodyId", sJoinTableName = "tCore_Header_", sJoinPKey = "iHeaderId", iHBSFM = 1, bCustField = true });
            lstInv.Add(new GSTFieldsMapping { sParameterName = "pos", sFocusFieldName = "State Code", sColumn = "StateName", sTableName = "vmCore_Account", sTablePkey = "iMasterId", sJoinTableName = "", sJoinPKey = "", iHBSFM = 5 });
            lstInv.Add(new GSTFieldsMapping { sParameterName = "prs", sFocusFieldName = "Y", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
            return lstInv;
        }

        /// <summary>
        /// Inward item block with status, the tx_ and tc_ entries, elg, ty and hsn_sc. Only hsn_sc
        /// has a source column.
        /// </summary>
        private List<GSTFieldsMapping> RetItemsFieldsInw()
        {
            List<GSTFieldsMapping> lstItems = new List<GSTFieldsMapping>();
            lstItems.Add(new GSTFieldsMapping { sParameterName = "status", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
            lstItems.Add(new GSTFieldsMapping { sParameterName = "tx_c", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
            lstItems.Add(new GSTFieldsMapping { sParameterName = "tx_i", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
            lstItems.Add(new GSTFieldsMapping { sParameterName = "tx_s", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
            lstItems.Add(new GSTFieldsMapping { sParameterName = "tx_cs", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
            lstItems.Add(new GSTFieldsMapping { sParameterName = "tc_c", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
            lstItems.Add(new GSTFieldsMapping { sParameterName = "tc_i", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
            lstItems.Add(new GSTFieldsMapping { sParameterName = "tc_s", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
            lstItems.Add(new GSTFieldsMapping { sParameterName = "tc_cs", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
            lstItems.Add(new GSTFieldsMapping { sParameterName = "elg", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
            lstItems.Add(new GSTFieldsMapping { sParameterName = "ty", sFocusFieldName = "", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "" });
            lstItems.Add(new GSTFieldsMapping { sParameterName = "hsn_sc", sFocusFieldName = "HSN/SAC", sColumn = "HSNSAC", sTableName = "vmCore_Product", sTablePkey = "iMasterId", sJoinTableName = "tCore_Indta_", sJoinPKey = "iProduct", iHBSFM = 5 });
            return lstItems;
        }

        #endregion Inward

        #region Mandatory Fields

        /// <summary>
        /// Returns only the core fields missing from lstSGFM, not the combined list; callers
        /// concatenate the two. Null input makes the first Where throw, so the catch returns null,
        /// which SaveVoucherData treats as failure and EwayBillSavedData logs.
        /// </summary>
        private List<GSTFieldsMapping> GSTMandatoryFields(List<GSTFieldsMapping> lstSGFM)
        {
            List<GSTFieldsMapping> lstMG = new List<GSTFieldsMapping>();

            try
            {
                // A mandatory field is added only when no mapping already uses that focus field
                // name.
                if (lstSGFM.Where(X => X.sFocusFieldName == "VNo").Count() == 0)
                {
                    lstMG.Add(new GSTFieldsMapping { sParameterName = "MnVNo", sFocusFieldName = "VNo", sColumn = "sVoucherNo", sTableName = "tCore_Header_", sTablePkey = "", sJoinTableName = "", sJoinPKey = "", iHBSFM = 1, bCustField = true });
                }
                if (lstSGFM.Where(X => X.sFocusFieldName == "VDate").Count() == 0)
                {
                    lstMG.Add(new GSTFieldsMapping { sParameterName = "MnDate", sFocusFieldName = "VDate", sColumn = "iDate", sTableName = "tCore_Header_", sTablePkey = "", sJoinTableName = "", sJoinPKey = "", iHBSFM = 1, bCustField = true });
                }
                if (lstSGFM.Where(X => X.sFocusFieldName == "GSTIN").Count() == 0)
                {
                    lstMG.Add(new GSTFieldsMapping { sParameterName = "MnGSTIN", sFocusFieldName = "GSTIN", sColumn = "GSTIN", sTableName = "vmCore_Account", sTablePkey = "iMasterId", sJoinTableName = "", sJoinPKey = "", iHBSFM = 5, bCustField = true });
                }
                if (lstSGFM.Where(X => X.sFocusFieldName == "Customer/Vendor").Count() == 0)
                {
                    lstMG.Add(new GSTFieldsMapping { sParameterName = "MnCustname", sFocusFieldName = "Customer/Vendor", sColumn = "sName", sTableName = "vmCore_Account", sTablePkey = "iMasterId", sJoinTableName = "tCore_Data", sJoinPKey = "iBookNo", iHBSFM = 5, bCustField = true });
                }
                // No template uses the focus name Sales Account/Pur Account, so MnSalAccname is
                // added for every section unless a user-mapped field carries that name. It joins
                // on iCode rather than iBookNo.
                if (lstSGFM.Where(X => X.sFocusFieldName == "Sales Account/Pur Account").Count() == 0)
                {
                    lstMG.Add(new GSTFieldsMapping { sParameterName = "MnSalAccname", sFocusFieldName = "Sales Account/Pur Account", sColumn = "sName", sTableName = "vmCore_Account", sTablePkey = "iMasterId", sJoinTableName = "tCore_Data", sJoinPKey = "iCode", iHBSFM = 5, bCustField = true });

                }
                // This fallback uses iHBSFM 5, whereas the invoice blocks map Inv Value with
                // iHBSFM 1. It is added only for sections whose template lacks that focus name,
                // such as B2CS or Advance Tax.
                if (lstSGFM.Where(X => X.sFocusFieldName == "Inv Value").Count() == 0)
                {
                    lstMG.Add(new GSTFieldsMapping { sParameterName = "MnInvValue", sFocusFieldName = "Inv Value", sColumn = "mAmount2", sTableName = "tCore_Data_", sTablePkey = "iBodyId", sJoinTableName = "tCore_Header_", sJoinPKey = "iHeaderId", iHBSFM = 5, bCustField = true });

                }
                // The templates map pos under State Code and never use Place of Supply, so Mnpos
                // is added unless a user-mapped field carries that focus name.
                if (lstSGFM.Where(X => X.sFocusFieldName == "Place of Supply").Count() == 0)
                {
                    lstMG.Add(new GSTFieldsMapping { sParameterName = "Mnpos", sFocusFieldName = "Place of Supply", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "", bCustField = true });
                }
                // Only the Advance Tax and Tax Paid templates carry Business Types, so other
                // sections get MnBusinessTypes with empty columns.
                if (lstSGFM.Where(X => X.sFocusFieldName == "Business Types").Count() == 0)
                {
                    lstMG.Add(new GSTFieldsMapping { sParameterName = "MnBusinessTypes", sFocusFieldName = "Business Types", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "", bCustField = true });
                }
                // Among the templates only the note branch supplies this focus name; elsewhere
                // rchrg is added here with empty columns. In B2CL the builder's filter ran before
                // this step, so an rchrg entry is present again after concatenation.
                if (lstSGFM.Where(X => X.sFocusFieldName == "Reverse Charge").Count() == 0)
                {
                    lstMG.Add(new GSTFieldsMapping { sParameterName = "rchrg", sFocusFieldName = "Reverse Charge", sColumn = "", sTableName = "", sTablePkey = "", sJoinTableName = "", sJoinPKey = "", bCustField = true });
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTWBL.log", DateTime.Now.ToString() + " [PreferenceVM] GSTMandatoryFields : " + ex.Message);
                return null;
            }
            return lstMG;
        }

        #endregion Mandatory Fields
        /// <summary>
        /// Returns the four shipping address tags only when preferences exist, iCDId is positive
        /// and iShippingDetails is 2; otherwise it returns an empty list. Missing preferences are
        /// logged, and an exception returns null. The Name/Tag pairs have the shape that
        /// EwayBillSave reads.
        /// </summary>
        public List<IDNameTag> ShippingAtVoucherLevel(int CompId)
        {
            List<IDNameTag> lstIdNameTag = new List<IDNameTag>();
            try
            {
                int iYearID = GetiYearID.iYearID;
                int iShippingDetails = -1;
                GSTPreferences objGSTPreferences = objBLPreferences.GetPreferencesDetails(CompId, iYearID, ref strError);
                if (objGSTPreferences != null)
                {
                    if (objGSTPreferences.iCDId > 0)
                    {
                        iShippingDetails = objGSTPreferences.iShippingDetails;
                        if (iShippingDetails == 2)
                        {
                            lstIdNameTag.Add(new IDNameTag { Name = "Shipping Address1", Tag = "ShippingAddress1" });
                            lstIdNameTag.Add(new IDNameTag { Name = "Shipping Address2", Tag = "ShippingAddress2" });
                            lstIdNameTag.Add(new IDNameTag { Name = "City", Tag = "City" });
                            lstIdNameTag.Add(new IDNameTag { Name = "State Name", Tag = "StateName" });
                        }
                    }
                }
                else
                    FConvert.LogFile("Focus8GSTWBL.log", DateTime.Now.ToString() + " PreferenceVM  ShippingAtVoucherLevel : GetPreferencesDetails - " + strError);
                return lstIdNameTag;
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTWBL.log", DateTime.Now.ToString() + " PreferenceVM  ShippingAtVoucherLevel : " + ex.Message);
                return null;
            }                       
        }

        /// <summary>
        /// Lists section mappings joined to voucher names: all rows, or only the row with iSId when
        /// bSingle is set. A failed query and an exception both give an empty list. Only the
        /// exception path writes strError here; a failed query leaves whatever message GetData
        /// placed there.
        /// </summary>
        public List<VoucherMapping> GetVoucherMappingData(int iCompanyId, int iSId, bool bSingle, ref string strError)
        {
            List<VoucherMapping> lVMapping = new List<VoucherMapping>();
            try
            {
                VoucherMapping vMapping = new VoucherMapping();
                // The year id comes from FConvert.GetYearId for this company and suffixes both
                // joined table names and every qualified column.
                int iYearId = FConvert.GetYearId(iCompanyId);
                string sqlSel = "select cGST_Sections_" + iYearId
                    + ".iSId,cGST_Sections_" + iYearId + ".sRetrunName,cGST_Sections_" + iYearId + ".sSectionName,cGST_Sections_"
                    + iYearId + ".iNatureOfDocument,cGST_Sections_" + iYearId + ".iVoucherType,"
                    + "bBTypeselection,cGST_Sections_" + iYearId + ".bCreateExtrafieldsIndiffTab,cGST_Sections_" + iYearId + ".bEWaybill,"
                    + "cGST_Sections_" + iYearId + ".bValidateGSTIN,cCore_Vouchers_" + iYearId + ".sName from " + "cGST_Sections_" + iYearId
                    + " join cCore_Vouchers_" + iYearId + " on cGST_Sections_" + iYearId + ".iVoucherType = cCore_Vouchers_" + iYearId + ".iVoucherType";

                if (bSingle)
                {
                    sqlSel = sqlSel + " where iSId = " + iSId;
                }
                DataSet Ds = objBLReg.GetData(sqlSel, ref strError, iCompanyId);
                if (Ds != null)
                {
                    for (int i = 0; i < Ds.Tables[0].Rows.Count; i++)
                    {
                        vMapping = new VoucherMapping();
                        DataRow dr = Ds.Tables[0].Rows[i];
                        vMapping.iSId = Convert.ToInt32(dr["iSId"]);
                        vMapping.sRetrunName = Convert.ToString(dr["sRetrunName"]);
                        vMapping.sSectionName = Convert.ToString(dr["sSectionName"]);
                        vMapping.iNatureOfDocument = Convert.ToInt32(dr["iNatureOfDocument"]);
                        vMapping.iVoucherType = Convert.ToInt32(dr["iVoucherType"]);
                        vMapping.bBTypeselection = Convert.ToBoolean(dr["bBTypeselection"]);
                        vMapping.bCreateExtrafieldsIndiffTab = Convert.ToBoolean(dr["bCreateExtrafieldsIndiffTab"]);
                        vMapping.bEWaybill = Convert.ToBoolean(dr["bEWaybill"]);
                        // The query returns the column as sName but the lookup uses SName. DataRow
                        // column lookup falls back to a case-insensitive match, so it resolves.
                        vMapping.sVoucherType = Convert.ToString(dr["SName"]);
                        vMapping.bValidateGSTIN = Convert.ToBoolean(dr["bValidateGSTIN"]);
                        lVMapping.Add(vMapping);
                    }
                }
                else
                {
                    FConvert.LogFile("Focus8GSTWBL.log", DateTime.Now.ToString() + " PreferenceVM  GetVoucherMappingData : GetData - " + strError);
                    return new List<VoucherMapping>();
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTWBL.log", DateTime.Now.ToString() + " PreferenceVM  GetVoucherMappingData : " + ex.Message);
                strError = ex.Message;
                return new List<VoucherMapping>();
            }
            return lVMapping;
        }
        /// <summary>
        /// Lists rows of cgst_provasstProducts with their product names, ordered by iPId. The iPAId
        /// filter is added only when both iPAId and iMasterId are positive, and it filters on iPAId
        /// alone. Returns null with strErr set when the query fails or an exception occurs.
        /// </summary>
        public List<ProvAsstProducts> GetProvAsstProducts(int iCompId, int iPAId, int iMasterId, ref string strErr)
        {
            try
            {
                List<ProvAsstProducts> lPAProducts = new List<ProvAsstProducts>();
                ProvAsstProducts PAProducts = new ProvAsstProducts();
                string sqlSel = "select p.iPid,p.imasterid,p.ipaid,c.sname from cgst_provasstProducts p "
                              + "join vmCore_Product c on p.iMasterId=c.iMasterId  ";
                if (iPAId > 0 && iMasterId > 0)
                    sqlSel = sqlSel + " where iPAId = " + iPAId;
                sqlSel = sqlSel + " order by iPId";

                DataSet Ds = objBLReg.GetData(sqlSel, ref strError, iCompId);
                if (Ds != null)
                {
                    for (int i = 0; i < Ds.Tables[0].Rows.Count; i++)
                    {
                        DataRow dr = Ds.Tables[0].Rows[i];
                        lPAProducts.Add(new ProvAsstProducts { iPId = Convert.ToInt32(dr["iPId"]),
                            iMasterId = Convert.ToInt32(dr["iMasterId"]),
                            iPAId = Convert.ToInt32(dr["iPAId"]),
                            sName = Convert.ToString(dr["sName"]) });
                    }
                    return lPAProducts;
                }
                else
                {
                    FConvert.LogFile("Focus8GSTWBL.log", DateTime.Now.ToString() + " PreferenceVM  GetProvAsstProducts : GetData - " + strError);
                    strErr = strError;
                    return null;
                }
            }
            catch (Exception ex)
            {
                strErr = ex.Message;
                FConvert.LogFile("Focus8GSTWBL.log", DateTime.Now.ToString() + " PreferenceVM  GetProvAsstProducts : " + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Thin wrapper over VoucherWiz.GetDocFields. An exception is logged, copied to strError,
        /// and returns null.
        /// </summary>
        public VWVoucherFields[] GetVoucherFields(int iVoucherType, int Compid, int LanguageId,int LoginId, ref string strError)
        {
            try
            {
                VoucherWiz objBl = new VoucherWiz();
                VWVoucherFields[] vwVoucherFields = objBl.GetDocFields(iVoucherType, Compid,LoginId, LanguageId);
                return vwVoucherFields;
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTWBL", DateTime.Now.ToString() + " PreferenceVM  GetVoucherFields : " + ex.Message);
                strError = ex.Message;
                return null;
            }
        }


        /// <summary>
        /// Queues extra master fields according to the flags, creates them in one
        /// MasterFieldCreation call, and then adds foreign keys for the shipping and tag columns.
        /// iShippingAddress 1 targets the Account master; 2 or more is used as the type id of a
        /// separate shipping master. Returns true unless an exception is thrown; sub-step failures
        /// are only logged.
        /// </summary>
        public bool CreateMasterExtraFields(int iShippingAddress, int iMETag, int iEComTag, int iExpImpPointPIN, bool bShipMasterValidateGSTIN, int CompId, int LoginId, string sShippingAddressName, bool bSubLedger, ref string strError)
        {
            try
            {
                // Easyerr collects errors from the master-type lookups and the final creation.
                // strError is written by the MasterCustomization calls, the NA master lookup and
                // the foreign-key statements.
                string Easyerr = string.Empty;
                List<ClsMasterFieldsCreation> lCMFC = new List<ClsMasterFieldsCreation>();
                MasterCustomization ObjBLMaster = new MasterCustomization();
                // Comma-separated default lists alternate a code and its label, as in
                // 0,Normal,1,Compound Trader. The Account and Product entries are queued on every
                // call.
                lCMFC.Add(new ClsMasterFieldsCreation
                {
                    iMasterTypeId = 1,
                    sMasterName = "Account",
                    sTabCaption = "GST",
                    MasterFields = new List<ClsMasterFields>()
                 {
                      new ClsMasterFields{iDataTypeId = 9, sFieldCaption = "Type of Tax payers", sFieldName = "TypeofTaxpayers", MaxSize=50, ReadOnly = false,sDefaultValue="0,Normal,1,Compound Trader,2,Casual,3,Non-Res,4,ISD,5,ECom Oper,6,Aggregator,7,Job-Work,8,SEZ Unit,9,UIN Holder,10,Exporter/Importer,11,Compound MFG,12,Compound Restaurant,13,Unregistered,14,SEZ Developer,15, MNC, 16, Government(PSU), 17, deemed Exports", iDisplayControlId=2},
                 }
                });
                lCMFC.Add(new ClsMasterFieldsCreation
                {
                    iMasterTypeId = 2,
                    sMasterName = "Product",
                    sTabCaption = "GST",
                    MasterFields = new List<ClsMasterFields>()
                 {
                      new ClsMasterFields{iDataTypeId = 9, sFieldCaption = "ECom Product", sFieldName = "EComProduct", MaxSize=50, ReadOnly = false,sDefaultValue="0,NA,1,Sec 9(5) notified", iDisplayControlId=2},
                 }
                });
                if (iShippingAddress == 1)
                {
                    // The Country master type is resolved by name; its id becomes the linked
                    // master type of the Shipping Country field.
                    int iShpMasterTypeId = objBLGen.GetMasterTypeId(CompId, "Country", "Core", ref Easyerr);
                    lCMFC.Add(new ClsMasterFieldsCreation
                    {
                        iMasterTypeId = 1,
                        sMasterName = "Account",
                        sTabCaption = "GST",
                        MasterFields = new List<ClsMasterFields>()
                    {
                         new ClsMasterFields{iDataTypeId = 12, sFieldCaption = "Shipping Country", sFieldName = "iGSTShippingCountry", MaxSize=4, ReadOnly = false, iMasterTypeId = iShpMasterTypeId,iDisplayControlId=4},
                    }
                    });
                    // The State master type is resolved the same way for the Shipping State field.
                    int iShpStatMasterTypeId2 = objBLGen.GetMasterTypeId(CompId, "State", "Core", ref Easyerr);
                    lCMFC.Add(new ClsMasterFieldsCreation
                    {
                        iMasterTypeId = 1,
                        sMasterName = "Account",
                        sTabCaption = "GST",
                        MasterFields = new List<ClsMasterFields>()
                    {
                         new ClsMasterFields{iDataTypeId = 12, sFieldCaption = "Shipping State", sFieldName = "iGSTShippingState", MaxSize=4, ReadOnly = false, iMasterTypeId = iShpStatMasterTypeId2,iDisplayControlId=4},
                    }
                    });
                }
                else if (iShippingAddress >= 2)
                {
                    Focus.TranSettings.BL.VoucherWiz objBlVwiz = new Focus.TranSettings.BL.VoucherWiz();
                    // For 2 or more, iShippingAddress is the master type that receives Country and
                    // PIN fields, plus GSTIN when bShipMasterValidateGSTIN is set.
                    int iShpMasterTypeId = objBLGen.GetMasterTypeId(CompId, "Country", "Core", ref strError);

                    ObjBLMaster.GSTFieldCreationShippingAddress(iShippingAddress, ref strError, CompId);
                    if (!string.IsNullOrEmpty(strError))
                    {
                        FConvert.LogFile("Focus8GSTWBL", DateTime.Now.ToString() + " PreferenceVM  CreateMasterExtraFields : GSTFieldCreationShippingAddress - Success");
                    }
                    if (bShipMasterValidateGSTIN)
                    {
                        lCMFC.Add(new ClsMasterFieldsCreation
                        {
                            iMasterTypeId = iShippingAddress,
                            sMasterName = "",
                            sTabCaption = "GST",
                            MasterFields = new List<ClsMasterFields>()
                            {
                                  new ClsMasterFields{iDataTypeId = 12, sFieldCaption = "Country", sFieldName = "iGSTCountry", MaxSize=4, ReadOnly = false, iMasterTypeId = iShpMasterTypeId,iDisplayControlId=4},
                                  new ClsMasterFields{iDataTypeId = 0, sFieldCaption = "PIN", sFieldName = "PIN", MaxSize=6, ReadOnly = false},
                                  new ClsMasterFields{iDataTypeId = 0, sFieldCaption = "GSTIN", sFieldName = "GSTIN", MaxSize=16, ReadOnly = false}
                            }
                        });
                        int iQMResult = 0;
                        string sQMErrMsg = string.Empty;
                        try
                        {
                            // With GSTIN validation a master named NA must exist in vmCore_ plus
                            // sShippingAddressName. When GetMasterId returns 0, one is saved with
                            // code NA as a non-group entry. Save errors are only logged, so the
                            // method continues either way.
                            iQMResult = objBLGen.GetMasterId(CompId, "vmCore_" + sShippingAddressName, "NA", ref strError);
                            if (iQMResult == 0)
                            {
                                // SaveMaster receives a MasterAPI with user 1 and language 0. Its
                                // error text and a zero id result are logged separately.
                                MasterGeneration ObjMaster = new MasterGeneration(CompId);
                                MasterAPI MasChr = new MasterAPI();
                                MasChr.MasterTypeId = iShippingAddress;
                                MasChr.LanguageId = 0;
                                MasChr.UserId = 1;
                                MasChr.Name = "NA";
                                MasChr.Code = "NA";
                                MasChr.IsGroup = false;

                                iQMResult = ObjMaster.SaveMaster(MasChr, ref sQMErrMsg, CompId, LoginId);
                                if (!string.IsNullOrEmpty(sQMErrMsg))
                                {
                                    FConvert.LogFile("Focus8GSTBLW.log", DateTime.Now.ToString() + " [BLPreferences] Shipping Tag(NA) : SaveMaster - " + sQMErrMsg);
                                }
                                if (iQMResult == 0)
                                {
                                    FConvert.LogFile("Focus8GSTBLW.log", DateTime.Now.ToString() + " [BLPreferences] Shipping Tag(NA) creation failed.");
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] Shipping Tag(NA) Creation : " + ex.Message);
                        }
                    }
                    else
                    {
                        lCMFC.Add(new ClsMasterFieldsCreation
                        {
                            iMasterTypeId = iShippingAddress,
                            sMasterName = "",
                            sTabCaption = "GST",
                            MasterFields = new List<ClsMasterFields>()
                            {
                                  new ClsMasterFields{iDataTypeId = 12, sFieldCaption = "Country", sFieldName = "iGSTCountry", MaxSize=4, ReadOnly = false, iMasterTypeId = iShpMasterTypeId, iDisplayControlId = 4},
                                  new ClsMasterFields{iDataTypeId = 0, sFieldCaption = "PIN", sFieldName = "PIN", MaxSize=6, ReadOnly = false}
                            }
                        });
                    }
                }
                // iMETag names the master type that receives the company detail fields. OLD State
                // becomes a link field only when the State master type was found, and a plain
                // field otherwise; for example, iStatMasterTypeId2 of 0 gives data type 0 and
                // display control 0.
                if (iMETag > 0)
                {
                    ObjBLMaster.GSTFaTagFieldsCreation(iMETag, ref strError, CompId);
                    if (!string.IsNullOrEmpty(strError))
                    {
                        FConvert.LogFile("Focus8GSTWBL.log", DateTime.Now.ToString() + " PreferenceVM  CreateMasterExtraFields : GSTFaTagFieldsCreation - Success");
                    }
                    int iStatMasterTypeId2 = objBLGen.GetMasterTypeId(CompId, "State", "Core", ref Easyerr);
                    int iCityMasterTypeId = objBLGen.GetMasterTypeId(CompId, "City", "Core", ref Easyerr);
                    lCMFC.Add(new ClsMasterFieldsCreation
                    {
                        iMasterTypeId = iMETag,
                        sTabCaption = "GST",
                        MasterFields = new List<ClsMasterFields>()
                        {
                             new ClsMasterFields{iDataTypeId =0, sFieldCaption="Legal Name", sFieldName="LegalName", MaxSize=100, ReadOnly=false},
                             new ClsMasterFields{iDataTypeId =6, sFieldCaption="ATO (Last FY)", sFieldName="ATOLastFY", MaxSize=2, ReadOnly=false},
                             new ClsMasterFields{iDataTypeId =6, sFieldCaption="ATO (Apr-June2017)", sFieldName="ATOAprJune2017", MaxSize=2, ReadOnly=false},
                             new ClsMasterFields{iDataTypeId =0, sFieldCaption="Voucher prefix", sFieldName="Voucherprefix", MaxSize=60, ReadOnly=false},
                             new ClsMasterFields{iDataTypeId =0, sFieldCaption="GSTN User", sFieldName="GSTNUser", MaxSize=20, ReadOnly=false},
                             new ClsMasterFields{iDataTypeId =0, sFieldCaption="Contact Person", sFieldName="ContactPerson", MaxSize=100, ReadOnly=false},
                             new ClsMasterFields{iDataTypeId =0, sFieldCaption="Address", sFieldName="Address", MaxSize=200, ReadOnly=false},
                             new ClsMasterFields{iDataTypeId =0, sFieldCaption="Address1", sFieldName="Address1", MaxSize=200, ReadOnly=false},
                             new ClsMasterFields{iDataTypeId =0, sFieldCaption="Mobile", sFieldName="Mobile", MaxSize=20, ReadOnly=false},
                             new ClsMasterFields{iDataTypeId =0, sFieldCaption="Phone", sFieldName="Phone", MaxSize=20, ReadOnly=false},
                             new ClsMasterFields{iDataTypeId =12, sFieldCaption="City", sFieldName="iCity", MaxSize=4, ReadOnly=false, iMasterTypeId = iCityMasterTypeId,iDisplayControlId=4},
                             new ClsMasterFields{iDataTypeId =0, sFieldCaption="PIN", sFieldName="PIN", MaxSize=6, ReadOnly=false},
                             new ClsMasterFields{iDataTypeId =0, sFieldCaption="District", sFieldName="District", MaxSize=60, ReadOnly=false},
                             new ClsMasterFields{iDataTypeId =0, sFieldCaption="Email", sFieldName="Email", MaxSize=100, ReadOnly=false},
                             new ClsMasterFields{iDataTypeId =0, sFieldCaption="OLD GSTIN", sFieldName="OLDGSTIN", MaxSize=16, ReadOnly=false},
                             new ClsMasterFields{iDataTypeId =(iStatMasterTypeId2>0)?12:0, sFieldCaption="OLD State", sFieldName="OLDState", MaxSize=4, ReadOnly=false, iMasterTypeId = iStatMasterTypeId2, iDisplayControlId=(iStatMasterTypeId2>0)?4:0},
                             new ClsMasterFields{iDataTypeId =0, sFieldCaption="Branch IFSC", sFieldName="BranchIFSC", MaxSize=30, ReadOnly=false},
                             new ClsMasterFields{iDataTypeId =0, sFieldCaption="UPI ID", sFieldName="UPIID", MaxSize=100, ReadOnly=false},
                        }
                    });
                }
                // iEComTag 1 adds eTIN to the Account master. 2 or more hands creation to
                // GSTFieldCreationECom and queues no field here.
                if (iEComTag == 1)
                {
                    lCMFC.Add(new ClsMasterFieldsCreation
                    {
                        iMasterTypeId = 1,
                        sMasterName = "Account",
                        sTabCaption = "GST",
                        MasterFields = new List<ClsMasterFields>()
                        {
                             new ClsMasterFields{iDataTypeId = 0, sFieldCaption = "eTIN", sFieldName = "eTIN", MaxSize=60, ReadOnly = false},
                        }
                    });
                }
                else if (iEComTag >= 2)
                {
                    ObjBLMaster.GSTFieldCreationECom(iEComTag, ref strError, CompId);
                    if (!string.IsNullOrEmpty(strError))
                    {
                        FConvert.LogFile("Focus8GSTWBL.log", DateTime.Now.ToString() + " PreferenceVM  CreateMasterExtraFields : GSTFieldCreationECom - Success");
                    }
                }
                // City and State fall back to plain fields when their master types are not found,
                // as OLD State does above.
                if (iExpImpPointPIN > 0)
                {
                    int iStatMasterTypeId = objBLGen.GetMasterTypeId(CompId, "State", "Core", ref Easyerr);
                    int iCityMasterTypeId = objBLGen.GetMasterTypeId(CompId, "City", "Core", ref Easyerr);
                    lCMFC.Add(new ClsMasterFieldsCreation
                    {
                        iMasterTypeId = iExpImpPointPIN,
                        sTabCaption = "General",
                        MasterFields = new List<ClsMasterFields>()
                    {
                        new ClsMasterFields{iDataTypeId = 0, sFieldCaption = "Address1", sFieldName = "Address1", MaxSize=200, ReadOnly = false},
                        new ClsMasterFields{iDataTypeId = 0, sFieldCaption = "Address2", sFieldName = "Address2", MaxSize=200, ReadOnly = false},
                        new ClsMasterFields{iDataTypeId = (iCityMasterTypeId>0) ? 12:0, sFieldCaption = "City", sFieldName = "City", MaxSize=4, ReadOnly = false, iMasterTypeId = iCityMasterTypeId,iDisplayControlId=(iCityMasterTypeId>0)?4:0},
                        new ClsMasterFields{iDataTypeId = (iStatMasterTypeId>0) ? 12:0, sFieldCaption = "State", sFieldName = "State", MaxSize = 4 , ReadOnly = false, iMasterTypeId = iStatMasterTypeId,iDisplayControlId=(iStatMasterTypeId>0)?4:0},
                        new ClsMasterFields{iDataTypeId = 0, sFieldCaption = "PIN", sFieldName = "PIN", MaxSize=6, ReadOnly = false},
                    }
                    });
                }
                // The sub-ledger entry uses fixed master type ids for itself and its linked fields
                // instead of lookups.
                if (bSubLedger)
                {
                    lCMFC.Add(new ClsMasterFieldsCreation
                    {
                        iMasterTypeId = 50,
                        sMasterName = "SubLedger",
                        sTabCaption = "",
                        MasterFields = new List<ClsMasterFields>()
                         {
                              new ClsMasterFields{iDataTypeId = 0, sFieldCaption = "GSTIN", sFieldName = "GSTIN", MaxSize=16, ReadOnly = false},
                              new ClsMasterFields{iDataTypeId = 12, sFieldCaption = "State Name", sFieldName = "GSTStateName", MaxSize=4, ReadOnly = false, iMasterTypeId = 9,iDisplayControlId=4},
                              new ClsMasterFields{iDataTypeId = 9, sFieldCaption = "Business Types", sFieldName = "BusinessTypes", MaxSize=50, ReadOnly = false,sDefaultValue="0,B2B,1,B2C,2,EXP,3,IMP", iDisplayControlId=2},
                              new ClsMasterFields{iDataTypeId = 9, sFieldCaption = "Type of Tax payers", sFieldName = "TypeofTaxpayers", MaxSize=50, ReadOnly = false,sDefaultValue="0,Normal,1,Compound Trader,2,Casual,3,Non-Res,4,ISD,5,ECom Oper,6,Aggregator,7,Job-Work,8,SEZ Unit,9,UIN Holder,10,Exporter/Importer,11,Compound MFG,12,Compound Restaurant,13,Unregistered,14,SEZ Developer,15, MNC, 16, Government(PSU), 17, deemed Exports", iDisplayControlId=2},
                              new ClsMasterFields{iDataTypeId = 12, sFieldCaption = "Country", sFieldName = "iGSTCountry", MaxSize=4, ReadOnly = false, iMasterTypeId = 8,iDisplayControlId=4},
                             }
                    });
                }

                // All queued entries go to BLPreferences.MasterFieldCreation in one call. On
                // failure strError is logged only when it is non-empty, and it is then replaced
                // with Easyerr; the method continues and still returns true.
                if (lCMFC.Count > 0)
                {
                    if (!objBLPreferences.MasterFieldCreation(CompId, lCMFC, ref Easyerr))
                    {
                        if (strError != string.Empty)
                        {
                            FConvert.LogFile("Focus8GSTWBL.log", DateTime.Now.ToString() + " PreferenceVM CreateMasterExtraFields : MasterFieldCreation - " + strError);
                            strError = Easyerr;
                        }
                    }
                }
                if (iShippingAddress == 1)
                {
                    // Adds a foreign key from iGSTShippingCountry to vmCore_Country only when
                    // sys.sysconstraints has no constraint of that name on vmCore_Account, so
                    // repeated runs leave a single constraint. Names carry the year id; for
                    // example, year 3 gives fk_3_iGSTShippingCountry.
                    objBLReg.GetExecute("IF NOT EXISTS (SELECT * FROM sys.sysconstraints WHERE OBJECT_NAME(id)='vmCore_Account' "
                                + "and OBJECT_NAME(constid)!='PK_vmCore_Account' and Object_Name(constid) = 'fk_"
                                + GetiYearID.iYearID + "_iGSTShippingCountry' and OBJECT_NAME(constid) = 'fk_"
                                + GetiYearID.iYearID + "_iGSTShippingCountry') ALTER TABLE vmCore_Account WITH CHECK ADD "
                                + "CONSTRAINT fk_" + GetiYearID.iYearID + "_iGSTShippingCountry FOREIGN KEY(iGSTShippingCountry) REFERENCES vmCore_Country(iMasterId)",
                                ref strError, CompId);
                    // Same guarded pattern for the shipping state column against vmCore_State.
                    objBLReg.GetExecute("IF NOT EXISTS (SELECT * FROM sys.sysconstraints WHERE OBJECT_NAME(id)='vmCore_Account' "
                                + "and OBJECT_NAME(constid)!='PK_vmCore_Account' and Object_Name(constid) = 'fk_"
                                + GetiYearID.iYearID + "_iGSTShippingState' and OBJECT_NAME(constid) = 'fk_"
                                + GetiYearID.iYearID + "_iGSTShippingState') ALTER TABLE vmCore_Account WITH CHECK ADD "
                                + "CONSTRAINT fk_" + GetiYearID.iYearID + "_iGSTShippingState FOREIGN KEY(iGSTShippingState) REFERENCES vmCore_State(iMasterId)",
                                ref strError, CompId);
                }
                else if (iShippingAddress >= 2)
                {
                    // For a separate shipping master, the table name is built from
                    // sShippingAddressName, and the key links its iGSTCountry column to
                    // vmCore_Country.
                    objBLReg.GetExecute("IF NOT EXISTS (SELECT * FROM sys.sysconstraints WHERE OBJECT_NAME(id)='vmCore_" + sShippingAddressName + "' "
                                + "and OBJECT_NAME(constid)!='PK_vmCore_" + sShippingAddressName + "' and Object_Name(constid) = 'fk_"
                                + GetiYearID.iYearID + "_iGSTCountry' and OBJECT_NAME(constid) = 'fk_"
                                + GetiYearID.iYearID + "_iGSTCountry') ALTER TABLE vmCore_" + sShippingAddressName + " WITH CHECK ADD "
                                + "CONSTRAINT fk_" + GetiYearID.iYearID + "_iGSTCountry FOREIGN KEY(iGSTCountry) REFERENCES vmCore_Country(iMasterId)",
                                ref strError, CompId);
                }
                // This key is added only when iMETag is exactly 1, although the tag fields above
                // are queued for any positive iMETag.
                if (iMETag == 1)
                {
                    objBLReg.GetExecute("IF NOT EXISTS (SELECT * FROM sys.sysconstraints WHERE OBJECT_NAME(id)='vmCore_Account' "
                                + "and OBJECT_NAME(constid)!='PK_vmCore_Account' and Object_Name(constid) = 'fk_"
                                + GetiYearID.iYearID + "_iGSTNoExemptReasons' and OBJECT_NAME(constid) = 'fk_"
                                + GetiYearID.iYearID + "_iGSTNoExemptReasons') ALTER TABLE vmCore_Account WITH CHECK ADD "
                                + "CONSTRAINT fk_" + GetiYearID.iYearID + "_iGSTNoExemptReasons FOREIGN KEY(iGSTNoExemptReasons) REFERENCES vmCore_GSTNoExemptReasons(iMasterId)",
                                ref strError, CompId);
                }
                // Reaching this point returns true whatever the sub-steps reported; only an
                // exception returns false.
                return true;
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTWBL.log", DateTime.Now.ToString() + " PreferenceVM  GetGSTFields : " + ex.Message);
                strError = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Sets iTag to iMasterId and clears the GSTIN, state, taxpayer type and turnover columns
        /// of the preference row whose sCompanyCode matches. A Count(*) query always returns one
        /// row, so the update runs whenever the query succeeds. Returns the GetExecute result, or 0
        /// after an exception, including the null DataSet of a failed query.
        /// </summary>
        public int UpdatePreference(int iCompId, int iMasterId, string sCompanyCode, ref string strError)
        {
            int iCnt = 0;
            try
            {
                DataSet Ds = objBLReg.GetData("select Count(*) iCount from cGST_Preferences", ref strError, iCompId);
                DataTable Dt = Ds.Tables[0];
                if (Dt.Rows.Count > 0)
                {
                    // sCompanyCode is quoted after EscapeSql. iMasterId is an int and is formatted
                    // as is.
                    string strSql = string.Format("update cGST_Preferences set iTag={0},sGSTIN='',iGSTRegistrationDate=0,iStateName=-1,sStateCode='',iTypeofTaxpayers=-1,fAggregateTurnOverAprJun=0,fAggregateTurnOverLFY=0 where sCompanyCode='{1}'", iMasterId, EscapeSql(sCompanyCode));
                    iCnt = objBLReg.GetExecute(strSql, ref strError, iCompId);
                }
            }
            catch (Exception ex)
            {
                strError = ex.Message;
                FConvert.LogFile("Focus8GSTWBL", DateTime.Now.ToString() + " PreferenceVM  GetVoucherFields : " + ex.Message);
            }
            return iCnt;
        }

        /// <summary>
        /// Creates queued extra fields. For each entry it finds the GST tab of the master type (0
        /// when there is none), drops fields that already exist, and saves the rest with
        /// consecutive field orders. Returns true when at least one field was saved, and false
        /// otherwise or on an exception.
        /// </summary>
        private bool MasterFieldCreation(List<ClsMasterFieldsCreation> lstMasterFieldsCreation, int CompId, ref string strError)
        {
            try
            {
                bool retVal = false;
                int iCount = 0;
                MasterCustomization ObjBLMaster = new MasterCustomization();

                for (int i = 0; i < lstMasterFieldsCreation.Count; i++)
                {
                    int iTabId = 0;
                    int iFieldOrder = 0;
                    // The tab is looked up by caption GST for every entry, including entries whose
                    // sTabCaption is different. A missing row or a failed query leaves iTabId at
                    // 0.
                    DataSet Ds = objBLReg.GetData("select iTabId from cCore_MasterTabs where sCaption = 'GST' and iMasterId = " + lstMasterFieldsCreation[i].iMasterTypeId, ref strError, CompId);
                    if (Ds != null)
                    {
                        if (Ds.Tables[0].Rows.Count > 0)
                        {
                            iTabId = Convert.ToInt32(Ds.Tables[0].Rows[0]["iTabId"].ToString());
                        }
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(strError))
                        {
                            FConvert.LogFile("Focus8GSTWBL.log", DateTime.Now.ToString() + " PreferenceVM  MasterFieldCreation : GetData - " + strError);
                        }
                    }
                    // An entry with no fields is skipped entirely, so no order lookup or save
                    // happens for it.
                    if (lstMasterFieldsCreation[i].MasterFields.Count > 0)
                    {
                        List<ClsMasterFields> CheckFields = lstMasterFieldsCreation[i].MasterFields;
                        // Joining with quote-comma-quote gives the inner text of a quoted list,
                        // such as LegalName','Mobile. A single field yields just its name with no
                        // comma, and the else branch then sets that same name.
                        string sFields = string.Join("','", CheckFields.Select(x => x.sFieldName));
                        if (sFields.Contains(",") && lstMasterFieldsCreation[i].MasterFields.Count > 1)
                        { }
                        else
                            sFields = lstMasterFieldsCreation[i].MasterFields[0].sFieldName;

                        List<ClsMasterFields> lstCM = objBLGen.CheckMatserFields(sFields, iTabId, ref strError);
                        if (lstCM.Count > 0)
                        {
                            // Fields that already exist on the tab are dropped, so only the
                            // missing ones are created.
                            lstMasterFieldsCreation[i].MasterFields = CheckFields.Except(lstCM).ToList();
                        }
                        else
                        {
                            if (!string.IsNullOrEmpty(strError))
                            {
                                FConvert.LogFile("Focus8GSTWBL.log", DateTime.Now.ToString() + " PreferenceVM  MasterFieldCreation : CheckMatserFields - " + strError);
                            }
                        }
                        // Fields are saved in list order. Each save uses the current iFieldOrder,
                        // so the first field takes the order returned by GetNewMatserFieldOrder.
                        for (int j = 0; j < lstMasterFieldsCreation[i].MasterFields.Count; j++)
                        {
                            if (j == 0)
                            {
                                // The starting order is fetched once per entry, before its first
                                // field, and then advanced locally.
                                iFieldOrder = objBLGen.GetNewMatserFieldOrder(iTabId, ref strError);
                                if (!string.IsNullOrEmpty(strError))
                                {
                                    FConvert.LogFile("Focus8GSTWBL.log", DateTime.Now.ToString() + " PreferenceVM  MasterFieldCreation : GetNewMatserFieldOrder - " + strError);
                                }
                            }
                            AddField ObjAF = new AddField();
                            // Fields of data type 12 also get link settings: the linked master
                            // type from iMasterTypeId, iMasterId as the value field and sName as
                            // the display field.
                            if (lstMasterFieldsCreation[i].MasterFields[j].iDataTypeId == 12)
                            {
                                ObjAF.FieldsDetails = new Focus.Masters.DataStructs.Fields
                                {
                                    DataTypeId = lstMasterFieldsCreation[i].MasterFields[j].iDataTypeId,
                                    FieldCaption = lstMasterFieldsCreation[i].MasterFields[j].sFieldCaption,
                                    FieldName = lstMasterFieldsCreation[i].MasterFields[j].sFieldName,
                                    FieldOrder = iFieldOrder,
                                    MaxSize = lstMasterFieldsCreation[i].MasterFields[j].MaxSize,
                                    ReadOnly = lstMasterFieldsCreation[i].MasterFields[j].ReadOnly,
                                    DefaultValue = lstMasterFieldsCreation[i].MasterFields[j].sDefaultValue,
                                    DisplayControlId = lstMasterFieldsCreation[i].MasterFields[j].iDisplayControlId,
                                    LinkMasterId = lstMasterFieldsCreation[i].MasterFields[j].iMasterTypeId,
                                    LinkValueField = "iMasterId",
                                    LinkDisplayField = "sName",
                                    MandatoryFields = "iMasterId,sName,sCode"
                                };
                            }
                            else
                            {
                                ObjAF.FieldsDetails = new Focus.Masters.DataStructs.Fields
                                {
                                    DataTypeId = lstMasterFieldsCreation[i].MasterFields[j].iDataTypeId,
                                    FieldCaption = lstMasterFieldsCreation[i].MasterFields[j].sFieldCaption,
                                    FieldName = lstMasterFieldsCreation[i].MasterFields[j].sFieldName,
                                    FieldOrder = iFieldOrder,
                                    MaxSize = lstMasterFieldsCreation[i].MasterFields[j].MaxSize,
                                    ReadOnly = lstMasterFieldsCreation[i].MasterFields[j].ReadOnly,
                                    DefaultValue = lstMasterFieldsCreation[i].MasterFields[j].sDefaultValue,
                                    DisplayControlId = lstMasterFieldsCreation[i].MasterFields[j].iDisplayControlId
                                };
                            }
                            ObjAF.MasterName = lstMasterFieldsCreation[i].sMasterName;
                            ObjAF.MasterTypeId = lstMasterFieldsCreation[i].iMasterTypeId;
                            ObjAF.TabCaption = lstMasterFieldsCreation[i].sTabCaption;
                            ObjAF.TabId = iTabId;
                            ObjAF.TableId = 0;
                            ObjAF.ViewId = 0;
                            ObjAF.TableName = "";
                            // Only a return of 1 counts as saved. Other results add nothing to
                            // iCount and raise no error.
                            int iAddNewFiled = ObjBLMaster.SaveExtraField(ObjAF, ref strError, CompId, true);
                            if (iAddNewFiled == 1)
                            {
                                iCount++;
                                // The order advances only after a successful save, so new fields
                                // take consecutive positions.
                                iFieldOrder++;
                            }
                        }

                    }
                }
                if (iCount > 0)
                {
                    retVal = true;
                }
                return retVal;
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTWBL.log", DateTime.Now.ToString() + " PreferenceVM  GetGSTFields : " + ex.Message);
                strError = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Converts Name/Tag pairs into user-field mappings of the shape FocusFields produces. Tag
        /// becomes the parameter and the column, Name the focus field name, and both accounts are
        /// -1. For example, {Name City, Tag City} gives parameter City, column City and focus City.
        /// A null list returns an empty one.
        /// </summary>
        public List<GSTFieldsMapping> EwayBillSave(int iCompId, List<IDNameTag> totallist, int voucherselectedid)
        {

            List<GSTFieldsMapping> lstGFM = new List<GSTFieldsMapping>();
            if (totallist != null)
            {
                List<ClsVoucherFields> lstVfieldsDB = objBLPreferences.GetVoucherFieldsByVoucherTypeFrmDb(iCompId, voucherselectedid, ref strError);

                if (totallist.Count > 0)
                {
                    for (int i = 0; i < totallist.Count; i++)
                    {
                        GSTFieldsMapping GFM = new GSTFieldsMapping();
                        // An empty Tag still adds an all-default mapping, keeping positions
                        // aligned with the input list.
                        if (!string.IsNullOrEmpty(totallist[i].Tag))
                        {
                            GFM.sParameterName = Convert.ToString(totallist[i].Tag);
                            GFM.sTableName = "";
                            if (!string.IsNullOrEmpty(totallist[i].Name))
                            {
                                GFM.sFocusFieldName = Convert.ToString(totallist[i].Name);
                            }
                            GFM.sColumn = Convert.ToString(totallist[i].Tag);
                            GFM.iCrAccount = -1;
                            GFM.iDrAccount = -1;
                        }
                        lstGFM.Add(GFM);
                    }
                }
            }
            return lstGFM;
        }

        /// <summary>
        /// E-way bill variant of SaveVoucherData, with the same section selection and builders. It
        /// returns nothing, treats null voucher-type lists as neither sale nor purchase, has no
        /// refund or advance branch, and saves with the e-way bill flag on and GSTIN validation
        /// off. A failed mandatory step is only logged; a null list from a builder is then skipped
        /// by the null check before saving.
        /// </summary>
        public void EwayBillSavedData(int iCompanyId, List<IDNameTag> lstVMappingEWayBill, string txtbtype, int iVoucherType, int iNatureOfDoc, bool bBTypeselection, bool chkExFldDiffTab)
        {
            int iOpType = -1;
            List<IdNamePair> _liSaleVType = objBLGen.GetVTypesByBaseVType("3328,6144,5632,1792,7424,2048", ref strError);
            List<IdNamePair> _liPurVType = objBLGen.GetVTypesByBaseVType("2560,1280,768,6400,2304,7936,8192", ref strError);
            // Each list is checked for null before use. A failed lookup therefore leaves iOpType
            // at -1 instead of stopping the method.
            if (_liSaleVType != null && _liSaleVType.Where(x => x.ID == iVoucherType).Count() > 0)
                iOpType = 0;
            else if (_liPurVType != null && _liPurVType.Where(x => x.ID == iVoucherType).Count() > 0)
                iOpType = 1;
            List<string> lstSectionnames = new List<string>();
            List<GSTFieldsMapping> lstSGFM = new List<GSTFieldsMapping>();
            List<GSTFieldsMapping> lstGFM = EwayBillSave(iCompanyId, lstVMappingEWayBill, iVoucherType);
            string sbtype = txtbtype;
            // Unlike SaveVoucherData, the switch below also runs after a note branch. Note names
            // match no case, so they keep only the sections set here.
            if (sbtype == "DN-Purchase" || sbtype == "CN-Sales")
            {
                iOpType = 2;
                lstSectionnames.Add(sbtype);
                lstSectionnames.Add("CDNURSal");
            }
           
            else if (sbtype == "CN-Purchase" || sbtype == "DN-Sales")
            {
                iOpType = 3;
                lstSectionnames.Add(sbtype);
                lstSectionnames.Add("CDNURPur");
            }
            switch (txtbtype)
            {
                case "B2B":
                    lstSectionnames.Add("B2B");
                    if (iOpType == 1)
                        lstSectionnames.Add("B2BUR");
                    break;
                case "B2C":
                    lstSectionnames.Add("B2C");
                    lstSectionnames.Add("B2CS");
                    lstSectionnames.Add("B2CL");
                    break;
                case "EXP":
                    lstSectionnames.Add("EXP");
                    break;
                case "IMP":
                    lstSectionnames.Add("IMP");
                    lstSectionnames.Add("Importofgoods");
                    lstSectionnames.Add("Impofservicesbills");
                    break;
                // Advanced Tax forces the outward builder here as well.
                case "Advanced Tax":
                    iOpType = 2;
                    lstSectionnames.Add("Advance Tax");
                    lstSectionnames.Add("Tax Paid");
                    break;    
                case "Reverse Charge (UR Dealer)":
                    lstSectionnames.Add("Reverse Charge (UR Dealer)");
                    break;

                default:
                    break;
            }

            int iRes = 0;
            foreach (string item in lstSectionnames)
            {
                #region Outward

                // The same four-way dispatch as SaveVoucherData. With iOpType -1 no builder runs
                // and lstSGFM keeps its previous value.
                if (iOpType == 0)
                {
                    lstSGFM = GetGSTOutwardFields(iCompanyId, iVoucherType, item, lstGFM);
                }

                #endregion Outward

                #region Inward

                else if (iOpType == 1)
                {
                    lstSGFM = GetGSTInwardFields(iCompanyId, iVoucherType, item, lstGFM);
                }

                #endregion Inward

                #region CDNR Sales

                else if (iOpType == 2)
                {
                    lstSGFM = GetGSTOutwardFields(iCompanyId, iVoucherType, item, lstGFM);
                }

                #endregion CDNR Sales

                #region CDNR Purchase

                else if (iOpType == 3)
                {
                    lstSGFM = GetGSTInwardFields(iCompanyId, iVoucherType, item, lstGFM);
                }

                #endregion CDNR Purchase

                #region Mandatory fields
                // On failure the list stays as the builder returned it, possibly null, and the
                // null check below then skips the save.
                List<GSTFieldsMapping> lstMandatoryFields = GSTMandatoryFields(lstSGFM);
                if (lstMandatoryFields == null)
                {
                    FConvert.LogFile("Focus8GSTWBL.log", DateTime.Now.ToString() + " Vouchersave : saveVoucherGrid - " + strError);
                }
                else
                    lstSGFM = lstSGFM.Concat(lstMandatoryFields).ToList();
                #endregion

                if (lstSGFM != null && lstSGFM.Count > 0)
                {
                    // The flags are positional: bBTypeselection, then chkExFldDiffTab, true for
                    // e-way bill and false for GSTIN validation, in the same order as
                    // SaveVoucherData's call.
                    int iRes2 = objBLPreferences.SaveGSTFieldsMappingData(iCompanyId, iVoucherType, item, iNatureOfDoc, bBTypeselection, chkExFldDiffTab, true, false, lstSGFM, ref strError);
                    if (iRes2 == 1)
                    {
                        iRes++;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the iSId of each section row for the voucher type from the current year's
        /// sections table. A failed query returns an empty list with strErr set, and an exception
        /// does the same with its message.
        /// </summary>
        public List<int> GetiSIdByVtSN(int iCompId, int iVoucherType, string sSectionName, ref string strErr)
        {
            try
            {
                List<int> lstiVoucherType = new List<int>();
                int iVT = 0;
                sSectionName = string.Empty;
                string sWhereCondition = "select iSId from cGST_Sections_" + GetiYearID.iYearID + " where iVoucherType=" + iVoucherType + " ";
                if (!string.IsNullOrEmpty(sSectionName))
                {
                    sWhereCondition = sWhereCondition + " and sSectionName = '" + EscapeSql(sSectionName) + "'";
                }
                DataSet dsVT = objBLReg.GetData(sWhereCondition, ref strError, iCompId);
                if (dsVT != null)
                {
                    if (dsVT.Tables[0].Rows.Count > 0)
                    {
                        for (int iSNId = 0; iSNId < dsVT.Tables[0].Rows.Count; iSNId++)
                        {
                            // Each row's first column is the selected iSId.
                            iVT = Convert.ToInt32(dsVT.Tables[0].Rows[iSNId][0]);
                            lstiVoucherType.Add(iVT);
                        }
                    }
                }
                else
                {
                    strErr = strError;
                    return new List<int>();
                }
                return lstiVoucherType;
            }
            catch (Exception ex)
            {
                strErr = ex.Message;
                return new List<int>();
            }
        }

        /// <summary>
        /// Upserts each mapping of lstFM into the section details of iSId through the year-suffixed
        /// stored procedure. A mapping whose read returns null is skipped. The first execute
        /// returning 0 or less stops with -1, and an exception also returns -1; otherwise the
        /// result is 1, including for an empty list.
        /// </summary>
        public int SaveEWaybillFields(int iCompanyId, int iSId, List<GSTFieldsMapping> lstFM, ref string strError)
        {
            BLPreferences objBLPR = new BLPreferences();
            try
            {
                // The year id from FConvert suffixes the details table and the stored procedure
                // name.
                int YearId = FConvert.GetYearId(iCompanyId);
                int iSDId = 0;
                int iRet = 0;
                int iHBSFM = 0;
                string sReplaceQuery = string.Empty;
                DataSet ds = null;
                string sParameterName = string.Empty;
                string sFocusFieldName = string.Empty;
                string sFocusFieldCaption = string.Empty;
                string sColumn = string.Empty;
                string sTableName = string.Empty;
                string sTablePkey = string.Empty;
                string sJoinTableName = string.Empty;
                string sJoinPKey = string.Empty;                
                string sSPName = string.Empty;
                bool bCustField = false;
                for (int k = 0; k < lstFM.Count; k++)
                {
                    sParameterName = lstFM[k].sParameterName;
                    sFocusFieldName = lstFM[k].sFocusFieldName;
                    sFocusFieldCaption = lstFM[k].sFocusFieldCaption;
                    sColumn = lstFM[k].sColumn;
                    sTableName = lstFM[k].sTableName;
                    sTablePkey = lstFM[k].sTablePkey;
                    sJoinTableName = lstFM[k].sJoinTableName;
                    sJoinPKey = lstFM[k].sJoinPKey;                 
                    iHBSFM = lstFM[k].iHBSFM;
                    bCustField = lstFM[k].bCustField;

                    // The existing row is looked up by parameter name within the section, so each
                    // sParameterName is kept once per iSId.
                    sReplaceQuery = "select * from " + "cGST_Sectiondetails_" + YearId + " where iSId=" + iSId + " and sParameterName='"
                        + EscapeSql(sParameterName) + "'";
                    ds = objBLReg.GetData(sReplaceQuery, ref strError, iCompanyId);
                    if (ds != null)
                    {
                        if (ds.Tables[0].Rows.Count > 0)
                        {
                            // A found row is updated under its own id, read from the first column.
                            iSDId = Convert.ToInt32(ds.Tables[0].Rows[0][0]);
                            sSPName = "update";
                        }
                        else
                        {
                            sSPName = "insert";
                            // A new row takes its id from get_max_id for the iSDId column.
                            iSDId = objBLGen.get_max_id(iCompanyId, "iSDId", "cGST_Sectiondetails_" + GetiYearID.iYearID);
                        }

                        // Text values go through EscapeSql. bCustField is concatenated as True or
                        // False inside quotes, and sOperation carries update or insert.
                        string sSectionDetails = "EXEC pGST_Sectiondetails_" + YearId + " @sOperation='" + sSPName + "', @iSDId= " + iSDId
                                + ",@iSId= " + iSId
                                + ",@sParameterName= '" + EscapeSql(sParameterName)
                                + "',@sFocusFieldName= '" + EscapeSql(sFocusFieldName)
                                + "', @sColumn= '" + EscapeSql(sColumn)
                                + "',@sTableName='" + EscapeSql(sTableName)
                                + "', @sTablePkey='" + EscapeSql(sTablePkey)
                                + "', @sJoinTableName='" + EscapeSql(sJoinTableName)
                                + "', @sJoinPKey='" + EscapeSql(sJoinPKey)
                                + "', @iHBSFM = " + iHBSFM
                                + ", @bCustField = '" + bCustField
                                + "', @sErrorMsg = ''";

                        iRet = objBLReg.GetExecute(sSectionDetails, ref strError, iCompanyId);
                        if (iRet <= 0)
                        {
                            return -1;
                        }                        
                    }
                }
            }
            catch (Exception ex)
            {
                strError = ex.Message;
                return -1;
            }
            return 1;
        }

        /// <summary>
        /// Returns the business-type warning when the voucher type is also mapped to a section
        /// other than sBusinesstype and neither bVouchertype nor Businesstype is set; bFlag only
        /// decides whether the message ends with a period. Otherwise it returns an empty string.
        /// For example, a voucher mapped to B2B and B2C, checked as B2B with both flags false,
        /// gives the message.
        /// </summary>
        public string IsValidVoucherMappingData(int iCompId, bool bFlag, int iVouchertype, string sBusinesstype, bool bVouchertype, bool Businesstype)
        {
            try
            {
                bool bFlag1 = false;
                List<VoucherMapping> lVMapping = objBLPreferences.GetSectionsData(iCompId, ref strError);
                // A null section list makes Where throw; the catch then returns the exception
                // message instead of an empty string.
                if (lVMapping.Where(x => x.iVoucherType == Convert.ToInt32(iVouchertype) && x.sSectionName != sBusinesstype).Count() > 0)
                {
                    bFlag1 = true;
                }
                string sError = string.Empty;
                if (bFlag)
                {
                    if (bFlag1)
                    {
                        if (!bVouchertype && !Businesstype)
                        {
                            string str = "Business Type from either Voucher fields or Customer/Vendor master seletion is mandatory";
                            return str;
                        }
                    }
                }
                if (bFlag1 && !bFlag)
                {
                    if (!bVouchertype && !Businesstype)
                    {
                        string str = "Business Type from either Voucher fields or Customer/Vendor master seletion is mandatory.";
                        return str;
                    }
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTWBL.log", DateTime.Now.ToString() + " [wndVoucherFieldsMapping] IsValidVoucherMappingData : " + ex.Message);
                return ex.Message;
            }
            return string.Empty;

        }

        /// <summary>
        /// Inserts one custom-field row. FieldName fills both sFieldName and sCaption, and the data
        /// type, position and status ints are written as quoted text. Returns the affected-row
        /// count, or -1 with strError set when nothing was written or an exception occurred.
        /// </summary>
        public int SaveVoucherCustomfields(int iCompId, string FieldName, int iPosition, int iDataType, int iStatus,int iVouchertype,string sVoucherName,int iYearID, int iFieldId, ref string strError)
        {
            int iResult = 0;
            try
            {
                string objError = string.Empty;
                string str = "INSERT INTO cGST_VoucherCustomfields_" + iYearID + "(iVoucherType,sName,sFieldName,iDataTypeId,iPositionId,iStatusId,iFieldId,sCaption) values(" + iVouchertype + ",'" + EscapeSql(sVoucherName) + "','" + EscapeSql(FieldName) + "','" + iDataType + "','" + iPosition + "','" + iStatus + "'," + iFieldId + ",'"+ EscapeSql(FieldName) + "')";
                iResult = objBLReg.GetExecute(str, ref objError, iCompId);
                if (iResult <= 0)
                {
                    strError = objError;
                    return -1;
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTWBL.log", DateTime.Now.ToString() + " [PreferenceVM] SaveEWayBill : " + ex.Message);
                strError = ex.Message;
                return -1;
            }
            return iResult;
        }

        /// <summary>
        /// Returns the voucher type's custom fields except those with status 5. A failed query
        /// returns an empty list without logging; an exception logs, sets the shared strError, and
        /// also returns an empty list.
        /// </summary>
        public List<GSTVoucherFields> Get_cGST_VoucherCustomfields(int iCompId, int iVoucherType,int iYearId)
        {
            try
            {
                List<GSTVoucherFields> lstvsfields = new List<GSTVoucherFields>();
                string sQuery = string.Empty;
                sQuery = "SELECT * FROM cGST_VoucherCustomfields_" + iYearId + " WHERE iVoucherType=" + iVoucherType + " and iStatusId !=5";

                DataSet dsAC = objBLReg.GetData(sQuery, ref strError, iCompId);
                if (dsAC != null)
                {
                    for (int iCnt = 0; iCnt < dsAC.Tables[0].Rows.Count; iCnt++)
                    {
                        GSTVoucherFields ClsGST = new GSTVoucherFields();
                        DataRow dr = dsAC.Tables[0].Rows[iCnt];
                        ClsGST.iVoucherType = Convert.ToInt32(dr["iVoucherType"]);
                        ClsGST.sName = Convert.ToString(dr["sName"]);
                        ClsGST.sCaption = Convert.ToString(dr["sCaption"]);
                        ClsGST.sFieldName = Convert.ToString(dr["sFieldName"]);
                        ClsGST.iDataTypeId = Convert.ToInt32(dr["iDataTypeId"]);
                        ClsGST.iPositionId = Convert.ToInt32(dr["iPositionId"]);
                        ClsGST.iStatusId = Convert.ToInt32(dr["iStatusId"]);
                        ClsGST.iFieldId = Convert.ToInt32(dr["iFieldId"]);
                        lstvsfields.Add(ClsGST);
                    }

                }
                return lstvsfields;
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTWBL.log", DateTime.Now.ToString() + " [PreferenceVM] Get_cGST_VoucherCustomfields : " + ex.Message);
                strError = ex.Message;
                return new List<GSTVoucherFields>();
            }
        }

        /// <summary>
        /// The list always begins with an ID 0 entry with a blank name, followed by the layouts
        /// whose iReportId equals the voucher type. An exception returns an empty list with no such
        /// entry.
        /// </summary>
        public List<IdNamePair> GetEmailTemplateByVType(int iCompId, int iVoucherType,int iYearId)
        {
            try
            {
                List<IdNamePair> lstvsfields = new List<IdNamePair>();
                lstvsfields.Add(new IdNamePair { ID = 0, Name = "" });
                string sQuery = string.Empty;
                sQuery = "SELECT iLayoutId,sLayout,iReportId FROM cCore_InvoiceLayout_" + iYearId + " where iReportId=" + iVoucherType;

                DataSet dsAC = objBLReg.GetData(sQuery, ref strError, iCompId);
                if (dsAC != null)
                {
                    for (int iCnt = 0; iCnt < dsAC.Tables[0].Rows.Count; iCnt++)
                    {
                        IdNamePair idname = new IdNamePair();
                        DataRow dr = dsAC.Tables[0].Rows[iCnt];
                        idname.ID = Convert.ToInt32(dr["iLayoutId"]);
                        idname.Name = Convert.ToString(dr["sLayout"]);
                        lstvsfields.Add(idname);
                    }

                }
                return lstvsfields;
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTWBL.log", DateTime.Now.ToString() + " [PreferenceVM] GetEmailTemplateByVType : " + ex.Message);
                strError = ex.Message;
                return new List<IdNamePair>();
            }
        }

        /// <summary>
        /// Same ID 0 blank first entry, followed by every row of cCore_MasterCustomTemplate.
        /// </summary>
        public List<IdNamePair> GetSMSTemplate(int iCompId)
        {
            try
            {
                List<IdNamePair> lstvsfields = new List<IdNamePair>();
                lstvsfields.Add(new IdNamePair { ID = 0, Name = "" });
                string sQuery = string.Empty;
                sQuery = "SELECT  * FROM cCore_MasterCustomTemplate";

                DataSet dsAC = objBLReg.GetData(sQuery, ref strError, iCompId);
                if (dsAC != null)
                {
                    for (int iCnt = 0; iCnt < dsAC.Tables[0].Rows.Count; iCnt++)
                    {
                        IdNamePair idname = new IdNamePair();
                        DataRow dr = dsAC.Tables[0].Rows[iCnt];
                        idname.ID = Convert.ToInt32(dr["iTemplateId"]);
                        idname.Name = Convert.ToString(dr["sTemplateName"]);
                        lstvsfields.Add(idname);
                    }
                }
                return lstvsfields;
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTWBL.log", DateTime.Now.ToString() + " [PreferenceVM] GetSMSTemplate : " + ex.Message);
                strError = ex.Message;
                return new List<IdNamePair>();
            }
        }

        /// <summary>
        /// Returns the custom field of the voucher type with this sFieldName, or null when no row
        /// matches. A failed query gives an empty GSTVoucherFields, because the object is created
        /// up front and objError is not checked. Exceptions give null with strError set.
        /// </summary>
        public GSTVoucherFields EditFieldValues(int iCompId, int iYearid, int iVouchertype, string sFieldName, ref string strError)
        {
            try
            {
                string objError = string.Empty;
                GSTVoucherFields clsvsfields = new GSTVoucherFields();
                string str = string.Empty;
                str = "select* from cGST_VoucherCustomfields_" + iYearid + " where iVoucherType = " + iVouchertype + " and sFieldName = '" + EscapeSql(sFieldName) + "'";
                DataSet dsAC = objBLReg.GetData(str, ref objError, iCompId);
                if (dsAC != null)
                {
                    if (dsAC.Tables[0].Rows.Count > 0)
                    {
                        DataRow dr = dsAC.Tables[0].Rows[0];
                        clsvsfields.iVoucherType = Convert.ToInt32(dr["iVoucherType"]);
                        clsvsfields.sName = Convert.ToString(dr["sName"]);
                        clsvsfields.sCaption = Convert.ToString(dr["sCaption"]);
                        clsvsfields.iDataTypeId = Convert.ToInt32(dr["iDataTypeId"]);
                        clsvsfields.iPositionId = Convert.ToInt32(dr["iPositionId"]);
                        clsvsfields.iStatusId = Convert.ToInt32(dr["iStatusId"]);
                        clsvsfields.sFieldName = Convert.ToString(dr["sFieldName"]);
                        clsvsfields.iFieldId= Convert.ToInt32(dr["iFieldId"]);
                    }
                    else
                    {
                        return null;
                    }
                }
                return clsvsfields;
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTWBL.log", DateTime.Now.ToString() + " [PreferenceVM] EditFieldValues : " + ex.Message);
                strError = ex.Message;
                return null;
            }
        }

        /// <summary>
        /// Hides the voucher field and clears its mandatory flag, then marks the custom field row.
        /// Only the second update's count decides the result: -1 with strError when it touched no
        /// row, otherwise that count. An exception returns 0.
        /// </summary>
        public int DeleteField(int iCompId, int iYearid, int iVouchertype, int iFieldId, ref string strError)
        {
            int iResult = 0;   
            try
            {
                string objError = string.Empty;
                // This update is scoped to the voucher type and field id; the next one matches on
                // iFieldId alone.
                string str = "UPDATE cCore_VoucherFields_" + iYearid + " set bHidden=1,bMandatory=0 where  iVoucherType=" + iVouchertype + " and iFieldId=" + iFieldId;
                iResult = objBLReg.GetExecute(str, ref objError, iCompId);

                // Status 5 marks the field as removed, and Get_cGST_VoucherCustomfields filters
                // those rows out.
                str= "UPDATE cGST_VoucherCustomfields_" + iYearid + " SET iStatusId=5 Where iFieldId="+ iFieldId;
                iResult = objBLReg.GetExecute(str, ref objError, iCompId);
            
                if (iResult <= 0)
                {
                    strError = objError;
                    return -1;
                }
                return iResult;
            }
            catch (Exception ex)
            {
                strError = ex.Message;
                FConvert.LogFile("Focus8GSTWBL.log", DateTime.Now.ToString() + " [PreferenceVM] DeleteField : " + ex.Message);
                return 0;
            }
        }

        /// <summary>
        /// Upserts the voucher's SMS, email, template, auto-number and terms settings, choosing
        /// update or insert by the row count for the voucher type. Booleans become 0 or 1, and text
        /// values have their quotes doubled. Returns the affected rows, -1 with strError when none,
        /// and 0 when the count query fails or an exception occurs.
        /// </summary>
        public int cGST_Enable_CoreVouchersettings(int iCompId, int iYearID, int iVoucherType, bool bEnableSMS, string sSMSUrl, bool bEnableEmail, int iSMSTemplateId, int iEmailTemplateId, bool bAutoInvoiceNo, string sAutoInvoiceNo, string sTermsCon,ref string strError)
        {            
            try
            {                
                string objError = string.Empty;
                int iResult=0;
                int TblCount = 0;
                // A count of zero selects the insert below and any positive count selects the
                // update, so at most one insert happens per call.
                string sTbl = "select count(*) TblCount from cGST_Enable_CoreVouchersettings_" + iYearID + " where iVoucherType=" + iVoucherType;
                DataSet ds = objBLReg.GetData(sTbl, ref objError, iCompId);
                if (ds != null)
                {
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        DataRow dr = ds.Tables[0].Rows[0];
                        TblCount = Convert.ToInt32(dr["TblCount"]);
                    }
                }
                else
                {
                    FConvert.LogFile("Focus8GSTWBL.log", DateTime.Now.ToString() + " [PreferenceVM] cGST_Enable_CoreVouchersettings : " + objError);
                    strError = objError;
                    return 0;
                }
                string str = string.Empty;
                if (TblCount > 0)
                {
                    // Braces are doubled as well as quotes in the terms text.
                    str = "Update cGST_Enable_CoreVouchersettings_" + iYearID + " set iVoucherType=" + iVoucherType + ",bEmail=" + (bEnableEmail == false ? 0 : 1) + ",bSMS=" + (bEnableSMS == false ? 0 : 1) + ",sSMSUrl='"+ EscapeSql(sSMSUrl) + "',bAutoInvoiceNo=" + (bAutoInvoiceNo == false ? 0 : 1) + ",iEmailTemplateId=" + iEmailTemplateId + ",iSMSTemplateId=" + iSMSTemplateId + ",sAutoInvoiceNo='" + EscapeSql(sAutoInvoiceNo) + "',sTermsandConditions='" + sTermsCon.Replace("'", "''").Replace("{","{{").Replace("}","}}") + "' where iVoucherType=" + iVoucherType;
                }
                else
                {
                    str = "INSERT INTO cGST_Enable_CoreVouchersettings_" + iYearID + "(iVoucherType,bEmail,iEmailTemplateId,bSMS,iSMSTemplateId,bAutoInvoiceNo,sAutoInvoiceNo,sTermsandConditions,sSMSUrl) VALUES (" + iVoucherType + "," + (bEnableEmail == false ? 0 : 1) + "," + iEmailTemplateId + "," + (bEnableSMS == false ? 0 : 1) + "," + iSMSTemplateId + "," + (bAutoInvoiceNo == false ? 0 : 1) + ",'" + EscapeSql(sAutoInvoiceNo) + "','" + sTermsCon.Replace("'", "''").Replace("{", "{{").Replace("}", "}}") + "','"+EscapeSql(sSMSUrl)+"')";
                }
                iResult = objBLReg.GetExecute(str, ref objError, iCompId);
                if (iResult <= 0)
                {
                    strError = objError;
                    return -1;
                }
                return iResult;
            }
            catch(Exception ex)
            {
                FConvert.LogFile("Focus8GSTWBL.log", DateTime.Now.ToString() + " [PreferenceVM] cGST_Enable_CoreVouchersettings : " + ex.Message);
                strError = ex.Message;
                return 0;
            }
        }

        /// <summary>
        /// Returns the voucher's settings. When no row exists or the query fails, the object keeps
        /// its defaults, and when several rows match the last one's values remain. Exceptions
        /// return null. The local strError hides the class field, so errors from this method never
        /// reach that field.
        /// </summary>
        public GSTVoucherSettings GETGSTVoucherSettings(int iCompId, int iYearId, int iVoucherType)
        {
            string strError = string.Empty;
            GSTVoucherSettings objPref = new GSTVoucherSettings();
            try
            {                
                string sSqlString = "SELECT * from cGST_Enable_CoreVouchersettings_" + iYearId + " where iVoucherType="+ iVoucherType;
                DataSet ds = objBLReg.GetData(sSqlString, ref strError, iCompId);
                if (ds != null)
                {
                    for (int j = 0; j < ds.Tables[0].Rows.Count; j++)
                    {
                        DataRow dr = ds.Tables[0].Rows[j];
                        objPref.iVoucherType = Convert.ToInt32(dr["iVoucherType"]);
                        objPref.bEmail = Convert.ToBoolean(dr["bEmail"]);
                        objPref.iEmailTemplateId = Convert.ToInt32(dr["iEmailTemplateId"]);

                        objPref.bSMS = Convert.ToBoolean(dr["bSMS"]);
                        objPref.iSMSTemplateId = Convert.ToInt32(dr["iSMSTemplateId"]);
                        objPref.bAutoInvoiceNo = Convert.ToBoolean(dr["bAutoInvoiceNo"]);
                        objPref.sAutoInvoiceNo = Convert.ToString(dr["sAutoInvoiceNo"]);
                        objPref.sTermsandConditions= Convert.ToString(dr["sTermsandConditions"]);
                        objPref.sSMSUrl= Convert.ToString(dr["sSMSUrl"]);
                    }
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] GETLytePreferences : " + ex.Message);
                return null;
            }
            return objPref;
        }

        /// <summary>
        /// Returns one non-empty SMS URL from any voucher type, chosen by top 1 without ordering.
        /// It returns an empty string when none is set or the query fails, and null on an
        /// exception.
        /// </summary>
        public string GETGSTTopSMSUrl(int iCompId, int iYearId)
        {
            string strError = string.Empty;
            string sSMSUrl=string.Empty;
            try
            {
                string sSqlString = "SELECT top 1 sSMSUrl from cGST_Enable_CoreVouchersettings_" + iYearId + " where sSMSUrl !=''";
                DataSet ds = objBLReg.GetData(sSqlString, ref strError, iCompId);
                if (ds != null)
                {
                    for (int j = 0; j < ds.Tables[0].Rows.Count; j++)
                    {
                        DataRow dr = ds.Tables[0].Rows[j];                        
                        sSMSUrl = Convert.ToString(dr["sSMSUrl"]);
                    }
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] GETGSTTopSMSUrl : " + ex.Message);
                return null;
            }
            return sSMSUrl;
        }

        /// <summary>
        /// When bSMS is true, adds the SMS trigger row for the voucher type unless one already
        /// exists, after the highest calling order for that link id, or at 1 when there is none;
        /// existing orders 1 and 3 give 4. When bSMS is false, rows with function SMS for that link
        /// id are deleted. Returns GetExecute's result, or 0 on an exception.
        /// </summary>
        public int InsertSMSTrigger(int iCompId, int iVType, bool bSMS,ref string sErr,string swebURL="")
        {
            int iRet = 0;
            try
            {
                if (bSMS)
                {
                    // The check, order calculation and insert run as one SQL batch. IF NOT EXISTS
                    // prevents a second SMS row for this link id, and @iCallingOrder is computed
                    // inside the same batch.
                    string Sql = "IF NOT EXISTS(select * from cCore_ExternalModule where sModuleName = 'NorvaRa/Scripts/Triggers/SMS.js' and iModuleType=3 and iLinkTypeId=" + iVType + ") BEGIN DECLARE @iCallingOrder int SELECT @iCallingOrder = ISNULL(max(iCallingOrder) + 1, 1) from cCore_ExternalModule where iLinkTypeId=" + iVType + " INSERT INTO cCore_ExternalModule(iOnEvent, sButton, iModuleType, sModuleName, sClassName, sFunctionName, iCallingOrder, iLinkTypeId, iLinkType,iAvailableIn, iExecuteOnServer) VALUES(4, '', 3, 'NorvaRa/Scripts/Triggers/SMS.js', '', 'SMS', @iCallingOrder, "+iVType+ ", 5, 0, 0) END";
                    iRet = objBLReg.GetExecute(Sql, ref sErr, iCompId);
                }
                else
                {
                    // The existence test uses the module name, while the delete matches on
                    // function name and link id.
                    string Sql = "IF EXISTS(select * from cCore_ExternalModule where sModuleName = 'NorvaRa/Scripts/Triggers/SMS.js' and iModuleType=3 and iLinkTypeId=" + iVType + ") BEGIN Delete From cCore_ExternalModule where sFunctionName='SMS' and iLinkTypeId=" + iVType + " END";
                    iRet = objBLReg.GetExecute(Sql, ref sErr, iCompId);
                }
                return iRet;
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTWBL.log", DateTime.Now.ToString() + " [PreferenceVM] InsertSMSTrigger : " + ex.Message);
                return 0;
            }
        }

        /// <summary>
        /// For each voucher type with non-empty terms text, adds a TermsandConditions trigger with
        /// link type 7 unless one exists, using the same max-plus-one calling order as the SMS
        /// trigger. A failed query is logged and nothing is added. Exceptions are logged and
        /// swallowed.
        /// </summary>
        public void InsertTermsAndConditionsTrigger(int iCompId,int iYearid,string sUrl)
        {
            try
            {                
                List<int> lstTermsConditionsVtypes = new List<int>();
                // The year id is formatted into the table name, and only voucher types with
                // non-empty terms are returned.
                string sQuery = string.Format("select iVoucherType from cGST_Enable_CoreVouchersettings_{0} where sTermsandConditions!=''", iYearid);
                DataSet ds = objBLReg.GetData(sQuery, ref strError, iCompId);
                if (ds != null)
                {
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        for (int j = 0; j < ds.Tables[0].Rows.Count; j++)
                        {
                            int iiVT = 0;
                            DataRow dr = ds.Tables[0].Rows[j];
                            iiVT = Convert.ToInt32(dr["iVoucherType"]);
                            lstTermsConditionsVtypes.Add(iiVT);
                        }
                    }
                }
                else
                {
                    FConvert.LogFile("Focus8GSTWBL.log", DateTime.Now.ToString() + " [PreferenceVM] InsertTermsAndConditionsTrigger : " + strError);
                }                
                if (lstTermsConditionsVtypes.Count > 0)
                {
                    for (int i = 0; i < lstTermsConditionsVtypes.Count; i++)
                    {
                        int iFieldID = 0;
                        // GetVoucherFieldID fills iFieldID by ref for the Terms_Conditions field
                        // of this voucher type. The trigger is linked to that field id, not to the
                        // voucher type.
                        int iRes = objBLPreferences.GetVoucherFieldID(iCompId, lstTermsConditionsVtypes[i], "Terms_Conditions", ref iFieldID, ref strError);
                        string sql = "IF NOT EXISTS(select * from cCore_ExternalModule where sModuleName = 'NorvaRa/Scripts/Triggers/SMS.js' and iModuleType=3 and sFunctionName='TermsandConditions' and iLinkTypeId=" + iFieldID + ") BEGIN DECLARE @iCallingOrder int SELECT @iCallingOrder = ISNULL(max(iCallingOrder) + 1, 1) from cCore_ExternalModule where iLinkTypeId=" + iFieldID + " INSERT INTO cCore_ExternalModule(iOnEvent, sButton, iModuleType, sModuleName, sClassName, sFunctionName, iCallingOrder, iLinkTypeId, iLinkType,iAvailableIn, iExecuteOnServer) VALUES(0, '', 3, 'NorvaRa/Scripts/Triggers/SMS.js', '', 'TermsandConditions', @iCallingOrder, " + iFieldID + ", 7, 0,0) END";
                        int iRet = objBLReg.GetExecute(sql, ref strError, iCompId);
                    }
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTWBL.log", DateTime.Now.ToString() + " [PreferenceVM] InsertTermsAndConditionsTrigger : " + ex.Message);
            }
        }

        /// <summary>
        /// Doubles single quotes for SQL string literals and turns null into an empty string; for
        /// example, it's becomes it''s. Every other character is left as is, and callers add the
        /// surrounding quotes themselves.
        /// </summary>
        private static string EscapeSql(string sValue)
        {
            return sValue == null ? string.Empty : sValue.Replace("'", "''");
        }
    }
}
