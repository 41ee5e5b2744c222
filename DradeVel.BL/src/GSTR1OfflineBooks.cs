using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using DradeVel.DataStructs;
using TelsaRix.Schema.Models.GSTR1;

namespace DradeVel.BL
{
    /// <summary>
    /// A period's GSTR-1 offline return from the books, as the offline upload window
    /// (wndGSTR1ExcelCSVJSON) and the web export (016's GSTR1OfflineW) both write it: the lines of
    /// every voucher mapped to a GSTR-1 section (B2B, B2C, EXP, CN-Sales, DN-Sales, Advance Tax)
    /// through BLGSTR1's queries, and (Build) the offline tool's sections, template rows and JSON
    /// rows: the outward sections (GSTR1OfflineSections), the notes (GSTR1OfflineRules), the
    /// advances, the HSN summary and the documents issued (GSTR1DocSeries).
    /// </summary>
    public class GSTR1OfflineBooks
    {
        public List<B2BB2CEXPInvoices> Sales = new List<B2BB2CEXPInvoices>();
        public List<CDNRCDNURInvoices> Notes = new List<CDNRCDNURInvoices>();
        public List<ATInvoices> AT = new List<ATInvoices>();
        public List<ATInvoices> ATADJ = new List<ATInvoices>();
        /// <summary>The delivery notes' documents (the sections of nature of document 3).</summary>
        public List<ExcelDocs> DeliveryDocs = new List<ExcelDocs>();

        // Built sections (Build).
        public GSTR1OfflineSections Sections;
        public List<ExcelATADJInvoices> ExcelAT, ExcelATADJ;
        public List<ATADJJs> ATJson, ATADJJson;
        public List<ExcelCDNRInvoices> ExcelCDNR;
        public List<ExcelCDNURInvoices> ExcelCDNUR;
        public List<CDNRJs> CDNRJson;
        public List<CDNURJs> CDNURJson;
        public List<ExcelHSN> HSN;
        public List<ExcelDocs> Docs;
        public List<DOCsJs> DocsJson;

        /// <summary>True when the period holds no line of any section.</summary>
        public bool IsEmpty => Sales.Count == 0 && Notes.Count == 0 && AT.Count == 0 && ATADJ.Count == 0 && DeliveryDocs.Count == 0;

        /// <summary>The invoices and (not suspended) notes the return holds, each once.</summary>
        public int InvoiceCount => Sales.Select(x => x.VType + "|" + x.InvNo).Concat(Notes.Where(x => x.SuspendedDoc == 0).Select(x => x.VType + "|" + x.InvNo)).Distinct().Count();

