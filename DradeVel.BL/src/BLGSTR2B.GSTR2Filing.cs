/*
 * Reads purchase-side GST data for a GSTR-2 filing from the company database over the connection
 * in pObject.Conn. Every query uses one date range, the first branch in pObject.Branch, and all
 * voucher types except the three challan and order types named in pObject.Products. A SQL CASE
 * sorts each voucher into a BusinessType such as B2B, IMP, SEZ or a note type, and LINQ then
 * merges the joined rows into one entry per invoice. FillInvoices returns those entries as
 * GSTR2Report rows. FillB2BInvoices first checks product masters and amounts, then groups the rows
 * and, for the section named in Param[0], writes sliced JSON files under pObject.Path.
 * GetGSTVouchers lists the voucher-type mappings the queries join on.
 */
using Focus.Common.DataStructs;
using Focus.DatabaseFactory;
using DradeVel.DataStructs;
using TelsaRix.Schema;
using Focus.Masters.BL;
using Focus.TranSettings.DataStructs;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Text;

namespace DradeVel.BL
{
    public partial class BLGSTR2B
    {

        /// <summary>
        /// Fill B2B Transactions Data
        /// </summary>
        /// <param name="pObject"></param>
        /// <returns></returns>
        public List<GSTR2Report> FillInvoices(ref GSTR2Filing pObject)
        {
            // dtInvoice starts as an empty table, so the row check below never sees null when the
            // query returns nothing.
            DataTable dtInvoice = new DataTable();
            DataSet ds = new DataSet();

            // iCount only gates the main query, and any positive value lets it run. When Param[0]
            // is B2B and Param[1] is exactly "1", the count is skipped and the main query always
            // runs. Every other call first counts the matching vouchers. Param[0] is compared
            // upper-cased; Param[1] is compared as given.
            int iCount = 0;
            if (pObject.Param[0].ToString().ToUpper() == "B2B" && pObject.Param[1].ToString() == "1")
                iCount = 1;
            else
            {
                // Each command sits in a using block and is disposed after use. pObject.Conn
                // belongs to the caller and is left as it was.
                using (SqlCommand cmd = new SqlCommand())
                {
                    // ExecuteScalar needs pObject.Conn to be open already; unlike
                    // SqlDataAdapter.Fill, it does not open the connection itself.
                    cmd.Connection = pObject.Conn;

                    System.Text.StringBuilder sb = new System.Text.StringBuilder();
                    // The count applies the same date, branch, cancelled and voucher-type filters
                    // as the main query. Its outer joins can repeat a voucher, so the number can
                    // exceed the real voucher count, but only zero versus non-zero matters here.
                    sb.Append("SELECT count(T.iVoucherTypeID) [From Dt Div] FROM cn_Tran_Val T WITH (NOLOCK) ");
                    sb.Append("LEFT OUTER JOIN");
                    sb.Append("( SELECT iNatureOfDocument,sSectionName, iVoucherType, iGridID FROM GSTVoucherMapping ) V ON T.iVoucherTypeID = V.iVoucherType ");
                    sb.Append("LEFT OUTER JOIN");
                    sb.Append("( SELECT u.iGridID, dClosingBalance AS Taxable FROM cn_Tran_Stock u WITH (NOLOCK) LEFT OUTER JOIN v_GSTStockCalcDets h ON u.iGridID = h.iGridID ");
                    sb.Append("INNER JOIN cn_Tran_Val e WITH (NOLOCK) ON u.iMasterID = e.iMasterID  ");
                    sb.Append("WHERE h.sColumnName = 'Taxable' AND e.tDate BETWEEN @FromDate AND @ToDate AND e.iBranchID = @Branch AND e.bCancelled = 0 AND e.iVoucherTypeID NOT IN(@PurchaseChallan, @PurchaseOrder, @SaleChallan) ) S ON S.iGridID = T.iGridID ");
                    sb.Append("LEFT OUTER JOIN");
                    sb.Append("( SELECT iMasterID,IGST1 AS IGST,CGST1 AS CGST,SGST1 AS SGST FROM cn_Tran_Val) TM ON TM.iMasterID = T.iMasterID ");
                    sb.Append("LEFT OUTER JOIN");
                    sb.Append("( SELECT iProductID, sTaxName,dRate FROM v_ProdTaxDets) Tax ON S.iGridID = Tax.iProductID ");
                    sb.Append("WHERE T.tDate BETWEEN @FromDate AND @ToDate AND T.iBranchID = @Branch AND T.bCancelled = 0 AND T.iVoucherTypeID NOT IN(@PurchaseChallan, @PurchaseOrder, @SaleChallan) AND ");
                    // isnull(..., 0) keeps vouchers whose type has no GSTVoucherMapping row,
                    // because a NULL tested with NOT IN (3) is not true and the row would be
                    // dropped. Only types mapped to document nature 3, which GetGSTVouchers labels
                    // Credit Note, are left out.
                    sb.Append("isnull(V.iNatureOfDocument, 0) NOT IN (3)");
                    cmd.CommandText = sb.ToString();
                    cmd.CommandType = CommandType.Text;

                    // Import
                    if (pObject.Param[0].ToString().ToUpper() == "IMPORTS TAX")
                        cmd.CommandTimeout = 3600;

                    // ParseExact throws a FormatException for any date not exactly in yyyy-MM-dd
                    // form. .Date gives both bounds a midnight time, and BETWEEN includes both
                    // ends.
                    cmd.Parameters.AddWithValue("@FromDate", DateTime.ParseExact(pObject.FromDate, "yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture).Date);
                    cmd.Parameters.AddWithValue("@ToDate", DateTime.ParseExact(pObject.ToDate, "yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture).Date);
                    // Only the first entry of pObject.Branch is used; later branches are ignored,
                    // and an empty Branch throws.
                    cmd.Parameters.AddWithValue("@Branch", pObject.Branch[0]);
                    // The same three voucher types are excluded in the outer filter and inside the
                    // S subquery, so the count and the main query drop the same vouchers.
                    cmd.Parameters.AddWithValue("@PurchaseChallan", pObject.Products.PurchaseChallanVoucherType);
                    cmd.Parameters.AddWithValue("@PurchaseOrder", pObject.Products.PurchaseOrderVoucherType);
                    cmd.Parameters.AddWithValue("@SaleChallan", pObject.Products.SaleChallanVoucherType);
                    // COUNT always returns one row, so ExecuteScalar yields a value. TryParse
                    // leaves iCount at 0 if that text is not an integer.
                    string sResult = cmd.ExecuteScalar().ToString();
                    int.TryParse(sResult, out iCount);
                }
            }

            // When no vouchers were counted the result is null, not an empty list, so callers must
            // test for null.
            if (iCount > 0)
            {
                StringBuilder sb = new System.Text.StringBuilder();

                // VType, VName InvNo InvDate BillNo BillDate BillofEntryNo BillofEntryDate GSTIN, CustomerVendor, 
                // InvValue TaxableValue CGST SGST IGST Cess, BusinessType, TypeofTaxpayers iRevChrg , iITCAvbl
                sb.Append("SELECT X.iVoucherTypeID VType, X.sVoucherName VName, X.sInvoiceNo InvNo, X.tDate InvDate, X.sBillNo BillNo, X.tBillDate BillDate, X.sBillOfEntryNo BillofEntryNo, X.tBillOfEntryDate BillofEntryDate, replace(X.sPartyTIN, '-', '') GSTIN, X.partyName CustomerVendor, CP.sCon CustomerVendorEMail,  X.iNetAmount InvValue, X.iAssessableValue TaxableValue, X.CGST1 CGST, X.SGST1 SGST, X.IGST1 IGST, X.iCessAmount Cess, ");
                // The CASE runs from top to bottom, and the first true branch names the
                // BusinessType, so reordering the branches reclassifies vouchers. When a party has
                // no active taxpayer-type row, its g columns are NULL, the first four branches
                // fail, and the section-name tests decide. Anything still unmatched becomes B2C.
                sb.Append("(CASE WHEN g.iTypeofTaxpayerId = 3 AND X.eRegistrationType IN(0, 3, 4, 5) AND X.TOT_CENVAT > 0 THEN 'B2B' ");
                sb.Append("WHEN (g.iTypeofTaxpayerId = 3 OR g.iTypeofTaxpayerId = 4 or g.iTypeofTaxpayerId = 5) AND X.eRegistrationType IN(2) THEN 'B2B' ");
                sb.Append("WHEN (g.iTypeofTaxpayerId = 7 OR g.iTypeofTaxpayerId = 15) AND X.eRegistrationType = 5 THEN 'IMP' ");
                sb.Append("WHEN g.iTypeofTaxpayerId = 9 AND X.eRegistrationType in (3,4) THEN 'SEZ' ");
                sb.Append("WHEN V.sSectionName = 'B2C' AND X.iVoucherTypeID = 2074 THEN 'CN-Purchase' ");  
                sb.Append("WHEN V.sSectionName = 'B2C' AND DocType = 'D' THEN 'CDNR' ");
                sb.Append("WHEN V.sSectionName = 'B2C' AND X.iVoucherTypeID = 2070 THEN 'DN-Purchase' ");
                sb.Append("WHEN V.sSectionName = 'B2C' AND DocType = 'C' THEN 'CDNUR' ");
                // Vouchers mapped to the 'Reverse Charge (UR Dealer)' section count as B2B
                // whatever their taxpayer type, provided no earlier branch matched.
                sb.Append("WHEN V.sSectionName = 'Reverse Charge (UR Dealer)' THEN 'B2B' ELSE 'B2C' END) BusinessType, ");
                // TypeofTaxpayers falls back to 3 when no taxpayer-type row joined, so the Int32
                // read in the mapping below never meets NULL there.
                sb.Append("isnull(g.iTypeofTaxpayerId,3) as TypeofTaxpayers, X.iRevChrg, X.iITCAvbl, X.iVoucherITCAvbl, X.sReturnPeriod ReturnPeriod FROM ");
                // X joins each voucher in cn_Tran_Val to its GSTVoucherTransSummarise rows, so a
                // voucher with no summary row is dropped. M_Ledger is joined twice: as e for the
                // branch ledger and as Customer for the party's name.
                sb.Append("( SELECT T.iMasterID, T.iBranchID,e.iBranchID as Branch, T.sReturnPeriod, Z.isLocked, T.iLedgerID [From], Z.iVoucherTypeID, T.iBillToId, Z.partytinNo, T.eInterState, T.tDate, T.sInvoiceNo, tVoucherDate, T.sVoucherName, Customer.sName partyName, T.sPartyTIN, T.sPartyAddress, T.sConsignCountry, T.sBillNo, T.tBillDate, T.sBillOfEntryNo, T.tBillOfEntryDate, T.iAssessableValue, T.iNetAmount,  multiplier, CGST1 CGST1, SGST1 SGST1, IGST1 IGST1, iCessAmount,  eRegistrationType, ");
                sb.Append("iRevChrg, iITCAvbl, iVoucherITCAvbl, TOT_CENVAT ");
                sb.Append("FROM cn_Tran_Val T WITH (NOLOCK) ");
                sb.Append("INNER JOIN GSTVoucherTransSummarise Z ON T.iMasterID = Z.iMasterID ");
                sb.Append(" LEFT JOIN M_Ledger e WITH (NOLOCK) ON T.iBranchID = e.iLedgerID    "); 
                sb.Append(" LEFT JOIN M_Ledger Customer WITH (NOLOCK) ON T.iLedgerID = Customer.iLedgerID     ");
                // X repeats the date, branch, cancelled and voucher-type filters, so the outer
                // joins only add columns to vouchers that are already chosen.
                sb.Append("WHERE T.iBranchID = @Branch AND T.tDate BETWEEN @FromDate AND @ToDate AND T.bCancelled = 0 AND T.iVoucherTypeID NOT IN(@PurchaseChallan, @PurchaseOrder, @SaleChallan) ) X ");
                sb.Append("LEFT OUTER JOIN ");
                // M keeps only active ledgers that are not flagged bIsSSI. An inactive or SSI
                // bill-to party keeps its voucher but loses its taxpayer type, which then takes
                // the default above.
                sb.Append("( SELECT iLedgerID, eRegistrationType, sAddress, iTypeofTaxpayerId,iNatureOfBussinessCode, sTelephone,sEmail FROM M_Ledger WITH(NOLOCK) WHERE bInActive = 0 AND isnull(bIsSSI, 0) = 0 ) M ON X.iBillToId = M.iLedgerID ");
                sb.Append("LEFT OUTER JOIN  ");
                // N reads m_GSTPAN for the bill-to party. It splits sGSTIN into its first two
                // characters and the ten after them with hyphens removed, and sets Status to 2
                // while tExpiry lies after the current date and to 0 after that.
                sb.Append("( SELECT iLedgerID ,sName, (CASE WHEN (tExpiry > getdate()) THEN 2 ELSE 0 END) Status, replace(sGSTIN, '-', '') GSTIN, replace(SUBSTRING(sGSTIN, 3, 10), '-', '') PAN, replace(SUBSTRING(sGSTIN, 1, 2), '-', '') GSTCode FROM m_GSTPAN) N ON N.iLedgerID = X.iBillToId  ");
                sb.Append("LEFT OUTER JOIN  ");
                // Cp supplies the party's contact text for usage type 1 and contact type 4. A
                // party with several such contacts gives one row per contact, and because the
                // e-mail is part of the grouping key below, each one stays a separate entry.
                sb.Append("( SELECT iLedgerId,sCon,sCity FROM v_ContactIDsComponent WHERE  iUsageTypeID = 1   and iContactTypeID =4 ) Cp ON X.iBillToId = Cp.iLedgerID   ");
                sb.Append("LEFT OUTER JOIN ");
                // g keeps only active taxpayer types, so a party whose type is inactive is
                // classified as if it had none.
                sb.Append("( SELECT iTypeofTaxpayerId,iNatureOfBussinessCode, sSupplyTypeCode FROM M_GSTTypeofTaxpayer WITH(NOLOCK) WHERE bInActive = 0) g ON g.iTypeofTaxpayerId = M.iTypeofTaxpayerId ");
                sb.Append("LEFT OUTER JOIN");
                // V matches voucher types to GSTVoucherMapping. A type with several mappings
                // repeats the voucher's rows and can give one entry per distinct BusinessType.
                sb.Append("( SELECT iNatureOfDocument,sSectionName, iVoucherType, iGridID FROM GSTVoucherMapping ) V ON X.iVoucherTypeID = V.iVoucherType ");
                sb.Append("LEFT OUTER JOIN");
                sb.Append("( SELECT u.iGridID, dClosingBalance AS Taxable FROM cn_Tran_Stock u WITH (NOLOCK) LEFT OUTER JOIN v_GSTStockCalcDets h ON u.iGridID = h.iGridID ");
                sb.Append("INNER JOIN cn_Tran_Val e WITH (NOLOCK) ON u.iMasterID = e.iMasterID  ");
                sb.Append("WHERE h.sColumnName = 'Taxable' AND e.tDate BETWEEN @FromDate AND @ToDate AND e.iBranchID = @Branch AND e.bCancelled = 0 AND e.iVoucherTypeID NOT IN(@PurchaseChallan, @PurchaseOrder, @SaleChallan) ) S ON S.iGridID = X.iGridID ");
                sb.Append("LEFT OUTER JOIN");
                sb.Append("( SELECT iProductID, sTaxName,dRate FROM v_ProdTaxDets) Tax ON S.iGridID = Tax.iProductID ");
                // Only parties whose partytinNo is exactly 15 characters long reach the report;
                // SQL Server's LEN ignores trailing spaces when counting.
                sb.Append("WHERE isnull(V.iNatureOfDocument, 0) NOT IN (3) and LEN(X.partytinNo) =15");

                using (SqlCommand cmd = new SqlCommand())
                {
                    cmd.Connection = pObject.Conn;

                    cmd.CommandText = sb.ToString();
                    cmd.CommandType = CommandType.Text;

                    // Import
                    if (pObject.Param[0].ToString().ToUpper() == "IMPORTS TAX")
                        cmd.CommandTimeout = 3600;

                    // The main query takes the same six parameters as the count query, and its
                    // derived tables reuse the same names, so X and S filter on identical values.
                    cmd.Parameters.AddWithValue("@FromDate", DateTime.ParseExact(pObject.FromDate, "yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture).Date);
                    cmd.Parameters.AddWithValue("@ToDate", DateTime.ParseExact(pObject.ToDate, "yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture).Date);
                    cmd.Parameters.AddWithValue("@Branch", pObject.Branch[0]);
                    cmd.Parameters.AddWithValue("@PurchaseChallan", pObject.Products.PurchaseChallanVoucherType);
                    cmd.Parameters.AddWithValue("@PurchaseOrder", pObject.Products.PurchaseOrderVoucherType);
                    cmd.Parameters.AddWithValue("@SaleChallan", pObject.Products.SaleChallanVoucherType);

                    using (SqlDataAdapter da = new SqlDataAdapter(cmd))
                    {
                        // Fill opens pObject.Conn if it is closed and returns it to that state
                        // afterwards.
                        da.Fill(ds);
                    }
                }

                // Only the first result table is read.
                if (ds != null && ds.Tables.Count > 0 && ds.Tables[0] != null && ds.Tables[0].Rows.Count > 0) dtInvoice = ds.Tables[0];

                // Rows that are equal in every key field merge into one entry. InvValue is part of
                // the key, so the invoice total is kept once, while TaxableValue and the four tax
                // amounts are summed over the merged rows. Example: two rows of one invoice with
                // TaxableValue 1000 and 500 and CGST 90 and 45 give 1500 and 135. Action, IsSPERet
                // and IsSalRet are never read from the row, so they group by GSTR2Report's
                // defaults. Filing is taken from the first row of each group.
                if (dtInvoice != null && dtInvoice.Rows.Count > 0)
                {
                    // VType, VName InvNo InvDate BillNo BillDate BillofEntryNo BillofEntryDate GSTIN, CustomerVendor, 
                    // InvValue TaxableValue CGST SGST IGST Cess, BusinessType, TypeofTaxpayers iRevChrg , iITCAvbl
                    var data = (from DataRow row in dtInvoice.Rows
                                select new GSTR2Report
                                {
                                    // Field<T> needs each column's stored type to match T. A
                                    // DBNull in an Int32 or decimal column throws
                                    // InvalidCastException, while a string column gives null.
                                    // BillNo and BillofEntryNo are trimmed only after grouping, so
                                    // two rows that differ only in padding stay separate entries.
                                    VType = row.Field<Int32>("VType"),
                                    VName = row.Field<string>("VName"),
                                    InvNo = row.Field<string>("InvNo"),
                                    InvDate = row.Field<string>("InvDate"),
                                    BillNo = row.Field<string>("BillNo"),
                                    BillDate = row.Field<string>("BillDate"),
                                    BillofEntryNo = row.Field<string>("BillofEntryNo"),
                                    BillofEntryDate = row.Field<string>("BillofEntryDate"),
                                    GSTIN = row.Field<string>("GSTIN"),
                                    CustomerVendor = row.Field<string>("CustomerVendor"),
                                    CustomerVendorEMail = row.Field<string>("CustomerVendorEMail"),
                                    InvValue = row.Field<decimal>("InvValue"),
                                    TaxableValue = row.Field<decimal>("TaxableValue"),
                                    CGST = row.Field<decimal>("CGST"),
                                    SGST = row.Field<decimal>("SGST"),
                                    IGST = row.Field<decimal>("IGST"),
                                    Cess = row.Field<decimal>("Cess"),
                                    BusinessType = row.Field<string>("BusinessType"),
                                    TypeofTaxpayers = row.Field<Int32>("TypeofTaxpayers"),
                                    iRevChrg = row.Field<Int32>("iRevChrg"),
                                    iITCAvbl = row.Field<Int32>("iITCAvbl"),
                                    iVoucherITCAvbl = row.Field<Int32>("iVoucherITCAvbl"),
                                    ReturnPeriod = row.Field<string>("ReturnPeriod"),
                                }).ToList().GroupBy(
                                        x => new
                                        {
                                            x.VType,
                                            x.VName,
                                            x.InvNo,
                                            x.InvDate,
                                            x.BillNo,
                                            x.BillDate,
                                            x.BillofEntryNo,
                                            x.BillofEntryDate,
                                            x.InvValue,
                                            x.CustomerVendor,
                                            x.CustomerVendorEMail,
                                            x.GSTIN,
                                            x.BusinessType,
                                            x.TypeofTaxpayers,
                                            x.iRevChrg,
                                            x.iITCAvbl,
                                            x.iVoucherITCAvbl,
                                            x.Action,
                                            x.IsSPERet,
                                            x.IsSalRet
                                        }).Select(
                                        (y) => new GSTR2Report
                                        {
                                            VType = y.Key.VType,
                                            VName = y.Key.VName,
                                            InvNo = y.Key.InvNo,
                                            InvDate = y.Key.InvDate,
                                            BillNo = !string.IsNullOrWhiteSpace(y.Key.BillNo) ? y.Key.BillNo.Trim() : y.Key.BillNo,
                                            BillDate = y.Key.BillDate,
                                            BillofEntryNo = !string.IsNullOrWhiteSpace(y.Key.BillofEntryNo) ? y.Key.BillofEntryNo.Trim() : y.Key.BillofEntryNo,
                                            BillofEntryDate = y.Key.BillofEntryDate,
                                            GSTIN = y.Key.GSTIN,
                                            CustomerVendor = y.Key.CustomerVendor,
                                            CustomerVendorEMail = y.Key.CustomerVendorEMail,
                                            InvValue = Convert.ToDecimal(y.Key.InvValue),
                                            TaxableValue = y.Sum(z => Convert.ToDecimal(z.TaxableValue)),
                                            CGST = y.Sum(z => Convert.ToDecimal(z.CGST)),
                                            SGST = y.Sum(z => Convert.ToDecimal(z.SGST)),
                                            IGST = y.Sum(z => Convert.ToDecimal(z.IGST)),
                                            Cess = y.Sum(z => Convert.ToDecimal(z.Cess)),
                                            BusinessType = y.Key.BusinessType,
                                            TypeofTaxpayers = y.Key.TypeofTaxpayers,
                                            iRevChrg = y.Key.iRevChrg,
                                            iITCAvbl = y.Key.iITCAvbl,
                                            iVoucherITCAvbl = y.Key.iVoucherITCAvbl,
                                            Action = y.Key.Action,
                                            IsSPERet = y.Key.IsSPERet,
                                            IsSalRet = y.Key.IsSalRet,
                                            Filing = y.FirstOrDefault().Filing,
                                        }).ToList();

                    // GroupBy keeps groups in the order their first rows appeared.
                    return data;

                }
                // A query that ran but returned no rows also gives null.
                return null;
            }
            else
                return null;
        }
        /// <summary>
        /// Fetches the same classified vouchers as FillInvoices, now with one row per stock line
        /// and each product's category and company names. It answers in one of three ways: a single
        /// item with iStatus 2 that lists products with missing master fields; a single item with
        /// iStatus 3 that lists invoices with negative amounts; or the grouped invoices, after
        /// writing JSON files for the section in Param[0]. Both check results return before any
        /// file is written, and null means the query found no rows.
        /// </summary>
        public List<B2BIMPRCMInvoices> FillB2BInvoices(ref GSTR2Filing pObject)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("SELECT X.iVoucherTypeID VType, X.sVoucherName VName, X.sInvoiceNo InvNo, X.tDate InvDate, X.sBillNo BillNo, X.tBillDate BillDate, ");
            sb.Append("X.sBillOfEntryNo BillofEntryNo, X.tBillOfEntryDate BillofEntryDate, replace(X.sPartyTIN,'-','') GSTIN, X.partyName CustomerVendor, CP.sCon CustomerVendorEMail, X.iNetAmount InvValue, X.multiplier, X.CGST1 CGST, X.SGST1 SGST, X.IGST1 IGST, X.iCessAmount Cess, ");
            sb.Append("(CASE WHEN g.iTypeofTaxpayerId = 3 AND X.eRegistrationType IN(0, 3, 4, 5) AND X.TOT_CENVAT > 0 THEN 'B2B' ");
            sb.Append("WHEN (g.iTypeofTaxpayerId = 3 OR g.iTypeofTaxpayerId = 4 or g.iTypeofTaxpayerId = 5) AND X.eRegistrationType IN(2) THEN 'B2B' ");
            sb.Append("WHEN (g.iTypeofTaxpayerId = 7 OR g.iTypeofTaxpayerId = 15) AND X.eRegistrationType = 5 THEN 'IMP' ");
            sb.Append("WHEN g.iTypeofTaxpayerId = 9 AND X.eRegistrationType in (3,4) THEN 'SEZ' ");
            sb.Append("WHEN V.sSectionName = 'B2C' AND X.iVoucherTypeID = 2074 THEN 'CN-Purchase' ");
            sb.Append("WHEN V.sSectionName = 'B2C' AND DocType = 'D' THEN 'CDNR' ");
            sb.Append("WHEN V.sSectionName = 'B2C' AND X.iVoucherTypeID = 2070 THEN 'DN-Purchase' ");
            sb.Append("WHEN V.sSectionName = 'B2C' AND DocType = 'C' THEN 'CDNUR' ");
            sb.Append("WHEN V.sSectionName = 'Reverse Charge (UR Dealer)' THEN 'B2B' ELSE 'B2C' END) BusinessType, ");
            sb.Append("isnull(g.iTypeofTaxpayerId, 3) as TypeofTaxpayers, X.iRevChrg, X.iITCAvbl, X.iVoucherITCAvbl, u.sDetails, u.sBarcode, u.sUnitName, u.sAltUnitName, Prod.sCategoryName, Prod.sCompanyName FROM ");
            sb.Append("( SELECT T.iMasterID, T.iBranchID,e.iBranchID as Branch, Z.isLocked, T.iLedgerID [From], Z.iVoucherTypeID, T.iBillToId, Z.partytinNo, T.eInterState, T.tDate, T.sInvoiceNo, tVoucherDate, T.sVoucherName, Customer.sName partyName,  ");
            sb.Append("T.sPartyTIN, T.sPartyAddress, T.sConsignCountry, T.sBillNo, T.tBillDate, T.sBillOfEntryNo, T.tBillOfEntryDate, T.iAssessableValue, T.iNetAmount,  multiplier, CGST1 CGST1, SGST1 SGST1, IGST1 IGST1, iCessAmount,  eRegistrationType, ");
            sb.Append("iRevChrg, iITCAvbl, iVoucherITCAvbl, TOT_CENVAT ");
            sb.Append("FROM cn_Tran_Val T WITH (NOLOCK)  ");
            sb.Append("INNER JOIN GSTVoucherTransSummarise Z ON T.iMasterID = Z.iMasterID ");
            // TS keeps only vouchers that have at least one cn_Tran_Stock line. Because TS is
            // grouped by iMasterId first, it holds one row per voucher, so this join filters
            // without repeating rows.
            sb.Append("INNER JOIN (SELECT cn_Tran_Stock.iMasterID from cn_Tran_Stock GROUP BY iMasterId) TS ON T.iMasterID = TS.iMasterID   ");
            sb.Append(" LEFT JOIN M_Ledger e WITH (NOLOCK) ON T.iBranchID = e.iLedgerID    "); 
            sb.Append(" LEFT JOIN M_Ledger Customer WITH (NOLOCK) ON T.iLedgerID = Customer.iLedgerID     ");
            sb.Append("WHERE T.iBranchID = @Branch AND T.tDate BETWEEN @FromDate AND @ToDate AND T.bCancelled = 0 AND T.iVoucherTypeID NOT IN(@PurchaseChallan, @PurchaseOrder, @SaleChallan) ) X ");
            sb.Append("LEFT OUTER JOIN ");
            sb.Append("( SELECT iLedgerID, eRegistrationType, sAddress, iTypeofTaxpayerId, iNatureOfBussinessCode, sTelephone,sEmail FROM M_Ledger WITH(NOLOCK) WHERE bInActive = 0 AND isnull(bIsSSI, 0) = 0 ) M ON X.iLedgerID = M.iLedgerID   ");
            sb.Append("LEFT OUTER JOIN  ( SELECT iLedgerID ,sName, (CASE WHEN (tExpiry > getdate()) THEN 2 ELSE 0 END) Status, replace(sGSTIN, '-', '') GSTIN, replace(SUBSTRING(sGSTIN, 3, 10), '-', '') PAN, replace(SUBSTRING(sGSTIN, 1, 2), '-', '') GSTCode FROM m_GSTPAN) N ON N.iLedgerID = X.iBillToId ");
            sb.Append("LEFT OUTER JOIN  ");
            sb.Append("( SELECT iLedgerId,sCon,sCity FROM v_ContactIDsComponent WHERE  iUsageTypeID = 1   and iContactTypeID =4 ) Cp ON X.iBillToId = Cp.iLedgerID   ");
            sb.Append("LEFT OUTER JOIN ");
            sb.Append("( SELECT iTypeofTaxpayerId,iNatureOfBussinessCode, sSupplyTypeCode FROM M_GSTTypeofTaxpayer WITH(NOLOCK) WHERE bInActive = 0) g ON g.iTypeofTaxpayerId = M.iTypeofTaxpayerId ");
            sb.Append("LEFT OUTER JOIN");
            sb.Append("( SELECT iNatureOfDocument,sSectionName, iVoucherType, iGridID FROM GSTVoucherMapping ) V ON X.iVoucherTypeID = V.iVoucherType ");
            sb.Append("LEFT OUTER JOIN");
            // u joins every stock line of the voucher, so each invoice now yields one row per
            // line. The sDetails, sBarcode and unit names it brings are what the product check
            // reads.
            sb.Append("( SELECT cn_Tran_Stock.iMasterID, cn_Tran_Stock.iProductID, cn_Tran_Stock.sDetails, cn_Tran_Stock.sUnitName, cn_Tran_Stock.sAltUnitName, cn_Tran_Stock.dQty, cn_Tran_Stock.dAltQty, cn_Tran_Stock.dRate, cn_Tran_Stock.dDiscountPercent,  cn_Tran_Stock.dDiscount, cn_Tran_Stock.dAmount, cn_Tran_Stock.iGridID, cn_Tran_Stock.sBarcode FROM cn_Tran_Stock WITH (NOLOCK)) u ON X.iMasterID = u.iMasterID ");
            sb.Append("LEFT OUTER JOIN");
            sb.Append("( SELECT u.iGridID, dClosingBalance AS Taxable FROM cn_Tran_Stock u WITH (NOLOCK) LEFT OUTER JOIN v_GSTStockCalcDets h ON u.iGridID = h.iGridID ");
            sb.Append("INNER JOIN cn_Tran_Val e WITH (NOLOCK) ON u.iMasterID = e.iMasterID  ");
            sb.Append("WHERE h.sColumnName = 'Taxable' AND e.tDate BETWEEN @FromDate AND @ToDate AND e.iBranchID = @Branch AND e.bCancelled = 0 AND e.iVoucherTypeID NOT IN(@PurchaseChallan, @PurchaseOrder, @SaleChallan) ) S ON S.iGridID = X.iGridID ");
            sb.Append("LEFT OUTER JOIN");
            sb.Append("( SELECT iProductID, sTaxName,dRate FROM v_ProdTaxDets) Tax ON S.iGridID = Tax.iProductID ");
            sb.Append("LEFT OUTER JOIN");
            // Prod adds category and company names by product. A line whose product has no
            // v_Category row gets NULLs, which the product check then reports.
            sb.Append("(select iProductId,sCategoryName, sCompanyName from v_Category) Prod ON u.iProductID = Prod.iProductID ");
            sb.Append("WHERE isnull(V.iNatureOfDocument, 0) NOT IN (3) and LEN(X.partytinNo) =15 ");



            using (SqlCommand cmd = new SqlCommand())
            {
                cmd.Connection = pObject.Conn;

                cmd.CommandText = sb.ToString();
                cmd.CommandType = CommandType.Text;

                // Import
                if (pObject.Param[0].ToString().ToUpper() == "IMPORTS TAX")
                    cmd.CommandTimeout = 3600;

                cmd.Parameters.AddWithValue("@FromDate", DateTime.ParseExact(pObject.FromDate, "yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture).Date);
                cmd.Parameters.AddWithValue("@ToDate", DateTime.ParseExact(pObject.ToDate, "yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture).Date);
                cmd.Parameters.AddWithValue("@Branch", pObject.Branch[0]);
                cmd.Parameters.AddWithValue("@PurchaseChallan", pObject.Products.PurchaseChallanVoucherType);
                cmd.Parameters.AddWithValue("@PurchaseOrder", pObject.Products.PurchaseOrderVoucherType);
                cmd.Parameters.AddWithValue("@SaleChallan", pObject.Products.SaleChallanVoucherType);

                DataSet ds = new DataSet();
                using (SqlDataAdapter da = new SqlDataAdapter(cmd))
                {
                    // Fill opens pObject.Conn if it is closed, so this method, unlike the count
                    // query in FillInvoices, does not need an open connection.
                    da.Fill(ds);
                }

                if (ds != null && ds.Tables.Count > 0 && ds.Tables[0] != null && ds.Tables[0].Rows.Count > 0)
                {
                    var dtInvoice2 = ds.Tables[0];
                    // VType VName  InvNo InvDate BillNo BillDate BillofEntryNo BillofEntryDate GSTIN CustomerVendor CustomerVendorEMail  
                    // InvValue TaxableValue CGST SGST IGST Cess BusinessType TypeofTaxpayers iRevChrg iITCAvbl

                    var validation = (from DataRow x in dtInvoice2.Rows
                                      select new ValidateProduct
                                      {
                                          // Each row becomes a product record. ProductCode takes
                                          // the category name, ProdCategory the company name,
                                          // FUnits the alternate unit name and IsServc iRevChrg as
                                          // text, and these are the fields the check below tests.
                                          Name = x.Field<string>("sDetails"),
                                          HSN = x.Field<string>("sBarcode"),
                                          Units = x.Field<string>("sUnitName"),
                                          FUnits = x.Field<string>("sAltUnitName"),
                                          ProductCode = x.Field<string>("sCategoryName"),
                                          ProdCategory = x.Field<string>("sCompanyName"),
                                          IsServc = x.Field<Int32>("iRevChrg").ToString(),
                                      }).ToList();

                    // Any row missing a category name, an alternate unit name or a company name
                    // stops the method. The offending products, each listed once by grouping on
                    // all their fields, come back in ConfigUpdatename on one item with iStatus 2,
                    // and nothing is written. An empty Name, HSN or Units does not stop it.
                    if (validation.Where(y => string.IsNullOrEmpty(y.ProductCode) || string.IsNullOrEmpty(y.FUnits) || string.IsNullOrEmpty(y.ProdCategory)).Count() > 0)
                    {
                        var MastervalidatingList = validation.Where(y => string.IsNullOrEmpty(y.ProductCode) || string.IsNullOrEmpty(y.FUnits) || string.IsNullOrEmpty(y.ProdCategory)).GroupBy(
                                a => new { a.Name, a.HSN, a.ProductCode, a.Units, a.FUnits, a.ProdCategory, a.IsServc }).Select(
                                (a) => new ValidateProduct
                                {
                                    Name = a.Key.Name,
                                    HSN = a.Key.HSN,
                                    ProductCode = a.Key.ProductCode,
                                    Units = a.Key.Units,
                                    FUnits = a.Key.FUnits,
                                    ProdCategory = a.Key.ProdCategory,
                                    IsServc = a.Key.IsServc
                                });
                        return new List<B2BIMPRCMInvoices> { new B2BIMPRCMInvoices { iStatus = 2, ConfigUpdatename = MastervalidatingList.ToList() } };
                    }

                    // Only B2B and IMP rows take part in the amount check; other business types
                    // pass even with negative values.
                    var Documentlinesvalidation = (from DataRow x in dtInvoice2.Rows
                                                   select new B2BIMPRCMInvoices
                                                   {
                                                       InvNo = x.Field<string>("InvNo"),
                                                       BusinessType = x.Field<string>("BusinessType"),
                                                       InvValue = x.Field<double>("InvValue"),
                                                       CGST = x.Field<double>("CGST"),
                                                       SGST = x.Field<double>("SGST"),
                                                       IGST = x.Field<double>("IGST"),
                                                   }).Where(x => x.BusinessType == "B2B" || x.BusinessType == "IMP").ToList();


                    // An invoice fails when InvValue is negative, when IGST is negative, or when
                    // CGST plus SGST is negative, because the two local taxes are tested as a sum.
                    // Example: CGST -5 with SGST 10 sums to 5 and passes, while CGST -5 with SGST
                    // 3 sums to -2 and fails. The failing invoice numbers, each listed once, come
                    // back in InvNofromConfig on one item with iStatus 3.
                    if (Documentlinesvalidation.Where(x => x.InvValue < 0 || (x.CGST + x.SGST) < 0 || x.IGST < 0).Count() > 0)
                    {
                        var lstvalidate = Documentlinesvalidation.Where(x => x.InvValue < 0 || (x.CGST + x.SGST) < 0 || x.IGST < 0).GroupBy(
                                x => new { x.InvNo, }).Select(
                                (y) => new B2BIMPRCMInvoices
                                {
                                    InvNo = y.Key.InvNo,
                                });

                        return new List<B2BIMPRCMInvoices> { new B2BIMPRCMInvoices { iStatus = 3, InvNofromConfig = lstvalidate.ToList() } };
                    }

                    //Validation Completed

                    var data = (from DataRow row in dtInvoice2.Rows
                                select new B2BIMPRCMInvoices
                                {
                                    // Rows merge as in FillInvoices, but Rate, ProdType, FiledDate
                                    // and MonthYear are also in the key, so lines of one invoice
                                    // at different rates stay separate entries. Action is 1 when
                                    // FiledDate holds text and 0 when it is null, empty or white
                                    // space.
                                    VType = row.Field<Int32>("VType"),
                                    VName = row.Field<string>("VName"),
                                    InvNo = row.Field<string>("InvNo"),
                                    InvDate = row.Field<string>("InvDate"),
                                    BillNo = row.Field<string>("BillNo"),
                                    BillDate = row.Field<string>("BillDate"),
                                    BillofEntryNo = row.Field<string>("BillofEntryNo"),
                                    BillofEntryDate = row.Field<string>("BillofEntryDate"),
                                    GSTIN = row.Field<string>("GSTIN"),
                                    CustomerVendor = row.Field<string>("CustomerVendor"),
                                    CustomerVendorEMail = row.Field<string>("CustomerVendorEMail"),
                                    InvValue = row.Field<double>("InvValue"),
                                    TaxableValue = row.Field<double>("TaxableValue"),
                                    CGSTAmount = row.Field<double>("CGST"),
                                    SGSTAmount = row.Field<double>("SGST"),
                                    IGSTAmount = row.Field<double>("IGST"),
                                    Cess = row.Field<double>("Cess"),
                                    Rate = row.Field<double>("dRate"),
                                    BusinessType = row.Field<string>("BusinessType"),
                                    TypeofTaxpayers = row.Field<Int32>("TypeofTaxpayers"),
                                    iRevChrg = row.Field<Int32>("iRevChrg"),
                                    iITCAvbl = row.Field<Int32>("iITCAvbl"),
                                    iVoucherITCAvbl = row.Field<Int32>("iVoucherITCAvbl"),
                                    ProdType = row.Field<Int32>("iRevChrg").ToString(),
                                    FiledDate = row.Field<string>("FiledDate"),
                                    MonthYear = row.Field<string>("MonthYear"),
                                }).ToList().GroupBy(
                                    x => new
                                    {
                                        x.VType,
                                        x.VName,
                                        x.InvNo,
                                        x.InvDate,
                                        x.BillNo,
                                        x.BillDate,
                                        x.BillofEntryNo,
                                        x.BillofEntryDate,
                                        x.GSTIN,
                                        x.CustomerVendor,
                                        x.CustomerVendorEMail,
                                        x.InvValue,
                                        x.Rate,
                                        x.BusinessType,
                                        x.TypeofTaxpayers,
                                        x.iRevChrg,
                                        x.iITCAvbl,
                                        x.iVoucherITCAvbl,
                                        x.ProdType,
                                        x.FiledDate,
                                        x.MonthYear
                                    }).Select(
                                    (y) => new B2BIMPRCMInvoices
                                    {
                                        VType = y.Key.VType,
                                        VName = y.Key.VName,
                                        InvNo = y.Key.InvNo,
                                        InvDate = y.Key.InvDate,
                                        BillNo = y.Key.BillNo,
                                        BillDate = y.Key.BillDate,
                                        BillofEntryNo = y.Key.BillofEntryNo,
                                        BillofEntryDate = y.Key.BillofEntryDate,
                                        GSTIN = y.Key.GSTIN,
                                        CustomerVendor = y.Key.CustomerVendor,
                                        CustomerVendorEMail = y.Key.CustomerVendorEMail,
                                        InvValue = y.Key.InvValue,
                                        TaxableValue = y.Sum(z => z.TaxableValue),
                                        CGSTAmount = y.Sum(z => z.CGSTAmount),
                                        SGSTAmount = y.Sum(z => z.SGSTAmount),
                                        IGSTAmount = y.Sum(z => z.IGSTAmount),
                                        Cess = y.Sum(z => z.Cess),
                                        Rate = y.Key.Rate,
                                        BusinessType = y.Key.BusinessType,
                                        TypeofTaxpayers = y.Key.TypeofTaxpayers,
                                        iRevChrg = y.Key.iRevChrg,
                                        iITCAvbl = y.Key.iITCAvbl,
                                        iVoucherITCAvbl = y.Key.iVoucherITCAvbl,
                                        ProdType = y.Key.ProdType,
                                        Action = String.IsNullOrWhiteSpace(y.Key.FiledDate) ? 0 : 1,
                                        Filing = y.FirstOrDefault().Filing,
                                        MonthYear = y.Key.MonthYear
                                    }).ToList();

                    // reportData is the same list moved into GSTR2Report with the double amounts
                    // converted to decimal. The section writers below read reportData, while the
                    // method returns data.
                    var reportData = data.Select(x => new GSTR2Report
                    {
                        VType = x.VType,
                        VName = x.VName,
                        InvNo = x.InvNo,
                        InvDate = x.InvDate,
                        BillNo = x.BillNo,
                        BillDate = x.BillDate,
                        BillofEntryNo = x.BillofEntryNo,
                        BillofEntryDate = x.BillofEntryDate,
                        GSTIN = x.GSTIN,
                        CustomerVendor = x.CustomerVendor,
                        CustomerVendorEMail = x.CustomerVendorEMail,
                        InvValue = Convert.ToDecimal(x.InvValue),
                        TaxableValue = Convert.ToDecimal(x.TaxableValue),
                        CGST = Convert.ToDecimal(x.CGSTAmount),
                        SGST = Convert.ToDecimal(x.SGSTAmount),
                        IGST = Convert.ToDecimal(x.IGSTAmount),
                        Cess = Convert.ToDecimal(x.Cess),
                        Rate = Convert.ToDecimal(x.Rate),
                        BusinessType = x.BusinessType,
                        TypeofTaxpayers = x.TypeofTaxpayers,
                        iRevChrg = x.iRevChrg,
                        iITCAvbl = x.iITCAvbl,
                        iVoucherITCAvbl = x.iVoucherITCAvbl,
                        ProdType = x.ProdType,
                        Action = x.Action,
                        Filing = x.Filing,
                        MonthYear = x.MonthYear
                    }).ToList();

                    var invoiceList = reportData.GroupBy(
                                    x => new { x.ReturnPeriod, x.InvNo, x.DocType, x.InvDate, x.GSTIN, x.CustomerVendor, x.InvValue, x.iRevChrg, x.iITCAvbl, x.BusinessType, x.OriginalInvNo, x.OriginalInvDate, x.OriginalDocType, x.ISDOriginalDocType, x.ISDOriginalInvNo, x.ISDOriginalInvDate, x.IMPRefDt, x.IMPRecDt, x.PortCode, x.IMPIsamd, x.ITCReason }).Select(
                                    (y) => new GSTR2Report
                                    {
                                        ReturnPeriod = y.Key.ReturnPeriod,
                                        InvNo = y.Key.InvNo,
                                        DocType = y.Key.DocType,
                                        InvDate = y.Key.InvDate,
                                        GSTIN = y.Key.GSTIN,
                                        CustomerVendor = y.Key.CustomerVendor,
                                        InvValue = Convert.ToDecimal(y.Key.InvValue),
                                        TaxableValue = y.Sum(z => Convert.ToDecimal(z.TaxableValue)),
                                        CGST = y.Sum(z => Convert.ToDecimal(z.CGST)),
                                        SGST = y.Sum(z => Convert.ToDecimal(z.SGST)),
                                        IGST = y.Sum(z => Convert.ToDecimal(z.IGST)),
                                        Cess = y.Sum(z => Convert.ToDecimal(z.Cess)),
                                        iRevChrg = y.Key.iRevChrg,
                                        iITCAvbl = y.Key.iITCAvbl,
                                        BusinessType = y.Key.BusinessType,
                                        OriginalInvNo = y.Key.OriginalInvNo,
                                        OriginalInvDate = y.Key.OriginalInvDate,
                                        OriginalDocType = y.Key.OriginalDocType,
                                        ISDOriginalDocType = y.Key.ISDOriginalDocType,
                                        ISDOriginalInvNo = y.Key.ISDOriginalInvNo,
                                        ISDOriginalInvDate = y.Key.ISDOriginalInvDate,
                                        IMPRefDt = y.Key.IMPRefDt,
                                        IMPRecDt = y.Key.IMPRecDt,
                                        PortCode = y.Key.PortCode,
                                        IMPIsamd = y.Key.IMPIsamd,
                                        ITCReason = y.Key.ITCReason,
                                    }).ToList();

                    if (!invoiceList.Where(x => x.BusinessType == "B2B").Any()) data = data.Where(x => x.BusinessType != "B2B").ToList();



                    // Param[0] picks the section and is compared upper-cased; a value that matches
                    // no branch writes nothing but still returns data. In the sliced branches,
                    // Param[1] is the first file number, Param[2] the first invoice index and
                    // Param[3] the slice size, which must be above zero for the loop to advance.
                    if (pObject.Param[0].ToString().ToUpper() == "B2B")
                    {
                        var b2b = reportData.Where(x => x.BusinessType == "B2B").ToList();


                        // B2B files are written only for more than 499 invoices, that is 500 or
                        // more. A smaller B2B list writes no files at all.
                        if (b2b.Count > 499)
                        {
                            // The rows pass through JSON into the B2B schema, whose FromJson
                            // builds the header list. Its first header must exist, because its
                            // InvoiceArray is read below.
                            string b2bInvoices = JsonConvert.SerializeObject(b2b);
                            IList<B2B.Datum> ilstHeaderType = B2B.FromJson(b2bInvoices);

                            // Convert.ToInt32 throws when Param[1] is not a whole number.
                            int offset = Convert.ToInt32(pObject.Param[1]);

                            // An empty Path skips all writing. Path is joined to file names by
                            // plain concatenation, so it needs its trailing separator: out/ gives
                            // out/b2b-1.json, while out gives outb2b-1.json.
                            if (!string.IsNullOrEmpty(pObject.Path))
                            {
                                var directoryInfo = new DirectoryInfo(pObject.Path);

                                // Create makes the folder and any missing parent folders.
                                if (!directoryInfo.Exists) directoryInfo.Create();


                                // The column description file is rewritten on every call, because
                                // WriteAllText replaces any file already there.
                                File.WriteAllText(pObject.Path + "B2BColumns.json", JsonConvert.SerializeObject(B2BColumns.GetSampleData()));


                                var invoiceArray = ilstHeaderType[0].InvoiceArray.ToList();
                                // Example: Param[2] 0, Param[3] 200 and 500 invoices give slices 0
                                // to 199, 200 to 399 and 400 to 499. They are written as b2b-N,
                                // b2b-N+1 and b2b-N+2, where N comes from Param[1].
                                for (int i = Convert.ToInt32(pObject.Param[2]); i < invoiceArray.Count; i += Convert.ToInt32(pObject.Param[3]))
                                {
                                    var slice = invoiceArray.Skip(i).Take(Convert.ToInt32(pObject.Param[3]));

                                    // Each pass replaces the first header's InvoiceArray with the
                                    // slice and then serialises the whole list, so any further
                                    // headers go into every file whole. After the loop, the first
                                    // header holds only the last slice.
                                    ilstHeaderType[0].InvoiceArray = slice.ToList();


                                    File.WriteAllText(pObject.Path + "b2b-" + offset + ".json", JsonConvert.SerializeObject(ilstHeaderType));


                                    // offset only rises, so files from one call never overwrite
                                    // each other; a later call that starts at the same Param[1]
                                    // overwrites them.
                                    offset++;
                                }
                            }

                        }


                    }
                    else if (pObject.Param[0].ToString().ToUpper() == "B2B-R")
                    {
                        // B2B-R splits the B2B rows by iRevChrg, 0 in the first list and above 0
                        // in the second; a negative iRevChrg lands in neither. Both lists are
                        // parsed with the RCM schema and written together as one rcm.json, with no
                        // 500-row threshold and no slicing, and the rows with iRevChrg 0 come
                        // first.
                        var data2 = reportData.Where(x => x.BusinessType == "B2B" && x.iRevChrg == 0);
                        var data3 = reportData.Where(x => x.BusinessType == "B2B" && x.iRevChrg > 0);
                        string b2bInvoices = JsonConvert.SerializeObject(data2);
                        string b2bInvoices2 = JsonConvert.SerializeObject(data3);
                        IList<RCM.Datum> ilstHeaderType = RCM.FromJson(b2bInvoices);
                        IList<RCM.Datum> ilstHeaderType2 = RCM.FromJson(b2bInvoices2);
                        if (!string.IsNullOrEmpty(pObject.Path))
                        {
                            var directoryInfo = new DirectoryInfo(pObject.Path);

                            if (!directoryInfo.Exists) directoryInfo.Create();


                            File.WriteAllText(pObject.Path + "RCMColumns.json", JsonConvert.SerializeObject(RCMColumns.GetSampleData()));


                            File.WriteAllText(pObject.Path + "rcm.json", JsonConvert.SerializeObject(ilstHeaderType.Concat(ilstHeaderType2)));

                        }
                    }

                    else if (pObject.Param[0].ToString().ToUpper() == "IMPS")
                    {
                        // IMPS takes IMP rows except those with TypeofTaxpayers 8 or 14. It writes
                        // imps- files only for more than 499 of them, sliced as in B2B.
                        var imports = reportData.Where(x => x.BusinessType == "IMP" && x.TypeofTaxpayers != 8 && x.TypeofTaxpayers != 14);

                        if (imports.Count() > 499)
                        {
                            string importsInvoices = JsonConvert.SerializeObject(imports);

                            IList<IMPS.Datum> ilstHeaderType = IMPS.FromJson(importsInvoices);

                            int offset = Convert.ToInt32(pObject.Param[1]);

                            if (!string.IsNullOrEmpty(pObject.Path))
                            {
                                var directoryInfo = new DirectoryInfo(pObject.Path);

                                if (!directoryInfo.Exists) directoryInfo.Create();


                                File.WriteAllText(pObject.Path + "IMPSColumns.json", JsonConvert.SerializeObject(IMPSColumns.GetSampleData()));


                                var invoiceArray = ilstHeaderType[0].InvoiceArray.ToList();
                                for (int i = Convert.ToInt32(pObject.Param[2]); i < invoiceArray.Count; i += Convert.ToInt32(pObject.Param[3]))
                                {
                                    var slice = invoiceArray.Skip(i).Take(Convert.ToInt32(pObject.Param[3]));

                                    ilstHeaderType[0].InvoiceArray = slice.ToList();


                                    File.WriteAllText(pObject.Path + "imps-" + offset + ".json", JsonConvert.SerializeObject(ilstHeaderType));


                                    offset++;
                                }
                            }

                        }


                    }

                    else if (pObject.Param[0].ToString().ToUpper() == "IMPG")
                    {
                        // IMPG takes every IMP row, including the two taxpayer types that IMPS
                        // leaves out, with the same threshold and slicing into impg- files.
                        var imports1 = reportData.Where(x => x.BusinessType == "IMP");

                        if (imports1.Count() > 499)
                        {
                            string importsInvoices2 = JsonConvert.SerializeObject(imports1);


                            IList<IMPG.Datum> ilstHeader = IMPG.FromJson(importsInvoices2);

                            int offset = Convert.ToInt32(pObject.Param[1]);

                            if (!string.IsNullOrEmpty(pObject.Path))
                            {
                                var directoryInfo = new DirectoryInfo(pObject.Path);

                                if (!directoryInfo.Exists) directoryInfo.Create();


                                File.WriteAllText(pObject.Path + "IMPGColumns.json", JsonConvert.SerializeObject(IMPGColumns.GetSampleData()));


                                var invoiceArray = ilstHeader[0].InvoiceArray.ToList();
                                for (int i = Convert.ToInt32(pObject.Param[2]); i < invoiceArray.Count; i += Convert.ToInt32(pObject.Param[3]))
                                {
                                    var slice = invoiceArray.Skip(i).Take(Convert.ToInt32(pObject.Param[3]));

                                    ilstHeader[0].InvoiceArray = slice.ToList();


                                    File.WriteAllText(pObject.Path + "impg-" + offset + ".json", JsonConvert.SerializeObject(ilstHeader));


                                    offset++;
                                }
                            }

                        }


                    }

                    else if (pObject.Param[0].ToString().ToUpper() == "IMPGSEZ")
                    {
                        // IMPGSEZ takes the SEZ rows under the same 500-row threshold and slicing,
                        // and writes impgsez- files.
                        var impgsez = reportData.Where(x => x.BusinessType == "SEZ");

                        if (impgsez.Count() > 499)
                        {
                            string impgsezInvoices = JsonConvert.SerializeObject(impgsez);



                            IList<IMPGSEZ.Datum> ilstHeader = IMPGSEZ.FromJson(impgsezInvoices);

                            int offset = Convert.ToInt32(pObject.Param[1]);

                            if (!string.IsNullOrEmpty(pObject.Path))
                            {
                                var directoryInfo = new DirectoryInfo(pObject.Path);

                                if (!directoryInfo.Exists) directoryInfo.Create();


                                File.WriteAllText(pObject.Path + "IMPGSEZColumns.json", JsonConvert.SerializeObject(IMPGSEZColumns.GetSampleData()));


                                var invoiceArray = ilstHeader[0].InvoiceArray.ToList();
                                for (int i = Convert.ToInt32(pObject.Param[2]); i < invoiceArray.Count; i += Convert.ToInt32(pObject.Param[3]))
                                {
                                    var slice = invoiceArray.Skip(i).Take(Convert.ToInt32(pObject.Param[3]));

                                    ilstHeader[0].InvoiceArray = slice.ToList();


                                    File.WriteAllText(pObject.Path + "impgsez-" + offset + ".json", JsonConvert.SerializeObject(ilstHeader));


                                    offset++;
                                }
                            }

                        }
                    }
                    else if (pObject.Param[0].ToString().ToUpper() == "CDN")
                    {
                        // CDN reads the B2B rows through the CDN schema, again only past 499 rows.
                        var data2 = reportData.Where(x => x.BusinessType == "B2B");
                        if (data2.Count() > 499)
                        {
                            string b2bInvoices = JsonConvert.SerializeObject(data2);

                            IList<CDN.Datum> ilstHeaderType = CDN.FromJson(b2bInvoices);

                            int offset = Convert.ToInt32(pObject.Param[1]);

                            if (!string.IsNullOrEmpty(pObject.Path))
                            {
                                var directoryInfo = new DirectoryInfo(pObject.Path);

                                if (!directoryInfo.Exists) directoryInfo.Create();


                                File.WriteAllText(pObject.Path + "CDNColumns.json", JsonConvert.SerializeObject(CDNColumns.GetSampleData()));


                                // The note schemas carry their documents in NoteArray, so slicing
                                // works on that array with the same Param[2] start and Param[3]
                                // step.
                                var noteArray = ilstHeaderType[0].NoteArray.ToList();
                                for (int i = Convert.ToInt32(pObject.Param[2]); i < noteArray.Count; i += Convert.ToInt32(pObject.Param[3]))
                                {
                                    var slice = noteArray.Skip(i).Take(Convert.ToInt32(pObject.Param[3]));
                                    ilstHeaderType[0].NoteArray = slice.ToList();
                                    File.WriteAllText(pObject.Path + "cdn-" + offset + ".json", JsonConvert.SerializeObject(ilstHeaderType));
                                    offset++;
                                }
                            }
                        }
                    }
                    else if (pObject.Param[0].ToString().ToUpper() == "CDNUR")
                    {
                        // CDNUR takes CN-Purchase rows and CDNR rows whose DocType is D. It writes
                        // as soon as either list has a row, rather than at 500.
                        var data2 = reportData.Where(x => x.BusinessType == "CN-Purchase");
                        var data3 = reportData.Where(x => x.BusinessType == "CDNR" && x.DocType == "D");
                        if (data2.Count() > 0 || data3.Count() > 0)
                        {
                            string CNInvoices2 = JsonConvert.SerializeObject(data2);
                            string CNInvoices3 = JsonConvert.SerializeObject(data3);
                            IList<CDNUR_CNP.Datum> ilstHeaderType2 = CDNUR_CNP.FromJson(CNInvoices2);
                            IList<CDNUR_CNP.Datum> ilstHeaderType3 = CDNUR_CNP.FromJson(CNInvoices3);
                            // Both lists are written under the cdnurcnp- prefix from one running
                            // offset, so the second list's files follow the first's. Example:
                            // offset 1 and two slices from the first list give cdnurcnp-1 and
                            // cdnurcnp-2, and the second list starts at cdnurcnp-3.
                            int offset = Convert.ToInt32(pObject.Param[1]);
                            if (!string.IsNullOrEmpty(pObject.Path))
                            {
                                var directoryInfo = new DirectoryInfo(pObject.Path);
                                if (!directoryInfo.Exists) directoryInfo.Create();
                                File.WriteAllText(pObject.Path + "CDNURColumns.json", JsonConvert.SerializeObject(CDNURColumns.GetSampleData()));
                                // Both [0] lookups run whenever Path is set, so each parsed list
                                // needs a first header even when its rows are empty.
                                var noteArray2 = ilstHeaderType2[0].NoteArray.ToList();
                                for (int i = Convert.ToInt32(pObject.Param[2]); i < noteArray2.Count; i += Convert.ToInt32(pObject.Param[3]))
                                {
                                    var slice = noteArray2.Skip(i).Take(Convert.ToInt32(pObject.Param[3]));
                                    ilstHeaderType2[0].NoteArray = slice.ToList();
                                    File.WriteAllText(pObject.Path + "cdnurcnp-" + offset + ".json", JsonConvert.SerializeObject(ilstHeaderType2));
                                    offset++;
                                }

                                var noteArray3 = ilstHeaderType3[0].NoteArray.ToList();
                                for (int i = Convert.ToInt32(pObject.Param[2]); i < noteArray3.Count; i += Convert.ToInt32(pObject.Param[3]))
                                {
                                    var slice = noteArray3.Skip(i).Take(Convert.ToInt32(pObject.Param[3]));
                                    ilstHeaderType3[0].NoteArray = slice.ToList();
                                    File.WriteAllText(pObject.Path + "cdnurcnp-" + offset + ".json", JsonConvert.SerializeObject(ilstHeaderType3));
                                    offset++;
                                }
                            }
                        }
                    }
                    else if (pObject.Param[0].ToString().ToUpper() == "CDNURDN")
                    {
                        // CDNURDN mirrors CDNUR with DN-Purchase rows and CDNR rows whose DocType
                        // is C. It writes both into one run of cdnurdnp- files beside the
                        // CDNURDNPColumns description.
                        var data2 = reportData.Where(x => x.BusinessType == "DN-Purchase");
                        var data3 = reportData.Where(x => x.BusinessType == "CDNR" && x.DocType == "C");
                        if (data2.Count() > 0 || data3.Count() > 0)
                        {
                            string DNInvoices2 = JsonConvert.SerializeObject(data2);
                            string DNInvoices3 = JsonConvert.SerializeObject(data3);
                            IList<CDNUR_DNP.Datum> ilstHeaderType2 = CDNUR_DNP.FromJson(DNInvoices2);
                            IList<CDNUR_DNP.Datum> ilstHeaderType3 = CDNUR_DNP.FromJson(DNInvoices3);
                            int offset = Convert.ToInt32(pObject.Param[1]);
                            if (!string.IsNullOrEmpty(pObject.Path))
                            {
                                var directoryInfo = new DirectoryInfo(pObject.Path);
                                if (!directoryInfo.Exists) directoryInfo.Create();
                                File.WriteAllText(pObject.Path + "CDNURDNPColumns.json", JsonConvert.SerializeObject(CDNURDNPColumns.GetSampleData()));
                                var noteArray2 = ilstHeaderType2[0].NoteArray.ToList();
                                for (int i = Convert.ToInt32(pObject.Param[2]); i < noteArray2.Count; i += Convert.ToInt32(pObject.Param[3]))
                                {
                                    var slice = noteArray2.Skip(i).Take(Convert.ToInt32(pObject.Param[3]));

                                    ilstHeaderType2[0].NoteArray = slice.ToList();
                                    File.WriteAllText(pObject.Path + "cdnurdnp-" + offset + ".json", JsonConvert.SerializeObject(ilstHeaderType2));
                                    offset++;
                                }
                                var noteArray3 = ilstHeaderType3[0].NoteArray.ToList();
                                for (int i = Convert.ToInt32(pObject.Param[2]); i < noteArray3.Count; i += Convert.ToInt32(pObject.Param[3]))
                                {
                                    var slice = noteArray3.Skip(i).Take(Convert.ToInt32(pObject.Param[3]));

                                    ilstHeaderType3[0].NoteArray = slice.ToList();
                                    File.WriteAllText(pObject.Path + "cdnurdnp-" + offset + ".json", JsonConvert.SerializeObject(ilstHeaderType3));
                                    offset++;
                                }
                            }
                        }
                    }
                    // The grouped invoices come back whichever section ran and whether or not any
                    // files were written.
                    return data;
                }
            }

            // Null means the query returned no rows.
            return null;
        }

        /// <summary>
        /// Lists the voucher-type mappings, each with a name for its document nature taken from an
        /// inline table of four labels. A nature outside 1 to 4 gets a null name through the LEFT
        /// JOIN. Mappings of nature 3 are left out, matching the filter in the queries above. The
        /// result is null, not an empty list, when no mapping remains.
        /// </summary>
        public List<GSTVouchers> GetGSTVouchers(ref GSTR2Filing pObject)
        {

            // The labels are literal rows inside the query itself, so changing a name means
            // changing this text.
            string sQuery = "SELECT iVoucherType,iNatureOfDocument,sSectionName, f.Name sNatureOfDocumentName from GSTVoucherMapping s ";
            sQuery += "LEFT JOIN(SELECT 1 iNatureIDPrimary,'Invoice' Name ";
            sQuery += "UNION SELECT 2 iNatureIDPrimary, 'Debit Note' Name UNION ";
            sQuery += "SELECT 3 iNatureIDPrimary, 'Credit Note' Name UNION ";
            sQuery += "SELECT 4 iNatureIDPrimary, 'Purchase Challen' Name) f ON f.iNatureIDPrimary = s.iNatureOfDocument ";
            sQuery += "WHERE s.iNatureOfDocument<>3";


            DataSet ds = new DataSet();
            using (SqlCommand cd = new SqlCommand(sQuery, pObject.Conn))
            {
                cd.CommandType = CommandType.Text;

                using (SqlDataAdapter da = new SqlDataAdapter(cd))
                {
                    // Fill opens pObject.Conn if it is closed and returns it to that state
                    // afterwards.
                    da.Fill(ds);
                }
            }

            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0] != null && ds.Tables[0].Rows.Count > 0)
            {
                DataTable dt = ds.Tables[0];

                // Field<Int32> throws on NULL or on any non-int column, so iVoucherType and
                // iNatureOfDocument must be stored as int. A null label reads as a null string.
                var lstVouchers = (from DataRow row in dt.Rows
                                   select new GSTVouchers
                                   {
                                       iVoucherType = row.Field<Int32>("iVoucherType"),
                                       iNatureOfDocument = row.Field<Int32>("iNatureOfDocument"),
                                       sSectionName = row.Field<string>("sSectionName"),
                                       sNatureOfDocumentName = row.Field<string>("sNatureOfDocumentName"),
                                   }).ToList();

                return lstVouchers;
            }

            return null;
        }
    }
}
