/*
 * Shows the denominations of one currency in a grid, lets the user edit the count of each, and
 * keeps a running total and a selection array in public fields. The constructor stores the
 * currency id, the earlier selection and the exchange rate, then loads rows from the server.
 * Earlier counts are written into the loaded rows, with totals scaled by the rate. Editing a count
 * recomputes totals, and moving the current cell refreshes m_TotalAmount and
 * m_SelectedDenominations for the caller to read.
 */
using Focus.Common.DataStructs;
using FControls;
using Focus.CoreTransaction.DataStructs;
using Focus.Conn;

namespace Focus.CoreTransaction.UI
{
    using System;
    using System.Collections;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    public partial class wndDenominations : Grid
    {
        public wndDenominations(int iCurrencyId, IdNamePair[] SelectedDenominations,decimal dExchangeRate )
        {
            InitializeComponent();
            this.m_iCurrencyId = iCurrencyId;
            this.m_SelectedDenominations = SelectedDenominations;
            m_ExchangeRate = dExchangeRate;
            // A non-null earlier selection means the loaded totals will include m_ExchangeRate,
            // and this flag records that until the first cell edit.
            if (SelectedDenominations != null)
            {
                bIsExchangeRateApplied = true;
            }
            GetDenominationDetails();
        }


        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The exact runtime type name picks the host: a sender of type Button means the
                // parent is taken as a FocusWindow, and any other sender means the parent is taken
                // as a GroupBox.
                if (sender.GetType().Name == "Button")
                {
                    ((FocusWpfControls.FocusWindow)this.Parent).Close();
                }
                else
                {
                    (this.Parent as GroupBox).Visibility = System.Windows.Visibility.Collapsed;
                    if (EnbleCurrencyDetails != null)
                    {
                        this.EnbleCurrencyDetails(this, new EventArgs());
                    }
                }

            }
            catch (Exception Ex)
            {
                FMessageBox.Show(Ex.Message);

            }
        }
        public event EventHandler EnbleCurrencyDetails;
        /// <summary>
        /// Zero rounded to the default currency's decimal places. GetDenominationDetails and
        /// CurrentCellChanged overwrite it with the sum of row totals.
        /// </summary>
        public decimal m_TotalAmount = decimal.Round(decimal.Zero, GlobalPref.DefCurrency.NoofDecimals, MidpointRounding.AwayFromZero);
        public decimal m_ExchangeRate = decimal.One;
        public int m_iCurrencyId;
        /// <summary>
        /// Each pair holds the denomination id in ID, the count in Tag and the face value as a
        /// string in Name.
        /// </summary>
        public IdNamePair[] m_SelectedDenominations;
        public bool bIsExchangeRateApplied;//currency exg
        public void GetDenominationDetails()
        {
            try
            {

                Output Response = global::Focus.Conn.Connection.CallServeRequest(ServiceType.CoreTransaction, CoreTransactionsMethods.GetDenominationDetails, m_iCurrencyId);
                // A non-empty server message is shown and loading stops, so the grid keeps its
                // previous ItemsSource.
                if (Response.Message != String.Empty)
                {
                    FMessageBox.Show(Response.Message);
                    return;
                }

                else if (Response.ReturnData != null)
                {
                    var DenominationCollection = (System.Collections.Generic.List<DenominationStruct>)Response.ReturnData;
                    if (m_SelectedDenominations != null)
                    {
                        foreach (var objIdNamePair in m_SelectedDenominations)
                        {
                            // Example: Tag 3, Name "50" and rate 1.5 give Count 3 and Total 225,
                            // rounded to the default currency's decimals. If several rows share an
                            // ID, SingleOrDefault throws, and the catch below shows the message.
                            DenominationCollection.Where(p => p.DenominationId == objIdNamePair.ID).SingleOrDefault().Count = Convert.ToInt32(objIdNamePair.Tag);
                            DenominationCollection.Where(p => p.DenominationId == objIdNamePair.ID).SingleOrDefault().Total = decimal.Round((Convert.ToInt32(objIdNamePair.Tag) * Convert.ToDecimal(objIdNamePair.Name)) * m_ExchangeRate, GlobalPref.DefCurrency.NoofDecimals, MidpointRounding.AwayFromZero);
                        }
                    }
                    grdDenominationDetails.ItemsSource = DenominationCollection;
                    // Rows with no earlier count keep whatever Total the server returned.
                    m_TotalAmount = DenominationCollection.Sum(p => p.Total);
                }
            }
            catch (Exception Ex)
            {
                FMessageBox.Show(Ex.Message);
            }
        }

        private void grdDenominationDetails_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            try
            {
            }
            catch (Exception Ex)
            {
                FMessageBox.Show(Ex.Message);
            }
        }

        private void grdDenominationDetails_CurrentCellChanged(object sender, EventArgs e)
        {
            try
            {
                if (sender == null)
                {
                    return;//Exception handling
                }
                var currentItem = sender as DataGrid;
                if (currentItem == null || currentItem.CurrentCell.Column == null)
                {
                    return;
                }

                if (currentItem != null)
                {
                    // Runs whenever the current cell moves, so the total follows committed edits.
                    m_TotalAmount = ((IEnumerable)currentItem.ItemsSource == null ? 0 : currentItem.ItemsSource.OfType<DenominationStruct>().Sum(p => p.Total));
                    // Every row is included, even rows with a zero count. The face value is stored
                    // as a string, which GetDenominationDetails turns back into a decimal when the
                    // array is passed in again.
                    m_SelectedDenominations = currentItem.ItemsSource.OfType<DenominationStruct>().Select(p => new IdNamePair() { ID = p.DenominationId, Tag = p.Count, Name = Convert.ToString(p.DenominationValue) }).ToArray();
                }

            }
            catch (Exception Ex)
            {
                FMessageBox.Show(Ex.Message);
            }
        }

        private void grdDenominationDetails_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            try
            {
                if (sender == null)
                {
                    return;//Exception handling
                }
                var currentItem = sender as DataGrid;
                if (currentItem == null || currentItem.CurrentCell.Column == null)
                {
                    return;
                }
                // A cancelled edit leaves every total unchanged.
                if (e.EditAction == DataGridEditAction.Cancel)
                {
                    return;
                }
                var txtCount = e.EditingElement as TextBox;
                var currentDenom = currentItem.SelectedItem as DenominationStruct;
                // On the first edit after loading with a rate, every row is recomputed as Count
                // times DenominationValue with no rate applied. The flag is then cleared, so later
                // edits touch only the edited row.
                if (bIsExchangeRateApplied)
                {
                    foreach (var objDenom in currentItem.ItemsSource.OfType<DenominationStruct>())
                    {
                        objDenom.Total = decimal.Round(objDenom.Count * objDenom.DenominationValue, GlobalPref.DefCurrency.NoofDecimals, MidpointRounding.AwayFromZero);
                    }
                }
                // The typed text is read rather than currentDenom.Count because WPF raises
                // CellEditEnding before the edited value is committed to the row. Example: text
                // "4" with value 20 gives a total of 80. Text that is not a number throws, and the
                // catch shows the message.
                currentDenom.Total = decimal.Round(Convert.ToInt32(txtCount.Text) * currentDenom.DenominationValue, GlobalPref.DefCurrency.NoofDecimals, MidpointRounding.AwayFromZero);
                bIsExchangeRateApplied = false;//currency exg
            }
            catch (Exception Ex)
            {
                FMessageBox.Show(Ex.Message);
            }
        }
    }
}
