using System;
using System.Collections;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Focus.Pos.BusinessObjects;

namespace Focus.CoreTransaction.UI
{
    /// <summary>
    /// The EOD summary's print and preview (the buttons of wndEODSummary.xaml): the day-end's
    /// print data (EODBillPrintingData: the header's day-in/day-end, outlet, counter, cashier and
    /// bill numbers, the footer's takings and totals) as a page of "field: value" lines, printed
    /// on the printer picked in the print dialog or shown in a window.
    /// </summary>
    public partial class wndEODSummary
    {
        private void EODPrint()
        {
            PrintDialog dlgPrint = new PrintDialog();
            if (dlgPrint.ShowDialog() != true)
                return;
            FlowDocument objDocument = EODDocument();
            objDocument.PageHeight = dlgPrint.PrintableAreaHeight;
            objDocument.PageWidth = dlgPrint.PrintableAreaWidth;
            objDocument.ColumnWidth = dlgPrint.PrintableAreaWidth;
            dlgPrint.PrintDocument(((IDocumentPaginatorSource)objDocument).DocumentPaginator, Title);
        }

        private void btnPreview_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Window wndPreview = new Window { Title = Title, Owner = this, Width = 420, Height = 600 };
                wndPreview.Content = new FlowDocumentScrollViewer { Document = EODDocument() };
                wndPreview.ShowDialog();
            }
            catch (Exception vException)
            {
                FControls.FMessageBox.Show(vException.Message, GlobalPref.GetResourceValueResx("msgErrorHead").ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// The print data's header and footer values, one line each, skipping the ones left unset.
        /// </summary>
        private FlowDocument EODDocument()
        {
            BillPrinting objPrint = EODBillPrintingData(objEod);
            FlowDocument objDocument = new FlowDocument { FontSize = 12 };
            foreach (object objPart in new object[] { objPrint.Header, objPrint.Footer })
            {
                foreach (PropertyInfo objProperty in objPart.GetType().GetProperties())
                {
                    object objValue = objProperty.GetValue(objPart, null);
                    if (objValue == null || objValue is IEnumerable && !(objValue is string) || objValue.GetType().IsValueType && objValue.Equals(Activator.CreateInstance(objValue.GetType())))
                        continue;
                    objDocument.Blocks.Add(new Paragraph(new Run(objProperty.Name + ": " + Convert.ToString(objValue))) { Margin = new Thickness(0) });
                }
            }
            return objDocument;
        }
    }
}
