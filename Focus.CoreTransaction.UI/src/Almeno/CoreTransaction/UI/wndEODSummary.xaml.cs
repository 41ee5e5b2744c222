/*
 * Shows an end-of-day cash reconciliation for a counter and lets the user print it or post and
 * save it. The constructor copies the caller's options into fields, builds the number format, then
 * fills the difference grid (GridColumns) and the total labels (GetEODDetails) from the supplied
 * EOD object. Post asks for confirmation when amounts do not match, posts wastage and the day-end
 * voucher through a wndDayEnd instance, and only on success calls SaveEOD. SaveEOD stores the day
 * end through the CoreTransaction service and can then export an outlet sales report to a CSV
 * file. A small converter at the end turns the first element of a double array into a double for
 * bindings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Focus.CoreTransaction.DataStructs;
using Focus.Common.DataStructs;
using FControls;
using FocusWpfControls;
using Focus.Conn;
using System.Windows.Data;
using System.Globalization;
using System.ServiceModel;
using Focus.Export;

using Focus.CoreTransaction.UI.PosService;
using Focus.Pos.BusinessObjects;

namespace Focus.CoreTransaction.UI
{
    /// <summary>
    /// Interaction logic for wndEODSummary.xaml
    /// </summary>

    public partial class wndEODSummary : FocusWindow
    {
        public bool Saved { get; set; }
        /// <summary>
        /// The day-end totals this window displays, posts and saves; it is assigned in the
        /// constructor before GridColumns and GetEODDetails read it.
        /// </summary>
        public EOD objEod;
        private bool bAllowEODTobeAbort;
        /// <summary>
        /// Numeric format string such as "F2", built in the constructor and applied to every amount
        /// shown in the labels and the summary grid.
        /// </summary>
        string strNofoDecimals = string.Empty;
        private bool bUsetType;
        private Int16 m_iPrintTemplate;
        wndDayEnd objDayEnd;

        long m_iTransId;
        int m_iCode;
        int m_iVoucherType;
        bool m_bCardWiseBreakUp;
        bool bAllowMultipleCurrencies;
        string strCSVFilePath = string.Empty;
        bool bGenerateOutletTotSalesAtEODToFile;
        bool m_bEODCaptureWastage;

        int EODReportId;
        int m_DayEndUserId;
        /// <summary>
        /// Rows of the reconciliation grid, built by GridColumns; btnPost_Click scans them to
        /// decide whether to ask for confirmation.
        /// </summary>
        List<Summary> m_lstSummary;
        /// <summary>
        /// Per-currency rows taken from the EOD object; they are only bound to a grid when multiple
        /// currencies are allowed.
        /// </summary>
        List<CurrencyWiseStruct> m_lstCurrencyWise;
        public wndEODSummary(
            EOD objEODDetails,
            decimal iOpeningBal,
            bool bAllowEODtobeAbort,
            bool bPostEnable,
            bool UsetType,
            Int16 iPrintTemplate,
            long iTransId,
            int iCode,
            int iVoucherType,
            bool bCardWiseBreak,
            string strCSVFilePath,
            bool bGenerateOutletTotSalesAtEODToFile,
            int EODReportId,
            bool AllowMultipleCurrencies,
            int iDayEndUserid,
            bool bEODCaptureWastage
            )
        {
            Saved = false;
            InitializeComponent();
            m_bEODCaptureWastage = bEODCaptureWastage;
            m_DayEndUserId = iDayEndUserid;
            m_lstCurrencyWise = objEODDetails.lstCurrencyWiseStruct;
            bAllowMultipleCurrencies = AllowMultipleCurrencies;
            // With multiple currencies the currency grid is bound; otherwise the currency grid and
            // the cash change label and value are hidden but keep their layout space.
            if (bAllowMultipleCurrencies)
                bindCurrencyGrid();
            else
            {
                grdCurrencywiseDisplay.Visibility = System.Windows.Visibility.Hidden;
                lblCashChangeLabel.Visibility = System.Windows.Visibility.Hidden;
                lblCashChange.Visibility = System.Windows.Visibility.Hidden;
            }
            // With a default currency of 2 decimals this gives "F2", so 12.5 is shown as "12.50".
            // It must be set before GridColumns and GetEODDetails, which both format with it.
            strNofoDecimals = "F" + GlobalPref.DefCurrency.NoofDecimals;
            m_iPrintTemplate = iPrintTemplate;
            objEod = objEODDetails;
            this.strCSVFilePath = strCSVFilePath;
            this.bGenerateOutletTotSalesAtEODToFile = bGenerateOutletTotSalesAtEODToFile;
            m_iCode = iCode;
            bUsetType = UsetType;
            m_iTransId = iTransId;
            m_iVoucherType = iVoucherType;
            m_bCardWiseBreakUp = bCardWiseBreak;
            // GridColumns runs before GetEODDetails and reads objEod, so objEod must already be
            // assigned here.
            GridColumns();
            GetEODDetails();
            bAllowEODTobeAbort = bAllowEODtobeAbort;

            grdFooterDetails.ItemsSource = objEODDetails.lstFooterDetails;

            this.EODReportId = EODReportId;

            // The caller can block posting from the start; SaveEOD also disables the button after
            // a successful save.
            if (!bPostEnable)
            {
                btnPost.IsEnabled = false;
            }
        }


        public wndEODSummary()
        {
            InitializeComponent();
        }

        #region Events
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void btnPost_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // A fresh day-end helper is made for each click, bound to the current outlet,
                // counter and the day-end user passed to the constructor.
                objDayEnd = new wndDayEnd(false, GlobalPref.OutletID, GlobalPref.CounterID, m_DayEndUserId);
                string strmsgInput = string.Empty;
                // The prompt is needed only when at least one row has a non-zero difference and at
                // least one row has a reported amount of zero. Example: cash difference "20.00"
                // and gift voucher reported "0.00" gives a prompt; a cash difference with all
                // reported amounts non-zero does not. The strings are parsed back with the current
                // culture, the same culture they were formatted in.
                if (m_lstSummary.Where(p => Convert.ToDecimal(p.DiffAmount) != 0).Count() > 0)
                {
                    if (m_lstSummary.Where(p => Convert.ToDecimal(p.ReportedAmount) == 0).Count() > 0)
                    {
                        strmsgInput = GlobalPref.GetResourceValueResx("msgProceedQ").ToString();
                    }
                }

                // Choosing Cancel leaves before anything is posted or saved.
                if (strmsgInput != string.Empty && MessageBox.Show(GlobalPref.GetResourceValueResx("msgProceedQ").ToString(), GlobalPref.GetResourceValueResx("wndEODSummary").ToString(), MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.Cancel)
                {
                    return;
                }

                // Wastage is posted first, only when wastage capture is on and entries exist. This
                // happens whatever the voucher posting below later returns.
                if (m_bEODCaptureWastage && objEod.WastageEntry != null && objEod.WastageEntry.Count() > 0)
                {
                    objDayEnd.PostWastageVoucher(objEod.WastageEntry);
                }

                // The voucher is posted from the cash difference and the EOD's own summary list,
                // not from m_lstSummary. The day end is saved only when posting returns true;
                // otherwise an error message is shown.
                if (objDayEnd.PostVoucher(objEod.DiffCashBal, objEod.lstSummary))
                {
                    SaveEOD();
                }
                else
                {
                    FMessageBox.Show(GlobalPref.GetResourceValueResx("msgPostingisfaile").ToString(), GlobalPref.GetResourceValueResx("msgInformationHead").ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, GlobalPref.GetResourceValueResx("msgErrorHead").ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void btnPrint_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // A template number of zero or less means no print format is set, so the user is
                // told instead of printing.
                if (m_iPrintTemplate > 0)
                {
                    EODPrint();
                }
                else
                {
                    FMessageBox.Show(GlobalPref.GetResourceValueResx("msgNoPrintFormat").ToString(), GlobalPref.GetResourceValueResx("wndEODSummary").ToString(), MessageBoxButton.OK, MessageBoxImage.Information);
                }
            }
            catch (Exception vException)
            {
                FMessageBox.Show(vException.Message, GlobalPref.GetResourceValueResx("msgErrorHead").ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Builds the print model for the end-of-day slip: the footer gets the money totals, counts
        /// and footer fields from the given EOD, and the header gets the voucher number, outlet,
        /// counter, cashier, current date and time, the day's start and end stamps and the bill
        /// number range.
        /// </summary>
        public BillPrinting EODBillPrintingData(EOD objEndOfDay)
        {
            BillPrinting ObjBillPrintingData = new BillPrinting();
            ObjBillPrintingData.Header = new BillPrintHeader();
            ObjBillPrintingData.Footer = new BillPrintingFooter();
            //Footer
            ObjBillPrintingData.Footer.UserId = m_DayEndUserId;
            ObjBillPrintingData.Footer.EODOpeningBalance = objEndOfDay.OpeningBalance;
            ObjBillPrintingData.Footer.EODCashSales = objEndOfDay.CashSales;
            ObjBillPrintingData.Footer.EODCouponSales = objEndOfDay.CuponSales;
            ObjBillPrintingData.Footer.EODVoucherSales = objEndOfDay.VoucherSales;
            ObjBillPrintingData.Footer.EODCreditSales = objEndOfDay.CreditSales;
            ObjBillPrintingData.Footer.EODCardSales = objEndOfDay.CardSales;
            ObjBillPrintingData.Footer.EODCashSalesReturn = objEndOfDay.CashSalesReturn;
            ObjBillPrintingData.Footer.EODCouponSalesReturn = objEndOfDay.CuponSalesReturn;
            ObjBillPrintingData.Footer.EODCreditSalesReturn = objEndOfDay.CreditSalesReturn;
            ObjBillPrintingData.Footer.EODCashIn = objEndOfDay.CashIn;
            ObjBillPrintingData.Footer.EODCashOut = objEndOfDay.CashOut;
            ObjBillPrintingData.Footer.EODRoundoffAmount = objEndOfDay.RoundOfAmount;
            ObjBillPrintingData.Footer.EODCashCollection = objEndOfDay.CashCollection;
            ObjBillPrintingData.Footer.EODCloseCashBalance = objEndOfDay.CloseCashBal;
            ObjBillPrintingData.Footer.EODCashInDrawer = objEndOfDay.CashInDrawer;
            ObjBillPrintingData.Footer.EODDiffCashBalance = objEndOfDay.DiffCashBal;
            ObjBillPrintingData.Footer.EODVoidValue = objEndOfDay.VoidItemVal;
            ObjBillPrintingData.Footer.EODComplimentaryValue = objEndOfDay.CompItemVal;
            ObjBillPrintingData.Footer.TotalNumberOfInvoice = objEndOfDay.TotalNoOfInvoice;
            ObjBillPrintingData.Footer.TotalQuantitySold = objEndOfDay.TotalQtySold;
            ObjBillPrintingData.Footer.EODCreditCardSales = objEndOfDay.CreditCardAmt;
            ObjBillPrintingData.Footer.EODDebitCardSales = objEndOfDay.DebitCardAmt;
            // The sales return count is cast to decimal to fit the footer field.
            ObjBillPrintingData.Footer.EODTotalSalesReturnCount = (decimal)objEndOfDay.SalesReturnCount;
            ObjBillPrintingData.Footer.PointsRedeemed = objEndOfDay.PointsRedemption;
            ObjBillPrintingData.Footer.EODTotalNet = objEndOfDay.NetSales;
            ObjBillPrintingData.Footer.EODTotalDiscount = objEndOfDay.TotalDiscount;
            //Wastage
            if (m_bEODCaptureWastage && objEndOfDay.WastageEntry != null && objEndOfDay.WastageEntry.Count() > 0)
            {
                List<BillPrintingBody> LstWastageBody = new List<BillPrintingBody>();
                for (int i = 0; i < objEndOfDay.WastageEntry.Count(); i++)
                {
                    BillPrintingBody objBody = new BillPrintingBody();
                    objBody.EODWastageProduct = objEndOfDay.WastageEntry[i].ProductCode;
                    objBody.EODWastageQuantity = objEndOfDay.WastageEntry[i].WQuantity;
                }
            }
            // Footer field rows are copied into an array, so lstFooterDetails must not be null
            // here.
            ObjBillPrintingData.Footer.FooterFieldsData = objEndOfDay.lstFooterDetails.ToArray();
            //Header
            ObjBillPrintingData.Header.HVoucherNo = objEndOfDay.VoucherRefNo;
            // Outlet and counter names come from the application-wide property bag and are
            // expected to be set before printing.
            ObjBillPrintingData.Header.HOutletName = Application.Current.Properties["OutletName"].ToString();
            ObjBillPrintingData.Header.HCounterName = Application.Current.Properties["CounterName"].ToString();
            ObjBillPrintingData.Header.HCashierName = GlobalPref.UserName;
            // Today's date is produced in the calendar type set in GlobalPref, and the day-in and
            // day-end dates use the same calendar.
            ObjBillPrintingData.Header.Date = new Common.DataStructs.Date().GetToday(GlobalPref.CalenderType).ToString();
            ObjBillPrintingData.Header.Time = Common.DataStructs.Time.Now.ToString();
            ObjBillPrintingData.Header.DayInDate = new Common.DataStructs.Date(objEndOfDay.StartDate, GlobalPref.CalenderType).ToString();
            ObjBillPrintingData.Header.DayInTime = new Common.DataStructs.Time(objEndOfDay.StartTime).ToString();
            ObjBillPrintingData.Header.DayEndDate = new Common.DataStructs.Date(objEndOfDay.EndDate, GlobalPref.CalenderType).ToString();
            ObjBillPrintingData.Header.DayEndTime = new Common.DataStructs.Time(objEndOfDay.EndTime).ToString();
            ObjBillPrintingData.Header.StartBillNo = objEndOfDay.StartBillNo;
            ObjBillPrintingData.Header.EndBillNo = objEndOfDay.EndBillNo; 
            return ObjBillPrintingData;
        }

        public IdNamePair[] ProductMasterFields { get; set; }


        #endregion

        /// <summary>
        /// Writes each EOD total to its label as ": " plus the amount in the currency format. If
        /// objEod is null the labels keep their designer values; formatting errors are shown in a
        /// message box rather than thrown.
        /// </summary>
        private void GetEODDetails()
        {
            try
            {
                if (objEod != null)
                {

                    lblOpenCashBal.Content = ": " + objEod.OpeningBalance.ToString(strNofoDecimals);
                    lblCashSales.Content = ": " + objEod.CashSales.ToString(strNofoDecimals);
                    lblCouponSales.Content = ": " + objEod.CuponSales.ToString(strNofoDecimals);
                    lblVoucherSales.Content = ": " + objEod.VoucherSales.ToString(strNofoDecimals);
                    lblCreditSales.Content = ": " + objEod.CreditSales.ToString(strNofoDecimals);
                    lblCardSales.Content = ": " + objEod.CardSales.ToString(strNofoDecimals);
                    lblCashSalesRet.Content = ": " + objEod.CashSalesReturn.ToString(strNofoDecimals);
                    lblCouponSalesRetu.Content = ": " + objEod.CuponSalesReturn.ToString(strNofoDecimals);
                    lblCreditSalesRet.Content = ": " + objEod.CreditSalesReturn.ToString(strNofoDecimals);
                    lblCashIn.Content = ": " + objEod.CashIn.ToString(strNofoDecimals);
                    lblCashOut.Content = ": " + objEod.CashOut.ToString(strNofoDecimals);
                    lblRoundOfAmount.Content = ": " + objEod.RoundOfAmount.ToString(strNofoDecimals);
                    lblCloseCashBal.Content = ": " + objEod.CloseCashBal.ToString(strNofoDecimals);
                    lblDiffCashBal.Content = ": " + objEod.DiffCashBal.ToString(strNofoDecimals);
                    lblCashInDrawer.Content = ": " + objEod.CashInDrawer.ToString(strNofoDecimals);
                    lblCashCollection.Content = ": " + objEod.CashCollection.ToString(strNofoDecimals);
                    lblDVSales.Content = ": " + objEod.DiscVoucherBal.ToString(strNofoDecimals);
                    lblCashChange.Content = ": " + objEod.CashChange.ToString(strNofoDecimals);
                    lblCNRedemption.Content = ": " + objEod.CreditNoteRedemption.ToString(strNofoDecimals);
                }

            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, GlobalPref.GetResourceValueResx("msgErrorHead").ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        /// <summary>
        /// Binds the per-currency rows and stops the grid from offering a blank new row.
        /// </summary>
        private void bindCurrencyGrid()
        {
            try
            {
                grdCurrencyWiseDisplay.ItemsSource = m_lstCurrencyWise;
                grdCurrencyWiseDisplay.CanUserAddRows = false;
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, GlobalPref.GetResourceValueResx("msgErrorHead").ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        /// <summary>
        /// Sends DayEndInsert with the EOD, user type flag, day-end user and counter. A non-empty
        /// service message is shown as an error and Saved is false. A true return sets Saved,
        /// disables Post and, when the export option is on, fetches the report file name parts and
        /// writes the CSV. A false return leaves Saved as it was.
        /// </summary>
        private void SaveEOD()
        {
            Output objOutput = Connection.CallServeRequest(ServiceType.CoreTransaction, new object[] { CoreTransactionsMethods.DayEndInsert, objEod, bUsetType, m_DayEndUserId, GlobalPref.CounterID });
            if (objOutput.Message != string.Empty)
            {
                FMessageBox.Show(objOutput.Message, GlobalPref.GetResourceValueResx("msgErrorHead").ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
                Saved = false;
            }
            else if (Convert.ToBoolean(objOutput.ReturnData))
            {
                Saved = true;
                FMessageBox.Show(GlobalPref.GetResourceValueResx("msgSavedSuccessfully").ToString(), GlobalPref.GetResourceValueResx("msgInformationHead").ToString(), MessageBoxButton.OK, MessageBoxImage.Information);
                btnPost.IsEnabled = false;
                if (bGenerateOutletTotSalesAtEODToFile)
                {
                    // The service returns the name pieces of the export file for this user,
                    // location, outlet and counter.
                    objOutput = Connection.CallServeRequest(ServiceType.CoreTransaction, new object[] { CoreTransactionsMethods.getEODExcelReportBytes, m_DayEndUserId, GlobalPref.LocationId, GlobalPref.OutletID, GlobalPref.CounterID });
                    if (objOutput.Message != string.Empty)
                    {
                        FMessageBox.Show(objOutput.Message, GlobalPref.GetResourceValueResx("msgErrorHead").ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                    else if (objOutput.ReturnData != null)
                    {
                        // The CSV is written only when name pieces came back and a report id was
                        // configured, that is, greater than zero.
                        if (((string[])objOutput.ReturnData).Count() > 0 && EODReportId > 0)
                        {
                            // The report covers today only: start and end date are both today's
                            // date as an integer, with 30 rows per page and a stored-procedure
                            // source.
                            RD.DataStructs.RepRecord objRepRecord = new RD.DataStructs.RepRecord { RowsPerPage = 30, EndingDate = Common.DataStructs.Date.DateToInt((DateTime)new Common.DataStructs.Date().GetToday(GlobalPref.CalenderType)), StartingDate = Common.DataStructs.Date.DateToInt((DateTime)new Common.DataStructs.Date().GetToday(GlobalPref.CalenderType)), ReportId = Convert.ToUInt32(EODReportId), SourceType = global::Focus.RD.DataStructs.DataSourceType.Storedproc };
                            RD.UI.ExportData ObjExportData = new RD.UI.ExportData(objRepRecord);
                            var strfName = string.Empty;
                            string[] strReturn = (string[])objOutput.ReturnData;
                            // The last element is the file extension. Each element has that text
                            // replaced by a dot plus the extension, and the non-null pieces are
                            // joined. Example: ["EOD_12", "csv"] becomes ["EOD_12", ".csv"] and
                            // then "EOD_12.csv".
                            string strExtension = strReturn.Last().ToString();
                            strReturn = strReturn.Select(p => p.Replace(strExtension, "." + strExtension)).ToArray();
                            foreach (var data in strReturn)
                            {
                                if (data != null)
                                    strfName += data;
                            }
                            // The name is appended to the configured folder with a backslash, for
                            // example "C:\Exports\EOD_12.csv".
                            strfName = string.Format("{0}\\{1}", strCSVFilePath, strfName);
                            ObjExportData.ExportToCSV(strfName);
                        }
                    }
                }
                else
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Builds the reconciliation rows, each with a system amount, the reported amount and their
        /// difference. There are four fixed rows: cash, gift voucher, coupon and discount voucher.
        /// After them come either the service-provided rows or, when there are none and card-wise
        /// breakup is off, one combined card row.
        /// </summary>
        private void GridColumns()
        {
            decimal iActualVoucherAmount = 0;
            m_lstSummary = new List<Summary>() { 
                    new Summary(){
                        // Cash compares the closing cash balance with cash in drawer. Example:
                        // 1000 and 980 give a difference of "20.00".
                        Type = GlobalPref.GetResourceValueResx("grdCashAmount").ToString(),
                        ActualAmount=objEod.CloseCashBal.ToString(strNofoDecimals),
                        ReportedAmount=objEod.CashInDrawer.ToString(strNofoDecimals),
                        DiffAmount=(objEod.CloseCashBal - objEod.CashInDrawer).ToString(strNofoDecimals),
                    },
                    new Summary(){
                        Type = GlobalPref.GetResourceValueResx("grdGiftVoucherAmount").ToString(),
                        ActualAmount=iActualVoucherAmount.ToString(strNofoDecimals),
                        ReportedAmount=objEod.GiftVoucherAmount.ToString(strNofoDecimals),
                        DiffAmount=(-objEod.GiftVoucherAmount).ToString(strNofoDecimals),
                    },
                        new Summary(){
                        Type = GlobalPref.GetResourceValueResx("grdCouponAmount").ToString(),
                        ActualAmount=(objEod.CuponSales-objEod.CuponSalesReturn).ToString(strNofoDecimals),
                        ReportedAmount=objEod.CuponAmount.ToString(strNofoDecimals),
                        DiffAmount=(objEod.CuponSales-objEod.CuponSalesReturn - objEod.CuponAmount).ToString(strNofoDecimals),
                    },
                        new Summary(){
                        Type = GlobalPref.GetResourceValueResx("grdDiscVchrAmt").ToString(),
                        ActualAmount=objEod.DiscVoucherBal.ToString(strNofoDecimals),
                        ReportedAmount=objEod.DVReptAmt.ToString(strNofoDecimals),
                        DiffAmount=(objEod.DiscVoucherBal - objEod.DVReptAmt).ToString(strNofoDecimals),
                    }
            };

            // Server-supplied rows take priority over the combined card row. With card-wise
            // breakup on and no supplied rows, no card row is added.
            if (objEod.lstSummary != null && objEod.lstSummary.Count > 0)
            {
                m_lstSummary.AddRange(objEod.lstSummary);
            }
            else if (!m_bCardWiseBreakUp)
            {
                m_lstSummary.Add(new Summary()
                {
                    Type = GlobalPref.GetResourceValueResx("grdCardAmount").ToString(),
                    ActualAmount = objEod.CardSales.ToString(strNofoDecimals),
                    ReportedAmount = objEod.CardAmount.ToString(strNofoDecimals),
                    DiffAmount = (objEod.CardSales - objEod.CardAmount).ToString(strNofoDecimals)
                });
            }
            grdSummary.ItemsSource = m_lstSummary;
            grdSummary.CanUserAddRows = false;
        }

        #region Pos Service
        /// <summary>
        /// Asks the POS web service, through the "wsHttpPos" endpoint configuration at
        /// GlobalPref.PosEndPoint, for the decimal count of an outlet. It returns the count on a
        /// Success acknowledgement and 0 on any other acknowledgement. Any exception is shown with
        /// the method name and also gives 0.
        /// </summary>
        private int NumberOfDecimals(int _OutletId)
        {
            int iNumberOfDecimals = 0;
            try
            {
                EndpointAddress epaddress = new EndpointAddress(GlobalPref.PosEndPoint);
                PosServicesClient objclient = new PosServicesClient("wsHttpPos", epaddress);
                RequestCommonPos objRequest = new RequestCommonPos();
                ResponseCommonPos objResponse = new ResponseCommonPos();
                objclient.Open();
                objRequest.CompanyID = GlobalPref.CompId;
                objRequest.AccessToken = String.Empty;
                // Only the company id and outlet id are sent; the access token is empty.
                objRequest.CommonPosData = new CommonPos() { OutletId = _OutletId };
                objResponse = objclient.GetNumberOfDecimals(objRequest);
                if (objResponse.Acknowledge == AcknowledgeType.Success)
                {
                    return objResponse.CommonPosData.NoOfDecimals;
                }
                else
                {
                    return 0;
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message + " - Method: NumberOfDecimals");
                return iNumberOfDecimals;
            }
        }
        #endregion

        /// <summary>
        /// While the currency-wise expander is open the summary group is hidden, and collapsing it
        /// shows the summary again, so the two panels take turns in the same space.
        /// </summary>
        private void expCurrencywiseDisplay_Expanded(object sender, RoutedEventArgs e)
        {
            try
            {
                grpSummary.Visibility = System.Windows.Visibility.Hidden;
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message);
            }
        }

        private void expCurrencywiseDisplay_Collapsed(object sender, RoutedEventArgs e)
        {
            try
            {
                grpSummary.Visibility = System.Windows.Visibility.Visible;
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message);
            }
        }
    }
    /// <summary>
    /// Value converter that unwraps the first element of a double array for a binding. A value that
    /// is not a double array throws an invalid cast, and an empty array throws an index error.
    /// </summary>
    public class ObjectToDoubleConverter : IValueConverter
    {

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return System.Convert.ToDouble(((double[])value)[0]);


        }

        /// <summary>
        /// Returns the value unchanged, so a two-way binding writes back the bare double rather
        /// than an array.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}
