/*
 * Checks a GSTR-1 return, section by section, and turns it into either compact JSON or a path to
 * an error log. The header object and each present section (B2B, B2CL, B2CS, EXP, CDNR, CDNUR, AT,
 * ATADJ, HSN, NIL, DOC ISSUE) go through IsValidModel, and failures become "(member) message"
 * strings. A shared errorgrp list collects these strings, and each section's list is stored on its
 * own property of a GSTRSchemaValidator. GetSchemaLog then turns that object into one log string.
 * An empty log gives a successful response carrying the serialized return; otherwise the JSON and
 * errors are written through GSTRSchemaLogOpen and the response points at a log file.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using TelsaRix.Schema.Models;
using System.Web;
using TelsaRix.Schema.Models.GSTR1;

namespace TelsaRix.Schema
{
    public partial class SchemaValidator
    {
        /// <summary>
        /// Validate the GSTR-1 JSON Schema.
        /// </summary>
        /// <param name="objGSTR1_Total">GSTR-1 Data</param>
        /// <param name="strError">Error message.</param>
        public SchemaResponse ValidateGSTR1Schema(GSTR1_Total objGSTR1_Total, ref string strError)
        {
            // Every step sits inside this try, so any exception ends in the catch below, and the
            // caller receives null instead of a SchemaResponse.
            try
            {
                // The response is only filled in at the end, after all sections are checked and
                // the log text is known.
                SchemaResponse objSchemaResponse = new SchemaResponse();

                // Collects one error list per section; GetSchemaLog later reads it to build the
                // combined log text.
                var schemaType = new GSTRSchemaValidator();
                // Scratch list for error strings. It is replaced with a fresh list at the start of
                // each section, so one section's messages never land in another's.
                var errorgrp = new List<string>();

                #region Header Errors

                // The header check runs only on the top-level object; its nested section lists are
                // validated one item at a time further down.
                if (objGSTR1_Total != null)
                {
                    ICollection<ValidationResult> results = null;
                    if (!IsValidModel(objGSTR1_Total, out results))
                    {
                        // Each failure is written as "(first member name) message". Only the first
                        // entry of MemberNames is used, even when a result names several members.
                        var errorResults = results.ToList();
                        foreach (var errlist in errorResults)
                        {
                            errorgrp.Add("(" + errlist.MemberNames.ToList()[0] + ") " + errlist.ErrorMessage.ToString());
                        }
                    }
                    // hdrerrors is assigned only when there is at least one error, so a clean
                    // header leaves that property untouched.
                    if (errorgrp != null && errorgrp.Count > 0)
                    {
                        // Distinct drops repeated messages and keeps the first occurrence of each
                        // in its original order; the separator line is added afterwards so it
                        // appears only once, at the end.
                        errorgrp = errorgrp.Distinct().ToList();
                        errorgrp.Add(":: ======================== ::");
                        // Later sections assign errorgrp a new list before use. Without that,
                        // their messages would be appended to this same list object, which
                        // hdrerrors still refers to.
                        schemaType.hdrerrors = errorgrp;
                    }
                }
                #endregion

                #region B2B
                // The B2B section is checked only when the return carries a b2b list. An absent
                // section leaves b2berrors at whatever GSTRSchemaValidator gives it.
                if (objGSTR1_Total.b2b != null)
                {
                    // A present section starts with an empty error list. It stays empty if nothing
                    // fails, which tells it apart from a section that was never supplied.
                    schemaType.b2berrors = new List<string>();
                    // Every B2B record, invoice and item adds to this one list, so the section
                    // reports all its failures together.
                    errorgrp = new List<string>();
                    foreach (B2B_Outward objB2B in objGSTR1_Total.b2b)
                    {
                        ICollection<ValidationResult> results = null;
                        // Validation goes in three levels: the record, each of its invoices, then
                        // each invoice's item details. Failures at every level are gathered
                        // without stopping early.
                        if (!IsValidModel(objB2B, out results))
                        {
                            var errorResults = results.ToList();
                            foreach (var errlist in errorResults)
                            {
                                errorgrp.Add("(" + errlist.MemberNames.ToList()[0] + ") " + errlist.ErrorMessage.ToString());
                            }
                        }

                        // A record with no invoice list, or an invoice with no item list, is
                        // reported by the list's Required attribute and the missing list is
                        // skipped. The other sections' lists below are walked the same way.
                        foreach (B2BInv objInv in objB2B.inv ?? Enumerable.Empty<B2BInv>())
                        {
                            results = null;
                            // Invoice-level messages carry no invoice number. For example, two
                            // invoices that fail the same field give identical strings, and the
                            // Distinct call below keeps only one of them.
                            if (!IsValidModel(objInv, out results))
                            {
                                var errorResults = results.ToList();
                                foreach (var errlist in errorResults)
                                {
                                    errorgrp.Add("(" + errlist.MemberNames.ToList()[0] + ") " + errlist.ErrorMessage.ToString());
                                }
                            }
                            foreach (B2Bitem objB2Bitem in objInv.itms ?? Enumerable.Empty<B2Bitem>())
                            {
                                results = null;
                                // Only the item's itm_det object is validated. The item's own num
                                // is used just to label the message.
                                if (!IsValidModel(objB2Bitem.itm_det, out results))
                                {
                                    var errorResults = results.ToList();
                                    foreach (var errlist in errorResults)
                                    {
                                        // Item messages name the invoice number and the item's
                                        // num, for example "(rt) Invoice No:INV1 line item
                                        // No:2-...". Different items therefore stay separate after
                                        // Distinct.
                                        errorgrp.Add("(" + errlist.MemberNames.ToList()[0] + ") Invoice No:" + objInv.inum + " line item No:" + objB2Bitem.num + "-" + errlist.ErrorMessage.ToString());
                                    }
                                }
                            }
                        }
                    }
                    if (errorgrp != null && errorgrp.Count > 0)
                    {
                        // Same dedupe-then-separator step as for the header; the B2B list replaces
                        // the empty one set at the start of the section.
                        errorgrp = errorgrp.Distinct().ToList();
                        errorgrp.Add(":: ======================== ::");
                        schemaType.b2berrors = errorgrp;
                    }
                }
                #endregion

                #region B2CL
                if (objGSTR1_Total.b2cl != null)
                {
                    // B2CL follows the B2B pattern: record, then invoices, then the itm_det of
                    // each item.
                    schemaType.b2clerrors = new List<string>();
                    errorgrp = new List<string>();
                    foreach (B2CL_Outward objB2CL in objGSTR1_Total.b2cl)
                    {
                        ICollection<ValidationResult> results = null;
                        if (!IsValidModel(objB2CL, out results))
                        {
                            var errorResults = results.ToList();
                            foreach (var errlist in errorResults)
                            {
                                errorgrp.Add("(" + errlist.MemberNames.ToList()[0] + ") " + errlist.ErrorMessage.ToString());
                            }
                        }
                        foreach (B2CLInv objInv in objB2CL.inv ?? Enumerable.Empty<B2CLInv>())
                        {
                            results = null;
                            if (!IsValidModel(objInv, out results))
                            {
                                var errorResults = results.ToList();
                                foreach (var errlist in errorResults)
                                {
                                    errorgrp.Add("(" + errlist.MemberNames.ToList()[0] + ") " + errlist.ErrorMessage.ToString());
                                }
                            }
                            // Each item's itm_det is validated, and its num and the invoice's inum
                            // label any failure.
                            foreach (B2CLitem objB2Bitem in objInv.itms ?? Enumerable.Empty<B2CLitem>())
                            {
                                results = null;
                                if (!IsValidModel(objB2Bitem.itm_det, out results))
                                {
                                    var errorResults = results.ToList();
                                    foreach (var errlist in errorResults)
                                    {
                                        errorgrp.Add("(" + errlist.MemberNames.ToList()[0] + ") Invoice No:" + objInv.inum + " line item No:" + objB2Bitem.num + "-" + errlist.ErrorMessage.ToString());
                                    }
                                }
                            }
                        }
                    }
                    if (errorgrp != null && errorgrp.Count > 0)
                    {
                        errorgrp = errorgrp.Distinct().ToList(); errorgrp.Add(":: ======================== ::");
                        schemaType.b2clerrors = errorgrp;
                    }
                }
                #endregion

                #region B2CS
                if (objGSTR1_Total.b2cs != null)
                {
                    // B2CS records have no nested invoices or items, so each record is validated
                    // on its own.
                    schemaType.b2cserrors = new List<string>();
                    errorgrp = new List<string>();
                    // Counter giving each B2CS record its 1-based position in the list, used as
                    // the "line item No" in messages.
                    int i = 0;
                    foreach (B2CS_Outward objB2CS in objGSTR1_Total.b2cs)
                    {
                        i++;
                        ICollection<ValidationResult> results = null;
                        if (!IsValidModel(objB2CS, out results))
                        {
                            var errorResults = results.ToList();
                            foreach (var errlist in errorResults)
                            {
                                // For example, a failure in the third b2cs record reads "(member)
                                // b2cs line item No:3-message".
                                errorgrp.Add("(" + errlist.MemberNames.ToList()[0] + ") b2cs line item No:" + i + "-" + errlist.ErrorMessage.ToString());
                            }
                        }
                    }
                    if (errorgrp != null && errorgrp.Count > 0)
                    {
                        errorgrp = errorgrp.Distinct().ToList(); errorgrp.Add(":: ======================== ::");
                        schemaType.b2cserrors = errorgrp;
                    }
                }
                #endregion

                #region EXP
                if (objGSTR1_Total.exp != null)
                {
                    schemaType.experrors = new List<string>();
                    errorgrp = new List<string>();
                    // EXP checks the record, its invoices, and then the invoice items themselves
                    // rather than an itm_det child.
                    foreach (EXP_Outward objEXP in objGSTR1_Total.exp)
                    {
                        ICollection<ValidationResult> results = null;
                        if (!IsValidModel(objEXP, out results))
                        {
                            var errorResults = results.ToList();
                            foreach (var errlist in errorResults)
                            {
                                errorgrp.Add("(" + errlist.MemberNames.ToList()[0] + ") " + errlist.ErrorMessage.ToString());
                            }
                        }

                        foreach (ExpInv objExpInv in objEXP.inv ?? Enumerable.Empty<ExpInv>())
                        {
                            results = null;
                            if (!IsValidModel(objExpInv, out results))
                            {
                                var errorResults = results.ToList();
                                foreach (var errlist in errorResults)
                                {
                                    errorgrp.Add("(" + errlist.MemberNames.ToList()[0] + ") " + errlist.ErrorMessage.ToString());
                                }
                            }
                            // k restarts at 0 for each export invoice, so item numbers are
                            // positions within that invoice, starting at 1.
                            int k = 0;
                            foreach (ExpItmDet objExpItm in objExpInv.itms ?? Enumerable.Empty<ExpItmDet>())
                            {
                                k++;
                                results = null;
                                if (!IsValidModel(objExpItm, out results))
                                {
                                    var errorResults = results.ToList();
                                    foreach (var errlist in errorResults)
                                    {
                                        // The item number is the counter k, not a field of the
                                        // item. The second item of an invoice is reported as "line
                                        // item No:2".
                                        errorgrp.Add("(" + errlist.MemberNames.ToList()[0] + ") Invoice No:" + objExpInv.inum + " line item No:" + k + "-" + errlist.ErrorMessage.ToString());
                                    }
                                }
                            }
                        }
                    }
                    if (errorgrp != null && errorgrp.Count > 0)
                    {
                        errorgrp = errorgrp.Distinct().ToList(); errorgrp.Add(":: ======================== ::");
                        schemaType.experrors = errorgrp;
                    }
                }
                #endregion

                #region CDNR
                if (objGSTR1_Total.cdnr != null)
                {
                    schemaType.cdnrerrors = new List<string>();
                    errorgrp = new List<string>();
                    // CDNR walks the record, its notes in nt, and the itm_det of each note item.
                    foreach (CDNR_Outward objCDNR in objGSTR1_Total.cdnr)
                    {
                        ICollection<ValidationResult> results = null;
                        if (!IsValidModel(objCDNR, out results))
                        {
                            var errorResults = results.ToList();
                            foreach (var errlist in errorResults)
                            {
                                errorgrp.Add("(" + errlist.MemberNames.ToList()[0] + ") " + errlist.ErrorMessage.ToString());
                            }
                        }

                        // Note-level failures are reported without the note number, so identical
                        // messages from different notes collapse in Distinct.
                        foreach (CdnInv objInv in objCDNR.nt ?? Enumerable.Empty<CdnInv>())
                        {
                            results = null;
                            if (!IsValidModel(objInv, out results))
                            {
                                var errorResults = results.ToList();
                                foreach (var errlist in errorResults)
                                {
                                    errorgrp.Add("(" + errlist.MemberNames.ToList()[0] + ") " + errlist.ErrorMessage.ToString());
                                }
                            }
                            foreach (CDNR_ItmDet objItm in objInv.itms ?? Enumerable.Empty<CDNR_ItmDet>())
                            {
                                results = null;
                                if (!IsValidModel(objItm.itm_det, out results))
                                {
                                    var errorResults = results.ToList();
                                    foreach (var errlist in errorResults)
                                    {
                                        // Item failures name the note by nt_num and the item by
                                        // its num field.
                                        errorgrp.Add("(" + errlist.MemberNames.ToList()[0] + ") credit/debit/refund voucher No:" + objInv.nt_num + " line item No:" + objItm.num + "-" + errlist.ErrorMessage.ToString());
                                    }
                                }
                            }
                        }
                    }
                    if (errorgrp != null && errorgrp.Count > 0)
                    {
                        errorgrp = errorgrp.Distinct().ToList(); errorgrp.Add(":: ======================== ::");
                        schemaType.cdnrerrors = errorgrp;
                    }
                }
                #endregion

                #region CDNUR
                if (objGSTR1_Total.cdnur != null)
                {
                    schemaType.cdnurerrors = new List<string>();
                    errorgrp = new List<string>();
                    // CDNUR records hold items directly, without a nested note list, so only two
                    // levels are checked.
                    foreach (CDNUR_Outward objCDNUR in objGSTR1_Total.cdnur)
                    {
                        ICollection<ValidationResult> results = null;
                        if (!IsValidModel(objCDNUR, out results))
                        {
                            var errorResults = results.ToList();
                            foreach (var errlist in errorResults)
                            {
                                errorgrp.Add("(" + errlist.MemberNames.ToList()[0] + ")" + errlist.ErrorMessage.ToString());
                            }
                        }

                        // Each item's itm_det is validated; the record's nt_num and the item's num
                        // label the message.
                        foreach (CDNUR_ItmDet objInv in objCDNUR.itms ?? Enumerable.Empty<CDNUR_ItmDet>())
                        {
                            results = null;
                            if (!IsValidModel(objInv.itm_det, out results))
                            {
                                var errorResults = results.ToList();
                                foreach (var errlist in errorResults)
                                {
                                    errorgrp.Add("(" + errlist.MemberNames.ToList()[0] + ") credit/debit/refund voucher No:" + objCDNUR.nt_num + " line item No:" + objInv.num + "-" + errlist.ErrorMessage.ToString());
                                }
                            }
                        }
                    }
                    if (errorgrp != null && errorgrp.Count > 0)
                    {
                        errorgrp = errorgrp.Distinct().ToList(); errorgrp.Add(":: ======================== ::");
                        schemaType.cdnurerrors = errorgrp;
                    }
                }
                #endregion

                #region AT
                if (objGSTR1_Total.at != null)
                {
                    schemaType.aterrors = new List<string>();
                    errorgrp = new List<string>();
                    // i counts AT records, not items, starting at 1.
                    int i = 0;
                    foreach (AT_Outward objAT in objGSTR1_Total.at)
                    {
                        i++;
                        ICollection<ValidationResult> results = null;
                        if (!IsValidModel(objAT, out results))
                        {
                            var errorResults = results.ToList();
                            foreach (var errlist in errorResults)
                            {
                                errorgrp.Add("(" + errlist.MemberNames.ToList()[0] + ") " + errlist.ErrorMessage.ToString());
                            }
                        }

                        foreach (ATmDet objItem in objAT.itms ?? Enumerable.Empty<ATmDet>())
                        {
                            results = null;
                            if (!IsValidModel(objItem, out results))
                            {
                                var errorResults = results.ToList();
                                foreach (var errlist in errorResults)
                                {
                                    // The number shown is the AT record's position, so every
                                    // failing item of the second record is reported as "at line
                                    // item No:2". Two items failing the same member with the same
                                    // message collapse into one entry.
                                    errorgrp.Add("(" + errlist.MemberNames.ToList()[0] + ") at line item No:" + i + "-" + errlist.ErrorMessage.ToString());
                                }
                            }
                        }
                    }
                    if (errorgrp != null && errorgrp.Count > 0)
                    {
                        errorgrp = errorgrp.Distinct().ToList(); errorgrp.Add(":: ======================== ::");
                        schemaType.aterrors = errorgrp;
                    }
                }
                #endregion

                #region ATADJ
                // ATADJ data is read from the txpd list and reported in atadjerrors.
                if (objGSTR1_Total.txpd != null)
                {
                    schemaType.atadjerrors = new List<string>();
                    errorgrp = new List<string>();
                    int i = 0;
                    foreach (TaxPaidData_Outward objadj in objGSTR1_Total.txpd)
                    {
                        i++;
                        ICollection<ValidationResult> results = null;
                        if (!IsValidModel(objadj, out results))
                        {
                            var errorResults = results.ToList();
                            foreach (var errlist in errorResults)
                            {
                                errorgrp.Add("(" + errlist.MemberNames.ToList()[0] + ") " + errlist.ErrorMessage.ToString());
                            }
                        }
                        // As for AT, items are numbered by their parent record's position i, not
                        // by their own place in itms.
                        foreach (TXPitms atitm in objadj.itms ?? Enumerable.Empty<TXPitms>())
                        {
                            results = null;
                            if (!IsValidModel(atitm, out results))
                            {
                                var errorResults = results.ToList();
                                foreach (var errlist in errorResults)
                                {
                                    errorgrp.Add("(" + errlist.MemberNames.ToList()[0] + ") atadj line item No:" + i + "-" + errlist.ErrorMessage.ToString());
                                }
                            }
                        }
                    }
                    if (errorgrp != null && errorgrp.Count > 0)
                    {
                        errorgrp = errorgrp.Distinct().ToList(); errorgrp.Add(":: ======================== ::");
                        schemaType.atadjerrors = errorgrp;
                    }
                }
                #endregion

                #region HSN
                // HSN items come from hsn.data and are validated one by one; there is no deeper
                // level.
                if (objGSTR1_Total.hsn != null)
                {
                    schemaType.hsnerrors = new List<string>();
                    errorgrp = new List<string>();

                    foreach (HSNdetails objhsndetails in objGSTR1_Total.hsn.data)
                    {
                        ICollection<ValidationResult> results = null;
                        if (!IsValidModel(objhsndetails, out results))
                        {
                            var errorResults = results.ToList();
                            foreach (var errlist in errorResults)
                            {
                                // HSN messages use each item's own num field instead of a counter.
                                errorgrp.Add("(" + errlist.MemberNames.ToList()[0] + ") hsn line item No:" + objhsndetails.num + "-" + errlist.ErrorMessage.ToString());
                            }
                        }
                    }
                    if (errorgrp != null && errorgrp.Count > 0)
                    {
                        errorgrp = errorgrp.Distinct().ToList(); errorgrp.Add(":: ======================== ::");
                        schemaType.hsnerrors = errorgrp;
                    }
                }
                #endregion

                #region NIL RATE SUPPLY
                // NIL items come from nil.inv and are numbered by a 1-based counter.
                if (objGSTR1_Total.nil != null)
                {
                    schemaType.nilerrors = new List<string>();
                    errorgrp = new List<string>();
                    int i = 0;
                    foreach (NilSupply objNil in objGSTR1_Total.nil.inv)
                    {
                        i++;
                        ICollection<ValidationResult> results = null;
                        if (!IsValidModel(objNil, out results))
                        {
                            var errorResults = results.ToList();
                            foreach (var errlist in errorResults)
                            {
                                // For example, a failure in the first nil item reads "(member) nil
                                // line item No:1-message".
                                errorgrp.Add("(" + errlist.MemberNames.ToList()[0] + ") nil line item No:" + i + "-" + errlist.ErrorMessage.ToString());
                            }
                        }
                    }
                    if (errorgrp != null && errorgrp.Count > 0)
                    {
                        errorgrp = errorgrp.Distinct().ToList(); errorgrp.Add(":: ======================== ::");
                        schemaType.nilerrors = errorgrp;
                    }
                }
                #endregion

                #region DOC ISSUE
                // DOC ISSUE checks each entry of doc_issue.doc_det and then the documents listed
                // in its docs.
                if (objGSTR1_Total.doc_issue != null)
                {
                    schemaType.docerrors = new List<string>();
                    errorgrp = new List<string>();

                    // Failures of a doc_det entry have no item label. Only the nested docs entries
                    // carry a number.
                    foreach (Doc_Details objdoc in objGSTR1_Total.doc_issue.doc_det)
                    {
                        ICollection<ValidationResult> results = null;
                        if (!IsValidModel(objdoc, out results))
                        {
                            var errorResults = results.ToList();
                            foreach (var errlist in errorResults)
                            {
                                errorgrp.Add("(" + errlist.MemberNames.ToList()[0] + ") " + errlist.ErrorMessage.ToString());
                            }
                        }
                        foreach (Doc_linewiseDetails objlinewise in objdoc.docs ?? Enumerable.Empty<Doc_linewiseDetails>())
                        {
                            results = null;
                            if (!IsValidModel(objlinewise, out results))
                            {
                                var errorResults = results.ToList();
                                foreach (var errlist in errorResults)
                                {
                                    // Docs entries are labelled by their own num field.
                                    errorgrp.Add("(" + errlist.MemberNames.ToList()[0] + ") docs line item No:" + objlinewise.num + "-" + errlist.ErrorMessage.ToString());
                                }
                            }
                        }
                    }
                    if (errorgrp != null && errorgrp.Count > 0)
                    {
                        errorgrp = errorgrp.Distinct().ToList(); errorgrp.Add(":: ======================== ::");
                        schemaType.docerrors = errorgrp;
                    }
                }
                #endregion

                #region Schema validation Log
                // Turns all the collected section lists into one log string. An empty result is
                // the only signal of success below. strError is passed by ref, so this call can
                // also change it.
                var strSchemaLog = GetSchemaLog(GSTReturnType.GSTR1, schemaType, ref strError);
                #endregion

                #region Convert Object to JSON
                // The return is wrapped in a one-item list and projected, and item [0] is
                // serialized. The result is the same as projecting the single object.
                var list = new List<GSTR1_Total> { objGSTR1_Total };
                // Only the properties listed here reach the JSON. With NullValueHandling.Ignore,
                // any of them that is null, such as a section that was not supplied, is left out
                // instead of written as null.
                var GSTR1 = new
                {
                    list = list.Select(x => new
                    {
                        x.gstin,
                        x.fp,
                        x.gt,
                        x.cur_gt,
                        x.version,
                        x.hash,
                        x.b2b,
                        x.b2cl,
                        x.b2cs,
                        x.exp,
                        x.at,
                        x.txpd,
                        x.cdnr,
                        x.cdnur,
                        x.nil,
                        x.hsn,
                        x.doc_issue
                    }).ToList()
                }; var strData = JsonConvert.SerializeObject(
                    GSTR1.list[0],
                    Formatting.None,
                    new JsonSerializerSettings
                    {
                        NullValueHandling = NullValueHandling.Ignore
                    });


                #endregion

                #region Log Schema JSON and Error

                // Success depends only on the log text being empty. The per-section lists are not
                // checked again here.
                if (string.IsNullOrEmpty(strSchemaLog))
                {
                    objSchemaResponse.result = true;
                    objSchemaResponse.logfilepath = string.Empty;
                    // On success the compact JSON goes back to the caller and no log path is
                    // given.
                    objSchemaResponse.json = strData;
                }
                else
                {
                    // The name is built from two calls to DateTime.Now. The "hh" pattern is a
                    // 12-hour clock, so 3 a.m. and 3 p.m. both give hour "03".
                    string filename = "GSTR1SchemaLog_" + DateTime.Now.ToString("ddMMyyyy") + "_" + DateTime.Now.ToString("hhmmss") + ".log";
                    // The log starts with a title, then the full serialized return, then a
                    // separator, then the heading for the error list that follows.
                    string strSchemaError = ":: GSTR1 JSON Schema validation result :: " + Environment.NewLine + ":: GSTR1 falied JSON Schema ::" + Environment.NewLine + strData + Environment.NewLine + ":: ======================== ::" + Environment.NewLine;
                    strSchemaError += ":: GSTR1 schema validation errors ::" + Environment.NewLine;
                    // The header text and the log from GetSchemaLog are written together under the
                    // file name built above.
                    GSTRSchemaLogOpen(strSchemaError + strSchemaLog, filename, true);

                    // The folder reported to the caller is built here, not read back from
                    // GSTRSchemaLogOpen: a "DradeVelLog" folder under the application base
                    // directory.
                    string filepath = AppDomain.CurrentDomain.BaseDirectory.ToString() + "DradeVelLog";

                    // HttpRuntime.AppDomainAppId is non-null when running inside an ASP.NET
                    // application domain; in that case the reported folder moves under the system
                    // temp path.
                    if (HttpRuntime.AppDomainAppId != null)
                    { filepath = Path.GetTempPath() + "DradeVelLog"; }

                    // On failure json is null, so a caller needs the log file to see both the
                    // rejected data and the errors.
                    objSchemaResponse.result = false;
                    objSchemaResponse.json = null;
                    // The path is joined with a backslash. For example, a temp path of "C:\Temp\"
                    // gives "C:\Temp\DradeVelLog\GSTR1SchemaLog_<date>_<time>.log".
                    objSchemaResponse.logfilepath = filepath + "\\" + filename;
                }

                // Returned for both outcomes; result tells them apart.
                return objSchemaResponse;
                #endregion
            }
            catch (Exception ex)
            {
                // Only the exception message is logged and copied to strError, not its stack
                // trace.
                SetLog.Log("AlmenoGSPAPI", " ValidateGSTR1Schema Error : " + ex.Message);
                strError = ex.Message;
                // A null return means an exception, unlike a response with result false, which
                // means validation errors.
                return null;
            }
        }
    }
}
