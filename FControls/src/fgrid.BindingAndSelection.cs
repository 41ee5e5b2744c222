/*
 * Binds record sources into the grid's cell array m_arrData, reads values back out of it, and
 * tracks which rows are selected. A source can be an object array of records (m_objDataSource),
 * whose fields are read through generalMethods.GetEnumarateClass, or a jagged array
 * (m_arrDataSorce). Row 0 of m_arrData holds per-column holder objects, and records start at row
 * 1, so every read shifts the row index by one. When RowHeaderVisible is true, grid column indexes
 * are one higher than caller column indexes. Selection lives in the delimited string
 * m_strSelectedRow, and each change ends with InvalidateVisual so the grid redraws.
 */
using System;
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.ComponentModel;
using System.Windows.Data;
using Focus.Common.DataStructs;
using System.Windows.Baml2006;
using System.Windows.Markup;
using System.Linq;
using FocusWpfControls;

namespace FControls
{
    public partial class FGrid : Grid
    {
        #region Variable Declaration

        /// <summary>
        /// Resolves the name through GetColumnIndex and reads the stored total straight from the
        /// totals grid's Tag. Unlike the int overload, it has no range check and no ShowTotal
        /// check.
        /// </summary>
        public double GetTotal(string ColumnName)
        {
            int iColumnIndex = GetColumnIndex(ColumnName);
            // Totals slots include the row header slot, so the index moves up by one when the
            // header is shown. For example, column 2 with the header visible reads slot 3.
            return Convert.ToDouble(grdCalculateTotal.dblStoreNumericValue[RowHeaderVisible ? iColumnIndex + 1 : iColumnIndex].Tag);

        }

        /// <summary>
        /// Description: This property get total of grid numeric column.
        /// Where column index
        /// </summary>
        public double GetTotal(int ColumnIndex)
        {

            // An index outside the column list yields 0 instead of touching the totals array.
            if (ColumnIndex < 0 || ColumnIndex >= Columns.Count)
            {
                return 0;
            }

            // Only columns flagged ShowTotal have a total to read. Any other column reports 0, so
            // 0 can mean either "no total" or "total is zero".
            if (Columns[ColumnIndex].ShowTotal)
            {
                return Convert.ToDouble(grdCalculateTotal.dblStoreNumericValue[RowHeaderVisible ? ColumnIndex + 1 : ColumnIndex].Tag);
            }

            return 0;

        }

        /// <summary>
        /// Each GetMandatoryValues overload resolves a column name to its index, if one is given,
        /// and forwards to the matching GetMandatoryValue overload. The overloads differ only in
        /// how the column and the mandatory column are named.
        /// </summary>
        public object GetMandatoryValues(string ColumnName, string MandatoryColumnName)
        {

            int iColIndex = GetColumnIndex(ColumnName);
            return GetMandatoryValue(iColIndex, MandatoryColumnName);
        }

        /// <summary>
        /// Row index and the optional iLastId, which defaults to 0, are passed through unchanged
        /// with the resolved column index.
        /// </summary>
        public object GetMandatoryValues(string strColumn, int iRowIndex, string strMandatoryColumn, int iLastId = 0)
        {
            int iIndex = GetColumnIndex(strColumn);
            return GetMandatoryValue(iIndex, iRowIndex, strMandatoryColumn, iLastId);
        }

        public object GetMandatoryValues(int iColumnIndex, string MandatoryColumnName)
        {
            return GetMandatoryValue(iColumnIndex, MandatoryColumnName);
        }
        /// <summary>
        /// When the mandatory column is given by index, null is passed in place of its name.
        /// </summary>
        public object GetMandatoryValues(string ColumnName, int iMandatoryColIndex)
        {
            int iColIndex = GetColumnIndex(ColumnName);
            return GetMandatoryValue(iColIndex, null, iMandatoryColIndex);

        }

        /// <summary>
        /// Same as the name-based overload above, but the grid column is already an index.
        /// </summary>
        public object GetMandatoryValues(int iColumnIndex, int iMandatoryColIndex)
        {
            return GetMandatoryValue(iColumnIndex, null, iMandatoryColIndex);
        }

        /// <summary>
        /// Description: This Method returns one row.
        /// Row full record is return.
        /// </summary>

