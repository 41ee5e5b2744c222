/*
 * Builds a popup where the user composes a filter over nine fixed fields (two dates, cheque,
 * voucher and PDC numbers, narration, debit and credit amounts, and an account picker) and returns
 * it both as filter text and as structured criteria. The constructor stores any criteria passed
 * in, then fills the filter control and restores those criteria into it. On OK the control's
 * filter text is rewritten so the Debit field compares absolute values and the account column
 * carries a table alias, and both results are left in public fields for the caller to read. Cancel
 * clears only the text.
 */
using System;
using System.Windows;
using FControls;
using Focus.Common.DataStructs;
using System.Windows.Controls;
using System.Text.RegularExpressions;

namespace Focus.CoreTransaction.UI
{
    /// <summary>
    /// Interaction logic for wndBRSFilter.xaml
    /// </summary>
    public partial class wndBRSFilter : FPopupWindow
    {
        /// <summary>
        /// Read by the caller after the dialog closes; an empty string means no filter, both after
        /// OK with nothing entered and after Cancel.
        /// </summary>
        public string m_strFilterString = string.Empty;
        /// <summary>
        /// Holds the criteria given to the constructor until OK replaces them with the control's
        /// current criteria, or with null when the filter is empty.
        /// </summary>
        public AdvanceFilterQuery[] m_arrAdvFilterQuery;
        #region Constructor
        public wndBRSFilter(AdvanceFilterQuery[] arrFilterQuery)
        {
            this.InitializeComponent();
            // Must be stored before FormFilterGrid runs, because that method reads this field to
            // restore earlier criteria; a null array just skips the restore.
            m_arrAdvFilterQuery = arrFilterQuery;
            FormFilterGrid();
        }
        #endregion

        #region Events

