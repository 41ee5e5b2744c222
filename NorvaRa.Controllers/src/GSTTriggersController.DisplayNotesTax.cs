/*
 * Looks up the sales or purchase invoice that a credit or debit note is being raised against, and
 * returns that invoice's tax details, a note supply type code and its product units as JSON. The
 * posted voucher JSON supplies the header fields; its sub-ledger or tag (department) field values
 * decide how the invoice is matched and which home state is used. An invoice number given as
 * "ABBR:NUMBER" is resolved directly. A bare number is searched, and when it matches several
 * vouchers the action either takes the first current-year match or returns HTML table rows so the
 * user can pick one. The found invoice is then checked against the selected sub-ledger or book.
 * Its supply type is derived from the GST section mapped to its voucher type. Results and errors
 * are always returned as JSON, with a placeholder row and a message in place of an exception.
 */
using DocumentFormat.OpenXml.Drawing;
using DocumentFormat.OpenXml.Vml;
using FControls;
using Focus.Common.DataStructs;
using DradeVel.BL;
using DradeVel.DataStructs;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO.Compression;
using System.Linq;
using System.Web.Mvc;
using static DradeVel.BL.BL_General;
using System.Web;
using Focus.TranSettings.DataStructs;
using DradeVel.IXVEBEX;
using static DradeVel.BL.GetiYearID;


