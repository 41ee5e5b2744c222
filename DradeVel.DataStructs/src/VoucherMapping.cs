/*
 * Ties a voucher type to a GST return section, with its nature of document, GSTIN-validation,
 * e-way bill, e-invoice, export, B2C and delivery-note flags, and counts. E-way bill and GSTIN
 * validation each appear twice, as a bool and as an int, and nothing in the class ties each pair
 * together.
 */
using System;

namespace DradeVel.DataStructs
{
    public partial class VoucherMapping
    {
        // 016's GSTR2AW.cs (the not-available check): the key it orders the sections by; nothing fills it,
        // so the sections keep the order they were read in
        public string sValue { get; set; }
        //GSTSections
        public int iSId { get; set; }
        public string sRetrunName { get; set; }
        public string sSectionName { get; set; }

        public int iVoucherType { get; set; }
        public string sVoucherName { get; set; }
        public string sVoucherType { get; set; }

        public int iNatureOfDocument { get; set; }
        public string sNatureOfDocument { get; set; }

        public bool bBTypeselection { get; set; }
        public bool bCreateExtrafieldsIndiffTab { get; set; }
        public bool bEWaybill { get; set; }
        public bool bValidateGSTIN { get; set; }

        public int iVMCount { get; set; }
        public int iVType { get; set; }

        public bool IsExportType { get; set; }
        public bool IsB2CMapped { get; set; }

        public int iEWaybill { get; set; }
        public int iValidateGSTIN { get; set; }
        /// <summary>
        /// A string, not an Exception object, so only text can be stored.
        /// </summary>
        public string Exception { get; set; }
        public bool bValidateGSTINfromVoucher { get; set; }
        public int iTransTypeFldDFCount { get; set; }
        public int iEInvoice { get; set; }
        public bool bDelNotes { get; set; }

    }

}
