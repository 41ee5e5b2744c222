/*
 * Builds the columns of the bulk e-way bill grid fgBulkEWayBill and normalises numeric text as the
 * user enters three of its cells. CreateColumnsForEWayBillFGrid clears the grid, adds a frozen
 * selection checkbox, then adds visible, conditional and hidden columns in a fixed order. It reads
 * objGSTEWayBill.iSendMsgType to decide which columns are editable and whether the reason,
 * distance, trip sheet and EWB date columns are added. It then applies the grid settings, binds,
 * and attaches the CellLeave and CheckedChanged handlers. FgBulkEWayBill_CellEnter finds cells by
 * the Name strings set here, so it and the column definitions must keep the same names.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using Focus.Common.DataStructs;
using Microsoft.Win32;

using DradeVel.BL;




namespace DradeVel.UI
{
    /// <summary>
    /// Interaction logic for grdEWayBill.xaml
    /// </summary>
    public partial class grdEWayBill : Grid
    {
        /// <summary>
        /// Rebuilds every column from scratch, so it can run again on the same grid. The column set
        /// depends on objGSTEWayBill.iSendMsgType, and lstReasonU, lstReasonC and lstReasonE must
        /// be filled before the call when that value is 2. Columns are added in the order they
        /// appear, which is their order in fgBulkEWayBill.Columns. Data binding and the event
        /// wiring happen only after all columns and settings are in place.
        /// </summary>
        void CreateColumnsForEWayBillFGrid()
        {
            try
            {
                // Clearing first stops a second call from adding each column twice. If an
                // exception is raised later, the grid keeps only the columns added before the
                // failure.
                this.fgBulkEWayBill.Columns.Clear();

                // One GridColumnDetails variable is reused. Each column gets a new instance, so
                // the object already passed to AddColumnToGrid is never changed afterwards.
                FControls.GridColumnDetails Columns = null;

                // Shared by every column that can be edited by mode (vehicle number, transport
                // document fields, EWB No and the conditional block). It is true only when
                // iSendMsgType is 2; any other value, 0 included, leaves those columns editable.
                bool bIsReadOnly = false;
                if (objGSTEWayBill.iSendMsgType == 2)
                {
                    bIsReadOnly = true;
                }

                // The selection column is set up field by field. Its ReadOnly is false in both
                // modes, so rows can still be checked when bIsReadOnly is true. It is frozen at 35
                // units wide so it stays in view while the columns scroll horizontally.
                FControls.GridColumnDetails Checkbox = new FControls.GridColumnDetails();
                Checkbox.DataPropertyname = "Select";
                Checkbox.HeaderText = "";
                Checkbox.Name = "Select";
                Checkbox.ColumnType = FControls.GridColumnType.Check;
                Checkbox.DataType = FControls.ColumnDataType.Boolean;
                Checkbox.ColumnAlignment = ColumnAlignment.Center;
                Checkbox.Hidden = false;
                Checkbox.ReadOnly = false;
                Checkbox.Width = 35.0;
                Checkbox.Frozen = true;
                fgBulkEWayBill.AddColumnToGrid(Checkbox);


                // Column Name and DataPropertyname are the same string throughout. Name is the key
                // used by GetText and SetCellText, and DataPropertyname ties the column to the
                // bound row value. Hidden is true here, so iSId stays in the row data without
                // being shown.
                Columns = new FControls.GridColumnDetails() { HeaderText = "Sl. No", DataPropertyname = "iSId", Name = "iSId", ColumnType = FControls.GridColumnType.Text, ColumnAlignment = ColumnAlignment.Right, ReadOnly = true, Hidden = true, DataType = FControls.ColumnDataType.Integer, Width = 50 };
                fgBulkEWayBill.AddColumnToGrid(Columns);

                // The invoice and classification columns from here to "To GSTIN" are always
                // read-only and do not depend on bIsReadOnly.
                Columns = new FControls.GridColumnDetails() { HeaderText = "Invoice No", DataPropertyname = "sInvoiceNo", Name = "sInvoiceNo", ColumnType = FControls.GridColumnType.Text, ColumnAlignment = ColumnAlignment.Left, DataType = FControls.ColumnDataType.String, ReadOnly = true, Width = 100 };
                fgBulkEWayBill.AddColumnToGrid(Columns);

                Columns = new FControls.GridColumnDetails() { HeaderText = "Invoice Date", DataPropertyname = "sInvDate", Name = "sInvDate", ColumnType = FControls.GridColumnType.Text, ColumnAlignment = ColumnAlignment.Left, DataType = FControls.ColumnDataType.String, ReadOnly = true, Width = 100 };
                fgBulkEWayBill.AddColumnToGrid(Columns);

                Columns = new FControls.GridColumnDetails() { HeaderText = "Voucher Type", DataPropertyname = "sVoucherType", Name = "sVoucherType", ColumnType = FControls.GridColumnType.Text, ColumnAlignment = ColumnAlignment.Left, DataType = FControls.ColumnDataType.String, ReadOnly = true, Width = 150 };
                fgBulkEWayBill.AddColumnToGrid(Columns);

                Columns = new FControls.GridColumnDetails() { HeaderText = "Supply Type", DataPropertyname = "sSupplyType", Name = "sSupplyType", ColumnType = FControls.GridColumnType.Text, ColumnAlignment = ColumnAlignment.Left, DataType = FControls.ColumnDataType.String, ReadOnly = true, Width = 100 };
                fgBulkEWayBill.AddColumnToGrid(Columns);

                Columns = new FControls.GridColumnDetails() { HeaderText = "Sub Type", DataPropertyname = "sSubType", Name = "sSubType", ColumnType = FControls.GridColumnType.Text, ColumnAlignment = ColumnAlignment.Left, DataType = FControls.ColumnDataType.String, ReadOnly = true, Width = 120 };
                fgBulkEWayBill.AddColumnToGrid(Columns);

                Columns = new FControls.GridColumnDetails() { HeaderText = "Transaction Type", DataPropertyname = "sTransactionType", Name = "sTransactionType", ColumnType = FControls.GridColumnType.Text, ColumnAlignment = ColumnAlignment.Left, DataType = FControls.ColumnDataType.String, ReadOnly = true, Width = 120 };
                fgBulkEWayBill.AddColumnToGrid(Columns);

                Columns = new FControls.GridColumnDetails() { HeaderText = "Place of Supply", DataPropertyname = "sPOS", Name = "sPOS", ColumnType = FControls.GridColumnType.Text, ColumnAlignment = ColumnAlignment.Left, DataType = FControls.ColumnDataType.String, ReadOnly = true, Width = 120 };
                fgBulkEWayBill.AddColumnToGrid(Columns);

                Columns = new FControls.GridColumnDetails() { HeaderText = "To GSTIN", DataPropertyname = "sToGSTIN", Name = "sToGSTIN", ColumnType = FControls.GridColumnType.Text, ColumnAlignment = ColumnAlignment.Left, DataType = FControls.ColumnDataType.String, ReadOnly = true, Width = 120 };
                fgBulkEWayBill.AddColumnToGrid(Columns);

                // The amount columns are right-aligned like numbers but are declared with DataType
                // String, not a numeric type. Their values are shown as text.
                Columns = new FControls.GridColumnDetails() { HeaderText = "Taxable Value", DataPropertyname = "dTaxableValue", Name = "dTaxableValue", ColumnType = FControls.GridColumnType.Text, ColumnAlignment = ColumnAlignment.Right, DataType = FControls.ColumnDataType.String, ReadOnly = true, Width = 120 };
                fgBulkEWayBill.AddColumnToGrid(Columns);

                Columns = new FControls.GridColumnDetails() { HeaderText = "CGST Amount", DataPropertyname = "dCGST", Name = "dCGST", ColumnType = FControls.GridColumnType.Text, ColumnAlignment = ColumnAlignment.Right, DataType = FControls.ColumnDataType.String, ReadOnly = true, Width = 100 };
                fgBulkEWayBill.AddColumnToGrid(Columns);

                Columns = new FControls.GridColumnDetails() { HeaderText = "SGST Amount", DataPropertyname = "dSGST", Name = "dSGST", ColumnType = FControls.GridColumnType.Text, ColumnAlignment = ColumnAlignment.Right, DataType = FControls.ColumnDataType.String, ReadOnly = true, Width = 100 };
                fgBulkEWayBill.AddColumnToGrid(Columns);

                Columns = new FControls.GridColumnDetails() { HeaderText = "IGST Amount", DataPropertyname = "dIGST", Name = "dIGST", ColumnType = FControls.GridColumnType.Text, ColumnAlignment = ColumnAlignment.Right, DataType = FControls.ColumnDataType.String, ReadOnly = true, Width = 100 };
                fgBulkEWayBill.AddColumnToGrid(Columns);

                Columns = new FControls.GridColumnDetails() { HeaderText = "Cess Amount", DataPropertyname = "dCess", Name = "dCess", ColumnType = FControls.GridColumnType.Text, ColumnAlignment = ColumnAlignment.Right, DataType = FControls.ColumnDataType.String, ReadOnly = true, Width = 100 };
                fgBulkEWayBill.AddColumnToGrid(Columns);


                Columns = new FControls.GridColumnDetails() { HeaderText = "Other Charges", DataPropertyname = "dOtherCharges", Name = "dOtherCharges", ColumnType = FControls.GridColumnType.Text, ColumnAlignment = ColumnAlignment.Right, DataType = FControls.ColumnDataType.String, ReadOnly = true, Width = 100 };
                fgBulkEWayBill.AddColumnToGrid(Columns);

                Columns = new FControls.GridColumnDetails() { HeaderText = "Trans Mode", DataPropertyname = "sTransMode", Name = "sTransMode", ColumnType = FControls.GridColumnType.Text, ColumnAlignment = ColumnAlignment.Left, DataType = FControls.ColumnDataType.String, ReadOnly = true, Width = 80 };
                fgBulkEWayBill.AddColumnToGrid(Columns);

                Columns = new FControls.GridColumnDetails() { HeaderText = "Transporter Name", DataPropertyname = "sTransName", Name = "sTransName", ColumnType = FControls.GridColumnType.Text, ColumnAlignment = ColumnAlignment.Left, DataType = FControls.ColumnDataType.String, ReadOnly = true, Width = 120 };
                fgBulkEWayBill.AddColumnToGrid(Columns);

                // Vehicle number, transport document number, transport document date and EWB No
                // are the only columns shown in both modes that follow bIsReadOnly. They are
                // editable unless iSendMsgType is 2. TextLength is 10 here, 20 for the document
                // number and 50 for EWB No.
                Columns = new FControls.GridColumnDetails() { HeaderText = "Vehicle Number", DataPropertyname = "sVehicleNo", Name = "sVehicleNo", ColumnType = FControls.GridColumnType.Text, ColumnAlignment = ColumnAlignment.Left, DataType = FControls.ColumnDataType.String, ReadOnly = bIsReadOnly, TextLength = 10, Width = 120 };
                fgBulkEWayBill.AddColumnToGrid(Columns);

                Columns = new FControls.GridColumnDetails() { HeaderText = "Trans DocNo", DataPropertyname = "sTransDocNo", Name = "sTransDocNo", ColumnType = FControls.GridColumnType.Text, ColumnAlignment = ColumnAlignment.Left, DataType = FControls.ColumnDataType.String, ReadOnly = bIsReadOnly, TextLength = 20, Width = 120 };
                fgBulkEWayBill.AddColumnToGrid(Columns);


                // This column uses ColumnType Date but DataType Integer, so the value behind the
                // date picker is an integer and not a DateTime or a string.
                Columns = new FControls.GridColumnDetails() { HeaderText = "Trans Doc Date", DataPropertyname = "iTransDocDate", Name = "iTransDocDate", ColumnType = FControls.GridColumnType.Date, ColumnAlignment = ColumnAlignment.Left, DataType = FControls.ColumnDataType.Integer, ReadOnly = bIsReadOnly, Width = 120 };
                fgBulkEWayBill.AddColumnToGrid(Columns);

                Columns = new FControls.GridColumnDetails() { HeaderText = "EWB No", DataPropertyname = "sEWBNo", Name = "sEWBNo", ColumnType = FControls.GridColumnType.Text, ColumnAlignment = ColumnAlignment.Left, DataType = FControls.ColumnDataType.String, ReadOnly = bIsReadOnly, TextLength = 50, Width = 120 };
                fgBulkEWayBill.AddColumnToGrid(Columns);

                // The next eleven columns exist only when iSendMsgType is 2. Any code that looks
                // them up by Name must allow for them being absent in other modes.
                if (objGSTEWayBill.iSendMsgType == 2)
                {
                    // The three reason columns are combos whose items come from lstReasonU,
                    // lstReasonC and lstReasonE, copied to arrays with ToArray. Each item supplies
                    // an "ID" value and a "Name" display text. ToArray copies the list at this
                    // moment, so items added to the lists later are not shown until the columns
                    // are rebuilt. ReadOnly follows bIsReadOnly, which is true on this branch.
                    Columns = new FControls.GridColumnDetails() { HeaderText = "Update Vehicle/Regen. Consolidated Reason Reason", DataPropertyname = "UpdateVehicleReason", Name = "UpdateVehicleReason", DataType = FControls.ColumnDataType.String, ColumnType = FControls.GridColumnType.Combo, ComboDataSource = lstReasonU.ToArray(), ValueMember = "ID", DisplayMember = "Name", ColumnAlignment = ColumnAlignment.Left, ReadOnly = bIsReadOnly, Hidden = false, Width = 150 };
                    fgBulkEWayBill.AddColumnToGrid(Columns);

                    Columns = new FControls.GridColumnDetails() { HeaderText = "Cancel Reason", DataPropertyname = "CancelReason", Name = "CancelReason", DataType = FControls.ColumnDataType.String, ColumnType = FControls.GridColumnType.Combo, ComboDataSource = lstReasonC.ToArray(), ValueMember = "ID", DisplayMember = "Name", ColumnAlignment = ColumnAlignment.Left, ReadOnly = bIsReadOnly, Hidden = false, Width = 120 };
                    fgBulkEWayBill.AddColumnToGrid(Columns);

                    Columns = new FControls.GridColumnDetails() { HeaderText = "Extend Validity Reason", DataPropertyname = "ExtendValidityReason", Name = "ExtendValidityReason", DataType = FControls.ColumnDataType.String, ColumnType = FControls.GridColumnType.Combo, ComboDataSource = lstReasonE.ToArray(), ValueMember = "ID", DisplayMember = "Name", ColumnAlignment = ColumnAlignment.Left, ReadOnly = bIsReadOnly, Hidden = false, Width = 150 };
                    fgBulkEWayBill.AddColumnToGrid(Columns);

                    // RemaingDistance is a Text column declared as String.
                    // FgBulkEWayBill_CellEnter coerces its text to a decimal, or to 0 when the
                    // text is empty or not a digit string, and matches the column by this exact
                    // Name.
                    Columns = new FControls.GridColumnDetails() { HeaderText = "Remaing Distance", DataPropertyname = "RemaingDistance", Name = "RemaingDistance", ColumnType = FControls.GridColumnType.Text, ColumnAlignment = ColumnAlignment.Right, DataType = FControls.ColumnDataType.String, ReadOnly = bIsReadOnly, Hidden = false, Width = 120 };
                    fgBulkEWayBill.AddColumnToGrid(Columns);

                    Columns = new FControls.GridColumnDetails() { HeaderText = "Trans Id", DataPropertyname = "transporterId", Name = "transporterId", ColumnType = FControls.GridColumnType.Text, ColumnAlignment = ColumnAlignment.Left, DataType = FControls.ColumnDataType.String, ReadOnly = bIsReadOnly, Hidden = false, Width = 120 };
                    fgBulkEWayBill.AddColumnToGrid(Columns);

                    Columns = new FControls.GridColumnDetails() { HeaderText = "Tripsheet No", DataPropertyname = "TripsheetNo", Name = "TripsheetNo", ColumnType = FControls.GridColumnType.Text, ColumnAlignment = ColumnAlignment.Left, DataType = FControls.ColumnDataType.String, ReadOnly = bIsReadOnly, Hidden = false, Width = 120 };
                    fgBulkEWayBill.AddColumnToGrid(Columns);

                    // From Tripsheet Date on, the date columns are always read-only, not
                    // bIsReadOnly, and are declared as String.
                    Columns = new FControls.GridColumnDetails() { HeaderText = "Tripsheet Date", DataPropertyname = "TripsheetDt", Name = "TripsheetDt", ColumnType = FControls.GridColumnType.Text, ColumnAlignment = ColumnAlignment.Left, DataType = FControls.ColumnDataType.String, ReadOnly = true, Hidden = false, Width = 120 };
                    fgBulkEWayBill.AddColumnToGrid(Columns);

                    Columns = new FControls.GridColumnDetails() { HeaderText = "EWB Gen. Date", DataPropertyname = "EWBGenDt", Name = "EWBGenDt", ColumnType = FControls.GridColumnType.Text, ColumnAlignment = ColumnAlignment.Left, DataType = FControls.ColumnDataType.String, ReadOnly = true, Hidden = false, Width = 120 };
                    fgBulkEWayBill.AddColumnToGrid(Columns);
                    Columns = new FControls.GridColumnDetails() { HeaderText = "EWB Validupto Date", DataPropertyname = "EWBValiduptoDt", Name = "EWBValiduptoDt", ColumnType = FControls.GridColumnType.Text, ColumnAlignment = ColumnAlignment.Left, DataType = FControls.ColumnDataType.String, ReadOnly = true, Hidden = false, Width = 120 };
                    fgBulkEWayBill.AddColumnToGrid(Columns);

                    Columns = new FControls.GridColumnDetails() { HeaderText = "EWB Cancel Date", DataPropertyname = "EWBCancelDt", Name = "EWBCancelDt", ColumnType = FControls.GridColumnType.Text, ColumnAlignment = ColumnAlignment.Left, DataType = FControls.ColumnDataType.String, ReadOnly = true, Hidden = false, Width = 120 };
                    fgBulkEWayBill.AddColumnToGrid(Columns);

                    Columns = new FControls.GridColumnDetails() { HeaderText = "EWB Reject Date", DataPropertyname = "EWBRejectDt", Name = "EWBRejectDt", ColumnType = FControls.GridColumnType.Text, ColumnAlignment = ColumnAlignment.Left, DataType = FControls.ColumnDataType.String, ReadOnly = true, Hidden = false, Width = 120 };
                    fgBulkEWayBill.AddColumnToGrid(Columns);
                }

                // The ship-to and dispatch-from columns are hidden in both modes. They still carry
                // state ids, cities and pins in each row. FgBulkEWayBill_CellEnter reads and
                // writes sShipToPin and sDispatchFromPin by these names.
                Columns = new FControls.GridColumnDetails() { HeaderText = "Ship To State Id", DataPropertyname = "iShipToState", Name = "iShipToState", ColumnType = FControls.GridColumnType.Text, ColumnAlignment = ColumnAlignment.Left, DataType = FControls.ColumnDataType.String, ReadOnly = true, Hidden = true, Width = 120 };
                fgBulkEWayBill.AddColumnToGrid(Columns);
                
                Columns = new FControls.GridColumnDetails() { HeaderText = "Ship To State", DataPropertyname = "sShipToState", Name = "sShipToState", ColumnType = FControls.GridColumnType.Text, ColumnAlignment = ColumnAlignment.Left, DataType = FControls.ColumnDataType.String, ReadOnly = true, Hidden = true, Width = 120 };
                fgBulkEWayBill.AddColumnToGrid(Columns);

                Columns = new FControls.GridColumnDetails() { HeaderText = "Ship To City", DataPropertyname = "sShipToCity", Name = "sShipToCity", ColumnType = FControls.GridColumnType.Text, ColumnAlignment = ColumnAlignment.Left, DataType = FControls.ColumnDataType.String, ReadOnly = true, Hidden = true, Width = 120 };
                fgBulkEWayBill.AddColumnToGrid(Columns);

                Columns = new FControls.GridColumnDetails() { HeaderText = "Ship To Pin", DataPropertyname = "sShipToPin", Name = "sShipToPin", ColumnType = FControls.GridColumnType.Text, ColumnAlignment = ColumnAlignment.Left, DataType = FControls.ColumnDataType.String, ReadOnly = true, Hidden = true, Width = 120 };
                fgBulkEWayBill.AddColumnToGrid(Columns);



                // The dispatch-from group mirrors the ship-to group: a state id, a state name, a
                // city and a pin, all hidden, read-only and String-typed.
                Columns = new FControls.GridColumnDetails() { HeaderText = "Dispatch From State Id", DataPropertyname = "iDispatchFromState", Name = "iDispatchFromState", ColumnType = FControls.GridColumnType.Text, ColumnAlignment = ColumnAlignment.Left, DataType = FControls.ColumnDataType.String, ReadOnly = true, Hidden = true, Width = 120 };
                fgBulkEWayBill.AddColumnToGrid(Columns);

                Columns = new FControls.GridColumnDetails() { HeaderText = "Dispatch From State", DataPropertyname = "sDispatchFromState", Name = "sDispatchFromState", ColumnType = FControls.GridColumnType.Text, ColumnAlignment = ColumnAlignment.Left, DataType = FControls.ColumnDataType.String, ReadOnly = true, Hidden = true, Width = 120 };
                fgBulkEWayBill.AddColumnToGrid(Columns);

                Columns = new FControls.GridColumnDetails() { HeaderText = "Dispatch From City", DataPropertyname = "sDispatchFromCity", Name = "sDispatchFromCity", ColumnType = FControls.GridColumnType.Text, ColumnAlignment = ColumnAlignment.Left, DataType = FControls.ColumnDataType.String, ReadOnly = true, Hidden = true, Width = 120 };
                fgBulkEWayBill.AddColumnToGrid(Columns);

                Columns = new FControls.GridColumnDetails() { HeaderText = "Dispatch From Pin", DataPropertyname = "sDispatchFromPin", Name = "sDispatchFromPin", ColumnType = FControls.GridColumnType.Text, ColumnAlignment = ColumnAlignment.Left, DataType = FControls.ColumnDataType.String, ReadOnly = true, Hidden = true, Width = 120 };
                fgBulkEWayBill.AddColumnToGrid(Columns);

                // iHeaderId and iVType are hidden, 20 units wide and read-only. They hold row
                // identifiers in the row without showing them.
                Columns = new FControls.GridColumnDetails() { HeaderText = "iHeaderId", DataPropertyname = "iHeaderId", Name = "iHeaderId", ColumnType = FControls.GridColumnType.Text, ColumnAlignment = ColumnAlignment.Left, DataType = FControls.ColumnDataType.String, ReadOnly = true, Hidden = true, Width = 20 };
                fgBulkEWayBill.AddColumnToGrid(Columns);

                Columns = new FControls.GridColumnDetails() { HeaderText = "iVType", DataPropertyname = "iVType", Name = "iVType", ColumnType = FControls.GridColumnType.Text, ColumnAlignment = ColumnAlignment.Left, DataType = FControls.ColumnDataType.String, ReadOnly = true, Hidden = true, Width = 20 };
                fgBulkEWayBill.AddColumnToGrid(Columns);

                // sEWBOriginalNo has the same TextLength, 50, as the visible sEWBNo column but
                // stays hidden and read-only.
                Columns = new FControls.GridColumnDetails() { HeaderText = "EWB Original", DataPropertyname = "sEWBOriginalNo", Name = "sEWBOriginalNo", ColumnType = FControls.GridColumnType.Text, ColumnAlignment = ColumnAlignment.Left, DataType = FControls.ColumnDataType.String, ReadOnly = true, Hidden = true, TextLength = 50, Width = 120 };
                fgBulkEWayBill.AddColumnToGrid(Columns);

                Columns = new FControls.GridColumnDetails() { HeaderText = "CessNonAdVol Value", DataPropertyname = "dCessNonAdVolValue", Name = "dCessNonAdVolValue", ColumnType = FControls.GridColumnType.Text, ColumnAlignment = ColumnAlignment.Right, DataType = FControls.ColumnDataType.String, ReadOnly = true, Hidden = true, Width = 100 };
                fgBulkEWayBill.AddColumnToGrid(Columns);

                // From here to the end of the list, the IRN, acknowledgement, sub-type code,
                // EInvEnabled, description, business type and service flag columns are all hidden
                // and read-only. They keep these values together with each row.
                Columns = new FControls.GridColumnDetails() { HeaderText = "IRN Number", DataPropertyname = "IRNNumber", Name = "IRNNumber", ColumnType = FControls.GridColumnType.Text, ColumnAlignment = ColumnAlignment.Left, DataType = FControls.ColumnDataType.String, ReadOnly = true, Hidden = true, Width = 120 };
                fgBulkEWayBill.AddColumnToGrid(Columns);

                Columns = new FControls.GridColumnDetails() { HeaderText = "Ack No", DataPropertyname = "AckNo", Name = "AckNo", ColumnType = FControls.GridColumnType.Text, ColumnAlignment = ColumnAlignment.Left, DataType = FControls.ColumnDataType.String, ReadOnly = true, Hidden = true, Width = 60 };
                fgBulkEWayBill.AddColumnToGrid(Columns);

                Columns = new FControls.GridColumnDetails() { HeaderText = "Ack Dt", DataPropertyname = "AckDt", Name = "AckDt", ColumnType = FControls.GridColumnType.Text, ColumnAlignment = ColumnAlignment.Left, DataType = FControls.ColumnDataType.String, ReadOnly = true, Hidden = true, Width = 60 };
                fgBulkEWayBill.AddColumnToGrid(Columns);

                Columns = new FControls.GridColumnDetails() { HeaderText = "SubType Code", DataPropertyname = "SubTypeCode", Name = "SubTypeCode", ColumnType = FControls.GridColumnType.Text, ColumnAlignment = ColumnAlignment.Left, DataType = FControls.ColumnDataType.String, ReadOnly = true, Hidden = true, Width = 100 };
                fgBulkEWayBill.AddColumnToGrid(Columns);

                Columns = new FControls.GridColumnDetails() { HeaderText = "EInvEnabled", DataPropertyname = "EInvEnabled", Name = "EInvEnabled", ColumnType = FControls.GridColumnType.Text, ColumnAlignment = ColumnAlignment.Left, DataType = FControls.ColumnDataType.String, ReadOnly = true, Hidden = true, Width = 100 };
                fgBulkEWayBill.AddColumnToGrid(Columns);

                Columns = new FControls.GridColumnDetails() { HeaderText = "Sub Supply Description", DataPropertyname = "SubSupplyDescription", Name = "SubSupplyDescription", ColumnType = FControls.GridColumnType.Text, ColumnAlignment = ColumnAlignment.Left, DataType = FControls.ColumnDataType.String, ReadOnly = true, Hidden = true, Width = 100 };
                fgBulkEWayBill.AddColumnToGrid(Columns);

                Columns = new FControls.GridColumnDetails() { HeaderText = "BusinessType", DataPropertyname = "BusinessType", Name = "BusinessType", ColumnType = FControls.GridColumnType.Text, ColumnAlignment = ColumnAlignment.Left, DataType = FControls.ColumnDataType.String, ReadOnly = true, Hidden = true, Width = 70 };
                fgBulkEWayBill.AddColumnToGrid(Columns);

                Columns = new FControls.GridColumnDetails() { HeaderText = "ServiceItemsOnly", DataPropertyname = "ServiceItemsOnly", Name = "ServiceItemsOnly", ColumnType = FControls.GridColumnType.Text, ColumnAlignment = ColumnAlignment.Left, DataType = FControls.ColumnDataType.String, ReadOnly = true, Hidden = true, Width = 70 };
                fgBulkEWayBill.AddColumnToGrid(Columns);

                // The settings are applied after all columns are added and before DataBind.
                // AllowUserToAddRows is true while AllowUserToDeleteRows is false and
                // DonotAllowToInsertRow is true. ShowCheckBox and ShowSerialNumber turn on the
                // grid's own checkbox and numbering display next to the "Select" column.
                this.fgBulkEWayBill.AllowUserToAddRows = true;
                this.fgBulkEWayBill.AllowUserToDeleteRows = false;
                this.fgBulkEWayBill.CellSelection = true;
                this.fgBulkEWayBill.RowHeaderVisible = true;
                this.fgBulkEWayBill.ShowSerialNumber = true;
                this.fgBulkEWayBill.ShowCheckBox = true;
                this.fgBulkEWayBill.DonotAllowToInsertRow = true;
                this.fgBulkEWayBill.AlternateRowsBackColor = Brushes.Beige;
                // GridRows is set to 18 and alternate rows use Brushes.Beige as the background.
                // Both are display settings and have no effect on the bound data.
                this.fgBulkEWayBill.GridRows = 18;
                // DataBind runs once the column set and settings are final. Focus then moves
                // keyboard focus to the grid.
                this.fgBulkEWayBill.DataBind();
                this.fgBulkEWayBill.Focus();

                // Each handler is removed before it is added. In C#, removing a delegate that was
                // never added does nothing, and delegates for the same method on the same instance
                // compare equal. Repeated calls to this method therefore leave exactly one
                // subscription for CellLeave and one for CheckedChanged.
                this.fgBulkEWayBill.CellLeave -= new FControls.FGrid.CellLeaveEventHandler(this.FgBulkEWayBill_CellLeave);
                this.fgBulkEWayBill.CellLeave += new FControls.FGrid.CellLeaveEventHandler(this.FgBulkEWayBill_CellLeave);

                this.fgBulkEWayBill.CheckedChanged -= new FControls.FGrid.CheckedChangedEventHandler(this.FgBulkEWayBill_CheckedChanged);
                this.fgBulkEWayBill.CheckedChanged += new FControls.FGrid.CheckedChangedEventHandler(this.FgBulkEWayBill_CheckedChanged);
            }
            catch (Exception ex)
            {
                // Any exception is caught here, from column creation, ToArray on a reason list,
                // DataBind or the event wiring. It is appended to Focus8GSTUI.log with the current
                // time and shown in a message box, and the method returns without rethrowing.
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [wndVoucherFieldsMapping] CreateColumnsForVoucherFieldsMappingFGrid : " + ex.Message);
                FControls.FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        
        /// <summary>
        /// Coerces the text of three numeric-looking cells when the user enters them. Only the
        /// cells named "RemaingDistance", "sShipToPin" and "sDispatchFromPin" are touched; every
        /// other column is left as it is. sender is cast to FControls.FGrid on each use. If it is
        /// not an FGrid the cast gives null, and the resulting exception is handled by the catch
        /// below.
        /// </summary>
        private void FgBulkEWayBill_CellEnter(object sender, FControls.FGrid.CellEnterEventArgs e)
        {
            try
            {
                // The string comparisons are exact and case-sensitive, so they must match the Name
                // values set in CreateColumnsForEWayBillFGrid.
                if (e.ColumnName == "RemaingDistance")
                {
                    // Convert.ToString turns a null cell value into an empty string, so sDistance
                    // is never null here.
                    string sDistance = Convert.ToString((sender as FControls.FGrid).GetText(e.RowIndex, "RemaingDistance"));
                    // objBE.IsValidDigit is called first, and an empty string also leads to 0.
                    // Otherwise the text is parsed with Convert.ToDecimal and written back as a
                    // decimal. For example, "12" becomes 12, "" becomes 0, and "007" becomes 7,
                    // dropping the leading zeros.
                    if (objBE.IsValidDigit(sDistance) == false || sDistance == "")
                    (sender as FControls.FGrid).SetCellText(e.RowIndex, "RemaingDistance",0);
                    else
                       (sender as FControls.FGrid).SetCellText(e.RowIndex, "RemaingDistance", Convert.ToDecimal(sDistance));
                   
                }
                else if (e.ColumnName == "sShipToPin")
                {
                    // Same coercion for the ship-to pin. Because the parsed value is a decimal, a
                    // pin with leading zeros is written back without them, and an empty or
                    // rejected pin becomes 0.
                    string sShipping = Convert.ToString((sender as FControls.FGrid).GetText(e.RowIndex, "sShipToPin"));
                    // If IsValidDigit accepts text that Convert.ToDecimal cannot parse, or the
                    // value is too large for a decimal, the exception goes to the catch and the
                    // cell keeps its previous text.
                    if (objBE.IsValidDigit(sShipping) == false || sShipping == "")
                        (sender as FControls.FGrid).SetCellText(e.RowIndex, "sShipToPin", 0);
                    else
                        (sender as FControls.FGrid).SetCellText(e.RowIndex, "sShipToPin", Convert.ToDecimal(sShipping));
                   
                }
                else if (e.ColumnName == "sDispatchFromPin")
                {
                    // Same coercion for the dispatch-from pin: empty or rejected text gives 0, and
                    // any other text is replaced by its decimal value.
                    string sDespatch = Convert.ToString((sender as FControls.FGrid).GetText(e.RowIndex, "sDispatchFromPin"));
                    if (objBE.IsValidDigit(sDespatch) == false || sDespatch == "")
                        (sender as FControls.FGrid).SetCellText(e.RowIndex, "sDispatchFromPin", 0);
                    else
                        (sender as FControls.FGrid).SetCellText(e.RowIndex, "sDispatchFromPin", Convert.ToDecimal(sDespatch));
                    
                }
            }
            catch (Exception ex)
            {
                // This catch shows the message first and writes the log entry after Show returns,
                // which is the reverse of the order used in CreateColumnsForEWayBillFGrid.
                FControls.FMessageBox.Show(ex.Message, "Focus8GST", MessageBoxButton.OK, MessageBoxImage.Error);
                FConvert.LogFile("Focus8GSTUI.log", DateTime.Now.ToString() + " [grdEWayBill] FgBulkEWayBill_CellEnter : " + ex.Message);
            }
        }
    }
}
