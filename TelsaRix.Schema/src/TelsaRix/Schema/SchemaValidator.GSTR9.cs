/*
 * Validates a GSTR9 save payload against the data-annotation rules on its model classes and
 * reports the outcome as a SchemaResponse. ValidateGSTR9Schema checks the root object first, then
 * each table that is present along with its nested sub-objects or line-item lists. It gathers
 * formatted messages per table into one GSTRSchemaValidator, reusing a single working list that is
 * reset for each table. That collector goes to GetSchemaLog: an empty log means the payload passes
 * and its compact JSON is returned; otherwise a log file name and content are built,
 * GSTRSchemaLogOpen is called, and the response carries a failure flag and the log path. Any
 * exception is recorded through SetLog.Log, copied to strError and turned into a null return.
 */
#region "Namespace"
using TelsaRix.Schema.Models;
using System;
using System.Collections.Generic;

using System.Linq;
using System.Web;

using System.ComponentModel.DataAnnotations;
using System.IO;
using System.IO.Compression;
using Newtonsoft.Json;
using TelsaRix.Schema.Models.GSTR9;
#endregion
namespace TelsaRix.Schema
{
    public partial class SchemaValidator
    {
        /// <summary>
        /// Validate GSTR9 Save Form Schema
        /// </summary>
        public SchemaResponse ValidateGSTR9Schema(TelsaRix.Schema.Models.GSTR9.Save_GSTR9 objGSTR9, ref string strError)
        {
            // Everything runs inside one try block, so a failure anywhere in the table checks, the
            // serialization or the log step skips all remaining work. The catch then returns null
            // instead of a SchemaResponse.
            try
            {
                // The response object is filled in only in the log section at the end. Every path
                // that returns normally sets result, json and logfilepath there.
                SchemaResponse objresult = new SchemaResponse();
                // Holds one error list per section: hdrerrors, then table4errors through
                // table18errors. A table that is null in the payload never touches its field,
                // which keeps whatever value the collector's constructor gives it.
                Models.GSTR1.GSTRSchemaValidator objGSTRSchemaValidatorNew = new Models.GSTR1.GSTRSchemaValidator(); // "GSTRSchemaValidator" Class added in GSTR1 folder
                // The same variable serves every section. Each table block assigns it a fresh list
                // before validating, so messages from one table never carry into the next.
                List<string> lstError = new List<string>();

                #region "Header"
                
                // The root check runs only for a non-null payload. A null payload still reaches
                // the table4 null test just after this block, and reading a member of null throws
                // there, so the catch returns null.
                if (objGSTR9 != null)
                {
                    #region "Save GSTR9"
                    
                    // The out collection receives the ValidationResult entries produced by
                    // IsValidModel, which is defined in another part of this partial class. Its
                    // contents are read only when the call reports the model as invalid.
                    ICollection<System.ComponentModel.DataAnnotations.ValidationResult> validationResultsNew;
                    // This validates the Save_GSTR9 object itself. Its nested tables are checked
                    // explicitly in the blocks below, each with the model type named at that call.
                    if (!(IsValidModel<Models.GSTR9.Save_GSTR9>(objGSTR9, out validationResultsNew)))
                    {
                        // The results are copied to a list before iterating, and every entry is
                        // turned into one message line.
                        var results = validationResultsNew.ToList();
                        foreach (var result in results)
                        {
                            // Each message is the first member name in parentheses followed by the
                            // error text. For example, MemberNames ["gstin"] with the message "is
                            // required" becomes "(gstin) is required". An entry whose MemberNames
                            // is empty makes the [0] index throw, which ends in the catch below.
                            lstError.Add("(" + result.MemberNames.ToList()[0] + ") " + result.ErrorMessage.ToString());
                        }
                    }
                    
                    // lstError was created above and is never null at this point. In practice the
                    // Count test alone decides whether the header list is published.
                    if (lstError != null && lstError.Count > 0)
                    {
                        // Distinct removes repeated identical strings. Two results that format to
                        // the same "(member) message" text appear only once in the reported list.
                        lstError = lstError.Distinct().ToList();
                        // The separator line is added after Distinct so that deduplication cannot
                        // merge or drop it. It always becomes the final entry of a non-empty list.
                        lstError.Add(":: ======================== ::");
                        // hdrerrors is assigned only when at least one header message exists. A
                        // valid root object leaves the field as the collector was constructed.
                        objGSTRSchemaValidatorNew.hdrerrors = lstError;
                    }
                    #endregion
                }
                #endregion

                #region "Table4"
                // Each table block follows the same shape: prepare an empty table list, validate
                // the table object, then validate each named sub-object, adding a heading line
                // before the messages of any sub-object that fails.
                if (objGSTR9.table4 != null)
                {
                    #region "Table4"
                    // The table's error field is set to an empty list as soon as the table is
                    // present. A table that validates cleanly therefore reports an empty list
                    // rather than the constructor's value.
                    objGSTRSchemaValidatorNew.table4errors = new List<string>();
                    // Messages from the header section were already published to hdrerrors. The
                    // list is replaced here so they are not counted again under table4.
                    lstError = new List<string>();
                    #region "Table4 Sub Table"
                    // One out variable is shared by every IsValidModel call in this table. Each
                    // call overwrites it, so each failure branch reads only the results of the
                    // call just made.
                    ICollection<System.ComponentModel.DataAnnotations.ValidationResult> lvalidationTable4Results;
                    // Failures on the Table4 object itself are added without a heading line. Only
                    // the sub-object checks below add a ":: table4 -> name ..." marker first.
                    if (!(IsValidModel<Models.GSTR9.Table4>(objGSTR9.table4, out lvalidationTable4Results)))
                    {
                        var results = lvalidationTable4Results.ToList();
                        foreach (var result in results)
                        {
                            lstError.Add("(" + result.MemberNames.ToList()[0] + ") " + result.ErrorMessage.ToString());
                        }
                    }

                    #region "b2c"
                    // b2c is checked as TaxableNegativeTaxes, the same type used for at later in
                    // this table. Any rule change on that class affects both entries.
                    if (!(IsValidModel<Models.GSTR9.TaxableNegativeTaxes>(objGSTR9.table4.b2c, out lvalidationTable4Results)))
                    {
                        // The heading is added only when b2c fails, and it is placed before that
                        // sub-object's messages so the log can show which part they belong to.
                        lstError.Add(":: table4 -> b2c validation errors::");
                        var results = lvalidationTable4Results.ToList();
                        foreach (var result in results)
                        {
                            lstError.Add("(" + result.MemberNames.ToList()[0] + ") " + result.ErrorMessage.ToString());
                        }
                    }
                    #endregion

                    #region "b2b"
                    // b2b is checked as TaxableTaxes. That type is also used for deemed, rchrg,
                    // cr_nt, dr_nt, amd_pos and amd_neg here, for dbn_amd and cdn_amd in table10,
                    // and for deemed_supp and not_returned in table16.
                    if (!(IsValidModel<Models.GSTR9.TaxableTaxes>(objGSTR9.table4.b2b, out lvalidationTable4Results)))
                    {
                        lstError.Add(":: table4 -> b2b validation errors::");
                        var results = lvalidationTable4Results.ToList();
                        foreach (var result in results)
                        {
                            lstError.Add("(" + result.MemberNames.ToList()[0] + ") " + result.ErrorMessage.ToString());
                        }
                    }
                    #endregion

                    #region "exp"
                    // exp and sez in this table both use TaxableSemiTaxes. Their messages differ
                    // only by the heading line placed above them.
                    if (!(IsValidModel<Models.GSTR9.TaxableSemiTaxes>(objGSTR9.table4.exp, out lvalidationTable4Results)))
                    {
                        lstError.Add(":: table4 -> exp validation errors::");
                        var results = lvalidationTable4Results.ToList();
                        foreach (var result in results)
                        {
                            lstError.Add("(" + result.MemberNames.ToList()[0] + ") " + result.ErrorMessage.ToString());
                        }
                    }
                    #endregion

                    #region "sez"
                    // The sez heading names table4 so it stays distinct from the table5 sez
                    // heading, which goes to a different list.
                    if (!(IsValidModel<Models.GSTR9.TaxableSemiTaxes>(objGSTR9.table4.sez, out lvalidationTable4Results)))
                    {
                        lstError.Add(":: table4 -> sez validation errors::");
                        var results = lvalidationTable4Results.ToList();
                        foreach (var result in results)
                        {
                            lstError.Add("(" + result.MemberNames.ToList()[0] + ") " + result.ErrorMessage.ToString());
                        }
                    }
                    #endregion

                    #region "deemed"
                    // deemed uses the same type as b2b. Its messages are grouped under its own
                    // heading, so identical rule failures on deemed and b2b still show up as
                    // separate groups.
                    if (!(IsValidModel<Models.GSTR9.TaxableTaxes>(objGSTR9.table4.deemed, out lvalidationTable4Results)))
                    {
                        lstError.Add(":: table4 -> deemed validation errors::");
                        var results = lvalidationTable4Results.ToList();
                        foreach (var result in results)
                        {
                            lstError.Add("(" + result.MemberNames.ToList()[0] + ") " + result.ErrorMessage.ToString());
                        }
                    }
                    #endregion

                    #region "at"
                    // at returns to TaxableNegativeTaxes, the type b2c uses, not the TaxableTaxes
                    // type of its neighbours.
                    if (!(IsValidModel<Models.GSTR9.TaxableNegativeTaxes>(objGSTR9.table4.at, out lvalidationTable4Results)))
                    {
                        lstError.Add(":: table4 -> at validation errors::");
                        var results = lvalidationTable4Results.ToList();
                        foreach (var result in results)
                        {
                            lstError.Add("(" + result.MemberNames.ToList()[0] + ") " + result.ErrorMessage.ToString());
                        }
                    }
                    #endregion

                    #region "rchrg"
                    // rchrg shares TaxableTaxes with the other table4 entries around it. Only the
                    // heading text tells its errors apart.
                    if (!(IsValidModel<Models.GSTR9.TaxableTaxes>(objGSTR9.table4.rchrg, out lvalidationTable4Results)))
                    {
                        lstError.Add(":: table4 -> rchrg validation errors::");
                        var results = lvalidationTable4Results.ToList();
                        foreach (var result in results)
                        {
                            lstError.Add("(" + result.MemberNames.ToList()[0] + ") " + result.ErrorMessage.ToString());
                        }
                    }
                    #endregion

                    #region "cr_nt"
                    // Credit notes (cr_nt) and debit notes (dr_nt) are checked one after the other
                    // with the same model type, each under its own heading.
                    if (!(IsValidModel<Models.GSTR9.TaxableTaxes>(objGSTR9.table4.cr_nt, out lvalidationTable4Results)))
                    {
                        lstError.Add(":: table4 -> cr_nt validation errors::");
                        var results = lvalidationTable4Results.ToList();
                        foreach (var result in results)
                        {
                            lstError.Add("(" + result.MemberNames.ToList()[0] + ") " + result.ErrorMessage.ToString());
                        }
                    }
                    #endregion

                    #region "dr_nt"
                    if (!(IsValidModel<Models.GSTR9.TaxableTaxes>(objGSTR9.table4.dr_nt, out lvalidationTable4Results)))
                    {
                        lstError.Add(":: table4 -> dr_nt validation errors::");
                        var results = lvalidationTable4Results.ToList();
                        foreach (var result in results)
                        {
                            lstError.Add("(" + result.MemberNames.ToList()[0] + ") " + result.ErrorMessage.ToString());
                        }
                    }
                    #endregion

                    #region "amd_pos"
                    // The two amendment entries, amd_pos and amd_neg, are the last table4
                    // sub-objects. Both use TaxableTaxes.
                    if (!(IsValidModel<Models.GSTR9.TaxableTaxes>(objGSTR9.table4.amd_pos, out lvalidationTable4Results)))
                    {
                        lstError.Add(":: table4 -> amd_pos validation errors::");
                        var results = lvalidationTable4Results.ToList();
                        foreach (var result in results)
                        {
                            lstError.Add("(" + result.MemberNames.ToList()[0] + ") " + result.ErrorMessage.ToString());
                        }
                    }
                    #endregion

                    #region "amd_neg"
                    if (!(IsValidModel<Models.GSTR9.TaxableTaxes>(objGSTR9.table4.amd_neg, out lvalidationTable4Results)))
                    {
                        lstError.Add(":: table4 -> amd_neg validation errors::");
                        var results = lvalidationTable4Results.ToList();
                        foreach (var result in results)
                        {
                            lstError.Add("(" + result.MemberNames.ToList()[0] + ") " + result.ErrorMessage.ToString());
                        }
                    }
                    #endregion

                    // Distinct runs over the whole table4 list, headings included. Identical
                    // message lines from two sub-objects collapse, but each heading is unique, so
                    // every group keeps its marker. For example, if b2b and deemed both yield
                    // "(txval) is required", only the first copy remains, under the b2b heading.
                    if (lstError != null && lstError.Count > 0)
                    {
                        lstError = lstError.Distinct().ToList();
                        lstError.Add(":: ======================== ::");
                        // Replaces the empty list set at the top of this block only when table4
                        // produced messages.
                        objGSTRSchemaValidatorNew.table4errors = lstError;
                    }
                    #endregion
                    #endregion
                }
                #endregion

                #region "Table5"
                // Table5 follows the table4 pattern. All ten sub-objects here are checked as
                // TaxableValueTax, so they share one set of rules and are told apart only by their
                // headings.
                if (objGSTR9.table5 != null)
                {
                    #region "Table5"
                    // Set to an empty list up front, like the other tables, so a present but valid
                    // table5 reports an empty list.
                    objGSTRSchemaValidatorNew.table5errors = new List<string>();
                    lstError = new List<string>();
                    #region "Table5"
                    // The out variable declared here is reused for the table and for all ten
                    // sub-object checks.
                    ICollection<System.ComponentModel.DataAnnotations.ValidationResult> lvalidationTable5Results;
                    // Table-level failures for Table5 go in without a heading, ahead of any
                    // sub-object groups.
                    if (!(IsValidModel<Models.GSTR9.Table5>(objGSTR9.table5, out lvalidationTable5Results)))
                    {
                        var results = lvalidationTable5Results.ToList();
                        foreach (var result in results)
                        {
                            lstError.Add("(" + result.MemberNames.ToList()[0] + ") " + result.ErrorMessage.ToString());
                        }
                    }

                    #region "zero_rtd"
                    // zero_rtd is the first of the ten TaxableValueTax checks, and the order of
                    // these blocks sets the order of the groups in table5errors.
                    if (!(IsValidModel<Models.GSTR9.TaxableValueTax>(objGSTR9.table5.zero_rtd, out lvalidationTable5Results)))
                    {
                        lstError.Add(":: table5 -> zero_rtd validation errors::");
                        var results = lvalidationTable5Results.ToList();
                        foreach (var result in results)
                        {
                            lstError.Add("(" + result.MemberNames.ToList()[0] + ") " + result.ErrorMessage.ToString());
                        }
                    }
                    #endregion

                    #region "sez"
                    // This sez entry is separate from table4's sez: a different model type, a
                    // different heading and a different target list.
                    if (!(IsValidModel<Models.GSTR9.TaxableValueTax>(objGSTR9.table5.sez, out lvalidationTable5Results)))
                    {
                        lstError.Add(":: table5 -> sez validation errors::");
                        var results = lvalidationTable5Results.ToList();
                        foreach (var result in results)
                        {
                            lstError.Add("(" + result.MemberNames.ToList()[0] + ") " + result.ErrorMessage.ToString());
                        }
                    }
                    #endregion

                    #region "rchrg"
                    // rchrg in table5 uses TaxableValueTax, whereas table4's rchrg uses
                    // TaxableTaxes, so the two can fail different rules.
                    if (!(IsValidModel<Models.GSTR9.TaxableValueTax>(objGSTR9.table5.rchrg, out lvalidationTable5Results)))
                    {
                        lstError.Add(":: table5 -> rchrg validation errors::");
                        var results = lvalidationTable5Results.ToList();
                        foreach (var result in results)
                        {
                            lstError.Add("(" + result.MemberNames.ToList()[0] + ") " + result.ErrorMessage.ToString());
                        }
                    }
                    #endregion

                    #region "exmt"
                    // exmt, nil and non_gst are consecutive TaxableValueTax checks, each with its
                    // own heading.
                    if (!(IsValidModel<Models.GSTR9.TaxableValueTax>(objGSTR9.table5.exmt, out lvalidationTable5Results)))
                    {
                        lstError.Add(":: table5 -> exmt validation errors::");
                        var results = lvalidationTable5Results.ToList();
                        foreach (var result in results)
                        {
                            lstError.Add("(" + result.MemberNames.ToList()[0] + ") " + result.ErrorMessage.ToString());
                        }
                    }
                    #endregion

                    #region "nil"
                    if (!(IsValidModel<Models.GSTR9.TaxableValueTax>(objGSTR9.table5.nil, out lvalidationTable5Results)))
                    {
                        lstError.Add(":: table5 -> nil validation errors::");
                        var results = lvalidationTable5Results.ToList();
                        foreach (var result in results)
                        {
                            lstError.Add("(" + result.MemberNames.ToList()[0] + ") " + result.ErrorMessage.ToString());
                        }
                    }
                    #endregion

                    #region "non_gst"
                    // non_gst is checked like its neighbours. A failure adds the heading line and
                    // then one line per ValidationResult.
                    if (!(IsValidModel<Models.GSTR9.TaxableValueTax>(objGSTR9.table5.non_gst, out lvalidationTable5Results)))
                    {
                        lstError.Add(":: table5 -> non_gst validation errors::");
                        var results = lvalidationTable5Results.ToList();
                        foreach (var result in results)
                        {
                            lstError.Add("(" + result.MemberNames.ToList()[0] + ") " + result.ErrorMessage.ToString());
                        }
                    }
                    #endregion

                    #region "cr_nt"
                    // The table5 credit and debit note entries use TaxableValueTax, unlike the
                    // table4 entries with the same names.
                    if (!(IsValidModel<Models.GSTR9.TaxableValueTax>(objGSTR9.table5.cr_nt, out lvalidationTable5Results)))
                    {
                        lstError.Add(":: table5 -> cr_nt validation errors::");
                        var results = lvalidationTable5Results.ToList();
                        foreach (var result in results)
                        {
                            lstError.Add("(" + result.MemberNames.ToList()[0] + ") " + result.ErrorMessage.ToString());
                        }
                    }
                    #endregion

                    #region "dr_nt"
                    if (!(IsValidModel<Models.GSTR9.TaxableValueTax>(objGSTR9.table5.dr_nt, out lvalidationTable5Results)))
                    {
                        lstError.Add(":: table5 -> dr_nt validation errors::");
                        var results = lvalidationTable5Results.ToList();
                        foreach (var result in results)
                        {
                            lstError.Add("(" + result.MemberNames.ToList()[0] + ") " + result.ErrorMessage.ToString());
                        }
                    }
                    #endregion

                    #region "amd_pos"
                    // The two amendment entries close table5, and their groups are the last ones
                    // before deduplication.
                    if (!(IsValidModel<Models.GSTR9.TaxableValueTax>(objGSTR9.table5.amd_pos, out lvalidationTable5Results)))
                    {
                        lstError.Add(":: table5 -> amd_pos validation errors::");
                        var results = lvalidationTable5Results.ToList();
                        foreach (var result in results)
                        {
                            lstError.Add("(" + result.MemberNames.ToList()[0] + ") " + result.ErrorMessage.ToString());
                        }
                    }
                    #endregion

                    #region "amd_neg"
                    if (!(IsValidModel<Models.GSTR9.TaxableValueTax>(objGSTR9.table5.amd_neg, out lvalidationTable5Results)))
                    {
                        lstError.Add(":: table5 -> amd_neg validation errors::");
                        var results = lvalidationTable5Results.ToList();
                        foreach (var result in results)
                        {
                            lstError.Add("(" + result.MemberNames.ToList()[0] + ") " + result.ErrorMessage.ToString());
                        }
                    }
                    #endregion

                    // Deduplication and the closing separator are applied to table5's list exactly
                    // as for table4.
                    if (lstError != null && lstError.Count > 0)
                    {
                        lstError = lstError.Distinct().ToList();
                        lstError.Add(":: ======================== ::");
                        objGSTRSchemaValidatorNew.table5errors = lstError;
                    }
                    #endregion
                    #endregion
                }
                #endregion

                #region "Table6"
                // Table6 mixes four line-item lists with single sub-objects. Lists are walked item
                // by item with a running item number, while single objects get a plain check.
                if (objGSTR9.table6 != null)
                {
                    #region "Table6"
                    objGSTRSchemaValidatorNew.table6errors = new List<string>();
                    lstError = new List<string>();
                    // indexTable6 numbers the items of whichever list is being walked. It is set
                    // back to zero before each list so numbering restarts at 1.
                    int indexTable6 = 0;
                    // isValidError records whether the current list's heading has been added yet.
                    // It starts false here and is cleared again before each later list.
                    bool isValidError = false;
                    #region "Table6"
                    ICollection<System.ComponentModel.DataAnnotations.ValidationResult> lvalidationTable6Results;
                    // Failures on the Table6 object itself appear first in table6errors, with no
                    // heading and no item number.
                    if (!(IsValidModel<Models.GSTR9.Table6>(objGSTR9.table6, out lvalidationTable6Results)))
                    {
                        var results = lvalidationTable6Results.ToList();
                        foreach (var result in results)
                        {
                            lstError.Add("(" + result.MemberNames.ToList()[0] + ") " + result.ErrorMessage.ToString());
                        }
                    }

                    // Starts the supp_non_rchrg numbering from zero, so the first item is reported
                    // as 1.
                    indexTable6 = 0;
                    #region "supp_non_rchrg"
                    // foreach needs a non-null list. A null supp_non_rchrg throws here, and the
                    // catch then returns null for the whole call, while an empty list adds
                    // nothing.
                    foreach (var i in objGSTR9.table6.supp_non_rchrg)
                    {
                        // The counter goes up before validation and for every item, valid or not,
                        // so the number matches the item's 1-based position. If items 1 and 2 pass
                        // and item 3 fails, its lines say "line item No:3".
                        indexTable6 = indexTable6 + 1; 
                        // Each supp_non_rchrg element is checked as SupplyTypeTaxes, the same type
                        // used for the two reverse-charge lists below.
                        if (!(IsValidModel<Models.GSTR9.SupplyTypeTaxes>(i, out lvalidationTable6Results)))
                        {
                            // The flag makes the heading appear once, before the first failing
                            // item, however many items fail in this list.
                            if (!isValidError)
                            {
                                lstError.Add(":: table6 -> supp_non_rchrg validation errors::");
                                    isValidError = true;
                            }
                            var results = lvalidationTable6Results.ToList();
                            foreach (var result in results)
                            {
                                // Item messages take the form "(member) line item No:N-message".
                                // Because N is part of the text, the same rule failing on items 2
                                // and 5 gives two different strings, and both survive Distinct.
                                lstError.Add("(" + result.MemberNames.ToList()[0] + ") line item No:" + indexTable6.ToString() + "-" + result.ErrorMessage.ToString());
                            }
                        }
                    }
                    #endregion

                    // Both the counter and the flag are reset so supp_rchrg_unreg numbers from 1
                    // and gets its own heading on its first failure.
                    indexTable6 = 0;
                    isValidError = false;
                    #region "supp_rchrg_unreg"
                    // A null supp_rchrg_unreg list throws here in the same way as the first list.
                    foreach (var i in objGSTR9.table6.supp_rchrg_unreg)
                    {
                        indexTable6 = indexTable6 + 1;
                        if (!(IsValidModel<Models.GSTR9.SupplyTypeTaxes>(i, out lvalidationTable6Results)))
                        {
                            if (!isValidError)
                            {
                                // The heading names the current list, so item numbers below it
                                // refer to positions within supp_rchrg_unreg only.
                                lstError.Add(":: table6 -> supp_rchrg_unreg validation errors::");
                                isValidError = true;
                            }
                            var results = lvalidationTable6Results.ToList();
                            foreach (var result in results)
                            {
                                lstError.Add("(" + result.MemberNames.ToList()[0] + ") line item No:" + indexTable6.ToString() + "-" + result.ErrorMessage.ToString());
                            }
                        }
                    }
                    #endregion

                    // Reset again for supp_rchrg_reg. Without this, numbering would continue from
                    // the previous list's count and its heading could be skipped.
                    indexTable6 = 0;
                    isValidError = false;
                    #region "supp_rchrg_reg"
                    foreach (var i in objGSTR9.table6.supp_rchrg_reg)
                    {
                        indexTable6 = indexTable6 + 1;
                        if (!(IsValidModel<Models.GSTR9.SupplyTypeTaxes>(i, out lvalidationTable6Results)))
                        {
                            if (!isValidError)
                            {
                                lstError.Add(":: table6 -> supp_rchrg_reg validation errors::");
                                isValidError = true;
                            }
                            var results = lvalidationTable6Results.ToList();
                            foreach (var result in results)
                            {
                                // Line items in supp_rchrg_reg report their position within this
                                // list, not across table6.
                                lstError.Add("(" + result.MemberNames.ToList()[0] + ") line item No:" + indexTable6.ToString() + "-" + result.ErrorMessage.ToString());
                            }
                        }
                    }
                    #endregion

                    // The last list-style entry, iog, gets its own reset of counter and flag.
                    indexTable6 = 0;
                    isValidError = false;
                    #region "iog"
                    foreach (var i in objGSTR9.table6.iog)
                    {
                        indexTable6 = indexTable6 + 1;
                        // iog elements are validated as IOGSupplyTypeTaxes rather than
                        // SupplyTypeTaxes, so they follow a separate rule set from the other three
                        // lists.
                        if (!(IsValidModel<Models.GSTR9.IOGSupplyTypeTaxes>(i, out lvalidationTable6Results)))
                        {
                            if (!isValidError)
                            {
                                lstError.Add(":: table6 -> iog validation errors::");
                                isValidError = true;
                            }
                            var results = lvalidationTable6Results.ToList();
                            foreach (var result in results)
                            {
                                lstError.Add("(" + result.MemberNames.ToList()[0] + ") line item No:" + indexTable6.ToString() + "-" + result.ErrorMessage.ToString());
                            }
                        }
                    }
                    #endregion

                    #region "ios"
                    // ios is a single object checked as SemiTaxes. Its messages carry no item
                    // number.
                    if (!(IsValidModel<Models.GSTR9.SemiTaxes>(objGSTR9.table6.ios, out lvalidationTable6Results)))
                    {
                        lstError.Add(":: table6 -> ios validation errors::");
                        var results = lvalidationTable6Results.ToList();
                        foreach (var result in results)
                        {
                            lstError.Add("(" + result.MemberNames.ToList()[0] + ") " + result.ErrorMessage.ToString());
                        }
                    }
                    #endregion

                    #region "isd"
                    // isd uses the general Taxes type. itc_clmd and other below, the table7 rule
                    // entries, table8, parts of table10 and the refund entries of table15 use it
                    // too.
                    if (!(IsValidModel<Models.GSTR9.Taxes>(objGSTR9.table6.isd, out lvalidationTable6Results)))
                    {
                        lstError.Add(":: table6 -> isd validation errors::");
                        var results = lvalidationTable6Results.ToList();
                        foreach (var result in results)
                        {
                            lstError.Add("(" + result.MemberNames.ToList()[0] + ") " + result.ErrorMessage.ToString());
                        }
                    }
                    #endregion

                    #region "itc_clmd"
                    if (!(IsValidModel<Models.GSTR9.Taxes>(objGSTR9.table6.itc_clmd, out lvalidationTable6Results)))
                    {
                        lstError.Add(":: table6 -> itc_clmd validation errors::");
                        var results = lvalidationTable6Results.ToList();
                        foreach (var result in results)
                        {
                            lstError.Add("(" + result.MemberNames.ToList()[0] + ") " + result.ErrorMessage.ToString());
                        }
                    }
                    #endregion

                    #region "tran1"
                    // tran1 and tran2 are checked as TRANSTaxes, the type table7 also uses for
                    // revsl_tran1 and revsl_tran2.
                    if (!(IsValidModel<Models.GSTR9.TRANSTaxes>(objGSTR9.table6.tran1, out lvalidationTable6Results)))
                    {
                        lstError.Add(":: table6 -> tran1 validation errors::");
                        var results = lvalidationTable6Results.ToList();
                        foreach (var result in results)
                        {
                            lstError.Add("(" + result.MemberNames.ToList()[0] + ") " + result.ErrorMessage.ToString());
                        }
                    }
                    #endregion

                    #region "tran2"
                    if (!(IsValidModel<Models.GSTR9.TRANSTaxes>(objGSTR9.table6.tran2, out lvalidationTable6Results)))
                    {
                        lstError.Add(":: table6 -> tran2 validation errors::");
                        var results = lvalidationTable6Results.ToList();
                        foreach (var result in results)
                        {
                            lstError.Add("(" + result.MemberNames.ToList()[0] + ") " + result.ErrorMessage.ToString());
                        }
                    }
                    #endregion

                    #region "other"
                    // other is the final table6 entry, a single Taxes object, unlike the table7
                    // other, which is a list.
                    if (!(IsValidModel<Models.GSTR9.Taxes>(objGSTR9.table6.other, out lvalidationTable6Results)))
                    {
                        lstError.Add(":: table6 -> other validation errors::");
                        var results = lvalidationTable6Results.ToList();
                        foreach (var result in results)
                        {
                            lstError.Add("(" + result.MemberNames.ToList()[0] + ") " + result.ErrorMessage.ToString());
                        }
                    }
                    #endregion

                    // Distinct here spans list items and single objects alike. Item-numbered lines
                    // stay apart because of their numbers, while repeated single-object lines
                    // collapse.
                    if (lstError != null && lstError.Count > 0)
                    {
                        lstError = lstError.Distinct().ToList();
                        lstError.Add(":: ======================== ::");
                        objGSTRSchemaValidatorNew.table6errors = lstError;
                    }
                    #endregion
                    #endregion
                }
                #endregion

                #region "Table7"
                // Table7 validates five Taxes entries and two TRANSTaxes entries first, and then
                // the other list line by line.
                if (objGSTR9.table7 != null)
                {
                    #region "Table7"
                    objGSTRSchemaValidatorNew.table7errors = new List<string>();
                    lstError = new List<string>();
                    // indexTable7 is declared here but used only when the other list is walked
                    // near the end of this block.
                    int indexTable7 = 0;
                    #region "Table7"
                    ICollection<System.ComponentModel.DataAnnotations.ValidationResult> lvalidationTable7Results;
                    // Table-level failures for Table7 are listed before any sub-object group.
                    if (!(IsValidModel<Models.GSTR9.Table7>(objGSTR9.table7, out lvalidationTable7Results)))
                    {
                        var results = lvalidationTable7Results.ToList();
                        foreach (var result in results)
                        {
                            lstError.Add("(" + result.MemberNames.ToList()[0] + ") " + result.ErrorMessage.ToString());
                        }
                    }

                    #region "rule37"
                    // rule37, rule39, rule42, rule43 and sec17 are all checked as Taxes. Their
                    // groups appear in that order.
                    if (!(IsValidModel<Models.GSTR9.Taxes>(objGSTR9.table7.rule37, out lvalidationTable7Results)))
                    {
                        lstError.Add(":: table7 -> rule37 validation errors::");
                        var results = lvalidationTable7Results.ToList();
                        foreach (var result in results)
                        {
                            lstError.Add("(" + result.MemberNames.ToList()[0] + ") " + result.ErrorMessage.ToString());
                        }
                    }
                    #endregion

                    #region "rule39"
                    if (!(IsValidModel<Models.GSTR9.Taxes>(objGSTR9.table7.rule39, out lvalidationTable7Results)))
                    {
                        lstError.Add(":: table7 -> rule39 validation errors::");
                        var results = lvalidationTable7Results.ToList();
                        foreach (var result in results)
                        {
                            lstError.Add("(" + result.MemberNames.ToList()[0] + ") " + result.ErrorMessage.ToString());
                        }
                    }
                    #endregion

                    #region "rule42"
                    // rule42 follows the same single-object pattern, with a heading added only on
                    // failure.
                    if (!(IsValidModel<Models.GSTR9.Taxes>(objGSTR9.table7.rule42, out lvalidationTable7Results)))
                    {
                        lstError.Add(":: table7 -> rule42 validation errors::");
                        var results = lvalidationTable7Results.ToList();
                        foreach (var result in results)
                        {
                            lstError.Add("(" + result.MemberNames.ToList()[0] + ") " + result.ErrorMessage.ToString());
                        }
                    }
                    #endregion

                    #region "rule43"
                    if (!(IsValidModel<Models.GSTR9.Taxes>(objGSTR9.table7.rule43, out lvalidationTable7Results)))
                    {
                        lstError.Add(":: table7 -> rule43 validation errors::");
                        var results = lvalidationTable7Results.ToList();
                        foreach (var result in results)
                        {
                            lstError.Add("(" + result.MemberNames.ToList()[0] + ") " + result.ErrorMessage.ToString());
                        }
                    }
                    #endregion

                    #region "sec17"
                    // sec17 is the last Taxes entry in table7 before the TRANSTaxes pair.
                    if (!(IsValidModel<Models.GSTR9.Taxes>(objGSTR9.table7.sec17, out lvalidationTable7Results)))
                    {
                        lstError.Add(":: table7 -> sec17 validation errors::");
                        var results = lvalidationTable7Results.ToList();
                        foreach (var result in results)
                        {
                            lstError.Add("(" + result.MemberNames.ToList()[0] + ") " + result.ErrorMessage.ToString());
                        }
                    }
                    #endregion

                    #region "revsl_tran1"
                    // revsl_tran1 and revsl_tran2 share TRANSTaxes with tran1 and tran2 in table6.
                    if (!(IsValidModel<Models.GSTR9.TRANSTaxes>(objGSTR9.table7.revsl_tran1, out lvalidationTable7Results)))
                    {
                        lstError.Add(":: table7 -> revsl_tran1 validation errors::");
                        var results = lvalidationTable7Results.ToList();
                        foreach (var result in results)
                        {
                            lstError.Add("(" + result.MemberNames.ToList()[0] + ") " + result.ErrorMessage.ToString());
                        }
                    }
                    #endregion

                    #region "revsl_tran2"
                    if (!(IsValidModel<Models.GSTR9.TRANSTaxes>(objGSTR9.table7.revsl_tran2, out lvalidationTable7Results)))
                    {
                        lstError.Add(":: table7 -> revsl_tran2 validation errors::");
                        var results = lvalidationTable7Results.ToList();
                        foreach (var result in results)
                        {
                            lstError.Add("(" + result.MemberNames.ToList()[0] + ") " + result.ErrorMessage.ToString());
                        }
                    }
                    #endregion

                    // The counter starts at zero just before the only list walked in table7.
                    indexTable7 = 0;
                    // isValidError is declared inside this block, separate from table6's flag of
                    // the same name, so it starts false for table7.
                    bool isValidError = false;
                    #region "other"
                    // other must be a non-null list. A null value throws here and the call returns
                    // null through the catch.
                    foreach (var i in objGSTR9.table7.other)
                    {
                        indexTable7 = indexTable7 + 1;
                        // Each element of other is checked as OtherTaxes, a type not used anywhere
                        // else in this method.
                        if (!(IsValidModel<Models.GSTR9.OtherTaxes>(i, out lvalidationTable7Results)))
                        {
                            if (!isValidError)
                            {
                                lstError.Add(":: table7 -> other validation errors::");
                                isValidError = true;
                            }
                            var results = lvalidationTable7Results.ToList();
                            foreach (var result in results)
                            {
                                // Line items from other report their 1-based position, in the same
                                // "line item No:N-" form used in table6.
                                lstError.Add("(" + result.MemberNames.ToList()[0] + ") line item No:" + indexTable7.ToString() + "-" + result.ErrorMessage.ToString());
                            }
                        }
                    }
                    #endregion

                    // table7errors receives the deduplicated list with its separator only if any
                    // table7 message was added.
                    if (lstError != null && lstError.Count > 0)
                    {
                        lstError = lstError.Distinct().ToList();
                        lstError.Add(":: ======================== ::");
                        objGSTRSchemaValidatorNew.table7errors = lstError;
                    }
                    #endregion
                    #endregion
                }
                #endregion

                #region "Table8"
                // Table8 has no lists. Its four sub-objects are all checked as Taxes, each under
                // its own heading.
                if (objGSTR9.table8 != null)
                {
                    #region "Table8"
                    objGSTRSchemaValidatorNew.table8errors = new List<string>();
                    lstError = new List<string>();
                    #region "Table8"
                    ICollection<System.ComponentModel.DataAnnotations.ValidationResult> lvalidationTable8Results;
                    // Failures on the Table8 object itself open table8errors without a heading.
                    if (!(IsValidModel<Models.GSTR9.Table8>(objGSTR9.table8, out lvalidationTable8Results)))
                    {
                        var results = lvalidationTable8Results.ToList();
                        foreach (var result in results)
                        {
                            lstError.Add("(" + result.MemberNames.ToList()[0] + ") " + result.ErrorMessage.ToString());
                        }
                    }
                    #region "itc_inwd_supp"
                    // itc_inwd_supp is the first of the four Taxes checks.
                    if (!(IsValidModel<Models.GSTR9.Taxes>(objGSTR9.table8.itc_inwd_supp, out lvalidationTable8Results)))
                    {
                        lstError.Add(":: table8 -> itc_inwd_supp validation errors::");
                        var results = lvalidationTable8Results.ToList();
                        foreach (var result in results)
                        {
                            lstError.Add("(" + result.MemberNames.ToList()[0] + ") " + result.ErrorMessage.ToString());
                        }
                    }
                    #endregion

                    #region "itc_nt_availd"
                    if (!(IsValidModel<Models.GSTR9.Taxes>(objGSTR9.table8.itc_nt_availd, out lvalidationTable8Results)))
                    {
                        lstError.Add(":: table8 -> itc_nt_availd validation errors::");
                        var results = lvalidationTable8Results.ToList();
                        foreach (var result in results)
                        {
                            lstError.Add("(" + result.MemberNames.ToList()[0] + ") " + result.ErrorMessage.ToString());
                        }
                    }
                    #endregion

                    #region "itc_nt_eleg"
                    // itc_nt_eleg follows itc_nt_availd. Both use the same type, so only their
                    // headings separate identical messages.
                    if (!(IsValidModel<Models.GSTR9.Taxes>(objGSTR9.table8.itc_nt_eleg, out lvalidationTable8Results)))
                    {
                        lstError.Add(":: table8 -> itc_nt_eleg validation errors::");
                        var results = lvalidationTable8Results.ToList();
                        foreach (var result in results)
                        {
                            lstError.Add("(" + result.MemberNames.ToList()[0] + ") " + result.ErrorMessage.ToString());
                        }
                    }
                    #endregion

                    #region "iog_taxpaid"
                    // iog_taxpaid is the last table8 entry. Its group ends just before the
                    // separator.
                    if (!(IsValidModel<Models.GSTR9.Taxes>(objGSTR9.table8.iog_taxpaid, out lvalidationTable8Results)))
                    {
                        lstError.Add(":: table8 -> iog_taxpaid validation errors::");
                        var results = lvalidationTable8Results.ToList();
                        foreach (var result in results)
                        {
                            lstError.Add("(" + result.MemberNames.ToList()[0] + ") " + result.ErrorMessage.ToString());
                        }
                    }
                    #endregion

                    if (lstError != null && lstError.Count > 0)
                    {
                        lstError = lstError.Distinct().ToList();
                        lstError.Add(":: ======================== ::");
                        objGSTRSchemaValidatorNew.table8errors = lstError;
                    }
                    #endregion
                    #endregion
                }
                #endregion

                #region "Table9"
                // Table9 uses a different model type for each tax head: IGST for iamt, CGST for
                // camt, SGST for samt and Cess for csamt. intr, fee and other share the Cash type.
                if (objGSTR9.table9 != null)
                {
                    #region "Table9"
                    objGSTRSchemaValidatorNew.table9errors = new List<string>();
                    lstError = new List<string>();
                    #region "Table9"
                    ICollection<System.ComponentModel.DataAnnotations.ValidationResult> lvalidationTable9Results;
                    if (!(IsValidModel<Models.GSTR9.Table9>(objGSTR9.table9, out lvalidationTable9Results)))
                    {
                        var results = lvalidationTable9Results.ToList();
                        foreach (var result in results)
                        {
                            lstError.Add("(" + result.MemberNames.ToList()[0] + ") " + result.ErrorMessage.ToString());
                        }
                    }

                    #region "iamt"
                    // iamt is validated as TaxpayablePaidIGSTTaxes, so its rules can differ from
                    // the CGST and SGST entries that follow.
                    if (!(IsValidModel<Models.GSTR9.TaxpayablePaidIGSTTaxes>(objGSTR9.table9.iamt, out lvalidationTable9Results)))
                    {
                        lstError.Add(":: table9 -> iamt validation errors::");
                        var results = lvalidationTable9Results.ToList();
                        foreach (var result in results)
                        {
                            lstError.Add("(" + result.MemberNames.ToList()[0] + ") " + result.ErrorMessage.ToString());
                        }
                    }
                    #endregion

                    #region "camt"
                    // camt uses TaxpayablePaidCGSTTaxes, which differs from both the IGST and SGST
                    // types.
                    if (!(IsValidModel<Models.GSTR9.TaxpayablePaidCGSTTaxes>(objGSTR9.table9.camt, out lvalidationTable9Results)))
                    {
                        lstError.Add(":: table9 -> camt validation errors::");
                        var results = lvalidationTable9Results.ToList();
                        foreach (var result in results)
                        {
                            lstError.Add("(" + result.MemberNames.ToList()[0] + ") " + result.ErrorMessage.ToString());
                        }
                    }
                    #endregion

                    #region "samt"
                    // samt is checked with the SGST-specific type.
                    if (!(IsValidModel<Models.GSTR9.TaxpayablePaidSGSTTaxes>(objGSTR9.table9.samt, out lvalidationTable9Results)))
                    {
                        lstError.Add(":: table9 -> samt validation errors::");
                        var results = lvalidationTable9Results.ToList();
                        foreach (var result in results)
                        {
                            lstError.Add("(" + result.MemberNames.ToList()[0] + ") " + result.ErrorMessage.ToString());
                        }
                    }
                    #endregion

                    #region "csamt"
                    // csamt uses TaxpayablePaidCessTaxes, the last of the per-head types in this
                    // table.
                    if (!(IsValidModel<Models.GSTR9.TaxpayablePaidCessTaxes>(objGSTR9.table9.csamt, out lvalidationTable9Results)))
                    {
                        lstError.Add(":: table9 -> csamt validation errors::");
                        var results = lvalidationTable9Results.ToList();
                        foreach (var result in results)
                        {
                            lstError.Add("(" + result.MemberNames.ToList()[0] + ") " + result.ErrorMessage.ToString());
                        }
                    }
                    #endregion

                    #region "intr"
                    // intr, fee and other all use TaxpayablePaidCashTaxes, so one rule change on
                    // that class affects all three.
                    if (!(IsValidModel<Models.GSTR9.TaxpayablePaidCashTaxes>(objGSTR9.table9.intr, out lvalidationTable9Results)))
                    {
                        lstError.Add(":: table9 -> intr validation errors::");
                        var results = lvalidationTable9Results.ToList();
                        foreach (var result in results)
                        {
                            lstError.Add("(" + result.MemberNames.ToList()[0] + ") " + result.ErrorMessage.ToString());
                        }
                    }
                    #endregion

                    #region "fee"
                    if (!(IsValidModel<Models.GSTR9.TaxpayablePaidCashTaxes>(objGSTR9.table9.fee, out lvalidationTable9Results)))
                    {
                        lstError.Add(":: table9 -> fee validation errors::");
                        var results = lvalidationTable9Results.ToList();
                        foreach (var result in results)
                        {
                            lstError.Add("(" + result.MemberNames.ToList()[0] + ") " + result.ErrorMessage.ToString());
                        }
                    }
                    #endregion

                    #region "other"
                    if (!(IsValidModel<Models.GSTR9.TaxpayablePaidCashTaxes>(objGSTR9.table9.other, out lvalidationTable9Results)))
                    {
                        lstError.Add(":: table9 -> other validation errors::");
                        var results = lvalidationTable9Results.ToList();
                        foreach (var result in results)
                        {
                            lstError.Add("(" + result.MemberNames.ToList()[0] + ") " + result.ErrorMessage.ToString());
                        }
                    }
                    #endregion

                    // Deduplication and the separator are applied to table9's list as for the
                    // other tables.
                    if (lstError != null && lstError.Count > 0)
                    {
                        lstError = lstError.Distinct().ToList();
                        lstError.Add(":: ======================== ::");
                        objGSTRSchemaValidatorNew.table9errors = lstError;
                    }
                    #endregion
                    #endregion
                }
                #endregion

                #region "Table10"
                // Table10 has two Taxes entries (itc_availd, itc_rvsl) and two TaxableTaxes
                // entries (dbn_amd, cdn_amd).
                if (objGSTR9.table10 != null)
                {
                    #region "Table10"
                    objGSTRSchemaValidatorNew.table10errors = new List<string>();
                    lstError = new List<string>();
                    #region "Table10"
                    ICollection<System.ComponentModel.DataAnnotations.ValidationResult> lvalidationTable10Results;
                    if (!(IsValidModel<Models.GSTR9.Table10>(objGSTR9.table10, out lvalidationTable10Results)))
                    {
                        var results = lvalidationTable10Results.ToList();
                        foreach (var result in results)
                        {
                            lstError.Add("(" + result.MemberNames.ToList()[0] + ") " + result.ErrorMessage.ToString());
                        }
                    }

                    #region "itc_availd"
                    // itc_availd and itc_rvsl are single Taxes objects, each reported under its
                    // own table10 heading.
                    if (!(IsValidModel<Models.GSTR9.Taxes>(objGSTR9.table10.itc_availd, out lvalidationTable10Results)))
                    {
                        lstError.Add(":: table10 -> itc_availd validation errors::");
                        var results = lvalidationTable10Results.ToList();
                        foreach (var result in results)
                        {
                            lstError.Add("(" + result.MemberNames.ToList()[0] + ") " + result.ErrorMessage.ToString());
                        }
                    }
                    #endregion

                    #region "itc_rvsl"
                    if (!(IsValidModel<Models.GSTR9.Taxes>(objGSTR9.table10.itc_rvsl, out lvalidationTable10Results)))
                    {
                        lstError.Add(":: table10 -> itc_rvsl validation errors::");
                        var results = lvalidationTable10Results.ToList();
                        foreach (var result in results)
                        {
                            lstError.Add("(" + result.MemberNames.ToList()[0] + ") " + result.ErrorMessage.ToString());
                        }
                    }
                    #endregion

                    #region "dbn_amd"
                    // dbn_amd and cdn_amd use TaxableTaxes, the type used for most table4 entries.
                    if (!(IsValidModel<Models.GSTR9.TaxableTaxes>(objGSTR9.table10.dbn_amd, out lvalidationTable10Results)))
                    {
                        lstError.Add(":: table10 -> dbn_amd validation errors::");
                        var results = lvalidationTable10Results.ToList();
                        foreach (var result in results)
                        {
                            lstError.Add("(" + result.MemberNames.ToList()[0] + ") " + result.ErrorMessage.ToString());
                        }
                    }
                    #endregion

                    #region "cdn_amd"
                    if (!(IsValidModel<Models.GSTR9.TaxableTaxes>(objGSTR9.table10.cdn_amd, out lvalidationTable10Results)))
                    {
                        lstError.Add(":: table10 -> cdn_amd validation errors::");
                        var results = lvalidationTable10Results.ToList();
                        foreach (var result in results)
                        {
                            lstError.Add("(" + result.MemberNames.ToList()[0] + ") " + result.ErrorMessage.ToString());
                        }
                    }
                    #endregion

                    if (lstError != null && lstError.Count > 0)
                    {
                        lstError = lstError.Distinct().ToList();
                        lstError.Add(":: ======================== ::");
                        objGSTRSchemaValidatorNew.table10errors = lstError;
                    }
                    #endregion
                    #endregion
                }
                #endregion

                #region "Table14"
                // Table14 checks five tax-head entries, and all of them use TaxpayablePaidTaxes.
                // This contrasts with table9, where each head has its own type.
                if (objGSTR9.table14 != null)
                {
                    #region "Table14"
                    objGSTRSchemaValidatorNew.table14errors = new List<string>();
                    lstError = new List<string>();
                    #region "Table14"
                    ICollection<System.ComponentModel.DataAnnotations.ValidationResult> lvalidationTable14Results;
                    if (!(IsValidModel<Models.GSTR9.Table14>(objGSTR9.table14, out lvalidationTable14Results)))
                    {
                        var results = lvalidationTable14Results.ToList();
                        foreach (var result in results)
                        {
                            lstError.Add("(" + result.MemberNames.ToList()[0] + ") " + result.ErrorMessage.ToString());
                        }
                    }

                    #region "iamt"
                    // iamt here is a TaxpayablePaidTaxes object, not the IGST-specific type table9
                    // uses for its iamt.
                    if (!(IsValidModel<Models.GSTR9.TaxpayablePaidTaxes>(objGSTR9.table14.iamt, out lvalidationTable14Results)))
                    {
                        lstError.Add(":: table14 -> iamt validation errors::");
                        var results = lvalidationTable14Results.ToList();
                        foreach (var result in results)
                        {
                            lstError.Add("(" + result.MemberNames.ToList()[0] + ") " + result.ErrorMessage.ToString());
                        }
                    }
                    #endregion

                    #region "camt"
                    if (!(IsValidModel<Models.GSTR9.TaxpayablePaidTaxes>(objGSTR9.table14.camt, out lvalidationTable14Results)))
                    {
                        lstError.Add(":: table14 -> camt validation errors::");
                        var results = lvalidationTable14Results.ToList();
                        foreach (var result in results)
                        {
                            lstError.Add("(" + result.MemberNames.ToList()[0] + ") " + result.ErrorMessage.ToString());
                        }
                    }
                    #endregion

                    #region "samt"
                    if (!(IsValidModel<Models.GSTR9.TaxpayablePaidTaxes>(objGSTR9.table14.samt, out lvalidationTable14Results)))
                    {
                        lstError.Add(":: table14 -> samt validation errors::");
                        var results = lvalidationTable14Results.ToList();
                        foreach (var result in results)
                        {
                            lstError.Add("(" + result.MemberNames.ToList()[0] + ") " + result.ErrorMessage.ToString());
                        }
                    }
                    #endregion

                    #region "csamt"
                    if (!(IsValidModel<Models.GSTR9.TaxpayablePaidTaxes>(objGSTR9.table14.csamt, out lvalidationTable14Results)))
                    {
                        lstError.Add(":: table14 -> csamt validation errors::");
                        var results = lvalidationTable14Results.ToList();
                        foreach (var result in results)
                        {
                            lstError.Add("(" + result.MemberNames.ToList()[0] + ") " + result.ErrorMessage.ToString());
                        }
                    }
                    #endregion

                    #region "intr"
                    // intr is the last table14 entry and is checked with the same type as the four
                    // tax heads before it.
                    if (!(IsValidModel<Models.GSTR9.TaxpayablePaidTaxes>(objGSTR9.table14.intr, out lvalidationTable14Results)))
                    {
                        lstError.Add(":: table14 -> intr validation errors::");
                        var results = lvalidationTable14Results.ToList();
                        foreach (var result in results)
                        {
                            lstError.Add("(" + result.MemberNames.ToList()[0] + ") " + result.ErrorMessage.ToString());
                        }
                    }
                    #endregion

                    if (lstError != null && lstError.Count > 0)
                    {
                        lstError = lstError.Distinct().ToList();
                        lstError.Add(":: ======================== ::");
                        objGSTRSchemaValidatorNew.table14errors = lstError;
                    }
                    #endregion
                    #endregion
                }
                #endregion

                #region "Table15"
                // Table15 checks four refund entries as Taxes and three demand entries as
                // ExtraTaxes.
                if (objGSTR9.table15 != null)
                {
                    #region "Table15"
                    objGSTRSchemaValidatorNew.table15errors = new List<string>();
                    lstError = new List<string>();
                    #region "Table15"
                    ICollection<System.ComponentModel.DataAnnotations.ValidationResult> lvalidationTable15Results;
                    if (!(IsValidModel<Models.GSTR9.Table15>(objGSTR9.table15, out lvalidationTable15Results)))
                    {
                        var results = lvalidationTable15Results.ToList();
                        foreach (var result in results)
                        {
                            lstError.Add("(" + result.MemberNames.ToList()[0] + ") " + result.ErrorMessage.ToString());
                        }
                    }

                    #region "rfd_clmd"
                    // rfd_clmd, rfd_sanc, rfd_rejt and rfd_pend are all Taxes checks, each under
                    // its own heading.
                    if (!(IsValidModel<Models.GSTR9.Taxes>(objGSTR9.table15.rfd_clmd, out lvalidationTable15Results)))
                    {
                        lstError.Add(":: table15 -> rfd_clmd validation errors::");
                        var results = lvalidationTable15Results.ToList();
                        foreach (var result in results)
                        {
                            lstError.Add("(" + result.MemberNames.ToList()[0] + ") " + result.ErrorMessage.ToString());
                        }
                    }
                    #endregion

                    #region "rfd_sanc"
                    if (!(IsValidModel<Models.GSTR9.Taxes>(objGSTR9.table15.rfd_sanc, out lvalidationTable15Results)))
                    {
                        lstError.Add(":: table15 -> rfd_sanc validation errors::");
                        var results = lvalidationTable15Results.ToList();
                        foreach (var result in results)
                        {
                            lstError.Add("(" + result.MemberNames.ToList()[0] + ") " + result.ErrorMessage.ToString());
                        }
                    }
                    #endregion

                    #region "rfd_rejt"
                    if (!(IsValidModel<Models.GSTR9.Taxes>(objGSTR9.table15.rfd_rejt, out lvalidationTable15Results)))
                    {
                        lstError.Add(":: table15 -> rfd_rejt validation errors::");
                        var results = lvalidationTable15Results.ToList();
                        foreach (var result in results)
                        {
                            lstError.Add("(" + result.MemberNames.ToList()[0] + ") " + result.ErrorMessage.ToString());
                        }
                    }
                    #endregion

                    #region "rfd_pend"
                    if (!(IsValidModel<Models.GSTR9.Taxes>(objGSTR9.table15.rfd_pend, out lvalidationTable15Results)))
                    {
                        lstError.Add(":: table15 -> rfd_pend validation errors::");
                        var results = lvalidationTable15Results.ToList();
                        foreach (var result in results)
                        {
                            lstError.Add("(" + result.MemberNames.ToList()[0] + ") " + result.ErrorMessage.ToString());
                        }
                    }
                    #endregion

                    #region "tax_dmnd"
                    // tax_dmnd, tax_paid and dmnd_pend use ExtraTaxes, a type used only in this
                    // table.
                    if (!(IsValidModel<Models.GSTR9.ExtraTaxes>(objGSTR9.table15.tax_dmnd, out lvalidationTable15Results)))
                    {
                        lstError.Add(":: table15 -> tax_dmnd validation errors::");
                        var results = lvalidationTable15Results.ToList();
                        foreach (var result in results)
                        {
                            lstError.Add("(" + result.MemberNames.ToList()[0] + ") " + result.ErrorMessage.ToString());
                        }
                    }
                    #endregion

                    #region "tax_paid"
                    if (!(IsValidModel<Models.GSTR9.ExtraTaxes>(objGSTR9.table15.tax_paid, out lvalidationTable15Results)))
                    {
                        lstError.Add(":: table15 -> tax_paid validation errors::");
                        var results = lvalidationTable15Results.ToList();
                        foreach (var result in results)
                        {
                            lstError.Add("(" + result.MemberNames.ToList()[0] + ") " + result.ErrorMessage.ToString());
                        }
                    }
                    #endregion

                    #region "dmnd_pend"
                    if (!(IsValidModel<Models.GSTR9.ExtraTaxes>(objGSTR9.table15.dmnd_pend, out lvalidationTable15Results)))
                    {
                        lstError.Add(":: table15 -> dmnd_pend validation errors::");
                        var results = lvalidationTable15Results.ToList();
                        foreach (var result in results)
                        {
                            lstError.Add("(" + result.MemberNames.ToList()[0] + ") " + result.ErrorMessage.ToString());
                        }
                    }
                    #endregion


                    // Only a non-empty table15 list replaces the empty list set when the block
                    // started.
                    if (lstError != null && lstError.Count > 0)
                    {
                        lstError = lstError.Distinct().ToList();
                        lstError.Add(":: ======================== ::");
                        objGSTRSchemaValidatorNew.table15errors = lstError;
                    }
                    #endregion
                    #endregion
                }
                #endregion

                #region "Table16"
                // Table16 checks comp_supp as TaxableValueTax, and deemed_supp and not_returned as
                // TaxableTaxes.
                if (objGSTR9.table16 != null)
                {
                    #region "Table16"
                    objGSTRSchemaValidatorNew.table16errors = new List<string>();
                    lstError = new List<string>();
                    #region "Table16"
                    ICollection<System.ComponentModel.DataAnnotations.ValidationResult> lvalidationTable16Results;
                    if (!(IsValidModel<Models.GSTR9.Table16>(objGSTR9.table16, out lvalidationTable16Results)))
                    {
                        var results = lvalidationTable16Results.ToList();
                        foreach (var result in results)
                        {
                            lstError.Add("(" + result.MemberNames.ToList()[0] + ") " + result.ErrorMessage.ToString());
                        }
                    }

                    #region "comp_supp"
                    // comp_supp shares TaxableValueTax with all ten table5 entries.
                    if (!(IsValidModel<Models.GSTR9.TaxableValueTax>(objGSTR9.table16.comp_supp, out lvalidationTable16Results)))
                    {
                        lstError.Add(":: table16 -> comp_supp validation errors::");
                        var results = lvalidationTable16Results.ToList();
                        foreach (var result in results)
                        {
                            lstError.Add("(" + result.MemberNames.ToList()[0] + ") " + result.ErrorMessage.ToString());
                        }
                    }
                    #endregion

                    #region "deemed_supp"
                    if (!(IsValidModel<Models.GSTR9.TaxableTaxes>(objGSTR9.table16.deemed_supp, out lvalidationTable16Results)))
                    {
                        lstError.Add(":: table16 -> deemed_supp validation errors::");
                        var results = lvalidationTable16Results.ToList();
                        foreach (var result in results)
                        {
                            lstError.Add("(" + result.MemberNames.ToList()[0] + ") " + result.ErrorMessage.ToString());
                        }
                    }
                    #endregion

                    #region "not_returned"
                    // not_returned is the last table16 entry. Like deemed_supp it uses
                    // TaxableTaxes.
                    if (!(IsValidModel<Models.GSTR9.TaxableTaxes>(objGSTR9.table16.not_returned, out lvalidationTable16Results)))
                    {
                        lstError.Add(":: table16 -> not_returned validation errors::");
                        var results = lvalidationTable16Results.ToList();
                        foreach (var result in results)
                        {
                            lstError.Add("(" + result.MemberNames.ToList()[0] + ") " + result.ErrorMessage.ToString());
                        }
                    }
                    #endregion

                    if (lstError != null && lstError.Count > 0)
                    {
                        lstError = lstError.Distinct().ToList();
                        lstError.Add(":: ======================== ::");
                        objGSTRSchemaValidatorNew.table16errors = lstError;
                    }
                    #endregion
                    #endregion
                }
                #endregion

                #region "Table17"
                // Table17 has only the table-level check and one items list, which is walked with
                // a numbered counter.
                if (objGSTR9.table17 != null)
                {
                    #region "Table17"
                    objGSTRSchemaValidatorNew.table17errors = new List<string>();
                    lstError = new List<string>();
                    // indexTable17 gives each item's 1-based position in items.
                    int indexTable17 = 0;
                    // isValidError makes the items heading appear only once, before the first
                    // failing item.
                    bool isValidError = false;
                    #region "Table17"
                    ICollection<System.ComponentModel.DataAnnotations.ValidationResult> lvalidationTable17Results;
                    if (!(IsValidModel<Models.GSTR9.Table17>(objGSTR9.table17, out lvalidationTable17Results)))
                    {
                        var results = lvalidationTable17Results.ToList();
                        foreach (var result in results)
                        {
                            lstError.Add("(" + result.MemberNames.ToList()[0] + ") " + result.ErrorMessage.ToString());
                        }
                    }


                    #region "items"
                    // items must be non-null. A null list throws here and the catch ends the call
                    // with null, while an empty list adds no messages.
                    foreach (var i in objGSTR9.table17.items)
                    {
                        indexTable17 = indexTable17 + 1;
                        // Each item is validated as Item, the same type used for table18's items.
                        if (!(IsValidModel<Models.GSTR9.Item>(i, out lvalidationTable17Results)))
                        {
                            if (!isValidError)
                            {
                                lstError.Add(":: table17 -> items validation errors::");
                                isValidError = true;
                            }
                            var results = lvalidationTable17Results.ToList();
                            foreach (var result in results)
                            {
                                // Item messages carry "line item No:N", where N counts every item,
                                // so a failure on the fourth item reads "No:4" even if the first
                                // three passed.
                                lstError.Add("(" + result.MemberNames.ToList()[0] + ") line item No:" + indexTable17.ToString() + "-" + result.ErrorMessage.ToString());
                            }
                        }
                    }
                    #endregion

                    if (lstError != null && lstError.Count > 0)
                    {
                        lstError = lstError.Distinct().ToList();
                        lstError.Add(":: ======================== ::");
                        objGSTRSchemaValidatorNew.table17errors = lstError;
                    }
                    #endregion
                    #endregion
                }
                #endregion

                #region "Table18"
                // Table18 mirrors table17 exactly. It has its own counter, flag and target list.
                if (objGSTR9.table18 != null)
                {
                    #region "Table18"
                    objGSTRSchemaValidatorNew.table18errors = new List<string>();
                    lstError = new List<string>();
                    int indexTable18 = 0;
                    bool isValidError = false;
                    #region "Table18"
                    ICollection<System.ComponentModel.DataAnnotations.ValidationResult> lvalidationTable18Results;
                    if (!(IsValidModel<Models.GSTR9.Table18>(objGSTR9.table18, out lvalidationTable18Results)))
                    {
                        var results = lvalidationTable18Results.ToList();
                        foreach (var result in results)
                        {
                            lstError.Add("(" + result.MemberNames.ToList()[0] + ") " + result.ErrorMessage.ToString());
                        }
                    }


                    #region "items"
                    // A null table18 items list throws here in the same way as table17's.
                    foreach (var i in objGSTR9.table18.items)
                    {
                        indexTable18 = indexTable18 + 1;
                        if (!(IsValidModel<Models.GSTR9.Item>(i, out lvalidationTable18Results)))
                        {
                            if (!isValidError)
                            {
                                lstError.Add(":: table18 -> items validation errors::");
                                isValidError = true;
                            }
                            var results = lvalidationTable18Results.ToList();
                            foreach (var result in results)
                            {
                                // Item numbers restart at 1 for table18, so "line item No:1" here
                                // refers to table18's first item.
                                lstError.Add("(" + result.MemberNames.ToList()[0] + ") line item No:" + indexTable18.ToString() + "-" + result.ErrorMessage.ToString());
                            }
                        }
                    }
                    #endregion

                    // Last per-table step. After this, every present table has either an empty
                    // list or its deduplicated messages with a trailing separator.
                    if (lstError != null && lstError.Count > 0)
                    {
                        lstError = lstError.Distinct().ToList();
                        lstError.Add(":: ======================== ::");
                        objGSTRSchemaValidatorNew.table18errors = lstError;
                    }
                    #endregion
                    #endregion
                }
                #endregion

                #region "Log File"

                // All collected lists reach GetSchemaLog through the validator object, together
                // with the GSTR9 return type. strError is passed by ref, so that call can set it.
                // Whether the returned string is empty is the only pass or fail test this method
                // applies.
                string strlog = GetSchemaLog((GSTReturnType.GSTR9), objGSTRSchemaValidatorNew, ref strError);
                // The payload is serialized on both paths. Formatting.None produces a single line,
                // and NullValueHandling.Ignore leaves out null properties, so absent tables do not
                // appear as keys.
                string response = JsonConvert.SerializeObject((TelsaRix.Schema.Models.GSTR9.Save_GSTR9)objGSTR9, Newtonsoft.Json.Formatting.None, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });

               

                // Both null and "" count as no log, and therefore as a pass.
                if (string.IsNullOrEmpty(strlog))
                {
                    // On a pass, the caller receives the compact JSON and an empty log path.
                    objresult.result = true;
                    objresult.logfilepath = string.Empty;
                    objresult.json = response;
                }
                else
                {
                    // The name combines the day as ddMMyyyy with the time as hhmmss. Because hh is
                    // the 12-hour hour with no AM/PM marker, both 14:05:09 and 02:05:09 give
                    // "020509".
                    string strFileName = "GSTR9SchemaLog_" + System.DateTime.Now.ToString("ddMMyyyy") + "_" + System.DateTime.Now.ToString("hhmmss") + ".log";
                    // The file begins with a title line, then the failing JSON on its own line,
                    // then a separator. The next line adds an errors heading, after which the log
                    // text from GetSchemaLog follows.
                    string strFileCompleteContent = ":: GSTR9 JSON Schema validation result :: " + System.Environment.NewLine + ":: GSTR9 failed JSON Schema ::" + System.Environment.NewLine + response + System.Environment.NewLine + ":: ======================== ::" + System.Environment.NewLine;
                    strFileCompleteContent = strFileCompleteContent + ":: GSTR9 schema validation errors ::" + System.Environment.NewLine;
                    // GSTRSchemaLogOpen, defined elsewhere, receives the assembled text with
                    // strlog appended, plus the file name built above.
                    GSTRSchemaLogOpen(strFileCompleteContent + strlog, strFileName, true);

                    // The directory reported to the caller is worked out here, separately from the
                    // GSTRSchemaLogOpen call. It must match wherever that method writes for
                    // logfilepath to point at the file.
                    string strBaseDir = System.AppDomain.CurrentDomain.BaseDirectory.ToString() + @"DradeVelLog";
                    // HttpRuntime.AppDomainAppId is non-null when the code runs inside an ASP.NET
                    // application domain, and in that case the temp folder replaces the
                    // application base directory.
                    if (!(HttpRuntime.AppDomainAppId == null))
                    {
                        // Path.GetTempPath returns a path ending with a directory separator, so
                        // "DradeVelLog" becomes a folder directly under the temp directory.
                        strBaseDir = Path.GetTempPath() + @"DradeVelLog";
                    }
                    // On failure, json is null, so the caller has only the log path and strError
                    // to work with.
                    objresult.result = false;
                    objresult.json = null;
                    // The full path joins the base folder and file name with a backslash.
                    objresult.logfilepath = strBaseDir + @"\" + strFileName;
                }
                // Both branches above lead to this single normal return.
                return objresult;

                #endregion
            }
            catch (Exception ex)
            {
                // The exception message is recorded with the method name before anything is
                // returned.
                SetLog.Log("FocusGSPAPI", " ValidateGSTR9Schema Error : " + ex.Message);
                // strError is overwritten with the exception text, replacing anything GetSchemaLog
                // may have written into it.
                strError = ex.Message;
                // A null return means an exception occurred, unlike a SchemaResponse with result
                // false, which means validation errors were found. Callers must check for null
                // before reading result.
                return null;
            }
        }
    }
}
