/*
 * Builds the GSTR1 working data for a company and filing period. It loads the voucher-section and
 * field mappings, reads company parameter flags, re-tags "Nil" invoices as reverse charge, and
 * fills e-commerce GSTINs. Its main method splits the instance list B2BB2CEXPInvoiceList into B2B,
 * B2C, export, exempt, suspended and amended lists, then merges many of them into one sorted
 * GSTR1Report. Every method reads or replaces shared instance fields rather than returning values.
 * LoadVoucherMapping filters differently once B2BB2CEXPInvoiceList holds rows, so that list must
 * be loaded before it runs. Error text is appended to a log file whose folder comes from an ini
 * value.
 */
using DradeVel.BL;
using DradeVel.DataStructs;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using ClosedXML.Excel;
using Focus.Masters.BL;
using Focus.Transactions.BL;
using Focus.TranSettings.DataStructs;
using Focus.TranSettings.BL;
using Focus.Common.DataStructs;
using Focus.Transactions.DataStructs;
using Focus.Masters.DataStructs;
using static DradeVel.DataStructs.CommonConstants;
using System.Text.RegularExpressions;

namespace DradeVel.IXVEBEX
{
    public partial class GSTR1W
    {
        /// <summary>
        /// Changes the category of each invoice line from "Nil" to "Reverse Charge" when the
        /// company has a reverse-charge (UR Dealer) section mapped for sales, debit notes or credit
        /// notes. All other categories are left as they are. Elements are changed in place; the
        /// list itself is not replaced.
        /// </summary>
        private void UpdateB2BB2CExportInvoicesCategoryWise(ref List<B2BB2CEXPInvoices> b2BB2CEXPInvoices)
        {
            // An empty list returns before the reverse-charge mappings are fetched from the
            // business layer.
            if (b2BB2CEXPInvoices.Count <= 0)
                return;

            // Fetched once and reused for every line in the lambda below.
            var ReverseChargeCategories = objBaseLayer.GetVMReverseCharge(UserData);

            // The Any test does not depend on the line. So either every "Nil" line becomes
            // "Reverse Charge", or none does. For example, with one mapping of type Sales and
            // section "Reverse Charge (UR Dealer)", lines tagged Nil, Nil and Taxable become
            // Reverse Charge, Reverse Charge and Taxable.
            b2BB2CEXPInvoices.ForEach(x => x.ProdCategory = (x.ProdCategory == "Nil") ? ReverseChargeCategories.Any(y => (y.iVoucherType == VoucherTypes.Sales || y.iVoucherType == VoucherTypes.DebitNote || y.iVoucherType == VoucherTypes.CreditNote) && y.sSectionName == "Reverse Charge (UR Dealer)") ? "Reverse Charge" : x.ProdCategory : x.ProdCategory);

        }

