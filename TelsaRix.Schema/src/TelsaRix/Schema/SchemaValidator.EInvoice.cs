/*
 * Checks an e-invoice model section by section and returns either its JSON or the error text with
 * a log path. For each section that is present, IsValidModel runs the annotation checks, and the
 * messages go into that section's own list on a GSTRSchemaValidator. Some sections also record
 * state for later rules: the seller state code, buyer POS, state code and PIN, and whether IGST or
 * CGST/SGST amounts are present. The business rules at the end read that state, so they must stay
 * after the sections that set it. GetSchemaLog turns the collected lists into one message, and an
 * empty message means the invoice passed.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;
using System;
using System.Security.Cryptography;
using System.IO;
using System.Globalization;
using System.Web;
using Newtonsoft.Json.Linq;
using System.Linq;

namespace TelsaRix.Schema
{
    public partial class SchemaValidator
    {
        /// <summary>
        /// Validate E-Invoice json as per schema requirements
        /// </summary>
        public SchemaResponse ValidateEInvoiceSchema(Models.EInvoice.eInvoice_Data eInvoiceData, ref string strError)
        {
            // Any exception anywhere below, including one from a validation helper or from writing
            // the log, goes to the catch at the end, which logs it and returns null instead of a
            // response.
            try
            {
                // objSchemaResponse is the single object returned on both the success and the
                // failure path; only its fields differ.
                SchemaResponse objSchemaResponse = new SchemaResponse();
                // objSchemaValidator carries one error list per section plus generalerrors for
                // cross-field rules, and the whole object goes to GetSchemaLog at the end. A
                // section's list is assigned only when that section is present, so absent sections
                // leave their list as the validator's default.
                Models.GSTR1.GSTRSchemaValidator objSchemaValidator = new Models.GSTR1.GSTRSchemaValidator();
                // validationResults is reused by every section and replaced with a fresh list at
                // the start of each one, so messages from one section never carry into the next.
                var validationResults = new List<string>();

                string strErrorMessage = string.Empty, finalSchemaLogMessage = string.Empty, jsonString = string.Empty;
                #region Validate Schema 
                // When the whole data object is null, no check runs, not even the required-section
                // messages further down. The empty validator still goes to GetSchemaLog and the
                // null data is still serialized.
                if (eInvoiceData != null)
                {
                    // generalerrors is created before any section because the DocDtls date check
                    // and the closing cross-field rules all add to it.
                    objSchemaValidator.generalerrors = new List<string>();
                    // These flags and codes start at false and 0 and keep those values when their
                    // section is absent or a value is not numeric. The later rules read them as
                    // they are, so a missing ValDtls means neither tax-type mismatch message can
                    // appear.
                    bool IsTaxableSupply = false, IsTaxableInterState = false;
                    int EntityStateCode = 0, POS = 0, stcd = 0, pinCode = 0;

                    #region TranDtls Validation
                    if (eInvoiceData.TranDtls != null)
                    {
                        objSchemaValidator.trandtlserrors = new List<string>();
                        validationResults = new List<string>();
                        ICollection<ValidationResult> results = null;
                        // When IsValidModel reports the section invalid, its results are turned
                        // into messages. When it reports valid, validationResults stays empty and
                        // the section's list stays the empty one created above.
                        if (!IsValidModel(eInvoiceData.TranDtls, out results))
                        {
                            var eResults = results.ToList();
                            foreach (var ev in eResults)
                            {
                                // Each message takes the form "(Member) error text" and names only
                                // the first member listed on the result.
                                validationResults.Add("(" + ev.MemberNames.ToList()[0] + ") " + ev.ErrorMessage.ToString());
                            }
                        }
                        if (validationResults != null && validationResults.Count > 0)
                        {
                            // Distinct drops messages that are identical before they are stored,
                            // so the same annotation failure is reported only once for the
                            // section.
                            validationResults = validationResults.Distinct().ToList();
                            objSchemaValidator.trandtlserrors = validationResults;
                        }
                    }
                    #endregion

                    #region DocDtls Validation
                    if (eInvoiceData.DocDtls != null)
                    {
                        objSchemaValidator.docdtlserrors = new List<string>();
                        validationResults = new List<string>();
                        ICollection<ValidationResult> results = null;
                        if (!IsValidModel(eInvoiceData.DocDtls, out results))
                        {
                            var eResults = results.ToList();
                            foreach (var ev in eResults)
                            {
                                validationResults.Add("(" + ev.MemberNames.ToList()[0] + ") " + ev.ErrorMessage.ToString());
                            }
                        }
                        if (validationResults != null && validationResults.Count > 0)
                        {
                            // The else branch below runs only when DocDtls has no annotation
                            // errors, so a badly formed date gets just its annotation message and
                            // never reaches the future-date check.
                            validationResults = validationResults.Distinct().ToList();
                            objSchemaValidator.docdtlserrors = validationResults;
                        }
                        else
                        {
                            //Should be a Document Date 
                            string docdt = eInvoiceData.DocDtls.Dt;
                            // These strings build today's date in the same dd/MM/yyyy shape as the
                            // document date, so both can go through the same exact parse.
                            string strdate = String.Empty,todaydtgg = String.Empty, dd = String.Empty, mm = String.Empty, yyyy = String.Empty;
                            // tYear holds the day of the month, tMonth the month and tYyear the
                            // year, all read from the local clock.
                            var tYear = DateTime.Now.Day; var tMonth = DateTime.Now.Month; var tYyear = DateTime.Now.Year;

                            // Single-digit values get a leading zero so the exact dd format
                            // parses: day 7 becomes "07". Month 3 becomes "03" in the same way
                            // below.
                            if(tYear.ToString().Length == 1)
                            { dd = "0" + tYear.ToString(); }
                            else
                            {dd = tYear.ToString(); }

                            if (tMonth.ToString().Length == 1)
                            { mm = "0" + tMonth.ToString(); }
                            else
                            { mm = tMonth.ToString(); }

                            yyyy = tYyear.ToString();
                            
                            // For example, day 7 of month 3 gives "07/03/" followed by the
                            // four-digit year.
                            todaydtgg = dd + "/"+ mm  + "/"+ yyyy;

                            try
                            {
                                DateTime dt = new DateTime();
                                // The document date must match dd/MM/yyyy exactly. A value in any
                                // other shape fails TryParseExact and is skipped here without
                                // adding a message.
                                if (DateTime.TryParseExact(docdt, "dd/MM/yyyy", new CultureInfo("en-GB"), DateTimeStyles.None, out dt))
                                {
                                    DateTime dttoday = new DateTime();
                                    // Parsing today's string back gives today at midnight, so the
                                    // comparison below looks only at calendar days and ignores the
                                    // time of day.
                                    if (DateTime.TryParseExact(todaydtgg, "dd/MM/yyyy", new CultureInfo("en-GB"), DateTimeStyles.None, out dttoday))
                                    {
                                        // Days is the whole number of days from today to the
                                        // document date. A document dated tomorrow gives 1 and is
                                        // reported, while today gives 0 and past dates give
                                        // negatives, and neither is reported.
                                        var dtres = (dt - dttoday).Days;
                                        if (dtres > 0)
                                        {
                                            objSchemaValidator.generalerrors.Add("The document date should not be future date");
                                        }
                                    }
                                }
                            }
                            catch (Exception)
                            { }
                        }
                    }
                    #endregion

                    #region SellerDtls Validation
                    if (eInvoiceData.SellerDtls != null)
                    {
                        objSchemaValidator.sellerdtlserrors = new List<string>();
                        validationResults = new List<string>();
                        ICollection<ValidationResult> results = null;
                        if (!IsValidModel(eInvoiceData.SellerDtls, out results))
                        {
                            var eResults = results.ToList();
                            foreach (var ev in eResults)
                            {
                                validationResults.Add("(" + ev.MemberNames.ToList()[0] + ") " + ev.ErrorMessage.ToString());
                            }
                        }
                        if (validationResults != null && validationResults.Count > 0)
                        {
                            validationResults = validationResults.Distinct().ToList();
                            objSchemaValidator.sellerdtlserrors = validationResults;
                        }
                        // The empty body is intended, since only the out value matters here.
                        // TryParse sets EntityStateCode to 0 when Stcd is null or not numeric, and
                        // the intra/inter-state rule compares that value with POS.
                        if (int.TryParse(eInvoiceData.SellerDtls.Stcd, out EntityStateCode))
                        {
                        }
                    }

                    #endregion

                    #region BuyerDtls Validation
                    if (eInvoiceData.BuyerDtls != null)
                    {
                        objSchemaValidator.buyerdtlserrors = new List<string>();
                        validationResults = new List<string>();
                        ICollection<ValidationResult> results = null;
                        if (!IsValidModel(eInvoiceData.BuyerDtls, out results))
                        {
                            var eResults = results.ToList();
                            foreach (var ev in eResults)
                            {
                                validationResults.Add("(" + ev.MemberNames.ToList()[0] + ") " + ev.ErrorMessage.ToString());
                            }
                        }
                        if (validationResults != null && validationResults.Count > 0)
                        {
                            validationResults = validationResults.Distinct().ToList();
                            objSchemaValidator.buyerdtlserrors = validationResults;
                        }
                        // POS is later compared with the seller state code, and for export supply
                        // types it must equal 96. A value that does not parse leaves POS at 0.
                        if (int.TryParse(eInvoiceData.BuyerDtls.Pos, out POS))
                        {
                        }
                        // stcd is checked only for export supply types, where it must equal 96.
                        if (int.TryParse(eInvoiceData.BuyerDtls.Stcd, out stcd))
                        {
                        }
                        // Pin goes through Convert.ToString before parsing, so this works whatever
                        // type Pin is. A missing or non-numeric PIN leaves pinCode at 0, which
                        // fails the export rule and passes the non-export rule.
                        if (int.TryParse(Convert.ToString(eInvoiceData.BuyerDtls.Pin), out pinCode))
                        {
                        }
                    }
                    #endregion

                    #region DispDtls Validation
                    if (eInvoiceData.DispDtls != null)
                    {
                        objSchemaValidator.dispdtlserrors = new List<string>();
                        validationResults = new List<string>();
                        ICollection<ValidationResult> results = null;
                        if (!IsValidModel(eInvoiceData.DispDtls, out results))
                        {
                            var eResults = results.ToList();
                            foreach (var ev in eResults)
                            {
                                validationResults.Add("(" + ev.MemberNames.ToList()[0] + ") " + ev.ErrorMessage.ToString());
                            }
                        }
                        if (validationResults != null && validationResults.Count > 0)
                        {
                            validationResults = validationResults.Distinct().ToList();
                            objSchemaValidator.dispdtlserrors = validationResults;
                        }
                    }
                    #endregion

                    #region ShipDtls Validation
                    if (eInvoiceData.ShipDtls != null)
                    {
                        objSchemaValidator.shipdtlserrors = new List<string>();
                        validationResults = new List<string>();
                        ICollection<ValidationResult> results = null;
                        if (!IsValidModel(eInvoiceData.ShipDtls, out results))
                        {
                            var eResults = results.ToList();
                            foreach (var ev in eResults)
                            {
                                validationResults.Add("(" + ev.MemberNames.ToList()[0] + ") " + ev.ErrorMessage.ToString());
                            }
                        }
                        if (validationResults != null && validationResults.Count > 0)
                        {
                            validationResults = validationResults.Distinct().ToList();
                            objSchemaValidator.shipdtlserrors = validationResults;
                        }
                    }
                    #endregion

                    #region ValDtls Validation
                    if (eInvoiceData.ValDtls != null)
                    {
                        objSchemaValidator.valdtlserrors = new List<string>();
                        validationResults = new List<string>();
                        ICollection<ValidationResult> results = null;
                        if (!IsValidModel(eInvoiceData.ValDtls, out results))
                        {
                            var eResults = results.ToList();
                            foreach (var ev in eResults)
                            {
                                validationResults.Add("(" + ev.MemberNames.ToList()[0] + ") " + ev.ErrorMessage.ToString());
                            }
                        }
                        if (validationResults != null && validationResults.Count > 0)
                        {
                            validationResults = validationResults.Distinct().ToList();
                            objSchemaValidator.valdtlserrors = validationResults;
                        }
                        // Any IGST above zero marks the invoice as carrying inter-state tax. The
                        // flag is used only by the B2B/DEXP rule below.
                        if (eInvoiceData.ValDtls.IgstVal > 0)
                        {
                            IsTaxableInterState = true;
                        }
                        // Either CGST or SGST above zero marks intra-state tax. Both flags can be
                        // true together, and then only the message matching the state comparison
                        // is added.
                        if (eInvoiceData.ValDtls.CgstVal > 0 || eInvoiceData.ValDtls.SgstVal > 0)
                        {
                            IsTaxableSupply = true;
                        }
                    }
                    #endregion

                    #region ItemList Validation
                    if (eInvoiceData.ItemList != null)
                    {
                        // Item errors go into three lists: batch, attribute and item-level
                        // messages. Each list is stored on its own validator field.
                        objSchemaValidator.itemlisterrors = new List<string>();
                        var lstBchDtls = new List<string>();
                        var lstAttribDtls = new List<string>();
                        validationResults = new List<string>();

                        // The same results variable is overwritten by every IsValidModel call in
                        // the loop, so it must be read right after each call.
                        ICollection<ValidationResult> results = null;
                        foreach (Models.EInvoice.ItemList objItemList in eInvoiceData.ItemList)
                        {
                            if (objItemList.BchDtls != null)
                            {
                                if (!IsValidModel(objItemList.BchDtls, out results))
                                {
                                    var eResults = results.ToList();
                                    foreach (var ev in eResults)
                                    {
                                        // Batch messages carry no item number. After Distinct, the
                                        // same batch error on two different items shows up only
                                        // once.
                                        lstBchDtls.Add("(" + ev.MemberNames.ToList()[0] + ") " + ev.ErrorMessage.ToString());
                                    }
                                }
                            }
                            if (objItemList.AttribDtls != null)
                            {
                                // atbsrno restarts at 0 for each item, so "Sl No" in attribute
                                // messages is the 1-based position within that item's AttribDtls,
                                // not a count across the invoice. The same error on the first
                                // attribute of two items collapses into one message.
                                int atbsrno = 0;
                                foreach (Models.EInvoice.AttribDtls objAttribDtls in objItemList.AttribDtls)
                                {
                                    if (!IsValidModel(objAttribDtls, out results))
                                    {
                                        var eResults = results.ToList();
                                        foreach (var ev in eResults)
                                        {
                                            // The counter is shown as atbsrno+1 so the first
                                            // attribute reads "Sl No:1".
                                            lstAttribDtls.Add("Sl No:" + (atbsrno+1).ToString() + " (" + ev.MemberNames.ToList()[0] + ") " + ev.ErrorMessage.ToString());
                                        }
                                    }
                                    // The counter advances for every attribute, valid or not, so
                                    // numbers match positions in the list.
                                    atbsrno++;
                                }
                            }
                            
                            // The item itself is checked after its batch and attributes. Its
                            // messages use the item's own SlNo value rather than its position in
                            // ItemList.
                            if (!IsValidModel(objItemList, out results))
                            {
                                var eResults = results.ToList();
                                foreach (var ev in eResults)
                                {
                                    validationResults.Add("Sl No:"+ objItemList.SlNo + " (" + ev.MemberNames.ToList()[0] + ") " + ev.ErrorMessage.ToString());
                                }
                            }
                        }
                        if (validationResults != null && validationResults.Count > 0)
                        {
                            validationResults = validationResults.Distinct().ToList();
                            objSchemaValidator.itemlisterrors = validationResults;
                        }
                        if (lstBchDtls != null && lstBchDtls.Count > 0)
                        {
                            lstBchDtls = lstBchDtls.Distinct().ToList();
                            objSchemaValidator.bchdtlserrors = lstBchDtls;
                        }
                        if (lstAttribDtls != null && lstAttribDtls.Count > 0)
                        {
                            lstAttribDtls = lstAttribDtls.Distinct().ToList();
                            objSchemaValidator.attribdtlserrors = lstAttribDtls;
                        }
                    }
                    #endregion

                    #region PayDtls Validation
                    if (eInvoiceData.PayDtls != null)
                    {
                        objSchemaValidator.paydtlserrors = new List<string>();
                        validationResults = new List<string>();
                        ICollection<ValidationResult> results = null;
                        if (!IsValidModel(eInvoiceData.PayDtls, out results))
                        {
                            var eResults = results.ToList();
                            foreach (var ev in eResults)
                            {
                                validationResults.Add("(" + ev.MemberNames.ToList()[0] + ") " + ev.ErrorMessage.ToString());
                            }
                        }
                        if (validationResults != null && validationResults.Count > 0)
                        {
                            validationResults = validationResults.Distinct().ToList();
                            objSchemaValidator.paydtlserrors = validationResults;
                        }
                    }
                    #endregion

                    #region RefDtls Validation
                    if (eInvoiceData.RefDtls != null)
                    {
                        objSchemaValidator.refdtlserrors = new List<string>();
                        var lstDocPreeDtls = new List<string>();
                        var lstPrecDocDtls = new List<string>();
                        var lstContrDtls = new List<string>();
                        validationResults = new List<string>();

                        ICollection<ValidationResult> results = null;
                        // The nested DocPerdDtls, PrecDocDtls and ContrDtls checks run only when
                        // RefDtls passes its own annotations. When RefDtls fails, only its own
                        // messages are reported.
                        if (!IsValidModel(eInvoiceData.RefDtls, out results))
                        {
                            var eResults = results.ToList();
                            foreach (var ev in eResults)
                            {
                                validationResults.Add("(" + ev.MemberNames.ToList()[0] + ") " + ev.ErrorMessage.ToString());
                            }
                        }
                        else
                        {
                            if (eInvoiceData.RefDtls.DocPerdDtls != null)
                            {
                                if (!IsValidModel(eInvoiceData.RefDtls.DocPerdDtls, out results))
                                {
                                    var eResults = results.ToList();
                                    foreach (var ev in eResults)
                                    {
                                        // Document-period messages carry no serial number because
                                        // DocPerdDtls is a single object, not a list.
                                        lstDocPreeDtls.Add("(" + ev.MemberNames.ToList()[0] + ") " + ev.ErrorMessage.ToString());
                                    }
                                }
                            }
                            if (eInvoiceData.RefDtls.PrecDocDtls != null)
                            {
                                // precdoc gives the 1-based position of each preceding-document
                                // entry in its messages. It advances for every entry, valid or
                                // not.
                                int precdoc = 0;
                                foreach (Models.EInvoice.PrecDocDtls objPrecDocDtls in eInvoiceData.RefDtls.PrecDocDtls)
                                {
                                    if (!IsValidModel(objPrecDocDtls, out results))
                                    {
                                        var eResults = results.ToList();
                                        foreach (var ev in eResults)
                                        {
                                            lstPrecDocDtls.Add("Sl No:" + (precdoc + 1).ToString() + " (" + ev.MemberNames.ToList()[0] + ") " + ev.ErrorMessage.ToString());
                                        }
                                    }
                                    precdoc++;
                                }
                            }
                            if (eInvoiceData.RefDtls.ContrDtls != null)
                            {
                                // precont numbers contract entries the same way as precdoc:
                                // 1-based and advanced for every entry.
                                int precont = 0;
                                foreach (Models.EInvoice.ContrDtls objContrDtls in eInvoiceData.RefDtls.ContrDtls)
                                {
                                    if (!IsValidModel(objContrDtls, out results))
                                    {
                                        var eResults = results.ToList();
                                        foreach (var ev in eResults)
                                        {
                                            lstContrDtls.Add("Sl No:" + (precont + 1).ToString() + " (" + ev.MemberNames.ToList()[0] + ") " + ev.ErrorMessage.ToString());
                                        }
                                    }
                                    precont++;
                                }
                            }
                        }
                        if (validationResults != null && validationResults.Count > 0)
                        {
                            validationResults = validationResults.Distinct().ToList();
                            objSchemaValidator.refdtlserrors = validationResults;
                        }
                        // Each nested list is stored only when it has messages, after duplicates
                        // are removed.
                        if (lstDocPreeDtls != null && lstDocPreeDtls.Count > 0)
                        {
                            lstDocPreeDtls = lstDocPreeDtls.Distinct().ToList();
                            objSchemaValidator.docperddtlserrors = lstDocPreeDtls;
                        }
                        if (lstPrecDocDtls != null && lstPrecDocDtls.Count > 0)
                        {
                            lstPrecDocDtls = lstPrecDocDtls.Distinct().ToList();
                            objSchemaValidator.precdocdtlserrors = lstPrecDocDtls;
                        }
                        if (lstContrDtls != null && lstContrDtls.Count > 0)
                        {
                            lstContrDtls = lstContrDtls.Distinct().ToList();
                            objSchemaValidator.contrdtlserrors = lstContrDtls;
                        }
                    }
                    #endregion

                    #region AddlDocDtls Validation
                    if (eInvoiceData.AddlDocDtls != null)
                    {
                        objSchemaValidator.addldocdtlserrors = new List<string>();
                        ICollection<ValidationResult> results = null;
                        validationResults = new List<string>();
                        // addldoc numbers the additional documents from 1 in their messages. It
                        // counts every entry whether or not it passes.
                        int addldoc = 0;

                        foreach (Models.EInvoice.AddlDocDtls objAddlDocDtls in eInvoiceData.AddlDocDtls)
                        {
                            if (!IsValidModel(objAddlDocDtls, out results))
                            {
                                var eResults = results.ToList();
                                foreach (var ev in eResults)
                                {
                                    validationResults.Add("Sl No:" + (addldoc + 1).ToString() + " (" + ev.MemberNames.ToList()[0] + ") " + ev.ErrorMessage.ToString());
                                }
                            }
                            addldoc++;
                        }
                        if (validationResults != null && validationResults.Count > 0)
                        {
                            validationResults = validationResults.Distinct().ToList();
                            objSchemaValidator.addldocdtlserrors = validationResults;
                        }
                    }
                    #endregion

                    #region ExpDtls Validation
                    if (eInvoiceData.ExpDtls != null)
                    {
                        objSchemaValidator.expdtlserrors = new List<string>();
                        validationResults = new List<string>();
                        ICollection<ValidationResult> results = null;
                        if (!IsValidModel(eInvoiceData.ExpDtls, out results))
                        {
                            var eResults = results.ToList();
                            foreach (var ev in eResults)
                            {
                                validationResults.Add("(" + ev.MemberNames.ToList()[0] + ") " + ev.ErrorMessage.ToString());
                            }
                        }
                        if (validationResults != null && validationResults.Count > 0)
                        {
                            validationResults = validationResults.Distinct().ToList();
                            objSchemaValidator.expdtlserrors = validationResults;
                        }
                    }
                    #endregion

                    #region EwbDtls Validation
                    if (eInvoiceData.EwbDtls != null)
                    {
                        // EwbDtls errors are stored on the field named ewbrerrors, which is the
                        // name used wherever this list is read.
                        objSchemaValidator.ewbrerrors = new List<string>();
                        validationResults = new List<string>();
                        ICollection<ValidationResult> results = null;
                        if (!IsValidModel(eInvoiceData.EwbDtls, out results))
                        {
                            var eResults = results.ToList();
                            foreach (var ev in eResults)
                            {
                                validationResults.Add("(" + ev.MemberNames.ToList()[0] + ") " + ev.ErrorMessage.ToString());
                            }
                        }
                        if (validationResults != null && validationResults.Count > 0)
                        {
                            validationResults = validationResults.Distinct().ToList();
                            objSchemaValidator.ewbrerrors = validationResults;
                        }
                    }
                    #endregion
                    
                    #region GSTIN Validation - - Seller GSTN and Buyer GSTN should not be the same
                    // A missing SellerDtls or BuyerDtls is reported as required, and the check
                    // runs only when both are present. Two null GSTINs compare equal and are
                    // reported as the same.
                    if (eInvoiceData.SellerDtls == null) objSchemaValidator.generalerrors.Add("(SellerDtls) The SellerDtls field is required.");
                    // A missing BuyerDtls also means POS, stcd and pinCode stay 0, so the export
                    // rules below add their messages too.
                    if (eInvoiceData.BuyerDtls == null) objSchemaValidator.generalerrors.Add("(BuyerDtls) The BuyerDtls field is required.");
                    if (eInvoiceData.SellerDtls != null && eInvoiceData.BuyerDtls != null && eInvoiceData.SellerDtls.Gstin == eInvoiceData.BuyerDtls.Gstin)
                    {
                        objSchemaValidator.generalerrors.Add("Seller and Buyer GSTIN should not be the same.");
                    }
                    #endregion

                    #region Interstate/Intrastate Validation
                    // A missing TranDtls is reported as required; the supply type checks need it.
                    if (eInvoiceData.TranDtls == null) objSchemaValidator.generalerrors.Add("(TranDtls) The TranDtls field is required.");
                    //Intra
                    if (eInvoiceData.TranDtls != null && (eInvoiceData.TranDtls.SupTyp == "B2B" || eInvoiceData.TranDtls.SupTyp == "DEXP"))
                    {
                        // Only B2B and DEXP supplies reach this rule. Matching seller state code
                        // and POS means intra-state: seller "27" with POS "27" and IgstVal 100
                        // adds the first message. Seller "27" with POS "29" and CgstVal above zero
                        // adds the second. When neither state code nor POS parses, both are 0 and
                        // the supply is treated as intra-state.
                        if (EntityStateCode == POS)
                        {
                            if (IsTaxableInterState)
                            {
                                objSchemaValidator.generalerrors.Add("For Intra-state transaction, IGST amount is not applicable; only CGST and SGST amounts are applicable");
                            }
                        }
                        //Inter
                        else
                        {
                            if (IsTaxableSupply)
                            {
                                objSchemaValidator.generalerrors.Add("For inter-state transaction, CGST and SGST amounts are not applicable; only IGST amount is applicable");
                            }
                        }
                    }
                    #endregion

                    #region EXPWP POS
                    if (eInvoiceData.TranDtls != null && (eInvoiceData.TranDtls.SupTyp == "EXPWP" || eInvoiceData.TranDtls.SupTyp == "EXPWOP"))
                    {
                        // For EXPWP and EXPWOP, buyer POS and state code must both be 96 and the
                        // PIN must be 999999. Each value that fails adds its own message, so a
                        // buyer with none of them set gets all three.
                        if (POS != 96) { objSchemaValidator.generalerrors.Add("Recipient POS is incorrect for EXPWP/EXPWOP transaction"); }
                        if (stcd != 96) { objSchemaValidator.generalerrors.Add("Recipient state code is incorrect for EXPWP/EXPWOP transaction"); }
                        if (pinCode != 999999) { objSchemaValidator.generalerrors.Add("Recipient PIN code should be 999999 for EXPWP/EXPWOP transaction"); }
                    }
                    else
                    {
                        // Every other case, including a missing TranDtls, rejects PIN 999999.
                        if(pinCode == 999999) { objSchemaValidator.generalerrors.Add("Recipient PIN code cannot be 999999 other than EXPWP/EXPWOP transaction"); }
                    }
                    #endregion
                }
                #endregion

                //Get error details and save the log
                strErrorMessage = GetSchemaLog(GSTReturnType.eInvoice, objSchemaValidator, ref strError);
                strError = strErrorMessage;
                // Null properties are left out of the JSON. On success this string is returned to
                // the caller, and on failure it is written into the log next to the errors.
                jsonString = JsonConvert.SerializeObject(eInvoiceData, Formatting.None,
                                                                    new JsonSerializerSettings
                                                                    {
                                                                        NullValueHandling = NullValueHandling.Ignore
                                                                    });

                // On success no log is written and logfilepath is empty.
                if (string.IsNullOrEmpty(strErrorMessage))
                {
                    objSchemaResponse.result = true;
                    objSchemaResponse.logfilepath = string.Empty;
                    objSchemaResponse.json = jsonString;
                }
                else
                {
                    // The log name combines the current date as ddMMyyyy and the time as hhmmss.
                    string filename = "EInvoiceSchemaLog_" + DateTime.Now.ToString("ddMMyyyy") + "_" + DateTime.Now.ToString("hhmmss") + ".log";
                    // The log text holds a header, the failing JSON, a separator line, an errors
                    // header and then the error text from GetSchemaLog.
                    string schemaValidationMessage = ":: EInvoice JSON Schema validation result :: " + Environment.NewLine
                                                            + ":: EInvoice failed JSON Schema ::" + Environment.NewLine
                                                            + jsonString
                                                            + Environment.NewLine
                                                            + ":: ======================== ::" + Environment.NewLine;
                    schemaValidationMessage += ":: EInvoice schema validation errors ::" + Environment.NewLine;
                    GSTRSchemaLogOpen(schemaValidationMessage + strErrorMessage, filename, false);

                    // tempPath sets the folder reported to the caller. When
                    // HttpRuntime.AppDomainAppId is not null, meaning the code runs inside an
                    // ASP.NET application, the folder moves to the system temp path. Otherwise it
                    // stays under the application base directory.
                    string tempPath = AppDomain.CurrentDomain.BaseDirectory.ToString() + "DradeVelLog";
                    if (HttpRuntime.AppDomainAppId != null)
                    {
                        tempPath = Path.GetTempPath() + "DradeVelLog";
                    }

                    objSchemaResponse.errmsg = strErrorMessage;
                    objSchemaResponse.result = false;
                    // On failure json is null, so callers get JSON only when validation passes and
                    // must read errmsg or logfilepath otherwise.
                    objSchemaResponse.json = null;
                    objSchemaResponse.logfilepath = tempPath + "\\" + filename;
                }

                return objSchemaResponse;
            }
            catch (Exception ex)
            {
                // An unexpected exception is logged with its message only. strError receives the
                // same message, and the method returns null rather than a failed response, so
                // callers must check for null as well as result.
                SetLog.Log("FocusGSPAPI", "ValidateEInvoiceSchema Error : " + ex.Message);
                strError = ex.Message;
                return null;
            }
        }
    }
}
