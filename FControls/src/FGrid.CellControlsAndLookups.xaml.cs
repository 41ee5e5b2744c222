using Focus.Common.DataStructs;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Windows.Threading;
using TextBox = System.Windows.Controls.TextBox;
using WF = System.Windows.Forms;
using WC = System.Windows.Controls;
using ComboBox = System.Windows.Controls.ComboBox;
using System.Windows.Controls.Primitives;
using System.Runtime.Remoting.Messaging;
namespace FControls
{
    /// <summary>
    /// Interaction logic for FGrid.xaml
    /// </summary>
    public partial class FGrid : Grid
    {
        #region Private Methods

        /// <summary>
        /// Highlights the Selected cell and
        /// Display particular control
        /// Supply value to it
        /// </summary>
        /// <param name="iGridRowIndex"></param>
        /// <param name="iGridColumnIndex"></param>
        /// <param name="Ctrl"></param>
        private void SetControlToGrid(int iGridRowIndex, int iGridColumnIndex, Control Ctrl)
        {
            // A row index of -1 is mapped to 1, the first data row, because data rows in m_arrData
            // start at 1.
            if (iGridRowIndex == -1)
            {
                iGridRowIndex = 1;
            }

            // When the whole grid is read-only, nothing is shown, focused or filled, and
            // m_objStoreControls keeps the editors it already tracked.
            if (ReadOnly == true)
            {
                return;
            }

            // PutValueOnControl checks this rectangle's visibility before it fills document, combo
            // and option editors, so hiding it here affects what those editors receive.
            if (m_rectGotFocus.Visibility == Visibility.Visible)
            {
                m_rectGotFocus.Visibility = Visibility.Hidden;
            }
            this.ShowRectangle(iGridRowIndex, iGridColumnIndex, Ctrl, null);

            // The shift must happen before the hide. The old current control becomes the previous
            // one and is hidden, and if the same control is reused for this cell, it is hidden
            // here and then made visible again by the branches below.
            m_objStoreControls.PrevousControl = m_objStoreControls.CurrentControl;
            m_objStoreControls.CurrentControl = Ctrl;

            // Set Visibility of Previous COntrols to False
            if (m_objStoreControls.PrevousControl != null)
            {
                m_objStoreControls.PrevousControl.Visibility = Visibility.Hidden;
            }

            // Visibility follows the ReadOnly flag of the column at
            // m_objGridIndex.iCuurentColIndex, not the iGridColumnIndex argument, and that index
            // is shifted down by one when a row header occupies grid column 0. A check box is also
            // sized to half the column width and to RowHeight minus 8; a 120-wide column with
            // RowHeight 30 gives a 60 by 22 box.
            if (Ctrl.GetType() == typeof(CheckBox))
            {
                Ctrl.Visibility = this.Columns[RowHeaderVisible ? m_objGridIndex.iCuurentColIndex - 1 : m_objGridIndex.iCuurentColIndex].ReadOnly ? Visibility.Hidden : Visibility.Visible;
                Ctrl.Width = m_arrColumnWidth[iGridColumnIndex] / 2;
                Ctrl.Height = (RowHeight - 8);
            }
            else if (Ctrl.GetType() == typeof(FTimePickerControl))
            {
                Ctrl.Visibility = this.Columns[RowHeaderVisible ? m_objGridIndex.iCuurentColIndex - 1 : m_objGridIndex.iCuurentColIndex].ReadOnly ? Visibility.Hidden : Visibility.Visible;
            }
            else
            {
                Ctrl.Visibility = this.Columns[RowHeaderVisible ? m_objGridIndex.iCuurentColIndex - 1 : m_objGridIndex.iCuurentColIndex].ReadOnly ? Visibility.Hidden : Visibility.Visible;
            }

            // Since Time and DateTime control is not UIElement 
            // therefore Focus Function has to be called manuually
            if (Ctrl is FTimePickerControl)
            {
                FTimePickerControl objTime = (FTimePickerControl)Ctrl;
                objTime.Focus1();
            }
            else if (Ctrl is FOptionControl)
            {
                // An option control is focused only when it is already enabled. Unlike the other
                // editors, it is not force-enabled first, so a disabled option editor receives no
                // focus here.
                FOptionControl fOptionControl = Ctrl as FOptionControl;
                if (fOptionControl.IsEnabled)
                {
                    FOptionControl objOpt = (FOptionControl)Ctrl;
                    objOpt.Focus1();
                }
            }
            else
            {
                // Other editors are made focusable and enabled so that Focus can succeed, even
                // when an earlier read-only cell disabled the same control through the
                // m_bCellReadOnly step below.
                Ctrl.Focusable = true;
                Ctrl.IsEnabled = true;
                Ctrl.Focus();
            }

            // A read-only cell is disabled only after focusing, so the editor still takes focus
            // and shows the value but cannot be edited.
            if (m_bCellReadOnly)
            {
                Ctrl.IsEnabled = false;
            }
            // The value is filled last, onto the now visible and focused editor. InvalidateVisual
            // then makes WPF redraw the grid with the new selection rectangle.
            this.PutValueOnControl(Ctrl, iGridRowIndex, iGridColumnIndex);
            this.InvalidateVisual();
        }