        /// <summary>
        /// Reads the period (sSEDateQry, GetSEDatesQry's condition; iEnableCrDrBodyFldsQuery its flag
        /// for the notes' query) under the tag filter (iTagSelected, sCustFilterQry; sTagMasterIds the
        /// tags the delivery notes' query keeps). e-invoiced vouchers are left out of B2B, EXP and the
        /// notes when bExcludeEInvoice is set. A voucher's query error goes to logError with the
        /// voucher's name; null when the mappings cannot be read (strError). A filter's first row
        /// (the web pages') keeps only the sections of its business type (notes always) and voucher
        /// type, as the GSTR-1 loader (BLReturnsOnline.GetDradeVelR1Data) takes it.
        /// </summary>
        public static GSTR1OfflineBooks Read(int iCompId, GSTPreferences objPref, string sSEDateQry, int iTagSelected, string sCustFilterQry, string sTagMasterIds, int iEnableCrDrBodyFldsQuery, bool bExcludeEInvoice, int iPrefPlaceofSupply, Action<string> logError, ref string strError, List<GSTR1Filter> lstFilter = null)
        {
            BLPreferences objBLPref = new BLPreferences();
            BLGSTR1 objBLG1 = new BLGSTR1();
            BL_General objBLGen = new BL_General();
            List<VoucherMapping> lstVM = objBLPref.GetSectionsDataforExcelUpload(iCompId, ref strError);
            if (lstVM == null) return null;
            List<VoucherMapping> lstDN = lstVM.Where(x => x.iNatureOfDocument == 3).ToList();
            if (lstFilter != null && lstFilter.Count > 0) lstVM = BLReturnsOnline.FilterR1Sections(lstVM, lstFilter[0]);
            GSTR1OfflineBooks objBooks = new GSTR1OfflineBooks();
            // e-invoiced vouchers carry their IRN in the header (IRNNumber); B2C sales have none.
            string sEInvCondition = bExcludeEInvoice ? " AND ISNULL(theader.IRNNumber,'') = '' " : string.Empty;
            foreach (VoucherMapping objVM in lstVM.Where(x => x.sSectionName == "B2B" || x.sSectionName == "B2C" || x.sSectionName == "EXP" || x.sSectionName == "CN-Sales" || x.sSectionName == "DN-Sales" || x.sSectionName == "Advance Tax"))
            {
                string sError = string.Empty;
                List<GSTFieldsMapping> lstVMD = objBLPref.GetVoucherMappingDatabyVtBt(iCompId, objVM.iVoucherType, objVM.sSectionName, ref sError) ?? new List<GSTFieldsMapping>();
                DataTable dt = null;
                if (objVM.sSectionName == "B2C")
                {
                    dt = objBLG1.GetB2CGSTR1InvoicesforExcelUpload(iCompId, false, objPref.bSubLedger, objPref, objVM.iVoucherType, objVM.sSectionName, lstVMD, sSEDateQry, objPref.iTag, iTagSelected, sCustFilterQry, string.Empty, 0, string.Empty, string.Empty, string.Empty, objPref.bReportUOM, objPref.iShipAddIsASeperateMaster, iPrefPlaceofSupply, ref sError);
                }
                else if (objVM.sSectionName == "B2B" || objVM.sSectionName == "EXP")
                {
                    dt = objBLG1.GetGSTR1InvoicesforExcelUpload(iCompId, false, objPref.bSubLedger, objPref, objVM.iVoucherType, objVM.sSectionName, lstVMD, sSEDateQry, objPref.iTag, iTagSelected, sCustFilterQry, sEInvCondition, 0, string.Empty, string.Empty, string.Empty, objPref.bReportUOM, objPref.iShipAddIsASeperateMaster, iPrefPlaceofSupply, ref sError);
                }
                else if (objVM.sSectionName == "Advance Tax")
                {
                    DataTable dtAT = objBLG1.GetATInvoicesforExcelUpload(iCompId, false, objPref.bSubLedger, objPref, objVM.iVoucherType, objVM.sSectionName, lstVMD, sSEDateQry, objPref.iTag, iTagSelected, sCustFilterQry, string.Empty, 0, string.Empty, string.Empty, string.Empty, true, string.Empty, string.Empty, ref sError);
                    if (dtAT != null) objBooks.AT.AddRange(objBLGen.ConvertToList<ATInvoices>(dtAT));
                    DataTable dtATADJ = objBLG1.GetATADJInvoicesforExcelUpload(iCompId, false, objPref.bSubLedger, objVM.iVoucherType, objVM.sSectionName, lstVMD, sSEDateQry, objPref.iTag, iTagSelected, sCustFilterQry, string.Empty, 0, string.Empty, string.Empty, string.Empty, false, string.Empty, string.Empty, ref sError);
                    if (dtATADJ != null) objBooks.ATADJ.AddRange(objBLGen.ConvertToList<ATInvoices>(dtATADJ));
                }
                else
                {
                    DataTable dtNotes = objBLG1.GetCDNRInvoicesforExcelUpload(iCompId, false, objPref.bSubLedger, objPref, objVM.iVoucherType, objVM.sSectionName, lstVMD, sSEDateQry, objPref.iTag, iTagSelected, sCustFilterQry, sEInvCondition, 0, string.Empty, string.Empty, string.Empty, objPref.bReportUOM, iEnableCrDrBodyFldsQuery, objPref.iShipAddIsASeperateMaster, ref sError);
                    if (dtNotes != null) objBooks.Notes.AddRange(objBLGen.ConvertToList<CDNRCDNURInvoices>(dtNotes));
                }
                if (dt != null) objBooks.Sales.AddRange(objBLGen.ConvertToList<B2BB2CEXPInvoices>(dt));
                if (!string.IsNullOrEmpty(sError)) logError(objVM.sVoucherName + " : " + sError);
            }
            // The delivery notes' period and tag condition, the same for each voucher type.
            string sWhr = sSEDateQry;
            if (!string.IsNullOrEmpty(sTagMasterIds))
            {
                string sTagIds = new string(sTagMasterIds.Where(ch => char.IsDigit(ch) || ch == ',' || ch == ' ' || ch == '-').ToArray());
                sWhr = sWhr + " and tCore_Data_" + GetiYearID.iYearID + ".iFaTag in (" + sTagIds + ")";
            }
            foreach (VoucherMapping objDN in lstDN.GroupBy(x => x.iVoucherType).Select(y => y.First()))
            {
                // The voucher type goes to GetGSTR1ExcelDocsData as its @iVoucherType parameter.
                string sError = string.Empty;
                List<ExcelDocsCount> lstDC = objBLG1.GetGSTR1ExcelDocsData(iCompId, 1, objDN.iVoucherType, sWhr, ref sError) ?? new List<ExcelDocsCount>();
                objBooks.DeliveryDocs.AddRange(GSTR1DocSeries.GetVoucherPrefixDocs(lstDC.Where(x => x.VoucherName.StartsWith("DCJW")).ToList(), "Delivery Challan for job work"));
                objBooks.DeliveryDocs.AddRange(GSTR1DocSeries.GetVoucherPrefixDocs(lstDC.Where(x => x.VoucherName.StartsWith("DCS")).ToList(), "Delivery Challan for supply on approval"));
                objBooks.DeliveryDocs.AddRange(GSTR1DocSeries.GetVoucherPrefixDocs(lstDC.Where(x => x.VoucherName.StartsWith("DCLG")).ToList(), "Delivery Challan in case of liquid gas"));
                objBooks.DeliveryDocs.AddRange(GSTR1DocSeries.GetVoucherPrefixDocs(lstDC.Where(x => x.VoucherName.StartsWith("DC") && !x.VoucherName.StartsWith("DCJW") && !x.VoucherName.StartsWith("DCS") && !x.VoucherName.StartsWith("DCLG")).ToList(), "Delivery Challan in case other than by way of supply (excluding at S no. 9 to 11)"));
            }
            return objBooks;
        }

