/*
 * Builds the Sahaj ANX-1 return summary for one company and period. It pulls annexure rows from
 * two BLNewGSTReturn queries and appends the second query's rows to the first. Amounts on credit
 * notes outside RCM and on debit notes under RCM have their sign flipped. The rows are then
 * grouped into supplier-wise totals, business-type/document-type totals and a two-section headline
 * table. Every result goes back to the caller through ref lists, and the bool return tells whether
 * both queries produced data without an exception.
 */
using System;
using System.Linq;
using System.Data;
using System.Collections.Generic;
using System.Data.SqlClient;
using Focus.Common.DataStructs;
using System.Collections.Concurrent;
using System.Data.OleDb;
using Focus.TranSettings.BL;
using ClosedXML.Excel;
using Focus.TranSettings.DataStructs;
using Focus.Transactions.DataStructs;
using DradeVel.DataStructs;
using DradeVel.BL;

namespace DradeVel.IXVEBEX
{
    public partial class NewGSTReturnsBLW
    {
        #region [Sahaj]
        /// <summary>
        /// Returns true only when both annexure queries return a usable tuple and nothing throws.
        /// The ref outputs are assigned at different points, so on a false return some of them may
        /// already hold new data while others still hold whatever the caller passed in. For
        /// example, lstTableSummary is written at the first query, before the second query can
        /// fail.
        /// </summary>
        public bool LoadSahajAnnexure1Data(int iCompId, StatuatoryReturns _Statuatoryreturns, ref List<Annexure1Summary> tbl_Summary,ref List<ExclusionData> lstExclusiondata,ref List<Annexure1TableSummary> lstDocWise,ref List<Annexure1TableSummary> lstSupplWise,ref List<Annexure1TableSummary> lstTableSummary,ref List<Annexure1Summary> lstMainSummary, ref string strError)
        {
            try
            {
                // A new business-layer object is created on each call, so no query state is
                // carried between calls.
                BLNewGSTReturn objNWBL = new BLNewGSTReturn();
                List<DGVGSTNormalForm> lstSAhAJSummary = new List<DGVGSTNormalForm>();
                
                // Loads the edit-field rows stored under the "Sahaj ANX-1" key for the requested
                // period. A null result is logged with strError and replaced by an empty list, so
                // the variable is never null afterwards.
                lstSAhAJSummary = objNWBL.GetNGREditFieldData(iCompId, "Sahaj ANX-1", _Statuatoryreturns.iFromDate,_Statuatoryreturns.iToDate, _Statuatoryreturns.iTag, ref strError);
                if (lstSAhAJSummary == null)
                {
                    FConvert.LogFile("DradeVelUI.log", DateTime.Now.ToString() + " NewGSTReturnsBLW LoadSahajAnnexure1Data : " + strError);
                    lstSAhAJSummary = new List<DGVGSTNormalForm>();
                }

                // These locals are placeholders; when the first query succeeds they are replaced
                // by the tuple's items.
                List<Annexure1Summary> lstSummary = new List<Annexure1Summary>();
                Annexure1Summary objsummary = new Annexure1Summary();
                List<ExclusionData> lstexclusiondata = new List<ExclusionData>();
                List<Annexure1TableSummary> lstDocwisesummary = new List<Annexure1TableSummary>();
                List<Annexure1TableSummary> lstSupplywisesummary = new List<Annexure1TableSummary>();
                string strerror = string.Empty;

                // The period is passed as a single string that joins both bounds with " and ". For
                // example, bounds 100 and 130 produce "100 and 130".
                var _ANX1ANX2Data = objNWBL.GetANX1ANX2Data(iCompId, 4, 1, 0, _Statuatoryreturns.iTypeofTaxpayers, _Statuatoryreturns.iTag, _Statuatoryreturns.iTagMasterId, _Statuatoryreturns.iFromDate.ToString() + " and " + _Statuatoryreturns.iToDate.ToString(), _Statuatoryreturns.iPrefPOSCode, _Statuatoryreturns.iShipAddIsASeperateMaster, ref strError);
                if (_ANX1ANX2Data != null)
                {
                    // The tuple counts as empty only when Item1, Item2 and Item3 are all null. If
                    // any one of them is set, all five items are copied.
                    if (!(_ANX1ANX2Data.Item1 == null && _ANX1ANX2Data.Item2 == null && _ANX1ANX2Data.Item3 == null))
                    {
                        // lstTableSummary is the caller's ref parameter, so this assignment is
                        // visible to the caller straight away rather than at the end of the
                        // method.
                        lstTableSummary = _ANX1ANX2Data.Item1;
                        lstexclusiondata = _ANX1ANX2Data.Item2;
                        lstSummary = _ANX1ANX2Data.Item3;
                        lstSupplywisesummary = _ANX1ANX2Data.Item4;
                        lstDocwisesummary = _ANX1ANX2Data.Item5;
                    }
                    else
                    {
                        FConvert.LogFile("NorvaRaBL.log", DateTime.Now.ToString() + "[NewGSTReturnsBLW] LoadSahajAnnexure1Data : " + strerror);
                        // An early return here leaves lstDocWise, lstSupplWise, lstExclusiondata,
                        // lstMainSummary and tbl_Summary holding the caller's original values.
                        return false;
                    }
                }
                else
                {
                    FConvert.LogFile("NorvaRaBL.log", DateTime.Now.ToString() + "[NewGSTReturnsBLW] LoadSahajAnnexure1Data : " + strerror);
                    return false;
                }

                // The tuple and strError are cleared so that any error text after the second query
                // belongs to that query alone.
                _ANX1ANX2Data = null;
                strError = string.Empty;

                // Uses the same arguments as the first query against the returns source; its rows
                // are appended below the first query's rows rather than replacing them.
                _ANX1ANX2Data = objNWBL.GetANX1ANX2ReturnsData(iCompId, 4
                    , 1, 0, _Statuatoryreturns.iTypeofTaxpayers, _Statuatoryreturns.iTag, _Statuatoryreturns.iTagMasterId, _Statuatoryreturns.iFromDate.ToString() + " and " + _Statuatoryreturns.iToDate.ToString(), _Statuatoryreturns.iPrefPOSCode, _Statuatoryreturns.iShipAddIsASeperateMaster, ref strError);
                if (_ANX1ANX2Data != null)
                {
                    if (!(_ANX1ANX2Data.Item1 == null && _ANX1ANX2Data.Item2 == null && _ANX1ANX2Data.Item3 == null))
                    {
                        // Concat followed by ToList builds new lists, first-query rows first.
                        // lstTableSummary is rebound to the combined list, and the caller sees it
                        // through the ref parameter.
                        lstTableSummary = lstTableSummary.Concat(_ANX1ANX2Data.Item1).ToList();
                        lstexclusiondata = lstexclusiondata.Concat(_ANX1ANX2Data.Item2).ToList();
                        lstSummary = lstSummary.Concat(_ANX1ANX2Data.Item3).ToList();
                        lstSupplywisesummary = lstSupplywisesummary.Concat(_ANX1ANX2Data.Item4).ToList();
                        lstDocwisesummary = lstDocwisesummary.Concat(_ANX1ANX2Data.Item5).ToList();
                    }
                    else
                    {
                        FConvert.LogFile("NorvaRaBL.log", DateTime.Now.ToString() + "[NewGSTReturnsBLW] LoadSahajAnnexure1Data : " + strerror);
                        return false;
                    }
                }
                else
                {
                    FConvert.LogFile("NorvaRaBL.log", DateTime.Now.ToString() + "[NewGSTReturnsBLW] LoadSahajAnnexure1Data : " + strerror);
                    return false;
                }

                // The document-wise and exclusion outputs receive the combined rows as they are,
                // with no sign change or grouping.
                lstDocWise = lstDocwisesummary;
                lstExclusiondata = lstexclusiondata;
                List<Annexure1Summary> _Summary = new List<Annexure1Summary>();
                List<Annexure1Summary> lstB2C = new List<Annexure1Summary>();
                // When the supplier-wise list is empty, both the sign flip and the grouping are
                // skipped, and lstSupplWise receives an empty list.
                if (lstSupplywisesummary.Count > 0)
                {
                    // Flips signs in place on the row objects returned by the queries, before
                    // grouping, so that the later sums net these documents against invoices. Only
                    // credit notes whose business type is not RCM and debit notes whose business
                    // type is RCM are negated. For example, if SugamAmt yields 500 for a credit
                    // note's "500", the field becomes "-500".
                    lstSupplywisesummary.ForEach(x =>
                    {
                        if (x.DocumentType == "Credit Note" && x.NRBusinessType != "RCM")//CDNR
                        {
                            x.TotalInvoicevalue = Convert.ToString((SugamAmt(x.TotalInvoicevalue) * -1));
                            x.Totaltaxablevalue = Convert.ToString((SugamAmt(x.Totaltaxablevalue) * -1));
                            x.TotalIntegratedtax = Convert.ToString((SugamAmt(x.TotalIntegratedtax) * -1));
                            x.TotalCentraltax = Convert.ToString((SugamAmt(x.TotalCentraltax) * -1));
                            x.TotalStateUTtax = Convert.ToString((SugamAmt(x.TotalStateUTtax) * -1));
                            x.TotalCess = Convert.ToString((SugamAmt(x.TotalCess) * -1));
                        }
                        else if (x.DocumentType == "Debit Note" && x.NRBusinessType == "RCM")//CDN RCM
                        {
                            x.TotalInvoicevalue = Convert.ToString((SugamAmt(x.TotalInvoicevalue) * -1));
                            x.Totaltaxablevalue = Convert.ToString((SugamAmt(x.Totaltaxablevalue) * -1));
                            x.TotalIntegratedtax = Convert.ToString((SugamAmt(x.TotalIntegratedtax) * -1));
                            x.TotalCentraltax = Convert.ToString((SugamAmt(x.TotalCentraltax) * -1));
                            x.TotalStateUTtax = Convert.ToString((SugamAmt(x.TotalStateUTtax) * -1));
                            x.TotalCess = Convert.ToString((SugamAmt(x.TotalCess) * -1));
                        }
                    });
                    // DocumentType is not part of the key, so the invoices and notes of the same
                    // party and place of supply merge into one row. For example, taxable values
                    // 1000 and -200 give 800. Null or empty strings count as zero, while a
                    // non-numeric string throws and ends in the catch block. Every grouped row's
                    // count and amount fields are rebuilt from the group sums.
                    lstSupplywisesummary = lstSupplywisesummary.GroupBy(x => new
                    {
                        x.NRBusinessType,
                        x.Customervendor,
                        x.Customervendorname,
                        x.CustomerVendorCode,
                        x.PlaceofSupply,
                        x.GSTIN,
                        x.RecipientGSTINUIN,
                        x.GSTINPAN,
                        x.RecipientGSTINPAN,
                        x.EcommerceGSTIN,

                        x.OriginalCustomervendor,
                        x.OriginalCustomervendorname,
                        x.RevisedCustomervendor,
                        x.OriginalGSTIN,
                        x.RevisedGSTIN,
                        x.OriginalRecipientGSTINUIN
                    }).Select(y => new Annexure1TableSummary()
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
                        NoofInvoices = y.Sum(z => string.IsNullOrEmpty(z.NoofInvoices) ? 0 : Convert.ToInt32(z.NoofInvoices)).ToString(),
                        TotalInvoicevalue = y.Sum(z => string.IsNullOrEmpty(z.TotalInvoicevalue) ? 0 : Convert.ToDecimal(z.TotalInvoicevalue)).ToString(),
                        Totaltaxablevalue = y.Sum(z => string.IsNullOrEmpty(z.Totaltaxablevalue) ? 0 : Convert.ToDecimal(z.Totaltaxablevalue)).ToString(),
                        TotalIntegratedtax = y.Sum(z => string.IsNullOrEmpty(z.TotalIntegratedtax) ? 0 : Convert.ToDecimal(z.TotalIntegratedtax)).ToString(),
                        TotalCentraltax = y.Sum(z => string.IsNullOrEmpty(z.TotalCentraltax) ? 0 : Convert.ToDecimal(z.TotalCentraltax)).ToString(),
                        TotalStateUTtax = y.Sum(z => string.IsNullOrEmpty(z.TotalStateUTtax) ? 0 : Convert.ToDecimal(z.TotalStateUTtax)).ToString(),
                        TotalCess = y.Sum(z => string.IsNullOrEmpty(z.TotalCess) ? 0 : Convert.ToDecimal(z.TotalCess)).ToString(),

                        OriginalCustomervendor = y.Key.OriginalCustomervendor,
                        OriginalCustomervendorname = y.Key.OriginalCustomervendorname,
                        RevisedCustomervendor = y.Key.RevisedCustomervendor,
                        OriginalGSTIN = y.Key.OriginalGSTIN,
                        RevisedGSTIN = y.Key.RevisedGSTIN,
                        OriginalRecipientGSTINUIN = y.Key.OriginalRecipientGSTINUIN,

                    }).ToList();
                }

                // The supplier-wise output holds the grouped and netted rows.
                lstSupplWise = lstSupplywisesummary;
                // Applies the same sign rule as the supplier-wise list, this time to the summary
                // rows' TaxableValue and tax fields.
                lstSummary.ForEach(x =>
                {
                    if (x.DocumentType == "Credit Note" && x.NRBusinessType != "RCM")//CDNR
                    {
                        x.TaxableValue = Convert.ToString((SugamAmt(x.TaxableValue) * -1));
                        x.Integratedtax = Convert.ToString((SugamAmt(x.Integratedtax) * -1));
                        x.Centraltax = Convert.ToString((SugamAmt(x.Centraltax) * -1));
                        x.Statetax = Convert.ToString((SugamAmt(x.Statetax) * -1));
                        x.Cess = Convert.ToString((SugamAmt(x.Cess) * -1));
                    }
                    else if (x.DocumentType == "Debit Note" && x.NRBusinessType == "RCM")//CDN RCM
                    {
                        x.TaxableValue = Convert.ToString((SugamAmt(x.TaxableValue) * -1));
                        x.Integratedtax = Convert.ToString((SugamAmt(x.Integratedtax) * -1));
                        x.Centraltax = Convert.ToString((SugamAmt(x.Centraltax) * -1));
                        x.Statetax = Convert.ToString((SugamAmt(x.Statetax) * -1));
                        x.Cess = Convert.ToString((SugamAmt(x.Cess) * -1));
                    }
                });
                // The key keeps DocumentType, so credit notes remain as separate rows whose totals
                // are negative. Totaltaxablevalue is copied from the TaxableValue sum, and
                // StatetaxUTtax from the Statetax sum.
                lstSummary = lstSummary.GroupBy(x => new { x.NRBusinessType, x.DocumentType }).Select(z => new Annexure1Summary()
                {
                    NRBusinessType = z.Key.NRBusinessType,
                    DocumentType = z.Key.DocumentType,
                    NumberofRecords = z.Sum(k => string.IsNullOrEmpty(k.NumberofRecords) ? 0 : Convert.ToInt32(k.NumberofRecords)).ToString(),
                    NoofInvoices = z.Sum(k => string.IsNullOrEmpty(k.NoofInvoices) ? 0 : Convert.ToInt32(k.NoofInvoices)).ToString(),
                    TaxableValue = z.Sum(k => string.IsNullOrEmpty(k.TaxableValue) ? 0 : Convert.ToDecimal(k.TaxableValue)).ToString(),
                    Totaltaxablevalue = z.Sum(k => string.IsNullOrEmpty(k.TaxableValue) ? 0 : Convert.ToDecimal(k.TaxableValue)).ToString(),
                    Centraltax = z.Sum(k => string.IsNullOrEmpty(k.Centraltax) ? 0 : Convert.ToDecimal(k.Centraltax)).ToString(),
                    Statetax = z.Sum(k => string.IsNullOrEmpty(k.Statetax) ? 0 : Convert.ToDecimal(k.Statetax)).ToString(),
                    StatetaxUTtax = z.Sum(k => string.IsNullOrEmpty(k.Statetax) ? 0 : Convert.ToDecimal(k.Statetax)).ToString(),
                    Integratedtax = z.Sum(k => string.IsNullOrEmpty(k.Integratedtax) ? 0 : Convert.ToDecimal(k.Integratedtax)).ToString(),
                    Cess = z.Sum(k => string.IsNullOrEmpty(k.Cess) ? 0 : Convert.ToDecimal(k.Cess)).ToString(),
                }).ToList();

                // A fresh default instance supplies the field values for the placeholder rows
                // added when a section has no data.
                Annexure1Summary _objsummary = new Annexure1Summary();

                // Each B2C row becomes a section 3A row with SNO "1". NoofInvoices is filled from
                // NumberofRecords, and StateUTtax from Statetax.
                lstB2C = lstSummary.Where(x => x.NRBusinessType == "B2C").ToList();
                if (lstB2C.Count > 0)
                {
                    foreach (Annexure1Summary objb2c in lstB2C)
                    {
                        _Summary.Add(new Annexure1Summary()
                        {
                            bExpand = "false",
                            SNO = "1",
                            VType = objb2c.VType,
                            DocumentType = objb2c.DocumentType,
                            NoofInvoices = objb2c.NumberofRecords,
                            NumberofRecords = objb2c.NumberofRecords,
                            OutwardInwardSupplyType = "3A- Supplies to unregistered persons/consumers (B2C)",
                            TaxableValue = (objb2c.TaxableValue),
                            Totaltaxablevalue = (objb2c.TaxableValue),
                            Centraltax = objb2c.Centraltax,
                            Statetax = objb2c.Statetax,
                            StateUTtax = objb2c.Statetax,
                            Integratedtax = objb2c.Integratedtax,
                            Cess = objb2c.Cess,
                        });
                    }
                }
                else
                {
                    // The placeholder row makes section 3A appear even when there are no B2C rows.
                    _Summary.Add(new Annexure1Summary()
                    {
                        bExpand = "false",
                        SNO = "1",
                        NumberofRecords = _objsummary.NumberofRecords,
                        OutwardInwardSupplyType = "3A- Supplies to unregistered persons/consumers (B2C)",
                        TaxableValue = Convert.ToString(_objsummary.TaxableValue),
                        Centraltax = Convert.ToString(_objsummary.Centraltax),
                        Statetax = Convert.ToString(_objsummary.Statetax),
                        Integratedtax = Convert.ToString(_objsummary.Integratedtax),
                        Cess = Convert.ToString(_objsummary.Cess),
                    });

                }
                // lstB2C is reused here to hold the RCM rows. Each RCM row becomes a section 3H
                // row with SNO "2".
                lstB2C = lstSummary.Where(x => x.NRBusinessType == "RCM").ToList();
                if (lstB2C.Count > 0)
                {
                    foreach (Annexure1Summary objb2c in lstB2C)
                    {
                        _Summary.Add(new Annexure1Summary()
                        {
                            bExpand = "false",
                            SNO = "2",
                            VType = objb2c.VType,
                            DocumentType = objb2c.DocumentType,
                            NoofInvoices = objb2c.NumberofRecords,
                            NumberofRecords = objb2c.NumberofRecords,
                            OutwardInwardSupplyType = "3H- Inward supplies attracting reverse charge (RCM)",
                            TaxableValue = (objb2c.TaxableValue),
                            Totaltaxablevalue = (objb2c.TaxableValue),
                            Centraltax = objb2c.Centraltax,
                            Statetax = objb2c.Statetax,
                            StateUTtax = objb2c.Statetax,
                            Integratedtax = objb2c.Integratedtax,
                            Cess = objb2c.Cess,
                        });
                    }
                }
                else
                {
                    // The placeholder row makes section 3H appear even when there are no RCM rows.
                    _Summary.Add(new Annexure1Summary()
                    {
                        bExpand = "false",
                        SNO = "2",
                        NumberofRecords = _objsummary.NumberofRecords,
                        OutwardInwardSupplyType = "3H- Inward supplies attracting reverse charge (RCM)",
                        TaxableValue = Convert.ToString(_objsummary.TaxableValue),
                        Centraltax = Convert.ToString(_objsummary.Centraltax),
                        Statetax = Convert.ToString(_objsummary.Statetax),
                        Integratedtax = Convert.ToString(_objsummary.Integratedtax),
                        Cess = Convert.ToString(_objsummary.Cess),
                    });
                }
                // lstMainSummary receives the per-document-type rows before the final collapse, so
                // it has at least one row per section.
                lstMainSummary = _Summary;
                // Collapses the rows to exactly one per section, because each SNO is always paired
                // with the same section text. Counts that sum to zero or less become an empty
                // string, so a placeholder-only section shows a blank count. Amounts are formatted
                // with two decimals; for example, an invoice row of 800 and a credit-note row of
                // -200 give "600.00".
                _Summary = _Summary.GroupBy(x => new { x.SNO, x.OutwardInwardSupplyType }).Select(z => new Annexure1Summary()
                {
                    bExpand = "false",
                    SNO = z.Key.SNO,
                    OutwardInwardSupplyType = z.Key.OutwardInwardSupplyType,
                    NumberofRecords = z.Sum(k => string.IsNullOrEmpty(k.NumberofRecords) ? 0 : Convert.ToInt32(k.NumberofRecords)) <= 0 ? "" : z.Sum(k => string.IsNullOrEmpty(k.NumberofRecords) ? 0 : Convert.ToInt32(k.NumberofRecords)).ToString(),
                    NoofInvoices = z.Sum(k => string.IsNullOrEmpty(k.NoofInvoices) ? 0 : Convert.ToInt32(k.NoofInvoices)) <= 0 ? "" : z.Sum(k => string.IsNullOrEmpty(k.NoofInvoices) ? 0 : Convert.ToInt32(k.NoofInvoices)).ToString(),
                    TaxableValue = z.Sum(k => string.IsNullOrEmpty(k.TaxableValue) ? 0 : Convert.ToDecimal(k.TaxableValue)).ToString("F02"),
                    Totaltaxablevalue = z.Sum(k => string.IsNullOrEmpty(k.TaxableValue) ? 0 : Convert.ToDecimal(k.TaxableValue)).ToString("F02"),
                    Centraltax = z.Sum(k => string.IsNullOrEmpty(k.Centraltax) ? 0 : Convert.ToDecimal(k.Centraltax)).ToString("F02"),
                    Statetax = z.Sum(k => string.IsNullOrEmpty(k.Statetax) ? 0 : Convert.ToDecimal(k.Statetax)).ToString("F02"),
                    StateUTtax = z.Sum(k => string.IsNullOrEmpty(k.Statetax) ? 0 : Convert.ToDecimal(k.Statetax)).ToString("F02"),
                    Integratedtax = z.Sum(k => string.IsNullOrEmpty(k.Integratedtax) ? 0 : Convert.ToDecimal(k.Integratedtax)).ToString("F02"),
                    Cess = z.Sum(k => string.IsNullOrEmpty(k.Cess) ? 0 : Convert.ToDecimal(k.Cess)).ToString("F02"),
                }).ToList();

                // On success the headline table holds exactly two rows, SNO "1" for 3A and SNO "2"
                // for 3H.
                tbl_Summary = _Summary;
            }
            catch (Exception ex)
            {
                // Any exception, such as a non-numeric amount string or a null tuple item reaching
                // Concat, is logged by message and returns false. Outputs assigned before the
                // exception keep their new values.
                FConvert.LogFile("NorvaRaBL.log", DateTime.Now.ToString() + "[NewGSTReturnsBLW] LoadSahajAnnexure1Data : " + ex.Message);
                return false;
            }
            return true;
        }
        #endregion
    }
}
