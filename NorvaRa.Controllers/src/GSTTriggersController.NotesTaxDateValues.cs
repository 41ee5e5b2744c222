/*
 * Serves the credit and debit note screens of the GST trigger controller. It fills lookup lists
 * for views, checks invoice dates and per-line tax rates posted from the client, and reports which
 * tax fields post to debit accounts. GetiDateValue checks a single header invoice date, while
 * GetiDateValueCNDNBodyFields reads a date from each body line. Both run the same product-category
 * and rate checks and return any messages as JSON before any account lookup; for inclusive tax
 * they then look up posting rules for the voucher type and send one debit flag per tax field. The
 * remaining actions format a stored invoice date, map an item to its unit ID and seed the
 * advance-tax view.
 */
using DradeVel.BL;
using DradeVel.DataStructs;
using System.Collections.Generic;
using System.Web.Mvc;
using System;
using System.Linq;
using Date = Focus.Common.DataStructs.Date;
using Focus.Common.DataStructs;

namespace NorvaRa.Controllers
{
    public partial class GSTTriggersController : Controller
    {
        /// <summary>
        /// Puts two dropdown sources on ViewBag, so they reach only the view rendered in the same
        /// request; each list starts with an ID 0 entry whose name is empty, giving the dropdown a
        /// blank choice.
        /// </summary>
        public void GSTNoteTaxBindings()
        {
            var ReverseCharge = new List<IdNamePair>()
            {
                new IdNamePair() { ID = 0, Name = "" },
                new IdNamePair() { ID = 1, Name = "No" },
                new IdNamePair() { ID = 2, Name = "Yes" }
            };
            ViewBag.ReverseCharge = ReverseCharge;

            var NoteSupplyType = new List<IdNamePair>()
            {
                new IdNamePair() { ID = 0, Name = "" },
                new IdNamePair() { ID = 1, Name = "Regular" },
                new IdNamePair() { ID = 2, Name = "B2CS" },
                new IdNamePair() { ID = 3, Name = "B2CL" },
                new IdNamePair() { ID = 4, Name = "EXPWP" },
                new IdNamePair() { ID = 5, Name = "EXPWOP" },
                new IdNamePair() { ID = 6, Name = "SEWP" },
                new IdNamePair() { ID = 7, Name = "SEWOP" },
                new IdNamePair() { ID = 8, Name = "DE" },
                new IdNamePair() { ID = 9, Name = "IntraState IGST" }
            };
            ViewBag.NoteSupplyType = NoteSupplyType;
        }

        /// <summary>
        /// Builds a fresh list on each call, so a caller may change it without affecting later
        /// calls; unlike the ViewBag lists it has no blank entry, and ID 0 is the first real
        /// reason.
        /// </summary>
        public List<IdNamePair> GetResonIssueNotesData()
        {
            List<IdNamePair> ResonIssueNotes = new List<IdNamePair>()
            {
               new IdNamePair() { ID = 0, Name = "Sales Return" },
               new IdNamePair() { ID = 1, Name = "Post sale discount" },
               new IdNamePair() { ID = 2, Name = "Deficiency in service" },
               new IdNamePair() { ID = 3, Name = "Correction in invoice" },
               new IdNamePair() { ID = 4, Name = "Change in POS" },
               new IdNamePair() { ID = 5, Name = "Finalization of Provisional assessment" },
               new IdNamePair() { ID = 6, Name = "Others" }
            };
            return ResonIssueNotes;

        }

