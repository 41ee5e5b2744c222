/*
 * Builds the ordered list of column headers used when a GST returns grid is exported, chosen by
 * three integers: the return type, a grid level and a selected index within that level. The single
 * method walks nested branches on these values and creates a fresh string list for the matched
 * combination, in some branches appending a shared block of tax-total headers at the end.
 * Combinations that no branch matches yield an empty list, and an exception raised while building
 * is written to a log file instead of being thrown. No fields or other shared state are read or
 * written, so the result depends only on the three arguments and repeated calls give equal but
 * separate lists.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Focus.Common.DataStructs;

namespace DradeVel.UI
{
    public partial class grdNewGSTReturns : Grid
    {
        #region Get Column Names for Export

        /// <summary>
        /// Returns the header names in display order for one grid. iTypeofReturn selects the return
        /// family (1, 2, 4, 7, and 5 or 8 together are handled), iType selects the grid level (0
        /// per-party totals, 1 per-document rows with party details, 2 HSN totals, 3 per-document
        /// rows without SNO or party name), and iSelectedIndex selects the section within that
        /// level. Every list is newly allocated on each call, so a caller may add to or reorder the
        /// result without affecting later calls.
        /// </summary>
        private List<string> GetColNames(int iSelectedIndex, int iType, int iTypeofReturn)
        {
            // Starts as an empty list rather than null, so an unhandled return type, grid level or
            // section index, or an exception before any assignment, returns an empty list that
            // callers can iterate without a null check.
            List<string> lstColNames = new List<string>();
            // Every branch below only assigns lstColNames, so the catch block can still return
            // whatever was assigned before a failure.
            try
            {
                // Return type 1 is the only family that uses sections 0 to 13 and the only one
                // that switches between the five-total and three-total tax blocks depending on the
                // section.
                if (iTypeofReturn == 1)
                {
                    // Grid level 0 lists start with the same four columns, Selection, VoucherType,
                    // CustomerVendorCode and SNO, then party identification, invoice count and
                    // invoice value, and finally one of the two tax-total blocks below.
                    if (iType == 0)
                    {
                        // Full tax-total block with five headers, appended to sections whose lists
                        // include Central and State/UT tax.
                        List<string> lstB2BTaxColNames = new List<string>() { "Total taxable value", "Total Integrated tax", "Total Central tax", "Total State/UT tax", "Total Cess" };
                        // Reduced tax-total block with three headers, dropping Central and
                        // State/UT tax. It is used by sections 2, 3, 6, 7, 8 and 12, exactly the
                        // sections that get the four-column HSN list at the grid level 2 branch,
                        // so a section moved between blocks here should be moved there as well.
                        List<string> lstB2BTaxColNames2 = new List<string>() { "Total taxable value", "Total Integrated tax", "Total Cess" };

                        // Only sections 0 to 13 are matched; any other index falls out of the
                        // switch and leaves the empty list.
                        switch (iSelectedIndex)
                        {
                            case 0:
                                // Worked count: the 8 listed headers plus the 5 from the full
                                // block give 13 columns, ending in Total Cess.
                                lstColNames = new List<string>() { "Selection", "VoucherType", "CustomerVendorCode", "SNO", "Customer/vendor name", "Place of Supply", "No of Invoices", "Total Invoice value" };
                                lstColNames.AddRange(lstB2BTaxColNames);
                                break;
                            case 1:
                                // GSTIN is placed before the customer name here, whereas later
                                // sections put their GSTIN-type column after the name.
                                lstColNames = new List<string>() { "Selection", "VoucherType", "CustomerVendorCode", "SNO", "GSTIN", "Customer/vendor name", "No of Invoices", "Total Invoice value" };
                                lstColNames.AddRange(lstB2BTaxColNames);
                                break;
                            case 2:
                                // No GSTIN and no Place of Supply column; 7 headers plus the
                                // 3-header reduced block give 10 columns.
                                lstColNames = new List<string>() { "Selection", "VoucherType", "CustomerVendorCode", "SNO", "Customer/vendor name", "No of Invoices", "Total Invoice value" };
                                lstColNames.AddRange(lstB2BTaxColNames2);
                                break;
                            case 3:
                                // Same prefix as section 4 below; the two differ only in the tax
                                // block, 8 plus 3 giving 11 columns here.
                                lstColNames = new List<string>() { "Selection", "VoucherType", "CustomerVendorCode", "SNO", "Customer/vendor name", "Recipient GSTIN/UIN", "No of Invoices", "Total Invoice value" };
                                lstColNames.AddRange(lstB2BTaxColNames2);
                                break;
                            case 4:
                                // Identical prefix to section 3 but with the full block, so 8 plus
                                // 5 give 13 columns.
                                lstColNames = new List<string>() { "Selection", "VoucherType", "CustomerVendorCode", "SNO", "Customer/vendor name", "Recipient GSTIN/UIN", "No of Invoices", "Total Invoice value" };
                                lstColNames.AddRange(lstB2BTaxColNames);
                                break;
                            case 5:
                                // Place of Supply comes after No of Invoices here, not before it
                                // as in section 0, giving 9 plus 5, that is 14 columns.
                                lstColNames = new List<string>() { "Selection", "VoucherType", "CustomerVendorCode", "SNO", "Customer/vendor name", "GSTIN/PAN", "No of Invoices", "Place of Supply", "Total Invoice value" };
                                lstColNames.AddRange(lstB2BTaxColNames);
                                break;

                            // DN
                            case 6:
                                // Same eight headers as section 0, but with the reduced tax block,
                                // so 11 columns instead of 13.
                                lstColNames = new List<string>() { "Selection", "VoucherType", "CustomerVendorCode", "SNO", "Customer/vendor name", "Place of Supply", "No of Invoices", "Total Invoice value" };
                                lstColNames.AddRange(lstB2BTaxColNames2);
                                break;
                            case 7:
                                lstColNames = new List<string>() { "Selection", "VoucherType", "CustomerVendorCode", "SNO", "Customer/vendor name", "No of Invoices", "Total Invoice value" };
                                lstColNames.AddRange(lstB2BTaxColNames2);
                                break;
                            case 8:
                                // GSTIN follows the customer name in this section; 8 plus 3 give
                                // 11 columns.
                                lstColNames = new List<string>() { "Selection", "VoucherType", "CustomerVendorCode", "SNO", "Customer/vendor name", "GSTIN", "No of Invoices", "Total Invoice value" };
                                lstColNames.AddRange(lstB2BTaxColNames2);
                                break;

                            //E-com
                            case 9:
                                // The e-commerce section identifies the party by Ecommerce GSTIN
                                // and uses the full tax block, giving 13 columns.
                                lstColNames = new List<string>() { "Selection", "VoucherType", "CustomerVendorCode", "SNO", "Customer/vendor name", "Ecommerce GSTIN", "No of Invoices", "Total Invoice value" };
                                lstColNames.AddRange(lstB2BTaxColNames);
                                break;

                            //Amends
                            case 10:
                                // Sections 10 and 11 build identical lists with Original and
                                // Revised name and GSTIN pairs; 10 headers plus 5 totals give 15
                                // columns.
                                lstColNames = new List<string>() { "Selection", "VoucherType", "CustomerVendorCode", "SNO", "Original Customer/vendor name", "Original GSTIN", "Revised Customer/vendor name", "Revised GSTIN", "No of Invoices", "Total Invoice value" };
                                lstColNames.AddRange(lstB2BTaxColNames);
                                break;
                            case 11:
                                lstColNames = new List<string>() { "Selection", "VoucherType", "CustomerVendorCode", "SNO", "Original Customer/vendor name", "Original GSTIN", "Revised Customer/vendor name", "Revised GSTIN", "No of Invoices", "Total Invoice value" };
                                lstColNames.AddRange(lstB2BTaxColNames);
                                break;
                            case 12:
                                // Unlike sections 10 and 11 this list has no No of Invoices
                                // column; 9 headers plus the reduced block give 12 columns.
                                lstColNames = new List<string>() { "Selection", "VoucherType", "CustomerVendorCode", "SNO", "Original Customer/vendor name", "Original Recipient GSTIN/UIN", "Revised Customer/vendor name", "Revised GSTIN", "Total Invoice value" };
                                lstColNames.AddRange(lstB2BTaxColNames2);
                                break;

                            //E-com Amends
                            case 13:
                                // Same shape as section 12 but with the full tax block, so 9 plus
                                // 5 give 14 columns. The header text is used exactly as written.
                                lstColNames = new List<string>() { "Selection", "VoucherType", "CustomerVendorCode", "SNO", "Original Customer/vendor name", "Original Recipient GSTIN/UIN", "Revised Customer /vendor name", "Revised GSTIN", "Total Invoice value" };
                                lstColNames.AddRange(lstB2BTaxColNames);
                                break;
                        }
                    }
                    else if (iType == 1) // B2CL
                    {
                        // Grid level 1 lists are written out in full with no shared block, and
                        // none of them include CustomerVendorCode. Sections outside 0 to 13 leave
                        // the list empty.
                        switch (iSelectedIndex)
                        {
                            case 0:
                                // Per-document row with all four tax columns, 14 headers in total.
                                lstColNames = new List<string>() { "Selection", "VoucherType", "SNO", "Customer/vendor name", "Document Number", "Document date", "Document Type", "Place of Supply", "Invoice Value", "Taxable Value", "Integrated tax", "Central tax", "State/UT tax", "Cess" };
                                break;
                            case 1:
                                lstColNames = new List<string>() { "Selection", "VoucherType", "SNO", "Customer/vendor name", "GSTIN/UIN", "Document Number", "Document date", "Document Type", "Place of Supply", "Invoice Value", "Taxable Value", "Integrated tax", "Central tax", "State/UT tax", "Cess" };
                                break;
                            case 2:
                                // Adds export details after Place of Supply (Export Type, Port
                                // Code and the shipping bill pair) and carries only Integrated tax
                                // and Cess, 16 headers.
                                lstColNames = new List<string>() { "Selection", "VoucherType", "SNO", "Customer/vendor name", "Document Number", "Document date", "Document Type", "Place of Supply", "Export Type", "Port Code", "Shipping Bill Number", "Shipping Bill date", "Invoice Value", "Taxable Value", "Integrated tax", "Cess" };
                                break;
                            case 3:
                                lstColNames = new List<string>() { "Selection", "VoucherType", "SNO", "Customer/vendor name", "Recipient GSTIN/UIN", "Document Number", "Document date", "Document Type", "Place of Supply", "Invoice Value", "Taxable Value", "Integrated tax", "Cess" };
                                break;
                            case 4:
                                lstColNames = new List<string>() { "Selection", "VoucherType", "SNO", "Customer/vendor name", "Recipient GSTIN/UIN", "Document Number", "Document date", "Document Type", "Place of Supply", "Invoice Value", "Taxable Value", "Integrated tax", "Central tax", "State/UT tax", "Cess" };
                                break;
                            case 5:
                                lstColNames = new List<string>() { "Selection", "VoucherType", "SNO", "Customer/vendor name", "Recipient GSTIN/PAN", "Document Number", "Document date", "Document Type", "Place of Supply", "Bill Number", "Bill date", "Invoice Value", "Taxable Value", "Integrated tax", "Central tax", "State/UT tax", "Cess" };
                                break;

                            // DN
                            case 6:
                                // Only Integrated tax and Cess, matching this section's reduced
                                // tax block at grid level 0.
                                lstColNames = new List<string>() { "Selection", "VoucherType", "SNO", "Customer/vendor name", "Document Number", "Document date", "Document Type", "Place of Supply", "Invoice Value", "Taxable Value", "Integrated tax", "Cess" };
                                break;
                            case 7:
                                // Sections 7 and 8 build the same list, with bill-of-entry number,
                                // date and value followed by the bill number and date, 17 headers.
                                lstColNames = new List<string>() { "Selection", "VoucherType", "SNO", "Customer/vendor name", "Document Number", "Document date", "Document Type", "Place of Supply", "Bill of entry number", "Bill of entry date", "Bill of entry value", "Bill Number", "Bill date", "Invoice Value", "Taxable Value", "Integrated tax", "Cess" };
                                break;
                            case 8:
                                lstColNames = new List<string>() { "Selection", "VoucherType", "SNO", "Customer/vendor name", "Document Number", "Document date", "Document Type", "Place of Supply", "Bill of entry number", "Bill of entry date", "Bill of entry value", "Bill Number", "Bill date", "Invoice Value", "Taxable Value", "Integrated tax", "Cess" };
                                break;

                            //E-com
                            case 9:
                                // Same as section 1 apart from the party column, which here is
                                // Ecommerce GSTIN.
                                lstColNames = new List<string>() { "Selection", "VoucherType", "SNO", "Customer/vendor name", "Ecommerce GSTIN", "Document Number", "Document date", "Document Type", "Place of Supply", "Invoice Value", "Taxable Value", "Integrated tax", "Central tax", "State/UT tax", "Cess" };
                                break;

                            //Amends
                            case 10:
                                // Amendment sections drop the customer name and pair Original and
                                // Revised document number, date and type. Place of Supply follows
                                // Revised Invoice value rather than preceding it. Sections 10, 11
                                // and 13 share this 16-header list.
                                lstColNames = new List<string>() { "Selection", "VoucherType", "SNO", "Original Document Number", "Original Document date", "Original Document type", "Revised Document Number", "Revised Document date", "Revised Document type", "Revised Invoice value", "Place of Supply", "Taxable Value", "Integrated tax", "Central tax", "State/UT tax", "Cess" };
                                break;
                            case 11:
                                lstColNames = new List<string>() { "Selection", "VoucherType", "SNO", "Original Document Number", "Original Document date", "Original Document type", "Revised Document Number", "Revised Document date", "Revised Document type", "Revised Invoice value", "Place of Supply", "Taxable Value", "Integrated tax", "Central tax", "State/UT tax", "Cess" };
                                break;
                            case 12:
                                // The bill-of-entry amendment variant carries only Integrated tax
                                // and Cess, again matching section 12's reduced block at grid
                                // level 0.
                                lstColNames = new List<string>() { "Selection", "VoucherType", "SNO", "Original Document Number", "Original Document date", "Original Document type", "Revised Document Number", "Revised Document date", "Revised Document type", "Revised Invoice value", "Place of Supply", "Bill of entry number", "Bill of entry date", "Bill of entry value", "Bill Number", "Bill date", "Taxable Value", "Integrated tax", "Cess" };
                                break;

                            //E-com Amends
                            case 13:
                                lstColNames = new List<string>() { "Selection", "VoucherType", "SNO", "Original Document Number", "Original Document date", "Original Document type", "Revised Document Number", "Revised Document date", "Revised Document type", "Revised Invoice value", "Place of Supply", "Taxable Value", "Integrated tax", "Central tax", "State/UT tax", "Cess" };
                                break;
                        }
                    }
                    else if (iType == 2) // HSN 
                    {
                        // The HSN list takes its tax columns from the section: these six indices
                        // are the ones using the reduced block at grid level 0, so they get 4
                        // headers; every other index, including values outside 0 to 13, gets all
                        // 6. HSN lists carry no Selection or VoucherType column.
                        if (iSelectedIndex == 2 || iSelectedIndex == 3 || iSelectedIndex == 6 || iSelectedIndex == 7 || iSelectedIndex == 8 || iSelectedIndex == 12)
                            lstColNames = new List<string>() { "HSN Code", "Total taxable value", "Total Integrated tax", "Total Cess" };
                        else
                            lstColNames = new List<string>() { "HSN Code", "Total taxable value", "Total Integrated tax", "Total Central tax", "Total State/UT tax", "Total Cess" };

                    }
                    else if (iType == 3)
                    {
                        // Grid level 3 mirrors grid level 1 without SNO and the customer name. An
                        // if-else chain groups sections whose lists coincide; every index from 0
                        // to 13 is handled, and any other value leaves the list empty.
                        if (iSelectedIndex == 0 || iSelectedIndex == 1 || iSelectedIndex == 4 || iSelectedIndex == 9)
                            lstColNames = new List<string>() { "Selection", "VoucherType", "Document Number", "Document date", "Document Type", "Place of Supply", "Invoice Value", "Taxable Value", "Integrated tax", "Central tax", "State/UT tax", "Cess" };
                        else if (iSelectedIndex == 2)
                            lstColNames = new List<string>() { "Selection", "VoucherType", "Document Number", "Document date", "Document Type", "Place of Supply", "Export Type", "Port Code", "Shipping Bill Number", "Shipping Bill date", "Invoice Value", "Taxable Value", "Integrated tax", "Cess" };
                        else if (iSelectedIndex == 3)
                            lstColNames = new List<string>() { "Selection", "VoucherType", "Document Number", "Document date", "Document Type", "Place of Supply", "Bill of entry number", "Bill of entry date", "Bill of entry value", "Bill Number", "Bill date", "Invoice Value", "Taxable Value", "Integrated tax", "Cess" };
                        else if (iSelectedIndex == 5)
                            lstColNames = new List<string>() { "Selection", "VoucherType", "Document Number", "Document date", "Place of Supply", "Bill Number", "Bill date", "Invoice Value", "Taxable Value", "Integrated tax", "Central tax", "State/UT tax", "Cess" };
                        else if (iSelectedIndex == 6)
                            lstColNames = new List<string>() { "Selection", "VoucherType", "Document Number", "Document date", "Place of Supply", "Invoice Value", "Taxable Value", "Integrated tax", "Cess" };
                        else if (iSelectedIndex == 7)
                            lstColNames = new List<string>() { "Selection", "VoucherType", "Document Number", "Document date", "Document Type", "Place of Supply", "Bill of entry number", "Bill of entry date", "Bill of entry value", "Bill Number", "Bill date", "Invoice Value", "Taxable Value", "Integrated tax", "Cess" };
                        else if (iSelectedIndex == 8)
                            lstColNames = new List<string>() { "Selection", "VoucherType", "Document Number", "Document date", "Document Type", "Place of Supply", "Bill of entry number", "Bill of entry date", "Bill of entry value", "Bill Number", "Bill date", "Invoice Value", "Taxable Value", "Integrated tax", "Cess" };
                        else if (iSelectedIndex == 10 || iSelectedIndex == 11 || iSelectedIndex == 13)
                            lstColNames = new List<string>() { "Selection", "VoucherType", "Original Document Number", "Original Document date", "Original Document type", "Revised Document Number", "Revised Document date", "Revised Document type", "Revised Invoice value", "Place of Supply", "Taxable Value", "Integrated tax", "Central tax", "State/UT tax", "Cess" };
                        else if (iSelectedIndex == 12)
                            lstColNames = new List<string>() { "Selection", "VoucherType", "Original Document Number", "Original Document date", "Original Document type", "Revised Document Number", "Revised Document date", "Revised Document type", "Revised Invoice value", "Place of Supply", "Bill of entry number", "Bill of entry date", "Bill of entry value", "Bill Number", "Bill date", "Taxable Value", "Integrated tax", "Cess" };
                    }
                }
                else if (iTypeofReturn == 2)
                {
                    // Return type 2 handles only sections 0 to 3 and uses just the full tax block.
                    if (iType == 0)
                    {
                        List<string> lstB2BTaxColNames = new List<string>() { "Total taxable value", "Total Integrated tax", "Total Central tax", "Total State/UT tax", "Total Cess" };

                        switch (iSelectedIndex)
                        {
                            case 0:
                                lstColNames = new List<string>() { "Selection", "VoucherType", "CustomerVendorCode", "SNO", "Customer/vendor name", "Recipient GSTIN/UIN", "Total Invoice value" };
                                lstColNames.AddRange(lstB2BTaxColNames);
                                break;
                            case 1:
                                lstColNames = new List<string>() { "Selection", "VoucherType", "CustomerVendorCode", "SNO", "Customer/vendor name", "Recipient GSTIN/UIN", "Total Invoice value" };
                                lstColNames.AddRange(lstB2BTaxColNames);
                                break;
                            case 2:
                                // This section appends no tax block, so its list stops at Total
                                // Invoice value with 8 columns, and Bill of entry value appears in
                                // place of tax totals.
                                lstColNames = new List<string>() { "Selection", "VoucherType", "CustomerVendorCode", "SNO", "Customer/vendor name", "Recipient GSTIN/UIN", "Bill of entry value", "Total Invoice value" };
                                break;
                            case 3:
                                lstColNames = new List<string>() { "Selection", "VoucherType", "CustomerVendorCode", "SNO", "Customer/vendor name", "Recipient GSTIN/UIN", "Total Invoice value" };
                                lstColNames.AddRange(lstB2BTaxColNames);
                                break;
                        }
                    }
                    else if (iType == 1) // B2CL, Purchase Register
                    {
                        // Grid level 1 lists for this return end with Matching result and Status,
                        // which no return type 1 list has.
                        switch (iSelectedIndex)
                        {
                            case 0:
                                lstColNames = new List<string>() { "Selection", "VoucherType", "SNO", "Customer/vendor name", "Recipient GSTIN/UIN", "Document Type", "Document Number", "Document date", "Place of Supply", "Bill Number", "Bill date", "Invoice Value", "Taxable Value", "Integrated tax", "Central tax", "State/UT tax", "Cess", "Matching result", "Status" };
                                break;
                            case 1:
                                lstColNames = new List<string>() { "Selection", "VoucherType", "SNO", "Customer/vendor name", "Recipient GSTIN/UIN", "Document Type", "Document Number", "Document date", "Place of Supply", "Bill of entry number", "Bill of entry date", "Bill of entry value", "Bill Number", "Bill date", "Invoice Value", "Taxable Value", "Integrated tax", "Central tax", "State/UT tax", "Cess", "Matching result", "Status" };
                                break;
                            case 2:
                                // Like the grid level 0 list for section 2, this one has no
                                // taxable value or tax columns and goes straight from Invoice
                                // Value to Matching result, 17 headers.
                                lstColNames = new List<string>() { "Selection", "VoucherType", "SNO", "Customer/vendor name", "Recipient GSTIN/UIN", "Document Type", "Document Number", "Document date", "Place of Supply", "Bill of entry number", "Bill of entry date", "Bill of entry value", "Bill Number", "Bill date", "Invoice Value", "Matching result", "Status" };
                                break;
                            case 3:
                                lstColNames = new List<string>() { "Selection", "VoucherType", "SNO", "Customer/vendor name", "Recipient GSTIN/UIN", "Document Type", "Document Number", "Document date", "Place of Supply", "Bill Number", "Bill date", "Invoice Value", "Taxable Value", "Integrated tax", "Central tax", "State/UT tax", "Cess", "Matching result", "Status" };
                                break;
                        }

                    }
                    else if (iType == 2) // HSN 
                    {
                        // The HSN list here ignores iSelectedIndex and always has the six-column
                        // layout.
                        lstColNames = new List<string>() { "HSN Code", "Total taxable value", "Total Integrated tax", "Total Central tax", "Total State/UT tax", "Total Cess" };
                    }
                    else if (iType == 3)
                    {
                        // Grid level 3 for this return ends with Status but has no Matching result
                        // column; sections 0, 1 and 3 share the same 12 headers.
                        switch (iSelectedIndex)
                        {
                            case 0:
                                lstColNames = new List<string>() { "Selection", "VoucherType", "Document Number", "Document date", "Place of Supply", "Invoice Value", "Taxable Value", "Integrated tax", "Central tax", "State/UT tax", "Cess", "Status" };
                                break;
                            case 1:
                                lstColNames = new List<string>() { "Selection", "VoucherType", "Document Number", "Document date", "Place of Supply", "Invoice Value", "Taxable Value", "Integrated tax", "Central tax", "State/UT tax", "Cess", "Status" };
                                break;
                            case 2:
                                // No tax columns, matching section 2 at the other grid levels; the
                                // Document type header is kept with its own spelling.
                                lstColNames = new List<string>() { "Selection", "VoucherType", "Document Number", "Document date", "Document type", "Place of Supply", "Bill of entry number", "Bill of entry date", "Bill of entry value", "Bill Number", "Bill date", "Invoice Value", "Status" };
                                break;
                            case 3:
                                lstColNames = new List<string>() { "Selection", "VoucherType", "Document Number", "Document date", "Place of Supply", "Invoice Value", "Taxable Value", "Integrated tax", "Central tax", "State/UT tax", "Cess", "Status" };
                                break;
                        }
                    }
                }
                else if (iTypeofReturn == 4)
                {
                    // Return type 4 handles sections 0 and 1 only; its lists repeat return type 1
                    // sections 0 and 5.
                    if (iType == 0)
                    {
                        List<string> lstB2BTaxColNames = new List<string>() { "Total taxable value", "Total Integrated tax", "Total Central tax", "Total State/UT tax", "Total Cess" };

                        switch (iSelectedIndex)
                        {
                            case 0:
                                lstColNames = new List<string>() { "Selection", "VoucherType", "CustomerVendorCode", "SNO", "Customer/vendor name", "Place of Supply", "No of Invoices", "Total Invoice value" };
                                lstColNames.AddRange(lstB2BTaxColNames);
                                break;
                            case 1:
                                // Same as return type 1 section 5: 9 headers plus 5 totals give 14
                                // columns.
                                lstColNames = new List<string>() { "Selection", "VoucherType", "CustomerVendorCode", "SNO", "Customer/vendor name", "GSTIN/PAN", "No of Invoices", "Place of Supply", "Total Invoice value" };
                                lstColNames.AddRange(lstB2BTaxColNames);
                                break;
                        }
                    }
                    else if (iType == 1)
                    {
                        // Section 0 repeats return type 1 section 0, and section 1 repeats return
                        // type 1 section 5 with its bill number and date.
                        switch (iSelectedIndex)
                        {
                            case 0:
                                lstColNames = new List<string>() { "Selection", "VoucherType", "SNO", "Customer/vendor name", "Document Number", "Document date", "Document Type", "Place of Supply", "Invoice Value", "Taxable Value", "Integrated tax", "Central tax", "State/UT tax", "Cess" };
                                break;
                            case 1:
                                lstColNames = new List<string>() { "Selection", "VoucherType", "SNO", "Customer/vendor name", "Recipient GSTIN/PAN", "Document Number", "Document date", "Document Type", "Place of Supply", "Bill Number", "Bill date", "Invoice Value", "Taxable Value", "Integrated tax", "Central tax", "State/UT tax", "Cess" };
                                break;
                        }

                    }
                    else if (iType == 2) // HSN 
                    {
                        // Fixed six-column HSN list, independent of the section.
                        lstColNames = new List<string>() { "HSN Code", "Total taxable value", "Total Integrated tax", "Total Central tax", "Total State/UT tax", "Total Cess" };
                    }
                    else if (iType == 3)
                    {
                        // Section 1 omits Document Type and carries the bill number and date, as
                        // in return type 1 section 5.
                        switch (iSelectedIndex)
                        {
                            case 0:
                                lstColNames = new List<string>() { "Selection", "VoucherType", "Document Number", "Document date", "Document Type", "Place of Supply", "Invoice Value", "Taxable Value", "Integrated tax", "Central tax", "State/UT tax", "Cess" };
                                break;
                            case 1:
                                lstColNames = new List<string>() { "Selection", "VoucherType", "Document Number", "Document date", "Place of Supply", "Bill Number", "Bill date", "Invoice Value", "Taxable Value", "Integrated tax", "Central tax", "State/UT tax", "Cess" };
                                break;
                        }
                    }
                }
                else if (iTypeofReturn == 7)
                {
                    // Return type 7 handles sections 0 to 2, repeating return type 1 sections 0, 1
                    // and 5 in that order.
                    if (iType == 0)
                    {
                        List<string> lstB2BTaxColNames = new List<string>() { "Total taxable value", "Total Integrated tax", "Total Central tax", "Total State/UT tax", "Total Cess" };

                        switch (iSelectedIndex)
                        {
                            case 0:
                                lstColNames = new List<string>() { "Selection", "VoucherType", "CustomerVendorCode", "SNO", "Customer/vendor name", "Place of Supply", "No of Invoices", "Total Invoice value" };
                                lstColNames.AddRange(lstB2BTaxColNames);
                                break;
                            case 1:
                                lstColNames = new List<string>() { "Selection", "VoucherType", "CustomerVendorCode", "SNO", "GSTIN", "Customer/vendor name", "No of Invoices", "Total Invoice value" };
                                lstColNames.AddRange(lstB2BTaxColNames);
                                break;
                            case 2:
                                lstColNames = new List<string>() { "Selection", "VoucherType", "CustomerVendorCode", "SNO", "Customer/vendor name", "GSTIN/PAN", "No of Invoices", "Place of Supply", "Total Invoice value" };
                                lstColNames.AddRange(lstB2BTaxColNames);
                                break;
                        }
                    }
                    else if (iType == 1)
                    {
                        // Section 2 has the bill number and date columns, as the other lists for
                        // the same kind of section do.
                        switch (iSelectedIndex)
                        {
                            case 0:
                                lstColNames = new List<string>() { "Selection", "VoucherType", "SNO", "Customer/vendor name", "Document Number", "Document date", "Document Type", "Place of Supply", "Invoice Value", "Taxable Value", "Integrated tax", "Central tax", "State/UT tax", "Cess" };
                                break;
                            case 1:
                                lstColNames = new List<string>() { "Selection", "VoucherType", "SNO", "Customer/vendor name", "GSTIN/UIN", "Document Number", "Document date", "Document Type", "Place of Supply", "Invoice Value", "Taxable Value", "Integrated tax", "Central tax", "State/UT tax", "Cess" };
                                break;
                            case 2:
                                lstColNames = new List<string>() { "Selection", "VoucherType", "SNO", "Customer/vendor name", "Recipient GSTIN/PAN", "Document Number", "Document date", "Document Type", "Place of Supply", "Bill Number", "Bill date", "Invoice Value", "Taxable Value", "Integrated tax", "Central tax", "State/UT tax", "Cess" };
                                break;
                        }

                    }
                    else if (iType == 2) // HSN 
                    {
                        // Fixed six-column HSN list, independent of the section.
                        lstColNames = new List<string>() { "HSN Code", "Total taxable value", "Total Integrated tax", "Total Central tax", "Total State/UT tax", "Total Cess" };
                    }
                    else if (iType == 3)
                    {
                        switch (iSelectedIndex)
                        {
                            // Sections 0 and 1 fall through to one shared list, so both produce
                            // the same 12 headers.
                            case 0:
                            case 1:
                                lstColNames = new List<string>() { "Selection", "VoucherType", "Document Number", "Document date", "Document Type", "Place of Supply", "Invoice Value", "Taxable Value", "Integrated tax", "Central tax", "State/UT tax", "Cess" };
                                break;
                            case 2:
                                // Section 2 drops Document Type and adds the bill number and date,
                                // 13 headers.
                                lstColNames = new List<string>() { "Selection", "VoucherType", "Document Number", "Document date", "Place of Supply", "Bill Number", "Bill date", "Invoice Value", "Taxable Value", "Integrated tax", "Central tax", "State/UT tax", "Cess" };
                                break;
                        }
                    }
                }
                else if (iTypeofReturn == 5 || iTypeofReturn == 8)
                {
                    // Return types 5 and 8 share every list, and none of their branches read
                    // iSelectedIndex, so any section index gives the same result for a given grid
                    // level.
                    if (iType == 0)
                    {
                        List<string> lstB2BTaxColNames = new List<string>() { "Total taxable value", "Total Integrated tax", "Total Central tax", "Total State/UT tax", "Total Cess" };

                        // Column order differs from every other grid level 0 list: SNO and the
                        // customer name come before VoucherType and CustomerVendorCode. 7 headers
                        // plus 5 totals give 12 columns.
                        lstColNames = new List<string>() { "Selection", "SNO", "Customer/vendor name", "VoucherType", "CustomerVendorCode", "Recipient GSTIN/UIN", "Total Invoice value" };
                        lstColNames.AddRange(lstB2BTaxColNames);

                    }
                    else if (iType == 1)
                    {
                        // Same 19 headers as return type 2 sections 0 and 3, ending with Matching
                        // result and Status.
                        lstColNames = new List<string>() { "Selection", "VoucherType", "SNO", "Customer/vendor name", "Recipient GSTIN/UIN", "Document Type", "Document Number", "Document date", "Place of Supply", "Bill Number", "Bill date", "Invoice Value", "Taxable Value", "Integrated tax", "Central tax", "State/UT tax", "Cess", "Matching result", "Status" };
                    }
                    else if (iType == 2)
                    {
                        // Fixed six-column HSN list, the same as for return types 2, 4 and 7.
                        lstColNames = new List<string>() { "HSN Code", "Total taxable value", "Total Integrated tax", "Total Central tax", "Total State/UT tax", "Total Cess" };
                    }
                    else if (iType == 3)
                    {
                        // Document row with bill number and date and a trailing Status column, 14
                        // headers, with no Matching result.
                        lstColNames = new List<string>() { "Selection", "VoucherType", "Document Number", "Document date", "Place of Supply", "Bill Number", "Bill date", "Invoice Value", "Taxable Value", "Integrated tax", "Central tax", "State/UT tax", "Cess", "Status" };
                    }
                }
            }
            catch (Exception exp)
            {
                // Only the exception message is logged, prefixed with the current time formatted
                // by the default DateTime.ToString and the class and method names; the stack trace
                // is not included.
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdNewGSTReturns] GetColNames : " + exp.Message);
            }
            // Returns the list built by the matched branch, the empty initial list when nothing
            // matched, or whatever had been assigned before an exception.
            return lstColNames;
        }
        #endregion
    }
}
