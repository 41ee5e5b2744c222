/*
 * Loads product rows for the given master ids and runs them through a product validator, but only
 * when some row lacks an HSN or Units value. Rows are first reduced to distinct combinations of
 * six descriptive fields, and the validator's messages are de-duplicated and normalised to LF line
 * breaks before being returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DradeVel.DataStructs;
using System.Data;
using Focus.Common.DataStructs;

namespace DradeVel.IXVEBEX
{
    /// <summary>
    /// Checks the products behind the given master ids and returns each validation message once; an
    /// empty list means nothing was found. A failed check returns its error text.
    /// </summary>
    public class InvoiceValidationW
    {
        DradeVel.BL.BL_General objBLGen = new DradeVel.BL.BL_General();

        public List<string> ProductValidation(string sMasterIds, ref string sErrMsg)
        {
            List<string> sErrorList = new List<string>();
            try
            {
                string sError = string.Empty;
                DradeVel.BL.GSTRValidate objGSTValidate = new DradeVel.BL.GSTRValidate();
                // A non-empty sError from the load means failure: its text goes into both sErrMsg
                // and the returned list, and no validation runs.
                List<ValidateProduct> ProductList = objBLGen.GetProductData(sMasterIds, ref sError);
                if (!string.IsNullOrEmpty(sError))
                {
                    sErrMsg = sError;
                    sErrorList.Add(sError);
                    return sErrorList;
                }

                // If every row has both HSN and Units, nothing below runs and an empty list is
                // returned; otherwise all rows, not only the incomplete ones, are validated.
                List<ValidateProduct> prodWithoutHSN = ProductList.Where(x => string.IsNullOrEmpty(x.HSN) || string.IsNullOrEmpty(x.Units)).ToList();
                if (prodWithoutHSN.Count() > 0)
                {
                    if (ProductList.Count > 0)
                    {
                        // Rows equal in all six keys collapse to one, so three rows for the same
                        // product with identical fields are validated once.
                        ProductList = ProductList.GroupBy(x => new { x.Name, x.HSN, x.ProductCode, x.Units, x.FUnits,x.ProdCategory }).Select(y => new ValidateProduct()
                        {
                            Name = y.Key.Name,
                            HSN = y.Key.HSN,
                            ProductCode = y.Key.ProductCode,
                            Units = y.Key.Units,
                            FUnits = y.Key.FUnits,
                            ProdCategory = y.Key.ProdCategory
                        }).ToList();

                        List<string> sErr = objGSTValidate.GSTRValidateProduct(ProductList, ref sError, 0);

                        // A null result is treated as a failed call and reported through sError
                        // like a load failure; an empty non-null list adds nothing.
                        if (sErr != null)
                        {
                            if (sErr.Count > 0)
                            {
                                sErr = sErr.Distinct().ToList();

                                foreach (string sVal in sErr)
                                {
                                    // On Windows this turns each CRLF pair into a single LF.
                                    sErrorList.Add(sVal.Replace(Environment.NewLine, "\n"));
                                }
                                
                            }
                        }
                        else
                        {
                            sErrMsg = sError;
                            sErrorList.Add(sError);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are logged, not rethrown, and their text is returned as a message, so
                // callers see the failure.
                FConvert.LogFile("NorvaRaBL", DateTime.Now.ToString() + " InvoiceValidationW ProductValidation : " + ex.Message);
                sErrMsg = ex.Message;
                sErrorList.Add(ex.Message);
            }
            return sErrorList;
        }
       }
}
