/*
 * Checks e-Way Bill request objects against their data-annotation attributes and a few cross-field
 * tax and address rules before they are sent on. The two schema methods gather messages per
 * section into a fresh GSTRSchemaValidator, hand it to GetSchemaLog to build one error text, and
 * return a SchemaResponse holding either the compact JSON or the path of a log file written with
 * the failed JSON and the errors. The Part B and validity-extension methods only run attribute
 * checks and return the messages directly. Every path relies on IsValidModel, which checks one
 * object at a time, so nested sections are validated by separate calls.
 */
using TelsaRix.Schema.Models.EInvoice;
using TelsaRix.Schema.Models.EWaybill;
using TelsaRix.Schema.Models.GSTR1;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Linq;
using System.Web;

namespace TelsaRix.Schema
{
    public partial class SchemaValidator
    {
        /// <summary>
        /// Validate e-Way Bill by IRN JSON with Validation attributes
        /// </summary>
        /// <param name="eWayBillByIRNData">e-Way Bill by IRN JSON data with Data Validation</param>
        /// <returns></returns>
        public SchemaResponse ValidateEWaybillByIRNSchema(eWayBillByIRN_Data eWayBillByIRNData, ref string strError)
        {
            // Any exception, including one from validating a malformed nested object, ends in the
            // catch block, which returns null instead of a response.
            try
            {
                // A new response and error holder per call, so nothing carries over between
                // validations.
                SchemaResponse objSchemaResponse = new SchemaResponse();
                GSTRSchemaValidator objGSTRSchemaValidator = new GSTRSchemaValidator();
                List<string> lstErrors = new List<string>();
                // With null input no error lists are filled, GetSchemaLog still runs, and the
                // serialized JSON is the literal null.
                if (eWayBillByIRNData != null)
                {
                    //Base Validations
                    objGSTRSchemaValidator.ewbrerrors = new List<string>();
                    lstErrors = new List<string>();
                    ICollection<ValidationResult> baseErrors = null;
                    // Attribute checks on the top-level object only; ExpShipDtls and DispDtls are
                    // validated below because Validator.TryValidateObject does not descend into
                    // nested objects.
                    if (!IsValidModel(eWayBillByIRNData, out baseErrors))
                    {
                        List<ValidationResult> baseErrorsList = baseErrors.ToList();
                        foreach (ValidationResult baseError in baseErrorsList)
                        {
                            // Each message is prefixed with the first member name in parentheses,
                            // giving lines like "(Name) message".
                            lstErrors.Add("(" + baseError.MemberNames.ToList()[0] + ") " + baseError.ErrorMessage.ToString());
                        }
                    }
                    if (lstErrors != null && lstErrors.Count > 0)
                    {
                        // Duplicates are removed before the separator is appended, so the
                        // separator stays last and appears once per section.
                        lstErrors = lstErrors.Distinct().ToList();
                        lstErrors.Add(":: ======================== ::");
                        objGSTRSchemaValidator.ewbrerrors = lstErrors;
                    }

                    //ExpShipDtls DataValidations
                    if (eWayBillByIRNData.ExpShipDtls != null)
                    {
                        // Both stay 0 when parsing fails, so a non-numeric or missing code cannot
                        // trigger the checks below.
                        int iStcd = 0;
                        int iPin = 0;
                        objGSTRSchemaValidator.expdtlserrors = new List<string>();
                        lstErrors = new List<string>();
                        baseErrors = null;
                        // The ship-to section gets its own attribute pass and its own error list,
                        // expdtlserrors.
                        if (!IsValidModel(eWayBillByIRNData.ExpShipDtls, out baseErrors))
                        {
                            List<ValidationResult> baseErrorsList = baseErrors.ToList();
                            foreach (ValidationResult baseError in baseErrorsList)
                            {
                                lstErrors.Add("(" + baseError.MemberNames.ToList()[0] + ") " + baseError.ErrorMessage.ToString());
                            }
                        }

                        // The empty braces are intentional in effect: only the parsed value in
                        // iStcd matters, e.g. Stcd "96" parses to 96 and fails the rule below.
                        if (int.TryParse(eWayBillByIRNData.ExpShipDtls.Stcd, out iStcd)) { }
                        // Convert.ToString turns a null Pin into an empty string, which fails to
                        // parse and leaves iPin at 0.
                        if (int.TryParse(Convert.ToString(eWayBillByIRNData.ExpShipDtls.Pin), out iPin)) { }
                        // State code 96 is rejected for the ship-to address even when the
                        // attributes passed.
                        if (iStcd == 96)
                        {
                            lstErrors.Add("Ship to state code cannot be other country code(96) for e-Way Bill generation");
                        }
                        // A PIN of 999999 is rejected the same way; both rule messages share the
                        // list with the attribute messages.
                        if (iPin == 999999)
                        {
                            lstErrors.Add("Ship to PIN code cannot be 999999  for e-Way Bill generation");
                        }

                        // The list is only stored when something failed, so expdtlserrors is
                        // otherwise left as the empty list set above.
                        if (lstErrors != null && lstErrors.Count > 0)
                        {
                            lstErrors = lstErrors.Distinct().ToList();
                            lstErrors.Add(":: ======================== ::");
                            objGSTRSchemaValidator.expdtlserrors = lstErrors;
                        }
                    }

                    //DispDtls DataValidations
                    if (eWayBillByIRNData.DispDtls != null)
                    {
                        // Dispatch details get attribute checks only, with no extra code rules.
                        objGSTRSchemaValidator.dispdtlserrors = new List<string>();
                        lstErrors = new List<string>();
                        baseErrors = null;
                        if (!IsValidModel(eWayBillByIRNData.DispDtls, out baseErrors))
                        {
                            List<ValidationResult> baseErrorsList = baseErrors.ToList();
                            foreach (ValidationResult baseError in baseErrorsList)
                            {
                                lstErrors.Add("(" + baseError.MemberNames.ToList()[0] + ") " + baseError.ErrorMessage.ToString());
                            }
                        }
                        if (lstErrors != null && lstErrors.Count > 0)
                        {
                            lstErrors = lstErrors.Distinct().ToList();
                            lstErrors.Add(":: ======================== ::");
                            objGSTRSchemaValidator.dispdtlserrors = lstErrors;
                        }
                    }
                }

                // Builds the combined error text from all section lists; an empty result means the
                // object passed.
                string strErrors = GetSchemaLog(GSTReturnType.eWayBillByIRN, objGSTRSchemaValidator, ref strError);
                // Whatever GetSchemaLog put into strError is replaced by the combined text, so the
                // caller receives it both here and in errmsg.
                strError = strErrors;
                // Null properties are left out of the JSON, both in the success payload and in the
                // logged copy.
                string strJSON = JsonConvert.SerializeObject(eWayBillByIRNData, Formatting.None, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
                if (string.IsNullOrEmpty(strErrors))
                {
                    // On success the JSON is returned and no log file is written.
                    objSchemaResponse.result = true;
                    objSchemaResponse.logfilepath = string.Empty;
                    objSchemaResponse.json = strJSON;
                }
                else
                {
                    //Schema log file name
                    string strLogName = "EWayBillbyIRNSchemaLog_" + DateTime.Now.ToString("ddMMyyyy") + "_" + DateTime.Now.ToString("hhmmss") + ".log";

                    //Headline and JSON data
                    string strHeadline = ":: EWayBill by IRN JSON Schema validation result :: " + Environment.NewLine + ":: EWayBill by IRN failed JSON Schema ::" + Environment.NewLine + strJSON + Environment.NewLine + ":: ======================== ::" + Environment.NewLine;
                    // The header, the failed JSON and the error text are written to a log named
                    // with the current date and 12-hour time, passing false as the last argument.
                    strHeadline = strHeadline + ":: EWayBill by IRN schema validation errors ::" + Environment.NewLine;

                    //Log the errors
                    GSTRSchemaLogOpen(strHeadline + strErrors, strLogName, false);

                    //Log path
                    string FileSavePath = AppDomain.CurrentDomain.BaseDirectory.ToString() + @"DradeVelLog";
                    // HttpRuntime.AppDomainAppId is non-null when hosted by ASP.NET, so the
                    // reported path then points under the temp folder instead of the application
                    // base directory.
                    if (System.Web.HttpRuntime.AppDomainAppId != null)
                    {
                        FileSavePath = Path.GetTempPath() + @"DradeVelLog";
                    }

                    //Returns the empty JSON and failed Schema name
                    objSchemaResponse.errmsg = strErrors;
                    // On failure json is cleared, so callers must read result before using json.
                    objSchemaResponse.result = false;
                    objSchemaResponse.json = null;
                    // The path joins the folder and file name with a backslash.
                    objSchemaResponse.logfilepath = FileSavePath + @"\" + strLogName;
                }
                return objSchemaResponse;
            }
            catch (Exception ex)
            {
                // Returns null, so callers must check for null before reading result.
                SetLog.Log("FocusGSPAPI", "ValidateEWayBillIRNSchema Error : " + ex.Message);
                strError = ex.Message;
                return null;
            }
        }

        /// <summary>
        /// Validates online e-Way Bill schema
        /// </summary>
        /// <param name="objEWaybill_Data">e-Way Bill schema JSON object</param>
        /// <returns>schema response with the JSON or the log file path of the errors</returns>
        public SchemaResponse ValidateOnline_EWaybillSchema(EWaybill_OnlineData objEWaybill_Data, ref string strError)
        {
            // Same flow as the IRN method but one error list, ewbrerrors, holds header, item and
            // tax-rule messages.
            try
            {
                SchemaResponse objSchemaResponse = new SchemaResponse();
                GSTRSchemaValidator objGSTRSchemaValidator = new GSTRSchemaValidator();

                List<string> lstErrors = new List<string>();
                if (objEWaybill_Data != null)
                {
                    objGSTRSchemaValidator.ewbrerrors = new List<string>();
                    //Online e-way bill
                    lstErrors = new List<string>();
                    EWaybill_OnlineData invoice = objEWaybill_Data;
                    //Data validation for e-way bill
                    ICollection<ValidationResult> results = null;
                    if (!IsValidModel(invoice, out results))
                    {
                        // A document-number line leads the header errors, so log readers can tell
                        // which document failed.
                        lstErrors.Add("Document No:" + invoice.docNo);
                        List<ValidationResult> resultsList = results.ToList();
                        foreach (ValidationResult result in resultsList)
                        {
                            lstErrors.Add("(" + result.MemberNames.ToList()[0] + ") " + result.ErrorMessage.ToString());
                        }
                    }
                    //Item List for attributes validation
                    foreach (onlineItemList itemList in invoice.itemList)
                    {
                        // Each item is checked on its own; itemList must be non-null or the loop
                        // throws and the catch returns null.
                        results = null;
                        if (!IsValidModel(itemList, out results))
                        {
                            // The same document-number line is added again here; Distinct later
                            // keeps only its first occurrence, so header and item errors end up
                            // under one heading.
                            lstErrors.Add("Document No:" + invoice.docNo);
                            List<ValidationResult> resultsList = results.ToList();
                            foreach (ValidationResult result in resultsList)
                            {
                                // Item messages carry the item number, e.g. "(member) line item
                                // No:3-message".
                                lstErrors.Add("(" + result.MemberNames.ToList()[0] + ") line item No:" + itemList.itemNo.ToString() + "-" + result.ErrorMessage.ToString());
                            }
                        }
                    }
                    // When sender and receiver GSTIN match, only some sub-supply types are
                    // allowed: 5, 8, 10, 11 or 12 for supplyType "O", and 5, 8 or 12 for "I";
                    // other supply types skip this check.
                    if (invoice.fromGstin == invoice.toGstin)
                    {
                        if (invoice.supplyType == "O")
                        {
                            if (!(invoice.subSupplyType == "5" || invoice.subSupplyType == "8" || invoice.subSupplyType == "10" || invoice.subSupplyType == "11" || invoice.subSupplyType == "12"))
                                lstErrors.Add("Invalid document type for the given supply type. Select Challan or Others document type");
                        }
                        else if (invoice.supplyType == "I")
                        {
                            if (!(invoice.subSupplyType == "5" || invoice.subSupplyType == "8" || invoice.subSupplyType == "12"))
                                lstErrors.Add("Invalid document type for the given supply type. Select Challan or Others document type");
                        }
                    }
                    // Matching state codes count as intra-state; e.g. from 27 to 27 with igstValue
                    // 100 adds the IGST message, while from 27 to 29 with cgstValue 50 adds the
                    // CGST/SGST message. Zero tax values pass either branch.
                    if (invoice.fromStateCode == invoice.toStateCode)
                    {
                        if (invoice.igstValue > 0)
                        {
                            lstErrors.Add("For Intra-state transaction, IGST amount is not applicable; only CGST and SGST amounts are applicable");
                        }
                    }
                    else
                    {
                        if (invoice.cgstValue > 0 || invoice.sgstValue > 0)
                        {
                            lstErrors.Add("For inter-state transaction, CGST and SGST amounts are not applicable; only IGST amount is applicable");
                        }
                    }

                    // As in the IRN method, the separator is appended only when at least one
                    // message exists.
                    if (lstErrors != null && lstErrors.Count > 0)
                    {
                        lstErrors = lstErrors.Distinct().ToList();
                        lstErrors.Add(":: ======================== ::");
                        objGSTRSchemaValidator.ewbrerrors = lstErrors;
                    }
                }
                // Uses the EWaybill return type, so the header wording in the combined text comes
                // from GetSchemaLog for that type.
                string strErrors = GetSchemaLog(GSTReturnType.EWaybill, objGSTRSchemaValidator, ref strError);

                // Serialized after validation so the logged JSON matches the object as checked.
                string strJSON = JsonConvert.SerializeObject(objEWaybill_Data, Formatting.None, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
                if (string.IsNullOrEmpty(strErrors))
                {
                    objSchemaResponse.result = true;
                    objSchemaResponse.logfilepath = string.Empty;
                    objSchemaResponse.json = strJSON;
                }
                else
                {
                    //Schema log file name
                    string strLogName = "EWaybillSchemaLog_" + DateTime.Now.ToString("ddMMyyyy") + "_" + DateTime.Now.ToString("hhmmss") + ".log";

                    //Headline and JSON data
                    string strHeadline = ":: EWaybill JSON Schema validation result :: " + Environment.NewLine + ":: EWaybill falied JSON Schema ::" + Environment.NewLine + strJSON + Environment.NewLine + ":: ======================== ::" + Environment.NewLine;
                    // Passes true as the last argument to the log writer, unlike the IRN method.
                    strHeadline = strHeadline + ":: EWaybill schema validation errors ::" + Environment.NewLine;

                    //Log the errors
                    GSTRSchemaLogOpen(strHeadline + strErrors, strLogName, true);

                    //Log path
                    string FileSavePath = AppDomain.CurrentDomain.BaseDirectory.ToString() + @"DradeVelLog";
                    if (System.Web.HttpRuntime.AppDomainAppId != null)
                    {
                        FileSavePath = Path.GetTempPath() + @"DradeVelLog";
                    }

                    //Returns the empty JSON and failed Schema name
                    objSchemaResponse.result = false;
                    // errmsg is not assigned on this path; the messages reach the caller through
                    // the log file whose path is returned.
                    objSchemaResponse.json = null;
                    objSchemaResponse.logfilepath = FileSavePath + @"\" + strLogName;
                }
                return objSchemaResponse;
            }
            catch (Exception ex)
            {
                // The caller gets null and the exception message in strError.
                SetLog.Log("FocusGSPAPI", "ValidateEWaybillSchema Error : " + ex.Message);
                strError = ex.Message;
                return null;
            }
        }

        /// <summary>
        /// Validates online e-Way Bill PartB schema
        /// </summary>
        /// <param name="objEWaybill_Data">e-Way Bill PartB schema JSON object</param>
        /// <returns>error list, empty for no errors</returns>
        public List<string> ValidateOnline_UpdatePartB(UpdatePartB objEWaybill_Data, ref string strError)
        {
            // Created before the try so the list can be returned even after an exception.
            List<string> lstErrors = new List<string>();
            try
            {
                GSTRSchemaValidator objGSTRSchemaValidator = new GSTRSchemaValidator();

                // Null input returns an empty list, the same as valid input.
                if (objEWaybill_Data != null)
                {
                    lstErrors = new List<string>();
                    //Data validation for e-way bill
                    ICollection<ValidationResult> results = null;
                    // Attribute checks only; no separator is added, so the list holds just the
                    // messages.
                    if (!IsValidModel(objEWaybill_Data, out results))
                    {
                        List<ValidationResult> resultsList = results.ToList();
                        foreach (ValidationResult result in resultsList)
                        {
                            lstErrors.Add("(" + result.MemberNames.ToList()[0] + ") " + result.ErrorMessage.ToString());
                        }
                    }
                    if (lstErrors != null && lstErrors.Count > 0)
                    {
                        // Removes repeated messages; order of first appearance is kept.
                        lstErrors = lstErrors.Distinct().ToList();
                    }
                }
            }
            catch (Exception ex)
            {
                SetLog.Log("FocusGSPAPI", "ValidateOnline_UpdatePartB Error : " + ex.Message);
                // On an exception strError is set and the messages collected so far are still
                // returned.
                strError = ex.Message;
            }
            return lstErrors;
        }

        /// <summary>
        /// Validates online e-Way Bill Extend validity schema
        /// </summary>
        /// <param name="objEWaybill_Data">e-Way Bill Extend validity schema JSON object</param>
        /// <returns>error list, empty for no errors</returns>
        public List<string> ValidateOnline_ExtendValidity(ExtendValidity objEWaybill_Data, ref string strError)
        {
            // Same contract as the Part B method: an empty list means valid or null input.
            List<string> lstErrors = new List<string>();
            try
            {
                GSTRSchemaValidator objGSTRSchemaValidator = new GSTRSchemaValidator();

                if (objEWaybill_Data != null)
                {
                    lstErrors = new List<string>();
                    //Data validation for e-way bill
                    ICollection<ValidationResult> results = null;
                    // Only the attributes on the object itself are checked.
                    if (!IsValidModel(objEWaybill_Data, out results))
                    {
                        List<ValidationResult> resultsList = results.ToList();
                        foreach (ValidationResult result in resultsList)
                        {
                            lstErrors.Add("(" + result.MemberNames.ToList()[0] + ") " + result.ErrorMessage.ToString());
                        }
                    }
                    if (lstErrors != null && lstErrors.Count > 0)
                    {
                        // Duplicates are dropped before returning.
                        lstErrors = lstErrors.Distinct().ToList();
                    }
                }
            }
            catch (Exception ex)
            {
                SetLog.Log("FocusGSPAPI", "ValidateOnline_ExtendValidity Error : " + ex.Message);
                // The caller should check strError, since a partly filled or empty list is still
                // returned.
                strError = ex.Message;
            }
            return lstErrors;
        }

        /// <summary>
        /// Data validation and attributes validation method
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="obj"></param>
        /// <param name="results"></param>
        /// <returns></returns>
        private static bool IsValidModel<T>(T obj, out ICollection<ValidationResult> results)
        {
            // The out list is always created, so callers can enumerate it even when validation
            // passes.
            results = new List<ValidationResult>();
            // Passing true checks every attribute, not only Required; nested objects are not
            // validated, and a null obj throws from ValidationContext, which is why callers check
            // for null first.
            return Validator.TryValidateObject(obj, new ValidationContext(obj), results, true);
        }
    }
}
