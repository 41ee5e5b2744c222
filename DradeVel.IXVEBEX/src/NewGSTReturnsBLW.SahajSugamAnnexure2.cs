/*
 * Builds the Annexure-2 inward-supplies result for one company and return period by pulling rows
 * from two BLNewGSTReturn queries, merging them, and handing the merged lists back through the ref
 * parameters. The first query (GetANX1ANX2Data) seeds every list and the second
 * (GetANX1ANX2ReturnsData) is appended to it, so the two calls must run in this order. Before the
 * lists leave, credit and debit note amounts are sign-flipped by document type and business type,
 * and the supplier-wise list is collapsed to one row per party. The returned value is only a fixed
 * eight-row template, and the computed figures travel through the ref lists.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using DradeVel.BL;
using DradeVel.DataStructs;
using Focus.GSTN.API;
using TelsaRix.Schema;
using Focus.TranSettings.BL;
using Focus.TranSettings.DataStructs;
using Focus.Masters.BL;
using Focus.Masters.DataStructs;
using Focus.Transactions.BL;
using Focus.Transactions.DataStructs;
using Focus.Common.DataStructs;
using Newtonsoft.Json;
using System.Web;
using System.Text.RegularExpressions;


namespace DradeVel.IXVEBEX
{
    public partial class NewGSTReturnsBLW
    {
        /// <summary>
        /// The caller can get three outcomes. Success returns the eight-row template. An empty list
        /// comes back when the first query gives nothing usable or any exception is thrown. Null
        /// comes back when the second query fails. On a null return lstTableSummary already holds
        /// the first query's rows, while lstDocWise, lstExclusiondata, lstSupplWise and tbl_Summary
        /// keep whatever the caller passed in.
        /// </summary>
        public List<Annexure1Summary> LoadSahajSugamAnnexure2Data(int iCompId, int iTypeofReturn, StatuatoryReturns _Statuatoryreturns, ref List<Annexure1Summary> tbl_Summary, ref List<ExclusionData> lstExclusiondata, ref List<Annexure1TableSummary> lstDocWise, ref List<Annexure1TableSummary> lstSupplWise, ref List<Annexure1TableSummary> lstTableSummary, ref string sError)
        {
            try
            {
                // The template rows copy their figures from this fresh, never-populated instance,
                // so every row carries that instance's default values rather than anything read
                // from the queries.
                Annexure1Summary _Annx1Summary = new Annexure1Summary();
                Annexure1Summary _Annx2Summary = new Annexure1Summary();
                BLNewGSTReturn _BLNewGSTReturn = new BLNewGSTReturn();

                // Row labels and serial letters are fixed text. SNO is left empty for the
                // sub-total and the three gross ITC rows.
                var Annexure2Summary = new List<Annexure1Summary>
                {
                    new Annexure1Summary(){ SNO="1", NumberofRecords=_Annx1Summary.NumberofRecords,Typeofinwardsupplies="3A - (3B) - Inward Supplies from registered persons (B2B) - (Other than supplies attracting Reverse Charge))",
                        TaxableValue=Convert.ToString(_Annx1Summary.TaxableValue), Totaltax=Convert.ToString(_Annx1Summary.Totaltax), Centraltax=Convert.ToString(_Annx1Summary.Centraltax),Statetax=Convert.ToString(_Annx1Summary.Statetax), Integratedtax=Convert.ToString(_Annx1Summary.Integratedtax), Cess=Convert.ToString(_Annx1Summary.Cess)},
                    new Annexure1Summary(){ SNO="a", NumberofRecords=_Annx1Summary.NumberofRecords,Typeofinwardsupplies="Accepted",
                        TaxableValue=Convert.ToString(_Annx1Summary.TaxableValue), Totaltax=Convert.ToString(_Annx1Summary.Totaltax), Centraltax=Convert.ToString(_Annx1Summary.Centraltax),Statetax=Convert.ToString(_Annx1Summary.Statetax), Integratedtax=Convert.ToString(_Annx1Summary.Integratedtax), Cess=Convert.ToString(_Annx1Summary.Cess)},
                    new Annexure1Summary(){ SNO="b", NumberofRecords=_Annx1Summary.NumberofRecords,Typeofinwardsupplies="Rejected",
                        TaxableValue=Convert.ToString(_Annx1Summary.TaxableValue), Totaltax=Convert.ToString(_Annx1Summary.Totaltax), Centraltax=Convert.ToString(_Annx1Summary.Centraltax),Statetax=Convert.ToString(_Annx1Summary.Statetax), Integratedtax=Convert.ToString(_Annx1Summary.Integratedtax), Cess=Convert.ToString(_Annx1Summary.Cess)},
                    new Annexure1Summary(){ SNO="c", NumberofRecords=_Annx1Summary.NumberofRecords,Typeofinwardsupplies="Pending",
                        TaxableValue=Convert.ToString(_Annx1Summary.TaxableValue), Totaltax=Convert.ToString(_Annx1Summary.Totaltax), Centraltax=Convert.ToString(_Annx1Summary.Centraltax),Statetax=Convert.ToString(_Annx1Summary.Statetax), Integratedtax=Convert.ToString(_Annx1Summary.Integratedtax), Cess=Convert.ToString(_Annx1Summary.Cess)},
                    new Annexure1Summary(){ SNO="", NumberofRecords=_Annx1Summary.NumberofRecords,Typeofinwardsupplies="Sub-total",
                        TaxableValue=Convert.ToString(_Annx1Summary.TaxableValue), Totaltax=Convert.ToString(_Annx1Summary.Totaltax), Centraltax=Convert.ToString(_Annx1Summary.Centraltax),Statetax=Convert.ToString(_Annx1Summary.Statetax), Integratedtax=Convert.ToString(_Annx1Summary.Integratedtax), Cess=Convert.ToString(_Annx1Summary.Cess)},
                    new Annexure1Summary(){ SNO="", NumberofRecords=_Annx1Summary.NumberofRecords,Typeofinwardsupplies="Gross ITC available [1a]",
                        TaxableValue=Convert.ToString(_Annx1Summary.TaxableValue), Totaltax=Convert.ToString(_Annx1Summary.Totaltax), Centraltax=Convert.ToString(_Annx1Summary.Centraltax),Statetax=Convert.ToString(_Annx1Summary.Statetax), Integratedtax=Convert.ToString(_Annx1Summary.Integratedtax), Cess=Convert.ToString(_Annx1Summary.Cess)},
                    new Annexure1Summary(){ SNO="", NumberofRecords=_Annx1Summary.NumberofRecords,Typeofinwardsupplies="Gross ITC rejected [1b]",
                        TaxableValue=Convert.ToString(_Annx1Summary.TaxableValue), Totaltax=Convert.ToString(_Annx1Summary.Totaltax), Centraltax=Convert.ToString(_Annx1Summary.Centraltax),Statetax=Convert.ToString(_Annx1Summary.Statetax), Integratedtax=Convert.ToString(_Annx1Summary.Integratedtax), Cess=Convert.ToString(_Annx1Summary.Cess)},
                    new Annexure1Summary(){ SNO="", NumberofRecords=_Annx1Summary.NumberofRecords,Typeofinwardsupplies="Gross ITC pending [1c]",
                        TaxableValue=Convert.ToString(_Annx1Summary.TaxableValue), Totaltax=Convert.ToString(_Annx1Summary.Totaltax), Centraltax=Convert.ToString(_Annx1Summary.Centraltax),Statetax=Convert.ToString(_Annx1Summary.Statetax), Integratedtax=Convert.ToString(_Annx1Summary.Integratedtax), Cess=Convert.ToString(_Annx1Summary.Cess)}
                };


                // These are working copies, so the ref parameters are written only after both
                // queries succeed. lstTableSummary is the exception, because it is assigned
                // directly.
                List<Annexure1Summary> lstSummary = new List<Annexure1Summary>();
                List<ExclusionData> lstExcldata = new List<ExclusionData>();                
                List<Annexure1TableSummary> lstDocSum = new List<Annexure1TableSummary>();
                List<Annexure1TableSummary> lstSupSum = new List<Annexure1TableSummary>();
                string sMessage = string.Empty;

                // The period is passed as a single string of the from and to values joined by "
                // and ", and sMessage receives the callee's error text. The tuple's five items are
                // the table summary, exclusion, summary, supplier-wise and document-wise lists, in
                // that order.
                var retData = _BLNewGSTReturn.GetANX1ANX2Data(iCompId, iTypeofReturn, 1, 0, _Statuatoryreturns.iTypeofTaxpayers, _Statuatoryreturns.iTag, _Statuatoryreturns.iTagMasterId, _Statuatoryreturns.iFromDate + " and " + _Statuatoryreturns.iToDate, _Statuatoryreturns.iPrefPOSCode, _Statuatoryreturns.iShipAddIsASeperateMaster, ref sMessage);

                // The result counts as usable when any of the first three items is present. Item4
                // and Item5 are taken as they come.
                if (retData != null && (retData.Item1 != null || retData.Item2 != null || retData.Item3 != null))
                {
                    lstTableSummary = retData.Item1;
                    lstExcldata = retData.Item2;
                    lstSummary = retData.Item3;
                    lstSupSum = retData.Item4;
                    lstDocSum = retData.Item5;
                }
                else if (retData != null)
                {
                    // A tuple came back but carried none of the first three lists, so the message
                    // is logged to NorvaRaBL.log and an empty list is returned.
                    sError = sMessage;
                    FConvert.LogFile("NorvaRaBL.log", DateTime.Now.ToString() + "[NewGSTReturnsBLW] LoadSahajSugamAnnexure2Data : " + sMessage);
                    return new List<Annexure1Summary>();
                }
                else
                {
                    // A null tuple returns an empty list without logging, unlike the branch above.
                    sError = sMessage;
                    return new List<Annexure1Summary>();
                }

                // The second query starts with a cleared message, so error text from the first
                // query is not reported as the second query's error.
                retData = null;
                sMessage = string.Empty;

                // The second query uses the same arguments as the first, and its lists are
                // appended after the first query's rows.
                retData = _BLNewGSTReturn.GetANX1ANX2ReturnsData(iCompId, iTypeofReturn, 1, 0, _Statuatoryreturns.iTypeofTaxpayers, _Statuatoryreturns.iTag, _Statuatoryreturns.iTagMasterId, _Statuatoryreturns.iFromDate + " and " + _Statuatoryreturns.iToDate, _Statuatoryreturns.iPrefPOSCode, _Statuatoryreturns.iShipAddIsASeperateMaster, ref sMessage);

                if (retData != null && (retData.Item1 != null || retData.Item2 != null || retData.Item3 != null))
                {
                    // Concat keeps the order: rows from the first query come first, then rows from
                    // the second. lstTableSummary is the ref parameter itself, so the caller
                    // already sees it updated even if a later step throws.
                    lstTableSummary = lstTableSummary.Concat(retData.Item1).ToList();
                    lstExcldata = lstExcldata.Concat(retData.Item2).ToList();
                    lstSummary = lstSummary.Concat(retData.Item3).ToList();
                    lstSupSum = lstSupSum.Concat(retData.Item4).ToList();
                    lstDocSum = lstDocSum.Concat(retData.Item5).ToList();
                }
                else
                {
                    // A failed second query returns null, not an empty list, and leaves the other
                    // ref outputs unassigned by this method.
                    sError = sMessage;
                    FConvert.LogFile("NorvaRaBL.log", DateTime.Now.ToString() + "[NewGSTReturnsBLW] LoadSahajSugamAnnexure2Data : " + sMessage);
                    return null;
                }

                // Document-wise rows are handed out without the sign flip or grouping applied
                // below.
                lstDocWise = lstDocSum;

                lstExclusiondata = lstExcldata;

                // This block is skipped on an empty list, which leaves lstSupplWise as passed in.
                // The sign flip must run before grouping because the group key does not include
                // DocumentType, so notes and invoices for the same party fall into one group and
                // net against each other. For example, two rows with the same key, one with
                // TotalInvoicevalue "-100" and NoofInvoices "" and one with "250" and "2", merge
                // into one row with "150" and "2". A NoofInvoices that is not an integer makes
                // Convert.ToInt32 throw. Fields outside the key and the summed totals, such as
                // DocumentType, are not copied to the merged rows.
                if (lstSupSum.Count > 0)
                {
                    lstSupSum.ForEach(x => {
                        // Credit notes are negated for every business type except the six
                        // purchase-side ones listed here. Debit notes are negated only for those
                        // same six, in the next branch. A credit note of one of the six, or a
                        // debit note outside them, keeps its sign, and rows with any other
                        // DocumentType are untouched.
                        if (x.DocumentType == "Credit Note" && x.NRBusinessType != "PurB2B" && x.NRBusinessType != "RCM" && x.NRBusinessType != "IMPS" && x.NRBusinessType != "IMPG" &&
                            x.NRBusinessType != "IMPGSEZ" && x.NRBusinessType != "ISD")
                        {
                            //-1 is multiplied to convert credit note amounts into -ve for subtraction.
                            x.TotalInvoicevalue = Convert.ToString(SugamAmt(x.TotalInvoicevalue) * -1);
                            // Convert.ToDecimal throws on text that is not a number. The throw is
                            // caught by the outer handler, and the whole method then returns an
                            // empty list. A null or empty string is taken as 0 here.
                            x.Totaltaxablevalue = Convert.ToString(SugamAmt(x.Totaltaxablevalue) * -1);
                            x.TotalIntegratedtax = Convert.ToString(SugamAmt(x.TotalIntegratedtax) * -1);
                            x.TotalCentraltax = Convert.ToString(SugamAmt(x.TotalCentraltax) * -1);
                            x.TotalStateUTtax = Convert.ToString(SugamAmt(x.TotalStateUTtax) * -1);
                            x.TotalCess = Convert.ToString(SugamAmt(x.TotalCess) * -1);
                        }
                        else if (x.DocumentType == "Debit Note" && ((x.NRBusinessType == "PurB2B" || x.NRBusinessType == "RCM") ||
                            (x.NRBusinessType == "IMPS" || x.NRBusinessType == "IMPG" || x.NRBusinessType == "IMPGSEZ") ||
                            x.NRBusinessType == "ISD"))
                        {
                            // The same six amount fields as in the credit-note branch are negated,
                            // here for purchase-side debit notes.
                            x.TotalInvoicevalue = Convert.ToString(SugamAmt(x.TotalInvoicevalue) * -1);
                            x.Totaltaxablevalue = Convert.ToString(SugamAmt(x.Totaltaxablevalue) * -1);
                            x.TotalIntegratedtax = Convert.ToString(SugamAmt(x.TotalIntegratedtax) * -1);
                            x.TotalCentraltax = Convert.ToString(SugamAmt(x.TotalCentraltax) * -1);
                            x.TotalStateUTtax = Convert.ToString(SugamAmt(x.TotalStateUTtax) * -1);
                            x.TotalCess = Convert.ToString(SugamAmt(x.TotalCess) * -1);
                        }
                    });

                    //If lstSupSum has duplicate data then Unique records would be selected from lstSupSum based on the below Group By clause
                    lstSupSum = lstSupSum.GroupBy(x => new { x.NRBusinessType, x.Customervendor, x.Customervendorname, x.CustomerVendorCode, x.PlaceofSupply, x.GSTIN, x.RecipientGSTINUIN, x.EcommerceGSTIN, x.OriginalCustomervendor, x.OriginalCustomervendorname, x.RevisedCustomervendor, x.OriginalGSTIN, x.RevisedGSTIN, x.OriginalRecipientGSTINUIN })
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
                            NoofInvoices = Convert.ToString(y.Sum(z => (string.IsNullOrEmpty(z.NoofInvoices) ? 0 : Convert.ToInt32(z.NoofInvoices)))),
                            TotalInvoicevalue = Convert.ToString(y.Sum(z => (string.IsNullOrEmpty(z.TotalInvoicevalue) ? 0 : Convert.ToDecimal(z.TotalInvoicevalue)))),
                            Totaltaxablevalue = Convert.ToString(y.Sum(z => (string.IsNullOrEmpty(z.Totaltaxablevalue) ? 0 : Convert.ToDecimal(z.Totaltaxablevalue)))),
                            TotalIntegratedtax = Convert.ToString(y.Sum(z => (string.IsNullOrEmpty(z.TotalIntegratedtax) ? 0 : Convert.ToDecimal(z.TotalIntegratedtax)))),
                            TotalCentraltax = Convert.ToString(y.Sum(z => (string.IsNullOrEmpty(z.TotalCentraltax) ? 0 : Convert.ToDecimal(z.TotalCentraltax)))),
                            TotalStateUTtax = Convert.ToString(y.Sum(z => (string.IsNullOrEmpty(z.TotalStateUTtax) ? 0 : Convert.ToDecimal(z.TotalStateUTtax)))),
                            TotalCess = Convert.ToString(y.Sum(z => (string.IsNullOrEmpty(z.TotalCess) ? 0 : Convert.ToDecimal(z.TotalCess)))),
                            OriginalCustomervendor = y.Key.OriginalCustomervendor,
                            OriginalCustomervendorname = y.Key.OriginalCustomervendorname,
                            RevisedCustomervendor = y.Key.RevisedCustomervendor,
                            OriginalGSTIN = y.Key.OriginalGSTIN,
                            RevisedGSTIN = y.Key.RevisedGSTIN,
                            OriginalRecipientGSTINUIN = y.Key.OriginalRecipientGSTINUIN
                        }).ToList();

                    // lstSupplWise is assigned only when there was at least one supplier-wise row.
                    lstSupplWise = lstSupSum;
                }
                

                // Unlike the supplier-wise list, every Debit Note in the summary list is negated
                // whatever its business type, and credit notes keep their sign here. Only
                // TaxableValue and the four tax fields change; other fields are left as they are.
                lstSummary.ForEach(x => { if (x.DocumentType == "Debit Note") { x.TaxableValue = Convert.ToString(SugamAmt(x.TaxableValue) * -1); x.Integratedtax = Convert.ToString(SugamAmt(x.Integratedtax) * -1); x.Centraltax = Convert.ToString(SugamAmt(x.Centraltax) * -1); x.Statetax = Convert.ToString(SugamAmt(x.Statetax) * -1); x.Cess = Convert.ToString(SugamAmt(x.Cess) * -1); } });
                // tbl_Summary gets the real computed summary rows, not the template returned
                // below.
                tbl_Summary = lstSummary;

                // Callers needing figures must read the ref lists, because this template holds
                // only labels and the unpopulated instance's values.
                return Annexure2Summary;
            }
            catch (Exception Ex)
            {
                // This is logged through SetLog under a different tag from the NorvaRaBL.log
                // entries above. Any exception ends here and yields an empty list, including a
                // number-conversion failure in the sign flip or the grouping sums.
                SetLog.Log("DradeVelUI", System.DateTime.Now.ToString() + "[frmSahajSugamAnnexure2] LoadSahajSugamAnnexure2Data  :" + Ex.Message);
                return new List<Annexure1Summary>();
            }
        }
    }
}