        /// <summary>
        /// Builds the offline tool's sections from the lines read: suspended notes left out, each
        /// note's type set, nil/exempt/non-GST notes into the exempt table, the others CDNR (B2B or
        /// SEZ export) or CDNUR (B2C or export), their HSN rows (credit notes negated) merged with
        /// the sales'; the documents issued per voucher type and nature (suspended ones the
        /// cancelled) with the delivery notes', in the section's order.
        /// </summary>
        public GSTR1OfflineBooks Build(int iPrefPlaceofSupply)
        {
            GSTR1OfflineRules objQL = new GSTR1OfflineRules();
            List<CDNRCDNURInvoices> lstNotes = Notes.Where(objQL.IsNotSuspended).ToList();
            lstNotes.ForEach(objQL.SetUnregisteredType);
            List<B2BB2CEXPInvoices> lstExemptNotes = lstNotes.Where(objQL.IsExemptCategory).Select(objQL.ToExemptInvoice).ToList();
            List<CDNRCDNURInvoices> lstTaxNotes = lstNotes.Where(objQL.IsTaxableCategory).ToList();
            List<CDNRCDNURInvoices> lstCDNR = lstTaxNotes.Where(objQL.IsB2BOrSez).GroupBy(objQL.CdnrGroupKey).Select(objQL.ToCdnrSummary).ToList();
            List<CDNRCDNURInvoices> lstCDNUR = lstTaxNotes.Where(objQL.IsB2COrExport).GroupBy(objQL.CdnurGroupKey).Select(objQL.ToCdnurSummary).ToList();
            List<ExcelHSN> lstNotesHSN = lstTaxNotes.Where(objQL.IsCreditNoteHsn).Select(objQL.ToCreditNoteHsn).Concat(lstTaxNotes.Where(objQL.IsDebitNoteHsn).Select(objQL.ToDebitNoteHsn)).ToList();
            ExcelCDNR = lstCDNR.Select(objQL.ToExcelCdnr).OrderBy(objQL.ExcelCdnrDateSortKey).ThenBy(objQL.ExcelCdnrNumberSortKey).ToList();
            ExcelCDNUR = lstCDNUR.Select(objQL.ToExcelCdnur).OrderBy(objQL.ExcelCdnurDateSortKey).ThenBy(objQL.ExcelCdnurNumberSortKey).ToList();
            CDNRJson = lstCDNR.Select(objQL.ToCdnrJson).OrderBy(x => x.ctin).ThenBy(x => x.nt_num).ToList();
            CDNURJson = lstCDNUR.Select(objQL.ToCdnurJson).OrderBy(x => x.typ).ThenBy(x => x.nt_num).ToList();

            Sections = GSTR1OfflineSections.Build(Sales, lstExemptNotes, iPrefPlaceofSupply);
            ATJson = GSTR1OfflineSections.Advances(AT, iPrefPlaceofSupply, out ExcelAT);
            ATADJJson = GSTR1OfflineSections.Advances(ATADJ, iPrefPlaceofSupply, out ExcelATADJ);
            HSN = GSTR1OfflineSections.MergeHSN(Sections.HSN.Concat(lstNotesHSN).ToList());

            Docs = new List<ExcelDocs>();
            foreach (var grpDocs in Sales.Select(x => new { x.VType, x.InvNo, x.NumericPrefix, x.SuspendedDoc, sNature = "Invoices for outward supply" })
                .Concat(Notes.Select(x => new { x.VType, x.InvNo, x.NumericPrefix, x.SuspendedDoc, sNature = x.Document == "CN-Sales" ? "Credit Note" : "Debit Note" }))
                .GroupBy(x => new { x.VType, x.sNature }))
            {
                List<ExcelDocsCount> lstDocs = grpDocs.GroupBy(x => x.InvNo).Select(y => new ExcelDocsCount() { VoucherType = grpDocs.Key.VType, VoucherNo = y.Key, NumericPrefix = y.First().NumericPrefix, SuspendedDoc = y.Max(z => z.SuspendedDoc) }).ToList();
                Docs.AddRange(GSTR1DocSeries.GetVoucherPrefixDocs(lstDocs, grpDocs.Key.sNature));
            }
            Docs = Docs.Concat(DeliveryDocs).OrderBy(x => Convert.ToInt32(GSTR1DocSeries.GetDocNum(x.NatureofDocument) ?? "0")).ToList();
            DocsJson = Docs.Select(x => new DOCsJs() { doc_num = Convert.ToInt32(GSTR1DocSeries.GetDocNum(x.NatureofDocument) ?? "0"), num = 1, from = x.VoucherNoFrom, to = x.VoucherNoTo, totnum = x.TotalVouchers + x.CancelledVouchers, cancel = x.CancelledVouchers, net_issue = x.TotalVouchers }).ToList();
            return this;
        }