        /// <summary>
        /// Puts the Values to the control
        /// </summary>
        /// <param name="Ctrl"></param>
        /// <param name="iGridRowIndex"></param>
        /// <param name="iGridColumnIndex"></param>
        private void PutValueOnControl(Control Ctrl, int iGridRowIndex, int iGridColumnIndex)
        {
            // When the stored cell is null or converts to an empty string, nothing is written to
            // the editor, which keeps whatever it showed before. m_bDeleteKeyPress is still
            // cleared at the end.
            if (m_arrData[iGridRowIndex][iGridColumnIndex] != null && Convert.ToString(m_arrData[iGridRowIndex][iGridColumnIndex]) != string.Empty)
            {
                // The TextBox and FTextBox tests are independent ifs, while the chain that starts
                // at FPasswordBox is if/else. Each control is therefore matched against both of
                // the first two tests and then against at most one of the rest. With the delete
                // flag set, the stored value is blanked first, so the editor receives empty text.
                if (Ctrl is System.Windows.Controls.TextBox)
                {
                    if (this.m_bDeleteKeyPress)
                    {
                        m_arrData[iGridRowIndex][iGridColumnIndex] = string.Empty;
                    }
                    (Ctrl as System.Windows.Controls.TextBox).Text = Convert.ToString(m_arrData[iGridRowIndex][iGridColumnIndex]);
                    (Ctrl as System.Windows.Controls.TextBox).SelectAll();
                }
                if (Ctrl is FTextBox)
                {
                    if (this.m_bDeleteKeyPress)
                    {
                        m_arrData[iGridRowIndex][iGridColumnIndex] = string.Empty;
                    }
                    (Ctrl as FTextBox).Text = string.Empty;
                    (Ctrl as FTextBox).Text = Convert.ToString(m_arrData[iGridRowIndex][iGridColumnIndex]);
                    (Ctrl as FTextBox).SelectAll();
                }
                if (Ctrl is FPasswordBox)
                {
                    if (this.m_bDeleteKeyPress)
                    {
                        m_arrData[iGridRowIndex][iGridColumnIndex] = string.Empty;
                    }
                    (Ctrl as FPasswordBox).Text = string.Empty;
                    (Ctrl as FPasswordBox).Text = Convert.ToString(m_arrData[iGridRowIndex][iGridColumnIndex]);
                }
                else if (Ctrl is FSpinControl)
                {
                    if (this.m_bDeleteKeyPress)
                    {
                        m_arrData[iGridRowIndex][iGridColumnIndex] = string.Empty;
                    }
                    (Ctrl as FSpinControl).Text = Convert.ToString(m_arrData[iGridRowIndex][iGridColumnIndex]);
                }
                else if (Ctrl.GetType() == typeof(FDocumentControl))
                {
                    // Document editors are filled only while m_rectGotFocus is hidden. In a
                    // DocumentControl column the cell may hold a DocumentData or a raw byte array;
                    // a byte array is wrapped with a fixed file name, and any other value leaves a
                    // new, empty DocumentData whose name and bytes go to the editor.
                    if (m_rectGotFocus.Visibility == Visibility.Hidden)
                    {
                        if (this.Columns[RowHeaderVisible ? iGridColumnIndex - 1 : iGridColumnIndex].ColumnType == GridColumnType.DocumentControl)
                        {
                            DocumentData objDocData = new DocumentData();
                            if (m_arrData[iGridRowIndex][iGridColumnIndex] is DocumentData)
                            {
                                objDocData = (DocumentData)m_arrData[iGridRowIndex][iGridColumnIndex];
                            }
                            else if (m_arrData[iGridRowIndex][iGridColumnIndex] is byte[])
                            {
                                objDocData.FileData = (byte[])m_arrData[iGridRowIndex][iGridColumnIndex];
                                objDocData.FileName = "t.jpg";
                            }

                            (Ctrl as FDocumentControl).DocName = objDocData.FileName;
                            (Ctrl as FDocumentControl).ByteSource = objDocData.FileData;
                        }
                        else
                        {
                            (Ctrl as FDocumentControl).DocName = m_arrData[iGridRowIndex][iGridColumnIndex].ToString().Trim();
                        }
                    }
                }
                else if (Ctrl.GetType() == typeof(ComboBox))
                {
                    // In a Combobox column the cell must hold a ComboData or the cast throws. The
                    // delete key clears the value and display members on that stored object before
                    // the editor's SelectedValue is set, so the cell itself becomes empty. Other
                    // column types put the trimmed cell text into the combo instead.
                    if (m_rectGotFocus.Visibility == Visibility.Hidden)
                    {
                        if (this.Columns[RowHeaderVisible ? iGridColumnIndex - 1 : iGridColumnIndex].ColumnType == GridColumnType.Combobox)
                        {
                            ComboData ObjComboData = (ComboData)m_arrData[iGridRowIndex][iGridColumnIndex];
                            if (this.m_bDeleteKeyPress)
                            {
                                ObjComboData.objValueMember = null;
                                ObjComboData.strDisplayMember = string.Empty;
                            }
                            (Ctrl as ComboBox).SelectedValue = ObjComboData.objValueMember;
                        }
                        else
                        {
                            if (this.m_bDeleteKeyPress)
                            {
                                m_arrData[iGridRowIndex][iGridColumnIndex] = string.Empty;
                            }
                            (Ctrl as ComboBox).Text = m_arrData[iGridRowIndex][iGridColumnIndex].ToString().Trim();
                        }
                    }
                }
                else if (Ctrl.GetType() == typeof(CheckBox))
                {
                    // No Need to do Anything CheckBox
                }
                else if (Ctrl.GetType() == typeof(FOptionControl))
                {
                    // In an OptionControl column the cell must hold an OptionData. The delete key
                    // blanks its primary and display members and returns at once, so in that case
                    // the editor itself is not updated.
                    if (m_rectGotFocus.Visibility == Visibility.Hidden)
                    {
                        if (this.Columns[RowHeaderVisible ? iGridColumnIndex - 1 : iGridColumnIndex].ColumnType == GridColumnType.OptionControl)
                        {
                            OptionData objOpt = (OptionData)m_arrData[iGridRowIndex][iGridColumnIndex];
                            if (this.m_bDeleteKeyPress)
                            {
                                objOpt.objPrimaryMember = string.Empty;
                                objOpt.DisplayPropertyName = string.Empty;
                                m_arrData[iGridRowIndex][iGridColumnIndex] = objOpt;
                                // This return skips the reset of m_bDeleteKeyPress at the end, so
                                // the flag is cleared here.
                                m_bDeleteKeyPress = false;
                                return;
                            }
                            else
                            {
                                IdNamePair IdNamePair = new IdNamePair();
                                // When m_bResetFControl is set, the editor receives an IdNamePair
                                // with an empty name instead of the stored selection. Otherwise
                                // the primary member goes through Convert.ToInt32, so a
                                // non-numeric primary member throws here, and the resulting ID
                                // reaches the editor through SelectedID. An empty primary member
                                // leaves the ID as newly constructed.
                                if (m_bResetFControl)
                                {
                                    IdNamePair.Name = string.Empty;
                                    (Ctrl as FOptionControl).IdName = IdNamePair;
                                }
                                else
                                {
                                    if (IsNotNullOrEmpty(objOpt.objPrimaryMember))
                                    {
                                        IdNamePair.ID = Convert.ToInt32(objOpt.objPrimaryMember);
                                    }
                                    if (IsNotNullOrEmpty(objOpt.strDisplayMember))
                                    {
                                        IdNamePair.Name = objOpt.strDisplayMember;
                                    }
                                    (Ctrl as FOptionControl).SelectedID = IdNamePair.ID;
                                }


                            }
                        }
                        else
                        {
                            // Outside OptionControl columns, the option editor only shows the
                            // trimmed cell text as its Content.
                            if (this.m_bDeleteKeyPress)
                            {
                                m_arrData[iGridRowIndex][iGridColumnIndex] = string.Empty;
                            }
                            (Ctrl as FOptionControl).Content = m_arrData[iGridRowIndex][iGridColumnIndex].ToString().Trim();
                        }
                    }
                }

                else if (Ctrl.GetType() == typeof(FTimePickerControl))
                {
                    // Time and date cells must hold TimePickerData and DateTimePickerData objects
                    // or the casts throw. The delete key sets the stored number to 0 on that
                    // object before it is copied to the editor, so the cleared value persists in
                    // the cell.
                    if (this.m_bDeleteKeyPress)
                    {
                        ((TimePickerData)m_arrData[iGridRowIndex][iGridColumnIndex]).iTime = 0;
                    }
                    (Ctrl as FTimePickerControl).Time = ((TimePickerData)m_arrData[iGridRowIndex][iGridColumnIndex]).iTime;
                }
                else if (Ctrl.GetType() == typeof(FDateTimePicker))
                {
                    if (this.m_bDeleteKeyPress)
                    {
                        ((DateTimePickerData)m_arrData[iGridRowIndex][iGridColumnIndex]).iDate = 0;
                    }
                    (Ctrl as FDateTimePicker).Date = ((DateTimePickerData)m_arrData[iGridRowIndex][iGridColumnIndex]).iDate;
                }
            }

            // The delete flag lasts for one call only: it is cleared after every fill, including
            // when the cell was empty, so a delete affects only the next PutValueOnControl call.
            m_bDeleteKeyPress = false;
        }

