/*
 * Plain property containers for GST voucher settings with no behaviour of their own. They hold a
 * voucher type's field layout, its notification and invoice-numbering options, and a nested root,
 * data and series shape that describes how voucher series segments are built.
 */
using System;
using System.Collections.Generic;
using DradeVel.DataStructs;
using System.Web.UI.WebControls;
using System.Web.UI;
using DradeVel.BL;
using Focus.Common.DataStructs;
using ClosedXML.Excel;

namespace DradeVel.IXVEBEX
{
    public class GSTVoucherFields
    {
        public int iVoucherType { get; set; }
        public string sName { get; set; }
        public int iDataTypeId { get; set; }
        public int iPositionId { get; set; }  
        public int iStatusId { get; set; }
        public string sFieldName { get; set; }
        public string sCaption { get; set; }
        public int iFieldId { get; set; }
    }

    public class GSTVoucherSettings
    {
        public int iVoucherType { get; set; }
        public bool bEmail { get; set; }
        public int iEmailTemplateId { get; set; }
        public bool bSMS { get; set; }
        public int iSMSTemplateId { get; set; }
        public bool bAutoInvoiceNo { get; set; }
        public string sAutoInvoiceNo { get; set; }
        public string sTermsandConditions { get; set; }
        public string sSMSUrl { get; set; }
    }
    /// <summary>
    /// One segment of a voucher series, described by its type, fixed value, character count, start
    /// position and order in the series.
    /// </summary>
    public class Vouchersery
    {
        public int NumberOfChars { get; set; }
        public int Type { get; set; }
        public string FieldValue { get; set; }
        public int Sequence { get; set; }
        public int StartPosition { get; set; }
    }

    /// <summary>
    /// Links a root's data list to each entry's list of series segments.
    /// </summary>
    public class Datum
    {
        public List<Vouchersery> voucherseries { get; set; }
    }

    public class RootObject
    {
        public List<Datum> data { get; set; }
    }
}
