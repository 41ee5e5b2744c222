/*
 * Shows the formulas returned by RDCommon.arrangeFormula in a three-column grid of column name,
 * old formula and an editable new formula. On load, each row with a non-zero ID gets a proposed
 * new formula in which every C-prefixed number is raised by that ID. The user can edit the
 * proposal, and on OK the rows are returned through Formulas.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Focus.Common.DataStructs;
using Focus.RD.DataStructs;
using FControls;

namespace Focus.Common.UI
{
    /// <summary>
    /// Interaction logic for wndRearrangeFormula.xaml
    /// </summary>
    public partial class wndRearrangeFormula : FPopupWindow
    {
        #region Variables
        
        private IdNamePair[] m_arrFormulas = null;

        #endregion
        #region Constructor
        public wndRearrangeFormula()
        {
            InitializeComponent();
        }
        #endregion
        #region Properties

        /// <summary>
        /// Both arrays must be set before the window loads, because ActualColumns and Columns are
        /// passed to RDCommon.arrangeFormula in that order.
        /// </summary>
        public _Column[] Columns { get; set; }
        public _Column[] ActualColumns { get; set; }

        /// <summary>
        /// Filled only when OK is pressed; it stays null if the window is closed any other way.
        /// </summary>
        public IdNamePair[] Formulas
        {
            get { return m_arrFormulas; }
        }
        #endregion
        #region Events

        /// <summary>
        /// Each returned pair has the row index as its ID, the old formula from column 1 as its
        /// name and the edited new formula from column 2 as its third value.
        /// </summary>
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            m_arrFormulas = new IdNamePair[(grdFormula.ArrayDataSource as object[][]).Length];
            for (int iCount = 0; iCount < (grdFormula.ArrayDataSource as object[][]).Length; iCount++)
            {
                m_arrFormulas[iCount] = new IdNamePair(iCount , Convert.ToString(grdFormula.GetText(iCount , 1)), grdFormula.GetText(iCount, 2));
            }
            this.Close();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void FPopupWindow_Loaded(object sender, RoutedEventArgs e)
        {
            int iOldColumnID = 0, iColumnID = 0, iStart = 0;
            string strText = null, strID = null;
            // Each row supplies the column name in Tag, the old formula in Name, and in ID the
            // offset added to column references.
            IdNamePair[] arrDetails = RDCommon.arrangeFormula(this.ActualColumns, this.Columns);
            grdFormula.GridRows = arrDetails.Length;
            grdFormula.AddColumnToGrid(new GridColumnDetails() { HeaderText = "Column name", ReadOnly = true, Width = 120 });
            grdFormula.AddColumnToGrid(new GridColumnDetails() { HeaderText = "Old formula", ReadOnly = true, Width = 120 });
            grdFormula.AddColumnToGrid(new GridColumnDetails() { HeaderText = "New formula", Width = 120 });
            grdFormula.DataBind();
            if (arrDetails != null && arrDetails.Length > 0)
            {
                for (int iCount = 0; iCount < arrDetails.Length; iCount++)
                {
                    grdFormula.SetCellText(iCount, 0, Convert.ToString(arrDetails[iCount].Tag) , true);
                    grdFormula.SetCellText(iCount , 1, arrDetails[iCount].Name, true);
                    // The proposal starts as the upper-cased old formula, so rows with ID 0 are
                    // copied unchanged apart from case.
                    strText = arrDetails[iCount].Name.ToUpper();
                    if (arrDetails[iCount].ID != 0)
                    {
                        iStart = -1;
                        strID = string.Empty;
                        // Looks for a C followed by digits and replaces the digits with their
                        // value plus ID, ending a reference at the first non-digit; a C with no
                        // digits after it is left alone. With ID 2, "c3+c10" becomes "C5+C10"
                        // inside the loop and "C5+C12" after it.
                        for (int iChar = 0; iChar < strText.ToCharArray().Length; iChar++)
                        {
                            if (iStart > -1)
                            {
                                if (strText[iChar] >= '0' && strText[iChar] <= '9')
                                    strID += strText[iChar];
                                else
                                {
                                    if (!string.IsNullOrEmpty(strID) && FConvert.IsNumeric(strID))
                                    {
                                        strText = strText.Remove(iStart, iChar - iStart);
                                        strText = strText.Insert(iStart, string.Format("{0}", Convert.ToInt32(strID) + arrDetails[iCount].ID));
                                    }
                                    iStart = -1;
                                    strID = string.Empty;
                                }
                            }
                            // This is checked after the digit test, so a C right after a reference
                            // both ends that reference and starts a new one.
                            if (strText[iChar] == 'C')
                            {
                                strID = string.Empty;
                                iStart = iChar + 1;
                            }
                        }
                        // A reference at the very end of the text has no following character to
                        // end it, so it is replaced here.
                        if (iStart > -1)
                            if (!string.IsNullOrEmpty(strID) && FConvert.IsNumeric(strID))
                            {
                                strText = strText.Remove(iStart, strText.Length - iStart);
                                strText = strText.Insert(iStart, string.Format("{0}", Convert.ToInt32(strID) + arrDetails[iCount].ID));
                            }
                    }
                    grdFormula.SetCellText(iCount , 2, strText, true);
                }
            }
            grdFormula.InvalidateVisual();
        }

        #endregion
    }
}