        /// <summary>
        /// Fills EcomTIN on each invoice line with the first e-commerce GSTIN found for the line's
        /// cost-centre scheme ID. Lines with no match keep their current value.
        /// </summary>
        private void UpdateEDiffield()
        {
            // The ini file is looked up in the folder holding the assembly that defines frmGstr.
            string FullPath = Path.GetDirectoryName(System.Reflection.Assembly.GetAssembly(typeof(frmGstr)).Location);
            // The default is an empty string, and only the exact text "false" skips the lookup
            // below. A missing key or "False" in another case still runs it.
            string sEcomMapping = PlatformUtilities.GetIniValue("BusinessLayer", "CompanyEcomGSTINTINMapping", "", FullPath);
            // String comparison here is case-sensitive, so only lowercase "false" turns the
            // mapping off.
            if ((sEcomMapping != "false"))
            {
                foreach (var b2bExp in B2BB2CEXPInvoiceList)
                {
                    // One business-layer call per invoice line, with no caching, so lines sharing
                    // a scheme ID repeat the same lookup.
                    var ecom = objBaseLayer.GetECommerceGSTIN(b2bExp.VoucherCostcentreSchemeID, UserData);
                    {
                        var withBlock = ecom;
                        // When several GSTINs come back, only the first one is used.
                        if (withBlock.Count > 0)
                        {
                            b2bExp.EcomTIN = withBlock[0].GSTIN;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads the company flag CountryWiseShippingAddressRequired from the parameter/value
        /// table. Returns false when the table is empty.
        /// </summary>
        public bool COUNTRY_WISE_SHIPPING_ADDRESS_REQUIRED()
        {
            bool COUNTRY_WISE_SHIPPING_ADDRESS_REQUIRED = false;
            DataTable dtParameter = new DataTable();
            // A parameter table already held on objDMParameters is reused. Otherwise it is fetched
            // for the current company.
            if ((objDMParameters.ParameterValuePair == null))
            {
                dtParameter = objDMParameters.GetParameterValuePair(UserData.CompanyID, UserData);
            }
            else
            {
                dtParameter = objDMParameters.ParameterValuePair;
            }

            // When the table has rows, it must contain a row with this parameter name whose value
            // converts to bool. If no row matches, indexing [0] throws, so the method then fails
            // instead of returning false.
            if (dtParameter.Rows.Count > 0 && Convert.ToBoolean(dtParameter.Select("sParameterName='CountryWiseShippingAddressRequired'")[0]["bParameterValue"]) == true)
                COUNTRY_WISE_SHIPPING_ADDRESS_REQUIRED = true;

            return COUNTRY_WISE_SHIPPING_ADDRESS_REQUIRED;
        }

        /// <summary>
        /// Same lookup pattern as COUNTRY_WISE_SHIPPING_ADDRESS_REQUIRED, but for the
        /// CreditDebitNoteHSN_TaxRate flag. An empty table gives false, and a table without that
        /// row throws on the [0] index.
        /// </summary>
        public bool CN_AGAINST_HSNTAXRATE()
        {
            bool CN_AGAINST_HSNTAXRATE = false;
            DataTable dtParameter = new DataTable();
            if ((objDMParameters.ParameterValuePair == null))
            {
                dtParameter = objDMParameters.GetParameterValuePair(UserData.CompanyID, UserData);
            }
            else
            {
                dtParameter = objDMParameters.ParameterValuePair;
            }

            // Only the first matching row is read. A true bParameterValue sets the result;
            // anything that converts to false leaves it false.
            if (dtParameter.Rows.Count > 0 && Convert.ToBoolean(dtParameter.Select("sParameterName='CreditDebitNoteHSN_TaxRate'")[0]["bParameterValue"]) == true)
                CN_AGAINST_HSNTAXRATE = true;

            return CN_AGAINST_HSNTAXRATE;
        }
       
        /// <summary>
        /// Loads both GSTR1 mapping lists into instance fields. Voucher mapping comes first, and
        /// neither step reads the other's result.
        /// </summary>
        private void LoadGSTR1Settings()
        {
            LoadVoucherMapping();

            LoadGSTFieldsMapping();
        }

        /// <summary>
        /// Builds VoucherMappingList from the GSTR1 voucher-to-section mappings. Reverse-charge (UR
        /// Dealer) sections are ordered first, then the rest by section name compared with numbers
        /// padded.
        /// </summary>
        private void LoadVoucherMapping()
        {
            VoucherMappingList = objBaseLayer.GetVoucherMapping("GSTR1", AppUserData);

            // When invoice lines are already loaded, the list shrinks to reverse-charge (UR
            // Dealer) entries with voucher type 768, 2304 or 2560 only. So calling this before or
            // after loading invoices gives different lists.
            if (B2BB2CEXPInvoiceList.Count > 0)
            {
                VoucherMappingList = VoucherMappingList.Where(x => (x.iVoucherType == 768 || x.iVoucherType == 2304 || x.iVoucherType == 2560) && x.sSectionName == "Reverse Charge (UR Dealer)").ToList();
            }

            // Refund Voucher sections are dropped in both cases.
            VoucherMappingList = VoucherMappingList.Where(y => y.sSectionName != "Refund Voucher").ToList();
            VoucherMappingList.OrderByDescending(x => x.iNatureOfDocument == 3);
            VoucherMappingList.OrderBy(x => x.iNatureOfDocument != 3);
            // OrderByDescending on a bool puts true first, so reverse-charge entries lead.
            // PadNumbers then makes "Table 9" sort before "Table 10": they compare as "Table
            // 0000000009" and "Table 0000000010".
            VoucherMappingList = VoucherMappingList.OrderByDescending(y => y.sSectionName == "Reverse Charge (UR Dealer)")
                                .ThenBy(x => PadNumbers(x.sSectionName))
                                .ToList();
        }

        /// <summary>
        /// Left-pads each run of digits in the input to 10 characters with zeros, so that ordinary
        /// string ordering follows numeric order. For example, "INV/7/23" becomes
        /// "INV/0000000007/0000000023". Runs already 10 digits or longer are unchanged, because
        /// PadLeft never shortens. Used as the last sort key for invoice and section names
        /// throughout this class.
        /// </summary>
        internal static string PadNumbers(string input)
        {
            try
            {
                return System.Text.RegularExpressions.Regex.Replace(input, "[0-9]+", match => match.Value.PadLeft(10, '0'));

            }
            catch (Exception ex)
            {


                // Any exception, such as a null input rejected by Regex.Replace, returns the input
                // unchanged, so a null stays null.
                return input;
            }
        }

        /// <summary>
        /// Loads the GST field mappings, keeps one entry per focus field, column and table, and
        /// gives BusinessTypes parameters a fixed set of two allowed values.
        /// </summary>
        private void LoadGSTFieldsMapping()
        {
            GSTFieldsMappingList = objBaseLayer.GetGSTFieldMapping(UserData);

            //To Remove Duplication with dynamic
            GSTFieldsMappingList = GSTFieldsMappingList.GroupBy(x => new { x.sFocusFieldName, x.sColumn, x.sTableName })
                .Select(y => y.First())
                .ToList();

            //To update dynamic parameter
            var lstBusinessTypes = GSTFieldsMappingList.Where(w => w.sColumn == "BusinessTypes").GroupBy(y => y.sParameterName)
                .Select(y => y.First())
                .ToList();
            // The grouping keeps one entry per parameter name, and the entries are the same
            // objects held in GSTFieldsMappingList. Setting the value here therefore changes that
            // list. Other entries with the same parameter name but a different field or table are
            // not updated.
            for (int j = 0; j < lstBusinessTypes.Count; j++)
            {
                lstBusinessTypes[j].asParameterValue = new string[] { "Exempted", "Company, Government, LLP, Other" };
            }
        }

        /// <summary>
        /// Splits the non-suspended invoice lines into the B2B, B2C (large and small), export,
        /// exempt, GSTR2A and GSTR2B lists. It also records suspended and amended documents, and
        /// rebuilds GSTR1Report from these lists with a final sort. B2BGSTNErrors and
        /// B2BGSTR2AInvoices are appended to, so whatever they held before the call remains.
        /// HsnDetails is read after GetExemptedInvoices and GetNILInvoices run.
        /// </summary>
        private void GetValidB2BAndB2CInvoices()
        {
            var B2BB2CVouchers = VoucherMappingList.Where(x => x.sSectionName == "B2B" || x.sSectionName == "B2C" || x.sSectionName == "EXP")
                                                   .Select(x => x.iVoucherType)
                                                   .ToList();

            // Captured before the filter below removes suspended lines, so they can still feed
            // SuspendedDocs and AmendedAndDiffMonth.
            var _SuspendedDocs = this.B2BB2CEXPInvoiceList.Where(x => x.SuspendedDoc == 1).ToList();
            // Amended documents from a different month, kept aside for AmendedAndDiffMonth further
            // down.
            var AmmentedDiffMonth = B2BB2CEXPInvoiceList.Where(x => x.AmendedDoc == 1 && x.AmendedDocDiffMonth == 1).ToList();

            // From here on, every list is built from lines with SuspendedDoc equal to 0 only.
            this.B2BB2CEXPInvoiceList = this.B2BB2CEXPInvoiceList.Where(x => x.SuspendedDoc == 0).ToList();

            SuspendedDocs = _SuspendedDocs.
                Select(x => new DataStructs.VoucherDocs()
                {
                    VoucherType = x.VType,
                    VoucherNo = x.InvNo,
                    NatureofDocument = x.NatureofDocument,
                    NumericPrefix = x.NumericPrefix,
                    iStatus = 0,
                    AmendedDoc = x.AmendedDoc,
                    SuspendedDoc = 1
                }).ToList();

            // One product row per invoice line, with no de-duplication, so a product sold on
            // several lines appears several times.
            UnRegisteredProduct = B2BB2CEXPInvoiceList
                .Select(x => new ValidateProduct()
                {
                    Name = x.Product,
                    HSN = x.HSN,
                    Units = x.Units,
                    FUnits = x.FUnits,
                    ProductCode = x.ProductCode,
                    ProdCategory = x.ProdCategory,
                    IsServc =  x.ProdType
                })
                .ToList();

            // Collapses lines to one row per invoice number, voucher type, place of supply and
            // charge amounts. The value is the sum of each line's InvValue plus Cess, with
            // round-off, other charges and discount added once per group. For example, lines of
            // 1000 + 10 cess and 500 + 0, with round-off 0.5, other charges 20 and discount -5,
            // give 1525.5. Lines of one invoice with different places of supply form separate
            // rows, and each row adds the charges.
            B2CInvoices = B2BB2CEXPInvoiceList
                                              .GroupBy(y => new { y.InvNo, y.VType, y.iPlaceofSupply,
                                                                  y.RoundOff, y.OtherCharges, y.Discount
                                              })
                                              .Select(y => new B2BB2CEXPInvoices()
                                              {
                                                  InvNo = y.Key.InvNo,
                                                  VType = y.Key.VType,
                                                  iPlaceofSupply = y.Key.iPlaceofSupply,
                                                  TypeofTaxpayers = y.First().TypeofTaxpayers,
                                                  GSTIN = y.First().GSTIN,
                                                  B2CL = y.First().B2CL,
                                                  ProdCategory = y.First().ProdCategory,
                                                  iAccountType = y.First().iAccountType,
                                                  ExportType = y.First().ExportType,
                                                  InvValue = y.Sum(z => z.InvValue + z.Cess) + Convert.ToDouble(y.Key.RoundOff) + Convert.ToDouble(y.Key.OtherCharges) + Convert.ToDouble(y.Key.Discount)
                                              })
                                              .ToList();

            // Sets BusinessType, the B2CL/B2CS split and ValidGSTIN by taxpayer type. For types 13
            // and 10, a present GSTIN marks the row invalid (0). For types 8, 14 and the B2B
            // fallback, a missing GSTIN marks it invalid. Reverse-charge rows of types 13, 10, 8
            // and 14 also get ValidProduct 0.
            B2CInvoices.ForEach(x =>
            {
                if (x.TypeofTaxpayers == 13 || x.TypeofTaxpayers == 10)
                {
                    if (x.TypeofTaxpayers == 13)
                    {
                        x.BusinessType = "B2C";
                        if (x.B2CL == true)
                            x.BLSBusinessType = "B2CL";
                        else
                            x.BLSBusinessType = "B2CS";
                    }
                    else if (x.TypeofTaxpayers == 10)
                    {
                        x.BusinessType = "EXP";
                    }

                    if (!string.IsNullOrEmpty(x.GSTIN))
                        x.ValidGSTIN = 0;
                    else
                        x.ValidGSTIN = 1;

                    if (x.ProdCategory == "Reverse Charge")
                        x.ValidProduct = 0;
                }
                else if ((x.TypeofTaxpayers == 8 || x.TypeofTaxpayers == 14))
                {
                    if (string.IsNullOrEmpty(x.GSTIN))
                        x.ValidGSTIN = 0;
                    else
                        x.ValidGSTIN = 1;

                    if (x.ProdCategory == "Reverse Charge")
                        x.ValidProduct = 0;
                }
                else if (x.VType == 3333 && (x.iAccountType == 8 || x.iAccountType == 37 || x.iAccountType == 1 || x.iAccountType == 2))
                {
                    x.BusinessType = "B2C";
                    if (x.B2CL == true)
                        x.BLSBusinessType = "B2CL";
                    else
                        x.BLSBusinessType = "B2CS";

                    if (!string.IsNullOrEmpty(x.GSTIN))
                        x.ValidGSTIN = 0;
                    else
                        x.ValidGSTIN = 1;

                    x.TypeofTaxpayers = 13;
                }
                else
                {
                    x.BusinessType = "B2B";

                    if (string.IsNullOrEmpty(x.GSTIN))
                        x.ValidGSTIN = 0;
                    else
                        x.ValidGSTIN = 1;
                }
            });

            // Includes rows classed B2B here, plus any row whose ExportType is "B2B", whatever its
            // taxpayer type.
            B2BB2CGSTR1Invoices = B2CInvoices.Where(x => x.BusinessType == "B2B" || x.ExportType == "B2B")
                                             .ToList();

            B2CGSTR1Invoices = B2CInvoices.Where(x => x.BusinessType == "B2C")
                                          .ToList();

            // Large B2C needs the B2CL flag and a value strictly above 250000. A flagged invoice
            // of exactly 250000 is left out.
            B2CLInvoices = B2CGSTR1Invoices.Where(x => x.B2CL == true 
                                       && x.InvValue > 250000)
                                       .ToList();

            // Repeats the same value filter on a list already filtered by it, so both lists hold
            // the same rows.
            B2CLInvoicesGSTR2A = B2CLInvoices.Where(x => x.InvValue > 250000)
                                       .ToList();

            // Draws from all grouped rows, not only the B2C ones, so B2B-classed rows with B2CL
            // false and a value of 250000 or less also land here.
            B2CSInvoices = B2CInvoices.Where(x => x.B2CL == false 
                                     && x.InvValue <= 250000).ToList();

            // Groups every remaining line, not only export ones, by invoice, voucher type and
            // charges. The value uses the same formula as the B2C grouping.
            EXPInvoices = B2BB2CEXPInvoiceList
                                              .GroupBy(y => new { y.InvNo, y.VType, y.RoundOff, y.OtherCharges, y.Discount})
                                              .Select(y => new B2BB2CEXPInvoices()
                                              {
                                                  InvNo = y.Key.InvNo,
                                                  VType = y.Key.VType,
                                                  InvValue = y.Sum(z => z.InvValue + z.Cess) + Convert.ToDouble(y.Key.RoundOff) + Convert.ToDouble(y.Key.OtherCharges) + Convert.ToDouble(y.Key.Discount)
                                              })
                                              .ToList();

            EXPInvoicesGSTR2A = EXPInvoices.ToList();

            // One row per distinct combination of invoice and header fields, including Rate,
            // InvValue and ProdCategory. So an invoice with two tax rates yields two rows, each
            // with its own taxable and tax sums. ValidGSTIN and B2CL are copied from the group's
            // first raw line, not from the classified rows above.
            DocumentIssued = (from x in B2BB2CEXPInvoiceList
                              group x by new { x.InvNo, x.VType, x.VName, x.InvDate, x.Rate, x.CustomerVendor, x.GSTIN, x.PlaceofSupply, x.BusinessType, x.ExportType, x.ReverseCharge, x.Document, x.InvValue, x.EcomTIN, x.RoundOff, x.OtherCharges, x.Discount, x.ProdCategory } into y

                              select new B2BB2CEXPInvoices()
                              {
                                  VType = y.Key.VType,
                                  VName = y.Key.VName,
                                  InvNo = y.Key.InvNo,
                                  InvDate = y.Key.InvDate,
                                  Rate = Convert.ToDouble(y.Key.Rate),
                                  GSTIN = y.Key.GSTIN,
                                  CustomerVendor = y.Key.CustomerVendor,
                                  InvValue = y.Key.InvValue,
                                  RoundOff = y.Key.RoundOff,
                                  OtherCharges = y.Key.OtherCharges,
                                  Discount = y.Key.Discount,
                                  TaxableValue = y.Sum(z => z.TaxableValue),
                                  CGSTAmount = y.Sum(z => z.CGSTAmount),
                                  SGSTAmount = y.Sum(z => z.SGSTAmount),
                                  IGSTAmount = y.Sum(z => z.IGSTAmount),
                                  Cess = y.Sum(z => z.Cess),
                                  PlaceofSupply = y.Key.PlaceofSupply,
                                  BusinessType = y.Key.BusinessType,
                                  ReverseCharge = y.Key.ReverseCharge,
                                  Document = y.Key.Document,
                                  EcomTIN = y.Key.EcomTIN,
                                  ProdCategory = y.Key.ProdCategory,
                                  ExportType = y.Key.ExportType,
                                  ValidGSTIN = y.First().ValidGSTIN,
                                  B2CL = y.First().B2CL
                              }).ToList();

            // Reverse-charge B2B documents, sorted by the parsed invoice date, then voucher type,
            // then padded invoice number. DateTime.Parse uses the current culture and throws on
            // text it cannot read.
            B2BGSTR1Invoices = DocumentIssued.Where(x => x.BusinessType == "B2B"
                                    && x.ExportType == "B2B" && x.ProdCategory == "Reverse Charge"
                                   )
                                            .OrderBy(x => DateTime.Parse(x.InvDate))
                                            .ThenBy(x => x.VType)
                                            .ThenBy(y => PadNumbers(y.InvNo))
                                            .ToList();

            // Non-reverse-charge B2B documents in the same order. Unlike the reverse-charge list,
            // this one is not filtered on ValidGSTIN afterwards.
            B2BGSTNInvoices = DocumentIssued.Where(x => x.BusinessType == "B2B"
                                     && x.ExportType == "B2B" && x.ProdCategory != "Reverse Charge"
                                    )
                                     .OrderBy(x => DateTime.Parse(x.InvDate))
                                            .ThenBy(x => x.VType)
                                            .ThenBy(y => PadNumbers(y.InvNo))
                                     .ToList();

            // B2B documents whose first line carries ValidGSTIN 0 are added to the existing error
            // list.
            B2BGSTNErrors.AddRange(
                DocumentIssued.Where(x => x.BusinessType == "B2B" && x.ValidGSTIN == 0)
                .OrderBy(x => DateTime.Parse(x.InvDate))
                .ThenBy(x => x.VType)
                .ThenBy(y => PadNumbers(y.InvNo))
                .ToList()
                );

            // Applied after the error list is built, so a document with ValidGSTIN 0 goes to the
            // errors and leaves this list.
            B2BGSTR1Invoices = B2BGSTR1Invoices
                .Where(x => x.ValidGSTIN == 1
                )
                .ToList();

            // Starts GSTR1Report afresh, so any earlier contents are replaced before the other
            // sections are appended.
            GSTR1Report = B2BGSTR1Invoices.Select(x => new GSTR1Report()
            {
                VType = x.VType,
                VName = x.VName,
                InvNo = x.InvNo,
                InvDate = x.InvDate,
                GSTIN = x.GSTIN,
                CustomerVendor = x.CustomerVendor,
                SalesPurAccount = x.SalesPurAccount,
                InvValue = x.InvValue,
                RoundOff = x.RoundOff,
                OtherCharges = x.OtherCharges,
                Discount = x.Discount,
                TaxableValue = x.TaxableValue,
                CGST = x.CGSTAmount,
                SGST = x.SGSTAmount,
                IGST = x.IGSTAmount,
                Cess = x.Cess,
                PlaceofSupply = x.PlaceofSupply,
                BusinessType = x.BusinessType,
                ReverseCharge = x.ReverseCharge,
                Document = x.Document,
            })
            .ToList();

            GSTR1Report.AddRange(
                    B2BGSTNInvoices.Select(x => new GSTR1Report()
            {
                VType = x.VType,
                VName = x.VName,
                InvNo = x.InvNo,
                InvDate = x.InvDate,
                GSTIN = x.GSTIN,
                CustomerVendor = x.CustomerVendor,
                SalesPurAccount = x.SalesPurAccount,
                InvValue = x.InvValue,
                RoundOff = x.RoundOff,
                OtherCharges = x.OtherCharges,
                Discount = x.Discount,
                TaxableValue = x.TaxableValue,
                CGST = x.CGSTAmount,
                SGST = x.SGSTAmount,
                IGST = x.IGSTAmount,
                Cess = x.Cess,
                PlaceofSupply = x.PlaceofSupply,
                BusinessType = x.BusinessType,
                ReverseCharge = x.ReverseCharge,
                Document = x.Document
            }));

            // Line-level B2B rows with deemed exports excluded, kept ungrouped for GSTR2B.
            this.B2BGSTR2BInvoices = B2BB2CEXPInvoiceList.Where(x => x.BusinessType == "B2B" && x.InvType != "Deemed Exp")
                                                 .ToList();

            //To Utilize Partial GSTR1 Support GSTR2A
            var GSTR2AGSTR1Invoices = B2BB2CEXPInvoiceList.Where(x => x.ExportType == "B2B" || (x.BusinessType == "B2B" && x.InvType == "Deemed Exp"))
                                                 .ToList();

            GSTR2AGSTR1Invoices = GSTR2AGSTR1Invoices.Where(x => x.ProdCategory != "Reverse Charge").ToList();

            // Added after the current contents of B2BGSTR2AInvoices, which are kept. The
            // ValidGSTIN filter then applies to old and new rows alike.
            this.B2BGSTR2AInvoices = this.B2BGSTR2AInvoices.Concat(GSTR2AGSTR1Invoices).ToList();
            this.B2BGSTR2AInvoices = this.B2BGSTR2AInvoices.Where(x => x.ValidGSTIN == 1).ToList();

            // Rebuilds SuspendedDocs from the suspended lines captured earlier, keeping only
            // filing status 1, 2 or 3. Status and amendment flags are copied from the line.
            SuspendedDocs = _SuspendedDocs.Where(x => x.iFilingStatus == 1 || x.iFilingStatus == 2 || x.iFilingStatus == 3)
                .Select(x => new DataStructs.VoucherDocs()
                {
                    VoucherType = x.VType,
                    VoucherNo = x.InvNo,
                    NatureofDocument = x.NatureofDocument,
                    NumericPrefix = x.NumericPrefix,
                    iStatus = x.iStatus,
                    AmendedDoc = x.AmendedDoc,
                    AmendedDocDiffMonth = x.AmendedDocDiffMonth
                }).ToList();

            // Different-month amendments not yet filed (status 0), identified only by voucher type
            // and number.
            AmendedAndDiffMonth = AmmentedDiffMonth.Where(x => x.iFilingStatus == 0).Select(x => new DataStructs.VoucherDocs()
            {
                VoucherType = x.VType,
                VoucherNo = x.InvNo
            }).ToList();

            // Suspended lines with filing status 0 or 1 are added to the same list.
            AmendedAndDiffMonth.AddRange(
                _SuspendedDocs.Where(x => (x.iFilingStatus == 1 || x.iFilingStatus == 0)).Select(x => new DataStructs.VoucherDocs()
                {
                    VoucherType = x.VType,
                    VoucherNo = x.InvNo
                })
                );

            // Both calls run before HsnDetails is read below.
            this.GetExemptedInvoices();

            this.GetNILInvoices();

            // Every document row except voucher type 5633 and the Exempted, Non-GST and Nil
            // categories. B2B rows are kept too.
            B2CGSTR2AInvoices = DocumentIssued.Where(x => x.VType != 5633
                && x.ProdCategory != "Exempted"
                && x.ProdCategory != "Non-GST"
                && x.ProdCategory != "Nil"
                )
                                              .OrderBy(x => DateTime.Parse(x.InvDate))
                                              .ThenBy(x => x.VType)
                                              .ThenBy(y => PadNumbers(y.InvNo))
                                      .ToList();

            // Same grouping keys as DocumentIssued, built again from the raw lines. Rate is a
            // grouping key but is not copied into the result.
            B2CInvoicesGSTR2A = B2BB2CEXPInvoiceList
                .GroupBy(y => new { y.InvNo, y.VType, y.VName, y.InvDate, y.Rate, y.CustomerVendor, y.GSTIN, y.PlaceofSupply, y.BusinessType, y.ExportType, y.ReverseCharge, y.Document, y.InvValue, y.EcomTIN, y.RoundOff, y.OtherCharges, y.Discount, y.ProdCategory })
                .Select(y => new B2BB2CEXPInvoices()
                {
                    VType = y.Key.VType,
                    VName = y.Key.VName,
                    InvNo = y.Key.InvNo,
                    InvDate = y.Key.InvDate,
                    GSTIN = y.Key.GSTIN,
                    CustomerVendor = y.Key.CustomerVendor,
                    InvValue = y.Key.InvValue,
                    RoundOff = y.Key.RoundOff,
                    OtherCharges = y.Key.OtherCharges,
                    Discount = y.Key.Discount,
                    TaxableValue = y.Sum(z => z.TaxableValue),
                    CGSTAmount = y.Sum(z => z.CGSTAmount),
                    SGSTAmount = y.Sum(z => z.SGSTAmount),
                    IGSTAmount = y.Sum(z => z.IGSTAmount),
                    Cess = y.Sum(z => z.Cess),
                    PlaceofSupply = y.Key.PlaceofSupply,
                    BusinessType = y.Key.BusinessType,
                    ExportType = y.Key.ExportType,
                    ReverseCharge = y.Key.ReverseCharge,
                    Document = y.Key.Document,
                    EcomTIN = y.Key.EcomTIN,
                    ProdCategory = y.Key.ProdCategory
                }).Where(x => x.ProdCategory != "Exempted" && x.ProdCategory != "Non-GST" && x.ProdCategory != "Nil")
                  .OrderBy(x => DateTime.Parse(x.InvDate))
                  .ThenBy(x => x.VType)
                  .ThenBy(y => PadNumbers(y.InvNo))
                .ToList();

            // When the reverse-charge feature is on and the filing period is applicable, the
            // report takes the DocumentIssued-based list, which leaves out voucher type 5633.
            // Otherwise it takes the raw-line list, which keeps that type.
            if (objBaseLayer.UseGSTR1RevChrgFeature(FilingPeriod) && objBaseLayer.IsGSTR1RevChrgApplicablePeriod(FilingPeriod, UserData))
            {
                GSTR1Report.AddRange(
                        B2CGSTR2AInvoices.Select(x => new GSTR1Report()
                        {
                            VType = x.VType,
                            VName = x.VName,
                            InvNo = x.InvNo,
                            InvDate = x.InvDate,
                            GSTIN = x.GSTIN,
                            CustomerVendor = x.CustomerVendor,
                            SalesPurAccount = x.SalesPurAccount,
                            InvValue = x.InvValue,
                            RoundOff = x.RoundOff,
                            OtherCharges = x.OtherCharges,
                            Discount = x.Discount,
                            TaxableValue = x.TaxableValue,
                            CGST = x.CGSTAmount,
                            SGST = x.SGSTAmount,
                            IGST = x.IGSTAmount,
                            Cess = x.Cess,
                            PlaceofSupply = x.PlaceofSupply,
                            BusinessType = x.BusinessType,
                            ReverseCharge = x.ReverseCharge,
                            Document = x.Document
                        }));
            }
            else
            {
                // The category filter repeats the one already applied when B2CInvoicesGSTR2A was
                // built.
                GSTR1Report.AddRange(
                        B2CInvoicesGSTR2A.Where(x => x.ProdCategory != "Exempted"
                                    && x.ProdCategory != "Non-GST"
                                    && x.ProdCategory != "Nil")
                                    .Select(x => new GSTR1Report()
                                    {
                                        VType = x.VType,
                                        VName = x.VName,
                                        InvNo = x.InvNo,
                                        InvDate = x.InvDate,
                                        GSTIN = x.GSTIN,
                                        CustomerVendor = x.CustomerVendor,
                                        SalesPurAccount = x.SalesPurAccount,
                                        InvValue = x.InvValue,
                                        RoundOff = x.RoundOff,
                                        OtherCharges = x.OtherCharges,
                                        Discount = x.Discount,
                                        TaxableValue = x.TaxableValue,
                                        CGST = x.CGSTAmount,
                                        SGST = x.SGSTAmount,
                                        IGST = x.IGSTAmount,
                                        Cess = x.Cess,
                                        PlaceofSupply = x.PlaceofSupply,
                                        BusinessType = x.BusinessType,
                                        ReverseCharge = x.ReverseCharge,
                                        Document = x.Document
                                    })
                                );
            }

                // Exempted, Non-GST and Nil rows come from HsnDetails and are all labelled
                // "EXEMPT" in the report, whatever their own BusinessType.
                GSTR1Report.AddRange(
                        HsnDetails.Where(x => x.ProdCategory == "Exempted" || x.ProdCategory == "Non-GST" || x.ProdCategory == "Nil")
                        .Select(x => new GSTR1Report()
                        {
                            VType = x.VType,
                            VName = x.VName,
                            InvNo = x.InvNo,
                            InvDate = x.InvDate,
                            GSTIN = x.GSTIN,
                            CustomerVendor = x.CustomerVendor,
                            SalesPurAccount = x.SalesPurAccount,
                            InvValue = x.InvValue,
                            RoundOff = x.RoundOff,
                            OtherCharges = x.OtherCharges,
                            Discount = x.Discount,
                            TaxableValue = x.TaxableValue,
                            CGST = x.CGSTAmount,
                            SGST = x.SGSTAmount,
                            IGST = x.IGSTAmount,
                            Cess = x.Cess,
                            PlaceofSupply = x.PlaceofSupply,
                            BusinessType = "EXEMPT",
                            ReverseCharge = x.ReverseCharge,
                            Document = x.Document
                        })
                                );

            // Documents of voucher type 5633 are handled here as exports.
            EXPGSTR2AInvoices = DocumentIssued.Where(x => x.VType == 5633)
                                              .OrderBy(x => DateTime.Parse(x.InvDate))
                                              .ThenBy(x => x.VType)
                                              .ThenBy(y => PadNumbers(y.InvNo))
                                      .ToList();

            // Replaces the copy of EXPInvoices assigned earlier with a detailed grouping of all
            // lines. There is no voucher-type or export filter.
            EXPInvoicesGSTR2A = B2BB2CEXPInvoiceList
                .GroupBy(y => new { y.InvNo, y.VType, y.VName, y.InvDate, y.Rate, y.CustomerVendor, y.GSTIN, y.PlaceofSupply, y.BusinessType, y.ReverseCharge, y.Document, y.InvValue, y.EcomTIN, y.RoundOff, y.OtherCharges, y.Discount, y.ProdCategory })
                .Select(y => new B2BB2CEXPInvoices()
                {
                    VType = y.Key.VType,
                    VName = y.Key.VName,
                    InvNo = y.Key.InvNo,
                    InvDate = y.Key.InvDate,
                    Rate = Convert.ToDouble(y.Key.Rate),
                    GSTIN = y.Key.GSTIN,
                    CustomerVendor = y.Key.CustomerVendor,
                    InvValue = y.Key.InvValue,
                    RoundOff = y.Key.RoundOff,
                    OtherCharges = y.Key.OtherCharges,
                    Discount = y.Key.Discount,
                    TaxableValue = y.Sum(z => z.TaxableValue),
                    CGSTAmount = y.Sum(z => z.CGSTAmount),
                    SGSTAmount = y.Sum(z => z.SGSTAmount),
                    IGSTAmount = y.Sum(z => z.IGSTAmount),
                    Cess = y.Sum(z => z.Cess),
                    PlaceofSupply = y.Key.PlaceofSupply,
                    BusinessType = y.Key.BusinessType,
                    ReverseCharge = y.Key.ReverseCharge,
                    Document = y.Key.Document,
                    EcomTIN = y.Key.EcomTIN,
                    ProdCategory = y.Key.ProdCategory
                })
                .ToList();

            // The export value is recomputed from its parts instead of taken from the key. For
            // example, taxable 10000, IGST 1800, other taxes and cess 0, round-off 0.4, other
            // charges and discount 0 give 11800.4.
            GSTR1Report.AddRange(EXPGSTR2AInvoices
                .Select(x => new GSTR1Report()
                {
                    VType = x.VType,
                    VName = x.VName,
                    InvNo = x.InvNo,
                    InvDate = x.InvDate,
                    Rate = x.Rate,
                    GSTIN = x.GSTIN,
                    CustomerVendor = x.CustomerVendor,
                    SalesPurAccount = x.SalesPurAccount,
                    InvValue = x.TaxableValue + x.IGSTAmount + x.CGSTAmount + x.SGSTAmount + x.Cess + x.RoundOff + x.OtherCharges + x.Discount,
                    TaxableValue = x.TaxableValue,
                    CGST = x.CGSTAmount,
                    SGST = x.SGSTAmount,
                    IGST = x.IGSTAmount,
                    Cess = x.Cess,
                    PlaceofSupply = x.PlaceofSupply,
                    BusinessType = x.BusinessType,
                    ReverseCharge = x.ReverseCharge,
                    Document = x.Document,
                    EcomTIN = x.EcomTIN
                }));

            // This sort compares InvDate as text, not as a parsed date like the lists above. The
            // order therefore depends on how the date string is written.
            GSTR1Report = GSTR1Report.OrderBy(x => x.InvDate)
                                     .ThenBy(x => x.VType)
                                     .ThenBy(x => PadNumbers(x.InvNo))
                                     .ToList();

            // Collapses B2BGSTR2AInvoices to one row per invoice and header fields, summing the
            // taxes. This happens before GetGSTR2AInvoices runs.
            B2BGSTR2AInvoices = (from x in B2BGSTR2AInvoices
                                 group x by new { x.InvNo, x.VType, x.VName, x.InvDate, x.Rate, x.CustomerVendor, x.GSTIN, x.PlaceofSupply, x.BusinessType, x.ReverseCharge, x.Document, x.InvValue, x.EcomTIN, x.RoundOff, x.OtherCharges, x.Discount } into y

                                 select new B2BB2CEXPInvoices()
                                 {
                                     VType = y.Key.VType,
                                     VName = y.Key.VName,
                                     InvNo = y.Key.InvNo,
                                     InvDate = y.Key.InvDate,
                                     Rate = Convert.ToDouble(y.Key.Rate),
                                     GSTIN = y.Key.GSTIN,
                                     CustomerVendor = y.Key.CustomerVendor,
                                     InvValue = y.Key.InvValue,
                                     RoundOff = y.Key.RoundOff,
                                     OtherCharges = y.Key.OtherCharges,
                                     Discount = y.Key.Discount,
                                     TaxableValue = y.Sum(z => z.TaxableValue),
                                     CGSTAmount = y.Sum(z => z.CGSTAmount),
                                     SGSTAmount = y.Sum(z => z.SGSTAmount),
                                     IGSTAmount = y.Sum(z => z.IGSTAmount),
                                     Cess = y.Sum(z => z.Cess),
                                     PlaceofSupply = y.Key.PlaceofSupply,
                                     BusinessType = y.Key.BusinessType,
                                     ReverseCharge = y.Key.ReverseCharge,
                                     Document = y.Key.Document,
                                     EcomTIN = y.Key.EcomTIN
                                 })
                                      .ToList();

            this.GetGSTR2AInvoices();

            // Uses 250000 or more, whereas B2CLInvoices needs more than 250000. A flagged invoice
            // of exactly 250000 is in this list only.
            B2CLGSTR2AInvoices = DocumentIssued.Where(x => x.B2CL == true
                && x.InvValue >= 250000)
                        .OrderBy(x => DateTime.Parse(x.InvDate))
                        .ThenBy(x => x.VType)
                        .ThenBy(y => PadNumbers(y.InvNo))
                        .ToList();

            // The complement of the filter above for unflagged documents: a value below 250000
            // with B2CL false.
            B2CSGSTR2AInvoices = DocumentIssued.Where(x => x.B2CL == false
                && x.InvValue < 250000)
                        .OrderBy(x => DateTime.Parse(x.InvDate))
                        .ThenBy(x => x.VType)
                        .ThenBy(y => PadNumbers(y.InvNo))
                        .ToList();

            // Groups every HsnDetails row, of any category, by document and header fields, summing
            // taxable value and taxes.
            nilSupplies = (from x in HsnDetails
                           group x by new { x.VType, x.VName, x.InvNo, x.InvDate, x.CustomerVendor, x.SalesPurAccount, x.GSTIN, x.PlaceofSupply, x.BusinessType, x.ReverseCharge, x.Document, x.InvValue, x.EcomTIN } into
                               y
                           select new B2BB2CEXPInvoices()
                           {
                               VType = y.Key.VType,
                               VName = y.Key.VName,
                               InvNo = y.Key.InvNo,
                               InvDate = y.Key.InvDate,
                               GSTIN = y.Key.GSTIN,
                               CustomerVendor = y.Key.CustomerVendor,
                               SalesPurAccount = y.Key.SalesPurAccount,
                               InvValue = y.Key.InvValue,
                               TaxableValue = y.Sum(z => z.TaxableValue),
                               CGSTAmount = y.Sum(z => z.CGSTAmount),
                               SGSTAmount = y.Sum(z => z.SGSTAmount),
                               IGSTAmount = y.Sum(z => z.IGSTAmount),
                               Cess = y.Sum(z => z.Cess),
                               PlaceofSupply = y.Key.PlaceofSupply,
                               BusinessType = y.Key.BusinessType,
                               ReverseCharge = y.Key.ReverseCharge,
                               Document = y.Key.Document,
                               EcomTIN = y.Key.EcomTIN
                           }).ToList();

            // All grouped HsnDetails rows are added with their own BusinessType.
            GSTR1Report.AddRange(nilSupplies.Select(x => new GSTR1Report()
            {
                VType = x.VType,
                VName = x.VName,
                InvNo = x.InvNo,
                InvDate = x.InvDate,
                GSTIN = x.GSTIN,
                CustomerVendor = x.CustomerVendor,
                SalesPurAccount = x.SalesPurAccount,
                InvValue = x.InvValue,
                TaxableValue = x.TaxableValue,
                CGST = x.CGSTAmount,
                SGST = x.SGSTAmount,
                IGST = x.IGSTAmount,
                Cess = x.Cess,
                PlaceofSupply = x.PlaceofSupply,
                BusinessType = x.BusinessType,
                ReverseCharge = x.ReverseCharge,
                Document = x.Document,
                EcomTIN = x.EcomTIN
            }));

            // Sorted again by date text, voucher type and padded invoice number, so the rows added
            // after the first sort fall into place.
            GSTR1Report = GSTR1Report.OrderBy(x => x.InvDate)
                                     .ThenBy(x => x.VType)
                                     .ThenBy(x => PadNumbers(x.InvNo))
                                     .ToList();
        }

        /// <summary>
        /// Timer handler. It reads ErrorLogPath from the ini file beside the frmGstr assembly and
        /// passes it to DeleteFiles only when the value is not empty.
        /// </summary>
        private void every2ndDay_Tick(object sender, System.EventArgs e)
        {
            string FullPath = Path.GetDirectoryName(Assembly.GetAssembly(typeof(frmGstr)).Location);
            string _sErrorLogFilePath = PlatformUtilities.GetIniValue("BusinessLayer", "ErrorLogPath", "", FullPath);

            if (!string.IsNullOrEmpty(_sErrorLogFilePath))
            {
                DeleteFiles(_sErrorLogFilePath);
            }
        }

        public void DeleteFiles(String DirectoryPath)
        {
        }

        /// <summary>
        /// Appends one entry to a fixed-name text file in the ErrorLogPath folder. Each entry is
        /// the message, an arrow and CurrentTimeStamp. IO errors are not caught, so they reach the
        /// caller.
        /// </summary>
        private void CreateAndWriteLog(string _sError)
        {
            string FullPath = Path.GetDirectoryName(Assembly.GetAssembly(typeof(frmGstr)).Location);
            string _sErrorLogFilePath = PlatformUtilities.GetIniValue("BusinessLayer", "ErrorLogPath", "", FullPath);
            // Plain concatenation with a backslash. An empty ErrorLogPath yields a path at the
            // root of the current drive.
            string _sErrorLogFilePathNew = _sErrorLogFilePath + @"\TallyGlobalErrors.txt";

            if (!File.Exists(_sErrorLogFilePathNew))
            {
                // FileMode.Append creates the file when it is missing. The stream is closed at
                // once, leaving an empty file.
                FileStream objFilestream = new FileStream(_sErrorLogFilePathNew, FileMode.Append);
                objFilestream.Close();
                objFilestream.Dispose();
            }

            StreamWriter objstreamwriter = new StreamWriter(_sErrorLogFilePathNew, true);
            // WriteLine plus Environment.NewLine ends each entry with a blank line, which
            // separates entries in the file.
            objstreamwriter.WriteLine(_sError + "   --> " + CurrentTimeStamp + Environment.NewLine);
            objstreamwriter.Close();
            objstreamwriter.Dispose();
        }
    }
}
