using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System;
using System.Data;
using System.Linq;
using FocusWpfControls;
using Focus.Common.DataStructs;
using Focus.Common;

namespace FControls
{
    /// <summary>
    /// Interaction logic for FGrid.xaml
    /// </summary>
    public partial class FGrid : Grid
    {
        #region PORTED FROM FGRID
        protected virtual void DrawRectangleForTreeNode(Rect rct, DrawingContext g, int r, double height, bool blnFrozenContext, double dHorizontalScroll)
        {
            try
            {
                double dWidth = getColumnLocation(m_iTreeColumnIndex, false);
                dWidth = dWidth + 5;
                dWidth = dWidth + m_lstTreeIndex[r - 1].iHeirarchyIndex * 15 - dHorizontalScroll;
                Rect rc = new Rect(new Point(dWidth, height - 18), new Size(10, 10));
                System.Windows.Media.Pen pen = new System.Windows.Media.Pen(System.Windows.Media.Brushes.Black, 1);
                g.DrawRectangle(System.Windows.Media.Brushes.Transparent, pen, rc);
                System.Windows.Media.ImageSource source;
                BitmapImage imgSource = new BitmapImage();
                imgSource.BeginInit();
                if (!m_lstTreeIndex[r - 1].IsExpanded)
                {
                    imgSource.UriSource = new Uri("pack://application:,,,/FControls;component/Resources/TreeClose.jpg");
                }
                else
                {
                    imgSource.UriSource = new Uri("pack://application:,,,/FControls;component/Resources/OpenTree.jpg");
                }
                imgSource.EndInit();
                source = imgSource;
                g.DrawImage(source, rc);
                m_arrNodeRectangle[r] = rc.X + FConvert.SEPARATOR + rc.Y;
                System.Windows.Media.Pen p = new System.Windows.Media.Pen(System.Windows.Media.Brushes.Black, 1);
                p.DashStyle = DashStyles.Dash;
                g.DrawLine(p, new Point(dWidth + 10, height - 13), new Point(dWidth + 20, height - 13));
                dWidth += 10;

                rc = new Rect(new Point(dWidth + 10, height - 20), new Size(15, 15));
                pen = new System.Windows.Media.Pen(System.Windows.Media.Brushes.Black, 1);
                g.DrawRectangle(System.Windows.Media.Brushes.Transparent, pen, rc);
                if (m_lstTreeIndex[r - 1].IsChecked == true)
                {
                    imgSource = new BitmapImage();
                    imgSource.BeginInit();
                    imgSource.UriSource = new Uri("pack://application:,,,/FControls;component/Resources/Check.jpg");
                    imgSource.EndInit();
                    rc.Width = rc.Height = 10;
                    rc.X += 3;
                    rc.Y += 3;
                    source = imgSource;
                    g.DrawImage(source, rc);
                }
                dWidth += 25;
                m_lstTreeIndex[r - 1].EndLocation = dWidth;
                m_arrCheckboxPosition[r] = rc.X + FConvert.SEPARATOR + rc.Y;
            }
            catch (Exception ex)
            {
                General.TraceError(ex.Message);
            }
        }
        /// <summary>
        /// Function which is use to Draw GridLines,On grid
        /// </summary>
        protected virtual void DrawGridRowLines(DrawingContext g, int iCount, double dGridHeight, bool bDrawFrozenRows)
        {
            bool blnFrozenPresent = false;
            double dY, dHeight = 0;

            for (int iRowCount = 0; iRowCount < GridRows; iRowCount++)
            {
                dGridHeight += m_arrRowHeight[iRowCount];
                if (m_arrRowHeight[iRowCount] == 0 || m_arrRowWidth[iRowCount] > ActualHeight * 2)
                {
                    m_arrRowWidth[iCount] = dGridHeight;
                    iCount++;
                }
                else if (bDrawFrozenRows)
                {
                    if (iCount > m_iFreezeRowIndex)
                        return;
                    if (m_iFreezeRowIndex > -1)
                    {
                        if (iCount <= m_iFreezeRowIndex)
                        {
                            m_arrRowWidth[iCount] = dGridHeight;
                            g.DrawLine(line, new Point(0, dGridHeight), new Point(m_dCalculateWidth, dGridHeight));

                            if (iRowCount > 0)
                            {
                                Rect rect;

                                if (RowHeaderVisible == true)
                                {
                                    rect = new Rect(
                                    new Point(0, dGridHeight - m_arrRowHeight[iRowCount]),
                                    new Size(m_arrColumnWidth[0], m_arrRowHeight[iRowCount])
                                    );
                                    g.DrawRectangle(m_brGridBackground, line, rect);
                                    if (ShowSerialNumber)
                                    {
                                        DrawNumberOnRowHeader(rect, g, iRowCount + 1);
                                    }
                                    if (m_lstMarkRows.Count > 0 && m_lstMarkRows.Count > iRowCount && (m_lstMarkRows.IndexOf(iRowCount) > -1))
                                    {
                                        DrawErrorRectangle(rect, g);
                                    }
                                }
                                if (RowHeaderVisible == false)
                                {
                                    rect = new Rect(
                                    new Point(0, dGridHeight - m_arrRowHeight[iRowCount]),
                                     new Size(m_dCalculateWidth, m_arrRowHeight[iRowCount])
                                    );
                                }
                                else
                                {
                                    rect = new Rect(
                                    new Point(m_arrColumnWidth[0], dGridHeight - m_arrRowHeight[iRowCount]),
                                    new Size(m_dCalculateWidth - m_arrColumnWidth[0], m_arrRowHeight[iRowCount])
                                    );
                                }

                                g.DrawRectangle(System.Windows.Media.Brushes.Silver, line, rect);



                            }
                        }
                        iCount++;
                    }
                }
                else
                {
                    if (m_iFreezeRowIndex > -1)
                    {
                        if (iCount > m_iFreezeRowIndex)
                        {
                            dGridHeight -= (blnFrozenPresent ? 0 : m_dScrVert);
                            if (dGridHeight > m_arrRowWidth[m_iFreezeRowIndex] && dGridHeight >= 0)
                            {
                                g.DrawLine(line, new Point(0, dGridHeight), new Point(m_dCalculateWidth, dGridHeight));
                                Rect rect;
                                if (m_dScrVert > 0)
                                {
                                    if (RowHeaderVisible == true)
                                    {
                                        if (dGridHeight - m_arrRowWidth[m_iFreezeRowIndex] <= m_arrRowHeight[0])
                                        {
                                            rect = new Rect(
                                                    new Point(m_arrColumnWidth[0], m_arrRowWidth[m_iFreezeRowIndex]),
                                                    new Size(m_dCalculateWidth - m_arrColumnWidth[0], dGridHeight - m_arrRowWidth[m_iFreezeRowIndex])
                                                  );
                                        }
                                        else
                                        {
                                            rect = new Rect(
                                               new Point(m_arrColumnWidth[0], dGridHeight - m_arrRowHeight[iRowCount]),
                                               new Size(m_dCalculateWidth - m_arrColumnWidth[0], m_arrRowHeight[iRowCount])
                                               );
                                        }
                                    }
                                    else
                                    {
                                        if (dGridHeight - m_arrRowWidth[m_iFreezeRowIndex] <= m_arrRowHeight[0])
                                        {
                                            rect = new Rect(
                                                    new Point(0, m_arrRowWidth[m_iFreezeRowIndex]),
                                                    new Size(m_dCalculateWidth, dGridHeight - m_arrRowWidth[m_iFreezeRowIndex])
                                                  );
                                        }
                                        else
                                        {
                                            rect = new Rect(
                                                new Point(0, dGridHeight - m_arrRowHeight[iRowCount]),
                                                new Size(m_dCalculateWidth, m_arrRowHeight[iRowCount])
                                                );
                                        }
                                    }

                                }
                                else
                                {
                                    if (RowHeaderVisible == true)
                                    {
                                        rect = new Rect(
                                                new Point(m_arrColumnWidth[0], dGridHeight - m_arrRowHeight[iRowCount]),
                                                new Size(m_dCalculateWidth - m_arrColumnWidth[0], m_arrRowHeight[iRowCount])
                                                );
                                    }
                                    else
                                    {
                                        rect = new Rect(
                                            new Point(0, dGridHeight - m_arrRowHeight[iRowCount]),
                                            new Size(m_dCalculateWidth, m_arrRowHeight[iRowCount])
                                            );
                                    }
                                }
                                if (iRowCount > 0)
                                {
                                    if (m_arrBrRows.Where(p => p.iRowIndx == iRowCount - 1).ToArray().Length == 0)
                                    {
                                        DrawAlternateRows(rect, g, iRowCount, dGridHeight, false);
                                    }
                                    if (rect.Height >= m_arrRowHeight[0])
                                    {
                                        if (RowHeaderVisible == true && ShowSerialNumber)
                                        {
                                            DrawNumberOnRowHeader(rect, g, iRowCount);
                                        }
                                        if (m_lstMarkRows.Count > 0 && m_lstMarkRows.Count > iRowCount && (m_lstMarkRows.IndexOf(iRowCount) > -1))
                                        {
                                            DrawErrorRectangle(rect, g);
                                        }
                                    }
                                    if (iRowCount == GridRows - 1)
                                    {
                                        rect.Y = dGridHeight;
                                        iRowCount++;
                                        DrawAlternateRows(rect, g, iRowCount, dGridHeight, false);
                                        if (RowHeaderVisible == true && ShowSerialNumber)
                                        {
                                            DrawNumberOnRowHeader(rect, g, iRowCount);
                                        }
                                        if (m_lstMarkRows.Count > 0 && m_lstMarkRows.Count > iRowCount && (m_lstMarkRows.IndexOf(iRowCount) > -1))
                                        {
                                            DrawErrorRectangle(rect, g);
                                        }
                                    }
                                }
                            }
                            m_arrRowWidth[iCount] = dGridHeight;
                            blnFrozenPresent = true;
                        }
                        iCount++;
                    }
                    else
                    {
                        dGridHeight -= (blnFrozenPresent ? 0 : m_dScrVert);
                        if (dGridHeight >= 0 && dGridHeight <= ActualHeight)
                        {
                            g.DrawLine(line, new Point(0, dGridHeight), new Point(m_dCalculateWidth - m_dScrHorz, dGridHeight));
                            if (dGridHeight - m_arrRowHeight[iRowCount] < 0)
                            {
                                dY = 0;
                                dHeight = dGridHeight;
                            }
                            else
                            {
                                dY = dGridHeight - m_arrRowHeight[iRowCount];
                                dHeight = m_arrRowHeight[iRowCount];
                            }
                            Rect rect;
                            if (RowHeaderVisible == true)
                            {
                                rect = new Rect(
                                new Point(m_arrColumnWidth[0], dY),
                                new Size(m_dCalculateWidth - m_dScrHorz - m_arrColumnWidth[0], dHeight)
                                );
                            }
                            else
                            {
                                rect = new Rect(
                                   new Point(0, dY),
                                  new Size(m_dCalculateWidth, dHeight)
                               );
                            }
                            if (iRowCount > 0)
                            {
                                BrushRows[] brShared;
                                brShared = m_arrBrRows.Where(p => p.iRowIndx == iRowCount - 1).ToArray();
                                if (brShared.Length == 0)
                                {
                                    DrawAlternateRows(rect, g, iRowCount, dGridHeight, false);
                                }
                                else
                                {
                                    g.DrawRectangle(brShared[0].brRows, new System.Windows.Media.Pen(brShared[0].brRows, 0.5), rect);
                                }
                                if (RowHeaderVisible == true && ShowSerialNumber)
                                {
                                    DrawNumberOnRowHeader(rect, g, iRowCount);
                                }
                                if (m_lstMarkRows.Count > 0 && (m_lstMarkRows.IndexOf(iRowCount - 1) > -1))
                                {
                                    DrawErrorRectangle(rect, g);
                                }
                            }

                            int iColCnt = 0;
                            if (RowHeaderVisible == true)
                            {
                                iColCnt++;
                            }
                            #region Readonly shading on columns/*
                            for (int iCol = 0; iCol < Columns.Count; iCol++)
                            {
                                if (Columns[iCol].ReadOnly)
                                {
                                    Rect rctColumn = new Rect(
                                                         new Point(getColumnLocation(iColCnt + iCol, false) - m_dScrHorz, dY),
                                                         new Size(m_arrColumnWidth[iColCnt + iCol], dHeight)
                                                       );
                                    System.Windows.Media.Pen penColumnBorder = new Pen(m_brGridlines, 0.5);
                                    g.DrawRectangle(m_brMainGrid, penColumnBorder, rctColumn);
                                }
                            }

                            for (int iCol = 0; iCol < m_arrBrColumns.Count; iCol++)
                            {
                                Int32 iColNo = (m_arrBrColumns[iCol] as BrushColumns).iColIndx;
                                Rect rctColumn = new Rect(
                                                      new Point(getColumnLocation(iColCnt + iColNo, false) - m_dScrHorz, dY),
                                                       new Size(m_arrColumnWidth[iColCnt + iColNo], dHeight)
                                                   );
                                System.Windows.Media.Pen penColumnBorder = new Pen(m_brGridlines, 0.5);
                                g.DrawRectangle((m_arrBrColumns[iCol] as BrushColumns).brColumn, penColumnBorder, rctColumn);
                            }
                            #endregion
                            if (iRowCount == GridRows - 1)
                            {
                                rect.Y = dGridHeight;
                                iRowCount++;
                                rect.Height = m_arrRowHeight[iRowCount];
                                dHeight = m_arrRowHeight[m_arrRowHeight.Length - 1];

                                if (m_arrBrRows.Where(p => p.iRowIndx == iRowCount - 1).ToArray().Length == 0)
                                {
                                    DrawAlternateRows(rect, g, iRowCount, dGridHeight, false);
                                }
                                if (RowHeaderVisible == true && ShowSerialNumber)
                                {
                                    DrawNumberOnRowHeader(rect, g, iRowCount);
                                }
                                if (m_lstMarkRows.Count > 0 && m_lstMarkRows.Count > iRowCount && (m_lstMarkRows.IndexOf(iRowCount) > -1))
                                {
                                    DrawErrorRectangle(rect, g);
                                }
                                #region Readonly shading on columns/*
                                if (Columns.Where(p => p.ReadOnly) != null)
                                {
                                    for (int iCol = 0; iCol < Columns.Count; iCol++)
                                    {
                                        if (Columns[iCol].ReadOnly)
                                        {
                                            Rect rctColumn = new Rect(
                                                                 new Point(getColumnLocation(iColCnt + iCol, false) - m_dScrHorz, dGridHeight),
                                                                 new Size(m_arrColumnWidth[iColCnt + iCol], dHeight)
                                                               );
                                            System.Windows.Media.Pen penColumnBorder = new Pen(m_brGridlines, 0.5);
                                            g.DrawRectangle(m_brMainGrid, penColumnBorder, rctColumn);
                                        }
                                    }
                                }
                                if (m_arrBrColumns.Count > 0)
                                {
                                    for (int iCol = 0; iCol < m_arrBrColumns.Count; iCol++)
                                    {
                                        Int32 iColNo = (m_arrBrColumns[iCol] as BrushColumns).iColIndx;
                                        Rect rctColumn = new Rect(
                                                              new Point(getColumnLocation(iColCnt + iColNo, false) - m_dScrHorz, dGridHeight),
                                                               new Size(m_arrColumnWidth[iColCnt + iColNo], dHeight)
                                                           );
                                        System.Windows.Media.Pen penColumnBorder = new Pen(m_brGridlines, 0.5);
                                        g.DrawRectangle((m_arrBrColumns[iCol] as BrushColumns).brColumn, penColumnBorder, rctColumn);
                                    }
                                }
                                #endregion
                            }


                        }
                        m_arrRowWidth[iCount] = dGridHeight;
                        iCount++;
                        blnFrozenPresent = true;
                    }
                }
            }
        }


