/*
 * Handles keyboard input for a cell-based grid control and moves the focus to a chosen cell. Key
 * presses are matched in a fixed order: copy, Shift+arrow range selection, row duplication, paste,
 * plain arrow navigation, then in-cell editing for checkbox, text, option and popup columns. Most
 * branches work in grid coordinates held in m_objGridIndex, where row 0 holds the headers and
 * column 0 is the row header when RowHeaderVisible is set. Events raised to the host and indexes
 * into Columns use data coordinates, so the code subtracts one row and, with a row header, one
 * column. Any path that does not return early ends by raising OnCellKeyDown.
 */
namespace FControls
{
  using System;
  using System.Windows;
  using System.Windows.Controls;
  using System.Windows.Input;
  using System.Windows.Threading;
  using System.Linq;

  /// <summary>
  /// ComboBox changes
  /// Cell selection( Public Proeprty)
  /// Grid Source
  /// Row Header 
  /// Column template
  /// Read only 
  /// TextBox Check 
  /// CheckBox 
  /// AllowUserToAddRows
  /// RowHeaderVisible 
  /// Popup Control
  /// </summary> 
  public partial class FGrid : Grid
  {
    # region Functions

    /// <summary>
    /// Grid Holding the Key Event
    /// </summary>
    /// <param name="sender">Sender Object</param>
    /// <param name="e">Event Arguments</param>
    private void MainGrid_PreviewKeyDown(object sender, KeyEventArgs e)
    {
      // Every exception raised while a key is handled is caught below, so a failed branch only
      // traces a message and leaves e.Handled as it was at the point of failure.
      try
      {
        // Copy Function Ctrl + C
        if (Keyboard.Modifiers == ModifierKeys.Control)
        {
          // Ctrl+C returns at once, with e.Handled left false and no OnCellKeyDown raised, so the
          // key keeps routing to other handlers.
          if (e.Key == Key.C)
          {
            return;
          }
        }

        if (Keyboard.Modifiers == ModifierKeys.Shift && e.Key == Key.Right)
        {
          // On the first Shift+arrow the current cell becomes the anchor of the selection; its
          // indices and screen position are saved so that later presses grow the range from this
          // cell rather than from the moved focus.
          if (!this.m_bInitialShift)
          {
            this.m_iIncrementRowIndex = this.m_objGridIndex.iCurrentRowIndex;
            this.m_iIncrementColumnIndex = this.m_objGridIndex.iCuurentColIndex;
            this.m_iBeginRowIndex = this.m_iIncrementRowIndex;
            this.m_iBeginColumnIndex = this.m_iIncrementColumnIndex;
            this.m_dDownXPosition = this.getColumnLocation(this.m_objGridIndex.iCuurentColIndex, false);
            this.m_dOldMarginX = this.m_dDownXPosition;
            this.m_dOldMarginY = this.m_rectGotFocus.Margin.Top;
          }

          // The flag is set after the anchor block, so while it stays true further Shift+arrow
          // presses skip the anchor step and only extend the range.
          this.m_bInitialShift = true;
          // Shift+Left and Shift+Right leave e.Handled false, while Shift+Up and Shift+Down below
          // mark the key handled; each of the four returns before OnCellKeyDown.
          this.DrawClipBoard(Key.Right);
          return;
        }

        if (Keyboard.Modifiers == ModifierKeys.Shift && e.Key == Key.Left)
        {
          if (!this.m_bInitialShift)
          {
            this.m_iIncrementRowIndex = this.m_objGridIndex.iCurrentRowIndex;
            this.m_iIncrementColumnIndex = this.m_objGridIndex.iCuurentColIndex;
            this.m_iBeginRowIndex = this.m_iIncrementRowIndex;
            this.m_iBeginColumnIndex = this.m_iIncrementColumnIndex;
            this.m_dDownXPosition = this.getColumnLocation(this.m_objGridIndex.iCuurentColIndex, false);
            this.m_dOldMarginX = this.m_dDownXPosition;
            this.m_dOldMarginY = this.m_rectGotFocus.Margin.Top;
          }

          this.m_bInitialShift = true;
          this.DrawClipBoard(Key.Left);
          return;
        }

        if (Keyboard.Modifiers == ModifierKeys.Shift && e.Key == Key.Up)
        {
          if (!this.m_bInitialShift)
          {
            this.m_iIncrementRowIndex = this.m_objGridIndex.iCurrentRowIndex;
            this.m_iIncrementColumnIndex = this.m_objGridIndex.iCuurentColIndex;
            this.m_iBeginRowIndex = this.m_iIncrementRowIndex;
            this.m_iBeginColumnIndex = this.m_iIncrementColumnIndex;
            this.m_dDownXPosition = this.getColumnLocation(this.m_objGridIndex.iCuurentColIndex, false);
            this.m_dOldMarginX = this.m_dDownXPosition;
            this.m_dOldMarginY = this.m_rectGotFocus.Margin.Top;
          }

          this.m_bInitialShift = true;
          this.DrawClipBoard(Key.Up);
          // Only the vertical selection keys are marked handled, which keeps them from also acting
          // as plain navigation elsewhere.
          e.Handled = true;
          return;
        }

        if (Keyboard.Modifiers == ModifierKeys.Shift && e.Key == Key.Down)
        {
          if (!this.m_bInitialShift)
          {
            this.m_iIncrementRowIndex = this.m_objGridIndex.iCurrentRowIndex;
            this.m_iIncrementColumnIndex = this.m_objGridIndex.iCuurentColIndex;
            this.m_iBeginRowIndex = this.m_iIncrementRowIndex;
            this.m_iBeginColumnIndex = this.m_iIncrementColumnIndex;
            this.m_dDownXPosition = this.getColumnLocation(this.m_objGridIndex.iCuurentColIndex, false);
            this.m_dOldMarginX = this.m_dDownXPosition;
            this.m_dOldMarginY = this.m_rectGotFocus.Margin.Top;
          }

          this.m_bInitialShift = true;
          this.DrawClipBoard(Key.Down);
          e.Handled = true;
          return;
        }

        // Duplicate Row
        if (Keyboard.Modifiers == (ModifierKeys.Alt | ModifierKeys.Control) && e.Key == Key.I)
        {
          this.DuplicateRows(this.CurrentRowIndex);

          //// If the columns are hidden then the id values are missing, replace with zero's
          for (int i = 0; i < Columns.Count; i++)
          {
            if (Columns[i].ColumnType == GridColumnType.PopUp)
            {
              // Popup cells in the copy are set to null, whatever their data type.
              m_arrData[this.CurrentRowIndex + 2][i + (this.RowHeaderVisible ? 1 : 0)] = null;
            }
            else
            {
              if (Columns[i].Hidden)
              {
                if (Columns[i].DataType == ColumnDataType.Integer)
                {
                  // Hidden integer columns get 0; hidden columns of other types keep whatever
                  // DuplicateRows copied.
                  m_arrData[this.CurrentRowIndex + 2][i + (this.RowHeaderVisible ? 1 : 0)] = 0;
                }
              }
            }
          }

          e.Handled = true;
          return;
        }

        /// Paste the Copied Text
        if (Keyboard.Modifiers == ModifierKeys.Control && e.Key == Key.V)
        {
          // Paste needs cell selection on and the grid editable; otherwise it returns without
          // raising OnCellKeyDown.
          if (this.CellSelection == false || this.ReadOnly == true)
          {
            return;
          }

          // With no focus rectangle shown there is no target cell, so the key is left unhandled
          // for whatever has focus.
          if (this.CellSelection && this.m_rectGotFocus.IsVisible == false)
          {
            e.Handled = false;
            return;
          }

          object objClipBoard = Clipboard.GetData(DataFormats.Text);
          if (objClipBoard == null)
          {
            return;
          }

          string strClipData = objClipBoard.ToString();
          // Rows are split on '\n'; the loop below uses every segment but the last, so text with
          // no final newline pastes nothing, and "a\tb\nc\td\n" gives three segments of which two
          // rows are pasted.
          object[] arrStrings = strClipData.Split('\n');
          // The focused grid row is turned into a data row by dropping the header row, so grid row
          // 3 pastes from data row 2 down.
          int iRowIndex = this.m_objGridIndex.iCurrentRowIndex - 1;

          // Rows past the last data row are dropped and the grid does not grow to fit the paste.
          for (int ii = 0; ii < arrStrings.Length - 1; ii++)
          {
            //// Set Focus Only upto No Of rows in Grid
            if (iRowIndex >= this.GridRows)
            {
              break;
            }

            // Text from the last '\r' on is cut off, which removes the carriage return of Windows
            // line endings.
            int iReturnIndex = arrStrings[ii].ToString().LastIndexOf('\r');
            if (iReturnIndex >= 0)
            {
              arrStrings[ii] = arrStrings[ii].ToString().Substring(0, iReturnIndex);
            }

            object[] arrColumns = arrStrings[ii].ToString().Split('\t');
            int iColIndex = this.m_objGridIndex.iCuurentColIndex;
            // With a row header the post-decrement stores the grid column in iActualColumnIndex
            // and leaves iColIndex one lower as the Columns index; for focused grid column 3 that
            // gives 3 and 2.
            int iActualColumnIndex = (this.RowHeaderVisible == false) ? iColIndex : iColIndex--;

            for (int jj = 0; jj < arrColumns.Length; jj++)
            {
              // Values past the last column of the row are dropped.
              if (iColIndex > this.Columns.Count - 1)
              {
                break;
              }

              //// Take Index to the Grid - Col ID
              iActualColumnIndex = (this.RowHeaderVisible == false) ? iColIndex : iColIndex + 1;

              //// Set to ColumnID
              if (this.Columns[iColIndex].ReadOnly == false)
              {
                switch (this.Columns[iColIndex].ColumnType)
                {
                  #region Case CombosublistidListidNameComboboxStyle
                  // Combo cells are filled through the stored combo whose grid column matches, so
                  // the text must name an item that the combo resolves.
                  case GridColumnType.Combobox:
                    {
                      foreach (StoreComboColumns objStoreComboColumns in this.m_arrComboColumnList)
                      {
                        if (objStoreComboColumns.iColIndex == iActualColumnIndex)
                        {
                          // Setting Text makes the combo look up a matching item; the cell is
                          // written only if the SelectedValue then converts to an integer above 0.
                          objStoreComboColumns.cmb.Text = arrColumns[jj].ToString();
                          if (Convert.ToInt32(objStoreComboColumns.cmb.SelectedValue) > 0)
                          {
                            // The cell stores the trimmed display text and the selected value
                            // joined by '#', for example "Red#4".
                            string strControlText = objStoreComboColumns.cmb.Text.Trim() + "#" + objStoreComboColumns.cmb.SelectedValue;
                            this.SetCellText(iRowIndex, iColIndex, strControlText, true);
                          }
                        }
                      }
                    }

                    break;

                  #endregion Case CombosublistidListidNameComboboxStyle

                  #region BooleanCase
                  case GridColumnType.CheckBox:
                    // Checkbox columns take nothing from a paste, and the value is still counted
                    // as used, so the next value goes to the next column.
                    break;
                  #endregion BooleanCase

                  #region Case Time
                  case GridColumnType.Time:
                    // The time text is passed through the shared time picker so the cell gets the
                    // picker's form of the value; the picker is cleared afterwards since it is
                    // reused for every time cell.
                    this.m_tmPicker.StringTime = arrColumns[jj].ToString();
                    this.SetCellText(iRowIndex, iColIndex, this.m_tmPicker.StringTime, true);
                    this.m_tmPicker.StringTime = string.Empty;
                    break;
                  #endregion Case Time

                  #region Case Name Optional
                  case GridColumnType.OptionControl:
                    foreach (StoreOptionControls objStoreOptionalControls in this.m_arrOptionColumnList)
                    {
                      if (objStoreOptionalControls.iColIndex == iActualColumnIndex)
                      {
                        objStoreOptionalControls.optControl.Text = arrColumns[jj].ToString();
                        // An option value is kept only when the stored option control resolves the
                        // text to an id above 0; the cell then gets the raw pasted text, not the
                        // control's text.
                        if (objStoreOptionalControls.optControl.SelectedID > 0)
                        {
                          this.SetCellText(iRowIndex, iColIndex, arrColumns[jj], true);
                        }
                      }
                    }

                    break;
                  #endregion Case Name Optional

                  #region FTextBox
                  case GridColumnType.FTextBox:
                    // Text and password values pass through the shared editing control and the
                    // cell gets the control's Text back, not the raw pasted string.
                    this.m_fTxtControl.Text = arrColumns[jj].ToString();
                    this.SetCellText(iRowIndex, iColIndex, this.m_fTxtControl.Text, true);
                    break;
                  #endregion FTextBox

                  #region FPasswordBox
                  case GridColumnType.FPasswordBox:
                    this.m_fPwdControl.Text = arrColumns[jj].ToString();
                    this.SetCellText(iRowIndex, iColIndex, this.m_fPwdControl.Text, true);
                    break;
                  #endregion FPasswordBox
                  #region OtherTypes
                  default:
                    // Every other column type takes the pasted value as it stands.
                    this.SetCellText(iRowIndex, iColIndex, arrColumns[jj], true);
                    break;
                  #endregion OtherTypes
                }
              }
              else
              {
                // The value index advances only for editable columns, so a value aimed at a
                // read-only column moves on to the next editable one instead of being skipped.
                jj--;
              }

              iColIndex++;
            }

            iRowIndex++;
          }

          // The grid is redrawn once after the whole paste, and the method returns without raising
          // OnCellKeyDown.
          this.InvalidateVisual();
          return;
        }

        // While the focus rectangle is hidden and an option control or combo box is the current
        // control, Down and Up do not move the grid focus.
        if (e.Key == Key.Down)
        {
          //// Check if the Rectangle Is hidden while GridPopUp was Pressed
          if (this.m_rectGotFocus.Visibility != Visibility.Visible
              && (this.m_objStoreControls.CurrentControl.GetType() == typeof(FOptionControl)
              || this.m_objStoreControls.CurrentControl.GetType() == typeof(ComboBox)))
          {
          }
          else
          {
            // Down moves only while a data row lies below; the last data row's grid index equals
            // GridRows, since row 0 is the header row.
            if (this.m_objGridIndex.iCurrentRowIndex < this.GridRows)
            {
              this.FocusOnArrow(e, 0);
            }
          }
        }
        else
        {
          if (e.Key == Key.Up)
          {
            if (this.m_rectGotFocus.Visibility != Visibility.Visible
                && (this.m_objStoreControls.CurrentControl.GetType() == typeof(FOptionControl)
                || this.m_objStoreControls.CurrentControl.GetType() == typeof(ComboBox)))
            {
            }
            else
            {
              //// Row 0 Contains Headers
              if (this.m_objGridIndex.iCurrentRowIndex > 1)
              {
                this.FocusOnArrow(e, 1);
              }
            }
          }
          else
          {
            if (e.Key == Key.Left)
            {
              //// Check if the Rectangle Is visible GridPopUp was Pressed
              if (this.m_rectGotFocus.Visibility == Visibility.Visible)
              {
                //// Check if RowHeader is Visible
                if (this.RowHeaderVisible)
                {
                  // With a row header, grid column 1 is the first data column, so Left stops
                  // there; without one it stops at column 0.
                  if (this.m_objGridIndex.iCuurentColIndex > 1)
                  {
                    this.FocusOnArrow(e, 2);
                  }
                }
                else
                {
                  ////ColIndex must be > than zero
                  if (this.m_objGridIndex.iCuurentColIndex > 0)
                  {
                    this.FocusOnArrow(e, 2);
                  }
                }
              }
            }
            else
            {
              // Right moves only while the focus rectangle is shown and a column lies to the right
              // in the grid's column count.
              if (e.Key == Key.Right)
              {
                //// Check if the Rectangle Is visible GridPopUp was Pressed
                if (this.m_rectGotFocus.Visibility == Visibility.Visible
                    && this.m_objGridIndex.iCuurentColIndex < this.m_iGrColumns - 1)
                {
                  // The second argument picks the direction: 0 for Down, 1 for Up, 2 for Left and
                  // 3 for Right. Plain arrow keys do not return, so OnCellKeyDown is still raised
                  // at the end.
                  this.FocusOnArrow(e, 3);
                }
              }
              else
              {
                if (e.Key == Key.Space)
                {
                  // Space on a popup column opens its cell as if entered, using the Columns index
                  // with any row-header column removed.
                  int iActualColumnIndex = (this.RowHeaderVisible == false)
                      ? this.m_objGridIndex.iCuurentColIndex
                      : this.m_objGridIndex.iCuurentColIndex - 1;
                  if (this.Columns[iActualColumnIndex].ColumnType == GridColumnType.PopUp)
                  {
                    if (this.RowHeaderVisible)
                    {
                      int iColIndex = this.m_objGridIndex.iCuurentColIndex - 1;
                      // The host gets the data row, the Columns index and the control that
                      // AddControlToCell places in the cell.
                      this.ForcedCellEnter(
                                 this,
                                 new CellEnterEventArgs(
                                     this.m_objGridIndex.iCurrentRowIndex - 1,
                                     iColIndex,
                                     this.AddControlToCell(this.m_objGridIndex.iCurrentRowIndex - 1, iColIndex, false, true),
                                     this.Columns[iColIndex].Name,
                                     false));
                    }
                    else
                    {
                      // With no row header the grid column and the Columns index are the same, so
                      // the conditional in the column name reduces to the current column.
                      this.ForcedCellEnter(
                          this,
                          new CellEnterEventArgs(
                          this.m_objGridIndex.iCurrentRowIndex - 1,
                          this.m_objGridIndex.iCuurentColIndex,
                          this.AddControlToCell(this.m_objGridIndex.iCurrentRowIndex - 1, this.m_objGridIndex.iCuurentColIndex, false, true),
                          this.Columns[(this.RowHeaderVisible == false) ? this.m_objGridIndex.iCuurentColIndex : this.m_objGridIndex.iCuurentColIndex - 1].Name,
                          false));
                    }

                    // The key is passed on here and the method returns, so the editing branch
                    // below never sees a Space pressed on a popup column.
                    this.OnCellKeyDown(new KeyDownEventArgs(0, 0, e.Key));
                    return;
                  }
                }

                // The in-cell editing below runs only with cell selection on and only for keys
                // that are not arrows, because arrow keys were handled by the branches above.
                if (this.CellSelection)
                {
                  //// Escape the  Following Keys
                  if (Keyboard.Modifiers == ModifierKeys.Control
                      || e.Key == Key.RightShift
                      || e.Key == Key.F3
                      || e.Key == Key.F4
                      || e.Key == Key.LeftShift
                      || e.Key == Key.RightAlt
                      || e.Key == Key.LeftAlt
                      || e.Key == Key.RightCtrl
                      || e.Key == Key.LeftCtrl
                      || e.Key == Key.System
                      || e.Key == Key.Up
                      || e.Key == Key.Down
                      || e.Key == Key.Left
                      || e.Key == Key.Right
                      || e.Key == Key.Tab)
                  {
                    // Control chords, modifier keys, F3, F4, Tab and arrows return before editing,
                    // and OnCellKeyDown is not raised for them.
                    return;
                  }

                  //// Check if the Control is Rectangle
                  if (e.Source.GetType() == typeof(System.Windows.Shapes.Rectangle))
                  {
                    //// Check if ReadOnly
                    int iActualCol = (this.RowHeaderVisible == false) ? this.m_objGridIndex.iCuurentColIndex : this.m_objGridIndex.iCuurentColIndex - 1;

                    // Typing is taken only when the key comes from a Rectangle rather than from an
                    // editing control, and only for editable non-popup columns.
                    if (this.Columns[iActualCol].ReadOnly == false)
                    {
                      //// Check if Popup Button
                      if (this.Columns[iActualCol].ColumnType != GridColumnType.PopUp)
                      {
                        //// Check On KeyDown
                        if (this.m_objStoreControls.CurrentControl.GetType() == typeof(CheckBox))
                        {
                          if (e.Key == Key.Space)
                          {
                            //// Retrieve CheckBoxControl Structure
                            ck objck = new ck();
                            // Space flips the visible checkbox, and separately flips the stored
                            // state kept per row for this column.
                            CheckBox cb = (CheckBox)(this.m_objStoreControls.CurrentControl as CheckBox);
                            cb.IsChecked = !((this.m_objStoreControls.CurrentControl as CheckBox).IsChecked == true);
                            // The stored state is the first entry the Where filter returns; if
                            // none is found, indexing [0] throws and the catch below traces it.
                            objck.iColIndex = this.m_objGridIndex.iCuurentColIndex;

                            //// Get Row Index
                            int iRow = this.m_objGridIndex.iCurrentRowIndex;

                            //// Get Check Status
                            CheckBoxControl objCheckBoxControl = this.m_lstCheckboxStatus.Where(objck.oo).ToArray()[0];

                            //// Check
                            if (objCheckBoxControl.IsChecked[iRow] == false)
                            {
                              objCheckBoxControl.IsChecked[iRow] = true;

                              //// Raise the event
                              this.OnCheckedChanged(
                                  new CheckedChangedEventArgs(
                                      iRow - 1,
                                      (this.RowHeaderVisible == false) ? objck.iColIndex : objck.iColIndex - 1,
                                      this.Columns[(this.RowHeaderVisible == false) ? objck.iColIndex : objck.iColIndex - 1].Name,
                                      objCheckBoxControl.IsChecked[iRow]));
                            }
                            else
                            {
                              objCheckBoxControl.IsChecked[iRow] = false;

                              //// Raise the event
                              this.OnCheckedChanged(
                                  new CheckedChangedEventArgs(
                                      iRow - 1,
                                      (this.RowHeaderVisible == false) ? objck.iColIndex : objck.iColIndex - 1,
                                      this.Columns[(this.RowHeaderVisible == false) ? objck.iColIndex : objck.iColIndex - 1].Name,
                                      objCheckBoxControl.IsChecked[iRow]));
                            }

                            //// Set Index - Array
                            this.m_arrData[iRow][objck.iColIndex] = objCheckBoxControl.IsChecked[iRow];

                            //// Set CheckBox Flag - For Image Show
                            this.m_bChkboxImage = true;

                            //// Set Checkbox With Image
                            this.InvalidateVisual();
                          }

                          // Every key on a checkbox cell is marked handled, so only Space has an
                          // effect there.
                          e.Handled = true;
                        }
                        else
                        {
                          //// Check For Alpha Key if ColumnType FTextBox
                          if (this.Columns[(this.RowHeaderVisible == false) ? this.m_objGridIndex.iCuurentColIndex : this.m_objGridIndex.iCuurentColIndex - 1].ColumnType == GridColumnType.FTextBox)
                          {
                            // In an FTextBox column a key rejected by ValidatefTextBox is marked
                            // handled, which stops it from reaching the text box.
                            if (this.ValidatefTextBox(e.Key, this.m_objStoreControls.CurrentControl as FTextBox))
                            {
                              e.Handled = true;
                            }
                            else
                            {
                              e.Handled = false;
                            }
                          }
                          else
                          {
                            e.Handled = false;
                          }

                          //// For Preserving the INPUT KEY in the Number Textbox
                          if (this.m_objStoreControls.CurrentControl is FOptionControl
                              && (this.m_objStoreControls.CurrentControl as FOptionControl).IsEnabled)
                          {
                            // The reset flag and InputKey are set only for the call to
                            // SetControlToGrid, so that the option control is placed with the
                            // typed key kept.
                            this.m_bResetFControl = true;
                            (this.m_objStoreControls.CurrentControl as FOptionControl).InputKey = true;
                          }

                          this.SetControlToGrid(
                              this.m_objGridIndex.iCurrentRowIndex,
                              this.m_objGridIndex.iCuurentColIndex,
                              this.m_objStoreControls.CurrentControl as Control);

                          // The reset flag is cleared again at once, so it is true only during
                          // SetControlToGrid.
                          if (this.m_objStoreControls.CurrentControl is FOptionControl)
                          {
                            this.m_bResetFControl = false;
                          }
                        }

                        //// Add New Row When Last Row and Last Cell
                        if (this.AllowUserToAddRows && this.m_objGridIndex.iCurrentRowIndex == this.GridRows)
                        {
                          // Only the row is tested here, so every key handled by this branch in
                          // the last data row adds a new row.
                          this.AddRowToGrid();
                        }
                      }
                    }

                    //// Pop Up Button
                    int iColumnIndex = (this.RowHeaderVisible == false) ? this.m_objGridIndex.iCuurentColIndex : this.m_objGridIndex.iCuurentColIndex - 1;
                    // This block sits outside the read-only check, so Delete on a read-only popup
                    // column still raises PopupDeleting.
                    if (this.Columns[iColumnIndex].ColumnType == GridColumnType.PopUp)
                    {
                      if (e.Key == Key.Delete)
                      {
                        if (this.PopupDeleting != null)
                        {
                          //// Transfer Deletion to Main Module Grid
                          int iColIndex = this.m_objGridIndex.iCuurentColIndex;
                          int iRowIndex = this.m_objGridIndex.iCurrentRowIndex - 1;

                          //// Set on RowHeaderVisble
                          int iTrueColumn = (this.RowHeaderVisible == false) ? iColIndex : iColIndex - 1;

                          //// Check if Current Column Has Popup, if Yes then Raise the event
                          ClickEventArgs objPopUpDelete = new ClickEventArgs(iRowIndex, iTrueColumn);
                          // The host receives the data row and the Columns index and removes the
                          // value itself; with no handler attached, Delete is left unhandled.
                          this.PopupDeleting(this, objPopUpDelete);

                          //// Button PopUp Event Set to False
                          this.m_bDeleteKeyPress = false;

                          e.Handled = true;
                        }
                      }
                    }
                  }
                }
              }
            }
          }
        }

        //// Pass the Grid Key Event to the Module
        this.OnCellKeyDown(new KeyDownEventArgs(0, 0, e.Key));
      }
      catch (Exception ex)
      {
        // Only the message is traced; the exception is swallowed, so the rest of the key routing
        // continues as normal.
        General.TraceError(ex.Message);
      }
    }

