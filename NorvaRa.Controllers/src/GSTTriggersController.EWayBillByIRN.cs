/*
 * Generates an e-Way Bill from an e-Invoice IRN (Invoice Reference Number) that has already been
 * issued for one voucher, and returns a JSON object with status and message. The posted JSON
 * carries one header row with session, company and voucher-type data, followed by name/value field
 * rows. The action works through these in order: preferences, voucher mapping, the party account
 * or sub-ledger, and credentials, which are chosen per GSTIN when a multi-entity tag is set. It
 * then checks authorisation, transaction category and transport fields, builds and
 * schema-validates the request, and checks whether the GSTIN is blocked before it calls
 * EInvoiceAPICall. On success it builds a print grid, and it shares state with other actions
 * through Session keys such as CompanyId, CDID, status_from, eInvErrMsg and PrintGrid.
 */
using Focus.Common.DataStructs;
using DradeVel.BL;
using DradeVel.DataStructs;
using DradeVel.IXVEBEX;
using Focus.GSTN.API.Models.EWayBill;
using TelsaRix.Schema;
using TelsaRix.Schema.Models.EInvoice;
using NorvaRa.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using System.Web.Script.Serialization;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace NorvaRa.Controllers
{
    public partial class GSTTriggersController : Controller
    {

        #region Import IRN For E-waybill
        /// <summary>
        /// Turning off ASP.NET request validation lets the raw voucher JSON reach the action even
        /// when it holds characters, such as angle brackets, that validation would reject. The
        /// response status values used here are: 0 for an error with a message, 1 for success or a
        /// quiet skip, and 4 for a schema failure that carries a log path.
        /// </summary>
        [HttpPost]
        [ValidateInput(false)]
        public ActionResult GenerateEWayBillByIRN(string objVoucher)
        {
            // Clears any message left in the session by an earlier request, so that a stale error
            // is not shown alongside this result.
            Session["ErrMsg"] = null;
            // iStatus and sMessage are only returned at the very end. When objVoucher is null or
            // empty, nothing below runs, and the action returns status 0 with an empty message.
            int iStatus = 0;
            string sMessage = string.Empty;
            string sPrintGrid = string.Empty;
            if (!string.IsNullOrEmpty(objVoucher))
            {
                string sError = string.Empty;

                BLEInvoice objBLGST = new BLEInvoice();
                BLPreferences blPref = new BLPreferences();
                List<VoucherMapping> objVoucherMapping = new List<VoucherMapping>();
                BL_General objBLGeneral = new BL_General();
                BussinessEntities objBL = new BussinessEntities();
                // This default instance is replaced by the company credentials that
                // GetEInvoiceDetails loads, before any of its fields are read.
                GSTEInvoice objEInvoice = new GSTEInvoice();

                MetaDataVoucher objMetaVoucher;
                JsonSerializerSettings jsonsetting = new JsonSerializerSettings();

                // Null JSON values are skipped during deserialization, so the model properties
                // keep their default values instead of being set to null.
                jsonsetting.NullValueHandling = NullValueHandling.Ignore;
                // Json.NET throws on malformed JSON, and no handler in this action catches that
                // exception. A literal null payload deserializes to null and skips all of the work
                // below.
                objMetaVoucher = JsonConvert.DeserializeObject<MetaDataVoucher>(objVoucher, jsonsetting);
                if (objMetaVoucher != null)
                {
                    // Element 0 of the header array is the control row: it carries company,
                    // session, voucher type, date and version data. If the array is empty, the
                    // indexer throws.
                    Header objMetaVoucherheader = objMetaVoucher.data.header.ToList()[0];
                    // Every other element is a name/value pair that is looked up by sFieldName.
                    // For example, header [H, {DocNo}, {CustomerAC}] yields details [{DocNo},
                    // {CustomerAC}].
                    List<Header> objMetaVoucherdetails = objMetaVoucher.data.header.ToList().Skip(1).ToList();
                    // Null rows are dropped so that every lambda below can read x.sFieldName
                    // without a null check.
                    objMetaVoucherdetails = objMetaVoucherdetails.Where(x => x != null).ToList();

                    // The lite flag changes how categories are derived in the blocks for
                    // export-type selection and transaction category, and how CDID is resolved
                    // when the session holds none. It is also kept in the session for later
                    // requests.
                    bool bValreNix_Version = objMetaVoucherheader.LiteVersion;
                    Session["bValreNix_Version"] = bValreNix_Version;
                    string sSessionId = objMetaVoucherheader.SessionId;
                    int iCompanyId = objMetaVoucherheader.CompanyId;
                    Session["CompanyId"] = iCompanyId;
                    // The year is derived from the company, and the preferences for that company
                    // and year are stored in the class field objPref. GetEINVEWBHSNCount later
                    // reads that field again.
                    int iYearId = FConvert.GetYearId(iCompanyId);
                    objPref = objBLPreferences.GetPreferencesDetails(iCompanyId, iYearId, ref sError);

                    // When preferences are missing, or iCDId is not positive, none of the work
                    // runs. Control falls to the final return, which gives status 0 with an empty
                    // message.
                    if (objPref != null)
                    {
                        if (objPref.iCDId > 0)
                        {
                            // bType ends up holding the mapping's export flag, which later makes
                            // the port-code checks mandatory. iVType is the mapped GST voucher
                            // category, and it chooses the party field and the debit-note path.
                            bool bType = false;
                            int iVType = 0;
                            string sSectionName = string.Empty;

                            int iDate = objMetaVoucherheader.AccountingDate;
                            int iVoucherType = objMetaVoucherheader.iVoucherType;
                            string sVoucherAbbreviation = objMetaVoucherheader.sVoucherAbbreviation;
                            // DocNo is required, because the indexer throws if no such field row
                            // exists. This voucher number keys every lookup and every extra-field
                            // update below.
                            string sVoucherNo = Convert.ToString(objMetaVoucherdetails.Where(x => x.sFieldName == "DocNo").ToList()[0].FieldValue);

                            // Starts from the header's tag value. A numeric field named after the
                            // tag master can override it in the multi-entity block.
                            int iFATag = objMetaVoucherheader.iFATag;

                            List<EInvoice> objEInvoiceMappingDetails = blPref.GetEInvoiceMappingDetails(iCompanyId, ref sError);
                            // A voucher type that has no e-Invoice preference mapping for this
                            // company is rejected before any account or credential lookup takes
                            // place.
                            if (objEInvoiceMappingDetails.Where(x => x.iVoucherType == iVoucherType).Count() <= 0)
                            {
                                return Json(new
                                {
                                    status = 0,
                                    message = "E-Invoice Preferences mapping details not found."
                                }, JsonRequestBehavior.AllowGet);
                            }

                            string sVoucherCategory = string.Empty;
                            string sCustomerAC = string.Empty;
                            string sSubLedgerCode = string.Empty;
                            int iAccountCode = 0;
                            int iSubLedgerCode = 0;
                            bool IsSubLedgerTransaction = false;

                            // When sub-ledgers are enabled for GST, the party must be identified
                            // by a sub-ledger code rather than by an account. The field that holds
                            // the code is named after the display name of the master whose ID is
                            // 50.
                            if (objBLGen.IsSubLedgerEnabledOnGST(iCompanyId))
                            {
                                IsSubLedgerTransaction = true;
                                List<IdNameTag> objMasters = objBLGen.GetMastersInfo(iCompanyId, ref sError);
                                if (objMasters == null)
                                {
                                    objMasters = new List<IdNameTag>();
                                }

                                string sSubLedgerMasterName = string.Empty;
                                // If the master list has no entry with that ID, the name stays
                                // empty, and the field lookup below matches only a row whose name
                                // is also empty.
                                if (objMasters.Where(x => x.ID == 50).Count() > 0)
                                {
                                    sSubLedgerMasterName = objMasters.Where(x => x.ID == 50).ToList()[0].Name;
                                }

                                if (objMetaVoucherdetails.Where(x => x.sFieldName == sSubLedgerMasterName).Count() > 0)
                                {
                                    sSubLedgerCode = Convert.ToString(objMetaVoucherdetails.Where(x => x.sFieldName == sSubLedgerMasterName).ToList()[0].FieldValue);
                                }

                                int iout = 0;
                                // A failed TryParse leaves iout at 0, so a missing, non-numeric,
                                // zero or negative code all lead to the rejection. For example,
                                // "12" gives 12 and continues, while "abc" gives 0 and is
                                // rejected.
                                if (int.TryParse(sSubLedgerCode, out iout)) { }
                                if (iout > 0)
                                {
                                    iSubLedgerCode = iout;
                                }
                                else
                                {
                                    return Json(new
                                    {
                                        status = 0,
                                        message = "Sub Legder is not selected"
                                    }, JsonRequestBehavior.AllowGet);
                                }
                            }

                            // Only the first mapping for this voucher type is used. If there is
                            // none, the whole block is skipped: bType stays false, iVType stays 0,
                            // and the party account stays 0.
                            objVoucherMapping = objBLGST.GetEInvoiceVouchers(iCompanyId, ref sError);

                            if (objVoucherMapping.Where(x => x.iVoucherType == iVoucherType).Count() > 0)
                            {
                                VoucherMapping VoucherMapping = objVoucherMapping.Where(x => x.iVoucherType == iVoucherType).ToList()[0];
                                iVType = VoucherMapping.iVType;

                                sSectionName = VoucherMapping.sSectionName;

                                // The field that holds the party depends on the mapped category: 1
                                // and 3 read CustomerAC, 2 and 4 read VendorAC, and 5 to 8 read
                                // Account. A missing field throws at the indexer. Any other
                                // category leaves the code empty, which makes the account 0.
                                if (iVType == 1 || iVType == 3)
                                {
                                    sCustomerAC = Convert.ToString(objMetaVoucherdetails.Where(x => x.sFieldName == "CustomerAC").ToList()[0].FieldValue);
                                }
                                else if (iVType == 2 || iVType == 4)
                                {
                                    sCustomerAC = Convert.ToString(objMetaVoucherdetails.Where(x => x.sFieldName == "VendorAC").ToList()[0].FieldValue);
                                }
                                else if (iVType == 5 || iVType == 6 || iVType == 7 || iVType == 8)
                                {
                                    sCustomerAC = Convert.ToString(objMetaVoucherdetails.Where(x => x.sFieldName == "Account").ToList()[0].FieldValue);
                                }

                                int j = 0;
                                // A non-numeric or empty account code sets j to 0, so the account
                                // lookup below is skipped and the default ValidateAccount is kept.
                                if (int.TryParse(sCustomerAC, out j)) { }
                                iAccountCode = j;


                                // Starts as a fresh object, so the taxpayer-type and business-type
                                // checks below read default values when no matching account or
                                // sub-ledger row is found.
                                ValidateAccount objValidateAccount = new ValidateAccount();
                                // In sub-ledger mode the taxpayer data comes from the sub-ledger
                                // record. Otherwise it comes from the account record. In both
                                // cases only the first returned row is used, and a null or empty
                                // list keeps the default object.
                                if (IsSubLedgerTransaction)
                                {
                                    if (iSubLedgerCode > 0)
                                    {
                                        List<ValidateAccount> objSubLedgerAccList = objBLGen.GetSubLedgerData(iCompanyId, iSubLedgerCode.ToString(), ref sError);
                                        if (objSubLedgerAccList != null)
                                        {
                                            if (objSubLedgerAccList.Count > 0)
                                            {
                                                objValidateAccount = objSubLedgerAccList[0];
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    if (iAccountCode > 0)
                                    {
                                        List<ValidateAccount> objvaccount = objBLGen.GetAccountData(iCompanyId, iAccountCode.ToString(), ref sError);
                                        if (objvaccount != null)
                                        {
                                            if (objvaccount.Count > 0)
                                            {
                                                objValidateAccount = objvaccount[0];
                                            }
                                        }
                                    }
                                }


                                // A voucher type mapped to more than one section needs its
                                // category resolved for each voucher. The export flag is copied
                                // only when that resolution ends in EXP.
                                if (VoucherMapping.iVMCount > 1)
                                {
                                    sVoucherCategory = VoucherMapping.sSectionName;
                                    // A selection flag of 0 means the category stored on the
                                    // voucher itself is read back by its number. Any other value
                                    // derives the category from the party's taxpayer type.
                                    if (Convert.ToInt32(VoucherMapping.bBTypeselection) == 0)
                                    {
                                        sError = string.Empty;
                                        sVoucherCategory = objBLGen.GetVoucherBTypeByVoucherNo(iCompanyId, iVoucherType, sVoucherNo, ref sError);

                                    }
                                    else
                                    {
                                        // In the lite version only two overrides apply: a
                                        // government body gives B2C, and the two overseas-exporter
                                        // types or DEU give EXP. Every other taxpayer type keeps
                                        // the section name.
                                        if (bValreNix_Version)
                                        {
                                            if (objValidateAccount.iTypeofTaxpayer == (int)TypeOfTaxpayer.UGovernmentBody)
                                            {
                                                sVoucherCategory = "B2C";
                                            }
                                            else if (objValidateAccount.iTypeofTaxpayer == (int)TypeOfTaxpayer.OverseasExporters ||
                                            objValidateAccount.iTypeofTaxpayer == (int)TypeOfTaxpayer.COverseasExporters ||
                                            objValidateAccount.iTypeofTaxpayer == (int)TypeOfTaxpayer.DEU)
                                            {
                                                sVoucherCategory = "EXP";
                                            }
                                        }
                                        else
                                        {
                                            // In the full version the party's own business type is
                                            // the starting point, and a government body is always
                                            // forced to B2C.
                                            sVoucherCategory = objValidateAccount.BusinessType;
                                            if (objValidateAccount.iTypeofTaxpayer == (int)TypeOfTaxpayer.UGovernmentBody)
                                            {
                                                sVoucherCategory = "B2C";
                                            }
                                        }
                                    }

                                    // bType becomes the mapping's export flag only for EXP. For
                                    // example, category B2B leaves bType false even when the
                                    // mapping is an export type.
                                    if (sVoucherCategory == "EXP")
                                    {
                                        bType = VoucherMapping.IsExportType;
                                    }
                                }
                                else
                                {
                                    // A single mapping copies the export flag directly, whatever
                                    // the category. The category is re-derived only when B2C is
                                    // also mapped, using the same rules as the multi-section
                                    // branch.
                                    bType = VoucherMapping.IsExportType;
                                    sVoucherCategory = VoucherMapping.sSectionName;
                                    if (VoucherMapping.IsB2CMapped == true)
                                    {
                                        if (Convert.ToInt32(VoucherMapping.bBTypeselection) == 0)
                                        {
                                            sError = string.Empty;
                                            sVoucherCategory = objBLGen.GetVoucherBTypeByVoucherNo(iCompanyId, iVoucherType, sVoucherNo, ref sError);
                                        }
                                        else
                                        {
                                            if (bValreNix_Version)
                                            {
                                                if (objValidateAccount.iTypeofTaxpayer == (int)TypeOfTaxpayer.UGovernmentBody)
                                                {
                                                    sVoucherCategory = "B2C";
                                                }
                                                else if (objValidateAccount.iTypeofTaxpayer == (int)TypeOfTaxpayer.OverseasExporters ||
                                                objValidateAccount.iTypeofTaxpayer == (int)TypeOfTaxpayer.COverseasExporters ||
                                                objValidateAccount.iTypeofTaxpayer == (int)TypeOfTaxpayer.DEU)
                                                {
                                                    sVoucherCategory = "EXP";
                                                }
                                            }
                                            else
                                            {
                                                sVoucherCategory = objValidateAccount.BusinessType;
                                                if (objValidateAccount.iTypeofTaxpayer == (int)TypeOfTaxpayer.UGovernmentBody)
                                                {
                                                    sVoucherCategory = "B2C";
                                                }
                                            }
                                        }
                                    }
                                }
                            }

                            // Loads the company-level e-Invoice credentials. A missing record,
                            // where the id is not positive, stops processing before any
                            // multi-entity or API work is done.
                            objEInvoice = objBLPreferences.GetEInvoiceDetails(iCompanyId, ref sError);
                            if (!(objEInvoice.iEInvoiceId > 0))
                            {
                                return Json(new
                                {
                                    status = 0,
                                    message = "e-Invoice credentials not found"
                                }, JsonRequestBehavior.AllowGet);
                            }

                            // A positive preference tag means multi-entity mode. The username,
                            // password and GSTIN are then taken from the credentials of the entity
                            // that the voucher's tag value selects. Otherwise the company
                            // credentials are used with the preference GSTIN.
                            if (objPref.iTag > 0)
                            {
                                List<IdNameTag> objMasters = objBLGen.GetMastersInfo(iCompanyId, ref sError);
                                if (objMasters == null)
                                {
                                    objMasters = new List<IdNameTag>();
                                }

                                string sTableName = objBLGen.GetMasterTableName(iCompanyId, objPref.iTag, ref sError);
                                // The default tag field name is the table name's suffix after the
                                // last underscore. For example, "T_Branch" gives "Branch". A name
                                // without an underscore gives LastIndexOf -1, which becomes 0, so
                                // the whole name is used.
                                string sTagName = sTableName.Substring(sTableName.LastIndexOf("_") + 1);
                                if (!string.IsNullOrEmpty(sTableName))
                                {
                                    // When the master list holds the tag's ID, its display name is
                                    // used as the field name in place of the table suffix.
                                    if (objMasters.Where(x => x.ID == objPref.iTag).Count() > 0)
                                    {
                                        sTagName = objMasters.Where(x => x.ID == objPref.iTag).ToList()[0].Name;
                                    }

                                    List<Header> objMetaVoucherDetails = objMetaVoucherdetails.Where(x => x.sFieldName == sTagName).ToList();
                                    if (objMetaVoucherDetails.Count > 0)
                                    {
                                        // The tag field's value must be an integer, because
                                        // Convert.ToInt32 throws on non-numeric text. When no such
                                        // field exists, the header's tag value is kept.
                                        iFATag = Convert.ToInt32(objMetaVoucherDetails[0].FieldValue);
                                    }
                                }

                                bool bIsGroup = false;
                                decimal dAggregateTurnOverLFY = 0;
                                decimal dAggregateTurnOverAprJun = 0;
                                // Resolves the GSTIN of the entity that iFATag selects. That GSTIN
                                // is the key for the tag credentials lookup that follows.
                                string spGSTIN = objBLGen.GetMultiEnityTagGSTINIsGroup(iCompanyId, objPref.iTag, iFATag, ref bIsGroup, ref dAggregateTurnOverLFY, ref dAggregateTurnOverAprJun, ref sError);

                                sError = string.Empty;
                                // sError is cleared so that text from the GSTIN lookup does not
                                // carry into the credential lookup or the final message.
                                GSTEInvoice objTagEInvoice = objBLGen.GetEInvoiceTagCredentialsByGSTIN(iCompanyId, spGSTIN, ref sError);
                                // Only the credential fields are overwritten, and iEInvoiceId from
                                // the company record is kept. A null tag GSTIN becomes an empty
                                // string, which later skips the blocked-user check.
                                if (objTagEInvoice.iTagMasterId > 0)
                                {
                                    objEInvoice.sUserName = objTagEInvoice.sUserName;
                                    objEInvoice.sPassword = objTagEInvoice.sPassword;
                                    objEInvoice.sGSTIN = (string.IsNullOrEmpty(objTagEInvoice.sGSTIN)) ? "" : objTagEInvoice.sGSTIN;
                                }
                                else
                                {
                                    // When no credentials exist for the tag entity, the action
                                    // logs this and stops. It does not fall back to the company
                                    // credentials.
                                    FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [GSTTriggersController] GenerateEWayBillByIRN : e-Invoice Multi Entity Credentials data not exists.");

                                    return Json(new
                                    {
                                        status = 0,
                                        message = "e-Invoice Multi Entity Credentials data not exists."
                                    }, JsonRequestBehavior.AllowGet);
                                }
                            }
                            else
                            {
                                // In single-entity mode the preference GSTIN replaces the GSTIN of
                                // the credential record, while the username and password stay from
                                // the company record.
                                objEInvoice.sGSTIN = objPref.sGSTIN;
                            }


                            // Reads what was stored when the e-Invoice was generated. It also
                            // travels inside the API payload as GenEInvData.
                            GenEInvoiceData GenEInvData = objBLGST.GetGenEInvoiceData(iCompanyId, iVoucherType, sVoucherNo, ref sError);
                            // If an e-Way Bill number is already stored, its number, generation
                            // date and validity date are copied into the voucher's extra fields so
                            // the voucher shows them. The action then returns status 0 without
                            // calling the API.
                            if (!string.IsNullOrWhiteSpace(GenEInvData.sEWayBillNo))
                            {
                                objBLGen.UpdateExtraFieldData(iCompanyId, iVoucherType, sVoucherNo, "EWaybillNo", GenEInvData.sEWayBillNo, ref sError);
                                objBLGen.UpdateExtraFieldData(iCompanyId, iVoucherType, sVoucherNo, "EWBGenDt", GenEInvData.sEWayBillGenDt, ref sError);
                                objBLGen.UpdateExtraFieldData(iCompanyId, iVoucherType, sVoucherNo, "EWBValiduptoDt", GenEInvData.sEWayBillValiduptoDt, ref sError);

                                return Json(new
                                {
                                    status = 0,
                                    message = "EwayBill is already generated for this IRN"
                                }, JsonRequestBehavior.AllowGet);
                            }

                            // Earlier lookups may have left text in sError, and the final failure
                            // message is taken from sError. It is reset here so that only errors
                            // from the steps that follow reach the user.
                            sError = string.Empty;
                            iStatus = 0;
                            int iAuthorised = 0;
                            EInvoiceAPI objEInvoiceAPI = new EInvoiceAPI();

                            // Only the authorisation value returned by reference is used here.
                            bool bSuspendflag = objBLGen.IsVoucherSuspended(iCompanyId, iVoucherType, sVoucherNo, ref iAuthorised, ref sError);
                            // When the global authorisation check is off, every voucher is treated
                            // as authorised.
                            if (!BL_General.bAuthCheck) { iAuthorised = 1; }
                            // An unauthorised voucher returns status 1 with an empty message, so
                            // the caller sees no error and no e-Way Bill is generated.
                            if (!(iAuthorised > 0))
                            {
                                return Json(new
                                {
                                    status = 1,
                                    message = ""
                                }, JsonRequestBehavior.AllowGet);
                            }
                            string sEInvTranCatCode = string.Empty;
                            string sEWBTranCatCode = string.Empty;

                            // Also sets iStatus by reference. If no rows come back, the category,
                            // validation and API steps are skipped, and that iStatus decides the
                            // final response.
                            List<EInvoiceData> objHeader = objBLGST.GetEInvoiceData(iCompanyId, iVoucherType, sVoucherNo, ref iStatus, ref sError);

                            if (objHeader != null && objHeader.Count > 0)
                            {
                                // Debit notes take their category from the e-Invoice transaction
                                // category. B2CS and B2CL are skipped quietly. All other debit
                                // notes are sent with e-Way Bill category CNDNSales, keeping the
                                // returned e-Invoice code.
                                if (iVType == (int)GSTVoucherType.DEBITNOTE)
                                {
                                    sEInvTranCatCode = objBLGST.GetTransCategory(iCompanyId, objHeader[0].HeaderId, iVoucherType);
                                    if (sEInvTranCatCode == "B2CS" || sEInvTranCatCode == "B2CL")
                                    {
                                        FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [GSTTriggersController] GenerateEWayBillByIRN : e-Way Bill by IRN not generated for B2C/IMP.");

                                        return Json(new
                                        {
                                            status = 1,
                                            message = ""
                                        }, JsonRequestBehavior.AllowGet);
                                    }
                                    sEWBTranCatCode = "CNDNSales";
                                }
                                else
                                {
                                    // The lite version overwrites the header row's category from
                                    // the taxpayer type alone. A government body gives B2C, the
                                    // overseas-exporter types or DEU give EXP, and other types
                                    // keep the stored category.
                                    if (bValreNix_Version)
                                    {
                                        if (objHeader[0].TypeofTaxpayers == (int)TypeOfTaxpayer.UGovernmentBody)
                                        {
                                            objHeader[0].TransCategory = "B2C";
                                        }
                                        else if (objHeader[0].TypeofTaxpayers == (int)TypeOfTaxpayer.OverseasExporters
                                        || objHeader[0].TypeofTaxpayers == (int)TypeOfTaxpayer.COverseasExporters
                                        || objHeader[0].TypeofTaxpayers == (int)TypeOfTaxpayer.DEU)
                                        {
                                            objHeader[0].TransCategory = "EXP";
                                        }
                                    }
                                    else
                                    {
                                        // The full version promotes to EXP in two cases: B2B or
                                        // EXP with an overseas-exporter or DEU taxpayer, and B2B
                                        // marked as a deemed export. For example, B2B with
                                        // DEEMEDEXP becomes EXP and later maps to DEXP.
                                        if (((objHeader[0].TransCategory == "B2B"
                                        || objHeader[0].TransCategory == "EXP")
                                        && (objHeader[0].TypeofTaxpayers == (int)TypeOfTaxpayer.OverseasExporters
                                        || objHeader[0].TypeofTaxpayers == (int)TypeOfTaxpayer.COverseasExporters
                                        || objHeader[0].TypeofTaxpayers == (int)TypeOfTaxpayer.DEU))
                                        || (objHeader[0].TransCategory == "B2B" && objHeader[0].ExportType == (int)Export.DEEMEDEXP))
                                        {
                                            objHeader[0].TransCategory = "EXP";
                                        }
                                    }

                                    // B2C and IMP have no e-Way Bill by IRN. They return status 1
                                    // quietly after a log line, just as the debit-note B2C case
                                    // does.
                                    if (objHeader[0].TransCategory == "B2C" || objHeader[0].TransCategory == "IMP")
                                    {
                                        FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [GSTTriggersController] GenerateEWayBillByIRN : e-Way Bill by IRN not generated for B2C/IMP.");

                                        return Json(new
                                        {
                                            status = 1,
                                            message = ""
                                        }, JsonRequestBehavior.AllowGet);
                                    }

                                    // The export type picks the e-Invoice sub-category: WPAY gives
                                    // EXPWP, WOPAY gives EXPWOP, SEWP gives SEZWP, SEWOP gives
                                    // SEZWOP, and DEEMEDEXP gives DEXP. An unrecognised export
                                    // type leaves the e-Invoice code empty, while the e-Way Bill
                                    // category is still EXP.
                                    if (objHeader[0].TransCategory == "EXP")
                                    {
                                        if (objHeader[0].ExportType == (int)Export.WPAY)
                                        {
                                            sEInvTranCatCode = "EXPWP";
                                        }
                                        else if (objHeader[0].ExportType == (int)Export.WOPAY)
                                        {
                                            sEInvTranCatCode = "EXPWOP";
                                        }
                                        else if (objHeader[0].ExportType == (int)Export.SEWP)
                                        {
                                            sEInvTranCatCode = "SEZWP";
                                        }
                                        else if (objHeader[0].ExportType == (int)Export.SEWOP)
                                        {
                                            sEInvTranCatCode = "SEZWOP";
                                        }
                                        else if (objHeader[0].ExportType == (int)Export.DEEMEDEXP)
                                        {
                                            sEInvTranCatCode = "DEXP";
                                        }

                                        sEWBTranCatCode = "EXP";
                                    }
                                    else
                                    {
                                        // Every category that is not B2C, IMP or EXP is sent as
                                        // B2B for both codes.
                                        sEInvTranCatCode = "B2B";
                                        sEWBTranCatCode = "B2B";
                                    }
                                }

                                // The transaction type defaults to 1 when the field is absent.
                                // When the field is present its value must be numeric, because
                                // Convert.ToInt32 throws otherwise, while a null value converts to
                                // 0 and is rejected.
                                int iTrnType = 1;
                                if (objMetaVoucherdetails.Where(x => x.sFieldName == "TransactionType").ToList().Count > 0)
                                {
                                    string sEInvIrnNo = Convert.ToString(objMetaVoucherdetails.Where(x => x.sFieldName == "TransactionType").ToList()[0].FieldValue);
                                    iTrnType = Convert.ToInt32(sEInvIrnNo);
                                    if (iTrnType == 0)
                                    {
                                        return Json(new { status = 0, message = "Transaction Type field can not be empty." }, JsonRequestBehavior.AllowGet);
                                    }

                                }

                                // All three default to empty when their fields are absent. Only
                                // the IRN is required, and it is checked before the request is
                                // built. The acknowledgement number and date are used only on the
                                // printed bill.
                                string sEInvIrnNo1 = string.Empty;
                                string sEInvIrnAckNo = string.Empty;
                                string sEInvIrnAckDate = string.Empty;
                                if (objMetaVoucherdetails.ToList().Where(x => x.sFieldName == "IRNNumber").ToList().Count() > 0)
                                {
                                    sEInvIrnNo1 = Convert.ToString(objMetaVoucherdetails.Where(x => x.sFieldName == "IRNNumber").ToList()[0].FieldValue);
                                }
                                if (objMetaVoucherdetails.ToList().Where(x => x.sFieldName == "AckNo").ToList().Count() > 0)
                                {
                                    sEInvIrnAckNo = Convert.ToString(objMetaVoucherdetails.Where(x => x.sFieldName == "AckNo").ToList()[0].FieldValue);
                                }
                                if (objMetaVoucherdetails.ToList().Where(x => x.sFieldName == "AckDt").ToList().Count() > 0)
                                {
                                    sEInvIrnAckDate = Convert.ToString(objMetaVoucherdetails.Where(x => x.sFieldName == "AckDt").ToList()[0].FieldValue);
                                }

                                EwbDtls EWBData = new EwbDtls();
                                // The vehicle number is read from the field VehicleNo unless the
                                // EINV-EWB mapping for this voucher type and e-Way Bill category
                                // names a non-empty column for EWayBillVehicleNo.
                                string sVehicleNoCol = "VehicleNo";
                                List<GSTFieldsMapping> EINVEWBmapping = objBLPreferences.GetVoucherMappingDatabyVtBtEINVEWB(iCompanyId, iVoucherType, sEWBTranCatCode, ref sError);
                                if (EINVEWBmapping.Count > 0)
                                {
                                    List<GSTFieldsMapping> lstVehNoMaping = EINVEWBmapping.Where(x => x.sParameterName == "EWayBillVehicleNo").ToList();
                                    if (lstVehNoMaping.Count > 0)
                                    {
                                        if (!string.IsNullOrEmpty(EINVEWBmapping.Where(x => x.sParameterName == "EWayBillVehicleNo").ToList()[0].sColumn))
                                        {
                                            sVehicleNoCol = lstVehNoMaping.Where(x => x.sParameterName == "EWayBillVehicleNo").ToList()[0].sColumn;
                                            FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [GSTTriggersController] GenerateEWayBillByIRN : EINVEWB VehicleNo Col: " + sVehicleNoCol);
                                        }
                                    }
                                }

                                // Each transport value is copied only when its field row exists,
                                // so absent fields keep the EwbDtls defaults.
                                if (objMetaVoucherdetails.Where(x => x.sFieldName == "TransId").ToList().Count() > 0)
                                {
                                    EWBData.TransId = Convert.ToString(objMetaVoucherdetails.Where(x => x.sFieldName == "TransId").ToList()[0].FieldValue);
                                }
                                if (objMetaVoucherdetails.Where(x => x.sFieldName == "TransName").ToList().Count() > 0)
                                {
                                    EWBData.TransName = Convert.ToString(objMetaVoucherdetails.Where(x => x.sFieldName == "TransName").ToList()[0].FieldValue);
                                }
                                if (objMetaVoucherdetails.Where(x => x.sFieldName == "TransMode").ToList().Count() > 0)
                                {
                                    EWBData.TransMode = Convert.ToString(objMetaVoucherdetails.Where(x => x.sFieldName == "TransMode").ToList()[0].FieldValue);
                                }
                                if (objMetaVoucherdetails.Where(x => x.sFieldName == "ApproxKM").ToList().Count() > 0)
                                {
                                    // ApproxKM must be an integer, because Convert.ToInt32 throws
                                    // on non-numeric text.
                                    EWBData.Distance = Convert.ToInt32(objMetaVoucherdetails.Where(x => x.sFieldName == "ApproxKM").ToList()[0].FieldValue);
                                }
                                if (objMetaVoucherdetails.Where(x => x.sFieldName == "TransDocNo").ToList().Count() > 0)
                                {
                                    EWBData.TransDocNo = Convert.ToString(objMetaVoucherdetails.Where(x => x.sFieldName == "TransDocNo").ToList()[0].FieldValue);
                                }
                                if (objMetaVoucherdetails.Where(x => x.sFieldName == "TransDate").ToList().Count() > 0)
                                {
                                    EWBData.TransDocDt = Convert.ToString(objMetaVoucherdetails.Where(x => x.sFieldName == "TransDate").ToList()[0].FieldValue);
                                }

                                if (objMetaVoucherdetails.Where(x => x.sFieldName == sVehicleNoCol).ToList().Count() > 0)
                                {
                                    EWBData.VehNo = Convert.ToString(objMetaVoucherdetails.Where(x => x.sFieldName == sVehicleNoCol).ToList()[0].FieldValue);
                                    FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [GSTTriggersController] GenerateEWayBillByIRN : EINVEWB VehicleNo Col Value: " + EWBData.VehNo);
                                }

                                // Validate the transportation details
                                string sTransValidates = string.Empty;
                                string spapenValue = string.Empty;
                                // Builds one message that lists every missing transport item.
                                // spapenValue puts ", " before every item except the first, which
                                // gets a single space. For example, an empty mode with distance -1
                                // gives "Trans Mode, Approx KM field(s) can not be empty. ".
                                if (string.IsNullOrWhiteSpace(EWBData.TransMode)) { sTransValidates = sTransValidates + "Trans Mode"; }
                                // Only negative distances are flagged, so a distance of 0 passes.
                                if (EWBData.Distance < 0)
                                {
                                    spapenValue = (sTransValidates != "") ? ", " : " ";
                                    sTransValidates = sTransValidates + spapenValue + "Approx KM";
                                }
                                int iTransMode = 0;
                                // A TransMode that is not numeric skips the mode-specific checks,
                                // although an empty mode was already flagged above.
                                if (int.TryParse(EWBData.TransMode, out iTransMode))
                                {
                                    // Road or lower, InTransit, and mode 6 take the vehicle
                                    // branch. Any other mode must carry a transport document
                                    // number. Mode 6 requires a vehicle number. The other
                                    // vehicle-branch modes accept either a vehicle number or a
                                    // transporter id.
                                    if (!(iTransMode > (int)TransportMode.Road && iTransMode != (int)TransportMode.InTransit) || iTransMode == 6)
                                    {
                                        if (iTransMode == 6)
                                        {
                                            if (string.IsNullOrWhiteSpace(EWBData.VehNo))
                                            {
                                                spapenValue = (sTransValidates != "") ? ", " : " ";
                                                sTransValidates = sTransValidates + spapenValue + "Vehicle No";
                                            }
                                        }
                                        else
                                        {
                                            if (string.IsNullOrWhiteSpace(EWBData.VehNo) && string.IsNullOrWhiteSpace(EWBData.TransId))
                                            {
                                                spapenValue = (sTransValidates != "") ? ", " : " ";
                                                sTransValidates = sTransValidates + spapenValue + "Vehicle No/Trans Id";
                                            }
                                        }
                                    }
                                    else
                                    {
                                        if (string.IsNullOrWhiteSpace(EWBData.TransDocNo))
                                        {
                                            spapenValue = (sTransValidates != "") ? ", " : " ";
                                            sTransValidates = sTransValidates + spapenValue + "Trans DocNo";
                                        }
                                    }
                                }
                                // Any missing item stops the action with status 0 and the combined
                                // list. For example, a missing vehicle and transporter id on road
                                // gives " Vehicle No/Trans Id field(s) can not be empty. ".
                                if (!(string.IsNullOrWhiteSpace(sTransValidates)))
                                {
                                    sTransValidates = sTransValidates + " field(s) can not be empty. ";
                                    return Json(new
                                    {
                                        status = 0,
                                        message = sTransValidates
                                    }, JsonRequestBehavior.AllowGet);
                                }

                                string SEInvoiceJSON;
                                // A blank IRN is rejected at the else branch below, because the
                                // e-Way Bill request is built around the IRN.
                                if (!(string.IsNullOrWhiteSpace(sEInvIrnNo1)))
                                {
                                    // Export vouchers with or without payment must carry a port
                                    // code that exists in the company's port master. The
                                    // comparison uses the trimmed code, and SEZ and deemed exports
                                    // skip this check.
                                    if (bType)
                                    {
                                        if (sEInvTranCatCode == "EXPWP" || sEInvTranCatCode == "EXPWOP")
                                        {
                                            string sPortCode = objHeader[0].ExportPort;
                                            if (string.IsNullOrWhiteSpace(sPortCode))
                                            {
                                                return Json(new
                                                {
                                                    status = 0,
                                                    message = "'Port Code' and Ship to details are mandatory for export transactions to generate e-Way Bill."
                                                }, JsonRequestBehavior.AllowGet);
                                            }
                                            else
                                            {
                                                if (!(objBLGen.IsPortCodeExists(iCompanyId, sPortCode.Trim())))
                                                {
                                                    return Json(new
                                                    {
                                                        status = 0,
                                                        message = "Port Code(" + sPortCode.Trim() + ") not exists."
                                                    }, JsonRequestBehavior.AllowGet);
                                                }
                                            }
                                        }
                                    }

                                    // Tran_Cat_Code
                                    sError = string.Empty;
                                    // Builds the request body from the IRN, the transport details,
                                    // the e-Invoice category code, the header rows, the export
                                    // flag and the transaction type.
                                    SEInvoiceJSON = objBLGST.GenerateEWaybillByIRNJSON(sEInvIrnNo1, EWBData, sEInvTranCatCode, objHeader, bType, iTrnType, ref sError);

                                }
                                else
                                {
                                    return Json(new
                                    {
                                        status = 0,
                                        message = "Irn can not be empty for e-Way Bill gennerate by IRN"
                                    }, JsonRequestBehavior.AllowGet);
                                }

                                eWayBillByIRN_Data objJsonData = new eWayBillByIRN_Data();

                                JavaScriptSerializer serializer = new JavaScriptSerializer();
                                sError = string.Empty;
                                string sEInvoiceJsonPath = string.Empty;

                                // The body is parsed back into the typed model so that the schema
                                // validator can check it before anything is sent.
                                objJsonData = serializer.Deserialize<eWayBillByIRN_Data>(SEInvoiceJSON);
                                SchemaValidator validator = new SchemaValidator();
                                SchemaResponse sresponse = validator.ValidateEWaybillByIRNSchema(objJsonData, ref sError);
                                // A schema failure returns status 4 with the path of the
                                // validator's log file. The path is taken only when running inside
                                // an ASP.NET application domain, and is empty otherwise.
                                if (!sresponse.result)
                                {
                                    if (HttpRuntime.AppDomainAppId != null)
                                    { sEInvoiceJsonPath = sresponse.logfilepath; }
                                    if (!string.IsNullOrEmpty(sError)) { FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [GSTTriggersController] GenerateEWayBillByIRN : Validate EInvoice Schema Error : " + sError); }

                                    return Json(new
                                    {
                                        status = 4,
                                        error_logs = sEInvoiceJsonPath
                                    }, JsonRequestBehavior.AllowGet);
                                }

                                string sFocusCDID = string.Empty;
                                // A CDID already cached in the session takes priority. Otherwise
                                // it is computed using the version flag. An empty value becomes 0,
                                // and non-numeric text makes Convert.ToInt64 throw.
                                if (Session["CDID"] != null)
                                {
                                    sFocusCDID = Session["CDID"].ToString();
                                }
                                else
                                {
                                    sFocusCDID = objBLGen.GETFocus_CDID(bValreNix_Version);
                                }
                                long iFocusCDID = string.IsNullOrEmpty(sFocusCDID) ? 0 : Convert.ToInt64(sFocusCDID);

                                // Builds the API header from the voucher identity and from the
                                // credentials chosen earlier, either the company's or the tag
                                // entity's. The action is set to EWAYBILL.
                                objEInvoiceAPI = new EInvoiceAPI();
                                objEInvoiceAPI.iFocusCDID = iFocusCDID;
                                objEInvoiceAPI.iVoucherType = iVoucherType;
                                objEInvoiceAPI.sVoucherNo = sVoucherNo;
                                objEInvoiceAPI.sCompanyCode = FConvert.CompanyCodeFromId(iCompanyId); ;
                                objEInvoiceAPI.sUserName = objEInvoice.sUserName;
                                objEInvoiceAPI.sPassword = objEInvoice.sPassword;
                                objEInvoiceAPI.sGSTIN = objEInvoice.sGSTIN;
                                objEInvoiceAPI.sAPIaction = EInvoiceAPIactions.EWAYBILL.ToString();


                                eInvGetGSTINDetails strGSTINDetails = new eInvGetGSTINDetails();
                                sError = string.Empty;
                                List<IDName> lstGSTIN = new List<IDName>();
                                // The GSTIN status lookup runs only for a GSTIN that is present
                                // and passes the format check.
                                if (!string.IsNullOrWhiteSpace(objEInvoiceAPI.sGSTIN))
                                {
                                    if (objBL.IsValidGSTIN(objEInvoiceAPI.sGSTIN.Trim())) { lstGSTIN.Add(new IDName() { ID = (int)Types.DestinationGstin, Name = objEInvoiceAPI.sGSTIN }); }
                                }

                                if (lstGSTIN.Count > 0)
                                {
                                    // Only a successful lookup can block the request. If the
                                    // lookup fails or returns no details, the check is skipped and
                                    // generation goes ahead.
                                    bool flag = objBLGST.EInvoiceGSTINAPI(objEInvoiceAPI, lstGSTIN[0].Name, ref strGSTINDetails, ref sError);
                                    if (flag)
                                    {
                                        if (strGSTINDetails != null)
                                        {
                                            // A block status of "B" stops generation with status 0
                                            // and names the GSTIN in the message.
                                            if (Convert.ToString(strGSTINDetails.BlkStatus) == "B")
                                            {
                                                return Json(new
                                                {
                                                    status = 0,
                                                    message = "EWayBill will not be generated for blocked User -" + lstGSTIN[0].Name
                                                }, JsonRequestBehavior.AllowGet);
                                            }
                                        }
                                    }
                                }





                                // Header, body and the stored e-Invoice data are wrapped into one
                                // serialized payload for the API call.
                                EInvoiceAPICall objEi = new EInvoiceAPICall();
                                objEi.sHeader = objEInvoiceAPI;
                                objEi.sBody = SEInvoiceJSON;
                                objEi.GenEInvData = GenEInvData;

                                string sAPIJSON = JsonConvert.SerializeObject(objEi);

                                // Times the API call. The result goes to a log file whose name
                                // carries the day in ddMMyyyy form, so that each day has its own
                                // log.
                                Stopwatch sw = new Stopwatch();
                                sw.Start();

                                // Calls the API in IRN mode with the serialized payload, passing
                                // the transport details as a named argument.
                                var emrData = EInvoiceAPICall(iCompanyId, (int)EInvoiceAPIgenEWaybill.IRN, sAPIJSON, 0, _EwbDtls: EWBData);
                                // Kept in the session for later requests.
                                Session["status_from"] = emrData.status_from;
                                TimeSpan ts = sw.Elapsed;
                                string sElapsedTime = String.Format("API execution time for INVOICE URL is {0:00}:{1:00}:{2:00}.{3}", ts.Hours, ts.Minutes, ts.Seconds, ts.Milliseconds);
                                FConvert.LogFile("ExecutionTime" + DateTime.Now.ToString("ddMMyyyy") + ".log", DateTime.Now.ToString() + " [GSTTriggersController] GenerateEWayBillByIRN : " + sElapsedTime ?? "");

                                // A status of 0 marks failure: the API message becomes the error
                                // text that the final check returns. Any other status keeps the
                                // API message as the success message.
                                iStatus = emrData.iStatus;
                                if (iStatus == 0)
                                {
                                    sError = emrData.message;
                                }
                                else
                                {
                                    sMessage = emrData.message;
                                    EInvoiceAPIResponse objErrorlog = emrData.EInvoiceAPIResponse;

                                    // A print grid is built only when the response reports an
                                    // e-Way Bill and includes its details. Otherwise the success
                                    // is returned with an empty grid.
                                    if (emrData.bEWayBill)
                                    {
                                        if (emrData.EWBResponse != null)
                                        {
                                            PrintEWB objEWayprint = new PrintEWB();
                                            EWBResponse objEWB = emrData.EWBResponse;

                                            // Two lookup lists are built by reusing one variable.
                                            // TransSupplyType maps sub-supply ids 1 to 12 to
                                            // reasons, and Document maps transport-mode ids 1 to 5
                                            // to mode names. An id outside these ranges makes the
                                            // [0] lookups below throw.
                                            List<IDName> TransSupplyType;
                                            List<IDName> Document;
                                            List<IDName> TransportMode = new List<IDName>();
                                            TransportMode.Add(new IDName() { ID = 1, Name = "Supply" }); ;
                                            TransportMode.Add(new IDName() { ID = 2, Name = "Import" }); ;
                                            TransportMode.Add(new IDName() { ID = 3, Name = "Export" }); ;
                                            TransportMode.Add(new IDName() { ID = 4, Name = "Job Work" }); ;
                                            TransportMode.Add(new IDName() { ID = 5, Name = "For Own Use" }); ;
                                            TransportMode.Add(new IDName() { ID = 6, Name = "Job work Returns" }); ;
                                            TransportMode.Add(new IDName() { ID = 7, Name = "Sales Return" }); ;
                                            TransportMode.Add(new IDName() { ID = 8, Name = "Others" }); ;
                                            TransportMode.Add(new IDName() { ID = 9, Name = "SKD/CKD/Lots" }); ;
                                            TransportMode.Add(new IDName() { ID = 10, Name = "Line Sales" }); ;
                                            TransportMode.Add(new IDName() { ID = 11, Name = "Recipient  Not Known" }); ;
                                            TransportMode.Add(new IDName() { ID = 12, Name = "Exhibition or Fairs" }); ;
                                            TransSupplyType = TransportMode;
                                            TransportMode = new List<IDName>();
                                            TransportMode.Add(new IDName() { ID = 1, Name = "Road" }); ;
                                            TransportMode.Add(new IDName() { ID = 2, Name = "	Rail" }); ;
                                            TransportMode.Add(new IDName() { ID = 3, Name = "	Air" }); ;
                                            TransportMode.Add(new IDName() { ID = 4, Name = "	Ship" }); ;
                                            TransportMode.Add(new IDName() { ID = 5, Name = "	inTransit" }); ;
                                            Document = TransportMode;
                                            //Generated_By,GSTIN_of_Supplier
                                            string Generated_By = string.Empty;
                                            string GSTIN_of_Supplier = string.Empty;
                                            // Rebuilds the voucher's e-Way Bill JSON for printing
                                            // and returns Generated_By and the supplier GSTIN by
                                            // reference. A result that is empty or contains ".log"
                                            // is not parsed, and no print grid is produced.
                                            string sEWBJson = GenerateEWBJson(iCompanyId, false, iVoucherType, sVoucherNo, iAccountCode, iSubLedgerCode, true, true, ref Generated_By, ref GSTIN_of_Supplier);
                                            if (!string.IsNullOrWhiteSpace(sEWBJson) && !sEWBJson.Contains(".log"))
                                            {
                                                JObject EWBJSON = JObject.Parse(sEWBJson);
                                                // Printing also requires an e-Way Bill number in the
                                                // response.
                                                if (objEWB.EwbNo != null && objEWB.EwbNo != "")
                                                {
                                                    sError = string.Empty;

                                                    // The HSN count for the voucher, taken from the
                                                    // database, decides the "+n" suffix on the printed
                                                    // HSN code further down.
                                                    int iHsnCount = objBLGST.GetEINVEWBHSNCount(iCompanyId, objPref, iVoucherType, sVoucherNo, ref sError);

                                                    objEWayprint.EWay_Bill_no = Convert.ToString(objEWB.EwbNo);
                                                    objEWayprint.EWay_Bill_Date = objEWB.EwbDt;
                                                    objEWayprint.IRNNumber = sEInvIrnNo1; // IRN
                                                    objEWayprint.AckNo = sEInvIrnAckNo; // acknowledgement number
                                                    objEWayprint.AckDt = sEInvIrnAckDate; // acknowledgement date               
                                                    // When the response has no distance, the requested
                                                    // ApproxKM is printed instead.
                                                    if (string.IsNullOrWhiteSpace(objEWB.Distance))
                                                    {
                                                        objEWB.Distance = Convert.ToString(EWBData.Distance);
                                                    }
                                                    // When transMode is present, Valid From shows the
                                                    // bill date with the distance: a date D and 120 give
                                                    // "D[120Kms]". Without a mode, Part B is missing,
                                                    // and the bill is marked as not valid for movement
                                                    // with transDistance.
                                                    if (!(string.IsNullOrWhiteSpace(Convert.ToString(EWBJSON["transMode"]))))
                                                    {
                                                        if (!string.IsNullOrWhiteSpace(objEWB.Distance))
                                                        {
                                                            objEWayprint.Valid_From = objEWB.EwbDt + "[" + objEWB.Distance + "Kms]";
                                                        }
                                                        else
                                                        {
                                                            objEWayprint.Valid_From = objEWB.EwbDt;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        objEWayprint.Valid_From = " Not valid for Movement as Part B is not entered" + " [" + Convert.ToString(EWBJSON["transDistance"]) + "Kms]";
                                                    }
                                                    objEWayprint.Entered_Date = objEWB.EwbDt;
                                                    if (!string.IsNullOrEmpty(objEWB.EwbValidTill))
                                                    {
                                                        objEWayprint.Valid_To = objEWB.EwbValidTill;
                                                    }
                                                    // Joins the generator's name with the trade name of
                                                    // the sender. The supplier GSTIN line deliberately
                                                    // prints the same combined text.
                                                    objEWayprint.Generated_By = Generated_By.ToString() + "," + EWBJSON["fromTrdName"].ToString();
                                                    objEWayprint.GSTIN_of_Supplier = objEWayprint.Generated_By;

                                                    // Supplier Details
                                                    string Place_of_Dispatch = objBLGen.GetStatename(Convert.ToInt32(EWBJSON["fromStateCode"]));
                                                    string Place_of_Delivery = objBLGen.GetStatename(Convert.ToInt32(EWBJSON["toStateCode"]));
                                                    if (Convert.ToInt32(EWBJSON["transactionType"]) == 3 || Convert.ToInt32(EWBJSON["transactionType"]) == 4)
                                                    {
                                                        Place_of_Dispatch = objBLGen.GetStatename(Convert.ToInt32(EWBJSON["actFromStateCode"]));
                                                    }
                                                    if (!string.IsNullOrEmpty(Place_of_Dispatch))
                                                    {
                                                        // A state name with a dash keeps only its second
                                                        // segment, upper-cased. For example, "AB-Name"
                                                        // becomes "NAME", and anything after a second dash
                                                        // is dropped.
                                                        if (Place_of_Dispatch.IndexOf("-") > -1)
                                                        {
                                                            string[] spSTR = Place_of_Dispatch.Split(new string[] { "-" }, StringSplitOptions.None);
                                                            Place_of_Dispatch = spSTR[1].ToUpper();
                                                        }
                                                    }
                                                    if (Convert.ToInt32(EWBJSON["transactionType"]) == 2 || Convert.ToInt32(EWBJSON["transactionType"]) == 4)
                                                    {
                                                        Place_of_Delivery = objBLGen.GetStatename(Convert.ToInt32(EWBJSON["actToStateCode"]));
                                                    }
                                                    else { Place_of_Delivery = objBLGen.GetStatename(Convert.ToInt32(EWBJSON["actToStateCode"])); }
                                                    if (!string.IsNullOrEmpty(Place_of_Delivery))
                                                    {
                                                        if (Place_of_Delivery.IndexOf("-") > -1)
                                                        {
                                                            string[] spSTR = Place_of_Delivery.Split(new string[] { "-" }, StringSplitOptions.None);
                                                            Place_of_Delivery = spSTR[1].ToUpper();
                                                        }
                                                    }
                                                    objEWayprint.FromPlace = EWBJSON["fromPlace"].ToString();
                                                    // Place lines take the form "place,STATE-pincode".
                                                    // The recipient line is "GSTIN,trade name".
                                                    objEWayprint.Place_of_Dispatch = EWBJSON["fromPlace"].ToString() + "," + Place_of_Dispatch + "-" + EWBJSON["fromPincode"].ToString();
                                                    objEWayprint.GSTIN_of_Recipient = EWBJSON["toGstin"].ToString() + "," + EWBJSON["toTrdName"].ToString();
                                                    objEWayprint.Place_of_Delivery = EWBJSON["toPlace"].ToString() + "," + Place_of_Delivery + "-" + EWBJSON["toPincode"].ToString();
                                                    objEWayprint.Document_No = EWBJSON["docNo"].ToString();
                                                    objEWayprint.Document_Date = EWBJSON["docDate"].ToString();
                                                    // Transaction types 1 to 4 map to their printed
                                                    // labels, and any other value prints as empty.
                                                    objEWayprint.Transaction_Type = Convert.ToInt32(EWBJSON["transactionType"]) == 1 ? "Regular" : Convert.ToInt32(EWBJSON["transactionType"]) == 2 ? "Bill To-Ship To" : Convert.ToInt32(EWBJSON["transactionType"]) == 3 ? "Bill From-Ship From" : Convert.ToInt32(EWBJSON["transactionType"]) == 4 ? "Combination of 2 and 3" : "";

                                                    objEWayprint.Value_of_Goods = string.Format("{0:0.00}", EWBJSON["totInvValue"].ToString()); // Total Invoice value						
                                                    // The reason reads direction, then sub-supply name,
                                                    // then any description for type 8. For example, "O"
                                                    // with 1 gives "Outward - Supply", and "I" with 8
                                                    // and "Samples" gives "Inward - Others - Samples".
                                                    if (Convert.ToInt32(EWBJSON["subSupplyType"]) == 8 && !string.IsNullOrWhiteSpace(Convert.ToString(EWBJSON["subSupplyDesc"])))
                                                    {
                                                        objEWayprint.Reason_for_Transportation = (Convert.ToString(EWBJSON["supplyType"]) == "O" ? "Outward" : Convert.ToString(EWBJSON["supplyType"]) == "I" ? "Inward" : "") + " - " + TransSupplyType.Where(x => x.ID == Convert.ToInt32(EWBJSON["subSupplyType"])).ToList()[0].Name + " - " + Convert.ToString(EWBJSON["subSupplyDesc"]);
                                                    }
                                                    else
                                                    {
                                                        objEWayprint.Reason_for_Transportation = (Convert.ToString(EWBJSON["supplyType"]) == "O" ? "Outward" : Convert.ToString(EWBJSON["supplyType"]) == "I" ? "Inward" : "") + " - " + TransSupplyType.Where(x => x.ID == Convert.ToInt32(EWBJSON["subSupplyType"])).ToList()[0].Name;
                                                    }
                                                    objEWayprint.Entered_By = Generated_By.ToString();
                                                    // The vehicle and the transport document are joined
                                                    // with " & ". Vehicle only gives V. Document only
                                                    // gives "No & Date". Both give "V & No & Date".
                                                    string sTransDocs = string.Empty;
                                                    if (!(string.IsNullOrWhiteSpace(Convert.ToString(EWBJSON["vehicleNo"]))))
                                                    {
                                                        sTransDocs = Convert.ToString(EWBJSON["vehicleNo"]);
                                                    }
                                                    if (!(string.IsNullOrWhiteSpace(Convert.ToString(EWBJSON["transDocNo"]))))
                                                    {
                                                        sTransDocs = string.IsNullOrWhiteSpace(sTransDocs) ? Convert.ToString(EWBJSON["transDocNo"]) + " & " + Convert.ToString(EWBJSON["transDocDate"]) : sTransDocs + " & " + Convert.ToString(EWBJSON["transDocNo"]) + " & " + Convert.ToString(EWBJSON["transDocDate"]);
                                                    }
                                                    objEWayprint.Veh_No_or_Transdoc_No = sTransDocs;
                                                    // Items are sorted by taxable amount, largest first,
                                                    // and the first HSN is printed. Codes shorter than 4
                                                    // characters gain one leading zero, so "998" becomes
                                                    // "0998". An empty item list makes the [0] access
                                                    // throw.
                                                    List<HSNCode> CompanyHsos = EWBJSON["itemList"].ToObject<List<HSNCode>>();
                                                    CompanyHsos = CompanyHsos.OrderByDescending(x => x.taxableAmount).ToList();
                                                    string sfhsncode = CompanyHsos[0].hsnCode.Length < 4 ? "0" + CompanyHsos[0].hsnCode : CompanyHsos[0].hsnCode;
                                                    // The database HSN count takes priority when it is
                                                    // above 1. Otherwise the item count is used. For
                                                    // example, 3 gives "0998 - ( + 2)" and 1 gives
                                                    // "0998".
                                                    if (iHsnCount > 1)
                                                    {
                                                        objEWayprint.HSNCode = iHsnCount > 1 ? sfhsncode + " - ( + " + (iHsnCount - 1) + ")" : sfhsncode;
                                                    }
                                                    else
                                                    {
                                                        objEWayprint.HSNCode = CompanyHsos.Count > 1 ? sfhsncode + " - ( + " + (CompanyHsos.Count - 1) + ")" : sfhsncode;
                                                    }
                                                    if (!string.IsNullOrEmpty(EWBJSON["transMode"].ToString()))
                                                    {
                                                        // The numeric transMode is mapped to its printed
                                                        // name through the Document list.
                                                        objEWayprint.Mode = Document.Where(x => x.ID == Convert.ToInt32(EWBJSON["transMode"])).ToList()[0].Name;
                                                    }
                                                    objEWayprint.CEWBNo = "-";
                                                    objEWayprint.MultiVehicleInfo = "-";
                                                    // Prints "id & name" when both are present,
                                                    // otherwise whichever one exists. When both are
                                                    // empty, Transporter is not set.
                                                    if (!string.IsNullOrEmpty(EWBJSON["transporterId"].ToString()) && !string.IsNullOrEmpty(EWBJSON["transporterName"].ToString()))
                                                    {
                                                        objEWayprint.Transporter = EWBJSON["transporterId"].ToString() + " & " + EWBJSON["transporterName"].ToString();
                                                    }
                                                    else if (!string.IsNullOrEmpty(EWBJSON["transporterId"].ToString()))
                                                    {
                                                        objEWayprint.Transporter = EWBJSON["transporterId"].ToString();
                                                    }
                                                    else if (!string.IsNullOrEmpty(EWBJSON["transporterName"].ToString()))
                                                    {
                                                        objEWayprint.Transporter = EWBJSON["transporterName"].ToString();
                                                    }

                                                    // The formatted grid is kept only in sPrintGrid and
                                                    // reaches the session at the end of the action.
                                                    sPrintGrid = GenerateOnlinePrint(objEWayprint);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // No e-Invoice header rows were found. The iStatus set by
                                // GetEInvoiceData decides the response.
                                FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [GSTTriggersController] GenerateEWayBillByIRN : e-Invoice Voucher view data not exists.");
                            }

                            // On failure the error text becomes the message. Text longer than 700
                            // characters is moved to Session["eInvErrMsg"], and the response
                            // carries the literal "empty" in its place.
                            if (iStatus == 0)
                            {
                                sMessage = sError;
                                if (sError.Length > 700) { Session["eInvErrMsg"] = sError; sMessage = "empty"; }
                            }
                        }
                    }
                }
            }
            // PrintGrid is overwritten on every path that reaches this point, with an empty string
            // when nothing was printed. The early returns above leave the earlier session value in
            // place.
            Session["PrintGrid"] = sPrintGrid;
            return Json(new { status = iStatus, message = sMessage }, JsonRequestBehavior.AllowGet);
        }
        #endregion
    }
}
