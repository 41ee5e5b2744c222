/*
 * Loads product rows for the given master ids, collapses rows that share their descriptive fields,
 * and passes them to the GST product checker, returning its distinct error texts. Failures of the
 * read, a null checker result or an exception put their text in both sErrMsg and the returned
 * list. An empty list means success, and sErrMsg is only written on failure paths.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using DradeVel.DataStructs;
using Focus.Common.DataStructs;

namespace DradeVel.BL
{
    public class InvoiceValidation
    {
        BL_General _BLGen = new BL_General();
        BussinessEntities _BEntities = new BussinessEntities();
        /// <summary>
        /// Returns an empty list when no products are found or the checker finds nothing. When the
        /// product read, the checker or the check fails, sErrMsg and the list take its error text.
        /// </summary>
        public List<string> ProductValidation(string sMasterIds, ref string sErrMsg, int iAggregateTurnover,decimal dLastFYTurnover,bool bEInvoiceValidate, int iCompanyid = 0)
        {
            List<string> Errorlist = new List<string>();
            try
            {
                // A separate local error string is used so the caller's sErrMsg is overwritten
                // only when a step actually reports an error.
                string sErrMsg1 = string.Empty;
            GSTRValidate _GSTValidate = new GSTRValidate();
            List<ValidateProduct> validateProducts = _BLGen.GetProductData(sMasterIds, ref sErrMsg1);
            // A read error returns at once, before grouping or checking.
            if (!string.IsNullOrEmpty(sErrMsg1))
            {
                sErrMsg = sErrMsg1;
                Errorlist.Add(sErrMsg1);
                return Errorlist;
            }
            // With no product rows the checker is skipped and the empty list is returned.
            if (validateProducts.Count > 0)
            {
                // Rows matching on all seven key fields become one, so three identical rows yield
                // one checked product; fields outside the key are not copied.
                validateProducts = (from x in validateProducts
                                    group x by new { x.Name, x.HSN, x.ProductCode, x.Units, x.FUnits, x.ProdCategory, x.IsServc } into y
                                    select new ValidateProduct
                                    {
                                        Name = y.Key.Name,
                                        HSN = y.Key.HSN,
                                        ProductCode = y.Key.ProductCode,
                                        Units = y.Key.Units,
                                        FUnits = y.Key.FUnits,
                                        ProdCategory = y.Key.ProdCategory,
                                        IsServc = y.Key.IsServc
                                    }).ToList();

                    bool bToLog = true;
                        // A null result means the checker failed, and its text is read back from
                        // sErrMsg1.
                        List<string> GSTRErrorList = _GSTValidate.GSTRValidateProduct(validateProducts, ref sErrMsg1, iAggregateTurnover, true, dLastFYTurnover, bEInvoiceValidate, bToLog, iCompanyid);

                if (GSTRErrorList != null)
                {
                    if (GSTRErrorList.Count > 0)
                    {
                        // Identical messages from different products are reported once.
                        GSTRErrorList = GSTRErrorList.Distinct().ToList();
                            foreach (string temp in GSTRErrorList)
                            {
                                // Under an ASP.NET app domain, Environment.NewLine in each message
                                // becomes "\n"; otherwise text is kept as is.
                                if (HttpRuntime.AppDomainAppId != null)
                                {
                                    Errorlist.Add(temp.Replace(Environment.NewLine, "\n"));
                                }
                                else
                                {
                                    Errorlist.Add(temp);
                                }
                            }
                        }
                }
                else
                {
                    // If the checker left sErrMsg1 empty, an empty string is added to the list.
                    sErrMsg = sErrMsg1;
                    Errorlist.Add(sErrMsg1);
                }
            }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and their text is returned as an error, so callers see a
                // failure rather than products taken as valid.
                if (HttpRuntime.AppDomainAppId != null)
                {
                    // The log file name depends on whether the code runs under a web app domain.
                    FConvert.LogFile("NorvaRaBL", System.DateTime.Now.ToString() + " InvoiceValidation ProductValidation : " + ex.Message);
                }
                else
                {
                    FConvert.LogFile("Almeno8GSTBL.log", System.DateTime.Now.ToString() + " InvoiceValidation ProductValidation : " + ex.Message);
                }
                sErrMsg = ex.Message;
                Errorlist.Add(ex.Message);
            }
            return Errorlist;
        }
    }
}
