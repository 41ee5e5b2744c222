/*
 * Builds GSTR1 return data from vouchers fetched through ObjBA. It picks voucher types from
 * section mappings, fetches vouchers and their GST rows, sorts the rows into B2B, B2C and EXP
 * groups, and shapes them into grouped, sorted JSON objects. Three lookups (voucher mappings, GST
 * field mappings and aggregate-turnover setup) go through ObjBA caches, which are read and filled
 * only when ObjBA.IsCacheEnabled is 1. The advance methods load the turnover setup into the
 * instance field ListAggregateTurnover and return an empty list unless a setup row has condition
 * flag 2 or 3. Callers fetch a voucher array first and then pass it to the detail methods.
 */
using DradeVel.BL;
using DradeVel.DataStructs;
using TelsaRix.Schema.Models.GSTR1;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DradeVel.IXVEBEX
{
    public partial class GSTR1OfflineW
    {
        /// <summary>
        /// Returns the voucher-type-to-section mappings for a return type, from the cache when it
        /// can. The key is built from sType and psCountryCode only. Callers that differ only in
        /// iGroupId therefore share one cached array once it has been stored.
        /// </summary>
        public VoucherMapping[] GetDisctinctVouchersHeadersGSTR(int iGroupId, string psCountryCode, string sType)
        {
            // For sType "R1" and country code "AB" the key is "GSTR1_Vouchers_R1AB".
            string CacheKeyName = "GSTR1_Vouchers_" + sType + psCountryCode;
            // A cache hit needs both the flag set to 1 and a non-null entry. With caching off,
            // every call goes to ObjBA.
            if (ObjBA.IsCacheEnabled == 1 && ObjBA.VoucherMappingGSTR1DataCache[CacheKeyName] != null)
            {
                return (VoucherMapping[])ObjBA.VoucherMappingGSTR1DataCache[CacheKeyName];
            }
            // A null result is returned as is and never cached, so the next call asks ObjBA again.
            VoucherMapping[] voucherMapping = ObjBA.GetDistinctVouchersHeadersGSTR(iGroupId, psCountryCode, sType);
            if (voucherMapping != null && ObjBA.IsCacheEnabled == 1)
            {
                ObjBA.VoucherMappingGSTR1DataCache.Upsert(CacheKeyName, voucherMapping);
            }

            return voucherMapping;
        }

        /// <summary>
        /// Counts vouchers whose types are both in the caller's vchSequence and in the Reverse
        /// Charge (UR Dealer) mapping. The mapping is always fetched with type "R1", whatever the
        /// caller's section.
        /// </summary>
        public int GetB2BVouchersCount(long pnCompanyNo, string fromdt, string todt, int iGroupId, string[] vchSequence, string psSectionName, int iOptions, DateTime pConversionEndDate, string psCountryCode, string psVSeqMonth)
        {
            VoucherMapping[] voucherMapping = GetDisctinctVouchersHeadersGSTR(iGroupId, psCountryCode, "R1");
            // Narrows the mappings to the Reverse Charge (UR Dealer) section before the type test
            // below.
            var reverseChargeornot = voucherMapping.Where(y => y.sSectionName == "Reverse Charge (UR Dealer)");
            // Keeps types 768, 2304 and 2560 and turns them into strings, so they can be compared
            // with the string entries of vchSequence.
            var urvchSequence = reverseChargeornot.Where(x => (x.iVoucherType == 768 || x.iVoucherType == 2304 || x.iVoucherType == 2560) && x.sSectionName == "Reverse Charge (UR Dealer)").Select(c => c.iVoucherType.ToString());
            // Intersect keeps the order of vchSequence and drops duplicates. For example,
            // {"768","100","768"} against {"768","2560"} gives {"768"}. If nothing matches, an
            // empty array is passed to the count.
            int count = ObjBA.GetCountOfVouchers(pnCompanyNo, fromdt, todt, vchSequence.Intersect(urvchSequence).ToArray(), psSectionName, iOptions, pConversionEndDate);
            return count;
        }

        /// <summary>
        /// Fetches the voucher headers that later feed GetB2BGstDetails, GetB2CGstDetails or
        /// GetEXPGstDetails as voucherDetails. The types used are the caller's vchSequence, cut
        /// down by the "R1" mapping.
        /// </summary>
        public VoucherDocs[] GetB2BVouchers(long pnCompanyNo, string fromdt, string todt, int iGroupId, string psCountryCode, string psVSeqMonth, string[] vchSequence, string psSectionName, int iOptions, DateTime pConversionEndDate, string psStateName)
        {
            VoucherMapping[] voucherMapping = GetDisctinctVouchersHeadersGSTR(iGroupId, psCountryCode, "R1");
            // Drops every mapping in the Refund Voucher section before the type test.
            var refundornot = voucherMapping.Where(y => y.sSectionName != "Refund Voucher");
            // As written, this selects types 768 and 2304 from any remaining section, and 2560
            // only when its section is Reverse Charge (UR Dealer). The result is a string
            // sequence, so it can be intersected with vchSequence.
            var urvchSequence = refundornot.Where(x => x.iVoucherType == 768 || x.iVoucherType == 2304 || x.iVoucherType == 2560 && x.sSectionName == "Reverse Charge (UR Dealer)").Select(c => c.iVoucherType.ToString());
            VoucherDocs[] voucherDetails = ObjBA.GetVouchers(pnCompanyNo, fromdt, todt, vchSequence.Intersect(urvchSequence).ToArray(), psSectionName, iOptions, pConversionEndDate, psStateName);
            return voucherDetails;
        }

        /// <summary>
        /// Loads the group's GST field mapping and lets ObjBA build one row per voucher detail. The
        /// rows are returned without the B2C classification that GetB2CGstDetails adds.
        /// </summary>
        public List<B2BB2CEXPInvoices> GetB2BGstDetails(long pnCompanyNo, string fromdt, string todt, int iGroupId, string[] vchSequence, string sSectionName, int iOptions, VoucherDocs[] voucherDetails)
        {
            string[] ColumnsArr = { "PlaceofSupply" };
            GSTFieldsMapping[] gstFieldsMapping = GetGstFieldsMapping(iGroupId, ColumnsArr);
            List<B2BB2CEXPInvoices> b2BGstDetails = ObjBA.GetB2BGstDetails(pnCompanyNo, fromdt, todt, vchSequence, sSectionName, iOptions, voucherDetails, gstFieldsMapping);
            return b2BGstDetails;
        }

        /// <summary>
        /// Returns the GST field mapping for a group, cached under a key made from "R1" and the
        /// group id. For group 7 the key is "GSTR1GSTFields_R17". The key does not include
        /// columnsArrs, so every column list for the same group gets the same cached array.
        /// </summary>
        public GSTFieldsMapping[] GetGstFieldsMapping(int iGroupId, string[] columnsArrs)
        {
            string cacheKeyName = "GSTR1GSTFields_" + "R1" + iGroupId;
            GSTFieldsMapping[] gstFieldsMapping;
            if (ObjBA.IsCacheEnabled == 1 && ObjBA.GSTFieldsMappingDataCache[cacheKeyName] != null)
            {
                gstFieldsMapping = (GSTFieldsMapping[])ObjBA.GSTFieldsMappingDataCache[cacheKeyName];
            }
            else
            {
                // When caching is off or there is no entry, this is fetched again. It is stored
                // only if it is not null, so a null mapping is fetched again on every call.
                gstFieldsMapping = ObjBA.GetGSTFieldsMapping(iGroupId);
                if (gstFieldsMapping != null && ObjBA.IsCacheEnabled == 1)
                    ObjBA.GSTFieldsMappingDataCache.Upsert(cacheKeyName, gstFieldsMapping);
            }
            return gstFieldsMapping;
        }

        /// <summary>
        /// Same data-layer call as GetB2BGstDetails. The rows then go through FillB2CData, which
        /// sets BusinessType. GetB2BB2CReport splits rows into its B2B and EXP lists by that field.
        /// </summary>
        public List<B2BB2CEXPInvoices> GetB2CGstDetails(long pnCompanyNo, string fromdt, string todt, int iGroupId, string[] vchSequence, string sSectionName, int iOptions, VoucherDocs[] voucherDetails)
        {
            string[] ColumnsArr = { "PlaceofSupply", "EOpCode", "EcomTIN", "RateAndAmount", "ReturnPeriodRatesTable", "HSN", "NilExempted", "SalesTypeDetails", "IndtaGross" };
            GSTFieldsMapping[] gstFieldsMapping = GetGstFieldsMapping(iGroupId, ColumnsArr);
            List<B2BB2CEXPInvoices> b2CGstDetails = ObjBA.GetB2BGstDetails(pnCompanyNo, fromdt, todt, vchSequence, sSectionName, iOptions, voucherDetails, gstFieldsMapping);
            b2CGstDetails = FillB2CData(b2CGstDetails);
            return b2CGstDetails;
        }

        /// <summary>
        /// Changes each row in place and returns the same list, which the caller can use
        /// afterwards. The branch depends first on TypeofTaxpayers and then on VType and
        /// iAccountType. A null list throws when the foreach starts.
        /// </summary>
        public List<B2BB2CEXPInvoices> FillB2CData(List<B2BB2CEXPInvoices> b2CDetails)
        {
            foreach (var x in b2CDetails)
            {
                // For TypeofTaxpayers 13 and 10, ValidGSTIN is the reverse of the B2B branches: 0
                // when a GSTIN is present and 1 when it is empty.
                if (x.TypeofTaxpayers == 13 || x.TypeofTaxpayers == 10)
                {
                    if (x.TypeofTaxpayers == 13)
                    {
                        x.BusinessType = "B2C";
                        // B2CL decides the subtype. For example, a row with B2CL true gets "B2CL",
                        // and false gets "B2CS".
                        x.BLSBusinessType = x.B2CL ? "B2CL" : "B2CS";
                        
                    }
                    else if (x.TypeofTaxpayers == 10)
                    {
                        x.BusinessType = "EXP";
                    }
                    if (!string.IsNullOrEmpty(x.GSTIN))
                    {
                        x.ValidGSTIN = 0;
                    }
                    else
                    {
                        x.ValidGSTIN = 1;
                    }
                    // Sets ValidProduct to 0 for Reverse Charge products. Any other category
                    // leaves ValidProduct as the data layer set it.
                    if (x.ProdCategory == "Reverse Charge")
                    {
                        x.ValidProduct = 0;
                    }
                }
                else if (x.TypeofTaxpayers == 8 || x.TypeofTaxpayers == 14)
                {
                    if (string.IsNullOrEmpty(x.GSTIN))
                    {
                        x.ValidGSTIN = 0;
                    }
                    else
                    {
                        x.ValidGSTIN = 1;
                    }
                    if (x.ProdCategory == "Reverse Charge")
                    {
                        x.ValidProduct = 0;
                    }
                }
                else if (x.VType == 3333 && (x.iAccountType == 8 || x.iAccountType == 37 || x.iAccountType == 1 || x.iAccountType == 2))
                {
                    x.BusinessType = "B2C";
                    x.BLSBusinessType = x.B2CL ? "B2CL" : "B2CS";
                    if (!string.IsNullOrEmpty(x.GSTIN))
                    {
                        x.ValidGSTIN = 0;
                    }
                    else
                    {
                        x.ValidGSTIN = 1;
                    }
                    x.TypeofTaxpayers = 13;
                }
                else
                {
                    // Every other row is B2B. ValidGSTIN is 1 only when a GSTIN is present.
                    x.BusinessType = "B2B";
                    if (string.IsNullOrEmpty(x.GSTIN))
                    {
                        x.ValidGSTIN = 0;
                    }
                    else
                    {
                        x.ValidGSTIN = 1;
                    }
                }            
            }
            return b2CDetails;
        }

        /// <summary>
        /// Builds the B2B and EXP JSON sections of the return from one set of classified rows. Each
        /// section is grouped in two steps: first invoice totals, then one line per invoice and
        /// rate. Both are sorted by date and number, and B2B is then sorted by GSTIN.
        /// </summary>
        public B2CRounOffJs GetB2BB2CReport(long pnCompanyNo, string psFromDt, string psToDt, int iGroupId, string[] vchSequence, string sSectionName, int iOptions, VoucherDocs[] voucherDetails)
        {
            List<B2BB2CEXPInvoices> b2CGstDetails = GetB2CGstDetails(pnCompanyNo, psFromDt, psToDt, iGroupId, vchSequence, sSectionName, iOptions, voucherDetails);

            // A row goes to B2B if it was classed B2B, or if its ExportType is "B2B", even when it
            // was classed EXP.
            var b2bB2CInvoices = b2CGstDetails.Where(x => x.BusinessType == "B2B" || x.ExportType == "B2B").ToList();

            // EXP takes only EXP rows that are not marked B2B by ExportType, so no row appears in
            // both sections.
            var expInvoices = b2CGstDetails.Where(x => x.BusinessType == "EXP" && x.ExportType != "B2B").ToList();

            var b2bInvoices = b2bB2CInvoices;

            // Step one: one total per invoice. The key holds the invoice's round-off, other
            // charges and discount, so each of these is added once per group, not once per row.
            var finalB2BRegular = (from invoice in b2bInvoices.Distinct()
                                   group invoice by new
                                   {
                                       InvNo = invoice.InvNo,
                                       VType = invoice.VType,
                                       RoundOff = invoice.RoundOff,
                                       OtherCharges = invoice.OtherCharges,
                                       Discount = invoice.Discount
                                   } into g
                                   select new B2BB2CEXPInvoices()
                                   {
                                       InvNo = g.Key.InvNo,
                                       VType = g.Key.VType,
                                       InvValue = g.Sum(z => z.InvValue + z.Cess) + Convert.ToDouble(g.Key.RoundOff) + Convert.ToDouble(g.Key.OtherCharges) + Convert.ToDouble(g.Key.Discount),
                                   }).ToList();
            // Puts the invoice total back on every detail row. The join is on InvNo only, so a row
            // matches every step-one group with the same number, including groups of another
            // VType.
            var invoicesReularFinal = b2bInvoices.Join(finalB2BRegular, c => c.InvNo, i => i.InvNo, (c, i) => new B2BB2CEXPInvoices
            {
                GSTIN = c.GSTIN,
                CustomerVendor = c.CustomerVendor,
                VName = c.VName,
                InvNo = c.InvNo,
                InvDate = c.InvDate,
                InvValue = (i.InvValue),
                PlaceofSupply = c.PlaceofSupply,
                ReverseCharge = c.ReverseCharge,
                InvType = c.InvType,
                EcomTIN = c.EcomTIN,
                Rate = c.Rate,
                TaxableValue = c.TaxableValue,
                CGSTAmount = c.CGSTAmount,
                SGSTAmount = c.SGSTAmount,
                IGSTAmount = c.IGSTAmount,
                Cess = c.Cess,           
            }).ToList();

            // Step two: keeps rows with positive taxable value or IndtaGross and groups them by
            // invoice fields and rate. Taxable value and tax amounts are added per rate. For
            // example, two rows at rate 18 with taxable 100 and 200 become one line with 300.
            var invoicesFinal2 = invoicesReularFinal.Where(x => x.TaxableValue > 0 || x.IndtaGross > 0).Distinct().GroupBy(x => new 
            { 
                VName = x.VName,
                InvNo = x.InvNo,              
                Rate = x.Rate,
                GSTIN = x.GSTIN,
                CustomerVendor = x.CustomerVendor,
                InvDate = x.InvDate,
                PlaceofSupply = x.PlaceofSupply,
                ReverseCharge = x.ReverseCharge,
                InvType = x.InvType,
                EcomTIN = x.EcomTIN,
                InvValue = x.InvValue

            }).Select
                (y => new B2BB2CEXPInvoices
                {
                    GSTIN = y.Key.GSTIN,
                    CustomerVendor = y.Key.CustomerVendor,
                    VName = y.Key.VName,
                    InvNo = y.Key.InvNo,
                    InvDate = y.Key.InvDate,
                    InvValue = y.Key.InvValue,
                    PlaceofSupply = y.Key.PlaceofSupply,                   
                    ReverseCharge = y.Key.ReverseCharge,
                    InvType = y.Key.InvType,
                    EcomTIN = y.Key.EcomTIN,
                    Rate = Convert.ToDouble(y.Key.Rate),
                    TaxableValue = y.Sum(z => z.TaxableValue),
                    CGSTAmount = y.Sum(z => z.CGSTAmount),
                    SGSTAmount = y.Sum(z => z.SGSTAmount),
                    IGSTAmount = y.Sum(z => z.IGSTAmount),
                    Cess = y.Sum(z => z.Cess)
                }).ToList();

            var finalB2C = (from advance in invoicesFinal2
                            select new ExcelB2BInvoices
                            {
                                GSTIN = advance.GSTIN,
                                ReceiverName = advance.CustomerVendor,
                                InvNo = advance.InvNo,
                                InvDate = advance.InvDate,
                                InvValue = advance.InvValue,
                                PlaceofSupply = advance.PlaceofSupply,
                                ReverseCharge = advance.ReverseCharge,
                                ApplicableTaxRate = string.Empty,
                                InvType = advance.InvType,
                                EcomTIN = advance.EcomTIN,
                                Rate = advance.Rate,
                                TaxableValue = advance.TaxableValue,
                                Cess = advance.Cess
                            }).ToList();

            finalB2C = finalB2C.OrderBy(x => PadNumbers(x.InvDate)).ThenBy(x => PadNumbers(x.InvNo)).ToList();

            // Turns each invoice-rate line into the B2B JSON shape. Amounts go from double to
            // decimal here, and the lines are sorted by padded date and then padded invoice
            // number.
            var finalB2BAdv = (from finalB2card in invoicesFinal2
                               select new B2BJs
                               {
                                   ctin = finalB2card.GSTIN,
                                   inum = finalB2card.InvNo,
                                   idt = finalB2card.InvDate,
                                   val = Convert.ToDecimal(finalB2card.InvValue),
                                   pos = finalB2card.PlaceofSupply,
                                   rchrg = finalB2card.ReverseCharge,
                                   inv_typ = finalB2card.InvType,
                                   etin = finalB2card.EcomTIN,
                                   rt = Convert.ToDecimal(finalB2card.Rate),
                                   txval = Convert.ToDecimal(finalB2card.TaxableValue),
                                   camt = Convert.ToDecimal(finalB2card.CGSTAmount),
                                   samt = Convert.ToDecimal(finalB2card.SGSTAmount),
                                   iamt = Convert.ToDecimal(finalB2card.IGSTAmount),
                                   csamt = Convert.ToDecimal(finalB2card.Cess)
                               })
                               .OrderBy(x => PadNumbers(x.idt)).ThenBy(x => PadNumbers(x.inum)).ToList();

            // Re-sorts by GSTIN without regard to case. OrderBy is stable, so lines with the same
            // GSTIN keep their date and number order from above.
            var finalB2B1 = finalB2BAdv.OrderBy(x => PadNumbers(x.ctin), StringComparer.OrdinalIgnoreCase).ToList();

            finalB2B1.ForEach(invo =>
            {
                // Cuts the place of supply to its first two characters after trimming. For
                // example, " 27-ABC " becomes "27". Blank values and values of two characters or
                // fewer are left as they are.
                if (!string.IsNullOrWhiteSpace(invo.pos) && invo.pos.Trim().Length > 2)
                {
                    invo.pos = invo.pos.Trim().Remove(2);
                }
                // Turns the long invoice-type names into short codes. Any other value passes
                // through unchanged.
                if(invo.inv_typ == "Regular")
                {
                    invo.inv_typ = "R";
                }
                else if (invo.inv_typ == "SEZ supplies with payment")
                {
                    invo.inv_typ = "SEWP";
                }
                else if (invo.inv_typ == "SEZ supplies without payment")
                {
                    invo.inv_typ = "SEWOP";
                }
                else if (invo.inv_typ == "Deemed Exp")
                {
                    invo.inv_typ = "DE";
                }
            });

            B2BReturnPeriodJs finalB2B = new B2BReturnPeriodJs();
            finalB2B.b2b = finalB2B1;

            // The EXP section follows the same two steps as B2B. Invoice totals include round-off,
            // other charges and discount once per group, and the join is again on InvNo only.
            var finalEXPRegular = (from invoice in expInvoices.Distinct()
                                   group invoice by new
                                   {
                                       InvNo = invoice.InvNo,
                                       VType = invoice.VType,
                                       RoundOff = invoice.RoundOff,
                                       OtherCharges = invoice.OtherCharges,
                                       Discount = invoice.Discount
                                   } into g
                                   select new B2BB2CEXPInvoices()
                                   {
                                       InvNo = g.Key.InvNo,
                                       VType = g.Key.VType,
                                       InvValue = g.Sum(z => z.InvValue + z.Cess) + Convert.ToDouble(g.Key.RoundOff) + Convert.ToDouble(g.Key.OtherCharges) + Convert.ToDouble(g.Key.Discount),
                                   }).ToList();
            var invoicesEXPFinal = expInvoices.Join(finalEXPRegular, c => c.InvNo, i => i.InvNo, (c, i) => new B2BB2CEXPInvoices
            {
                VName = c.VName,
                InvNo = c.InvNo,
                InvDate = c.InvDate,
                InvValue = (i.InvValue),
                InvType = c.InvType,
                PortCode = c.PortCode,
                ShippingBillNo = c.ShippingBillNo,
                ShippingBillDate = c.ShippingBillDate,
                Rate = c.Rate,
                TaxableValue = c.TaxableValue,
                IGSTAmount = c.IGSTAmount,
                Cess = c.Cess,
            }).ToList();

            // Groups by invoice, rate and shipping fields, so one line is made per invoice, rate
            // and shipping bill. Only IGST and cess are added, because the EXP shape has no CGST
            // or SGST.
            var invoicesEXPFinal2 = invoicesEXPFinal.Where(x => x.TaxableValue > 0 || x.IndtaGross > 0).Distinct().GroupBy(x => new
            {
                VName = x.VName,
                InvNo = x.InvNo,
                Rate = x.Rate,
                InvDate = x.InvDate,
                InvType = x.InvType,
                PortCode = x.PortCode,
                ShippingBillNo = x.ShippingBillNo,
                ShippingBillDate = x.ShippingBillDate,
                InvValue = x.InvValue
            }).Select
                (y => new B2BB2CEXPInvoices
                {
                    VName = y.Key.VName,
                    InvNo = y.Key.InvNo,
                    InvDate = y.Key.InvDate,
                    InvValue = y.Key.InvValue,
                    InvType = y.Key.InvType,
                    PortCode = y.Key.PortCode,
                    ShippingBillNo = y.Key.ShippingBillNo,
                    ShippingBillDate = y.Key.ShippingBillDate,
                    Rate = Convert.ToDouble(y.Key.Rate),
                    TaxableValue = y.Sum(z => z.TaxableValue),
                    IGSTAmount = y.Sum(z => z.IGSTAmount),
                    Cess = y.Sum(z => z.Cess)
                }).ToList();

            List<ExcelEXPInvoices> finalExportExcel = (from invoice in invoicesEXPFinal2
                            select new ExcelEXPInvoices
                            {
                                ExportType = invoice.InvType,
                                InvNo = invoice.InvNo,
                                InvDate = invoice.InvDate,
                                InvValue = invoice.InvValue,
                                PortCode = invoice.PortCode,
                                ShippingBillNo = invoice.ShippingBillNo,
                                ShippingBillDate = invoice.ShippingBillDate,
                                Rate = invoice.Rate,
                                TaxableValue = invoice.TaxableValue,
                                Cess = invoice.Cess
                            }).ToList();

            finalExportExcel = finalExportExcel.OrderBy(x => PadNumbers(x.InvDate)).ThenBy(x => PadNumbers(x.InvNo)).ToList();

            // Maps the EXP lines to JSON. A blank or whitespace shipping bill number becomes an
            // empty string instead of staying null or blank.
            var finalEXPProcessed = (from exp in invoicesEXPFinal2
                              select new EXPJs
                              {
                                  exp_typ = exp.InvType,
                                  inum = exp.InvNo,
                                  idt = exp.InvDate,
                                  val = Convert.ToDecimal(exp.InvValue),
                                  sbpcode = exp.PortCode,
                                  sbnum = string.IsNullOrWhiteSpace(exp.ShippingBillNo) ? "" : Convert.ToString(exp.ShippingBillNo),
                                  sbdt = exp.ShippingBillDate,
                                  rt = Convert.ToDecimal(exp.Rate),
                                  txval = Convert.ToDecimal(exp.TaxableValue),
                                  iamt = Convert.ToDecimal(exp.IGSTAmount),
                                  csamt = Convert.ToDecimal(exp.Cess)
                              }).ToList();
            
            // Drops lines with no export type, then sorts by date, number and type.
            List<EXPJs> finalEXPProcessed1 = finalEXPProcessed.Where(x => !string.IsNullOrWhiteSpace(x.exp_typ)).OrderBy(x => PadNumbers(x.idt)).ThenBy(x => PadNumbers(x.inum)).ThenBy(x => PadNumbers(x.exp_typ)).ToList();
            EXPReturnPeriodJs ProcessedfinalExport = new EXPReturnPeriodJs();
            ProcessedfinalExport.exp = finalEXPProcessed1;

            // The result holds EXP wrapped in its period object and B2B as a bare list.
            B2CRounOffJs Processedlines = new B2CRounOffJs();
            Processedlines.exp = ProcessedfinalExport;
            Processedlines.b2b = finalB2B.b2b;

            return Processedlines;
        }

        /// <summary>
        /// Like GetB2BGstDetails, but rows are not classified, since FillB2CData is not called. The
        /// group's cached field mapping is used.
        /// </summary>
        public List<B2BB2CEXPInvoices> GetEXPGstDetails(long pnCompanyNo, string fromdt, string todt, int iGroupId, string[] vchSequence, string sSectionName, int iOptions, VoucherDocs[] voucherDetails)
        {
            string[] ColumnsArr = { "PlaceofSupply", "ShippingPortCode", "ShippingBillNo", "ShippingBillDate", "EOpCode", "EcomTIN", "RateAndAmount", "ReturnPeriodRatesTable", "HSN" };
            GSTFieldsMapping[] gstFieldsMapping = GetGstFieldsMapping(iGroupId, ColumnsArr);
            List<B2BB2CEXPInvoices> expGstDetails = ObjBA.GetB2BGstDetails(pnCompanyNo, fromdt, todt, vchSequence, sSectionName, iOptions, voucherDetails, gstFieldsMapping);
            return expGstDetails;
        }

        /// <summary>
        /// Passes the request straight to ObjBA. Note that type is moved to the last argument.
        /// </summary>
        public int GetSuspendedAmendedVouchersCount(long pnCompanyNo, string fromdt, string todt, string type, int iGroupId, string psVSeqMonth, string psCountryCode)
        {
            int count = ObjBA.GetSuspendedAmendedVouchersCount(pnCompanyNo, fromdt, todt, iGroupId, psVSeqMonth, psCountryCode, type);
            return count;
        }

        /// <summary>
        /// Straight pass-through to ObjBA for the AT suspended and amended voucher headers. The
        /// returned array is what GetATSuspendedAmendedDetails takes as voucherDetails.
        /// </summary>
        public VoucherDocs[] GetATSuspendedAmendedVouchers(long pnCompanyNo, string fromdt, string todt, string type, int iGroupId, string psVSeqMonth, string psCountryCode, string psStateName)
        {
            VoucherDocs[] voucherDetails = ObjBA.GetATSuspendedAmendedVouchers(pnCompanyNo, fromdt, todt, type, iGroupId, psVSeqMonth, psCountryCode, psStateName);

            return voucherDetails;
        }

        /// <summary>
        /// Pass-through for the 3BCA voucher headers. These feed GetCompositionAmendedDetails3BCA.
        /// </summary>
        public VoucherDocs[] Get3BCASuspendedAmendedVouchers(long pnCompanyNo, string fromdt, string todt, string type, int iGroupId, string psVSeqMonth, string psCountryCode, string psStateName)
        {
            VoucherDocs[] voucherDetails = ObjBA.Get3BCASuspendedAmendedVouchers(pnCompanyNo, fromdt, todt, type, iGroupId, psVSeqMonth, psCountryCode, psStateName);

            return voucherDetails;
        }

        /// <summary>
        /// Gets the group's cached field mapping and asks ObjBA for the detail rows of the given
        /// vouchers. The argument order differs from this method's own: voucherDetails comes before
        /// type.
        /// </summary>
        public List<ATInvoices> GetATSuspendedAmendedDetails(long pnCompanyNo, string sFromDt, string sToDt, int iGroupId, string psVSeqMonth, string psCountryCode, string type, VoucherDocs[] voucherDetails)
        {
            string[] ColumnsArr = { "PlaceofSupply" };
            GSTFieldsMapping[] gstFieldsMapping = GetGstFieldsMapping(iGroupId, ColumnsArr);

            List<ATInvoices> gstDetails = ObjBA.GetATSuspendedAmendedDetails(pnCompanyNo, sFromDt, sToDt, iGroupId, psVSeqMonth, psCountryCode, voucherDetails, type, gstFieldsMapping);
            return gstDetails;
        }

        /// <summary>
        /// Same pattern as GetATSuspendedAmendedDetails, calling ObjBA's 3BCA composition method
        /// instead.
        /// </summary>
        public List<ATInvoices> GetCompositionAmendedDetails3BCA(long pnCompanyNo, string sFromDt, string sToDt, int iGroupId, string psVSeqMonth, string psCountryCode, string type, VoucherDocs[] voucherDetails)
        {
            string[] ColumnsArr = { "PlaceofSupply" };
            GSTFieldsMapping[] gstFieldsMapping = GetGstFieldsMapping(iGroupId, ColumnsArr);

            List<ATInvoices> gstDetails = ObjBA.GetCompositionAmendedDetails3BCA(pnCompanyNo, sFromDt, sToDt, iGroupId, psVSeqMonth, psCountryCode, voucherDetails, type, gstFieldsMapping);
            return gstDetails;
        }

        /// <summary>
        /// Returns the aggregate-turnover setup, cached under a key that joins the prefix, company
        /// number, group and country code with no separator. For company 12, group 3 and code "AB"
        /// the key is "GSTR1AggTurnover123AB".
        /// </summary>
        public AggregateTurnover[] GetSetupDetails(long pnCompanyNo, int groupNo, string psCountryCode)
        {
            string cacheKeyName = "GSTR1AggTurnover" + pnCompanyNo + groupNo + psCountryCode;
            AggregateTurnover[] aggregateTurnover;
            if (ObjBA.IsCacheEnabled == 1 && ObjBA.AggregateTurnoverDataCache[cacheKeyName] != null)
            {
                aggregateTurnover = (AggregateTurnover[])ObjBA.AggregateTurnoverDataCache[cacheKeyName];
            }
            else
            {
                // A null setup is not cached. Both advance methods pass this result to the List
                // constructor, which throws on null.
                aggregateTurnover = ObjBA.GetAggregateTurnoverSetupdetails(pnCompanyNo, groupNo, psCountryCode);
                if (aggregateTurnover != null && ObjBA.IsCacheEnabled == 1)
                    ObjBA.AggregateTurnoverDataCache.Upsert(cacheKeyName, aggregateTurnover);
            }
            return aggregateTurnover;
        }

        /// <summary>
        /// Same pattern as GetCompositionAmendedDetails3BCA, calling ObjBA's non-3BCA composition
        /// method.
        /// </summary>
        public List<ATInvoices> GetCompositionAmendedDetails(long pnCompanyNo, string sFromDt, string sToDt, int iGroupId, string psVSeqMonth, string psCountryCode, string type, VoucherDocs[] voucherDetails)
        {
            string[] ColumnsArr = { "PlaceofSupply" };
            GSTFieldsMapping[] gstFieldsMapping = GetGstFieldsMapping(iGroupId, ColumnsArr);

            List<ATInvoices> gstDetails = ObjBA.GetCompositionAmendedDetails(pnCompanyNo, sFromDt, sToDt, iGroupId, psVSeqMonth, psCountryCode, voucherDetails, type, gstFieldsMapping);
            return gstDetails;
        }        

        /// <summary>
        /// Copies each row into a new ATInvoices with only type, number, rate, taxable value and
        /// tax amounts. Other fields keep the type's defaults. The input rows are not changed.
        /// </summary>
        public List<ATInvoices> FillSuspendedAmendedData(List<ATInvoices> suspendedAmendedInvoices)
        {
            List<ATInvoices> invoices = (from invoice in suspendedAmendedInvoices
                                         select new ATInvoices
                                         {
                                             VType = invoice.VType,
                                             VoucherNo = invoice.VoucherNo,
                                             Rate = invoice.Rate,
                                             TaxableValue = invoice.TaxableValue,
                                             CGSTAmount = invoice.CGSTAmount,
                                             SGSTAmount = invoice.SGSTAmount,
                                             IGSTAmount = invoice.IGSTAmount,
                                             Cess = invoice.Cess
                                         }).ToList();
            return invoices;
        }

        /// <summary>
        /// Copy with a different set of fields: rates per tax instead of amounts, plus document
        /// nature and numeric prefix. Taxable value and tax amounts stay at their defaults.
        /// </summary>
        public List<ATInvoices> Fill3BCASuspendedAmendedData(List<ATInvoices> suspendedAmendedInvoices)
        {
            List<ATInvoices> invoices = (from invoice in suspendedAmendedInvoices
                                         select new ATInvoices
                                         {
                                             VType = invoice.VType,
                                             VoucherNo = invoice.VoucherNo,
                                             NatureofDocument = invoice.NatureofDocument,
                                             NumericPrefix = invoice.NumericPrefix,
                                             CGSTRate = invoice.CGSTRate,
                                             SGSTRate = invoice.SGSTRate,
                                             IGSTRate = invoice.IGSTRate,
                                             Cess = invoice.Cess
                                         }).ToList();
            return invoices;
        }

        /// <summary>
        /// Instance state written by AdvanceReceivedDetails and AdvanceAdjustedDetails. Each call
        /// replaces it with a new list from GetSetupDetails.
        /// </summary>
        List<AggregateTurnover> ListAggregateTurnover = null;

        /// <summary>
        /// Voucher types come from the mapping entries whose section equals sSectionName. If none
        /// match, an empty array is passed to ObjBA. The same array is used both for fetching
        /// cancelled vouchers and for building their GST rows.
        /// </summary>
        public List<B2BB2CEXPInvoices> GetB2BCancelledVouchers(long pnCompanyNo, string fromdt, string todt, int iGroupId, VoucherMapping[] vchMapping, string sSectionName, int iOptions, int vType)
        {
            string[] vchSequencestr = vchMapping.Where(y => y.sSectionName == sSectionName).Select(y => y.iVoucherType.ToString()).ToArray();

            VoucherDocs[] voucherDetails = ObjBA.GetCancelledVouchers(pnCompanyNo, fromdt, todt, vchSequencestr, sSectionName, iOptions, vType);
            string[] ColumnsArr = { "PlaceofSupply" };
            GSTFieldsMapping[] gstFieldsMapping = GetGstFieldsMapping(iGroupId, ColumnsArr);

            List<B2BB2CEXPInvoices> b2bcancelled = ObjBA.GetB2BGstDetails(pnCompanyNo, fromdt, todt, vchSequencestr, sSectionName, iOptions, voucherDetails, gstFieldsMapping);
            return b2bcancelled;
        }

        /// <summary>
        /// Merges a voucher's AT rows with ObjBA's after-adjustment rows for the same voucher.
        /// Every merged row then carries the totals for its rate and place of supply. An empty
        /// input is returned unchanged. A null input throws in Any.
        /// </summary>
        public ATInvoices[] HandleATAdj(long pnCompanyNo, string fromdt, string todt, int iGroupId, string psVSeqMonth, string psCountryCode, string type, ATInvoices[] invoices1)
        {
            if (invoices1.Any())
            {
                // Only the first row's type and number are sent to ObjBA, so the input is expected
                // to hold rows of one voucher.
                int vType = invoices1.FirstOrDefault().VType;
                long vnNo = invoices1.FirstOrDefault().VoucherNo;
                VoucherDocs[] docs = new VoucherDocs[1];
                docs[0] = new VoucherDocs();
                docs[0].VoucherType = vType;
                docs[0].VoucherNo = vnNo.ToString();
                string[] ColumnsArr = { "PlaceofSupply" };
                GSTFieldsMapping[] gstFieldsMapping = GetGstFieldsMapping(iGroupId, ColumnsArr);

                ATInvoices[] afterATadj = ObjBA.GetAfterAdjustments(pnCompanyNo, fromdt, todt, iGroupId, psVSeqMonth, psCountryCode, docs, type, gstFieldsMapping);
                // The copies keep rate, place of supply, amounts and per-tax rates but not VType
                // or VoucherNo. The returned rows therefore no longer say which voucher they came
                // from.
                invoices1 = invoices1.Select(c => new ATInvoices { Rate = c.Rate, PlaceofSupply = c.PlaceofSupply, TaxableValue = c.TaxableValue, CGSTAmount = c.CGSTAmount, CGSTRate = c.CGSTRate, SGSTAmount = c.SGSTAmount, SGSTRate = c.SGSTRate, IGSTAmount = c.IGSTAmount, IGSTRate = c.IGSTRate, Cess = c.Cess, }).ToArray();
                afterATadj = afterATadj.Select(c => new ATInvoices { Rate = c.Rate, PlaceofSupply = c.PlaceofSupply, TaxableValue = c.TaxableValue, CGSTAmount = c.CGSTAmount, CGSTRate = c.CGSTRate, SGSTAmount = c.SGSTAmount, SGSTRate = c.SGSTRate, IGSTAmount = c.IGSTAmount, IGSTRate = c.IGSTRate, Cess = c.Cess, }).ToArray();


                invoices1 = invoices1.Concat(afterATadj).ToArray();

                // ToList copies the array, but the elements are shared references, so the
                // assignments below change the objects held in invoices1. The sums are taken over
                // a copy of the amounts, so rows already given their totals are not added again.
                ATInvoices[] amounts = invoices1.Select(c => new ATInvoices { Rate = c.Rate, PlaceofSupply = c.PlaceofSupply, TaxableValue = c.TaxableValue, CGSTAmount = c.CGSTAmount, SGSTAmount = c.SGSTAmount, IGSTAmount = c.IGSTAmount, Cess = c.Cess, }).ToArray();
                // Rows are not merged: each input row stays in the array, and rows sharing a rate
                // and place of supply all get the same total. For example, (18, "27", 100) and
                // (18, "27", -40) both end up with taxable value 60.
                invoices1.ToList<ATInvoices>().ForEach(c =>
                {
                    c.TaxableValue = amounts.Where(x => x.Rate == c.Rate && x.PlaceofSupply == c.PlaceofSupply).Sum(x => x.TaxableValue);
                    c.CGSTAmount = amounts.Where(x => x.Rate == c.Rate && x.PlaceofSupply == c.PlaceofSupply).Sum(x => x.CGSTAmount);
                    c.SGSTAmount = amounts.Where(x => x.Rate == c.Rate && x.PlaceofSupply == c.PlaceofSupply).Sum(x => x.SGSTAmount);
                    c.IGSTAmount = amounts.Where(x => x.Rate == c.Rate && x.PlaceofSupply == c.PlaceofSupply).Sum(x => x.IGSTAmount);
                    c.Cess = amounts.Where(x => x.Rate == c.Rate && x.PlaceofSupply == c.PlaceofSupply).Sum(x => x.Cess);
                });
            }
            return invoices1;
        }

        /// <summary>
        /// Overload for ATADJInvoices. It copies the rows into ATInvoices first and then follows
        /// the same steps as the array version. An empty list gives an empty array.
        /// </summary>
        public ATInvoices[] HandleATAdj(long pnCompanyNo, string fromdt, string todt, int iGroupId, string psVSeqMonth, string psCountryCode, string type, List<ATADJInvoices> invoices1, int adj)
        {
            ATInvoices[] invoices = new ATInvoices[invoices1.Count];
            var i = 0;
            foreach (var x in invoices1)
            {
                // Only type, number, rate, taxable value and tax amounts are copied. PlaceofSupply
                // and the per-tax rates keep the type's defaults, and those defaults are part of
                // the grouping key below.
                invoices[i] = new ATInvoices
                {
                    VType = x.VType,
                    VoucherNo = x.VoucherNo,
                    Rate = x.Rate,
                    TaxableValue = x.TaxableValue,
                    CGSTAmount = x.CGSTAmount,
                    SGSTAmount = x.SGSTAmount,
                    IGSTAmount = x.IGSTAmount,
                    Cess = x.Cess,
                };
                i = i + 1;
            }

            if (invoices.Any())
            {
                // As in the array overload, only the first row's voucher is sent to ObjBA for its
                // adjustments.
                int vType = invoices.FirstOrDefault().VType;
                long vnNo = invoices.FirstOrDefault().VoucherNo;
                VoucherDocs[] docs = new VoucherDocs[1];
                docs[0] = new VoucherDocs();
                docs[0].VoucherType = vType;
                docs[0].VoucherNo = vnNo.ToString();
                string[] ColumnsArr = { "PlaceofSupply" };
                GSTFieldsMapping[] gstFieldsMapping = GetGstFieldsMapping(iGroupId, ColumnsArr);
                ATInvoices[] afterATadj = ObjBA.GetAfterAdjustments(pnCompanyNo, fromdt, todt, iGroupId, psVSeqMonth, psCountryCode, docs, type, gstFieldsMapping);
                invoices = invoices.Select(c => new ATInvoices { Rate = c.Rate, PlaceofSupply = c.PlaceofSupply, TaxableValue = c.TaxableValue, CGSTAmount = c.CGSTAmount, CGSTRate = c.CGSTRate, SGSTAmount = c.SGSTAmount, SGSTRate = c.SGSTRate, IGSTAmount = c.IGSTAmount, IGSTRate = c.IGSTRate, Cess = c.Cess, }).ToArray();
                afterATadj = afterATadj.Select(c => new ATInvoices { Rate = c.Rate, PlaceofSupply = c.PlaceofSupply, TaxableValue = c.TaxableValue, CGSTAmount = c.CGSTAmount, CGSTRate = c.CGSTRate, SGSTAmount = c.SGSTAmount, SGSTRate = c.SGSTRate, IGSTAmount = c.IGSTAmount, IGSTRate = c.IGSTRate, Cess = c.Cess, }).ToArray();


                invoices = invoices.Concat(afterATadj).ToArray();

                // ToList makes a new list, but it holds the same objects as invoices, so the
                // totals written here are visible in the returned array. The sums are taken over
                // a copy of the amounts, so rows already given their totals are not added again.
                ATInvoices[] amounts = invoices.Select(c => new ATInvoices { Rate = c.Rate, PlaceofSupply = c.PlaceofSupply, TaxableValue = c.TaxableValue, CGSTAmount = c.CGSTAmount, SGSTAmount = c.SGSTAmount, IGSTAmount = c.IGSTAmount, Cess = c.Cess, }).ToArray();
                invoices.ToList<ATInvoices>().ForEach(c =>
                {
                    c.TaxableValue = amounts.Where(x => x.Rate == c.Rate && x.PlaceofSupply == c.PlaceofSupply).Sum(x => x.TaxableValue);
                    c.CGSTAmount = amounts.Where(x => x.Rate == c.Rate && x.PlaceofSupply == c.PlaceofSupply).Sum(x => x.CGSTAmount);
                    c.SGSTAmount = amounts.Where(x => x.Rate == c.Rate && x.PlaceofSupply == c.PlaceofSupply).Sum(x => x.SGSTAmount);
                    c.IGSTAmount = amounts.Where(x => x.Rate == c.Rate && x.PlaceofSupply == c.PlaceofSupply).Sum(x => x.IGSTAmount);
                    c.Cess = amounts.Where(x => x.Rate == c.Rate && x.PlaceofSupply == c.PlaceofSupply).Sum(x => x.Cess);
                });
            }
            return invoices;
        }

        /// <summary>
        /// Returns the advance-received rows only when some turnover setup row has condition flag 2
        /// or 3. Otherwise the list is empty. The value of psVSeqMonth picks which fetch and
        /// adjustment pair is used.
        /// </summary>
        public List<ATInvoices> AdvanceReceivedDetails(long pnCompanyNo, string fromdt, string todt, int iGroupId, string psVSeqMonth, string psCountryCode, string type)
        {
            ListAggregateTurnover = new List<AggregateTurnover>(GetSetupDetails(pnCompanyNo, iGroupId, psCountryCode));
            List<ATInvoices> advance = new List<ATInvoices>();
            ATInvoices[] advanceinvoices = new ATInvoices[] { };
            ATADJInvoices[] advanceAdjinvoices = new ATADJInvoices[] { };
            ATInvoices[] advanceinvoices_batchadj = new ATInvoices[] { };
            // The flag test runs over every setup row: one row with 2 or 3 is enough.
            if (ListAggregateTurnover.Any(x => x.iTurnoverConditionFlag == 2 || x.iTurnoverConditionFlag == 3))
            {
                // Only an empty string takes this path. A null psVSeqMonth takes the batch path.
                if (psVSeqMonth == "")
                {
                    advanceinvoices = GetAdvanceReceivedVouchers(pnCompanyNo, fromdt, todt, iGroupId, psVSeqMonth, psCountryCode, type);
                    // The array overload of HandleATAdj merges the fetched rows with their
                    // adjustments before FillData shapes them.
                    advanceinvoices = HandleATAdj(pnCompanyNo, fromdt, todt, iGroupId, psVSeqMonth, psCountryCode, type, advanceinvoices);
                    advance = FillData(advanceinvoices);
                }
                else
                {
                    // Fetches ATADJInvoices rows and passes them to HandleBatchATAdj, not to
                    // HandleATAdj.
                    advanceAdjinvoices = GetNewADJAdvanceReceivedVouchers(pnCompanyNo, fromdt, todt, iGroupId, psVSeqMonth, psCountryCode, type);
                    advanceinvoices_batchadj = HandleBatchATAdj(pnCompanyNo, fromdt, todt, iGroupId, psVSeqMonth, psCountryCode, type, advanceAdjinvoices);
                    advance = FillData(advanceinvoices_batchadj.ToArray());
                }
            }
            return advance;
        }

        /// <summary>
        /// Same turnover-flag gate as AdvanceReceivedDetails. Here there is a single path whatever
        /// psVSeqMonth is: fetch the adjusted vouchers, apply the batch adjustment, then run
        /// FillData.
        /// </summary>
        public List<ATInvoices> AdvanceAdjustedDetails(long pnCompanyNo, string fromdt, string todt, int iGroupId, string psVSeqMonth, string psCountryCode, string type)
        {           
            ListAggregateTurnover = new List<AggregateTurnover>(GetSetupDetails(pnCompanyNo, iGroupId, psCountryCode));
            List<ATInvoices> advanceAdjusted = new List<ATInvoices>();
            ATADJInvoices[] advanceAdjInvs = new ATADJInvoices[] { };
            ATInvoices[] advanceAdjinvoices_batchadj = new ATInvoices[] { };
            if (ListAggregateTurnover.Any(x => x.iTurnoverConditionFlag == 2 || x.iTurnoverConditionFlag == 3))
            {
                advanceAdjInvs = GetAdvanceAdjustedVouchers(pnCompanyNo, fromdt, todt, iGroupId, psVSeqMonth, psCountryCode, type);
                advanceAdjinvoices_batchadj = HandleBatchATAdj(pnCompanyNo, fromdt, todt, iGroupId, psVSeqMonth, psCountryCode, type, advanceAdjInvs);
                advanceAdjusted = FillData(advanceAdjinvoices_batchadj.ToArray());
            }
            return advanceAdjusted;
        }

        /// <summary>
        /// Projects each row to the Excel shape. ApplicableTaxRate is always an empty string, and
        /// NetAmount is copied as it is.
        /// </summary>
        public List<ExcelATADJInvoices> GetExcelATADJInvoices(List<ATInvoices> invoices)
        {
            var excelATJsInvoices = (from invoice in invoices
                                     select new ExcelATADJInvoices
                                     {
                                         PlaceofSupply = invoice.PlaceofSupply,
                                         ApplicableTaxRate = string.Empty,
                                         Rate = invoice.Rate,
                                         NetAmount = invoice.NetAmount,
                                         Cess = invoice.Cess
                                     }).ToList();
            return excelATJsInvoices;
        }

        /// <summary>
        /// Fetches the vouchers for the given types and options, then asks ObjBA for their
        /// cancellation rows. It uses the same vchSequence and the group's cached field mapping.
        /// </summary>
        public List<ATInvoices> GetB2B_URCancelledDocuments(long pnCompanyNo, string fromdt, string todt, int iGroupId, string psVSeqMonth, string psCountryCode, string[] vchSequence, int iOptions)
        {
            VoucherDocs[] voucherDetails = ObjBA.GetB2BURSuspendedAmendedVouchers(pnCompanyNo, fromdt, todt, vchSequence, iOptions);
            string[] ColumnsArr = { "PlaceofSupply" };
            GSTFieldsMapping[] gstFieldsMapping = GetGstFieldsMapping(iGroupId, ColumnsArr);

            List<ATInvoices> b2burcancellations = ObjBA.GetB2BURCancellations(pnCompanyNo, fromdt, todt, iGroupId, psVSeqMonth, psCountryCode, vchSequence, iOptions, voucherDetails, gstFieldsMapping);
            return b2burcancellations;
        }
    }
}