        /// <summary>
        /// Validates one note against a single header invoice date and its body tax lines, then
        /// reports per-field debit posting flags when tax is inclusive. Every reply carries sResult
        /// as the parsed invoice date, and a non-empty sMsg means validation failed and no flags
        /// were sent.
        /// </summary>
        [HttpPost]
        public ActionResult GetiDateValue(string sInvNo, string sDate, long DocDate, int iVoucherType, int Inclusive, List<DradeVel.DataStructs.CNDNTaxes> LstTaxes)
        {
            string sMsg = string.Empty;
            string error = string.Empty;
            string IsPosted = string.Empty;
            string taxRateValid = string.Empty;

            bool DebitCGST = false;
            bool DebitSGST = false;
            bool DebitIGST = false;
            bool DebitCess = false;

            // The date string is converted first because it is both compared with DocDate and
            // echoed back as sResult in every reply.
            long lDate = Convert.ToInt64(objBLDate.StringToIntDate(sDate));
            // The date rule applies only when an invoice number was given; a note without one
            // skips it even if its date is later than the document date.
            if (!string.IsNullOrWhiteSpace(sInvNo))
            {
                // Both dates are compared as plain numbers; a later invoice date returns at once,
                // so the tax lines are not checked in that call.
                if (lDate > DocDate)
                {
                    sMsg = "Invoice Date should always be less than or equal to Document Date";
                    return Json(new { sResult = lDate, sMsg = sMsg }, JsonRequestBehavior.AllowGet);
                }
            }
            // Every message from here on is appended to taxRateValid on its own line, so the user
            // sees all bad lines at once rather than only the first.
            if (LstTaxes != null && LstTaxes.Count > 0)
            {
                // Distinct product IDs are joined into one comma list for a single lookup; lines
                // with products 5, 5 and 8 send "5,8".
                List<int> iProductID = LstTaxes.Select(x => x.iProduct).Distinct().ToList();
                string pids = string.Join(",", iProductID);
                if (!string.IsNullOrEmpty(pids))
                {
                    var lstProd = objBLGen.GetProductData(pids, ref error);
                    if (lstProd.Count > 0)
                    {
                        // Mixing is rejected when the fetched products include at least one
                        // Reverse Charge category and at least one other category; an
                        // all-Reverse-Charge or all-other set passes.
                        if (lstProd.Where(x => x.ProdCategory == "Reverse Charge").Count() > 0 && lstProd.Where(x => x.ProdCategory != "Reverse Charge").Count() > 0)
                        {
                            taxRateValid = taxRateValid + "All entered items must be either Reverse Charge or Other than Reverse Charge products." + System.Environment.NewLine;
                        }
                    }
                }
                // Allowed total rates in percent; matching is exact, so a rate must equal one of
                // these values after conversion to double.
                List<double> LstRates = new List<double>();
                LstRates.Add(0);
                LstRates.Add(0.10);
                LstRates.Add(0.25);
                LstRates.Add(1);
                LstRates.Add(1.50);
                LstRates.Add(3);
                LstRates.Add(5);
                LstRates.Add(6);
                LstRates.Add(7.50);
                LstRates.Add(12);
                LstRates.Add(18);
                LstRates.Add(28);
                // Each line meets one rule: IGST when it is above zero, otherwise CGST with SGST
                // when both are above zero; a line with all tax zero, or with only one of CGST and
                // SGST, passes unchecked. Line numbers in messages are one-based.
                for (int i = 0; i < LstTaxes.Count; ++i)
                {
                    decimal CGSTR = Convert.ToDecimal(LstTaxes[i].CGST);
                    decimal SGSTR = Convert.ToDecimal(LstTaxes[i].SGST);
                    decimal IGSTR = Convert.ToDecimal(LstTaxes[i].IGST);
                    decimal CESSR = Convert.ToDecimal(LstTaxes[i].Cess);
                    if(IGSTR>0)
                    {
                        // IGST is checked on its own, so 18 passes while 17 adds an invalid-rate
                        // message for that line.
                        if(!LstRates.Contains(Convert.ToDouble(IGSTR)))
                        {
                            taxRateValid = taxRateValid + "Line No: " + (i + 1) + " has invalid tax rate(s)."  + System.Environment.NewLine;
                        }
                    }
                    else if(CGSTR>0 && SGSTR>0)
                    {
                        // CGST and SGST must be equal halves; 9 and 9 go on to the sum check,
                        // while 9 and 6 are reported as differing and their sum is never checked.
                        if (CGSTR != SGSTR)
                        {
                            taxRateValid = taxRateValid + "Line No: " + (i + 1) + " has CGST and SGST are different tax rates."+ System.Environment.NewLine;
                        }
                        else
                        {
                            // The sum, not each half, must be an allowed rate: 9 + 9 = 18 and 2.5
                            // + 2.5 = 5 pass, while 4 + 4 = 8 fails.
                            if (!LstRates.Contains(Convert.ToDouble(CGSTR)+ Convert.ToDouble(SGSTR)))
                            {
                                taxRateValid = taxRateValid + "Line No: " + (i + 1) + " has invalid tax rate(s)."  + System.Environment.NewLine;
                            }
                        }
                    }
                }
                // Any collected message ends the call here, before account posting is looked up.
                if (!string.IsNullOrEmpty(taxRateValid))
                {
                    sMsg = taxRateValid;
                    return Json(new { sResult = lDate, sMsg = sMsg }, JsonRequestBehavior.AllowGet);
                }
            }

            // Only inclusive tax needs posting sides; otherwise the reply has no debit flags and
            // reverseCharge is always false.
            if (Inclusive == 1)
            {
                List<AccountToPost> AcctDetails = objBLGen.GetBodyFieldsPostAccounts(iVoucherType, ref error);
                // A lookup error is only written to the log; the method goes on with whatever list
                // came back.
                if (!string.IsNullOrEmpty(error))
                {
                    FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [GSTTrigger Controller]: GetiDateValue - " + error);
                }

                // Voucher types for this base value are fetched and kept only if one has the
                // current voucher type's ID.
                List<IdNamePair> CreditVType = objBLGen.GetVTypesByBaseVType("4096", ref error, 0);
                CreditVType = CreditVType.Where(x => x.ID == iVoucherType).ToList();
                if (CreditVType.Count > 0)
                {
                    IsPosted = "Credit";
                    // Each flag takes bDebitAcctToPost from the account row whose field name
                    // matches exactly; a field with no row keeps false.
                    foreach (var item in AcctDetails)
                    {
                        if (item.sFieldName == "CGST")
                            DebitCGST = item.bDebitAcctToPost;
                        if (item.sFieldName == "SGST")
                            DebitSGST = item.bDebitAcctToPost;
                        if (item.sFieldName == "IGST")
                            DebitIGST = item.bDebitAcctToPost;
                        if (item.sFieldName == "Cess")
                            DebitCess = item.bDebitAcctToPost;
                    }
                }
                // This check runs after the previous one, so if the voucher type appears under
                // both base values the flags are read again from the same rows and IsPosted ends
                // as "Debit".
                List<IdNamePair> DebitVType = objBLGen.GetVTypesByBaseVType("3840", ref error, 0);
                DebitVType = DebitVType.Where(x => x.ID == iVoucherType).ToList();
                if (DebitVType.Count > 0)
                {
                    IsPosted = "Debit";
                    foreach (var item in AcctDetails)
                    {
                        if (item.sFieldName == "CGST")
                            DebitCGST = item.bDebitAcctToPost;
                        if (item.sFieldName == "SGST")
                            DebitSGST = item.bDebitAcctToPost;
                        if (item.sFieldName == "IGST")
                            DebitIGST = item.bDebitAcctToPost;
                        if (item.sFieldName == "Cess")
                            DebitCess = item.bDebitAcctToPost;
                    }
                }
                // If the voucher type matched neither base value, all four flags go back false.
                return Json(new { sResult = lDate, sMsg = "", DebitCGST = DebitCGST, DebitSGST = DebitSGST, DebitIGST = DebitIGST, DebitCess = DebitCess }, JsonRequestBehavior.AllowGet);
            }
            else
            {
                return Json(new { sResult = lDate, sMsg = "", reverseCharge = false }, JsonRequestBehavior.AllowGet);
            }
        }

