/*
 * Drives one editable row of an advanced filter grid. Each part of a condition (conjunction,
 * field, operator, compare-with kind, compare value) sits in a label that swaps to an editor when
 * clicked or on Space, and swaps back when that editor closes or loses focus. The close and
 * lost-focus handlers copy the choice into the label's TextBlock and into the row's public state,
 * and set IsRowChanged. cboCompareWith's SelectedIndex picks the compare path: 0 a typed value, 1
 * a formula, 2 another field, 3 a date range; for a typed value, AddControl builds an editor
 * matching the field's control type at row 0, column 8, and that editor's commit handler calls
 * AddTextBlock, which records the value and removes the editor again. Conjunction checks and row
 * deletion reach the enclosing AdvanceFilterGridExt by walking the Parent chain Grid,
 * ScrollViewer, Grid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Focus.Common.DataStructs;
using System.Text.RegularExpressions;

namespace FControls
{	
    public partial class grdAdvanceFilterRowExt
    {
        #region properties  
        /// <summary>
        /// Set to true by every handler that commits a new conjunction, field, operator or value;
        /// nothing in this class sets it back to false.
        /// </summary>
        public bool IsRowChanged { get; set; }        

        /// <summary>
        /// Text of the last committed compare value, written by AddTextBlock and passed by ref to
        /// FilterUICommon.SelectOperatorConditionChecking. Handlers clear it when the field or
        /// compare-with kind changes, so an old value is not shown again when the label is rebuilt
        /// from it.
        /// </summary>
        private string strCompareWithValue = string.Empty;
        /// <summary>
        /// Backing field for SelectedOperator, kept as a field so it can be passed by ref to
        /// SelectOperatorConditionChecking, which may rewrite it.
        /// </summary>
        private string m_SelectedOperator = string.Empty;
               
        /// <summary>
        /// Write-only: the same list feeds both the condition field tree and the compare field
        /// tree, so in a field-to-field comparison both sides are picked from one set.
        /// </summary>
        public List<ComboTreeViewModel> FilterDataSourceExt
        {
            set
            {
                ctrSelectField.ItemsSource = value;
                ctrCompareField.ItemsSource = value;
            }
        }

        /// <summary>
        /// When non-null, comparing against a field uses the flat cboCompareField with
        /// DynamicFilterFields items, and CheckSameControlTypes looks the compare field up here by
        /// Id. When null, the tree ctrCompareField with ComboTreeViewModel items is used, and
        /// CheckSameControlTypes reads SelectedCompareField instead.
        /// </summary>
        private FilterClass.DynamicFilterFields[] m_CompareWithFieldDataSource;
        public FilterClass.DynamicFilterFields[] CompareWithFieldDataSource
        {
            get { return m_CompareWithFieldDataSource; }
            set { m_CompareWithFieldDataSource = value;  }
        }

        /// <summary>
        /// Registered as a dependency property so it can be set from markup or bindings; it
        /// defaults to false.
        /// </summary>
        public static readonly DependencyProperty CanSelectGroupProperty =
          DependencyProperty.Register("CanSelectGroup", typeof(bool), typeof(grdAdvanceFilterRowExt),
          new UIPropertyMetadata(false));

        public bool CanSelectGroup
        {
            get { return (bool)GetValue(CanSelectGroupProperty); }
            set { SetValue(CanSelectGroupProperty, value); }
        }

       

        /// <summary>
        /// Filled once in the constructor and handed to ctrDateRange, whose picked
        /// ComboTreeViewModel item is later stored in SelectedValue.
        /// </summary>
        public List<ComboTreeViewModel> DateRangeItemsSource { get; set; }

        /// <summary>
        /// Thin wrapper over strCompareWithValue; handlers inside the class write the field
        /// directly, so no extra logic runs on those changes.
        /// </summary>
        public string CompareWithValue
        {
            get
            {
                return strCompareWithValue;
            }
            set
            {
                this.strCompareWithValue = value;  
            }
        }

        /// <summary>
        /// The typed compare value, whose type depends on the path that set it: a
        /// ComboTreeViewModel from the date range or a tree combo, a DynamicFilterFields from
        /// cboCompareField, a combo's SelectedValue, or null for text, date, time, option and check
        /// box editors. Readers test its type before using it.
        /// </summary>
        public object SelectedValue { get; set; }
       
        /// <summary>
        /// Condition field of the row; ctrSelectField_DropDownClosed keeps the stored value state
        /// only when the newly picked item has the same Id.
        /// </summary>
        public ComboTreeViewModel SelectedField { get; set; }

        /// <summary>
        /// Holds the committed operator text, or the placeholder "Operator" when none is picked.
        /// </summary>
        public string SelectedOperator
        {
            get
            {
                return m_SelectedOperator;
            }
            set
            {
                m_SelectedOperator = value;
            }
        }

        /// <summary>
        /// Numeric side of the compare value: the date picker's Date, the time picker's Time, the
        /// option control's SelectedID, or a tree or date range item's Id, and 0 when there is
        /// none. AddControl gets it back to preload the editor when the value is edited again.
        /// </summary>
        public int iValue;

        /// <summary>
        /// Set by oc_Leave from the option control's group flag. AddControl clears it for every
        /// control type except OptionControl, so it only survives while the row keeps editing an
        /// option field.
        /// </summary>
        public bool IsGroupSelected;

        /// <summary>
        /// Compare field chosen in the tree picker when CompareWithFieldDataSource is null;
        /// ClearCompareText sets it to null on the field and date range paths.
        /// </summary>
        public ComboTreeViewModel SelectedCompareField { get; set; }
        /// <summary>
        /// Mirrors cboCompareWith as an enum (Value, Formula, Field or Date), set by the
        /// compare-with close handler and by AssignDateRangeControlData.
        /// </summary>
        public CompareWith SelectedCompareWith { get; set; }

        public string DefaultFilterControlName { get; set; }
        #endregion

        #region constructor

        /// <summary>
        /// Loads the compare-with and date range lists. Any exception is swallowed, so the row is
        /// still created, only with empty lists.
        /// </summary>
        public grdAdvanceFilterRowExt()
        {
            InitializeComponent();
            try
            {
                cboCompareWith.ItemsSource = null;
                // Other handlers use this list by position: index 0 maps to CompareWith.Value, 1
                // to Formula, 2 to Field and 3 to the date range, so the order returned by
                // GetCompareWithDetails has to match. Items are bound through their ID and Name
                // properties.
                cboCompareWith.ItemsSource = FilterCommon.GetCompareWithDetails();
                cboCompareWith.SelectedValuePath = "ID";
                cboCompareWith.DisplayMemberPath = "Name";

                DateRangeItemsSource = FilterCommon.GetDateRangeDetails();
                ctrDateRange.ItemsSource = null;
                ctrDateRange.ItemsSource = DateRangeItemsSource;
            }
            catch
            {

            }
        }
        #endregion

        #region events
        /// <summary>
        /// Swaps the conjunction label for its combo and seeds the combo with the label text, so
        /// the current choice stays selected. It then calls DisableControlIfEmpty to finish any
        /// editor left open in the compare value cell. The label is Hidden, not Collapsed, so it
        /// keeps its layout space. Any failure, such as the label's content not being a TextBlock,
        /// is swallowed.
        /// </summary>
        private void lblConjunction_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                ((Label)sender).Visibility = System.Windows.Visibility.Hidden;
                cboConjunction.Visibility = System.Windows.Visibility.Visible;
                cboConjunction.IsDropDownOpen = true;                
                cboConjunction.Focus();
                cboConjunction.Text = ((TextBlock)((Label)sender).Content).Text;
                DisableControlIfEmpty();
            }
            catch
            {

            }
        }       

        /// <summary>
        /// Opens the field tree with the SelectedField object preselected, because the tree matches
        /// by item rather than by the label's text.
        /// </summary>
        private void lblSelectedField_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                ((Label)sender).Visibility = System.Windows.Visibility.Collapsed;
                ctrSelectField.Visibility = System.Windows.Visibility.Visible;
                ctrSelectField.Focus();
                ctrSelectField.SelectedItem = this.SelectedField;
                ctrSelectField.IsDropDownOpen = true;
                DisableControlIfEmpty();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Same swap as the conjunction label, for the operator combo.
        /// </summary>
        private void lblSelectOperator_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                ((Label)sender).Visibility = System.Windows.Visibility.Collapsed;
                cboSelectOperator.Visibility = System.Windows.Visibility.Visible;
                cboSelectOperator.IsDropDownOpen = true;
                cboSelectOperator.Focus();
                cboSelectOperator.Text = ((TextBlock)((Label)sender).Content).Text;
                DisableControlIfEmpty();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Same swap for the compare-with kind combo; its DropDownClosed handler later updates the
        /// compare value label to fit the chosen kind.
        /// </summary>
        private void lblCompareWith_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                ((Label)sender).Visibility = System.Windows.Visibility.Collapsed;
                cboCompareWith.Visibility = System.Windows.Visibility.Visible;
                cboCompareWith.IsDropDownOpen = true;
                cboCompareWith.Focus();
                cboCompareWith.Text = ((TextBlock)((Label)sender).Content).Text;
                DisableControlIfEmpty();
            }
            catch
            {
            }
        }
       
        /// <summary>
        /// Opens the editor for the compare value that fits cboCompareWith's index: 0 builds a
        /// typed editor through AddControl, 1 shows fFormula, 2 shows a field picker and 3 shows
        /// the date range tree. Any other index falls through to the LIKE and NOT LIKE check, which
        /// opens the plain text box. With index -1 the label stays visible.
        /// </summary>
        private void lblCompareText_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (cboCompareWith.SelectedIndex >= 0)
                    ((Label)sender).Visibility = System.Windows.Visibility.Collapsed;

                if (cboCompareWith.SelectedIndex > 0)
                    ((Label)sender).Visibility = System.Windows.Visibility.Collapsed;

                if (cboCompareWith.SelectedIndex == 0)
                {
                    fFormula.Visibility = System.Windows.Visibility.Collapsed;
                    // While the field label still shows the CompareWith.Field name, no condition
                    // field is set and no typed editor can be built, so the prompt is restored and
                    // a message shown.
                    if (((TextBlock)lblSelectField.Content).Text == CompareWith.Field.ToString())
                    {
                        ((TextBlock)lblCompareText.Content).Text = "Type a Value";
                        lblCompareText.Visibility = System.Windows.Visibility.Visible;
                        FMessageBox.Show("Select the Condition Field", "Error", MessageBoxButton.OK,MessageBoxImage.Hand);
                        return;
                    }

                    if (ctrSelectField.SelectedItem == null)
                    {
                        if (((TextBlock)lblSelectField.Content).Text != "Compare With")
                        {
                            FilterClass.DynamicFilterFields objField = this.SelectedField.DynamicField;
                            // Passes the stored iValue, the current label text and SelectedValue
                            // so the new editor opens on the existing value; the Add methods skip
                            // the placeholder texts. If SelectedField is null, the DynamicField
                            // access throws and the outer catch ends the handler.
                            AddControl(objField, this.iValue, ((TextBlock)lblCompareText.Content).Text, SelectedValue);
                        }
                        
                    }
                    else
                    {
                        FilterClass.DynamicFilterFields objField = this.SelectedField.DynamicField;
                        AddControl(objField, this.iValue, ((TextBlock)lblCompareText.Content).Text, SelectedValue);
                    }
                }
                else if (cboCompareWith.SelectedIndex == 1)
                {
                    fFormula.Visibility = System.Windows.Visibility.Visible;
                    fFormula.Focus();
                }
                else if (cboCompareWith.SelectedIndex == 2)
                {
                    fFormula.Visibility = System.Windows.Visibility.Collapsed;

                    // A non-null CompareWithFieldDataSource selects the flat combo, which opens
                    // its list at once; otherwise the tree is shown with the previous
                    // SelectedCompareField selected.
                    if (CompareWithFieldDataSource != null)
                    {
                        cboCompareField.Visibility = System.Windows.Visibility.Visible;
                        cboCompareField.IsDropDownOpen = true;
                        cboCompareField.Focus();
                    }
                    else
                    {
                        ctrCompareField.Visibility = System.Windows.Visibility.Visible;
                        ctrCompareField.SelectedItem = SelectedCompareField;                        
                        ctrCompareField.Focus();
                    }
                }
                else if (cboCompareWith.SelectedIndex == 3)
                {
                    ctrDateRange.Visibility = System.Windows.Visibility.Visible;
                    // SelectedValue may hold a value from another path, so it is only restored
                    // into the tree when it is a ComboTreeViewModel.
                    if (SelectedValue != null && SelectedValue is ComboTreeViewModel)
                        ctrDateRange.SelectedItem = SelectedValue;
                }
                else if (((TextBlock)lblCompareWith.Content).Text == "LIKE" || ((TextBlock)lblCompareWith.Content).Text == "NOT LIKE")
                {
                    // Copies the label text into the text box unless it is the "Value" placeholder
                    // produced from CompareWith.Value, so the user edits the current text rather
                    // than the prompt.
                    if (((TextBlock)lblCompareText.Content).Text != CompareWith.Value.ToString())
                        txtCompareText.Text = ((TextBlock)lblCompareText.Content).Text;

                    txtCompareText.Visibility = System.Windows.Visibility.Visible;
                    txtCompareText.Focus();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Forwards to the click handler, so moving focus onto the label, for example with Tab,
        /// opens the editor just as a click does.
        /// </summary>
        private void lblCompareText_GotFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                lblCompareText_PreviewMouseLeftButtonUp(lblCompareText, null);
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// With Space the conjunction combo opens over the label, but unlike the click handler the
        /// label is not hidden and the combo text is not seeded.
        /// </summary>
        private void lblConjunction_PreviewKeyDown(object sender, KeyEventArgs e)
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
        /// Keyboard counterpart of the field label click; the tree is shown and focused, but its
        /// drop-down is not opened.
        /// </summary>
        private void lblSelectField_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                if (e.Key == Key.Space)
                {
                    ctrSelectField.Visibility = System.Windows.Visibility.Visible;
                    ctrSelectField.Focus();
                    ctrSelectField.SelectedItem = SelectedField;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Keyboard counterpart of the operator label click, with the same differences as the
        /// conjunction key handler.
        /// </summary>
        private void lblSelectOperator_PreviewKeyDown(object sender, KeyEventArgs e)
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

        private void lblCompareWith_PreviewKeyDown(object sender, KeyEventArgs e)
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
        /// Space on the compare value label runs the full click logic, including building a typed
        /// editor.
        /// </summary>
        private void lblCompareText_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                if (e.Key == Key.Space)
                {
                    lblCompareText_PreviewMouseLeftButtonUp(lblCompareText, null);
                }
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Commits the conjunction and decides which parts of the row stay visible. An empty choice
        /// restores the "Conjunction" prompt and moves focus on without other changes. "WHERE" and
        /// "WHERE(" are accepted only while the enclosing grid's CheckConjunctions returns 0 for
        /// this row. ")" hides the field, operator and compare labels, since that row carries no
        /// condition. Any other conjunction is shown as "WHERE" when the check returns 0.
        /// </summary>
        private void cboConjunction_DropDownClosed(object sender, EventArgs e)
        {
            // Ignores the call while the list is open, so only a final close commits.
            if (((ComboBox)sender).IsDropDownOpen) return;

            ((ComboBox)sender).Visibility = System.Windows.Visibility.Collapsed;
            lblConjunction.Visibility = System.Windows.Visibility.Visible;

            if (((ComboBox)sender).Text != "")
            {
                ((TextBlock)lblConjunction.Content).Text = ((ComboBox)sender).Text;
                IsRowChanged = true;
            }
            else
            {
                ((TextBlock)lblConjunction.Content).Text = "Conjunction";
                lblSelectField.Focus();
                return;
            }
           

            // All four labels are shown first; the ")" branch below hides them again.
            lblSelectField.Visibility = System.Windows.Visibility.Visible;
            lblSelectOperator.Visibility = System.Windows.Visibility.Visible;
            lblCompareWith.Visibility = System.Windows.Visibility.Visible;
            lblCompareText.Visibility = System.Windows.Visibility.Visible;

            // Walks row, Grid, ScrollViewer, Grid up to AdvanceFilterGridExt. The delete button
            // uses the same walk, so changing that nesting breaks both lookups.
            var _oCurrent = (((this.Parent as Grid).Parent as ScrollViewer).Parent as Grid).Parent as AdvanceFilterGridExt;

            if (((ComboBox)sender).Text == "WHERE" || ((ComboBox)sender).Text == "WHERE(")
            {
                // The combo's Parent is expected to be this row, so oParent is the row handed to
                // CheckConjunctions.
                grdAdvanceFilterRowExt oParent = ((ComboBox)sender).Parent as grdAdvanceFilterRowExt;

                if (_oCurrent.CheckConjunctions(oParent) > 0)
                {
                    // Keeps the rejected text for the message before the combo selection is
                    // cleared and the label reset.
                    string strVal = ((ComboBox)sender).Text;                   
                    ((TextBlock)lblConjunction.Content).Text = "Conjunction";
                    ((ComboBox)sender).SelectedIndex = -1;
                    ((ComboBox)sender).Visibility = System.Windows.Visibility.Collapsed;
                    ((ComboBox)sender).IsDropDownOpen = true;
                    FMessageBox.Show(strVal + " can not be selected. WHERE already exists.", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);

                    return;
                }                
            }
            else
            {
                // A closing bracket row carries no condition, so its field, operator and compare
                // labels are hidden and nothing more is checked.
                if (((ComboBox)sender).Text == ")")
                {
                    lblSelectField.Visibility = System.Windows.Visibility.Collapsed;
                    lblSelectOperator.Visibility = System.Windows.Visibility.Collapsed;
                    lblCompareWith.Visibility = System.Windows.Visibility.Collapsed;
                    lblCompareText.Visibility = System.Windows.Visibility.Collapsed;

                    return;
                }
                else
                {
                    grdAdvanceFilterRowExt oParent = ((ComboBox)sender).Parent as grdAdvanceFilterRowExt;
                    // A count of 0 from CheckConjunctions turns the label into "WHERE" while the
                    // combo keeps the picked text. For example, picking "AND" on a row where the
                    // count is 0 shows "WHERE".
                    if (_oCurrent.CheckConjunctions(oParent) == 0)
                    {
                        ((TextBlock)lblConjunction.Content).Text = "WHERE";
                    }
                }
            }
        }

        /// <summary>
        /// Commits the condition field from the tree. Reselecting the same Id keeps the stored
        /// value. A different field wipes the value state and resets compare-with to Value at index
        /// 0. Clearing the selection restores the field prompt and lets
        /// FilterUICommon.AssignDefaultCompareText reset the compare labels.
        /// </summary>
        private void ctrSelectField_DropDownClosed(object sender, EventArgs e)
        {
            try
            {
                ComboBoxTreeView cboTemp = sender as ComboBoxTreeView;
                if (cboTemp == null) return;

                // Ignores the call while the tree is open; only the final close commits.
                if (cboTemp.IsDropDownOpen) return;

                cboTemp.Visibility = System.Windows.Visibility.Collapsed;
                lblSelectField.Visibility = System.Windows.Visibility.Visible;
                TextBlock tbField = (TextBlock)lblSelectField.Content;

                if (cboTemp.SelectedItem != null)
                {
                    ComboTreeViewModel cboSelectItem = cboTemp.SelectedItem as ComboTreeViewModel;

                    tbField.Text = cboSelectItem.Title;

                    // Same field picked again: the compare label is rebuilt from
                    // strCompareWithValue, unless compare-with is still on its prompt, in which
                    // case the value state is reset and the label shows "Value".
                    if (this.SelectedField != null && cboSelectItem.Id == this.SelectedField.Id)
                    {
                        this.SelectedField = cboTemp.SelectedItem as ComboTreeViewModel;
                        ((TextBlock)lblCompareText.Content).Text = strCompareWithValue;

                        if (((TextBlock)lblCompareWith.Content).Text == "Compare With")
                        {
                            ((TextBlock)lblCompareText.Content).Text = "Value";
                            SelectedValue = null;
                            iValue = 0;
                            strCompareWithValue = string.Empty;
                        }
                    }
                    else
                    {
                        // Values entered for the old field, such as a picker number in iValue, no
                        // longer fit a different field, so SelectedValue, iValue and the stored
                        // text are cleared and the compare-with kind goes back to Value.
                        this.SelectedField = cboTemp.SelectedItem as ComboTreeViewModel;
                        SelectedValue = null;
                        iValue = 0;
                        strCompareWithValue = string.Empty;
                        ((TextBlock)lblCompareWith.Content).Text = "Compare With";
                        SelectedCompareWith = CompareWith.Value;
                        ((TextBlock)lblCompareText.Content).Text = CompareWith.Value.ToString();
                        cboCompareWith.SelectedIndex = 0;
                    }
                    IsRowChanged = true;
                }
                else
                {
                    this.SelectedField = null;
                    tbField.Text = CompareWith.Field.ToString();
                    lblSelectField.Tag = 0;
                    IsRowChanged = true;
                    FilterUICommon.AssignDefaultCompareText(lblCompareWith, lblCompareText);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Hides the tree when focus leaves it with its list closed. If that fails, the field label
        /// is reset to its prompt and still swapped back in.
        /// </summary>
        private void ctrSelectField_LostFocus(object sender, RoutedEventArgs e)
        {
            ComboBoxTreeView cboTemp = (ComboBoxTreeView)sender;
            if (cboTemp == null) return;

            try
            {
                if (cboTemp.IsDropDownOpen) return;

                lblSelectField.Visibility = System.Windows.Visibility.Visible;
                cboTemp.Visibility = System.Windows.Visibility.Collapsed;
            }
            catch
            {
                ((TextBlock)lblSelectField.Content).Text = CompareWith.Field.ToString();
                lblSelectField.Visibility = System.Windows.Visibility.Visible;
                cboTemp.Visibility = System.Windows.Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Acts as the operator's commit step, run on focus loss rather than on drop-down close. It
        /// returns at once while the list is open or the combo is already collapsed, so one edit
        /// commits only once.
        /// </summary>
        private void cboSelectOperator_LostFocus(object sender, RoutedEventArgs e)
        {
            if (cboSelectOperator.IsDropDownOpen || cboSelectOperator.Visibility == System.Windows.Visibility.Collapsed) return;

            #region Operator Drop Down Closed
            cboSelectOperator.Visibility = System.Windows.Visibility.Collapsed;
            lblSelectOperator.Visibility = System.Windows.Visibility.Visible;
            // With a field chosen, FilterUICommon.SelectOperatorConditionChecking may rewrite the
            // stored compare value and operator through ref and adjust the combo and label; a
            // false result stops the commit here. Without a field the check is skipped.
            if ((SelectedField != null) && !(FilterUICommon.SelectOperatorConditionChecking(SelectedField.DynamicField, ref strCompareWithValue, ref m_SelectedOperator, cboSelectOperator, lblSelectOperator))) return;



            if (cboSelectOperator.Text != "")
            {
                // The first real operator pick, made while the label still shows "Operator", also
                // resets the compare-with label to its prompt.
                if (((TextBlock)lblSelectOperator.Content).Text == "Operator")
                    ((TextBlock)lblCompareWith.Content).Text = "Compare With";

                // A chained assignment writes the same text to the label and to SelectedOperator.
                SelectedOperator=((TextBlock)lblSelectOperator.Content).Text = cboSelectOperator.Text;

                lblCompareWith.Visibility = System.Windows.Visibility.Visible;
                lblCompareText.Visibility = System.Windows.Visibility.Visible;
                txtCompareText.Visibility = System.Windows.Visibility.Collapsed;

                lblCompareWith.PreviewMouseLeftButtonUp += lblCompareWith_PreviewMouseLeftButtonUp;

                // Blank checks need no compare value, so both compare labels are hidden.
                if (cboSelectOperator.Text == "Is Blank" || cboSelectOperator.Text == "Is Not Blank")
                {
                    lblCompareWith.Visibility = System.Windows.Visibility.Collapsed;
                    lblCompareText.Visibility = System.Windows.Visibility.Collapsed;
                }

                IsRowChanged = true;
            }
            else
            {
                // An empty pick restores the placeholder in both the label and SelectedOperator.
                SelectedOperator = ((TextBlock)lblSelectOperator.Content).Text = "Operator";
            }
            #endregion
        }

        /// <summary>
        /// Commits the compare-with kind and sets the compare value prompt for it. Index 0 restores
        /// any stored value, 1 and 2 drop it, and 3 is only accepted for DatePicker fields. With no
        /// field, or another control type, the label falls back to "Compare With" while
        /// SelectedCompareWith keeps its previous value.
        /// </summary>
        private void cboCompareWith_DropDownClosed(object sender, EventArgs e)
        {
            if (((ComboBox)sender).IsDropDownOpen) return;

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

            if (((ComboBox)sender).SelectedIndex == 0)
            {
                // Example: a stored "42" comes back as the label text, while an empty store shows
                // "Type a Value".
                if (strCompareWithValue.Length != 0)
                    ((TextBlock)lblCompareText.Content).Text = strCompareWithValue;
                else
                    ((TextBlock)lblCompareText.Content).Text = "Type a Value";

                SelectedCompareWith = CompareWith.Value;
            }
            else if (((ComboBox)sender).SelectedIndex == 1)
            {
                // Switching to a formula drops the typed value and the text box contents, so the
                // compare label only shows the formula prompt.
                txtCompareText.Text = "";
                strCompareWithValue = string.Empty;
                ((TextBlock)lblCompareText.Content).Text = "Type a Formula";
                SelectedCompareWith = CompareWith.Formula;
            }
            else if (((ComboBox)sender).SelectedIndex == 2)
            {
                strCompareWithValue = string.Empty;
                ((TextBlock)lblCompareText.Content).Text = "Select a Field";                
                SelectedCompareWith = CompareWith.Field; 
            }
            else if (((ComboBox)sender).SelectedIndex == 3)
            {
                if (this.SelectedField == null)
                {
                    strCompareWithValue = string.Empty;
                    ((TextBlock)lblCompareWith.Content).Text = "Compare With";
                    FMessageBox.Show("Please select Field", "Infromation", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
                else if (SelectedField.DynamicField != null)
                {                                            
                    if (SelectedField.DynamicField.ControlType == FilterClass.FilterControlType.DatePicker)
                    {
                        // AssignDateRangeControlData shows a previously chosen range, or else the
                        // "Select Date Range" prompt through ClearCompareText.
                        AssignDateRangeControlData();
                    }
                    else
                    {
                        strCompareWithValue = string.Empty;
                        ((TextBlock)lblCompareWith.Content).Text = "Compare With";
                        FMessageBox.Show("Date Range could not be selected as Selected field is of type " + SelectedField.DynamicField.ControlType, "Infromation", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    }
                }
            }
        }

        /// <summary>
        /// Shared close handler of ctrCompareField and ctrDateRange, told apart by the sender's
        /// Name. A compare field is checked against the condition field before it is accepted; a
        /// date range item is stored in SelectedValue with its Id in iValue.
        /// </summary>
        private void ctrCompareField_DropDownClosed(object sender, EventArgs e)
        {
            try
            {
                ComboBoxTreeView cboTemp = (ComboBoxTreeView)sender;
                if (cboTemp == null) return;

                if (cboTemp.IsDropDownOpen) return;


                lblCompareText.Visibility = System.Windows.Visibility.Visible;
                cboTemp.Visibility = System.Windows.Visibility.Collapsed;

                if (cboTemp.Name == ctrCompareField.Name)
                {
                    if (cboTemp.SelectedItem != null)
                    {
                        this.SelectedCompareField = cboTemp.SelectedItem as ComboTreeViewModel;
                        // Only the Field kind (index 2) runs the checks: a condition field must
                        // exist, the two fields must not share a Title, and their data types must
                        // fall in the same group per CheckSameControlTypes. Each failure clears
                        // the pick and the prompt and shows a message.
                        if (cboCompareWith.SelectedIndex == 2)
                        {
                            if (this.SelectedField == null)
                            {
                                SelectedCompareField = null;
                                ClearCompareText();                              
                                FMessageBox.Show("Condition and Compare field could not be same", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                                return;
                            }

                            // Fields are compared by Title, so two distinct fields with the same
                            // title are also rejected.
                            if (SelectedCompareField.Title == SelectedField.Title)
                            {
                                SelectedCompareField = null;
                                cboTemp.SelectedItem = null;
                                ClearCompareText(); 
                                FMessageBox.Show("Condition and Compare field could not be same", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                                return;
                            }

                           // On the tree path the Id argument is not used, since
                           // CheckSameControlTypes reads SelectedCompareField while
                           // CompareWithFieldDataSource is null; a true result means the types
                           // differ.
                           if (CheckSameControlTypes(0))
                            {
                                SelectedCompareField = null;
                                cboTemp.SelectedItem = null;
                                ClearCompareText(); 
                                FMessageBox.Show("Condition and Compare field datatypes mismatch", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                                return;
                            }
                        }

                        ((TextBlock)lblCompareText.Content).Text = this.SelectedCompareField.Title;
                    }
                    else
                    {
                        ClearCompareText();                                              
                    } 
                }
                else if (cboTemp.Name == ctrDateRange.Name)
                {
                    // Example: picking a range item with Id 3 sets iValue to 3, keeps the item in
                    // SelectedValue and shows its Title.
                    ComboTreeViewModel item = cboTemp.SelectedItem as ComboTreeViewModel;
                    if (item != null)
                    {
                        SelectedValue = item;
                        iValue = item.Id;
                        ((TextBlock)lblCompareText.Content).Text = item.Title;
                    }
                    else
                    {
                        SelectedValue = null;
                        ClearCompareText(); 
                    }
                }               
            }
            catch
            {

            }
        }

        /// <summary>
        /// Hides the compare tree on focus loss unless its list is open.
        /// </summary>
        private void ctrCompareField_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                ComboBoxTreeView cboTemp = (ComboBoxTreeView)sender;
                if (cboTemp == null) return;

                if (cboTemp.IsDropDownOpen) return;

                lblCompareText.Visibility = System.Windows.Visibility.Visible;
                cboTemp.Visibility = System.Windows.Visibility.Collapsed;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Close handler of the flat compare field combo. The picked DynamicFilterFields goes into
        /// SelectedValue, its Id into iValue and its FieldHeader into the label; no pick clears
        /// SelectedValue and restores the prompt. DisableControlIfEmpty's case 2 later reselects
        /// the item from SelectedValue.
        /// </summary>
        private void cboCompareField_DropDownClosed(object sender, EventArgs e)
        {
            try
            {
                ComboBox cboTemp = (ComboBox)sender;
                if (cboTemp == null) return;

                if (cboTemp.IsDropDownOpen) return;

                lblCompareText.Visibility = System.Windows.Visibility.Visible;
                cboTemp.Visibility = System.Windows.Visibility.Collapsed;

                FilterClass.DynamicFilterFields selectItem = cboTemp.SelectedItem as FilterClass.DynamicFilterFields;
                if (selectItem == null)
                {
                    SelectedValue = null;
                    ClearCompareText();                    
                    return;
                }

                SelectedValue = selectItem;
                iValue = selectItem.Id;

                ((TextBlock)lblCompareText.Content).Text = selectItem.FieldHeader;
            }
            catch
            {

            }
        }
              
        /// <summary>
        /// Hides all compare editors, then resets the compare value prompt to fit the current kind;
        /// the Field and Date Range kinds also drop SelectedCompareField. SelectedValue and iValue
        /// are left for the caller to handle.
        /// </summary>
        private void ClearCompareText()
        {
            MakeCompareTextControlsCollapsed();
            try
            {
                if (cboCompareWith.SelectedIndex == 0)
                {
                    ((TextBlock)lblCompareText.Content).Text = "Type a Value";
                }
                else if (cboCompareWith.SelectedIndex == 1)
                {
                    ((TextBlock)lblCompareText.Content).Text = "Type a Formula";
                }
                else if (cboCompareWith.SelectedIndex == 2)
                {
                    ((TextBlock)lblCompareText.Content).Text = "Select a Field";
                    SelectedCompareField = null;                                       
                }
                else if (cboCompareWith.SelectedIndex == 3)
                {
                    ((TextBlock)lblCompareText.Content).Text = "Select Date Range";
                    SelectedCompareField = null;                  
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Hides the tree, date range, formula and flat compare editors and shows the label.
        /// txtCompareText is not touched here; its own LostFocus handler hides it.
        /// </summary>
        private void MakeCompareTextControlsCollapsed()
        {
            ctrCompareField.Visibility = System.Windows.Visibility.Collapsed;
            ctrDateRange.Visibility = System.Windows.Visibility.Collapsed;
            fFormula.Visibility = System.Windows.Visibility.Collapsed;
            cboCompareField.Visibility = System.Windows.Visibility.Collapsed;
            lblCompareText.Visibility = System.Windows.Visibility.Visible;
        }

        /// <summary>
        /// Copies non-empty text into the label; empty text leaves the old label text.
        /// strCompareWithValue is not updated on this path.
        /// </summary>
        private void txtCompareText_LostFocus(object sender, RoutedEventArgs e)
        {
            ((TextBox)sender).Visibility = System.Windows.Visibility.Collapsed;
            lblCompareText.Visibility = System.Windows.Visibility.Visible;
            ((TextBox)sender).Visibility = System.Windows.Visibility.Collapsed;
            if (((TextBox)sender).Text != "")
            {
                ((TextBlock)lblCompareText.Content).Text = ((TextBox)sender).Text;
            }
        }

        /// <summary>
        /// The clicked button's Parent must be this row and the row's Parent the grid; the same
        /// walk as in cboConjunction_DropDownClosed reaches AdvanceFilterGridExt. row.Tag must hold
        /// a boxed int, and the grid and its control list go by ref to DeleteRowOfGrid.
        /// </summary>
        private void btnDeleteCondition_Click(object sender, RoutedEventArgs e)
        {
            Grid row = (grdAdvanceFilterRowExt)((Button)e.Source).Parent;
            Grid tbl = (Grid)row.Parent;
            AdvanceFilterGridExt ctrl = (AdvanceFilterGridExt)(((tbl.Parent as ScrollViewer).Parent as Grid).Parent);
            ctrl.DeleteRowOfGrid(ref tbl, row, (int)row.Tag, ref ctrl.m_arrLstControls);
        }

        /// <summary>
        /// Acts only while the Formula kind is selected. The formula text stays in fFormula.Text,
        /// which DisableControlIfEmpty reads to rebuild the label; it is not copied to
        /// strCompareWithValue.
        /// </summary>
        private void fFormula_LostFocus(object sender, RoutedEventArgs e)
        {
            if (cboCompareWith.SelectedIndex == 1)
            {
                try
                {
                    if (fFormula.Text != null && fFormula.Text.Length > 0)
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
        }

        #endregion       

        #region methods
        /// <summary>
        /// Refreshes the compare value cell for the current kind and closes any editor left there;
        /// the label click handlers call it before opening their own editor. For Value it finds a
        /// typed editor by the name AddControl gave it and commits it with the prompt text. For
        /// Formula, Field and Date Range it rebuilds the label from the stored formula, compare
        /// field or range.
        /// </summary>
        public void DisableControlIfEmpty()
        {
            try
            {
                switch (cboCompareWith.SelectedIndex)
                {
                    case 0: //Value

                        string strVal = ((TextBlock)lblSelectField.Content).Text;

                        // Nothing to close while no condition field is chosen.
                        if (strVal == CompareWith.Field.ToString()) return;
                        if (SelectedField == null || SelectedField.DynamicField == null) return;
                        var objField = SelectedField.DynamicField;

                        // Builds the name the Add methods used: a prefix for the control type,
                        // then FieldName and "Adv", with spaces removed. Example: a TextBox field
                        // "Customer Name" gives "txtCustomer NameAdv", then "txtCustomerNameAdv",
                        // the name AddTextBox registered. TreeComboBox and FComboBox have no case
                        // here, so strVal keeps the field label's text.
                        switch (objField.ControlType)
                        {
                            case FilterClass.FilterControlType.ComboBox:
                                strVal = "cmb" + objField.FieldName;
                                break;
                            case FilterClass.FilterControlType.DatePicker:
                                strVal = "dtp" + objField.FieldName;
                                break;
                            case FilterClass.FilterControlType.OptionControl:
                                strVal = "oc" + objField.FieldName;
                                break;
                            case FilterClass.FilterControlType.TextBox:
                                strVal = "txt" + objField.FieldName;
                                break;
                            case FilterClass.FilterControlType.TimePicker:
                                strVal = "tpr" + objField.FieldName;
                                break;
                            case FilterClass.FilterControlType.CheckBox:
                                strVal = "chk" + objField.FieldName;
                                break;

                        }

                        Object objControl = this.FindName((strVal + "Adv").Replace(" ", ""));
                        if (objControl != null)
                        {
                            // Committing through AddTextBlock removes and unregisters the editor,
                            // but it also sets strCompareWithValue to "Type a Value" and
                            // SelectedValue to null.
                            AddTextBlock(0, "Type a Value", objControl, objField.ControlType, null);
                        }
                        else
                        {
                            MakeCompareTextControlsCollapsed();                          
                        }
                        break;

                    case 1:

                        if (fFormula.Text != null && fFormula.Text.Length > 0)
                        {
                            ((TextBlock)lblCompareText.Content).Text = fFormula.Text;
                        }
                        else
                        {
                            ((TextBlock)lblCompareText.Content).Text = "Type a Formula";
                        }
                        MakeCompareTextControlsCollapsed(); 
                        break;
                    case 2:
                        // A DynamicFilterFields in SelectedValue restores the flat combo's pick.
                        // Without a flat source, SelectedCompareField restores the tree pick.
                        // Otherwise the prompt comes back.
                        if (CompareWithFieldDataSource != null && SelectedValue!=null && SelectedValue is FilterClass.DynamicFilterFields)
                        {
                            cboCompareField.SelectedItem = this.SelectedValue;
                            ((TextBlock)lblCompareText.Content).Text = (this.SelectedValue as FilterClass.DynamicFilterFields).FieldHeader;
                            MakeCompareTextControlsCollapsed(); 
                        }
                        else if (CompareWithFieldDataSource == null && SelectedCompareField != null)
                        {
                            ctrCompareField.SelectedItem = this.SelectedCompareField;
                            ((TextBlock)lblCompareText.Content).Text = this.SelectedCompareField.DynamicField.FieldHeader;
                            MakeCompareTextControlsCollapsed(); 
                        }
                        else
                        {
                            ClearCompareText(); 
                        }
                        break;

                    case 3:
                        AssignDateRangeControlData();
                        break;
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Restores a chosen date range: a ComboTreeViewModel in SelectedValue sets the kind to
        /// Date, reselects it in ctrDateRange and shows its Title. Anything else shows the prompt
        /// for the current index through ClearCompareText.
        /// </summary>
        private void AssignDateRangeControlData()
        {
            if (SelectedValue != null && SelectedValue is ComboTreeViewModel)
            {
                SelectedCompareWith = CompareWith.Date;
                ctrDateRange.SelectedItem = this.SelectedValue;
                ((TextBlock)lblCompareText.Content).Text = (this.SelectedValue as ComboTreeViewModel).Title;
                MakeCompareTextControlsCollapsed(); 
            }
            else
            {
                ClearCompareText();
            }
        }



        /// <summary>
        /// Returns true when the condition field and the compare field fall in different type
        /// groups, and false when they match or when either field is missing. Integer, Decimal,
        /// String, Date, Tristate, Money, List, Day, Account and Year form group 0; Time and
        /// Boolean form group 1; any other MasterDataType keeps its own enum number. Example:
        /// Integer against String gives 0 and 0, so false; Date against Time gives 0 and 1, so
        /// true.
        /// </summary>
        private bool CheckSameControlTypes(int iCompareFieldId)
        {
            int masterType = 0;
            int compareMasterType = 0;

            if (this.SelectedField == null || this.SelectedField.DynamicField == null) return false;
            masterType = (int)this.SelectedField.DynamicField.MasterDataType;


            if (m_CompareWithFieldDataSource == null)
            {
                if (SelectedCompareField == null || SelectedCompareField.DynamicField == null) return false;
                compareMasterType = (int)SelectedCompareField.DynamicField.MasterDataType;
            }
            else
            {
                // With a flat source, the compare field is found in m_CompareWithFieldDataSource
                // by iCompareFieldId.
                var compareField = m_CompareWithFieldDataSource.Where(p => p.Id == iCompareFieldId).FirstOrDefault();
                compareMasterType = (int)compareField.MasterDataType;
            }


            switch ((MasterDataType)masterType)
            {
                case MasterDataType.Integer:
                case MasterDataType.Decimal:
                case MasterDataType.String:
                case MasterDataType.Date:
                case MasterDataType.Tristate:
                case MasterDataType.Money:
                case MasterDataType.List:
                case MasterDataType.Day:
                case MasterDataType.Account:
                case MasterDataType.Year:
                    masterType = 0;
                    break;
                case MasterDataType.Time:
                case MasterDataType.Boolean:
                    masterType = 1;
                    break;
            }

            switch ((MasterDataType)compareMasterType)
            {
                case MasterDataType.Integer:
                case MasterDataType.Decimal:
                case MasterDataType.String:
                case MasterDataType.Date:
                case MasterDataType.Tristate:
                case MasterDataType.Money:
                case MasterDataType.List:
                case MasterDataType.Day:
                case MasterDataType.Account:
                case MasterDataType.Year:
                    compareMasterType = 0;
                    break;
                case MasterDataType.Time:
                case MasterDataType.Boolean:
                    compareMasterType = 1;
                    break;
            }

            if (masterType != compareMasterType)
                return true;

            return false;
        }

        /// <summary>
        /// Single commit step for every typed editor. It writes the display text to both the label
        /// and strCompareWithValue, stores iValue and SelectedValue, marks the row changed, then
        /// removes and unregisters the editor passed in objType. For ComboBox and TextBox an empty
        /// value also resets the prompt through ClearCompareText. objType must match the cast
        /// chosen by objCtrlType, or an InvalidCastException follows.
        /// </summary>
        public void AddTextBlock(int iSelectedId, string strValue, Object objType, FilterClass.FilterControlType objCtrlType, object selectedValue)
        {
            ((TextBlock)lblCompareText.Content).Text = strCompareWithValue = strValue;
            lblCompareText.Visibility = System.Windows.Visibility.Visible;
            iValue = iSelectedId;
            SelectedValue = selectedValue;
            IsRowChanged = true;
            switch (objCtrlType)
            {
                case FilterClass.FilterControlType.ComboBox:
                    // This case also covers FComboBox editors, since AddCombo holds them in a
                    // ComboBox variable and ComboBoxValueChanged always passes the ComboBox type.
                    UnRegisterControl(((ComboBox)(objType)).Name, objType);
                    if (string.IsNullOrEmpty(strValue))
                    {
                        ClearCompareText(); 
                        return;
                    }
                    break;
                case FilterClass.FilterControlType.DatePicker:
                    UnRegisterControl(((FDateTimePicker)(objType)).Name, objType);
                    break;
                case FilterClass.FilterControlType.OptionControl:
                    UnRegisterControl(((FOptionControl)(objType)).Name, objType);
                    break;
                case FilterClass.FilterControlType.TextBox:
                    UnRegisterControl(((TextBox)(objType)).Name, objType);
                    if (string.IsNullOrEmpty(strValue))
                    {
                        ClearCompareText(); 
                        return;
                    }
                    break;
                case FilterClass.FilterControlType.TimePicker:
                    UnRegisterControl(((FTimePickerControl)(objType)).Name, objType);
                    break;
                case FilterClass.FilterControlType.CheckBox:
                    UnRegisterControl(((CheckBox)(objType)).Name, objType);
                    break;
                case FilterClass.FilterControlType.TreeComboBox:
                    UnRegisterControl(((ComboBox)(objType)).Name, objType);
                    break;
                // No editor is removed for this type; combo editors arrive through the ComboBox
                // case instead.
                case FilterClass.FilterControlType.FComboBox:
                    break;

            }
        }

        /// <summary>
        /// UnregisterName is only called for a name that is registered, because it throws for an
        /// unknown name. Removing both the name and the element lets a later AddControl register
        /// the same name again, whereas RegisterName throws on a duplicate.
        /// </summary>
        private void UnRegisterControl(string ControlName, Object objType)
        {
            if (this.FindName(ControlName) != null)
            {
                this.UnregisterName(ControlName);
            }
            this.Children.Remove((UIElement)(objType));
        }
        #endregion

        #region AddControl

        /// <summary>
        /// Builds the typed editor for objField's control type and places it at row 0, column 8 of
        /// this row. The iValue and SelectedValue parameters shadow the fields of the same names,
        /// and callers pass those fields. Each control type gets the stored value in a different
        /// form: DatePicker the number as text, combos SelectedValue as text, TextBox and CheckBox
        /// the label text, TimePicker the number, TreeComboBox the object. Exceptions are shown as
        /// a message.
        /// </summary>
        public void AddControl(FilterClass.DynamicFilterFields objField, int iValue, string strValue, object SelectedValue)
        {
            try
            {
                if (objField != null)
                {
                    // IsGroupSelected is cleared here and restored only for an option control, so
                    // a group flag from an earlier option field does not survive a switch to
                    // another control type.
                    bool bOptionGroupStuff = IsGroupSelected;
                    IsGroupSelected = false;

                    switch (objField.ControlType)
                    {
                        #region DatePicker
                        case FilterClass.FilterControlType.DatePicker:
                            // Example: iValue 0 arrives as "0", which AddDatePicker parses but
                            // then leaves the date unset.
                            AddDatePicker(objField, 0, 8, Convert.ToString(iValue));
                            break;
                        #endregion

                        #region OptionControl
                        case FilterClass.FilterControlType.OptionControl:

                            // Expect the OptionControlType to be Set
                            if (objField.OptionControlSettings == null)
                            {
                                // Without settings no option control is built, and IsGroupSelected
                                // stays cleared.
                                FMessageBox.Show("Please set Option control properties",
                                    "Information", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                                return;
                            }

                            IsGroupSelected = bOptionGroupStuff;
                            AddOptionControl(objField, 0, 8, Convert.ToString(iValue));
                            break;
                        #endregion

                        #region Combo
                        case FilterClass.FilterControlType.ComboBox:
                            // Convert.ToString gives an empty string for a null SelectedValue, so
                            // AddCombo skips preselecting.
                            AddCombo(objField, 0, 8, Convert.ToString(SelectedValue));
                            break;
                        case FilterClass.FilterControlType.FComboBox:
                            AddCombo(objField, 0, 8, Convert.ToString(SelectedValue));
                            break;
                        #endregion

                        #region TextBox
                        case FilterClass.FilterControlType.TextBox:
                            AddTextBox(objField, 0, 8, strValue);
                            break;
                        #endregion

                        #region TimePicker
                        case FilterClass.FilterControlType.TimePicker:
                            AddTimePicker(objField, 0, 8, iValue);
                            break;
                        #endregion

                        #region CheckBox
                        case FilterClass.FilterControlType.CheckBox:
                            AddCheckBox(objField, 0, 8, strValue);
                            break;
                        #endregion

                        case FilterClass.FilterControlType.TreeComboBox:
                            AddTreeComboBox(objField, 0, 8, SelectedValue);
                            break;

                    }
                }
            }
            catch (Exception e)
            {
                FMessageBox.Show(e.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Hand);               
            }
        }

        /// <summary>
        /// Commits a combo editor; both its SelectionChanged and LostFocus handlers end here. The
        /// combo is collapsed before AddTextBlock runs, so the Collapsed check makes the second
        /// event after a commit a no-op. The display text comes from the selected item as an
        /// IdNamePair, so other item types throw, and the catch commits the "Type a Value" prompt
        /// instead.
        /// </summary>
        private void ComboBoxValueChanged(Object sender, ComboBox cmb)
        {
            try
            {
                if (cmb.Visibility == System.Windows.Visibility.Collapsed)
                {
                    return;
                }

                if (cmb.SelectedValue != null)
                {


                    string sText = ((IdNamePair)(cmb.SelectedItem)).Name;
                    cmb.Visibility = Visibility.Collapsed;
               

                    AddTextBlock(0, sText, sender, FilterClass.FilterControlType.ComboBox, cmb.SelectedValue);
                }
                else
                {
                    // With no selected value, the selection is cleared and the combo stays in
                    // place for another pick.
                    cmb.SelectedIndex = -1;
                }
            }
            catch
            {
                cmb.Visibility = System.Windows.Visibility.Collapsed;
                AddTextBlock(0, "Type a Value", sender, FilterClass.FilterControlType.ComboBox, null);
            }
        }

        /// <summary>
        /// Date picker editor named "dtp" plus the field name without spaces plus "Adv", matching
        /// DisableControlIfEmpty's lookup. strValue is the stored iValue as text. Placeholders are
        /// skipped, and a nonzero integer is written to Date with the check box ticked. Example:
        /// "5" sets Date to 5, while "0" ticks the box but leaves the date unset.
        /// </summary>
        private void AddDatePicker(FilterClass.DynamicFilterFields objField, int iRow, int iCol, string strValue)
        {
            FDateTimePicker config = new FDateTimePicker();
            config.Name = "dtp" + objField.FieldName.Replace(" ", "") + "Adv";
            config.Width = 140;
            config.Height = 24;
            config.VerticalAlignment = VerticalAlignment.Top;
            if (objField.DatePickerSettings != null)
            {

                if (objField.DatePickerSettings.ShowCheckBox)
                {
                    config.ShowCheckBox = objField.DatePickerSettings.ShowCheckBox;
                    config.IsChecked = false;
                }
            }
            // Focus loss commits through advancedDefFilterControl_LostFocus, which waits while the
            // month view is open or the box is unticked.
            config.LostFocus += advancedDefFilterControl_LostFocus;
            if (strValue != "" && strValue!="Type a Value")
            {
                if (strValue != CompareWith.Value.ToString())
                {
                    config.IsChecked = true;
                    int count = 0;
                    try
                    {
                        bool res = int.TryParse(strValue, out count);
                        if (res)
                        {
                            if (count != 0)
                            {
                                config.Date = Convert.ToInt32(strValue); 
                            }
                        }
                    }
                    catch
                    {
                        // Reached only if setting Date throws; the picker then falls back to the
                        // current date and time.
                        config.SelectedDate = System.DateTime.Now;
                    }
                }
            }
            Grid.SetRow(config, iRow);
            Grid.SetColumn(config, iCol);
            // Registering the name lets FindName locate the editor later. RegisterName throws for
            // a name that is already registered, which UnRegisterControl prevents by removing the
            // previous editor first.
            this.RegisterName(config.Name, config);
            this.Children.Add(config);
            config.Focus();
        }

        /// <summary>
        /// Option control editor, configured from OptionControlSettings. For the Code type it
        /// requests the "bGroup" mandatory field, whose first value oc_Leave reads to set
        /// IsGroupSelected. Types in the first case group leave OptionType at the control's own
        /// default. A stored id is preselected when it is a nonzero run of digits.
        /// </summary>
        private void AddOptionControl(FilterClass.DynamicFilterFields objField, int iRow, int iCol, string strValue)
        {
            FOptionControl oc = new FOptionControl();
            oc.Name = "oc" + objField.FieldName.Replace(" ", "") + "Adv";
            oc.Height = 24;
            oc.Width = 140;
            oc.ShowInactive = true;

            // Removing the handler before adding it keeps exactly one Leave subscription.
            oc.Leave -= oc_Leave;
            oc.Leave += oc_Leave;

            try
            {
                if (objField.OptionControlSettings != null)
                {
                    if (objField.OptionControlSettings.Filter != null)
                    {
                        oc.Filter = objField.OptionControlSettings.Filter;
                    }

                    switch (objField.OptionControlSettings.OptionType)
                    {
                        case OptionControlType.ApplicationUser:
                        case OptionControlType.NoteType:
                        case OptionControlType.Person:
                        case OptionControlType.AreaOfficeUsers:
                        case OptionControlType.DocumentAssignmentTo:
                            break;
                        case OptionControlType.Code:
                            oc.OptionType = OptionControlType.Code;
                            oc.MasterTypeId = objField.OptionControlSettings.MasterTypeId;
                            oc.IncludeGroups = objField.OptionControlSettings.IncludeGroups;
                            oc.MandatoryFields = "bGroup";
                            break;
                        case OptionControlType.Generic:

                            oc.OptionType = OptionControlType.Generic;
                            oc.TableView = objField.OptionControlSettings.TableOrViewName;
                            oc.DisplayColumn = objField.OptionControlSettings.DisplayColumn;
                            oc.PrimaryColumn = objField.OptionControlSettings.PrimaryColumn;
                            oc.IncludeGroups = objField.OptionControlSettings.IncludeGroups;

                            break;
                    }
                }
            }
            catch (Exception e)
            {
                FMessageBox.Show(e.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Hand);                
            }
            // Because && binds tighter than ||, any non-empty strValue passes; even "Type a Value"
            // matches the second clause. The digit pattern below then filters out everything but
            // ids. Example: "42" selects id 42; "0" and "Type a Value" select nothing; a digit
            // string too large for int makes int.Parse throw, and the message is shown.
            if (strValue != "Type a Value" && strValue != "" || strValue.Length != 0 && strValue != CompareWith.Value.ToString())
            {
                try
                {
                    string strPattern = @"^\d+$";
                    if (Regex.IsMatch(strValue, strPattern))
                    {
                        if (int.Parse(strValue) != 0)
                        {
                            oc.SelectedID = int.Parse(strValue);
                        }
                    }
                }
                catch (Exception e)
                {
                    FMessageBox.Show(e.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Hand);                   
                }
            }
            Grid.SetRow(oc, iRow);
            Grid.SetColumn(oc, iCol);
            this.RegisterName(oc.Name, oc);
            this.Children.Add(oc);
            oc.Focus();
        }

        /// <summary>
        /// Combo editor, an FComboBox when the settings mark it mandatory. Items come from
        /// ComboItemSource when present, otherwise from the comma list in DefaultValue; with
        /// neither, the combo is left empty. The stored value preselects by SelectedValue when it
        /// is all digits, and by Text otherwise.
        /// </summary>
        private void AddCombo(FilterClass.DynamicFilterFields objField, int iRow, int iCol, string strSelectedValue)
        {
            ComboBox cmb = null;

            if (objField.ComboBoxSettings != null && objField.ComboBoxSettings.IsMandatory)
            {
                cmb = new FComboBox();
                ((FComboBox)cmb).IsMandatory = objField.ComboBoxSettings.IsMandatory;
            }
            else
            {
                cmb = new ComboBox();
            }
            cmb.Name = "cmb" + objField.FieldName.Replace(" ", "") + "Adv";
            cmb.Height = 24;

            cmb.VerticalAlignment = System.Windows.VerticalAlignment.Top;

            if (objField.ComboBoxSettings == null || objField.ComboBoxSettings.ComboItemSource == null)
            {
                if (objField.DefaultValue != null)
                {

                    // Boolean fields: each comma piece is both the shown name and the value.
                    // Example: "Yes,No" gives two items with SelectedValuePath "Name".
                    if (objField.MasterDataType == MasterDataType.Boolean)
                    {
                        string[] sArr = objField.DefaultValue.Split(',');
                        IdNamePair[] cmbPairs = new IdNamePair[sArr.Length];
                        for (int i = 0; i < sArr.Length; i++)
                        {
                            cmbPairs[i] = new IdNamePair();
                            cmbPairs[i].Name = sArr[i];
                        }
                        cmb.ItemsSource = cmbPairs;
                        cmb.DisplayMemberPath = "Name";
                        cmb.SelectedValuePath = "Name";
                    }
                    else
                    {
                        // Other types read the list as id,name pairs. Example: "1,Open,2,Closed"
                        // gives {ID 1, Open} and {ID 2, Closed}. An odd trailing piece is dropped
                        // because Length / 2 rounds down, and a non-numeric id makes
                        // Convert.ToInt32 throw, which AddControl reports.
                        string[] sArr = objField.DefaultValue.Split(',');
                        IdNamePair[] cmbPairs = new IdNamePair[sArr.Length / 2];
                        for (int i = 1, j = 0; i < sArr.Length; i += 2, j++)
                        {
                            cmbPairs[j] = new IdNamePair();
                            cmbPairs[j].ID = Convert.ToInt32(sArr[i - 1]);
                            cmbPairs[j].Name = sArr[i];
                        }
                        cmb.ItemsSource = cmbPairs;
                        cmb.DisplayMemberPath = "Name";
                        cmb.SelectedValuePath = "ID";
                    }
                }
            }
            else
            {
                cmb.ItemsSource = objField.ComboBoxSettings.ComboItemSource;
                if(objField.MasterDataType == MasterDataType.Boolean)
                {
                    cmb.SelectedValuePath = "Name";
                }
                else
                {
                    cmb.SelectedValuePath = "ID";
                    // Non-Boolean fields with their own item source have MasterDataType set to
                    // Integer unless it is List. DynamicFilterFields is a class, so this changes
                    // the shared field object and what CheckSameControlTypes sees later.
                    objField.MasterDataType = (objField.MasterDataType == MasterDataType.List) ? objField.MasterDataType : MasterDataType.Integer;
                }
                
                cmb.DisplayMemberPath = "Name";
            }
            // Example: a SelectedValue of 7 arrives as "7" and is set as SelectedValue, while
            // "Open" fails the digit pattern and is set as Text.
            if (strSelectedValue != null && strSelectedValue != "")
            {
                string strPattern = @"^\d+$";
                if (Regex.IsMatch(strSelectedValue, strPattern))
                {
                    cmb.SelectedValue = strSelectedValue;
                }
                else
                {
                    cmb.Text = strSelectedValue;
                }

            }
            // The list opens immediately; cmb_SelectionChangedAdvanced ignores changes while it is
            // open, so a pick is committed once the list closes or focus leaves.
            cmb.IsDropDownOpen = true;
            cmb.Width = 140;
            cmb.SelectionChanged -= cmb_SelectionChangedAdvanced;
            cmb.SelectionChanged += cmb_SelectionChangedAdvanced;

            cmb.LostFocus -= cmb_LostFocus;
            cmb.LostFocus += cmb_LostFocus;

            Grid.SetRow(cmb, iRow);
            Grid.SetColumn(cmb, iCol);
            this.RegisterName(cmb.Name, cmb);
            this.Children.Add(cmb);
            cmb.Focus();
        }

        /// <summary>
        /// Text box editor, an FTextBox when the settings ask for one. A Decimal type with
        /// precision 0 or less gets precision 2, and any other precision is used as set, so 0
        /// becomes 2 and 3 stays 3. Placeholder texts are not copied in, so the box opens empty
        /// instead of showing a prompt.
        /// </summary>
        private void AddTextBox(FilterClass.DynamicFilterFields objField, int iRow, int iCol, string strValue)
        {
            TextBox txt = null;

            if (objField.TextboxSettings != null && objField.TextboxSettings.IsFTextBox)
            {
                txt = new FTextBox();
                ((FTextBox)txt).TextBoxType = objField.TextboxSettings.TextBoxType;
                ((FTextBox)txt).WaterMarkText = objField.TextboxSettings.WaterMark;
                ((FTextBox)txt).IsMandatory = objField.TextboxSettings.IsMandatory;
                if (objField.TextboxSettings.TextBoxType == FTextBox.FTextBoxType.Decimal && objField.TextboxSettings.DecimalPrecision <= 0)
                {
                    // Default Precision
                    ((FTextBox)txt).DecimalPrecision = 2;
                }
                else
                {
                    ((FTextBox)txt).DecimalPrecision = objField.TextboxSettings.DecimalPrecision;
                }
            }
            else
            {
                txt = new TextBox();
            }

            try
            {
                txt.Name = "txt" + objField.FieldName.Replace(" ", "") + "Adv";
                // Focus loss commits through advancedDefFilterControl_LostFocus, which turns blank
                // text into "Type a Value".
                txt.LostFocus -= advancedDefFilterControl_LostFocus;
                txt.LostFocus += advancedDefFilterControl_LostFocus;
                txt.Width = 120;
                txt.Height = 24;
                txt.VerticalAlignment = System.Windows.VerticalAlignment.Top;
                if (strValue != "" && strValue.Length != 0)
                {
                    if (strValue != CompareWith.Value.ToString() && strValue != "Type a Value")
                        txt.Text = strValue;
                }
                Grid.SetRow(txt, iRow);
                Grid.SetColumn(txt, iCol);
                this.RegisterName(txt.Name, txt);
                this.Children.Add(txt);
                txt.Focus();
            }
            catch (Exception e)
            {
                FMessageBox.Show(e.Message, "Error", MessageBoxButton.OK,MessageBoxImage.Hand);                
            }
        }

        /// <summary>
        /// Time picker editor; a nonzero stored iValue presets Time, and 0 leaves the picker's
        /// default.
        /// </summary>
        private void AddTimePicker(FilterClass.DynamicFilterFields objField, int iRow, int iCol, int iValue)
        {
            var dtp = new FTimePickerControl();
            dtp.Name = "tpr" + objField.FieldName.Replace(" ", "") + "Adv";
            dtp.Width = 120;
            dtp.Height = 24;
            dtp.EnableSecondsSelection = true;
            dtp.VerticalAlignment = System.Windows.VerticalAlignment.Top;
            // TimeChanged is wired to the same commit handler as focus loss, so each time change
            // commits, collapses and removes the picker.
            dtp.TimeChanged -= advancedDefFilterControl_LostFocus;
            dtp.TimeChanged += advancedDefFilterControl_LostFocus;
            if (iValue != 0)
            {
                dtp.Time = iValue;
            }
                

            Grid.SetRow(dtp, iRow);
            Grid.SetColumn(dtp, iCol);
            this.RegisterName(dtp.Name, dtp);
            this.Children.Add(dtp);
            dtp.Focus();
        }

        /// <summary>
        /// Check box editor. Stored text goes through Convert.ToBoolean, which accepts "True" or
        /// "False" in any case and throws on other text, which AddControl reports. chk_LostFocus
        /// stores IsChecked as text, so a committed value reloads here.
        /// </summary>
        private void AddCheckBox(FilterClass.DynamicFilterFields objField, int iRow, int iCol, string strValue)
        {
            var chk = new CheckBox();
            chk.Name = "chk" + objField.FieldName.Replace(" ", "") + "Adv";
            chk.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            chk.LostFocus -= chk_LostFocus;
            chk.LostFocus += chk_LostFocus;
            if(strValue != "" && strValue.Length != 0)
            {
                if(strValue != CompareWith.Value.ToString() && strValue != "Type a Value") 
                    chk.IsChecked = Convert.ToBoolean(strValue);
                
            }
                
            Grid.SetRow(chk, iRow);
            Grid.SetColumn(chk, iCol);
            this.RegisterName(chk.Name, chk);
            this.Children.Add(chk);
            chk.Focus();
        }

        /// <summary>
        /// Tree combo editor named "ctr" plus the field name, without the "Adv" suffix; Tag holds
        /// the field wrapped in an object array. Items come from TreeViewSettings, the item
        /// template from the "treeViewDataTemplate" resource if it is found, and SelectedValue
        /// preselects the stored item. Errors while filling are reported, but the editor is still
        /// added.
        /// </summary>
        private void AddTreeComboBox(FilterClass.DynamicFilterFields objField, int iRow, int iCol, object SelectedValue)
        {
            try
            {
                ComboBoxTreeView cmbTree = new ComboBoxTreeView();
                cmbTree.Name = "ctr" + objField.FieldName.Replace(" ", "");
                cmbTree.Height = 24;
                cmbTree.Width = 140;
                cmbTree.VerticalAlignment = System.Windows.VerticalAlignment.Top;
                cmbTree.DropDownClosed += ctv_DropDownClosed;
                cmbTree.Tag = new object[] { objField };
                cmbTree.ItemTemplate = this.TryFindResource("treeViewDataTemplate") as DataTemplate;

                try
                {
                    if (objField.TreeViewSettings != null)
                    {
                        cmbTree.ItemsSource = objField.TreeViewSettings.TreeViewModelSource;
                    }
                    if (SelectedValue != null)
                    {
                        cmbTree.SelectedItem = SelectedValue;
                    }
                }
                catch (Exception e)
                {
                    FMessageBox.Show(e.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Hand);                    
                }

                Grid.SetRow(cmbTree, iRow);
                Grid.SetColumn(cmbTree, iCol);
                this.RegisterName(cmbTree.Name, cmbTree);
                this.Children.Add(cmbTree);
                cmbTree.Focus();
            }
            catch (Exception e)
            {
                FMessageBox.Show(e.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Hand);                
            }
        }

        /// <summary>
        /// Commits a tree combo. A ComboTreeViewModel pick gives its Title and Id; a pick of
        /// another type commits empty text with 0; no pick, or an error, collapses the combo and
        /// commits the "Type a Value" prompt. The selected item, or null, always goes into
        /// SelectedValue.
        /// </summary>
        void ctv_DropDownClosed(object sender, EventArgs e)
        {
            try
            {
                ComboBoxTreeView cbo = (ComboBoxTreeView)sender;
                if (cbo == null) return;

                if (cbo.IsDropDownOpen) return;


                try
                {
                    if (cbo.SelectedItem != null)
                    {
                        string sText = string.Empty;
                        int iValue = 0;
                        if (cbo.SelectedItem is ComboTreeViewModel)
                        {
                            ComboTreeViewModel cboSelected = (ComboTreeViewModel)cbo.SelectedItem;
                            sText = cboSelected.Title;
                            iValue = cboSelected.Id;
                        }
                        AddTextBlock(iValue, sText, sender, FilterClass.FilterControlType.TreeComboBox, cbo.SelectedItem);
                    }
                    else
                    {
                        ((ComboBox)sender).Visibility = System.Windows.Visibility.Collapsed;
                        AddTextBlock(0, "Type a Value", sender, FilterClass.FilterControlType.TreeComboBox, cbo.SelectedItem);
                    }
                }
                catch
                {
                    ((ComboBox)sender).Visibility = System.Windows.Visibility.Collapsed;
                    AddTextBlock(0, "Type a Value", sender, FilterClass.FilterControlType.TreeComboBox, cbo.SelectedItem);
                }
            }
            catch
            {

            }
        }

        #endregion

        #region  Events
        /// <summary>
        /// Focus-loss commit for combo editors; it is ignored while the list is open and for events
        /// whose Source is null or an ItemsPresenter.
        /// </summary>
        private void cmb_LostFocus(object sender, RoutedEventArgs e)
        {
            ComboBox cmb = (ComboBox)sender;
            if (cmb == null) return;

            if (cmb.IsDropDownOpen) return;

            if (e.Source == null || e.Source.GetType() == typeof(ItemsPresenter))
                return;

            ComboBoxValueChanged(sender, cmb);
        }

        /// <summary>
        /// A selection change commits only while the list is closed, such as a change made with the
        /// keyboard on a closed combo; with the list open, the commit waits.
        /// </summary>
        private void cmb_SelectionChangedAdvanced(object sender, SelectionChangedEventArgs e)
        {
            ComboBox cmb = (ComboBox)sender;

            if (cmb == null) return;

            if (cmb.IsDropDownOpen) return;

            ComboBoxValueChanged(sender, cmb);
        }

        /// <summary>
        /// Shared commit handler for date, text and time editors, dispatched by exact runtime type,
        /// so only FDateTimePicker, FTextBox, TextBox and FTimePickerControl are handled. Each
        /// branch collapses the editor, then calls AddTextBlock only if the editor sits directly in
        /// a grdAdvanceFilterRowExt.
        /// </summary>
        private void advancedDefFilterControl_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                // While the month view is open or the box is unticked, the picker stays as it is
                // so the user can keep choosing. The numeric Date becomes iValue, which
                // AddDatePicker reads back, and the shown text is built by Date with
                // GlobalPref.CalType.
                if (sender.GetType() == typeof(FDateTimePicker))
                {
                    if (((FDateTimePicker)sender).MonthView == true)
                        return;

                    if (((FDateTimePicker)sender).IsChecked == false)
                        return;

                    string StrDate = new Date(((FDateTimePicker)e.Source).Date, GlobalPref.CalType).ToString();
                    grdAdvanceFilterRowExt oParent = ((FDateTimePicker)sender).Parent as grdAdvanceFilterRowExt;
                    ((FDateTimePicker)sender).Visibility = Visibility.Collapsed;
                    if (oParent != null)
                    {
                        AddTextBlock(((FDateTimePicker)sender).Date, StrDate, sender, FilterClass.FilterControlType.DatePicker, null);
                    }

                }
                else if (sender.GetType() == typeof(FTextBox) || sender.GetType() == typeof(System.Windows.Controls.TextBox))
                {
                    string strVal = ((TextBox)sender).Text;
                    // Blank or whitespace text is stored as the "Type a Value" prompt, which
                    // AddTextBox skips on the next edit.
                    if (strVal.Trim().Length == 0)
                        strVal = "Type a Value";
                    grdAdvanceFilterRowExt oParent = ((TextBox)sender).Parent as grdAdvanceFilterRowExt;
                    ((TextBox)sender).Visibility = Visibility.Collapsed;
                    if (oParent != null)
                    {
                        AddTextBlock(0, strVal, sender, FilterClass.FilterControlType.TextBox, null);
                    }
                }
                else if (sender.GetType() == typeof(FTimePickerControl))
                {
                    string StrTime = ((FTimePickerControl)sender).StringTime;
                    grdAdvanceFilterRowExt oParent = ((FTimePickerControl)sender).Parent as grdAdvanceFilterRowExt;
                    ((FTimePickerControl)sender).Visibility = Visibility.Collapsed;
                    if (oParent != null)
                    {
                        // Time is stored as iValue, which AddTimePicker reads back, and StringTime
                        // is shown.
                        AddTextBlock(((FTimePickerControl)sender).Time, StrTime, sender, FilterClass.FilterControlType.TimePicker, null);
                    }
                }

            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Hand);                
            }


        }

        /// <summary>
        /// Commits an option control on Leave. A SelectedID of -1 or 0 means nothing is chosen and
        /// commits the prompt with id 0. For the Code type, a first MandatoryValues entry equal to
        /// "true" in any case sets IsGroupSelected; any other pick clears it. The group flag is
        /// updated before the Collapsed check, so a Leave after the commit still refreshes it.
        /// </summary>
        private void oc_Leave(object sender, OptionArgs o)
        {
            FOptionControl fOption = (FOptionControl)sender;
            string strvalue = "";
            int SelectedId = 0;

            if (fOption.SelectedID == -1 || fOption.SelectedID == 0)
            {
                strvalue = "Type a Value";
            }
            else
            {
                strvalue = fOption.Text;
                SelectedId = fOption.SelectedID;

                if (fOption.OptionType == OptionControlType.Code)
                {
                    if ((fOption.MandatoryValues as String[])[0].ToLower() == "true")
                    {
                        IsGroupSelected = true;
                    }
                    else
                    {
                        IsGroupSelected = false;
                    }
                }
                else
                {
                    IsGroupSelected = false;
                }
            }

            if (fOption.Visibility == System.Windows.Visibility.Collapsed)
            {

                return;
            }

            grdAdvanceFilterRowExt oParent = fOption.Parent as grdAdvanceFilterRowExt;


            fOption.Visibility = Visibility.Collapsed;
            if (oParent == null)
                return;
            AddTextBlock(SelectedId, strvalue, sender, FilterClass.FilterControlType.OptionControl, null);
        }

        /// <summary>
        /// IsChecked as text gives "True", "False", or an empty string for an undecided state; no
        /// empty-value reset runs for check boxes.
        /// </summary>
        private void chk_LostFocus(object sender, RoutedEventArgs e)
        {
            string strVal = ((CheckBox)sender).IsChecked.ToString();
            ((CheckBox)sender).Visibility = Visibility.Collapsed;
            AddTextBlock(0, strVal, sender, FilterClass.FilterControlType.CheckBox, null);
        }

        #endregion        
    }
}