        /// <summary>
        /// The return's JSON (BLGSTR1.GenerateGSTR1OfflineJsonData) from the built sections for the
        /// period sMonth; empty with the reason in strError (sSchemaLogPath the schema check's log).
        /// </summary>
        public string ToJson(GSTPreferences objPref, string sMonth, int iPrefPlaceofSupply, string sPrefGSTIN, ref string strError, ref string sSchemaLogPath)
        {
            BL_General objBLGen = new BL_General();
            return new BLGSTR1().GenerateGSTR1OfflineJsonData(objPref, sMonth, iPrefPlaceofSupply, sPrefGSTIN,
                objBLGen.ToDataTable(Sections.B2BJson), objBLGen.ToDataTable(Sections.EXPJson), objBLGen.ToDataTable(Sections.B2CLJson), objBLGen.ToDataTable(Sections.B2CSJson),
                objBLGen.ToDataTable(ATJson), objBLGen.ToDataTable(ATADJJson), objBLGen.ToDataTable(CDNRJson), objBLGen.ToDataTable(CDNURJson),
                objBLGen.ToDataTable(GSTR1OfflineSections.HSNJsonRows(HSN)), objBLGen.ToDataTable(Sections.NILJson), objBLGen.ToDataTable(DocsJson), ref strError, ref sSchemaLogPath);
        }
    }
}
