/*
 * Checks GST master data before it is reported and turns each problem into text or a list of
 * offending items. GSTRValidateProduct and GSTRBulkValidateProduct copy the incoming products,
 * drop blank-named ones and run the same HSN/SAC, category and unit rules. The first returns one
 * readable message per failing product; the second returns only name and code. GSTRBusinessTypeLog
 * turns business-type mismatches into voucher or account lines. Every method returns null on an
 * exception, logs it to Almeno8GSTBL.log and puts its message in strError, so null means failure
 * and an empty list means nothing was found.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using System.Data;
using Focus.Common.DataStructs;
using DradeVel.DataStructs;
using FControls;

namespace DradeVel.BL
{
    /// <summary>
    /// Holds no state of its own apart from the shared BL_General helper, so one instance can be
    /// reused across calls.
    /// </summary>
    public class GSTRValidate
    {
        /// <summary>
        /// Supplies the HSN/SAC master list, the special-character scans for codes and names, and
        /// the per-company item-type HSN switch that all checks below rely on.
        /// </summary>
        BL_General objBLGen = new BL_General();

        /// <summary>
        /// Validate Product name, HSN, Units
        /// </summary>
        /// <param name="lstProducts">list of Product</param>
        /// <param name="strError">error</param>
        /// <param name="iAggregateTurnover">AggregateTurnover</param>
        /// <param name="iCompanyId">Current Company Id</param>
        /// <param name="bValidateHSN">check HSN validation for empty values</param>
        /// <param name="dLastFYTurnover">last financial year turnover</param>
        /// <param name="bEInvoiceValidate">check e-Invoice validation</param>
        /// <returns>List of error</returns>
        public List<string> GSTRValidateProduct(List<ValidateProduct> lstProducts, ref string strError, int iAggregateTurnover,
            bool bValidateHSN = true, decimal dLastFYTurnover = 0, bool bEInvoiceValidate = false, bool bHSNSACValidate = false, int iCompanyId = 0)
        {
            List<string> lst = new List<string>();

            try
            {
                List<IdNamePair> lstHSNSAC = new List<IdNamePair>();

                // Works on projected copies so the caller's objects are never touched; Distinct
                // removes duplicates only as far as ValidateProduct's own equality defines them.
                List<ValidateProduct> lstTempValid = lstProducts.Select(x => new ValidateProduct
                {
                    Name = x.Name,
                    HSN = x.HSN,
                    Units = x.Units,
                    FUnits = x.FUnits,
                    ProductCode = x.ProductCode,
                    ProdCategory = x.ProdCategory,
                    IsServc = x.IsServc,
                    CNDNUnit = x.CNDNUnit
                }).Distinct().ToList();

                // Drops products whose name is empty or only spaces; a null Name throws here and
                // lands in the catch, which makes the whole call return null.
                lstTempValid = lstTempValid.Where(x => Convert.ToString(x.Name.Replace(" ", "").ToString()) != "").ToList();

                // strError is cleared first so any message left afterwards comes from
                // GetHSNSACData; when that call returns null the master lookup is switched off
                // instead of failing every product.
                if (bHSNSACValidate == true)
                {
                    strError = string.Empty;

                    lstHSNSAC = objBLGen.GetHSNSACData(iCompanyId, ref strError);

                    if (lstHSNSAC == null)
                    {
                        bHSNSACValidate = false;
                        lstHSNSAC = new List<IdNamePair>();
                    }
                }

                // Each product collects all of its failures in strErrorResponse rather than
                // stopping at the first, so one output line can list several problems.
                for (int i = 0; i < lstTempValid.Count; i++)
                {
                    bool isValid = true;
                    string strErrorResponse = string.Empty;

                    // With bValidateHSN false a blank HSN is skipped entirely, but a non-blank one
                    // is still checked in full.
                    if (bValidateHSN || !string.IsNullOrWhiteSpace(lstTempValid[i].HSN))
                    {
                        if (string.IsNullOrEmpty(lstTempValid[i].HSN) || string.IsNullOrWhiteSpace(lstTempValid[i].HSN))
                        {
                            isValid = false;
                            strErrorResponse += " Product HSNSAC code can not be empty.";
                        }
                        else
                        {
                            // The special-character and digit checks are independent, so a code
                            // like "12-4" can get both messages.
                            if (objBLGen.GetSpecialCharIndexforHSNSAC(lstTempValid[i].HSN) > -1)
                            {
                                isValid = false;
                                strErrorResponse += " Product HSNSAC (" + lstTempValid[i].HSN + ") code is not valid as per GST.";
                            }
                            if (!lstTempValid[i].HSN.All(char.IsDigit))
                            {
                                isValid = false;
                                strErrorResponse += " Product HSNSAC (" + lstTempValid[i].HSN + ") code accepts numbers only.";
                            }
                            // Only trimmed lengths 4, 6 or 8 reach the detailed checks; any other
                            // length, such as 5, gets just the single length message in the else
                            // branch.
                            if (lstTempValid[i].HSN.Trim().Length == 4 || lstTempValid[i].HSN.Trim().Length == 6 || lstTempValid[i].HSN.Trim().Length == 8)
                            {
                                // Raises the minimum to 6 digits only when last year's turnover is
                                // above 50,000,000 and iAggregateTurnover is 6. For example,
                                // "1234" with turnover 60,000,000 passes the 4/6/8 gate but fails
                                // here, while the same code with turnover 40,000,000 passes.
                                if (dLastFYTurnover > 50000000 && iAggregateTurnover == 6)
                                {
                                    if (lstTempValid[i].HSN.Length < 6)
                                    {
                                        isValid = false;
                                        strErrorResponse += " Product HSNSAC (" + lstTempValid[i].HSN + ") code length must be atleast 6 digits.";
                                    }
                                }
                                else
                                {
                                    if (lstTempValid[i].HSN.Length < 4)
                                    {
                                        isValid = false;
                                        strErrorResponse += " Product HSNSAC (" + lstTempValid[i].HSN + ") code length must be atleast 4 digits.";
                                    }
                                }
                                if (lstTempValid[i].HSN.Length > 8)
                                {
                                    isValid = false;
                                    strErrorResponse += " Product HSNSAC (" + lstTempValid[i].HSN + ") code length must not exceed 8 digits.";
                                }

                                // The goods/service prefix rule applies only while the company's
                                // item-type HSN setting returns false.
                                if (objBLGen.IsItemtypeHSNcodeEnabled(iCompanyId) == false)
                                {
                                    // IsServc counts as a service only for the exact values "Y" or
                                    // "Service". Services must start with "99" and goods must not,
                                    // so "998314" is valid only for a service.
                                    if (lstTempValid[i].IsServc == "Y" || lstTempValid[i].IsServc == "Service")
                                    {
                                        if (!lstTempValid[i].HSN.Trim().StartsWith("99"))
                                        {
                                            isValid = false;
                                            strErrorResponse += " Product HSNSAC (" + lstTempValid[i].HSN + ") code does not belong to Service.";
                                        }
                                    }
                                    else
                                    {
                                        if (lstTempValid[i].HSN.Trim().StartsWith("99"))
                                        {
                                            isValid = false;
                                            strErrorResponse += " Product HSNSAC (" + lstTempValid[i].HSN + ") code does not belong to Goods.";
                                        }
                                    }
                                }

                                // The master-list lookup runs only if every HSN check so far
                                // passed, so a code already rejected is not also reported as
                                // invalid. The category and unit checks come later and do not
                                // affect this.
                                if (isValid == true && bHSNSACValidate == true)
                                {
                                    // The match is exact and case-sensitive against
                                    // IdNamePair.Name, with no trimming.
                                    if (!(lstHSNSAC.Where(x => x.Name == lstTempValid[i].HSN).Count() > 0))
                                    {
                                        isValid = false;
                                        strErrorResponse += " Product HSNSAC (" + lstTempValid[i].HSN + ") code is invalid.";
                                    }
                                }
                            }
                            else
                            {
                                isValid = false;
                                strErrorResponse += " Product HSNSAC (" + lstTempValid[i].HSN + ") code length must be 4 or 6 or 8 digits.";
                            }
                        }
                    }

                    // Category is checked whatever the HSN outcome, so a product can fail on
                    // category alone.
                    if (string.IsNullOrEmpty(lstTempValid[i].ProdCategory) || string.IsNullOrWhiteSpace(lstTempValid[i].ProdCategory))
                    {
                        isValid = false;
                        strErrorResponse += " Product Category can not be empty.";
                    }

                    // Unit rules apply only when CNDNUnit is 0; any other value skips them.
                    if (lstTempValid[i].CNDNUnit == 0)
                    {
                        // A service may have no units at all. It is flagged only when FUnits is
                        // set but Units is empty.
                        if (lstTempValid[i].IsServc == "Y" || lstTempValid[i].IsServc == "Service")
                        {
                            if (string.IsNullOrEmpty(lstTempValid[i].Units) && !string.IsNullOrEmpty(lstTempValid[i].FUnits))
                            {
                                isValid = false;
                                strErrorResponse += " Product unit is not valid as per GST.";
                            }
                        }
                        else
                        {
                            // Goods always need FUnits. If FUnits is set while Units is empty, a
                            // second message is added.
                            if (string.IsNullOrEmpty(lstTempValid[i].FUnits))
                            {
                                isValid = false;
                                strErrorResponse += " Product unit can not be empty.";
                            }
                            if (string.IsNullOrEmpty(lstTempValid[i].Units) && !string.IsNullOrEmpty(lstTempValid[i].FUnits))
                            {
                                isValid = false;
                                strErrorResponse += " Product unit is not valid as per GST.";
                            }
                        }
                    }

                    if (isValid == false)
                    {
                        string productcode = string.Empty;
                        if (!string.IsNullOrEmpty(lstTempValid[i].ProductCode))
                        {
                            productcode = " (" + lstTempValid[i].ProductCode + ")";
                        }

                        // One line per failing product, for example "[Product : Bolt (B01)]
                        // Product Category can not be empty." followed by a newline; the code in
                        // brackets is left out when ProductCode is empty.
                        lst.Add("[Product : " + lstTempValid[i].Name + productcode + "]" + strErrorResponse + Environment.NewLine);
                    }
                }

                return lst;

            }
            catch (Exception ex)
            {
                // Whatever errors were collected before the exception are discarded; the caller
                // gets null and the exception message.
                FConvert.LogFile("Almeno8GSTBL.log", DateTime.Now.ToString() + " [GSTRValidate] GSTRValidateProduct : " + ex.Message);
                strError = ex.Message;
                return null;
            }
        }

        /// <summary>
        /// Validate Product name, HSN, Units
        /// </summary>
        /// <param name="lstProducts">list of Product</param>
        /// <param name="strError">error</param>
        /// <param name="iAggregateTurnover">AggregateTurnover</param>
        /// <param name="lstDoNotValidateLogProducts">Products whose names contain characters that are not allowed</param>
        /// <param name="bValidateHSN">check HSN validation for empty values</param>
        /// <param name="dLastFYTurnover">last financial year turnover</param>
        /// <param name="bDoNotValidateProduct">check whether to validate product name or not</param>
        /// <returns>List of products which contains the error</returns>
        public List<ValidateProduct> GSTRBulkValidateProduct(List<ValidateProduct> lstProducts, ref string strError, int iAggregateTurnover, ref List<ValidateProduct> lstDoNotValidateLogProducts,
            bool bValidateHSN = true, decimal dLastFYTurnover = 0, bool bDoNotValidateProduct = false)
        {
            // Returns only Name and ProductCode of failing products, not the reasons, so callers
            // that need wording must use GSTRValidateProduct.
            List<ValidateProduct> lstValidateProducts = new List<ValidateProduct>();

            try
            {
                // Uses the same copy and blank-name filter as GSTRValidateProduct, including the
                // null-Name behaviour.
                List<ValidateProduct> lstTempValid = lstProducts.Select(x => new ValidateProduct
                {
                    Name = x.Name,
                    HSN = x.HSN,
                    Units = x.Units,
                    FUnits = x.FUnits,
                    ProductCode = x.ProductCode,
                    ProdCategory = x.ProdCategory,
                    IsServc = x.IsServc,
                    CNDNUnit = x.CNDNUnit
                }).Distinct().ToList();

                lstTempValid = lstTempValid.Where(x => Convert.ToString(x.Name.Replace(" ", "").ToString()) != "").ToList();

                for (int i = 0; i < lstTempValid.Count; i++)
                {
                    bool isValid = true;
                    string strErrorResponse = string.Empty;

                    // Shares the emptiness, special-character and digit checks with
                    // GSTRValidateProduct, but its length rule and the rest of the HSN branch
                    // differ.
                    if (bValidateHSN || !string.IsNullOrWhiteSpace(lstTempValid[i].HSN))
                    {
                        if (string.IsNullOrEmpty(lstTempValid[i].HSN) || string.IsNullOrWhiteSpace(lstTempValid[i].HSN))
                        {
                            isValid = false;
                            strErrorResponse += " Product HSNSAC code can not be empty.";
                        }
                        else
                        {
                            if (objBLGen.GetSpecialCharIndexforHSNSAC(lstTempValid[i].HSN) > -1)
                            {
                                isValid = false;
                                strErrorResponse += " Product HSNSAC (" + lstTempValid[i].HSN + ") code is not valid as per GST.";
                            }
                            if (!lstTempValid[i].HSN.All(char.IsDigit))
                            {
                                isValid = false;
                                strErrorResponse += " Product HSNSAC (" + lstTempValid[i].HSN + ") code accepts numbers only.";
                            }
                                    // Any length from 2 to 8 digits is accepted here, with no
                                    // 4/6/8 gate, no turnover-based minimum and no master-list
                                    // lookup. For example, "12" passes here but fails in
                                    // GSTRValidateProduct.
                                    if (lstTempValid[i].HSN.Length < 2)
                                    {
                                        isValid = false;
                                        strErrorResponse += " Product HSNSAC (" + lstTempValid[i].HSN + ") code length must be atleast 2 digits.";
                                    }
                                if (lstTempValid[i].HSN.Length > 8)
                                {
                                    isValid = false;
                                    strErrorResponse += " Product HSNSAC (" + lstTempValid[i].HSN + ") code length must not exceed 8 digits.";
                                }

                                // The item-type switch is read for company id 0 rather than a
                                // caller-supplied company.
                                if (!objBLGen.IsItemtypeHSNcodeEnabled(0))
                                {
                                    if (lstTempValid[i].IsServc == "Y" || lstTempValid[i].IsServc == "Service")
                                    {
                                        if (!lstTempValid[i].HSN.Trim().StartsWith("99"))
                                        {
                                            isValid = false;
                                            strErrorResponse += " Product HSNSAC (" + lstTempValid[i].HSN + ") code does not belong to Service.";
                                        }
                                    }
                                    else
                                    {
                                        if (lstTempValid[i].HSN.Trim().StartsWith("99"))
                                        {
                                            isValid = false;
                                            strErrorResponse += " Product HSNSAC (" + lstTempValid[i].HSN + ") code does not belong to Goods.";
                                        }
                                    }
                                }
                        }
                    }

                    if (string.IsNullOrEmpty(lstTempValid[i].ProdCategory) || string.IsNullOrWhiteSpace(lstTempValid[i].ProdCategory))
                    {
                        isValid = false;
                        strErrorResponse += " Product Category can not be empty.";
                    }

                    // Unlike GSTRValidateProduct, services are not exempt here: every product with
                    // CNDNUnit 0 needs FUnits, and Units when FUnits is set.
                    if (lstTempValid[i].CNDNUnit == 0)
                    {
                            if (string.IsNullOrEmpty(lstTempValid[i].FUnits))
                            {
                                isValid = false;
                                strErrorResponse += " Product unit can not be empty.";
                            }
                            if (string.IsNullOrEmpty(lstTempValid[i].Units) && !string.IsNullOrEmpty(lstTempValid[i].FUnits))
                            {
                                isValid = false;
                                strErrorResponse += " Product unit is not valid as per GST.";
                            }
                    }

                    // The name scan is separate from isValid. A product can land in
                    // lstDoNotValidateLogProducts, in the returned list or in both.
                    if (bDoNotValidateProduct == false)
                    {
                        if (objBLGen.GetSpecialCharIndexforProduct(lstTempValid[i].Name) > -1)
                        {
                            // Appends to the caller's list without clearing it, so the list must
                            // not be null and entries build up across calls.
                            lstDoNotValidateLogProducts.Add(new ValidateProduct() { Name = lstTempValid[i].Name, ProductCode = lstTempValid[i].ProductCode });
                        }
                    }


                    // The result holds one entry per failing copied product, in input order after
                    // the blank-name filter.
                    if (isValid == false)
                    {
                        lstValidateProducts.Add(new ValidateProduct() { Name = lstTempValid[i].Name, ProductCode = lstTempValid[i].ProductCode });
                    }
                }

                return lstValidateProducts;

            }
            catch (Exception ex)
            {
                // Items already added to lstDoNotValidateLogProducts stay there even though the
                // method returns null.
                FConvert.LogFile("Almeno8GSTBL.log", DateTime.Now.ToString() + " [GSTRValidate] GSTRBulkValidateProduct : " + ex.Message);
                strError = ex.Message;
                return null;
            }
        }

        /// <summary>
        /// Builds a single text block from business-type mismatches. Items with LogType 0 are
        /// reported by voucher; all other items are reported once per customer or vendor account.
        /// </summary>
        public List<string> GSTRBusinessTypeLog(List<InvalidBusinessTypeInvoices> lstInvalidBusinessTypes, ref string strError)
        {
            List<string> lst = new List<string>();
            // Remembers account names already written so the same account is not logged for every
            // one of its vouchers.
            List<string> lstAccNames = new List<string>();

            try
            {
                string strErrorLogNew = string.Empty;

                foreach (InvalidBusinessTypeInvoices item in lstInvalidBusinessTypes)
                {
                    // Every voucher item gets its own line, with no de-duplication.
                    // TaxPayersLogType 1 picks the wording that also mentions Type of Taxpayers.
                    if (item.LogType == 0)
                    {
                        if (item.TaxPayersLogType == 1)
                        {
                            strErrorLogNew += "[VoucherType : " + item.VName + " and VoucherNo : " + item.InvNo + "] Business Type/Type of Taxpayers is not valid as per GST preferences mapping." + Environment.NewLine;
                        }
                        else
                        {
                            strErrorLogNew += "[VoucherType : " + item.VName + " and VoucherNo : " + item.InvNo + "] Business Type is not valid as per GST preferences mapping." + Environment.NewLine;
                        }
                    }
                    else
                    {
                        // CUSTOMER / VENDOR

                        if (!string.IsNullOrEmpty(item.CustomerVendor))
                        {
                            // An account is skipped if its name contains any name already logged.
                            // For example, after "ABC" is logged, "ABC Traders" is skipped, but
                            // logging "ABC Traders" first does not stop a later "ABC". Items with
                            // an empty CustomerVendor are never logged.
                            if (!lstAccNames.Any(s => item.CustomerVendor.Contains(s)))
                            {
                                lstAccNames.Add(item.CustomerVendor);

                                string customervendor = string.Empty;
                                if (!string.IsNullOrEmpty(item.CustomerVendorCode))
                                {
                                    customervendor = " (" + item.CustomerVendorCode + ")";
                                }
                                // Uses the same TaxPayersLogType 1 wording choice as the voucher
                                // branch, with the account code in brackets when one is present.
                                if (item.TaxPayersLogType == 1)
                                {
                                    strErrorLogNew += "[Account Name : " + item.CustomerVendor + customervendor + "] Business Type/Type of Taxpayers is not valid as per GST preferences mapping." + Environment.NewLine;
                                }
                                else
                                {
                                    strErrorLogNew += "[Account Name : " + item.CustomerVendor + customervendor + "] Business Type is not valid as per GST preferences mapping." + Environment.NewLine;
                                }

                            }
                        }

                    }
                }

                // All lines go into one list element, so the result has either one element or
                // none.
                if(!string.IsNullOrEmpty(strErrorLogNew))
                {
                    lst.Add(strErrorLogNew);
                }

                return lst;

            }
            catch (Exception ex)
            {
                FConvert.LogFile("Almeno8GSTBL.log", DateTime.Now.ToString() + " [GSTRValidate] GSTRBusinessTypeLog : " + ex.Message);
                strError = ex.Message;
                return null;
            }
        }

    }

}