        public object[] GetArrayData(int iRow)
        {
            try
            {
                // A row is returned only while a jagged-array source is set. Otherwise the method
                // falls through and returns null.
                if (this.m_arrDataSorce != null)
                {
                    // The copy holds m_iGrColumns cells, which may differ from the width of the
                    // bound row.
                    object[] objData = new object[m_iGrColumns];
                    for (int i = 0; i < m_iGrColumns; i++)
                    {
                        // iRow is zero-based over records. Adding one skips the holder row 0, so
                        // record 0 is read from m_arrData[1].
                        objData[i] = this.m_arrData[iRow + 1][i];

                    }
                    return objData;
                }
            }
            catch (Exception ex)
            {

                // Any failure, such as a row past the end of the array, is only traced, and the
                // caller gets null.
                General.TraceError(ex.Message);
            }
            return null;
        }



        #endregion


        /// <summary>
        /// Returns a horizontal offset by adding up entries of m_arrColumnWidth. Without blnCheck
        /// the sum stops before the column, giving its left edge. With blnCheck it includes the
        /// column, giving its right edge. For example, widths 40, 100 and 80 at index 1 give 40 and
        /// 140.
        /// </summary>
        protected double getColumnLocation(int iColIndex, bool blnCheck = false)
        {
            double dLocation = 0;
            if (blnCheck)
            {
                for (int iCol = 0; iCol <= iColIndex; iCol++)
                {
                    dLocation += m_arrColumnWidth[iCol];
                }

            }
            else
            {
                // Index 0 gives 0, because the loop body never runs.
                for (int iCol = 0; iCol < iColIndex; iCol++)
                {
                    dLocation += m_arrColumnWidth[iCol];
                }

            }
            return dLocation;

        }

        /// <summary>
        /// Description : This method create and draw the grid on canvas
        /// </summary>
        public void DataBind()
        {
            // Public entry point that hands all of the work to BindDataGrid.
            BindDataGrid();

        }