    /// <summary>
    /// Set Focus To Cell
    /// </summary>
    /// <param name="iRowIndex">Row Index</param>
    /// <param name="iColIndex">Col Index</param>
    public void SetFocusToCell(int iRowIndex, int iColIndex)
    {
      // Pass the index to the function so as to find the location of Row and Column
      iColIndex += this.RowHeaderVisible ? 1 : 0;
      // iColIndex is a Columns index on entry and is moved to grid coordinates by the line above,
      // while iRowIndex is already a grid row, with 0 being the header row.
      GridColumnDetails objGridColumnDetails = new GridColumnDetails();

      //// Take Index to the Grid - Col ID
      if (this.RowHeaderVisible)
      {
        if (iColIndex > 0)
        {
          objGridColumnDetails = this.Columns[iColIndex - 1];
        }
      }
      else
      {
        objGridColumnDetails = this.Columns[iColIndex];
      }

      //// Set Previous Index
      this.m_objGridIndex.iPrevRowIndex = this.m_objGridIndex.iCurrentRowIndex;
      // The previous row and column are saved from the current ones before the new cell is stored.
      this.m_objGridIndex.iPrevColIndex = this.m_objGridIndex.iCuurentColIndex - 1;

      //// Set Current
      this.m_objGridIndex.iCurrentRowIndex = iRowIndex;
      this.m_objGridIndex.iCuurentColIndex = iColIndex;

      //// Set Position Structure
      this.m_objGridPosition.dblPeviousXLocation = this.m_objGridPosition.dblCurrnetXLocation;
      this.m_objGridPosition.dblPreviousYLocation = this.m_objGridPosition.dblCurrnetYLocation;
      // The X slot takes the value from GetRowHeight for the row, and the Y slot takes the
      // location of the column.
      this.m_objGridPosition.dblCurrnetXLocation = this.GetRowHeight(iRowIndex);
      this.m_objGridPosition.dblCurrnetYLocation = this.getColumnLocation(iColIndex, false);

      this.m_bCtrlSelectedRow = false;
      this.callEvents();
      // No click is raised for the header row; for grid row 3 and Columns index 2 with a row
      // header, OnClick receives row 2 and column 2.
      if (iRowIndex > 0)
      {
        //// Raise Click Event After Bring the cell to View
        this.OnClick(new ClickEventArgs(iRowIndex - 1, this.RowHeaderVisible ? iColIndex - 1 : iColIndex));
      }

      //// For Image & CheckBox DblClick Event
      this.m_bChkboxImage = false;
    }
    # endregion Functions
  }
}