        protected void DrawSortColumnImage(Rect rctSort, DrawingContext g)
        {
            BitmapImage imgSource = new BitmapImage();
            imgSource.BeginInit();
            if (m_bAscending)
            {
                imgSource.UriSource = new Uri("pack://application:,,,/FControls;component/Resources/DownArrow.png");
            }
            else
            {
                imgSource.UriSource = new Uri("pack://application:,,,/FControls;component/Resources/UpArrow.png");
            }
            imgSource.EndInit();
            g.DrawImage(imgSource, rctSort);
        }

        #endregion
        #region IGrid Members
        UIElement AddControlToCell(int iRowIndex, int iColIndex, bool bCheck, bool bClear)
        {
            UIElement obj = null;
            if (iColIndex == -1)
                return null;
            int iCol = RowHeaderVisible ? iColIndex + 1 : iColIndex;
            if (Columns[iColIndex].ColumnType == GridColumnType.CheckBox)
            {
                m_chkControl.IsChecked = false;
                obj = m_chkControl;
                if (bCheck)
                    SetControl(iRowIndex, iColIndex, m_chkControl);
            }
            else if (Columns[iColIndex].ColumnType == GridColumnType.TextBox)
            {
                m_txtControl.Text = string.Empty;
                obj = m_txtControl;
                if (bCheck)

                    SetControl(iRowIndex, iColIndex, m_txtControl);
            }
            else if (Columns[iColIndex].ColumnType == GridColumnType.FTextBox)
            {
                StoreFTextBoxControl objControl = m_lstFTextBox.ToArray().Where(p => p.iColIndex == Convert.ToInt32(RowHeaderVisible ? iColIndex + 1 : iColIndex)).First();
                objControl.objfTextBox.Text = string.Empty;
                obj = objControl.objfTextBox;
                if (bCheck)
                    SetControl(iRowIndex, iColIndex, objControl.objfTextBox);
            }
            else if (Columns[iColIndex].ColumnType == GridColumnType.FPasswordBox)
            {
                StoreFPasswordBoxControl objControl = m_lstFPasswordBox.ToArray().Where(p => p.iColIndex == Convert.ToInt32(RowHeaderVisible ? iColIndex + 1 : iColIndex)).First();
                objControl.objfPasswordBox.Text = string.Empty;
                obj = objControl.objfPasswordBox;
                if (bCheck)
                    SetControl(iRowIndex, iColIndex, objControl.objfPasswordBox);
            }
            else if (Columns[iColIndex].ColumnType == GridColumnType.PopUp)
            {
                SetControl(iRowIndex, iColIndex, null);
            }
            else if (Columns[iColIndex].ColumnType == GridColumnType.SpinControl)
            {
                FSpinControl objSpinControl = (FSpinControl)Columns[iColIndex].CtrlColumn;
                obj = m_spinControl;
                if (bCheck)
                    SetControl(iRowIndex, iColIndex, m_spinControl);
            }
            else if (Columns[iColIndex].ColumnType == GridColumnType.Combobox)
            {
                foreach (StoreComboColumns objComboColumn in m_arrComboColumnList)
                {
                    if (objComboColumn.iColIndex == iCol)
                    {
                        objComboColumn.cmb.SelectedIndex = -1;
                        obj = objComboColumn.cmb;
                        if (bCheck)
                            SetControl(iRowIndex, iColIndex, objComboColumn.cmb);
                    }
                }
            }
            else if (Columns[iColIndex].ColumnType == GridColumnType.OptionControl)
            {
                foreach (StoreOptionControls OpCtrl in m_arrOptionColumnList)
                {
                    if (OpCtrl.iColIndex == iCol)
                    {
                        if (bClear)
                        {
                            OpCtrl.optControl.SelectedID = -1;
                            OpCtrl.optControl.Text = string.Empty;
                        }
                        obj = OpCtrl.optControl;
                        if (bCheck)
                            SetControl(iRowIndex, iColIndex, OpCtrl.optControl);
                    }
                }
            }
            else if (Columns[iColIndex].ColumnType == GridColumnType.DocumentControl)
            {
                foreach (StoreDOcumentControls Dctrl in m_arrDocumentColumnList)
                {
                    if (Dctrl.iColindex == iCol)
                    {
                        Dctrl.docControl.txtDocName.Text = string.Empty;
                        obj = Dctrl.docControl;
                        if (bCheck)
                            SetControl(iRowIndex, iColIndex, Dctrl.docControl);
                    }
                }
            }
            else if (Columns[iColIndex].ColumnType == GridColumnType.Date)
            {
                obj = m_dtPicker;
                if (!string.IsNullOrEmpty(Columns[iColIndex].DateFormat))
                {
                    m_dtPicker.CustomFormat = Columns[iColIndex].DateFormat;
                }
                else
                {
                    m_dtPicker.CustomFormat = m_strDefDateFormat;
                }
                if (bCheck)
                    SetControl(iRowIndex, iColIndex, m_dtPicker);
            }
            else if (Columns[iColIndex].ColumnType == GridColumnType.Time)
            {
                obj = m_tmPicker;
                if (bCheck)
                    SetControl(iRowIndex, iColIndex, m_tmPicker);
            }
            return obj;
        }
        #endregion