        /// <summary>
        /// With blnCheck true, objSource is stored as the record source and its fields are mapped
        /// into m_arrData. With false, the previously set jagged array m_arrDataSorce is bound and
        /// objSource is ignored. Both paths end by refreshing totals and redrawing.
        /// </summary>
        public void BindGrid(object[] objSource,bool blnCheck)
        {

            // The object path first sizes the cell array, then places the control holders for row
            // 0, and finally copies each record's field values into rows 1 and up.
            if (blnCheck)
            {
                m_objDataSource = objSource;
                object[] objData = m_objDataSource;
                #region DataSource Binding

                // The column count comes from the fields of the first record, so objData must hold
                // at least one element and the first one must not be null.
                int iFieldCount = generalMethods.GetEnumarateClass(objData[0]).Length;
                // The array is rebuilt only when the records have more fields than the current
                // width. For example, 5 fields with the row header shown give a width of 6. The
                // array has GridRows plus one rows, counting the holder row.
                if (m_iBindingColumns < iFieldCount)
                {
                    m_iBindingColumns = iFieldCount;
                    if (RowHeaderVisible)
                    {
                        m_iBindingColumns++;
                    }
                    m_arrData = new object[GridRows + 1][];
                    for (int i = 0; i < GridRows + 1; i++)
                    {
                        m_arrData[i] = new object[m_iBindingColumns];

                    }
                }

                else
                {
                    // When the width is already large enough, the existing array is kept and
                    // cleared through Clear, so no values from the last binding remain.
                    Clear();
                }

                // Null records are skipped, so their grid row keeps whatever the reset left there.
                for (int iRecord = 0; iRecord < objData.Length; iRecord++)
                {

                    if (objData[iRecord] != null)
                    {
                        // The fields are read again for every record, and their order must match
                        // the first record, because m_arrMapping is built from that first record.
                        ClassFieldInfo[] classField = generalMethods.GetEnumarateClass(objData[iRecord]);

                        // Mapping and holder placement happen once, on the first non-null record
                        // at index 0. m_arrMapping[k] gives the grid column for field k, and -1
                        // marks a field that is not shown.
                        if (iRecord == 0)
                        {
                            MappingColumn(false, classField, "");
                            // For each combo column that some field maps to, a fresh ComboData is
                            // placed in every record row. Each row gets its own display and value,
                            // while row 1's holder also carries the shared ComboBox.
                            foreach (StoreComboColumns objcol in m_arrComboColumnList)
                            {
                                for (int k = 0; k < classField.Length; k++)
                                    if (objcol.iColIndex == m_arrMapping[k])
                                    {
                                        // These writes cover rows 1 to objData.Length, so the
                                        // source may hold at most GridRows records for them to
                                        // stay inside the array.
                                        for (int m = 0; m < objData.Length; m++)
                                        {
                                            ComboData objComboData = new ComboData();

                                            // Only the first holder gets the control, and that
                                            // holder lands in row 1. Later code always reads the
                                            // ComboBox from m_arrData[1]. Row 0 ends up holding
                                            // the last holder created.
                                            if (m == 0)
                                            {
                                                objComboData.CmbControl = objcol.cmb;
                                            }
                                            // After the break, the column is done and the next
                                            // combo column is checked.
                                            m_arrData[0][objcol.iColIndex] = objComboData;
                                            m_arrData[m + 1][objcol.iColIndex] = objComboData;

                                        }
                                        break;
                                    }


                            }
                            // Option columns follow the same pattern. Row 1's OptionData carries
                            // the FOptionControl and the DisplayPropertyName that the value pass
                            // reads later.
                            foreach (StoreOptionControls objcol in m_arrOptionColumnList)
                            {
                                for (int k = 0; k < classField.Length; k++)
                                    if (objcol.iColIndex == m_arrMapping[k])
                                    {
                                        for (int m = 0; m < objData.Length; m++)
                                        {
                                            OptionData objOptionData = new OptionData();

                                            if (m == 0)
                                            {
                                                objOptionData.CtrlOption = objcol.optControl;
                                                objOptionData.DisplayPropertyName = objcol.DisplayPropertyName;
                                            }
                                            m_arrData[0][objcol.iColIndex] = objOptionData;
                                            m_arrData[m + 1][objcol.iColIndex] = objOptionData;

                                        }
                                        break;
                                    }


                            }
                            // Document columns get empty DocumentData holders in every row. The
                            // value pass later fills in their FileName.
                            foreach (StoreDOcumentControls control in m_arrDocumentColumnList)
                            {
                                for (int iColdIndex = 0; iColdIndex < classField.Length; iColdIndex++)
                                {
                                    if (control.iColindex == m_arrMapping[iColdIndex])
                                    {
                                        for (int iCount = 0; iCount < objData.Length; iCount++)
                                        {
                                            DocumentData objDocumentData = new DocumentData();
                                            m_arrData[0][control.iColindex] = objDocumentData;
                                            m_arrData[iCount + 1][control.iColindex] = objDocumentData;
                                        }
                                        break;
                                    }
                                }

                            }
                            // Date and time picker columns get fresh holders in the same way. The
                            // value pass handles only combo, document and option holders, so a
                            // mapped non-null value in these columns replaces the holder with the
                            // raw value.
                            foreach (DateTimePickerData control in m_arrDateTimePicker)
                            {
                                for (int iColdIndex = 0; iColdIndex < classField.Length; iColdIndex++)
                                {
                                    if (control.iColIndex == m_arrMapping[iColdIndex])
                                    {
                                        for (int iCount = 0; iCount < objData.Length; iCount++)
                                        {
                                            DateTimePickerData objDocumentData = new DateTimePickerData();
                                            m_arrData[0][control.iColIndex] = objDocumentData;
                                            m_arrData[iCount + 1][control.iColIndex] = objDocumentData;
                                        }
                                        break;
                                    }
                                }

                            }
                            foreach (TimePickerData control in m_arrTimePicker)
                            {
                                for (int iColdIndex = 0; iColdIndex < classField.Length; iColdIndex++)
                                {
                                    if (control.iColIndex == m_arrMapping[iColdIndex])
                                    {
                                        for (int iCount = 0; iCount < objData.Length; iCount++)
                                        {
                                            TimePickerData objDocumentData = new TimePickerData();
                                            m_arrData[0][control.iColIndex] = objDocumentData;
                                            m_arrData[iCount + 1][control.iColIndex] = objDocumentData;
                                        }
                                        break;
                                    }
                                }

                            }
                        }



                        // Value pass: each field is written into the grid column its mapping
                        // names, in the current record's row.
                        for (int j1 = 0; j1 < classField.Length; j1++)
                        {
                            if (classField[j1] != null)
                            {
                                // Unmapped fields, marked -1, are skipped.
                                if (m_arrMapping[j1] != -1)
                                {
                                    // A null field value leaves the cell as it is, whether that is
                                    // a holder or the cleared state. A mapping beyond the row
                                    // width is also skipped.
                                    if (classField[j1].fldValue != null && m_arrMapping[j1] < m_arrData[iRecord + 1].Length)
                                    {
                                        // When the cell already holds something, such as a holder
                                        // placed above, the holder's type picks how the value is
                                        // stored. An empty cell takes the raw value below.
                                        if (IsNotNullOrEmpty(m_arrData[iRecord + 1][m_arrMapping[j1]]))
                                        {

                                            if (m_arrData[iRecord + 1][m_arrMapping[j1]].GetType() == typeof(ComboData))
                                            {
                                                ComboData objComboData = (ComboData)m_arrData[iRecord + 1][m_arrMapping[j1]];
                                                // The shared ComboBox is used as a lookup. Setting
                                                // SelectedValue to the field text and reading Text
                                                // back turns a stored value into its display text.
                                                System.Windows.Controls.ComboBox cmb = ((ComboData)m_arrData[1][m_arrMapping[j1]]).CmbControl;
                                                cmb.SelectedValue = classField[j1].fldValue.ToString();

                                                // A value that the combo's items do not contain
                                                // leaves SelectedValue null. The raw text is then
                                                // used as both display and value.
                                                if (cmb.SelectedValue != null)
                                                {
                                                    objComboData.strDisplayMember = cmb.Text;
                                                    objComboData.objValueMember = cmb.SelectedValue;
                                                    this.m_arrData[iRecord + 1][m_arrMapping[j1]] = objComboData;
                                                }
                                                else
                                                {
                                                    objComboData.strDisplayMember = classField[j1].fldValue.ToString();
                                                    objComboData.objValueMember = classField[j1].fldValue.ToString();
                                                    this.m_arrData[iRecord + 1][m_arrMapping[j1]] = objComboData;
                                                }

                                            }

                                            else if (m_arrData[iRecord + 1][m_arrMapping[j1]].GetType() == typeof(DocumentData))
                                            {
                                                DocumentData objDocument = (DocumentData)m_arrData[iRecord + 1][m_arrMapping[j1]];
                                                objDocument.FileName = classField[j1].fldValue.ToString();
                                                this.m_arrData[iRecord + 1][m_arrMapping[j1]] = objDocument;
                                            }

                                            else if (m_arrData[iRecord + 1][m_arrMapping[j1]].GetType() == typeof(OptionData))
                                            {
                                                OptionData objOptionData = (OptionData)m_arrData[iRecord + 1][m_arrMapping[j1]];
                                                int iMapIndex = -1;
                                                // An option column with a DisplayPropertyName reads
                                                // its display text from another field of the same
                                                // record. MappingColumn in lookup mode returns that
                                                // field's index.
                                                if (((OptionData)m_arrData[1][m_arrMapping[j1]]).DisplayPropertyName != null && ((OptionData)m_arrData[1][m_arrMapping[j1]]).DisplayPropertyName != string.Empty)
                                                {
                                                    iMapIndex = MappingColumn(true,classField, ((OptionData)m_arrData[1][m_arrMapping[j1]]).DisplayPropertyName);
                                                    // The display field of this record is read here,
                                                    // so each row shows the text of its own record.
                                                    objOptionData.strDisplayMember = Convert.ToString(classField[iMapIndex].fldValue);
                                                    objOptionData.objPrimaryMember = classField[j1].fldValue;
                                                    this.m_arrData[iRecord + 1][m_arrMapping[j1]] = objOptionData;
                                                }
                                                else
                                                {
                                                    // Without a display property, the FOptionControl
                                                    // resolves the id. Convert.ToInt32 throws on a value
                                                    // that is not numeric, and here there is no catch
                                                    // around it.
                                                    FOptionControl oCOptionControl = ((OptionData)m_arrData[1][m_arrMapping[j1]]).CtrlOption;
                                                    oCOptionControl.SelectedID = Convert.ToInt32(classField[j1].fldValue);
                                                    // An id the control cannot select reads back as -1,
                                                    // and the raw text is kept instead.
                                                    if (oCOptionControl.SelectedID != -1)
                                                    {

                                                        objOptionData.strDisplayMember = oCOptionControl.Text;
                                                        objOptionData.objPrimaryMember = oCOptionControl.SelectedID;
                                                        this.m_arrData[iRecord + 1][m_arrMapping[j1]] = objOptionData;
                                                    }
                                                    else
                                                    {

                                                        // Both members keep the raw value as a string, so
                                                        // objPrimaryMember is a string here and the selected
                                                        // int id in the branch above.
                                                        objOptionData.strDisplayMember = classField[j1].fldValue.ToString();
                                                        objOptionData.objPrimaryMember = classField[j1].fldValue.ToString();
                                                        this.m_arrData[iRecord + 1][m_arrMapping[j1]] = objOptionData;
                                                    }
                                                }

                                            }
                                            else
                                            {

                                                // A holder of any other type is replaced by the
                                                // field value itself, not its text.
                                                this.m_arrData[iRecord + 1][m_arrMapping[j1]] = classField[j1].fldValue;
                                            }
                                        }
                                        else
                                        {

                                            // Empty cells store the raw field object, so numbers
                                            // and dates keep their type in this path.
                                            this.m_arrData[iRecord + 1][m_arrMapping[j1]] = classField[j1].fldValue;
                                        }

                                    }
                                }


                            }
                        }
                    }

                }
                #endregion
            }

            else
            {

                #region Two Dimensional Array Binding
                // The jagged path neither resizes nor clears m_arrData. It writes into the
                // existing array, and every source row is taken to be as wide as row 0.
                int iRows, iColumns = 0;
                iRows = m_arrDataSorce.GetLength(0);
                iColumns = m_arrDataSorce[0].Length;
                // The value pass assumes the array has room for iRows plus one rows.
                for (int iRecord = 0; iRecord < iRows; iRecord++)
                {
                    if (iRecord == 0)
                    {
                        MappingColumn(false,null,"");
                        // Here a holder column index is compared directly with source column
                        // positions 0 to iColumns minus 1. Only combo, option and document holders
                        // are placed in this path.
                        foreach (StoreComboColumns objcol in m_arrComboColumnList)
                        {
                            for (int k = 0; k < iColumns; k++)
                                if (objcol.iColIndex == k)
                                {
                                    for (int m = 0; m < iRows; m++)
                                    {
                                        ComboData objComboData = new ComboData();

                                        if (m == 0)
                                        {
                                            objComboData.CmbControl = objcol.cmb;
                                        }
                                        m_arrData[0][objcol.iColIndex] = objComboData;
                                        m_arrData[m + 1][objcol.iColIndex] = objComboData;

                                    }
                                    break;
                                }


                        }
                        foreach (StoreOptionControls objcol in m_arrOptionColumnList)
                        {
                            for (int k = 0; k < iColumns; k++)
                                if (objcol.iColIndex == k)
                                {
                                    for (int m = 0; m < iRows; m++)
                                    {
                                        OptionData objOptionData = new OptionData();
                                        if (m == 0)
                                        {
                                            objOptionData.CtrlOption = objcol.optControl;
                                            objOptionData.DisplayPropertyName = objcol.DisplayPropertyName;
                                        }
                                        m_arrData[0][objcol.iColIndex] = objOptionData;
                                        m_arrData[m + 1][objcol.iColIndex] = objOptionData;

                                    }
                                    break;
                                }


                        }
                        foreach (StoreDOcumentControls control in m_arrDocumentColumnList)
                        {
                            for (int iColdIndex = 0; iColdIndex < iColumns; iColdIndex++)
                            {
                                if (control.iColindex == iColdIndex)
                                {
                                    for (int iCount = 0; iCount < iRows; iCount++)
                                    {
                                        DocumentData objDocumentData = new DocumentData();
                                        m_arrData[0][control.iColindex] = objDocumentData;
                                        m_arrData[iCount + 1][control.iColindex] = objDocumentData;
                                    }
                                    break;
                                }
                            }

                        }
                    }
                    
                    
                    // In this path the mapping runs the other way. Grid column i, shifted past the
                    // row header when it is visible, takes its value from source column
                    // m_arrMapping[i].
                    for (int i = 0; i < iColumns; i++)
                    {
                        if (m_arrMapping[i] != -1)
                        {
                            // Null source cells are skipped, so the grid cell keeps its prior
                            // content.
                            if (m_arrDataSorce[iRecord][m_arrMapping[i]] != null)
                            {
                                int iIndex = -1;
                                if (RowHeaderVisible)
                                {
                                    iIndex = i + 1;
                                }
                                else
                                {
                                    iIndex = i;
                                }

                                // Holder cells are filled through their controls, much as in the
                                // object path. Plain cells get text.
                                if (IsNotNullOrEmpty(m_arrData[iRecord + 1][iIndex]))
                                {

                                    if (m_arrData[iRecord + 1][iIndex].GetType() == typeof(ComboData))
                                    {
                                        ComboData objComboData = (ComboData)m_arrData[iRecord + 1][iIndex];
                                        // The lookup control again comes from row 1's holder, the
                                        // one created first.
                                        System.Windows.Controls.ComboBox cmb = ((ComboData)m_arrData[1][iIndex]).CmbControl;
                                        cmb.SelectedValue = m_arrDataSorce[iRecord][m_arrMapping[i]];
                                        if (cmb.SelectedValue != null)
                                        {
                                            objComboData.strDisplayMember = cmb.Text;
                                            objComboData.objValueMember = cmb.SelectedValue;
                                            this.m_arrData[iRecord + 1][iIndex] = objComboData;
                                        }
                                        else
                                        {
                                            // Unmatched combo values fall back to their text for
                                            // both members.
                                            objComboData.strDisplayMember = m_arrDataSorce[iRecord][m_arrMapping[i]].ToString();
                                            objComboData.objValueMember = m_arrDataSorce[iRecord][m_arrMapping[i]].ToString();
                                            this.m_arrData[iRecord + 1][iIndex] = objComboData;
                                        }

                                    }
                                    else if (m_arrData[iRecord + 1][iIndex].GetType() == typeof(DocumentData))
                                    {
                                        DocumentData objDocument = (DocumentData)m_arrData[iRecord + 1][iIndex];
                                        objDocument.FileName = m_arrDataSorce[iRecord][m_arrMapping[i]].ToString();
                                        this.m_arrData[iRecord + 1][iIndex] = objDocument;
                                    }
                                    else if (m_arrData[iRecord + 1][iIndex].GetType() == typeof(OptionData))
                                    {
                                        OptionData objOptionData = (OptionData)m_arrData[iRecord + 1][iIndex];
                                        FOptionControl oCOptionControl = ((OptionData)m_arrData[1][iIndex]).CtrlOption;
                                        // The control's SelectedID is set from the source value
                                        // before it is tested. A value that is not an int gives
                                        // -1, which falls back to raw text.
                                        try
                                        {
                                            oCOptionControl.SelectedID = Convert.ToInt32(m_arrDataSorce[iRecord][m_arrMapping[i]]);
                                        }
                                        catch (Exception ex)
                                        {
                                            General.TraceError(ex.Message);
                                            oCOptionControl.SelectedID = -1;
                                        }
                                        if (oCOptionControl.SelectedID != -1)
                                        {

                                            objOptionData.strDisplayMember = oCOptionControl.Text;
                                            objOptionData.objPrimaryMember = oCOptionControl.SelectedID;
                                            this.m_arrData[iRecord + 1][iIndex] = objOptionData;
                                        }
                                        else
                                        {

                                            objOptionData.strDisplayMember = m_arrDataSorce[iRecord][m_arrMapping[i]].ToString();
                                            objOptionData.objPrimaryMember = m_arrDataSorce[iRecord][m_arrMapping[i]].ToString();
                                            this.m_arrData[iRecord + 1][iIndex] = objOptionData;
                                        }

                                    }

                                    else
                                    {
                                        // Unlike the object path, every plain value is stored as
                                        // its ToString() text, so numbers bound this way become
                                        // strings.
                                        this.m_arrData[iRecord + 1][iIndex] = m_arrDataSorce[iRecord][m_arrMapping[i]].ToString();
                                    }

                                }
                                else
                                {
                                    // Same text conversion for cells that held nothing yet.
                                    this.m_arrData[iRecord + 1][iIndex] = m_arrDataSorce[iRecord][m_arrMapping[i]].ToString();
                                }

                            }
                        }
                    }
                }
                #endregion
            }
            // Column totals are recomputed only when the calculate grid is turned on. Then the
            // control redraws with the new data.
            if (m_bShowCalculateGrid)
            {
                AddNumericTotal();
            }
            InvalidateVisual();

        }

