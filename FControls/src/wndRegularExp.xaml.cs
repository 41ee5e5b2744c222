/*
 * Builds .NET regular expressions from clickable pieces in a WPF popup, tests them against a
 * sample string, and keeps a named list of them on the server. On load the list is fetched through
 * GlobalPref.CallServeRequest and shown in a four-column FGrid, and a copy is kept to detect
 * changes. Radio buttons, check boxes and text boxes each write a fragment into a preview box
 * (Results, textGroup or txtSpecialChar), and the Insert buttons append that preview to
 * txtRExpression. The fields rBtn (current character-class choice) and strRep (current quantifier
 * suffix) are shared so that any handler can rebuild the class preview when another control
 * changes. Add and delete change only the in-memory list; OK sends it to the server when it
 * differs from the loaded copy, and stores the final pattern in strRE.
 */
using System;
using System.Collections.Generic;
using Focus.Common.DataStructs;
using System.ServiceModel;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using FocusWpfControls;
using System.Windows.Input;

namespace FControls
{
    public partial class wndRegularExp : FPopupWindow
    {
        #region Declaration
        /// <summary>
        /// Rebuilt from GlobalPref.Url each time loadRegex runs.
        /// </summary>
        private EndpointAddress address;
        /// <summary>
        /// Working list shown in the grid, replaced on every load. Each entry is a four-string
        /// array: name at 0, pattern at 1, description at 2, test string at 3, as
        /// imgAdd_PreviewMouseLeftButtonUp fills it.
        /// </summary>
        ObservableCollection<string[]> m_RegularExp;
        /// <summary>
        /// Copy of the entries as last loaded; the empty list here is replaced by loadRegex before
        /// it is compared.
        /// </summary>
        List<string[]> m_Temp_RegularExp = new List<string[]>();
        /// <summary>
        /// Copied into txtRExpression by Window_Loaded, and set from txtRExpression by
        /// btnOk1_Click.
        /// </summary>
        private string strRE;
        /// <summary>
        /// Quantifier suffix that every character-class fragment ends with.
        /// ZeroOrOne_CheckedChanged sets it and Lazy_CheckedChanged adds or strips a trailing "?".
        /// It stays null until a repetition handler runs, and string concatenation treats null as
        /// empty.
        /// </summary>
        private string strRep;
        /// <summary>
        /// Character-class radio button last handled by NamedClass_CheckedChanged. The quantifier
        /// and Absent handlers pass it back, so the class preview is rebuilt with the new suffix or
        /// negation.
        /// </summary>
        private RadioButton rBtn;
        /// <summary>
        /// Grid row chosen by FGridRegExp_Click, -1 when none; deletion needs it and resets it.
        /// </summary>
        private int iCurrentRow = -1;
        #endregion
        #region Properties
        public int CompID { get; set; }
        #endregion
        #region Constructor
        /// <summary>
        /// The grid columns are added after InitializeComponent, because FGridRegExp comes from the
        /// XAML; the rows are filled later by Window_Loaded.
        /// </summary>
        public wndRegularExp()
        {
            InitializeComponent();
            CreateRegularExpGrid();

        }
        #endregion
        private void ShowPanels(int PID)
        {

        }

