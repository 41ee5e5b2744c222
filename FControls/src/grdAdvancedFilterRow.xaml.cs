/*
 * Edits one condition row of an advanced filter: conjunction, condition field, operator,
 * compare-with mode and compare value. Each part is a label that is swapped for its editor on a
 * click or Space, and swapped back when that editor loses focus or closes its drop-down. In Value
 * mode, AddControl builds a value editor that matches the field's control type. That editor's
 * commit handler calls AddTextBlock, which writes the label, stores iValue and SelectedValue and
 * removes the editor. SelectedField, SelectedValue, iValue, strCompareWithValue and
 * SelectedCompareWith carry state between the handlers. FilterDataSource must be set before value
 * editors are built or field types are compared.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using static FControls.FilterClass;

namespace FControls
{
    /// <summary>
    /// Interaction logic for advanceFilterRow.xaml.
    /// </summary>
    public partial class grdAdvanceFilterRow : Grid
    {
        // Hold the Filter DataSource
        private FilterClass.DynamicFilterFields[] m_arrGetDataSource;

        // Hold CompareField Filter DataSource
        private FilterClass.DynamicFilterFields[] m_CompareWithFieldDataSource;

        // Hold the value for the selected type
        public int iValue;

        // Holds Date Range Constants Values
        public List<ComboTreeViewModel> DateRangeItemsSource { get; set;}

        // Hold Selected values;
        public object SelectedValue { get; set;}

        /// <summary>
        /// Condition field last chosen in cmbOptSelectField, or null after that selection was
        /// cleared. Choosing a field with the same Id again keeps the compare text.
        /// cboCompareWith_DropDownClosed reads its ControlType to decide whether Constants mode is
        /// allowed.
        /// </summary>
        public FilterClass.DynamicFilterFields SelectedField { get; set;}

        /// <summary>
        /// The operator text is held in m_SelectedOperator so that
        /// FilterUICommon.SelectOperatorConditionChecking can update it by ref when the operator
        /// combo commits.
        /// </summary>
        public String SelectedOperator
        {
            get { return m_SelectedOperator; }
            set { m_SelectedOperator = value; }
        }
        
        /// <summary>
        /// Last compare-with mode committed by cboCompareWith_DropDownClosed.
        /// lblCompareWith_PreviewMouseLeftButtonUp casts it to int and uses it as the combo's
        /// SelectedIndex, so the enum's integer values have to match the item positions returned by
        /// FilterCommon.GetCompareWithDetails.
        /// </summary>
        public Focus.Common.DataStructs.CompareWith SelectedCompareWith { get; set; }
        
        /// <summary>
        /// Set to true by every commit in this class: conjunction, condition field, operator, and
        /// each AddTextBlock call. Nothing in this class sets it back to false.
        /// </summary>
        public Boolean IsRowChanged{ get; set; }

        // Holds the Format Text
        private String strCompareWithValue = String.Empty;
        // Holds the compare type
        private String m_SelectedOperator = String.Empty;
      
        #region Constructor

        /// <summary>
        /// Constructor initializes the componenets
        /// </summary>
        public grdAdvanceFilterRow()
        {
            // InitializeComponent has to run first, because the combos configured below are
            // created from the XAML.
            InitializeComponent();

            // Any failure while loading the two lists is swallowed, so the row is still
            // constructed, with only the settings made before the failure applied.
            try
            {
                // By Default CompareWith ItemSource Bind by default
                cboCompareWith.ItemsSource = null;
                // The compare-with combo gets its items only here. Its SelectedIndex is later
                // compared with CompareWith values cast to int, so the order of these items
                // matters.
                cboCompareWith.ItemsSource = FilterCommon.GetCompareWithDetails();
                cboCompareWith.SelectedValuePath = "ID";
                cboCompareWith.DisplayMemberPath = "Name";

                // Date Range List
                DateRangeItemsSource = FilterCommon.GetDateRangeDetails();
                // ItemsSource is cleared before the new list is assigned. The same list is also
                // kept in DateRangeItemsSource.
                ctrDateRange.ItemsSource = null;
                ctrDateRange.ItemsSource = DateRangeItemsSource;
            }
            catch
            {
            }
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the filter data source
        /// </summary>
        public FilterClass.DynamicFilterFields[] FilterDataSource
        {
            // Condition fields this row can filter on. AddControl, CheckSameControlTypes and
            // DisableControlIfEmpty look fields up here by Id, so it must be assigned before any
            // of them runs.
            get { return m_arrGetDataSource; }
            set { m_arrGetDataSource = value; }
        }

        /// <summary>
        /// Get or Sets the Comparable Field DataSource
        /// </summary>
        public FilterClass.DynamicFilterFields[] CompareWithFieldDataSource
        {
            // Optional source for the compare field in Field mode. When it is null,
            // CheckSameControlTypes looks the compare field up in FilterDataSource instead.
            get { return m_CompareWithFieldDataSource; }
            set { m_CompareWithFieldDataSource = value; }
        }

        #endregion

        #region Private UI Methods

        #region Label PreviewMouseLeftButtonUp Events

        /// <summary>
        /// Opens the conjunction combo in place of its label and seeds the combo with the label's
        /// current text. The label is made Hidden rather than Collapsed, so it keeps its layout
        /// space while the combo is shown. DisableControlIfEmpty then commits any compare editor
        /// that is still open.
        /// </summary>
        private void lblConjunction_PreviewMouseLeftButtonUp(Object sender, MouseButtonEventArgs e)
        {
            try
            {
                ((Label)sender).Visibility = Visibility.Hidden;
                cboConjunction.Visibility = System.Windows.Visibility.Visible;
                cboConjunction.IsDropDownOpen = true;
                cboConjunction.Focus();
                //Assign the existing label value
                cboConjunction.Text = ((TextBlock)((Label)sender).Content).Text;
                DisableControlIfEmpty();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Opens the condition field combo and commits any open compare editor. When the label
        /// still shows the name of CompareWith.Field, which is the text used for "no field chosen",
        /// the combo is left without a selection. Otherwise SelectedField is reselected, so the
        /// list opens on the current field.
        /// </summary>
        private void lblSelectedField_PreviewMouseLeftButtonUp(Object sender, MouseButtonEventArgs e)
        {
            try
            {
                ((Label)sender).Visibility = System.Windows.Visibility.Collapsed;
                cmbOptSelectField.Visibility = System.Windows.Visibility.Visible;
                cmbOptSelectField.IsDropDownOpen = true;
                cmbOptSelectField.Focus();
                DisableControlIfEmpty();

                if (((TextBlock)((Label)sender).Content).Text == global::Focus.Common.DataStructs.CompareWith.Field.ToString())
                    return;
                  
                cmbOptSelectField.SelectedItem = SelectedField; 
            }
            catch
            {
            }
        }

        /// <summary>
        /// Opens the operator combo with the label's text copied into it, then commits any open
        /// compare editor through DisableControlIfEmpty.
        /// </summary>
        private void lblSelectOperator_PreviewMouseLeftButtonUp(Object sender, MouseButtonEventArgs e)
        {
            try
            {
                ((Label)sender).Visibility = System.Windows.Visibility.Collapsed;
                cboSelectOperator.Visibility = System.Windows.Visibility.Visible;
                cboSelectOperator.IsDropDownOpen = true;
                cboSelectOperator.Focus();
                // Assign the existing label value
                cboSelectOperator.Text = ((TextBlock)((Label)sender).Content).Text;
                DisableControlIfEmpty(); 
            }
            catch
            {
            }
        }

        /// <summary>
        /// Opens the compare-with combo. The label text is copied first and SelectedIndex is set
        /// from SelectedCompareWith last, so the stored mode decides the final selection.
        /// </summary>
        private void lblCompareWith_PreviewMouseLeftButtonUp(Object sender, MouseButtonEventArgs e)
        {
            try
            {
                ((Label)sender).Visibility = System.Windows.Visibility.Collapsed; 
                cboCompareWith.Visibility = System.Windows.Visibility.Visible; 
                cboCompareWith.IsDropDownOpen = true;
                cboCompareWith.Focus();
                cboCompareWith.Text = ((TextBlock)((Label)sender).Content).Text;
                DisableControlIfEmpty();
                cboCompareWith.SelectedIndex = (int)SelectedCompareWith;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Opens the compare-value editor chosen by the compare-with combo's index. Index 0 builds
        /// a value editor through AddControl, 1 shows the formula box, 2 the compare-field combo
        /// and 3 the date range tree. Any other index opens the plain text box only when the
        /// compare-with label reads LIKE or NOT LIKE. For index -1 the label is never collapsed.
        /// </summary>
        private void lblCompareText_PreviewMouseLeftButtonUp(Object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (cboCompareWith.SelectedIndex >= 0)
                    ((Label)sender).Visibility = System.Windows.Visibility.Collapsed; 

                if (cboCompareWith.SelectedIndex > 0)
                    ((Label)sender).Visibility = System.Windows.Visibility.Collapsed;

                if (cboCompareWith.SelectedIndex == 0)
                {
                    // Index 0: the formula box is hidden, and the condition field is checked
                    // before a value editor is built.
                    fFormula.Visibility = System.Windows.Visibility.Collapsed;
                    // A condition field must be chosen first. The prompt is put back on the
                    // compare label, an error is shown and no editor is built.
                    if (((TextBlock)(lblSelectField.Content)).Text == global::Focus.Common.DataStructs.CompareWith.Field.ToString())
                    {
                        ((TextBlock)(lblCompareText.Content)).Text = "Type a Value";
                        lblCompareText.Visibility = System.Windows.Visibility.Visible;
                        FMessageBox.Show("Select the Condition Field", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }

                    // With no selection in the field combo, the Id comes from lblSelectField.Tag
                    // and the label text is passed along. In both branches the editor is seeded
                    // with the row's iValue, the current compare text and SelectedValue, so it
                    // opens on the last committed value.
                    if (cmbOptSelectField.SelectedValue == null)
                    {
                        // A field label still reading "Compare With" is treated like an unset
                        // field, and no editor is built.
                        if (((TextBlock)(lblSelectField.Content)).Text != "Compare With")
                        {
                            // UNAVAILABLE - as seen in blue color ctrl in UI
                            int iID = Convert.ToInt32(lblSelectField.Tag);
                            AddControl(iID, ((TextBlock)(lblSelectField.Content)).Text, iValue,
                                       ((TextBlock)(lblCompareText.Content)).Text, SelectedValue);
                        }
                    }
                    else
                    {
                        // The Tag holds the Id stored by cmbOptSelectField_DropDownClosed.
                        // Convert.ToInt32 turns a null Tag into 0.
                        int iID = Convert.ToInt32(lblSelectField.Tag);
                        AddControl(iID, Convert.ToString(cmbOptSelectField.SelectedValue), iValue,
                                   ((TextBlock)(lblCompareText.Content)).Text, SelectedValue);
                    }
                    // Returning here keeps index 0 from falling through to the LIKE check at the
                    // end of the else-if chain, which would also open the text box.
                    return;
                }
                
                if (cboCompareWith.SelectedIndex == 1)
                {
                    // Compare text is Formula
                    fFormula.Visibility = System.Windows.Visibility.Visible;
                    fFormula.Focus();                    
                }
                else if (cboCompareWith.SelectedIndex == 2)
                {
                    // Compare text is FIELD                    
                    fFormula.Visibility = System.Windows.Visibility.Collapsed;
                    // Index 2: shows the compare-field combo and preselects the field already held
                    // in SelectedValue, if there is one. cboCompareField_DropDownClosed commits
                    // the choice.
                    cboCompareField.Visibility = System.Windows.Visibility.Visible;
                    cboCompareField.IsDropDownOpen = true;
                    cboCompareField.Focus();

                    if (SelectedValue != null && SelectedValue is FilterClass.DynamicFilterFields)
                        cboCompareField.SelectedItem = SelectedValue;
                }
                // Binding date Range constants values
                else if (cboCompareWith.SelectedIndex == 3)
                {
                    // Index 3: shows the date range tree and preselects a previously committed
                    // ComboTreeViewModel. ctrDateRange_DropDownClosed commits the new choice.
                    ctrDateRange.Visibility = System.Windows.Visibility.Visible;

                    if (SelectedValue != null && SelectedValue is ComboTreeViewModel)
                        ctrDateRange.SelectedItem = SelectedValue;
                    
                }
                // Compare Text is LIKE or NOT LIKE then show a textbox
                else if (((TextBlock)(lblCompareWith.Content)).Text == "LIKE" || ((TextBlock)(lblCompareWith.Content)).Text == "NOT LIKE")
                {
                    // The name of CompareWith.Value is a placeholder and is not copied into the
                    // text box. Any other label text is copied, so the existing pattern can be
                    // edited. txtCompareText_LostFocus writes the text back to the label.
                    if (((TextBlock)(lblCompareText.Content)).Text != global::Focus.Common.DataStructs.CompareWith.Value.ToString())
                        txtCompareText.Text = ((TextBlock)(lblCompareText.Content)).Text;

                    txtCompareText.Visibility = System.Windows.Visibility.Visible;
                    txtCompareText.Focus();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Focus arriving on the compare label opens the same editor a click would. The args are
        /// passed as null because the click handler never reads them.
        /// </summary>
        private void lblCompareText_GotFocus(Object sender, RoutedEventArgs e)
        {
            try
            {
                lblCompareText_PreviewMouseLeftButtonUp(lblCompareText, null);
            }
            catch (Exception)
            {
            }
        }

        #endregion

        #region Label PreviewKeyDown

        /// <summary>
        /// Space opens the conjunction combo from the keyboard. Unlike the click handler, this
        /// leaves the label visible and does not copy its text into the combo.
        /// </summary>
        private void lblConjunction_PreviewKeyDown(Object sender, KeyEventArgs e)
        {
            try
            {
                if (e.Key == Key.Space)
                {
                    cboConjunction.Visibility = System.Windows.Visibility.Visible;
                    cboConjunction.IsDropDownOpen = true;
                    cboConjunction.Focus();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Space opens the condition field combo. Unlike the click handler, this does not reselect
        /// SelectedField and does not commit open compare editors.
        /// </summary>
        private void lblSelectField_PreviewKeyDown(Object sender, KeyEventArgs e)
        {
            try
            {
                if (e.Key == Key.Space)
                {
                    cmbOptSelectField.Visibility = System.Windows.Visibility.Visible;
                    cmbOptSelectField.IsDropDownOpen = true;
                    cmbOptSelectField.Focus();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Space opens the operator combo. The label stays visible and its text is not copied into
        /// the combo.
        /// </summary>
        private void lblSelectOperator_PreviewKeyDown(Object sender, KeyEventArgs e)
        {
            try
            {
                if (e.Key == Key.Space)
                {
                    cboSelectOperator.Visibility = System.Windows.Visibility.Visible;
                    cboSelectOperator.IsDropDownOpen = true;
                    cboSelectOperator.Focus();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Space opens the compare-with combo without restoring SelectedCompareWith as its index.
        /// </summary>
        private void lblCompareWith_PreviewKeyDown(Object sender, KeyEventArgs e)
        {
            try
            {
                if (e.Key == Key.Space)
                {
                    cboCompareWith.Visibility = System.Windows.Visibility.Visible;
                    cboCompareWith.IsDropDownOpen = true;
                    cboCompareWith.Focus();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Space takes the same path as a click on the compare label.
        /// </summary>
        private void lblCompareText_PreviewKeyDown(Object sender, KeyEventArgs e)
        {
            try
            {
                if (e.Key == Key.Space)
                {
                    lblCompareText_PreviewMouseLeftButtonUp(lblCompareText, null);
                }
            }
            catch (Exception)
            {
            }
        }

        #endregion

        #region ComboBox LostFocus Events

        /// <summary>
        /// Commits the conjunction once the combo loses focus with its list closed. An empty choice
        /// restores the "Conjunction" prompt and moves focus to the field label, with no further
        /// checks. A real choice is validated against the other rows through the owning
        /// AdvanceFilterGrid's CheckConjunctions.
        /// </summary>
        private void cboConjunction_LostFocus(Object sender, RoutedEventArgs e)
        {
            ComboBox cbo = (ComboBox)sender;
            AdvanceFilterGrid objFilterGrid;
            grdAdvanceFilterRow objFilterRow;

            // While the drop-down is open the event is ignored, so the conjunction is only
            // committed after its list has closed.
            if (cbo.IsDropDownOpen)
                return;

            cbo.Visibility = System.Windows.Visibility.Collapsed;
            lblConjunction.Visibility = System.Windows.Visibility.Visible;

            if (cbo.Text != "")
            {
                ((TextBlock)(lblConjunction.Content)).Text = cbo.Text;
                IsRowChanged = true;
            }
            else
            {
                ((TextBlock)(lblConjunction.Content)).Text = "Conjunction";
                lblSelectField.Focus();
                return;
            }
            lblSelectField.Visibility = System.Windows.Visibility.Visible;
            lblSelectOperator.Visibility = System.Windows.Visibility.Visible;
            lblCompareWith.Visibility = System.Windows.Visibility.Visible;
            lblCompareText.Visibility = System.Windows.Visibility.Visible;
            // These casts assume the row sits in a Grid, inside a ScrollViewer, inside a Grid
            // whose parent is the AdvanceFilterGrid. Any other nesting throws InvalidCastException
            // here.
            objFilterGrid = ((AdvanceFilterGrid)((Grid)((ScrollViewer)((Grid)Parent).Parent).Parent).Parent);

            // WHERE and WHERE( are refused when CheckConjunctions returns more than 0 for this
            // row. In that case the label is reset, the selection is cleared and an error is
            // shown. Every other conjunction except ")" is refused when the count is 0.
            if (cbo.Text == "WHERE" || cbo.Text == "WHERE(")
            {
                // The combo's parent is this row, so objFilterRow is this same instance, passed to
                // CheckConjunctions.
                objFilterRow = (grdAdvanceFilterRow)cbo.Parent;
                // To Check There is already a WHERE in the AdvanceFilter control - not allow user to enter two where condition 				
                if (objFilterGrid.CheckConjunctions(objFilterRow) > 0)
                {
                    string strWHere;
                    strWHere = cbo.Text;
                    ((TextBlock)(lblConjunction.Content)).Text = "Conjunction";
                    cbo.SelectedIndex = -1;
                    cbo.Visibility = System.Windows.Visibility.Collapsed;
                    cbo.IsDropDownOpen = true;
                    FMessageBox.Show(strWHere + " can not be selected. WHERE already exists.", "Error",
                                    MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            else
            {
                // A ")" row carries no condition, so the field, operator and compare labels that
                // were made visible above are collapsed again.
                if (cbo.Text == ")")
                {
                    // Freeze label
                    lblSelectField.Visibility = System.Windows.Visibility.Collapsed;
                    lblSelectOperator.Visibility = System.Windows.Visibility.Collapsed;
                    lblCompareWith.Visibility = System.Windows.Visibility.Collapsed;
                    lblCompareText.Visibility = System.Windows.Visibility.Collapsed;
                }
                else
                {
                    objFilterRow = (grdAdvanceFilterRow)cbo.Parent;

                    //First condition control should be WHERE value so check it 
                    if (objFilterGrid.CheckConjunctions(objFilterRow) == 0)
                    {
                        ((TextBlock)(lblConjunction.Content)).Text = "Conjunction";
                        cbo.SelectedIndex = -1;
                        FMessageBox.Show("First condition should be WHERE.", "Error", MessageBoxButton.OK,
                                        MessageBoxImage.Error);
                    }
                }
            }
        }

        // Select Field Combo LostFocus
        private void cmbOptSelectField_DropDownClosed(Object sender, EventArgs e)
        {
            // Commits the condition field. The combo's text goes to the label and the field's Id
            // to lblSelectField.Tag, which AddControl, DisableControlIfEmpty and
            // CheckSameControlTypes later use to look the field up.
            ComboBox cbo = ((ComboBox)(sender));
            if (cbo.IsDropDownOpen)
                return;

            cbo.Visibility = System.Windows.Visibility.Collapsed; 
            lblSelectField.Visibility = System.Windows.Visibility.Visible;

            if (cbo.SelectedItem != null)
            {
                FilterClass.DynamicFilterFields objField;
                objField = (FilterClass.DynamicFilterFields) cbo.SelectedItem;

                ((TextBlock)(lblSelectField.Content)).Text = cbo.Text;
                // For a different Id, SelectedField is replaced and
                // FilterUICommon.AssignDefaultCompareText resets the compare labels. The same Id
                // as before keeps strCompareWithValue as the compare text.
                lblSelectField.Tag = objField.Id;

                // This Check is to ensure reset comparewith control if selected Control is not same as before
                // If Same as before then dont worry...
                if (SelectedField != null && objField.Id == SelectedField.Id)
                {
                    ((TextBlock)(lblCompareText.Content)).Text = strCompareWithValue;
                }
                else
                { 
                    SelectedField = ((FilterClass.DynamicFilterFields) cbo.SelectedItem);
                    FilterUICommon.AssignDefaultCompareText(lblCompareWith, lblCompareText);
                }

                IsRowChanged = true;
            }
            else
            {
                ((TextBlock)(lblSelectField.Content)).Text = global::Focus.Common.DataStructs.CompareWith.Field.ToString();
                // Clearing the selection restores the CompareWith.Field name as the label text,
                // which the compare handlers check for, and resets the Tag to 0 and SelectedField
                // to null.
                FilterUICommon.AssignDefaultCompareText(lblCompareWith, lblCompareText);
                lblSelectField.Tag = 0;
                SelectedField = null;
                IsRowChanged = true;
            }
        }

        // Select Operator Field Combo LostFocus
        private void cboSelectOperator_LostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            // Commits the operator. The check for Collapsed makes any further LostFocus events
            // after the first commit do nothing.
            if (cboSelectOperator.IsDropDownOpen)
                return;

            if (cboSelectOperator.Visibility == System.Windows.Visibility.Collapsed)
                return;

            cboSelectOperator.Visibility = System.Windows.Visibility.Collapsed; 
            lblSelectOperator.Visibility = System.Windows.Visibility.Visible;

            // SelectOperatorConditionChecking may rewrite strCompareWithValue and the operator by
            // ref. A false result stops the commit after the label has already been shown again.
            if (FilterUICommon.SelectOperatorConditionChecking( SelectedField, ref strCompareWithValue, ref m_SelectedOperator,
                cboSelectOperator, lblSelectOperator) == false)
                return;

            if (cboSelectOperator.Text != "")
            {
                // While the operator label still shows its "Operator" prompt, the compare-with
                // label is given its own prompt as well.
                if (((TextBlock)(lblSelectOperator.Content)).Text == "Operator")
                {
                    ((TextBlock)(lblCompareWith.Content)).Text = "Compare With";
                }

                ((TextBlock)(lblSelectOperator.Content)).Text = cboSelectOperator.Text;
                lblCompareWith.Visibility = System.Windows.Visibility.Visible;
                lblCompareText.Visibility = System.Windows.Visibility.Visible;
                txtCompareText.Visibility = System.Windows.Visibility.Collapsed;
                lblCompareWith.PreviewMouseLeftButtonUp += lblCompareWith_PreviewMouseLeftButtonUp;

                // Is Blank and Is Not Blank take no operand, so both compare labels are hidden
                // again.
                if ((cboSelectOperator.Text == "Is Blank") || (cboSelectOperator.Text == "Is Not Blank"))
                {
                    lblCompareWith.Visibility = System.Windows.Visibility.Collapsed; 
                    lblCompareText.Visibility = System.Windows.Visibility.Collapsed; 
                }

                IsRowChanged = true;
            }
            else
            {
                ((TextBlock)(lblSelectOperator.Content)).Text = "Operator";
            }
        }

        /// <summary>
        /// Commits the compare-with mode and resets state owned by the other modes. Value clears
        /// SelectedValue but keeps strCompareWithValue. Formula and Field clear both and show their
        /// prompts. Constants is kept only for a DatePicker condition field.
        /// </summary>
        private void cboCompareWith_DropDownClosed(object sender, EventArgs e)
        {
            if (((ComboBox)sender).IsDropDownOpen)
                return;

            ((ComboBox)sender).Visibility = System.Windows.Visibility.Collapsed; 
            lblCompareWith.Visibility = System.Windows.Visibility.Visible;

            if (((ComboBox)sender).Text != "")
            {
                ((TextBlock)lblCompareWith.Content).Text = ((ComboBox)sender).Text;
            }
            else
            {
                ((TextBlock)lblCompareWith.Content).Text = "Compare With";
            }
            // The combo index is compared with CompareWith values cast to int, so the item order
            // must follow the enum.
            if (((ComboBox)sender).SelectedIndex == (int)global::Focus.Common.DataStructs.CompareWith.Value)
            {
                // If the compare with is value then there is a possibility of selecting
                // only values so
                SelectedValue = null;
                SelectedCompareWith = global::Focus.Common.DataStructs.CompareWith.Value;
                // Returning to Value shows the last committed value if strCompareWithValue still
                // holds one, and otherwise the "Type a Value" prompt.
                if (strCompareWithValue.Length != 0)
                {
                    ((TextBlock)lblCompareText.Content).Text = strCompareWithValue;
                }
                else
                {
                    ((TextBlock)lblCompareText.Content).Text = "Type a Value";
                }
            }
            else if (((ComboBox)sender).SelectedIndex == (int)global::Focus.Common.DataStructs.CompareWith.Formula)
            {
                // Formula mode also empties txtCompareText, so that box starts empty the next time
                // it opens.
                SelectedValue = null;
                txtCompareText.Text = "";
                strCompareWithValue = string.Empty;
                SelectedCompareWith = global::Focus.Common.DataStructs.CompareWith.Formula;
                ((TextBlock)lblCompareText.Content).Text = "Type a Formula";
            }
            else if (((ComboBox)sender).SelectedIndex == (int)global::Focus.Common.DataStructs.CompareWith.Field)
            {
                SelectedValue = null;
                strCompareWithValue = string.Empty;
                SelectedCompareWith = global::Focus.Common.DataStructs.CompareWith.Field;
                ((TextBlock)lblCompareText.Content).Text = "Select a Field";
            }
            else if (((ComboBox)sender).SelectedIndex == (int)global::Focus.Common.DataStructs.CompareWith.Constants)
            {
                // Constants combo only support DateTime and integer types
                if (SelectedField != null && SelectedField.ControlType == FilterControlType.DatePicker)
                {
                    // Only a condition field whose ControlType is DatePicker keeps Constants.
                    // SelectedValue is left alone so AssignDateRangeControlData can restore an
                    // earlier date range or fall back to its prompt.
                    strCompareWithValue = string.Empty;
                    SelectedCompareWith = global::Focus.Common.DataStructs.CompareWith.Constants;
                    AssignDateRangeControlData();
                }
                else
                {
                    ((ComboBox)sender).SelectedIndex = 0;
                    // After the fallback to index 0 above, the stored value is emptied, the prompt
                    // is shown and the mode is recorded as CompareWith.Value.
                    strCompareWithValue = string.Empty;
                    ((TextBlock)lblCompareText.Content).Text = "Type a Value";
                    SelectedCompareWith = global::Focus.Common.DataStructs.CompareWith.Value;
                }
            }
        }

        /// <summary>
        /// Commits the compare field. In Field mode, a field with the same text as the condition
        /// field, or one whose type group differs, reopens the list with no selection and shows an
        /// error. An accepted field becomes SelectedValue and its Id goes to lblCompareText.Tag. An
        /// empty choice resets the label through ClearCompareText.
        /// </summary>
        private void cboCompareField_DropDownClosed(object sender, RoutedEventArgs e)
        {
            ComboBox cbo = (ComboBox)sender;
            
            if (cbo.IsDropDownOpen)
                return;
            // Make Compare Text to Visible
            lblCompareText.Visibility = System.Windows.Visibility.Visible;
            // Make combo invisible
            cbo.Visibility = System.Windows.Visibility.Collapsed;

            if (cbo.Text != "")
            {
                FilterClass.DynamicFilterFields objField = cbo.SelectedItem as FilterClass.DynamicFilterFields;

                // A selected item that is not a DynamicFilterFields leaves SelectedValue and the
                // label text unchanged.
                if (objField == null)
                    return;

                if (cboCompareWith.SelectedIndex == (int)global::Focus.Common.DataStructs.CompareWith.Field)
                {
                    // The two fields are compared by displayed text here, not by Id.
                    if (cbo.Text == ((TextBlock)lblSelectField.Content).Text)
                    {
                        cbo.IsDropDownOpen = true;
                        cbo.SelectedIndex = -1;
                        FMessageBox.Show("Condition and Compare field could not be same", "Error",
                                         MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }

                    // CheckSameControlTypes returns true on a mismatch. For example, an Integer
                    // condition field against a Varchar compare field is refused.
                    if (CheckSameControlTypes(Convert.ToInt32(lblSelectField.Tag), objField.Id))
                    {
                        cbo.IsDropDownOpen = true;
                        cbo.SelectedIndex = -1;
                        FMessageBox.Show("Condition and Compare field datatypes mismatch", "Error", MessageBoxButton.OK,
                                         MessageBoxImage.Error);
                        return;
                    }
                }

                SelectedValue = objField;

                ((TextBlock)lblCompareText.Content).Text = cbo.Text;
                lblCompareText.Tag = objField.Id;
            }
            else
            {
                ClearCompareText();
            }
        }

        // Date range Combo box
        private void ctrDateRange_DropDownClosed(object sender, EventArgs e)
        {
            try
            {
                // Commits a date range constant. The selected ComboTreeViewModel becomes
                // SelectedValue, its Id goes to iValue and its Title to the label. With no
                // selection, SelectedValue is cleared and ClearCompareText shows the prompt for
                // the current mode.
                ComboBoxTreeView ctr = (ComboBoxTreeView)sender;
                if (ctr == null)
                    return;

                // Make Compare Text to Visible
                lblCompareText.Visibility = System.Windows.Visibility.Visible;

                // Make combo invisible
                ctr.Visibility = System.Windows.Visibility.Collapsed;

                ComboTreeViewModel TreeViewModelObject = ctr.SelectedItem as ComboTreeViewModel;
                if (TreeViewModelObject == null)
                {
                    SelectedValue = null;
                    ClearCompareText();
                    return;
                }

                SelectedValue = TreeViewModelObject;
                iValue = TreeViewModelObject.Id;
                ((TextBlock)lblCompareText.Content).Text = TreeViewModelObject.Title;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Hides the date range tree without reading its selection. Only
        /// ctrDateRange_DropDownClosed changes SelectedValue or iValue.
        /// </summary>
        private void ctrDateRange_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                ComboBoxTreeView ctr = (ComboBoxTreeView)sender;
                if (ctr == null)
                    return;

                // Make Compare Text to Visible
                lblCompareText.Visibility = System.Windows.Visibility.Visible;

                // Make combo invisible
                ctr.Visibility = System.Windows.Visibility.Collapsed;
            }
            catch
            {
            }
        }
        #endregion
         
        #region Helper functions

        /// <summary>
        /// Clears the Compare Text Value to Default
        /// </summary>
        private void ClearCompareText()
        {
            // Collapses the date range, formula and compare-field editors first, then writes the
            // prompt for the current mode. Field and Constants modes also drop SelectedValue, and
            // Constants resets iValue to 0. Value and Formula leave both unchanged.
            MakeCompareTextControlsCollapsed(); 
            try
            {
                if (cboCompareWith.SelectedIndex == (int)global::Focus.Common.DataStructs.CompareWith.Value)
                {
                    ((TextBlock)lblCompareText.Content).Text = "Type a Value";
                }
                else if (cboCompareWith.SelectedIndex == (int)global::Focus.Common.DataStructs.CompareWith.Formula)
                {
                    ((TextBlock)lblCompareText.Content).Text = "Type a Formula";
                }
                else if (cboCompareWith.SelectedIndex == (int)global::Focus.Common.DataStructs.CompareWith.Field)
                {
                    ((TextBlock)lblCompareText.Content).Text = "Select a Field";

                    SelectedValue = null;
                }
                else if (cboCompareWith.SelectedIndex == (int)global::Focus.Common.DataStructs.CompareWith.Constants)
                {
                    ((TextBlock)lblCompareText.Content).Text = "Select Date Range";
                    SelectedValue = null;
                    iValue = 0;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Hides the date range tree, the formula box and the compare-field combo and shows the
        /// label. txtCompareText and the value editors built by AddControl are not touched here.
        /// </summary>
        private void MakeCompareTextControlsCollapsed()
        {
            ctrDateRange.Visibility = System.Windows.Visibility.Collapsed;
            fFormula.Visibility = System.Windows.Visibility.Collapsed;
            cboCompareField.Visibility = System.Windows.Visibility.Collapsed;
            lblCompareText.Visibility = System.Windows.Visibility.Visible;
        }

        #endregion

        #region TextBox LostFocus

        /// <summary>
        /// Commits the LIKE text box. Empty text leaves the label's previous text in place rather
        /// than restoring a prompt. Only the label changes here; no row state is updated.
        /// </summary>
        private void txtCompareText_LostFocus(object sender, RoutedEventArgs e)
        {
            ((TextBox)sender).Visibility = System.Windows.Visibility.Collapsed;
            lblCompareText.Visibility = System.Windows.Visibility.Visible;
            ((TextBox)sender).Visibility = System.Windows.Visibility.Collapsed;

            if (((TextBox)sender).Text != "")
            {
                ((TextBlock)(lblCompareText.Content)).Text = ((TextBox) sender).Text;
            }
        }

        #endregion

        #region Button

        /// <summary>
        /// Removes this row through the owning AdvanceFilterGrid. The button's parent is this row,
        /// whose Tag must hold an int. The row's parent Grid is passed by ref together with the
        /// owner's m_arrLstControls list.
        /// </summary>
        private void btnDeleteCondition_Click(Object sender, RoutedEventArgs e)
        {
            Grid objRow = (grdAdvanceFilterRow)((Button)e.Source).Parent;
            Grid objGrid = (Grid)objRow.Parent;
            AdvanceFilterGrid objFilterGrid;
            objFilterGrid = ((AdvanceFilterGrid)((Grid)((ScrollViewer)objGrid.Parent).Parent).Parent);
            objFilterGrid.DeleteRowOfGrid(ref objGrid, objRow, (int)objRow.Tag, ref objFilterGrid.m_arrLstControls);
        }
        #endregion

        #region Formula LostFocus

        /// <summary>
        /// Commits the formula box only while Formula mode is selected and the box is visible, so a
        /// stray focus loss in other modes does nothing. Blank text restores the prompt. Any
        /// exception also falls back to the prompt and hides the box.
        /// </summary>
        private void fFormula_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                if (cboCompareWith.SelectedIndex != (int)global::Focus.Common.DataStructs.CompareWith.Formula)
                    return;

                if (fFormula.Visibility != System.Windows.Visibility.Visible)
                    return;

                if ((fFormula.Text != null) && (fFormula.Text.Length > 0))
                {
                    ((TextBlock)lblCompareText.Content).Text = fFormula.Text;
                }
                else
                {
                    ((TextBlock)lblCompareText.Content).Text = "Type a Formula";
                }
                lblCompareText.Visibility = System.Windows.Visibility.Visible;
                fFormula.Visibility = System.Windows.Visibility.Collapsed;
            }
            catch
            {
                ((TextBlock)lblCompareText.Content).Text = "Type a Formula";
                lblCompareText.Visibility = System.Windows.Visibility.Visible;
                fFormula.Visibility = System.Windows.Visibility.Collapsed;
            }
        }

        #endregion

        #endregion

        #region Public Methods

        /// <summary>
        /// Checks the datatypes of conditional and compareable field
        /// </summary>
        /// <param name="iFieldId">Hold the condition field id</param>
        /// <param name="iCompareFieldId">Holds the compare field id</param>
        internal bool CheckSameControlTypes(int iFieldId, int iCompareFieldId)
        {
            // Returns true when the two fields fall into different type groups. Each field's
            // MasterDataType is looked up by Id, and the compare field is searched in
            // CompareWithFieldDataSource when that is set. An Id that is not found leaves the type
            // at 0 before grouping.
            int iFieldIdType = 0;
            int iCompareTypeFieldId = 0;
            DynamicFilterFields[] arrFilter;

            arrFilter = m_arrGetDataSource.Where(p => p.Id == iFieldId).ToArray();

            if (arrFilter.Length != 0)
                iFieldIdType = (int)arrFilter[0].MasterDataType;

            if (m_CompareWithFieldDataSource == null)
                arrFilter = m_arrGetDataSource.Where(p => p.Id == iCompareFieldId).ToArray();
            else
                arrFilter = m_CompareWithFieldDataSource.Where(p => p.Id == iCompareFieldId).ToArray();

            if (arrFilter.Length != 0)
                iCompareTypeFieldId = (int)arrFilter[0].MasterDataType;

            // Numeric, date, time, money, percent, boolean and object types map to group 0,
            // Varchar and Text to group 1, and any other type keeps its enum value. Example: Money
            // against Date gives 0 and 0, so false; Decimal against Text gives 0 and 1, so true.
            switch ((Focus.Common.DataStructs.MasterDataType)iFieldIdType)
            {
                case global::Focus.Common.DataStructs.MasterDataType.Integer:
                case global::Focus.Common.DataStructs.MasterDataType.Decimal:
                case global::Focus.Common.DataStructs.MasterDataType.Float:
                case global::Focus.Common.DataStructs.MasterDataType.Double:
                case global::Focus.Common.DataStructs.MasterDataType.Date:
                case global::Focus.Common.DataStructs.MasterDataType.Time:
                case global::Focus.Common.DataStructs.MasterDataType.Money:
                case global::Focus.Common.DataStructs.MasterDataType.Percent:
                case global::Focus.Common.DataStructs.MasterDataType.Boolean:
                case global::Focus.Common.DataStructs.MasterDataType.Object:
                    iFieldIdType = 0;
                    break;

                case global::Focus.Common.DataStructs.MasterDataType.Varchar:
                case global::Focus.Common.DataStructs.MasterDataType.Text:
                    iFieldIdType = 1;
                    
                    break;
            }

            switch ((Focus.Common.DataStructs.MasterDataType)iCompareTypeFieldId)
            {
                case global::Focus.Common.DataStructs.MasterDataType.Integer:
                case global::Focus.Common.DataStructs.MasterDataType.Decimal:
                case global::Focus.Common.DataStructs.MasterDataType.Float:
                case global::Focus.Common.DataStructs.MasterDataType.Double:
                case global::Focus.Common.DataStructs.MasterDataType.Date:
                case global::Focus.Common.DataStructs.MasterDataType.Time:
                case global::Focus.Common.DataStructs.MasterDataType.Money:
                case global::Focus.Common.DataStructs.MasterDataType.Percent:
                case global::Focus.Common.DataStructs.MasterDataType.Boolean:
                case global::Focus.Common.DataStructs.MasterDataType.Object:
                    iCompareTypeFieldId = 0;
                    break;

                case global::Focus.Common.DataStructs.MasterDataType.Varchar:
                case global::Focus.Common.DataStructs.MasterDataType.Text:
                    iCompareTypeFieldId = 1;
                    break;
            }

            if (iFieldIdType != iCompareTypeFieldId)
                return true;

            return false;
        }

        /// <summary>
        /// Disables the compare with controls
        /// </summary>
        public void DisableControlIfEmpty()
        {
            // Commits whichever compare editor is open, so that clicking another label in the row
            // closes it first. A visible compare label is taken to mean no editor is open, and the
            // method returns at once. Failures are swallowed.
            try
            {
                try
                {
                    if (lblCompareText.Visibility == System.Windows.Visibility.Visible)
                        return;
                    int iSelectFieldId;
                    switch (cboCompareWith.SelectedIndex)
                    {
                        case (int)global::Focus.Common.DataStructs.CompareWith.Value:

                            string strCtrl = ((TextBlock)lblSelectField.Content).Text;
                            // If no condition field has been chosen, or the Tag holds no Id, no
                            // value editor can have been built.
                            if (strCtrl == global::Focus.Common.DataStructs.CompareWith.Field.ToString())
                                return;
                            if (lblSelectField.Tag == null)
                                return;

                            iSelectFieldId = Convert.ToInt32(lblSelectField.Tag);

                            // SingleOrDefault throws when two fields share the Id. A missing Id
                            // gives null, and reading ControlType below then throws into the empty
                            // catch.
                            FilterClass.DynamicFilterFields objField = m_arrGetDataSource.SingleOrDefault(p => p.Id == iSelectFieldId);

                            switch (objField.ControlType)
                            {
                                case FilterClass.FilterControlType.ComboBox:
                                    // These prefixes match the names the Add methods register.
                                    // Example: a DatePicker field named "Due Date" gives "dtpDue
                                    // Date"; adding "Adv" and removing spaces gives
                                    // "dtpDueDateAdv", the name AddDatePicker uses.
                                    strCtrl = "cmb" + objField.FieldName;
                                    break;
                                case FilterClass.FilterControlType.DatePicker:
                                    strCtrl = "dtp" + objField.FieldName;
                                    break;
                                case FilterClass.FilterControlType.OptionControl:
                                    strCtrl = "oc" + objField.FieldName;
                                    break;
                                case FilterClass.FilterControlType.TextBox:
                                    strCtrl = "txt" + objField.FieldName;
                                    break;
                                case FilterClass.FilterControlType.TimePicker:
                                    strCtrl = "tp" + objField.FieldName;
                                    break;
                                case FilterClass.FilterControlType.CheckBox:
                                    strCtrl = "chk" + objField.FieldName;
                                    break;
                            }

                            // FindName finds the editor only while it is still registered.
                            // AddTextBlock unregisters it on commit, so an editor that has already
                            // been committed is not committed again.
                            Object Obj = FindName((strCtrl + "Adv").Replace(" ", ""));

                            if (Obj != null)
                            {
                                // The editor's own commit handler is called directly. The new
                                // RoutedEventArgs has no Source, so the ItemsPresenter check in
                                // cmb_LostFocus lets the call through.
                                switch (objField.ControlType)
                                {
                                    case FilterClass.FilterControlType.ComboBox:
                                        cmb_LostFocus(Obj, new RoutedEventArgs() { RoutedEvent = ComboBox.LostFocusEvent });
                                        break;
                                    case FilterClass.FilterControlType.DatePicker:
                                        advancedDefFilterControl_LostFocus(Obj, new RoutedEventArgs() { RoutedEvent = DatePicker.LostFocusEvent });
                                        break;
                                    case FilterClass.FilterControlType.OptionControl:
                                        oc_Leave(Obj, null);
                                        break;
                                    case FilterClass.FilterControlType.TextBox:
                                        advancedDefFilterControl_LostFocus(Obj, new RoutedEventArgs() { RoutedEvent = TextBox.LostFocusEvent });
                                        break;
                                    case FilterClass.FilterControlType.TimePicker:
                                        advancedDefFilterControl_LostFocus(Obj, new RoutedEventArgs() { RoutedEvent = UIElement.LostFocusEvent });
                                        break;
                                    case FilterClass.FilterControlType.CheckBox:
                                        chk_LostFocus(Obj, new RoutedEventArgs() { RoutedEvent = CheckBox.LostFocusEvent });
                                        break;
                                }
                            }
                            else
                            {
                                // When no editor is found, only the built-in compare editors are
                                // hidden.
                                MakeCompareTextControlsCollapsed();
                            }
                            break;
                        // Textbox mode is FORMULA
                        case (int)global::Focus.Common.DataStructs.CompareWith.Formula:
                            // Formula mode copies the formula text, or the prompt when it is
                            // blank, before hiding the box.
                            if ((fFormula.Text != null) && (fFormula.Text.Length > 0))
                            {
                                ((TextBlock)lblCompareText.Content).Text = fFormula.Text;
                            }
                            else
                            {
                                ((TextBlock)lblCompareText.Content).Text = "Type a Formula";
                            }
                            MakeCompareTextControlsCollapsed();
                            break;
                        // Textbox mode is FIELD
                        case (int)global::Focus.Common.DataStructs.CompareWith.Field:
                            // Field mode reselects the committed field in the combo and shows its
                            // FieldHeader. Without a committed field, the Field prompt comes back.
                            if (SelectedValue != null && SelectedValue is DynamicFilterFields)
                            {
                                cboCompareField.SelectedItem = SelectedValue;

                                ((TextBlock)lblCompareText.Content).Text = (SelectedValue as DynamicFilterFields).FieldHeader;
                                MakeCompareTextControlsCollapsed();
                            }
                            else
                            {
                                ClearCompareText();
                            }
                            break;
                        // Textbox mode is CONSTANT
                        case (int)global::Focus.Common.DataStructs.CompareWith.Constants:
                            // Constants mode restores the committed date range, or its prompt if
                            // there is none.
                            AssignDateRangeControlData();

                            break;
                    }
                }
                catch
                {
                }
            }
            catch
            {
            }
        }

        private void AssignDateRangeControlData()
        {
            // Restores a committed date range: reselects it in the tree, shows its Title and hides
            // the compare editors. A SelectedValue that is not a ComboTreeViewModel resets through
            // ClearCompareText instead.
            if (SelectedValue != null && SelectedValue is ComboTreeViewModel)
            {
                ctrDateRange.SelectedItem = SelectedValue;

                ((TextBlock)lblCompareText.Content).Text = (SelectedValue as ComboTreeViewModel).Title;
                MakeCompareTextControlsCollapsed();
            }
            else
            {
                ClearCompareText();
            }
        }

        /// <summary>
        /// Add the text block based on control type
        /// </summary>
        /// <param name="iSelectedId"></param>
        /// <param name="strValue"></param>
        /// <param name="objCtrl"></param>
        public void AddTextBlock(int iSelectedId, string strValue, object objType, FilterClass.FilterControlType objCtrlType, Object selectedValue)
        {
            ((TextBlock)lblCompareText.Content).Text = strCompareWithValue = strValue;
            // The chained assignment above also stores the text in strCompareWithValue, which the
            // field and compare-with handlers restore later. objType is the editor control itself;
            // it is unregistered and removed below, so every commit destroys the editor and the
            // next edit builds a new one.
            lblCompareText.Visibility = System.Windows.Visibility.Visible;
            // iValue holds the numeric form of the value: the date int, the time, the option ID or
            // the tree node Id. Text, check box and combo editors pass 0.
            iValue = iSelectedId;
            SelectedValue = selectedValue;
            IsRowChanged = true;
            // Each case casts objType only to read its Name. Combos built by AddCombo, FComboBox
            // ones included, commit through ComboBoxValueChanged with the ComboBox type, so they
            // reach the ComboBox case. The FComboBox case itself removes nothing.
            switch (objCtrlType)
            {
                case FilterClass.FilterControlType.ComboBox:
                    UnRegisterControl(((ComboBox)objType).Name, objType);
                    break;
                case FilterClass.FilterControlType.DatePicker:
                    UnRegisterControl(((FDateTimePicker)objType).Name, objType);
                    break;
                case FilterClass.FilterControlType.OptionControl:
                    UnRegisterControl(((FOptionControl)objType).Name, objType);
                    break;
                case FilterClass.FilterControlType.TextBox:
                    UnRegisterControl(((TextBox)objType).Name, objType);
                    break;
                case FilterClass.FilterControlType.TimePicker:
                    UnRegisterControl(((FTimePickerControl)objType).Name, objType);
                    break;
                case FilterClass.FilterControlType.CheckBox:
                    UnRegisterControl(((CheckBox)objType).Name, objType);
                    break;
                case FilterClass.FilterControlType.TreeComboBox:
                    UnRegisterControl(((ComboBox)objType).Name, objType);
                    break;
                case FilterClass.FilterControlType.FComboBox:
                    break;
            }
        }

        /// <summary>
        /// Unregisters the name only while FindName still resolves it, because UnregisterName
        /// throws for an unknown name. It then removes the control from this grid. Freeing the name
        /// lets the next Add method register the same name again, since RegisterName throws on a
        /// duplicate.
        /// </summary>
        private void UnRegisterControl(String ControlName, Object objType)
        {
            if (FindName(ControlName) != null)
            {
                UnregisterName(ControlName);
            }

            Children.Remove((UIElement)objType);
        }
      
        /// <summary>
        /// Add the control based on the selected datatype
        /// </summary>
        /// <param name="iSelectedFieldId">Selected Field Index</param>
        /// <param name="strControlName">Control Name to Add</param>
        public void AddControl(int iSelectedFieldId, string strControlName, int iValue, string strValue, object SelectedValue)
        {
            try
            {
                // Looks the field up in FilterDataSource and builds the editor its ControlType
                // calls for. The iValue and SelectedValue parameters hide the field and property
                // of the same names. An unknown Id, or a ControlType with no case, builds nothing.
                // Exceptions from the Add methods are shown in a message box.
                FilterClass.DynamicFilterFields objField = m_arrGetDataSource.FirstOrDefault(p => p.Id == iSelectedFieldId);
                if (objField != null)
                {
                    switch (objField.ControlType)
                    {
                        case FilterClass.FilterControlType.DatePicker:
                            // The date picker receives iValue as text, which holds the last
                            // committed date int.
                            AddDatePicker(objField, iValue.ToString());
                            break;
                        case FilterClass.FilterControlType.OptionControl:
                            // An option control is not built without OptionControlSettings; the
                            // user is told and nothing is added.
                            if (objField.OptionControlSettings == null)
                            {
                                FMessageBox.Show("Please set Option control properties", "Information",
                                                MessageBoxButton.OK, MessageBoxImage.Information);
                                return;
                            }
                            AddOptionControl(objField, Convert.ToString(iValue));
                            break;
                        case FilterClass.FilterControlType.ComboBox:
                        case FilterClass.FilterControlType.FComboBox:
                            // Convert.ToString turns a null SelectedValue into an empty string,
                            // which AddCombo treats as no preselection.
                            AddCombo(objField, Convert.ToString(SelectedValue));
                            break;
                        case FilterClass.FilterControlType.TextBox:
                            AddTextBox(objField, strValue);
                            break;
                        case FilterClass.FilterControlType.TimePicker:
                            AddTimePicker(objField, iValue);
                            break;
                        case FilterClass.FilterControlType.CheckBox:
                            AddCheckBox(objField, strValue);
                            break;
                        case FilterClass.FilterControlType.TreeComboBox:
                            AddTreeComboBox(objField, strValue, SelectedValue);
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                
            }
        }

        #endregion
         
        #region Private Conditional Criteria Controls

        /// <summary>
        /// Themain purpose of this function is to create or remove a name and add or remove the control from the grid
        /// </summary>
        /// <param name="sender">ComboBox</param>
        /// <param name="cmb">Tag has info about the bindable data and mode of control for the combobox</param>
        private void ComboBoxValueChanged(object sender, ComboBox cmb)
        {
            try
            {
                // A collapsed combo has already been committed, so a later SelectionChanged or
                // LostFocus from it is ignored.
                if (cmb.Visibility == System.Windows.Visibility.Collapsed)
                {
                    return;
                }
                if (cmb.SelectedValue != null)
                {
                    // The label shows the selected IdNamePair's Name, while the stored value is
                    // the combo's SelectedValue, either the Name or the ID depending on the
                    // SelectedValuePath set in AddCombo.
                    string strValue = ((Focus.Common.DataStructs.IdNamePair)cmb.SelectedItem).Name;
                    cmb.Visibility = System.Windows.Visibility.Collapsed;
                    AddTextBlock(0, strValue, sender, FilterClass.FilterControlType.ComboBox, cmb.SelectedValue);

                }
                else
                {
                    // Without a selected value, the selection is cleared and the combo stays
                    // visible for another choice.
                    cmb.SelectedIndex = -1;
                }

            }
            catch
            {
                // Any failure, such as an item that is not an IdNamePair, commits the prompt
                // instead, so the editor is still removed.
                cmb.Visibility = System.Windows.Visibility.Collapsed;
                AddTextBlock(0, "Type a Value", sender, FilterClass.FilterControlType.ComboBox, null);
            }

        }

        /// <summary>
        /// Add the datepicker control into the grid
        /// </summary>
        /// <param name="objField"></param>
        /// <param name="strValue"></param>
        private void AddDatePicker(DynamicFilterFields objField, String strValue)
        {
            FDateTimePicker objDateTimePicker = new FDateTimePicker();
            // The name follows the pattern "dtp", then the field name without spaces, then "Adv".
            // DisableControlIfEmpty rebuilds this pattern to find the open editor.
            objDateTimePicker.Name = "dtp" + (objField.FieldName).Replace(" ", "") + "Adv";
            objDateTimePicker.Width = 140;
            objDateTimePicker.Height = 24;
            objDateTimePicker.VerticalAlignment = VerticalAlignment.Top;

            if (objField.DatePickerSettings != null)
            {
                // When a check box is shown, the picker starts unchecked, and
                // advancedDefFilterControl_LostFocus does not commit an unchecked picker.
                if (objField.DatePickerSettings.ShowCheckBox == true)
                {
                    objDateTimePicker.ShowCheckBox = objField.DatePickerSettings.ShowCheckBox;
                    objDateTimePicker.IsChecked = false;
                }
            }

            // Focus loss commits the picker through advancedDefFilterControl_LostFocus.
            objDateTimePicker.LostFocus += advancedDefFilterControl_LostFocus;

            // strValue is the committed date int as text. Prompts are skipped. Any other value
            // checks the picker, and a nonzero integer is turned into a date through the Date type
            // and GlobalPref.CalType. Example: "0" leaves the picker checked with its default
            // date.
            if (strValue != "" && strValue != "Type a Value")
            {
                if (strValue != global::Focus.Common.DataStructs.CompareWith.Value.ToString())
                {
                    objDateTimePicker.IsChecked = true;
                    int iNum = 0;
                    try
                    {
                        if (int.TryParse(strValue, out iNum) && iNum != 0)
                        {
                            objDateTimePicker.Date = (int)new Focus.Common.DataStructs.Date(Convert.ToInt32(strValue), GlobalPref.CalType);
                        }
                    }
                    catch
                    {
                        // A failed date conversion falls back to the current date and time.
                        objDateTimePicker.SelectedDate = DateTime.Now;
                    }
                }
            }


            // Every value editor is placed in the same cell: row 0, column 8 of this grid.
            SetRow(objDateTimePicker, 0);
            SetColumn(objDateTimePicker, 8);

            // Registering the name lets FindName in DisableControlIfEmpty and UnRegisterControl
            // find the editor again.
            RegisterName(objDateTimePicker.Name, objDateTimePicker);
            Children.Add(objDateTimePicker);

            objDateTimePicker.Focus();
        }

        /// <summary>
        /// Add the Optioncontrol
        /// </summary>
        /// <param name="objField">Filter Field Data</param>
        /// <param name="strValue">Text format</param>
        private void AddOptionControl(DynamicFilterFields objField, String strValue)
        {
            FOptionControl objOptionCtrl = new FOptionControl();
            // The name uses the "oc" prefix, so DisableControlIfEmpty can find the open control
            // and call oc_Leave on it.
            objOptionCtrl.Name = "oc" + (objField.FieldName).Replace(" ", "") + "Adv";
            objOptionCtrl.Height = 24;
            objOptionCtrl.Width = 140;

            // Removing the handler before adding it keeps exactly one Leave subscription.
            objOptionCtrl.Leave -= oc_Leave;
            objOptionCtrl.Leave += oc_Leave;
            objOptionCtrl.ShowInactive = true;
            try
            {
                if (objField.OptionControlSettings != null)
                {
                    if (objField.OptionControlSettings.Filter != null)
                        objOptionCtrl.Filter = objField.OptionControlSettings.Filter;

                    // Only Master and DataView copy extra settings onto the control; the other
                    // option types keep its defaults.
                    switch (objField.OptionControlSettings.OptionType)
                    {
                        case global::Focus.Common.DataStructs.OptionControlType.GROUP:
                        case global::Focus.Common.DataStructs.OptionControlType.User:
                        case global::Focus.Common.DataStructs.OptionControlType.Location:
                        case global::Focus.Common.DataStructs.OptionControlType.Regional:
                        case global::Focus.Common.DataStructs.OptionControlType.POST:
                            break;
                        case global::Focus.Common.DataStructs.OptionControlType.Master:
                        {
                            objOptionCtrl.OptionType = global::Focus.Common.DataStructs.OptionControlType.Master;
                            objOptionCtrl.MasterTypeId = objField.OptionControlSettings.MasterTypeId;
                            objOptionCtrl.IncludeGroups = objField.OptionControlSettings.IncludeGroups;
                            break;
                        }
                        case global::Focus.Common.DataStructs.OptionControlType.DataView:
                        {
                            objOptionCtrl.OptionType = global::Focus.Common.DataStructs.OptionControlType.DataView;
                            objOptionCtrl.TableView = objField.OptionControlSettings.TableOrViewName;
                            objOptionCtrl.DisplayColumn = objField.OptionControlSettings.DisplayColumn;
                            objOptionCtrl.PrimaryColumn = objField.OptionControlSettings.PrimaryColumn;
                            objOptionCtrl.IncludeGroups = objField.OptionControlSettings.IncludeGroups;
                            break;
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                FMessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            // strValue comes from Convert.ToString(iValue), so it is digits, possibly with a minus
            // sign. Only an all-digit nonzero value is applied: "42" selects ID 42, while "0" or
            // "-1" leaves no selection. Digits beyond Int32 range make Int32.Parse throw, and the
            // error is shown in a message box.
            if (((strValue != "Type a Value") && (strValue != "")) ||
                ((strValue.Length != 0) && (strValue != global::Focus.Common.DataStructs.CompareWith.Value.ToString())))
            {
                try
                {
                    string strPattern = @"^\d+$";
                    if (System.Text.RegularExpressions.Regex.IsMatch(strValue, strPattern))
                    {
                        if (Int32.Parse(strValue) != 0)
                            objOptionCtrl.SelectedID = Int32.Parse(strValue);
                    }
                }
                catch(Exception ex) 
                {
                    FMessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }

            SetRow(objOptionCtrl, 0);
            SetColumn(objOptionCtrl, 8);

            RegisterName(objOptionCtrl.Name, objOptionCtrl);
            Children.Add(objOptionCtrl);

            objOptionCtrl.Focus();
        }

        /// <summary>
        /// Adds the Combo Box for display the Combo datatype of filter Grid
        /// </summary>
        /// <param name="objField"></param>
        /// <param name="strSelectedValue"></param>
        private void AddCombo(FilterClass.DynamicFilterFields objField, String strSelectedValue)
        {
            ComboBox objCmb = null;
            // IsMandatory selects an FComboBox. From here on both kinds are handled as a ComboBox.
            if (objField.ComboBoxSettings.IsMandatory)
            {
                objCmb = new FComboBox();
                ((FComboBox)objCmb).IsMandatory = objField.ComboBoxSettings.IsMandatory;
            }
            else
            {
                objCmb = new ComboBox();
            }

            objCmb.Name = "cmb" + (objField.FieldName).Replace(" ", "") + "Adv";
            objCmb.Height = 24;
            objCmb.VerticalAlignment = System.Windows.VerticalAlignment.Top;

            // Items come from ComboItemSource when it is set, otherwise from the comma-separated
            // DefaultValue. With neither, the combo has no items.
            if (objField.ComboBoxSettings.ComboItemSource == null)
            {
                if (objField.DefaultValue != null)
                {
                    if (objField.MasterDataType == global::Focus.Common.DataStructs.MasterDataType.Varchar)
                    {
                        // Varchar fields split DefaultValue into names only, and the Name is also
                        // the value. Example: "Open,Closed" gives two items valued "Open" and
                        // "Closed".
                        String[] arr = objField.DefaultValue.Split(',');
                        Focus.Common.DataStructs.IdNamePair[] obj = new Focus.Common.DataStructs.IdNamePair[arr.Length];
                        for (int iIndex = 0; iIndex < arr.Length; iIndex++)
                        {
                            obj[iIndex] = new Focus.Common.DataStructs.IdNamePair();
                            obj[iIndex].Name = arr[iIndex];
                        }

                        objCmb.ItemsSource = obj;
                        objCmb.DisplayMemberPath = "Name";
                        objCmb.SelectedValuePath = "Name";
                    }
                    else
                    {
                        // Other types read DefaultValue as id,name pairs, so the array is half the
                        // split length. Example: "1,Open,2,Closed" gives (1,Open) and (2,Closed);
                        // "1,Open,2" drops the trailing "2". A non-numeric id makes
                        // Convert.ToInt32 throw.
                        String[] arr = objField.DefaultValue.Split(',');
                        Focus.Common.DataStructs.IdNamePair[] obj = new Focus.Common.DataStructs.IdNamePair[arr.Length / 2];
                        int iIndex = 1;
                        int iObjIndex = 0;
                        while (iIndex < arr.Length)
                        {
                            obj[iObjIndex] = new Focus.Common.DataStructs.IdNamePair();
                            obj[iObjIndex].ID = Convert.ToInt32(arr[iIndex - 1]);
                            obj[iObjIndex].Name = arr[iIndex];
                            iIndex = iIndex + 2;
                            iObjIndex++;
                        }

                        objCmb.ItemsSource = obj;
                        objCmb.DisplayMemberPath = "Name";
                        objCmb.SelectedValuePath = "ID";
                    }
                }
            }
            else
            {
                objCmb.ItemsSource = objField.ComboBoxSettings.ComboItemSource;
                // Varchar fields select by Name and other types by ID, matching how the
                // DefaultValue items are built above.
                if (objField.MasterDataType == global::Focus.Common.DataStructs.MasterDataType.Varchar)
                    objCmb.SelectedValuePath = "Name";
                else
                    objCmb.SelectedValuePath = "ID";

                objCmb.DisplayMemberPath = "Name";
            }

            if (strSelectedValue != null && strSelectedValue != "")
            {
                string strPattern = @"^\d+$";
                // An all-digit value is matched through SelectedValuePath. Any other text is
                // written to Text instead.
                if (System.Text.RegularExpressions.Regex.IsMatch(strSelectedValue, strPattern))
                {
                    objCmb.SelectedValue = strSelectedValue;
                }
                else
                {
                    objCmb.Text = strSelectedValue;
                }
            }

            objCmb.Width = 140;
            // Each -=/+= pair keeps a single subscription. SelectionChanged commits keyboard
            // changes, and LostFocus commits when focus leaves the combo.
            objCmb.SelectionChanged -= cmb_SelectionChangedAdvanced;
            objCmb.SelectionChanged += cmb_SelectionChangedAdvanced;
            objCmb.LostFocus -= cmb_LostFocus;
            objCmb.LostFocus += cmb_LostFocus;

            SetRow(objCmb, 0);
            SetColumn(objCmb, 8);

            RegisterName(objCmb.Name, objCmb);
            Children.Add(objCmb);

            objCmb.Focus();
        }

        /// <summary>
        /// To Add the textbox control in grid
        /// </summary>
        /// <param name="objField"></param>
        /// <param name="strValue"></param>
        private void AddTextBox(FilterClass.DynamicFilterFields objField, string strValue)
        {
            System.Windows.Controls.TextBox objTxt = null;
            // An FTextBox is used only when TextboxSettings asks for one. A Decimal type with a
            // precision of 0 or less gets 2 places.
            if (objField.TextboxSettings != null && objField.TextboxSettings.IsFTextBox)
            {
                objTxt = new FTextBox();
                ((FTextBox)objTxt).TextBoxType = objField.TextboxSettings.TextBoxType;
                ((FTextBox)objTxt).WaterMarkText = objField.TextboxSettings.WaterMark;
                ((FTextBox)objTxt).IsMandatory = objField.TextboxSettings.IsMandatory;
                if (objField.TextboxSettings.TextBoxType == FTextBox.FTextBoxType.Decimal &&
                    objField.TextboxSettings.DecimalPrecision <= 0)
                {
                    ((FTextBox)objTxt).DecimalPrecision = 2;
                }
                else
                {
                    ((FTextBox)objTxt).DecimalPrecision = objField.TextboxSettings.DecimalPrecision;
                }
            }
            else
            {
                objTxt = new TextBox();
            }

            try
            {
                // The name uses the "txt" prefix, which DisableControlIfEmpty rebuilds to commit
                // an open text box.
                objTxt.Name = "txt" + (objField.FieldName).Replace(" ", "") + "Adv";

                objTxt.LostFocus -= advancedDefFilterControl_LostFocus;
                objTxt.LostFocus += advancedDefFilterControl_LostFocus;
                objTxt.Width = 120;
                objTxt.Height = 24;
                objTxt.VerticalAlignment = VerticalAlignment.Top;

                // Prompt texts are not copied into the box, so it opens empty instead of showing
                // "Type a Value".
                if ((strValue != "") && (strValue.Length != 0))
                {
                    if ((strValue != global::Focus.Common.DataStructs.CompareWith.Value.ToString()) &&
                        (strValue != "Type a Value"))
                    {
                        objTxt.Text = strValue;
                    }
                }

                SetRow(objTxt, 0);
                SetColumn(objTxt, 8);

                RegisterName(objTxt.Name, objTxt);
                Children.Add(objTxt);

                objTxt.Focus();
            }
            catch(Exception ex)
            {
                FMessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// To Add the TimePicker to Grid
        /// </summary>
        /// <param name="objField"></param>
        /// <param name="iValue"></param>
        private void AddTimePicker(FilterClass.DynamicFilterFields objField, int iValue)
        {
            FTimePickerControl objTime = new FTimePickerControl();
            objTime.Name = "tp" + (objField.FieldName).Replace(" ", "") + "Adv";
            objTime.Width = 120;
            objTime.Height = 24;
            objTime.EnableSecondsSelection = true;
            objTime.VerticalAlignment = VerticalAlignment.Top;
            // TimeChanged is wired to the commit handler, so the first time change commits the
            // value and removes the picker, without waiting for focus loss.
            objTime.TimeChanged -= advancedDefFilterControl_LostFocus;
            objTime.TimeChanged += advancedDefFilterControl_LostFocus;

            // An iValue of 0 leaves the picker at its default time.
            if (iValue != 0)
            {
                objTime.Time = iValue;
            }

            SetRow(objTime, 0);
            SetColumn(objTime, 8);

            RegisterName(objTime.Name, objTime);
            Children.Add(objTime);
            objTime.Focus();
        }

        /// <summary>
        /// Add the CheckBox to the Advanced Filter Row
        /// </summary>
        /// <param name="objField"></param>
        /// <param name="strValue"></param>
        private void AddCheckBox(FilterClass.DynamicFilterFields objField, string strValue)
        {
            System.Windows.Controls.CheckBox objCheck = new System.Windows.Controls.CheckBox();
            objCheck.Name = "chk" + (objField.FieldName).Replace(" ", "") + "Adv";
            objCheck.VerticalAlignment = System.Windows.VerticalAlignment.Center;

            objCheck.LostFocus -= chk_LostFocus;
            objCheck.LostFocus += chk_LostFocus;

            // A stored value is read back with Convert.ToBoolean, matching the "True" or "False"
            // text that chk_LostFocus writes. Any other text throws a FormatException, which
            // AddControl reports.
            if ((strValue != "") && (strValue.Length != 0))
            {
                if ((strValue != global::Focus.Common.DataStructs.CompareWith.Value.ToString()) &&
                    (strValue != "Type a Value"))
                {
                    objCheck.IsChecked = Convert.ToBoolean(strValue);
                }
            }

            SetRow(objCheck, 0);
            SetColumn(objCheck, 8);

            RegisterName(objCheck.Name, objCheck);
            Children.Add(objCheck);

            objCheck.Focus();
        }

        /// <summary>
        /// To Add the treecomobox control into the grid
        /// </summary>
        /// <param name="objField"></param>
        /// <param name="strValue"></param>
        private void AddTreeComboBox(FilterClass.DynamicFilterFields objField, string strValue, Object SelectedValue)
        {
            try
            {
                // This editor uses the "ctr" prefix and no "Adv" suffix, unlike the other value
                // editors. Its Tag holds the field in an object array. TryFindResource returns
                // null when "treeViewDataTemplate" is not found.
                ComboBoxTreeView objCbo = new ComboBoxTreeView();
                objCbo.Name = "ctr" + (objField.FieldName).Replace(" ", "");
                objCbo.Height = 24;
                objCbo.Width = 140;
                objCbo.VerticalAlignment = VerticalAlignment.Top;
                // DropDownClosed is where this editor commits; no LostFocus handler is attached to
                // it.
                objCbo.DropDownClosed += ctv_DropDownClosed;
                objCbo.Tag = new object[] { objField };
                objCbo.ItemTemplate = TryFindResource("treeViewDataTemplate") as DataTemplate;

                try
                {
                    if (objField.TreeViewSettings != null)
                    {
                        // Items come from TreeViewSettings when present, and a previously
                        // committed node is reselected.
                        objCbo.ItemsSource = objField.TreeViewSettings.TreeViewModelSource;
                    }
                    if (SelectedValue != null)
                    {
                        objCbo.SelectedItem = SelectedValue;
                    }
                }
                catch (Exception ex)
                {
                    FMessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }

                SetRow(objCbo, 0);
                SetColumn(objCbo, 8);

                RegisterName(objCbo.Name, objCbo);
                Children.Add(objCbo);
                objCbo.Focus();
            }
            catch(Exception ex)
            {
                FMessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        #endregion

        #region Control Events

        /// <summary>
        /// Should add the block text when LostFocus and DropDownClose events raise
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cmb_LostFocus(object sender, RoutedEventArgs e)
        {
            // Commits a runtime combo on focus loss. It skips this while the list is open, and
            // when the event comes from the combo's ItemsPresenter, so focus moving inside the
            // combo does not commit it.
            ComboBox cmb = (ComboBox)sender;
            if (cmb == null)
                return;

            if (cmb.IsDropDownOpen)
                return;

            if (e.Source != null && e.Source.GetType() == typeof(System.Windows.Controls.ItemsPresenter))
                return;
            ComboBoxValueChanged(sender, cmb);
        }

        /// <summary>
        /// If you dont use this event, selection will not work in keyboard
        /// Infact even selection on ddl is fine
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cmb_SelectionChangedAdvanced(object sender, SelectionChangedEventArgs e)
        {
            // A selection change made while the list is closed, for example with the arrow keys,
            // commits at once. Changes made in the open list are left to LostFocus.
            ComboBox cmb = (ComboBox)sender;
            if (cmb == null || cmb.IsDropDownOpen)
                return;

            ComboBoxValueChanged(sender, cmb);
        }

        /// <summary>
        /// When Datepicker, textbox, and timebox controls lostfocus raise this events
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void advancedDefFilterControl_LostFocus(object sender, RoutedEventArgs e)
        {

            try
            {
                // Types are matched exactly with GetType, so a subclass of these editors is not
                // committed here.
                if (sender.GetType() == typeof(FDateTimePicker))
                {
                    // A date picker is not committed while its month view is open or while it is
                    // unchecked.
                    if (((FDateTimePicker)sender).MonthView)
                        return;
                    if (((FDateTimePicker)sender).IsChecked == false)
                        return;

                    // The label shows the Date formatted for GlobalPref.CalType, and the raw Date
                    // int is passed as iValue so AddDatePicker can reload it.
                    String strValue = new Focus.Common.DataStructs.Date(((FDateTimePicker)sender).Date, GlobalPref.CalType).ToString();
                    ((FDateTimePicker)sender).Visibility = System.Windows.Visibility.Collapsed;
                    AddTextBlock(((FDateTimePicker)sender).Date, strValue, sender, FilterClass.FilterControlType.DatePicker, null);
                }
                else if (sender.GetType() == typeof(FTextBox) || sender.GetType() == typeof(System.Windows.Controls.TextBox))
                {
                    String strValue = ((System.Windows.Controls.TextBox)sender).Text;
                    // Blank or whitespace-only text commits the prompt instead.
                    if (strValue.Trim().Length == 0)
                        strValue = "Type a Value";

                    ((System.Windows.Controls.TextBox)sender).Visibility = System.Windows.Visibility.Collapsed;
                    AddTextBlock(0, strValue, sender, FilterClass.FilterControlType.TextBox, null);
                }
                else if (sender.GetType() == typeof(FTimePickerControl))
                {
                    // A time picker stores StringTime as the label text and the Time int as
                    // iValue.
                    string strValue = ((FTimePickerControl)sender).StringTime;
                    ((FTimePickerControl)sender).Visibility = System.Windows.Visibility.Collapsed;

                    AddTextBlock(((FTimePickerControl)sender).Time, strValue, sender, FilterClass.FilterControlType.TimePicker, null);
                }
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                
            }
        }

        /// <summary>
        /// A SelectedID of -1 or 0 counts as no selection and commits the prompt with iValue 0. The
        /// local iValue hides the field of the same name.
        /// </summary>
        private void oc_Leave(Object sender, OptionArgs o)
        {
            FOptionControl objCtrl = (FOptionControl)sender;
            try
            {
                String strValue = "";
                int iValue = 0;
                if ((objCtrl.SelectedID == -1) || (objCtrl.SelectedID == 0))
                {
                    strValue = "Type a Value";
                }
                else
                {
                    strValue = objCtrl.Text;
                    iValue = objCtrl.SelectedID;
                }

                // The Collapsed check keeps a second Leave event from committing the control
                // twice.
                if (objCtrl.Visibility != System.Windows.Visibility.Collapsed)
                {
                    objCtrl.Visibility = System.Windows.Visibility.Collapsed;
                    AddTextBlock(iValue, strValue, sender, FilterClass.FilterControlType.OptionControl, null);
                }
            }
            catch
            {
                objCtrl.Visibility = System.Windows.Visibility.Collapsed;
                AddTextBlock(0, "Type a Value", sender, FilterClass.FilterControlType.OptionControl, null);
            }
        }

        /// <summary>
        /// IsChecked.ToString() gives "True", "False", or an empty string for an indeterminate box.
        /// AddCheckBox reads this text back.
        /// </summary>
        private void chk_LostFocus(object sender, RoutedEventArgs e)
        {
            System.Windows.Controls.CheckBox objCheck = (System.Windows.Controls.CheckBox)sender;
            try
            {
                String strValue = objCheck.IsChecked.ToString();

                objCheck.Visibility = System.Windows.Visibility.Collapsed;
                AddTextBlock(0, strValue, sender, FilterClass.FilterControlType.CheckBox, null);
            }
            catch
            {
                objCheck.Visibility = System.Windows.Visibility.Collapsed;
                AddTextBlock(0, "Type a Value", sender, FilterClass.FilterControlType.CheckBox, null);
            }
        }

        /// <summary>
        /// Commits a tree combo once its list closes. A ComboTreeViewModel supplies its Title and
        /// Id, and any other selected item gives empty text and 0; the selected item itself becomes
        /// SelectedValue. With no selection, the prompt is committed. AddTextBlock removes the
        /// control in both cases.
        /// </summary>
        private void ctv_DropDownClosed(object sender, EventArgs e)
        {
            ComboBoxTreeView objCbo = (ComboBoxTreeView)sender;
            if (objCbo == null)
                return;

            try
            {
                if (objCbo.IsDropDownOpen)
                    return;

                if (objCbo.SelectedItem != null)
                {
                    string strValue = string.Empty;
                    int iValue = 0;

                    if (objCbo.SelectedItem is ComboTreeViewModel)
                    {
                        ComboTreeViewModel t = objCbo.SelectedItem as ComboTreeViewModel;

                        strValue = t.Title;
                        iValue = t.Id;
                    }

                    AddTextBlock(iValue, strValue, sender, FilterClass.FilterControlType.TreeComboBox, objCbo.SelectedItem);
                }
                else
                {
                    objCbo.Visibility = Visibility.Collapsed;
                    AddTextBlock(0, "Type a Value", sender, FilterClass.FilterControlType.TreeComboBox, null);
                }
            }
            catch
            {
                objCbo.Visibility = Visibility.Collapsed;
                AddTextBlock(0, "Type a Value", sender, FilterClass.FilterControlType.TreeComboBox, null);
            }
        }

        #endregion
    }
}
