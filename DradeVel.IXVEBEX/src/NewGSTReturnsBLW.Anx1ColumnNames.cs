/*
 * Builds ordered lists of column header strings for a grid, chosen by two integers: iType picks
 * the kind of view and iSelectedIndex the section within it. The three methods share one shape: a
 * new empty list, an outer switch on iType, an inner switch or test on iSelectedIndex that
 * replaces the list with a literal, and a catch that logs the exception message through
 * FConvert.LogFile and returns the list it held. GetAnx1ColNames recognises the widest set of
 * indexes, GetSugamAnx1ColNames indexes 1 to 3 and GetSahajAnx1ColNames indexes 1 and 2. No state
 * is kept between calls, so any call order works, and an unmatched combination returns an empty
 * list rather than null.
 */
using Focus.Common.DataStructs;
using System;
using System.Collections.Generic;

namespace DradeVel.IXVEBEX
{
    public partial class NewGSTReturnsBLW
    {
        #region   //   Get all Column Names.
        /// <summary>
        /// Returns headers in display order for iType 0 to 3. Indexes 6, 11 and 12 appear in no
        /// inner switch, so for iType 0, 1 and 3 they return an empty list, while iType 2 returns a
        /// list for any index. Each call builds new List instances from literals, so a caller may
        /// change the result without affecting later calls.
        /// </summary>
        public List<string> GetAnx1ColNames(int iSelectedIndex, int iType)
        {
            // Starts empty so that an unmatched case, for example iType 4, or iType 0 with index
            // 6, returns a zero-length list.
            List<string> lCol = new List<string>();
            try
            {
                // The leading columns tell the layout families apart: iType 0 lists begin
                // Selection, VoucherType, CustomerVendorCode, S.No; iType 1 drops
                // CustomerVendorCode; iType 3 also drops S.No; iType 2 has no Selection column and
                // begins with HSN Code. Callers that bind columns by position depend on these
                // prefixes.
                switch (iType)
                {
                    case 0:
                        // Every list in this group except indexes 16 and 17 carries No of
                        // Invoices, and every amount column is a Total, so these headers describe
                        // aggregated rows rather than single documents.
                        switch (iSelectedIndex)
                        {
                            // Thirteen columns: the four leading ones, Customer/vendor, Place of
                            // Supply, No of Invoices, then six totals ending with Total Cess.
                            case 1:// sr
                                lCol = new List<string>() { "Selection", "VoucherType", "CustomerVendorCode", "S.No", "Customer/vendor", "Place of Supply", "No of Invoices", "Total Invoice value", "Total taxable value", "Total Integrated tax", "Total Central tax", "Total State/UT tax", "Total Cess" };
                                break;
                            case 2:// b2b
                                lCol = new List<string>() { "Selection", "VoucherType", "CustomerVendorCode", "S.No", "GSTIN", "Customer/vendor", "No of Invoices", "Total Invoice value", "Total taxable value", "Total Integrated tax", "Total Central tax", "Total State/UT tax", "Total Cess" }; break;
                            case 3:// b2ba
                                // Ten columns. This layout has no Total Central tax or Total
                                // State/UT tax, so a caller that finds amount columns by position
                                // must handle the shorter list.
                                lCol = new List<string>() { "Selection", "VoucherType", "CustomerVendorCode", "S.No", "Customer/vendor", "No of Invoices", "Total Invoice value", "Total taxable value", "Total Integrated tax", "Total Cess" }; break;
                            case 4:// cdnr
                                lCol = new List<string>() { "Selection", "VoucherType", "CustomerVendorCode", "S.No", "Customer/vendor name", "Recipient GSTIN/UIN", "No of Invoices", "Total Invoice value", "Total taxable value", "Total Integrated tax", "Total Cess" }; break;
                            case 5:// cdnra
                                lCol = new List<string>() { "Selection", "VoucherType", "CustomerVendorCode", "S.No", "Customer/vendor name", "Recipient GSTIN/UIN", "No of Invoices", "Total Invoice value", "Total taxable value", "Total Integrated tax", "Total Central tax", "Total State/UT tax", "Total Cess" }; break;
                            // The widest summary layout at sixteen columns, adding Bill Number and
                            // Bill date between Place of Supply and the totals.
                            case 7:// at
                                lCol = new List<string>() { "Selection", "VoucherType", "CustomerVendorCode", "S.No", "Customer/vendor name", "GSTIN/PAN", "No of Invoices", "Place of Supply", "Bill Number", "Bill date", "Total Invoice value", "Total taxable value", "Total Integrated tax", "Total Central tax", "Total State/UT tax", "Total Cess" }; break;
                            case 8:// atadj
                                lCol = new List<string>() { "Selection", "VoucherType", "CustomerVendorCode", "S.No", "Customer/vendor", "Place of Supply", "No of Invoices", "Total Invoice value", "Total taxable value", "Total Integrated tax", "Total Cess" }; break;
                            case 9:// expa
                                lCol = new List<string>() { "Selection", "VoucherType", "CustomerVendorCode", "S.No", "Customer/vendor", "No of Invoices", "Total Invoice value", "Total taxable value", "Total Integrated tax", "Total Cess" }; break;
                            case 10:// NIL_Amends_1[WAS]
                                lCol = new List<string>() { "Selection", "VoucherType", "CustomerVendorCode", "S.No", "Customer/vendor", "GSTIN", "No of Invoices", "Total Invoice value", "Total taxable value", "Total Integrated tax", "Total Cess" }; break;
                            case 13:
                                //E-commerce entry
                                lCol = new List<string>() { "Selection", "VoucherType", "CustomerVendorCode", "S.No", "Customer/vendor", "Ecommerce GSTIN", "No of Invoices", "Total Invoice value", "Total taxable value", "Total Integrated tax", "Total Central tax", "Total State/UT tax", "Total Cess" }; break;
                            // Indexes 14 and 15 return identical fifteen-column lists that hold
                            // both original and revised party names and GSTIN values.
                            case 14:
                                //b2cs
                                lCol = new List<string>() { "Selection", "VoucherType", "CustomerVendorCode", "S.No", "Original Customer/vendor", "original GSTIN", "Revised Customer/vendor", "Revised GSTIN", "No of Invoices", "Total Invoice value", "Total taxable value", "Total Integrated tax", "Total Central tax", "Total State/UT tax", "Total Cess" }; break;
                            case 15:
                                //b2cl
                                lCol = new List<string>() { "Selection", "VoucherType", "CustomerVendorCode", "S.No", "Original Customer/vendor", "original GSTIN", "Revised Customer/vendor", "Revised GSTIN", "No of Invoices", "Total Invoice value", "Total taxable value", "Total Integrated tax", "Total Central tax", "Total State/UT tax", "Total Cess" }; break;
                            // Twelve columns with no No of Invoices, and only Integrated and Cess
                            // among the tax totals. Index 17 follows the same layout with Central
                            // and State/UT totals added, giving fourteen.
                            case 16:
                                //cdnur_cu
                                lCol = new List<string>() { "Selection", "VoucherType", "CustomerVendorCode", "S.No", "Original Customer/vendor name", "Original Recipient GSTIN/UIN", "Revised Customer/vendor", "Revised GSTIN", "Total Invoice value", "Total taxable value", "Total Integrated tax", "Total Cess" }; break;
                            case 17:
                                //cdnur
                                lCol = new List<string>() { "Selection", "VoucherType", "CustomerVendorCode", "S.No", "Original Customer/vendor name", "Original Recipient GSTIN/UIN", "Revised Customer /vendor", "Revised GSTIN", "Total Invoice value", "Total taxable value", "Total Integrated tax", "Total Central tax", "Total State/UT tax", "Total Cess" }; break;
                        }
                        // Leaves the outer switch. An index not matched above keeps the empty list
                        // created at the start.
                        break;
                    case 1://document
                        // Per-document rows use singular headers such as Invoice Value and Cess
                        // rather than Totals. Most indexes name Document Number, date and Type
                        // once, while indexes 14 to 17 split them into Original and Revised sets.
                        switch (iSelectedIndex)
                        {
                            case 1: //SR
                                // Fourteen columns. Index 2 inserts GSTIN/UIN after the name,
                                // giving fifteen.
                                lCol = new List<string>() { "Selection", "VoucherType", "S.No", "Customer/vendor name", "Document Number", "Document date", "Document Type", "Place of Supply", "Invoice Value", "Taxable Value", "Integrated tax", "Central tax", "State/UT tax", "Cess" }; break;
                            case 2://B2B
                                lCol = new List<string>() { "Selection", "VoucherType", "S.No", "Customer/vendor name", "GSTIN/UIN", "Document Number", "Document date", "Document Type", "Place of Supply", "Invoice Value", "Taxable Value", "Integrated tax", "Central tax", "State/UT tax", "Cess" }; break;
                            case 3://B2BA
                                // Sixteen columns, including Export Type, Port Code and the
                                // shipping bill pair, with only Integrated tax and Cess as tax
                                // amounts.
                                lCol = new List<string>() { "Selection", "VoucherType", "S.No", "Customer/vendor name", "Document Number", "Document date", "Document Type", "Place of Supply", "Export Type", "Port Code", "Shipping Bill Number", "Shipping Bill date", "Invoice Value", "Taxable Value", "Integrated tax", "Cess" }; break;
                            case 4://CDNR
                                lCol = new List<string>() { "Selection", "VoucherType", "S.No", "Customer/vendor name", "Recipient GSTIN/UIN", "Document Number", "Document date", "Document Type", "Place of Supply", "Invoice Value", "Taxable Value", "Integrated tax", "Cess" }; break;
                            case 5://CDNRA
                                lCol = new List<string>() { "Selection", "VoucherType", "S.No", "Customer/vendor name", "Recipient GSTIN/UIN", "Document Number", "Document date", "Document Type", "Place of Supply", "Invoice Value", "Taxable Value", "Integrated tax", "Central tax", "State/UT tax", "Cess" }; break;
                            case 7://AT
                                lCol = new List<string>() { "Selection", "VoucherType", "S.No", "Customer/vendor name", "Reciepent GSTIN/PAN", "Document Number", "Document date", "Document Type", "Place of Supply", "Bill Number", "Bill date", "Invoice Value", "Taxable Value", "Integrated tax", "Central tax", "State/UT tax", "Cess" }; break;
                            case 8://ATADJ
                                lCol = new List<string>() { "Selection", "VoucherType", "S.No", "Customer/vendor name", "Document Number", "Document date", "Document Type", "Place of Supply", "Invoice Value", "Taxable Value", "Integrated tax", "Cess" }; break;
                            case 9://EXPA
                                // Indexes 9 and 10 return the same seventeen-column list. The bill
                                // of entry trio and the bill pair sit between Place of Supply and
                                // Invoice Value.
                                lCol = new List<string>() { "Selection", "VoucherType", "S.No", "Customer/vendor name", "Document Number", "Document date", "Document Type", "Place of Supply", "Bill of entry number", "Bill of entry date", "Bill of entry value", "Bill Number", "Bill date", "Invoice Value", "Taxable Value", "Integrated tax", "Cess" }; break;
                            case 10://NIL_Amends_1
                                lCol = new List<string>() { "Selection", "VoucherType", "S.No", "Customer/vendor name", "Document Number", "Document date", "Document Type", "Place of Supply", "Bill of entry number", "Bill of entry date", "Bill of entry value", "Bill Number", "Bill date", "Invoice Value", "Taxable Value", "Integrated tax", "Cess" }; break;
                            case 13:
                                //E-commerce entry
                                lCol = new List<string>() { "Selection", "VoucherType", "S.No", "Customer/vendor name", "Ecommerce GSTIN", "Document Number", "Document date", "Document Type", "Place of Supply", "Invoice Value", "Taxable Value", "Integrated tax", "Central tax", "State/UT tax", "Cess" }; break;
                            // Sixteen columns with no customer name. Revised Invoice value comes
                            // before Place of Supply, whereas the other document layouts put Place
                            // of Supply ahead of the amounts.
                            case 14:
                                //b2cs
                                lCol = new List<string>() { "Selection", "VoucherType", "S.No", "Original Document Number", "Original Document date", "Original Document type", "Revised Document Number", "Revised Document date", "Revised Document Type", "Revised Invoice value", "Place of Supply", "Taxable Value", "Integrated tax", "Central tax", "State/UT tax", "Cess" }; break;
                            case 15:
                                //b2cl
                                lCol = new List<string>() { "Selection", "VoucherType", "S.No", "Original Document Number", "Original Document date", "Original Document type", "Revised Document Number", "Revised Document date", "Revised Document type", "Revised Invoice value", "Place of Supply", "Taxable Value", "Integrated tax", "Central tax", "State/UT tax", "Cess" }; break;
                            // The longest document layout at nineteen columns: bill of entry and
                            // bill fields follow Place of Supply, and the only tax amounts are
                            // Integrated tax and Cess.
                            case 16:
                                //cdnur_cu
                                lCol = new List<string>() { "Selection", "VoucherType", "S.No", "Original Document Number", "Original Document date", "Original Document type", "Revised Document Number", "Revised Document date", "Revised Document Type", "Revised Invoice value", "Place of Supply", "Bill of entry number", "Bill of entry date", "Bill of entry value", "Bill Number", "Bill date", "Taxable Value", "Integrated tax", "Cess" }; break;
                            case 17:
                                //cdnur
                                lCol = new List<string>() { "Selection", "VoucherType", "S.No", "Original Document Number", "Original Document date", "Original Document Type", "Revised Document Number", "Revised Document date", "Revised Document Type", "Revised Invoice value", "Place of Supply", "Taxable Value", "Integrated tax", "Central tax", "State/UT tax", "Cess" }; break;
                        }
                        // Leaves the outer switch. Unmatched document indexes return an empty
                        // list.
                        break;
                    case 2://HSN_Summary
                        switch (iSelectedIndex)
                        {
                            // These six indexes get the four-column list without Central and
                            // State/UT totals. For example, index 4 yields HSN Code, Total taxable
                            // value, Total Integrated tax, Total Cess.
                            case 3: case 4: case 8: case 9: case 10: case 16:
                                lCol = new List<string>() { "HSN Code", "Total taxable value", "Total Integrated tax", "Total Cess" };
                                    break;
                            // Any other index gets the six-column list, including values no other
                            // iType recognises such as 6 or 99, so this branch never returns an
                            // empty list.
                            default:
                                lCol = new List<string>() { "HSN Code", "Total taxable value", "Total Integrated tax", "Total Central tax", "Total State/UT tax", "Total Cess" };
                                break;
                        }
                        break;
                    case 3://Doc_Details
                        // Lists here go straight from Selection and VoucherType to document
                        // fields, with no S.No or party-name column.
                        switch (iSelectedIndex)
                        {
                            // Indexes 1, 2 and 5, together with index 13 in the next case, all
                            // yield the same twelve columns.
                            case 1: case 2: case 5:
                                lCol = new List<string>() { "Selection", "VoucherType", "Document Number", "Document date", "Document Type", "Place of Supply", "Invoice Value", "Taxable Value", "Integrated tax", "Central tax", "State/UT tax", "Cess" }; break;
                            case 13:
                                lCol = new List<string>() { "Selection", "VoucherType", "Document Number", "Document date", "Document Type", "Place of Supply", "Invoice Value", "Taxable Value", "Integrated tax", "Central tax", "State/UT tax", "Cess" }; break;
                            // Sixteen columns: the export and shipping bill fields plus all four
                            // tax columns. The iType 1 list for index 3 has only Integrated tax
                            // and Cess.
                            case 3://expwp
                                lCol = new List<string>() { "Selection", "VoucherType", "Document Number", "Document date", "Document Type", "Place of Supply", "Export Type", "Port Code", "Shipping Bill Number", "Shipping Bill date", "Invoice Value", "Taxable Value", "Integrated tax", "Central tax", "State/UT tax", "Cess" }; break;
                            // Nine columns, with no Taxable Value, Central tax or State/UT tax.
                            case 4://EXPWOP
                                lCol = new List<string>() { "Selection", "VoucherType", "Document Number", "Document date", "Document Type", "Place of Supply", "Invoice Value", "Integrated tax", "Cess" }; break;
                            // Twelve columns. Document Type and Taxable Value are absent, and Bill
                            // Number and Bill date follow Place of Supply.
                            case 7://AT
                                lCol = new List<string>() { "Selection", "VoucherType", "Document Number", "Document date", "Place of Supply", "Bill Number", "Bill date", "Invoice Value", "Integrated tax", "Central tax", "State/UT tax", "Cess" }; break;
                            case 8://ATADJ
                                lCol = new List<string>() { "Selection", "VoucherType", "Document Number", "Document date", "Place of Supply", "Invoice Value", "Taxable Value", "Integrated tax", "Cess" }; break;
                            // Here Invoice Value comes before the bill of entry and bill columns
                            // and there is no Taxable Value. Index 10 puts Invoice Value after
                            // them and keeps Taxable Value.
                            case 9://EXPA
                                lCol = new List<string>() { "Selection", "VoucherType", "Document Number", "Document date", "Document Type", "Place of Supply", "Invoice Value",
                                    "Bill of entry number", "Bill of entry date", "Bill of entry value", "Bill Number", "Bill date",
                                    "Integrated tax", "Cess" }; break;
                            case 10://NIL_Amends_1[WAS]
                                lCol = new List<string>() { "Selection", "VoucherType", "Document Number", "Document date", "Document Type", "Place of Supply",
                                    "Bill of entry number", "Bill of entry date", "Bill of entry value", "Bill Number", "Bill date", "Invoice Value"
                                    , "Taxable Value", "Integrated tax", "Cess" }; break;
                            // Fifteen columns. Indexes 14, 15 and 17 return identical lists in
                            // this order.
                            case 14://b2cs_amd
                                lCol = new List<string>() { "Selection", "VoucherType", "Original Document Number", "Original Document date",
                                    "Original Document type", "Revised Document Number", "Revised Document date", "Revised Document type"
                                    , "Revised Invoice value", "Place of Supply", "Taxable Value", "Integrated tax", "Central tax", "State/UT tax", "Cess" }; break;
                            case 15://B2CL_Amd
                                lCol = new List<string>() { "Selection", "VoucherType", "Original Document Number", "Original Document date", "Original Document type", "Revised Document Number", "Revised Document date", "Revised Document type"
                                    , "Revised Invoice value", "Place of Supply", "Taxable Value", "Integrated tax", "Central tax", "State/UT tax", "Cess" }; break;
                            // Eighteen columns. Bill of entry and bill fields come after Place of
                            // Supply, and the only tax amounts are Integrated tax and Cess.
                            case 16://CDNUR_CU
                                lCol = new List<string>() { "Selection", "VoucherType", "Original Document Number", "Original Document date", "Original Document type", "Revised Document Number", "Revised Document date", "Revised Document Type"
                                    , "Revised Invoice value", "Place of Supply", "Bill of entry number", "Bill of entry date", "Bill of entry value", "Bill Number", "Bill date", "Taxable Value", "Integrated tax", "Cess" }; break;
                            case 17://CDNUR
                                lCol = new List<string>() { "Selection", "VoucherType", "Original Document Number", "Original Document date", "Original Document type", "Revised Document Number", "Revised Document date", "Revised Document type"
                                    , "Revised Invoice value", "Place of Supply", "Taxable Value", "Integrated tax", "Central tax", "State/UT tax", "Cess" }; break;
                        }
                        break;
                }
                    // Reached for every iType, matched or not. The list returned is either the
                    // literal assigned above or the empty starting list.
                    return lCol;
            }
            catch (Exception ex)
            {
                // Logs to "VelteLor", while the Sugam method logs to "VelteLor.log". Only the
                // exception message is recorded, with the current local time in front.
                FConvert.LogFile("VelteLor", DateTime.Now.ToString() + "[NewGSTReturnsBLW] GetAnx1ColNames :" + ex.Message.ToString());
                // Returns the list as it stood when the exception was raised, so the caller still
                // receives a list rather than null.
                return lCol;
            }
        }
        /// <summary>
        /// Same lookup for a smaller layout set. For iType 0, 1 and 3 only indexes 1 to 3 match and
        /// anything else gives an empty list; iType 2 ignores the index. For indexes 1 and 2 the
        /// iType 0, 1 and 3 lists equal those GetAnx1ColNames returns for the same arguments, so an
        /// edit to those lists in one method may need repeating in the other.
        /// </summary>
        public List<string> GetSugamAnx1ColNames(int iSelectedIndex, int iType)
        {
            // Empty default, returned for an iType outside 0 to 3 or an unmatched index.
            List<string> lCol = new List<string>();
            try
            {
                switch (iType)
                {
                    case 0:
                        switch (iSelectedIndex)
                        {
                            case 1:// sr
                                lCol = new List<string>() { "Selection", "VoucherType", "CustomerVendorCode", "S.No", "Customer/vendor", "Place of Supply", "No of Invoices", "Total Invoice value", "Total taxable value", "Total Integrated tax", "Total Central tax", "Total State/UT tax", "Total Cess" };
                                break;
                            case 2:// b2b
                                lCol = new List<string>() { "Selection", "VoucherType", "CustomerVendorCode", "S.No", "GSTIN", "Customer/vendor", "No of Invoices", "Total Invoice value", "Total taxable value", "Total Integrated tax", "Total Central tax", "Total State/UT tax", "Total Cess" }; break;
                            // Fourteen columns. Place of Supply sits after No of Invoices here,
                            // whereas index 1 puts it before.
                            case 3:// b2c 
                                lCol = new List<string>() { "Selection", "VoucherType", "CustomerVendorCode", "S.No", "Customer/vendor name", "GSTIN", "No of Invoices", "Place of Supply", "Total Invoice value", "Total taxable value", "Total Integrated tax", "Total Central tax", "Total State/UT tax", "Total Cess" }; break;
                        }
                        // Leaves the outer switch. Indexes other than 1 to 3 return an empty list.
                        break;
                    case 1://document
                        switch (iSelectedIndex)
                        {
                            case 1: //SR
                                lCol = new List<string>() { "Selection", "VoucherType", "S.No", "Customer/vendor name", "Document Number", "Document date", "Document Type", "Place of Supply", "Invoice Value", "Taxable Value", "Integrated tax", "Central tax", "State/UT tax", "Cess" }; break;
                            case 2://B2B
                                lCol = new List<string>() { "Selection", "VoucherType", "S.No", "Customer/vendor name", "GSTIN/UIN", "Document Number", "Document date", "Document Type", "Place of Supply", "Invoice Value", "Taxable Value", "Integrated tax", "Central tax", "State/UT tax", "Cess" }; break;
                            case 3://b2c
                                // Seventeen columns: Recipient GSTIN/UIN after the name, and Bill
                                // Number and Bill date after Place of Supply.
                                lCol = new List<string>() { "Selection", "VoucherType", "S.No", "Customer/vendor name", "Recipient GSTIN/UIN", "Document Number", "Document date", "Document Type", "Place of Supply", "Bill Number", "Bill date", "Invoice Value", "Taxable Value", "Integrated tax", "Central tax", "State/UT tax", "Cess" }; break;
                        }
                        break;
                    case 2://HSN_Summary
                        // No inner switch, so every index, including zero or negative values, gets
                        // the six-column list.
                        lCol = new List<string>() { "HSN Code", "Total taxable value", "Total Integrated tax", "Total Central tax", "Total State/UT tax", "Total Cess" };
                        break;
                    case 3://Doc_Details
                        switch (iSelectedIndex)
                        {
                            // Indexes 1 and 2 share one twelve-column list.
                            case 1: case 2:
                                lCol = new List<string>() { "Selection", "VoucherType", "Document Number", "Document date", "Document Type", "Place of Supply", "Invoice Value", "Taxable Value", "Integrated tax", "Central tax", "State/UT tax", "Cess" }; break;
                            // Thirteen columns. Document Type is dropped, and Bill Number and Bill
                            // date follow Place of Supply.
                            case 3:
                                lCol = new List<string>() { "Selection", "VoucherType", "Document Number", "Document date", "Place of Supply", "Bill Number", "Bill date", "Invoice Value", "Taxable Value", "Integrated tax", "Central tax", "State/UT tax", "Cess" }; break;
                        }
                        break;
                }
                // Returns the matched literal, or the empty list when nothing matched.
                return lCol;
            }
            catch (Exception ex)
            {
                // The log target name differs from the other two methods, so entries from this
                // method go to "VelteLor.log" and not to "VelteLor".
                FConvert.LogFile("VelteLor.log", DateTime.Now.ToString() + "[NewGSTReturnsBLW] GetSugamAnx1ColNames :" + ex.Message.ToString());
                // Same behaviour as the other catch blocks: the caller gets whatever list was
                // held, never null.
                return lCol;
            }
        }
        /// <summary>
        /// Variant with only indexes 1 and 2. Unlike the other two methods, the HSN branch also
        /// tests the index, so index 3 returns an empty list for every iType. Index 1 returns the
        /// same lists as index 1 in GetAnx1ColNames for iType 0, 1 and 3. Index 2 lists carry a
        /// GSTIN/PAN column for iType 0 and 1, and add Bill Number and Bill date for iType 1 and 3.
        /// </summary>
        public List<string> GetSahajAnx1ColNames(int iSelectedIndex, int iType)
        {
            // Empty default, kept for any iType or index that no case below matches.
            List<string> lCol = new List<string>();
            try
            {
                switch (iType)
                {
                    case 0:
                        switch (iSelectedIndex)
                        {
                            case 1:// b2cs
                                lCol = new List<string>() { "Selection", "VoucherType", "CustomerVendorCode", "S.No", "Customer/vendor", "Place of Supply", "No of Invoices", "Total Invoice value", "Total taxable value", "Total Integrated tax", "Total Central tax", "Total State/UT tax", "Total Cess" };
                                break;
                            case 2:// b2b
                                // Fourteen columns, in the same order as GetSugamAnx1ColNames
                                // returns for iType 0 index 3, with GSTIN/PAN where that list has
                                // GSTIN.
                                lCol = new List<string>() { "Selection", "VoucherType", "CustomerVendorCode", "S.No", "Customer/vendor name", "GSTIN/PAN", "No of Invoices", "Place of Supply", "Total Invoice value", "Total taxable value", "Total Integrated tax", "Total Central tax", "Total State/UT tax", "Total Cess" }; break;
                        }
                        break;
                    case 1://document
                        switch (iSelectedIndex)
                        {
                            case 1: //b2cs
                                lCol = new List<string>() { "Selection", "VoucherType", "S.No", "Customer/vendor name", "Document Number", "Document date", "Document Type", "Place of Supply",
                                    "Invoice Value", "Taxable Value", "Integrated tax", "Central tax", "State/UT tax", "Cess" }; break;
                            case 2://b2b
                                // Seventeen columns, matching GetSugamAnx1ColNames for iType 1
                                // index 3 except that Recipient GSTIN/PAN replaces Recipient
                                // GSTIN/UIN.
                                lCol = new List<string>() { "Selection", "VoucherType", "S.No", "Customer/vendor name", "Recipient GSTIN/PAN", "Document Number", "Document date", "Document Type", "Place of Supply"
                                , "Bill Number", "Bill date", "Invoice Value", "Taxable Value", "Integrated tax", "Central tax", "State/UT tax", "Cess" }; break;
                        }
                        break;
                    case 2://HSN_Summary
                        // Only indexes 1 and 2 get the six-column list. Any other index leaves it
                        // empty, unlike the catch-all default in GetAnx1ColNames.
                        if (iSelectedIndex == 1 || iSelectedIndex == 2)
                            lCol = new List<string>() { "HSN Code", "Total taxable value", "Total Integrated tax", "Total Central tax", "Total State/UT tax", "Total Cess" };
                        break;
                    case 3://Doc_Details
                        switch (iSelectedIndex)
                        {
                            // Twelve columns, the same list GetAnx1ColNames returns for iType 3
                            // index 1.
                            case 1:
                                lCol = new List<string>() { "Selection", "VoucherType", "Document Number", "Document date", "Document Type", "Place of Supply", "Invoice Value",
                                    "Taxable Value", "Integrated tax", "Central tax", "State/UT tax", "Cess" }; break;
                            // Thirteen columns, the same as GetSugamAnx1ColNames returns for iType
                            // 3 index 3.
                            case 2:
                                lCol = new List<string>() { "Selection", "VoucherType", "Document Number", "Document date", "Place of Supply", "Bill Number", "Bill date", "Invoice Value",
                                "Taxable Value", "Integrated tax", "Central tax", "State/UT tax", "Cess" }; break;
                        }
                        break;
                }
                return lCol;
            }
            catch (Exception ex)
            {
                // Uses the same log target name as GetAnx1ColNames.
                FConvert.LogFile("VelteLor", DateTime.Now.ToString() + "[NewGSTReturnsBLW] GetSahajAnx1ColNames :" + ex.Message.ToString());
                // Returns the list held at the point of failure, matching the other two methods.
                return lCol;
            }
        }
        #endregion
    }
}
