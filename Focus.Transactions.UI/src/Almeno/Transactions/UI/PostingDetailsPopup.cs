/*
 * Builds a read-only, two-sided posting summary for one transaction inside the grdAccounts grid.
 * The constructor picks the body rows that count, records each nonzero amount against the account
 * id in the row's Code (first amount) or Book (second amount), resolves all names with one server
 * request and nets the amounts per account. Accounts with a negative net go to the left Debit side
 * and positive ones to the right Credit side. Each side fills rows downward on its own, followed
 * by a separator line and the column totals.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Collections.Generic;
using System.Globalization;

using Focus.Common.DataStructs;
using Focus.Transactions.DataStructs;

namespace Focus.Transactions.UI
{
    public partial class PostingDetailsPopup : Grid
    {
        public PostingDetailsPopup()
        {
            InitializeComponent();
        }

        /// <summary>
        /// All the work happens here; the parameterless constructor leaves the designer layout as
        /// it is. It returns early, leaving grdAccounts cleared and empty, when no rows qualify or
        /// no nonzero amounts are found.
        /// </summary>
        public PostingDetailsPopup(Transaction objTrans)
        {
            InitializeComponent();
            grdAccounts.Children.Clear(); //This does not remove the rowdefinitions & columndefinitions, so do that here..
            grdAccounts.RowDefinitions.Clear(); grdAccounts.ColumnDefinitions.Clear();
            // Amounts are formatted with hi-IN grouping (12,34,567.00) when the preference is 0,
            // otherwise with en-US grouping (1,234,567.00).
            CultureInfo c = new CultureInfo((GlobalPref.Pref.NumericSeparator == 0) ? "hi-IN" : "en-US");
            int Code = 0;
            decimal Amount = 0;
            List<IdNamePair> LstSummary = new List<IdNamePair>();
            List<IdNamePair> Lst = new List<IdNamePair>();
            List<int> lstIds = new List<int>();
            // When UpdateFA is set every body row counts, so the early return below fires only for
            // an empty body.
            int NoofDebits = objTrans.BodyData.Length;
            if (!objTrans.Header.Flags.UpdateFA)
            {
                // Otherwise only DrCr rows that are not suspended are counted. If any exist, the
                // caller's transaction gets its BodyData replaced by all DrCr rows, suspended ones
                // included, which the row filter below then weighs.
                NoofDebits = objTrans.BodyData.Where(p => p.RowType == _RowType.DrCr && !p.Flags.SuspendFA).Count();
                if (NoofDebits > 0)
                    objTrans.BodyData = objTrans.BodyData.Where(p => p.RowType == _RowType.DrCr).ToArray();
            }

            if (NoofDebits == 0) return;

            // For transfer voucher types only the first half of the rows is read; an odd length
            // rounds down by integer division.
            int NoofRows = (FConvert.IsItTransfer(objTrans.Header.VoucherType)) ? objTrans.BodyData.Length / 2 : objTrans.BodyData.Length;
            for (int i = 0; i < NoofRows; i++)
            {
                // A row is skipped only when it is both suspended and on hold.
                if (!objTrans.BodyData[i].Flags.SuspendFA || objTrans.BodyData[i].AuthStatus != _AuthStatus.Hold)
                {
                    // The first amount belongs to the account in Code, the second to the one in
                    // Book. lstIds keeps each id once, in first-seen order, which becomes the
                    // display order.
                    if (objTrans.BodyData[i].Amounts[0] != decimal.Zero)
                    {
                        Lst.Add(new IdNamePair() { ID = objTrans.BodyData[i].Code, Tag = objTrans.BodyData[i].Amounts[0] });
                        if (!lstIds.Contains(objTrans.BodyData[i].Code)) lstIds.Add(objTrans.BodyData[i].Code);
                    }
                    if (objTrans.BodyData[i].Amounts[1] != decimal.Zero)
                    {
                        Lst.Add(new IdNamePair() { ID = objTrans.BodyData[i].Book, Tag = objTrans.BodyData[i].Amounts[1] });
                        if (!lstIds.Contains(objTrans.BodyData[i].Book)) lstIds.Add(objTrans.BodyData[i].Book);
                    }
                }
            }
            if (lstIds.Count == 0) return;

            Output output = new Output();
            // One server call resolves every id; its result is itself an Output whose ReturnData
            // holds the IdNamePair array.
            output.ReturnData = GlobalPref.CallServeRequest(new object[] { TransMethods.GetAllNames, lstIds.ToArray() });
            IdNamePair[] lstAccountNames = (IdNamePair[])((Output)output.ReturnData).ReturnData;
            string Name = string.Empty;
            for (int i = 0; i < lstIds.Count; i++)
            {
                // First throws if the server returned no name for an id.
                Name = lstAccountNames.Where(p => p.ID == lstIds[i]).Select(p => p.Name).First();
                Code = lstIds[i];
                Amount = 0;
                // Nets every recorded amount for this id, e.g. -500 and +200 on account 7 give
                // -300; accounts that net to zero are left out.
                for (int j = 0; j < Lst.Count; j++)
                {
                    if (Code == Lst[j].ID)
                        Amount = Amount + Convert.ToDecimal(Lst[j].Tag);
                }
                if (Amount != decimal.Zero)
                    LstSummary.Add(new IdNamePair() { ID = Code, Name = Name, Tag = Amount });
            }

            if (LstSummary.Count > 0)
            {
                // Columns are debit name, debit amount, a 10-pixel gap, credit name and credit
                // amount, with names given more star width than amounts. They are added only when
                // there is something to show.
                grdAccounts.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(130, GridUnitType.Star) });
                grdAccounts.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(60, GridUnitType.Star) });
                grdAccounts.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(10, GridUnitType.Pixel) });
                grdAccounts.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(130, GridUnitType.Star) });
                grdAccounts.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(60, GridUnitType.Star) });
            }

            grdAccounts.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(24, GridUnitType.Auto) });
            TextBlock txtBlock = new TextBlock();
            txtBlock.Text = GlobalPref.GetResourceValueResx("Debit");
            txtBlock.TextDecorations = TextDecorations.Underline;
            txtBlock.FontStyle = FontStyles.Italic;
            txtBlock.FontWeight = FontWeights.Bold;
            txtBlock.HorizontalAlignment = HorizontalAlignment.Center;
            Grid.SetRow(txtBlock, 0);
            Grid.SetColumnSpan(txtBlock, 2);
            Grid.SetColumn(txtBlock, 0);
            grdAccounts.Children.Add(txtBlock);
            txtBlock = new TextBlock();
            txtBlock.Text = GlobalPref.GetResourceValueResx("Credit");
            txtBlock.TextDecorations = TextDecorations.Underline;
            txtBlock.FontStyle = FontStyles.Italic;
            txtBlock.FontWeight = FontWeights.Bold;
            txtBlock.HorizontalAlignment = HorizontalAlignment.Center;
            Grid.SetRow(txtBlock, 0);
            Grid.SetColumn(txtBlock, 2);
            Grid.SetColumnSpan(txtBlock, 2);
            grdAccounts.Children.Add(txtBlock);

            // Row 1 is the first data row for both sides.
            grdAccounts.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(24, GridUnitType.Auto) });

            // RowDrIndex and RowCrIndex are the next free row on each side; RowInderCount is the
            // highest row index defined so far.
            int RowDrIndex = 1;
            int RowCrIndex = 1;
            int RowInderCount = 1;
            bool IsDebit = false;
            decimal TotalDebits = decimal.Zero;
            decimal TotalCredits = decimal.Zero;

            for (int j = 0; j < LstSummary.Count; j++)
            {
                // A negative net means debit; Math.Abs below shows both sides as positive figures.
                IsDebit = (Convert.ToDecimal(LstSummary[j].Tag) < 0);

                // A side that has reached the highest defined row needs one more row. Trace from
                // the start with debit, credit, debit: rows 2 and 3 are added and entries land at
                // debit row 1, credit row 1, debit row 2. The spare row this always leaves at the
                // end holds the separator line.
                if ((IsDebit && RowDrIndex == RowInderCount) || (!IsDebit && RowCrIndex == RowInderCount))
                {
                    grdAccounts.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(24, GridUnitType.Auto) });
                    RowInderCount++;
                }

                if (IsDebit) TotalDebits = TotalDebits + Math.Abs(Convert.ToDecimal(LstSummary[j].Tag));
                else TotalCredits = TotalCredits + Math.Abs(Convert.ToDecimal(LstSummary[j].Tag));

                txtBlock = new TextBlock();
                txtBlock.FontSize = 11;
                txtBlock.Text = LstSummary[j].Name;
                Grid.SetRow(txtBlock, (IsDebit) ? RowDrIndex : RowCrIndex);
                Grid.SetColumn(txtBlock, (IsDebit) ? 0 : 3);
                grdAccounts.Children.Add(txtBlock);
                txtBlock = new TextBlock();
                txtBlock.FontSize = 11;
                // The format is N plus the currency's decimal count, e.g. N2 gives 1,234.50 under
                // en-US.
                txtBlock.Text = Math.Abs(Convert.ToDecimal(LstSummary[j].Tag)).ToString("N" + GlobalPref.DefaultCurrency.NoofDecimals, c);
                txtBlock.HorizontalAlignment = HorizontalAlignment.Right;
                Grid.SetRow(txtBlock, (IsDebit) ? RowDrIndex : RowCrIndex);
                Grid.SetColumn(txtBlock, (IsDebit) ? 1 : 4);
                grdAccounts.Children.Add(txtBlock);
                if (IsDebit) RowDrIndex++;
                else RowCrIndex++;
            }

            // This row takes the totals; the separator goes in the spare row left by the loop, at
            // the larger of the two next-free indexes.
            grdAccounts.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(10, GridUnitType.Auto) });
            Line line = new Line();
            line.Stroke = Brushes.Black;
            line.StrokeThickness = 1.5;
            // A 600-unit horizontal stroke spanning all five columns.
            line.X2 = 600;
            line.VerticalAlignment = VerticalAlignment.Center;
            Grid.SetRow(line, (RowDrIndex > RowCrIndex) ? RowDrIndex : RowCrIndex);
            Grid.SetColumnSpan(line, 5);
            Grid.SetColumn(line, 0);
            grdAccounts.Children.Add(line);

            txtBlock = new TextBlock();
            txtBlock.FontSize = 10;
            txtBlock.Text = Math.Abs(TotalDebits).ToString("N" + GlobalPref.DefaultCurrency.NoofDecimals, c);
            txtBlock.HorizontalAlignment = HorizontalAlignment.Right;
            // Totals sit under the two amount columns, one row below the separator.
            Grid.SetRow(txtBlock, (RowDrIndex > RowCrIndex) ? RowDrIndex + 1 : RowCrIndex + 1);
            Grid.SetColumn(txtBlock, 1);
            grdAccounts.Children.Add(txtBlock);
            txtBlock = new TextBlock();
            txtBlock.FontSize = 10;
            txtBlock.Text = Math.Abs(TotalCredits).ToString("N" + GlobalPref.DefaultCurrency.NoofDecimals, c);
            txtBlock.HorizontalAlignment = HorizontalAlignment.Right;
            Grid.SetRow(txtBlock, (RowDrIndex > RowCrIndex) ? RowDrIndex + 1 : RowCrIndex + 1);
            Grid.SetColumn(txtBlock, 4);
            grdAccounts.Children.Add(txtBlock);
        }
    }
}
