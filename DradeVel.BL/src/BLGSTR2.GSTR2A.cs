using Focus.Common.DataStructs;
using DradeVel.DataStructs;
using TelsaRix.Schema.Models.GSTR2;
using System;
using System.Collections.Generic;
using System.Linq;
using B2B_Inward = TelsaRix.Schema.Models.GSTR2A.B2B_Inward;
using CDN_Inward = TelsaRix.Schema.Models.GSTR2A.CDN_Inward;

namespace DradeVel.BL
{
    /// <summary>
    /// The GSTR-2A reconciliation that the GSTR-2A screen (015's grdMainGSTR2A.FillGSTR2Data) and
    /// the web part (016's GSTR2AW.FillGSTR2Data) call: the suppliers' documents downloaded from the
    /// portal (or read from its file) as GSTR-2 rows, and their match with the period's purchase
    /// vouchers.
    /// </summary>
    public partial class BLGSTR2
    {
        /// <summary>
        /// The portal's GSTR-2A invoices flattened to one row per invoice line (rate), with the
        /// supplier's GSTIN, filing statuses and return period; null with the reason in strError when
        /// they cannot be read.
        /// </summary>
        public List<B2BG2Js> GetGSTR2AB2Binvoices(List<B2B_Inward> lstB2B, ref string strError)
        {
            try
            {
                List<B2BG2Js> lstRows = new List<B2BG2Js>();
                foreach (B2B_Inward objSupplier in lstB2B)
                {
                    foreach (var objInv in objSupplier.inv)
                    {
                        foreach (var objItm in objInv.itms)
                        {
                            lstRows.Add(new B2BG2Js
                            {
                                ctin = objSupplier.ctin,
                                cfs = objSupplier.cfs,
                                cfs3b = objSupplier.cfs3b,
                                retperiod = objSupplier.retperiod,
                                chksum = objInv.chksum,
                                inum = objInv.inum,
                                idt = objInv.idt,
                                val = objInv.val,
                                pos = objInv.pos,
                                rchrg = objInv.rchrg,
                                inv_typ = objInv.inv_typ,
                                rt = objItm.itm_det.rt,
                                txval = objItm.itm_det.txval,
                                iamt = objItm.itm_det.iamt,
                                camt = objItm.itm_det.camt,
                                samt = objItm.itm_det.samt,
                                csamt = objItm.itm_det.csamt
                            });
                        }
                    }
                }
                return lstRows;
            }
            catch (Exception ex)
            {
                strError = ex.Message;
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGSTR2] GetGSTR2AB2Binvoices : " + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// The portal's GSTR-2A credit/debit notes flattened to one row per note line (rate), with
        /// the invoice each adjusts; null with the reason in strError when they cannot be read.
        /// </summary>
        public List<CDNRG2Js> GetGSTR2ACDNinvoices(List<CDN_Inward> lstCDN, ref string strError)
        {
            try
            {
                List<CDNRG2Js> lstRows = new List<CDNRG2Js>();
                foreach (CDN_Inward objSupplier in lstCDN)
                {
                    foreach (var objNote in objSupplier.nt)
                    {
                        foreach (var objItm in objNote.itms)
                        {
                            lstRows.Add(new CDNRG2Js
                            {
                                ctin = objSupplier.ctin,
                                cfs = objSupplier.cfs,
                                cfs3b = objSupplier.cfs3b,
                                retperiod = objSupplier.retperiod,
                                chksum = objNote.chksum,
                                ntty = objNote.ntty,
                                nt_num = objNote.nt_num,
                                nt_dt = objNote.nt_dt,
                                rsn = objNote.rsn,
                                p_gst = objNote.p_gst,
                                inum = objNote.inum,
                                idt = objNote.idt,
                                val = objNote.val,
                                rt = objItm.itm_det.rt,
                                txval = objItm.itm_det.txval,
                                iamt = objItm.itm_det.iamt,
                                camt = objItm.itm_det.camt,
                                samt = objItm.itm_det.samt,
                                csamt = objItm.itm_det.csamt
                            });
                        }
                    }
                }
                return lstRows;
            }
            catch (Exception ex)
            {
                strError = ex.Message;
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGSTR2] GetGSTR2ACDNinvoices : " + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// The GSTR-2A reconciliation of a period (sSEDates, the month of sDate or the for-period
        /// range): the period's purchase vouchers are read as the GSTR-2B reconciliation reads them
        /// (BLGSTR2B.GetGSTR2BData, books only) and matched with the downloaded invoices (lstB2B) and
        /// notes (lstCDNR) under the GSTR-2A reconciliation settings (ReconcileGSTR2A). The
        /// vouchers' check log goes to sLogFile.
        /// </summary>
        public G2OnlineData GetGSTR2AReconciliationData(int iCompanyId, GSTPreferences objPref, List<GSTR2Report> lstB2B, List<GSTR2Report> lstCDNR, string sSEDates, string sTagQry, string sDate,
            List<GSTR1Filter> lstFilter, int iEnableCrDrBodyFldsQuery, int iAggregateTurnover, GSTR2ForPeriod objForPeriod, ref string sLogFile)
        {
            int iYearId = GetiYearID.iYearID;
            // the period stamped on the vouchers: the for-period range's first month, else the month's
            string sRetPeriod = (objForPeriod != null && objForPeriod.bForPeriod) ? objForPeriod.dtFromPeriod.ToString("MMyyyy")
                : (string.IsNullOrWhiteSpace(sDate) ? string.Empty : new BL_General().GetJGTRetPeriod(sDate));
            List<string> lstReturnPeriod = new List<string> { sRetPeriod };
            GSTR1Filter objFilter = (lstFilter != null && lstFilter.Count > 0) ? lstFilter[0] : null;
            G2BITC objBooks = new BLGSTR2B().GetGSTR2BData(iCompanyId, iYearId, 1, -1, objPref, string.Empty, sDate, lstReturnPeriod, sSEDates, sTagQry, objFilter,
                iEnableCrDrBodyFldsQuery, iAggregateTurnover, objForPeriod, false, null, null, ref sLogFile);

            string sError = string.Empty;
            RecoSettings objSettings = new BLReconciliationSettings().GetReconciliationSettings(iCompanyId, "GSTR2A", ref sError);
            return ReconcileGSTR2A(objBooks.AvailableAcctsData, objBooks.OthersData, lstB2B, lstCDNR, objSettings);
        }

        /// <summary>
        /// Matches the period's vouchers with the GSTR-2A documents, invoices with invoices and
        /// notes with notes, each side taken invoice-wise (its rates summed): a document pairs with a
        /// voucher of its number and supplier and is Matched when date and amounts agree within the
        /// settings' tolerances, else Mismatched with the differing cells flagged (also a voucher of
        /// its number from another supplier, or of its supplier, date and taxable value under another
        /// number), as the GSTR-2B reconciliation pairs them (BLGSTR2B.GetReconcilationData); a
        /// document without a voucher is Not Available in the accounts (lstDNAData), a voucher
        /// without a document Available in the accounts only (lstDAAData). Vouchers with a bill of
        /// entry are imports (lstFIMPCDData), not matched: the download holds none. Of the vouchers
        /// kept out of the match (lstBooksOthers), the unregistered dealers' reverse-charge purchases
        /// go to lstRCUR and the nil-rated, exempted and non-GST ones to lstG2Nil. The metrics are
        /// the books' and the GSTR-2A's totals, in that order.
        /// </summary>
        public G2OnlineData ReconcileGSTR2A(List<GSTR2Report> lstBooks, List<GSTR2Report> lstBooksOthers, List<GSTR2Report> lstB2B, List<GSTR2Report> lstCDNR, RecoSettings objSettings)
        {
            G2OnlineData objData = new G2OnlineData();
            lstBooks = lstBooks ?? new List<GSTR2Report>();
            lstBooksOthers = lstBooksOthers ?? new List<GSTR2Report>();
            List<GSTR2Report> lstDocInvoices = InvoiceWise(lstB2B ?? new List<GSTR2Report>(), "B2B");
            List<GSTR2Report> lstDocNotes = InvoiceWise(lstCDNR ?? new List<GSTR2Report>(), "CDN");

            objData.lstFIMPCDData = lstBooks.Where(x => !string.IsNullOrWhiteSpace(x.BillofEntryNo)).ToList();
            List<GSTR2Report> lstVouchers = InvoiceWise(lstBooks.Where(x => string.IsNullOrWhiteSpace(x.BillofEntryNo)).ToList(), null);
            List<GSTR2Report> lstVoucherInvoices = lstVouchers.Where(x => x.ReportType != "CDNR").ToList();
            List<GSTR2Report> lstVoucherNotes = lstVouchers.Where(x => x.ReportType == "CDNR").ToList();

            BLGSTR2B objBLG2B = new BLGSTR2B();
            G2BITC objInvReco = objBLG2B.GetReconcilationData(true, false, objSettings, lstVoucherInvoices, lstDocInvoices, true);
            G2BITC objNoteReco = objBLG2B.GetReconcilationData(true, false, objSettings, lstVoucherNotes, lstDocNotes, true);

            objData.lstMatchedData = objInvReco.MatchedData.Concat(objNoteReco.MatchedData).ToList();
            objData.lstPartialMatchedData = objInvReco.PartialMatchedData.Concat(objNoteReco.PartialMatchedData).ToList();
            objData.lstProbableMatchedData = objInvReco.ProbableMatchedData.Concat(objNoteReco.ProbableMatchedData).ToList();
            objData.lstMismatchedData = objData.lstPartialMatchedData.Concat(objData.lstProbableMatchedData)
                .Concat(objInvReco.MismatchedData).Concat(objNoteReco.MismatchedData).ToList();
            objData.lstDNAData = objInvReco.NotAvailableAcctsData.Concat(objNoteReco.NotAvailableAcctsData).ToList();
            List<GSTR2Report> lstPaired = objData.lstMatchedData.Concat(objData.lstMismatchedData).ToList();
            objData.lstDAAData = lstVouchers.Where(x => !lstPaired.Contains(x)).ToList();
            objData.lstImportsServicesData = new List<GSTR2Report>();
            objData.lstRCUR = lstBooksOthers.Where(x => x.DocType == "Euro Scrip").ToList();
            objData.lstG2Nil = lstBooksOthers.Where(x => x.ProdCategory == "Nil" || x.ProdCategory == "Exempted" || x.ProdCategory == "Non-GST").ToList();
            objData.lstG2AP = new List<GSTR2Report>();
            objData.lstG2APATj = new List<GSTR2Report>();
            objData.lstG2ITCReversal = new List<GSTR2Report>();
            objData.lstB2BJSON = new List<B2BIMPRCMInvoices>();

            List<GSTR2Report> lstDocs = lstDocInvoices.Concat(lstDocNotes).ToList();
            objData.lstMetric = new List<GSTMetrics> { Totals(lstBooks), Totals(lstDocs) };
            objData.InvoicesAccounts = lstVouchers.Count + objData.lstFIMPCDData.GroupBy(x => new { x.GSTIN, x.InvNo }).Count();
            objData.InvoicesGSTR2A = lstDocs.Count;
            objData.VendorsGSTR2A = lstDocs.Select(x => x.GSTIN).Distinct().Count();
            objData.MismatchedInvoices = objData.lstMismatchedData.GroupBy(x => new { x.VType, x.InvNo }).Count();
            objData.MismatchedVendors = objData.lstMismatchedData.GroupBy(x => x.CustomerVendor).Count();
            objData.InvoicesReverseCharge = objData.lstRCUR.GroupBy(x => new { x.GSTIN, x.InvNo }).Count();
            objData.InvoicesITCReversal = 0;
            return objData;
        }

        /// <summary>
        /// A side's rows summed per document (its rates' amounts added): the document's keys as
        /// they stand, the business type given where a side names none.
        /// </summary>
        private List<GSTR2Report> InvoiceWise(List<GSTR2Report> lstRows, string sBusinessType)
        {
            return lstRows.GroupBy(x => new { x.ReturnPeriod, x.ReportType, x.DocType, x.DocType2, x.VType, x.VName, x.InvNo, x.InvDate, x.BillNo, x.BillDate, x.GSTIN, x.CustomerVendor, x.InvValue, x.BusinessType, x.Document, x.CFS, x.CFS3B, x.OriginalInvNo, x.OriginalInvDate, x.inum, x.idt, x.iRevChrg })
                .Select(y => new GSTR2Report
                {
                    ReturnPeriod = y.Key.ReturnPeriod,
                    ReportType = y.Key.ReportType,
                    DocType = y.Key.DocType,
                    DocType2 = y.Key.DocType2,
                    VType = y.Key.VType,
                    VName = y.Key.VName,
                    InvNo = y.Key.InvNo,
                    InvDate = y.Key.InvDate,
                    BillNo = y.Key.BillNo,
                    BillDate = y.Key.BillDate,
                    GSTIN = y.Key.GSTIN,
                    CustomerVendor = y.Key.CustomerVendor,
                    InvValue = y.Key.InvValue,
                    BusinessType = string.IsNullOrEmpty(y.Key.BusinessType) ? (sBusinessType ?? (y.Key.ReportType == "CDNR" ? "CDN" : "B2B")) : y.Key.BusinessType,
                    Document = y.Key.Document,
                    CFS = y.Key.CFS,
                    CFS3B = y.Key.CFS3B,
                    OriginalInvNo = y.Key.OriginalInvNo,
                    OriginalInvDate = y.Key.OriginalInvDate,
                    inum = y.Key.inum,
                    idt = y.Key.idt,
                    iRevChrg = y.Key.iRevChrg,
                    TaxableValue = y.Sum(z => z.TaxableValue),
                    CGST = y.Sum(z => z.CGST),
                    SGST = y.Sum(z => z.SGST),
                    IGST = y.Sum(z => z.IGST),
                    Cess = y.Sum(z => z.Cess)
                }).ToList();
        }

        private GSTMetrics Totals(List<GSTR2Report> lstRows)
        {
            return new GSTMetrics
            {
                TaxableValue = Convert.ToDouble(lstRows.Sum(x => x.TaxableValue)),
                CGST = Convert.ToDouble(lstRows.Sum(x => x.CGST)),
                SGST = Convert.ToDouble(lstRows.Sum(x => x.SGST)),
                IGST = Convert.ToDouble(lstRows.Sum(x => x.IGST)),
                Cess = Convert.ToDouble(lstRows.Sum(x => x.Cess))
            };
        }
    }
}