        /// <summary>
        /// Rebinds from the source already stored, without taking a new one. Used after a column's
        /// lookup source changes. The object path delegates holder placement and value copying to
        /// FillControlClassToArray and SetDataSourceValueToArray.
        /// </summary>
        public void BindGrid(bool blnCheck)
        {
            if (blnCheck)
            {
                object[] objData = m_objDataSource;
                // m_objDataSource must already be set and its first element must not be null. The
                // array is widened under the same rule as BindGrid(object[], bool), but nothing is
                // cleared when the width already fits.
                int iFieldCount = generalMethods.GetEnumarateClass(objData[0]).Length;
                if (m_iBindingColumns < iFieldCount)
                {
                    m_iBindingColumns = iFieldCount;
                    if (RowHeaderVisible)
                    {
                        m_iBindingColumns++;
                    }
                    m_arrData = new object[GridRows + 1][];
                    for (int i = 0; i < GridRows + 1; i++)
                    {
                        m_arrData[i] = new object[m_iBindingColumns];
                    }
                }

                // Mapping and holders are set up on the first record. Every non-null record then
                // passes through SetDataSourceValueToArray with its own row index.
                for (int iRecord = 0; iRecord < objData.Length; iRecord++)
                {
                    if (objData[iRecord] != null)
                    {
                        ClassFieldInfo[] classField = generalMethods.GetEnumarateClass(objData[iRecord]);
                        if (iRecord == 0)
                        {
                            MappingColumn(false, classField, "");
                            FillControlClassToArray(objData, classField, 0, 0);
                        }
                        SetDataSourceValueToArray(blnCheck, classField, iRecord, 0);
                    }
                }
            }
            else
            {
                int iRows, iColumns = 0;
                iRows = m_arrDataSorce.GetLength(0);
                iColumns = m_arrDataSorce[0].Length;
                for (int iRecord = 0; iRecord < iRows; iRecord++)
                {
                    if (iRecord == 0)
                    {
                        MappingColumn(false, null, "");
                        // For jagged sources the helper gets the grid width, one more when the row
                        // header is shown, and the source row count.
                        FillControlClassToArray(null, null, RowHeaderVisible ? iColumns + 1 : iColumns, iRows);
                    }
                    // Each source row is copied with the source column count.
                    SetDataSourceValueToArray(blnCheck, null, iRecord, iColumns);
                }
            }
            if (m_bShowCalculateGrid)
            {
                AddNumericTotal();
            }
            InvalidateVisual();
        }

