/*
 * Builds the inward-supplies summary for the normal annexure-2 screen. It merges two result sets
 * from the data layer, fixes the sign of credit and debit notes, groups supplier-wise totals and
 * lays out a fixed table of summary rows. LoadNormalAnnexure2Data fetches ordinary data and
 * return-period data from BLNewGSTReturn, concatenates their five lists, hands four of them back
 * through ref parameters and returns the laid-out table. SumISD totals the ISD rows for one column
 * of that table. Notes must be negated before the grouping and before SumISD, since both add the
 * already signed values.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Focus.Common.DataStructs;
using DradeVel.BL;
using DradeVel.DataStructs;
using Newtonsoft.Json;
using SetLog = TelsaRix.Schema.SetLog;

namespace DradeVel.IXVEBEX
{
    public partial class NewGSTReturnsBLW
    {
        /// <summary>
        /// Returns the 24-row summary table, or null when either data call gives nothing usable or
        /// any step throws. Through ref it also hands back: lstTableSummary as the raw
        /// concatenation of Item1 from both calls, tbl_Summary as the summary rows after debit
        /// notes are negated, lstExclusiondata as the merged exclusions, lstDocWise as the merged
        /// document-type rows, and lstSupplWise as the grouped supplier totals. On a null return,
        /// lstTableSummary may already hold the first call's rows, while the other ref outputs keep
        /// whatever the caller passed in.
        /// </summary>
        public List<Annexure1Summary> LoadNormalAnnexure2Data(int iCompId, StatuatoryReturns _Statuatoryreturns, ref List<Annexure1Summary> tbl_Summary, ref List<ExclusionData> lstExclusiondata, ref List<Annexure1TableSummary> lstDocWise, ref List<Annexure1TableSummary> lstSupplWise, ref List<Annexure1TableSummary> lstTableSummary, ref string sError)
        {
            try
            {
                BLNewGSTReturn objBLNewGSTReturn = new BLNewGSTReturn();
                // objrcorddetails is created here and none of its fields is assigned in this
                // method. Every table row built from it, which is all rows except the ISD row,
                // therefore carries the values a new Annexure1Summary starts with.
                Annexure1Summary objrcorddetails = new Annexure1Summary();
                List<Annexure1TableSummary> lstTableDtls = new List<Annexure1TableSummary>();
                List<Annexure1TableSummary> lstDocTypwise = new List<Annexure1TableSummary>();
                Annexure1Summary objResult = new Annexure1Summary();
                List<Annexure1Summary> lstSummary = new List<Annexure1Summary>();
                List<ExclusionData> lstExcldata = new List<ExclusionData>();
                // sMsg receives the data layer's message by ref. It is only read by the log lines
                // on the null paths.
                string sMsg = string.Empty;

                //GST2::Packaging1.2:: Added additional params 
                // API Changehandling :: Pass additional parameter part of API change handling 
                var objResult1 = objBLNewGSTReturn.GetANX1ANX2Data(iCompId, 2, 2, 0, _Statuatoryreturns.iTypeofTaxpayers,
                    _Statuatoryreturns.iTag, _Statuatoryreturns.iTagMasterId, _Statuatoryreturns.iFromDate.ToString() + " and " + _Statuatoryreturns.iToDate.ToString(), _Statuatoryreturns.iPrefPOSCode, _Statuatoryreturns.iShipAddIsASeperateMaster, ref sMsg);   //added

                // The call above passes the period as one string, the from and to values joined by
                // " and ", along with the taxpayer type, tag, tag master, preferred
                // place-of-supply code and ship-address flag from _Statuatoryreturns. A null
                // result is logged with whatever sMsg holds, and the method returns null without
                // setting sError.
                if (objResult1 !=null)
                {
                    // The tuple counts as usable if any one of the first three lists is non-null;
                    // Item4 and Item5 are not checked here.
                    if (objResult1.Item1 != null || objResult1.Item2 != null || objResult1.Item3 != null)
                    {
                        // lstTableSummary is the ref parameter itself, so the caller sees the
                        // first call's rows even if a later step returns null.
                        lstTableSummary = objResult1.Item1;
                        lstExcldata = objResult1.Item2;
                        lstSummary = objResult1.Item3;
                        lstTableDtls = objResult1.Item4;
                        lstDocTypwise = objResult1.Item5;
                    }
                    else
                    {
                        // This and the other early-exit log lines write identical text apart from
                        // sMsg, so only that message tells the failing call and case apart.
                        FConvert.LogFile("NorvaRaBL.log", DateTime.Now.ToString() + " [NewGSTReturnsBLW] : LoadNormalAnnexure2Data : " + sMsg);
                        return null;
                    }
                }
                else
                {
                    FConvert.LogFile("NorvaRaBL.log", DateTime.Now.ToString() + " [NewGSTReturnsBLW] : LoadNormalAnnexure2Data : " + sMsg);
                    return null;
                }
                // Both are cleared so the second call's result and message are not mixed with the
                // first call's.
                objResult1 = null;
                sMsg = string.Empty;

                // The second call takes the same argument list but reads the returns-period data.
                // Its five lists are appended after the first call's, in the same order.
                objResult1 = objBLNewGSTReturn.GetANX1ANX2ReturnsData(iCompId, 2, 2, 0, _Statuatoryreturns.iTypeofTaxpayers,
                    _Statuatoryreturns.iTag, _Statuatoryreturns.iTagMasterId, _Statuatoryreturns.iFromDate.ToString() + " and " + _Statuatoryreturns.iToDate.ToString(), _Statuatoryreturns.iPrefPOSCode, _Statuatoryreturns.iShipAddIsASeperateMaster, ref sMsg);   //added

                if (objResult1 != null)
                {
                    if (objResult1.Item1 != null || objResult1.Item2 != null || objResult1.Item3 != null)
                    {
                        // Concat keeps the first call's rows ahead of the second's.
                        // Enumerable.Concat throws ArgumentNullException if either list is null,
                        // which sends the whole load to the catch with sError set.
                        lstTableSummary = lstTableSummary.Concat(objResult1.Item1).ToList();
                        lstExcldata = lstExcldata.Concat(objResult1.Item2).ToList();
                        lstSummary = lstSummary.Concat(objResult1.Item3).ToList();
                        lstTableDtls = lstTableDtls.Concat(objResult1.Item4).ToList();
                        lstDocTypwise = lstDocTypwise.Concat(objResult1.Item5).ToList();
                    }
                    else
                    {
                        FConvert.LogFile("NorvaRaBL.log", DateTime.Now.ToString() + " [NewGSTReturnsBLW] : LoadNormalAnnexure2Data : " + sMsg);
                        return null;
                    }
                }
                else
                {
                    FConvert.LogFile("NorvaRaBL.log", DateTime.Now.ToString() + " [NewGSTReturnsBLW] : LoadNormalAnnexure2Data : " + sMsg);
                    return null;
                }
                // Negation and grouping run only when the merged supplier-wise list has rows;
                // otherwise lstSupplWise receives the empty list as is.
                if (lstTableDtls.Count > 0)
                {
                    // ForEach changes the row objects in place, so the grouping below adds up the
                    // already signed values.
                    lstTableDtls.ForEach(x =>
                    {
                        // Credit notes are negated for every business type outside the six listed
                        // (PurB2B, RCM, IMPS, IMPG, IMPGSEZ, ISD); for those six, debit notes are
                        // negated instead by the branch below. Six amount columns flip, and
                        // NoofInvoices stays positive. For example, a credit note of 200 under any
                        // other type becomes -200, and a debit note of 200 under RCM also becomes
                        // -200. All other document types keep their sign.
                        if (x.DocumentType == "Credit Note" && (x.NRBusinessType != "PurB2B" && x.NRBusinessType != "RCM" && x.NRBusinessType != "IMPS" && x.NRBusinessType != "IMPG" && x.NRBusinessType != "IMPGSEZ" && x.NRBusinessType != "ISD"))
                        {
                            // A null or empty string counts as 0; a non-numeric one throws. Such a
                            // throw lands in the catch, so the whole load returns null with sError
                            // set.
                            x.TotalInvoicevalue = Convert.ToString(SugamAmt(x.TotalInvoicevalue) * -1);
                            x.Totaltaxablevalue = Convert.ToString(SugamAmt(x.Totaltaxablevalue) * -1);
                            x.TotalIntegratedtax = Convert.ToString(SugamAmt(x.TotalIntegratedtax) * -1);
                            x.TotalCentraltax = Convert.ToString(SugamAmt(x.TotalCentraltax) * -1);
                            x.TotalStateUTtax = Convert.ToString(SugamAmt(x.TotalStateUTtax) * -1);
                            x.TotalCess = Convert.ToString(SugamAmt(x.TotalCess) * -1);
                        }
                        else if (x.DocumentType == "Debit Note" && (x.NRBusinessType == "PurB2B" || x.NRBusinessType == "RCM" || x.NRBusinessType == "IMPS" || x.NRBusinessType == "IMPG" || x.NRBusinessType == "IMPGSEZ" || x.NRBusinessType == "ISD"))
                        {
                            x.TotalInvoicevalue = Convert.ToString(SugamAmt(x.TotalInvoicevalue) * -1);
                            x.Totaltaxablevalue = Convert.ToString(SugamAmt(x.Totaltaxablevalue) * -1);
                            x.TotalIntegratedtax = Convert.ToString(SugamAmt(x.TotalIntegratedtax) * -1);
                            x.TotalCentraltax = Convert.ToString(SugamAmt(x.TotalCentraltax) * -1);
                            x.TotalStateUTtax = Convert.ToString(SugamAmt(x.TotalStateUTtax) * -1);
                            x.TotalCess = Convert.ToString(SugamAmt(x.TotalCess) * -1);
                        }
                    });
                    // Rows are grouped on 14 party, GSTIN and place fields. DocumentType is not in
                    // the key, so invoices and notes for the same party net against each other: an
                    // invoice of 1000 and a negated credit note of -200 give one row with
                    // TotalInvoicevalue 800 and NoofInvoices 2. Key strings compare exactly, so
                    // null versus empty, or a difference in case, makes separate groups. Empty
                    // values count as 0. NoofInvoices must parse as an int and the amounts as
                    // decimals in the current culture, or the conversion throws into the catch.
                    lstTableDtls = lstTableDtls.GroupBy(x => new { x.NRBusinessType, x.Customervendor, x.Customervendorname, x.CustomerVendorCode, x.PlaceofSupply, x.GSTIN, x.RecipientGSTINUIN, x.EcommerceGSTIN, x.OriginalCustomervendor, x.OriginalCustomervendorname, x.RevisedCustomervendor, x.OriginalGSTIN, x.RevisedGSTIN, x.OriginalRecipientGSTINUIN }).Select(y => new Annexure1TableSummary
                    {
                        NRBusinessType = y.Key.NRBusinessType,
                        Customervendor = y.Key.Customervendor,
                        Customervendorname = y.Key.Customervendorname,
                        CustomerVendorCode = y.Key.CustomerVendorCode,
                        PlaceofSupply = y.Key.PlaceofSupply,
                        GSTIN = y.Key.GSTIN,
                        RecipientGSTINUIN = y.Key.RecipientGSTINUIN,
                        EcommerceGSTIN = y.Key.EcommerceGSTIN,
                        NoofInvoices = Convert.ToString(y.Sum(z => string.IsNullOrEmpty(z.NoofInvoices) ? 0 : Convert.ToInt32(z.NoofInvoices))),
                        TotalInvoicevalue = Convert.ToString(y.Sum(z => string.IsNullOrEmpty(z.TotalInvoicevalue) ? 0.00M : Convert.ToDecimal(z.TotalInvoicevalue))),
                        Totaltaxablevalue = Convert.ToString(y.Sum(z => string.IsNullOrEmpty(z.Totaltaxablevalue) ? 0.00M : Convert.ToDecimal(z.Totaltaxablevalue))),
                        TotalIntegratedtax = Convert.ToString(y.Sum(z => string.IsNullOrEmpty(z.TotalIntegratedtax) ? 0.00M : Convert.ToDecimal(z.TotalIntegratedtax))),
                        TotalCentraltax = Convert.ToString(y.Sum(z => string.IsNullOrEmpty(z.TotalCentraltax) ? 0.00M : Convert.ToDecimal(z.TotalCentraltax))),
                        TotalStateUTtax = Convert.ToString(y.Sum(z => string.IsNullOrEmpty(z.TotalStateUTtax) ? 0.00M : Convert.ToDecimal(z.TotalStateUTtax))),
                        TotalCess = Convert.ToString(y.Sum(z => string.IsNullOrEmpty(z.TotalCess) ? 0.00M : Convert.ToDecimal(z.TotalCess))),
                        OriginalCustomervendor = y.Key.OriginalCustomervendor,
                        OriginalCustomervendorname = y.Key.OriginalCustomervendorname,
                        RevisedCustomervendor = y.Key.RevisedCustomervendor,
                        OriginalGSTIN = y.Key.OriginalGSTIN,
                        RevisedGSTIN = y.Key.RevisedGSTIN,
                        OriginalRecipientGSTINUIN = y.Key.OriginalRecipientGSTINUIN
                    }).ToList();
                }
                // These three ref outputs are set only here, after the grouping. lstDocWise
                // receives the merged document-type rows with no negation or grouping.
                lstExclusiondata = lstExcldata;
                lstDocWise = lstDocTypwise;
                lstSupplWise = lstTableDtls;

                // Every debit note in the summary list is negated in five amount columns whatever
                // its business type, unlike the supplier-wise rule above. NumberofRecords and
                // Totaltax are left untouched. This runs before SumISD reads the list, so ISD
                // debit notes reduce the ISD totals.
                lstSummary.ForEach(x =>
                {
                    if (x.DocumentType == "Debit Note")
                    {
                        x.TaxableValue = Convert.ToString(SugamAmt(x.TaxableValue) * -1);
                        x.Integratedtax = Convert.ToString(SugamAmt(x.Integratedtax) * -1);
                        x.Centraltax = Convert.ToString(SugamAmt(x.Centraltax) * -1);
                        x.Statetax = Convert.ToString(SugamAmt(x.Statetax) * -1);
                        x.Cess = Convert.ToString(SugamAmt(x.Cess) * -1);
                    }
                });
                // tbl_Summary refers to the same list object as lstSummary, not a copy.
                tbl_Summary = lstSummary;
                // The returned table always has 24 rows in a fixed order: four sections each made
                // of a heading, Accepted, Rejected, Pending and Sub-total row, then ISD row 5,
                // then gross ITC available, rejected and pending. Row 5 is the only row computed
                // from loaded data. When lstSummary has at least one ISD row, each column is
                // SumISD of that column, and Totaltax adds the central, state, integrated and cess
                // totals as decimals, for example 90 + 90 + 0 + 10 = 190. With no ISD row, every
                // column of row 5 is an empty string.
                List<Annexure1Summary> lsttbl_Summary_Table1 = new List<Annexure1Summary>()
                {
                    new Annexure1Summary
                    {
                        // SNO marks the layout: 1 to 4 head the four sections, a, b and c label
                        // Accepted, Rejected and Pending beneath each, and an empty SNO marks
                        // sub-total and gross rows.
                        SNO = "1",
                        NumberofRecords = objrcorddetails.NumberofRecords,
                        Typeofinwardsupplies = "3A-(3B) - Supplies from registered persons (B2B) - (From table 3B of ANX-1)",
                        TaxableValue = Convert.ToString(objrcorddetails.TaxableValue),
                        Totaltax = Convert.ToString(objrcorddetails.Totaltax),
                        Centraltax = Convert.ToString(objrcorddetails.Centraltax),
                        Statetax = Convert.ToString(objrcorddetails.Statetax),
                        Integratedtax = Convert.ToString(objrcorddetails.Integratedtax),
                        Cess = Convert.ToString(objrcorddetails.Cess)
                    },
                    new Annexure1Summary
                    {
                        SNO = "a",
                        NumberofRecords = objrcorddetails.NumberofRecords,
                        Typeofinwardsupplies = "Accepted",
                        TaxableValue =Convert.ToString(objrcorddetails.TaxableValue),
                        Totaltax = Convert.ToString(objrcorddetails.Totaltax),
                        Centraltax = Convert.ToString(objrcorddetails.Centraltax),
                        Statetax = Convert.ToString(objrcorddetails.Statetax),
                        Integratedtax = Convert.ToString(objrcorddetails.Integratedtax),
                            Cess = Convert.ToString(objrcorddetails.Cess)},
                    new Annexure1Summary
                    {
                        SNO = "b",
                        NumberofRecords = objrcorddetails.NumberofRecords,
                        Typeofinwardsupplies = "Rejected",
                        TaxableValue = Convert.ToString(objrcorddetails.TaxableValue),
                        Totaltax = Convert.ToString(objrcorddetails.Totaltax),
                        Centraltax = Convert.ToString(objrcorddetails.Centraltax),
                        Statetax = Convert.ToString(objrcorddetails.Statetax),
                        Integratedtax = Convert.ToString(objrcorddetails.Integratedtax),
                        Cess = Convert.ToString(objrcorddetails.Cess)},
                    new Annexure1Summary
                    {
                        SNO = "c",
                        NumberofRecords = objrcorddetails.NumberofRecords,
                        Typeofinwardsupplies = "Pending",
                        TaxableValue = Convert.ToString(objrcorddetails.TaxableValue),
                        Totaltax = Convert.ToString(objrcorddetails.Totaltax),
                        Centraltax = Convert.ToString(objrcorddetails.Centraltax),
                        Statetax = Convert.ToString(objrcorddetails.Statetax),
                        Integratedtax = Convert.ToString(objrcorddetails.Integratedtax),
                        Cess = Convert.ToString(objrcorddetails.Cess)
                    },
                    new Annexure1Summary
                    {
                        SNO = "",
                        NumberofRecords = objrcorddetails.NumberofRecords,
                        Typeofinwardsupplies = "Sub-total",
                        TaxableValue = Convert.ToString(objrcorddetails.TaxableValue),
                        Totaltax = Convert.ToString(objrcorddetails.Totaltax),
                        Centraltax = Convert.ToString(objrcorddetails.Centraltax),
                        Statetax = Convert.ToString(objrcorddetails.Statetax),
                        Integratedtax = Convert.ToString(objrcorddetails.Integratedtax),
                        Cess = Convert.ToString(objrcorddetails.Cess)},
                    new Annexure1Summary
                    {
                        SNO = "2",
                        NumberofRecords = objrcorddetails.NumberofRecords,
                        Typeofinwardsupplies = "3A-(3E) - Supplies from SEZ with payment - (From table 3k of ANX-1)",
                        TaxableValue = Convert.ToString(objrcorddetails.TaxableValue),
                        Totaltax = Convert.ToString(objrcorddetails.Totaltax),
                        Centraltax = Convert.ToString(objrcorddetails.Centraltax),
                        Statetax = Convert.ToString(objrcorddetails.Statetax),
                        Integratedtax = Convert.ToString(objrcorddetails.Integratedtax),
                        Cess = Convert.ToString(objrcorddetails.Cess)},
                    new Annexure1Summary
                    {
                        SNO = "a",
                        NumberofRecords = objrcorddetails.NumberofRecords,
                        Typeofinwardsupplies = "Accepted",
                        TaxableValue = Convert.ToString(objrcorddetails.TaxableValue) ,
                        Totaltax = Convert.ToString(objrcorddetails.Totaltax),
                        Centraltax = Convert.ToString(objrcorddetails.Centraltax),
                        Statetax = Convert.ToString(objrcorddetails.Statetax),
                        Integratedtax = Convert.ToString(objrcorddetails.Integratedtax),
                        Cess = Convert.ToString(objrcorddetails.Cess)},
                    new Annexure1Summary
                    {
                        SNO = "b",
                        NumberofRecords = objrcorddetails.NumberofRecords,
                        Typeofinwardsupplies = "Rejected",
                        TaxableValue = Convert.ToString(objrcorddetails.TaxableValue) ,
                        Totaltax = Convert.ToString(objrcorddetails.Totaltax),
                        Centraltax = Convert.ToString(objrcorddetails.Centraltax),
                        Statetax = Convert.ToString(objrcorddetails.Statetax),
                        Integratedtax = Convert.ToString(objrcorddetails.Integratedtax),
                        Cess = Convert.ToString(objrcorddetails.Cess)},
                    new Annexure1Summary
                    {
                        SNO = "c",
                        NumberofRecords = objrcorddetails.NumberofRecords,
                        Typeofinwardsupplies = "Pending",
                        TaxableValue = Convert.ToString(objrcorddetails.TaxableValue) ,
                        Totaltax = Convert.ToString(objrcorddetails.Totaltax),
                        Centraltax = Convert.ToString(objrcorddetails.Centraltax),
                        Statetax = Convert.ToString(objrcorddetails.Statetax),
                        Integratedtax = Convert.ToString(objrcorddetails.Integratedtax),
                        Cess = Convert.ToString(objrcorddetails.Cess)},
                    new Annexure1Summary
                    {
                        SNO = "",
                        NumberofRecords = objrcorddetails.NumberofRecords,
                        Typeofinwardsupplies = "Sub-total",
                        TaxableValue = Convert.ToString(objrcorddetails.TaxableValue) ,
                        Totaltax = Convert.ToString(objrcorddetails.Totaltax),
                        Centraltax = Convert.ToString(objrcorddetails.Centraltax),
                        Statetax = Convert.ToString(objrcorddetails.Statetax),
                        Integratedtax = Convert.ToString(objrcorddetails.Integratedtax),
                        Cess = Convert.ToString(objrcorddetails.Cess)},
                    new Annexure1Summary
                    {
                        SNO = "3",
                        NumberofRecords = objrcorddetails.NumberofRecords,
                        Typeofinwardsupplies = "3A-(3F) - Supplies from SEZ without payment - (From table 3k of ANX-1)",
                        TaxableValue = Convert.ToString(objrcorddetails.TaxableValue) ,
                        Totaltax = Convert.ToString(objrcorddetails.Totaltax),
                        Centraltax = Convert.ToString(objrcorddetails.Centraltax),
                        Statetax = Convert.ToString(objrcorddetails.Statetax),
                        Integratedtax = Convert.ToString(objrcorddetails.Integratedtax),
                        Cess = Convert.ToString(objrcorddetails.Cess)},
                    new Annexure1Summary
                    {
                        SNO = "a",
                        NumberofRecords = objrcorddetails.NumberofRecords,
                        Typeofinwardsupplies = "Accepted",
                        TaxableValue = Convert.ToString(objrcorddetails.TaxableValue),
                        Totaltax = Convert.ToString(objrcorddetails.Totaltax),
                        Centraltax = Convert.ToString(objrcorddetails.Centraltax),
                        Statetax = Convert.ToString(objrcorddetails.Statetax),
                        Integratedtax = Convert.ToString(objrcorddetails.Integratedtax),
                        Cess = Convert.ToString(objrcorddetails.Cess)},
                    new Annexure1Summary
                    {
                        SNO = "b",
                        NumberofRecords = objrcorddetails.NumberofRecords,
                        Typeofinwardsupplies = "Rejected",
                        TaxableValue = Convert.ToString(objrcorddetails.TaxableValue) ,
                        Totaltax = Convert.ToString(objrcorddetails.Totaltax),
                        Centraltax = Convert.ToString(objrcorddetails.Centraltax),
                        Statetax = Convert.ToString(objrcorddetails.Statetax),
                        Integratedtax = Convert.ToString(objrcorddetails.Integratedtax),
                        Cess = Convert.ToString(objrcorddetails.Cess)},
                    new Annexure1Summary
                    {
                        SNO = "c",
                        NumberofRecords = objrcorddetails.NumberofRecords,
                        Typeofinwardsupplies = "Pending",
                        TaxableValue = Convert.ToString(objrcorddetails.TaxableValue) ,
                        Totaltax = Convert.ToString(objrcorddetails.Totaltax),
                        Centraltax = Convert.ToString(objrcorddetails.Centraltax),
                        Statetax = Convert.ToString(objrcorddetails.Statetax),
                        Integratedtax = Convert.ToString(objrcorddetails.Integratedtax),
                        Cess = Convert.ToString(objrcorddetails.Cess)},
                    new Annexure1Summary
                    {
                        SNO = "",
                        NumberofRecords = objrcorddetails.NumberofRecords,
                        Typeofinwardsupplies = "Sub-total",
                        TaxableValue =Convert.ToString(objrcorddetails.TaxableValue) ,
                        Totaltax = Convert.ToString(objrcorddetails.Totaltax),
                        Centraltax = Convert.ToString(objrcorddetails.Centraltax),
                        Statetax = Convert.ToString(objrcorddetails.Statetax),
                        Integratedtax = Convert.ToString(objrcorddetails.Integratedtax),
                        Cess = Convert.ToString(objrcorddetails.Cess)},
                    new Annexure1Summary
                    {
                        SNO = "4",
                        NumberofRecords = objrcorddetails.NumberofRecords,
                        Typeofinwardsupplies = "3A-(3G) - Deemed exports (DE) - (From table 3G of ANX-1)",
                        TaxableValue = Convert.ToString(objrcorddetails.TaxableValue),
                        Totaltax = Convert.ToString(objrcorddetails.Totaltax),
                        Centraltax = Convert.ToString(objrcorddetails.Centraltax),
                        Statetax = Convert.ToString(objrcorddetails.Statetax),
                        Integratedtax = Convert.ToString(objrcorddetails.Integratedtax),
                        Cess = Convert.ToString(objrcorddetails.Cess)},
                    new Annexure1Summary
                    {
                        SNO = "a",
                        NumberofRecords = objrcorddetails.NumberofRecords,
                        Typeofinwardsupplies = "Accepted",
                        TaxableValue = Convert.ToString(objrcorddetails.TaxableValue) ,
                        Totaltax = Convert.ToString(objrcorddetails.Totaltax),
                        Centraltax = Convert.ToString(objrcorddetails.Centraltax),
                        Statetax = Convert.ToString(objrcorddetails.Statetax),
                        Integratedtax = Convert.ToString(objrcorddetails.Integratedtax),
                        Cess = Convert.ToString(objrcorddetails.Cess)},
                    new Annexure1Summary
                    {
                        SNO = "b",
                        NumberofRecords = objrcorddetails.NumberofRecords,
                        Typeofinwardsupplies = "Rejected",
                        TaxableValue = Convert.ToString(objrcorddetails.TaxableValue) ,
                        Totaltax = Convert.ToString(objrcorddetails.Totaltax),
                        Centraltax = Convert.ToString(objrcorddetails.Centraltax),
                        Statetax = Convert.ToString(objrcorddetails.Statetax),
                        Integratedtax = Convert.ToString(objrcorddetails.Integratedtax),
                        Cess = Convert.ToString(objrcorddetails.Cess)},
                    new Annexure1Summary
                    {
                        SNO = "c",
                        NumberofRecords = objrcorddetails.NumberofRecords,
                        Typeofinwardsupplies = "Pending",
                        TaxableValue = Convert.ToString(objrcorddetails.TaxableValue) ,
                        Totaltax = Convert.ToString(objrcorddetails.Totaltax),
                        Centraltax = Convert.ToString(objrcorddetails.Centraltax),
                        Statetax = Convert.ToString(objrcorddetails.Statetax),
                        Integratedtax = Convert.ToString(objrcorddetails.Integratedtax),
                        Cess = Convert.ToString(objrcorddetails.Cess)},
                    new Annexure1Summary
                    {
                        SNO = "",
                        NumberofRecords = objrcorddetails.NumberofRecords,
                        Typeofinwardsupplies = "Sub-total",
                        TaxableValue = Convert.ToString(objrcorddetails.TaxableValue) ,
                        Totaltax = Convert.ToString(objrcorddetails.Totaltax),
                        Centraltax = Convert.ToString(objrcorddetails.Centraltax),
                        Statetax =Convert.ToString(objrcorddetails.Statetax),
                        Integratedtax = Convert.ToString(objrcorddetails.Integratedtax),
                        Cess = Convert.ToString(objrcorddetails.Cess)},
                    new Annexure1Summary
                    {
                        SNO = "5",
                        //GST2 R2.2 I-1 Modification Start
                        NumberofRecords =Convert.ToString(lstSummary.Where(x => x.NRBusinessType == "ISD").Count() > 0 ? SumISD(lstSummary, x => x.NumberofRecords) : ""),
                        Typeofinwardsupplies = "ISD credits received (ISDC)",
                        TaxableValue = Convert.ToString(lstSummary.Where(x => x.NRBusinessType == "ISD").Count() > 0 ? SumISD(lstSummary, x => x.TaxableValue) : ""),
                        Totaltax = Convert.ToString(lstSummary.Where(x => x.NRBusinessType == "ISD").Count() > 0 ? Convert.ToString(Convert.ToDecimal(SumISD(lstSummary, x => x.Centraltax)) + Convert.ToDecimal(SumISD(lstSummary, x => x.Statetax)) + Convert.ToDecimal(SumISD(lstSummary, x => x.Integratedtax)) + Convert.ToDecimal(SumISD(lstSummary, x => x.Cess))) : ""),
                        Centraltax = Convert.ToString(lstSummary.Where(x => x.NRBusinessType == "ISD").Count() > 0 ? SumISD(lstSummary, x => x.Centraltax) : ""),
                        Statetax =Convert.ToString(lstSummary.Where(x => x.NRBusinessType == "ISD").Count() > 0 ?  SumISD(lstSummary, x => x.Statetax) : ""),
                        Integratedtax = Convert.ToString(lstSummary.Where(x => x.NRBusinessType == "ISD").Count() > 0 ? SumISD(lstSummary, x => x.Integratedtax) : ""),
                        Cess = Convert.ToString(lstSummary.Where(x => x.NRBusinessType == "ISD").Count() > 0 ? SumISD(lstSummary, x => x.Cess) : "")
                        //GST2 R2.2 I-1 Modification End
                    },
                    new Annexure1Summary
                    {
                        SNO = "",
                        NumberofRecords = objrcorddetails.NumberofRecords ,
                        Typeofinwardsupplies = "Gross ITC available [1a + 2a + 3a + 4a]",
                        TaxableValue = Convert.ToString(objrcorddetails.TaxableValue),
                        Totaltax = Convert.ToString(objrcorddetails.Totaltax),
                        Centraltax = Convert.ToString(objrcorddetails.Centraltax),
                        Statetax = Convert.ToString(objrcorddetails.Statetax),
                        Integratedtax = Convert.ToString(objrcorddetails.Integratedtax),
                        Cess = Convert.ToString(objrcorddetails.Cess)},
                    new Annexure1Summary
                    {
                        SNO = "",
                        NumberofRecords = objrcorddetails.NumberofRecords ,
                        Typeofinwardsupplies = "Gross ITC rejected [1b + 2b + 3b + 4b]",
                        TaxableValue = Convert.ToString(objrcorddetails.TaxableValue),
                        Totaltax = Convert.ToString(objrcorddetails.Totaltax),
                        Centraltax = Convert.ToString(objrcorddetails.Centraltax),
                        Statetax = Convert.ToString(objrcorddetails.Statetax),
                        Integratedtax = Convert.ToString(objrcorddetails.Integratedtax),
                        Cess = Convert.ToString(objrcorddetails.Cess)
                    },
                            new Annexure1Summary
                    {
                        SNO = "",
                        NumberofRecords = objrcorddetails.NumberofRecords ,
                        Typeofinwardsupplies = "Gross ITC pending [1c + 2c + 3c + 4c]",
                        TaxableValue = Convert.ToString(objrcorddetails.TaxableValue),
                        Totaltax = Convert.ToString(objrcorddetails.Totaltax),
                        Centraltax = Convert.ToString(objrcorddetails.Centraltax),
                        Statetax = Convert.ToString(objrcorddetails.Statetax),
                        Integratedtax = Convert.ToString(objrcorddetails.Integratedtax),
                        Cess = Convert.ToString(objrcorddetails.Cess)
                    }
                };

                // The returned list is separate from tbl_Summary; the signed detail rows reach the
                // caller only through the ref parameters.
                return lsttbl_Summary_Table1;
            }
            catch (Exception ex)
            {
                // Any exception from the data calls, the amount conversions or the grouping ends
                // here. The message goes to the log and into sError, which no other path writes.
                SetLog.Log("DradeVelUI", DateTime.Now.ToString() + "[frmNormalAnnexure2]LoadNormalAnnexure2Data  :" + ex.Message);
                sError = ex.Message.ToString();
                return null;
            }
        }

        /// <summary>
        /// Totals one column over the rows whose NRBusinessType is exactly "ISD". With exactly one
        /// such row, the selected string is returned unchanged, including its format or a null or
        /// empty value. Otherwise the values are summed as decimals, with null or empty counted as
        /// 0. Example: Centraltax values "100.50" and "" give "100.50", and NumberofRecords "3" and
        /// "2" give "5". With no ISD rows the sum is 0, but the table code calls this only when an
        /// ISD row exists.
        /// </summary>
        private static string SumISD(List<Annexure1Summary> lstSummary, Func<Annexure1Summary, string> selector)
        {
            List<Annexure1Summary> lstISD = lstSummary.Where(x => x.NRBusinessType == "ISD").ToList();
            // The single-row shortcut skips decimal parsing, so a lone non-numeric value passes
            // through as text. With two or more rows, any such value makes Convert.ToDecimal throw
            // FormatException.
            if (lstISD.Count == 1)
                return Convert.ToString(selector(lstISD[0]));
            // The selector runs twice per row, once for the emptiness test and once for the
            // conversion. Decimal addition keeps the larger scale, so "1.50" plus "2" yields
            // "3.50".
            return Convert.ToString(lstISD.Sum(z => string.IsNullOrEmpty(selector(z)) ? 0.00M : Convert.ToDecimal(selector(z))));
        }
    }
}
