/*
 * Picks the column header names for a grid from two integers: iType chooses a group of layouts and
 * iSelectedIndex chooses one layout within that group. Each matched case assigns a fresh list
 * literal, so a caller can change the returned list without affecting later calls. Any combination
 * without a case returns the empty list created at the start. Exceptions are logged and not
 * rethrown.
 */
using System;
using System.Collections.Generic;
using DradeVel.BL;
using SetLog = TelsaRix.Schema.SetLog;

namespace DradeVel.IXVEBEX
{
    public partial class NewGSTReturnsBLW
    {
        /// <summary>
        /// Types 0 and 1 accept indexes 1 to 4, type 3 accepts 1 to 3, and type 2 ignores the
        /// index. For example, (0, 3) returns 8 names, while (3, 4) or (5, 1) returns an empty
        /// list, never null.
        /// </summary>
        public List<string> GetAnx2ColNames(int iSelectedIndex, int iType)
        {
            // Starting with an empty list rather than null lets callers iterate the result without
            // a null check when nothing matches.
            List<string> lstColNames = new List<string>();
            try
            {
                switch (iType)
                {
                    // Type 0 layouts are totals rows sharing the same first six columns, including
                    // "CustomerVendorCode". Indexes 1 and 4 give identical lists. Index 2 differs
                    // only by naming the seventh column "Invoice Value".
                    case 0:
                        switch (iSelectedIndex)
                        {
                            case 1:
                                lstColNames = new List<string> { "Selection", "VoucherType", "CustomerVendorCode", "S.No", "Customer/vendor name", "Recipient GSTIN/UIN", "Total Invoice value", "Total taxable value", "Total Integrated tax", "Total Central tax", "Total State/UT tax", "Total Cess" };
                                break;
                            case 2:
                                lstColNames = new List<string> { "Selection", "VoucherType", "CustomerVendorCode", "S.No", "Customer/vendor name", "Recipient GSTIN/UIN", "Invoice Value", "Total taxable value", "Total Integrated tax", "Total Central tax", "Total State/UT tax", "Total Cess" };
                                break;
                            case 3:
                                lstColNames = new List<string> { "Selection", "VoucherType", "CustomerVendorCode", "S.No", "Customer/vendor name", "Recipient GSTIN/UIN", "Bill of Entry Value", "Invoice value" };
                                break;
                            case 4:
                                lstColNames = new List<string> { "Selection", "VoucherType", "CustomerVendorCode", "S.No", "Customer/vendor name", "Recipient GSTIN/UIN", "Total Invoice value", "Total taxable value", "Total Integrated tax", "Total Central tax", "Total State/UT tax", "Total Cess" };
                                break;
                        }
                        break;
                    // Type 1 layouts are per-document rows ending in "Matching result" then
                    // "Status". They have no "CustomerVendorCode" column, so "S.No" sits at
                    // position 2 here but at position 3 in type 0. Code that reads columns by
                    // position must account for this.
                    case 1:
                        switch (iSelectedIndex)
                        {
                            case 1:
                                lstColNames = new List<string> { "Selection", "VoucherType", "S.No", "Customer/vendor name", "Recipient GSTIN/UIN", "Document Type", "Document Number", "Document date", "Place of Supply", "Bill Number", "Bill date", "Invoice Value", "Taxable Value", "Integrated tax", "Central tax", "State/UT tax", "Cess", "Matching result", "Status" };
                                break;
                            case 2:
                                lstColNames = new List<string> { "Selection", "VoucherType", "S.No", "Customer/vendor name", "Recipient GSTIN/UIN", "Document Type", "Document Number", "Document date", "Place of Supply", "Bill of entry number", "Bill of entry date", "Bill of entry value", "Bill Number", "Bill date", "Invoice Value", "Taxable Value", "Integrated tax", "Central tax", "State/UT tax", "Cess", "Matching result", "Status" };
                                break;
                            case 3:
                                lstColNames = new List<string> { "Selection", "VoucherType", "S.No", "Customer/vendor name", "Recipient GSTIN/UIN", "Document Type", "Document Number", "Document date", "Place of Supply", "Bill of entry number", "Bill of entry date", "Bill of entry value", "Bill Number", "Bill date", "Invoice Value", "Matching result", "Status" };
                                break;
                            case 4:
                                lstColNames = new List<string> { "Selection", "VoucherType", "S.No", "Customer/vendor name", "Recipient GSTIN/UIN", "Document Type", "Document Number", "Document date", "Place of Supply", "Invoice Value", "Taxable Value", "Integrated tax", "Central tax", "State/UT tax", "Cess", "Matching result", "Status" };
                                break;
                        }
                        break;
                    // Type 2 returns one fixed six-column list for every index and is the only
                    // layout without "Selection" and "VoucherType".
                    case 2:
                        lstColNames = new List<string> { "HSN Code", "Total taxable value", "Total Integrated tax", "Total Central tax", "Total State/UT tax", "Total Cess" };
                        break;
                    // Type 3 layouts drop the customer/vendor and "S.No" columns. In index 3,
                    // "Document Type" comes after "Document date", whereas type 1 puts it before
                    // "Document Number".
                    case 3:
                        switch (iSelectedIndex)
                        {
                            case 1:
                                lstColNames = new List<string> { "Selection", "VoucherType", "Document Number", "Document date", "Place of Supply", "Bill Number", "Bill date", "Invoice Value", "Taxable Value", "Integrated tax", "Central tax", "State/UT tax", "Cess", "Status" };
                                break;
                            case 2:
                                // Unlike type 1 index 2, this list has no "Invoice Value" column
                                // between "Bill date" and "Taxable Value".
                                lstColNames = new List<string> { "Selection", "VoucherType", "Document Number", "Document date", "Place of Supply", "Bill of entry number", "Bill of entry date", "Bill of entry value", "Bill Number", "Bill date", "Taxable Value", "Integrated tax", "Central tax", "State/UT tax", "Cess", "Status" };
                                break;
                            case 3:
                                lstColNames = new List<string> { "Selection", "VoucherType", "Document Number", "Document date", "Document Type", "Place of Supply", "Bill of entry number", "Bill of entry date", "Bill of entry value", "Bill Number", "Bill date", "Invoice Value", "Status" };
                                break;
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                // The log line is the current time followed by the class name, method name and
                // exception message.
                SetLog.Log("NorvaRaBL", DateTime.Now.ToString() + "[NewGSTReturnsBLW]GetAnx2ColNames " + " :" + ex.Message);
            }
            // Also reached after a logged exception, in which case the caller gets whatever list
            // had been assigned before the failure.
            return lstColNames;
        }
    }
}
