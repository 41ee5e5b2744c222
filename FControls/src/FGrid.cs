/*
 * Keeps a grid's cell array, column definitions and per-column control registrations in step when
 * a column is moved, a decimal precision is set, a row or column is scrolled into view, or a
 * source record is copied into the cells. Cell data lives in m_arrData, a jagged array indexed by
 * data row and data column. When RowHeaderVisible is true, data column c matches Columns[c - 1],
 * because data column 0 is the row header. Record writes target row iCount + 1, so row 0 is never
 * filled from a record, and the column rotation writes back only from row 1 upward. Scrolling
 * compares GetRowHeight and getColumnLocation results with m_dScrVert, m_dScrHorz and the
 * control's actual size before moving svGrid. Typed cells resolve a raw value into display text
 * through a control: the one stored in row 1 of that column, or the shared date and time pickers.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using Focus.Common.DataStructs;


namespace FControls
{
	/// <summary>
	/// Interaction logic for FGrid.xaml
	/// </summary>
	public partial class FGrid : Grid
	{
		/// <summary>
		/// Moves the column at iOriginColumn to iDestinationColumn by rotating every column between
		/// them by one place. Both indices are data-array indices, so they include the row header
		/// column when it is shown. Example: moving 5 to 2 over columns A,B,C,D (2..5) leaves
		/// D,A,B,C, and moving 2 to 5 leaves B,C,D,A. Cells, combo/option/document/image/checkbox
		/// registrations, column definitions and data property names are rotated in one pass. Any
		/// exception is only traced, so a failure part way leaves some of these rotated and others
		/// not.
		/// </summary>
		private void ReorderColumn(int iOriginColumn, int iDestinationColumn)
		{
			int iRows =0;
			int iCount = 0;
			int iDestinationLocation = 0;
			// True when the column moves toward a lower index. After the swap below, the range is
			// always walked from low to high, and this flag alone decides the direction of the
			// rotation.
			bool blnIsMoveFirst = false;

			try
			{
				if (iOriginColumn > iDestinationColumn)
				{
					blnIsMoveFirst = true;
					int iOrgCol = iOriginColumn;
					iOriginColumn = iDestinationColumn;
					iDestinationColumn = iOrgCol;
				}

				//Save All Row Data
				object[][] arrTotData = new object[m_arrData.GetLength(0)][];
				// The snapshot covers only the affected range, for every row including row 0. This
				// lets the loops below overwrite m_arrData in place while still reading the values
				// from before the move.
				for (iRows = 0; iRows < arrTotData.GetLength(0); iRows++)
				{
					arrTotData[iRows] = new object[iDestinationColumn - iOriginColumn + 1];
				}

				// Column definitions for the range are captured once, during row 0's pass, and are
				// later reassigned in rotated order.
				List<GridColumnDetails> arrDetial = new List<GridColumnDetails>(iDestinationColumn - iOriginColumn + 1);
				for (iRows = 0; iRows < arrTotData.GetLength(0); iRows++)
				{
					iCount = 0;
					for (int iCol = iOriginColumn; iCol <= iDestinationColumn; iCol++)
					{
						arrTotData[iRows][iCount] = m_arrData[iRows][iCol];
						if (iRows == 0)
						{
							arrDetial.Add(this.Columns[RowHeaderVisible ? iCol - 1 : iCol]);
						}
						iCount++;
					}
				}

				// iCount tracks iCol - iOriginColumn through each loop, and is the offset used to
				// read both snapshots.
				iCount = 0;
				// lstMoved is shared by all five registration kinds for the whole pass. Example of
				// why it is needed: moving 2 to 4 re-indexes a registration at 2 to 4 during the
				// iCol 2 step. Without the list, the iCol 4 step would match that registration
				// again and move it to 3.
				List<object> lstMoved = new List<object>();
				for (int iCol = iOriginColumn; iCol <= iDestinationColumn; iCol++)
				{
					// Only these five column types keep a side list of registrations that holds a
					// column index. Other types need no index update here.
					GridColumnType _coltype = this.Columns[RowHeaderVisible ? iCol - 1 : iCol].ColumnType;
					switch (_coltype)
					{
						case GridColumnType.Combobox:
							// Only the first registration matching iCol is re-indexed. The index
							// is written in place while the loop goes on, so registrations already
							// moved in this pass are skipped.
							StoreComboColumns[] arrCombo = m_arrComboColumnList.OfType<StoreComboColumns>().ToArray().Where(t => t.iColIndex == iCol && !lstMoved.Contains(t)).ToArray();
							if (arrCombo.Length > 0)
							{
								lstMoved.Add(arrCombo[0]);
								// Leftward move: the registration at the high end of the range
								// wraps to iOriginColumn, and every other one shifts up by one. A
								// rightward move (else branch) wraps the low end to
								// iDestinationColumn and shifts the rest down by one.
								if (blnIsMoveFirst)
								{
									if (iCol == iDestinationColumn)
									{
										arrCombo[0].iColIndex = iOriginColumn;
									}
									else
									{
										arrCombo[0].iColIndex = iCol + 1;
									}
								}
								else
								{
									if (iCol == iOriginColumn)
									{
										arrCombo[0].iColIndex = iDestinationColumn;
									}
									else
									{
										arrCombo[0].iColIndex = iCol - 1;
									}
								}
							}
							break;
						// Option, document, image and checkbox registrations follow the same
						// wrap-and-shift rule as combos, each with its own list and its own index
						// field.
						case GridColumnType.OptionControl:
							StoreOptionControls[] arrOption = m_arrOptionColumnList.Where(t => t.iColIndex == iCol && !lstMoved.Contains(t)).ToArray();
							if (arrOption.Length > 0)
							{
								lstMoved.Add(arrOption[0]);
								if (blnIsMoveFirst)
								{
									if (iCol == iDestinationColumn)
									{
										arrOption[0].iColIndex = iOriginColumn;
									}
									else
									{
										arrOption[0].iColIndex = iCol + 1;
									}
								}
								else
								{
									if (iCol == iOriginColumn)
									{
										arrOption[0].iColIndex = iDestinationColumn;
									}
									else
									{
										arrOption[0].iColIndex = iCol - 1;
									}
								}
							}
							break;
						case GridColumnType.DocumentControl:
							StoreDOcumentControls[] arrDocument = m_arrDocumentColumnList.OfType<StoreDOcumentControls>().ToArray().Where(t => t.iColindex == iCol && !lstMoved.Contains(t)).ToArray();
							if (arrDocument.Length > 0)
							{
								lstMoved.Add(arrDocument[0]);
								if (blnIsMoveFirst)
								{
									if (iCol == iDestinationColumn)
									{
										arrDocument[0].iColindex = iOriginColumn;
									}
									else
									{
										arrDocument[0].iColindex = iCol + 1;
									}
								}
								else
								{
									if (iCol == iOriginColumn)
									{
										arrDocument[0].iColindex = iDestinationColumn;
									}
									else
									{
										arrDocument[0].iColindex = iCol - 1;
									}
								}
							}
							break;
						case GridColumnType.Image:
							ImageText[] arrImage = m_arrImageColumnList.OfType<ImageText>().ToArray().Where(t => t.iColIndex == iCol && !lstMoved.Contains(t)).ToArray();
							if (arrImage.Length > 0)
							{
								lstMoved.Add(arrImage[0]);
								if (blnIsMoveFirst)
								{
									if (iCol == iDestinationColumn)
									{
										arrImage[0].iColIndex = iOriginColumn;
									}
									else
									{
										arrImage[0].iColIndex = iCol + 1;
									}
								}
								else
								{
									if (iCol == iOriginColumn)
									{
										arrImage[0].iColIndex = iDestinationColumn;
									}
									else
									{
										arrImage[0].iColIndex = iCol - 1;
									}
								}
							}
							break;
						case GridColumnType.CheckBox:
							CheckBoxControl[] arrCheck = m_lstCheckboxStatus.OfType<CheckBoxControl>().ToArray().Where(t => t.iColumnIndex == iCol && !lstMoved.Contains(t)).ToArray();
							if (arrCheck.Length > 0)
							{
								lstMoved.Add(arrCheck[0]);
								if (blnIsMoveFirst)
								{
									if (iCol == iDestinationColumn)
									{
										arrCheck[0].iColumnIndex = iOriginColumn;
									}
									else
									{
										arrCheck[0].iColumnIndex = iCol + 1;
									}
								}
								else
								{
									if (iCol == iOriginColumn)
									{
										arrCheck[0].iColumnIndex = iDestinationColumn;
									}
									else
									{
										arrCheck[0].iColumnIndex = iCol - 1;
									}
								}
							}
							break;
					}

					//Move Column
					if (blnIsMoveFirst)
					{
						// Leftward move rotates right: the low end receives the saved last column
						// (offset iDestinationColumn - iOriginColumn), and each other column takes
						// the saved value one place to its left (iCount - 1).
						if (iCol == iOriginColumn)
						{
							// Only rows 1 to GridRows - 1 are written back, so row 0 of m_arrData
							// keeps its contents from before the move.
							for (iRows = 1; iRows < this.GridRows; iRows++)
							{
								m_arrData[iRows][iCol] = arrTotData[iRows][iDestinationColumn - iOriginColumn];
							}
						}
						else
						{
							for (iRows = 1; iRows < this.GridRows; iRows++)
							{
								m_arrData[iRows][iCol] = arrTotData[iRows][iCount - 1];
							}
						}
					}
					else
					{
						// Rightward move rotates left: the high end receives the saved first
						// column, and each other column takes the saved value one place to its
						// right (iCount + 1).
						if (iCol == iDestinationColumn)
						{
							for (iRows = 1; iRows < this.GridRows; iRows++)
							{
								m_arrData[iRows][iCol] = arrTotData[iRows][0];
							}
						}
						else
						{
							for (iRows = 1; iRows < this.GridRows; iRows++)
							{
								m_arrData[iRows][iCol] = arrTotData[iRows][iCount + 1];
							}
						}
					}
					iCount++;
				}

				//Change Grid Header Text
				iCount = 0;
				for (int iCol = iOriginColumn; iCol <= iDestinationColumn; iCol++)
				{
					// Column definitions rotate exactly as the cells did, so each definition stays
					// with its data.
					if (blnIsMoveFirst)
					{
						if (iCol == iOriginColumn)
						{
							this.Columns[RowHeaderVisible ? iCol - 1 : iCol] = arrDetial[arrDetial.Count - 1];
						}
						else
						{
							this.Columns[RowHeaderVisible ? iCol - 1 : iCol] = arrDetial[iCount - 1];
						}
					}
					else
					{
						if (iCol == iDestinationColumn)
						{
							this.Columns[RowHeaderVisible ? iCol - 1 : iCol] = arrDetial[0];
						}
						else
						{
							this.Columns[RowHeaderVisible ? iCol - 1 : iCol] = arrDetial[iCount + 1];
						}
					}


					// The data property name for each moved column is derived again from its new
					// definition. DataPropertyname is used if set, otherwise a nonzero ArrayIndex,
					// otherwise the column's position in Columns as text. Example: with the row
					// header shown and neither name nor ArrayIndex set, data column 3 gets "2".
					if (this.Columns[RowHeaderVisible ? iCol - 1 : iCol].DataPropertyname != null)
					{
						m_arrDataPropertyName[iCol] = this.Columns[RowHeaderVisible ? iCol - 1 : iCol].DataPropertyname;
					}
					else if (this.Columns[RowHeaderVisible ? iCol - 1 : iCol].ArrayIndex != 0 && this.Columns[RowHeaderVisible ? iCol - 1 : iCol].ArrayIndex.ToString() != string.Empty)
					{
						// These two fallbacks write at iCol, like the first branch.
						m_arrDataPropertyName[iCol] = this.Columns[RowHeaderVisible ? iCol - 1 : iCol].ArrayIndex.ToString().Trim();
					}
					else
					{
						m_arrDataPropertyName[iCol] = RowHeaderVisible ? (iCol - 1).ToString() : iCol.ToString();
					}

					iCount++;
				}

				// ColumnNames and m_arrColumnName are rebuilt over all columns, not just the moved
				// range. m_arrColumnName prefers Name and falls back to HeaderText, while
				// ColumnNames always joins HeaderText.
				ColumnNames = string.Empty;
				for (iCount = 0; iCount < this.Columns.Count; iCount++)
				{
					ColumnNames += this.Columns[iCount].HeaderText + ",";
					m_arrColumnName[RowHeaderVisible ? iCount + 1 : iCount] = string.IsNullOrEmpty(this.Columns[iCount].Name) ? this.Columns[iCount].HeaderText : this.Columns[iCount].Name;
				}

				// Drops the trailing comma, so headers A and B give "A,B". With no columns the
				// string is empty, so Remove throws and the catch below traces it.
				ColumnNames = ColumnNames.Remove(ColumnNames.Length - 1, 1);
            }
			catch (Exception ex)
			{
				General.TraceError(ex.Message);
			}
		}

		/// <summary>
		/// iColIndex is a Columns index. The precision is stored on the column definition, then the
		/// text box registration is looked up by data-array index, which is one higher when the row
		/// header shows. Only the first matching registration is updated. If none matches, only the
		/// column definition changes.
		/// </summary>
		public void SetPrecision(int iColIndex, int iPrecision)
		{
			Columns[iColIndex].Precision = iPrecision;
			if (RowHeaderVisible)
				iColIndex++;
			for (int i = 0; i < m_lstFTextBox.Count; i++)
			{
				if (m_lstFTextBox[i].iColIndex == iColIndex)
				{
					m_lstFTextBox[i].objfTextBox.DecimalPrecision = iPrecision;
					break;
				}
			}
		}

		/// <summary>
		/// Scrolls the grid vertically to bring the given row into view
		/// </summary>
		/// <param name="iRow"></param>
		public void ScrollToRow(int iRow)
		{
			iRow = iRow + 1; //For Header
			// Example: with a row height of 25, GetRowHeight 300 and m_dScrVert 290, 300 - 25 =
			// 275 is not past 290, so the view scrolls to 300 - 50 = 250. With m_dScrVert 0 and
			// ActualHeight 200 the first test fails, but 300 + 25 - 200 - 0 = 125 > 0, so it also
			// scrolls to 250. If neither test holds, nothing moves.
			double dColHeight =GetRowHeight(iRow);
			if ((dColHeight - m_arrRowHeight[iRow]) <= m_dScrVert)
			{
				svGrid.ScrollToVerticalOffset(dColHeight - (m_arrRowHeight[iRow] * 2));   //As Per Current Row
				this.InvalidateVisual();
			}
			else if ((dColHeight + m_arrRowHeight[iRow] - this.ActualHeight) - m_dScrVert > 0)
			{
				svGrid.ScrollToVerticalOffset(dColHeight - (m_arrRowHeight[iRow] * 2));   //As Per Current Row
				// m_dScrVert is advanced by the row's height only in this branch, and only with
				// m_blnDoNotAddHorizontalScroll set. The first branch never changes it.
				if (m_blnDoNotAddHorizontalScroll)
					m_dScrVert = m_arrRowHeight[iRow] + m_dScrVert;   //Load Time
				this.InvalidateVisual();
			}
		}

		//When Shortcut Key Call you must Pass Iamge/Document and Option button Only
		private void SetFocusToControl(int iRow, int iColumn)
		{
			// Unlike ScrollToRow, iRow is used as given, with no header offset added. When the
			// column location exceeds ActualWidth plus m_dScrHorz, the offset becomes the location
			// minus ActualWidth, since the two m_dScrHorz terms cancel. Example: location 900,
			// width 600 and m_dScrHorz 100 give 200 > 0, so the offset becomes 300.
			double dColLocation = getColumnLocation(iColumn,true);
			if ((dColLocation - this.ActualWidth) - m_dScrHorz > 0)
			{
				svGrid.ScrollToHorizontalOffset(dColLocation - this.ActualWidth - m_dScrHorz + m_dScrHorz);
			}

			// The first data column always resets the horizontal offset to 0, overriding the
			// scroll just above.
			if (RowHeaderVisible && iColumn == 1)
				svGrid.ScrollToHorizontalOffset(0);
			else if (iColumn == 0)
				svGrid.ScrollToHorizontalOffset(0);

			// The vertical tests and targets match ScrollToRow, including the m_dScrVert update.
			double dColHeight = GetRowHeight(iRow);
			if ((dColHeight - m_arrRowHeight[iRow]) <= m_dScrVert)
			{
				svGrid.ScrollToVerticalOffset(dColHeight - (m_arrRowHeight[iRow] * 2));
				this.InvalidateVisual();
			}
			else if ((dColHeight + m_arrRowHeight[iRow] - this.ActualHeight) - m_dScrVert > 0)
			{
				svGrid.ScrollToVerticalOffset(dColHeight - (m_arrRowHeight[iRow] * 2));
				if (m_blnDoNotAddHorizontalScroll)
					m_dScrVert = m_arrRowHeight[iRow] + m_dScrVert;   //Load Time
				this.InvalidateVisual();
			}
		}

		//When Down or Right Key Event
		private void SetFocusToControl(bool blnVertical)
		{
			// Works on the current cell held in m_objGridIndex and handles one axis per call:
			// false scrolls horizontally, true vertically. The horizontal target overshoots
			// location minus ActualWidth by 20.
			if (!blnVertical)
			{
				double dColLocation =getColumnLocation(m_objGridIndex.iCuurentColIndex, true);
				if ((dColLocation - this.ActualWidth) - m_dScrHorz > 0)
				{
					svGrid.ScrollToHorizontalOffset(dColLocation - this.ActualWidth - m_dScrHorz + m_dScrHorz + 20);
				}
			}
			else
			{
				// Vertically, it steps one row height up or down from m_dScrVert rather than
				// positioning relative to the row. It also adds 25 to the bottom test when
				// m_bShowCalculateGrid is set. Example: row height 25, m_dScrVert 100,
				// ActualHeight 200 and GetRowHeight 310 with the calculate grid shown give 310 +
				// 25 + 25 - 200 - 100 = 60 > 0, so the offset becomes 125. Unlike the other
				// overload, it does not call InvalidateVisual.
				double dColHeight =  GetRowHeight(m_objGridIndex.iCurrentRowIndex);
				if ((dColHeight - m_arrRowHeight[m_objGridIndex.iCurrentRowIndex]) <= m_dScrVert)
				{
					svGrid.ScrollToVerticalOffset(m_dScrVert - (m_arrRowHeight[m_objGridIndex.iCurrentRowIndex]));
				}
				else if ((dColHeight + m_arrRowHeight[m_objGridIndex.iCurrentRowIndex] + (m_bShowCalculateGrid == true ? 25 : 0) - this.ActualHeight) - m_dScrVert > 0)
				{
					svGrid.ScrollToVerticalOffset(m_arrRowHeight[m_objGridIndex.iCurrentRowIndex] + m_dScrVert);
					if (m_blnDoNotAddHorizontalScroll)
						m_dScrVert = m_arrRowHeight[m_objGridIndex.iCurrentRowIndex] + m_dScrVert;   //Load Time
				}
			}
		}

		/// <summary>
		/// Copies one source record into data row iCount + 1. With blnCheck true, the record is the
		/// field array f, and m_arrMapping[j] gives the data column for field j, already counting
		/// any row header column; iArrayColLength is not used. Otherwise the record is
		/// m_arrDataSorce[iCount], and m_arrMapping[i] picks the source column for grid column i. A
		/// cell that passes IsNotNullOrEmpty is updated according to its runtime type. Any other
		/// cell receives the raw value or a precision-formatted one.
		/// </summary>
		private void SetDataSourceValueToArray(bool blnCheck, ClassFieldInfo[] f, int iCount, int iArrayColLength)
		{
			if (blnCheck)
			{
				for (int j = 0; j < f.Length; j++)
				{
					// A field is skipped when it is null, unmapped (-1), mapped past the row's
					// length, or holds a null value. A skipped field leaves its cell unchanged.
					if (f[j] != null && m_arrMapping[j] != -1 && m_arrMapping[j] < m_arrData[iCount + 1].Length && f[j].fldValue != null)
					{
						if (IsNotNullOrEmpty(m_arrData[iCount + 1][m_arrMapping[j]]))
						{
							if (m_arrData[iCount + 1][m_arrMapping[j]].GetType() == typeof(ComboData))
							{
								ComboData objComboData = (ComboData)m_arrData[iCount + 1][m_arrMapping[j]];
								// The combo control kept in row 1 of the column resolves the
								// value: SelectedValue is set from the value's string form and
								// Text is read back. If SelectedValue stays null, the raw string
								// fills both members.
								ComboBox cm = ((ComboData)m_arrData[1][m_arrMapping[j]]).CmbControl;
								cm.SelectedValue = Convert.ToString(f[j].fldValue);
								if (cm.SelectedValue != null)
								{
									objComboData.strDisplayMember = cm.Text;
									objComboData.objValueMember = cm.SelectedValue;
									m_arrData[iCount + 1][m_arrMapping[j]] = objComboData;
								}
								else
								{
									objComboData.strDisplayMember = Convert.ToString(f[j].fldValue);
									objComboData.objValueMember = Convert.ToString(f[j].fldValue);
									m_arrData[iCount + 1][m_arrMapping[j]] = objComboData;
								}
							}
							else if (m_arrData[iCount + 1][m_arrMapping[j]].GetType() == typeof(DocumentData))
							{
								// A DocumentData value replaces both the name and the contents.
								// Any other value replaces only FileName and keeps the existing
								// FileData.
								DocumentData objComboDocument = (DocumentData)m_arrData[iCount + 1][m_arrMapping[j]];
								if (f[j].fldValue.GetType() == typeof(DocumentData))
								{
									DocumentData objDOc = (DocumentData)f[j].fldValue;
									objComboDocument.FileName = objDOc.FileName;
									objComboDocument.FileData = objDOc.FileData;
								}
								else
								{
									objComboDocument.FileName = Convert.ToString(f[j].fldValue);
								}
								m_arrData[iCount + 1][m_arrMapping[j]] = objComboDocument;
							}
							else if (m_arrData[iCount + 1][m_arrMapping[j]].GetType() == typeof(DateTimePickerData))
							{
								DateTimePickerData objDatePicker = (DateTimePickerData)m_arrData[iCount + 1][m_arrMapping[j]];
								int iDate = Convert.ToInt32(f[j].fldValue);
								if (iDate > 0)
								{   
									m_dtPicker.Date =  iDate;
								}
								objDatePicker.iDate = Convert.ToInt32(f[j].fldValue);
								objDatePicker.strDate = iDate > 0 ? m_dtPicker.txtEdit.Text : "";
								m_arrData[iCount + 1][m_arrMapping[j]] = objDatePicker;
							}
							else if (m_arrData[iCount + 1][m_arrMapping[j]].GetType() == typeof(TimePickerData))
							{
								TimePickerData objTimePicker = (TimePickerData)m_arrData[iCount + 1][m_arrMapping[j]];
								// Time cells follow the date rule, using m_tmPicker and its
								// txtTime text.
								int iTime = Convert.ToInt32(f[j].fldValue);
								if (iTime > 0)
								{
									m_tmPicker.Time = iTime;
								}
								objTimePicker.iTime = Convert.ToInt32(f[j].fldValue);
								objTimePicker.strTime = iTime > 0 ? m_tmPicker.txtTime.Text : "";
								m_arrData[iCount + 1][m_arrMapping[j]] = objTimePicker;
							}
							else if (m_arrData[iCount + 1][m_arrMapping[j]].GetType() == typeof(OptionData))
							{
								OptionData objOption = (OptionData)m_arrData[iCount + 1][m_arrMapping[j]];
								int iComboParseResult = -1;
								if (((OptionData)m_arrData[1][m_arrMapping[j]]).DisplayPropertyName != null && ((OptionData)m_arrData[1][m_arrMapping[j]]).DisplayPropertyName != string.Empty)
								{
									// When a display property is set, the display text comes from
									// that field of this record.
									iComboParseResult = MappingColumn(true, f, objOption.DisplayPropertyName);
									// f is indexed by the MappingColumn result directly, so that
									// call must return a valid field index for
									// DisplayPropertyName.
									objOption.strDisplayMember = Convert.ToString(f[iComboParseResult].fldValue);
									objOption.objPrimaryMember = f[j].fldValue;
									m_arrData[iCount + 1][m_arrMapping[j]] = objOption;
								}
								else
								{
									FOptionControl cm = ((OptionData)m_arrData[1][m_arrMapping[j]]).CtrlOption;
									// A value that does not fit in an int is traced.
									// SelectedID is then set to -1, which falls back
									// to raw text.
									try
									{
										cm.SelectedID = Convert.ToInt32(f[j].fldValue);
									}
									catch(Exception ex)
									{
										General.TraceError(ex.Message);
										cm.SelectedID = -1;
									}

									if (cm.SelectedID != -1)
									{
										objOption.strDisplayMember = cm.Text;
										objOption.objPrimaryMember = cm.SelectedID;
										m_arrData[iCount + 1][m_arrMapping[j]] = objOption;
									}
									else
									{
										objOption.strDisplayMember = Convert.ToString(f[j].fldValue);
										objOption.objPrimaryMember = Convert.ToString(f[j].fldValue);
										m_arrData[iCount + 1][m_arrMapping[j]] = objOption;
									}
								}
							}
							else if (m_arrMapping[j] < m_arrColumns.Count)
							{
								// Plain cells are rewritten only when the mapped column is within
								// m_arrColumns. iMapIndex drops the row header column to reach the
								// definition.
								int iMapIndex = RowHeaderVisible ? m_arrMapping[j] - 1 : m_arrMapping[j];
								if (m_arrColumns[iMapIndex].DataType == ColumnDataType.Decimal || m_arrColumns[iMapIndex].DataType == ColumnDataType.Double)
								{
									// With a precision set, the value is rounded through
									// fixed-point text and stored as a decimal, for Double columns
									// too. An empty value is first replaced by "0" in the caller's
									// field itself. Example: precision 2 and 3.14159 store 3.14m.
									if (m_arrColumns[iMapIndex].Precision > 0)
									{
										if (string.IsNullOrEmpty(f[j].fldValue.ToString()))
											f[j].fldValue = "0";
										string sVal = string.Format("{0:f" + Columns[iMapIndex].Precision + "}", Convert.ToDecimal(f[j].fldValue));
										m_arrData[iCount + 1][m_arrMapping[j]] = m_arrColumns[iMapIndex].DataType == ColumnDataType.Decimal ? Convert.ToDecimal(sVal) : Convert.ToDecimal(sVal);
									}
									else
										m_arrData[iCount + 1][m_arrMapping[j]] = f[j].fldValue;
								}
								else
									m_arrData[iCount + 1][m_arrMapping[j]] = f[j].fldValue;
							}
						}
						else
						{
							// Empty cell: bool and bool? fields also set this row's state on the
							// checkbox registration, matched by data column. Numeric values with a
							// precision are stored as formatted strings rather than decimals.
							// Example: precision 2 and 5 store "5.00".
							int iMapIndex = RowHeaderVisible ? m_arrMapping[j] - 1 : m_arrMapping[j];
							if (f[j].fldType == typeof(bool) || f[j].fldType == typeof(bool?))
							{
								CheckBoxControl[] arrCheck = m_lstCheckboxStatus.Where(p => p.iColumnIndex == m_arrMapping[j]).ToArray();
								if (arrCheck != null && arrCheck.Length > 0)
								{
									arrCheck[0].IsChecked[iCount + 1] = Convert.ToBoolean(f[j].fldValue);
								}
								m_arrData[iCount + 1][m_arrMapping[j]] = f[j].fldValue;
							}
							else
							{
								// Here the bound is Columns.Count. Beyond it, the raw value is
								// stored without formatting.
								if (m_arrMapping[j] < Columns.Count)
								{
									if (Columns[iMapIndex].DataType == ColumnDataType.Double || Columns[iMapIndex].DataType == ColumnDataType.Decimal)
									{
										if (Columns[iMapIndex].Precision > 0)
										{
											if (string.IsNullOrEmpty(f[j].fldValue.ToString()))
												f[j].fldValue = "0";
											string sVal = string.Format("{0:f" + Columns[iMapIndex].Precision + "}", Convert.ToDecimal(f[j].fldValue));
											m_arrData[iCount + 1][m_arrMapping[j]] = sVal;
										}
										else
											m_arrData[iCount + 1][m_arrMapping[j]] = f[j].fldValue;
									}
									else
										m_arrData[iCount + 1][m_arrMapping[j]] = f[j].fldValue;
								}
								else
									m_arrData[iCount + 1][m_arrMapping[j]] = f[j].fldValue;
							}
						}
					}
				}
			}
			else
			{
				//Normal Mode
				for (int i = 0; i < iArrayColLength; i++)
				{
					int iCol;
					
					// Grid column i becomes data column iCol, and its value is read from source
					// column m_arrMapping[i]. Unmapped columns, a null source row and null source
					// values are skipped, leaving the cell as it was.
					if (m_arrMapping[i] != -1 && m_arrDataSorce[iCount] != null && m_arrDataSorce[iCount][m_arrMapping[i]] != null)
					{
						iCol = RowHeaderVisible ? i + 1 : i;
						//When Assign control as a Grid.Item Use Grid.Item DataPropertyName and get values
						if (IsNotNullOrEmpty(m_arrData[iCount + 1][iCol]))
						{
							if (m_arrData[iCount + 1][iCol].GetType() == typeof(ComboData))
							{
								ComboData objComboData = (ComboData)m_arrData[iCount + 1][iCol];
								// As in field mode, row 1's combo control resolves the value, but
								// SelectedValue is given the source object itself rather than its
								// string.
								ComboBox cm = ((ComboData)m_arrData[1][iCol]).CmbControl;
								cm.SelectedValue = m_arrDataSorce[iCount][m_arrMapping[i]];
								if (cm.SelectedValue != null)
								{
									objComboData.strDisplayMember = cm.Text;
									objComboData.objValueMember = cm.SelectedValue;
									m_arrData[iCount + 1][iCol] = objComboData;
								}
								else
								{
									objComboData.strDisplayMember = Convert.ToString(m_arrDataSorce[iCount][m_arrMapping[i]]);
									objComboData.objValueMember = Convert.ToString(m_arrDataSorce[iCount][m_arrMapping[i]]);
									m_arrData[iCount + 1][iCol] = objComboData;
								}
							}
							else if (m_arrData[iCount + 1][iCol].GetType() == typeof(OptionData))
							{
								OptionData objOption = (OptionData)m_arrData[iCount + 1][iCol];
								FOptionControl cm = ((OptionData)m_arrData[1][iCol]).CtrlOption;
								
								// An OptionData source is copied member by member. Any other value
								// is resolved through row 1's option control, with -1 meaning
								// unresolved.
								if (m_arrDataSorce[iCount][m_arrMapping[i]].GetType() == typeof(OptionData))
								{
									objOption.objPrimaryMember = (m_arrDataSorce[iCount][m_arrMapping[i]] as OptionData).objPrimaryMember;
									objOption.strDisplayMember = Convert.ToString((m_arrDataSorce[iCount][m_arrMapping[i]] as OptionData).strDisplayMember);
								}
								else
								{
									try
									{
										cm.SelectedID = Convert.ToInt32(m_arrDataSorce[iCount][m_arrMapping[i]]);
									}
									catch (Exception ex)
									{
										General.TraceError(ex.Message);
										cm.SelectedID = -1;
									}

									if (cm.SelectedID != -1)
									{
										objOption.strDisplayMember = cm.Text;
										objOption.objPrimaryMember = cm.SelectedID;
										m_arrData[iCount + 1][iCol] = objOption;
									}
									else
									{
										objOption.strDisplayMember = Convert.ToString(m_arrDataSorce[iCount][m_arrMapping[i]]);
										objOption.objPrimaryMember = Convert.ToString(m_arrDataSorce[iCount][m_arrMapping[i]]);
										m_arrData[iCount + 1][iCol] = objOption;
									}
								}
								// Reassigned after both paths, so the path for an OptionData
								// source also writes the cell.
								m_arrData[iCount + 1][iCol] = objOption;
							}
							else if (m_arrData[iCount + 1][iCol].GetType() == typeof(DocumentData))
							{
								DocumentData objComboDocument = (DocumentData)m_arrData[iCount + 1][iCol];
								if (m_arrDataSorce[iCount][m_arrMapping[i]].GetType() == typeof(DocumentData))
								{
									DocumentData objDOc = (DocumentData)m_arrDataSorce[iCount][m_arrMapping[i]];
									objComboDocument.FileName = objDOc.FileName;
									objComboDocument.FileData = objDOc.FileData;
								}
								else
								{
									objComboDocument.FileName =Convert.ToString(m_arrDataSorce[iCount][m_arrMapping[i]]);
								}
								m_arrData[iCount + 1][iCol] = objComboDocument;
							}
							else if (m_arrData[iCount + 1][iCol].GetType() == typeof(DateTimePickerData))
							{
								DateTimePickerData objDatePicker = (DateTimePickerData)m_arrData[iCount + 1][iCol];
								int iDate = Convert.ToInt32(m_arrDataSorce[iCount][m_arrMapping[i]]);
								if (iDate > 0)
								{
									m_dtPicker.Date = iDate;
								}
								// Before the text is read back, the picker's CustomFormat is set
								// to the column's DateFormat, or to m_strDefDateFormat when that
								// is empty. strDate is empty only when the number is zero.
								if (!string.IsNullOrEmpty(Columns[RowHeaderVisible ? iCol - 1 : iCol].DateFormat))
								{
									m_dtPicker.CustomFormat = Columns[RowHeaderVisible ? iCol - 1 : iCol].DateFormat;
								}
								else
								{
									m_dtPicker.CustomFormat = m_strDefDateFormat;
								}
								objDatePicker.iDate = Convert.ToInt32(m_arrDataSorce[iCount][m_arrMapping[i]]);
								objDatePicker.strDate = iDate == 0 ? "" : m_dtPicker.txtEdit.Text;
								m_arrData[iCount + 1][iCol] = objDatePicker;
							}
							else if (m_arrData[iCount + 1][iCol].GetType() == typeof(TimePickerData))
							{
								TimePickerData objTimePicker = (TimePickerData)m_arrData[iCount + 1][iCol];
								int iTime = Convert.ToInt32(m_arrDataSorce[iCount][m_arrMapping[i]]);
								if (iTime > 0)
								{
									m_tmPicker.Time = iTime;
								}
								objTimePicker.iTime = Convert.ToInt32(m_arrDataSorce[iCount][m_arrMapping[i]]);
								objTimePicker.strTime = iTime > 0 ? m_tmPicker.txtTime.Text : "";
								m_arrData[iCount + 1][iCol] = objTimePicker;
							}
							else if (Columns[RowHeaderVisible ? iCol - 1 : iCol].DataType == ColumnDataType.Boolean)
							{
								// The checkbox registration for data column iCol gets this row's
								// state. The cell keeps the raw source value whether or not a
								// registration exists.
								CheckBoxControl[] arrCheck = m_lstCheckboxStatus.Where(p => p.iColumnIndex == iCol).ToArray();
								if (arrCheck != null && arrCheck.Length > 0)
								{
									arrCheck[0].IsChecked[iCount + 1] = Convert.ToBoolean(m_arrDataSorce[iCount][m_arrMapping[i]]);
									m_arrData[iCount + 1][iCol] = m_arrDataSorce[iCount][m_arrMapping[i]];
								}
								else
									m_arrData[iCount + 1][iCol] = m_arrDataSorce[iCount][m_arrMapping[i]];
							}
							else
							{
								// Here m_arrColumns is indexed by iMapIndex, iCol without the
								// row-header shift, like the branches around it. Values with no
								// precision are stored as strings.
								int iMapIndex = RowHeaderVisible ? iCol - 1 : iCol;
								if (m_arrColumns[iMapIndex].DataType == ColumnDataType.Decimal || m_arrColumns[iMapIndex].DataType == ColumnDataType.Double)
								{
									if (m_arrColumns[iMapIndex].Precision > 0)
									{
										string sVal = string.Format("{0:f" + Columns[iMapIndex].Precision + "}", Convert.ToDecimal(m_arrDataSorce[iCount][m_arrMapping[i]]));
										m_arrData[iCount + 1][iCol] = m_arrColumns[iMapIndex].DataType == ColumnDataType.Decimal ? Convert.ToDecimal(sVal) : Convert.ToDecimal(sVal);
									}
									else
										m_arrData[iCount + 1][iCol] = Convert.ToString(m_arrDataSorce[iCount][m_arrMapping[i]]);
								}
								else
									m_arrData[iCount + 1][iCol] = Convert.ToString(m_arrDataSorce[iCount][m_arrMapping[i]]);
							}
						}
						else
						{
							// Empty cell in normal mode: the same Boolean and numeric rules as the
							// filled branch apply, but the definition is read from Columns rather
							// than m_arrColumns.
							if (Columns[RowHeaderVisible ? iCol - 1 : iCol].DataType == ColumnDataType.Boolean)
							{
								CheckBoxControl[] arrCheck = m_lstCheckboxStatus.Where(p => p.iColumnIndex == iCol).ToArray();
								if (arrCheck != null && arrCheck.Length > 0)
								{
									arrCheck[0].IsChecked[iCount + 1] = Convert.ToBoolean(m_arrDataSorce[iCount][m_arrMapping[i]]);
									m_arrData[iCount + 1][iCol] = m_arrDataSorce[iCount][m_arrMapping[i]];
								}
								else
									m_arrData[iCount + 1][iCol] = m_arrDataSorce[iCount][m_arrMapping[i]];
							}
							else
							{
								if (Columns[RowHeaderVisible ? iCol - 1 : iCol].DataType == ColumnDataType.Decimal || Columns[RowHeaderVisible ? iCol - 1 : iCol].DataType == ColumnDataType.Double)
								{
									// Example: precision 3 and a source value of 1.5 format to
									// "1.500", which is stored as the decimal 1.500m. Without a
									// precision, the value is stored as its string form.
									if (Columns[RowHeaderVisible ? iCol - 1 : iCol].Precision > 0)
									{
										string sVal = string.Format("{0:f" + Columns[RowHeaderVisible ? iCol - 1 : iCol].Precision + "}", Convert.ToDecimal(m_arrDataSorce[iCount][m_arrMapping[i]]));
										m_arrData[iCount + 1][iCol] = Columns[RowHeaderVisible ? iCol - 1 : iCol].DataType == ColumnDataType.Decimal ? Convert.ToDecimal(sVal) : Convert.ToDecimal(sVal);
									}
									else
										m_arrData[iCount + 1][iCol] = Convert.ToString(m_arrDataSorce[iCount][m_arrMapping[i]]);
								}
								else
									m_arrData[iCount + 1][iCol] = Convert.ToString(m_arrDataSorce[iCount][m_arrMapping[i]]);
							}
						}
					}
				}
			}
		}
	}
}