        /// <summary>
        /// Sets Rows Height for Each row
        /// </summary>
        /// <param name="dTextHeight"></param>
        /// <param name="iCnt"></param>
        private void SetRowHeight(double dTextHeight, int iCnt)
        {
            // Row heights are stored as the rounded text height plus 5 pixels, and
            // m_arrFixedRowHeight is always kept equal to m_arrRowHeight. Growing example: a
            // current height of 20 with text height 27.4 becomes 32.
            if (dTextHeight > m_arrRowHeight[iCnt])
            {
                m_arrRowHeight[iCnt] =
                    System.Math.Round(dTextHeight) + 5;

                m_arrFixedRowHeight[iCnt] =
                    System.Math.Round(dTextHeight) + 5;
            }
            else if (System.Math.Round(dTextHeight) + 5 < m_arrRowHeight[iCnt] &&
                System.Math.Round(dTextHeight) + 5 > RowHeight)
            {
                // Shrinking to the padded height, with RowHeight 25: a current height of 40 with
                // text height 27.4 gives 32, which is below 40 and above 25, so the row becomes
                // 32.
                m_arrRowHeight[iCnt] =
                    System.Math.Round(dTextHeight) + 5;

                m_arrFixedRowHeight[iCnt] =
                    System.Math.Round(dTextHeight) + 5;
            }
            else if (System.Math.Round(dTextHeight) + 5 < m_arrRowHeight[iCnt] &&
                System.Math.Round(dTextHeight) + 5 < RowHeight)
            {
                // Rows whose padded text height falls below RowHeight drop to RowHeight; with
                // RowHeight 25, current 40 and text 12 give 25. Some cases match no branch:
                // current 30 with text 27 is not above 30, and 32 is not below 30, so 30 stays. A
                // padded height exactly equal to RowHeight also changes nothing.
                m_arrRowHeight[iCnt] = RowHeight;
                m_arrFixedRowHeight[iCnt] = RowHeight;
            }
        }