        /// <summary>
        /// Body-line variant: each tax line carries its own invoice date and inclusive flag, so
        /// dates are checked per line and the inclusive choice is read from the first line. When
        /// validation passes, sResult is the list of parsed line dates in line order.
        /// </summary>
        public ActionResult GetiDateValueCNDNBodyFields(string sDate, long DocDate, int iVoucherType, List<DradeVel.DataStructs.CNDNTaxes> LstTaxes)
        {
            string sMsg = string.Empty;
            string error = string.Empty;
            string IsPosted = string.Empty;
            string taxRateValid = string.Empty;
            bool DebitCGST = false;
            bool DebitSGST = false;
            bool DebitIGST = false;
            bool DebitCess = false;
            List<string> lInvDate = new List<string>();
            // Stays 0 until a line has a date; after the loop it holds the last parsed line date,
            // which is what the error reply sends as sResult.
            long lDate = 0;
            if (LstTaxes != null && LstTaxes.Count > 0)
            {
                List<int> iProductID = LstTaxes.Select(x => x.iProduct).Distinct().ToList();
                string pids = string.Join(",", iProductID);
                if (!string.IsNullOrEmpty(pids))
                {
                    var lstProd = objBLGen.GetProductData(pids, ref error);
                    if (lstProd.Count > 0)
                    {
                        if (lstProd.Where(x => x.ProdCategory == "Reverse Charge").Count() > 0 && lstProd.Where(x => x.ProdCategory != "Reverse Charge").Count() > 0)
                        {
                            taxRateValid = taxRateValid + "All entered items must be either Reverse Charge or Other than Reverse Charge products." + System.Environment.NewLine;
                        }
                    }
                }
                List<double> LstRates = new List<double>();
                LstRates.Add(0);
                LstRates.Add(0.10);
                LstRates.Add(0.25);
                LstRates.Add(1);
                LstRates.Add(1.50);
                LstRates.Add(3);
                LstRates.Add(5);
                LstRates.Add(6);
                LstRates.Add(7.50);
                LstRates.Add(12);
                LstRates.Add(18);
                LstRates.Add(28);
                for (int i = 0; i < LstTaxes.Count; ++i)
                {
                    // Lines without a date skip the date rule and add nothing to lInvDate, so
                    // positions in that list need not match line numbers.
                    if (!string.IsNullOrWhiteSpace(LstTaxes[i].sInvoiceDateb))
                    {
                        lDate = Convert.ToInt64(objBLDate.StringToIntDate(LstTaxes[i].sInvoiceDateb));
                        lInvDate.Add(Convert.ToString(lDate));
                        if (lDate > DocDate)
                        {
                            // Unlike the header version, a late date is one more message and
                            // checking goes on with the remaining lines.
                            taxRateValid = taxRateValid + "Line No: " + (i + 1) + " Invoice Date should always be less than or equal to Document Date" + System.Environment.NewLine;
                        }
                    }

                    decimal CGSTR = Convert.ToDecimal(LstTaxes[i].CGST);
                    decimal SGSTR = Convert.ToDecimal(LstTaxes[i].SGST);
                    decimal IGSTR = Convert.ToDecimal(LstTaxes[i].IGST);
                    decimal CESSR = Convert.ToDecimal(LstTaxes[i].Cess);
                    if (IGSTR > 0)
                    {
                        if (!LstRates.Contains(Convert.ToDouble(IGSTR)))
                        {
                            taxRateValid = taxRateValid + "Line No: " + (i + 1) + " has invalid tax rate(s)."  + System.Environment.NewLine;
                        }
                    }
                    else if (CGSTR > 0 && SGSTR > 0)
                    {
                        if (CGSTR != SGSTR)
                        {
                            taxRateValid = taxRateValid + "Line No: " + (i + 1) + " has CGST and SGST are different tax rates."  + System.Environment.NewLine;
                        }
                        else
                        {
                            if (!LstRates.Contains(Convert.ToDouble(CGSTR) + Convert.ToDouble(SGSTR)))
                            {
                                taxRateValid = taxRateValid + "Line No: " + (i + 1) + " has invalid tax rate(s)."  + System.Environment.NewLine;
                            }
                        }
                    }
                }
                if (!string.IsNullOrEmpty(taxRateValid))
                {
                    sMsg = taxRateValid;
                    return Json(new { sResult = lDate, sMsg = sMsg }, JsonRequestBehavior.AllowGet);
                }
            }

            // The inclusive flag comes from the first line only; with no lines the non-inclusive
            // reply is sent with an empty date list.
            if (LstTaxes != null && LstTaxes.Count > 0 && LstTaxes[0].iInclusiveTaxb == 1)
            {
                List<AccountToPost> AcctDetails = objBLGen.GetBodyFieldsPostAccounts(iVoucherType, ref error);
                if (!string.IsNullOrEmpty(error))
                {
                    // The log text uses the same method label as GetiDateValue, so entries from
                    // both actions look alike in the log.
                    FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [GSTTrigger Controller]: GetiDateValue - " + error);
                }

                List<IdNamePair> CreditVType = objBLGen.GetVTypesByBaseVType("4096", ref error, 0);
                CreditVType = CreditVType.Where(x => x.ID == iVoucherType).ToList();
                if (CreditVType.Count > 0)
                {
                    IsPosted = "Credit";
                    foreach (var item in AcctDetails)
                    {
                        if (item.sFieldName == "CGST")
                            DebitCGST = item.bDebitAcctToPost;
                        if (item.sFieldName == "SGST")
                            DebitSGST = item.bDebitAcctToPost;
                        if (item.sFieldName == "IGST")
                            DebitIGST = item.bDebitAcctToPost;
                        if (item.sFieldName == "Cess")
                            DebitCess = item.bDebitAcctToPost;
                    }
                }
                List<IdNamePair> DebitVType = objBLGen.GetVTypesByBaseVType("3840", ref error, 0);
                DebitVType = DebitVType.Where(x => x.ID == iVoucherType).ToList();
                if (DebitVType.Count > 0)
                {
                    IsPosted = "Debit";
                    foreach (var item in AcctDetails)
                    {
                        if (item.sFieldName == "CGST")
                            DebitCGST = item.bDebitAcctToPost;
                        if (item.sFieldName == "SGST")
                            DebitSGST = item.bDebitAcctToPost;
                        if (item.sFieldName == "IGST")
                            DebitIGST = item.bDebitAcctToPost;
                        if (item.sFieldName == "Cess")
                            DebitCess = item.bDebitAcctToPost;
                    }
                }
                return Json(new { sResult = lInvDate, sMsg = "", DebitCGST = DebitCGST, DebitSGST = DebitSGST, DebitIGST = DebitIGST, DebitCess = DebitCess }, JsonRequestBehavior.AllowGet);
            }
            else
            {
                return Json(new { sResult = lInvDate, sMsg = "", reverseCharge = false }, JsonRequestBehavior.AllowGet);
            }
        }

