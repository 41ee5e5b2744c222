/*
 * Checks a GSTR4 return object against the data-annotation rules of its model classes and turns
 * any failures into a log file. ValidateGSTR4Schema walks the header and then each optional
 * section (b2b, b2bur, imp_s, txos, cdnr, cdnur, at, txpd), calling IsValidModel at each level of
 * nesting and formatting every failure as a string. The strings for a section are gathered in one
 * list, deduplicated, closed with a separator line and stored on a GSTRSchemaValidator object.
 * GetSchemaLog then renders that object. An empty rendering means success and the caller gets the
 * serialized JSON, while a non-empty one is written with the JSON to a timestamped log file whose
 * path is returned instead.
 */
using TelsaRix.Schema.Models;
using GSTR4 = TelsaRix.Schema.Models.GSTR4;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using Newtonsoft.Json.Serialization;
namespace TelsaRix.Schema
{
    public partial class SchemaValidator
    {
        /// <summary>
        /// Returns a SchemaResponse whose result is true with compact JSON when no rule fails, or
        /// false with a log-file path when any rule fails. If anything throws, it returns null and
        /// leaves the exception message in strError. strError is also passed by reference to
        /// GetSchemaLog, so it may be set there even when a response is returned.
        /// </summary>
        public SchemaResponse ValidateGSTR4Schema(GSTR4.GSTR4_Total objGSTR4_Total, ref string strError)
        {
            try
            {
                // Created first but filled only after every section has been checked; the catch
                // block never returns it.
                SchemaResponse ret_response = new SchemaResponse();

                //Common validation-------------start
                TelsaRix.Schema.Models.GSTR1.GSTRSchemaValidator GSTRValidationResult = new TelsaRix.Schema.Models.GSTR1.GSTRSchemaValidator();
                // Errs is reused across sections. The header writes into it, and each later
                // section replaces it with a fresh list so messages never carry over from one
                // section into the next.
                var Errs = new List<string>();
                #region HDR_Validation
                if (objGSTR4_Total != null)
                {
                    ICollection<ValidationResult> errorResults = null;
                    // IsValidModel reports failures through errorResults. Its contents are read
                    // only when it returns false.
                    if (!IsValidModel<GSTR4.GSTR4_Total>(objGSTR4_Total, out errorResults))
                    {
                        var errValidate = errorResults.ToList();

                        foreach (var eRes in errValidate)
                        {
                            // Each message is prefixed with the first member name in parentheses,
                            // so a failure on member X with the text 'is required' becomes '(X) is
                            // required'. Header messages carry no record number.
                            Errs.Add("(" + eRes.MemberNames.ToList()[0] + ") " + eRes.ErrorMessage.ToString());
                        }
                    }
                    if (Errs != null)
                    {
                        if (Errs.Count > 0)
                        {
                            // Distinct runs before the separator is appended, so identical
                            // messages collapse to one and the separator appears once, as the last
                            // entry. For example, ['(X) bad', '(X) bad', '(Y) bad'] becomes ['(X)
                            // bad', '(Y) bad', separator].
                            Errs = Errs.Distinct().ToList();
                            Errs.Add(":: ======================== ::");
                            GSTRValidationResult.hdrerrors = Errs;
                        }
                    }
                }
                #endregion HDR_Validation

                // B2B -- START
                #region Validation B2B section
                if (objGSTR4_Total.b2b != null)
                {
                    // This list is set to an empty list as soon as the section is present. A
                    // section that is present but passes therefore keeps an empty list, while an
                    // absent section leaves the field as the collector was created.
                    GSTRValidationResult.b2berrors = new List<string>();
                    Errs = new List<string>();
                    // Each supplier is checked at three levels: the supplier record, each invoice
                    // in inv, and the itm_det of every line item in itms.
                    foreach (GSTR4.B2B b2bSupplier in objGSTR4_Total.b2b)
                    {
                        ICollection<ValidationResult> errorResults = null;

                        // Supplier-level messages go into the same Errs list as the messages of
                        // its invoices and items, so the whole section ends up as one list.
                        if (!IsValidModel<GSTR4.B2B>(b2bSupplier, out errorResults))
                        {
                            var errValidate = errorResults.ToList();

                            foreach (var eRes in errValidate)
                            {
                                Errs.Add("(" + eRes.MemberNames.ToList()[0] + ") " + eRes.ErrorMessage.ToString());
                            }
                        }
                        // Loop for many b2b invoices
                        foreach (var b2bInv in b2bSupplier.inv)
                        {
                            errorResults = null;

                            // Invoice-level messages use the same plain format as the supplier
                            // level, so the text does not name which invoice failed.
                            if (!IsValidModel<GSTR4.B2bInv>(b2bInv, out errorResults))
                            {
                                var errValidate = errorResults.ToList();

                                foreach (var eRes in errValidate)
                                {
                                    Errs.Add("(" + eRes.MemberNames.ToList()[0] + ") " + eRes.ErrorMessage.ToString());
                                }
                            }
                            // Loop for many line items
                            foreach (var LineItem in b2bInv.itms)
                            {
                                errorResults = null;

                                // Only the itm_det part of each line item is validated, not the
                                // line-item wrapper itself.
                                if (!IsValidModel<GSTR4.ItmDet>(LineItem.itm_det, out errorResults))
                                {
                                    var errValidate = errorResults.ToList();

                                    foreach (var eRes in errValidate)
                                    {
                                        // Line-item messages name the invoice (inum) and the
                                        // item's own num, as in '(X) Invoice No:INV1 line item
                                        // No:2-msg'. This also keeps equal failures on different
                                        // items apart when Distinct runs.
                                        Errs.Add("(" + eRes.MemberNames.ToList()[0] + ") Invoice No:" + b2bInv.inum + " line item No:" + LineItem.num + "-" + eRes.ErrorMessage.ToString());
                                    }
                                }
                            }
                        }

                    }
                    if (Errs != null)
                    {
                        if (Errs.Count > 0)
                        {
                            // This is the same deduplicate-then-separate step as the header,
                            // applied once to the merged messages of all suppliers.
                            Errs = Errs.Distinct().ToList();
                            Errs.Add(":: ======================== ::");
                            GSTRValidationResult.b2berrors = Errs;
                        }
                    }
                }
                #endregion Validation B2B section
                // B2B -- END


                // B2BUR -- START
                #region Validation B2BUR section
                if (objGSTR4_Total.b2bur != null)
                {
                    // B2BUR has one level fewer than B2B: each entry is itself the invoice,
                    // followed by the itm_det of its line items.
                    GSTRValidationResult.b2burerrors = new List<string>();
                    Errs = new List<string>();
                    foreach (GSTR4.B2BURInv b2burInv in objGSTR4_Total.b2bur)
                    {

                        ICollection<ValidationResult> errorResults = null;

                        // b2bur section-header Validation
                        if (!IsValidModel<GSTR4.B2BURInv>(b2burInv, out errorResults))
                        {
                            var errValidate = errorResults.ToList();

                            foreach (var eRes in errValidate)
                            {
                                Errs.Add("(" + eRes.MemberNames.ToList()[0] + ") " + eRes.ErrorMessage.ToString());
                            }
                        }
                        // Loop for many line items
                        foreach (var LineItem in b2burInv.itms)
                        {
                            errorResults = null;

                            // As with B2B, only itm_det is validated. Item messages name the
                            // entry's inum and the num field taken from the item data.
                            if (!IsValidModel<GSTR4.B2BURItmDet>(LineItem.itm_det, out errorResults))
                            {
                                var errValidate = errorResults.ToList();

                                foreach (var eRes in errValidate)
                                {
                                    Errs.Add("(" + eRes.MemberNames.ToList()[0] + ") Invoice No:" + b2burInv.inum + " line item No:" + LineItem.num + "-" + eRes.ErrorMessage.ToString());
                                }
                            }
                        }
                    }
                    if (Errs != null)
                    {
                        if (Errs.Count > 0)
                        {
                            Errs = Errs.Distinct().ToList();
                            Errs.Add(":: ======================== ::");
                            GSTRValidationResult.b2burerrors = Errs;
                        }
                    }
                }
                #endregion Validation B2BUR section
                // B2BUR -- END

                // IMP_S -- START
                #region Validation imp_s section
                if (objGSTR4_Total.imp_s != null)
                {
                    // Import-of-services errors are stored in the collector's experrors field.
                    GSTRValidationResult.experrors = new List<string>();
                    Errs = new List<string>();
                    foreach (GSTR4.Importsofservices impsItem in objGSTR4_Total.imp_s)
                    {

                        ICollection<ValidationResult> errorResults = null;

                        // imp_s section-header Validation
                        if (!IsValidModel<GSTR4.Importsofservices>(impsItem, out errorResults))
                        {
                            var errValidate = errorResults.ToList();

                            foreach (var eRes in errValidate)
                            {
                                Errs.Add("(" + eRes.MemberNames.ToList()[0] + ") " + eRes.ErrorMessage.ToString());
                            }
                        }
                        // This counter is declared inside the invoice loop, so numbering restarts
                        // for every imp_s entry.
                        int rateloopcnt = 0;
                        // Loop for many line items
                        foreach (var LineItem in impsItem.itms)
                        {
                            // The counter is incremented before validation, so numbering is
                            // 1-based: the third item of an entry is reported as 'line item No:3'.
                            rateloopcnt++;
                            errorResults = null;

                            // Each item is validated whole, as ImpItm, because these line items
                            // have no itm_det wrapper.
                            if (!IsValidModel<GSTR4.ImpItm>(LineItem, out errorResults))
                            {
                                var errValidate = errorResults.ToList();

                                foreach (var eRes in errValidate)
                                {
                                    // Unlike B2B, the item number comes from the loop counter, not
                                    // from a field of the item.
                                    Errs.Add("(" + eRes.MemberNames.ToList()[0] + ") Invoice No:" + impsItem.inum + " line item No:" + rateloopcnt + "-" + eRes.ErrorMessage.ToString());
                                }
                            }
                        }
                    }
                    #endregion Validation imp_s section
                    if (Errs != null)
                    {
                        if (Errs.Count > 0)
                        {
                            Errs = Errs.Distinct().ToList();
                            Errs.Add(":: ======================== ::");
                            GSTRValidationResult.experrors = Errs;
                        }
                    }
                }
                // IMP_S -- END

                #region Validation txos section
                if (objGSTR4_Total.txos != null)
                {
                    GSTRValidationResult.txoserrors = new List<string>();
                    Errs = new List<string>();
                    // The loop walks txos.itms, not a list of section records. Each item is
                    // validated against the txos model type, and nothing below it is checked.
                    foreach (GSTR4.txos txosItem in objGSTR4_Total.txos.itms)
                    {

                        ICollection<ValidationResult> errorResults = null;

                        // txos section-header Validation
                        if (!IsValidModel<GSTR4.txos>(txosItem, out errorResults))
                        {
                            var errValidate = errorResults.ToList();

                            foreach (var eRes in errValidate)
                            {
                                Errs.Add("(" + eRes.MemberNames.ToList()[0] + ") " + eRes.ErrorMessage.ToString());
                            }
                        }
                    }
                    if (Errs != null)
                    {
                        if (Errs.Count > 0)
                        {
                            Errs = Errs.Distinct().ToList();
                            Errs.Add(":: ======================== ::");
                            GSTRValidationResult.txoserrors = Errs;
                        }
                    }
                }
                #endregion Validation txos section


                // CDNR -- START
                #region Validation CDNR section
                if (objGSTR4_Total.cdnr != null)
                {
                    GSTRValidationResult.cdnrerrors = new List<string>();
                    Errs = new List<string>();
                    // CDNR is checked at three levels: each CDNR record, each note in nt, and the
                    // itm_det of every item inside each note.
                    foreach (GSTR4.CDNR cdnrInv in objGSTR4_Total.cdnr)
                    {

                        ICollection<ValidationResult> errorResults = null;

                        // cdnr section-header Validation
                        if (!IsValidModel<GSTR4.CDNR>(cdnrInv, out errorResults))
                        {
                            var errValidate = errorResults.ToList();

                            foreach (var eRes in errValidate)
                            {
                                Errs.Add("(" + eRes.MemberNames.ToList()[0] + ") " + eRes.ErrorMessage.ToString());
                            }
                        }

                        // Loop for many credit/debit item
                        foreach (var LineItem in cdnrInv.nt)
                        {
                            errorResults = null;

                            // cdnr itm_det section-line items Validation
                            if (!IsValidModel<GSTR4.CdnInv>(LineItem, out errorResults))
                            {
                                var errValidate = errorResults.ToList();

                                foreach (var eRes in errValidate)
                                {
                                    Errs.Add("(" + eRes.MemberNames.ToList()[0] + ") " + eRes.ErrorMessage.ToString());
                                }
                            }

                            // Loop for many line items
                            foreach (var item in LineItem.itms)
                            {
                                errorResults = null;

                                // cdnr itm_det section-line items->item details section Validation
                                if (!IsValidModel<GSTR4.CDNItmDet>(item.itm_det, out errorResults))
                                {
                                    var errValidate = errorResults.ToList();

                                    foreach (var eRes in errValidate)
                                    {
                                        // Item-level messages name the note's nt_num and the
                                        // item's num. Note-level messages above carry no number.
                                        Errs.Add("(" + eRes.MemberNames.ToList()[0] + ") credit/debit voucher No:" + LineItem.nt_num + " line item No:" + item.num + "-" + eRes.ErrorMessage.ToString());
                                    }
                                }
                            }
                        }
                    }
                    if (Errs != null)
                    {
                        if (Errs.Count > 0)
                        {
                            Errs = Errs.Distinct().ToList();
                            Errs.Add(":: ======================== ::");
                            GSTRValidationResult.cdnrerrors = Errs;
                        }
                    }
                } // CDNR -- END
                #endregion Validation CDNR section


                // CDNUR -- START
                #region Validation CDNUR section
                if (objGSTR4_Total.cdnur != null)
                {
                    GSTRValidationResult.cdnurerrors = new List<string>();
                    Errs = new List<string>();
                    // CDNUR entries are notes themselves, so only two levels are checked: the note
                    // and the itm_det of its items. Item messages use the note's nt_num.
                    foreach (GSTR4.CDNUR cdnurInv in objGSTR4_Total.cdnur)
                    {
                        ICollection<ValidationResult> errorResults = null;

                        // cdnur section-header Validation
                        if (!IsValidModel<GSTR4.CDNUR>(cdnurInv, out errorResults))
                        {
                            var errValidate = errorResults.ToList();

                            foreach (var eRes in errValidate)
                            {
                                Errs.Add("(" + eRes.MemberNames.ToList()[0] + ")" + eRes.ErrorMessage.ToString());
                            }
                        }
                        // Loop for many line items
                        foreach (var LineItem in cdnurInv.itms)
                        {
                            errorResults = null;

                            // cdnur itm_det section-line items->item details section Validation
                            if (!IsValidModel<GSTR4.CDNURItmDet>(LineItem.itm_det, out errorResults))
                            {
                                var errValidate = errorResults.ToList();

                                foreach (var eRes in errValidate)
                                {
                                    Errs.Add("(" + eRes.MemberNames.ToList()[0] + ") credit/debit voucher No:" + cdnurInv.nt_num + " line item No:" + LineItem.num + "-" + eRes.ErrorMessage.ToString());
                                }
                            }
                        }
                    }
                    if (Errs != null)
                    {
                        if (Errs.Count > 0)
                        {
                            Errs = Errs.Distinct().ToList();
                            Errs.Add(":: ======================== ::");
                            GSTRValidationResult.cdnurerrors = Errs;
                        }
                    }
                } // CDNUR -- END
                #endregion Validation CDNUR section


                // AT -- START
                #region Validation AT section
                if (objGSTR4_Total.at != null)
                {
                    GSTRValidationResult.aterrors = new List<string>();
                    Errs = new List<string>();
                    // The counter is declared outside the entry loop, so it counts AT entries, not
                    // line items. Every failing item of the second AT entry is reported as 'line
                    // item No:2'.
                    int rateloopcnt = 0;
                    foreach (GSTR4.AT atInv in objGSTR4_Total.at)
                    {
                        // The counter is incremented once per AT entry, before that entry's items
                        // are checked.
                        rateloopcnt++;
                        ICollection<ValidationResult> errorResults = null;

                        // at section-header Validation
                        if (!IsValidModel<GSTR4.AT>(atInv, out errorResults))
                        {
                            var errValidate = errorResults.ToList();

                            foreach (var eRes in errValidate)
                            {
                                Errs.Add("(" + eRes.MemberNames.ToList()[0] + ") " + eRes.ErrorMessage.ToString());
                            }
                        }
                        // Loop for many line items
                        foreach (var LineItem in atInv.itms)
                        {
                            errorResults = null;

                            // at section-line items Validation
                            if (!IsValidModel<GSTR4.ATmDet>(LineItem, out errorResults))
                            {
                                var errValidate = errorResults.ToList();

                                foreach (var eRes in errValidate)
                                {
                                    Errs.Add("(" + eRes.MemberNames.ToList()[0] + ") at line item No:" + rateloopcnt + "-" + eRes.ErrorMessage.ToString());
                                }
                            }
                        }
                    }
                    if (Errs != null)
                    {
                        if (Errs.Count > 0)
                        {
                            Errs = Errs.Distinct().ToList();
                            Errs.Add(":: ======================== ::");
                            GSTRValidationResult.aterrors = Errs;
                        }
                    }
                } // AT -- END
                #endregion Validation AT section


                // ATADJ -- START
                #region Validation ATADJ section
                if (objGSTR4_Total.txpd != null)
                {
                    GSTRValidationResult.atadjerrors = new List<string>();
                    Errs = new List<string>();
                    // This is the same entry-level counter as in AT, here over the txpd list. The
                    // results are stored in atadjerrors.
                    int rateloopcnt = 0;
                    foreach (GSTR4.txpd atadjInv in objGSTR4_Total.txpd)
                    {
                        rateloopcnt++;
                        ICollection<ValidationResult> errorResults = null;

                        // ATADJ section-header Validation
                        if (!IsValidModel<GSTR4.txpd>(atadjInv, out errorResults))
                        {
                            var errValidate = errorResults.ToList();

                            foreach (var eRes in errValidate)
                            {
                                Errs.Add("(" + eRes.MemberNames.ToList()[0] + ") " + eRes.ErrorMessage.ToString());
                            }
                        }
                        // Loop for many line items
                        foreach (var LineItem in atadjInv.itms)
                        {
                            errorResults = null;

                            // ATADJ itm_det section-line items->item details section Validation
                            if (!IsValidModel<GSTR4.TXPitms>(LineItem, out errorResults))
                            {
                                var errValidate = errorResults.ToList();

                                foreach (var eRes in errValidate)
                                {
                                    Errs.Add("(" + eRes.MemberNames.ToList()[0] + ") atadj line item No:" + rateloopcnt + "-" + eRes.ErrorMessage.ToString());
                                }
                            }
                        }
                    }
                    if (Errs != null)
                    {
                        if (Errs.Count > 0)
                        {
                            Errs = Errs.Distinct().ToList();
                            Errs.Add(":: ======================== ::");
                            GSTRValidationResult.atadjerrors = Errs;
                        }
                    }
                } // ATADJ -- END
                #endregion Validation ATADJ section

                // Renders all the collected section lists into one text. An empty or null result
                // is the only sign of success used below.
                string strValidResult = GetSchemaLog(GSTReturnType.GSTR4, GSTRValidationResult, ref strError);

                // The JSON is serialized without indentation before the branch because both
                // outcomes need it: as the payload on success, or inside the log text on failure.
                string strJSONinputValidation = Newtonsoft.Json.JsonConvert.SerializeObject(objGSTR4_Total, Newtonsoft.Json.Formatting.None);
                if (string.IsNullOrEmpty(strValidResult))
                {
                    ret_response.result = true;
                    ret_response.logfilepath = string.Empty;
                    ret_response.json = strJSONinputValidation;
                }
                else
                {
                    // The file name is built from local time as
                    // GSTR4SchemaLog_ddMMyyyy_hhmmss.log. DateTime.Now is read twice, once for the
                    // date and once for the time, and hh is the 12-hour hour.
                    string LogfileName = "GSTR4SchemaLog_" + DateTime.Now.ToString("ddMMyyyy") + "_" + DateTime.Now.ToString("hhmmss") + ".log";
                    // The log text is a heading, the full input JSON, a separator, and then a
                    // heading for the error list. strValidResult is appended when the log is
                    // written.
                    string TextString = ":: GSTR4 JSON Schema validation result :: " + Environment.NewLine + ":: GSTR4 falied JSON Schema ::" + Environment.NewLine + strJSONinputValidation + System.Environment.NewLine + ":: ======================== ::" + Environment.NewLine;
                    TextString = TextString + ":: GSTR4 schema validation errors ::" + System.Environment.NewLine;
                    // Writes the heading text followed by the rendered errors under LogfileName.
                    // The return value of GSTRSchemaLogOpen is not used.
                    GSTRSchemaLogOpen(TextString + strValidResult, LogfileName, true);//Error logfile

                    // By default the reported folder is DradeVelLog under the application base
                    // directory.
                    string logfilepath = AppDomain.CurrentDomain.BaseDirectory.ToString() + "DradeVelLog";
                    // HttpRuntime.AppDomainAppId is set when the code runs inside an ASP.NET
                    // application domain. In that case the reported folder switches to DradeVelLog
                    // under the system temp path.
                    if (System.Web.HttpRuntime.AppDomainAppId != null)
                    {
                        logfilepath = System.IO.Path.GetTempPath() + "DradeVelLog";
                    }
                    ret_response.result = false;
                    // On failure json is null, so callers must use logfilepath rather than the
                    // payload.
                    ret_response.json = null;
                    // The path is assembled here from LogfileName with a backslash separator. For
                    // it to name the written file, this folder rule must match the folder
                    // GSTRSchemaLogOpen writes to.
                    ret_response.logfilepath = logfilepath + "\\" + LogfileName;
                }

                return ret_response;
            }
            catch (Exception ex)
            {
                // Any exception from validation, serialization or logging lands here. The message
                // is logged with the PelviRixAPI tag.
                SetLog.Log("PelviRixAPI", " ValidateGSTR4Schema Error : " + ex.Message);
                strError = ex.Message;
                // Callers must handle a null response. In that case strError holds the exception
                // message, replacing anything set earlier.
                return null;
            }

        }
    }
}
