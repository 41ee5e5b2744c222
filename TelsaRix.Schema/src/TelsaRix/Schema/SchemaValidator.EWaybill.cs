/*
 * Checks each bill in an e-waybill payload, and every line item of each bill, against its
 * data-annotation rules through IsValidModel, and collects the failures into the validator's
 * ewbrerrors list. GetSchemaLog then turns the validator into log text. The payload is serialized
 * to JSON either way. If that log text is empty, the response reports success and carries the
 * JSON. Otherwise the log is written through GSTRSchemaLogOpen, and the response reports failure
 * with a log-file path instead of JSON.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Schema;
using TelsaRix.Schema.Models;
using System.IO;
using System.Web;
using System.ComponentModel.DataAnnotations;

namespace TelsaRix.Schema
{
    public partial class SchemaValidator
    {
        /// <summary>
        /// Returns null on any exception, with the message placed in strError, so callers must
        /// check for null before using the response.
        /// </summary>
        public SchemaResponse ValidateEWaybillSchema(TelsaRix.Schema.Models.EWaybill.EWaybill_Data objEWaybill_Data, ref string strError)
        {
            try
            {

                SchemaResponse objSchemaResponse = new SchemaResponse();

                TelsaRix.Schema.Models.GSTR1.GSTRSchemaValidator objValidator = new TelsaRix.Schema.Models.GSTR1.GSTRSchemaValidator();

                List<string> lstErrors = new List<string>();

                // With null data no model checks run. Serialization and GetSchemaLog still run on
                // the untouched validator.
                if (objEWaybill_Data != null)
                {
                    objValidator.ewbrerrors = new List<string>();
                    lstErrors = new List<string>();
                    foreach (TelsaRix.Schema.Models.EWaybill.BillList obill in objEWaybill_Data.billLists)
                    {
                        ICollection<ValidationResult> results = null;

                        // IsValidModel fills results with the failures. A failing bill adds a
                        // header line, then one line per failure prefixed by its first member
                        // name.
                        if (!(IsValidModel(obill, out results)))
                        {
                            lstErrors.Add("Document No:" + obill.docNo);
                            var validationResults = results.ToList();
                            foreach (var result in validationResults)
                            {
                                lstErrors.Add("(" + result.MemberNames.ToList()[0] + ") " + result.ErrorMessage.ToString());
                            }


                        }
                        // Items are checked even when their bill passed. For bill A1 whose item 2
                        // fails on two fields, this adds "Document No:A1" and two "(field) line
                        // item No:2-message" lines.
                        foreach (TelsaRix.Schema.Models.EWaybill.ItemList item in obill.itemList)
                        {
                            results = null;
                            if (!(IsValidModel(item, out results)))
                            {
                                lstErrors.Add("Document No:" + obill.docNo);
                                var validationResults = results.ToList();
                                foreach (var result in validationResults)
                                {
                                    lstErrors.Add("(" + result.MemberNames.ToList()[0] + ") line item No:" + item.itemNo.ToString() + "-" + result.ErrorMessage.ToString());
                                }


                            }
                        }
                    }
                    if (lstErrors != null)
                    {
                        if (lstErrors.Count > 0)
                        {
                            // Each bill or item that fails adds another "Document No" header, so
                            // only the first of each header is kept so a document number does not
                            // repeat. Error lines are all kept.
                            lstErrors = lstErrors.Where((e, i) => !e.StartsWith("Document No:") || lstErrors.IndexOf(e) == i).ToList();
                            // The separator is only appended when errors exist. An error-free run
                            // leaves ewbrerrors as the empty list created above.
                            lstErrors.Add(":: ======================== ::");
                            objValidator.ewbrerrors = lstErrors;
                        }

                    }
                    
                }

                // Success depends on this text, not directly on lstErrors, so GetSchemaLog decides
                // what counts as a failure.
                string strLog = GetSchemaLog(GSTReturnType.EWaybill, objValidator, ref strError);

                // Null properties are left out of the JSON, both in the success response and in
                // the failure log.
                string strjson = JsonConvert.SerializeObject(objEWaybill_Data, Formatting.None,
                       new JsonSerializerSettings
                       {
                           NullValueHandling = NullValueHandling.Ignore
                       });

                if (string.IsNullOrEmpty(strLog))
                {
                    objSchemaResponse.result = true;
                    objSchemaResponse.logfilepath = string.Empty;
                    objSchemaResponse.json = strjson;
                }
                else
                {
                    // The name joins the local day-month-year and hour-minute-second, so two
                    // failures within the same second get the same name.
                    string strfilename = "EWaybillSchemaLog_" + DateTime.Now.ToString("ddMMyyyy") + "_" + DateTime.Now.ToString("hhmmss") + ".log";

                    string strLogMessage = ":: EWaybill JSON Schema validation result :: " + Environment.NewLine +
                                       ":: EWaybill falied JSON Schema ::" + Environment.NewLine + strjson +
                                       Environment.NewLine + ":: ======================== ::" + Environment.NewLine;

                    strLogMessage = strLogMessage + ":: EWaybill schema validation errors ::" + Environment.NewLine;

                    // The log starts with the header lines and the serialized payload, followed by
                    // the error text from GetSchemaLog.
                    GSTRSchemaLogOpen(strLogMessage + strLog, strfilename, true);

                    //path
                    string strbasedir = AppDomain.CurrentDomain.BaseDirectory.ToString() + "DradeVelLog";
                    //if in website
                    if (HttpRuntime.AppDomainAppId != null)
                    {
                        strbasedir = Path.GetTempPath() + "DradeVelLog";
                    }
                    objSchemaResponse.result = false;
                    objSchemaResponse.json = null;
                    // The path is joined with a backslash and points at the folder chosen above.
                    objSchemaResponse.logfilepath = strbasedir + "\\" + strfilename;

                }
                return objSchemaResponse;
            }
            catch (Exception ex)
            {
                SetLog.Log("AlmenoGSPAPI", "ValidateEWaybillSchema Error : " + ex.Message);
                strError = ex.Message;
                return null;
            }
        }
    }
}