        /// <summary>
        /// With bFocusVersion set and JSON already generated for the invoice, the reply carries
        /// only JsonGeneratedScript set to "JsonInfo" and no date; otherwise ValueTrigger holds the
        /// stored integer date formatted for display.
        /// </summary>
        [HttpGet]
        public ActionResult GetstrDateValue(bool bFocusVersion, string sF8Session, int iCompanyId, int iVoucherType, string InvoiceNo, int iInvoiceDate)
        {
            // The version flag is stored both in the session and on GSTDBCreation, which keeps it
            // for the rest of this request.
            Session["bValreNix_Version"] = bFocusVersion;
            DradeVel.BL.GSTDBCreation.bLyte_Version = bFocusVersion;
            Session["sSessionId"] = sF8Session;

            // Without the flag the JSON check is skipped and the formatted date is always
            // returned.
            if (bFocusVersion)
            {
                bool bjson = objBLGen.CheckJSONGenerated(iCompanyId, iVoucherType, InvoiceNo);
                if (bjson)
                {
                    string JsonGeneratedScript = string.Empty;
                    JsonGeneratedScript = "JsonInfo";
                    return Json(new  {  JsonGeneratedScript = JsonGeneratedScript}, JsonRequestBehavior.AllowGet);
                }
            }

            string Tt = "";
            Date dInvDate = objBLDate.IntToDate(iInvoiceDate);
            // In a custom .NET format "/" is replaced by the current culture's date separator, so
            // the text depends on the server culture.
            Tt = dInvDate.ToString("dd/MM/yyyy");
            return Json(new { ValueTrigger = Tt }, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Looks up the item among ungrouped products and matches its unit name, upper-cased,
        /// against the unit list; it returns 0 when the item is not found or no unit matches. The
        /// result is built without AllowGet, so MVC serves it only to non-GET requests.
        /// </summary>
        public ActionResult GetUnitByItem(int iItem)
        {
            string error = string.Empty;
            int UnitId = 0;
            var lstUnits = objBlWGen.GetUnitsData(ref error);
            List<ItemUnit> lstProducts = objBlWGen.GetProductsNotinGroup();
            if (lstProducts.Where(x => x.ID == iItem).Count() > 0)
            {
                string UName = lstProducts.Where(x => x.ID == iItem).ToList()[0].UnitName;
                // Only the item's unit name is upper-cased, so only units whose stored name is
                // already upper case can match.
                if(lstUnits.Where(x => x.Name == UName.ToUpper()).Count() > 0)
                {
                    // If several units share the name, the first in list order wins.
                    UnitId = lstUnits.Where(x => x.Name == UName.ToUpper()).ToList()[0].ID;
                }
            }            
            return Json(new { UnitId = UnitId });
        }

        /// <summary>
        /// Builds the advance-tax view with an empty product list and one starter row: product 1,
        /// state code 0, exclusive tax, and all rates and amounts zero, so the view always has a
        /// row to render.
        /// </summary>
        public ActionResult PostAdvanceTax()
        {
            List<clscorProducts> lstProduct = new List<clscorProducts>();
            ViewBag.GetProduct = lstProduct;
            List<ClsAdvanceTax> taxLst = new List<ClsAdvanceTax>();
            ClsAdvanceTax oTax = new ClsAdvanceTax();
            oTax.iStateCode = 0;
            oTax.iInclusiveTax = 0;
            oTax.iProduct = 1;
            oTax.CGST = 0;
            oTax.SGST = 0;
            oTax.IGST = 0;
            oTax.Cess = 0;
            oTax.dAmount = 0;
            taxLst.Add(oTax);
            ViewBag.ValueStateCode = 0;
            return View(taxLst);
        }
    }
}