        /// <summary>
        /// Points one combo or option column at a new lookup source, stores the settings on that
        /// column's GridColumnDetails, and rebinds the stored data so existing cells pick up the
        /// new display text.
        /// </summary>
        public void ChangeSource(int ColumnIndex, object[] objData, string TableView, string FIlter, string DisplayMember, string ValueMember)
        {

            GridColumnDetails cCol = new GridColumnDetails();
            // The column details are read with the caller's index, before the row header shift
            // below.
            cCol = Columns[ColumnIndex];

            // Stored control lists keep grid indexes that include the row header slot. The shift
            // lets them match, and the Columns accesses undo it with minus one.
            if (RowHeaderVisible)
            {
                ColumnIndex++;

            }


            if (cCol.ColumnType == GridColumnType.Combobox)

            {
                // The first combo registered for that grid column is used. If there is none,
                // nothing changes for that column.
                StoreComboColumns[] storeCmb = m_arrComboColumnList.OfType<StoreComboColumns>().ToArray().Where(x => x.iColIndex == ColumnIndex ).ToArray();
                if (storeCmb != null && storeCmb.Length > 0)
                {
                    System.Windows.Controls.ComboBox cmb = storeCmb[0].cmb;
                    // Clearing ItemsSource first makes the combo reload even when the same array
                    // instance is passed again.
                    cmb.ItemsSource = null;
                    cmb.ItemsSource = objData;
                    // The display and value paths come from the DisplayMember and ValueMember
                    // arguments.
                    cmb.DisplayMemberPath = DisplayMember;
                    cmb.SelectedValuePath = ValueMember;

                    // The column details are updated too, so the new source is recorded on the
                    // column.
                    Columns[RowHeaderVisible ? ColumnIndex - 1 : ColumnIndex].ComboDataSource = objData;
                    Columns[RowHeaderVisible ? ColumnIndex - 1 : ColumnIndex].DisplayMember = DisplayMember;
                    Columns[RowHeaderVisible ? ColumnIndex - 1 : ColumnIndex].ValueMember = ValueMember;
                }
            }
            else if (cCol.ColumnType == GridColumnType.OptionControl)
            {
                StoreOptionControls[] storeOption = m_arrOptionColumnList.OfType<StoreOptionControls>().ToArray().Where(x => x.iColIndex == ColumnIndex ).ToArray();
                if (storeOption != null && storeOption.Length > 0)
                {
                    FOptionControl optControl = storeOption[0].optControl;
                    // For master code controls, TableView carries a numeric type id.
                    // Convert.ToInt32 throws if it is not a number.
                    if (optControl.OptionType == OptionControlType.MasterCodeControl)
                    {
                        optControl.MasterTypeId = Convert.ToInt32(TableView);
                        Columns[RowHeaderVisible ? ColumnIndex - 1 : ColumnIndex].MasterTypeId = Convert.ToInt32(TableView);
                    }
                    else
                    {
                        optControl.TableView = TableView;
                        Columns[RowHeaderVisible ? ColumnIndex - 1 : ColumnIndex].TableView = TableView;
                    }

                    optControl.DisplayColumn = DisplayMember;
                    optControl.PrimaryColumn = ValueMember;
                    // The option control gets its new display and primary columns, and LoadColumns
                    // is set.
                    optControl.LoadColumns = true;

                    Columns[RowHeaderVisible ? ColumnIndex - 1 : ColumnIndex].DisplayColumn = DisplayMember;
                    Columns[RowHeaderVisible ? ColumnIndex - 1 : ColumnIndex].PrimaryColumn = ValueMember;

                    // A null or empty filter leaves the control's and the column's existing filter
                    // unchanged. A new filter also sets CheckFilter to false on the column.
                    if (!string.IsNullOrEmpty(FIlter))
                    {
                        optControl.Filter = FIlter;
                        Columns[RowHeaderVisible ? ColumnIndex - 1 : ColumnIndex].Filter = FIlter;
                        Columns[RowHeaderVisible ? ColumnIndex - 1 : ColumnIndex].CheckFilter = false;
                    }

                }
            }

            // Whichever sources are set are rebound. If both are set, both passes run, object
            // source first.
            if (m_objDataSource != null)
            {
                BindGrid(true);
            }
            if (m_arrDataSorce != null)
            {
                BindGrid(false);
            }
            this.InvalidateVisual();

        }

