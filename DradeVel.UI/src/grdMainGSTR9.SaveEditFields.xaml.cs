/*
 * Collects the amounts a user has entered in the grdMainGSTR9 return grids and passes them to the
 * business layer in a single save. SaveEditFields first checks the year and the date range. It
 * then walks the grids in a fixed order (tables 4, 5, 6, 7, 8, 9, 10, 14, 15, 16 and 19) and turns
 * the chosen DGVGSTR9 rows into GSTR9Data rows, each keyed by table and row. Next it stamps the
 * year and dates on every row and hands the whole list to objBLG9.SaveGSTR9Data. It shares state
 * with the rest of the partial class: the grids, the year box, the date pickers, iCompId, objBLG9,
 * sError and bEdited.
 */
using FControls;
using Focus.GSTN;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using DradeVel.BL;
using DradeVel.DataStructs;
using Focus.Common.DataStructs;
using System.Windows.Threading;
using Newtonsoft.Json.Linq;
using Focus.Transactions.UI;
using Focus.Transactions.DataStructs;

namespace DradeVel.UI
{
    /// <summary>
    /// Interaction logic for grdMainGSTR9.xaml
    /// </summary>
    public partial class grdMainGSTR9 : Grid
    {
        /// <summary>
        /// Validates the year and date range, collects the entered amounts from each return table
        /// into GSTR9Data rows and saves them for iCompId under "GSTR9". Returns false when
        /// validation fails, when the save reports an error message, or when an exception is
        /// caught. Otherwise it returns true.
        /// </summary>
        private bool SaveEditFields()
        {
            // Everything below runs inside this try: the checks, every grid read, the save call
            // and the dialogs. Any exception from a cast, a conversion or the business layer
            // therefore ends in the catch at the bottom. The save call comes only after all grids
            // are read, so an exception during collection means nothing is saved.
            try
            {
                // The wait cursor lasts only for this using block. Disposal restores it on every
                // exit path, including the early returns and a thrown exception.
                using (new OverrideCursor(Cursors.Wait))
                {
                    // A year is required because every saved row is stamped with fcboYear.Text
                    // further down.
                    if (fcboYear.SelectedIndex == -1)
                    {
                        // The dialog is modal, so the method waits here until the user closes it,
                        // and only then moves focus to the year box.
                        FMessageBox.Show("Year selection is mandatory.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                        fcboYear.Focus();
                        // This return happens before any grid is read, so nothing is collected or
                        // saved and bEdited keeps its current value.
                        return false;
                    }
                    else if(fdtpToDate.Date < fdtpFromDate.Date)
                    {
                        // Only a strictly earlier To Date is rejected, so equal dates pass. For
                        // example, From 10 and To 10 is a valid one-day range, while From 10 and
                        // To 9 ends up here.
                        FMessageBox.Show("To Date can't be less than From Date", "Elvavio", MessageBoxButton.OK, MessageBoxImage.Error);
                        // From Date is moved to To Date so that the next save attempt starts from
                        // a valid range. Focus goes to To Date so the user can correct it.
                        fdtpFromDate.Date = fdtpToDate.Date;
                        fdtpToDate.Focus();
                        // As with the year check, this exit saves nothing and leaves bEdited as it
                        // was, even though From Date has already been changed on screen.
                        return false;
                    }
                    // This list collects the rows from all tables. Each row's SNO key is the table
                    // number, a dot and the row's letter, for example "4.K".
                    List<GSTR9Data> SDetails = new List<GSTR9Data>();

                    // An empty grid is skipped. When the grid has items, its ItemsSource is
                    // expected to be a List<DGVGSTR9>, because the cast below depends on it.
                    if (dgPTII4.Items.Count > 0)
                    {
                        // The cast gives the grid's own list object rather than a copy. This
                        // method only reads from it and never adds, removes or changes rows. A
                        // source of any other type throws InvalidCastException, which the outer
                        // catch turns into an error dialog and a false return.
                        List<DGVGSTR9> d1Data = (List<DGVGSTR9>)dgPTII4.ItemsSource;

                        // Items.Count above counts what the grid shows, while this checks the list
                        // itself. Both must be non-zero before any row of table 4 is looked at.
                        if (d1Data.Count > 0)
                        {
                            // Only rows K and L of table 4 are saved. All other rows of this grid
                            // are ignored.
                            List<DGVGSTR9> DTD1S = d1Data.Where(x => x.SNO == "K" || x.SNO == "L").ToList();
                            // When neither K nor L is present, the filtered list is empty and
                            // table 4 adds no rows at all.
                            if (DTD1S.Count > 0)
                            {
                                // Rows are visited in grid order. If two rows share an SNO, both
                                // pass the filter and both are added under the same key, for
                                // example two rows keyed "4.K". Nothing here removes such
                                // duplicates.
                                foreach (DGVGSTR9 itm in DTD1S)
                                {
                                    // These locals are declared inside the loop, so every row
                                    // starts from 0.00. No amount from a previous row can carry
                                    // over when a field is blank or rejected.
                                    string strnos2 = string.Empty; decimal m_inxntxval_dec = 0.00M; decimal m_inxntxval_cgst_dec = 0.00M; decimal m_inxntxval_sgst_dec = 0.00M; decimal m_inxntxval_igst_dec = 0.00M; decimal m_inxntxval_cess_dec = 0.00M;

                                    // The key for a row is built from its SNO, so SNO "K" gives
                                    // "4.K".
                                    strnos2 = "4." + itm.SNO;

                                    // Every amount in this method follows the same rule. A null or
                                    // blank value stays 0. Text that does not parse stays 0. A
                                    // value that parses as zero or negative also stays 0. Only a
                                    // positive value is kept. For example, "12.50" is kept as
                                    // 12.50, while "-5" and "abc" both become 0.
                                    if (!string.IsNullOrWhiteSpace(System.Convert.ToString(itm.TaxableValue)))
                                    {
                                        // TryParse always writes its out parameter, so the 0
                                        // assigned here has no effect on the result.
                                        decimal dcTaxableValue; dcTaxableValue = 0;

                                        // TryParse acts only as the gate here. The stored value
                                        // comes from converting the original value a second time
                                        // with Convert.ToDecimal.
                                        if (decimal.TryParse(Convert.ToString(itm.TaxableValue), out dcTaxableValue))
                                            if (dcTaxableValue > 0) { m_inxntxval_dec = Convert.ToDecimal(itm.TaxableValue); }
                                    }
                                    // Each amount is gated on its own. Bad CGST text leaves only
                                    // CGST at 0 and does not stop SGST, IGST or Cess from being
                                    // kept.
                                    if (!string.IsNullOrWhiteSpace(System.Convert.ToString(itm.CGST)))
                                    {
                                        decimal dcCGST; dcCGST = 0;

                                        // decimal.TryParse uses the current culture and the Number
                                        // style. Under an English culture, text with a thousands
                                        // separator such as "1,250.75" is accepted. Exponent text
                                        // such as "1e3" is rejected, so the amount stays 0.
                                        if (decimal.TryParse(Convert.ToString(itm.CGST), out dcCGST))
                                            if (dcCGST > 0) { m_inxntxval_cgst_dec = Convert.ToDecimal(itm.CGST); }
                                    }
                                    // SGST passes through the same gate. For example, "0" parses
                                    // as zero, fails the positive test, and SGST stays 0.00.
                                    if (!string.IsNullOrWhiteSpace(System.Convert.ToString(itm.SGST)))
                                    {
                                        decimal dcSGST; dcSGST = 0;

                                        if (decimal.TryParse(Convert.ToString(itm.SGST), out dcSGST))
                                            if (dcSGST > 0) { m_inxntxval_sgst_dec = Convert.ToDecimal(itm.SGST); }
                                    }
                                    // IGST is read the same way. A value of only spaces is caught
                                    // by IsNullOrWhiteSpace before any parse is tried.
                                    if (!string.IsNullOrWhiteSpace(System.Convert.ToString(itm.IGST)))
                                    {
                                        decimal dcIGST; dcIGST = 0;

                                        if (decimal.TryParse(Convert.ToString(itm.IGST), out dcIGST))
                                            if (dcIGST > 0) { m_inxntxval_igst_dec = Convert.ToDecimal(itm.IGST); }
                                    }
                                    // Cess is the last of the four tax amounts for table 4 and
                                    // follows the same positive-only rule.
                                    if (!string.IsNullOrWhiteSpace(System.Convert.ToString(itm.Cess)))
                                    {
                                        decimal dcCess; dcCess = 0;

                                        // The gate and the stored value both come from itm.Cess.
                                        // Convert.ToDecimal also parses strings with the current
                                        // culture, so a string that passes TryParse gives the same
                                        // number when converted again.
                                        if (decimal.TryParse(Convert.ToString(itm.Cess), out dcCess))
                                            if (dcCess > 0) { m_inxntxval_cess_dec = Convert.ToDecimal(itm.Cess); }
                                    }

                                    // One row is added for each selected grid row, even when all
                                    // of its amounts are 0.
                                    SDetails.Add(new GSTR9Data()
                                    {
                                        SNO = strnos2,
                                        TaxableValue = m_inxntxval_dec,
                                        CGST = m_inxntxval_cgst_dec,
                                        SGST = m_inxntxval_sgst_dec,
                                        IGST = m_inxntxval_igst_dec,
                                        Cess = m_inxntxval_cess_dec

                                    });

                                }
                            }
                        }
                    }

                    // Table 5 is read like table 4: the same empty-grid skip, ItemsSource cast and
                    // per-amount gate. Its rows are appended after those of table 4.
                    if (dgPTII5.Items.Count > 0)
                    {
                        // If the cast fails here, table 4's rows have already been collected, but
                        // they are dropped too, because the exception skips the save.
                        List<DGVGSTR9> d2Data = (List<DGVGSTR9>)dgPTII5.ItemsSource;

                        // An empty list adds nothing for table 5, and collection goes on with
                        // table 6.
                        if (d2Data.Count > 0)

                        {
                            // Only rows J and K of table 5 are saved.
                            List<DGVGSTR9> DTD2S = d2Data.Where(x => x.SNO == "J" || x.SNO == "K").ToList();
                            // If neither J nor K is present, table 5 adds no rows.
                            if (DTD2S.Count > 0)
                            {
                                // Duplicate J or K rows each become their own GSTR9Data row with
                                // the same key.
                                foreach (DGVGSTR9 itm in DTD2S)
                                {

                                    // As in table 4, each row gets fresh zeroed locals, which
                                    // keeps every row's amounts independent.
                                    string strnos4 = string.Empty; decimal m_inxntxval_dec = 0.00M; decimal m_inxntxval_cgst_dec = 0.00M; decimal m_inxntxval_sgst_dec = 0.00M; decimal m_inxntxval_igst_dec = 0.00M; decimal m_inxntxval_cess_dec = 0.00M;

                                    // The key is "5." followed by the SNO, for example "5.J".
                                    strnos4 = "5." + itm.SNO;

                                    // The taxable value for table 5 follows the same rule. For
                                    // example, "2500" is kept as 2500, while "-2500" is stored as
                                    // 0.
                                    if (!string.IsNullOrWhiteSpace(System.Convert.ToString(itm.TaxableValue)))
                                    {
                                        decimal dcTaxableValue; dcTaxableValue = 0;

                                        if (decimal.TryParse(Convert.ToString(itm.TaxableValue), out dcTaxableValue))
                                            if (dcTaxableValue > 0) { m_inxntxval_dec = Convert.ToDecimal(itm.TaxableValue); }
                                    }
                                    // CGST for table 5 is read independently of the other amounts,
                                    // so a rejected CGST does not affect them.
                                    if (!string.IsNullOrWhiteSpace(System.Convert.ToString(itm.CGST)))
                                    {
                                        decimal dcCGST; dcCGST = 0;

                                        if (decimal.TryParse(Convert.ToString(itm.CGST), out dcCGST))
                                            if (dcCGST > 0) { m_inxntxval_cgst_dec = Convert.ToDecimal(itm.CGST); }
                                    }
                                    // SGST for table 5. A blank cell leaves 0.00 without any parse
                                    // attempt.
                                    if (!string.IsNullOrWhiteSpace(System.Convert.ToString(itm.SGST)))
                                    {
                                        decimal dcSGST; dcSGST = 0;

                                        if (decimal.TryParse(Convert.ToString(itm.SGST), out dcSGST))
                                            if (dcSGST > 0) { m_inxntxval_sgst_dec = Convert.ToDecimal(itm.SGST); }
                                    }
                                    // IGST for table 5. A non-numeric entry such as "n/a" fails
                                    // TryParse and leaves 0.00.
                                    if (!string.IsNullOrWhiteSpace(System.Convert.ToString(itm.IGST)))
                                    {
                                        decimal dcIGST; dcIGST = 0;

                                        if (decimal.TryParse(Convert.ToString(itm.IGST), out dcIGST))
                                            if (dcIGST > 0) { m_inxntxval_igst_dec = Convert.ToDecimal(itm.IGST); }
                                    }
                                    // Cess for table 5. Zero or negative text is stored as 0.00.
                                    if (!string.IsNullOrWhiteSpace(System.Convert.ToString(itm.Cess)))
                                    {
                                        decimal dcCess; dcCess = 0;

                                        if (decimal.TryParse(Convert.ToString(itm.Cess), out dcCess))
                                            if (dcCess > 0) { m_inxntxval_cess_dec = Convert.ToDecimal(itm.Cess); }
                                    }
                                    // The row is added whether or not any amount was kept, so an
                                    // untouched J row still reaches the save with every amount 0.
                                    SDetails.Add(new GSTR9Data()
                                    {
                                        SNO = strnos4,
                                        TaxableValue = m_inxntxval_dec,
                                        CGST = m_inxntxval_cgst_dec,
                                        SGST = m_inxntxval_sgst_dec,
                                        IGST = m_inxntxval_igst_dec,
                                        Cess = m_inxntxval_cess_dec

                                    });

                                }
                            }
                        }
                    }

                    // Table 6 uses the same skip and cast, but its rows are saved without a
                    // taxable value.
                    if (dgPTIII6.Items.Count > 0)
                    {
                        // The name d3Data is reused in several later blocks. Each declaration
                        // lives only inside its own if block, so the lists never mix.
                        List<DGVGSTR9> d3Data = (List<DGVGSTR9>)dgPTIII6.ItemsSource;

                        // An empty table 6 list adds nothing, and collection moves on to table 7.
                        if (d3Data.Count > 0)

                        {
                            // Only rows A, G, H, K, L and M of table 6 are saved.
                            List<DGVGSTR9> DTD3S = d3Data.Where(x => x.SNO == "A" || x.SNO == "G" || x.SNO == "H" || x.SNO == "K" || x.SNO == "L" || x.SNO == "M").ToList();
                            // When none of the six chosen letters is present, table 6 adds no
                            // rows.
                            if (DTD3S.Count > 0)
                            {
                                // Rows are added in grid order, not in the order the letters
                                // appear in the filter.
                                foreach (DGVGSTR9 itm in DTD3S)
                                {

                                    // Table 6 carries no taxable value, so only the four tax
                                    // amounts are read.
                                    string strnos6 = string.Empty; decimal m_inxntxval_cgst_dec = 0.00M; decimal m_inxntxval_sgst_dec = 0.00M; decimal m_inxntxval_igst_dec = 0.00M; decimal m_inxntxval_cess_dec = 0.00M;

                                    // For example, SNO "H" gives the key "6.H".
                                    strnos6 = "6." + itm.SNO;

                                    // Only CGST, SGST, IGST and Cess are read for table 6.
                                    // itm.TaxableValue is never looked at here, even if the grid
                                    // holds a value for it.
                                    if (!string.IsNullOrWhiteSpace(System.Convert.ToString(itm.CGST)))
                                    {
                                        // 0.00M and 0 are the same decimal value for the
                                        // comparison that follows, so this block behaves exactly
                                        // like those in tables 4 and 5.
                                        decimal dcCGST; dcCGST = 0.00M;

                                        if (decimal.TryParse(Convert.ToString(itm.CGST), out dcCGST))
                                            if (dcCGST > 0.00M) { m_inxntxval_cgst_dec = Convert.ToDecimal(itm.CGST); }
                                    }
                                    // SGST for table 6. Text that does not parse leaves 0.00.
                                    if (!string.IsNullOrWhiteSpace(System.Convert.ToString(itm.SGST)))
                                    {
                                        decimal dcSGST; dcSGST = 0.00M;

                                        if (decimal.TryParse(Convert.ToString(itm.SGST), out dcSGST))
                                            if (dcSGST > 0.00M) { m_inxntxval_sgst_dec = Convert.ToDecimal(itm.SGST); }
                                    }
                                    // IGST for table 6. For example, "150.5" is kept as 150.5.
                                    if (!string.IsNullOrWhiteSpace(System.Convert.ToString(itm.IGST)))
                                    {
                                        decimal dcIGST; dcIGST = 0.00M;

                                        if (decimal.TryParse(Convert.ToString(itm.IGST), out dcIGST))
                                            if (dcIGST > 0.00M) { m_inxntxval_igst_dec = Convert.ToDecimal(itm.IGST); }
                                    }
                                    // Cess for table 6. Zero or negative entries are stored as
                                    // 0.00.
                                    if (!string.IsNullOrWhiteSpace(System.Convert.ToString(itm.Cess)))
                                    {
                                        decimal dcCess; dcCess = 0.00M;

                                        if (decimal.TryParse(Convert.ToString(itm.Cess), out dcCess))
                                            if (dcCess > 0.00M) { m_inxntxval_cess_dec = Convert.ToDecimal(itm.Cess); }
                                    }

                                    // TaxableValue is not set, so it keeps the default value of
                                    // GSTR9Data.
                                    SDetails.Add(new GSTR9Data()
                                    {
                                        SNO = strnos6,
                                        CGST = m_inxntxval_cgst_dec,
                                        SGST = m_inxntxval_sgst_dec,
                                        IGST = m_inxntxval_igst_dec,
                                        Cess = m_inxntxval_cess_dec

                                    });

                                }
                            }
                        }
                    }

                    // Table 7 repeats the table 6 pattern, with its own letter filter and the "7."
                    // prefix.
                    if (dgPTIII7.Items.Count > 0)
                    {
                        // This d3Data is a separate local from the one in table 6 and holds table
                        // 7's list.
                        List<DGVGSTR9> d3Data = (List<DGVGSTR9>)dgPTIII7.ItemsSource;

                        // An empty table 7 list adds nothing.
                        if (d3Data.Count > 0)

                        {
                            // Only rows B, C, F, G and H of table 7 are saved.
                            List<DGVGSTR9> DTD3S = d3Data.Where(x => x.SNO == "B" || x.SNO == "C" || x.SNO == "F" || x.SNO == "G" || x.SNO == "H").ToList();
                            // If none of the letters B, C, F, G or H is present, table 7 adds no
                            // rows.
                            if (DTD3S.Count > 0)
                            {
                                // Each matching row, duplicates included, becomes one saved row.
                                foreach (DGVGSTR9 itm in DTD3S)
                                {

                                    // Only the four tax amounts are tracked for table 7, so any
                                    // taxable value in the grid is not saved.
                                    string strnos7 = string.Empty; decimal m_inxntxval_cgst_dec = 0.00M; decimal m_inxntxval_sgst_dec = 0.00M; decimal m_inxntxval_igst_dec = 0.00M; decimal m_inxntxval_cess_dec = 0.00M;

                                    // For example, SNO "F" gives the key "7.F".
                                    strnos7 = "7." + itm.SNO;

                                    // CGST for table 7, under the same positive-only rule.
                                    if (!string.IsNullOrWhiteSpace(System.Convert.ToString(itm.CGST)))
                                    {
                                        decimal dcCGST; dcCGST = 0.00M;

                                        if (decimal.TryParse(Convert.ToString(itm.CGST), out dcCGST))
                                            if (dcCGST > 0.00M) { m_inxntxval_cgst_dec = Convert.ToDecimal(itm.CGST); }
                                    }
                                    // SGST for table 7. A rejected value leaves only this amount
                                    // at 0.
                                    if (!string.IsNullOrWhiteSpace(System.Convert.ToString(itm.SGST)))
                                    {
                                        decimal dcSGST; dcSGST = 0.00M;

                                        if (decimal.TryParse(Convert.ToString(itm.SGST), out dcSGST))
                                            if (dcSGST > 0.00M) { m_inxntxval_sgst_dec = Convert.ToDecimal(itm.SGST); }
                                    }
                                    // IGST for table 7. For example, "-40" becomes 0.00.
                                    if (!string.IsNullOrWhiteSpace(System.Convert.ToString(itm.IGST)))
                                    {
                                        decimal dcIGST; dcIGST = 0.00M;

                                        if (decimal.TryParse(Convert.ToString(itm.IGST), out dcIGST))
                                            if (dcIGST > 0.00M) { m_inxntxval_igst_dec = Convert.ToDecimal(itm.IGST); }
                                    }
                                    // Cess for table 7. Blank text skips parsing entirely.
                                    if (!string.IsNullOrWhiteSpace(System.Convert.ToString(itm.Cess)))
                                    {
                                        decimal dcCess; dcCess = 0.00M;

                                        if (decimal.TryParse(Convert.ToString(itm.Cess), out dcCess))
                                            if (dcCess > 0.00M) { m_inxntxval_cess_dec = Convert.ToDecimal(itm.Cess); }
                                    }

                                    // As with table 6, TaxableValue is left at the default value
                                    // of GSTR9Data.
                                    SDetails.Add(new GSTR9Data()
                                    {
                                        SNO = strnos7,
                                        CGST = m_inxntxval_cgst_dec,
                                        SGST = m_inxntxval_sgst_dec,
                                        IGST = m_inxntxval_igst_dec,
                                        Cess = m_inxntxval_cess_dec

                                    });

                                }
                            }
                        }
                    }

                    // Table 8 also saves only the four tax amounts, but it chooses rows by
                    // exclusion.
                    if (dgPTIII8.Items.Count > 0)
                    {
                        // This d3Data holds table 8's list and is separate from the earlier ones.
                        List<DGVGSTR9> d3Data = (List<DGVGSTR9>)dgPTIII8.ItemsSource;

                        // An empty table 8 list adds nothing.
                        if (d3Data.Count > 0)

                        {
                            // This filter works the other way from the earlier ones. Every row of
                            // table 8 is saved except G and K.
                            List<DGVGSTR9> DTD3S = d3Data.Where(x => x.SNO != "G" && x.SNO != "K").ToList();
                            // A row whose SNO is null or empty also passes the exclusion filter,
                            // since it is neither G nor K. Its key is then just "8.", because
                            // concatenating a null string adds nothing.
                            if (DTD3S.Count > 0)
                            {
                                // Rows are added in grid order, so table 8's keys follow the
                                // grid's sequence.
                                foreach (DGVGSTR9 itm in DTD3S)
                                {

                                    // Zeroed locals per row, as in the other tables.
                                    string strnos8 = string.Empty; decimal m_inxntxval_cgst_dec = 0.00M; decimal m_inxntxval_sgst_dec = 0.00M; decimal m_inxntxval_igst_dec = 0.00M; decimal m_inxntxval_cess_dec = 0.00M;

                                    // For example, SNO "C" gives "8.C".
                                    strnos8 = "8." + itm.SNO;

                                    // CGST for table 8, under the same positive-only rule.
                                    if (!string.IsNullOrWhiteSpace(System.Convert.ToString(itm.CGST)))
                                    {
                                        decimal dcCGST; dcCGST = 0.00M;

                                        if (decimal.TryParse(Convert.ToString(itm.CGST), out dcCGST))
                                            if (dcCGST > 0.00M) { m_inxntxval_cgst_dec = Convert.ToDecimal(itm.CGST); }
                                    }
                                    // SGST for table 8. Text that does not parse stays 0.00.
                                    if (!string.IsNullOrWhiteSpace(System.Convert.ToString(itm.SGST)))
                                    {
                                        decimal dcSGST; dcSGST = 0.00M;

                                        if (decimal.TryParse(Convert.ToString(itm.SGST), out dcSGST))
                                            if (dcSGST > 0.00M) { m_inxntxval_sgst_dec = Convert.ToDecimal(itm.SGST); }
                                    }
                                    // IGST for table 8. For example, "300" is kept as 300.
                                    if (!string.IsNullOrWhiteSpace(System.Convert.ToString(itm.IGST)))
                                    {
                                        decimal dcIGST; dcIGST = 0.00M;

                                        if (decimal.TryParse(Convert.ToString(itm.IGST), out dcIGST))
                                            if (dcIGST > 0.00M) { m_inxntxval_igst_dec = Convert.ToDecimal(itm.IGST); }
                                    }
                                    // Cess for table 8. Zero or negative values are stored as
                                    // 0.00.
                                    if (!string.IsNullOrWhiteSpace(System.Convert.ToString(itm.Cess)))
                                    {
                                        decimal dcCess; dcCess = 0.00M;

                                        if (decimal.TryParse(Convert.ToString(itm.Cess), out dcCess))
                                            if (dcCess > 0.00M) { m_inxntxval_cess_dec = Convert.ToDecimal(itm.Cess); }
                                    }

                                    // Every table 8 row other than G and K is added, even when all
                                    // four amounts end up 0.
                                    SDetails.Add(new GSTR9Data()
                                    {
                                        SNO = strnos8,
                                        CGST = m_inxntxval_cgst_dec,
                                        SGST = m_inxntxval_sgst_dec,
                                        IGST = m_inxntxval_igst_dec,
                                        Cess = m_inxntxval_cess_dec

                                    });

                                }
                            }
                        }
                    }

                    // Table 9 is the first grid read without any SNO filter.
                    if (dgPTIV9.Items.Count > 0)
                    {
                        // The same ItemsSource cast applies, and a list of another type ends in
                        // the catch.
                        List<DGVGSTR9> d4Data = (List<DGVGSTR9>)dgPTIV9.ItemsSource;

                        // An empty table 9 list adds nothing.
                        if (d4Data.Count > 0)

                        {
                            // Every row of table 9 is saved, with no SNO filter. The rows carry
                            // TaxPayable and Paidthroughcash in addition to the four tax amounts.
                            foreach (DGVGSTR9 itm in d4Data)
                            {

                                // Six amounts are tracked for each table 9 row: TaxPayable,
                                // Paidthroughcash and the four tax amounts. All of them start at
                                // 0.00.
                                string strnos9 = string.Empty; decimal m_inxntxval_TaxPayable_dec = 0.00M; decimal m_inxntxval_Paidthroughcash_dec = 0.00M; decimal m_inxntxval_cgst_dec = 0.00M; decimal m_inxntxval_sgst_dec = 0.00M; decimal m_inxntxval_igst_dec = 0.00M; decimal m_inxntxval_cess_dec = 0.00M;

                                // For example, a row with SNO "B" is keyed "9.B".
                                strnos9 = "9." + itm.SNO;

                                // TaxPayable uses the same gate. For example, "980.40" is kept,
                                // while "0.00" is stored as 0.
                                if (!string.IsNullOrWhiteSpace(System.Convert.ToString(itm.TaxPayable)))
                                {
                                    decimal dcTaxPayable; dcTaxPayable = 0.00M;

                                    if (decimal.TryParse(Convert.ToString(itm.TaxPayable), out dcTaxPayable))
                                        if (dcTaxPayable > 0.00M) { m_inxntxval_TaxPayable_dec = Convert.ToDecimal(itm.TaxPayable); }
                                }
                                // Paidthroughcash is read independently of TaxPayable. Nothing
                                // here compares the two, so each is stored as entered once it
                                // passes the gate.
                                if (!string.IsNullOrWhiteSpace(System.Convert.ToString(itm.Paidthroughcash)))
                                {
                                    decimal dcPaidthroughcash; dcPaidthroughcash = 0.00M;

                                    if (decimal.TryParse(Convert.ToString(itm.Paidthroughcash), out dcPaidthroughcash))
                                        if (dcPaidthroughcash > 0.00M) { m_inxntxval_Paidthroughcash_dec = Convert.ToDecimal(itm.Paidthroughcash); }
                                }
                                // CGST for table 9, under the same rule.
                                if (!string.IsNullOrWhiteSpace(System.Convert.ToString(itm.CGST)))
                                {
                                    decimal dcCGST; dcCGST = 0.00M;

                                    if (decimal.TryParse(Convert.ToString(itm.CGST), out dcCGST))
                                        if (dcCGST > 0.00M) { m_inxntxval_cgst_dec = Convert.ToDecimal(itm.CGST); }
                                }
                                // SGST for table 9. Blank text leaves 0.00.
                                if (!string.IsNullOrWhiteSpace(System.Convert.ToString(itm.SGST)))
                                {
                                    decimal dcSGST; dcSGST = 0.00M;

                                    if (decimal.TryParse(Convert.ToString(itm.SGST), out dcSGST))
                                        if (dcSGST > 0.00M) { m_inxntxval_sgst_dec = Convert.ToDecimal(itm.SGST); }
                                }
                                // IGST for table 9. Text that does not parse leaves 0.00.
                                if (!string.IsNullOrWhiteSpace(System.Convert.ToString(itm.IGST)))
                                {
                                    decimal dcIGST; dcIGST = 0.00M;

                                    if (decimal.TryParse(Convert.ToString(itm.IGST), out dcIGST))
                                        if (dcIGST > 0.00M) { m_inxntxval_igst_dec = Convert.ToDecimal(itm.IGST); }
                                }
                                // Cess for table 9. Negative text becomes 0.00.
                                if (!string.IsNullOrWhiteSpace(System.Convert.ToString(itm.Cess)))
                                {
                                    decimal dcCess; dcCess = 0.00M;

                                    if (decimal.TryParse(Convert.ToString(itm.Cess), out dcCess))
                                        if (dcCess > 0.00M) { m_inxntxval_cess_dec = Convert.ToDecimal(itm.Cess); }
                                }

                                // TaxableValue, Payable, Paid and the table 15 fields are not set
                                // here, so they keep the default values of GSTR9Data.
                                SDetails.Add(new GSTR9Data()
                                {
                                    SNO = strnos9,
                                    TaxPayable = m_inxntxval_TaxPayable_dec,
                                    Paidthroughcash = m_inxntxval_Paidthroughcash_dec,
                                    CGST = m_inxntxval_cgst_dec,
                                    SGST = m_inxntxval_sgst_dec,
                                    IGST = m_inxntxval_igst_dec,
                                    Cess = m_inxntxval_cess_dec

                                });

                            }
                        }
                    }

                    // Table 10 saves every row, but unlike the earlier tables it builds keys from
                    // a counter rather than from SNO.
                    if (dgPTV10.Items.Count > 0)
                    {
                        // The same cast rules apply to table 10's ItemsSource.
                        List<DGVGSTR9> d3Data = (List<DGVGSTR9>)dgPTV10.ItemsSource;

                        // An empty table 10 list adds nothing, and its counter is never used.
                        if (d3Data.Count > 0)

                        {
                            // This counter restarts at 0 for table 10. Rows are numbered by their
                            // position in the grid, not by their SNO.
                            int TSno = 0;

                            // Keys depend on position, so the order of this loop matters. Every
                            // row still uses up a number, including rows whose amounts are all
                            // blank.
                            foreach (DGVGSTR9 itm in d3Data)
                            {

                                // Zeroed locals per row, covering taxable value and the four tax
                                // amounts.
                                string strnos10 = string.Empty; decimal m_inxntxval_dec = 0.00M; decimal m_inxntxval_cgst_dec = 0.00M; decimal m_inxntxval_sgst_dec = 0.00M; decimal m_inxntxval_igst_dec = 0.00M; decimal m_inxntxval_cess_dec = 0.00M;

                                // The counter is raised before the key is built, so the first row
                                // gets 1 rather than 0.
                                TSno = TSno + 1;

                                // The key comes from the row's position, passed through
                                // BussinessEntities.IntToLetters. The first row uses 1, the second
                                // uses 2, and so on. Reordering the grid rows therefore changes
                                // which key each amount is saved under.
                                strnos10 = "10." + BussinessEntities.IntToLetters(TSno);

                                // TaxableValue is read for table 10 along with the four tax
                                // amounts, under the same positive-only rule.
                                if (!string.IsNullOrWhiteSpace(System.Convert.ToString(itm.TaxableValue)))
                                {
                                    decimal dcTaxableValue; dcTaxableValue = 0.00M;

                                    if (decimal.TryParse(Convert.ToString(itm.TaxableValue), out dcTaxableValue))
                                        if (dcTaxableValue > 0.00M) { m_inxntxval_dec = Convert.ToDecimal(itm.TaxableValue); }
                                }
                                // CGST for table 10. For example, "18" is kept as 18.
                                if (!string.IsNullOrWhiteSpace(System.Convert.ToString(itm.CGST)))
                                {
                                    decimal dcCGST; dcCGST = 0.00M;

                                    if (decimal.TryParse(Convert.ToString(itm.CGST), out dcCGST))
                                        if (dcCGST > 0.00M) { m_inxntxval_cgst_dec = Convert.ToDecimal(itm.CGST); }
                                }
                                // SGST for table 10. Rejected text leaves 0.00.
                                if (!string.IsNullOrWhiteSpace(System.Convert.ToString(itm.SGST)))
                                {
                                    decimal dcSGST; dcSGST = 0.00M;

                                    if (decimal.TryParse(Convert.ToString(itm.SGST), out dcSGST))
                                        if (dcSGST > 0.00M) { m_inxntxval_sgst_dec = Convert.ToDecimal(itm.SGST); }
                                }
                                // IGST for table 10. Blank cells are skipped before parsing.
                                if (!string.IsNullOrWhiteSpace(System.Convert.ToString(itm.IGST)))
                                {
                                    decimal dcIGST; dcIGST = 0.00M;

                                    if (decimal.TryParse(Convert.ToString(itm.IGST), out dcIGST))
                                        if (dcIGST > 0.00M) { m_inxntxval_igst_dec = Convert.ToDecimal(itm.IGST); }
                                }
                                // Cess for table 10. Zero or negative values are stored as 0.00.
                                if (!string.IsNullOrWhiteSpace(System.Convert.ToString(itm.Cess)))
                                {
                                    decimal dcCess; dcCess = 0.00M;

                                    if (decimal.TryParse(Convert.ToString(itm.Cess), out dcCess))
                                        if (dcCess > 0.00M) { m_inxntxval_cess_dec = Convert.ToDecimal(itm.Cess); }
                                }

                                // The key saved here depends only on position. itm.SNO is not
                                // stored anywhere for table 10.
                                SDetails.Add(new GSTR9Data()
                                {
                                    SNO = strnos10,
                                    TaxableValue = m_inxntxval_dec,
                                    CGST = m_inxntxval_cgst_dec,
                                    SGST = m_inxntxval_sgst_dec,
                                    IGST = m_inxntxval_igst_dec,
                                    Cess = m_inxntxval_cess_dec
                                });

                            }
                        }
                    }

                    // Table 14 also saves every row and numbers them by position.
                    if (dgPTV14.Items.Count > 0)
                    {
                        // The same cast rules apply to table 14's ItemsSource.
                        List<DGVGSTR9> d3Data = (List<DGVGSTR9>)dgPTV14.ItemsSource;

                        // An empty table 14 list adds nothing.
                        if (d3Data.Count > 0)

                        {
                            // Table 14 has its own counter, so its numbering also starts again at
                            // 1.
                            int TSno = 0;

                            // Every row uses up a number in grid order, whatever its contents.
                            foreach (DGVGSTR9 itm in d3Data)
                            {

                                // Only Payable and Paid are tracked for table 14.
                                string strnos14 = string.Empty; decimal m_inxntxval_Payable_dec = 0.00M; decimal m_inxntxval_Paid_dec = 0.00M;

                                // Incrementing first again means the third row uses 3.
                                TSno = TSno + 1;

                                // As in table 10, the key comes from the row's position and
                                // ignores itm.SNO.
                                strnos14 = "14." + BussinessEntities.IntToLetters(TSno);

                                // For example, Payable "4200" is kept as 4200, while "abc" fails
                                // TryParse and stays 0.00.
                                if (!string.IsNullOrWhiteSpace(System.Convert.ToString(itm.Payable)))
                                {
                                    decimal dcPayable; dcPayable = 0.00M;

                                    if (decimal.TryParse(Convert.ToString(itm.Payable), out dcPayable))
                                        if (dcPayable > 0.00M) { m_inxntxval_Payable_dec = Convert.ToDecimal(itm.Payable); }
                                }
                                // Paid is read on its own. Nothing here compares it with Payable.
                                if (!string.IsNullOrWhiteSpace(System.Convert.ToString(itm.Paid)))
                                {
                                    decimal dcPaid; dcPaid = 0.00M;

                                    if (decimal.TryParse(Convert.ToString(itm.Paid), out dcPaid))
                                        if (dcPaid > 0.00M) { m_inxntxval_Paid_dec = Convert.ToDecimal(itm.Paid); }
                                }
                               
                                // Table 14 rows carry only Payable and Paid. All other amounts
                                // keep the default values of GSTR9Data.
                                SDetails.Add(new GSTR9Data()
                                {
                                    SNO = strnos14,
                                    Payable = m_inxntxval_Payable_dec,
                                    Paid = m_inxntxval_Paid_dec

                                });

                            }
                        }
                    }

                    // Table 15 saves every row, keyed by its SNO.
                    if (dgPTVI15.Items.Count > 0)
                    {
                        // The same cast rules apply to table 15's ItemsSource.
                        List<DGVGSTR9> d3Data = (List<DGVGSTR9>)dgPTVI15.ItemsSource;

                        // An empty table 15 list adds nothing.
                        if (d3Data.Count > 0)

                        {
                            // Every row of table 15 is saved, keyed by its own SNO.
                            foreach (DGVGSTR9 itm in d3Data)
                            {

                                // Besides the tax amounts, table 15 carries Interest, Penalty and
                                // latefeeOthers. Each of these follows the same rule that keeps
                                // only positive values.
                                string strnos15 = string.Empty; decimal m_inxntxval_cgst_dec = 0.00M; decimal m_inxntxval_sgst_dec = 0.00M; decimal m_inxntxval_igst_dec = 0.00M; decimal m_inxntxval_cess_dec = 0.00M; decimal m_inxntxval_Interest_dec = 0.00M; decimal m_inxntxval_Penalty_dec = 0.00M; decimal m_inxntxval_latefeeOthers_dec = 0.00M;

                                // For example, SNO "C" becomes "15.C".
                                strnos15 = "15." + itm.SNO;

                                // CGST for table 15, under the same rule.
                                if (!string.IsNullOrWhiteSpace(System.Convert.ToString(itm.CGST)))
                                {
                                    decimal dcCGST; dcCGST = 0.00M;

                                    if (decimal.TryParse(Convert.ToString(itm.CGST), out dcCGST))
                                        if (dcCGST > 0.00M) { m_inxntxval_cgst_dec = Convert.ToDecimal(itm.CGST); }
                                }
                                // SGST for table 15. Text that does not parse leaves 0.00.
                                if (!string.IsNullOrWhiteSpace(System.Convert.ToString(itm.SGST)))
                                {
                                    decimal dcSGST; dcSGST = 0.00M;

                                    if (decimal.TryParse(Convert.ToString(itm.SGST), out dcSGST))
                                        if (dcSGST > 0.00M) { m_inxntxval_sgst_dec = Convert.ToDecimal(itm.SGST); }
                                }
                                // IGST for table 15. Blank text skips parsing.
                                if (!string.IsNullOrWhiteSpace(System.Convert.ToString(itm.IGST)))
                                {
                                    decimal dcIGST; dcIGST = 0.00M;

                                    if (decimal.TryParse(Convert.ToString(itm.IGST), out dcIGST))
                                        if (dcIGST > 0.00M) { m_inxntxval_igst_dec = Convert.ToDecimal(itm.IGST); }
                                }
                                // Cess for table 15. Negative values are stored as 0.00.
                                if (!string.IsNullOrWhiteSpace(System.Convert.ToString(itm.Cess)))
                                {
                                    decimal dcCess; dcCess = 0.00M;

                                    if (decimal.TryParse(Convert.ToString(itm.Cess), out dcCess))
                                        if (dcCess > 0.00M) { m_inxntxval_cess_dec = Convert.ToDecimal(itm.Cess); }
                                }
                                // For example, Interest "75.25" is kept, while "-75.25" becomes
                                // 0.00.
                                if (!string.IsNullOrWhiteSpace(System.Convert.ToString(itm.Interest)))
                                {
                                    decimal dcInterest; dcInterest = 0.00M;

                                    if (decimal.TryParse(Convert.ToString(itm.Interest), out dcInterest))
                                        if (dcInterest > 0.00M) { m_inxntxval_Interest_dec = Convert.ToDecimal(itm.Interest); }
                                }
                                // Penalty is read independently, so a rejected Interest does not
                                // affect it.
                                if (!string.IsNullOrWhiteSpace(System.Convert.ToString(itm.Penalty)))
                                {
                                    decimal dcPenalty; dcPenalty = 0.00M;

                                    if (decimal.TryParse(Convert.ToString(itm.Penalty), out dcPenalty))
                                        if (dcPenalty > 0.00M) { m_inxntxval_Penalty_dec = Convert.ToDecimal(itm.Penalty); }
                                }
                                // latefeeOthers is gated like the other amounts. The property name
                                // is used as it stands.
                                if (!string.IsNullOrWhiteSpace(System.Convert.ToString(itm.latefeeOthers)))
                                {
                                    decimal dclatefeeOthers; dclatefeeOthers = 0.00M;

                                    if (decimal.TryParse(Convert.ToString(itm.latefeeOthers), out dclatefeeOthers))
                                        if (dclatefeeOthers > 0.00M) { m_inxntxval_latefeeOthers_dec = Convert.ToDecimal(itm.latefeeOthers); }
                                }
                                // TaxableValue, TaxPayable, Paidthroughcash, Payable and Paid are
                                // not set for table 15, so they keep the default values of
                                // GSTR9Data.
                                SDetails.Add(new GSTR9Data()
                                {
                                    SNO = strnos15,
                                    CGST = m_inxntxval_cgst_dec,
                                    SGST = m_inxntxval_sgst_dec,
                                    IGST = m_inxntxval_igst_dec,
                                    Cess = m_inxntxval_cess_dec,
                                    Interest = m_inxntxval_Interest_dec,
                                    Penalty = m_inxntxval_Penalty_dec,
                                    latefeeOthers = m_inxntxval_latefeeOthers_dec

                                });

                            }
                        }
                    }

                    // Table 16 tracks the same amounts as tables 4, 5 and 10: taxable value plus
                    // the four tax amounts.
                    if (dgPTVI16.Items.Count > 0)
                    {
                        // The same cast rules apply to table 16's ItemsSource.
                        List<DGVGSTR9> d3Data = (List<DGVGSTR9>)dgPTVI16.ItemsSource;

                        // An empty table 16 list adds nothing.
                        if (d3Data.Count > 0)

                        {
                            // Every row of table 16 is saved, keyed by "16." and its SNO.
                            foreach (DGVGSTR9 itm in d3Data)
                            {

                                // Zeroed locals per row, so each row's amounts stand alone.
                                string strnos16 = string.Empty; decimal m_inxntxval_dec = 0.00M; decimal m_inxntxval_cgst_dec = 0.00M; decimal m_inxntxval_sgst_dec = 0.00M; decimal m_inxntxval_igst_dec = 0.00M; decimal m_inxntxval_cess_dec = 0.00M;

                                // For example, SNO "B" gives "16.B".
                                strnos16 = "16." + itm.SNO;

                                // Taxable value for table 16. For example, "5000" is kept as 5000.
                                if (!string.IsNullOrWhiteSpace(System.Convert.ToString(itm.TaxableValue)))
                                {
                                    decimal dcTaxableValue; dcTaxableValue = 0.00M;

                                    if (decimal.TryParse(Convert.ToString(itm.TaxableValue), out dcTaxableValue))
                                        if (dcTaxableValue > 0.00M) { m_inxntxval_dec = Convert.ToDecimal(itm.TaxableValue); }
                                }
                                // CGST for table 16, under the same rule.
                                if (!string.IsNullOrWhiteSpace(System.Convert.ToString(itm.CGST)))
                                {
                                    decimal dcCGST; dcCGST = 0.00M;

                                    if (decimal.TryParse(Convert.ToString(itm.CGST), out dcCGST))
                                        if (dcCGST > 0.00M) { m_inxntxval_cgst_dec = Convert.ToDecimal(itm.CGST); }
                                }
                                // SGST for table 16. Rejected text leaves 0.00.
                                if (!string.IsNullOrWhiteSpace(System.Convert.ToString(itm.SGST)))
                                {
                                    decimal dcSGST; dcSGST = 0.00M;

                                    if (decimal.TryParse(Convert.ToString(itm.SGST), out dcSGST))
                                        if (dcSGST > 0.00M) { m_inxntxval_sgst_dec = Convert.ToDecimal(itm.SGST); }
                                }
                                // IGST for table 16. Blank text skips parsing.
                                if (!string.IsNullOrWhiteSpace(System.Convert.ToString(itm.IGST)))
                                {
                                    decimal dcIGST; dcIGST = 0.00M;

                                    if (decimal.TryParse(Convert.ToString(itm.IGST), out dcIGST))
                                        if (dcIGST > 0.00M) { m_inxntxval_igst_dec = Convert.ToDecimal(itm.IGST); }
                                }
                                // Cess for table 16. Zero or negative values are stored as 0.00.
                                if (!string.IsNullOrWhiteSpace(System.Convert.ToString(itm.Cess)))
                                {
                                    decimal dcCess; dcCess = 0.00M;

                                    if (decimal.TryParse(Convert.ToString(itm.Cess), out dcCess))
                                        if (dcCess > 0.00M) { m_inxntxval_cess_dec = Convert.ToDecimal(itm.Cess); }
                                }
                                // Every table 16 row is added, even when all of its amounts are 0.
                                SDetails.Add(new GSTR9Data()
                                {
                                    SNO = strnos16,
                                    TaxableValue = m_inxntxval_dec,
                                    CGST = m_inxntxval_cgst_dec,
                                    SGST = m_inxntxval_sgst_dec,
                                    IGST = m_inxntxval_igst_dec,
                                    Cess = m_inxntxval_cess_dec

                                });

                            }
                        }
                    }

                    // Table 19 is the last grid read, and its rows are appended after those of
                    // table 16.
                    if (dgPTVI19.Items.Count > 0)
                    {
                        // The same cast rules apply to table 19's ItemsSource.
                        List<DGVGSTR9> d3Data = (List<DGVGSTR9>)dgPTVI19.ItemsSource;

                        // An empty table 19 list adds nothing.
                        if (d3Data.Count > 0)

                        {
                            // Every row of table 19 is saved. Like table 14, its rows carry only
                            // Payable and Paid, but here the key uses the row's SNO.
                            foreach (DGVGSTR9 itm in d3Data)
                            {

                                // Only Payable and Paid are tracked for table 19.
                                string strnos19 = string.Empty; decimal m_inxntxval_Payable_dec = 0.00M; decimal m_inxntxval_Paid_dec = 0.00M;

                                // For example, SNO "A" gives "19.A".
                                strnos19 = "19." + itm.SNO;

                                // Payable for table 19. For example, "0" parses but is not
                                // positive, so it stays 0.00.
                                if (!string.IsNullOrWhiteSpace(System.Convert.ToString(itm.Payable)))
                                {
                                    decimal dcPayable; dcPayable = 0.00M;

                                    if (decimal.TryParse(Convert.ToString(itm.Payable), out dcPayable))
                                        if (dcPayable > 0.00M) { m_inxntxval_Payable_dec = Convert.ToDecimal(itm.Payable); }
                                }
                                // Paid for table 19 is read independently of Payable.
                                if (!string.IsNullOrWhiteSpace(System.Convert.ToString(itm.Paid)))
                                {
                                    decimal dcPaid; dcPaid = 0.00M;

                                    if (decimal.TryParse(Convert.ToString(itm.Paid), out dcPaid))
                                        if (dcPaid > 0.00M) { m_inxntxval_Paid_dec = Convert.ToDecimal(itm.Paid); }
                                }

                                // All other amounts keep the default values of GSTR9Data, as in
                                // table 14.
                                SDetails.Add(new GSTR9Data()
                                {
                                    SNO = strnos19,
                                    Payable = m_inxntxval_Payable_dec,
                                    Paid = m_inxntxval_Paid_dec
                                });
                            }
                        }
                    }

                    // The year and date range are stamped onto every collected row at once. This
                    // step has to come after all tables have been read, so that no row is missed.
                    SDetails.ForEach(x =>
                    {
                        // fcboYear.Text is the text shown in the year box. The year check at the
                        // top guarantees an item is selected.
                        x.sYear = fcboYear.Text;
                        // Both dates are stored as Int64 values converted from the date pickers'
                        // Date values. The dates were already checked above, so From is not later
                        // than To.
                        x.iFromDate = Convert.ToInt64(fdtpFromDate.Date);
                        // The lambda reads the pickers once for each row, so every row gets the
                        // same two values. When SDetails is empty the lambda never runs.
                        x.iToDate = Convert.ToInt64(fdtpToDate.Date);
                    });

                    // sError is passed by reference, so the save can return its error text. A
                    // return value greater than 0 is treated as success.
                    int _retvalue = objBLG9.SaveGSTR9Data(iCompId, "GSTR9", SDetails, ref sError);

                    // The save is called even when SDetails is empty, which happens when every
                    // grid had no rows or no matching letters.
                    if (_retvalue > 0)
                    {
                        // The edited flag is cleared only after a successful save. The screen's
                        // pending-changes state therefore stays set when the save fails.
                        bEdited = false;
                        // bEdited is cleared before this dialog is shown, so the flag is already
                        // false while the dialog is open.
                        FMessageBox.Show("Data saved successfully.", "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Information);
                    }
                    else
                    {
                        // The failure dialog and the false return happen only when sError has
                        // text.
                        if (!string.IsNullOrEmpty(sError))
                        {
                            // The text shown is exactly what the save placed in sError.
                            FMessageBox.Show(sError, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                            // Returning false here leaves bEdited set, so the screen still treats
                            // its changes as unsaved.
                            return false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The user sees the exception message, and the same message is written to the log
                // file with a timestamp and this screen's name.
                FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                // The log line joins DateTime.Now.ToString(), which uses the current culture's
                // format, a fixed tag and the exception message. The stack trace is not written.
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdMainGSTR9] btnSaveEditFields_Click : " + ex.Message);
                // Every exception ends the method here with false, whether it came from a cast, a
                // conversion or the save call.
                return false;
            }
            // True is reached after a save that returned more than 0, and also after a save that
            // returned 0 or less while sError was empty.
            return true;
        }
    }
}