        /// <summary>
        /// Empties the four entry boxes only; the grid, the list and iCurrentRow keep their values.
        /// </summary>
        private void btnClear_Click(object sender, RoutedEventArgs e)
        {
            txtRExpression.Text = "";
            txtName.Text = "";
            txtDescription.Text = "";
            txtString.Text = "";
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {

        }
        /// <summary>
        /// Returns false when any entry already has the same name (index 0) or the same pattern
        /// (index 1), and true otherwise, including for an empty list. Matching uses string ==, so
        /// it is ordinal and case-sensitive. Example: an entry named "Zip" with pattern "\d{5}"
        /// blocks a new "zip" with "\d{5}" on the pattern, but not a "zip" with "\d{4}".
        /// </summary>
        private bool CheckDuplicate(string[] arrStr)
        {
            for (int cntrow = 0; cntrow < m_RegularExp.Count; cntrow++)
            {
                if (m_RegularExp[cntrow][0].ToString() == arrStr[0].ToString() || m_RegularExp[cntrow][1].ToString() == arrStr[1].ToString())
                {
                    return false;
                }
            }
            return true;
        }        

        private void btnAddRE_Click(object sender, RoutedEventArgs e)
        {

        }
        /// <summary>
        /// Passes only when the test string is not blank, the pattern compiles, and the pattern
        /// matches somewhere in the test string. IsMatch is not anchored, so "\d+" passes against
        /// "ab12". Each failure shows its own message box.
        /// </summary>
        private bool CheckValidRegex()
        {
            if (txtString.Text.Trim().Length > 0)
            {
                // A malformed pattern makes the Regex constructor throw ArgumentException; its
                // message is shown and the check fails.
                Regex regexExp;
                try
                {
                    regexExp = new Regex(txtRExpression.Text);
                }
                catch (ArgumentException ex)
                {
                    MessageBox.Show(ex.Message);
                    return false;
                }
                if (regexExp.IsMatch(txtString.Text))
                {
                    
                    return true;
                }
                else
                {
                    MessageBox.Show("Test Failed with this Test String");
                    return false;
                }
            }
            else
            {
                MessageBox.Show("Please Provide the Test String to confirm the Regex", this.Content.ToString(), MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return false;
            }
           
        }

        /// <summary>
        /// Loads the saved list from the server, turns the returned Param into string arrays with
        /// Compression.DeConvertToArray, and wraps them in a new collection before taking the copy
        /// and filling the grid. SaveRE calls it again after a successful save, so the copy matches
        /// the list again.
        /// </summary>
        private void loadRegex()
        {
            address = new EndpointAddress(GlobalPref.Url);

            m_RegularExp = new ObservableCollection<string[]>(Compression.DeConvertToArray<string[]>((Param)GlobalPref.CallServeRequest(CommonMethods.GetRegularExp)));
            // ToList makes a separate list, so later Add and RemoveAt on m_RegularExp change its
            // entries but not the snapshot's. btnOk1_Click compares the two lists.
            m_Temp_RegularExp = m_RegularExp.ToList<string[]>();
            FillRegExpSavedDetails();
        }

        /// <summary>
        /// The list is loaded first. Then the field rBtn gets Anything, so the handlers that pass
        /// this.rBtn have a button before the user picks one. Once selects no quantifier, and
        /// rbtnSyntax picks the first help page.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            loadRegex();
            
            Anything.IsChecked = true;
            rBtn = Anything;
            Once.IsChecked = true;
            txtRExpression.Text = strRE;
            rbtnSyntax.IsChecked = true;
        }

        /// <summary>
        /// Writes entry i to grid row i. The grid's column order (pattern, name, test string,
        /// description) differs from the array order (name, pattern, description, test string), so
        /// the indices are crossed here. Rows past the list's end are left as they are, which is
        /// why imgDelete_PreviewMouseLeftButtonUp blanks the grid before it shrinks the list.
        /// </summary>
        private void FillRegExpSavedDetails()
        {
            byte cntr = 0;
            if (m_RegularExp.Count > 0)
            {
                for (cntr = 0; cntr < m_RegularExp.Count; cntr++)
                {
                    FGridRegExp.SetCellText(cntr, 0, m_RegularExp[cntr][1], true);//Regular Expression
                    FGridRegExp.SetCellText(cntr, 1, m_RegularExp[cntr][0], true);//Name
                    FGridRegExp.SetCellText(cntr, 2, m_RegularExp[cntr][3],true);//teststring
                    FGridRegExp.SetCellText(cntr, 3, m_RegularExp[cntr][2], true);//Description

                }
            }
            FGridRegExp.InvalidateVisual();            
        }

        /// <summary>
        /// The order in which columns are added fixes the column indices 0 to 3 that
        /// FillRegExpSavedDetails and clearFGrid write to. Every column is read-only, so entries
        /// change only through the add and delete images.
        /// </summary>
        private void CreateRegularExpGrid()
        {
            GridColumnDetails obj = new GridColumnDetails();
            obj.HeaderText = "Regular Expression";
            obj.Width = 150.0;
            obj.ReadOnly = true;
            obj.Frozen = false;
            FGridRegExp.AddColumnToGrid(obj);

            obj = new GridColumnDetails();
            obj.HeaderText = "Name";
            obj.Width = 150.0;
            obj.ReadOnly = true;
            obj.Frozen = false;
            FGridRegExp.AddColumnToGrid(obj);

            obj = new GridColumnDetails();
            obj.HeaderText = "Test String";
            obj.Width = 150.0;
            obj.ReadOnly = true;
            obj.Frozen = false;
            FGridRegExp.AddColumnToGrid(obj);

            obj = new GridColumnDetails();
            obj.HeaderText = "Decriptions";
            obj.Width = 350.0;
            obj.ReadOnly = true;
            obj.Frozen = false;
            FGridRegExp.AddColumnToGrid(obj);
            
            FGridRegExp.CellSelection = false;
            FGridRegExp.RowBackColor = Brushes.GhostWhite;
            FGridRegExp.RowHeaderVisible = true;
            FGridRegExp.GridRows =2;
            FGridRegExp.DataBind();
                      
                 
        }

        /// <summary>
        /// Tests the pattern without saving it. Unlike CheckValidRegex, a blank test string is
        /// allowed: IsMatch on "" succeeds for any pattern that can match empty text. For example,
        /// "a*" reports "Valid String".
        /// </summary>
        private void btnResult_Click(object sender, RoutedEventArgs e)
        {
            if (txtRExpression.Text.Trim().Length > 0)
            {
                Regex regexExp;
                try
                {
                    regexExp = new Regex(txtRExpression.Text);
                }
                catch (ArgumentException ex)
                {
                    MessageBox.Show(ex.Message);
                    return;
                }
                if (regexExp.IsMatch(txtString.Text))
                {
                    MessageBox.Show("Valid String");
                }
                else
                {
                    MessageBox.Show("Not Valid String");
                }
            }
            else
            {
                MessageBox.Show("please enter Regular Expression", this.Content.ToString(), MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
        }

        /// <summary>
        /// Appends the class preview at the end of the expression, whatever the caret position.
        /// </summary>
        private void btnInsert_Click(object sender, RoutedEventArgs e)
        {
            txtRExpression.Text = txtRExpression.Text + Results.Text;
        }

        /// <summary>
        /// Reruns the class builder with the current button, so the preview switches between the
        /// plain and the Absent form.
        /// </summary>
        private void Absent_Checked(object sender, RoutedEventArgs e)
        {
            NamedClass_CheckedChanged(rBtn, e);
        }

        /// <summary>
        /// Central builder for the character-class preview. It records the sender as the current
        /// button. If the sender is checked, it picks a fragment by the button's name, chooses the
        /// plain or the Absent form, and appends strRep. Example: with Digit and strRep "+" the
        /// preview is "\d+", and with Absent checked it is "\D+". When the sender is being
        /// unchecked, only its own combo box is disabled.
        /// </summary>
        private void NamedClass_CheckedChanged(object sender, RoutedEventArgs e)
        {
            rBtn = (RadioButton)sender;

            if (rBtn.IsChecked.Value)
            {
                if (Absent.IsChecked.Value == false)
                {
                    if (rBtn.Name == "Anything")
                    {
                        // Without Absent, Anything gives "^." plus the suffix; with Absent it
                        // gives the suffix alone.
                        Results.Text = "^." + strRep;
                    }
                    else if (rBtn.Name == "Alphanumeric")
                    {
                        Results.Text = @"\w" + strRep;
                    }
                    else if (rBtn.Name == "Digit")
                    {
                        Results.Text = @"\d" + strRep;
                    }
                    else if (rBtn.Name == "Whitespace")
                    {
                        Results.Text = @"\s" + strRep;
                    }
                    else if (rBtn.Name == "Specific")
                    {
                        // TheCharacter text goes in as typed, not escaped, so any metacharacter in
                        // it keeps its regex meaning.
                        Results.Text = TheCharacter.Text + strRep;
                    }
                    else if (rBtn.Name == "NamedClass")
                    {
                        NamedBox.IsEnabled = true;

                        // With no selection the first item is selected; with a selection its
                        // handler is called directly. The handler ignores its arguments, so
                        // passing null is fine.
                        if (NamedBox.SelectedIndex == -1)
                        {
                            NamedBox.SelectedIndex = 0;
                        }
                        else
                        {
                            NamedBox_SelectedIndexChanged(null, null);
                        }
                    }
                    else if (rBtn.Name == "SpecifiedSet")
                    {
                        // Same pattern as the named-class case, for the set box.
                        SpecifiedBox.IsEnabled = true;

                        if (SpecifiedBox.SelectedIndex == -1)
                        {
                            SpecifiedBox.SelectedIndex = 0;
                        }
                        else
                        {
                            SpecifiedBox_SelectedIndexChanged(null, null);
                        }
                    }
                }
                else
                {
                    if (rBtn.Name == "Anything")
                    {

                        Results.Text = strRep ?? "";
                    }
                    else if (rBtn.Name == "Alphanumeric")
                    {
                        Results.Text = @"\W" + strRep;
                    }
                    else if (rBtn.Name == "Digit")
                    {
                        Results.Text = @"\D" + strRep;
                    }
                    else if (rBtn.Name == "Whitespace")
                    {
                        Results.Text = @"\S" + strRep;
                    }
                    else if (rBtn.Name == "Specific")
                    {
                        Results.Text = "[" + TheCharacter.Text + "]" + strRep;
                    }
                    else if (rBtn.Name == "NamedClass")
                    {
                        NamedBox.IsEnabled = true;

                        if (NamedBox.SelectedIndex == -1)
                        {
                            NamedBox.SelectedIndex = 0;
                        }
                        else
                        {
                            NamedBox_SelectedIndexChanged(null, null);
                        }

                    }
                    else if (rBtn.Name == "SpecifiedSet")
                    {
                        SpecifiedBox.IsEnabled = true;

                        if (SpecifiedBox.SelectedIndex == -1)
                        {
                            SpecifiedBox.SelectedIndex = 0;
                        }
                        else
                        {
                            SpecifiedBox_SelectedIndexChanged(null, null);
                        }
                    }
                }
            }
            else
            {
                // Unchecking only disables the combo box that belongs to the button; Results keeps
                // its last text.
                if (rBtn.Name == "NamedClass")
                {
                    NamedBox.IsEnabled = false;
                }
                if (rBtn.Name == "SpecifiedSet")
                {
                    SpecifiedBox.IsEnabled = false;
                }
            }
        }

        /// <summary>
        /// Builds a Unicode class from the selected item: "\p{...}" normally and "\P{...}" when
        /// Absent is checked, plus strRep. With no selection the braces are empty.
        /// </summary>
        private void NamedBox_SelectedIndexChanged(object sender, SelectionChangedEventArgs e)
        {

            if (Absent.IsChecked.Value==false)
            {
                Results.Text = @"\p{" +ComboString(NamedBox.SelectedItem) +@"}"+ strRep;            
            }
            else
            {
                Results.Text = @"\P{" + ComboString(NamedBox.SelectedItem) + @"}" + strRep;            
            }
        }
        /// <summary>
        /// Expects each item to be a ComboBoxItem and returns its Content as text; a null selection
        /// gives an empty string.
        /// </summary>
        private string ComboString(object obj)
        {
            if (obj != null)
            {
                return (obj as ComboBoxItem).Content.ToString();
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Wraps the selected set item in square brackets and appends strRep.
        /// </summary>
        private void SpecifiedBox_SelectedIndexChanged(object sender, SelectionChangedEventArgs e)
        {
                if (Absent.IsChecked.Value == false)
                {
                    Results.Text = "[" + ComboString(SpecifiedBox.SelectedItem) + "]" + strRep;
                }
                else
                {
                    Results.Text = "[" + ComboString(SpecifiedBox.SelectedItem) + "]" + strRep;
                }
        }

        /// <summary>
        /// Passes Specific, which also makes it the current button. While Specific is unchecked,
        /// the call reaches only the unchecked branch and leaves the preview alone.
        /// </summary>
        private void TheCharacter_TextChanged(object sender, TextChangedEventArgs e)
        {
            NamedClass_CheckedChanged(Specific, null);
        }

        /// <summary>
        /// Forwards typed input to the text handler, so typing into the editable set box rebuilds
        /// the preview.
        /// </summary>
        private void SpecifiedBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            SpecifiedBox_TextChanged(sender, null);
        }

        /// <summary>
        /// Uses the editable box text rather than the selected item, wrapped in square brackets,
        /// with strRep after it.
        /// </summary>
        private void SpecifiedBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (Absent.IsChecked.Value == false)
            {
                Results.Text = "[" + SpecifiedBox.Text + "]" + strRep;
            }
            else
            {
                Results.Text = "[" + SpecifiedBox.Text + "]" + strRep;
            }
        }

        /// <summary>
        /// Adds or removes one trailing "?" on the suffix, then rebuilds the class preview.
        /// Example: "+" becomes "+?" when Lazy is checked and goes back to "+" when it is
        /// unchecked. Unchecking assumes the last character of strRep is the "?" that checking
        /// added.
        /// </summary>
        private void Lazy_CheckedChanged(object sender, RoutedEventArgs e)
        {
            if (Lazy.IsChecked.Value)
            {
                strRep = strRep + "?";
            }
            else
            {
                strRep = strRep.Substring(0, strRep.Length - 1);
            }
            NamedClass_CheckedChanged(rBtn, null);
        }

        /// <summary>
        /// Sets strRep from the name of the repetition button. The local rBtn hides the field of
        /// the same name, so the field is reached through this.rBtn. The N and M boxes are enabled
        /// only for the counted choices, whose suffix reads their text at that moment. Example:
        /// OneOrMore with Lazy checked and Digit as the class gives "\d+?".
        /// </summary>
        private void ZeroOrOne_CheckedChanged(object sender, RoutedEventArgs e)
        {
            RadioButton rBtn = (RadioButton)sender;

            if (rBtn.IsChecked.Value)
            {
                if (rBtn.Name == "Once")
                {
                    strRep = "";
                    NBox.IsEnabled = false; MBox.IsEnabled = false;
                }
                else if (rBtn.Name == "Any")
                {
                    strRep = "*";
                    NBox.IsEnabled = false; MBox.IsEnabled = false;
                }
                else if (rBtn.Name == "OneOrMore")
                {
                    strRep = "+";
                    NBox.IsEnabled = false; MBox.IsEnabled = false;
                }
                else if (rBtn.Name == "ZeroOrOne")
                {
                    strRep = @"?";
                    NBox.IsEnabled = false; MBox.IsEnabled = false;
                }
                else if (rBtn.Name == "ExactlyN")
                {
                    NBox.IsEnabled = true; MBox.IsEnabled = true;
                    strRep = "{" + NBox.Text + "}$";
                }
                else if (rBtn.Name == "AtLeastN")
                {
                    NBox.IsEnabled = true; MBox.IsEnabled = true;
                    strRep = "{" + MBox.Text + @",}S";
                }
                else if (rBtn.Name == "FromNtoM")
                {
                    NBox.IsEnabled = true; MBox.IsEnabled = true;
                    strRep = "{" + NBox.Text + "," + MBox.Text + "}S";
                }
            }
            // Once leaves strRep empty; appending "?" would make the class optional instead of
            // lazy, so it is skipped there.
            if (rBtn.Name != "Once")
            {
                if (Lazy.IsChecked.Value)
                {
                    Lazy_CheckedChanged(Lazy, null);
                }
            }
            // Rebuilds the class preview with the new suffix for the current class button, not for
            // the repetition button.
            NamedClass_CheckedChanged(this.rBtn, null);
        }

        /// <summary>
        /// Appends the group template at the end of the expression.
        /// </summary>
        private void btnGroupInsert_Click(object sender, RoutedEventArgs e)
        {
            txtRExpression.Text = txtRExpression.Text + textGroup.Text;
        }

        /// <summary>
        /// Picks a group template by the name of the checked button. Most templates are empty
        /// constructs that the user fills after inserting. Named and Balancing place the capture
        /// names from textNameCapture and textName2Capture inside the angle brackets, and Comment
        /// places the comment text after "(?#". Example: Named with "year" gives "(?&lt;year&gt;)".
        /// </summary>
        private void NotMatchPrefix_CheckedChanged(object sender, RoutedEventArgs e)
        {
            RadioButton rBtn = (RadioButton)sender;

            if (rBtn.IsChecked.Value)
            {
                if (rBtn.Name == "Numbered")
                {
                    textGroup.Text = "()";
                }
                else if (rBtn.Name == "Noncapturing")
                {
                    textGroup.Text = @"(?:)";
                }
                else if (rBtn.Name == "Named")
                {
                    textGroup.Text = "(?<" + textNameCapture.Text + ">)";
                }
                else if (rBtn.Name == "Balancing")
                {
                    textGroup.Text = "(?<" + textNameCapture.Text + "-" + textName2Capture.Text + ">)";
                }
                else if (rBtn.Name == "MatchSuffix")
                {
                    textGroup.Text = @"(?=)";
                }
                else if (rBtn.Name == "MatchPrefix")
                {
                    textGroup.Text = @"(?<=)";
                }
                else if (rBtn.Name == "NotMatchSuffix")
                {
                    textGroup.Text = @"(?<!)";
                }
                else if (rBtn.Name == "NotMatchPrefix")
                {
                    textGroup.Text = @"(?!)";
                }
                else if (rBtn.Name == "Greedy")
                {
                    textGroup.Text = @"(?>)";
                }
                else if (rBtn.Name == "Comment")
                {
                    textGroup.Text = @"(?#" + textCommentBox.Text + ")";
                }

            }
        }
        /// <summary>
        /// Shared by three text boxes and told apart by the sender's name. If the matching radio
        /// button is already checked, the template is rebuilt directly; otherwise that button is
        /// checked, so typing a name or a comment selects its group kind.
        /// </summary>
        private void textCommentBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox tBox = (TextBox)sender;
            if (tBox.Name == "textNameCapture")
            {
                if (Named.IsChecked.Value)
                {
                    NotMatchPrefix_CheckedChanged(Named, null);
                }
                else
                {
                    Named.IsChecked = true;
                }
            }
            else if (tBox.Name == "textName2Capture")
            {
                if (Balancing.IsChecked.Value)
                {
                    NotMatchPrefix_CheckedChanged(Balancing, null);
                }
                else
                {
                    Balancing.IsChecked = true;
                }
            }
            else if (tBox.Name == "textCommentBox")
            {
                if (Comment.IsChecked.Value)
                {
                    NotMatchPrefix_CheckedChanged(Comment, null);
                }
                else
                {
                    Comment.IsChecked = true;
                }
            }
        }

        private void Until_CheckedChanged(object sender, RoutedEventArgs e)
        {
            // With neither box checked, the options panel is disabled, the group panel is enabled
            // and the template is cleared.
            if ((Within.IsChecked == false && Until.IsChecked == false))
            {
                OptionBox.IsEnabled = false;
                GroupBoxMatch.IsEnabled = true;
                textGroup.Text = "";     
            }
            else
            {
                OptionBox.IsEnabled = true;
                GroupBoxMatch.IsEnabled = false;
                textGroup.Text = "";     

                string opstring = "";
                string onstring = "";

                // Every child of the OptionBox grid must be a CheckBox whose Content is not empty,
                // or the cast or Substring throws. The last character of each label goes into the
                // first list if checked, else into the second.
                for (int i = 0; i < (OptionBox.Content as Grid).Children.Count; i++)
                {
                    if (((CheckBox)(OptionBox.Content as Grid).Children[i]).IsChecked.Value)
                    {
                        opstring = opstring + (((CheckBox)(OptionBox.Content as Grid).Children[i]).Content.ToString()).Substring(((CheckBox)(OptionBox.Content as Grid).Children[i]).Content.ToString().Length - 1, 1);
                    }
                    else
                    {
                        onstring = onstring + (((CheckBox)(OptionBox.Content as Grid).Children[i]).Content.ToString()).Substring(((CheckBox)(OptionBox.Content as Grid).Children[i]).Content.ToString().Length - 1, 1);
                    }
                }

                // Within and Until act as a pair: checking one unchecks the other. Within gives a
                // scoped group "(?on-off:)" and Until gives an inline switch "(?on-off)". Example:
                // labels ending in i, m and x, with only i checked, give "(?i-mx:)" for Within.
                if (((CheckBox)sender).Name == "Within")
                {
                    if (Within.IsChecked.Value)
                    {
                        Until.IsChecked = false;
                    }
                    textGroup.Text = "(?" + opstring + "-" + onstring + ":" + ")";

                }
                else if (((CheckBox)sender).Name == "Until")
                {
                    if (Until.IsChecked.Value)
                    {
                        Within.IsChecked = false;
                    }
                    textGroup.Text = "(?" + opstring + "-" + onstring + ")";
                }
            }
        }

        /// <summary>
        /// Changing any option box rebuilds the template for whichever of Within or Until is
        /// checked; with neither checked nothing happens.
        /// </summary>
        private void IgnorePattern_CheckedChanged(object sender, RoutedEventArgs e)
        {
            if (Within.IsChecked.Value)
            {
                Until_CheckedChanged(Within, null);
            }
            else if (Until.IsChecked.Value)
            {
                Until_CheckedChanged(Until, null);
            }
        }

        /// <summary>
        /// Appends the special-character token at the end of the expression.
        /// </summary>
        private void buttonSCInsert_Click(object sender, RoutedEventArgs e)
        {
            txtRExpression.Text = txtRExpression.Text + txtSpecialChar.Text;
        }
        
        /// <summary>
        /// Takes the last character of the button's label as the token, so these labels must end
        /// with the single character to insert.
        /// </summary>
        private void Begin_CheckedChanged(object sender, RoutedEventArgs e)
        {
            RadioButton rBtn = (RadioButton)sender;
            if (rBtn.IsChecked.Value)
            {
                string strtemp = rBtn.Content.ToString();                
                txtSpecialChar.Text = strtemp.Substring(strtemp.Length - 1, 1);
            }
        }

        /// <summary>
        /// Takes the last two characters of the label, for two-character escapes. A label ending in
        /// a backslash escape yields that backslash and its letter.
        /// </summary>
        private void Bell_CheckedChanged(object sender, RoutedEventArgs e)
        {
            RadioButton rBtn = (RadioButton)sender;
            if (rBtn.IsChecked.Value)
            {
                string strtemp = rBtn.Content.ToString();
                txtSpecialChar.Text = strtemp.Substring(strtemp.Length - 2, 2);
            }
        }

        /// <summary>
        /// Shows reference text for the checked help button; it is for display only and feeds no
        /// pattern.
        /// </summary>
        private void rbtnCharacterclass_CheckChanged(object sender, RoutedEventArgs e)
        {
            RadioButton rBtn = (RadioButton)sender;

            if (rBtn.IsChecked.Value)
            {
                if (rBtn.Name == "rbtnSyntax")
                {
                    textHelp.Text = "\\       escape (enable or disable meta character meaning) \r\n\r\n|       alternation\r\n\r\n(...)   group\r\n\r\n[...]   character class ";
                }

                else if (rBtn.Name == "rbtnCharacters")
                {
                    textHelp.Text = @"\t            horizontal tab (0x09) " + "\r\n" + "\r\n" +@"\v           vertical tab   (0x0B)" + "\r\n" + "\r\n" +@"\n           newline        (0x0A)" + "\r\n" + "\r\n" +@"\r            return         (0x0D)" + "\r\n" + "\r\n" +@"\b           back space     (0x08)" + "\r\n" + "\r\n" +@"\f            form feed      (0x0C)" + "\r\n" + "\r\n" + @"\a           bell           (0x07)" + "\r\n" + "\r\n" +@"\e           escape         (0x1B)" + "\r\n" + "\r\n" + @"\nnn       octal char            (encoded byte value)" + "\r\n" + "\r\n" +@"\xHH      hexadecimal char      (encoded byte value)" + "\r\n" + "\r\n" +@"\x{7HHHHHHH} wide hexadecimal char (character code point value)" + "\r\n" + "\r\n" +@"\cx          control char          (character code point value)" + "\r\n" + "\r\n" +@"\C-x         control char          (character code point value)" + "\r\n" + "\r\n" +@"\M-x         meta  (x|0x80)        (character code point value)" + "\r\n" + "\r\n" +@"\M-\C-x      meta control char     (character code point value)" + "\r\n" + "\r\n" +@" (* \b is effective in character class [...] only)";
                }

                else if (rBtn.Name == "rbtnQuantifier")
                {
                    textHelp.Text = @" greedy" + "\r\n" + "\r\n" +@"?       1 or 0 times"  + "\r\n" + "\r\n" +@"*        0 or more times" + "\r\n" + "\r\n" +@"+       1 or more times" + "\r\n" + "\r\n" +@"{n,m}   at least n but not more than m times" + "\r\n" + "\r\n" +@"{n,}    at least n times" + "\r\n" + "\r\n" +@"{,n}    at least 0 but not more than n times ({0,n})" + "\r\n" + "\r\n" +@"{n}     n times" + "\r\n" + "\r\n" +@"reluctant" + "\r\n" + "\r\n" +@"??      1 or 0 times" + "\r\n" + "\r\n" +@"*?       0 or more times" + "\r\n" + "\r\n" +@"+?      1 or more times" + "\r\n" + "\r\n" +@"{n,m}?  at least n but not more than m times " + "\r\n" + "\r\n" +@"{n,}?   at least n times" + "\r\n" + "\r\n" +@"{,n}?   at least 0 but not more than n times (== {0,n}?)" + "\r\n" + "\r\n" +@"possessive (greedy and does not backtrack after repeated)" + "\r\n" + "\r\n" +@"?+      1 or 0 times" + "\r\n" + "\r\n" +@"*+       0 or more times" + "\r\n" + "\r\n" +@"++      1 or more times" + "\r\n" + "\r\n" +@"({n,m}+, {n,}+, {n}+ are possessive op. in ONIG_SYNTAX_JAVA only)";
                }

                else if (rBtn.Name == "rbtnAnchors")
                {
                    textHelp.Text = @"       beginning of the line" + "\r\n" + "\r\n" +@"$       end of the line" + "\r\n" + "\r\n" +@"\b      word boundary" + "\r\n" + "\r\n" +@"\B      not word boundary" + "\r\n" + "\r\n" +@"\A      beginning of string" + "\r\n" + "\r\n" +@"\Z      end of string, or before newline at the end" + "\r\n" + "\r\n" +@"\z      end of string" + "\r\n" + "\r\n" +@"\G      matching start position (*)";
                }

                else if (rBtn.Name == "rbtnCharacterclass")
                {
                    textHelp.Text = @"...    negative class (lowest precedence operator)"+ "\r\n" + "\r\n" +@" x-y     range from x to y" + "\r\n" + "\r\n" +@" [...]   set (character class in character class)" + "\r\n" + "\r\n" +@" ..&&..  intersection (low precedence at the next of )" + "\r\n" + "\r\n" +@" ex. [a-w&&[c-g]z] ==> ([a-w] AND ([c-g] OR z)) ==> [abh-w]" + "\r\n" + "\r\n" +@" * If you want to use '[', '-', ']' as a normal character" + "\r\n" + "\r\n" +@" in a character class, you should escape these characters by ''.";
                }

                else if (rBtn.Name == "rbtnExtended")
                {
                    textHelp.Text = @"   (?#...)            comment" + "\r\n" + "\r\n" +@"   (?imx-imx)         option on/off" + "\r\n" + "\r\n" +@"              i: ignore case" + "\r\n" + "\r\n" +@"              m: multi-line (dot(.) match newline)" + "\r\n" + "\r\n" +@"              x: extended form" + "\r\n" + "\r\n" +@"   (?imx-imx:subexp)  option on/off for subexp" + "\r\n" + "\r\n" +@"   (?:subexp)         not captured group" + "\r\n" + "\r\n" +@"   (subexp)           captured group" + "\r\n" + "\r\n" +@"   (?=subexp)         look-ahead" + "\r\n" + "\r\n" +@"   (?!subexp)         negative look-ahead" + "\r\n" + "\r\n" +@"   (?<=subexp)        look-behind" + "\r\n" + "\r\n" +@"   (?<!subexp)        negative look-behind" + "\r\n" + "\r\n" +@"   Subexp of look-behind must be fixed character" + "\r\n" + "\r\n" +@"   length. But different character length is allowed" + "\r\n" + "\r\n" +@"   in top level alternatives only. ex. (?<=a|bc) is+" + "\r\n" + "\r\n" +@"   OK. (?<=aaa(?:b|cd)) is not allowed." + "\r\n" + "\r\n" +@"   In negative-look-behind, captured group is not" + "\r\n" + "\r\n" +@"   allowed, but shy group(?:) is allowed." + "\r\n" + "\r\n" +@"   (?>subexp)         atomic group" + "\r\n" + "\r\n" +@"   do not backtrack in subexp." + "\r\n" + "\r\n" + "\t (?<name>subexp)    define named group" + "\r\n" + "\r\n" + "\t (All characters of the name must be a word" + "\r\n" + "\r\n" + "\t character. And first character must not be a digit" + "\r\n" + "\r\n" + "\t or uppper case)" + "\r\n" + "\r\n" + "\t Not only a name but a number is assigned like a" + "\r\n" + "\r\n" + "\t captured group." + "\r\n" + "\r\n" + "\t Assigning the same name as two or more subexps is" + "\r\n" + "\r\n" + "\t allowed. In this case, a subexp call can not be" + "\r\n" + "\r\n" + "\t performed although the back reference is possible.";
                }

                else if (rBtn.Name == "rbtnBackreference")
                {
                    textHelp.Text = @"\n               back reference by group number (n >= 1)" + "\r\n" + "\r\n" +@"\k<name>    back reference by group name" + "\r\n" + "\r\n" + "\tIn the back reference by the multiplex definition name," + "\r\n" + "\r\n" + "\ta subexp with a large number is referred to preferentially." + "\r\n" + "\r\n" + "\t(When not matched, a group of the small number is referred to.)";
                }

                else if (rBtn.Name == "rbtnSubexp")
                {
                    textHelp.Text = @"\g<name>    call by group name " + "\r\n" + "\r\n" +@"\g<n>          call by group number (n >= 1)" + "\r\n" + "\r\n" + "\t* left-most recursive call is not allowed." + "\r\n" + "\r\n" + "\tex. (?<name>a|\\g<name>b)   => error" + "\r\n" + "\r\n" + "\t(?<name>a|b\\g<name>c)  => OK" + "\r\n" + "\r\n" + "\t* Call by group number is forbidden if named group is defined in the" + "\r\n" + "\r\n" + "\tpattern and ONIG_OPTION_CAPTURE_GROUP is not setted." + "\r\n" + "\r\n" + "\t* If the option status of called group is different from calling" + "\r\n" + "\r\n" + "\tposition then the group is option is effective.";
                }

                else if (rBtn.Name == "rbtnCapturedgroup")
                {
                    textHelp.Text = @"Behaviour of the no-named group (...) changes with the following" + "\r\n" + "\r\n" +@" conditions. (But named group is not changed.)" + "\r\n" + "\r\n" +@" case 1. /.../     (named group is not used, no option)" + "\r\n" + "\r\n" +@" (...) is treated as a captured group." + "\r\n" + "\r\n" +@" case 2. /.../g    (named group is not used, 'g' option)" + "\r\n" + "\r\n" +@" (...) is treated as a no-captured group (?:...)." + "\r\n" + "\r\n" +@" case 3. /..(?<name>..)../   (named group is used, no option)" + "\r\n" + "\r\n" +@" (...) is treated as a no-captured group (?:...)." + "\r\n" + "\r\n" +@"  numbered-backref/call is not allowed." + "\r\n" + "\r\n" +@" case 4. /..(?<name>..)../G  (named group is used, 'G' option)" + "\r\n" + "\r\n" +@" (...) is treated as a captured group." + "\r\n" + "\r\n" +@" numbered-backref/call is allowed.";
                }
            }
        }

        /// <summary>
        /// SequenceEqual on string arrays compares references, so the lists differ only when an
        /// entry was added or removed. Setting DialogResult needs a window opened with ShowDialog,
        /// and it closes that window.
        /// </summary>
        private void btnOk1_Click(object sender, RoutedEventArgs e)
        {
            // The list is sent to the server only when entries were added or removed since it
            // was loaded last.
            if (!m_RegularExp.SequenceEqual(m_Temp_RegularExp))
            {
                SaveRE();
            }
            strRE = txtRExpression.Text;
            DialogResult = true;
            this.Close();
        }

        /// <summary>
        /// Closes without saving and without setting DialogResult; list changes held only in memory
        /// are dropped.
        /// </summary>
        private void btnCancel1_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void popSaveRE_Opened(object sender, EventArgs e)
        {

        }

        private void FGridRegExp_DoubleClick(object Sndr, FGrid.DoubleClickEventArgs e)
        {
            
        }

        /// <summary>
        /// Copies the clicked entry into the edit boxes and remembers its row for deletion.
        /// </summary>
        private void FGridRegExp_Click(object sender, FGrid.ClickEventArgs e)
        {
            // Grid rows are filled in list order, so the row index is also the index into
            // m_RegularExp. A blank row past the list's end holds no entry.
            if (e.RowIndex >= m_RegularExp.Count) return;
            // The array order is name 0, pattern 1, description 2, test string 3, which differs
            // from the grid's column order.
            txtRExpression.Text = m_RegularExp[e.RowIndex][1].ToString();
            txtName.Text = m_RegularExp[e.RowIndex][0].ToString();
            txtDescription.Text = m_RegularExp[e.RowIndex][2].ToString();
            txtString.Text = m_RegularExp[e.RowIndex][3].ToString();

            iCurrentRow = e.RowIndex; 
        }

        /// <summary>
        /// Checks the pattern and name boxes, not the list entries, then sends the whole list as an
        /// array; the server reply is cast to bool. On success loadRegex runs again, so the grid
        /// and the loaded copy match the saved list.
        /// </summary>
        private void SaveRE()
        {
            if (txtRExpression.Text.Trim().Length == 0)
            {
                MessageBox.Show("please enter Regular Expression", this.Content.ToString(), MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            else if (txtName.Text.Trim().Length == 0)
            {
                MessageBox.Show("please enter name", this.Content.ToString(), MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }


            if ((bool)GlobalPref.CallServeRequest(CommonMethods.SaveRegularExp, m_RegularExp.ToArray()))
            {
                MessageBox.Show("Transaction save", this.Content.ToString(), MessageBoxButton.OK, MessageBoxImage.Asterisk);
                loadRegex();
            }
            else
            {
                MessageBox.Show("Transaction not save", this.Content.ToString(), MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
        }
        /// <summary>
        /// Blanks the rows for the current entries. It has to run before an entry is removed: for
        /// example, with three entries and row 1 deleted, rows 0 to 2 are blanked, then two entries
        /// refill rows 0 and 1, and row 2 stays empty.
        /// </summary>
        private void clearFGrid()
        {
            byte cntr = 0;
            if (m_RegularExp.Count > 0)
            {
                for (cntr = 0; cntr < m_RegularExp.Count; cntr++)
                {
                    FGridRegExp.SetCellText(cntr, 0, "", true);
                    FGridRegExp.SetCellText(cntr, 1, "", true);
                    FGridRegExp.SetCellText(cntr, 2, "", true);
                    FGridRegExp.SetCellText(cntr, 3, "", true);
                }
            }
            FGridRegExp.InvalidateVisual();
        }

        private void btnDeleteRE_Click(object sender, RoutedEventArgs e)
        {
       
        }        

        private void expSavingRegex_Expanded(object sender, RoutedEventArgs e)
        {

        }
        
        /// <summary>
        /// Removes the selected entry from the in-memory list only; the server sees it when OK is
        /// pressed. A row must be picked first.
        /// </summary>
        private void imgDelete_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if(iCurrentRow==-1)
            {
                MessageBox.Show("Please select the Regex to delete", this.Content.ToString(), MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            clearFGrid();
            m_RegularExp.RemoveAt(iCurrentRow);
            iCurrentRow = -1;
            FillRegExpSavedDetails();
            
        }

        /// <summary>
        /// Checks in order: the pattern is not blank, the name is not blank, CheckValidRegex
        /// passes, and the name and pattern are not already in the list. It then stores trimmed
        /// values in the fixed array order and appends the entry, which lands in grid row Count -
        /// 1.
        /// </summary>
        private void imgAdd_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            string[] temp_arrRegx = new string[4];
            if (txtRExpression.Text.Trim().Length > 0)
            {
                if (txtName.Text.Trim().Length == 0)
                {
                    MessageBox.Show("Please enter the Name ", this.Content.ToString(), MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    return;
                }
                else
                {
                    if (CheckValidRegex())
                    {
                        temp_arrRegx[0] = txtName.Text.Trim();
                        temp_arrRegx[1] = txtRExpression.Text.Trim();
                        temp_arrRegx[2] = txtDescription.Text.Trim();
                        temp_arrRegx[3] = txtString.Text.Trim();
                        if (!CheckDuplicate(temp_arrRegx))
                        {
                            MessageBox.Show("can't save same Regex");
                            return;
                        }
                        

                        m_RegularExp.Add(temp_arrRegx);
                        FillRegExpSavedDetails();
                    }
                    else
                    {
                        return;
                    }
                }
            }
            else
            {
                MessageBox.Show("Please enter the Regex ", this.Content.ToString(), MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
        }

        /// <summary>
        /// Recomputes the quantifier when a count box loses focus: NBox goes to the ExactlyN case
        /// and MBox to the AtLeastN case. ZeroOrOne_CheckedChanged changes strRep only if the
        /// button passed is checked, though it rebuilds the class preview either way. Names are
        /// matched with Contains, so any name containing "NBox" or "MBox" qualifies.
        /// </summary>
        private void NBox_LostFocus(object sender, RoutedEventArgs e)
        {
            FSpinControl fSpCntrl = sender as FSpinControl;

            if ((sender as FSpinControl).Name.Contains("NBox"))
            {
                ZeroOrOne_CheckedChanged(ExactlyN, null);
            }
            if (fSpCntrl.Name.Contains("MBox"))
            {
                ZeroOrOne_CheckedChanged(AtLeastN, null);
            }
        }
    }
}