        public void FocusCell(int RowIndex, int ColumnIndex)
        {
            // The current column is stored one higher than the caller's index, then
            // AddControlToCell puts the editing control into that cell.
            m_objGridIndex.iCuurentColIndex = ColumnIndex + 1;
            AddControlToCell(RowIndex, ColumnIndex, true, true);
        }

        public void FocusCell(int RowIndex, string ColumnName)
        {
            // The name-based overload takes a different route: it passes the row shifted past the
            // holder row and places the text box control m_txtControl into that cell.
            this.SetControlToGrid(RowIndex + 1, this.GetColumnIndex(ColumnName), m_txtControl);
        }


        /// <summary>
        /// Description : This methods select specified row index
        /// </summary>
        public void SelectRow(Object RowIndex)
        {
            // The object must be an int[] of zero-based row indexes. Anything else fails the cast.
            // Each call replaces the previous selection instead of adding to it.
            m_strSelectedRow = string.Empty;

            int[] objRows = (int[])RowIndex;

            for (int i = 0; i < objRows.Length; i++)
            {
                // Rows are stored one-based and fenced by separators. The first entry adds a
                // leading separator and later ones only a trailing one. For example, rows 0 and 2
                // give SEPARATOR 1 SEPARATOR 3 SEPARATOR.
                if (m_strSelectedRow.EndsWith(FConvert.SEPARATOR))
                {
                    m_strSelectedRow += (objRows[i] + 1) + FConvert.SEPARATOR;
                }
                else
                {
                    m_strSelectedRow += FConvert.SEPARATOR + (objRows[i] + 1) + FConvert.SEPARATOR;
                }
            }
            // The highlight flag makes the redraw show the rows listed in m_strSelectedRow.
            m_blnHighlightSelectedRow = true;
            InvalidateVisual();

        }

