/*
 * Builds the ANX-1 summary grid from the database for the selected period. Invoice and returns
 * data are fetched through objNGR, appended, and sign-adjusted so that notes reduce the totals.
 * Supplier rows and summary rows are then grouped. The summary rows are laid out as numbered
 * sections 1 to 18, each filled from computed rows, from saved edit values or from a blank
 * placeholder. Totals 6, 12 and 18 read the lines already added, so the order in which sections
 * are added matters. Two final groupings produce a per-document-type list kept in lstMainSummary
 * and a per-section list bound to DGVNA1Main.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization.Json;
using System.Web.Script;
using System.Web.Script.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Markup;
using System.Windows.Threading;
using FControls;
using Focus.Common.DataStructs;
using DradeVel.BL;
using DradeVel.DataStructs;
using DradeVel.UI.Properties;
using Focus.GSTN.API;
using TelsaRix.Schema;
using Newtonsoft.Json;

namespace DradeVel.UI
{
    public partial class grdNewGSTReturns : Grid, IComponentConnector
    {
        /// <summary>
        /// Builds the ANX-1 summary grid for the selected period. It returns false after showing a
        /// message when either fetch fails or any step throws, and true once DGVNA1Main is bound.
        /// It also replaces lstTableSummary, lstSupplierWise, lstDocumentWise and lstMainSummary,
        /// so other code reading those fields sees this run's data.
        /// </summary>
        private Boolean LoadNormalAnnexure1Data()
        {
            // lstEditFields is refilled from lstEditValues for each saved-value lookup below. Each
            // lookup replaces it rather than adding to it, so entries from one section never carry
            // into the next.
            List<DGVGSTNormalForm> lstEditFields = new List<DGVGSTNormalForm>(), lstEditValues;
            Annexure1Summary obj_Total;
            List<Annexure1Summary> lstAnx1Main;
            List<ExclusionData> lstExclusionData;
            try
            {
                // dEmpty is the zero used for blank amounts in the two final groupings. A section
                // with no amounts therefore still shows a decimal zero, not an empty string.
                decimal dEmpty = 0.00M;
                // A null result is logged and replaced with an empty list. The edit-value lookups
                // further down can then run without a null check, and simply fall through to the
                // computed or blank rows.
                lstEditValues = objNGR.GetNGREditFieldData(this.iCompId, "Normal ANX-1", _Statuatoryreturns.iFromDate, _Statuatoryreturns.iToDate, _Statuatoryreturns.iTag, ref sError);
                if (lstEditValues == null)
                {
                    // The fetch reports its error through sError by reference. Here the error only
                    // reaches the log, and loading carries on.
                    FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdNewGSTReturns] LoadNormalAnnexure1Data() : " + sError);
                    lstEditValues = new List<DGVGSTNormalForm>();
                }
                obj_Total = new Annexure1Summary();
                // These starting values only stand until the invoice fetch succeeds, when they are
                // replaced by its lists.
                lstAnx1Main = new List<Annexure1Summary>();
                lstExclusionData = new List<ExclusionData>();
                // stMsgint is passed by reference to both fetches. A message shown for the returns
                // fetch may therefore be text set by either call.
                string stMsgint = string.Empty;
                // The period is passed as a single text "from and to" built from the two dates.
                // This call fetches the invoice side, and the returns fetch below is added to it.
                var tuple = objNGR.GetANX1ANX2Data(this.iCompId, 1, 1, 0, _Statuatoryreturns.iTypeofTaxpayers, _Statuatoryreturns.Preferences.iTag, _Statuatoryreturns.iTagMasterId, _Statuatoryreturns.iFromDate.ToString() + " and " + _Statuatoryreturns.iToDate.ToString(), _Statuatoryreturns.iPrefPOSCode, _Statuatoryreturns.iShipAddIsASeperateMaster, ref stMsgint);
                // A null result and a result whose first three lists are all null are handled
                // alike. Both show a message and return false before any field is changed.
                if (tuple != null)
                {
                    // The invoice data is accepted when any one of the first three lists is
                    // present. When none is, the user sees the returned message, or a fixed text
                    // if none came back.
                    if (tuple.Item1 != null || tuple.Item2 != null || tuple.Item3 != null)
                    {
                        // The tuple items are taken by position: Item1 table summary, Item2
                        // exclusions, Item3 the rows behind every section, Item4 supplier rows and
                        // Item5 document rows. The field assignments happen before the returns
                        // fetch, so a later failure leaves these fields holding invoice-only data.
                        lstTableSummary = tuple.Item1;
                        lstExclusionData = tuple.Item2;
                        lstAnx1Main = tuple.Item3;
                        lstSupplierWise = tuple.Item4;
                        lstDocumentWise = tuple.Item5;
                    }
                    else
                    {
                        FMessageBox.Show(string.IsNullOrWhiteSpace(stMsgint) ? "Error (Inovices) in database." : stMsgint, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                        return false;
                    }
                }
                else
                {
                    FMessageBox.Show(string.IsNullOrWhiteSpace(stMsgint) ? "Error (Inovices) in database." : stMsgint, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                    return false;
                }
                // Cleared once its lists have been copied, so the invoice result is not used after
                // this point.
                tuple = null;
                // Returns data for the same period and filters. It is appended after the invoice
                // rows, so both flow into the same totals.
                var tuples = objNGR.GetANX1ANX2ReturnsData(this.iCompId, 1, 1, 0, _Statuatoryreturns.iTypeofTaxpayers, _Statuatoryreturns.Preferences.iTag, _Statuatoryreturns.iTagMasterId, _Statuatoryreturns.iFromDate.ToString() + " and " + _Statuatoryreturns.iToDate.ToString(), _Statuatoryreturns.iPrefPOSCode, _Statuatoryreturns.iShipAddIsASeperateMaster, ref stMsgint);
                // The returns result is checked by the same rule as the invoice result. Failing it
                // returns false after the fields above have already been replaced.
                if (tuples != null)
                {
                    if (tuples.Item1 != null || tuples.Item2 != null || tuples.Item3 != null)
                    {
                        // Concat keeps the invoice rows first and the return rows after them.
                        lstTableSummary = lstTableSummary.Concat(tuples.Item1).ToList();
                        // Each Concat builds a new list but keeps the same row objects. The
                        // in-place sign changes below on lstSupplierWise and lstAnx1Main therefore
                        // act on those rows.
                        lstExclusionData = lstExclusionData.Concat(tuples.Item2).ToList();
                        lstAnx1Main = lstAnx1Main.Concat(tuples.Item3).ToList();
                        lstSupplierWise = lstSupplierWise.Concat(tuples.Item4).ToList();
                        lstDocumentWise = lstDocumentWise.Concat(tuples.Item5).ToList();
                    }
                    else
                    {
                        // This text and the one in the null branch differ from the invoice
                        // messages only in "(Returns)", which tells the user which fetch failed.
                        FMessageBox.Show(string.IsNullOrWhiteSpace(stMsgint) ? "Error (Returns) in database." : stMsgint, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                        return false;
                    }
                }
                else
                {
                    FMessageBox.Show(string.IsNullOrWhiteSpace(stMsgint) ? "Error (Returns) in database." : stMsgint, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                    return false;
                }
                // The exclusion grid is bound here, before the sign flip and grouping, so excluded
                // items show as fetched.
                this.BindDataintoFGrids<ExclusionData>(FGVExclusionData, lstExclusionData);
                // These totals are filled twice, first for row 12 and again for row 18. Each pass
                // starts with an assignment rather than an addition, so the second pass does not
                // include the first pass's values.
                int iTotNoOfRecords = 0;
                decimal dcmTotTaxableValue = 0.00M, dcmTotIntegratedtax = 0.00M, dcmTotCentraltax = 0.00M, dcmTotStatetax = 0.00M, dcmTotCess = 0.00M;
                // lstAnx1 collects the display lines in section order. The totals below search it
                // by SNO text, so each line must carry exactly the SNO that those totals look for.
                List<Annexure1Summary> lstAnx1 = new List<Annexure1Summary>();
                var lstUnregistered = new List<Annexure1Summary>();

                // Supplier rows are only reshaped when some exist. Otherwise the list is left
                // exactly as fetched.
                if (lstSupplierWise.Count > 0)
                {
                    // ForEach changes the rows in place. The checks compare exact strings, so a
                    // document type or business type spelt any other way keeps its sign.
                    lstSupplierWise.ForEach(x =>
                    {
                        // Sign rule: a credit note counts against the total for every business
                        // type except RCM, IMPS, IMPG, IMPGSEZ and ISD. For those five, a debit
                        // note is the document that reduces it. For example, a 5000 invoice and a
                        // 1000 credit note of type SalB2B group to 4000, while the same credit
                        // note under RCM stays +1000 and adds to the total.
                        if (x.DocumentType == "Credit Note" && x.NRBusinessType != "RCM" && x.NRBusinessType != "IMPS" && x.NRBusinessType != "IMPG" && x.NRBusinessType != "IMPGSEZ" && x.NRBusinessType != "ISD")
                        {
                            // Each amount is parsed, negated and written back as text, so an
                            // invoice value of 1000 on a credit note becomes -1000.
                            x.TotalInvoicevalue = Convert.ToString(ToDecimalOrZero(x.TotalInvoicevalue) * -1);
                            x.Totaltaxablevalue = Convert.ToString(ToDecimalOrZero(x.Totaltaxablevalue) * -1);
                            x.TotalIntegratedtax = Convert.ToString(ToDecimalOrZero(x.TotalIntegratedtax) * -1);
                            x.TotalCentraltax = Convert.ToString(ToDecimalOrZero(x.TotalCentraltax) * -1);
                            x.TotalStateUTtax = Convert.ToString(ToDecimalOrZero(x.TotalStateUTtax) * -1);
                            x.TotalCess = Convert.ToString(ToDecimalOrZero(x.TotalCess) * -1);
                        }
                        else if (x.DocumentType == "Debit Note" && (x.NRBusinessType == "RCM" || x.NRBusinessType == "IMPS" || x.NRBusinessType == "IMPG" || x.NRBusinessType == "IMPGSEZ" || x.NRBusinessType == "ISD"))
                        {
                            // This is the same negation for debit notes of the five listed types.
                            // A credit note of those types and a debit note of any other type both
                            // keep a positive sign.
                            x.TotalInvoicevalue = Convert.ToString(ToDecimalOrZero(x.TotalInvoicevalue) * -1);
                            x.Totaltaxablevalue = Convert.ToString(ToDecimalOrZero(x.Totaltaxablevalue) * -1);
                            x.TotalIntegratedtax = Convert.ToString(ToDecimalOrZero(x.TotalIntegratedtax) * -1);
                            x.TotalCentraltax = Convert.ToString(ToDecimalOrZero(x.TotalCentraltax) * -1);
                            x.TotalStateUTtax = Convert.ToString(ToDecimalOrZero(x.TotalStateUTtax) * -1);
                            x.TotalCess = Convert.ToString(ToDecimalOrZero(x.TotalCess) * -1);
                        }
                    });
                    // Collapses supplier rows that share every party and GSTIN field into one row.
                    // The counts and amounts are summed, and a null or empty string counts as
                    // zero. The negation above must run first, or credit and debit notes would add
                    // instead of subtract. A non-numeric amount makes Convert throw, which ends
                    // the method through the catch.
                    lstSupplierWise = lstSupplierWise.GroupBy(x => new { x.NRBusinessType, x.Customervendor, x.Customervendorname, x.CustomerVendorCode, x.PlaceofSupply, x.GSTIN, x.RecipientGSTINUIN, x.GSTINPAN, x.RecipientGSTINPAN, x.EcommerceGSTIN, x.OriginalCustomervendor, x.OriginalCustomervendorname, x.RevisedCustomervendor, x.OriginalGSTIN, x.RevisedGSTIN, x.OriginalRecipientGSTINUIN }).Select(y => new Annexure1TableSummary()
                    {
                        NRBusinessType = y.Key.NRBusinessType,
                        Customervendor = y.Key.Customervendor,
                        Customervendorname = y.Key.Customervendorname,
                        CustomerVendorCode = y.Key.CustomerVendorCode,
                        PlaceofSupply = y.Key.PlaceofSupply,
                        GSTIN = y.Key.GSTIN,
                        RecipientGSTINUIN = y.Key.RecipientGSTINUIN,
                        GSTINPAN = y.Key.GSTINPAN,
                        RecipientGSTINPAN = y.Key.RecipientGSTINPAN,
                        EcommerceGSTIN = y.Key.EcommerceGSTIN,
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
                        RevisedCustomervendorname = y.First().RevisedCustomervendorname,
                        OriginalGSTIN = y.Key.OriginalGSTIN,
                        RevisedGSTIN = y.Key.RevisedGSTIN,
                        OriginalRecipientGSTINUIN = y.Key.OriginalRecipientGSTINUIN
                    }
                    ).ToList();
                }

                // Applies the same sign rule to the summary rows. It must run before the grouping
                // below so that each group's sum is a net figure.
                lstAnx1Main.ForEach(x =>
                {
                    // For example, a B2C credit note with TaxableValue 100 becomes -100 here.
                    // After grouping, the credit-note line of section 1 then shows -100.
                    if (x.DocumentType == "Credit Note" && x.NRBusinessType != "RCM" && x.NRBusinessType != "IMPS" && x.NRBusinessType != "IMPG" && x.NRBusinessType != "IMPGSEZ" && x.NRBusinessType != "ISD")
                    {
                        x.TaxableValue = Convert.ToString(ToDecimalOrZero(x.TaxableValue) * -1);
                        x.Integratedtax = Convert.ToString(ToDecimalOrZero(x.Integratedtax) * -1);
                        x.Centraltax = Convert.ToString(ToDecimalOrZero(x.Centraltax) * -1);
                        x.Statetax = Convert.ToString(ToDecimalOrZero(x.Statetax) * -1);
                        x.Cess = Convert.ToString(ToDecimalOrZero(x.Cess) * -1);
                    }
                    else if (x.DocumentType == "Debit Note" && (x.NRBusinessType == "RCM" || x.NRBusinessType == "IMPS" || x.NRBusinessType == "IMPG" || x.NRBusinessType == "IMPGSEZ" || x.NRBusinessType == "ISD"))
                    {
                        // Debit notes under RCM, IMPS, IMPG or IMPGSEZ are negated, so they
                        // subtract from the invoice lines of sections 7 to 10 when the section
                        // lines merge at the end.
                        x.TaxableValue = Convert.ToString(ToDecimalOrZero(x.TaxableValue) * -1);
                        x.Integratedtax = Convert.ToString(ToDecimalOrZero(x.Integratedtax) * -1);
                        x.Centraltax = Convert.ToString(ToDecimalOrZero(x.Centraltax) * -1);
                        x.Statetax = Convert.ToString(ToDecimalOrZero(x.Statetax) * -1);
                        x.Cess = Convert.ToString(ToDecimalOrZero(x.Cess) * -1);
                    }
                });
                // One row per business type and document type. Totaltaxablevalue repeats the
                // TaxableValue sum, and StatetaxUTtax repeats the Statetax sum, so each pair
                // always holds the same value.
                lstAnx1Main = lstAnx1Main.GroupBy(x => new { x.NRBusinessType, x.DocumentType }).Select(z => new Annexure1Summary()
                {
                    NRBusinessType = z.Key.NRBusinessType,
                    DocumentType = z.Key.DocumentType,
                    NumberofRecords = z.Sum(k => string.IsNullOrEmpty(k.NumberofRecords) ? 0 : Convert.ToInt32(k.NumberofRecords)).ToString(),
                    NoofInvoices = z.Sum(k => string.IsNullOrEmpty(k.NoofInvoices) ? 0 : Convert.ToInt32(k.NoofInvoices)).ToString(),
                    TaxableValue = z.Sum(k => String.IsNullOrEmpty(k.TaxableValue) ? 0 : Convert.ToDecimal(k.TaxableValue)).ToString(),
                    Totaltaxablevalue = z.Sum(k => String.IsNullOrEmpty(k.TaxableValue) ? 0 : Convert.ToDecimal(k.TaxableValue)).ToString(),
                    Centraltax = z.Sum(k => String.IsNullOrEmpty(k.Centraltax) ? 0 : Convert.ToDecimal(k.Centraltax)).ToString(),
                    Statetax = z.Sum(k => String.IsNullOrEmpty(k.Statetax) ? 0 : Convert.ToDecimal(k.Statetax)).ToString(),
                    StatetaxUTtax = z.Sum(k => String.IsNullOrEmpty(k.Statetax) ? 0 : Convert.ToDecimal(k.Statetax)).ToString(),
                    Integratedtax = z.Sum(k => String.IsNullOrEmpty(k.Integratedtax) ? 0 : Convert.ToDecimal(k.Integratedtax)).ToString(),
                    Cess = z.Sum(k => String.IsNullOrEmpty(k.Cess) ? 0 : Convert.ToDecimal(k.Cess)).ToString(),
                }
                ).ToList();

                // obj is a blank summary that supplies the values for placeholder rows. Each
                // section therefore always appears in the grid with its serial number, even when
                // no data exists for it.
                var obj = new Annexure1Summary();
                // B2C rows for section 1. Each grouped document type becomes its own entry under
                // SNO "1", and the entries merge again in the final grouping.
                lstUnregistered = lstAnx1Main.Where(x => x.NRBusinessType == "B2C").ToList();
                // Each section block follows one pattern. It filters the grouped rows by business
                // type and adds one line per document type with that section's SNO and label. When
                // nothing matches, it adds one placeholder line instead. NoofInvoices is filled
                // from NumberofRecords, so the invoice count shown follows the record count.
                if (lstUnregistered.Count > 0)
                {
                    // After the earlier grouping, lstUnregistered has one row per document type.
                    // B2C invoices plus B2C credit notes therefore add two lines under SNO 1.
                    foreach (var item in lstUnregistered)
                    {
                        // img is a pack URI to an image in DradeVel.BL. The final groupings build
                        // new objects without img, so the image is not carried into either list
                        // they produce.
                        lstAnx1.Add(new Annexure1Summary()
                        {
                            img = "/DradeVel.BL;component/Images/Down1.png",
                            SNO = "1",
                            VType = item.VType,
                            DocumentType = item.DocumentType,
                            NoofInvoices = (item.NumberofRecords),
                            NumberofRecords = item.NumberofRecords,
                            OutwardInwardSupplyType = "3A- Supplies to unregistered persons/consumers (B2C)",
                            TaxableValue = item.TaxableValue,
                            Totaltaxablevalue = item.TaxableValue,
                            Centraltax = item.Centraltax,
                            Statetax = item.Statetax,
                            StatetaxUTtax = item.Statetax,
                            Integratedtax = item.Integratedtax,
                            Cess = item.Cess

                        });
                    }

                }
                else
                {
                    // The placeholder has no VType or DocumentType. In the final grouping it forms
                    // a line of its own with a null document type, and its zero count shows as an
                    // empty string.
                    lstAnx1.Add(new Annexure1Summary()
                    {
                        img = "/DradeVel.BL;component/Images/Down1.png",
                        SNO = "1",
                        NumberofRecords = obj.NumberofRecords,
                        OutwardInwardSupplyType = "3A- Supplies to unregistered persons/consumers (B2C)",
                        TaxableValue = Convert.ToString(obj.TaxableValue),
                        Centraltax = Convert.ToString(obj.Centraltax),
                        Statetax = Convert.ToString(obj.Statetax),
                        Integratedtax = Convert.ToString(obj.Integratedtax),
                        Cess = Convert.ToString(obj.Cess)
                    });
                }

                // SalB2B rows fill section 2. A grouped row whose business type matches none of
                // the filters in this method appears in no section.
                var lstRegistered = lstAnx1Main.Where(x => x.NRBusinessType == "SalB2B").ToList();
                if (lstRegistered.Count > 0)
                {
                    foreach (var item in lstRegistered)
                    {
                        lstAnx1.Add(new Annexure1Summary()
                        {
                            img = "/DradeVel.BL;component/Images/Down1.png",
                            SNO = "2",
                            VType = item.VType,
                            DocumentType = item.DocumentType,
                            NoofInvoices = (item.NumberofRecords),
                            NumberofRecords = (item.NumberofRecords),
                            OutwardInwardSupplyType = "3B- Supplies to registered persons (B2B)",
                            TaxableValue = item.TaxableValue,
                            Totaltaxablevalue = item.TaxableValue,
                            Centraltax = item.Centraltax,
                            Statetax = item.Statetax,
                            StatetaxUTtax = item.Statetax,
                            Integratedtax = item.Integratedtax,
                            Cess = item.Cess

                        });
                    }
                }
                else
                {
                    lstAnx1.Add(new Annexure1Summary()
                    {
                        img = "/DradeVel.BL;component/Images/Down1.png",
                        SNO = "2",
                        NumberofRecords = obj.NumberofRecords,
                        OutwardInwardSupplyType = "3B- Supplies to registered persons (B2B)",
                        TaxableValue = Convert.ToString(obj.TaxableValue),
                        Centraltax = Convert.ToString(obj.Centraltax),
                        Statetax = Convert.ToString(obj.Statetax),
                        Integratedtax = Convert.ToString(obj.Integratedtax),
                        Cess = Convert.ToString(obj.Cess)
                    });
                }

                // Exports carry no central or state tax, so those columns are fixed at "0" and
                // only integrated tax and cess come from the data. Sections 4, 8, 9, 10 and 16
                // follow the same rule.
                var lstExp = lstAnx1Main.Where(x => x.NRBusinessType == "EXP").ToList();
                if (lstExp.Count > 0)
                {
                    foreach (var item in lstExp)
                    {
                        // Only the central tax, state tax and state/UT tax fields are fixed to
                        // "0". Integrated tax and cess come from the grouped row, and the "0"
                        // texts still take part in the sums of row 6.
                        lstAnx1.Add(new Annexure1Summary()
                        {
                            img = "/DradeVel.BL;component/Images/Down1.png",
                            SNO = "3",
                            VType = item.VType,
                            DocumentType = item.DocumentType,
                            NoofInvoices = (item.NumberofRecords),
                            NumberofRecords = (item.NumberofRecords),
                            OutwardInwardSupplyType = "3C & 3D- Exports with/without payment of tax (EXP)",
                            TaxableValue = item.TaxableValue,
                            Totaltaxablevalue = item.TaxableValue,
                            Centraltax = "0",
                            Statetax = "0",
                            StatetaxUTtax = "0",
                            Integratedtax = item.Integratedtax,
                            Cess = item.Cess

                        });
                    }
                }
                else
                {
                    // The export placeholder keeps the "0" text for central and state tax, so this
                    // section never shows a blank in those columns.
                    lstAnx1.Add(new Annexure1Summary()
                    {
                        img = "/DradeVel.BL;component/Images/Down1.png",
                        SNO = "3",
                        NumberofRecords = obj.NumberofRecords,
                        OutwardInwardSupplyType = "3C & 3D- Exports with/without payment of tax (EXP)",
                        TaxableValue = Convert.ToString(obj.TaxableValue),
                        Centraltax = "0",
                        Statetax = "0",
                        StatetaxUTtax = "0",
                        Integratedtax = Convert.ToString(obj.Integratedtax),
                        Cess = Convert.ToString(obj.Cess)
                    });
                }

                // EXPSEZ rows fill section 4 under the same rule as exports: integrated tax and
                // cess only.
                var lstExps = lstAnx1Main.Where(x => x.NRBusinessType == "EXPSEZ").ToList();
                if (lstExps.Count > 0)
                {
                    foreach (var item in lstExps)
                    {
                        lstAnx1.Add(new Annexure1Summary()
                        {
                            img = "/DradeVel.BL;component/Images/Down1.png",
                            SNO = "4",
                            VType = item.VType,
                            DocumentType = item.DocumentType,
                            NoofInvoices = (item.NumberofRecords),
                            NumberofRecords = (item.NumberofRecords),
                            OutwardInwardSupplyType = "3E & 3F- Supplies to SEZ with/without payment of tax (SEZ)",
                            TaxableValue = item.TaxableValue,
                            Totaltaxablevalue = item.TaxableValue,
                            Centraltax = "0",
                            Statetax = "0",
                            StatetaxUTtax = "0",
                            Integratedtax = item.Integratedtax,
                            Cess = item.Cess

                        });
                    }
                }
                else
                {
                    lstAnx1.Add(new Annexure1Summary()
                    {
                        img = "/DradeVel.BL;component/Images/Down1.png",
                        SNO = "4",
                        NumberofRecords = obj.NumberofRecords,
                        OutwardInwardSupplyType = "3E & 3F- Supplies to SEZ with/without payment of tax (SEZ)",
                        TaxableValue = Convert.ToString(obj.TaxableValue),
                        Centraltax = "0",
                        Statetax = "0",
                        StatetaxUTtax = "0",
                        Integratedtax = Convert.ToString(obj.Integratedtax),
                        Cess = Convert.ToString(obj.Cess)
                    });
                }

                // Deemed exports keep all four tax columns from the data, unlike sections 3 and 4.
                var lstDe = lstAnx1Main.Where(x => x.NRBusinessType == "DE").ToList();
                if (lstDe.Count > 0)
                {
                    foreach (var item in lstDe)
                    {
                        lstAnx1.Add(new Annexure1Summary()
                        {
                            img = "/DradeVel.BL;component/Images/Down1.png",
                            SNO = "5",
                            VType = item.VType,
                            DocumentType = item.DocumentType,
                            NoofInvoices = (item.NumberofRecords),
                            NumberofRecords = (item.NumberofRecords),
                            OutwardInwardSupplyType = "3G- Deemed exports (DE)",
                            TaxableValue = item.TaxableValue,
                            Totaltaxablevalue = item.TaxableValue,
                            Centraltax = item.Centraltax,
                            Statetax = item.Statetax,
                            StatetaxUTtax = item.Statetax,
                            Integratedtax = item.Integratedtax,
                            Cess = item.Cess
                        });
                    }
                }
                else
                {
                    lstAnx1.Add(new Annexure1Summary()
                    {
                        img = "/DradeVel.BL;component/Images/Down1.png",
                        SNO = "5",
                        NumberofRecords = obj.NumberofRecords,
                        OutwardInwardSupplyType = "3G- Deemed exports (DE)",
                        TaxableValue = Convert.ToString(obj.TaxableValue),
                        Centraltax = Convert.ToString(obj.Centraltax),
                        Statetax = Convert.ToString(obj.Statetax),
                        Integratedtax = Convert.ToString(obj.Integratedtax),
                        Cess = Convert.ToString(obj.Cess)
                    });
                }

                // Row 6 sums every row added so far, which is exactly sections 1 to 5. It has to
                // be added here, before RCM and the later sections, because it reads the whole
                // list as it stands at this point. For example, B2C 100 plus B2B 200 plus nothing
                // else gives a taxable total of 300.
                lstAnx1.Add(new Annexure1Summary()
                {
                    img = "",
                    SNO = "6",
                    NumberofRecords = Convert.ToString(lstAnx1.Sum(x => Convert.ToInt32(string.IsNullOrWhiteSpace(x.NumberofRecords) ? "0" : x.NumberofRecords))),
                    OutwardInwardSupplyType = "Total Outward supplies(1 to 5)",
                    TaxableValue = Convert.ToString(lstAnx1.Sum(x => Convert.ToDecimal(String.IsNullOrWhiteSpace(x.TaxableValue) ? "0" : x.TaxableValue))),
                    Centraltax = Convert.ToString(lstAnx1.Sum(x => Convert.ToDecimal(String.IsNullOrWhiteSpace(x.Centraltax) ? "0" : x.Centraltax))),
                    Statetax = Convert.ToString(lstAnx1.Sum(x => Convert.ToDecimal(String.IsNullOrWhiteSpace(x.Statetax) ? "0" : x.Statetax))),
                    Integratedtax = Convert.ToString(lstAnx1.Sum(x => Convert.ToDecimal(String.IsNullOrWhiteSpace(x.Integratedtax) ? "0" : x.Integratedtax))),
                    Cess = Convert.ToString(lstAnx1.Sum(x => Convert.ToDecimal(String.IsNullOrWhiteSpace(x.Cess) ? "0" : x.Cess)))
                });

                // RCM is placed after total row 6, so inward reverse-charge supplies are kept out
                // of the outward total.
                var lstReverseCharges = lstAnx1Main.Where(x => x.NRBusinessType == "RCM").ToList();
                if (lstReverseCharges.Count > 0)
                {
                    foreach (var item in lstReverseCharges)
                    {
                        // RCM lines keep every tax column. Their debit notes were negated earlier,
                        // so they already reduce this section's figures.
                        lstAnx1.Add(new Annexure1Summary()
                        {
                            img = "/DradeVel.BL;component/Images/Down1.png",
                            SNO = "7",
                            VType = item.VType,
                            DocumentType = item.DocumentType,
                            NoofInvoices = (item.NumberofRecords),
                            NumberofRecords = (item.NumberofRecords),
                            OutwardInwardSupplyType = "3H- Inward supplies attracting reverse charge (RCM)",
                            TaxableValue = item.TaxableValue,
                            Totaltaxablevalue = item.TaxableValue,
                            Centraltax = item.Centraltax,
                            Statetax = item.Statetax,
                            StatetaxUTtax = item.Statetax,
                            Integratedtax = item.Integratedtax,
                            Cess = item.Cess
                        });
                    }
                    
                }
                else
                {
                    lstAnx1.Add(new Annexure1Summary()
                    {
                        img = "/DradeVel.BL;component/Images/Down1.png",
                        SNO = "7",
                        NumberofRecords = obj.NumberofRecords,
                        OutwardInwardSupplyType = "3H- Inward supplies attracting reverse charge (RCM)",
                        TaxableValue = Convert.ToString(obj.TaxableValue),
                        Centraltax = Convert.ToString(obj.Centraltax),
                        Statetax = Convert.ToString(obj.Statetax),
                        Integratedtax = Convert.ToString(obj.Integratedtax),
                        Cess = Convert.ToString(obj.Cess)
                    });
                }

                // Import of services uses the integrated-tax-only rule. Its lines are one of the
                // two groups added to row 6 to make row 12.
                var lstImps = lstAnx1Main.Where(x => x.NRBusinessType == "IMPS").ToList();
                if (lstImps.Count > 0)
                {
                    foreach (var item in lstImps)
                    {
                        lstAnx1.Add(new Annexure1Summary()
                        {
                            img = "/DradeVel.BL;component/Images/Down1.png",
                            SNO = "8",
                            VType = item.VType,
                            DocumentType = item.DocumentType,
                            NoofInvoices = (item.NumberofRecords),
                            NumberofRecords = (item.NumberofRecords),
                            OutwardInwardSupplyType = "3I- Import of Services (IMPS)",
                            TaxableValue = item.TaxableValue,
                            Totaltaxablevalue = item.TaxableValue,
                            Centraltax = "0",
                            Statetax = "0",
                            StatetaxUTtax = "0",
                            Integratedtax = item.Integratedtax,
                            Cess = item.Cess
                        });
                    }
                }
                else
                {
                    lstAnx1.Add(new Annexure1Summary()
                    {
                        img = "/DradeVel.BL;component/Images/Down1.png",
                        SNO = "8",
                        NumberofRecords = obj.NumberofRecords,
                        OutwardInwardSupplyType = "3I- Import of Services (IMPS)",
                        TaxableValue = Convert.ToString(obj.TaxableValue),
                        Centraltax = "0",
                        Statetax = "0",
                        StatetaxUTtax = "0",
                        Integratedtax = Convert.ToString(obj.Integratedtax),
                        Cess = Convert.ToString(obj.Cess)
                    });
                }

                // IMPG fills section 9, which is shown in the grid but left out of both the row 12
                // and the row 18 totals.
                var lstImpgs = lstAnx1Main.Where(x => x.NRBusinessType == "IMPG").ToList();
                if (lstImpgs.Count > 0)
                {
                    foreach (var item in lstImpgs)
                    {
                        lstAnx1.Add(new Annexure1Summary()
                        {
                            img = "/DradeVel.BL;component/Images/Down1.png",
                            SNO = "9",
                            VType = item.VType,
                            DocumentType = item.DocumentType,
                            NoofInvoices = (item.NumberofRecords),
                            NumberofRecords = (item.NumberofRecords),
                            OutwardInwardSupplyType = "3J- Import of Goods (IMPG)",
                            TaxableValue = item.TaxableValue,
                            Totaltaxablevalue = item.TaxableValue,
                            Centraltax = "0",
                            Statetax = "0",
                            StatetaxUTtax = "0",
                            Integratedtax = item.Integratedtax,
                            Cess = item.Cess
                        });
                    }
                }
                else
                {
                    lstAnx1.Add(new Annexure1Summary()
                    {
                        img = "/DradeVel.BL;component/Images/Down1.png",
                        SNO = "9",
                        NumberofRecords = obj.NumberofRecords,
                        OutwardInwardSupplyType = "3J- Import of Goods (IMPG)",
                        TaxableValue = Convert.ToString(obj.TaxableValue),
                        Centraltax = "0",
                        Statetax = "0",
                        StatetaxUTtax = "0",
                        Integratedtax = Convert.ToString(obj.Integratedtax),
                        Cess = Convert.ToString(obj.Cess)
                    });
                }

                // IMPGSEZ fills section 10, which is also left out of both liability totals.
                var lstImpgse = lstAnx1Main.Where(x => x.NRBusinessType == "IMPGSEZ").ToList();
                if (lstImpgse.Count > 0)
                {
                    foreach (var item in lstImpgse)
                    {
                        lstAnx1.Add(new Annexure1Summary()
                        {
                            img = "/DradeVel.BL;component/Images/Down1.png",
                            SNO = "10",
                            VType = item.VType,
                            DocumentType = item.DocumentType,
                            NoofInvoices = (item.NumberofRecords),
                            NumberofRecords = (item.NumberofRecords),
                            OutwardInwardSupplyType = "3K- Import of goods from SEZ units/developers (IMPG SEZ)",
                            TaxableValue = item.TaxableValue,
                            Totaltaxablevalue = item.TaxableValue,
                            Centraltax = "0",
                            Statetax = "0",
                            StatetaxUTtax = "0",
                            Integratedtax = item.Integratedtax,
                            Cess = item.Cess
                        });
                    }
                }
                else
                {
                    lstAnx1.Add(new Annexure1Summary()
                    {
                        img = "/DradeVel.BL;component/Images/Down1.png",
                        SNO = "10",
                        NumberofRecords = obj.NumberofRecords,
                        OutwardInwardSupplyType = "3K- Import of goods from SEZ units/developers (IMPG SEZ)",
                        TaxableValue = Convert.ToString(obj.TaxableValue),
                        Centraltax = "0",
                        Statetax = "0",
                        StatetaxUTtax = "0",
                        Integratedtax = Convert.ToString(obj.Integratedtax),
                        Cess = Convert.ToString(obj.Cess)
                    });
                }

                // Section 11 comes only from the saved edit values, and only the first entry whose
                // SNO is "3L" is used. Without one, a blank line is shown.
                lstEditFields = lstEditValues.Where(x => x.SNO == "3L").ToList();
                if (lstEditFields.Count > 0)
                {
                    // SGST from the saved entry fills both Statetax and StateUTtax. The final
                    // groupings rebuild StatetaxUTtax from Statetax, so the state column shows the
                    // same figure either way.
                    lstAnx1.Add(new Annexure1Summary()
                    {
                        img = "",
                        SNO = "11",
                        NumberofRecords = lstEditFields[0].NumberofRecords,
                        OutwardInwardSupplyType = "3L- Missing DocumentTypes (provisional credit availed)",
                        TaxableValue = Convert.ToString(lstEditFields[0].TaxableValue),
                        Centraltax = Convert.ToString(lstEditFields[0].CGST),
                        Statetax = Convert.ToString(lstEditFields[0].SGST),
                        StateUTtax = Convert.ToString(lstEditFields[0].SGST),
                        Integratedtax = Convert.ToString(lstEditFields[0].IGST),
                        Cess = Convert.ToString(lstEditFields[0].Cess)
                    });
                }
                else
                {
                    lstAnx1.Add(new Annexure1Summary()
                    {
                        img = "",
                        SNO = "11",
                        NumberofRecords = obj.NumberofRecords,
                        OutwardInwardSupplyType = "3L- Missing DocumentTypes (provisional credit availed)",
                        TaxableValue = Convert.ToString(obj.TaxableValue),
                        Centraltax = Convert.ToString(obj.Centraltax),
                        Statetax = Convert.ToString(obj.Statetax),
                        Integratedtax = Convert.ToString(obj.Integratedtax),
                        Cess = Convert.ToString(obj.Cess)
                    });
                }

                // Row 12 is row 6 plus rows 7 and 8 only. Rows 9, 10 and 11 do not enter this
                // total. The indexer [0] relies on row 6 always being present, which the
                // unconditional add above ensures. Rows 7 and 8 may hold several entries, one per
                // document type, so their values are summed rather than indexed. For example, row
                // 6 at 300, RCM at 50 and IMPS at 20 give 370.
                iTotNoOfRecords = Convert.ToInt32(String.IsNullOrWhiteSpace(lstAnx1.Where(x => x.SNO == "6").ToList()[0].NumberofRecords) ? "0" : lstAnx1.Where(x => x.SNO == "6").ToList()[0].NumberofRecords);
                // Record counts are never negated, so a credit note adds to the count while it
                // subtracts from the amounts. For example, 4 invoices and 1 credit note in row 7
                // add 5 records.
                iTotNoOfRecords = iTotNoOfRecords + Convert.ToInt32(lstAnx1.Where(x => x.SNO == "7").Sum(x => Convert.ToInt32(String.IsNullOrWhiteSpace(x.NumberofRecords) ? "0" : x.NumberofRecords)));
                iTotNoOfRecords = iTotNoOfRecords + Convert.ToInt32(lstAnx1.Where(x => x.SNO == "8").Sum(x => Convert.ToInt32(String.IsNullOrWhiteSpace(x.NumberofRecords) ? "0" : x.NumberofRecords)));

                // Each tax column follows the same three steps as the record count: read row 6 by
                // index, then add the sums of rows 7 and 8. A blank row 6 value counts as zero.
                dcmTotTaxableValue = Convert.ToDecimal(String.IsNullOrWhiteSpace(lstAnx1.Where(x => x.SNO == "6").ToList()[0].TaxableValue) ? "0" : lstAnx1.Where(x => x.SNO == "6").ToList()[0].TaxableValue);
                dcmTotTaxableValue = dcmTotTaxableValue + Convert.ToDecimal(lstAnx1.Where(x => x.SNO == "7").Sum(x => Convert.ToDecimal(String.IsNullOrWhiteSpace(x.TaxableValue) ? "0" : x.TaxableValue)));
                dcmTotTaxableValue = dcmTotTaxableValue + Convert.ToDecimal(lstAnx1.Where(x => x.SNO == "8").Sum(x => Convert.ToDecimal(String.IsNullOrWhiteSpace(x.TaxableValue) ? "0" : x.TaxableValue)));

                // Row 6's integrated tax already includes the export and SEZ lines, whose central
                // and state tax were fixed at zero.
                dcmTotIntegratedtax = Convert.ToDecimal(String.IsNullOrWhiteSpace(lstAnx1.Where(x => x.SNO == "6").ToList()[0].Integratedtax) ? "0" : lstAnx1.Where(x => x.SNO == "6").ToList()[0].Integratedtax);
                dcmTotIntegratedtax = dcmTotIntegratedtax + Convert.ToDecimal(lstAnx1.Where(x => x.SNO == "7").Sum(x => Convert.ToDecimal(String.IsNullOrWhiteSpace(x.Integratedtax) ? "0" : x.Integratedtax)));
                dcmTotIntegratedtax = dcmTotIntegratedtax + Convert.ToDecimal(lstAnx1.Where(x => x.SNO == "8").Sum(x => Convert.ToDecimal(String.IsNullOrWhiteSpace(x.Integratedtax) ? "0" : x.Integratedtax)));

                dcmTotCentraltax = Convert.ToDecimal(String.IsNullOrWhiteSpace(lstAnx1.Where(x => x.SNO == "6").ToList()[0].Centraltax) ? "0" : lstAnx1.Where(x => x.SNO == "6").ToList()[0].Centraltax);
                dcmTotCentraltax = dcmTotCentraltax + Convert.ToDecimal(lstAnx1.Where(x => x.SNO == "7").Sum(x => Convert.ToDecimal(String.IsNullOrWhiteSpace(x.Centraltax) ? "0" : x.Centraltax)));
                dcmTotCentraltax = dcmTotCentraltax + Convert.ToDecimal(lstAnx1.Where(x => x.SNO == "8").Sum(x => Convert.ToDecimal(String.IsNullOrWhiteSpace(x.Centraltax) ? "0" : x.Centraltax)));

                dcmTotStatetax = Convert.ToDecimal(String.IsNullOrWhiteSpace(lstAnx1.Where(x => x.SNO == "6").ToList()[0].Statetax) ? "0" : lstAnx1.Where(x => x.SNO == "6").ToList()[0].Statetax);
                dcmTotStatetax = dcmTotStatetax + Convert.ToDecimal(lstAnx1.Where(x => x.SNO == "7").Sum(x => Convert.ToDecimal(String.IsNullOrWhiteSpace(x.Statetax) ? "0" : x.Statetax)));
                dcmTotStatetax = dcmTotStatetax + Convert.ToDecimal(lstAnx1.Where(x => x.SNO == "8").Sum(x => Convert.ToDecimal(String.IsNullOrWhiteSpace(x.Statetax) ? "0" : x.Statetax)));

                dcmTotCess = Convert.ToDecimal(String.IsNullOrWhiteSpace(lstAnx1.Where(x => x.SNO == "6").ToList()[0].Cess) ? "0" : lstAnx1.Where(x => x.SNO == "6").ToList()[0].Cess);
                dcmTotCess = dcmTotCess + Convert.ToDecimal(lstAnx1.Where(x => x.SNO == "7").Sum(x => Convert.ToDecimal(String.IsNullOrWhiteSpace(x.Cess) ? "0" : x.Cess)));
                dcmTotCess = dcmTotCess + Convert.ToDecimal(lstAnx1.Where(x => x.SNO == "8").Sum(x => Convert.ToDecimal(String.IsNullOrWhiteSpace(x.Cess) ? "0" : x.Cess)));

                // Row 12 is added only after its totals are computed, so its own values are not
                // part of its sums. Like row 6, it carries no image.
                lstAnx1.Add(new Annexure1Summary()
                {
                    img = "",
                    SNO = "12",
                    NumberofRecords = Convert.ToString(iTotNoOfRecords),
                    OutwardInwardSupplyType = "Total Liability excluding amendments(6+7+8)",
                    TaxableValue = Convert.ToString(dcmTotTaxableValue),
                    Integratedtax = Convert.ToString(dcmTotIntegratedtax),
                    Centraltax = Convert.ToString(dcmTotCentraltax),
                    Statetax = Convert.ToString(dcmTotStatetax),
                    Cess = Convert.ToString(dcmTotCess)
                });

                // E-commerce supplies come after row 12 and are not counted in either liability
                // total.
                var lstEcomSales = lstAnx1Main.Where(x => x.NRBusinessType == "EcomSales").ToList();
                if (lstEcomSales.Count > 0)
                {
                    foreach (var item in lstEcomSales)
                    {
                        lstAnx1.Add(new Annexure1Summary()
                        {
                            img = "/DradeVel.BL;component/Images/Down1.png",
                            SNO = "13",
                            VType = item.VType,
                            DocumentType = item.DocumentType,
                            NoofInvoices = (item.NumberofRecords),
                            NumberofRecords = (item.NumberofRecords),
                            OutwardInwardSupplyType = "4- Supplies made through e-commerce operators",
                            TaxableValue = item.TaxableValue,
                            Totaltaxablevalue = item.TaxableValue,
                            Centraltax = item.Centraltax,
                            Statetax = item.Statetax,
                            StatetaxUTtax = item.Statetax,
                            Integratedtax = item.Integratedtax,
                            Cess = item.Cess
                        });
                    }                    
                }
                else
                {
                    lstAnx1.Add(new Annexure1Summary()
                    {
                        img = "/DradeVel.BL;component/Images/Down1.png",
                        SNO = "13",
                        NumberofRecords = obj.NumberofRecords,
                        OutwardInwardSupplyType = "4- Supplies made through e-commerce operators",
                        TaxableValue = Convert.ToString(obj.TaxableValue),
                        Centraltax = Convert.ToString(obj.Centraltax),
                        Statetax = Convert.ToString(obj.Statetax),
                        Integratedtax = Convert.ToString(obj.Integratedtax),
                        Cess = Convert.ToString(obj.Cess)
                    });
                }

                // A saved edit entry for B2BA takes precedence over the computed amendment rows.
                // Computed rows are used only when no saved entry exists.
                lstEditFields = lstEditValues.Where(x => x.SNO == "SalB2BA").ToList();
                // The computed B2BA rows are gathered even when a saved entry exists, but they are
                // only used in the else-if branch.
                var lstAmReg = lstAnx1Main.Where(x => x.NRBusinessType == "SalB2BA").ToList();
                if (lstEditFields.Count > 0)
                {
                    // The saved count comes from Other rather than NumberofRecords. It is
                    // converted to decimal and rounded to the nearest int, so "3.0" gives "3". The
                    // saved entry stands in for all computed B2BA lines, so section 14 then shows
                    // one line with no document type.
                    lstAnx1.Add(new Annexure1Summary()
                    {
                        img = "/DradeVel.BL;component/Images/Down1.png",
                        SNO = "14",                        
                        NumberofRecords = Convert.ToInt32(Convert.ToDecimal(lstEditFields[0].Other)).ToString(),
                        OutwardInwardSupplyType = "3B. Amendment regular- registered persons (B2BA)",                        
                        TaxableValue = Convert.ToString(lstEditFields[0].TaxableValue),
                        Centraltax = Convert.ToString(lstEditFields[0].CGST),
                        Statetax = Convert.ToString(lstEditFields[0].SGST),
                        StatetaxUTtax = Convert.ToString(lstEditFields[0].SGST),
                        Integratedtax= Convert.ToString(lstEditFields[0].IGST),
                        Cess= Convert.ToString(lstEditFields[0].Cess)
                    });
                }
                else if (lstAmReg.Count > 0)
                {
                    foreach (var item in lstAmReg)
                    {
                        lstAnx1.Add(new Annexure1Summary()
                        {
                            img = "/DradeVel.BL;component/Images/Down1.png",
                            SNO = "14",
                            VType = item.VType,
                            DocumentType = item.DocumentType,
                            NoofInvoices = (item.NumberofRecords),
                            NumberofRecords = (item.NumberofRecords),
                            OutwardInwardSupplyType = "3B. Amendment regular- registered persons (B2BA)",
                            TaxableValue = item.TaxableValue,
                            Totaltaxablevalue = item.TaxableValue,
                            Centraltax = item.Centraltax,
                            Statetax = item.Statetax,
                            StatetaxUTtax = item.Statetax,
                            Integratedtax = item.Integratedtax,
                            Cess = item.Cess
                        });
                    }
                    
                }
                else
                {
                    // This placeholder sets bExpand instead of img. Neither value survives the
                    // final groupings, which build new objects.
                    lstAnx1.Add(new Annexure1Summary()
                    {
                        bExpand = "false",
                        SNO = "14",
                        NumberofRecords = obj.NumberofRecords,
                        OutwardInwardSupplyType = "3B. Amendment regular- registered persons (B2BA)",
                        TaxableValue = Convert.ToString(obj.TaxableValue),
                        Centraltax = Convert.ToString(obj.Centraltax),
                        Statetax = Convert.ToString(obj.Statetax),
                        Integratedtax = Convert.ToString(obj.Integratedtax),
                        Cess = Convert.ToString(obj.Cess)
                    });
                }

                // This lookup matches on Description, while the B2BA lookup above matches on SNO.
                lstEditFields = lstEditValues.Where(x => x.Description == "SalB2BAO").ToList();
                if (lstEditFields.Count > 0)
                {
                    // Section 15 has no computed source, so only a saved SalB2BAO entry can fill
                    // it. Otherwise the placeholder below is used.
                    lstAnx1.Add(new Annexure1Summary()
                    {
                        img = "/DradeVel.BL;component/Images/Down1.png",
                        SNO = "15",
                        NumberofRecords = lstEditFields[0].NumberofRecords,
                        OutwardInwardSupplyType = "3BA. Amendment (others)- registered persons (B2BAO)",
                        TaxableValue = Convert.ToString(lstEditFields[0].TaxableValue),
                        Centraltax = Convert.ToString(lstEditFields[0].CGST),
                        Statetax = Convert.ToString(lstEditFields[0].SGST),
                        StatetaxUTtax = Convert.ToString(lstEditFields[0].SGST),
                        Integratedtax = Convert.ToString(lstEditFields[0].IGST),
                        Cess = Convert.ToString(lstEditFields[0].Cess)
                    });
                }
                else
                {
                    lstAnx1.Add(new Annexure1Summary()
                    {
                        img = "",
                        SNO = "15",
                        NumberofRecords = obj.NumberofRecords,
                        OutwardInwardSupplyType = "3BA. Amendment (others)- registered persons (B2BAO)",
                        TaxableValue = Convert.ToString(obj.TaxableValue),
                        Centraltax = Convert.ToString(obj.Centraltax),
                        Statetax = Convert.ToString(obj.Statetax),
                        Integratedtax = Convert.ToString(obj.Integratedtax),
                        Cess = Convert.ToString(obj.Cess)
                    });
                }

                // As with B2BA, a saved edit entry overrides the computed EXPSEZA rows. Only its
                // integrated tax and cess are taken, and central and state tax stay "0".
                lstEditFields = lstEditValues.Where(x => x.Description == "EXPSEZA").ToList();
                var lstAmExps = lstAnx1Main.Where(x => x.NRBusinessType == "EXPSEZA").ToList();
                if (lstEditFields.Count > 0)
                {
                    // Only the first saved entry whose Description is EXPSEZA is used, and any
                    // others with that Description are ignored.
                    lstAnx1.Add(new Annexure1Summary()
                    {
                        img = "/DradeVel.BL;component/Images/Down1.png",
                        SNO = "16",
                        NumberofRecords = lstEditFields[0].NumberofRecords,
                        OutwardInwardSupplyType = "3EA & 3FA. Amendment- Supplies to SEZ with/without Payment of Tax (SEZA)",
                        TaxableValue = Convert.ToString(lstEditFields[0].TaxableValue),
                        Centraltax = "0",
                        Statetax = "0",
                        StatetaxUTtax = "0",
                        Integratedtax = Convert.ToString(lstEditFields[0].IGST),
                        Cess =Convert.ToString(lstEditFields[0].Cess)
                    });
                }
                else if (lstAmExps.Count > 0)
                {
                    foreach (var item in lstAmExps)
                    {
                        lstAnx1.Add(new Annexure1Summary()
                        {
                            img = "/DradeVel.BL;component/Images/Down1.png",
                            SNO = "16",
                            VType = item.VType,
                            DocumentType = item.DocumentType,
                            NoofInvoices = (item.NumberofRecords),
                            NumberofRecords = (item.NumberofRecords),
                            OutwardInwardSupplyType = "3EA & 3FA. Amendment- Supplies to SEZ with/without Payment of Tax (SEZA)",
                            TaxableValue = item.TaxableValue,
                            Totaltaxablevalue = item.TaxableValue,
                            Centraltax = "0",
                            Statetax = "0",
                            StatetaxUTtax = "0",
                            Integratedtax = item.Integratedtax,
                            Cess = item.Cess
                        });
                    }
                    
                }
                else
                {
                    lstAnx1.Add(new Annexure1Summary()
                    {
                        img = "",
                        SNO = "16",
                        NumberofRecords = obj.NumberofRecords,
                        OutwardInwardSupplyType = "3EA & 3FA. Amendment- Supplies to SEZ with/without Payment of Tax (SEZA)",
                        TaxableValue = Convert.ToString(obj.TaxableValue),
                        Centraltax = "0",
                        Statetax = "0",
                        StatetaxUTtax = "0",
                        Integratedtax = Convert.ToString(obj.Integratedtax),
                        Cess = Convert.ToString(obj.Cess)
                    });
                }

                // A saved DEA entry takes precedence over the computed rows, and its first entry
                // supplies every tax column.
                lstEditFields = lstEditValues.Where(x => x.Description == "DEA").ToList();
                var lstam = lstAnx1Main.Where(x => x.NRBusinessType == "DEA").ToList();
                if (lstEditFields.Count > 0)
                {
                    // The saved DEA line has no image and no document type. After the final
                    // grouping it stands as one line under SNO 17.
                    lstAnx1.Add(new Annexure1Summary()
                    {
                        img = "",
                        SNO = "17",
                        NumberofRecords = lstEditFields[0].NumberofRecords,
                        OutwardInwardSupplyType = "3E&3G. Amendment- Deemed exports (DEA)",
                        TaxableValue = Convert.ToString(lstEditFields[0].TaxableValue),
                        Centraltax = Convert.ToString(lstEditFields[0].CGST),
                        Statetax = Convert.ToString(lstEditFields[0].SGST),
                        StatetaxUTtax = Convert.ToString(lstEditFields[0].SGST),
                        Integratedtax = Convert.ToString(lstEditFields[0].IGST),
                        Cess = Convert.ToString(lstEditFields[0].Cess)
                    });
                }
                else if (lstam.Count > 0)
                {
                    foreach (var item in lstam)
                    {
                        lstAnx1.Add(new Annexure1Summary()
                        {
                            img = "/DradeVel.BL;component/Images/Down1.png",
                            SNO = "17",
                            VType = item.VType,
                            DocumentType = item.DocumentType,
                            NoofInvoices = (item.NumberofRecords),
                            NumberofRecords = (item.NumberofRecords),
                            OutwardInwardSupplyType = "3E&3G. Amendment- Deemed exports (DEA)",
                            TaxableValue = item.TaxableValue,
                            Totaltaxablevalue = item.TaxableValue,
                            Centraltax = item.Centraltax,
                            Statetax = item.Statetax,
                            StatetaxUTtax = item.Statetax,
                            Integratedtax = item.Integratedtax,
                            Cess = item.Cess
                        });
                    }
                    
                }
                else
                {
                    lstAnx1.Add(new Annexure1Summary()
                    {
                        img = "",
                        SNO = "17",
                        NumberofRecords = obj.NumberofRecords,
                        OutwardInwardSupplyType = "3E&3G. Amendment- Deemed exports (DEA)",
                        TaxableValue = Convert.ToString(obj.TaxableValue),
                        Centraltax = Convert.ToString(obj.Centraltax),
                        Statetax = Convert.ToString(obj.Statetax),
                        Integratedtax = Convert.ToString(obj.Integratedtax),
                        Cess = Convert.ToString(obj.Cess)
                    });
                }

                // Row 18 is row 12 plus amendment rows 14 to 17. Row 12 is read by index because
                // it is always added once, and the others are summed because each may hold one
                // entry per document type or a single placeholder.
                iTotNoOfRecords = Convert.ToInt32(String.IsNullOrWhiteSpace(lstAnx1.Where(x => x.SNO == "12").ToList()[0].NumberofRecords) ? "0" : lstAnx1.Where(x => x.SNO == "12").ToList()[0].NumberofRecords);
                // Counts are summed the same way as amounts. A saved entry's count text must parse
                // as an int here, or Convert throws and the catch ends the method.
                iTotNoOfRecords = iTotNoOfRecords + Convert.ToInt32(lstAnx1.Where(x => x.SNO == "14").Sum(x => Convert.ToInt32(String.IsNullOrWhiteSpace(x.NumberofRecords) ? "0" : x.NumberofRecords)));
                iTotNoOfRecords = iTotNoOfRecords + Convert.ToInt32(lstAnx1.Where(x => x.SNO == "15").Sum(x => Convert.ToInt32(String.IsNullOrWhiteSpace(x.NumberofRecords) ? "0" : x.NumberofRecords)));
                iTotNoOfRecords = iTotNoOfRecords + Convert.ToInt32(lstAnx1.Where(x => x.SNO == "16").Sum(x => Convert.ToInt32(String.IsNullOrWhiteSpace(x.NumberofRecords) ? "0" : x.NumberofRecords)));
                iTotNoOfRecords = iTotNoOfRecords + Convert.ToInt32(lstAnx1.Where(x => x.SNO == "17").Sum(x => Convert.ToInt32(String.IsNullOrWhiteSpace(x.NumberofRecords) ? "0" : x.NumberofRecords)));

                // As for row 12, each column starts from row 12 by assignment and then adds the
                // summed amendment rows. For example, row 12 taxable 370, B2BA 30 and DEA -10 give
                // 390.
                dcmTotTaxableValue = Convert.ToDecimal(String.IsNullOrWhiteSpace(lstAnx1.Where(x => x.SNO == "12").ToList()[0].TaxableValue) ? "0" : lstAnx1.Where(x => x.SNO == "12").ToList()[0].TaxableValue);
                dcmTotTaxableValue = dcmTotTaxableValue + Convert.ToDecimal(lstAnx1.Where(x => x.SNO == "14").Sum(x => Convert.ToDecimal(String.IsNullOrWhiteSpace(x.TaxableValue) ? "0" : x.TaxableValue)));
                dcmTotTaxableValue = dcmTotTaxableValue + Convert.ToDecimal(lstAnx1.Where(x => x.SNO == "15").Sum(x => Convert.ToDecimal(String.IsNullOrWhiteSpace(x.TaxableValue) ? "0" : x.TaxableValue)));
                dcmTotTaxableValue = dcmTotTaxableValue + Convert.ToDecimal(lstAnx1.Where(x => x.SNO == "16").Sum(x => Convert.ToDecimal(String.IsNullOrWhiteSpace(x.TaxableValue) ? "0" : x.TaxableValue)));
                dcmTotTaxableValue = dcmTotTaxableValue + Convert.ToDecimal(lstAnx1.Where(x => x.SNO == "17").Sum(x => Convert.ToDecimal(String.IsNullOrWhiteSpace(x.TaxableValue) ? "0" : x.TaxableValue)));

                dcmTotIntegratedtax = Convert.ToDecimal(String.IsNullOrWhiteSpace(lstAnx1.Where(x => x.SNO == "12").ToList()[0].Integratedtax) ? "0" : lstAnx1.Where(x => x.SNO == "12").ToList()[0].Integratedtax);
                dcmTotIntegratedtax = dcmTotIntegratedtax + Convert.ToDecimal(lstAnx1.Where(x => x.SNO == "14").Sum(x => Convert.ToDecimal(String.IsNullOrWhiteSpace(x.Integratedtax) ? "0" : x.Integratedtax)));
                dcmTotIntegratedtax = dcmTotIntegratedtax + Convert.ToDecimal(lstAnx1.Where(x => x.SNO == "15").Sum(x => Convert.ToDecimal(String.IsNullOrWhiteSpace(x.Integratedtax) ? "0" : x.Integratedtax)));
                dcmTotIntegratedtax = dcmTotIntegratedtax + Convert.ToDecimal(lstAnx1.Where(x => x.SNO == "16").Sum(x => Convert.ToDecimal(String.IsNullOrWhiteSpace(x.Integratedtax) ? "0" : x.Integratedtax)));
                dcmTotIntegratedtax = dcmTotIntegratedtax + Convert.ToDecimal(lstAnx1.Where(x => x.SNO == "17").Sum(x => Convert.ToDecimal(String.IsNullOrWhiteSpace(x.Integratedtax) ? "0" : x.Integratedtax)));

                dcmTotCentraltax = Convert.ToDecimal(String.IsNullOrWhiteSpace(lstAnx1.Where(x => x.SNO == "12").ToList()[0].Centraltax) ? "0" : lstAnx1.Where(x => x.SNO == "12").ToList()[0].Centraltax);
                dcmTotCentraltax = dcmTotCentraltax + Convert.ToDecimal(lstAnx1.Where(x => x.SNO == "14").Sum(x => Convert.ToDecimal(String.IsNullOrWhiteSpace(x.Centraltax) ? "0" : x.Centraltax)));
                dcmTotCentraltax = dcmTotCentraltax + Convert.ToDecimal(lstAnx1.Where(x => x.SNO == "15").Sum(x => Convert.ToDecimal(String.IsNullOrWhiteSpace(x.Centraltax) ? "0" : x.Centraltax)));
                dcmTotCentraltax = dcmTotCentraltax + Convert.ToDecimal(lstAnx1.Where(x => x.SNO == "16").Sum(x => Convert.ToDecimal(String.IsNullOrWhiteSpace(x.Centraltax) ? "0" : x.Centraltax)));
                dcmTotCentraltax = dcmTotCentraltax + Convert.ToDecimal(lstAnx1.Where(x => x.SNO == "17").Sum(x => Convert.ToDecimal(String.IsNullOrWhiteSpace(x.Centraltax) ? "0" : x.Centraltax)));

                dcmTotStatetax = Convert.ToDecimal(String.IsNullOrWhiteSpace(lstAnx1.Where(x => x.SNO == "12").ToList()[0].Statetax) ? "0" : lstAnx1.Where(x => x.SNO == "12").ToList()[0].Statetax);
                dcmTotStatetax = dcmTotStatetax + Convert.ToDecimal(lstAnx1.Where(x => x.SNO == "14").Sum(x => Convert.ToDecimal(String.IsNullOrWhiteSpace(x.Statetax) ? "0" : x.Statetax)));
                dcmTotStatetax = dcmTotStatetax + Convert.ToDecimal(lstAnx1.Where(x => x.SNO == "15").Sum(x => Convert.ToDecimal(String.IsNullOrWhiteSpace(x.Statetax) ? "0" : x.Statetax)));
                dcmTotStatetax = dcmTotStatetax + Convert.ToDecimal(lstAnx1.Where(x => x.SNO == "16").Sum(x => Convert.ToDecimal(String.IsNullOrWhiteSpace(x.Statetax) ? "0" : x.Statetax)));
                dcmTotStatetax = dcmTotStatetax + Convert.ToDecimal(lstAnx1.Where(x => x.SNO == "17").Sum(x => Convert.ToDecimal(String.IsNullOrWhiteSpace(x.Statetax) ? "0" : x.Statetax)));

                dcmTotCess = Convert.ToDecimal(String.IsNullOrWhiteSpace(lstAnx1.Where(x => x.SNO == "12").ToList()[0].Cess) ? "0" : lstAnx1.Where(x => x.SNO == "12").ToList()[0].Cess);
                dcmTotCess = dcmTotCess + Convert.ToDecimal(lstAnx1.Where(x => x.SNO == "14").Sum(x => Convert.ToDecimal(String.IsNullOrWhiteSpace(x.Cess) ? "0" : x.Cess)));
                dcmTotCess = dcmTotCess + Convert.ToDecimal(lstAnx1.Where(x => x.SNO == "15").Sum(x => Convert.ToDecimal(String.IsNullOrWhiteSpace(x.Cess) ? "0" : x.Cess)));
                dcmTotCess = dcmTotCess + Convert.ToDecimal(lstAnx1.Where(x => x.SNO == "16").Sum(x => Convert.ToDecimal(String.IsNullOrWhiteSpace(x.Cess) ? "0" : x.Cess)));
                dcmTotCess = dcmTotCess + Convert.ToDecimal(lstAnx1.Where(x => x.SNO == "17").Sum(x => Convert.ToDecimal(String.IsNullOrWhiteSpace(x.Cess) ? "0" : x.Cess)));

                // Row 18 is the last line added. GroupBy yields groups in the order their first
                // element appears, so both final groupings keep the section order from 1 to 18.
                lstAnx1.Add(new Annexure1Summary()
                {
                    img = "",
                    SNO = "18",
                    NumberofRecords = Convert.ToString(iTotNoOfRecords),
                    OutwardInwardSupplyType = "Total Liability including amendments(12+14+15+16+17)",
                    TaxableValue = Convert.ToString(dcmTotTaxableValue),
                    Integratedtax = Convert.ToString(dcmTotIntegratedtax),
                    Centraltax = Convert.ToString(dcmTotCentraltax),
                    Statetax = Convert.ToString(dcmTotStatetax),
                    Cess = Convert.ToString(dcmTotCess)
                });

                // Lines added in this method never set NRBusinessType, so this grouping in effect
                // merges entries that share an SNO, a label and a document type. When a count sums
                // to zero it is shown as an empty string rather than "0". Amounts stay as decimal
                // text, so a zero amount shows as a number.
                lstAnx1 = lstAnx1.GroupBy(x => new { x.SNO, x.OutwardInwardSupplyType, x.NRBusinessType, x.DocumentType }).Select(z => new Annexure1Summary()
                {
                    SNO = z.Key.SNO,
                    DocumentType = z.Key.DocumentType,
                    OutwardInwardSupplyType = z.Key.OutwardInwardSupplyType,
                    NRBusinessType = z.Key.NRBusinessType,
                    NumberofRecords = Convert.ToInt32(z.Sum(k => String.IsNullOrEmpty(k.NumberofRecords) ? 0 : Convert.ToInt32(k.NumberofRecords))) == 0 ? "" : z.Sum(k => String.IsNullOrEmpty(k.NumberofRecords) ? 0 : Convert.ToInt32(k.NumberofRecords)).ToString(),
                    NoofInvoices = Convert.ToInt32(z.Sum(k => String.IsNullOrEmpty(k.NoofInvoices) ? 0 : Convert.ToInt32(k.NoofInvoices))) == 0 ? "" : z.Sum(k => String.IsNullOrEmpty(k.NoofInvoices) ? 0 : Convert.ToInt32(k.NoofInvoices)).ToString(),
                    TaxableValue = z.Sum(k => String.IsNullOrEmpty(k.TaxableValue) ? dEmpty : Convert.ToDecimal(k.TaxableValue)).ToString(),
                    Totaltaxablevalue = z.Sum(k => String.IsNullOrEmpty(k.TaxableValue) ? dEmpty : Convert.ToDecimal(k.TaxableValue)).ToString(),
                    Centraltax = z.Sum(k => String.IsNullOrEmpty(k.Centraltax) ? dEmpty : Convert.ToDecimal(k.Centraltax)).ToString(),
                    Statetax = z.Sum(k => String.IsNullOrEmpty(k.Statetax) ? dEmpty : Convert.ToDecimal(k.Statetax)).ToString(),
                    StatetaxUTtax = z.Sum(k => String.IsNullOrEmpty(k.Statetax) ? dEmpty : Convert.ToDecimal(k.Statetax)).ToString(),
                    Integratedtax = z.Sum(k => String.IsNullOrEmpty(k.Integratedtax) ? dEmpty : Convert.ToDecimal(k.Integratedtax)).ToString(),
                    Cess = z.Sum(k => String.IsNullOrEmpty(k.Cess) ? dEmpty : Convert.ToDecimal(k.Cess)).ToString(),                    
                }
                ).ToList();
                
                // lstMainSummary keeps the per-document-type breakdown, taken before the
                // per-section collapse below.
                lstMainSummary = lstAnx1;

                // Collapses each section to a single line for display, adding its document types
                // together. Credit and debit notes were already negated, so a section's figures
                // are net values.
                lstAnx1 = lstAnx1.GroupBy(x => new { x.SNO, x.OutwardInwardSupplyType }).Select(z => new Annexure1Summary()
                {
                    SNO = z.Key.SNO,
                    OutwardInwardSupplyType = z.Key.OutwardInwardSupplyType,
                    NumberofRecords = Convert.ToInt32(z.Sum(k => String.IsNullOrEmpty(k.NumberofRecords) ? 0 : Convert.ToInt32(k.NumberofRecords))) == 0 ? "" : z.Sum(k => String.IsNullOrEmpty(k.NumberofRecords) ? 0 : Convert.ToInt32(k.NumberofRecords)).ToString(),
                    NoofInvoices = Convert.ToInt32(z.Sum(k => String.IsNullOrEmpty(k.NoofInvoices) ? 0 : Convert.ToInt32(k.NoofInvoices))) == 0 ? "" : z.Sum(k => String.IsNullOrEmpty(k.NoofInvoices) ? 0 : Convert.ToInt32(k.NoofInvoices)).ToString(),
                    TaxableValue = z.Sum(k => String.IsNullOrEmpty(k.TaxableValue) ? dEmpty : Convert.ToDecimal(k.TaxableValue)).ToString(),
                    Totaltaxablevalue = z.Sum(k => String.IsNullOrEmpty(k.TaxableValue) ? dEmpty : Convert.ToDecimal(k.TaxableValue)).ToString(),
                    Centraltax = z.Sum(k => String.IsNullOrEmpty(k.Centraltax) ? dEmpty : Convert.ToDecimal(k.Centraltax)).ToString(),
                    Statetax = z.Sum(k => String.IsNullOrEmpty(k.Statetax) ? dEmpty : Convert.ToDecimal(k.Statetax)).ToString(),
                    StatetaxUTtax = z.Sum(k => String.IsNullOrEmpty(k.Statetax) ? dEmpty : Convert.ToDecimal(k.Statetax)).ToString(),
                    Integratedtax = z.Sum(k => String.IsNullOrEmpty(k.Integratedtax) ? dEmpty : Convert.ToDecimal(k.Integratedtax)).ToString(),
                    Cess = z.Sum(k => String.IsNullOrEmpty(k.Cess) ? dEmpty : Convert.ToDecimal(k.Cess)).ToString(),
                }
                ).ToList();
                
                // The grid shows the collapsed per-section list. The detailed one remains in
                // lstMainSummary.
                DGVNA1Main.ItemsSource = lstAnx1;
            }
            catch (Exception ex)
            {
                // Any failure, including a bad number format, is shown to the user and logged, and
                // the method reports false. Fields already assigned earlier in the method keep
                // their new values.
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                // Only the exception message is logged, with a timestamp and the method name. The
                // stack trace is not kept.
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdNewGSTReturns] LoadNormalAnnexure1Data() : " + ex.Message.ToString());
                return false;
            }
            // Reached only when every step succeeded and DGVNA1Main is bound to the per-section
            // list.
            return true;
        }
    }
}
