/*
 * Validates a GSTR3B_Total return section by section with IsValidModel, turning each
 * data-annotation failure into one text line and collecting the lines per section on a
 * GSTRSchemaValidator. The whole object is checked first, then sup_details, inter_sup, itc_elg,
 * inward_sup and intr_ltfee, each only when it is present, and list items are tagged with a
 * 1-based line number. GetSchemaLog then reduces the collected lists to one error text, which
 * decides the SchemaResponse. An empty text returns the compact JSON of the input; otherwise the
 * errors go to a timestamped log file and the response carries them with a log path. Any exception
 * is logged and turns into a null return.
 */
using TelsaRix.Schema.Models;
using TelsaRix.Schema.Models.GSTR1;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;

namespace TelsaRix.Schema
{
    public partial class SchemaValidator
    {
        /// <summary>
        /// Returns a SchemaResponse whose result is true only when GetSchemaLog yields a null or
        /// empty text. A null return means an exception was caught, and then strError holds its
        /// message. strError is also handed to GetSchemaLog by ref, so it may be set on the normal
        /// path too.
        /// </summary>
        public SchemaResponse ValidateGSTR3BSchema(Models.GSTR3B.GSTR3B_Total objGSTR3B_Total, ref string strError)
        {            
            
            try
            {
                SchemaResponse objSchemaResponse = new SchemaResponse();
                // Holds one error list per section. Each list is assigned only for a section that
                // is present, and filled only when that section had failures.
                GSTRSchemaValidator objGSTRSchemaValidator = new GSTRSchemaValidator();
                // Only the header check uses this first list; every section block below replaces
                // listErrors with a fresh list before collecting, so messages never carry over
                // from one section into the next.
                List<string> listErrors = new List<string>();
                string schemaErrors;               
                if (objGSTR3B_Total != null)
                {
                    ICollection<System.ComponentModel.DataAnnotations.ValidationResult> validationResults = null;
                    // Checks the annotations on the top-level object. Each section is then checked
                    // on its own below, with messages grouped under that section's list.
                    if (!IsValidModel(objGSTR3B_Total, out validationResults))
                    {
                        List<System.ComponentModel.DataAnnotations.ValidationResult> schemaError = validationResults.ToList();
                        foreach (System.ComponentModel.DataAnnotations.ValidationResult schemaErrorItem in schemaError)
                        {
                            // Each message is prefixed with the first member name of its result,
                            // so a result for member A with message M becomes "(A) M".
                            listErrors.Add("(" + schemaErrorItem.MemberNames.ToList()[0] + ") " + schemaErrorItem.ErrorMessage.ToString());
                        }
                    }
                    if (listErrors != null && listErrors.Count > 0)
                    {
                        // Duplicates are dropped before the separator is appended, so the
                        // separator always ends a non-empty section list and can't be removed by
                        // Distinct.
                        listErrors = listErrors.Distinct().ToList();
                        listErrors.Add(":: ======================== ::");
                        // hdrerrors is assigned only here, so it keeps the validator's own default
                        // when the header passes.
                        objGSTRSchemaValidator.hdrerrors = listErrors;
                    }
                }
                if (objGSTR3B_Total.sup_details != null)
                {
                    // The section list is set to an empty list up front, so a present but valid
                    // sup_details leaves supdetailserrors empty rather than unassigned. Every
                    // later section block follows the same pattern.
                    objGSTRSchemaValidator.supdetailserrors = new List<string>();
                    listErrors = new List<string>();
                    ICollection<System.ComponentModel.DataAnnotations.ValidationResult> validationResults = null;
                    // The five sub-objects share one listErrors, and each message names its
                    // sub-object after the member, for example "(A) osup_zero - M". The section is
                    // reported as one deduplicated list.
                    if (!IsValidModel(objGSTR3B_Total.sup_details.osup_det, out validationResults))
                    {
                        List<System.ComponentModel.DataAnnotations.ValidationResult> schemaError = validationResults.ToList();
                        foreach (System.ComponentModel.DataAnnotations.ValidationResult schemaErrorItem in schemaError)
                        {
                            listErrors.Add("(" + schemaErrorItem.MemberNames.ToList()[0] + ") osup_det - " + schemaErrorItem.ErrorMessage.ToString());
                        }
                    }
                    // Clearing before reuse has no effect on the outcome, since an out argument
                    // must be assigned by IsValidModel on every call.
                    validationResults = null;
                    if (!IsValidModel(objGSTR3B_Total.sup_details.osup_zero, out validationResults))
                    {
                        List<System.ComponentModel.DataAnnotations.ValidationResult> schemaError = validationResults.ToList();
                        foreach (System.ComponentModel.DataAnnotations.ValidationResult schemaErrorItem in schemaError)
                        {
                            listErrors.Add("(" + schemaErrorItem.MemberNames.ToList()[0] + ") osup_zero - " + schemaErrorItem.ErrorMessage.ToString());
                        }
                    }
                    validationResults = null;
                    if (!IsValidModel(objGSTR3B_Total.sup_details.osup_nil_exmp, out validationResults))
                    {
                        List<System.ComponentModel.DataAnnotations.ValidationResult> schemaError = validationResults.ToList();
                        foreach (System.ComponentModel.DataAnnotations.ValidationResult schemaErrorItem in schemaError)
                        {
                            listErrors.Add("(" + schemaErrorItem.MemberNames.ToList()[0] + ") osup_nil_exmp - " + schemaErrorItem.ErrorMessage.ToString());
                        }
                    }
                    validationResults = null;
                    if (!IsValidModel(objGSTR3B_Total.sup_details.isup_rev, out validationResults))
                    {
                        List<System.ComponentModel.DataAnnotations.ValidationResult> schemaError = validationResults.ToList();
                        foreach (System.ComponentModel.DataAnnotations.ValidationResult schemaErrorItem in schemaError)
                        {
                            listErrors.Add("(" + schemaErrorItem.MemberNames.ToList()[0] + ") isup_rev - " + schemaErrorItem.ErrorMessage.ToString());
                        }
                    }
                    validationResults = null;
                    if (!IsValidModel(objGSTR3B_Total.sup_details.osup_nongst, out validationResults))
                    {
                        List<System.ComponentModel.DataAnnotations.ValidationResult> schemaError = validationResults.ToList();
                        foreach (System.ComponentModel.DataAnnotations.ValidationResult schemaErrorItem in schemaError)
                        {
                            listErrors.Add("(" + schemaErrorItem.MemberNames.ToList()[0] + ") osup_nongst - " + schemaErrorItem.ErrorMessage.ToString());
                        }
                    }
                    // The messages from all five sub-objects are deduplicated and closed with the
                    // separator together, as one block in supdetailserrors.
                    if (listErrors != null && listErrors.Count > 0)
                    {
                        listErrors = listErrors.Distinct().ToList();
                        listErrors.Add(":: ======================== ::");
                        objGSTRSchemaValidator.supdetailserrors = listErrors;
                    }
                }
                if (objGSTR3B_Total.inter_sup != null)
                {
                    objGSTRSchemaValidator.supintererrors = new List<string>();
                    listErrors = new List<string>();
                    // itemp numbers items from 1 within each list and counts every item, valid or
                    // not. A failure on the second uin_details item therefore reads "(A)
                    // uin_details line item No:2-M" however many comp_details came before it.
                    int itemp = 0;

                    List<Models.GSTR3B.comp_details> inter_comp_details = objGSTR3B_Total.inter_sup.comp_details;
                    // A null list among the three is treated as empty, so a present inter_sup
                    // holding only some of its lists is still validated.
                    foreach (Models.GSTR3B.comp_details itemComp_details in inter_comp_details ?? Enumerable.Empty<Models.GSTR3B.comp_details>())
                    {
                        itemp = itemp + 1;
                        ICollection<System.ComponentModel.DataAnnotations.ValidationResult> validationResults = null;
                        if (!IsValidModel(itemComp_details, out validationResults))
                        {
                            List<System.ComponentModel.DataAnnotations.ValidationResult> schemaError = validationResults.ToList();
                            foreach (System.ComponentModel.DataAnnotations.ValidationResult schemaErrorItem in schemaError)
                            {
                                // Unlike the single-object sections, the line-item format has no
                                // spaces around the dash, for example "(A) comp_details line item
                                // No:3-M".
                                listErrors.Add("(" + schemaErrorItem.MemberNames.ToList()[0] + ") comp_details line item No:" + itemp.ToString() + "-" + schemaErrorItem.ErrorMessage.ToString());
                            }
                        }
                    }
                    // The counter is reset so uin_details numbering starts again at 1.
                    itemp = 0;
                    List<Models.GSTR3B.uin_details> inter_uin_details = objGSTR3B_Total.inter_sup.uin_details;
                    foreach (Models.GSTR3B.uin_details itemUin_details in inter_uin_details ?? Enumerable.Empty<Models.GSTR3B.uin_details>())
                    {
                        itemp = itemp + 1;
                        ICollection<System.ComponentModel.DataAnnotations.ValidationResult> validationResults = null;
                        if (!IsValidModel(itemUin_details, out validationResults))
                        {
                            List<System.ComponentModel.DataAnnotations.ValidationResult> schemaError = validationResults.ToList();
                            foreach (System.ComponentModel.DataAnnotations.ValidationResult schemaErrorItem in schemaError)
                            {
                                listErrors.Add("(" + schemaErrorItem.MemberNames.ToList()[0] + ") uin_details line item No:" + itemp.ToString() + "-" + schemaErrorItem.ErrorMessage.ToString());
                            }
                        }
                    }
                    // The counter is reset again so unreg_details is numbered from 1 on its own.
                    itemp = 0;
                    List<Models.GSTR3B.unreg_details> inter_unreg_details = objGSTR3B_Total.inter_sup.unreg_details;
                    foreach (Models.GSTR3B.unreg_details itemUnreg_details in inter_unreg_details ?? Enumerable.Empty<Models.GSTR3B.unreg_details>())
                    {
                        itemp = itemp + 1;
                        ICollection<System.ComponentModel.DataAnnotations.ValidationResult> validationResults = null;
                        if (!IsValidModel(itemUnreg_details, out validationResults))
                        {
                            List<System.ComponentModel.DataAnnotations.ValidationResult> schemaError = validationResults.ToList();
                            foreach (System.ComponentModel.DataAnnotations.ValidationResult schemaErrorItem in schemaError)
                            {
                                listErrors.Add("(" + schemaErrorItem.MemberNames.ToList()[0] + ") unreg_details line item No:" + itemp.ToString() + "-" + schemaErrorItem.ErrorMessage.ToString());
                            }
                        }
                    }
                    // The messages from all three inter_sup lists are deduplicated together; they
                    // can't merge across lists because each carries its list name.
                    if (listErrors != null && listErrors.Count > 0)
                    {
                        listErrors = listErrors.Distinct().ToList();
                        listErrors.Add(":: ======================== ::");
                        objGSTRSchemaValidator.supintererrors = listErrors;
                    }
                }
                if (objGSTR3B_Total.itc_elg != null)
                {
                    objGSTRSchemaValidator.itcelgerrors = new List<string>();
                    listErrors = new List<string>();
                    // Unlike the other sections, this block declares validationResults once and
                    // reuses it for all four checks, clearing it before each later one.
                    ICollection<System.ComponentModel.DataAnnotations.ValidationResult> validationResults = null;
                    int itemp = 0;
                    List<Models.GSTR3B.itc_avl> list_itc_avl = objGSTR3B_Total.itc_elg.itc_avl;
                    // itc_avl items are numbered from 1 like the inter_sup lists.
                    foreach (Models.GSTR3B.itc_avl itemItc_avl in list_itc_avl ?? Enumerable.Empty<Models.GSTR3B.itc_avl>())
                    {
                        itemp = itemp + 1;
                        if (!IsValidModel(itemItc_avl, out validationResults))
                        {
                            List<System.ComponentModel.DataAnnotations.ValidationResult> schemaError = validationResults.ToList();
                            foreach (System.ComponentModel.DataAnnotations.ValidationResult schemaErrorItem in schemaError)
                            {
                                listErrors.Add("(" + schemaErrorItem.MemberNames.ToList()[0] + ") itc_avl line item No:" + itemp.ToString() + "-" + schemaErrorItem.ErrorMessage.ToString());
                            }
                        }
                    }
                    // Reset so itc_rev numbering starts again at 1.
                    itemp = 0;
                    validationResults = null;
                    List<Models.GSTR3B.itc_rev> list_itc_rev = objGSTR3B_Total.itc_elg.itc_rev;
                    foreach (Models.GSTR3B.itc_rev itemItc_rev in list_itc_rev ?? Enumerable.Empty<Models.GSTR3B.itc_rev>())
                    {
                        itemp = itemp + 1;
                        if (!IsValidModel(itemItc_rev, out validationResults))
                        {
                            List<System.ComponentModel.DataAnnotations.ValidationResult> schemaError = validationResults.ToList();
                            foreach (System.ComponentModel.DataAnnotations.ValidationResult schemaErrorItem in schemaError)
                            {
                                listErrors.Add("(" + schemaErrorItem.MemberNames.ToList()[0] + ") itc_rev line item No:" + itemp.ToString() + "-" + schemaErrorItem.ErrorMessage.ToString());
                            }
                        }
                    }
                    validationResults = null;
                    // itc_net is a single object, so its messages carry no line number and itemp
                    // is not used here; the counter is reset afterwards only for itc_inelg.
                    if (!IsValidModel(objGSTR3B_Total.itc_elg.itc_net, out validationResults))
                    {
                        List<System.ComponentModel.DataAnnotations.ValidationResult> schemaError = validationResults.ToList();
                        foreach (System.ComponentModel.DataAnnotations.ValidationResult schemaErrorItem in schemaError)
                        {
                            listErrors.Add("(" + schemaErrorItem.MemberNames.ToList()[0] + ") itc_net - " + schemaErrorItem.ErrorMessage.ToString());
                        }
                    }
                    itemp = 0;
                    validationResults = null;
                    List<Models.GSTR3B.itc_inelg> list_itc_inelg = objGSTR3B_Total.itc_elg.itc_inelg;
                    // Like the other lists, a null itc_inelg is treated as empty.
                    foreach (Models.GSTR3B.itc_inelg itemItc_inelg in list_itc_inelg ?? Enumerable.Empty<Models.GSTR3B.itc_inelg>())
                    {
                        itemp = itemp + 1;
                        if (!IsValidModel(itemItc_inelg, out validationResults))
                        {
                            List<System.ComponentModel.DataAnnotations.ValidationResult> schemaError = validationResults.ToList();
                            foreach (System.ComponentModel.DataAnnotations.ValidationResult schemaErrorItem in schemaError)
                            {
                                listErrors.Add("(" + schemaErrorItem.MemberNames.ToList()[0] + ") itc_inelg line item No:" + itemp.ToString() + "-" + schemaErrorItem.ErrorMessage.ToString());
                            }
                        }
                    }

                    // All four itc_elg parts end up in one itcelgerrors list, told apart by the
                    // part name in each message.
                    if (listErrors != null && listErrors.Count > 0)
                    {
                        listErrors = listErrors.Distinct().ToList();
                        listErrors.Add(":: ======================== ::");
                        objGSTRSchemaValidator.itcelgerrors = listErrors;
                    }
                }
                if (objGSTR3B_Total.inward_sup != null)
                {
                    objGSTRSchemaValidator.inwardsuperrors = new List<string>();
                    listErrors = new List<string>();
                    int itemp = 0;
                    // In this section only the isup_details list is validated, item by item with
                    // 1-based numbering.
                    List<Models.GSTR3B.isup_details> inward_isup_details = objGSTR3B_Total.inward_sup.isup_details;
                    foreach (Models.GSTR3B.isup_details item in inward_isup_details ?? Enumerable.Empty<Models.GSTR3B.isup_details>())
                    {
                        itemp = itemp + 1;
                        ICollection<System.ComponentModel.DataAnnotations.ValidationResult> validationResults = null;
                        if (!IsValidModel(item, out validationResults))
                        {
                            List<System.ComponentModel.DataAnnotations.ValidationResult> schemaError = validationResults.ToList();
                            foreach (System.ComponentModel.DataAnnotations.ValidationResult schemaErrorItem in schemaError)
                            {
                                listErrors.Add("(" + schemaErrorItem.MemberNames.ToList()[0] + ") isup_details line item No:" + itemp.ToString() + "-" + schemaErrorItem.ErrorMessage.ToString());
                            }
                        }
                    }
                    if (listErrors != null && listErrors.Count > 0)
                    {
                        listErrors = listErrors.Distinct().ToList();
                        listErrors.Add(":: ======================== ::");
                        objGSTRSchemaValidator.inwardsuperrors = listErrors;
                    }
                }
                if (objGSTR3B_Total.intr_ltfee != null)
                {
                    objGSTRSchemaValidator.intrltfeeerrors = new List<string>();
                    listErrors = new List<string>();
                    ICollection<System.ComponentModel.DataAnnotations.ValidationResult> validationResults = null;
                    // intr_details is a single object, so its messages are tagged "intr_details -
                    // " without a line number.
                    if (!IsValidModel(objGSTR3B_Total.intr_ltfee.intr_details, out validationResults))
                    {
                        List<System.ComponentModel.DataAnnotations.ValidationResult> schemaError = validationResults.ToList();
                        foreach (System.ComponentModel.DataAnnotations.ValidationResult schemaErrorItem in schemaError)
                        {
                            listErrors.Add("(" + schemaErrorItem.MemberNames.ToList()[0] + ") intr_details - " + schemaErrorItem.ErrorMessage.ToString());
                        }
                    }
                    if (listErrors != null && listErrors.Count > 0)
                    {
                        listErrors = listErrors.Distinct().ToList();
                        listErrors.Add(":: ======================== ::");
                        objGSTRSchemaValidator.intrltfeeerrors = listErrors;
                    }
                }
                // GetSchemaLog receives all section lists at once; a null or empty result is taken
                // as a pass by the check below.
                schemaErrors = GetSchemaLog(GSTReturnType.GSTR3B, objGSTRSchemaValidator, ref strError);

                // The input is serialized after validation in compact form, with null members left
                // out. The same text is returned as json on success and written into the log on
                // failure.
                string schemaresult = Newtonsoft.Json.JsonConvert.SerializeObject(objGSTR3B_Total, Newtonsoft.Json.Formatting.None,
                        new JsonSerializerSettings
                        {
                            NullValueHandling = NullValueHandling.Ignore
                        });

                if (string.IsNullOrEmpty(schemaErrors))
                {
                    // On success logfilepath is set to an empty string and log is left untouched.
                    objSchemaResponse.result = true;
                    objSchemaResponse.logfilepath = string.Empty;
                    objSchemaResponse.json = schemaresult;
                } else
                {
                    // The name takes the date and time from two DateTime.Now calls. "hh" is the
                    // 12-hour clock, so a run at 14:05:09 gives a time part of "020509", the same
                    // as one at 02:05:09 on that day.
                    string sSchemaLogFileName = "GSTR3BSchemaLog_" + DateTime.Now.ToString("ddMMyyyy") + "_" + DateTime.Now.ToString("hhmmss") + ".log";
                    // The log text opens with two header lines, then the failed JSON, a separator
                    // and the errors heading, each followed by a line break.
                    string sSchemaErrorsText = ":: GSTR3B JSON Schema validation result :: " + Environment.NewLine + ":: GSTR3B falied JSON Schema ::" + Environment.NewLine + schemaresult + Environment.NewLine + ":: ======================== ::" + Environment.NewLine;                    
                    sSchemaErrorsText += ":: GSTR3B schema validation errors ::" + Environment.NewLine;
                    // The errors from GetSchemaLog come after the heading, so the file holds the
                    // failed JSON followed by its errors. Only the file name is passed, not a
                    // folder.
                    GSTRSchemaLogOpen(sSchemaErrorsText + schemaErrors, sSchemaLogFileName, true);                    

                    // This path is built only for the response. GSTRSchemaLogOpen is not given it.
                    string sCompleteSchemaLogPath = AppDomain.CurrentDomain.BaseDirectory.ToString() + "DradeVelLog";
                    // A non-null HttpRuntime.AppDomainAppId means the code is running inside an
                    // ASP.NET application. In that case the reported folder is the temp path's
                    // DradeVelLog rather than the one under the application's base directory.
                    if (HttpRuntime.AppDomainAppId != null)
                    {
                        sCompleteSchemaLogPath = Path.GetTempPath() + "DradeVelLog";
                    }

                    // log carries the same error text that was written to the file, and json is
                    // set to null, so the failing JSON appears only inside the log file.
                    objSchemaResponse.log = schemaErrors;
                    objSchemaResponse.result = false;
                    objSchemaResponse.json = null;
                    // The backslash separator assumes a Windows path. Under the base-directory
                    // branch, the base directory's own trailing separator comes before
                    // "DradeVelLog".
                    objSchemaResponse.logfilepath = sCompleteSchemaLogPath + @"\" + sSchemaLogFileName;                    
                }

                return objSchemaResponse;
            }
            catch (Exception ex)
            {
                // The exception message is logged under a fixed source tag together with the
                // method name.
                SetLog.Log("FocusGSPAPI", " ValidateGSTR3BSchema Error : " + ex.Message);
                // This overwrites anything GetSchemaLog may already have put in strError.
                strError = ex.Message;
                // A null response marks an exception. A validation failure still returns a
                // SchemaResponse whose result is false.
                return null;
            }
        }
    }
}
