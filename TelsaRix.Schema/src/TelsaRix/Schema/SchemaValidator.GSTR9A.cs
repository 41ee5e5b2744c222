/*
 * Checks a GSTR9A return object, table by table, against its data-annotation rules, and turns the
 * outcome into either compact JSON or a pointer to a log file. Each present table, and each of its
 * named parts, goes through IsValidModel. Failures become "(member) message" strings grouped under
 * heading lines, are deduplicated, are closed with a separator line, and are stored in that
 * table's list on one shared error holder. GetSchemaLog then renders the whole holder as text.
 * Empty text means success and the response carries the JSON; otherwise the JSON and the errors go
 * to GSTRSchemaLogOpen and the response names the log file.
 */
#region Imports

using System;
using System.IO;
using System.Xml.Serialization;
using System.Web;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

using System.Linq;

using Newtonsoft.Json;

using TelsaRix.Schema.Models.GSTR9A;
#endregion Imports

namespace TelsaRix.Schema
{
    public partial class SchemaValidator
    {
        /// <summary>
        /// The return has three possible outcomes. On success, result is true and json is set. On
        /// validation failure, result is false, json is null and logfilepath is set. A null return
        /// happens only when an exception reaches the catch, and then strError holds its message.
        /// strError is also passed by ref into GetSchemaLog, so that call may change it even on a
        /// normal return.
        /// </summary>
        public SchemaResponse ValidateGSTR9ASchema(Save_GSTR9A objGSTR9A, ref string strError)
        {
            try
            {

                // The response starts empty and gets its fields only in one of the two branches
                // after validation, so every non-null return has result, json and logfilepath set
                // explicitly.
                SchemaResponse schemaResponse = new SchemaResponse();

                // This shared error holder keeps the header list and one list per table.
                // GetSchemaLog reads the holder as a whole after every table has been checked, so
                // each block below only writes into it and never reads it back. Its type comes
                // from the GSTR1 models namespace and is reused here for this return.
                Models.GSTR1.GSTRSchemaValidator objGstr9aSchema = new Models.GSTR1.GSTRSchemaValidator();
                // strErrors is a working list. Each table block below replaces it with a fresh
                // list before collecting messages, so one table's messages never carry into the
                // next table's list.
                List<string> strErrors = new List<string>();

                if (objGSTR9A != null)
                {
                    // IsValidModel hands back its findings through the out parameter. results is
                    // read only when the call returns false, so its starting null is never
                    // enumerated here.
                    ICollection<ValidationResult> results = null;
                    // This first pass covers the rules declared directly on the return object
                    // itself. Each table is checked again separately below.
                    if (!IsValidModel(objGSTR9A, out results))
                    {
                        var rs = results.ToList();
                        foreach (var item in rs)
                        {
                            // Each message is prefixed with its first member name in parentheses.
                            // For example, a result for member x with message "is required"
                            // becomes "(x) is required".
                            strErrors.Add("(" + item.MemberNames.ToList()[0] + ") " + item.ErrorMessage.ToString());
                        }
                    }
                    if (strErrors != null && strErrors.Count > 0)
                    {
                        // Distinct drops repeated messages and keeps the order of first
                        // appearance. The separator is added after deduplication, so each block
                        // ends with exactly one separator line.
                        strErrors = strErrors.Distinct().ToList();
                        strErrors.Add(":: ======================== ::");
                        // hdrerrors is assigned only when at least one header error exists.
                        // Otherwise it keeps whatever value the new holder started with.
                        objGstr9aSchema.hdrerrors = strErrors;
                    }
                }
                // Unlike the header list, every present table gets an empty list first. So after
                // this block table5errors is non-null, and it stays empty when table5 passes. An
                // absent table leaves its field untouched.
                if (objGSTR9A.table5 != null)
                {
                    objGstr9aSchema.table5errors = new List<string>();
                    strErrors = new List<string>();
                    ICollection<ValidationResult> results = null;
                    // table5 is checked only at its own level. None of its parts is validated
                    // separately here.
                    if (!IsValidModel(objGSTR9A.table5, out results))
                    {
                        var rs = results.ToList();
                        foreach (var item in rs)
                        {
                            strErrors.Add("(" + item.MemberNames.ToList()[0] + ") " + item.ErrorMessage.ToString());
                        }
                    }
                    if (strErrors != null && strErrors.Count > 0)
                    {
                        strErrors = strErrors.Distinct().ToList();
                        strErrors.Add(":: ======================== ::");
                        objGstr9aSchema.table5errors = strErrors;
                    }
                }
                if (objGSTR9A.table6 != null)
                {
                    objGstr9aSchema.table6errors = new List<string>();
                    strErrors = new List<string>();
                    // lineitemNo is the 1-based position of the current tx_trnovr entry and tags
                    // each message with the entry that failed. isTaxErrorsexists makes the heading
                    // appear once, just before the first failing entry, however many entries fail.
                    int lineitemNo = 0;
                    Boolean isTaxErrorsexists = false;
                    ICollection<ValidationResult> results = null;
                    if (!IsValidModel(objGSTR9A.table6, out results))
                    {
                        var rs = results.ToList();
                        foreach (var item in rs)
                        {
                            strErrors.Add("(" + item.MemberNames.ToList()[0] + ") " + item.ErrorMessage.ToString());
                        }
                    }

                    lineitemNo = 0;
                    // The counter is reset just above and advanced before each check, so the first
                    // entry is numbered 1. Entries that pass still advance it, which keeps the
                    // numbers matching positions in the list.
                    foreach (var item in objGSTR9A.table6.tx_trnovr)
                    {
                        lineitemNo++;
                        // results is reused. Each call overwrites it through the out argument, so
                        // only the current entry's findings are read.
                        if (!IsValidModel(item, out results))
                        {
                            if (!isTaxErrorsexists)
                            {
                                strErrors.Add(":: table6 -> tx_trnovr validation errors::");
                                isTaxErrorsexists = true;
                            }
                            var rs = results.ToList();
                            foreach (var validationResult in rs)
                            {
                                // These messages take the form "(member) line item No:3-message".
                                // The number keeps identical messages from different entries apart
                                // when Distinct runs later. Without it, the same failure on
                                // several entries would collapse into one line.
                                strErrors.Add("(" + validationResult.MemberNames.ToList()[0] + ") line item No:" + lineitemNo.ToString() + "-" + validationResult.ErrorMessage.ToString());
                            }
                        }
                    }
                    // exmp is a single object and is checked once. Its heading is added only when
                    // it fails, and it comes after any tx_trnovr messages, so the log lists
                    // line-item problems first.
                    if (!IsValidModel(objGSTR9A.table6.exmp, out results))
                    {
                        strErrors.Add(":: table6 -> exmp validation errors::");
                        var rs = results.ToList();
                        foreach (var item in rs)
                        {
                            strErrors.Add("(" + item.MemberNames.ToList()[0] + ") " + item.ErrorMessage.ToString());
                        }
                    }
                    if (strErrors != null && strErrors.Count > 0)
                    {
                        // Every heading in this block is different, and line numbers make repeated
                        // entry messages unique. So Distinct here mostly removes repeats that come
                        // from the table-level pass.
                        strErrors = strErrors.Distinct().ToList();
                        strErrors.Add(":: ======================== ::");
                        objGstr9aSchema.table6errors = strErrors;
                    }
                }
                // The table's own rules run first, then b2b, b2bur and imps in that order. Each
                // failing part adds its heading and then its messages, and this is the order in
                // which they appear in the final log.
                if (objGSTR9A.table7 != null)
                {
                    objGstr9aSchema.table7errors = new List<string>();
                    strErrors = new List<string>();
                    ICollection<ValidationResult> results = null;
                    if (!IsValidModel(objGSTR9A.table7, out results))
                    {
                        var rs = results.ToList();
                        foreach (var item in rs)
                        {
                            strErrors.Add("(" + item.MemberNames.ToList()[0] + ") " + item.ErrorMessage.ToString());
                        }
                    }
                    // A part's heading is written only when that part fails, so a passing part
                    // leaves no trace in the list.
                    if (!IsValidModel(objGSTR9A.table7.b2b, out results))
                    {
                        strErrors.Add(":: table7 -> b2b validation errors::");
                        var rs = results.ToList();
                        foreach (var item in rs)
                        {
                            strErrors.Add("(" + item.MemberNames.ToList()[0] + ") " + item.ErrorMessage.ToString());
                        }
                    }
                    if (!IsValidModel(objGSTR9A.table7.b2bur, out results))
                    {
                        strErrors.Add(":: table7 -> b2bur validation errors::");
                        var rs = results.ToList();
                        foreach (var item in rs)
                        {
                            strErrors.Add("(" + item.MemberNames.ToList()[0] + ") " + item.ErrorMessage.ToString());
                        }
                    }
                    if (!IsValidModel(objGSTR9A.table7.imps, out results))
                    {
                        strErrors.Add(":: table7 -> imps validation errors::");
                        var rs = results.ToList();
                        foreach (var item in rs)
                        {
                            strErrors.Add("(" + item.MemberNames.ToList()[0] + ") " + item.ErrorMessage.ToString());
                        }
                    }
                    if (strErrors != null && strErrors.Count > 0)
                    {
                        strErrors = strErrors.Distinct().ToList();
                        strErrors.Add(":: ======================== ::");
                        objGstr9aSchema.table7errors = strErrors;
                    }
                }
                // table8 follows the same pattern, with two parts, b2b and impg, checked after the
                // table itself.
                if (objGSTR9A.table8 != null)
                {
                    objGstr9aSchema.table8errors = new List<string>();
                    strErrors = new List<string>();
                    ICollection<ValidationResult> results = null;
                    if (!IsValidModel(objGSTR9A.table8, out results))
                    {
                        var rs = results.ToList();
                        foreach (var item in rs)
                        {
                            strErrors.Add("(" + item.MemberNames.ToList()[0] + ") " + item.ErrorMessage.ToString());
                        }
                    }
                    // Each heading names both the table and the part. That way the same member
                    // name under table7 b2b and under table8 b2b can be told apart in the log.
                    if (!IsValidModel(objGSTR9A.table8.b2b, out results))
                    {
                        strErrors.Add(":: table8 -> b2b validation errors::");
                        var rs = results.ToList();
                        foreach (var item in rs)
                        {
                            strErrors.Add("(" + item.MemberNames.ToList()[0] + ") " + item.ErrorMessage.ToString());
                        }
                    }

                    if (!IsValidModel(objGSTR9A.table8.impg, out results))
                    {
                        strErrors.Add(":: table8 -> impg validation errors::");
                        var rs = results.ToList();
                        foreach (var item in rs)
                        {
                            strErrors.Add("(" + item.MemberNames.ToList()[0] + ") " + item.ErrorMessage.ToString());
                        }
                    }
                    if (strErrors != null && strErrors.Count > 0)
                    {
                        strErrors = strErrors.Distinct().ToList();
                        strErrors.Add(":: ======================== ::");
                        objGstr9aSchema.table8errors = strErrors;
                    }
                }
                // table9 has a single part, tx_pay, checked after the table's own rules.
                if (objGSTR9A.table9 != null)
                {
                    objGstr9aSchema.table9errors = new List<string>();
                    strErrors = new List<string>();
                    ICollection<ValidationResult> results = null;
                    if (!IsValidModel(objGSTR9A.table9, out results))
                    {
                        var rs = results.ToList();
                        foreach (var item in rs)
                        {
                            strErrors.Add("(" + item.MemberNames.ToList()[0] + ") " + item.ErrorMessage.ToString());
                        }
                    }
                    if (!IsValidModel(objGSTR9A.table9.tx_pay, out results))
                    {
                        strErrors.Add(":: table9 -> tx_pay validation errors::");
                        var rs = results.ToList();
                        foreach (var item in rs)
                        {
                            strErrors.Add("(" + item.MemberNames.ToList()[0] + ") " + item.ErrorMessage.ToString());
                        }
                    }
                    if (strErrors != null && strErrors.Count > 0)
                    {
                        strErrors = strErrors.Distinct().ToList();
                        strErrors.Add(":: ======================== ::");
                        objGstr9aSchema.table9errors = strErrors;
                    }
                }
                // table10 checks four parts in a fixed order: txosa_cn, txosa_dn, b2b_cn, then
                // b2b_dn. Each one gets its own heading when it fails.
                if (objGSTR9A.table10 != null)
                {
                    objGstr9aSchema.table10errors = new List<string>();
                    strErrors = new List<string>();
                    ICollection<ValidationResult> results = null;
                    if (!IsValidModel(objGSTR9A.table10, out results))
                    {
                        var rs = results.ToList();
                        foreach (var item in rs)
                        {
                            strErrors.Add("(" + item.MemberNames.ToList()[0] + ") " + item.ErrorMessage.ToString());
                        }
                    }
                    // As elsewhere, results is overwritten by each call, so one part's findings
                    // never appear under another part's heading.
                    if (!IsValidModel(objGSTR9A.table10.txosa_cn, out results))
                    {
                        strErrors.Add(":: table10 -> txosa_cn validation errors::");
                        var rs = results.ToList();
                        foreach (var item in rs)
                        {
                            strErrors.Add("(" + item.MemberNames.ToList()[0] + ") " + item.ErrorMessage.ToString());
                        }
                    }
                    if (!IsValidModel(objGSTR9A.table10.txosa_dn, out results))
                    {
                        strErrors.Add(":: table10 -> txosa_dn validation errors::");
                        var rs = results.ToList();
                        foreach (var item in rs)
                        {
                            strErrors.Add("(" + item.MemberNames.ToList()[0] + ") " + item.ErrorMessage.ToString());
                        }
                    }
                    if (!IsValidModel(objGSTR9A.table10.b2b_cn, out results))
                    {
                        strErrors.Add(":: table10 -> b2b_cn validation errors::");
                        var rs = results.ToList();
                        foreach (var item in rs)
                        {
                            strErrors.Add("(" + item.MemberNames.ToList()[0] + ") " + item.ErrorMessage.ToString());
                        }
                    }
                    if (!IsValidModel(objGSTR9A.table10.b2b_dn, out results))
                    {
                        strErrors.Add(":: table10 -> b2b_dn validation errors::");
                        var rs = results.ToList();
                        foreach (var item in rs)
                        {
                            strErrors.Add("(" + item.MemberNames.ToList()[0] + ") " + item.ErrorMessage.ToString());
                        }
                    }
                    if (strErrors != null && strErrors.Count > 0)
                    {
                        strErrors = strErrors.Distinct().ToList();
                        strErrors.Add(":: ======================== ::");
                        objGstr9aSchema.table10errors = strErrors;
                    }
                }
                // table14 checks pay and then paid. A failure in both produces two headed groups
                // in that order.
                if (objGSTR9A.table14 != null)
                {
                    objGstr9aSchema.table14errors = new List<string>();
                    strErrors = new List<string>();
                    ICollection<ValidationResult> results = null;
                    if (!IsValidModel(objGSTR9A.table14, out results))
                    {
                        var rs = results.ToList();
                        foreach (var item in rs)
                        {
                            strErrors.Add("(" + item.MemberNames.ToList()[0] + ") " + item.ErrorMessage.ToString());
                        }
                    }
                    if (!IsValidModel(objGSTR9A.table14.pay, out results))
                    {
                        strErrors.Add(":: table14 -> pay validation errors::");
                        var rs = results.ToList();
                        foreach (var item in rs)
                        {
                            strErrors.Add("(" + item.MemberNames.ToList()[0] + ") " + item.ErrorMessage.ToString());
                        }
                    }

                    if (!IsValidModel(objGSTR9A.table14.paid, out results))
                    {
                        strErrors.Add(":: table14 -> paid validation errors::");
                        var rs = results.ToList();
                        foreach (var item in rs)
                        {
                            strErrors.Add("(" + item.MemberNames.ToList()[0] + ") " + item.ErrorMessage.ToString());
                        }
                    }
                    if (strErrors != null && strErrors.Count > 0)
                    {
                        strErrors = strErrors.Distinct().ToList();
                        strErrors.Add(":: ======================== ::");
                        objGstr9aSchema.table14errors = strErrors;
                    }
                }
                // table15 has the most parts: seven, checked in the order rfd_clmd, rfd_sanc,
                // rfd_rejt, rfd_pend, tax_dmnd, txpd and dmnd_pend.
                if (objGSTR9A.table15 != null)
                {
                    objGstr9aSchema.table15errors = new List<string>();
                    strErrors = new List<string>();
                    ICollection<ValidationResult> results = null;
                    if (!IsValidModel(objGSTR9A.table15, out results))
                    {
                        var rs = results.ToList();
                        foreach (var item in rs)
                        {
                            strErrors.Add("(" + item.MemberNames.ToList()[0] + ") " + item.ErrorMessage.ToString());
                        }
                    }
                    if (!IsValidModel(objGSTR9A.table15.rfd_clmd, out results))
                    {
                        strErrors.Add(":: table15 -> rfd_clmd validation errors::");
                        var rs = results.ToList();
                        foreach (var item in rs)
                        {
                            strErrors.Add("(" + item.MemberNames.ToList()[0] + ") " + item.ErrorMessage.ToString());
                        }
                    }
                    if (!IsValidModel(objGSTR9A.table15.rfd_sanc, out results))
                    {
                        strErrors.Add(":: table15 -> rfd_sanc validation errors::");
                        var rs = results.ToList();
                        foreach (var item in rs)
                        {
                            strErrors.Add("(" + item.MemberNames.ToList()[0] + ") " + item.ErrorMessage.ToString());
                        }
                    }
                    if (!IsValidModel(objGSTR9A.table15.rfd_rejt, out results))
                    {
                        strErrors.Add(":: table15 -> rfd_rejt validation errors::");
                        var rs = results.ToList();
                        foreach (var item in rs)
                        {
                            strErrors.Add("(" + item.MemberNames.ToList()[0] + ") " + item.ErrorMessage.ToString());
                        }
                    }
                    if (!IsValidModel(objGSTR9A.table15.rfd_pend, out results))
                    {
                        strErrors.Add(":: table15 -> rfd_pend validation errors::");
                        var rs = results.ToList();
                        foreach (var item in rs)
                        {
                            strErrors.Add("(" + item.MemberNames.ToList()[0] + ") " + item.ErrorMessage.ToString());
                        }
                    }
                    // Messages from different parts are not tagged with the part name, only placed
                    // under its heading. Two parts that report the same message text therefore
                    // collapse into one line under the earlier heading when Distinct runs.
                    if (!IsValidModel(objGSTR9A.table15.tax_dmnd, out results))
                    {
                        strErrors.Add(":: table15 -> tax_dmnd validation errors::");
                        var rs = results.ToList();
                        foreach (var item in rs)
                        {
                            strErrors.Add("(" + item.MemberNames.ToList()[0] + ") " + item.ErrorMessage.ToString());
                        }
                    }
                    if (!IsValidModel(objGSTR9A.table15.txpd, out results))
                    {
                        strErrors.Add(":: table15 -> txpd validation errors::");
                        var rs = results.ToList();
                        foreach (var item in rs)
                        {
                            strErrors.Add("(" + item.MemberNames.ToList()[0] + ") " + item.ErrorMessage.ToString());
                        }
                    }
                    if (!IsValidModel(objGSTR9A.table15.dmnd_pend, out results))
                    {
                        strErrors.Add(":: table15 -> dmnd_pend validation errors::");
                        var rs = results.ToList();
                        foreach (var item in rs)
                        {
                            strErrors.Add("(" + item.MemberNames.ToList()[0] + ") " + item.ErrorMessage.ToString());
                        }
                    }
                    if (strErrors != null && strErrors.Count > 0)
                    {
                        strErrors = strErrors.Distinct().ToList();
                        strErrors.Add(":: ======================== ::");
                        objGstr9aSchema.table15errors = strErrors;
                    }
                }
                // table16 is the last table checked: first debit, then credit. Any table not
                // covered by a block in this method contributes no list to the holder.
                if (objGSTR9A.table16 != null)
                {
                    objGstr9aSchema.table16errors = new List<string>();
                    strErrors = new List<string>();
                    ICollection<ValidationResult> results = null;
                    if (!IsValidModel(objGSTR9A.table16, out results))
                    {
                        var rs = results.ToList();
                        foreach (var item in rs)
                        {
                            strErrors.Add("(" + item.MemberNames.ToList()[0] + ") " + item.ErrorMessage.ToString());
                        }
                    }
                    if (!IsValidModel(objGSTR9A.table16.debit, out results))
                    {
                        strErrors.Add(":: table16 -> debit validation errors::");
                        var rs = results.ToList();
                        foreach (var item in rs)
                        {
                            strErrors.Add("(" + item.MemberNames.ToList()[0] + ") " + item.ErrorMessage.ToString());
                        }
                    }
                    if (!IsValidModel(objGSTR9A.table16.credit, out results))
                    {
                        strErrors.Add(":: table16 -> credit validation errors::");
                        var rs = results.ToList();
                        foreach (var item in rs)
                        {
                            strErrors.Add("(" + item.MemberNames.ToList()[0] + ") " + item.ErrorMessage.ToString());
                        }
                    }
                    if (strErrors != null && strErrors.Count > 0)
                    {
                        strErrors = strErrors.Distinct().ToList();
                        strErrors.Add(":: ======================== ::");
                        // Once this last list is stored, the holder is complete and is passed on
                        // whole to GetSchemaLog.
                        objGstr9aSchema.table16errors = strErrors;
                    }
                }

                // The return counts as passing only when this text is null or empty. The lists
                // built above affect the outcome only through what GetSchemaLog makes of them.
                string strGSTSchemaLogValidation = GetSchemaLog(GSTReturnType.GSTR9A, objGstr9aSchema, ref strError);
                // The object is serialised in both outcomes, compact with no indentation, and
                // null-valued members are left out. Absent tables therefore do not appear in the
                // JSON at all.
                string strGstJson = JsonConvert.SerializeObject(objGSTR9A, Newtonsoft.Json.Formatting.None, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
                if (string.IsNullOrEmpty(strGSTSchemaLogValidation))
                {
                    // On success no file is written, and logfilepath is set to an empty string,
                    // not null.
                    schemaResponse.result = true;
                    schemaResponse.logfilepath = string.Empty;
                    schemaResponse.json = strGstJson;
                }
                else
                {
                    // The file name comes from the local clock: day, month and four-digit year,
                    // then hours, minutes and seconds. "hh" is the 12-hour clock, so 14:05:09 and
                    // 02:05:09 both give 020509. DateTime.Now is read twice, so the two parts come
                    // from slightly different instants.
                    string strSchemaLogFile = "GSTR9ASchemaLog_" + System.DateTime.Now.ToString("ddMMyyyy") + "_" + System.DateTime.Now.ToString("hhmmss") + ".log";
                    // The log text is the failed JSON between heading lines, followed by a heading
                    // for the errors. GetSchemaLog's text is appended right after that heading's
                    // line break.
                    string strLogData = ":: GSTR9A JSON Schema validation result :: " + Environment.NewLine + ":: GSTR9A falied JSON Schema ::" + Environment.NewLine + strGstJson + Environment.NewLine + ":: ======================== ::" + Environment.NewLine;
                    strLogData += ":: GSTR9A schema validation errors ::" + Environment.NewLine;
                    // The path returned below is built separately, not taken from this call. So
                    // the folder choice further down must stay in step with where this method puts
                    // the file.
                    GSTRSchemaLogOpen(strLogData + strGSTSchemaLogValidation, strSchemaLogFile, true);
                    // Outside a web host, the log folder is DradeVelLog under the application base
                    // directory.
                    string logfilepath = AppDomain.CurrentDomain.BaseDirectory.ToString() + "DradeVelLog";
                    // HttpRuntime.AppDomainAppId is non-null only when running inside an ASP.NET
                    // application. In that case the returned folder is DradeVelLog under the
                    // user's temp path instead.
                    if (HttpRuntime.AppDomainAppId != null)
                    {
                        logfilepath = Path.GetTempPath() + "DradeVelLog";
                    }
                    // json is null on failure, so a caller that sees result false should read
                    // logfilepath rather than the JSON.
                    schemaResponse.result = false;
                    schemaResponse.json = null;
                    // The folder and file name are joined with a backslash. For example, a
                    // 14:05:09 run gives a path ending in DradeVelLog\GSTR9ASchemaLog_, then the
                    // date digits, then _020509.log.
                    schemaResponse.logfilepath = logfilepath + "\\" + strSchemaLogFile;
                }
               
                return schemaResponse;
            }
            catch (Exception ex)
            {
                // Any exception thrown inside the try ends here, including one from serialising,
                // building the log, or reading HttpRuntime. Only its message is logged.
                SetLog.Log("FocusGSPAPI", " ValidateGSTR9ASchema Error : " + ex.Message);
                strError = ex.Message;
                // A null return is distinct from a response with result false. Callers must check
                // for null first and then read strError for the reason.
                return null;
            }
        }
    }
}
