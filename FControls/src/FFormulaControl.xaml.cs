/*
 * Provides a WPF control for editing a formula string, with a popup formula editor and a popup
 * grid for trying the formula on sample values. The Text and IsForceEvaluation properties are
 * mirrored into the txtFormula text box and the btnForce toggle, and a leading "&" on Text stands
 * for force evaluation. Depending on m_iEnterFormula, the ucFormula editor opens when the text box
 * gets focus or a click, or when F2 is pressed in it, and it reports edits back through
 * OnFormulaChange. The validate button splits the formula into a variable grid, where values are
 * entered in the cells. The test button then feeds those values to an FFormula and shows its
 * result, and when keyboard focus leaves the control the trimmed text is written to the bound
 * source property.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

using System.IO;
using Focus.Common.DataStructs;
using System.Windows.Controls.Primitives;


namespace FControls
{
    /// <summary>
    /// Interaction logic for FFormulaControl.xaml
    /// </summary>
    public partial class FFormulaControl : UserControl
    {   
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(FFormulaControl),
                    new PropertyMetadata(string.Empty, OnTextPropertyChanged));        

        public static readonly DependencyProperty IsForceEvaluationProperty = DependencyProperty.Register("IsForceEvaluation", typeof(bool), typeof(FFormulaControl),
                    new PropertyMetadata(false, OnIsForceEvaluationPropertyChanged));        

        /// <summary>
        /// Defaults to null, while the constructors start m_arrVariables as an empty array, so the
        /// editor gets an empty list until a list is assigned.
        /// </summary>
        public static readonly DependencyProperty VariablesListProperty = DependencyProperty.Register("VariablesList", typeof(FormulaVariables[]),
                    typeof(FFormulaControl), new FrameworkPropertyMetadata(null, OnVariablesListChanged));    

        protected static void OnIsForceEvaluationPropertyChanged(
            System.Windows.DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            FFormulaControl obj = sender as FFormulaControl;
            
            if (e.NewValue != null)
            {
                obj.btnForce.IsChecked = Convert.ToBoolean(e.NewValue);
            }
        }

        protected static void OnTextPropertyChanged(
            System.Windows.DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            FFormulaControl obj = sender as FFormulaControl;
            // A null Text clears the text box rather than leaving the previous formula in it.
            if (e.NewValue != null)
            {
                obj.txtFormula.Text = e.NewValue.ToString();
            }
            else
            {
                obj.txtFormula.Text = string.Empty;                
            }
        }

        protected static void OnVariablesListChanged(
            System.Windows.DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            FFormulaControl obj = sender as FFormulaControl;
            if (e.NewValue != null)
            {
                // Goes through the VariablesList setter so that m_arrVariables, which the editor
                // popup reads, follows values set by binding or SetValue. Writing back the same
                // array is no change, so this callback does not run again. A null value leaves
                // m_arrVariables as it was.
                obj.VariablesList = (FormulaVariables[])e.NewValue;
            }
        }

        
        ComboBox cmb;
        /// <summary>
        /// Single editor boxes that table_CellEnter places into whichever Variable or Value cell is
        /// entered and table_CellLeave reads back.
        /// </summary>
        FTextBox txtValueCell = new FTextBox();
        FTextBox txtVariableCell = new FTextBox();
        /// <summary>
        /// Pieces of the formula from the last validation, one per grid row.
        /// </summary>
        string[] arrPieces ;
        /// <summary>
        /// Row of the cell last left; CheckValidations and CheckAllVariables only look at rows
        /// before it.
        /// </summary>
        Int32 iRowIndex;
        FFormula formula;
        ucFormula objUcFormula;
        /// <summary>
        /// 0 opens the formula editor on focus or click of txtFormula, 1 opens it on F2.
        /// </summary>
        Int32 m_iEnterFormula;

        public string Text
        {
            get
            {
                // Example: with force evaluation on and txtFormula holding "a+b", Text returns
                // "&a+b", and setting "&a+b" turns it back into "a+b" with the flag on.
                if (IsForceEvaluation == true )
                    return txtFormula.Text.Insert(0, "&");

                return txtFormula.Text;
            }

            set
            {
                 // Checks the incoming value. A leading "&" is
                 // removed and turns force evaluation on.
                 if (value != null && value.StartsWith("&"))
                 {
                     value = value.Substring(1);
                     IsForceEvaluation = true;
                 }
                 // A value without "&" leaves IsForceEvaluation as it was, so the flag is only
                 // cleared by setting that property itself.
                 SetValue(TextProperty, value);
            }
        }

        public Boolean IsForceEvaluation
        {
            get
            {
                return Convert.ToBoolean(GetValue(IsForceEvaluationProperty));
            }
            set
            {
                SetValue(IsForceEvaluationProperty, value);
            }
        }

        FormulaVariables[] m_arrVariables;
        public FormulaVariables[] VariablesList
        {
            get
            {
                return (FormulaVariables[])GetValue(VariablesListProperty);
            }
            set
            {
                // The field copy is what the editor popup is initialized from.
                m_arrVariables = value;
                SetValue(VariablesListProperty, value);
            }
        }

        public FFormulaControl()
        {
            InitializeComponent();

            // Empty array so the editor's Initialize has a list before any VariablesList is set.
            m_arrVariables = new FormulaVariables[0];

            FillTable();
            iRowIndex = 0;
                      
            formula = new FFormula(GlobalPref.CalType);
            m_iEnterFormula = GlobalPref.OnEnterFormula;
            // One editor instance is reused for every popup opening; its changes come back through
            // objUcFormula_OnFormulaChange.
            objUcFormula = new ucFormula(txtFormula.Text);
            objUcFormula.OnFormulaChange+=new OnFormulaTextChange(objUcFormula_OnFormulaChange);
        }

        public FFormulaControl(Boolean bExternal)
        {
            InitializeComponent();

            m_arrVariables = new FormulaVariables[0];

            FillTable();
            iRowIndex = 0;
            // GlobalPref.OnEnterFormula is not read here, so m_iEnterFormula keeps 0 and the
            // editor opens on focus or click.
            if (bExternal == true)
            {
                m_iEnterFormula = 0;
            }
            formula = new FFormula(GlobalPref.CalType);
            objUcFormula = new ucFormula(txtFormula.Text);
            objUcFormula.OnFormulaChange += new OnFormulaTextChange(objUcFormula_OnFormulaChange);
        }      

        private void Test_Click(object sender, RoutedEventArgs e)
        {
            Byte i = 0 ;
            // Any failure, such as a value that is not a number, is swallowed and leaves txtTest
            // unchanged.
            try
            {				
				// Each grid row becomes one variable: column 0 is the name and column 1 the value,
				// with a null value read as "0".
				for ( i = 0 ; i < table.GridRows; i ++)
				{
					formula.AddVar(table.GetText(i,0).ToString()??"",
                        Convert.ToDouble(table.GetText(i,1)??"0"));
				}

				// Evaluates the text box content rather than Text, so the "&" marker never reaches
				// FFormula.
				txtTest.Text = formula.Result(txtFormula.Text, false);
			}

			catch { }

          
        }

        private void btnValidate_Click(object sender, RoutedEventArgs e)
        {
            // Closes the editor popup so only the test popup is shown.
            if (popFormula.IsOpen == true)
            {
                popFormula.IsOpen = false;
            }
            // Clears variables added by earlier tests before the grid is rebuilt.
            formula.ResetVars();
            // Operands are whatever lies between operators and parentheses, so numbers and empty
            // strings become rows too: "(a+b)*2" gives "", "a", "b", "", "2", five rows.
            arrPieces = txtFormula.Text.Split(new char[] {'+','-','*','/','(',')'} );

            table.GridRows = arrPieces.Length;


            // Only Name is filled; the Value column, bound to ID, starts at the IdNamePair
            // default.
            IdNamePair[] arrRows = new IdNamePair[arrPieces.Length];
            for (int i = 0; i < arrPieces.Length; i++)
            {
                arrRows[i] = new IdNamePair();
                arrRows[i].Name = arrPieces[i];
            }
            table.DataSource = arrRows;           
            
            table.DataBind();
            popTest.IsOpen = true;

        }

        private void table_CellEnter(object Sndr,  FGrid.CellEnterEventArgs e)
        {            
            // Column 0 is Variable and any other column is Value; the matching shared box gets the
            // cell's current text and is hosted in the cell.
            if (e.ColumnIndex == 0)
            {
                txtVariableCell.Text = table.GetText(e.RowIndex, e.ColumnIndex).ToString();
                ((FGrid)Sndr).SetControl(e.RowIndex, e.ColumnIndex, txtVariableCell);
            }
            else
            {
                txtValueCell.Text = table.GetText(e.RowIndex, e.ColumnIndex).ToString();
                ((FGrid)Sndr).SetControl(e.RowIndex, e.ColumnIndex, txtValueCell);
            }
        }

        private void table_CellLeave(object Sndr, FGrid.CellLeaveEventArgs e)
        {
            iRowIndex = e.RowIndex;            
            if (e.ColumnIndex == 0)
            {
                // A name equal to one in an earlier row is cleared before being written back to
                // the grid.
                if (CheckValidations(txtVariableCell.Text) == false)
                {                                       
                     txtVariableCell.Text = "";
                }
                 ((FGrid)Sndr).SetText = txtVariableCell.Text;                	

            }
            else
            {
                // An emptied value becomes "0" so Test_Click can convert it.
                if(txtValueCell.Text.Length == 0)
                     txtValueCell.Text = "0";
                 ((FGrid)Sndr).SetText = txtValueCell.Text;

                // Test stays disabled until CheckAllVariables returns true.
                btnTest.IsEnabled = CheckAllVariables();
                
            }
            
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            popTest.IsOpen = false;
        }       

		private void FillTable()
        {
            GridColumnDetails objVariableColumn = new GridColumnDetails();
            objVariableColumn.Frozen = false;
            objVariableColumn.Width = 120;
            objVariableColumn.HeaderText = "Variable";
            objVariableColumn.DataType = ColumnDataType.String;
            objVariableColumn.ColumnType = GridColumnType.FTextBox;
            objVariableColumn.Name = "Variable";
            // The Variable column is read-only and shows IdNamePair.Name. Values are typed into the ID
            // column.
            objVariableColumn.DataPropertyname = "Name";
            objVariableColumn.ReadOnly = true ;
            table.AddColumnToGrid(objVariableColumn);
           

             GridColumnDetails objValueColumn = new GridColumnDetails();
            objValueColumn.Frozen = false;
            objValueColumn.Width = 120;
            objValueColumn.HeaderText = "Value";
            objValueColumn.DataType = ColumnDataType.Decimal;
            objValueColumn.ColumnType = GridColumnType.FTextBox;
            objValueColumn.Name = "Value";
            objValueColumn.DataPropertyname = "ID";
            table.AddColumnToGrid(objValueColumn);

            

            table.ColumnHeaderBrush = System.Windows.Media.Brushes.LightGray;
            table.RowBackColor = System.Windows.Media.Brushes.GhostWhite;
            table.ShowSerialNumber = true;
            table.RowHeaderVisible = true ;

        }

        

        /// <summary>
        /// Returns false when strVar equals the name in any row before iRowIndex, using a
        /// culture-sensitive, case-sensitive comparison; rows from iRowIndex on are not checked.
        /// </summary>
        private Boolean CheckValidations(string strVar)
        {
            Byte i = 0;
            for (i = 0; i < iRowIndex; i++)
            {
                if (string.Compare(table.GetText(i, 0).ToString(), strVar) == 0)
                {
                    return false;
                }
            }
            return true;
        }

        private Boolean CheckAllVariables()
        {
            Byte i = 0;
            Boolean bFlag = false;
            for (i = 0; i < iRowIndex; i++)
            {
                // Each pass overwrites bFlag, so the result is whether row iRowIndex-1 has a
                // non-empty name; with iRowIndex 0 it returns false.
                bFlag = (table.GetText(i, 0).ToString().Length > 0);
            }
            return bFlag;

        }

        private void setBindedObjectValue()
        {
            // Pushes the formula to the source of a Text binding by reflection, only when the
            // binding mode is Default or TwoWay.
            System.Windows.Data.BindingExpression be = this.GetBindingExpression(FFormulaControl.TextProperty);                        

            if (be != null)
            {
                if (be.ParentBinding.Mode == BindingMode.Default || be.ParentBinding.Mode == BindingMode.TwoWay)
                {
                    try
                    {  
                        System.Reflection.PropertyInfo pi;
                        // The binding path is used as one property name on DataItem; if it cannot
                        // be resolved or the set fails, the exception is swallowed and nothing is
                        // written.
                        pi = be.DataItem.GetType().GetProperty(be.ParentBinding.Path.Path);
                        // Writes txtFormula's trimmed text, so the "&" marker that Text adds is
                        // not included.
                        string strTrimmed = txtFormula.Text.Trim();
                        pi.SetValue(be.DataItem, strTrimmed, null);
                    }
                    catch { }

                }

            }
        }

        private void Grid_LostFocus(object sender, RoutedEventArgs e)
        {
            // LostFocus bubbles up from inner elements, so the value is only committed once focus
            // has left the whole control, not when it moves between its parts.
            if (this.IsKeyboardFocusWithin == false)
            {
                setBindedObjectValue(); 
            }
        }

        private void txtFormula_GotFocus(object sender, RoutedEventArgs e)
        {
            // In mode 0 the editor opens, with the test popup closed first so the two popups are
            // not shown together.
            if (m_iEnterFormula == 0)
            {
                if (popTest.IsOpen == true)
                {
                    popTest.IsOpen = false;
                }
                // The editor is refilled from m_arrVariables and the current formula each time it
                // opens.
                objUcFormula.Initialize(m_arrVariables);
                objUcFormula.txtFormula.Text = txtFormula.Text.Trim();
                objUcFormula.SetTextInFormulaEditor(txtFormula.Text);
                // popFormula holds border and border holds the editor.
                popFormula.Child = border;
                objUcFormula.Visibility = Visibility.Visible;
                border.Child = objUcFormula ;
                popFormula.IsOpen = true;
            }
        }       

        private void txtFormula_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Also opens on mouse up, since clicking a text box that already has focus raises no
            // new GotFocus.
            if (m_iEnterFormula == 0)
            {
                if (popTest.IsOpen == true)
                {
                    popTest.IsOpen = false;
                }
                objUcFormula.Initialize(m_arrVariables);
                objUcFormula.txtFormula.Text = txtFormula.Text.Trim();
                objUcFormula.SetTextInFormulaEditor(txtFormula.Text);
                popFormula.Child = border;
                objUcFormula.Visibility = Visibility.Visible;
                border.Child = objUcFormula ; 
                popFormula.IsOpen = true;
            }

             
        }

        private void txtFormula_PreviewKeyUp(object sender, KeyEventArgs e)
        {           
            if (m_iEnterFormula == 1)
            {
                // In mode 1 only F2 opens the editor; otherwise the text box is edited directly.
                if (e.Key == Key.F2)
                {
                    if (popTest.IsOpen == true)
                    {
                        popTest.IsOpen = false;
                    }
                    objUcFormula.Initialize(m_arrVariables);
                    objUcFormula.txtFormula.Text = txtFormula.Text.Trim();
                    objUcFormula.SetTextInFormulaEditor(txtFormula.Text);
                    popFormula.Child = border;
                    objUcFormula.Visibility = Visibility.Visible;
                    border.Child = objUcFormula;  
                    popFormula.IsOpen = true;
                }
            }
        }

        void objUcFormula_OnFormulaChange(object sender, EventArgs e)
        {
            // The editor passes its text as sender, and a "close" in it means close the popup.
            // Example: "a+bclose" sets txtFormula to "a+b" and closes, while "close" alone closes
            // and keeps the old formula.
            if (sender.ToString().Contains("close"))
            {
                if (sender.ToString().Replace("close", "") != string.Empty)
                {
                    txtFormula.Text = sender.ToString().Replace("close", "");
                }                 
                popFormula.IsOpen = false ;                              
            }
            else
            {
                 // Without "close", each edit is copied live into txtFormula.
                 txtFormula.Text = sender.ToString();
            }
           
            // While the popup is still open, the editor's own box is resynced with the trimmed
            // text and re-attached to the popup.
            if (popFormula.IsOpen == true)
            {
                objUcFormula.txtFormula.Text = txtFormula.Text.Trim();
                popFormula.Child = border;
                border.Child = objUcFormula;
            }
        }

        private void txtFormula_TextChanged(object sender, TextChangedEventArgs e)
        {

        }  
        }
}