        // Check the Type of the Property Info and Set the property Accordingly Else the Object
        private void CheckAndSetValue(PropertyInfo PropInfo, FieldInfo myFields, object objNew, object objvalue, int iIndex)
        {
            // Writes objvalue into one member of objNew, through myFields when it is given and
            // through PropInfo otherwise. The value is converted according to the DataType of the
            // column for iIndex, which is a grid column index, so with a row header it maps to
            // Columns[iIndex - 1].
            try
            {
                GridColumnDetails objColumns = new GridColumnDetails();

                // Indexes past the last column get the value assigned without conversion. With 3
                // columns and a row header, iIndex 4 is assigned raw while iIndex 3 converts by
                // Columns[2]; without a row header, iIndex 3 is already assigned raw.
                if (RowHeaderVisible)
                {
                    if (iIndex > Columns.Count)
                    {
                        if (myFields == null)
                        {
                            PropInfo.SetValue(objNew, objvalue, null);
                        }

                        else
                        {
                            myFields.SetValue(objNew, objvalue);
                        }
                        return;
                    }
                }
                else
                {
                    if (iIndex > Columns.Count - 1)
                    {
                        if (myFields == null)
                        {
                            PropInfo.SetValue(objNew, objvalue, null);
                        }

                        else
                        {
                            myFields.SetValue(objNew, objvalue);
                        }
                        return;
                    }
                }

                // With a row header and iIndex 0, no column is picked, so the conversion follows
                // the DataType of the GridColumnDetails created above.
                if (RowHeaderVisible)
                {
                    if (iIndex > 0) // For Column 0 Always No of Columns -1 = Column 0 , So minus Here
                    {
                        objColumns = Columns[iIndex - 1];
                    }
                }
                else
                {
                    objColumns = Columns[iIndex];
                }

                // Each Convert call throws on values it cannot convert; Convert.ToInt32 on "abc"
                // gives a FormatException, for example. The catch below traces the message and
                // rethrows, so the caller sees the original exception. Numeric and Double both
                // convert to double, and a DataType not listed in the switch leaves the member
                // untouched.
                if (myFields == null)
                {
                    switch (objColumns.DataType)
                    {
                        case ColumnDataType.Decimal: PropInfo.SetValue(objNew, Convert.ToDecimal(objvalue), null);
                            break;
                        case ColumnDataType.Integer: PropInfo.SetValue(objNew, Convert.ToInt32(objvalue), null);
                            break;
                        case ColumnDataType.Numeric: PropInfo.SetValue(objNew, Convert.ToDouble(objvalue), null);
                            break;
                        case ColumnDataType.String: PropInfo.SetValue(objNew, Convert.ToString(objvalue), null);
                            break;
                        case ColumnDataType.Byte: PropInfo.SetValue(objNew, Convert.ToByte(objvalue), null);
                            break;
                        case ColumnDataType.Boolean: PropInfo.SetValue(objNew, Convert.ToBoolean(objvalue), null);
                            break;
                        case ColumnDataType.Double: PropInfo.SetValue(objNew, Convert.ToDouble(objvalue), null);
                            break;
                        case ColumnDataType.Object: PropInfo.SetValue(objNew, objvalue, null);
                            break;
                        case ColumnDataType.Long: PropInfo.SetValue(objNew, Convert.ToInt64(objvalue), null);
                            break;
                        default:
                            break;
                    }
                }
                else
                {
                    // This branch uses the same DataType mapping for a field. SetValue still
                    // throws when the converted type does not fit the field's declared type.
                    switch (objColumns.DataType)
                    {
                        case ColumnDataType.Decimal: myFields.SetValue(objNew, Convert.ToDecimal(objvalue));
                            break;
                        case ColumnDataType.Integer: myFields.SetValue(objNew, Convert.ToInt32(objvalue));
                            break;
                        case ColumnDataType.Numeric: myFields.SetValue(objNew, Convert.ToDouble(objvalue));
                            break;
                        case ColumnDataType.String: myFields.SetValue(objNew, Convert.ToString(objvalue));
                            break;
                        case ColumnDataType.Byte: myFields.SetValue(objNew, Convert.ToByte(objvalue));
                            break;
                        case ColumnDataType.Boolean: myFields.SetValue(objNew, Convert.ToBoolean(objvalue));
                            break;
                        case ColumnDataType.Double: myFields.SetValue(objNew, Convert.ToDouble(objvalue));
                            break;
                        case ColumnDataType.Object: myFields.SetValue(objNew, objvalue);
                            break;
                        case ColumnDataType.Long: myFields.SetValue(objNew, Convert.ToInt64(objvalue));
                            break;
                        default:
                            break;
                    }
                }
            }
            catch (Exception Ex)
            {
                General.TraceError(Ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Returns Selected Barcode Control Value
        /// </summary>
        /// <param name="iColIndex"></param>
        /// <returns></returns>
        public IdValuePair[] GetBarcodeValues(int iColIndex)
        {
            try
            {
                // iColIndex indexes Columns, while StoreOptionControls entries hold grid column
                // numbers, so one is added when a row header occupies grid column 0. Columns[2] is
                // then matched with entries whose iColIndex is 3.
                int iRealColumnIndex = RowHeaderVisible ? iColIndex + 1 : iColIndex;

                // Only the first option control registered for the column is read. Null comes back
                // when the column is not an OptionControl column, when no control matches, or when
                // an exception, such as one from an out-of-range iColIndex, is traced.
                if (Columns[iColIndex].ColumnType == GridColumnType.OptionControl)
                {
                    foreach (StoreOptionControls objControl in m_arrOptionColumnList)
                    {
                        if (objControl.iColIndex == iRealColumnIndex)
                        {
                            return (objControl.optControl.BarCodeData);
                        }
                    }
                }
            }
            catch (Exception Ex)
            {
                General.TraceError(Ex.Message);
            }

            return null;
        }

        /// <summary>
        /// Sets barcode value to Null
        /// </summary>
        /// <param name="iColIndex"></param>
        public void ResetBarcodeValues(int iColIndex)
        {
            try
            {
                // Clears BarCodeData on the first matching option control only. Errors such as a
                // bad column index are traced and not rethrown.
                int iRealColumnIndex = RowHeaderVisible ? iColIndex + 1 : iColIndex;

                if (Columns[iColIndex].ColumnType == GridColumnType.OptionControl)
                {
                    foreach (StoreOptionControls objControl in m_arrOptionColumnList)
                    {
                        if (objControl.iColIndex == iRealColumnIndex)
                        {
                            objControl.optControl.BarCodeData = null;
                            break;
                        }
                    }
                }
            }
            catch (Exception Ex)
            {
                General.TraceError(Ex.Message);
            }

        }


        /// <summary>
        /// To prefetch the cache values
        /// </summary>
        /// <param name="iColIndex"></param>
        /// <param name="lstCache"></param>
        public async Task PrefetchValuesAsync(int iColIndex, List<int> lstCache)
        {
            // Unlike the barcode methods, this method has no try block, so an out-of-range
            // iColIndex throws to the caller. Every option control registered for the column is
            // prefetched, one after another, and each is awaited before the next starts.
            int iRealColumnIndex = RowHeaderVisible ? iColIndex + 1 : iColIndex;
            if (Columns[iColIndex].ColumnType == GridColumnType.OptionControl)
            {
                foreach (StoreOptionControls objControl in m_arrOptionColumnList)
                {
                    if (objControl.iColIndex == iRealColumnIndex)
                    {
                        await objControl.optControl.PrefetchAsync(lstCache);
                    }
                }
            }
        }

        /// <summary>
        /// To prefetch the cache values
        /// </summary>
        /// <param name="iColIndex"></param>
        /// <param name="lstCache"></param>
        public void PrefetchValues(int iColIndex, List<int> lstCache)
        {
            // This synchronous counterpart calls Prefetch on every matching option control and,
            // like the async version, lets index errors reach the caller.
            int iRealColumnIndex = RowHeaderVisible ? iColIndex + 1 : iColIndex;
            if (Columns[iColIndex].ColumnType == GridColumnType.OptionControl)
            {
                foreach (StoreOptionControls objControl in m_arrOptionColumnList)
                {
                    if (objControl.iColIndex == iRealColumnIndex)
                    {
                        objControl.optControl.Prefetch(lstCache);
                    }
                }
            }
        }

        /// <summary>
        /// To Get the any mandatory field value
        /// </summary>
        /// <param name="iColIndex"></param>
        /// <param name="MandatoryColumn"></param>
        /// <returns></returns>

        private object GetMandatoryValue(int iColIndex, string MandatoryColumnName, int iMandatoryColIndex = 0)
        {
            // With no column name, the lookup is by position. iMandatoryColIndex is cast to byte,
            // which in the default unchecked context keeps only the low 8 bits, so 257 becomes 1.
            // Null is returned when the column is not an option column or has no registered
            // control.
            int iRealColumnIndex = RowHeaderVisible ? iColIndex + 1 : iColIndex;
            if (Columns[iColIndex].ColumnType == GridColumnType.OptionControl)
            {
                foreach (StoreOptionControls objControl in m_arrOptionColumnList)
                {
                    if (objControl.iColIndex == iRealColumnIndex)
                    {
                        if (MandatoryColumnName == null)
                        {
                            return objControl.optControl.GetMandatoryValue((byte)iMandatoryColIndex);
                        }
                        else
                        {
                            return objControl.optControl.GetMandatoryValue(MandatoryColumnName);
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Overloaded function To Get the any mandatory field value
        /// whose backup value will be copied on the current selected cell
        /// </summary>
        /// <param name="iColIndex"></param>
        /// <param name="iRowIndex"></param>
        /// <param name="MandatoryColumn"></param>
        /// <returns></returns>
        private object GetMandatoryValue(int iColIndex, int iRowIndex, string strMandatoryColumnName, int iLastId = 0)
        {
            // Reads the stored cell in row iRowIndex + 1 of m_arrData, at the grid column; when
            // that cell is empty, the result is null.
            int iRealColumnIndex = RowHeaderVisible ? iColIndex + 1 : iColIndex;
            if (Columns[iColIndex].ColumnType == GridColumnType.OptionControl)
            {
                foreach (StoreOptionControls objControl in m_arrOptionColumnList)
                {
                    if (objControl.iColIndex == iRealColumnIndex)
                    {
                        if (!IsNotNullOrEmpty(m_arrData[iRowIndex + 1][iRealColumnIndex])) // we called iRowIndex+1 as we are going back to previous row
                        {
                            return null;
                        }
                        else
                        {
                            // When iLastId differs from the control's current SelectedID, the
                            // control is reselected from the stored primary member, which must
                            // parse as an int. This changes the shared option control's selection
                            // before the mandatory column is read from it.
                            if (iLastId != objControl.optControl.SelectedID)
                            {
                                objControl.optControl.SelectedID = Convert.ToInt32(((OptionData)m_arrData[iRowIndex + 1][iRealColumnIndex]).objPrimaryMember);
                            }
                            return objControl.optControl.GetMandatoryValue(strMandatoryColumnName);
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Gets the value from Class Array
        /// </summary>
        /// <param name="iRowIndex"></param>
        /// <param name="iColumnIndex"></param>
        /// <returns></returns>
        private object GetValueFromClassArray(int iRowIndex, int iColumnIndex)
        {
            return false;
        }

        /// <summary>
        /// Gets the value from the Specifies Location(Cell) of the Grid
        /// </summary>
        /// <param name="iRowIndex"></param>
        /// <param name="iColumnIndex"></param>
        /// <returns></returns>
        public object GetValueFromArray(int iRowIndex, int iColumnIndex)
        {
            // iColumnIndex is a grid column, including the row-header column when one is shown, so
            // Columns is indexed with iColumnIndex - 1. Index errors, such as column 0 with a row
            // header or a negative index without one, land in the catch and return string.Empty.
            try
            {
                // A negative column index with a row header is the only case that returns null
                // before any lookup.
                if (RowHeaderVisible == true && iColumnIndex < 0)
                {
                    return null;
                }

                GridColumnDetails objColumns = new GridColumnDetails();

                objColumns = RowHeaderVisible ? Columns[iColumnIndex - 1] : Columns[iColumnIndex];

                // Option, combo and document cells return their display text or file name only
                // when a control is registered for the column and the cell is not empty. Otherwise
                // they fall through to the later checks and end at the generic text.
                if (objColumns.ColumnType == GridColumnType.OptionControl)
                {
                    foreach (StoreOptionControls objControl in m_arrOptionColumnList)
                    {
                        if (objControl.iColIndex == iColumnIndex && IsNotNullOrEmpty(m_arrData[iRowIndex][iColumnIndex]))
                        {
                            return ((OptionData)m_arrData[iRowIndex][iColumnIndex]).strDisplayMember;
                        }
                    }
                }

                if (objColumns.ColumnType == GridColumnType.Combobox)
                {
                    foreach (StoreComboColumns objCombocontrol in m_arrComboColumnList)
                    {
                        if (objCombocontrol.iColIndex == iColumnIndex && IsNotNullOrEmpty(m_arrData[iRowIndex][iColumnIndex]))
                        {
                            return ((ComboData)m_arrData[iRowIndex][iColumnIndex]).strDisplayMember;
                        }
                    }
                }


                if (objColumns.ColumnType == GridColumnType.DocumentControl)
                {
                    foreach (StoreDOcumentControls objDocControl in m_arrDocumentColumnList)
                    {
                        if (objDocControl.iColindex == iColumnIndex && IsNotNullOrEmpty(m_arrData[iRowIndex][iColumnIndex]))
                        {
                            return ((DocumentData)m_arrData[iRowIndex][iColumnIndex]).FileName;
                        }
                    }
                }
                // Image cells return a byte array unless they hold a string. Any other non-string
                // type makes the cast throw, and a null cell makes GetType throw; both cases
                // return string.Empty through the catch.
                if (objColumns.ColumnType == GridColumnType.Image)
                {
                    if (m_arrData[iRowIndex][iColumnIndex].GetType() != typeof(String))
                    {
                        return (byte[])m_arrData[iRowIndex][iColumnIndex];
                    }
                    else
                    {
                        return m_arrData[iRowIndex][iColumnIndex];
                    }

                }

                // Empty date and time cells return null rather than string.Empty, so callers see
                // two kinds of empty result depending on column type. Picker data objects return
                // their string form, and any other stored value is returned as it is.
                if (objColumns.ColumnType == GridColumnType.Date)
                {
                    if (m_arrData[iRowIndex][iColumnIndex] == null || Convert.ToString(m_arrData[iRowIndex][iColumnIndex]) == string.Empty)
                    {
                        return null;
                    }
                    else
                    {
                        if (m_arrData[iRowIndex][iColumnIndex].GetType() == typeof(DateTimePickerData))
                        {
                            return ((DateTimePickerData)m_arrData[iRowIndex][iColumnIndex]).strDate;
                        }
                        else
                        {
                            return m_arrData[iRowIndex][iColumnIndex];
                        }
                    }
                }


                if (objColumns.ColumnType == GridColumnType.Time)
                {
                    if (m_arrData[iRowIndex][iColumnIndex] == null || Convert.ToString(m_arrData[iRowIndex][iColumnIndex]) == string.Empty)
                    {
                        return null;
                    }
                    else
                    {
                        if (m_arrData[iRowIndex][iColumnIndex].GetType() == typeof(TimePickerData))
                        {
                            return ((TimePickerData)m_arrData[iRowIndex][iColumnIndex]).strTime;
                        }
                        else
                        {
                            return m_arrData[iRowIndex][iColumnIndex];
                        }
                    }
                }



                // All remaining columns return the trimmed ToString of the cell, or string.Empty
                // when the cell is null or blank.
                if (m_arrData[iRowIndex][iColumnIndex] == null || Convert.ToString(m_arrData[iRowIndex][iColumnIndex]) == string.Empty)
                {
                    return string.Empty;
                }
                else
                {
                    return m_arrData[iRowIndex][iColumnIndex].ToString().Trim();
                }
            }
            catch (Exception Ex)
            {
                General.TraceError(Ex.Message);
                return string.Empty;
            }
        }

        /// <summary>
        /// Gets All the array data from the Array available
        /// </summary>
        /// <returns></returns>
        private object[][] GetArrayData()
        {
            try
            {
                int iCnt = 0;
                // The output has one row for each grid row up to the last edited row reported by
                // GetLastEditRowIndex. Trailing blank rows are dropped, but blank rows in between
                // are kept, and when nothing has been edited the result is a zero-length array.
                int lastEditRow = GetLastEditRowIndex();
                int iRowCnt = lastEditRow;

                //Object Class Array type
                object[][] strValue = new object[iRowCnt][];
                for (int iCountI = 0; iCountI < iRowCnt; iCountI++)
                {
                    // Each output row leaves out the row-header column. With m_iGrColumns 5 and a
                    // row header, grid columns 1 to 4 fill output columns 0 to 3 through iCnt.
                    strValue[iCountI] = new object[RowHeaderVisible ? m_iGrColumns - 1 : m_iGrColumns];
                }

                int iOutRow = 0;
                // Data rows start at 1 in m_arrData, and output row iOutRow is the grid row minus
                // one.
                for (int iCntRow = 1; iCntRow <= iRowCnt; iCntRow++)
                {
                    iCnt = 0;
                    for (int iColCnt = (RowHeaderVisible ? 1 : 0); iColCnt < m_iGrColumns; iColCnt++)
                    {
                        if (IsNotNullOrEmpty(m_arrData[iCntRow][iColCnt]))
                        {

                            // Wrapper types are unpacked. ComboData gives its value member, and
                            // the slot stays null when that member is null; TimePickerData and
                            // DateTimePickerData give their numeric iTime and iDate; OptionData is
                            // stored whole; anything else is copied as it is.
                            if (m_arrData[iCntRow][iColCnt].GetType() == typeof(ComboData))
                            {
                                ComboData objValues = (ComboData)m_arrData[iCntRow][iColCnt];
                                if (objValues.objValueMember != null)
                                {
                                    strValue[iOutRow][iCnt] = objValues.objValueMember;
                                }
                            }
                            else if (m_arrData[iCntRow][iColCnt].GetType() == typeof(TimePickerData))
                            {
                                TimePickerData objValues = (TimePickerData)m_arrData[iCntRow][iColCnt];
                                strValue[iOutRow][iCnt] = objValues.iTime;
                            }
                            else if (m_arrData[iCntRow][iColCnt].GetType() == typeof(DateTimePickerData))
                            {
                                DateTimePickerData objValues = (DateTimePickerData)m_arrData[iCntRow][iColCnt];
                                strValue[iOutRow][iCnt] = objValues.iDate;
                            }
                            else if (m_arrData[iCntRow][iColCnt].GetType() == typeof(OptionData))
                            {
                                strValue[iOutRow][iCnt] = (OptionData)m_arrData[iCntRow][iColCnt];
                            }
                            else
                            {
                                strValue[iOutRow][iCnt] = m_arrData[iCntRow][iColCnt];
                            }
                        }
                        else
                        {
                            // Empty cells take DefaultValue for the grid column index iColCnt, not
                            // for the output index iCnt.
                            strValue[iOutRow][iCnt] = DefaultValue(iColCnt);
                        }
                        iCnt++;
                    }
                    iOutRow++;
                }

                return strValue;
            }
            catch (Exception Ex)
            {
                // Any failure returns null instead of a partly filled array.
                General.TraceError(Ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Identifies the Row index and Column Index from
        /// underlying Cell in grid.
        /// </summary>
        /// <param name="X"></param>
        /// <param name="Y"></param>
        /// <param name="iRindex"></param>
        /// <param name="iCindex"></param>
        /// <param name="bRow"></param>
        /// <param name="bColumn"></param>
        private void GetCellIndex(double Xlocation, double YLocation, ref int iRindex, ref int iCindex, bool bRow, bool bColumn)
        {
            // Despite their names, dWidth accumulates row heights and dTHeight accumulates column
            // widths.
            double dTHeight = 0;
            double dWidth = 0;

            if (bRow)
            {
                // iRindex gets the first row whose bottom edge reaches YLocation. With heights 25,
                // 30, 40 and Y 50, the result is row 1, because 25 < 50 and 55 >= 50. A Y below
                // every row leaves iRindex as the caller passed it.
                for (int iCnt = 0; iCnt < m_arrRowHeight.Length; iCnt++)
                {
                    dWidth += m_arrRowHeight[iCnt];
                    if (YLocation <= dWidth)
                    {
                        iRindex = iCnt;
                        break;
                    }
                }
            }

            // With widths 40, 100, 80 and X 150: 150 is past 40, then 110 is past 100, leaving 10
            // inside the third column, so iCindex is 2. An X past every column, or of -1 or less,
            // leaves iCindex unchanged.
            if (bColumn && Xlocation > -1)
            {
                for (int iColumnCnt = 0; iColumnCnt < m_iGrColumns; iColumnCnt++)
                {
                    if (Xlocation - dTHeight > m_arrColumnWidth[iColumnCnt])
                    {
                        dTHeight += m_arrColumnWidth[iColumnCnt];
                    }
                    else
                    {
                        iCindex = iColumnCnt;
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Gets the Width of Frozen Columns
        /// </summary>
        /// <param name="iCurrentColIndex"></param>
        /// <returns></returns>
        private double GetFrozenColumnWidth(int iCurrentColIndex)
        {
            // Walks the scrollable columns after m_iFreezeColIndex and subtracts each width from
            // the horizontal scroll offset while the offset is larger. Once the offset fits inside
            // a column, the result is 0; for example, scroll 150 with scrollable widths 100 and 80
            // leaves 50 after the first column, and 50 < 80 returns 0.
            double dTempScrollHorizontal = m_dScrHorz;

            for (int iCntColumn = 0; iCntColumn <= m_iGrColumns - 1; iCntColumn++)
            {
                if (iCntColumn > m_iFreezeColIndex)
                {
                    if (dTempScrollHorizontal > m_arrColumnWidth[iCntColumn])
                    {
                        dTempScrollHorizontal -= m_arrColumnWidth[iCntColumn];
                    }
                    else
                    {
                        return 0;
                    }
                }

                //if Selected Control is falling in between the frozen
                //columns then make it visible

                if (dTempScrollHorizontal < 0 && iCntColumn == iCurrentColIndex)
                {
                    return -dTempScrollHorizontal;
                }
            }
            return 0;
        }

        /// <summary>
        /// Adds the Xlocation onto the Point(based on the
        /// Column Frozen)
        /// </summary>
        /// <param name="p"></param>
        private void GetXLocation(ref Point p)
        {
            // Converts a visible x position into a content position by adding m_dScrHorz, except
            // for points left of the frozen edge that getColumnLocation reports for
            // m_iFreezeColIndex. With a row header, a freeze index above 0 counts as frozen;
            // without one, any index from 0 does. With scroll 50 and a frozen edge at 120, X 200
            // becomes 250 and X 100 stays 100.
            if (RowHeaderVisible)
            {
                if (m_iFreezeColIndex > 0)
                {
                    if (this.getColumnLocation(m_iFreezeColIndex, true) < p.X)
                    {
                        p.X += m_dScrHorz;
                    }
                }
                else
                {
                    p.X += m_dScrHorz;
                }
            }
            else
            {
                if (m_iFreezeColIndex > -1)
                {
                    if (this.getColumnLocation(m_iFreezeColIndex, true) < p.X)
                    {
                        p.X += m_dScrHorz;
                    }
                }
                else
                {
                    p.X += m_dScrHorz;
                }
            }
        }

        /// <summary>
        /// To Get the LastEdit Array Index based on the data array passed for comparison 
        /// </summary>
        /// <param name="strValue">Last Actual Index</param>
        /// <returns></returns>
        private int GetLastEditRowIndex(object[][] strValue)
        {
            // Runs the same scan as the parameterless overload, but over the passed array and
            // counting any non-blank cell. strValue needs at least GridRows + 1 rows with
            // m_iGrColumns entries each, or the indexing throws, and the result is 0 when every
            // row is blank.
            int iCnt = 0;
            int iLastRowIndex = 0;
            for (iCnt = 1; iCnt <= GridRows; iCnt++)
            {
                for (int iColCnt = 0; iColCnt < m_iGrColumns; iColCnt++)
                {
                    if (strValue[iCnt][iColCnt] != null && strValue[iCnt][iColCnt].ToString().Trim() != string.Empty)
                    {
                        iLastRowIndex = iCnt;
                    }
                }
            }
            //return last cell edit value after row added or remove
            return iLastRowIndex;
        }

        /// <summary>
        /// To Get the LastEdit Row Index 
        /// </summary>
        /// <returns>Last Actual Index</returns>
        public int GetLastEditRowIndex()
        {
            // Returns the highest row from 1 to GridRows that holds a meaningful value, so text in
            // rows 2 and 5 of 10 gives 5; the result is 0 when no row does.
            int iCnt = 0;
            int iLastRowIndex = 0;
            int iColCnt = 0;
            // Any exception ends the scan silently, for example Convert.ToBoolean on plain text in
            // a check-box column, and the row found so far is returned.
            try
            {
                for (iCnt = 1; iCnt <= GridRows; iCnt++)
                {
                    for (iColCnt = 0; iColCnt < m_iGrColumns; iColCnt++)
                    {
                        // The m_arrData[0].Length guard keeps the scan inside the array's column
                        // count when m_iGrColumns is larger.
                        if (iColCnt < m_arrData[0].Length && m_arrData[iCnt][iColCnt] != null && m_arrData[iCnt][iColCnt].ToString().Trim() != string.Empty)
                        {
                            // The row-header column never counts. Check-box columns count only
                            // when true, so an unticked box does not mark a row as edited, and
                            // combo and option cells count only with a non-empty display member.
                            if (!RowHeaderVisible || iColCnt != 0) //so if not same Column as RowHeader
                            {
                                if ((this.Columns[RowHeaderVisible ? iColCnt - 1 : iColCnt]).ColumnType != GridColumnType.CheckBox || Convert.ToBoolean(m_arrData[iCnt][iColCnt]))
                                {
                                    if (!(m_arrData[iCnt][iColCnt].GetType() == typeof(ComboData)) || (m_arrData[iCnt][iColCnt] as ComboData).strDisplayMember != null && (m_arrData[iCnt][iColCnt] as ComboData).strDisplayMember != string.Empty)
                                    {
                                        if (!(m_arrData[iCnt][iColCnt].GetType() == typeof(OptionData)) || (m_arrData[iCnt][iColCnt] as OptionData).strDisplayMember != null && (m_arrData[iCnt][iColCnt] as OptionData).strDisplayMember != string.Empty)
                                        {
                                            iLastRowIndex = iCnt;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception )
            {
            }
            return iLastRowIndex;
        }

        /// <summary>
        /// Gets the Actual Location of Row specified
        /// </summary>
        /// <param name="iGrRowIndex"></param>
        /// <returns></returns>
        public double GetRowHeight(int iGrRowIndex)
        {
            // Sums the heights of all rows before iGrRowIndex, which gives that row's top offset;
            // heights 25, 30, 40 with index 2 give 55. An index of 0 or below gives 0, and an
            // index past the array returns the total of all rows through the catch.
            double dRowHeight = 0;
            try
            {
                for (int iCount = 0; iCount < iGrRowIndex; iCount++)
                {
                    dRowHeight += m_arrRowHeight[iCount];
                }
            }
            catch (Exception)
            {
                return dRowHeight;
            }
            return dRowHeight;
        }

        /// <summary>
        /// Makes Auto Fill a string by Factor(specified by user)
        /// e.g. final , project would become  - projecU or projecT ,
        /// Final would become GinaL
        /// mon,tue - shifts by one
        ///  if Number present then increments that number. Thats present at the last
        ///  Defined list : day,month,date,numbers
        /// </summary>
        /// <param name="strInput">Input String </param>
        /// <returns></returns>
        static string GetNextString(string strInput, bool breverse)
        {
            // Month and day names are matched regardless of case through ToLower, and the casing
            // of the result comes from the table, not the input, so "MON" gives "Tue". breverse
            // returns the previous name instead of the next, wrapping at the ends of the year and
            // the week.
            if (breverse == false)
            {
                switch (strInput.ToLower())
                {
                    case "jan":
                        return "Feb";
                    case "january":
                        return "February";
                    case "feb":
                        return "Mar";
                    case "february":
                        return "March";
                    case "mar":
                        return "Apr";
                    case "march":
                        return "April";
                    case "apr":
                        return "May";
                    case "april":
                        return "May";
                    case "may":
                        return "June";
                    case "jun":
                        return "Jul";
                    case "june":
                        return "July";
                    case "jul":
                        return "Aug";
                    case "july":
                        return "August";
                    case "aug":
                        return "Sep";
                    case "august":
                        return "September";
                    case "sep":
                        return "Oct";
                    case "september":
                        return "October";
                    case "oct":
                        return "Nov";
                    case "october":
                        return "November";
                    case "nov":
                        return "Dec";
                    case "november":
                        return "December";
                    case "dec":
                        return "jan";
                    case "december":
                        return "January";
                    case "sun":
                        return "Mon";
                    case "sunday":
                        return "Monday";
                    case "mon":
                        return "Tue";
                    case "monday":
                        return "Tuesday";
                    case "tue":
                        return "Wed";
                    case "tuesday":
                        return "Wednesday";
                    case "wed":
                        return "Thu";
                    case "wednesday":
                        return "Thursday";
                    case "thu":
                        return "Fri";
                    case "thursday":
                        return "Friday";
                    case "fri":
                        return "Sat";
                    case "friday":
                        return "Saturday";
                    case "sat":
                        return "sun";
                    case "saturday":
                        return "Sunday";
                }
            }
            else
            {
                switch (strInput.ToLower())
                {
                    case "jan":
                        return "Dec";
                    case "january":
                        return "December";
                    case "feb":
                        return "jan";
                    case "february":
                        return "January";
                    case "mar":
                        return "Feb";
                    case "march":
                        return "February";
                    case "apr":
                        return "Mar";
                    case "april":
                        return "March";
                    case "may":
                        return "April";
                    case "jun":
                        return "May";
                    case "june":
                        return "May";
                    case "jul":
                        return "Jun";
                    case "july":
                        return "June";
                    case "aug":
                        return "Jul";
                    case "august":
                        return "July";
                    case "sep":
                        return "Aug";
                    case "september":
                        return "August";
                    case "oct":
                        return "Sep";
                    case "october":
                        return "September";
                    case "nov":
                        return "Oct";
                    case "november":
                        return "October";
                    case "dec":
                        return "Nov";
                    case "december":
                        return "November";
                    case "sun":
                        return "Sat";
                    case "sunday":
                        return "Saturday";
                    case "mon":
                        return "Sun";
                    case "monday":
                        return "Sunday";
                    case "tue":
                        return "Mon";
                    case "tuesday":
                        return "Monday";
                    case "wed":
                        return "Tue";
                    case "wednesday":
                        return "Tuesday";
                    case "thu":
                        return "Wed";
                    case "thursday":
                        return "Wednesday";
                    case "fri":
                        return "Thurs";
                    case "friday":
                        return "Thursday";
                    case "sat":
                        return "Fri";
                    case "saturday":
                        return "Friday";

                }
            }

            // Strings that match no name fall through to the trailing-number rule, which adds one
            // whether or not breverse is set. "Item09" splits into "Item" and "09" and becomes
            // "Item10", and an all-digit "99" leaves iCount at -1 and becomes "100". Without a
            // trailing digit the input comes back unchanged, so "final" stays "final". An empty
            // string makes the index throw, and a digit run beyond int range makes Convert.ToInt32
            // throw.
            if (Char.IsDigit(strInput[strInput.Length - 1]) == true)
            {
                int iCount;
                for (iCount = strInput.Length - 1; iCount >= 0; iCount--)
                {
                    if (Char.IsDigit(strInput[iCount]) == false)
                    {
                        break;
                    }
                }

                string strLastnumber = strInput.Substring(iCount + 1); //Backward array so adding 1

                return strInput.Substring(0, iCount + 1) + (Convert.ToInt32(strLastnumber) + 1); //Backward array so adding 1
            }
            else
            {
                //return inputstring to be same
                return strInput;
            }
        }

        /// <summary>
        /// Gets the actual count of the Columns considering
        /// the Predefined Columns
        /// </summary>
        /// <returns></returns>
        private int GetColumnLength()
        {
            // Counts only the columns that have no DataPropertyname; 5 columns of which 2 have a
            // property name give 3.
            int iCount = 0;

            for (int iColumn = 0; iColumn < this.Columns.Count; iColumn++)
            {
                if (string.IsNullOrEmpty(this.Columns[iColumn].DataPropertyname))
                {
                    iCount++;
                }
            }

            return iCount;
        }

        /// <summary>
        /// Gets the Column where mouse is
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        private bool GetColumnLocationForSorting(Point pt, double dYaxis)
        {
            // Finds, in screen terms, the right edge of the column under the point. The horizontal
            // scroll is subtracted unless a column is frozen and the point lies left of the frozen
            // edge, and a point past every column yields the right edge of the last one.
            double dLocation = 0;

            if (m_iFreezeColIndex > 0)
            {
                double dFrozenLocation = this.getColumnLocation(m_iFreezeColIndex, true);
                if (pt.X > dFrozenLocation)
                {
                    dLocation -= m_dScrHorz;
                }
            }
            else
            {
                dLocation -= m_dScrHorz;
            }

            for (int iCnt = 0; iCnt <= m_arrColumnWidth.Length - 1; iCnt++)
            {
                dLocation += m_arrColumnWidth[iCnt];
                if (dLocation >= (double)pt.X)
                {
                    break;
                }
            }

            //Yes we can treat this as a 2Dimensional Rectangle becasue we desing mouse dosen't exceed Screen
            //That is Z axis is not shown

            Rect ColumnRect = new Rect((dLocation - 30), 0, 40, this.RowHeight);
            // The hit area runs from 30 pixels left of that edge to 10 pixels right of it, over
            // the header row height starting at y 0. With widths 40 and 100, no scroll and the
            // point (135, 10), the edge is 140 and the area spans 110 to 150, so the result is
            // true whenever RowHeight is at least 10.
            Rect MouseRect = new Rect(pt, new Size(1, 1));

            if (MouseRect.IntersectsWith(ColumnRect))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Gets the MaximumParent Row Index
        /// </summary>
        /// <param name="iChildorParent"></param>
        /// <param name="iChild"></param>
        /// <returns></returns>
        private void GetParentRowIndex(int iChild, ref List<int> arrParent)
        {
            // Collects ancestors from nearest to farthest. m_lstTreeIndex is read at the parent
            // index minus one, so row numbers run one ahead of list positions. Entry 7 with parent
            // 4, entry 3 with parent 2 and entry 1 with parent 0 give the list 4, 2.
            arrParent.Add(this.m_lstTreeIndex[iChild].iParentRowIndex);

            // Recursion stops at the first ancestor whose own parent is 0 or less. A child whose
            // parent is 0 would read position -1 and throw, so callers must pass only children
            // whose parent is at least 1.
            if (m_lstTreeIndex[m_lstTreeIndex[iChild].iParentRowIndex - 1].iParentRowIndex > 0)
            {
                GetParentRowIndex(m_lstTreeIndex[iChild].iParentRowIndex - 1, ref arrParent);
            }
        }
        #endregion
    }
}
