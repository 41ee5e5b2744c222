/*
 * Builds a DataTable of invoice-level tax totals for the return view, one row per grouped invoice.
 * The constructor defines the fixed column set and then calls Fill. Fill pulls each source list
 * (B2B, import, reverse charge, advances, advance adjustments and purchase debit/credit notes)
 * from a CapsCon instance and groups lines by their invoice identity. It sums the taxable value
 * and the tax amounts of each group, tags the group with a BusinessType label and appends it as a
 * row. For several sources the list is picked by a day-of-month test, and the "not filed" sections
 * also stamp an error text on their rows.
 */
using DradeVel.DataStructs;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace DradeVel.IXVEBEX
{
    public partial class GSTR3BW
    {
        /// <summary>
        /// Runs the whole build on construction, so every new instance queries all sources once and
        /// holds a filled table. The schema must exist before Fill runs because Fill writes cells
        /// by column name.
        /// </summary>
        public GSTR3BW()
        {
            // The table starts with no columns. Every name added below must match the string keys
            // Fill uses, or the DataRow indexer throws ArgumentException.
            Tables = new DataTable();

            {
                // VType is the only integer column. Values written to it must convert to int,
                // while the five amount columns further down are typed double.
                var vTypeColumn = new DataColumn
                {
                    DataType = typeof(int),
                    ColumnName = "VType"
                };
                Tables.Columns.Add(vTypeColumn);
                Tables.Columns.Add(new DataColumn
                {
                    DataType = typeof(string),
                    ColumnName = "VName"
                });
                Tables.Columns.Add(new DataColumn
                {
                    DataType = typeof(string),
                    ColumnName = "InvNo"
                });
                Tables.Columns.Add(new DataColumn
                {
                    DataType = typeof(string),
                    ColumnName = "InvDate"
                });
                Tables.Columns.Add(new DataColumn
                {
                    DataType = typeof(string),
                    ColumnName = "PlaceofSupply"
                });
                Tables.Columns.Add(new DataColumn
                {
                    DataType = typeof(string),
                    ColumnName = "BusinessType"
                });
                Tables.Columns.Add(new DataColumn
                {
                    DataType = typeof(double),
                    ColumnName = "TaxableValue"
                });
                Tables.Columns.Add(new DataColumn
                {
                    DataType = typeof(double),
                    ColumnName = "CGST"
                });
                Tables.Columns.Add(new DataColumn
                {
                    DataType = typeof(double),
                    ColumnName = "SGST"
                });
                Tables.Columns.Add(new DataColumn
                {
                    DataType = typeof(double),
                    ColumnName = "IGST"
                });
                Tables.Columns.Add(new DataColumn
                {
                    DataType = typeof(double),
                    ColumnName = "Cess"
                });

                // Carries an error text per row. Fill sets it explicitly only in the three "NOT
                // FILED" sections, to "Filed Date is not matched"; other sections pass through
                // whatever GSTR1Report holds by default.
                Tables.Columns.Add(new DataColumn
                {
                    DataType = typeof(string),
                    ColumnName = "sErrorLog"
                });
            }

            // Clear removes rows only; the column schema added above stays in place for Fill.
            Tables.Clear();

            // Rows are appended in section order (B2B, import, reverse charge, advance, advance
            // adjustment, debit/credit notes), and DataTable keeps that insertion order.
            Fill(Tables);
        }

        /// <summary>
        /// Appends rows to r3b and never removes any. Each section fetches a list, groups it by
        /// invoice key, sums the amounts, sets a label and copies each group into a new row. A call
        /// on a table that already has rows adds to them.
        /// </summary>
        private void Fill(DataTable r3b)
        {
            // Replaces Conn with a new CapsCon on each call. Every fetch below goes through this
            // instance.
            Conn = new CapsCon();
            // The first day of the previous month. For example, on 15 March it is 1 February, and
            // on 10 January it is 1 December of the previous year.
            DateTime filedDate = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1).AddMonths(-1);
            //------------------- B2B
            var b2b = new List<B2BIMPRCMInvoices>();
            // Chooses the plain list when today is day 1 to 20 and the month test holds, and the
            // WithFilledDate list otherwise. On 15 March, filedDate.Month is 2, which equals 3-1,
            // so Gstr1B2BInvoices is used; on 25 March, Day > 20, so the WithFilledDate list is
            // used. On 10 January, 12 is not 0 and filedDate.Year is below today's year, so the
            // WithFilledDate list is used.
            if (DateTime.Today.Day <= 20 && (filedDate.Month == DateTime.Today.Month - 1 ||
                filedDate.Month == 1 && filedDate.Year > DateTime.Today.Year))
                    b2b = Conn.Gstr1B2BInvoices();
            else
                    b2b = Conn.Gstr1B2BInvoicesWithFilledDate();

            // The anonymous-type key compares by value, so lines sharing VType, VName, InvNo,
            // InvDate and PlaceofSupply fold into one group. For example, two lines of one invoice
            // with taxable values 100 and 50 and CGST 9 and 4.5 give one row with 150 and 13.5. An
            // empty list yields no rows.
            var b2bquery = (from x in b2b
                            group x by new { x.VType, x.VName, x.InvNo, x.InvDate, x.PlaceofSupply } into y
                            select new GSTR1Report
                            {
                                // All five key fields are copied back, so each output row
                                // identifies exactly one invoice group.
                                VType = y.Key.VType,
                                VName = y.Key.VName,
                                InvNo = y.Key.InvNo,
                                InvDate = y.Key.InvDate,
                                PlaceofSupply = y.Key.PlaceofSupply,
                                BusinessType = "B2B",
                                TaxableValue = y.Sum(z => z.TaxableValue),
                                CGST = y.Sum(z => z.CGSTAmount),
                                SGST = y.Sum(z => z.SGSTAmount),
                                IGST = y.Sum(z => z.IGSTAmount),
                                Cess = y.Sum(z => z.Cess)
                            }).ToList();

            // Copies each grouped result into a new row. The string keys must match the columns
            // added in the constructor.
            foreach (GSTR1Report fetch in b2bquery)
            {
                // NewRow only creates a row with the table's schema. The row is not part of the
                // table until Rows.Add below.
                DataRow d2in = r3b.NewRow();
                d2in["VType"] = fetch.VType;
                d2in["VName"] = fetch.VName;
                d2in["InvNo"] = fetch.InvNo;
                d2in["InvDate"] = fetch.InvDate;
                d2in["PlaceofSupply"] = fetch.PlaceofSupply;
                d2in["BusinessType"] = fetch.BusinessType;
                d2in["TaxableValue"] = fetch.TaxableValue;
                d2in["CGST"] = fetch.CGST;
                d2in["SGST"] = fetch.SGST;
                d2in["IGST"] = fetch.IGST;
                d2in["Cess"] = fetch.Cess;
                d2in["sErrorLog"] = fetch.sErrorLog;
                // Appending here fixes the row's position after all earlier sections' rows.
                r3b.Rows.Add(d2in);
            }

            //------------------- Import
            var rcmin = new List<B2BIMPRCMInvoices>();
            // The same day-of-month and month test as the B2B section, now choosing between the
            // plain and WithFilledDate import/reverse-charge lists.
            if (DateTime.Today.Day <= 20 && (filedDate.Month == DateTime.Today.Month - 1 ||
                filedDate.Month == 1 && filedDate.Year > DateTime.Today.Year))
                    rcmin = Conn.Gstr1IMPRCMInvoices();
            else
                    rcmin = Conn.Gstr1IMPRCMInvoicesWithFilledDate();

            // Groups by the same five-field key as B2B and labels the groups "IMP". The amounts
            // come from the CGSTAmount/SGSTAmount/IGSTAmount fields of B2BIMPRCMInvoices.
            var rcmqueryin = (from x in rcmin
                            group x by new { x.VType, x.VName, x.InvNo, x.InvDate, x.PlaceofSupply } into y
                            select new GSTR1Report
                            {
                                VType = y.Key.VType,
                                VName = y.Key.VName,
                                InvNo = y.Key.InvNo,
                                InvDate = y.Key.InvDate,
                                PlaceofSupply = y.Key.PlaceofSupply,
                                BusinessType = "IMP",
                                TaxableValue = y.Sum(z => z.TaxableValue),
                                CGST = y.Sum(z => z.CGSTAmount),
                                SGST = y.Sum(z => z.SGSTAmount),
                                IGST = y.Sum(z => z.IGSTAmount),
                                Cess = y.Sum(z => z.Cess)
                            }).ToList();

            // Writes the date-chosen import groups. The two sections that follow add rows from
            // both source lists regardless of the date test.
            foreach (GSTR1Report fetch in rcmqueryin)
            {
                DataRow d2in = r3b.NewRow();
                d2in["VType"] = fetch.VType;
                d2in["VName"] = fetch.VName ;
                d2in["InvNo"] = fetch.InvNo;
                d2in["InvDate"] = fetch.InvDate;
                d2in["PlaceofSupply"] = fetch.PlaceofSupply;
                d2in["BusinessType"] = fetch.BusinessType;
                d2in["TaxableValue"] = fetch.TaxableValue;
                d2in["CGST"] = fetch.CGST;
                d2in["SGST"] = fetch.SGST;
                d2in["IGST"] = fetch.IGST;
                d2in["Cess"] = fetch.Cess;
                d2in["sErrorLog"] = fetch.sErrorLog;
                r3b.Rows.Add(d2in);
            }

            //------------------- IMP - Not Filed

            var rcmin2 = Conn.Gstr1IMPRCMInvoices();

            // Always reads the plain import list, whatever the date test chose above. It labels
            // every group "IMP NOT FILED" and sets sErrorLog, so the table gets these rows
            // alongside the date-chosen "IMP" rows.
            var rcmqueryin1 = (from x in rcmin2
                              group x by new { x.VType, x.VName, x.InvNo, x.InvDate, x.PlaceofSupply } into y
                              select new GSTR1Report
                              {
                                  // The key fields come straight from the group key, the same as
                                  // in the other import sections, so an invoice here lines up with
                                  // its counterpart in the filed list.
                                  VType = y.Key.VType,
                                  VName = y.Key.VName,
                                  InvNo = y.Key.InvNo,
                                  InvDate = y.Key.InvDate,
                                  PlaceofSupply = y.Key.PlaceofSupply,
                                  BusinessType = "IMP NOT FILED",
                                  TaxableValue = y.Sum(z => z.TaxableValue),
                                  CGST = y.Sum(z => z.CGSTAmount),
                                  SGST = y.Sum(z => z.SGSTAmount),
                                  IGST = y.Sum(z => z.IGSTAmount),
                                  Cess = y.Sum(z => z.Cess),
                                  sErrorLog = "Filed Date is not matched"
                              }).ToList();

            // Copies the sErrorLog set in the query, so these rows are the ones that carry the
            // "Filed Date is not matched" text.
            foreach (GSTR1Report fetch in rcmqueryin1)
            {
                DataRow d2in = r3b.NewRow();
                d2in["VType"] = fetch.VType;
                d2in["VName"] = fetch.VName;
                d2in["InvNo"] = fetch.InvNo;
                d2in["InvDate"] = fetch.InvDate;
                d2in["PlaceofSupply"] = fetch.PlaceofSupply;
                d2in["BusinessType"] = fetch.BusinessType;
                d2in["TaxableValue"] = fetch.TaxableValue;
                d2in["CGST"] = fetch.CGST;
                d2in["SGST"] = fetch.SGST;
                d2in["IGST"] = fetch.IGST;
                d2in["Cess"] = fetch.Cess;
                d2in["sErrorLog"] = fetch.sErrorLog;
                r3b.Rows.Add(d2in);
            }

            //------------------- IMP - FILLED

            var rcmin1 = Conn.Gstr1IMPRCMInvoicesWithFilledDate();

            // Always reads the WithFilledDate import list and labels it plain "IMP". When the date
            // test above also picked this list, the same invoice groups are written twice with the
            // same label.
            var rcmqueryin22 = (from x in rcmin1
                               group x by new { x.VType, x.VName, x.InvNo, x.InvDate, x.PlaceofSupply } into y
                               select new GSTR1Report
                               {
                                   VType = y.Key.VType,
                                   VName = y.Key.VName,
                                   InvNo = y.Key.InvNo,
                                   InvDate = y.Key.InvDate,
                                   PlaceofSupply = y.Key.PlaceofSupply,
                                   BusinessType = "IMP",
                                   TaxableValue = y.Sum(z => z.TaxableValue),
                                   CGST = y.Sum(z => z.CGSTAmount),
                                   SGST = y.Sum(z => z.SGSTAmount),
                                   IGST = y.Sum(z => z.IGSTAmount),
                                   Cess = y.Sum(z => z.Cess)
                               }).ToList();

            // Writes the filed import groups, each with the default sErrorLog of GSTR1Report.
            foreach (GSTR1Report fetch in rcmqueryin22)
            {
                DataRow d2in = r3b.NewRow();
                d2in["VType"] = fetch.VType;
                d2in["VName"] = fetch.VName;
                d2in["InvNo"] = fetch.InvNo;
                d2in["InvDate"] = fetch.InvDate;
                d2in["PlaceofSupply"] = fetch.PlaceofSupply;
                d2in["BusinessType"] = fetch.BusinessType;
                d2in["TaxableValue"] = fetch.TaxableValue;
                d2in["CGST"] = fetch.CGST;
                d2in["SGST"] = fetch.SGST;
                d2in["IGST"] = fetch.IGST;
                d2in["Cess"] = fetch.Cess;
                d2in["sErrorLog"] = fetch.sErrorLog;
                r3b.Rows.Add(d2in);
            }

            //------------------- Reverse Charge
            var rcm = new List<B2BIMPRCMInvoices>();
            // The same date test again, here choosing between the plain and WithFilledDate
            // reverse-charge lists.
            if (DateTime.Today.Day <= 20 && (filedDate.Month == DateTime.Today.Month - 1 ||
                filedDate.Month == 1 && filedDate.Year > DateTime.Today.Year))
                rcm = Conn.Gstr1RCMInvoices();
            else
                rcm = Conn.Gstr1RCMInvoicesWithFilledDate();

            // Labels the date-chosen reverse-charge groups "Reverse Charge (UR Dealer)" and sums
            // the same *Amount fields as the import sections.
            var rcmquery = (from x in rcm
                           group x by new { x.VType, x.VName, x.InvNo, x.InvDate, x.PlaceofSupply } into y
                           select new GSTR1Report
                           {
                               VType = y.Key.VType,
                               VName = y.Key.VName,
                               InvNo = y.Key.InvNo,
                               InvDate = y.Key.InvDate,
                               PlaceofSupply = y.Key.PlaceofSupply,
                               BusinessType = "Reverse Charge (UR Dealer)",
                               TaxableValue = y.Sum(z => z.TaxableValue),
                               CGST = y.Sum(z => z.CGSTAmount),
                               SGST = y.Sum(z => z.SGSTAmount),
                               IGST = y.Sum(z => z.IGSTAmount),
                               Cess = y.Sum(z => z.Cess)
                           }).ToList();

            // Writes the date-chosen reverse-charge groups before the unconditional not-filed and
            // filed sections.
            foreach (GSTR1Report fetch in rcmquery)
            {
                DataRow d2in = r3b.NewRow();
                d2in["VType"] = fetch.VType;
                d2in["VName"] = fetch.VName;
                d2in["InvNo"] = fetch.InvNo;
                d2in["InvDate"] = fetch.InvDate;
                d2in["PlaceofSupply"] = fetch.PlaceofSupply;
                d2in["BusinessType"] = fetch.BusinessType;
                d2in["TaxableValue"] = fetch.TaxableValue;
                d2in["CGST"] = fetch.CGST;
                d2in["SGST"] = fetch.SGST;
                d2in["IGST"] = fetch.IGST;
                d2in["Cess"] = fetch.Cess;
                d2in["sErrorLog"] = fetch.sErrorLog;
                r3b.Rows.Add(d2in);
            }

            //------------------- Reverse Charge - Not Filed
            var rcm2 = Conn.Gstr1RCMInvoices();

            // Always uses the plain reverse-charge list, labels each group with a " NOT FILED"
            // suffix and sets the mismatch error text.
            var rcmquery1 = (from x in rcm2
                               group x by new { x.VType, x.VName, x.InvNo, x.InvDate, x.PlaceofSupply } into y
                               select new GSTR1Report
                               {
                                   VType = y.Key.VType,
                                   VName = y.Key.VName,
                                   InvNo = y.Key.InvNo,
                                   InvDate = y.Key.InvDate,
                                   PlaceofSupply = y.Key.PlaceofSupply,
                                   BusinessType = "Reverse Charge (UR Dealer) NOT FILED",
                                   TaxableValue = y.Sum(z => z.TaxableValue),
                                   CGST = y.Sum(z => z.CGSTAmount),
                                   SGST = y.Sum(z => z.SGSTAmount),
                                   IGST = y.Sum(z => z.IGSTAmount),
                                   Cess = y.Sum(z => z.Cess),
                                   sErrorLog = "Filed Date is not matched"
                               }).ToList();

            // Writes the not-filed reverse-charge groups with their error text.
            foreach (GSTR1Report fetch in rcmquery1)
            {
                DataRow d2in = r3b.NewRow();
                d2in["VType"] = fetch.VType;
                d2in["VName"] = fetch.VName;
                d2in["InvNo"] = fetch.InvNo;
                d2in["InvDate"] = fetch.InvDate;
                d2in["PlaceofSupply"] = fetch.PlaceofSupply;
                d2in["BusinessType"] = fetch.BusinessType;
                d2in["TaxableValue"] = fetch.TaxableValue;
                d2in["CGST"] = fetch.CGST;
                d2in["SGST"] = fetch.SGST;
                d2in["IGST"] = fetch.IGST;
                d2in["Cess"] = fetch.Cess;
                d2in["sErrorLog"] = fetch.sErrorLog;
                r3b.Rows.Add(d2in);
            }

            //------------------- Reverse Charge - Filled

            var rcm1 = Conn.Gstr1RCMInvoicesWithFilledDate();

            // Always uses the WithFilledDate reverse-charge list under the same label as the
            // date-chosen section, so those groups can repeat when the date test picked this list.
            var rcmquery111 = (from x in rcm1
                               group x by new { x.VType, x.VName, x.InvNo, x.InvDate, x.PlaceofSupply } into y
                               select new GSTR1Report
                               {
                                   VType = y.Key.VType,
                                   VName = y.Key.VName,
                                   InvNo = y.Key.InvNo,
                                   InvDate = y.Key.InvDate,
                                   PlaceofSupply = y.Key.PlaceofSupply,
                                   BusinessType = "Reverse Charge (UR Dealer)",
                                   TaxableValue = y.Sum(z => z.TaxableValue),
                                   CGST = y.Sum(z => z.CGSTAmount),
                                   SGST = y.Sum(z => z.SGSTAmount),
                                   IGST = y.Sum(z => z.IGSTAmount),
                                   Cess = y.Sum(z => z.Cess)
                               }).ToList();

            // Writes the filed reverse-charge groups, the last of the three reverse-charge passes.
            foreach (GSTR1Report fetch in rcmquery111)
            {
                DataRow d2in = r3b.NewRow();
                d2in["VType"] = fetch.VType;
                d2in["VName"] = fetch.VName;
                d2in["InvNo"] = fetch.InvNo;
                d2in["InvDate"] = fetch.InvDate;
                d2in["PlaceofSupply"] = fetch.PlaceofSupply;
                d2in["BusinessType"] = fetch.BusinessType;
                d2in["TaxableValue"] = fetch.TaxableValue;
                d2in["CGST"] = fetch.CGST;
                d2in["SGST"] = fetch.SGST;
                d2in["IGST"] = fetch.IGST;
                d2in["Cess"] = fetch.Cess;
                d2in["sErrorLog"] = fetch.sErrorLog;
                r3b.Rows.Add(d2in);
            }
            //------------------ Advance
            var at = new List<ATADJAT3BInvoices>();
            // Keeps only entries whose NatureofDocument equals "Advance (Reverse Charge Supplies)"
            // exactly. The comparison is ordinal and case-sensitive, so any other spelling or
            // casing is dropped. This section has no date test.
            at = Conn.Gstr1AT().FindAll(x => x.NatureofDocument == "Advance (Reverse Charge Supplies)");

            // Advance entries have no invoice fields. The key uses VoucherNo and VoucherDate
            // instead, and these are written into the InvNo and InvDate columns.
            var atquery = (from x in at
                           group x by new { x.VType, x.VName, x.VoucherNo, x.VoucherDate, x.PlaceofSupply } into y
                           select new GSTR1Report
                           {
                               // The mapping from voucher fields to invoice fields happens here.
                               // InvNo and InvDate in the table therefore hold voucher values for
                               // advance rows.
                               VType = y.Key.VType,
                               VName = y.Key.VName,
                               InvNo = y.Key.VoucherNo,
                               InvDate = y.Key.VoucherDate,
                               PlaceofSupply = y.Key.PlaceofSupply,
                               BusinessType = "Advance (Reverse Charge Supplies)",
                               TaxableValue = y.Sum(z => z.TaxableValue),
                               CGST = y.Sum(z => z.CGSTAmount),
                               SGST = y.Sum(z => z.SGSTAmount),
                               IGST = y.Sum(z => z.IGSTAmount),
                               Cess = y.Sum(z => z.Cess)
                           }).ToList();

            // Writes the advance groups. There is no "not filed" variant, so sErrorLog keeps its
            // default.
            foreach (GSTR1Report fetch in atquery)
            {
                DataRow d2in = r3b.NewRow();
                d2in["VType"] = fetch.VType;
                d2in["VName"] = fetch.VName;
                d2in["InvNo"] = fetch.InvNo;
                d2in["InvDate"] = fetch.InvDate;
                d2in["PlaceofSupply"] = fetch.PlaceofSupply;
                d2in["BusinessType"] = fetch.BusinessType;
                d2in["TaxableValue"] = fetch.TaxableValue;
                d2in["CGST"] = fetch.CGST;
                d2in["SGST"] = fetch.SGST;
                d2in["IGST"] = fetch.IGST;
                d2in["Cess"] = fetch.Cess;
                d2in["sErrorLog"] = fetch.sErrorLog;
                r3b.Rows.Add(d2in);
            }

            //------------------ Advance Adjust

            var atadj = new List<ATADJAT3BInvoices>();
            // The same exact-text filter as the advance section, applied to the adjustment list
            // from Gstr1ATADJ.
            atadj = Conn.Gstr1ATADJ().FindAll(x => x.NatureofDocument == "Advance (Reverse Charge Supplies)");

            // Grouped like the advance section. The " ADJ" suffix on the label is the only thing
            // separating these rows from plain advance rows that share the same voucher key.
            var atadjquery = (from x in atadj
                           group x by new { x.VType, x.VName, x.VoucherNo, x.VoucherDate, x.PlaceofSupply } into y
                           select new GSTR1Report
                           {
                               VType = y.Key.VType,
                               VName = y.Key.VName,
                               InvNo = y.Key.VoucherNo,
                               InvDate = y.Key.VoucherDate,
                               PlaceofSupply = y.Key.PlaceofSupply,
                               BusinessType = "Advance (Reverse Charge Supplies) ADJ",
                               TaxableValue = y.Sum(z => z.TaxableValue),
                               CGST = y.Sum(z => z.CGSTAmount),
                               SGST = y.Sum(z => z.SGSTAmount),
                               IGST = y.Sum(z => z.IGSTAmount),
                               Cess = y.Sum(z => z.Cess)
                           }).ToList();

            // Writes the advance adjustment groups after the advance groups.
            foreach (GSTR1Report fetch in atadjquery)
            {
                DataRow d2in = r3b.NewRow();
                d2in["VType"] = fetch.VType;
                d2in["VName"] = fetch.VName;
                d2in["InvNo"] = fetch.InvNo;
                d2in["InvDate"] = fetch.InvDate;
                d2in["PlaceofSupply"] = fetch.PlaceofSupply;
                d2in["BusinessType"] = fetch.BusinessType;
                d2in["TaxableValue"] = fetch.TaxableValue;
                d2in["CGST"] = fetch.CGST;
                d2in["SGST"] = fetch.SGST;
                d2in["IGST"] = fetch.IGST;
                d2in["Cess"] = fetch.Cess;
                d2in["sErrorLog"] = fetch.sErrorLog;
                r3b.Rows.Add(d2in);
            }

            //------------------CDNR

            var cdnrp = new List<CDNRCDNURInvoices>();
            // The date test chooses the debit/credit note list. Both lists then get the same
            // document filter on the next step.
            if (DateTime.Today.Day <= 20 && (filedDate.Month == DateTime.Today.Month - 1 ||
                filedDate.Month == 1 && filedDate.Year > DateTime.Today.Year))
                cdnrp = Conn.Gstr1CDNRCDNURInvoices();
            else
                cdnrp = Conn.Gstr1CDNRCDNURInvoicesWithFilledDate();
            // Keeps only "DN-Purchase" and "CN-Purchase" documents; any other Document value,
            // including different casing, is dropped.
            cdnrp = cdnrp.FindAll(x => x.Document == "DN-Purchase" || x.Document == "CN-Purchase");

            // Debit/credit note items expose CGST, SGST and IGST directly rather than the *Amount
            // fields used by the invoice types. The groups are labeled "CDN".
            var cdnprquery = (from x in cdnrp
                               group x by new { x.VType, x.VName, x.InvNo, x.InvDate, x.PlaceofSupply } into y
                               select new GSTR1Report
                               {
                                   // The key mirrors the invoice sections, so a note group is
                                   // identified by its InvNo and InvDate as held in
                                   // CDNRCDNURInvoices.
                                   VType = y.Key.VType,
                                   VName = y.Key.VName,
                                   InvNo = y.Key.InvNo,
                                   InvDate = y.Key.InvDate,
                                   PlaceofSupply = y.Key.PlaceofSupply,
                                   BusinessType = "CDN",
                                   TaxableValue = y.Sum(z => z.TaxableValue),
                                   CGST = y.Sum(z => z.CGST),
                                   SGST = y.Sum(z => z.SGST),
                                   IGST = y.Sum(z => z.IGST),
                                   Cess = y.Sum(z => z.Cess)
                               }).ToList();

            // Writes the date-chosen debit/credit note groups.
            foreach (GSTR1Report fetch in cdnprquery)
            {
                DataRow d2in = r3b.NewRow();
                d2in["VType"] = fetch.VType;
                d2in["VName"] = fetch.VName;
                d2in["InvNo"] = fetch.InvNo;
                d2in["InvDate"] = fetch.InvDate;
                d2in["PlaceofSupply"] = fetch.PlaceofSupply;
                d2in["BusinessType"] = fetch.BusinessType;
                d2in["TaxableValue"] = fetch.TaxableValue;
                d2in["CGST"] = fetch.CGST;
                d2in["SGST"] = fetch.SGST;
                d2in["IGST"] = fetch.IGST;
                d2in["Cess"] = fetch.Cess;
                d2in["sErrorLog"] = fetch.sErrorLog;
                r3b.Rows.Add(d2in);
            }

            //------------------CDNR - NOT FILED

            var cdnrpp = Conn.Gstr1CDNRCDNURInvoices().FindAll(x => x.Document == "DN-Purchase" || x.Document == "CN-Purchase");

            // Always reads the plain note list with the same purchase-document filter. Groups are
            // labeled "CDN NOT FILED" and carry the mismatch error text.
            var cdnprquery2 = (from x in cdnrpp
                               group x by new { x.VType, x.VName, x.InvNo, x.InvDate, x.PlaceofSupply } into y
                               select new GSTR1Report
                               {
                                   VType = y.Key.VType,
                                   VName = y.Key.VName,
                                   InvNo = y.Key.InvNo,
                                   InvDate = y.Key.InvDate,
                                   PlaceofSupply = y.Key.PlaceofSupply,
                                   BusinessType = "CDN NOT FILED",
                                   TaxableValue = y.Sum(z => z.TaxableValue),
                                   CGST = y.Sum(z => z.CGST),
                                   SGST = y.Sum(z => z.SGST),
                                   IGST = y.Sum(z => z.IGST),
                                   Cess = y.Sum(z => z.Cess),
                                   sErrorLog = "Filed Date is not matched"
                               }).ToList();

            // Writes the not-filed note groups with their sErrorLog.
            foreach (GSTR1Report fetch in cdnprquery2)
            {
                DataRow d2in = r3b.NewRow();
                d2in["VType"] = fetch.VType;
                d2in["VName"] = fetch.VName;
                d2in["InvNo"] = fetch.InvNo;
                d2in["InvDate"] = fetch.InvDate;
                d2in["PlaceofSupply"] = fetch.PlaceofSupply;
                d2in["BusinessType"] = fetch.BusinessType;
                d2in["TaxableValue"] = fetch.TaxableValue;
                d2in["CGST"] = fetch.CGST;
                d2in["SGST"] = fetch.SGST;
                d2in["IGST"] = fetch.IGST;
                d2in["Cess"] = fetch.Cess;
                d2in["sErrorLog"] = fetch.sErrorLog;
                r3b.Rows.Add(d2in);
            }

            //------------------CDNR - FILED

            var cdnrpf = Conn.Gstr1CDNRCDNURInvoicesWithFilledDate().FindAll(x => x.Document == "DN-Purchase" || x.Document == "CN-Purchase");

            // Always reads the WithFilledDate note list under the plain "CDN" label. When the date
            // test chose this list, these groups repeat the first CDN section's rows.
            var cdnprquery3 = (from x in cdnrpf
                               group x by new { x.VType, x.VName, x.InvNo, x.InvDate, x.PlaceofSupply } into y
                               select new GSTR1Report
                               {
                                   VType = y.Key.VType,
                                   VName = y.Key.VName,
                                   InvNo = y.Key.InvNo,
                                   InvDate = y.Key.InvDate,
                                   PlaceofSupply = y.Key.PlaceofSupply,
                                   BusinessType = "CDN",
                                   TaxableValue = y.Sum(z => z.TaxableValue),
                                   CGST = y.Sum(z => z.CGST),
                                   SGST = y.Sum(z => z.SGST),
                                   IGST = y.Sum(z => z.IGST),
                                   Cess = y.Sum(z => z.Cess)
                               }).ToList();

            // The final section; its rows end the table, and Fill returns with all sections
            // appended to r3b.
            foreach (GSTR1Report fetch in cdnprquery3)
            {
                DataRow d2in = r3b.NewRow();
                d2in["VType"] = fetch.VType;
                d2in["VName"] = fetch.VName;
                d2in["InvNo"] = fetch.InvNo;
                d2in["InvDate"] = fetch.InvDate;
                d2in["PlaceofSupply"] = fetch.PlaceofSupply;
                d2in["BusinessType"] = fetch.BusinessType;
                d2in["TaxableValue"] = fetch.TaxableValue;
                d2in["CGST"] = fetch.CGST;
                d2in["SGST"] = fetch.SGST;
                d2in["IGST"] = fetch.IGST;
                d2in["Cess"] = fetch.Cess;
                d2in["sErrorLog"] = fetch.sErrorLog;
                r3b.Rows.Add(d2in);
            }
        }
    }
}