        void Add2DValues(object[] objRow, int iArrayRowLength)
        {
            int iCols = 0;
            int k = 0;
            iArrayRowLength++;
            iCols = m_arrDataSorce[0].Length;

            if (m_arrMapping == null)
                MappingColumn(false, null, null);
            for (k = 0; k < iCols; k++)
            {
                int iCol;
                if (m_arrMapping[k] != -1 && objRow[m_arrMapping[k]] != null)
                {
                    iCol = RowHeaderVisible ? k + 1 : k;
                    if (IsNotNullOrEmpty(m_arrData[iArrayRowLength][iCol]))
                    {
                        if (m_arrData[iArrayRowLength][iCol].GetType() == typeof(ComboData))
                        {
                            ComboData objComboData = (ComboData)m_arrData[iArrayRowLength][iCol];
                            ComboBox cmbBox = ((ComboData)m_arrData[1][iCol]).CmbControl;
                            cmbBox.SelectedValue = objRow[m_arrMapping[k]];

                            if (cmbBox.SelectedValue != null)
                            {
                                objComboData.strDisplayMember = cmbBox.Text;
                                objComboData.objValueMember = cmbBox.SelectedValue;
                                m_arrData[iArrayRowLength][iCol] = objComboData;
                            }
                            else
                            {
                                objComboData.strDisplayMember = objRow[m_arrMapping[k]].ToString();
                                objComboData.objValueMember = objRow[m_arrMapping[k]].ToString();
                                m_arrData[iArrayRowLength][iCol] = objComboData;
                            }
                        }
                        else if (m_arrData[iArrayRowLength][iCol].GetType() == typeof(OptionData))
                        {
                            OptionData objOptionData = (OptionData)m_arrData[iArrayRowLength][iCol];
                            FOptionControl OptionControl = ((OptionData)m_arrData[1][iCol]).CtrlOption;
                            if (OptionControl.SelectedID != -1)
                            {
                                objOptionData.strDisplayMember = OptionControl.Text;
                                objOptionData.objPrimaryMember = OptionControl.SelectedID;
                                m_arrData[iArrayRowLength][iCol] = objOptionData;
                            }
                            else
                            {
                                objOptionData.strDisplayMember = objRow[m_arrMapping[k]].ToString();
                                objOptionData.objPrimaryMember = objRow[m_arrMapping[k]].ToString();
                                m_arrData[iArrayRowLength][iCol] = objOptionData;
                            }
                        }
                        else if (m_arrData[iArrayRowLength][iCol].GetType() == typeof(FDocumentControl))
                        {
                            DocumentData objDocumentData = (DocumentData)m_arrData[iArrayRowLength][iCol];
                            if (objRow[m_arrMapping[k]] != null)
                                objDocumentData.FileName = objRow[m_arrMapping[k]].ToString();
                            m_arrData[iArrayRowLength][iCol] = objDocumentData;
                        }
                        else if (m_arrData[iArrayRowLength][iCol].GetType() == typeof(DateTimePickerData))
                        {
                            DateTimePickerData objDateTimePickerData = (DateTimePickerData)m_arrData[iArrayRowLength][iCol];
                            if (objRow[m_arrMapping[k]] != null)
                            {
                                m_dtPicker.Date = Convert.ToInt32(objRow[m_arrMapping[k]]);
                                objDateTimePickerData.iDate = m_dtPicker.Date;
                                objDateTimePickerData.strDate = m_dtPicker.txtEdit.Text;
                            }
                            m_arrData[iArrayRowLength][iCol] = objDateTimePickerData;
                        }
                        else if (m_arrData[iArrayRowLength][iCol].GetType() == typeof(TimePickerData))
                        {
                            TimePickerData objTimePickerData = (TimePickerData)m_arrData[iArrayRowLength][iCol];
                            if (objRow[m_arrMapping[k]] != null)
                            {
                                m_tmPicker.Time = Convert.ToInt32(objRow[m_arrMapping[k]]);
                                objTimePickerData.iTime = m_tmPicker.Time;
                                objTimePickerData.strTime = m_tmPicker.txtTime.Text;
                            }
                            m_arrData[iArrayRowLength][iCol] = objTimePickerData;

                        }
                        else
                        {

                            CheckBoxControl[] arrDPCheckBox = m_lstCheckboxStatus.Where(p => p.iColumnIndex == iCol).ToArray();
                            if (arrDPCheckBox != null && arrDPCheckBox.Length > 0)
                            {
                                arrDPCheckBox[0].IsChecked[iArrayRowLength] = Convert.ToBoolean(objRow[m_arrMapping[k]]);
                                m_arrData[iArrayRowLength][iCol] = objRow[m_arrMapping[k]].ToString();
                            }
                            else
                            {
                                m_arrData[iArrayRowLength][iCol] = objRow[m_arrMapping[k]].ToString();
                            }
                        }
                    }
                    else
                    {
                        m_arrData[iArrayRowLength][iCol] = objRow[m_arrMapping[k]].ToString();
                    }
                }
            }
        }
    }
}
