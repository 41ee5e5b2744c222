/*
 * Each method here is a predicate that sorts a B2BB2CEXPInvoices row by document kind, by product
 * category, and by being inter-state and unregistered. A row counts as inter-state when
 * iPlaceofSupply differs from the class field iPrefPlaceofSupply, so that field must be set before
 * filtering. A row counts as unregistered when GSTIN is the empty string.
 */
#region Using clauses

#region .Net namespaces

using System;
using System.Windows.Controls;
using DradeVel.DataStructs;

#endregion .Net namespaces

#endregion Using clauses


namespace DradeVel.UI
{
    public partial class grdMainGSTR1 : Grid
    {
        #region Filters

        /// <summary>
        /// A GSTIN of null fails this test, because only String.Empty matches.
        /// </summary>
        private bool IsCreditNoteInterStateUnregisteredNil(B2BB2CEXPInvoices x) => x.Document == "CN-Sales" && x.iPlaceofSupply != iPrefPlaceofSupply && x.GSTIN == String.Empty && x.ProdCategory == "Nil";

        /// <summary>
        /// Any document other than "DN-Sales" or "CN-Sales" counts as an invoice, including blank
        /// or unrecognised document kinds.
        /// </summary>
        private bool IsInvoiceInterStateUnregisteredExempted(B2BB2CEXPInvoices x) => x.Document != "DN-Sales" && x.Document != "CN-Sales" && x.iPlaceofSupply != iPrefPlaceofSupply && x.GSTIN == String.Empty && x.ProdCategory == "Exempted";

        private bool IsDebitNoteInterStateUnregisteredExempted(B2BB2CEXPInvoices x) => x.Document == "DN-Sales" && x.iPlaceofSupply != iPrefPlaceofSupply && x.GSTIN == String.Empty && x.ProdCategory == "Exempted";

        private bool IsCreditNoteInterStateUnregisteredExempted(B2BB2CEXPInvoices x) => x.Document == "CN-Sales" && x.iPlaceofSupply != iPrefPlaceofSupply && x.GSTIN == String.Empty && x.ProdCategory == "Exempted";

        /// <summary>
        /// String == compares ordinally and is case-sensitive, so a category of "non-gst" matches
        /// none of these filters.
        /// </summary>
        private bool IsInvoiceInterStateUnregisteredNonGst(B2BB2CEXPInvoices x) => x.Document != "DN-Sales" && x.Document != "CN-Sales" && x.iPlaceofSupply != iPrefPlaceofSupply && x.GSTIN == String.Empty && x.ProdCategory == "Non-GST";

        private bool IsDebitNoteInterStateUnregisteredNonGst(B2BB2CEXPInvoices x) => x.Document == "DN-Sales" && x.iPlaceofSupply != iPrefPlaceofSupply && x.GSTIN == String.Empty && x.ProdCategory == "Non-GST";

        private bool IsCreditNoteInterStateUnregisteredNonGst(B2BB2CEXPInvoices x) => x.Document == "CN-Sales" && x.iPlaceofSupply != iPrefPlaceofSupply && x.GSTIN == String.Empty && x.ProdCategory == "Non-GST";

        #endregion
    }
}