namespace NorvaRa.Controllers
{
    public partial class GSTTriggersController : Controller
    {
        [HttpPost]
        [ValidateInput(false)]
        public ActionResult DisplayNotesTax(string sInvoiceNo, int CompID, int iVoucherType, int iBook, string objVoucher, bool bNewPopup = false)
        {

            // The company id is written to session state on every call, including those that
            // return early.
            Session["CompanyId"] = CompID;

            bool IsLiteVoucher = false;
            bool IsSubLedger = false;
            BL_Registry objRegistry = new BL_Registry();
            string msg = string.Empty;
            string errmsg = string.Empty;
            // Products of the matched invoice, returned as productList with their UnitId filled in
            // near the end.
            List<ItemUnit> products = new List<ItemUnit>();
            List<ClsNotesTaxRates> lstData = new List<ClsNotesTaxRates>();

            // The list serialized as DataTable; every path that returns DataTable puts either one
            // real row or one zero-filled placeholder row in it.
            List<ClsNotesTaxRates> lstServiceDetails = new List<ClsNotesTaxRates>();
            // Loaded before any checks run, but used only to look up the product name of the
            // matched invoice.
            List<ItemUnit> objProds = objBlWGen.GetProductsNotinGroup();
            // Holds the invoice number in its "ABBR:NUMBER" form once it is resolved; that form,
            // not the typed number, goes back to the client as sInvioceNo.
            string Multiplevoucherinvoice = string.Empty;
            // Stays 0 unless the header carries a sub-ledger field; 0 means no sub-ledger is
            // selected, which is rejected later if an invoice is found in sub-ledger mode.
            int iTaggedLedger_SubLedgerId = 0;
            string sSubLedgerMasterName = string.Empty;


            // With an empty invoice number nothing is looked up, and the final return sends an
            // empty DataTable, an empty message and an empty product list.
            if (sInvoiceNo != "")
            {
                int year = Focus.Common.DataStructs.FConvert.GetYearId(CompID);
                // The result is assigned to the controller field objPref, which the tag, state and
                // note-type steps below read.
                objPref = objBLPreferences.GetPreferencesDetails(CompID, year, ref errmsg);
                // When the preference says invoice numbers are not validated, the typed number is
                // echoed back in a zero-valued row with the "NoValidation" message, and no voucher
                // parsing or lookup happens.
                if (objPref.bInvNoValidate)
                {
                    lstServiceDetails.Add(new ClsNotesTaxRates { sInvioceNo = sInvoiceNo, sInvoiceDate = DateTime.Now.ToShortDateString(), dInvoiceValue = 0, iStateCode = 0, iBusinessTypes = 0, CGST = 0, SGST = 0, IGST = 0, Cess = 0 });
                    return Json(new { DataTable = lstServiceDetails, message = "NoValidation" });
                }
                int iDepartmentId = 0;
                if (!string.IsNullOrWhiteSpace(objVoucher))
                {

                    // Null JSON values are skipped, so properties missing from the posted voucher
                    // keep their default values.
                    MetaDataVoucher objResult = (MetaDataVoucher)JsonConvert.DeserializeObject(objVoucher, typeof(MetaDataVoucher),
                    new JsonSerializerSettings
                    {
                        NullValueHandling = NullValueHandling.Ignore
                    });
                    // If deserialization yields null, DataTable stays empty and only the product
                    // step below runs, over an empty list.
                    if (objResult != null)
                    {
                        // The first header entry is treated as the voucher's own header (it
                        // carries LiteVersion). The remaining entries are field name/value pairs,
                        // and null entries among them are dropped so the name lookups below cannot
                        // hit them.
                        Header objHdr = objResult.data.header.ToList()[0];
                        List<Header> lstHeaderFldValues = objResult.data.header.ToList().Skip(1).ToList();
                        lstHeaderFldValues = lstHeaderFldValues.Where(x => x != null).ToList();
                        string sMasterName = string.Empty;
                        IsLiteVoucher = objHdr.LiteVersion;
                        // The lite flag is kept in session as well as in IsLiteVoucher, which
                        // later decides whether taxpayer types override business types.
                        Session["bValreNix_Version"] = IsLiteVoucher;
                        errmsg = string.Empty;
                        bool IsSubLedgerGstEnabled = objBLGen.IsSubLedgerEnabledOnGST(CompID);
                        if (IsSubLedgerGstEnabled)
                        {
                            IsSubLedger = true;
                            // The sub-ledger master's display name is used as the header field
                            // name whose value is the selected sub-ledger id.
                            sSubLedgerMasterName = objTriggers.GetMasterName(CompID, 50, ref errmsg);
                            List<Header> lstheader = lstHeaderFldValues.Where(x => x.sFieldName == sSubLedgerMasterName).ToList();
                            // If the header has no field of that name, the id stays 0 and the
                            // method continues. A field that is present but holds a value of 0 or
                            // less is rejected at once.
                            if (lstheader.Count > 0)
                            {
                                iTaggedLedger_SubLedgerId = Convert.ToInt32(lstheader[0].FieldValue);
                                if (!(iTaggedLedger_SubLedgerId > 0))
                                {
                                    lstServiceDetails.Add(new ClsNotesTaxRates { sInvioceNo = "", sInvoiceDate = DateTime.Now.ToShortDateString(), dInvoiceValue = 0, iStateCode = 0, iBusinessTypes = 0, CGST = 0, SGST = 0, IGST = 0, Cess = 0 });
                                    return Json(new { DataTable = lstServiceDetails, message = "Sub Legder is not selected." });

                                }
                            }
                        }
                        errmsg = string.Empty;
                        // Masters info is only needed to give the tag master its display name; a
                        // null result is replaced by an empty list so the lookups below don't
                        // fail.
                        List<IdNameTag> MastersLst = objBLGen.GetMastersInfo(CompID, ref errmsg);
                        if (MastersLst == null)
                        {
                            MastersLst = new List<IdNameTag>();
                        }
                        string sTagLedgerTable = objBLGen.GetMasterTableName(CompID, objPref.iTag, ref errmsg);
                        // Fallback tag field name: the table name's text after its last
                        // underscore, e.g. "abc_Branch" gives "Branch". A null table name gives
                        // null and the block below is skipped.
                        string sTagName = sTagLedgerTable?.Substring(sTagLedgerTable.LastIndexOf("_") + 1);
                        if (!string.IsNullOrEmpty(sTagLedgerTable))
                        {
                            // A configured master name for objPref.iTag overrides that fallback,
                            // because header fields are keyed by display name.
                            if (MastersLst.Where(x => x.ID == objPref.iTag).Count() > 0)
                            {
                                sTagName = MastersLst.Where(x => x.ID == objPref.iTag).ToList()[0].Name;
                            }
                            // The header value under the tag name becomes iDepartmentId; if no
                            // such field exists it stays 0.
                            List<Header> lstTag = lstHeaderFldValues.Where(x => x.sFieldName == sTagName).ToList();
                            if (lstTag.Count > 0)
                            {
                                iDepartmentId = Convert.ToInt32(lstTag[0].FieldValue);
                            }
                        }
                        // The home state id defaults to -1 and is only resolved when bCrDrNewPopup
                        // is set. With -1, any real invoice state code counts as different, so the
                        // B2C split below then depends only on the invoice value.
                        int iMEStateId = -1;
                        if (DradeVel.BL.BL_General.bCrDrNewPopup && objPref != null)
                        {
                            // The order of checks picks the state. With iCDId > 0 and a tag
                            // configured, the state comes from the tag master's record for the
                            // selected department, and stays -1 when no department was picked. In
                            // every other case it is the preference's iStateName.
                            if (objPref.iCDId > 0)
                            {
                                if (objPref.iTag > 0)
                                {
                                    if (iDepartmentId > 0)
                                    {
                                        iMEStateId = objBLGen.GetMEPOSMasterId(CompID, objPref.iTag, iDepartmentId, ref errmsg);
                                    }
                                }
                                else
                                {
                                    iMEStateId = objPref.iStateName;
                                }
                            }
                            else
                            {
                                iMEStateId = objPref.iStateName;
                            }
                        }

                        string VType_Invoice = sInvoiceNo;
                        int iVType = 0;
                        // A prefixed number such as "SI:0045" is split into the abbreviation "SI",
                        // which resolves to iVType, and the number "0045". The existence check
                        // gets the full string and the product lookup gets the bare number.
                        if (sInvoiceNo.Contains(":"))
                        {
                            string voucheraby = sInvoiceNo.Substring(0, sInvoiceNo.IndexOf(":"));
                            VType_Invoice = sInvoiceNo.Substring(sInvoiceNo.IndexOf(":") + 1);
                            iVType = objTriggers.GetVoucherTypebyAbbr(voucheraby, CompID);
                            Multiplevoucherinvoice = sInvoiceNo;
                            lstData = objTriggers.VoucherInvoiceNoExistorNot(sInvoiceNo, CompID, iVoucherType, ref msg);

                            products = objBLGen.GetInvoiceProductsUnits(CompID, iVType, VType_Invoice, year);
                        }
                        else
                        {
                            // A bare number is searched by book and sub-ledger id. Each match's
                            // sInvoiceNo is then taken to be in "ABBR:NUMBER" form and split at
                            // its colon like the prefixed case.
                            List<DradeVel.DataStructs.ClsReturnsTax> objData = objTriggers.GetDetailsByVTForSI(CompID, -1, -1, sInvoiceNo, null, "", ref errmsg, iBook, iTaggedLedger_SubLedgerId);
                            // No match only sets the message. lstData stays empty, so a
                            // placeholder row and this message are returned at the end.
                            if (objData.Count == 0)
                            {
                                msg = "Invoice No ' " + sInvoiceNo + " ' is not exist.";
                            }

                            if (objData.Count == 1)
                            {
                                Multiplevoucherinvoice = objData[0].sInvoiceNo;
                                lstData = objTriggers.VoucherInvoiceNoExistorNot(objData[0].sInvoiceNo, CompID, iVoucherType, ref msg);
                                string voucheraby = objData[0].sInvoiceNo.Substring(0, objData[0].sInvoiceNo.IndexOf(":"));
                                VType_Invoice = objData[0].sInvoiceNo.Substring(objData[0].sInvoiceNo.IndexOf(":") + 1);
                                iVType = objTriggers.GetVoucherTypebyAbbr(voucheraby, CompID);
                                products = objBLGen.GetInvoiceProductsUnits(CompID, iVType, VType_Invoice, year);
                            }

                            // For several matches, the new popup takes the current year's match
                            // with the lowest voucher type id. If no current-year match exists,
                            // lstData stays empty and the placeholder row is returned.
                            if (objData.Count > 1)
                            {
                                if (bNewPopup)
                                {
                                    objData = objData.Where(x => x.iYearID == year).OrderBy(x => x.iVType).ToList();
                                    if (objData.Count > 0)
                                    {

                                        Multiplevoucherinvoice = objData[0].sInvoiceNo;
                                        lstData = objTriggers.VoucherInvoiceNoExistorNot(objData[0].sInvoiceNo, CompID, iVoucherType, ref msg);
                                        string voucheraby = objData[0].sInvoiceNo.Substring(0, objData[0].sInvoiceNo.IndexOf(":"));
                                        VType_Invoice = objData[0].sInvoiceNo.Substring(objData[0].sInvoiceNo.IndexOf(":") + 1);
                                        iVType = objTriggers.GetVoucherTypebyAbbr(voucheraby, CompID);
                                        products = objBLGen.GetInvoiceProductsUnits(CompID, iVType, VType_Invoice, year);
                                    }
                                }
                                else
                                {
                                    // Otherwise the matches are rendered as HTML table rows for
                                    // the user to choose from, and nothing further is resolved in
                                    // this call.
                                    string td = string.Empty;
                                    var idno = 1;
                                    // curryear is the calendar year of the company's accounting
                                    // year start, used to label vouchers from other years.
                                    int curryear = objBLDate.IntToDate(objBLGen.GetAccountingYear(CompID)).Year;
                                    if (objData.Count > 0)
                                    {

                                        for (int j = 0; j < objData.Count; j++)
                                        {
                                            // A match from another year id is labelled with its
                                            // year range by counting back from curryear. A row two
                                            // year ids behind gets prevyear = curryear - 2 and a
                                            // suffix "(prevyear-prevyear+1)", and is flagged
                                            // bIsPrevAccYear = 1.
                                            if (objData[j].iYearID != DradeVel.BL.GetiYearID.iYearID)
                                            {
                                                int prevyear = curryear - (DradeVel.BL.GetiYearID.iYearID - objData[j].iYearID);
                                                objData[j].VoucherType = objData[j].VoucherType + " (" + prevyear + "-" + (prevyear + 1) + ")";
                                                objData[j].bIsPrevAccYear = 1;
                                            }
                                        }

                                    }

                                    foreach (ClsReturnsTax row in objData)
                                    {
                                        // The date defaults to today as zero-padded dd/MM/yyyy and
                                        // is replaced by the voucher's own date when iDate is
                                        // positive.
                                        string Invoice_date = (DateTime.Now.Day.ToString().Length == 1 ? "0" + DateTime.Now.Day.ToString() : DateTime.Now.Day.ToString()) + "/" + (DateTime.Now.Month.ToString().Length == 1 ? "0" + DateTime.Now.Month.ToString() : DateTime.Now.Month.ToString()) + "/" + DateTime.Now.Year;
                                        if (row.iDate > 0)
                                        {
                                            Date dDate = objBLDate.IntToDate(row.iDate);
                                            Invoice_date = dDate.ToString("dd/MM/yyyy");
                                        }
                                        // Rows flagged as previous-year get a highlighted
                                        // background.
                                        td = td + "<tr style='" + (row.bIsPrevAccYear == 1 ? "background-color:#ffe5b4 !important;" : "") + "'>";
                                        // Each row's element ids share a suffix numbered from 1
                                        // (checkboxrb1, txtRBInvNo1, ...), so the checkbox and its
                                        // hidden cells can be paired by number. Text values are
                                        // HTML-encoded before they are concatenated in.
                                        td = td + "<td class='tableTd' style='text-align: center;vertical-align: middle;'><input name='chkselect' type='checkbox' onclick='funcheck(this)' id='checkboxrb" + idno + "' /></td>";
                                        td = td + "<td id='txtRBInvNo" + idno + "' class='voucherabbr' hidden>" + HttpUtility.HtmlEncode(row.sInvoiceNo) + "</td>";
                                        td = td + "<td id='txtRBInvDate" + idno + "' hidden>" + HttpUtility.HtmlEncode(Invoice_date) + "</td>";
                                        td = td + "<td id='txtRBVName" + idno + "'>" + HttpUtility.HtmlEncode(row.VoucherType) + "</td>";
                                        // The amount uses invariant culture with two decimals, so
                                        // the separator is always '.' whatever the server culture
                                        // is.
                                        td = td + "<td id='txtRBAmount" + idno + "'>" + row.dAmount.ToString("F02", CultureInfo.InvariantCulture) + "</td>";
                                        td = td + "<td id='txtRBVType" + idno + "' hidden>" + row.iVType + "</td>";
                                        td = td + "<td id='txtRBYearId" + idno + "' hidden>" + row.iYearID + "</td>";
                                        td = td + "<td id='txtRBPrevYear" + idno + "' hidden>" + row.bIsPrevAccYear + "</td>";

                                        td = td + "</tr>";
                                        idno = idno + 1;
                                    }
                                    // This response carries resBody in place of DataTable and
                                    // productList. The message text is what sets it apart from the
                                    // other response shapes.
                                    return Json(new { resBody = td, message = "If Multipl Vouchers" });
                                }
                            }

                        }
                        // Only the first matched row is validated and returned; any further rows
                        // in lstData are ignored.
                        if (lstData.Count() > 0)
                        {
                            if (IsSubLedger)
                            {
                                // The message is cleared first, so a message left by the lookup
                                // does not block a valid match; only the two sub-ledger checks can
                                // set it here.
                                msg = string.Empty;
                                if (iTaggedLedger_SubLedgerId > 0)
                                {
                                    // In sub-ledger mode the invoice must belong to the selected
                                    // sub-ledger. Without sub-ledger mode it must instead belong
                                    // to the selected book (customer or vendor), checked in the
                                    // else branch.
                                    if (iTaggedLedger_SubLedgerId != lstData[0].iSubLedger)
                                    {
                                        msg = "Invoice number " + sInvoiceNo + " is not respective to selected Sub Ledger master.";
                                    }
                                }
                                else
                                {
                                    msg = "Sub Legder is not selected.";

                                }
                                if (!(string.IsNullOrWhiteSpace(msg)))
                                {
                                    lstServiceDetails.Add(new ClsNotesTaxRates { sInvioceNo = "", sInvoiceDate = DateTime.Now.ToShortDateString(), dInvoiceValue = 0, iStateCode = 0, iBusinessTypes = 0, CGST = 0, SGST = 0, IGST = 0, Cess = 0 });
                                    return Json(new { DataTable = lstServiceDetails, message = msg });
                                }
                            }
                            else
                            {
                                if (!(iBook == lstData[0].iBook))
                                {
                                    lstServiceDetails.Add(new ClsNotesTaxRates { sInvioceNo = "", sInvoiceDate = DateTime.Now.ToShortDateString(), dInvoiceValue = 0, iStateCode = 0, iBusinessTypes = 0, CGST = 0, SGST = 0, IGST = 0, Cess = 0 });
                                    msg = "Invoice number " + sInvoiceNo + " is not respective to selected customer/Vendor.";
                                    return Json(new { DataTable = lstServiceDetails, message = msg });
                                }
                            }

                            string ReverseCharge = "No";
                            string NoteSupplyType = "";
                            int iReverseCharges = 0;
                            int iNoteSupplyType = 0;
                            List<VoucherMapping> objVoucherMappingList = objBLPreferences.GetSectionsDataforExcelUpload(CompID, ref errmsg);
                            // iVType is only positive when an abbreviation was resolved, so the
                            // supply type is derived only then. Otherwise, or when no section
                            // mapping exists for the type, NoteSupplyType stays empty and its code
                            // is 0.
                            if (iVType > 0)
                            {
                                // With exactly one section mapped to the voucher type, that
                                // section decides the type. Any non-empty section other than B2B,
                                // B2C and EXP yields "Regular".
                                if (objVoucherMappingList.Where(x => x.iVoucherType == iVType).Count() == 1)
                                {
                                    string sSectionName = objVoucherMappingList.Where(x => x.iVoucherType == iVType).ToList()[0].sSectionName;
                                    if (!string.IsNullOrEmpty(sSectionName))
                                    {
                                        NoteSupplyType = "Regular";
                                        if (sSectionName == "B2B")
                                        {
                                            NoteSupplyType = "Regular";
                                        }
                                        else if (sSectionName == "B2C")
                                        {
                                            // A B2C invoice becomes B2CL only when its state
                                            // differs from the home state and its value is above
                                            // 250000 or below -250000. For example, another state
                                            // with value 300000 gives B2CL; the same state with
                                            // any value gives B2CS.
                                            if (lstData[0].iStateCode != iMEStateId && (lstData[0].dInvoiceValue > 250000 || lstData[0].dInvoiceValue < -250000))
                                            {
                                                NoteSupplyType = "B2CL";
                                            }
                                            else
                                            {
                                                NoteSupplyType = "B2CS";
                                            }
                                        }
                                        else if (sSectionName == "EXP")
                                        {
                                            // Condition text for the current year's header table
                                            // selects this voucher type and number, with single
                                            // quotes in the number doubled for the SQL literal.
                                            string Conditions = "tCore_Header_" + GetiYearID.iYearID + ".iVoucherType = " + iVType + " and tCore_Header_" + GetiYearID.iYearID + ".sVoucherNo = '" + VType_Invoice.Replace("'", "''") + "'";
                                            // For an EXP section the export type comes from the
                                            // first adjusted-invoice row; with no rows
                                            // NoteSupplyType stays "Regular".
                                            List<DradeVel.DataStructs.AdjustedInvoiceData> lstAdjustedInvoices = objBLPreferences.GetCNDNAdjustedInvoiceData(1, true, iVType, Conditions, ref errmsg, CompID);
                                            if (lstAdjustedInvoices.Count > 0)
                                            {
                                                NoteSupplyType = lstAdjustedInvoices[0].ExcelExportType;
                                            }
                                        }
                                    }
                                }
                                else if (objVoucherMappingList.Where(x => x.iVoucherType == iVType).Count() > 0)
                                {
                                    bool bBTypeselection = objVoucherMappingList.Where(x => x.iVoucherType == iVType).ToList()[0].bBTypeselection;
                                    if (!bBTypeselection)
                                    {
                                        List<DradeVel.DataStructs.AdjustedInvoiceData> lstAdjustedInvoices = new List<DradeVel.DataStructs.AdjustedInvoiceData>();

                                        string Conditions = "tCore_Header_" + GetiYearID.iYearID + ".iVoucherType = " + iVType + " and tCore_Header_" + GetiYearID.iYearID + ".sVoucherNo = '" + VType_Invoice.Replace("'", "''") + "'";
                                        if (objVoucherMappingList.Where(x => x.iVoucherType == iVType && x.sSectionName == "EXP").Count() > 0)
                                        {
                                            lstAdjustedInvoices = objBLPreferences.GetCNDNAdjustedInvoiceData(0, true, iVType, Conditions, ref errmsg, CompID);
                                        }
                                        else
                                        {
                                            lstAdjustedInvoices = objBLPreferences.GetCNDNAdjustedInvoiceData(0, false, iVType, Conditions, ref errmsg, CompID);
                                        }
                                        if (lstAdjustedInvoices.Count > 0)
                                        {
                                            string strBusinessType = lstAdjustedInvoices[0].BusinessType;
                                            if (strBusinessType == "B2B")
                                            {
                                                // A B2B invoice of type "Deemed Exp" takes its
                                                // export type instead of "Regular".
                                                if (lstAdjustedInvoices[0].InvType == "Deemed Exp")
                                                {
                                                    NoteSupplyType = lstAdjustedInvoices[0].ExcelExportType;
                                                }
                                                else
                                                {
                                                    NoteSupplyType = "Regular";
                                                }

                                            }
                                            else if (strBusinessType == "B2C")
                                            {
                                                if (lstData[0].iStateCode != iMEStateId && (lstData[0].dInvoiceValue > 250000 || lstData[0].dInvoiceValue < -250000))
                                                {
                                                    NoteSupplyType = "B2CL";
                                                }
                                                else
                                                {
                                                    NoteSupplyType = "B2CS";
                                                }
                                            }
                                            else if (strBusinessType == "EXP")
                                            {
                                                NoteSupplyType = lstAdjustedInvoices[0].ExcelExportType;
                                            }
                                        }

                                    }
                                    else
                                    {

                                        List<DradeVel.DataStructs.AdjustedInvoiceData> lstAdjustedInvoices = new List<DradeVel.DataStructs.AdjustedInvoiceData>();
                                        string Conditions = "tCore_Header_" + GetiYearID.iYearID + ".iVoucherType = " + iVType + " and tCore_Header_" + GetiYearID.iYearID + ".sVoucherNo = '" + VType_Invoice.Replace("'", "''") + "'";
                                        if (objVoucherMappingList.Where(x => x.iVoucherType == iVType && x.sSectionName == "EXP").Count() > 0)
                                        {
                                            lstAdjustedInvoices = objBLPreferences.GetCNDNAdjustedInvoiceData(1, true, iVType, Conditions, ref errmsg, CompID);
                                        }
                                        else
                                        {
                                            lstAdjustedInvoices = objBLPreferences.GetCNDNAdjustedInvoiceData(1, false, iVType, Conditions, ref errmsg, CompID);
                                        }
                                        if (lstAdjustedInvoices.Count > 0)
                                        {

                                            // For lite vouchers, taxpayer type 13 is treated as
                                            // B2C and 10 as EXP before the business type is read;
                                            // other rows keep their business type.
                                            if (IsLiteVoucher)
                                            {
                                                lstAdjustedInvoices.ForEach(x =>
                                                {
                                                    if (x.TypeofTaxpayers == 13 || x.TypeofTaxpayers == 10)
                                                    {
                                                        if (x.TypeofTaxpayers == 13)
                                                        {
                                                            x.BusinessType = "B2C";
                                                        }
                                                        else if(x.TypeofTaxpayers==10)
                                                        {
                                                            x.BusinessType = "EXP";
                                                        }
                                                    }

                                                });
                                            }

                                            string strBusinessType = lstAdjustedInvoices[0].BusinessType;
                                            if (strBusinessType == "B2B")
                                            {
                                                if (lstAdjustedInvoices[0].InvType == "Deemed Exp")
                                                {
                                                    NoteSupplyType = lstAdjustedInvoices[0].ExcelExportType;
                                                }
                                                else
                                                {
                                                    NoteSupplyType = "Regular";
                                                }

                                            }
                                            else if (strBusinessType == "B2C")
                                            {
                                                if (lstData[0].iStateCode != iMEStateId && (lstData[0].dInvoiceValue > 250000 || lstData[0].dInvoiceValue < -250000))
                                                {
                                                    NoteSupplyType = "B2CL";
                                                }
                                                else
                                                {
                                                    NoteSupplyType = "B2CS";
                                                }
                                            }
                                            else if (strBusinessType == "EXP")
                                            {
                                                NoteSupplyType = lstAdjustedInvoices[0].ExcelExportType;
                                            }
                                        }
                                    }
                                }
                            }
                            errmsg = string.Empty;
                            string Reverse = objBLGen.GetTopProductCategory(CompID, iVoucherType, VType_Invoice);
                            if (Reverse == "Reverse Charge")
                            {
                                ReverseCharge = "Yes";
                            }
                            List<IDName> ReverseCharges1 = new List<IDName>() { new IDName { ID = 0, Name = "" }, new IDName { ID = 1, Name = "No" }, new IDName { ID = 2, Name = "Yes" } };
                            // The derived supply type name is turned into its code by exact match.
                            // "B2CL" gives 3, while a name not in this list, such as an unlisted
                            // export type, leaves the code at 0.
                            List<IDName> lstNoteSupply = new List<IDName>() { new IDName { ID = 0, Name = "" }, new IDName { ID = 1, Name = "Regular" }, new IDName { ID = 2, Name = "B2CS" }, new IDName { ID = 3, Name = "B2CL" }, new IDName { ID = 4, Name = "EXPWP" }, new IDName { ID = 5, Name = "EXPWOP" }, new IDName { ID = 6, Name = "SEWP" }, new IDName { ID = 7, Name = "SEWOP" }, new IDName { ID = 8, Name = "DE" }, new IDName { ID = 9, Name = "IntraState IGST" } };
                            if (!string.IsNullOrEmpty(NoteSupplyType))
                            {
                                if (lstNoteSupply.Where(x => x.Name == NoteSupplyType).Count() > 0)
                                {
                                    iNoteSupplyType = lstNoteSupply.Where(x => x.Name == NoteSupplyType).ToList()[0].ID;
                                }
                            }
                            if (!string.IsNullOrEmpty(ReverseCharge))
                            {
                                if (ReverseCharges1.Where(x => x.Name == ReverseCharge).Count() > 0)
                                {
                                    iReverseCharges = ReverseCharges1.Where(x => x.Name == ReverseCharge).ToList()[0].ID;
                                }
                            }

                            string sProductName = string.Empty;
                            // The product name is filled from the list loaded at the start and
                            // stays empty when the product id is not in it.
                            if (objProds.Where(x => x.ID == lstData[0].iProduct).Count() > 0)
                            {
                                sProductName = objProds.Where(x => x.ID == lstData[0].iProduct).ToList()[0].Name;
                            }
                            // Only when both CGST and SGST are exactly 0.13 are they rewritten to
                            // 0.125 each; all other rate pairs pass through unchanged.
                            if (lstData[0].CGST == 0.13M && lstData[0].SGST == 0.13M)
                            {
                                lstData[0].CGST = (decimal)0.125;
                                lstData[0].SGST = (decimal)0.125;
                            }
                            // The returned row takes its values from the first matched invoice,
                            // with the resolved "ABBR:NUMBER" form as its number and the derived
                            // supply type code.
                            lstServiceDetails.Add(new ClsNotesTaxRates
                            {
                                iProduct = lstData[0].iProduct,
                                sProductName = sProductName,
                                sInvioceNo = Multiplevoucherinvoice,
                                sInvoiceDate = lstData[0].sInvoiceDate,
                                dInvoiceValue = lstData[0].dInvoiceValue,
                                iStateCode = lstData[0].iStateCode,
                                iBusinessTypes = lstData[0].iBusinessTypes,
                                CGST = lstData[0].CGST,
                                SGST = lstData[0].SGST,
                                IGST = lstData[0].IGST,
                                Cess = lstData[0].Cess,
                                iNoteSupplyType = iNoteSupplyType
                            });
                        }
                        // When nothing was found, a zero-filled row with an empty number is
                        // returned together with whatever message the lookups set, such as the
                        // not-exist text.
                        if (lstData.Count() == 0)
                        {
                            lstServiceDetails.Add(new ClsNotesTaxRates { sInvioceNo = "", sInvoiceDate = DateTime.Now.ToShortDateString(), dInvoiceValue = 0, iStateCode = 0, iBusinessTypes = 0, CGST = 0, SGST = 0, IGST = 0, Cess = 0, iNoteSupplyType = 0 });
                        }

                    }
                    if (products.Count > 0)
                    {
                        foreach (var item in products)
                        {
                            List<IDName> units = objBlWGen.GetUnitsData(ref errmsg);
                            // Each product's unit name is upper-cased and matched exactly against
                            // the unit names; a product with no match keeps the UnitId it already
                            // had.
                            if (units.Where(x => x.Name == item.UnitName.ToUpper()).Count() > 0)
                            {
                                item.UnitId = units.Where(x => x.Name == item.UnitName.ToUpper()).ToList()[0].ID;
                            }
                        }
                    }
                    else
                    {
                        products = new List<ItemUnit>();
                    }
                }
            }

            // This is the common response: DataTable with the single result or placeholder row,
            // the message (empty on success), and productList with the units filled in.
            return Json(new { DataTable = lstServiceDetails, message = msg, productList = products });
        }
    }
}
