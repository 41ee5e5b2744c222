/*
 * Provides one down-payment row for a hire-purchase entry. The user adds the row and picks a
 * payment mode from those the transaction preferences enable. The control then shows that mode's
 * grid, fetches the field definitions of the mode's receipt document from the server and builds
 * extra controls from them. Values move between the visible controls and a single HPDownPayment
 * record through HPDownPaymentData: its setter fills the controls and its getter reads them back.
 * The parent supplies BalanceAmount, reads or sets Amount, and handles the add, delete, pick and
 * amount-change events. m_iPaymentMode is shared state, and the readers of amounts and records
 * refresh it from the combo before they branch.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using FControls;
using Focus.Common;
using Focus.Common.DataStructs;
using Focus.Common.UI;
using Focus.TranSettings.DataStructs;
using Focus.Transactions.DataStructs;
using System.Windows.Media.Animation;
using System.Windows.Controls.Primitives;
namespace Focus.Transactions.UI
{    
    /// <summary>
    /// Interaction logic for UchirePurchaseCtrl.xaml
    /// </summary>
    public partial class ucHirePurchaseCtrl : UserControl
    {
        #region Variables

        /// <summary>
        /// Raised by btnDelete_Click with this control as sender, so a subscriber can tell which
        /// row asked to be removed; with no subscriber the click does nothing.
        /// </summary>
        public event OnDeletePaymentMethod OnDeletePaymentMethodClick;
        /// <summary>
        /// Raised by btnAdd_Click with this control as sender. The row leaves its add state and
        /// shows the mode combo and delete button only when a handler is attached.
        /// </summary>
        public event OnAddPaymentMethod OnAddPaymentMethodClick;
        /// <summary>
        /// Raised by btnPickCashAmt_Click after the current balance has been added into the active
        /// mode's amount box, so a handler reading Amount sees the new value.
        /// </summary>
        public event OnPickAmount OnPickAmountClick;
        /// <summary>
        /// Raised when an amount box or a gift-coupon box loses focus. It passes the original
        /// sender and arguments through, so a handler can tell which box changed and recompute
        /// totals.
        /// </summary>
        public event OnTextPickAmount OnTextPickAmountChanged;
        /// <summary>
        /// Receipt document ids read from the transaction preferences in LoadPrefrences. A value
        /// above zero makes the mode selectable, and the same id later chooses the document whose
        /// field definitions are fetched when that mode is picked.
        /// </summary>
        private int m_iCashReceipt = 0, m_iCardReceipt = 0, m_iChequeReceipt = 0, m_iGiftCardReceipt = 0, m_iGifCouponReceipt = 0;
        /// <summary>
        /// Accounts that become the record's book for gift cards and gift coupons, because those
        /// modes have no account box of their own; when either stays zero, its mode is not offered
        /// in the combo.
        /// </summary>
        private int m_iGiftCardAccount = 0, m_iGiftCouponAccount = 0;
        /// <summary>
        /// The balance is set by the parent through BalanceAmount and is the amount a pick adds
        /// into the active mode's amount box.
        /// </summary>
        private decimal m_dAdvanceAmount, m_dBalanceAmount;
        /// <summary>
        /// Field definitions of the current mode's receipt document, replaced on each successful
        /// fetch and read by CreateExtraFields. They stay null until the first fetch succeeds, and
        /// a failed fetch leaves the earlier array in place.
        /// </summary>
        private VWVoucherFields[] m_arrVWVoucherFields;
        /// <summary>
        /// Last amount read by GetPickedAmount or given to the Amount setter; a later read that
        /// throws, or that finds no mode selected, returns this value unchanged.
        /// </summary>
        private decimal m_dAmount;
        /// <summary>
        /// Voucher date as an integer. It seeds the valid-upto picker and is the lower bound
        /// checked when that picker loses focus.
        /// </summary>
        private int m_iDate;
        /// <summary>
        /// Invoice date as an integer, used in the currency option box filter to pick the latest
        /// exchange rate on or before it.
        /// </summary>
        private long m_iInvoiceDate;
        /// <summary>
        /// m_iCurrencyId is preselected in a currency extra field, and m_iBaseCurrency, read from
        /// the accounting policy, restricts that field's filter to rates for the base currency.
        /// </summary>
        private int m_iCurrencyId, m_iBaseCurrency;

        //This  list contains all the Datas in the entire control
        List<IdNameTag> m_lstData = new List<IdNameTag>();
        /// <summary>
        /// The record exchanged with the parent. It starts as an empty instance so that the getter
        /// of HPDownPaymentData has an object to write into before any record has been set.
        /// </summary>
        private HPDownPayment m_objHPDownPayment = new HPDownPayment();
        /// <summary>
        /// m_iPaymentMode starts as cash, so in cmbPaymentMode_SelectionChanged the first choice of
        /// another configured mode counts as a change, while choosing cash again falls through and
        /// rebuilds the cash panel.
        /// </summary>
        private int m_iRow = 1, m_iPaymentMode = (int)PaymentMethod.Cash;
        /// <summary>
        /// Invoice number written into the hidden invoice-number text box when CreateControls
        /// builds one among the extra fields.
        /// </summary>
        private string m_sInvoiceNo = "";

        /// <summary>
        /// Result of the most recent control validation read in GetDataFromControl. Starts true, so
        /// CanSaveRecord reports true until something reads control data.
        /// </summary>
        private bool bSave = true;



        #endregion

        #region Constructor

       /// <summary>
       /// Parameterless form, used without voucher context: the dates, currency and invoice number
       /// keep their field defaults, so the valid-upto check and currency filter work with zeros.
       /// </summary>
       public ucHirePurchaseCtrl()
        {
            InitializeComponent();
            // Selection events are detached while the default index is set so that no mode grid or
            // server fetch is triggered during construction.
            cmbPaymentMode.SelectionChanged   -= cmbPaymentMode_SelectionChanged;
            this.cmbPaymentMode.SelectedIndex = 0;
            cmbPaymentMode.SelectionChanged   += cmbPaymentMode_SelectionChanged;
            // A new row starts in its add state, with only the add button visible until a parent
            // accepts the add through OnAddPaymentMethodClick.
            btnDelete.Visibility = Visibility.Collapsed;
            cmbPaymentMode.Visibility = Visibility.Collapsed;
            btnAdd.Visibility = Visibility.Visible;
            // LoadPrefrences replaces the combo's items and selects the Select entry (value 0), so
            // the index set above does not survive construction.
            LoadPrefrences();
        }

        /// <summary>
        /// Voucher-aware form. The values given here later feed the valid-upto check, the currency
        /// filter and the hidden invoice-number box built among the extra fields.
        /// </summary>
        public ucHirePurchaseCtrl(int iDate, string sInvoiceNo,long iInvoiceDate, int iCurrencyId)
        {
            InitializeComponent();
            m_iDate = iDate;
            m_iInvoiceDate = iInvoiceDate;
            m_iCurrencyId = iCurrencyId;
            m_sInvoiceNo = sInvoiceNo;
            // The valid-upto picker starts at the voucher date, which is the earliest date its
            // focus-loss check accepts without a notice.
            this.dtpValidUpto.Date = m_iDate;
            btnDelete.Visibility = Visibility.Collapsed;
            cmbPaymentMode.Visibility = Visibility.Collapsed;
            btnAdd.Visibility = Visibility.Visible;
            // The selection handler is not detached in this constructor; LoadPrefrences detaches
            // it while it replaces the items, so no mode grid is shown and no fields are fetched
            // during construction.
            LoadPrefrences();
        }

        #endregion

       #region Methods

      /// <summary>
      /// Builds the mode list from the transaction preferences, always starting with a Select entry
      /// of id 0 and adding each mode in a fixed order only when its receipt document id is above
      /// zero. For example, if only cash and cheque receipt documents are set, the combo lists
      /// Select, Cash and Cheque in that order; if none is set, it lists only Select.
      /// </summary>
      private void LoadPrefrences()
        {
            m_iCashReceipt = global::Focus.TranSettings.DataStructs.Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.Transactions, (int)global::Focus.Common.Preferences.TransactionPreferences.CashReceiptType);
            var lstData = new List<IdNamePair>
                              {
                                  new IdNamePair {ID = 0, Name = GlobalPref.GetResourceValueResx("Select")}
                              };
            if (m_iCashReceipt > 0)
                lstData.Add(new IdNamePair { ID = (int)PaymentMethod.Cash, Name = GlobalPref.GetResourceValueResx("Cash") });
            m_iChequeReceipt = global::Focus.TranSettings.DataStructs.Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.Transactions, (int)global::Focus.Common.Preferences.TransactionPreferences.ChequeReceiptType);
            if (m_iChequeReceipt > 0)
                lstData.Add(new IdNamePair { ID = (int)PaymentMethod.Cheque, Name = GlobalPref.GetResourceValueResx("Cheque") });
            m_iCardReceipt = global::Focus.TranSettings.DataStructs.Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.Transactions, (int)global::Focus.Common.Preferences.TransactionPreferences.CardType);
            if (m_iCardReceipt > 0)
                lstData.Add(new IdNamePair { ID = (int)PaymentMethod.Card, Name = GlobalPref.GetResourceValueResx("Card") });
            m_iGifCouponReceipt = global::Focus.TranSettings.DataStructs.Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.Transactions, (int)global::Focus.Common.Preferences.TransactionPreferences.GiftCouponReceiptType);
            // Gift coupons and gift cards are offered only when both a receipt document and an
            // account are configured, because those accounts become the record's book.
            if (m_iGifCouponReceipt > 0)
            {

                m_iGiftCouponAccount = global::Focus.TranSettings.DataStructs.Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.Transactions, (int)global::Focus.Common.Preferences.TransactionPreferences.GiftCouponAccount);
                if (m_iGiftCouponAccount > 0)
                    lstData.Add(new IdNamePair { ID = (int)PaymentMethod.GiftCoupon, Name = GlobalPref.GetResourceValueResx("GiftCoupon") });
            }
            m_iGiftCardReceipt = global::Focus.TranSettings.DataStructs.Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.Transactions, (int)global::Focus.Common.Preferences.TransactionPreferences.GitCardType);
            if (m_iGiftCardReceipt > 0)
            {
                m_iGiftCardAccount = global::Focus.TranSettings.DataStructs.Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.Transactions, (int)global::Focus.Common.Preferences.TransactionPreferences.GiftCardAccount);
                if (m_iGiftCardAccount > 0)
                    lstData.Add(new IdNamePair { ID = (int)PaymentMethod.GiftCard, Name = GlobalPref.GetResourceValueResx("GiftCard") });
            }
            //...........Load the base currency preference
            m_iBaseCurrency = global::Focus.TranSettings.DataStructs.Preference.GetValue(GlobalPref.Preferences, PreferenceCategories.AccountingPolicy, (int)global::Focus.Common.Preferences.AccountingPolicyPreferences.BaseCurrency);
            // The combo is repopulated with its handler detached so that choosing the "Select"
            // entry does not fetch fields; only modes whose receipt document (and, for gifts,
            // whose account) is set above zero are listed.
            cmbPaymentMode.SelectionChanged -= cmbPaymentMode_SelectionChanged;
            cmbPaymentMode.ItemsSource = lstData;
            cmbPaymentMode.DisplayMemberPath = "Name";
            cmbPaymentMode.SelectedValuePath = "ID";
            cmbPaymentMode.SelectedValue = 0;
            cmbPaymentMode.SelectionChanged += cmbPaymentMode_SelectionChanged;
        }

       /// <summary>
       /// Reads a decimal from an amount box. A null box or empty text gives 0; for example "125"
       /// gives 125 and "" gives 0.
       /// </summary>
       private decimal GetDecimalValue(FTextBox fTxt)
        {
            decimal dAmount = 0;
            try
            {
                // An unparsable amount shows the error and counts as 0.
                if (fTxt != null)
                    dAmount = fTxt.Text.ToString().Length > 0 ? Convert.ToDecimal(fTxt.Text) : 0;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                return 0;
            }
            return dAmount;
        }
        /// <summary>
         /// To Get Values from the default payment method controls.
         /// </summary>
        private void GetDataFromDefaultCtrls()
        {
            try
            {
                 // The combo's selected value decides which block of controls is read; the other
                 // blocks' values are not copied into the record.
                 m_iPaymentMode =Convert.ToInt32(cmbPaymentMode.SelectedValue);
                 // The payment type is the combo's value stored as a byte. With the Select entry
                 // (0), no case below matches, so only the type is written and the earlier amounts
                 // and book in the record stay as they were.
                 m_objHPDownPayment.PaymentType = Convert.ToByte(m_iPaymentMode);
                 switch (m_iPaymentMode)
                     {
                         // Cash copies the amount and account box. ObjNameTag takes what
                         // GetDataFromControl reads from grdMain, and that read also refreshes the
                         // save flag reported by CanSaveRecord.
                         case 1:
                             m_objHPDownPayment.PaymentAmount = GetDecimalValue(txtCashAmount);
                             m_objHPDownPayment.Book = ocCashAccount.SelectedID;
                             m_objHPDownPayment.ObjNameTag = GetDataFromControl().ToArray();
                             break;
                         // Card stores the deposit account as the book, together with the card
                         // type and the authorization number typed by the user.
                         case 3:
                             m_objHPDownPayment.PaymentAmount = GetDecimalValue(txtCardAmount);
                             m_objHPDownPayment.Book = ocCardDepostedIn.SelectedID;
                             m_objHPDownPayment.CardType = ocCardType.SelectedID;
                             m_objHPDownPayment.AuthorizationNo = txtAuthorizationNo.Text;
                             m_objHPDownPayment.ObjNameTag = GetDataFromControl().ToArray();
                             break;
                         // Cheque stores the deposit account as the book and keeps the drawn-on
                         // entry as its display text rather than as an id.
                         case 2:
                              m_objHPDownPayment.PaymentAmount = GetDecimalValue(txtCheckAmount);
                              m_objHPDownPayment.Book = ocChequeDepositedIn.SelectedID;
                              m_objHPDownPayment.ChequeNumber = txtChequeNo.Text;
                              m_objHPDownPayment.DrawnOn = ocChequeDrawnOn.Text;

                              m_objHPDownPayment.ObjNameTag = GetDataFromControl().ToArray();
                             break;
                         // Gift card takes its book from the preference account, not from a
                         // control, and keeps the card number in the record's cheque-number field;
                         // SetDataToDefaultCtrls reads it back from the same field.
                         case 5:
                              m_objHPDownPayment.Book = m_iGiftCardAccount;
                              m_objHPDownPayment.PaymentAmount = GetDecimalValue(txtGiftCardAmount);
                              m_objHPDownPayment.ChequeNumber = txtGiftCardNo.Text;
                              m_objHPDownPayment.ExpiryDate = dtpValidUpto.Date;
                              m_objHPDownPayment.ObjNameTag = GetDataFromControl().ToArray();
                             break;
                         // Gift coupon stores the total box as the payment amount as shown; it is
                         // not recomputed here from count times value.
                         case 4:
                              m_objHPDownPayment.Book = m_iGiftCouponAccount;
                              m_objHPDownPayment.PaymentAmount = GetDecimalValue(txtCouponTotal);
                              m_objHPDownPayment.StartingCoupon = txtStartingSNo.Text;
                              // The coupon count is stored as a byte, so a count above 255 or
                              // non-numeric text throws and is reported by the catch below,
                              // leaving the record partly updated.
                              m_objHPDownPayment.NoOfCoupons = txtNoOfCoupon.Text.Trim().Length > 0 ? Convert.ToByte(txtNoOfCoupon.Text) : (byte)0;
                              // An empty coupon value is stored as 0 here, while the focus
                              // handlers fill an empty value box with 1 before computing a total.
                              m_objHPDownPayment.CouponValue = txtCouponValue.Text.Trim().Length > 0 ? Convert.ToDecimal(txtCouponValue.Text) : 0;
                              m_objHPDownPayment.CouponType = ocCouponType.SelectedID;
                             m_objHPDownPayment.ObjNameTag = GetDataFromControl().ToArray();
                             break;
                     }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// To Set Values to the default payment method controls.
        /// </summary>
        private void SetDataToDefaultCtrls()
        {
            try
            {
                // A null record leaves every control as it is.
                if (m_objHPDownPayment == null)
                    return;
                // The combo is set before visibility and the caption are updated so that
                // cmbPaymentMode.Text below gives the name of the stored mode. Setting it also
                // raises SelectionChanged, which rebuilds the grids and extra fields before the
                // values are filled in.
                m_iPaymentMode = m_objHPDownPayment.PaymentType;
                cmbPaymentMode.SelectedValue = m_iPaymentMode;
                // The type is read again because the selection handler, through CreateExtraFields,
                // rewrites m_iPaymentMode from the combo's value; this restores the record's own
                // type before it is tested below.
                m_iPaymentMode = m_objHPDownPayment.PaymentType;
                // A record with no payment type (zero) leaves the panel in its add state and fills
                // nothing.
                if (m_iPaymentMode > 0)
                {
                    btnDelete.Visibility = Visibility.Visible;
                    cmbPaymentMode.Visibility = Visibility.Visible;
                    btnAdd.Visibility = Visibility.Collapsed;
                    ++m_iRow;
                }
                else
                    return;
                // The caption is cleared before it is set so that a row restored with a new record
                // does not keep the previous mode's name.
                lblPaymentName.Content = "";
                if (m_iPaymentMode > 0)
                    lblPaymentName.Content = cmbPaymentMode.Text;
                switch (m_iPaymentMode)
                {
                    // Cash restores amount and account, then pushes the saved ObjNameTag values
                    // back into grdMain when the record has them.
                    case 1:
                        txtCashAmount.Text = Convert.ToString(m_objHPDownPayment.PaymentAmount);
                        ocCashAccount.SelectedID = m_objHPDownPayment.Book;
                        if(m_objHPDownPayment.ObjNameTag!=null)
                            GetSetDataFromAllControls.SetDataToControls(grdMain, m_objHPDownPayment.ObjNameTag.ToList());
                        break;
                   // Card restores the deposit account, card type and authorization number, then
                   // the saved extra values.
                   case 3:
                        txtCardAmount.Text = Convert.ToString(m_objHPDownPayment.PaymentAmount);
                        ocCardDepostedIn.SelectedID = m_objHPDownPayment.Book;
                        ocCardType.SelectedID = m_objHPDownPayment.CardType;
                        txtAuthorizationNo.Text = m_objHPDownPayment.AuthorizationNo;
                        if (m_objHPDownPayment.ObjNameTag != null)
                            GetSetDataFromAllControls.SetDataToControls(grdMain, m_objHPDownPayment.ObjNameTag.ToList());
                        break;
                     case 2:
                        // A cheque already marked BRS cannot be deleted from this panel.
                        if (m_objHPDownPayment.BRS)
                           btnDelete.IsEnabled = false;
                        txtCheckAmount.Text = Convert.ToString(m_objHPDownPayment.PaymentAmount);
                        ocChequeDepositedIn.SelectedID = m_objHPDownPayment.Book;
                        ocCardType.SelectedID = m_objHPDownPayment.CardType;
                        txtChequeNo.Text = m_objHPDownPayment.ChequeNumber;
                        ocChequeDrawnOn.Text = m_objHPDownPayment.DrawnOn;
                        if (m_objHPDownPayment.ObjNameTag != null)
                            GetSetDataFromAllControls.SetDataToControls(grdMain, m_objHPDownPayment.ObjNameTag.ToList());
                        break;
                    // Gift card restores its number from the cheque-number field and its expiry
                    // into the valid-upto picker. No book is set, because that value comes from
                    // the preference account when the record is read.
                    case 5:
                        txtGiftCardAmount.Text = Convert.ToString(m_objHPDownPayment.PaymentAmount);
                        txtGiftCardNo.Text = m_objHPDownPayment.ChequeNumber;
                        dtpValidUpto.Date = m_objHPDownPayment.ExpiryDate;
                        if (m_objHPDownPayment.ObjNameTag != null)
                            GetSetDataFromAllControls.SetDataToControls(grdMain, m_objHPDownPayment.ObjNameTag.ToList());
                        break;
                    // Gift coupon restores total, starting serial, count, value and coupon type as
                    // stored; the total is not recomputed from count and value.
                    case 4:
                        txtCouponTotal.Text = Convert.ToString(m_objHPDownPayment.PaymentAmount);
                        txtStartingSNo.Text = m_objHPDownPayment.StartingCoupon;
                        txtNoOfCoupon.Text = Convert.ToString(m_objHPDownPayment.NoOfCoupons);
                        txtCouponValue.Text = Convert.ToString(m_objHPDownPayment.CouponValue);
                        ocCouponType.SelectedID = m_objHPDownPayment.CouponType;
                        if (m_objHPDownPayment.ObjNameTag != null)
                            GetSetDataFromAllControls.SetDataToControls(grdMain, m_objHPDownPayment.ObjNameTag.ToList());
                        break;                 
                }

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Fetches the field definitions of one receipt document, in the current user's language,
        /// through a server request and keeps them for CreateExtraFields. On failure an error box
        /// is shown and the earlier array remains.
        /// </summary>
        private void GetVoucherFieldsByVoucherType( int iVoucherType)
        {
            try
            {
                Output objOutput = GlobalPref.CallServeRequest(TransMethods.GetVoucherFieldsByVoucherTypeByLang, iVoucherType, CurrentData.get().LanguageId);
                this.m_arrVWVoucherFields = (VWVoucherFields[])objOutput.ReturnData;
            }
            catch(Exception ex)
            {
                MessageBox.Show(ex.Message, GlobalPref.GetResourceValueResx("msgErrorWhileGettingDocumentFields"), MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void CreateDefaultFields(int  iPaymentType, VWVoucherFields objVWVoucherFields)
        {
            
        }

        /// <summary>
        /// Returns the element with the given name from this control's XAML name scope, or null
        /// when no element has that name.
        /// </summary>
        public object GetControl(string ControlName)
        {
            return this.FindName(ControlName); 
        }

        /// <summary>
        /// Splits the fetched field definitions for the current mode. Definitions that map to the
        /// mode's fixed boxes are attached to those boxes as tags and forced mandatory, except the
        /// valid-upto field, which keeps its own flag. Invoice-number fields are dropped, and the
        /// remaining visible fields outside a fixed id list go to CreateControls. With no
        /// definitions fetched, nothing is rebuilt and the previous extra controls stay.
        /// </summary>
        private void CreateExtraFields()
        {
            try
            {
                if (m_arrVWVoucherFields != null && m_arrVWVoucherFields.Length>0)
                {
                    // The mode comes from the combo's current value, so the fixed boxes that get
                    // tags belong to the grid that cmbPaymentMode_SelectionChanged has just made
                    // visible.
                    m_iPaymentMode = Convert.ToInt32(cmbPaymentMode.SelectedValue);
                    List<VWVoucherFields> lstVWVoucherFields = new List<VWVoucherFields>();
                    for (int i = 0; i < m_arrVWVoucherFields.Length; i++)
                    {
                        // For cash, only the amount and account definitions are bound, so every
                        // other field goes on to the id filter at the end of the loop.
                        if(m_iPaymentMode==1)
                        {
                            // Field id 16 is bound to this mode's own amount box and forced
                            // mandatory, and the continue keeps it out of the extra fields.
                            if(m_arrVWVoucherFields[i].iFieldId==16)
                            {
                                m_arrVWVoucherFields[i].bMandatory = true;
                                txtCashAmount.Tag = m_arrVWVoucherFields[i];
                                txtCashAmount.IsMandatory = m_arrVWVoucherFields[i].bMandatory;
                                continue;
                            }
                            else if(m_arrVWVoucherFields[i].iFieldId==4)
                            {
                                m_arrVWVoucherFields[i].bMandatory = true;
                                ocCashAccount.Tag = m_arrVWVoucherFields[i];
                                ocCashAccount.IsMandatory = m_arrVWVoucherFields[i].bMandatory;
                                continue;
                            }
                            else if (string.Compare(m_arrVWVoucherFields[i].sFieldName, "sInvoiceNo") == 0)
                            {
                                continue;
                            }
                        }
                        else if (m_iPaymentMode == 3)
                        {
                            if (m_arrVWVoucherFields[i].iFieldId == 16)
                            {
                                m_arrVWVoucherFields[i].bMandatory = true;
                                txtCardAmount.Tag = m_arrVWVoucherFields[i];
                                txtCardAmount.IsMandatory = m_arrVWVoucherFields[i].bMandatory;
                                continue;
                            }
                            else if (m_arrVWVoucherFields[i].iFieldId == 4)
                            {
                                m_arrVWVoucherFields[i].bMandatory = true;
                                ocCardDepostedIn.Tag = m_arrVWVoucherFields[i];
                                ocCardDepostedIn.IsMandatory = m_arrVWVoucherFields[i].bMandatory;
                                continue;
                            }
                            else if (string.Compare(m_arrVWVoucherFields[i].sFieldName, "iCardType") == 0)
                            {
                                m_arrVWVoucherFields[i].bMandatory = true;
                                ocCardType.Tag = m_arrVWVoucherFields[i];
                                ocCardType.IsMandatory = m_arrVWVoucherFields[i].bMandatory;
                                continue;
                            }
                            else if (string.Compare(m_arrVWVoucherFields[i].sFieldName, "sAuthorizationNo") == 0)
                            {
                                m_arrVWVoucherFields[i].bMandatory = true;
                                txtAuthorizationNo.Tag = m_arrVWVoucherFields[i];
                                txtAuthorizationNo.IsMandatory = m_arrVWVoucherFields[i].bMandatory;
                                continue;
                            }
                            else if (string.Compare(m_arrVWVoucherFields[i].sFieldName, "sInvoiceNo") == 0)
                            {
                                continue;
                            }

                        }
                        else if(m_iPaymentMode==2)
                        {
                            if (m_arrVWVoucherFields[i].iFieldId == 16)
                            {
                                m_arrVWVoucherFields[i].bMandatory = true;
                                txtCheckAmount.Tag = m_arrVWVoucherFields[i];
                                txtCheckAmount.IsMandatory = m_arrVWVoucherFields[i].bMandatory;
                                continue;
                            }
                            else if (m_arrVWVoucherFields[i].iFieldId == 4)
                            {
                                m_arrVWVoucherFields[i].bMandatory = true; 
                                ocChequeDepositedIn.Tag = m_arrVWVoucherFields[i];
                                ocChequeDepositedIn.IsMandatory = m_arrVWVoucherFields[i].bMandatory;
                                continue;
                            }
                            else if (string.Compare(m_arrVWVoucherFields[i].sFieldName, "sChequeNo") == 0)
                            {
                                m_arrVWVoucherFields[i].bMandatory = true;
                                txtChequeNo.Tag = m_arrVWVoucherFields[i];
                                txtChequeNo.IsMandatory = m_arrVWVoucherFields[i].bMandatory;
                                continue;
                            }
                            else if (string.Compare(m_arrVWVoucherFields[i].sFieldName, "sDrawnOn") == 0)
                            {
                                m_arrVWVoucherFields[i].bMandatory = true;
                                ocChequeDrawnOn.Tag = m_arrVWVoucherFields[i];
                                ocChequeDrawnOn.IsMandatory = m_arrVWVoucherFields[i].bMandatory;
                                continue;
                            }
                            else if (string.Compare(m_arrVWVoucherFields[i].sFieldName, "sInvoiceNo") == 0)
                            {
                                continue;
                            }
                        }
                        else if (m_iPaymentMode == 5)   
                        {
                            if (m_arrVWVoucherFields[i].iFieldId == 16)
                            {
                                m_arrVWVoucherFields[i].bMandatory = true; 
                                txtGiftCardAmount.Tag = m_arrVWVoucherFields[i];
                                txtGiftCardAmount.IsMandatory = m_arrVWVoucherFields[i].bMandatory;
                                continue;
                            }
                            else if (string.Compare(m_arrVWVoucherFields[i].sFieldName, "sCardNo") == 0)
                            {
                                m_arrVWVoucherFields[i].bMandatory = true; 
                                txtGiftCardNo.Tag = m_arrVWVoucherFields[i];
                                txtGiftCardNo.IsMandatory = m_arrVWVoucherFields[i].bMandatory;
                                continue;
                            }
                            else if (string.Compare(m_arrVWVoucherFields[i].sFieldName, "iValidUpto") == 0)
                            {
                                // Unlike the other bound fields, the valid-upto field keeps the
                                // mandatory flag the document defines instead of being forced to
                                // true.
                                dtpValidUpto.Tag = m_arrVWVoucherFields[i];
                                dtpValidUpto.IsMandatory = m_arrVWVoucherFields[i].bMandatory;
                                continue;
                            }
                            else if (string.Compare(m_arrVWVoucherFields[i].sFieldName, "sInvoiceNo") == 0)
                            {
                                continue;
                            }                           
                        }
                        else if (m_iPaymentMode == 4)
                        {
                            if (m_arrVWVoucherFields[i].iFieldId == 16)
                            {
                                m_arrVWVoucherFields[i].bMandatory = true; 
                                txtCouponTotal.Tag = m_arrVWVoucherFields[i];
                                txtCouponTotal.IsMandatory = m_arrVWVoucherFields[i].bMandatory;
                                continue;
                            }
                            else if (string.Compare(m_arrVWVoucherFields[i].sFieldName, "sStartingSerialNo") == 0)
                            {

                                m_arrVWVoucherFields[i].bMandatory = true; 
                                txtStartingSNo.Tag = m_arrVWVoucherFields[i];
                                txtStartingSNo.IsMandatory = m_arrVWVoucherFields[i].bMandatory;
                                continue;
                            }
                            else if (string.Compare(m_arrVWVoucherFields[i].sFieldName, "iNoOfCoupons") == 0)
                            {
                                m_arrVWVoucherFields[i].bMandatory = true; 
                                txtNoOfCoupon.Tag = m_arrVWVoucherFields[i];
                                txtNoOfCoupon.IsMandatory = m_arrVWVoucherFields[i].bMandatory;
                                continue;
                            }
                            else if (string.Compare(m_arrVWVoucherFields[i].sFieldName, "mCouponValue") == 0)
                            {
                                m_arrVWVoucherFields[i].bMandatory = true; 
                                txtCouponValue.Tag = m_arrVWVoucherFields[i];
                                txtCouponValue.IsMandatory = m_arrVWVoucherFields[i].bMandatory;
                                continue;
                            }
                            else if (string.Compare(m_arrVWVoucherFields[i].sFieldName, "iCouponType") == 0)
                            {
                                m_arrVWVoucherFields[i].bMandatory = true; 
                                ocCouponType.Tag = m_arrVWVoucherFields[i];
                                ocCouponType.IsMandatory = m_arrVWVoucherFields[i].bMandatory;
                                continue;
                            }
                            else if (string.Compare(m_arrVWVoucherFields[i].sFieldName, "sInvoiceNo") == 0)
                            {
                                continue;
                            }
                        }

                        // A field not claimed above becomes an extra control only if its id is
                        // outside this fixed list and it is not hidden; the listed ids are never
                        // given an extra control here.
                        if ((m_arrVWVoucherFields[i].iFieldId != 1) && (m_arrVWVoucherFields[i].iFieldId != 12) &&
                          (m_arrVWVoucherFields[i].iFieldId != 16) && (m_arrVWVoucherFields[i].iFieldId != 2) && (m_arrVWVoucherFields[i].iFieldId != 4) && (m_arrVWVoucherFields[i].iFieldId != 20) && (m_arrVWVoucherFields[i].iFieldId != 21) &&
                          (m_arrVWVoucherFields[i].iFieldId != 35) && (m_arrVWVoucherFields[i].iFieldId != 27) && (m_arrVWVoucherFields[i].iFieldId != 28) && (m_arrVWVoucherFields[i].iFieldId != 83) && !m_arrVWVoucherFields[i].bHidden)
                        {
                            // Fields keep the order of the fetched array, and that order decides
                            // which fields share a row in the two-column layout.
                            lstVWVoucherFields.Add(m_arrVWVoucherFields[i]);
                        }

                    }
                    // This runs even when no field survives the filter; CreateControls then clears
                    // the extra-field grid and adds nothing.
                    CreateControls(lstVWVoucherFields);
                }
            }
            catch(Exception ex)
            {
                MessageBox.Show(ex.Message);
            }


        }
        /// <summary>
        /// Clears grdExtraFields and builds one caption label and one control per field, choosing
        /// the control type from the field's data type. Each control is named after the field and
        /// carries its definition in Tag, and most types take their enabled state from the
        /// read-only flag.
        /// </summary>
        private void CreateControls(List<VWVoucherFields> lstFieldsToCreate)
        {

            try
            {
                // TFHead stays false throughout, so the caption choices below always use their
                // false branch.
                bool TFHead = false;
                // Both children and row definitions are cleared, so controls and rows from the
                // previous mode do not remain when a mode with fewer fields is chosen.
                grdExtraFields.Children.Clear();
                grdExtraFields.RowDefinitions.Clear();
                int NoOfRows = 0;
                if (lstFieldsToCreate != null && lstFieldsToCreate.Count > 0)
                {
                    // Fields are laid out two per row, so the row count is half the field count
                    // rounded up; for example 5 fields give 2.5, which rounds away from zero to 3
                    // rows.
                    NoOfRows = Convert.ToInt32(Math.Round((Convert.ToDecimal(lstFieldsToCreate.Count) / 2), MidpointRounding.AwayFromZero));
                    int rowcount = 0;
                    for (int k = 0; k < NoOfRows; k++)
                    {
                        RowDefinition RowDef = new RowDefinition();
                        RowDef.Height = new GridLength(30, GridUnitType.Pixel);
                        grdExtraFields.RowDefinitions.Add(RowDef);
                    }
                    // j counts fields actually placed; l and col are the label and control columns
                    // of the current field. For three fields with none skipped, field 0 goes to
                    // row 0 columns 0 and 1, field 1 to row 0 columns 2 and 3, and field 2 to row
                    // 1 columns 0 and 1, because j is 2 when i reaches 2.
                    int j = 0, l = 0, col = 1;
                    bool isInitial;

                    for (int i = 0; i < lstFieldsToCreate.Count; i++)
                    {
                        // Even positions go in the left label and control columns (0 and 1) and
                        // odd positions in the right ones (2 and 3).
                        if (i % 2 == 0)
                        {
                            isInitial = false;
                            // The row advances only at an even position after at least two fields
                            // have been placed, because j counts placed fields; a field skipped by
                            // continue is not counted, so the next field can land in a column that
                            // is already taken.
                            if (j > 0 && j % 2 == 0)
                                rowcount = rowcount + 1;
                        }
                        else
                            isInitial = true;
                        if (isInitial == true)
                        {
                            l = 2;
                            col = 3;
                        }
                        else
                        {
                            l = 0;
                            col = 1;
                        }
                        string ColName = Convert.ToString(GlobalPref.GetResourceValueResx(lstFieldsToCreate[i].sFieldName));
                        // When no resource text exists for the field name, the raw field name is
                        // used as the caption, and an invoice-number field is skipped without
                        // being counted.
                        if (ColName.Trim().Length == 0)
                        {
                            ColName = lstFieldsToCreate[i].sFieldName;
                            if (ColName == "sInvoiceNo")
                                continue;
                        }

                        Label LabelCaption = new Label() { Margin = new Thickness(3), VerticalContentAlignment = VerticalAlignment.Center };
                        // Personal-info fields and leaf option boxes whose master type id is above
                        // 1 show the document caption; all other fields show the resource name.
                        LabelCaption.Content = TFHead == false ?
                                             ((lstFieldsToCreate[i].iFieldId & (int)CoreMasters.DataStructs.SA_COREM_DataStructs.Masters.PersonalInfo.EmployeeInformation.Constants.PERSONALINFO) > 0 ||
                                              (lstFieldsToCreate[i].iDataTypeId == (int)MasterDataType.OptionBoxLeaf && lstFieldsToCreate[i].iMasterTypeId > 1) ? lstFieldsToCreate[i].sCaption : ColName) :
                                             lstFieldsToCreate[i].sCaption;
                        switch ((MasterDataType)(lstFieldsToCreate[i].iDataTypeId))
                        {
                            // A check box shows its own caption, so its label is still placed in
                            // the grid but hidden, and a read-only cash-bank transaction field is
                            // shown checked.
                            case MasterDataType.CheckBox://CheckBox
                                // Label
                                Grid.SetRow(LabelCaption, rowcount); Grid.SetColumn(LabelCaption, l);
                                grdExtraFields.Children.Add(LabelCaption);
                                LabelCaption.Visibility = Visibility.Hidden;

                                // Control
                                CheckBox ChkBox = new CheckBox();
                                ChkBox.Margin = new Thickness(2);
                                ChkBox.Name = lstFieldsToCreate[i].sFieldName; //To assgn field name to the name property of control
                                ChkBox.Content = TFHead == true ? lstFieldsToCreate[i].sCaption :
                                           ((lstFieldsToCreate[i].iFieldId & (int)CoreMasters.DataStructs.SA_COREM_DataStructs.Masters.PersonalInfo.EmployeeInformation.Constants.PERSONALINFO) > 0 ? lstFieldsToCreate[i].sCaption : GlobalPref.GetResourceValueResx(lstFieldsToCreate[i].sFieldName).ToString());
                                ChkBox.IsEnabled = !lstFieldsToCreate[i].bReadOnly;
                                if ((lstFieldsToCreate[i].iFieldId == (int)VTFIELDID.CashBankTransction) && lstFieldsToCreate[i].bReadOnly)
                                    ChkBox.IsChecked = true;
                                ChkBox.Tag = lstFieldsToCreate[i];
                                ChkBox.VerticalAlignment = VerticalAlignment.Center;
                                Grid.SetRow(ChkBox, rowcount); Grid.SetColumn(ChkBox, col);
                                grdExtraFields.Children.Add(ChkBox);
                                break;
                            // The date picker is added before its label, the reverse of the other
                            // cases; the grid row and columns are the same either way.
                            case MasterDataType.Date: // Date Time Picker
                                FControls.FDateTimePicker DtpGeneric = new FControls.FDateTimePicker();
                                DtpGeneric.Name = lstFieldsToCreate[i].sFieldName;
                                DtpGeneric.IsEnabled = !lstFieldsToCreate[i].bReadOnly;
                                DtpGeneric.VerticalAlignment = VerticalAlignment.Center;
                                DtpGeneric.Tag = lstFieldsToCreate[i];
                                Grid.SetRow(DtpGeneric, rowcount); Grid.SetColumn(DtpGeneric, col);
                                grdExtraFields.Children.Add(DtpGeneric);
                                DtpGeneric.Margin = new Thickness(2);
                                Grid.SetRow(LabelCaption, rowcount); Grid.SetColumn(LabelCaption, l);
                                grdExtraFields.Children.Add(LabelCaption);
                                break;
                            // Option boxes whose definition has a master type id above 0 browse a
                            // core master and are always mandatory. The others are user option
                            // boxes, which get a table only for the currency, letter-of-credit and
                            // payment-term field ids.
                            case MasterDataType.OptionBoxLeaf: // Option Control
                                Grid.SetRow(LabelCaption, rowcount); Grid.SetColumn(LabelCaption, l);
                                grdExtraFields.Children.Add(LabelCaption);
                                FControls.FOptionControl OpGeneric = new FControls.FOptionControl();
                                OpGeneric.Margin = new Thickness(2);
                                OpGeneric.VerticalAlignment = VerticalAlignment.Center;
                                //*********To Assign Field Name To The Name Property Of The Control*********
                                OpGeneric.Name = lstFieldsToCreate[i].sFieldName;
                                OpGeneric.Leave += new OptionEventHandler(optGeneric_Leave);
                                OpGeneric.Tag = lstFieldsToCreate[i];
                                OpGeneric.IsMandatory = lstFieldsToCreate[i].bMandatory;
                                if (lstFieldsToCreate[i].iMasterTypeId > 0)
                                {
                                    OpGeneric.OptionType = OptionControlType.Core;
                                    OpGeneric.MasterTypeId = lstFieldsToCreate[i].iMasterTypeId;
                                    OpGeneric.IsMandatory = true;
                                    // The label keeps the master type id and its option control in
                                    // its tag, and is bolded and wired to mouse handlers for
                                    // core-master fields.
                                    LabelCaption.Tag = new IdNamePair(lstFieldsToCreate[i].iMasterTypeId, OpGeneric);
                                    LabelCaption.MouseLeftButtonDown += lblGeneric_MouseLeftButtonDown;
                                    LabelCaption.MouseEnter += lblGeneric_MouseEnter;
                                    LabelCaption.MouseLeave += lblGeneric_MouseLeave;
                                    LabelCaption.FontWeight = FontWeights.Bold;
                                    // Business-partner boxes also request credit and payment
                                    // fields with each selection, and take the document's filter
                                    // when one is defined.
                                    if (lstFieldsToCreate[i].iMasterTypeId == (int)MasterTypes.BizPartner)
                                    {
                                        OpGeneric.MandatoryFields = "iCreditDays,fCreditLimit,iPaymentTerms,iAccountTypeId";
                                        if (!string.IsNullOrEmpty(lstFieldsToCreate[i].sFilterCondition))
                                            OpGeneric.Filter = lstFieldsToCreate[i].sFilterCondition;
                                    }
                                }
                                else
                                {
                                    OpGeneric.OptionType = OptionControlType.User;
                                    switch ((VTFIELDID)(lstFieldsToCreate[i].iFieldId))
                                    {
                                        case VTFIELDID.CurrencyName:
                                            OpGeneric.IsMandatory = true;
                                            OpGeneric.TableView = "vCore_CurrencyExchange";
                                            OpGeneric.PrimaryColumn = "iCurrencyId";
                                            OpGeneric.DisplayColumn = "sCurrencyCode";
                                            OpGeneric.MandatoryFields = "fExchangeRate,iNoOfDecimals,fGeneralRoundOff,iRoundingType";
                                            // The currency list is filtered to rates for the base
                                            // currency at the latest effective date on or before
                                            // the invoice date. The box is then disabled and
                                            // preset to the voucher currency.
                                            OpGeneric.Filter = string.Format(@"iBaseCurrencyId = {0} and iEffectiveDate = 
                                                            (select MAX(iEffectiveDate) from vCore_CurrencyExchange 
                                                            where iBaseCurrencyId = {0} and iEffectiveDate <= {1})", m_iBaseCurrency, m_iInvoiceDate);
                                            OpGeneric.IsEnabled = false;
                                            OpGeneric.SelectedID = m_iCurrencyId;
                                            break;
                                        case VTFIELDID.LetterOfCreditNo:
                                            OpGeneric.TableView = "mCore_LetterOfCredit";
                                            OpGeneric.PrimaryColumn = "iLetterOfCreditId";
                                            OpGeneric.DisplayColumn = "sLCNumber";
                                            break;
                                        case VTFIELDID.PaymentTermName:
                                            OpGeneric.TableView = "mCore_PaymentTerms";
                                            OpGeneric.PrimaryColumn = "iPaymentTermId";
                                            OpGeneric.DisplayColumn = "sPaymentCode";
                                            OpGeneric.MandatoryFields = "iDueDateType,iDueDateValue";
                                            break;
                                    }
                                }
                                // The read-only flag is applied after the type-specific setup, so
                                // it decides the enabled state of every option box, including
                                // those set up in the currency case.
                                OpGeneric.IsEnabled = !lstFieldsToCreate[i].bReadOnly;
                                OpGeneric.SelectedIDChanged += optGeneric_SelectedIDChanged;
                                Grid.SetRow(OpGeneric, rowcount); Grid.SetColumn(OpGeneric, col);
                                grdExtraFields.Children.Add(OpGeneric);
                                break;
                            // Combo items come from sDefaultValue only when it is not blank; with
                            // a blank default the combo is left without items.
                            case MasterDataType.CombBox: // ComboBox
                                Grid.SetRow(LabelCaption, rowcount); Grid.SetColumn(LabelCaption, l);
                                grdExtraFields.Children.Add(LabelCaption);
                                FControls.FComboBox CmbGeneric = new FControls.FComboBox();
                                CmbGeneric.Tag = lstFieldsToCreate[i];
                                CmbGeneric.Margin = new Thickness(2);
                                CmbGeneric.VerticalAlignment = VerticalAlignment.Center;
                                CmbGeneric.Name = lstFieldsToCreate[i].sFieldName;
                                CmbGeneric.IsEnabled = !lstFieldsToCreate[i].bReadOnly;
                                CmbGeneric.IsMandatory = lstFieldsToCreate[i].bMandatory;
                                if (lstFieldsToCreate[i].sDefaultValue.Trim().Length != 0)
                                {
                                    // The default value is read as alternating id,name pairs, so
                                    // "1,A,2,B" gives two items. An odd count of parts will throw
                                    // when the last name is read.
                                    String[] strArr = lstFieldsToCreate[i].sDefaultValue.Split(',');
                                    IdNamePair[] datapair = new IdNamePair[strArr.Length / 2];
                                    int i1 = 0;
                                    int j1 = 0;
                                    while (i1 < strArr.Length)
                                    {
                                        datapair[j1] = new IdNamePair(Convert.ToInt32(strArr[i1]), strArr[i1 + 1]);
                                        j1++;
                                        i1 = i1 + 2;
                                    }
                                    CmbGeneric.IsMandatory = lstFieldsToCreate[i].bMandatory;
                                    CmbGeneric.ItemsSource = datapair;
                                    CmbGeneric.SelectedValuePath = "ID";
                                    CmbGeneric.DisplayMemberPath = "Name";
                                    CmbGeneric.SelectedIndex = 0;
                                }

                                Grid.SetRow(CmbGeneric, rowcount); Grid.SetColumn(CmbGeneric, col);
                                grdExtraFields.Children.Add(CmbGeneric);
                                CmbGeneric.LostFocus += new RoutedEventHandler(cmbGeneric_LostFocus);

                                break;
                            // A boolean combo lists each comma-separated part of the default value
                            // as a plain string item, so "Yes,No" gives two items and no item is
                            // preselected.
                            case MasterDataType.BooleanCombobox:
                                // Label
                                Grid.SetRow(LabelCaption, rowcount); Grid.SetColumn(LabelCaption, l);
                                grdExtraFields.Children.Add(LabelCaption);

                                // Control
                                FControls.FComboBox BolGeneric = new FControls.FComboBox();
                                BolGeneric.Tag = lstFieldsToCreate[i];
                                BolGeneric.Margin = new Thickness(2);
                                BolGeneric.VerticalAlignment = VerticalAlignment.Center;
                                BolGeneric.Name = lstFieldsToCreate[i].sFieldName;
                                BolGeneric.IsEnabled = !lstFieldsToCreate[i].bReadOnly;
                                //******************To Assign The Default Values To The DropDownBox******************
                                String[] tempSArr = lstFieldsToCreate[i].sDefaultValue.Split(',');
                                BolGeneric.IsMandatory = lstFieldsToCreate[i].bMandatory;
                                BolGeneric.ItemsSource = tempSArr;
                                BolGeneric.IsMandatory = lstFieldsToCreate[i].bMandatory;
                                Grid.SetRow(BolGeneric, rowcount); Grid.SetColumn(BolGeneric, col);
                                grdExtraFields.Children.Add(BolGeneric);
                                BolGeneric.LostFocus += new RoutedEventHandler(cmbGeneric_LostFocus);
                                break;
                            // Time pickers take no mandatory flag from the definition; only the
                            // read-only flag is applied.
                            case MasterDataType.TimePicker:
                                // Label
                                Grid.SetRow(LabelCaption, rowcount); Grid.SetColumn(LabelCaption, l);
                                grdExtraFields.Children.Add(LabelCaption);
                                // Control
                                FControls.FTimePickerControl FTimePicker = new FControls.FTimePickerControl();
                                FTimePicker.Tag = lstFieldsToCreate[i];
                                FTimePicker.Margin = new Thickness(2);
                                FTimePicker.VerticalAlignment = VerticalAlignment.Center;
                                FTimePicker.Name = lstFieldsToCreate[i].sFieldName;
                                FTimePicker.IsEnabled = !lstFieldsToCreate[i].bReadOnly;
                                Grid.SetRow(FTimePicker, rowcount); Grid.SetColumn(FTimePicker, col);
                                grdExtraFields.Children.Add(FTimePicker);
                                break;
                            // All other data types become a text box, whose input type is decimal
                            // for Double, integer for Integer and plain string otherwise.
                            default: // text box
                                Grid.SetRow(LabelCaption, rowcount); Grid.SetColumn(LabelCaption, l);
                                grdExtraFields.Children.Add(LabelCaption);
                                // FTextControl
                                FTextBox TxtGeneric = new FTextBox();
                                TxtGeneric.Margin = new Thickness(2);
                                TxtGeneric.VerticalAlignment = VerticalAlignment.Center;
                                // This branch is reached only when the field has a resource
                                // caption named sInvoiceNo, because the raw-name case was skipped
                                // above. The box then carries the invoice number but is hidden and
                                // disabled.
                                if (ColName == "sInvoiceNo")
                                {
                                    TxtGeneric.Text = m_sInvoiceNo;
                                    TxtGeneric.IsEnabled = false;
                                    TxtGeneric.Visibility = Visibility.Hidden;
                                }
                                else
                                {
                                    TxtGeneric.Text = lstFieldsToCreate[i].sDefaultValue;
                                    TxtGeneric.IsEnabled = !lstFieldsToCreate[i].bReadOnly;
                                }
                                TxtGeneric.WaterMarkText = lstFieldsToCreate[i].sBannerText;
                                TxtGeneric.IsMandatory = lstFieldsToCreate[i].bMandatory;
                                TxtGeneric.ToolTip = lstFieldsToCreate[i].sToolTip;
                                TxtGeneric.Name = lstFieldsToCreate[i].sFieldName;
                                TxtGeneric.IsMandatory = lstFieldsToCreate[i].bMandatory;
                                TxtGeneric.Tag = lstFieldsToCreate[i];
                                // Fields whose id has the NONEDITABLE bit set are always disabled,
                                // whatever the read-only flag says.
                                if ((lstFieldsToCreate[i].iFieldId & (int)CoreMasters.DataStructs.SA_COREM_DataStructs.Masters.PersonalInfo.EmployeeInformation.Constants.NONEDITABLE) > 0)
                                    TxtGeneric.IsEnabled = false;
                                //**********To Set The Format For The Control**********
                                TxtGeneric.TextBoxType = lstFieldsToCreate[i].iDataTypeId == (int)MasterDataType.Double ? FTextBox.FTextBoxType.Decimal : lstFieldsToCreate[i].iDataTypeId == (int)MasterDataType.Integer ? FTextBox.FTextBoxType.Int : FTextBox.FTextBoxType.String;
                                TxtGeneric.LostFocus += new RoutedEventHandler(txtGeneric_LostFocus);
                                Grid.SetRow(TxtGeneric, rowcount); Grid.SetColumn(TxtGeneric, col);
                                grdExtraFields.Children.Add(TxtGeneric);

                                break;
                        }//switch ended

                        j++;

                    }//For ended
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        #region Core Label MouseEvents

        void lblGeneric_MouseLeave(object sender, MouseEventArgs e)
        {
        }

        void lblGeneric_MouseEnter(object sender, MouseEventArgs e)
        {
        }

        void lblGeneric_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }

        #endregion

        void optGeneric_SelectedIDChanged(object sender, OptionArgs o)
        {

        }

        void txtGeneric_LostFocus(object sender, RoutedEventArgs e)
        {

        }

        void cmbGeneric_LostFocus(object sender, RoutedEventArgs e)
        {

        }

        void optGeneric_Leave(object sender, OptionArgs o)
        {

        }
        
       /// <summary>
       /// Reads the tagged values out of grdMain through GetSetDataFromAllControls; the
       /// HPDownPaymentData getter and the ControlData getter use this as their source of extra
       /// values.
       /// </summary>
       private List<IdNameTag> GetDataFromControl()
        {
            List<IdNameTag> lstData = GetSetDataFromAllControls.GetDatafromControls(grdMain);
            // The save flag is refreshed each time control data is read, so CanSaveRecord reflects
            // only the most recent read.
            bSave = GetSetDataFromAllControls.CanSaveRecord;
            return lstData;
        }

       /// <summary>
       /// Gets the Coupon values as per the entered amount.
        ///  No of coupons and coupon value default to 1 when empty
        ///  Coupon Total = NoofCoupons*Coupon Value
       /// </summary>
       private void GetGiftCouponValues()
       {
           // Empty count or value is filled with 1 and the method returns at once, so the total is
           // recomputed only on a later focus loss.
           if (txtNoOfCoupon.Text.Length <= 0)
           {
               txtNoOfCoupon.Text = "1";
               return;
           }
           if (txtCouponValue.Text.Length <= 0)
           {
               txtCouponValue.Text = "1";
               return;
           }

        // A total is computed only when a starting serial number is also present; without one, the
        // total box keeps its earlier value.
        if (txtCouponValue.Text.Length > 0 && txtStartingSNo.Text.Length > 0 && txtNoOfCoupon.Text.Length > 0)
            GetGiftCardAmount();
       }

       /// <summary>
       /// To get The Gift card Amout
       /// </summary>
       private void GetGiftCardAmount()
       {
           // The total is count times value; for example 3 coupons of 50 give 150.
           txtCouponTotal.Text = Convert.ToString(Convert.ToDecimal(txtNoOfCoupon.Text) * Convert.ToDecimal(txtCouponValue.Text));
       }

       /// <summary>
       /// To SetPickedAmount to text box
       /// </summary>
       private void SetPickedAmount()
       {
            // Adds m_dBalanceAmount to whatever the active mode's amount box holds, with the mode
            // taken from the combo. The pick button and the Amount setter both call this, so the
            // parent must set BalanceAmount first.
            try
            {
                m_iPaymentMode =Convert.ToInt32(cmbPaymentMode.SelectedValue);
                // With Select (0) no case runs and no box changes. Non-numeric text in the box
                // throws, the error is shown, and the box keeps its text.
                switch (m_iPaymentMode)
                {
                    case 1:
                        // Picking adds the current balance to what is already typed, so picking
                        // twice adds the balance twice; an empty box counts as 0.
                        txtCashAmount.Text = Convert.ToString(m_dBalanceAmount + Convert.ToDecimal(txtCashAmount.Text == "" ? "0" : txtCashAmount.Text));
                        break;
                    case 2:
                        txtCheckAmount.Text = Convert.ToString(m_dBalanceAmount + Convert.ToDecimal(txtCheckAmount.Text == "" ? "0" : txtCheckAmount.Text));
                        break;
                    case 3:
                        txtCardAmount.Text = Convert.ToString(m_dBalanceAmount + Convert.ToDecimal(txtCardAmount.Text == "" ? "0" : txtCardAmount.Text));
                        break;
                    case 4:
                        txtCouponTotal.Text = Convert.ToString(m_dBalanceAmount + Convert.ToDecimal(txtCouponTotal.Text == "" ? "0" : txtCouponTotal.Text));
                        break;
                   case 5:
                        txtGiftCardAmount.Text = Convert.ToString(m_dBalanceAmount + Convert.ToDecimal(txtGiftCardAmount.Text == "" ? "0" : txtGiftCardAmount.Text));
                        break;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
       }

       /// <summary>
       /// TO GetPicledAmout
       /// </summary>
       /// <returns></returns>
       private decimal GetPickedAmount()
       {
            // Reads the active mode's amount box, treating empty text as 0, and stores the result
            // in m_dAmount before returning it.
            try
            {
                m_iPaymentMode = Convert.ToInt32(cmbPaymentMode.SelectedValue);
                decimal dBalanceAmount=0;
                // With Select no case runs, so the amount kept from an earlier read or set is
                // returned unchanged.
                switch (m_iPaymentMode)
                {
                    case 1:
                        if (txtCashAmount.Text.Length > 0)
                            dBalanceAmount = Convert.ToDecimal(txtCashAmount.Text);
                        m_dAmount = dBalanceAmount;
                        break;
                    case 2:
                        if (txtCheckAmount.Text.Length > 0)
                            dBalanceAmount = Convert.ToDecimal(txtCheckAmount.Text);
                        m_dAmount = dBalanceAmount;
                        break;
                    case 3:
                        if (txtCardAmount.Text.Length > 0)
                            dBalanceAmount = Convert.ToDecimal(txtCardAmount.Text);
                        m_dAmount = dBalanceAmount;
                        break;
                    case 5:
                        if (txtGiftCardAmount.Text.Length > 0)
                           dBalanceAmount = Convert.ToDecimal(txtGiftCardAmount.Text);
                        m_dAmount = dBalanceAmount;
                        break;
                    case 4:
                        if (txtCouponTotal.Text.Length > 0)
                            dBalanceAmount = Convert.ToDecimal(txtCouponTotal.Text);
                        m_dAmount = dBalanceAmount;
                        break;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            // When reading fails, the amount kept from the last successful read or set is
            // returned.
            return m_dAmount;


       }

        #endregion
 
        #region Events

       private void txtStartingSNo_LostFocus(object sender, TextChangedEventArgs e)
       {
           
       }

        private void txtAmount_TextChanged(object sender, RoutedEventArgs e)
        {
            
        }

        /// <summary>
        ///event is raised, when the text in txtAmount box is changed
        /// Triggers the OnTextPickAmountClick event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txtAmount_LostFocus(object sender, RoutedEventArgs e)
       {
           // Raises the event with the original sender, so a handler can tell which box lost
           // focus.
           if (OnTextPickAmountChanged != null)
               OnTextPickAmountChanged(sender,e);
       }

        /// <summary>
        /// To Excute on Picking The Amount 
        /// Triggers The Event OnPickAmountClick.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnPickCashAmt_Click(object sender, RoutedEventArgs e)
        {
            // The amount is set only when a parent has subscribed, and it is set before that
            // parent is notified so the parent reads the updated amount.
            if (OnPickAmountClick != null)
            {
                SetPickedAmount();
                OnPickAmountClick(this, e);
            }
        }


        /// <summary>
        /// An empty starting serial number shows a prompt and returns, so neither the coupon total
        /// nor the parent is updated.
        /// </summary>
        private void txtStartingSNo_LostFocus(object sender, RoutedEventArgs e)
        {
            if (txtStartingSNo.Text.Length <= 0)
            {
                MessageBox.Show(GlobalPref.GetResourceValueResx("msgEnterthestartingseriesnumber"));
                return;
            }
            GetGiftCouponValues();
            if (OnTextPickAmountChanged != null)
                OnTextPickAmountChanged(sender, e);
        }

        /// <summary>
        /// A count change refreshes the coupon total first, so the parent is notified after the
        /// total box holds its new value.
        /// </summary>
        private void txtNoOfCoupon_LostFocus(object sender, RoutedEventArgs e)
        {
            GetGiftCouponValues();
            if (OnTextPickAmountChanged != null)
                OnTextPickAmountChanged(sender, e);
        }

        /// <summary>
        /// To Raise The Event AddPaymentMethodMethod
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            // With no subscriber the row keeps its add state; otherwise the row switches to
            // showing the mode combo and the delete button.
            if (OnAddPaymentMethodClick != null)
                OnAddPaymentMethodClick(this, e);
            else
                return;
            btnDelete.Visibility = Visibility.Visible;
            cmbPaymentMode.Visibility = Visibility.Visible;
            btnAdd.Visibility = Visibility.Collapsed;
            ++m_iRow;
        }

        /// <summary>
        /// To Raise The Event OnDeletePaymentMethodMethod
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            // Only notifies the subscriber; this control does not hide, clear or detach itself
            // here.
            if (OnDeletePaymentMethodClick != null)
                OnDeletePaymentMethodClick(this, e);
        }

        /// <summary>
        /// To Get The Voucher Fields According To The Payment Method.
        /// To Create The Controls for the ExtraFields.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cmbPaymentMode_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // A new mode is taken only when it differs from the stored one and is above zero;
                // re-picking the same mode or picking "Select" falls through and rebuilds the
                // panel for the mode already stored, unless that stored mode is still Select, in
                // which case nothing changes.
                if (m_iPaymentMode != Convert.ToInt32(cmbPaymentMode.SelectedValue) && (Convert.ToInt32(cmbPaymentMode.SelectedValue) > 0))
                    m_iPaymentMode = Convert.ToInt32(cmbPaymentMode.SelectedValue);
                else if (m_iPaymentMode == (int)PaymentMethod.Select)
                    return;
                // All five mode grids are collapsed first so that exactly one of them is visible
                // after the switch; skipping this would leave the previous mode's grid showing
                // beside the new one.
                grdCash.Visibility = Visibility.Collapsed;
                grdCard.Visibility = Visibility.Collapsed;
                grdCheque.Visibility = Visibility.Collapsed;
                grdGiftCard.Visibility = Visibility.Collapsed;
                grdGiftCoupon.Visibility = Visibility.Collapsed;
                // For example, with cash stored and card chosen, m_iPaymentMode becomes the card
                // value and only grdCard is shown. Choosing Select afterwards leaves card stored
                // and rebuilds the card panel again.
                switch(m_iPaymentMode)
                {
                    case 1:
                        grdCash.Visibility = Visibility.Visible;
                        GetVoucherFieldsByVoucherType(m_iCashReceipt);
                        // VoucherTypeId exposes the receipt document of the chosen mode and is set
                        // whenever a mode's fields are fetched.
                        VoucherTypeId = m_iCashReceipt;
                        break;
                    case 3: 
                        GetVoucherFieldsByVoucherType(m_iCardReceipt);
                        VoucherTypeId = m_iCardReceipt;
                        grdCard.Visibility = Visibility.Visible;
                        break;
                    case 2:
                        GetVoucherFieldsByVoucherType(m_iChequeReceipt);
                        VoucherTypeId = m_iChequeReceipt;
                        grdCheque.Visibility = Visibility.Visible;
                        
                        break;
                    case 5: 
                        GetVoucherFieldsByVoucherType(m_iGiftCardReceipt);
                        VoucherTypeId = m_iGiftCardReceipt;
                        grdGiftCard.Visibility = Visibility.Visible;
                        break;
                    case 4: 
                        GetVoucherFieldsByVoucherType(m_iGifCouponReceipt);
                        VoucherTypeId = m_iGifCouponReceipt;
                        grdGiftCoupon.Visibility = Visibility.Visible;
                        break;

                }
                // Extra fields are rebuilt from the field list just fetched for the chosen receipt
                // document, so this must run after the fetch in the switch above.
                CreateExtraFields();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
     }
       
        #endregion

        #region Properties

        /// <summary>
        /// Setting pushes the list into the tagged controls of this whole user control. Reading
        /// returns what grdMain holds and updates CanSaveRecord as a side effect.
        /// </summary>
        public List<IdNameTag> ControlData
        {
            set
            {
                m_lstData = value;
                GetSetDataFromAllControls.SetDataToControls(this, m_lstData);
            }
            get
            {
                // Reading this property also updates CanSaveRecord as a side effect.
                return GetDataFromControl();
            }

        }

        /// <summary>
        /// Setting records the value and then adds the current balance to the active amount box;
        /// the value itself is not written into the box. Reading parses the active box through
        /// GetPickedAmount.
        /// </summary>
        public decimal Amount
        {
            set
            {
                m_dAmount = value;
                SetPickedAmount();
            }
            get
            {
               return GetPickedAmount();
            }
        }

        public decimal AdvanceAmount
        {
            set
            {
                m_dAdvanceAmount = value;
            }
        }

        /// <summary>
        /// Must be set before a pick or before Amount is set, since SetPickedAmount adds this
        /// balance to the active amount box.
        /// </summary>
        public decimal BalanceAmount
        {
            set
            {
                m_dBalanceAmount = value;
            }
        }

        /// <summary>
        /// Setting replaces the record and fills the controls. The combo change inside raises
        /// SelectionChanged, so setting a record with a payment type also fetches field definitions
        /// from the server.
        /// </summary>
        public HPDownPayment HPDownPaymentData
        {

            set
            {
                m_objHPDownPayment = value;
                SetDataToDefaultCtrls();
            }
            get
            {
                // Each read copies the visible controls into the stored record before returning
                // it, so the record tracks the current screen.
                GetDataFromDefaultCtrls();
                return m_objHPDownPayment;
            }
        }

        /// <summary>
        /// Reports the save flag from the most recent read of control data; it is true before any
        /// read.
        /// </summary>
        public bool CanSaveRecord
        {
            get 
            { 
                return this.bSave; 
            }
            
        }

        /// <summary>
        /// Set whenever a mode's fields are fetched, and 0 until then.
        /// </summary>
        public int VoucherTypeId { get; set; }

        /// <summary>
        /// Updates the voucher date used by the valid-upto check and moves the picker to that date,
        /// replacing any date already chosen.
        /// </summary>
        public int Date
        {
            set
            {
                m_iDate = value; 
                dtpValidUpto.Date = m_iDate;
            }
        }

        #endregion

        /// <summary>
        /// A coupon value change refreshes the total and then notifies the parent, matching the
        /// count and serial-number handlers.
        /// </summary>
        private void txtCouponValue_LostFocus(object sender, RoutedEventArgs e)
        {
            GetGiftCouponValues();
            if (OnTextPickAmountChanged != null)
                OnTextPickAmountChanged(sender, e);
        }

        private void dtpValidUpto_LostFocus(object sender, RoutedEventArgs e)
        {
            // Dates are compared as integers, so a valid-upto date earlier than the voucher date
            // only raises a notice and is not reset.
            if (dtpValidUpto.Date < m_iDate)
                MessageBox.Show(GlobalPref.GetResourceValueResx("msgValiditycannotbebeforeInvoicedate"), GlobalPref.GetResourceValueResx("tItemInstallmentHead"), MessageBoxButton.OK, MessageBoxImage.Information);
        }
               
    }
}
