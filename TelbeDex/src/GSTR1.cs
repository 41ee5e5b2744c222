/*
 * Containers used to reconcile GSTR1 data. GSTR1Reco groups GSTR1Report and related rows by return
 * section. GSTR1RecoData groups the schema models from TelsaRix.Schema.Models.GSTR1 under the same
 * section names. GSTR1RecoSummary sets accounts-side and JSON-side totals for one section side by
 * side. GSTR1ReconciliationAPI bundles the data with a list of summaries, and GSTR1RecoReport
 * bundles a GSTR1_Total with one.
 */
using TelsaRix.Schema.Models.GSTR1;
using System.Collections.Generic;

namespace TelbeDex
{
    public class GSTR1Reco
    {
        /// <summary>
        /// No list is initialised, so each section stays null until it is assigned and must be
        /// null-checked before it is enumerated.
        /// </summary>
        public List<GSTR1Report> b2b { get; set; }
        public List<GSTR1Report> b2cl { get; set; }
        public List<GSTR1Report> exp { get; set; }
        public List<GSTR1Report> cdnr { get; set; }
        public List<GSTR1Report> cdnur { get; set; }
        public List<ATInvoices> at { get; set; }
        public List<ATADJInvoices> txpd { get; set; }
        /// <summary>
        /// nil and hsn both use B2BB2CEXPInvoices rows, so code reading them must know which
        /// section it is handling.
        /// </summary>
        public List<B2BB2CEXPInvoices> nil { get; set; }
        public List<B2CSJs> b2cs { get; set; }
        public List<B2BB2CEXPInvoices> hsn { get; set; }
        public List<VoucherDocs> doc_issue { get; set; }
    }
    public class GSTR1RecoData
    {
        public List<B2B_Outward> b2b { get; set; }
        public List<B2CL_Outward> b2cl { get; set; }
        public List<B2CS_Outward> b2cs { get; set; }
        /// <summary>
        /// nil, hsn and doc_issue are single objects here, while every section in GSTR1Reco is a
        /// list.
        /// </summary>
        public NilRated_Outward nil { get; set; }
        public List<EXP_Outward> exp { get; set; }
        public List<AT_Outward> at { get; set; }
        public List<TaxPaidData_Outward> txpd { get; set; }
        public List<CDNR_Outward> cdnr { get; set; }
        public List<CDNUR_Outward> cdnur { get; set; }
        public HSN_Summary hsn { get; set; }
        public Doc_Issued doc_issue { get; set; }        
    }
    public class GSTR1RecoSummary
    {
        public string SlNo { get; set; }
        /// <summary>
        /// Returns 1-b2b,2-b2cl,3-Exports,4-CDNR,5-CDNUR,6-AdvReceived,7-AdvAdjusted,8-Nil rated
        /// </summary>
        public int iId { get; set; }
        public string Heading { get; set; }
        /// <summary>
        /// The count is a string while the amounts are decimal, so comparing it with JSONTotalCount
        /// as numbers needs parsing first.
        /// </summary>
        public string AcctsTotalCount { get; set; }
        public decimal AcctsTaxableValue { get; set; }
        public decimal AcctsIGST { get; set; }
        public decimal AcctsCGST { get; set; }
        public decimal AcctsSGST { get; set; }
        public decimal AcctsCess { get; set; }
        public string JSONTotalCount { get; set; }
        public decimal JSONTaxableValue { get; set; }
        public decimal JSONIGST { get; set; }
        public decimal JSONCGST { get; set; }
        public decimal JSONSGST { get; set; }
        public decimal JSONCess { get; set; }
    }
    public class GSTR1ReconciliationAPI
    {
        public GSTR1RecoData RecoData { get; set; }
        public List<GSTR1RecoSummary> RecoSummary { get; set; }
    }
    public class GSTR1RecoReport
    {
        public GSTR1_Total GSTR1Total { get; set; }
        public List<GSTR1RecoSummary> Summary { get; set; }
    }
}
