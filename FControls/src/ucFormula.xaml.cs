/*
 * Provides a WPF formula editor panel with three parts: a tree grid of variables grouped under
 * category rows, a formula text box, and a preview text block. The preview shows the formula with
 * each variable abbreviation replaced by its display name. Initialize turns caller-supplied field
 * descriptions into variable rows through LoadVariables, puts one header row per distinct category
 * in front of them, and binds the result to the tree. arrVars holds that combined list and is read
 * by both the preview lookup and the search filter. Double-clicking a variable, clicking an insert
 * button or releasing a key changes or reads txtFormula and then rebuilds the preview through
 * SetTextInFormulaEditor. Save and Cancel report through OnFormulaChange and then hide the panel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Focus.Common;
using Focus.Common.DataStructs;
using Focus;


namespace FControls
{
    /// <summary>
    /// Interaction logic for ucFormula.xaml
    /// </summary>
    public partial class ucFormula : Grid
    {
        // Store the variables
        Variables[] arrVars;
        public string Formula { get { return m_strFormula; } }
        bool m_bLoad = false;
        string m_strFormula;
        int m_iVoucherType;
        /// <summary>
        /// Set to true by btnAdd_Click, and nothing in this class resets it, so once set it stays
        /// true for the life of the control.
        /// </summary>
        public bool bClicked;
        #region Events

        /// <summary>
        /// Raised by Save with the formula text followed by "close", and by Cancel with "close"
        /// alone; both calls pass null as the second argument.
        /// </summary>
        public event OnFormulaTextChange OnFormulaChange;

        #endregion

        /// <summary>
        /// Starts with no field descriptions, so Initialize(null) leaves the tree empty until
        /// Initialize is called again with real descriptions.
        /// </summary>
        public ucFormula()
        {
            this.InitializeComponent();
            this.Initialize(null);

            //To Subscribe the Events
            this.tvVariables.DoubleClick += new FGrid.DoubleClickEventHandler(tvVariables_DoubleClick);
        }

        /// <summary>
        /// The formula text is set before Initialize runs, but the preview block stays empty until
        /// a key-up, an insert or an explicit SetTextInFormulaEditor call.
        /// </summary>
        public ucFormula(string strFormula)
        {
            this.InitializeComponent();
            txtFormula.Text = strFormula;
            this.Initialize(null);

            //To Subscribe the Events
            this.tvVariables.DoubleClick += new FGrid.DoubleClickEventHandler(tvVariables_DoubleClick);
        }

        /// <summary>
        /// Rebuilds arrVars from the given descriptions and rebinds the tree, so it can be called
        /// repeatedly: arrVars is replaced rather than extended, and CreateColumns clears the old
        /// columns first. A null argument gives an empty variable list.
        /// </summary>
        public void Initialize(FormulaVariables[] arrVariables)
        {
            this.tvVariables.RowSelectionMode = FGrid.SelectionMode.CellSelect;


            // Holds the category ids that already have a header row, so each category gets exactly
            // one header, placed in order of first appearance.
            List<int> lstCategory = new List<int>();
            arrVars = LoadVariables(arrVariables);

            List<Variables> lstVars = new List<Variables>();
            #region to add all the category names
            for (int i = 0; i < arrVars.Length; i++)
            {
                if (lstCategory.Where(p => p == arrVars[i].CategoryId).ToArray().Length == 0)
                {
                    // A negative id names a master: its name comes from the IdNamePair array
                    // stored in the application properties under "Masters", matched on the
                    // positive id, so category -7 uses the entry whose ID is 7. Non-negative ids
                    // use the fixed names from GetCategoryName.
                    if (arrVars[i].CategoryId < 0)
                        lstVars.Add(new Variables(-1, arrVars[i].CategoryId, ((IdNamePair[])Application.Current.Properties["Masters"]).Where(p => p.ID == -arrVars[i].CategoryId).ToArray()[0].Name, string.Empty));
                    else
                        lstVars.Add(new Variables(-1, arrVars[i].CategoryId, GetCategoryName(arrVars[i].CategoryId), string.Empty));

                    lstCategory.Add(arrVars[i].CategoryId);
                }
            }
            var existingFVars = arrVars.ToList();
            // Header rows come first, then every variable in LoadVariables order; this combined
            // array is what the search handler filters and restores.
            lstVars.AddRange(existingFVars);
            arrVars = lstVars.ToArray();
            #endregion

            this.CreateColumns();
            // The search handler rebinds with these same two column names. It finds a variable's
            // header as the row whose CategoryId is -1 and whose Id equals that variable's
            // CategoryId.
            tvVariables.ParentColumn = "CategoryId";
            tvVariables.ChildColumn = "Id";
            tvVariables.DataSource = arrVars;
        }

        private void txtFormula_TextChanged(object sender, TextChangedEventArgs e)
        {
        }

       

        /// <summary>
        /// Maps one token to the display name of the first variable whose abbreviation matches it,
        /// ignoring case, with spaces turned into underscores. With the built-in list loaded, "QTY"
        /// gives "Quantity" and "gr" gives "Gross_Amt". Returns empty for a blank token or when
        /// nothing matches, and null if the lookup throws.
        /// </summary>
        private string GetCorrespondingVariableString(string strVar)
        {
            try
            {
                if (strVar.Trim() == "")
                    return string.Empty;
                strVar = strVar.ToLower();
                string strVarRes = "";
                // If no variable set exists yet, builds one from no descriptions so that the scan
                // below has an array to search.
                if (arrVars == null) this.Initialize(null);
                var arrVar = arrVars.Where(sv => sv.Var.ToLower().CompareTo(strVar) == 0).ToArray();
                if (arrVar.Length > 0)
                {
                    strVarRes = arrVar[0].VarName;
                }

                strVarRes = strVarRes.Replace(' ', '_');
                return strVarRes;
            }
            catch (Exception ex)
            {
                General.TraceError(ex.Message);
                return null;
            }
        }


        /// <summary>
        /// Fixed header names for non-negative category ids: only 1 to 4 and 7 have names. Every
        /// other id, including 0 from the abbreviation-only mode of LoadVariables, gets an empty
        /// header name.
        /// </summary>
        private string GetCategoryName(int iCategoryId)
        {
            #region new
            switch (iCategoryId)
            {
                case 0:
                    return "";
                case 1:
                    return "Transaction";
                case 2:
                    return "Screen Fields";
                case 3:
                    return "Layout Fields";
                case 4:
                    return "Extra Fields";
                case 5:
                    return "";
                case 6:
                    return "";
                case 7:
                    return "Masters";
                case 8:
                    return "";
                case 9:
                    return "";
                case 10:
                    return "";
                default:
                    return string.Empty;

            }
            #endregion

        }

        /// <summary>
        /// Builds variable rows in one of two modes. If any description has Category 0 and a
        /// FieldOrder of 0 or more, only those entries are used, each with FieldName as its name
        /// and FieldAbbr as its abbreviation, and the built-in list is skipped. Otherwise the
        /// fifteen built-in transaction variables come first, followed by rows derived from each
        /// description's field type. Null input gives an empty array.
        /// </summary>
        private Variables[] LoadVariables(FormulaVariables[] arrExtraVariables)
        {
            List<Variables> varsList = new List<Variables>();

            Variables tmpVar = null;

            if (arrExtraVariables == null)
                return varsList.ToArray();

            
            
            var arrVar = arrExtraVariables.Where(p => p.Category == 0 && p.FieldOrder > -1).ToArray();
            if (arrVar != null && arrVar.Length > 0)
            {
                for (int i = 0; i < arrVar.Length; i++)
                {
                    tmpVar = new Variables();
                    tmpVar.CategoryId = arrVar[i].Category;
                    tmpVar.VarName = arrVar[i].FieldName;
                    tmpVar.Var = arrVar[i].FieldAbbr;
                    varsList.Add(tmpVar);        
                }
            }
            else
            {
                #region Transaction
                // Built-in transaction variables, all in category 1; the abbreviation is what gets
                // typed into the formula, and the name is what the preview shows.
                tmpVar = new Variables();
                tmpVar.CategoryId = 1;
                tmpVar.VarName = "Quantity";
                tmpVar.Var = "qty";
                varsList.Add(tmpVar);

                tmpVar = new Variables();
                tmpVar.CategoryId = 1;
                tmpVar.VarName = "Rate";
                tmpVar.Var = "rt";
                varsList.Add(tmpVar);

                tmpVar = new Variables();
                tmpVar.CategoryId = 1;
                tmpVar.VarName = "Alternate Qty";
                tmpVar.Var = "qtya";
                varsList.Add(tmpVar);

                tmpVar = new Variables();
                tmpVar.CategoryId = 1;
                tmpVar.VarName = "Gross Amt";
                tmpVar.Var = "gr";
                varsList.Add(tmpVar);

                tmpVar = new Variables();
                tmpVar.CategoryId = 1;
                tmpVar.VarName = "Stock Value";
                tmpVar.Var = "stkv";
                varsList.Add(tmpVar);

                tmpVar = new Variables();
                tmpVar.CategoryId = 1;
                tmpVar.VarName = "Account";
                tmpVar.Var = "acc";
                varsList.Add(tmpVar);

                tmpVar = new Variables();
                tmpVar.CategoryId = 1;
                tmpVar.VarName = "Account 2";
                tmpVar.Var = "acc2";
                varsList.Add(tmpVar);

                tmpVar = new Variables();
                tmpVar.CategoryId = 1;
                tmpVar.VarName = "Exchange Rate";
                tmpVar.Var = "exrt";
                varsList.Add(tmpVar);

                tmpVar = new Variables();
                tmpVar.CategoryId = 1;
                tmpVar.VarName = "Qty in base unit";
                tmpVar.Var = "qtyb";
                varsList.Add(tmpVar);

                tmpVar = new Variables();
                tmpVar.CategoryId = 1;
                tmpVar.VarName = "Currency";
                tmpVar.Var = "crn";
                varsList.Add(tmpVar);

                tmpVar = new Variables();
                tmpVar.CategoryId = 1;
                tmpVar.VarName = "Value of the tag(MasterId of the tag)";
                tmpVar.Var = "tgval()";
                varsList.Add(tmpVar);

                tmpVar = new Variables();
                tmpVar.CategoryId = 1;
                tmpVar.VarName = "Net Amount";
                tmpVar.Var = "net";
                varsList.Add(tmpVar);

                tmpVar = new Variables();
                tmpVar.CategoryId = 1;
                tmpVar.VarName = "Net Amount in original currency";
                tmpVar.Var = "neto";
                varsList.Add(tmpVar);

                tmpVar = new Variables();
                tmpVar.CategoryId = 1;
                tmpVar.VarName = "Total Quantity";
                tmpVar.Var = "tqty";
                varsList.Add(tmpVar);

                tmpVar = new Variables();
                tmpVar.CategoryId = 1;
                tmpVar.VarName = "Total Gross";
                tmpVar.Var = "tgr";
                varsList.Add(tmpVar);
                #endregion

                #region Extra Fields
                // Each description adds rows according to its field type; descriptions of any
                // other type add nothing.
                for (int i = 0; i < arrExtraVariables.Length; i++)
                {
                    // A Screen field gives two rows, one for the input and one for the calculated
                    // value. Body fields use the SB and SBO prefixes and other fields use SF and
                    // SFO, each followed by FieldOrder. For example, a body field "Discount" at
                    // order 3 becomes "Discount Input" as SB3 and "Discount Calculated Value" as
                    // SBO3.
                    if (arrExtraVariables[i].IFieldType == FieldType.Screen)
                    {
                        tmpVar = new Variables();
                        tmpVar.CategoryId = arrExtraVariables[i].Category;
                        tmpVar.VarName = arrExtraVariables[i].FieldName + " Input";
                        tmpVar.Var = (arrExtraVariables[i].Body) ? string.Format("SB{0}", arrExtraVariables[i].FieldOrder) : string.Format("SF{0}", arrExtraVariables[i].FieldOrder);
                        varsList.Add(tmpVar);

                        tmpVar = new Variables();
                        tmpVar.CategoryId = arrExtraVariables[i].Category;
                        tmpVar.VarName = arrExtraVariables[i].FieldName + " Calculated Value";
                        tmpVar.Var = (arrExtraVariables[i].Body) ? string.Format("SBO{0}", arrExtraVariables[i].FieldOrder) : string.Format("SFO{0}", arrExtraVariables[i].FieldOrder);
                        varsList.Add(tmpVar);

                    }
                    else if (arrExtraVariables[i].IFieldType == FieldType.Layout)
                    {
                        // A Layout field gives only an input row, prefixed LB for body fields and
                        // LH otherwise, then FieldOrder, so a non-body field at order 2 becomes
                        // LH2.
                        tmpVar = new Variables();
                        tmpVar.CategoryId = arrExtraVariables[i].Category;
                        tmpVar.VarName = arrExtraVariables[i].FieldName + " Input";
                        tmpVar.Var = (arrExtraVariables[i].Body) ? string.Format("LB{0}", arrExtraVariables[i].FieldOrder) : string.Format("LH{0}", arrExtraVariables[i].FieldOrder);
                        varsList.Add(tmpVar);
                    }
                    else if (arrExtraVariables[i].IFieldType == FieldType.Extra)
                    {
                        // An Extra field keeps its own abbreviation, as in the category-0 mode,
                        // but stays under its own category.
                        tmpVar = new Variables();
                        tmpVar.CategoryId = arrExtraVariables[i].Category;
                        tmpVar.VarName = arrExtraVariables[i].FieldName;
                        tmpVar.Var = arrExtraVariables[i].FieldAbbr;
                        varsList.Add(tmpVar);
                    }
                }
                #endregion
            }
            return varsList.ToArray();
        }

        /// <summary>
        /// Defines four columns. Id and CategoryId are hidden and hold the keys named as the tree's
        /// child and parent columns; Name shows VarName as the tree column, and Variable shows the
        /// abbreviation. Clearing first stops repeated Initialize calls from duplicating columns.
        /// </summary>
        private void CreateColumns()
        {
            tvVariables.Columns.Clear();

            GridColumnDetails gridColumnDetails = new GridColumnDetails();
            gridColumnDetails.Name = "Id";
            gridColumnDetails.DataPropertyname = "Id";
            gridColumnDetails.HeaderText = "Id";
            gridColumnDetails.Hidden = true;
            tvVariables.AddColumnToGrid(gridColumnDetails);

            gridColumnDetails = new GridColumnDetails();
            gridColumnDetails.Name = "Name";
            gridColumnDetails.DataPropertyname = "VarName";
            gridColumnDetails.HeaderText = "Name";
            gridColumnDetails.Width = 250;
            gridColumnDetails.TreeStructure = true;
            gridColumnDetails.ReadOnly = true;
            tvVariables.AddColumnToGrid(gridColumnDetails);

            gridColumnDetails = new GridColumnDetails();
            gridColumnDetails.Name = "Var";
            gridColumnDetails.DataPropertyname = "Var";
            gridColumnDetails.HeaderText = "Variable";
            gridColumnDetails.TreeStructure = false;
            gridColumnDetails.ReadOnly = true;
            tvVariables.AddColumnToGrid(gridColumnDetails);

            gridColumnDetails = new GridColumnDetails();
            gridColumnDetails.Name = "CategoryId";
            gridColumnDetails.DataPropertyname = "CategoryId";
            gridColumnDetails.HeaderText = "Category Id";
            gridColumnDetails.TreeStructure = false;
            gridColumnDetails.ReadOnly = true;
            gridColumnDetails.Hidden = true;
            tvVariables.AddColumnToGrid(gridColumnDetails);
        }

        /// <summary>
        /// Rebuilds the whole preview on every key release, so it follows typing and deletions.
        /// </summary>
        private void txtFormula_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            SetTextInFormulaEditor(txtFormula.Text);
        }

        /// <summary>
        /// Appends the double-clicked row's abbreviation at the end of the formula, not at the
        /// caret, and then refreshes the preview; row index 0 is ignored.
        /// </summary>
        void tvVariables_DoubleClick(object Sndr, FGrid.DoubleClickEventArgs e)
        {
            try
            {
                if (e.RowIndex > 0)
                {
                    // The abbreviation is wrapped in parentheses and then cut back out between the
                    // first '(' and the first ')': "qty" becomes "(qty)" and yields "qty" again.
                    string clickText = "(" + tvVariables.GetText(e.RowIndex, "Var").ToString() + ")";

                    //This is useful to extract the Text
                    int fstBktPos = 0, scdBktPos = 0;
                    fstBktPos = clickText.ToString().IndexOf('(');
                    scdBktPos = clickText.ToString().IndexOf(')');
                    string breakTagName = clickText.ToString().Substring(fstBktPos + 1, scdBktPos - fstBktPos - 1);

                    if (txtFormula.Text.Length == 0)
                    {
                        txtFormula.Text = breakTagName;
                    }
                    else
                    {
                        // Inserting at Length appends, which matches what the empty-text branch
                        // does when the box is empty.
                        txtFormula.Text = txtFormula.Text.Insert(txtFormula.Text.Length, breakTagName);
                    }

                    // The preview is rebuilt from the full formula, not only from the inserted
                    // token.
                    SetTextInFormulaEditor(txtFormula.Text.Length == 0 ? breakTagName : txtFormula.Text);
                }
            }
            catch(Exception ex)
            {
                General.TraceError(ex.Message);
            }
        }

        /// <summary>
        /// Appends the clicked button's Content text, so this one handler serves every button wired
        /// to it. A button whose Content is "+" turns "qty" into "qty+".
        /// </summary>
        private void btnAdd_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                bClicked = true;
                var v = ((Button)sender).Content.ToString();
                var txtCur = txtFormula.Text + v;
                txtFormula.Text = txtCur;
                SetTextInFormulaEditor(txtFormula.Text.Length == 0 ? v : txtFormula.Text);
            }
            catch (Exception ex)
            {
                General.TraceError(ex.Message);
            }
        }

        private void btnItemDateDiff_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                // Unlike the append handlers, this one and the next three replace the whole
                // formula with the button's Tag text and leave the preview as it is.
                txtFormula.Text = btnItemDateDiff.Tag.ToString();
            }
            catch (Exception ex)
            {
                General.TraceError(ex.Message);
            }
        }

        private void btnItemCond_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                txtFormula.Text = btnItemCond.Tag.ToString();
            }
            catch (Exception ex)
            {
                General.TraceError(ex.Message);
            }
        }

        private void btnItemMin_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                txtFormula.Text = btnItemMin.Tag.ToString(); 
            }
            catch (Exception ex)
            {
                General.TraceError(ex.Message);
            }
        }

        private void btnItemMax_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                txtFormula.Text = btnItemMax.Tag.ToString();
            }
            catch (Exception ex)
            {
                General.TraceError(ex.Message);
            }
        }

        /// <summary>
        /// Sends the formula with "close" appended, so "qty*rt" arrives as "qty*rtclose". An empty
        /// formula sends just "close", the same text Cancel sends.
        /// </summary>
        private void btnSave_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (OnFormulaChange != null)
            {
                OnFormulaChange.Invoke(txtFormula.Text + "close", null);
            }
            // Hidden keeps the panel's layout space, while Cancel's Collapsed gives that space up.
            this.Visibility = Visibility.Hidden;
        }

        private void btnCancel_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (OnFormulaChange != null)
            {
                // Subscribers get only "close", with no formula text.
                OnFormulaChange.Invoke("close", null);
            }
            this.Visibility = Visibility.Collapsed; 
        }

        /// <summary>
        /// Enables Visual Analysis of texts within 'formula editor'
        /// </summary>
        public void SetTextInFormulaEditor(string strSetText)
        {
            try
            {
                // Clears both the preview and the token buffer. The text is then split into tokens
                // at the separator characters tested below. Each token is shown as its variable
                // display name if one matches, or as typed otherwise, and each separator is copied
                // through unchanged.
                string strTempVar = txtbFormulaEditor.Text = string.Empty;

                for (int letter = 0; letter < strSetText.Length; letter++)  ////Get the String Values in txtFormula
                {
                    string strLetter = strSetText[letter].ToString();
                    // A separator ends the current token. Letters, digits, '.' and '_' are not
                    // separators, so "1.5" or "SB3" stays one token.
                    if (strLetter.Contains("+") ||
                        strLetter.Contains("!") ||
                        strLetter.Contains("@") ||
                        strLetter.Contains("]") ||
                        strLetter.Contains("|") ||
                        strLetter.Contains("\\") ||
                        strLetter.Contains("<") ||
                        strLetter.Contains(">") ||
                        strLetter.Contains("=") ||
                        strLetter.Contains("$") ||
                        strLetter.Contains("^") ||
                        strLetter.Contains(";") ||
                        strLetter.Contains("-") ||
                        strLetter.Contains("/") ||
                        strLetter.Contains("*") ||
                        strLetter.Contains("?") ||
                        strLetter.Contains("~") ||
                        strLetter.Contains("&") ||
                        strLetter.Contains("%") ||
                        strLetter.Contains("(") ||
                        strLetter.Contains(")") ||
                        strLetter.Contains(","))
                    {
                        // An empty lookup result means no variable matched, so the raw token is
                        // kept.
                        if (GetCorrespondingVariableString(strTempVar) == "")
                        {
                            txtbFormulaEditor.Text += strTempVar;
                        }
                        else
                        {
                            txtbFormulaEditor.Text += GetCorrespondingVariableString(strTempVar);
                        }

                        txtbFormulaEditor.Text += strLetter;
                        strTempVar = "";
                    }
                    else
                    {
                        // Trim turns a whitespace character into an empty string, so whitespace is
                        // dropped from the preview: "qty * rt" shows as "Quantity*Rate".
                        strTempVar = strTempVar + strLetter.Trim();
                    }
                }
                // The last token has no separator after it, so it is flushed here after the loop.
                if (GetCorrespondingVariableString(strTempVar) == "")
                {
                    txtbFormulaEditor.Text += strTempVar;
                }
                else
                {
                    txtbFormulaEditor.Text += GetCorrespondingVariableString(strTempVar);
                }
            }
            catch (Exception ex)
            {
                General.TraceError(ex.Message);
            }

        }

        /// <summary>
        /// Filters the tree to variables whose name or abbreviation contains the search text,
        /// ignoring case. Each match's category header is kept so the tree can still nest the
        /// match. An empty box restores the full arrVars, and no match leaves the tree with no
        /// data.
        /// </summary>
        private void txtSearchVariable_SelectionChanged(object sender, RoutedEventArgs e)
        {
            int i = 0;
            int j = 0;
            string sVariableName = string.Empty;
            List<Variables> lstVars = new List<Variables>();
            List<Variables> lstPVars = new List<Variables>();
            Variables v = null;
            Variables vp = null;


            sVariableName = txtSearchVar.Text.ToLower();
            if (txtSearchVar.Text.Length > 0)
            {
                for (i = 0; i < this.arrVars.Length; i++)
                {
                    if (arrVars[i].VarName.ToLower().Contains(sVariableName) ||
                        arrVars[i].Var.ToLower().Contains(sVariableName)
                        )
                    {
                        vp = arrVars[i];
                        v = null;
                        // Looks for the match's header: the first row whose CategoryId is -1 and
                        // whose Id equals the match's CategoryId.
                        for (j = 0; j < this.arrVars.Length; j++)
                        {
                            if (arrVars[j].CategoryId == -1 && arrVars[j].Id == vp.CategoryId)
                            {
                                v = arrVars[j];
                                break;
                            }
                        }
                        if (v != null)
                        {
                            for (j = 0; j < lstPVars.Count; j++)
                            {
                                if (lstPVars[j].Id == v.Id)
                                {
                                    break;
                                }
                            }
                            // j reaches Count only when no collected header has the same Id, so
                            // each header is added once; a header already taken as a match itself
                            // is not added again.
                            if (j >= lstPVars.Count && !lstVars.Contains(v))
                            {
                                lstPVars.Add(v);
                            }
                        }
                        lstVars.Add(vp);
                    }
                }

                if (lstVars.Count > 0)
                {
                    tvVariables.DataSource = null;
                    tvVariables.ParentColumn = "CategoryId";
                    tvVariables.ChildColumn = "Id";
                    if (lstPVars.Count > 0)
                    {
                        // Headers go before all matched variables, in the order their categories
                        // were first matched.
                        lstVars.InsertRange(0, lstPVars);
                    }
                    tvVariables.DataSource = lstVars.ToArray();
                }
                else
                {
                    tvVariables.DataSource = null;
                    return;
                }


            }
            else
            {
                tvVariables.DataSource = null;
                tvVariables.DataSource = arrVars;
            }
        }
    }
}
