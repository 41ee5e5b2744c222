/*
 * Lets the user print, preview, create or edit a VAT return layout by collecting the date range,
 * account master, layout and state on an input grid and passing them to an invoice designer child.
 * Grid_Loaded runs its setup once: it fills the pickers, builds sales and purchase fields from
 * preference texts, and appends the designer as the second child. ShowWindow then switches between
 * child 0 (input) and child 1 (designer). The button handlers refresh the designer's header
 * groups, miscellaneous values and layout before driving it. Static helpers round decimals and
 * format them as strings, using the default currency settings or caller-supplied ones.
 */
namespace Focus.Transactions.UI 
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Threading;
    using System.Windows.Media.Animation;
    using Microsoft.Win32;
    using System.Linq;
    using System.Data;
    using Focus.Common;
    using Focus.Common.DataStructs;

    using FControls;
    
    using TranSet = Focus.TranSettings.DataStructs;
    using Trans = Focus.Transactions.DataStructs;
    using RD = Focus.RD.DataStructs;
    using Masters = Focus.Masters.DataStructs;
    using CM = Focus.CoreMasters.DataStructs;
    using Mrp = Focus.MRP.DataStructs;
    using Secure=Focus.Security.DataStructs;
    using BSSync = Focus.Synchronization.DataStructs;
	
    using Company = Focus.Company.DataStructs;
    using DReport=Focus.Printing.UI;
    using Focus.Printing.UI;
    using Focus.Export;

    #region TransactionsUI_Shared Class

    public partial class grdVATInput : Grid
    {
        /// <summary>
        /// Sales entries from the VAT text preferences, built once with ids counting up from 151.
        /// They come before the enum-based fields in the "Sales Field" group each time
        /// GetHeaderFields runs.
        /// </summary>
        List<TemplateFields> m_lstVATSales = new List<TemplateFields>();
        /// <summary>
        /// Purchase counterpart of m_lstVATSales, with ids counting up from 251, placed first in
        /// the "Purchase Field" group.
        /// </summary>
        List<TemplateFields> m_lstVATPurchase = new List<TemplateFields>();

        /// <summary>
        /// Loaded can fire again when the element re-enters the visual tree. Without this guard a
        /// second designer would be added and the sales and purchase lists would fill twice.
        /// </summary>
        bool m_bCallOnce = false;
        /// <summary>
        /// True selects the control-return variant: the state row is hidden, and both the designer
        /// and the layout filter use the VATControlReturn report id.
        /// </summary>
        bool m_bCST = false;
        /// <summary>
        /// Server values loaded by LoadVatFormsValue before print or preview; null until the first
        /// of those clicks.
        /// </summary>
        Focus.Common.DataStructs.IdNamePair[] m_arrIdValue;
        public grdVATInput()
        {
            this.InitializeComponent();
            this.m_bCST = false;
        }

        public grdVATInput(bool bCST)
        {
            this.InitializeComponent();
            this.m_bCST = bCST;
        }

        /// <summary>
        /// One-time setup. The order matters: the state combo must have a selection before
        /// designerWnd.SubReportId reads it, and the designer must be added before ShowWindow
        /// indexes Children[1].
        /// </summary>
        private void Grid_Loaded(object sender, RoutedEventArgs e)
        {
            if (m_bCallOnce)
                return;
            m_bCallOnce = true;

            if (m_bCST)
            {
                lblState.Visibility = Visibility.Hidden;
                cmbStatesName.Visibility = Visibility.Hidden;
                chkPrintCompanyName.Visibility = Visibility.Hidden;
                // Closes the gap left by the hidden state row; the guard above keeps the 35-unit
                // shrink from repeating.
                grdVatInput.Height = grdVatInput.Height - 35;
            }
            else
            {
                lblState.Visibility = Visibility.Visible;
                cmbStatesName.Visibility = Visibility.Visible;
                chkPrintCompanyName.Visibility = Visibility.Visible;
            }

            var lstMasters = (TranSettings.DataStructs.CurrentData.Get().Masters);
            var masterType = (TranSet.CurrentData.Get().GetPreferenceValue(TranSet.PreferenceCategories.Transactions, (int)TranSet.TransactionPref.MasterType));

            // Shows the name of the master type set in the transaction preferences; if several ids
            // match, the last one wins, and if none match the text is left unchanged.
            for (int i = 0; i < lstMasters.Length; i++)
            {
                if (lstMasters[i].ID == masterType)
                    txtMasterType.Text = lstMasters[i].Name;
            }

            optAcType.OptionType = OptionControlType.TransactionMasterPrint;
            optAcType.MasterTypeId = masterType;
            optLayout.PrimaryColumn = "iLayoutId";
            optLayout.DisplayColumn = "sLayout";
            // The layout table name gets a company-specific suffix from the current company id.
            optLayout.TableView = "cCore_InvoiceLayout" + FConvert.GetSuffix(TranSet.CurrentData.Get().CompanyId);
            optLayout.SelectedIDChanged += new OptionEventHandler(optLayout_SelectedIDChanged);

            cmbStatesName.ItemsSource = Common.DataStructs.EnumUtils.GetEnumMembers(RD.IndianState.TamilNadu, true);
            cmbStatesName.DisplayMemberPath = "Name";
            cmbStatesName.SelectedValuePath = "ID";
            // Selecting the first state gives the designer's SubReportId a value below.
            if (cmbStatesName.Items.Count > 0)
                cmbStatesName.SelectedIndex = 0;

            // Entries alternate sales, purchase, sales, purchase…; GetVATSalesPurchase splits them
            // by index parity.
            string[] arrEntries = TranSet.CurrentData.Get().GetPreferenceTexts(TranSet.PreferenceCategories.VATText, (int)TranSet.VATTextPref.VATReturnText, -1);

            GetVATSalesPurchase(arrEntries);
            // Defaults the start to the first day of the current month, e.g. any day in March
            // gives March 1.
            this.dtStartDate.SelectedDate = new DateTime(DateTime.Now.Year,DateTime.Now.Month , 1);

            #region DataBase Structure Setting
            grdInvoiceDesigner designerWnd = null;
            designerWnd = new grdInvoiceDesigner();
            designerWnd.ReportID = m_bCST ? (int)global::Focus.Common.DataStructs.Report.VATControlReturn : (int)global::Focus.Common.DataStructs.Report.VATReturn;
            designerWnd.ModuleType = Module.Transactions;
            designerWnd.SubReportId = Convert.ToInt32(cmbStatesName.SelectedValue);
            designerWnd.HeaderGroups.AddRange(GetHeaderFields());
            designerWnd.CloseClick += new grdInvoiceDesigner.CloseEventHandler(m_WndInv_CloseClick);
            #endregion
            // Appended after the existing content so it becomes Children[1], which every handler
            // and ShowWindow index. This relies on the grid holding exactly one child beforehand.
            this.Children.Add(designerWnd);
            ShowWindow(true);
        }

        /// <summary>
        /// Hides both children, then shows the input (index 0) or the designer (index 1); needs at
        /// least two children.
        /// </summary>
        private void ShowWindow(bool IsInput)
        {
            this.Children[0].Visibility = Visibility.Hidden;
            this.Children[1].Visibility = Visibility.Hidden;

            if (IsInput)
                this.Children[0].Visibility = Visibility.Visible;
            else
                this.Children[1].Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Sends the RD request GetVATFormsValue with the start and end dates converted to integers
        /// and the selected master id, and casts the reply to IdNamePair[].
        /// </summary>
        private IdNamePair[] LoadVatFormsValue()
        {
            int iFromDate = Convert.ToInt32(dtStartDate.Date);
            int iEndDate = Convert.ToInt32(dtEndDate.Date);
            int iMasterId = optAcType.SelectedID;

           return (Focus.Common.DataStructs.IdNamePair[]) GlobalPref.CallServeRequestRD(new object[] { global::Focus.Common.DataStructs.RDMethods.GetVATFormsValue, 
               iFromDate, iEndDate, iMasterId });
        }

        /// <summary>
        /// Loads the server values, rebuilds the header groups, sets the date values and chosen
        /// layout, then fires the designer's own print button. The view stays on the input grid.
        /// </summary>
        private void btnPrint_Click(object sender, RoutedEventArgs e)
        {
            m_arrIdValue = LoadVatFormsValue();
            ((grdInvoiceDesigner)this.Children[1]).HeaderGroups.Clear();
            ((grdInvoiceDesigner)this.Children[1]).HeaderGroups.AddRange(GetHeaderFields());
            ((grdInvoiceDesigner)this.Children[1]).MiscellaneousValue = GetMiscValues();
            ((grdInvoiceDesigner)this.Children[1]).Layout = new Focus.RD.DataStructs.ComboData { ID = optLayout.SelectedID, Name = optLayout.Text };
            ((grdInvoiceDesigner)this.Children[1]).ExecuteClickEvent("btnPrint");
        }

        /// <summary>
        /// Same preparation as print, but sets Preview display, loads the chosen layout into the
        /// designer and switches to it.
        /// </summary>
        private void btnPreview_Click(object sender, RoutedEventArgs e)
        {
            m_arrIdValue = LoadVatFormsValue();
            ((grdInvoiceDesigner)this.Children[1]).HeaderGroups.Clear();
            ((grdInvoiceDesigner)this.Children[1]).HeaderGroups.AddRange(GetHeaderFields());
            ((grdInvoiceDesigner)this.Children[1]).MiscellaneousValue = GetMiscValues();
            ((grdInvoiceDesigner)this.Children[1]).DisplayType = RD.DisplayWindow.Preview;
            ((grdInvoiceDesigner)this.Children[1]).Layout = new Focus.RD.DataStructs.ComboData { ID = optLayout.SelectedID, Name = optLayout.Text };
            ((grdInvoiceDesigner)this.Children[1]).LoadLayout(true, false);
            ShowWindow(false);
        }

        /// <summary>
        /// Passes the current state to the designer as SubReportId, fires its new-layout action and
        /// shows it.
        /// </summary>
        private void btnNew_Click(object sender, RoutedEventArgs e)
        {
            LoadVatFormsValue();
            ((grdInvoiceDesigner)this.Children[1]).SubReportId = Convert.ToInt32(cmbStatesName.SelectedValue);
            ((grdInvoiceDesigner)this.Children[1]).ExecuteClickEvent("btnNew");
            ShowWindow(false);
        }

        /// <summary>
        /// Does nothing unless a layout is chosen (id &gt; 0); otherwise it loads that layout for
        /// the current state and shows the designer.
        /// </summary>
        private void btnEdit_Click(object sender, RoutedEventArgs e)
        {
            if (optLayout.SelectedID > 0)
            {
                ((grdInvoiceDesigner)this.Children[1]).SubReportId = Convert.ToInt32(cmbStatesName.SelectedValue);
                ((grdInvoiceDesigner)this.Children[1]).Layout = new Focus.RD.DataStructs.ComboData { ID = optLayout.SelectedID, Name = optLayout.Text };
                ((grdInvoiceDesigner)this.Children[1]).LoadLayout(true, false);
                ShowWindow(false);
            }
        }

        private void optLayout_SelectedIDChanged(object sender, OptionArgs o)
        {
        }
        /// <summary>
        /// The designer's close event returns the user to the input grid.
        /// </summary>
        void m_WndInv_CloseClick(object sender)
        {
            ShowWindow(true);
        }

        /// <summary>
        /// Closes by removing the hosting tab item. The casts throw InvalidCastException unless the
        /// parent is an FMDITabItem inside an FMDITab.
        /// </summary>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            var tabitm = (FMDITabItem)this.Parent;
            ((FMDITab)((FMDITabItem)this.Parent).Parent).RemoveTabItem(tabitm);
        }

        /// <summary>
        /// Limits the layout picker to the active report, the Transactions module and the chosen
        /// state, with a null sub-report counted as 0. For example, a state id of 5 ends the filter
        /// with "isnull(iSubReportId,0) = 5".
        /// </summary>
        private void cmbStatesName_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            optLayout.Filter = string.Format("iReportId = {0} AND iModule = {1} AND isnull(iSubReportId,0) = {2}", m_bCST ? (int)global::Focus.Common.DataStructs.Report.VATControlReturn : (int)global::Focus.Common.DataStructs.Report.VATReturn, (int)Module.Transactions, cmbStatesName.SelectedValue);
        }

        /// <summary>
        /// Lets outside code return the form to its input view.
        /// </summary>
        public void CloseVatForm()
        {
            ShowWindow(true);
        }

        #region  VATForm Data Field Properties
        /// <summary>
        /// Builds three groups from the VATVariable enum by id range: Total Sales takes ids 1–99,
        /// Sales Field takes preference sales entries plus 101–199, and Purchase Field takes
        /// preference purchase entries plus 201–299. The bounds are exclusive, so ids 100, 200 and
        /// 300 fall into no group.
        /// </summary>
        private HeaderGroup[] GetHeaderFields()
        {
            HeaderGroup headerGrp = null;
            TemplateFields[] arrFields = null;
            var lstField = new List<HeaderGroup>();


            //Total Sales  Headerfields

            arrFields = GetFields(RD.VATVariable.Sales);
            headerGrp = new HeaderGroup("Total Sales");
            headerGrp.Fields = arrFields.Where(p => (p.FieldId > 0) && (p.FieldId < 100)).ToArray();
            lstField.Add(headerGrp);

            // VAT Sales Headerfields
            headerGrp = new HeaderGroup("Sales Field");
            headerGrp.Fields = m_lstVATSales.Concat(arrFields.Where(p => ((p.FieldId > 100) && (p.FieldId < 200)))).ToArray();
            lstField.Add(headerGrp);

            // VAT Purchase Headerfields
            headerGrp = new HeaderGroup("Purchase Field");
            headerGrp.Fields = m_lstVATPurchase.Concat(arrFields.Where(p => ((p.FieldId > 200) && (p.FieldId < 300)))).ToArray();
            lstField.Add(headerGrp);

            return lstField.ToArray();
        }

        /// <summary>
        /// Turns each member of the given enum into a TemplateFields with its id, name and value.
        /// The (Enum) cast throws on a non-enum argument, and each id is then treated as an
        /// RD.VATVariable.
        /// </summary>
        private TemplateFields[] GetFields(object objField)
        {
            int iIndex = 0;
            TemplateFields objFields = null;
            IdNamePair[] arrFields = null;
            List<TemplateFields> lstFields = null;

            lstFields = new List<TemplateFields>();
            arrFields = EnumUtils.GetEnumMembers((Enum)objField, true);
            for (iIndex = 0; iIndex < arrFields.Length; iIndex++)
            {
                objFields = new TemplateFields();
                objFields.FieldId = arrFields[iIndex].ID;
                objFields.Name = arrFields[iIndex].Name;
                objFields.Values = GetFieldValue((RD.VATVariable)objFields.FieldId);
                lstFields.Add(objFields);
            }
            return lstFields.ToArray();
        }

        /// <summary>
        /// The field value is a one-element object array holding a double.
        /// </summary>
        private object[] GetFieldValue(RD.VATVariable oField)
        {
            double dValue = 0;
            if (m_arrIdValue == null)
                return new object[] { dValue };
            dValue = 0;
            return new object[] { dValue };
        }
        #endregion
        /// <summary>
        /// Passes the start and end dates to the designer under ids 22 and 23, as short date
        /// strings in the current culture.
        /// </summary>
        private IdNamePair[] GetMiscValues()
        {
            List<IdNamePair> lstIdPair;
            lstIdPair = new List<IdNamePair>();
            lstIdPair.Add(new IdNamePair(22, "Starting date", dtStartDate.SelectedDate.ToShortDateString()));
            lstIdPair.Add(new IdNamePair(23, "End date", dtEndDate.SelectedDate.ToShortDateString()));
             return lstIdPair.ToArray();
        }

        /// <summary>
        /// Ids advance even for empty entries, so each id stays tied to its position. For example,
        /// {"A","","C","D"} gives sales 151 "A" and 152 "C", and purchase 252 "D", because the
        /// empty entry at index 1 still used 251.
        /// </summary>
        private void GetVATSalesPurchase(string[] arrData)
        {
            int iIndex = 0;
            int iPos = 151;
            int iPur = 251;
            TemplateFields tmpField = null; 
            if (arrData != null && arrData.Length != 0)
            {
                for (iIndex = 0; iIndex < arrData.Length; iIndex++)
                {
                    if (iIndex % 2 == 0)
                    {
                        if (arrData[iIndex].Length != 0)
                        {
                            tmpField = new TemplateFields();
                            tmpField.FieldId = iPos;
                            tmpField.Name = arrData[iIndex];
                            m_lstVATSales.Add(tmpField);
                        }
                        iPos++;
                    }
                    else
                    {
                        if (arrData[iIndex].Length != 0)
                        {
                            tmpField = new TemplateFields();
                            tmpField.FieldId = iPur;
                            tmpField.Name = arrData[iIndex];
                            m_lstVATPurchase.Add(tmpField);
                        }
                        iPur++;
                    }

                }
            }
        }
    }
    #endregion

    public static partial class DecimalPrecisionVal
    {
        /// <summary>
        /// Returns dValue in fixed-point form with ten decimals, e.g. 1.5 becomes "1.5000000000",
        /// using the current culture's separator.
        /// </summary>
        public static string GetConversionStringValueWithNoOfDecimal(decimal dValue)
        {
            string value = FConvert.RoundOff(Convert.ToDouble(dValue), 10,(RoundingType) GlobalPref.DefaultCurrency.RoundingType).ToString();
            int DecimalPoint = 10;
            return string.Format("{0:f" + DecimalPoint.ToString() + "}", dValue);
        }

        /// <summary>
        /// Rounds with a round-off argument of 10 and the default currency's rounding type. The
        /// value passes through double, so it keeps only double precision.
        /// </summary>
        public static decimal GetConversionValueWithNoOfDecimal(decimal dValue)
        {
            string value = FConvert.RoundOff(Convert.ToDouble(dValue), 10, (RoundingType)GlobalPref.DefaultCurrency.RoundingType).ToString();

           
            return Convert.ToDecimal(FConvert.RoundOff(Convert.ToDouble(dValue), 10,(RoundingType) GlobalPref.DefaultCurrency.RoundingType));

        }

        /// <summary>
        /// Rounds using the default currency's GeneralRoundOff and RoundingType, then formats with
        /// exactly NoofDecimals fixed digits.
        /// </summary>
        public static string GetDecimalStringValueWithNoOfDecimal(decimal dValue)
        {
            dValue = Convert.ToDecimal(FConvert.RoundOff(Convert.ToDouble(dValue), (double)GlobalPref.DefaultCurrency.GeneralRoundOff,(RoundingType) GlobalPref.DefaultCurrency.RoundingType));
            int DecimalPoint = GlobalPref.DefaultCurrency.NoofDecimals;
            return string.Format("{0:f" + DecimalPoint.ToString() + "}",dValue);
        }
        /// <summary>
        /// Applies the same rounding as the string version, but returns a decimal; the result
        /// passes through double.
        /// </summary>
        public static decimal GetDecimalValueWithNoOfDecimal(decimal dValue)
        {
            string value = FConvert.RoundOff(Convert.ToDouble(dValue), (double)GlobalPref.DefaultCurrency.GeneralRoundOff,
                (RoundingType)GlobalPref.DefaultCurrency.RoundingType).ToString();

            return Convert.ToDecimal(FConvert.RoundOff(Convert.ToDouble(dValue), (double)GlobalPref.DefaultCurrency.GeneralRoundOff, (RoundingType)GlobalPref.DefaultCurrency.RoundingType));

        }

        /// <summary>
        /// Get the DefaultCurrency Decimal Percision value.
        /// </summary>
        /// <returns>Decimal Percision</returns>
        public static int GetDecimalPrescison()
        {
            // Throws NullReferenceException if the "DefaultCurrency" application property is
            // missing or not a DefaultCurrency. A negative setting falls back to 2.
            int decimalValue = (Application.Current.Properties["DefaultCurrency"] as DefaultCurrency).NoofDecimals;
            if (decimalValue < 0)
            {
                decimalValue = 2;
            }

            return decimalValue;
        }
        /// <summary>
        /// This function return the decimal valye with no of decimal.
        /// </summary>
        public static string GetDecimalStringValueWithNoOfDecimal(decimal dValue, double GeneralRoundOff, RoundingType RoundingType, int NoofDecimals)
        {
            // Takes the round-off, rounding type and digit count from the caller instead of the
            // default currency.
            dValue = Convert.ToDecimal(FConvert.RoundOff(Convert.ToDouble(dValue), GeneralRoundOff, RoundingType));
            int DecimalPoint = NoofDecimals;
            return string.Format("{0:f" + DecimalPoint.ToString() + "}", dValue);
        }
        /// <summary>
        /// Rounds with the given round-off and rounding type, converting through double; the digit
        /// count plays no part in the result.
        /// </summary>
        public static decimal GetDecimalValueWithNoOfDecimal(decimal dValue, double GeneralRoundOff, RoundingType RoundingType, int NoofDecimals)
        {
            string value = FConvert.RoundOff(Convert.ToDouble(dValue), GeneralRoundOff, RoundingType).ToString();


            return Convert.ToDecimal(FConvert.RoundOff(Convert.ToDouble(dValue), GeneralRoundOff, RoundingType));

        }
    }
}