        /// <summary>
        /// Sets DialogResult on every path that does not throw, but unlike btnCancel_Click it does
        /// not call Close itself.
        /// </summary>
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Raw text produced by the filter control; an empty string takes the else branch
                // below.
                m_strFilterString = fltrBRS.FilterString;
                // For example, Debit > 100 AND sNarration = 'Debit note' becomes abs(Debit) > 100
                // AND sNarration = 'Debit note' after the first rewrite, and AccountId = 5 becomes
                // InnerTable.AccountId = 5 after the second.
                if (m_strFilterString != string.Empty)
                {
                    // The debit field is matched on its absolute value. Only the whole word
                    // "Debit" outside quoted literals is rewritten, so typed values are kept.
                    m_strFilterString = Regex.Replace(m_strFilterString, @"'(?:[^']|'')*'|\bDebit\b", m => m.Value.StartsWith("'") ? m.Value : "abs(Debit)");
                    // Qualifies the account column with the InnerTable alias, so wherever this
                    // filter text is applied a table with that alias must be in scope. Every
                    // occurrence of "AccountId" is rewritten as plain text.
                    m_strFilterString = m_strFilterString.Replace("AccountId", "InnerTable.AccountId");
                    // The structured criteria are taken as the control reports them and are not
                    // rewritten, so they keep the plain Debit and AccountId names.
                    m_arrAdvFilterQuery = fltrBRS.AdvanceFilterQuery;
                    DialogResult = true;
                }
                else
                {
                    // An empty filter still closes with DialogResult true, so a true result alone
                    // does not mean a filter was set.
                    m_strFilterString = "";
                    m_arrAdvFilterQuery = null;
                    DialogResult = true;
                }
            }
            catch (Exception)
            {
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Fill the filter fields in the filter grid
        /// </summary>
        private void FormFilterGrid()
        {
            try
            {
                // The array length must equal the number of fields added below; indices 0 to 8
                // hold Ids 1 to 9 in the same order.
                FilterClass.DynamicFilterFields[] objDynamicFilterFields = new FilterClass.DynamicFilterFields[9];

                FilterClass.DynamicFilterFields objChqClearingDate = new FilterClass.DynamicFilterFields();
                objChqClearingDate.FieldHeader = "Clearance Date";
                objChqClearingDate.IsDefault = true;
                objChqClearingDate.Id = 1;
                objChqClearingDate.FieldName = "iDueDate";
                objChqClearingDate.ControlType = FilterClass.FilterControlType.DateTimePicker;
                objChqClearingDate.MasterDataType = MasterDataType.DateTime;
                objChqClearingDate.DefaultValue = Convert.ToString(0);
                objDynamicFilterFields[0] = objChqClearingDate;

                FilterClass.DynamicFilterFields objChqNo = new FilterClass.DynamicFilterFields();
                objChqNo.Id = 2;
                objChqNo.FieldHeader = "Cheque Number";
                objChqNo.IsDefault = true;
                objChqNo.FieldName = "sChequeNo";
                objChqNo.ControlType = FilterClass.FilterControlType.TextBox;
                objChqNo.MasterDataType = MasterDataType.String;
                objChqNo.DefaultValue = "";
                objChqNo.TextboxSettings = new FilterClass.TextBoxDet();
                objChqNo.TextboxSettings.IsFTextBox = false;
                objChqNo.TextboxSettings.IsMandatory = false;
                objDynamicFilterFields[1] = objChqNo;

                FilterClass.DynamicFilterFields objCreditAmount = new FilterClass.DynamicFilterFields();
                objCreditAmount.Id = 3;
                objCreditAmount.FieldHeader = "Debit Amount";
                objCreditAmount.IsDefault = true;
                // This FieldName is the whole word that btnOK_Click rewrites to abs(Debit);
                // renaming it here without changing that regex would drop the absolute-value
                // comparison.
                objCreditAmount.FieldName = "Debit";
                objCreditAmount.MasterDataType = MasterDataType.Double;
                objCreditAmount.ControlType = FilterClass.FilterControlType.TextBox;
                objCreditAmount.DefaultValue = "0";
                objCreditAmount.TextboxSettings = new FilterClass.TextBoxDet();
                objCreditAmount.TextboxSettings.IsFTextBox = true;
                objCreditAmount.TextboxSettings.IsMandatory = false;
                // DecimalOnly limits input for this amount to decimal numbers; the Credit field
                // below uses the same setting.
                objCreditAmount.TextboxSettings.TextBoxType = FTextBox.FTextBoxType.DecimalOnly;
                objDynamicFilterFields[2] = objCreditAmount;

                FilterClass.DynamicFilterFields objDocDate = new FilterClass.DynamicFilterFields();
                objDocDate.FieldHeader = "Document Date";
                objDocDate.IsDefault = true;
                objDocDate.Id = 4;
                objDocDate.FieldName = "iDate";
                objDocDate.ControlType = FilterClass.FilterControlType.DateTimePicker;
                objDocDate.MasterDataType = MasterDataType.DateTime;
                objDocDate.DefaultValue = Convert.ToString(0);
                objDynamicFilterFields[3] = objDocDate;

                FilterClass.DynamicFilterFields objDocNo = new FilterClass.DynamicFilterFields();
                objDocNo.FieldHeader = "Voucher No";
                objDocNo.IsDefault = true;
                objDocNo.Id = 5;
                objDocNo.FieldName = "sVoucherNo";
                objDocNo.ControlType = FilterClass.FilterControlType.TextBox;
                objDocNo.MasterDataType = MasterDataType.String;
                objDocNo.DefaultValue = "";
                objDocNo.TextboxSettings = new FilterClass.TextBoxDet();
                objDocNo.TextboxSettings.IsFTextBox = false;
                objDocNo.TextboxSettings.IsMandatory = false;
                objDynamicFilterFields[4] = objDocNo;

                FilterClass.DynamicFilterFields objNarration = new FilterClass.DynamicFilterFields();
                objNarration.Id = 6;
                objNarration.FieldHeader = "Narration";
                objNarration.IsDefault = true;
                objNarration.FieldName = "sNarration";
                objNarration.ControlType = FilterClass.FilterControlType.TextBox;
                objNarration.MasterDataType = MasterDataType.String;
                objNarration.DefaultValue = "";
                objNarration.TextboxSettings = new FilterClass.TextBoxDet();
                objNarration.TextboxSettings.IsFTextBox = false;
                objNarration.TextboxSettings.IsMandatory = false;
                objDynamicFilterFields[5] = objNarration;

                FilterClass.DynamicFilterFields objPonNo = new FilterClass.DynamicFilterFields();
                objPonNo.Id = 7;
                objPonNo.FieldHeader = "PDC No";
                objPonNo.IsDefault = true;
                objPonNo.FieldName = "PDCNo";
                objPonNo.ControlType = FilterClass.FilterControlType.TextBox;
                objPonNo.MasterDataType = MasterDataType.String;
                objPonNo.DefaultValue = "";
                objPonNo.TextboxSettings = new FilterClass.TextBoxDet();
                objPonNo.TextboxSettings.IsFTextBox = false;
                objPonNo.TextboxSettings.IsMandatory = false;
                objDynamicFilterFields[6] = objPonNo;

                FilterClass.DynamicFilterFields objDebitAmount = new FilterClass.DynamicFilterFields();
                objDebitAmount.Id = 8;
                objDebitAmount.FieldHeader = "Credit Amount";
                objDebitAmount.IsDefault = true;
                objDebitAmount.FieldName = "Credit";
                objDebitAmount.ControlType = FilterClass.FilterControlType.TextBox;
                objDebitAmount.MasterDataType = MasterDataType.Double;
                objDebitAmount.DefaultValue = "0";
                objDebitAmount.TextboxSettings = new FilterClass.TextBoxDet();
                objDebitAmount.TextboxSettings.IsFTextBox = true;
                objDebitAmount.TextboxSettings.TextBoxType = FTextBox.FTextBoxType.DecimalOnly;
                objDynamicFilterFields[7] = objDebitAmount;

                FilterClass.DynamicFilterFields objVendorName = new FilterClass.DynamicFilterFields();
                objVendorName.Id = 9;
                objVendorName.FieldHeader = "Account";
                objVendorName.IsDefault = true;
                // Must stay "AccountId" for the InnerTable qualification in btnOK_Click to apply
                // to this field.
                objVendorName.FieldName = "AccountId";
                objVendorName.ControlType = FilterClass.FilterControlType.OptionControl;
                objVendorName.MasterDataType = MasterDataType.OptionList;
                objVendorName.OptionControlSettings = new FilterClass.OptionControlDet();
                objVendorName.OptionControlSettings.MasterTypeId = 1;
                objVendorName.OptionControlSettings.OptionType = OptionControlType.FMasterListBox;
                objVendorName.OptionControlSettings.PrimaryColumn = "sName";
                objVendorName.OptionControlSettings.DisplayColumn = "iMasterId";
                objDynamicFilterFields[8] = objVendorName;

                // The field list is assigned before any saved criteria; when no criteria were
                // passed in, AdvanceFilterQuery is left untouched.
                fltrBRS.FilterDataSource = objDynamicFilterFields;
                if (m_arrAdvFilterQuery != null)
                {
                    fltrBRS.AdvanceFilterQuery = m_arrAdvFilterQuery;
                }
            }
            catch (Exception)
            {
            }
        }
        #endregion

        /// <summary>
        /// Clears only the filter text, leaving m_arrAdvFilterQuery as the constructor received it,
        /// and closes explicitly after setting DialogResult false.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            m_strFilterString = "";
            DialogResult = false;
            this.Close();
        }
    }
}
