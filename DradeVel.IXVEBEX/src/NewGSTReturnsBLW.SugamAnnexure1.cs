/*
 * Builds the Sugam ANX-1 data for one company and period from two BLNewGSTReturn queries, joins
 * their five result lists, and hands the reshaped lists back through ref parameters. The
 * document-wise and exclusion lists pass through unchanged. Supplier-wise and summary rows first
 * have credit or debit notes negated and are then grouped and summed. Summary rows are laid out in
 * three fixed sections (B2C, B2B, reverse charge) and then collapsed to one total per section.
 * Amounts travel as strings, so every sum parses them to decimal and formats the result back; any
 * failure is logged to DradeVelUI.log and reported by a false return.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using DradeVel.BL;
using DradeVel.DataStructs;

using Focus.Common.DataStructs;
using Focus.TranSettings.BL;
using Focus.TranSettings.DataStructs;
using Focus.Transactions.BL;
using Focus.Transactions.DataStructs;
using Focus.Masters.BL;
using Focus.Masters.DataStructs;
using Newtonsoft.Json;
using TelsaRix.Schema;
using System.Web;
using Focus.GSTN.API;

namespace DradeVel.IXVEBEX
{
    public partial class NewGSTReturnsBLW
    {
        /// <summary>
        /// Returns true only when both queries succeed and every reshaping step completes. The ref
        /// outputs are assigned one by one as the method runs, so a failure partway through can
        /// leave some already replaced and others still holding the caller's values.
        /// </summary>
        public bool LoadSugamAnnexure1Data(int iCompId, StatuatoryReturns _Statuatoryreturns, ref List<Annexure1Summary> tbl_Summary, ref List<ExclusionData> lstExclusiondata, ref List<Annexure1TableSummary> lstDocWise, ref List<Annexure1TableSummary> lstSupplWise, ref List<Annexure1TableSummary> lstTableSummary, ref List<Annexure1Summary> lstMainSummary, ref string strError)
        {
            try
            {
                BLNewGSTReturn _Blnewgstr = new BLNewGSTReturn();
                List<DGVGSTNormalForm> _Lstedit = new List<DGVGSTNormalForm>();
                // A null result is logged with strError and replaced by an empty list; it does not
                // end the load.
                _Lstedit = _Blnewgstr.GetNGREditFieldData(iCompId, "Sugam ANX-1", _Statuatoryreturns.iFromDate, _Statuatoryreturns.iToDate, _Statuatoryreturns.iTag, ref strError);
                if (_Lstedit == null)
                {
                    FConvert.LogFile("DradeVelUI.log", DateTime.Now.ToString() + " NewGSTReturnsBLW LoadSugamAnnexure1Data : " + strError);
                    _Lstedit = new List<DGVGSTNormalForm>();
                }
                List<Annexure1Summary> lstsummary = new List<Annexure1Summary>();
                Annexure1Summary tottotalsummary = new Annexure1Summary();
                List<ExclusionData> lstExclusion = new List<ExclusionData>();
                List<Annexure1TableSummary> lstDocsummary = new List<Annexure1TableSummary>();
                List<Annexure1TableSummary> lstSupsummary = new List<Annexure1TableSummary>();
                string strsummaryError = string.Empty;

                // The from and to values are joined with " and " into a single range string. The
                // tuple items are used as: Item1 table summary, Item2 exclusions, Item3 summary
                // rows, Item4 supplier-wise rows, Item5 document-wise rows.
                var tupleResult = _Blnewgstr.GetANX1ANX2Data(iCompId, 7, 1, 0, _Statuatoryreturns.iTypeofTaxpayers, _Statuatoryreturns.iTag, _Statuatoryreturns.iTagMasterId, _Statuatoryreturns.iFromDate + " and " + _Statuatoryreturns.iToDate, _Statuatoryreturns.iPrefPOSCode, _Statuatoryreturns.iShipAddIsASeperateMaster, ref strError);
                if (tupleResult != null)
                {
                    // The load fails here only when the first three items are all null. Item4 and
                    // Item5 are not checked, so a null in any of them surfaces later as an
                    // exception caught below.
                    if (tupleResult.Item1 != null || tupleResult.Item2 != null || tupleResult.Item3 != null)
                    {
                        // lstTableSummary is the ref output itself, so the caller's list is
                        // replaced at this point, before the second query has run.
                        lstTableSummary = tupleResult.Item1;
                        lstExclusion = tupleResult.Item2;
                        lstsummary = tupleResult.Item3;
                        lstSupsummary = tupleResult.Item4;
                        lstDocsummary = tupleResult.Item5;
                    }
                    else
                    {
                        FConvert.LogFile("DradeVelUI.log", DateTime.Now.ToString() + " NewGSTReturnsBLW LoadSugamAnnexure1Data : " + strError);
                        return false;
                    }
                }
                else
                {
                    FConvert.LogFile("DradeVelUI.log", DateTime.Now.ToString() + " NewGSTReturnsBLW LoadSugamAnnexure1Data : " + strError);
                    return false;
                }
                // Clearing strError means a failure in the second call logs only that call's
                // message, not text left over from the first call.
                tupleResult = null; strError = string.Empty;

                // Uses the same arguments as the first query. Its rows are appended after the
                // first query's rows, not merged with them.
                tupleResult = _Blnewgstr.GetANX1ANX2ReturnsData(iCompId, 7, 1, 0, _Statuatoryreturns.iTypeofTaxpayers, _Statuatoryreturns.iTag, _Statuatoryreturns.iTagMasterId, _Statuatoryreturns.iFromDate + " and " + _Statuatoryreturns.iToDate, _Statuatoryreturns.iPrefPOSCode, _Statuatoryreturns.iShipAddIsASeperateMaster, ref strError);
                if (tupleResult != null)
                {
                    if (tupleResult.Item1 != null || tupleResult.Item2 != null || tupleResult.Item3 != null)
                    {
                        // Enumerable.Concat throws ArgumentNullException if either side is null.
                        // Such a null in any of the five lists therefore ends in the catch block
                        // and a false return.
                        lstTableSummary = lstTableSummary.Concat(tupleResult.Item1).ToList();
                        lstExclusion = lstExclusion.Concat(tupleResult.Item2).ToList();
                        lstsummary = lstsummary.Concat(tupleResult.Item3).ToList();
                        lstSupsummary = lstSupsummary.Concat(tupleResult.Item4).ToList();
                        lstDocsummary = lstDocsummary.Concat(tupleResult.Item5).ToList();
                    }
                    else
                    {
                        FConvert.LogFile("DradeVelUI.log", DateTime.Now.ToString() + " NewGSTReturnsBLW LoadSugamAnnexure1Data : " + strError);
                        return false;
                    }
                }
                else
                {
                    FConvert.LogFile("DradeVelUI.log", DateTime.Now.ToString() + " NewGSTReturnsBLW LoadSugamAnnexure1Data : " + strError);
                    return false;
                }

                // These two outputs are set here. From this point they keep the combined lists
                // even if a later step fails.
                lstDocWise = lstDocsummary;
                lstExclusiondata = lstExclusion;
                var templstsummary = new List<Annexure1Summary>();

                var tempSB2BNRlst = new List<Annexure1Summary>();

                // When there are no supplier-wise rows, lstSupplWise is left as the caller passed
                // it.
                if (lstSupsummary.Count > 0)
                {
                    // Non-RCM credit notes and RCM debit notes have all six amount fields negated
                    // in place, so they subtract when their group is summed. Every other
                    // combination keeps its sign. This must run before the grouping below;
                    // otherwise the negation would never reach the totals.
                    lstSupsummary.ForEach(x =>
                    {
                        if (x.DocumentType == "Credit Note" && x.NRBusinessType != "RCM")
                        {
                            x.TotalInvoicevalue = Convert.ToString(SugamAmt(x.TotalInvoicevalue) * -1);
                            x.Totaltaxablevalue = Convert.ToString(SugamAmt(x.Totaltaxablevalue) * -1);
                            x.TotalIntegratedtax = Convert.ToString(SugamAmt(x.TotalIntegratedtax) * -1);
                            x.TotalCentraltax = Convert.ToString(SugamAmt(x.TotalCentraltax) * -1);
                            x.TotalStateUTtax = Convert.ToString(SugamAmt(x.TotalStateUTtax) * -1);
                            x.TotalCess = Convert.ToString(SugamAmt(x.TotalCess) * -1);
                        }
                        else if (x.DocumentType == "Debit Note" && x.NRBusinessType == "RCM")
                        {
                            x.TotalInvoicevalue = Convert.ToString(SugamAmt(x.TotalInvoicevalue) * -1);
                            x.Totaltaxablevalue = Convert.ToString(SugamAmt(x.Totaltaxablevalue) * -1);
                            x.TotalIntegratedtax = Convert.ToString(SugamAmt(x.TotalIntegratedtax) * -1);
                            x.TotalCentraltax = Convert.ToString(SugamAmt(x.TotalCentraltax) * -1);
                            x.TotalStateUTtax = Convert.ToString(SugamAmt(x.TotalStateUTtax) * -1);
                            x.TotalCess = Convert.ToString(SugamAmt(x.TotalCess) * -1);
                        }
                    });

                    // Rows sharing all sixteen key fields become one supplier-wise row. Counts and
                    // amounts are summed, and empty or null strings count as zero. For example,
                    // two rows with taxable values "500" and "-200" give "300". A non-numeric
                    // string makes Convert throw, which ends in the catch block.
                    // RevisedCustomervendorname is not part of the key, so it is taken from the
                    // first row of each group.
                    lstSupsummary = lstSupsummary.GroupBy(x => new { x.NRBusinessType, x.Customervendor, x.Customervendorname, x.CustomerVendorCode, x.PlaceofSupply, x.GSTIN, x.RecipientGSTINUIN, x.GSTINPAN, x.RecipientGSTINPAN, x.EcommerceGSTIN, x.OriginalCustomervendor, x.OriginalCustomervendorname, x.RevisedCustomervendor, x.OriginalGSTIN, x.RevisedGSTIN, x.OriginalRecipientGSTINUIN })
                        .Select(y => new Annexure1TableSummary()
                        {
                            NRBusinessType = y.Key.NRBusinessType,
                            Customervendor = y.Key.Customervendor,
                            Customervendorname = y.Key.Customervendorname,
                            CustomerVendorCode = y.Key.CustomerVendorCode,
                            PlaceofSupply = y.Key.PlaceofSupply,
                            GSTIN = y.Key.GSTIN,
                            RecipientGSTINUIN = y.Key.RecipientGSTINUIN,
                            EcommerceGSTIN = y.Key.EcommerceGSTIN,
                            GSTINPAN = y.Key.GSTINPAN,
                            RecipientGSTINPAN = y.Key.RecipientGSTINPAN,
                            NoofInvoices = Convert.ToString(y.Sum(z => string.IsNullOrEmpty(z.NoofInvoices) ? 0 : Convert.ToInt32(z.NoofInvoices))),
                            TotalInvoicevalue = Convert.ToString(y.Sum(z => string.IsNullOrEmpty(z.TotalInvoicevalue) ? Convert.ToDecimal(0.00) : Convert.ToDecimal(z.TotalInvoicevalue))),
                            Totaltaxablevalue = Convert.ToString(y.Sum(z => string.IsNullOrEmpty(z.Totaltaxablevalue) ? Convert.ToDecimal(0.00) : Convert.ToDecimal(z.Totaltaxablevalue))),
                            TotalIntegratedtax = Convert.ToString(y.Sum(z => string.IsNullOrEmpty(z.TotalIntegratedtax) ? Convert.ToDecimal(0.00) : Convert.ToDecimal(z.TotalIntegratedtax))),
                            TotalCentraltax = Convert.ToString(y.Sum(z => string.IsNullOrEmpty(z.TotalCentraltax) ? Convert.ToDecimal(0.00) : Convert.ToDecimal(z.TotalCentraltax))),
                            TotalStateUTtax = Convert.ToString(y.Sum(z => string.IsNullOrEmpty(z.TotalStateUTtax) ? Convert.ToDecimal(0.00) : Convert.ToDecimal(z.TotalStateUTtax))),
                            TotalCess = Convert.ToString(y.Sum(z => string.IsNullOrEmpty(z.TotalCess) ? Convert.ToDecimal(0.00) : Convert.ToDecimal(z.TotalCess))),
                            OriginalCustomervendor = y.Key.OriginalCustomervendor,
                            OriginalCustomervendorname = y.Key.OriginalCustomervendorname,
                            RevisedCustomervendor = y.Key.RevisedCustomervendor,
                            RevisedCustomervendorname = y.First().RevisedCustomervendorname,
                            OriginalGSTIN = y.Key.OriginalGSTIN,
                            RevisedGSTIN = y.Key.RevisedGSTIN,
                            OriginalRecipientGSTINUIN = y.Key.OriginalRecipientGSTINUIN
                        }).ToList();
                    lstSupplWise = lstSupsummary;
                }


                // Applies the same sign rule to the summary rows. It runs before the grouping so
                // that negated notes net out against invoices of the same type.
                lstsummary.ForEach(x =>
                {
                    if (x.DocumentType == "Credit Note" && x.NRBusinessType != "RCM")
                    {
                        x.TaxableValue = Convert.ToString(SugamAmt(x.TaxableValue) * -1);
                        x.Integratedtax = Convert.ToString(SugamAmt(x.Integratedtax) * -1);
                        x.Centraltax = Convert.ToString(SugamAmt(x.Centraltax) * -1);
                        x.Statetax = Convert.ToString(SugamAmt(x.Statetax) * -1);
                        x.Cess = Convert.ToString(SugamAmt(x.Cess) * -1);
                    }
                    else if (x.DocumentType == "Debit Note" && x.NRBusinessType == "RCM")
                    {
                        x.TaxableValue = Convert.ToString(SugamAmt(x.TaxableValue) * -1);
                        x.Integratedtax = Convert.ToString(SugamAmt(x.Integratedtax) * -1);
                        x.Centraltax = Convert.ToString(SugamAmt(x.Centraltax) * -1);
                        x.Statetax = Convert.ToString(SugamAmt(x.Statetax) * -1);
                        x.Cess = Convert.ToString(SugamAmt(x.Cess) * -1);
                    }
                });

                // Collapses the summary to one row per business type and document type.
                // Totaltaxablevalue repeats the TaxableValue sum, and StatetaxUTtax repeats the
                // Statetax sum, so each pair always matches. For example, B2C Invoice rows of
                // "1000" and "250" give TaxableValue "1250".
                lstsummary = lstsummary.GroupBy(x => new { x.NRBusinessType, x.DocumentType })
                    .Select(z => new Annexure1Summary()
                    {
                        NRBusinessType = z.Key.NRBusinessType,
                        DocumentType = z.Key.DocumentType,
                        NumberofRecords = Convert.ToString(z.Sum(k => string.IsNullOrEmpty(k.NumberofRecords) ? 0 : Convert.ToInt32(k.NumberofRecords))),
                        NoofInvoices = Convert.ToString(z.Sum(k => string.IsNullOrEmpty(k.NoofInvoices) ? 0 : Convert.ToInt32(k.NoofInvoices))),
                        TaxableValue = Convert.ToString(z.Sum(k => string.IsNullOrEmpty(k.TaxableValue) ? Convert.ToDecimal(0.00) : Convert.ToDecimal(k.TaxableValue))),
                        Totaltaxablevalue = Convert.ToString(z.Sum(k => string.IsNullOrEmpty(k.TaxableValue) ? Convert.ToDecimal(0.00) : Convert.ToDecimal(k.TaxableValue))),
                        Centraltax = Convert.ToString(z.Sum(k => string.IsNullOrEmpty(k.Centraltax) ? Convert.ToDecimal(0.00) : Convert.ToDecimal(k.Centraltax))),
                        Statetax = Convert.ToString(z.Sum(k => string.IsNullOrEmpty(k.Statetax) ? Convert.ToDecimal(0.00) : Convert.ToDecimal(k.Statetax))),
                        StatetaxUTtax = Convert.ToString(z.Sum(k => string.IsNullOrEmpty(k.Statetax) ? Convert.ToDecimal(0.00) : Convert.ToDecimal(k.Statetax))),
                        Integratedtax = Convert.ToString(z.Sum(k => string.IsNullOrEmpty(k.Integratedtax) ? Convert.ToDecimal(0.00) : Convert.ToDecimal(k.Integratedtax))),
                        Cess = Convert.ToString(z.Sum(k => string.IsNullOrEmpty(k.Cess) ? Convert.ToDecimal(0.00) : Convert.ToDecimal(k.Cess))),
                    }).ToList();

                // This new, unfilled summary is the source of the placeholder rows. A section with
                // no data still appears, holding only the defaults of a fresh Annexure1Summary.
                tottotalsummary = new Annexure1Summary();
                // The B2C section uses SNO "1" and gets one row per document type. NoofInvoices is
                // filled from NumberofRecords, not from the summed NoofInvoices. If there are no
                // B2C rows, a single placeholder row is added instead.
                tempSB2BNRlst = lstsummary.Where(x => x.NRBusinessType == "B2C").ToList();
                if (tempSB2BNRlst.Count > 0)
                {
                    foreach (var temp in tempSB2BNRlst)
                    {
                        // Totaltaxablevalue and StatetaxUTtax are copied from TaxableValue and
                        // Statetax, matching the pairing made by the grouping above.
                        templstsummary.Add(new DradeVel.DataStructs.Annexure1Summary()
                        {
                            bExpand = "false",
                            SNO = "1",
                        VType= temp.VType,
                            DocumentType = temp.DocumentType,
                            NoofInvoices = Convert.ToString(temp.NumberofRecords),
                            NumberofRecords = Convert.ToString(temp.NumberofRecords),
                            OutwardInwardSupplyType = "3A- Supplies to unregistered persons/consumers (B2C)",
                            TaxableValue = Convert.ToString(temp.TaxableValue),
                            Totaltaxablevalue = Convert.ToString(temp.TaxableValue),
                            Centraltax = Convert.ToString(temp.Centraltax),
                            Statetax = Convert.ToString(temp.Statetax),
                            StatetaxUTtax = Convert.ToString(temp.Statetax),
                            Integratedtax = Convert.ToString(temp.Integratedtax),
                            Cess = Convert.ToString(temp.Cess)
                        });
                    }
                }
                else
                    templstsummary.Add(new DradeVel.DataStructs.Annexure1Summary()
                    {
                        bExpand = "false",
                        SNO = "1",
                        NumberofRecords = tottotalsummary.NumberofRecords,
                        OutwardInwardSupplyType = "3A- Supplies to unregistered persons/consumers (B2C)",
                        TaxableValue = Convert.ToString(tottotalsummary.TaxableValue),
                        Centraltax = Convert.ToString(tottotalsummary.Centraltax),
                        Statetax = Convert.ToString(tottotalsummary.Statetax),
                        Integratedtax = Convert.ToString(tottotalsummary.Integratedtax),
                        Cess = Convert.ToString(tottotalsummary.Cess)
                    });
                // The SalB2B section uses SNO "2", with the same row-per-document-type layout and
                // the same placeholder fallback as the B2C section.
                tempSB2BNRlst = lstsummary.Where(x => x.NRBusinessType == "SalB2B").ToList();
                if (tempSB2BNRlst.Count > 0)
                {
                    foreach (var temp in tempSB2BNRlst)
                    {
                        templstsummary.Add(new DradeVel.DataStructs.Annexure1Summary()
                        {
                            bExpand = "false",
                            SNO = "2",
                        VType= temp.VType,
                            DocumentType = temp.DocumentType,
                            NoofInvoices = Convert.ToString(temp.NumberofRecords),
                            NumberofRecords = Convert.ToString(temp.NumberofRecords),
                            OutwardInwardSupplyType = "3B- Supplies to registered persons (B2B) (other than those attracting reverse charge)(including edit/amendment))",
                            TaxableValue = Convert.ToString(temp.TaxableValue),
                            Totaltaxablevalue = Convert.ToString(temp.TaxableValue),
                            Centraltax = Convert.ToString(temp.Centraltax),
                            Statetax = Convert.ToString(temp.Statetax),
                            StatetaxUTtax = Convert.ToString(temp.Statetax),
                            Integratedtax = Convert.ToString(temp.Integratedtax),
                            Cess = Convert.ToString(temp.Cess)
                        });
                    }
                }
                else
                    templstsummary.Add(new DradeVel.DataStructs.Annexure1Summary()
                    {
                        bExpand = "false",
                        SNO = "2",
                        NumberofRecords = tottotalsummary.NumberofRecords,
                        OutwardInwardSupplyType = "3B- Supplies to registered persons (B2B) (other than those attracting reverse charge)(including edit/amendment))",
                        TaxableValue = Convert.ToString(tottotalsummary.TaxableValue),
                        Centraltax = Convert.ToString(tottotalsummary.Centraltax),
                        Statetax = Convert.ToString(tottotalsummary.Statetax),
                        Integratedtax = Convert.ToString(tottotalsummary.Integratedtax),
                        Cess = Convert.ToString(tottotalsummary.Cess)
                    });
                // The RCM section uses SNO "3". Summary rows whose business type is not B2C,
                // SalB2B or RCM are never added to any section, so they never reach either summary
                // output.
                tempSB2BNRlst = lstsummary.Where(x => x.NRBusinessType == "RCM").ToList();
                if (tempSB2BNRlst.Count > 0)
                {
                    foreach (var temp in tempSB2BNRlst)
                    {
                        templstsummary.Add(new DradeVel.DataStructs.Annexure1Summary()
                        {
                            bExpand = "false",
                            SNO = "3",
                        VType= temp.VType,
                            DocumentType = temp.DocumentType,
                            NoofInvoices = Convert.ToString(temp.NumberofRecords),
                            NumberofRecords = Convert.ToString(temp.NumberofRecords),
                            OutwardInwardSupplyType = "3H- Inward supplies attracting reverse charge (RCM)",
                            TaxableValue = Convert.ToString(temp.TaxableValue),
                            Totaltaxablevalue = Convert.ToString(temp.TaxableValue),
                            Centraltax = Convert.ToString(temp.Centraltax),
                            Statetax = Convert.ToString(temp.Statetax),
                            StatetaxUTtax = Convert.ToString(temp.Statetax),
                            Integratedtax = Convert.ToString(temp.Integratedtax),
                            Cess = Convert.ToString(temp.Cess)
                        });
                    }
                }
                else
                    templstsummary.Add(new DradeVel.DataStructs.Annexure1Summary()
                    {
                        bExpand = "false",
                        SNO = "3",
                        NumberofRecords = tottotalsummary.NumberofRecords,
                        OutwardInwardSupplyType = "3H- Inward supplies attracting reverse charge (RCM)",
                        TaxableValue = Convert.ToString(tottotalsummary.TaxableValue),
                        Centraltax = Convert.ToString(tottotalsummary.Centraltax),
                        Statetax = Convert.ToString(tottotalsummary.Statetax),
                        Integratedtax = Convert.ToString(tottotalsummary.Integratedtax),
                        Cess = Convert.ToString(tottotalsummary.Cess)
                    });
                // lstMainSummary keeps this per-document-type list. The reassignment of
                // templstsummary just below points the variable at a new list and does not change
                // this one.
                lstMainSummary = templstsummary;

                // Collapses each section's document-type rows into one total row per SNO and
                // supply type. GroupBy keeps groups in the order they were first seen, so the rows
                // come out as sections 1, 2 and 3. For example, a B2C Invoice row of "1000" and a
                // Credit Note row of "-200" give one SNO "1" row with TaxableValue "800".
                templstsummary = templstsummary.GroupBy(x => new { x.SNO, x.OutwardInwardSupplyType })
                    .Select(z => new Annexure1Summary()
                    {
                        bExpand = "false",
                        SNO = z.Key.SNO,
                        OutwardInwardSupplyType = z.Key.OutwardInwardSupplyType,
                        NumberofRecords = Convert.ToString(z.Sum(k => string.IsNullOrEmpty(k.NumberofRecords) ? 0 : Convert.ToInt32(k.NumberofRecords))),
                        NoofInvoices = Convert.ToString(z.Sum(k => string.IsNullOrEmpty(k.NoofInvoices) ? 0 : Convert.ToInt32(k.NoofInvoices))),
                        TaxableValue = Convert.ToString(z.Sum(k => string.IsNullOrEmpty(k.TaxableValue) ? Convert.ToDecimal(0.00) : Convert.ToDecimal(k.TaxableValue))),
                        Totaltaxablevalue = Convert.ToString(z.Sum(k => string.IsNullOrEmpty(k.TaxableValue) ? Convert.ToDecimal(0.00) : Convert.ToDecimal(k.TaxableValue))),
                        Centraltax = Convert.ToString(z.Sum(k => string.IsNullOrEmpty(k.Centraltax) ? Convert.ToDecimal(0.00) : Convert.ToDecimal(k.Centraltax))),
                        Statetax = Convert.ToString(z.Sum(k => string.IsNullOrEmpty(k.Statetax) ? Convert.ToDecimal(0.00) : Convert.ToDecimal(k.Statetax))),
                        StatetaxUTtax = Convert.ToString(z.Sum(k => string.IsNullOrEmpty(k.Statetax) ? Convert.ToDecimal(0.00) : Convert.ToDecimal(k.Statetax))),
                        Integratedtax = Convert.ToString(z.Sum(k => string.IsNullOrEmpty(k.Integratedtax) ? Convert.ToDecimal(0.00) : Convert.ToDecimal(k.Integratedtax))),
                        Cess = Convert.ToString(z.Sum(k => string.IsNullOrEmpty(k.Cess) ? Convert.ToDecimal(0.00) : Convert.ToDecimal(k.Cess)))
                    }).ToList();
                // tbl_Summary always ends with one row per section, because each section adds at
                // least one row above, either from data or as a placeholder.
                tbl_Summary = templstsummary;
            }
            catch (Exception ex)
            {
                // Every exception lands here, including parse failures and Concat on null lists.
                // Only the message is logged; the stack trace is not.
                FConvert.LogFile("DradeVelUI.log", DateTime.Now.ToString() + " NewGSTReturnsBLW LoadSugamAnnexure1Data : " + ex.Message);
                return false;
            }
            // Reached only after all outputs except lstSupplWise are assigned. lstSupplWise may
            // still hold the caller's value when there were no supplier-wise rows.
            return true;
        }
    }
}