        /// <summary>
        /// Description: Select all row of current grid  
        /// </summary>

        public void SelectAll()
        {
            // Sets m_iFillColumn to 1 and redraws. The row selection string is not touched.
            m_iFillColumn = 1;
            this.InvalidateVisual();
        }

        /// <summary>
        /// Description : Unselect all rows of current grid  
        /// </summary>

        public void UnSelectAll()
        {
            // Resets the fill flag, the highlight and the row list together, and then redraws.
            m_iFillColumn = 0;
            m_blnHighlightSelectedRow = false;
            m_strSelectedRow = string.Empty;
            this.InvalidateVisual();

        }

        /// <summary>
        /// Description: Return data of the first selected row  
        /// </summary>
        public Object SelectedRowData()
        {
            // With no selection recorded, null is returned.
            if (m_strSelectedRow == null || m_strSelectedRow.Length == 0)
            {
                return null;
            }
            // Splitting the separated list leaves empty pieces at the ends, and these are skipped.
            // Only the first row number found is used.
            string[] strSelectRows = m_strSelectedRow.Split(FConvert.SPLIT_CHAR);
            for (int i = 0; i < strSelectRows.Length; i++)
            {
                if (!string.IsNullOrEmpty(strSelectRows[i]))
                {
                    if (m_arrDataSorce != null && m_arrDataSorce.Length > 0)
                    {
                        // The stored number is one-based, so one is subtracted. GetArrayData adds
                        // one again to skip the holder row. For example, stored 3 reads
                        // m_arrData[3].
                        return this.GetArrayData(Convert.ToInt32(strSelectRows[i]) - 1);

                    }
                    if (m_objDataSource != null && m_objDataSource.Length > 0)
                    {
                        return this.GetArrayData(Convert.ToInt32(strSelectRows[i]) - 1);

                    }

                }

            }
            return null;
        }

        /// <summary>
        /// Description : Reset the highlighted row of current  grid
        /// </summary>
        public void UnselectRow()
        {
            // Clears the highlight and row list but leaves m_iFillColumn as it is, so a SelectAll
            // fill stays in place.
            m_blnHighlightSelectedRow = false;
            m_strSelectedRow = string.Empty;
            InvalidateVisual();
        }



    }
}
