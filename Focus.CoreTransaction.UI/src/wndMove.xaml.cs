/*
 * Shows a grid of stock rows for a chosen From location, lets the user pick rows, quantities,
 * target bins and employees, and sends the picked rows to the CoreTransaction service as a move.
 * LoadData fetches both the column customization and the row data from the service into shared
 * fields, and SetData then builds the grid columns from that customization and binds the rows.
 * Both run once in the constructor and again on each Load click, in that order. btnMove_Click
 * reads row values back by fixed position, so it relies on the row arrays keeping the column order
 * that SetData lays out.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using FControls;
using Focus.Common.DataStructs;
using Focus.CoreTransaction.DataStructs;
using Focus.Transactions.DataStructs;

namespace Focus.CoreTransaction.UI
{
    /// <summary>
    /// Interaction logic for wndMove.xaml
    /// </summary>
    public partial class wndMove : Grid
    {
        #region Variables

        /// <summary>
        /// Field customization taken from the first returned MoveData. SetData keeps only entries
        /// whose Exist flag is true and turns each into a grid column.
        /// </summary>
        GridCustomization[] m_arrAllFields;
        /// <summary>
        /// Last result of the GetMoveDetails call. Only element 0 is read, both for its
        /// customization list and for its DataArray of grid rows.
        /// </summary>
        MoveData[] arrMoveDetails;
        /// <summary>
        /// Public copy of the loaded MoveData array. It is set to an empty list when the service
        /// returns no data and no message, and left unchanged when the service returns a message.
        /// </summary>
        public List<MoveData> m_lstMoveData;

        #endregion Variables

        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        public wndMove()
        {
            // The XAML controls must exist before LoadData reads ocFromLocation and clears
            // grdMove.
            InitializeComponent();
            // LoadData catches its own exceptions, so a failed load does not stop construction. It
            // only leaves the shared arrays unset.
            LoadData();
            try
            {
                // If LoadData left m_arrAllFields or arrMoveDetails unset, SetData throws here,
                // and the exception text is shown on the status bar instead of ending
                // construction.
                SetData();
            }
            catch (Exception ex)
            {
                SetValidationMessage(true, ex.Message);
            }
        }

        /// <summary>
        /// Cancel click event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // The cast chain expects this grid to sit directly in an FMDITabItem inside an
            // FMDITab. Any other parent makes a cast throw, and that error goes to the status bar.
            try
            {

                FMDITabItem tabLayer1 = (FMDITabItem)this.Parent;
                FMDITab tab = (FMDITab)tabLayer1.Parent;
                tab.RemoveTabItem(tabLayer1);
            }
            catch (Exception ex)
            {
                SetValidationMessage(true, ex.Message);
            }
        }

        /// <summary>
        /// Set Validation message
        /// </summary>
        /// <param name="bIsError">Set true when there is error</param>
        /// <param name="strMsg">Message string</param>
        private void SetValidationMessage(bool bIsError, string strMsg)
        {
            // The message text is passed as both arguments of SetMessage, and only the icon
            // changes with bIsError.
            if (bIsError)
            {
                GlobalPref.StatusBar.SetMessage(FStatusControl.ImageType.Error, strMsg, strMsg);
            }
            else
            {
                GlobalPref.StatusBar.SetMessage(FStatusControl.ImageType.Information, strMsg, strMsg);
            }
        }

        /// <summary>
        /// Set Data by Merging the available fields
        /// </summary>
        private void SetData()
        {
            String colname = "";
            GridCustomization[] arrFields;
            GridColumnDetails objCon;
            // Entries with Exist false are dropped here, so iIndex below counts positions among
            // the shown fields only, and that position becomes each column's ArrayIndex.
            arrFields = (from p in m_arrAllFields
                         where p.Exist == true
                         select p).ToArray();

            objCon = new GridColumnDetails();

            // Existing columns are removed first, because each Load click runs SetData again and
            // would otherwise add a second set.
            if (grdMove.Columns != null)
                grdMove.Columns.Clear();

            for (int iIndex = 0; iIndex < arrFields.Length; iIndex++)
            {
                if (arrFields[iIndex].Exist)
                {

                    // Known field names get fixed column setups. Unit, QtyEntry, ToBin and
                    // EmployeeId are the only editable ones, and the rest are read-only. A stored
                    // Width of 0 means use the default given in each case.
                    colname = arrFields[iIndex].FieldName;
                    switch (colname)
                    {
                        case "bSelected":
                            // The selection checkbox has no header text and a fixed width of 50.
                            // btnMove_Click and chkHeader_Click read and write it as element 0 of
                            // each row.
                            objCon = new GridColumnDetails { ArrayIndex = iIndex, Name = colname, DataPropertyname = "bSelected", HeaderText = "", ColumnType = GridColumnType.CheckBox, DataType = ColumnDataType.BooleanType, Width = 50, Sort = true };
                            grdMove.AddColumnToGrid(objCon);
                            break;

                        case "iProductId":
                            // The product id is kept as a hidden zero-width column, so the id
                            // stays in the row data for btnMove_Click and the Unit cell-leave
                            // handler without being displayed.
                            objCon = new GridColumnDetails { ArrayIndex = iIndex, Name = colname, DataPropertyname = "iProductId", HeaderText = arrFields[iIndex].HeaderText, ColumnType = GridColumnType.None, DataType = ColumnDataType.Integer, ReadOnly = true, Width = 0, Hidden = true, Sort = true };
                            grdMove.AddColumnToGrid(objCon);
                            break;

                        case "sProductCode":
                            // For example, a customization Width of 0 gives this column 150, and a
                            // Width of 220 is kept as 220.
                            objCon = new GridColumnDetails { ArrayIndex = iIndex, Name = colname, DataPropertyname = "sProductCode", HeaderText = arrFields[iIndex].HeaderText, ColumnType = GridColumnType.None, DataType = ColumnDataType.String, ReadOnly = true, Width = arrFields[iIndex].Width == 0 ? 150 : arrFields[iIndex].Width, Sort = true };
                            grdMove.AddColumnToGrid(objCon);
                            break;

                        case "iSkidId":
                            // The skid id is hidden like the product id and is read back by
                            // btnMove_Click as element 3 of the row.
                            objCon = new GridColumnDetails { ArrayIndex = iIndex, Name = colname, DataPropertyname = "iSkidId", HeaderText = arrFields[iIndex].HeaderText, ColumnType = GridColumnType.None, DataType = ColumnDataType.Integer, ReadOnly = true, Width = 0, Hidden = true, Sort = true };
                            grdMove.AddColumnToGrid(objCon);
                            break;

                        case "sSkidCode":
                            objCon = new GridColumnDetails { ArrayIndex = iIndex, DataPropertyname = "sSkidCode", Name = arrFields[iIndex].HeaderText, HeaderText = arrFields[iIndex].HeaderText, ColumnType = GridColumnType.None, DataType = ColumnDataType.String, ReadOnly = true, Hidden = false, Width = arrFields[iIndex].Width == 0 ? 150 : arrFields[iIndex].Width, Sort = true };
                            grdMove.AddColumnToGrid(objCon);
                            break;

                        case "BaseQty":
                            objCon = new GridColumnDetails { ArrayIndex = iIndex, DataPropertyname = "BaseQty", Name = colname, HeaderText = arrFields[iIndex].HeaderText, ColumnType = GridColumnType.None, DataType = ColumnDataType.Decimal, ReadOnly = true, Hidden = false, Width = arrFields[iIndex].Width == 0 ? 80 : arrFields[iIndex].Width, Sort = true };
                            grdMove.AddColumnToGrid(objCon);
                            break;

                        case "Unit":
                            // Unit is edited through a master option control that shows sName.
                            // btnMove_Click reads its primary member as the unit id.
                            objCon = new GridColumnDetails { ArrayIndex = iIndex, DataPropertyname = "Unit", Name = colname, HeaderText = arrFields[iIndex].HeaderText, ColumnType = GridColumnType.Control, OptType = OptionControlType.Master, MasterTypeId = 11, DisplayColumn = "sName", DataType = ColumnDataType.String, ReadOnly = false, Hidden = false, Width = arrFields[iIndex].Width == 0 ? 100 : arrFields[iIndex].Width, Sort = true };
                            grdMove.AddColumnToGrid(objCon);
                            break;

                        case "QtyUnitwise":
                            objCon = new GridColumnDetails { ArrayIndex = iIndex, DataPropertyname = "QtyUnitwise", Name = colname, HeaderText = arrFields[iIndex].HeaderText, ColumnType = GridColumnType.None, DataType = ColumnDataType.Decimal, ReadOnly = true, Hidden = false, Width = arrFields[iIndex].Width == 0 ? 80 : arrFields[iIndex].Width, Sort = true };
                            grdMove.AddColumnToGrid(objCon);
                            break;

                        case "QtyEntry":
                            // QtyEntry is the only editable quantity. A row must have a value
                            // above zero here to be sent by btnMove_Click.
                            objCon = new GridColumnDetails { ArrayIndex = iIndex, DataPropertyname = "QtyEntry", Name = colname, HeaderText = arrFields[iIndex].HeaderText, ColumnType = GridColumnType.None, DataType = ColumnDataType.Decimal, ReadOnly = false, Hidden = false, Width = arrFields[iIndex].Width == 0 ? 80 : arrFields[iIndex].Width, Sort = true };
                            grdMove.AddColumnToGrid(objCon);
                            break;

                        case "QtyCalculated":
                            objCon = new GridColumnDetails { ArrayIndex = iIndex, DataPropertyname = "QtyCalculated", Name = colname, HeaderText = arrFields[iIndex].HeaderText, ColumnType = GridColumnType.None, DataType = ColumnDataType.Decimal, ReadOnly = true, Hidden = false, Width = arrFields[iIndex].Width == 0 ? 80 : arrFields[iIndex].Width, Sort = true };
                            grdMove.AddColumnToGrid(objCon);
                            break;

                        case "ToBin":
                            // ToBin is a master option control. Its primary member becomes the
                            // move's target location id, and ocToLocation_Leave fills it for every
                            // row.
                            objCon = new GridColumnDetails { ArrayIndex = iIndex, DataPropertyname = "ToBin", Name = colname, HeaderText = arrFields[iIndex].HeaderText, ColumnType = GridColumnType.Control, OptType = OptionControlType.Master, DisplayColumn = "sName", MasterTypeId = 12, DataType = ColumnDataType.String, ReadOnly = false, Hidden = false, Width = arrFields[iIndex].Width == 0 ? 150 : arrFields[iIndex].Width, Sort = true };
                            grdMove.AddColumnToGrid(objCon);
                            break;

                        case "EmployeeId":
                            // The EmployeeId option control's primary member is sent as the move's
                            // iToEmployee.
                            objCon = new GridColumnDetails { ArrayIndex = iIndex, Name = colname, HeaderText = arrFields[iIndex].HeaderText, DataPropertyname = "EmployeeId" ,ColumnType = GridColumnType.Control, OptType = OptionControlType.Master, DisplayColumn = "sName", MasterTypeId = 800, DataType = ColumnDataType.Integer, ReadOnly = false, Hidden = false, Width = arrFields[iIndex].Width == 0 ? 150 : arrFields[iIndex].Width, Sort = true };
                            grdMove.AddColumnToGrid(objCon);
                            break;

                        case "ReserveQty":
                            objCon = new GridColumnDetails { ArrayIndex = iIndex, Name = colname, HeaderText = arrFields[iIndex].HeaderText, DataPropertyname = "ReserveQty", ColumnType = GridColumnType.None, DataType = ColumnDataType.Decimal, ReadOnly = true, Hidden = false, Width = arrFields[iIndex].Width == 0 ? 100 : arrFields[iIndex].Width, Sort = true };
                            grdMove.AddColumnToGrid(objCon);
                            break;

                        default:
                            // Any other field gets a read-only column whose kind follows the
                            // field's MasterDataType. The width is taken as stored, with no
                            // default.
                            MasterDataType arrType = (MasterDataType)(arrFields[iIndex].DataType);
                            objCon = new GridColumnDetails();
                            objCon =
                                new GridColumnDetails
                                {
                                    ArrayIndex = iIndex,
                                    Name = colname,
                                    HeaderText = arrFields[iIndex].HeaderText
                                };
                            // Number, DecimalPoint, Currency and Quantity become ReadOnlyNumeric,
                            // and Date, Time and DateTime become Date. For example, a Currency
                            // field gets a numeric column, a Time field a date column, and any
                            // other type plain Text.
                            objCon.ColumnType = objCon.ColumnType = (arrType == MasterDataType.Number ||
                                                                     arrType == MasterDataType.DecimalPoint ||
                                                                     arrType == MasterDataType.Currency ||
                                                                     arrType == MasterDataType.Quantity)
                                                                        ? GridColumnType.ReadOnlyNumeric
                                                                        : (arrType == MasterDataType.Date ||
                                                                           arrType == MasterDataType.Time ||
                                                                           arrType == MasterDataType.DateTime)
                                                                              ? GridColumnType.Date
                                                                              : GridColumnType.Text;

                            objCon.DataType = ColumnDataType.String;
                            objCon.ReadOnly = true;
                            objCon.Width = arrFields[iIndex].Width;
                            objCon.Sort = true;
                            grdMove.AddColumnToGrid(objCon);
                            break;
                    }
                }
            }

            // The grid rules are set before binding: rows cannot be added or deleted by the user,
            // and a row-header checkbox replaces serial numbers.
            grdMove.AllowUserToAddRows = false;
            grdMove.AllowUserToDeleteRows = false;
            grdMove.CellSelection = true;
            grdMove.RowHeaderVisible = true;
            grdMove.ShowSerialNumber = false;
            grdMove.ShowCheckBox = true;
            // Clearing, resetting and binding with no source first gives the new column layout an
            // empty grid before any rows are attached.
            grdMove.Clear();
            grdMove.Reset();
            grdMove.DataBind();

            // Rows are bound only when the first MoveData holds at least one row. GridRows is
            // still set from the same count, so an empty result shows zero rows.
            if (((object[][])arrMoveDetails[0].DataArray).Length != 0)
            {
                grdMove.ArrayDataSource = arrMoveDetails[0].DataArray;
                grdMove.DataBind();
            }
            grdMove.GridRows = ((object[][])arrMoveDetails[0].DataArray).Length;

        }

        #endregion Constructor

        #region Events

        /// <summary>
        /// Load button click event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnLoad_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Only a negative From location id is rejected here. An id of 0 passes through to
                // the load.
                if (ocFromLocation.SelectedID < 0)
                {
                    SetValidationMessage(true, "From Location is mandatory");
                    ocFromLocation.Focus();
                    return;
                }
                // The header select-all checkbox is shown only after an explicit load.
                chkHeader.Visibility = Visibility.Visible;
                // LoadData must run before SetData, because SetData builds from the fields
                // LoadData fills.
                LoadData();
                SetData();
            }
            catch (Exception ex)
            {
                SetValidationMessage(true, ex.Message);
            }
        }

        /// <summary>
        /// Move Button Click event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnMove_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The same-location check runs only when both locations hold positive ids, so an
                // unset To location does not block the move.
                if (ocFromLocation.SelectedID > 0 && ocToLocation.SelectedID > 0 && ocFromLocation.SelectedID == ocToLocation.SelectedID)
                {
                    SetValidationMessage(true, "From and To location cannot be same.");
                    return;
                }
                Output opResult = null;
                List<Focus.CoreTransaction.DataStructs.Move> lstMove = new List<Focus.CoreTransaction.DataStructs.Move>();
                Focus.CoreTransaction.DataStructs.Move objMove = new Focus.CoreTransaction.DataStructs.Move();

                // select only checked rows with qty > 0 and a target bin
                List<object[]> lstGrd = new List<object[]>();
                // A row is kept only if its checkbox (element 0) is true, its QtyEntry (element 8)
                // is above zero and its ToBin option (element 10) has a positive id. For example,
                // a checked row with QtyEntry 5 and ToBin id 3 is kept, and the same row with
                // QtyEntry 0 is dropped.
                lstGrd = ((object[][])grdMove.ArrayDataSource).Where(p => Convert.ToBoolean(p[0]) && Convert.ToDecimal(p[8]) > 0 && Convert.ToInt32(((FGrid.OptionData)p[10]).objPrimaryMember) > 0).ToList();
                // The fixed indexes follow the known-field order in SetData: 1 product id, 3 skid
                // id, 5 base qty, 6 unit, 7 unitwise qty, 8 entered qty, 9 calculated qty, 10
                // ToBin, 11 employee.
                for (int iRowIndex = 0; iRowIndex < lstGrd.Count; iRowIndex++)
                {
                    objMove = new Focus.CoreTransaction.DataStructs.Move();
                    objMove.iProductId = Convert.ToInt32((lstGrd[iRowIndex][1]));
                    objMove.iSkidId = Convert.ToInt32((lstGrd[iRowIndex][3]));
                    objMove.iBaseQty = Convert.ToDecimal(lstGrd[iRowIndex][5]);
                    objMove.iUnit = Convert.ToInt32(((FGrid.OptionData)lstGrd[iRowIndex][6]).objPrimaryMember);
                    objMove.iQtyUnitwise = Convert.ToDecimal(lstGrd[iRowIndex][7]);
                    objMove.iQtyEntry = Convert.ToDecimal(lstGrd[iRowIndex][8]);
                    objMove.iQtyCalculated = Convert.ToDecimal(lstGrd[iRowIndex][9]);
                    objMove.iToEmployee = Convert.ToInt32(((FGrid.OptionData)lstGrd[iRowIndex][11]).objPrimaryMember);
                    // The source location comes from the header control, while the target location
                    // comes from each row's ToBin option. Rows can therefore go to different
                    // targets.
                    objMove.iFromLocationId = Convert.ToInt32(ocFromLocation.SelectedID);
                    objMove.iToLocationId = Convert.ToInt32(((FGrid.OptionData)lstGrd[iRowIndex][10]).objPrimaryMember);
                    lstMove.Add(objMove);
                }
                // When no row passes the filter, nothing is sent to the service.
                if (lstMove.Count() <= 0)
                {
                    SetValidationMessage(true, "Select atleast one record with quantity");
                    return;
                }

                // All kept rows go in one SaveMovehdr request together with the current company
                // and user ids.
                opResult = Conn.Connection.CallServeRequest(ServiceType.CoreTransaction, new object[] { CoreTransactionsMethods.SaveMovehdr, lstMove, GlobalPref.CompId, GlobalPref.UserId });
                // A status other than 2 together with a non-empty message is shown as success.
                // Every other outcome shows the returned message as an error.
                if ((Convert.ToInt32(opResult.Status) != 2) && Convert.ToString(opResult.Message) != "")
                {
                    SetValidationMessage(false, "Moved Successfully.");
                }
                else if (Convert.ToString(opResult.Message) != "")
                {
                    SetValidationMessage(true, Convert.ToString(opResult.Message));
                }
                else
                {
                    SetValidationMessage(true, Convert.ToString(opResult.Message));
                }
            }
            catch (Exception exp)
            {
                SetValidationMessage(true, exp.Message);
            }
        }

        /// <summary>
        /// Fill the Body Details
        /// </summary>
        /// <param name="iProduct"></param>
        /// <param name="InvTag"></param>
        /// <param name="FATag"></param>
        /// <param name="Qty"></param>
        /// <param name="iBinId"></param>
        /// <returns></returns>
        private TransBody FillBodyDetails(int iProduct, int InvTag, int FATag, decimal Qty, int iBinId)
        {
            // Builds one transaction line holding a single bin entry. The sales quantity keeps the
            // sign of Qty, while the base quantity and the bin quantity use its absolute value.
            // For example, Qty -4 gives Quantity -4, BaseQuantity 4 and a bin quantity of 4.
            TransBody VABody = new TransBody();

            TransSales objSales = new TransSales();
            objSales.Product = iProduct;
            objSales.BaseQuantity = Math.Abs(Qty);
            objSales.Quantity = Qty;
            BinsQuantity[] arBins = new BinsQuantity[1];
            arBins[0] = new BinsQuantity();
            arBins[0].BinId = iBinId;
            arBins[0].Quantity = Math.Abs(Qty);
            objSales.BinsData = arBins;
            VABody.Sales = objSales;
            VABody.FATag = FATag;
            VABody.InvTag = InvTag;
            return VABody;
        }

        /// <summary>
        /// Fill the Header Details
        /// </summary>
        /// <param name="iVoucherType">Indicates the Voucher Type</param>
        /// <param name="iDate">Indicates the Date</param>
        /// <returns></returns>
        private TransHeader FillHeaderDetails(int iVoucherType, int iDate, String strReassignedVNo)
        {
            // Fill the TransPOS Header
            TransHeader VAHeader = new TransHeader();
            // UpdateFA is switched on for the header. DocNo, voucher type, date and the current
            // user as EnteredBy are copied straight into it.
            VoucherFlags objVFlags = new VoucherFlags();
            objVFlags.UpdateFA = true;
            VAHeader.Flags = objVFlags;
            VAHeader.DocNo = strReassignedVNo;
            VAHeader.VoucherType = iVoucherType;
            VAHeader.Date = iDate;
            VAHeader.EnteredBy = GlobalPref.UserId;
            return VAHeader;
        }

        #endregion Events

        #region Load Data

        /// <summary>
        /// Load the Data from the Database
        /// </summary>
        public void LoadData()
        {
            try
            {
                // The current From location is the only filter sent to GetMoveDetails. In the
                // constructor, this is whatever value the control starts with.
                Focus.CoreTransaction.DataStructs.Move pop = new Focus.CoreTransaction.DataStructs.Move();
                pop.iFromLocationId = ocFromLocation.SelectedID;
                Output opResult = Conn.Connection.CallServeRequest(ServiceType.CoreTransaction, new object[] { CoreTransactionsMethods.GetMoveDetails, pop, GlobalPref.CompId });

                // The grid and the shared arrays are replaced only when data comes back. A null
                // ReturnData leaves the previous arrMoveDetails in place.
                if (opResult.ReturnData != null)
                {
                    grdMove.Clear();
                    grdMove.Reset();
                    m_arrAllFields = null;
                    arrMoveDetails = (MoveData[])opResult.ReturnData;
                    // Only the first MoveData's customization list drives the columns.
                    m_arrAllFields = arrMoveDetails[0].lstTreeCustomization.ToArray();
                }

                // A non-empty service message is shown as an error and takes priority over the
                // data checks below.
                if (opResult.Message != string.Empty)
                {
                    GlobalPref.StatusBar.SetMessage(FStatusControl.ImageType.Error, opResult.Message, opResult.Message);
                }
                else if (arrMoveDetails != null && arrMoveDetails.Length > 0)
                {
                    // m_lstMoveData is refreshed only when there is no message and at least one
                    // MoveData came back.
                    m_lstMoveData = arrMoveDetails.ToList();
                }
                else
                {
                    // With no message and no data, a warning text from the resources is shown and
                    // m_lstMoveData becomes an empty list.
                    GlobalPref.StatusBar.SetMessage(FStatusControl.ImageType.Warning, GlobalPref.GetResourceValueResx("msgNoPdc_PDC").ToString(), GlobalPref.GetResourceValueResx("msgNoPdc_PDC").ToString());
                    m_lstMoveData = new List<MoveData>();
                }
            }
            catch (Exception ex)
            {
                SetValidationMessage(true, ex.Message);
            }
        }

        /// <summary>
        /// Runs when focus leaves a location option control. It checks that the two locations
        /// differ and, for the To control, copies the chosen location into each row's ToBin.
        /// </summary>
        private void ocToLocation_Leave(object sender, OptionArgs o)
        {
            try
            {
                // Nothing is checked until both locations have positive ids.
                if (ocFromLocation.SelectedID > 0 && ocToLocation.SelectedID > 0)
                {
                    if (ocFromLocation.SelectedID == ocToLocation.SelectedID)
                    {
                        // On a clash, the control that fired the event is cleared to 0 and
                        // refocused, so the user must choose again.
                        SetValidationMessage(true, "From and To location cannot be same.");
                        ((FOptionControl)sender).SelectedID = 0;
                        ((FOptionControl)sender).Focus();
                        return;
                    }
                    // The handler reads its control from sender, so only a sender named
                    // ocToLocation spreads its id into the grid.
                    if (((FOptionControl)sender).Name == "ocToLocation")
                    {
                        // Every bound row gets the To location id in its ToBin cell, using
                        // GridRows as the row count. Rows the user set before are overwritten.
                        for (int i = 0; i < grdMove.GridRows; i++)
                        {
                            grdMove.SetCellText(i, "ToBin", ocToLocation.SelectedID);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                SetValidationMessage(true, ex.Message);
            }
        }

        /// <summary>
        /// Checks or unchecks column 0 for all GridRows rows to match the header checkbox.
        /// </summary>
        private void chkHeader_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is a nullable bool, so an indeterminate (null) state falls to the else
            // branch and unchecks every row.
            if (chkHeader.IsChecked == true)
            {
                for (int iIndex = 0; iIndex < grdMove.GridRows; iIndex++)
                {
                    grdMove.SetCellText(iIndex, 0, true, true);
                }
            }
            else
            {
                for (int iIndex = 0; iIndex < grdMove.GridRows; iIndex++)
                {
                    grdMove.SetCellText(iIndex, 0, false, true);
                }
            }
        }

        /// <summary>
        /// Reacts when the user leaves a grid cell and acts only for the Unit column.
        /// </summary>
        private void grdMove_CellLeave(object sender, FGrid.CellLeaveEventArgs e)
        {
            try
            {
                // Leaving any other column does nothing. Leaving Unit writes a value into the same
                // row's QtyUnitwise cell.
                if (e.ColumnName == "Unit")
                {
                    int iProductId = Convert.ToInt32(grdMove.GetText(e.RowIndex, "iProductId"));
                    int iUnit = Convert.ToInt32(grdMove.GetValue(e.RowIndex, "Unit"));

                    decimal dBaseQty = Convert.ToInt32(grdMove.GetText(e.RowIndex, "BaseQty"));
                    decimal dQtyUnitwise = 100;
                    grdMove.SetCellText(e.RowIndex, "QtyUnitwise", dQtyUnitwise);
                }
            }
            catch (Exception ex)
            {
                SetValidationMessage(true, ex.Message);
            }
        }

        #endregion Load Data
    }
}
