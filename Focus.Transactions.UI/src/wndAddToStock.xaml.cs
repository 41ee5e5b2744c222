/*
 * Lets the user pick an inventory-updating voucher, loads its body lines into the fgStock grid,
 * spreads a total across one chosen screen-data field and posts the voucher back. Choosing a
 * voucher type rebuilds the grid columns from that type's body fields and records which column
 * holds each known field. Choosing a voucher number loads the transaction into m_objTrans and
 * fills the rows using those recorded columns, so the grid shows a voucher correctly only after
 * its type has built the columns. The two checkboxes split the total in txtTot across rows in
 * proportion to Gross or Quantity, and unticking both reloads the voucher. OK copies the chosen
 * column into each line's screen data and posts only if the column's sum stays within m_dAmount.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using Focus.Masters.DataStructs;
using Focus.Masters.UI;
using Focus.Printing.UI;
using Focus.Pos.BusinessObjects;
using Focus.Security.DataStructs;
using Focus.TranSettings.DataStructs;
using Focus.Transactions.DataStructs;
using Focus.TranSettings.UI;
using Focus.Common.DataStructs;
using Focus.Common;
using Focus.Conn;
using FControls;
namespace Focus.Transactions.UI
{
    /// <summary>
    /// Interaction logic for wndAddToStock.xaml
    /// </summary>
    public partial class wndAddToStock : FControls.FPopupWindow
    {
        /// <summary>
        /// Grid column indices of known body fields, filled by InitializeGrid from
        /// fgStock.Columns.Count as each column is added. Apart from m_iItemCol, FillBodyData
        /// treats 0 as 'no such column', so a field that lands in column 0 is not filled from the
        /// voucher.
        /// </summary>
        int m_iItemCol = 0;
        int m_iCodeCol = 0;
        int m_iBookCol = 0;
        int m_iBatchCol = -1;
        int m_iUnitCol = 0;
        int m_iGrossCol = 0;
        int m_iQtyCol = 0;
        int m_iRateCol = 0;
        int m_iDebitCol = 0;
        int m_iCreditCol = 0;
        int m_iAmountCol = 0;
        /// <summary>
        /// Grid column that receives the spread amounts and that btnOk and PostVoucher read.
        /// ocFieldToPost_LostFocus sets it to the field's index in m_arrBodyFields, which equals
        /// its grid column because InitializeGrid adds exactly one column per body field in that
        /// order.
        /// </summary>
        int m_iFieldToPost = 0;
        int m_iVoucherType = 0;
        /// <summary>
        /// Pairs of grid column index (ID) and field name (Name) for Double fields carrying the
        /// screen-data bit; FillBodyData matches Name against each line's ScreenData FieldName.
        /// </summary>
        List<IdNamePair> m_lstScreenColIndex;
        /// <summary>
        /// Pairs of master type id (ID) and grid column index (Value) for tag columns other than
        /// product, code, book and unit; FillBodyData matches ID against the ids in a line's Tags.
        /// </summary>
        List<IdValuePair> m_lstTagColIndex;
        IdNamePair objScreenCol;
        /// <summary>
        /// Body-only fields of the chosen voucher type, in the same order as the grid columns built
        /// from them.
        /// </summary>
        VWVoucherFields[] m_arrBodyFields;
        /// <summary>
        /// Voucher loaded from the selected type and number; it is replaced on every load and is
        /// what PostVoucher sends.
        /// </summary>
        Transaction m_objTrans;
        /// <summary>
        /// Ceiling used by PostVoucher: the summed field-to-post column must not exceed it. Each
        /// constructor sets it to the total it shows in txtTot.
        /// </summary>
        double m_dAmount=0;
        

        /// <summary>
        /// Builds the window with a fixed total of 100, shown as "100.000"; m_dAmount is parsed
        /// back from that text, so the posting ceiling is the same figure.
        /// </summary>
        public wndAddToStock()
        {
            InitializeComponent();
            m_lstScreenColIndex = new List<IdNamePair>();
            m_lstTagColIndex = new List<IdValuePair>();
            txtTot.Text = "100.000";
            m_dAmount = Convert.ToDouble(txtTot.Text);
        }
        /// <summary>
        /// Constructor takes parameter as total amount
        /// </summary>
        /// <param name="dTotal">Gross total amount of voucher</param>
        public wndAddToStock(decimal dTotal)
        {
            InitializeComponent();
            m_lstScreenColIndex = new List<IdNamePair>();
            m_lstTagColIndex = new List<IdValuePair>();
            // Three decimals, e.g. 1234.5m shows as "1234.500". m_dAmount holds the same total
            // for PostVoucher.
            txtTot.Text = string.Format("{0:f3}", dTotal);
            m_dAmount = Convert.ToDouble(dTotal);
        }
        /// <summary>
        /// Constructor takes parameters as voucherType and Total amount
        /// </summary>
        /// <param name="iVoucherType">Source selected voucher type</param>
        /// <param name="dAmount">Gross total amount of voucher</param>
        public wndAddToStock(int iVoucherType, double dAmount)
        {
            InitializeComponent();
            m_iVoucherType = iVoucherType;
            m_dAmount = dAmount;
            // The total is shown with ToString's default formatting, not the three-decimal format
            // of the decimal constructor; ApplyOnField later parses this text back as the amount
            // to spread.
            txtTot.Text = dAmount.ToString();
            m_lstScreenColIndex = new List<IdNamePair>();
            m_lstTagColIndex = new List<IdValuePair>();
        }


        /// <summary>
        /// Configures the three search combos. The voucher-number and field lists read tables whose
        /// names carry the company's year id, and their filters are only set once a voucher type is
        /// chosen in ocVoucherType_LostFocus.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            //Load all Voucher types into VoucherType OptControl

            ocVoucherType.OptionType = OptionControlType.SearchComboGrid;
            ocVoucherType.TableView = FConvert.GetVoucherTable(CurrentData.get().CompanyId, CurrentData.get().LanguageId);
            ocVoucherType.DisplayColumn = "sName";
            ocVoucherType.PrimaryColumn = "iVoucherType";
            // Offers only voucher types that update inventory and whose iVoucherType, masked with
            // 65280, equals 768 or 1280.
            ocVoucherType.Filter = string.Format(" ((iVoucherType & {0}) = {1} OR (iVoucherType & {0}) = {2}) AND bUpdateInv = 1", 65280, 768, 1280);
            ocVoucherType.Focus();

            ocVoucherNo.OptionType = OptionControlType.SearchComboGrid;
            ocVoucherNo.TableView = string.Format("tCore_Header_{0}", FConvert.GetYearId(GlobalPref.iCompId));
            ocVoucherNo.DisplayColumn = "sVoucherNo";
            ocVoucherNo.PrimaryColumn = "iHeaderId";

            ocFieldToPost.OptionType = OptionControlType.SearchComboGrid;
            ocFieldToPost.TableView = string.Format("vCore_ScreenFieldList_{0}", FConvert.GetYearId(GlobalPref.iCompId));
            ocFieldToPost.DisplayColumn = "sCaption";
            ocFieldToPost.PrimaryColumn = "iFieldId";
        }
        /// <summary>
        /// Ok button click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Nothing is written or posted unless type, number and field to post are all
                // selected. The grid values are copied into the voucher lines before PostVoucher
                // checks the total, and a total over the limit keeps the window open.
                if (Validation())
                {
                    m_objTrans.Header.Flags.Editing = true;
                    int iRow = 0;
                    List<TransBody> lstBody = new List<TransBody>();
                    if (m_objTrans != null && m_objTrans.BodyData != null)
                    {
                        // Remarks rows are dropped so that grid row n pairs with the n-th
                        // non-Remarks body line; grid rows past the end of this list are skipped
                        // by the check inside the loop.
                        lstBody = m_objTrans.BodyData.Where(p => (p.RowType != _RowType.Remarks)).ToList();
                    }
                    for (iRow = 0; iRow < fgStock.ArrayDataSource.Length; iRow++)
                    {
                        if (iRow < lstBody.Count)
                        {
                            if (lstBody[iRow].Sales != null && lstBody[iRow].Sales.ScreenData != null)
                            {
                                for (int j = 0; j < lstBody[iRow].Sales.ScreenData.Length; j++)
                                {
                                    // The field is matched by the text shown in the field-to-post
                                    // combo against each screen entry's FieldName, and every
                                    // matching entry takes the value from the m_iFieldToPost
                                    // column of the same grid row.
                                    if (ocFieldToPost.Text == lstBody[iRow].Sales.ScreenData[j].FieldName)
                                    {
                                        lstBody[iRow].Sales.ScreenData[j].Input = Convert.ToDecimal(fgStock.GetText(iRow, m_iFieldToPost));
                                    }
                                }
                            }
                            else if (lstBody[iRow].Sales.ScreenData == null)
                            {
                                // A line with no screen data gets a single new entry that holds
                                // only the input value; no field name is set on it.
                                lstBody[iRow].Sales.ScreenData = new ScreenData[1];
                                lstBody[iRow].Sales.ScreenData[0] = new ScreenData() { Input = Convert.ToDecimal(fgStock.GetText(iRow, m_iFieldToPost)) };
                            }
                        }
                    }
                    // The edited lines are shared with the full body, so Remarks rows stay part of
                    // what is posted.
                    m_objTrans.BodyData = m_objTrans.BodyData ?? lstBody.ToArray();

                    // PostVoucher shows its own messages; on false the window stays open so the
                    // amounts can be corrected and OK pressed again.
                    if (!PostVoucher())
                        return;
                    this.Close();
                }
            }
            catch (Exception ex)
            {
                // Conversion or posting errors are shown in a message box and the window stays
                // open.
                FMessageBox.Show(ex.Message, this.Title, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        /// <summary>
        /// Cancel button click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        /// <summary>
        /// When applying the amount basedon apply to all check box
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void chkApplytoAll_Click(object sender, RoutedEventArgs e)
        {
            int ibasedOnCol=0;
            // The two checkboxes act as alternatives: ticking one clears the other. This one
            // spreads the total by each row's Gross column, located by column name.
            chkAppropriationOnQuantity.IsChecked = false;
            ibasedOnCol = fgStock.GetColumnIndex("Gross");
            ApplyOnField(ibasedOnCol);
        }
        /// <summary>
        /// When applying the amount basedon quantity check box
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void chkAppropriationOnQuantity_Click(object sender, RoutedEventArgs e)
        {
            int ibasedOnCol = 0;
            // Clears the Gross option and spreads the total by each row's Quantity column instead,
            // located by column name.
            chkApplytoAll.IsChecked = false;
            ibasedOnCol = fgStock.GetColumnIndex("Quantity");
            ApplyOnField(ibasedOnCol);
        }
        /// <summary>
        /// Applying the amount based on efither quanitity or amount or all
        /// </summary>
        /// <param name="ibasedOnCol">Which to suggest gross or quantity</param>
        private void ApplyOnField(int ibasedOnCol)
        {
            // The amount to spread is read back from the text box, so it is the figure the
            // constructor placed there.
            double dTot = Convert.ToDouble(txtTot.Text);
            double dSubTot=0;
            try
            {
                // A field to post must be chosen before spreading. With neither box ticked, the
                // else branch reloads the voucher and refills the grid, which discards values
                // spread earlier.
                if (chkAppropriationOnQuantity.IsChecked == true || chkApplytoAll.IsChecked == true)
                {
                    if (this.ocFieldToPost.SelectedID <= 0)
                    {
                        FMessageBox.Show(GlobalPref.GetResourceValueResx("SelectFieldtoPost"), this.Title, MessageBoxButton.OK, MessageBoxImage.Information);
                        ocFieldToPost.Focus();
                        return;
                    }
                    // Only the body field whose name equals the field-to-post text is written; its
                    // cells are addressed by the valid column name built the same way as in
                    // InitializeGrid.
                    for (int i = 0; i < m_arrBodyFields.Count<VWVoucherFields>(); i++)
                    {
                        if (ocFieldToPost.Text == m_arrBodyFields[i].sFieldName)
                        {
                            // dSubTot is the sum of the base column over every grid row, the
                            // denominator for each row's share.
                            dSubTot = (fgStock.ArrayDataSource.ToList().Sum(x => Convert.ToDouble(x[ibasedOnCol])));

                            // Proportional split: each row gets base × total ÷ base sum. With
                            // total 50 and Gross values 30 and 70 (sum 100), the rows get 15 and
                            // 35, which add back to 50. Nothing is written when the total or the
                            // sum is zero or negative.
                            if (dTot > 0 && dSubTot > 0)
                            {
                                for (int iRow = 0; iRow < fgStock.ArrayDataSource.Length; iRow++)
                                {
                                    double dTemp = ((Convert.ToDouble(fgStock.ArrayDataSource[iRow][ibasedOnCol])) * dTot) / dSubTot;
                                    fgStock.SetCellText(iRow, FConvert.GetValidName(m_arrBodyFields[i].sFieldName), dTemp);
                                }
                            }
                        }
                    }//End of FOR
                }
                else
                {
                    // Loads by the combos' current type and number, the same call
                    // ocVoucherNo_LostFocus makes, so the rows return to their stored values.
                    m_objTrans = General.LoadVoucher(ocVoucherType.SelectedID, ocVoucherNo.Text, -1, true);
                    if (m_objTrans != null)
                    {
                        FillBodyData();
                    }

                }
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, this.Title, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        /// <summary>
        /// VoucherType lost focus
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ocVoucherType_LostFocus(object sender, RoutedEventArgs e)
        {
            // Runs only for a chosen type. It narrows the voucher-number list to vouchers of that
            // type and the field list to that type's non-footer fields with iAddToStock 0 and
            // iAddToNet 2.
            if (ocVoucherType.SelectedID > 0)
            {
                ocVoucherNo.Filter = string.Format("iVoucherType = {0}", ocVoucherType.SelectedID);
                ocFieldToPost.Filter = string.Format("iVoucherType = {0} and iAddToStock = 0 and iAddToNet = 2 and bFooter = 0", ocVoucherType.SelectedID);

                try
                {
                    // Field definitions come from a server request and rebuild the grid columns,
                    // which resets the column indices and both index lists; a voucher loaded after
                    // this fills the new layout.
                    VWVoucherFields[] arrFields = (VWVoucherFields[])GlobalPref.CallServeRequest(new object[] { TransMethods.GetVoucherFields, ocVoucherType.SelectedID, CurrentData.get().LanguageId }).ReturnData;
                    InitializeGrid(arrFields, null);
                }
                catch (Exception ex)
                {
                    FMessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }
        /// <summary>
        /// Voucherno lost focus
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ocVoucherNo_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                // An empty voucher number leaves the grid and m_objTrans unchanged, and a null
                // result from LoadVoucher leaves the grid as it was.
                if (ocVoucherNo.Text.Length > 0)
                {
                    m_objTrans = General.LoadVoucher(ocVoucherType.SelectedID, ocVoucherNo.Text, -1, true);
                    if (m_objTrans != null)
                    {
                        FillBodyData();
                    }
                }
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, this.Title, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        /// <summary>
        /// FieldToPost lost focus
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ocFieldToPost_LostFocus(object sender, RoutedEventArgs e)
        {
            if (ocFieldToPost.SelectedID > 0)
            {
                // Until a voucher type has built m_arrBodyFields there is nothing to match
                // against, so the choice is not recorded.
                if (m_arrBodyFields == null)
                {
                    return;
                }
                for (int i = 0; i < m_arrBodyFields.Count<VWVoucherFields>(); i++)
                {
                    // The matching index is also the grid column, because InitializeGrid adds one
                    // column per body field in order. That column is made editable so amounts can
                    // be typed by hand; a column unlocked for an earlier choice stays editable
                    // until the grid is rebuilt.
                    if (ocFieldToPost.Text == m_arrBodyFields[i].sFieldName)
                    {
                        m_iFieldToPost = i;
                        fgStock.Columns[i].ReadOnly = false;
                        return;
                    }
                }
            }
        }
        /// <summary>
        /// Validating voucher type,voucher number,FieldToPost dropdowns
        /// </summary>
        /// <returns>return true or false</returns>
        bool Validation()
        {
            // Checks run in order and stop at the first failure, showing a message and leaving
            // focus where it was.
            if (ocVoucherType.SelectedID < 0)
            {
                FMessageBox.Show(GlobalPref.GetResourceValueResx("SelectVoucherType"), this.Title, MessageBoxButton.OK, MessageBoxImage.Hand);
                return false;
            }
            if (ocVoucherNo.SelectedID <= 0)
            {
                FMessageBox.Show(GlobalPref.GetResourceValueResx("SelectVoucherNum"), this.Title, MessageBoxButton.OK, MessageBoxImage.Hand);
                return false;
            }
            if (ocFieldToPost.SelectedID <= 0)
            {
                FMessageBox.Show(GlobalPref.GetResourceValueResx("SelectFieldToPost"), this.Title, MessageBoxButton.OK, MessageBoxImage.Hand);
                return false;
            }
            return true;
        }
        /// <summary>
        /// Initializing fileds grid
        /// </summary>
        /// <param name="arrFields">Voucher type fields</param>
        /// <param name="arrCustomization">Grid Customization arrays</param>
        void InitializeGrid(VWVoucherFields[] arrFields, GridCustomizationHeader[] arrCustomization)
        {
            // Only body fields become columns, one per field in array order, so a field's index
            // here equals its grid column. The clears make a new voucher type start from an empty
            // layout and empty index lists.
            m_arrBodyFields = arrFields.Where(p => p.bBody == true).ToArray();
            m_lstScreenColIndex.Clear();
            m_lstTagColIndex.Clear();
            fgStock.Columns.Clear();
            // bReadOnly ends up as both Customizable and Hidden for the column. Fields that leave
            // it true are hidden; tag fields, Gross, Quantity, Rate and screen-data Double fields
            // set it false and stay visible.
            bool bReadOnly = true;
            for (int i = 0; i < m_arrBodyFields.Length; i++)
            {
                bReadOnly = true;
                GridColumnDetails col = new GridColumnDetails();
                // Every column starts read-only; ocFieldToPost_LostFocus later unlocks just the
                // chosen one.
                col.ReadOnly = true;
                switch ((Focus.Common.DataStructs.MasterDataType)m_arrBodyFields[i].iDataTypeId)
                {
                    case global::Focus.Common.DataStructs.MasterDataType.TagType:
                    col.ColumnType = GridColumnType.Browse;
                    col.DataType = FControls.ColumnDataType.Number;
                    // Tags tied to a master type browse that master; otherwise only currency and
                    // godown get a lookup.
                    if (m_arrBodyFields[i].iMasterTypeId > 0)
                    {
                        col.MasterTypeId = m_arrBodyFields[i].iMasterTypeId;
                        col.OptType = OptionControlType.SearchGrid;
                        col.Sort = true;
                    }
                    else
                    {
                        switch (m_arrBodyFields[i].iFieldId)
                        {
                            case (int)VTFIELDID.CURRENCY:
                                col.OptType = OptionControlType.SearchComboGrid;
                                col.TableView = "mCore_Currency";
                                col.PrimaryColumn = "iCurrencyId";
                                col.DisplayColumn = "sName";
                                col.Sort = true;
                                break;
                            case (int)VTFIELDID.GODOWN:
                                col.OptType = OptionControlType.SearchGrid;
                                col.Sort = true;
                                break;
                            default:
                                break;
                        }
                    }
                    // Columns.Count before the add is the index this column will take. Product,
                    // code, book and unit are recorded by role; every other tag column goes to
                    // m_lstTagColIndex keyed by its master type id.
                    if (m_arrBodyFields[i].iFieldId == (int)VTFIELDID.PRODUCT)
                    {
                        m_iItemCol = Convert.ToInt16(fgStock.Columns.Count);
                    }
                    else if (m_arrBodyFields[i].iFieldId == (int)VTFIELDID.CODE)
                    {
                        m_iCodeCol = Convert.ToInt16(fgStock.Columns.Count);
                    }
                    else if (m_arrBodyFields[i].iFieldId == (int)VTFIELDID.BOOKMASTER)
                    {
                        m_iBookCol = Convert.ToInt16(fgStock.Columns.Count);
                    }
                    else if (m_arrBodyFields[i].iFieldId == (int)VTFIELDID.UNIT)
                    {
                        m_iUnitCol = Convert.ToInt16(fgStock.Columns.Count);
                    }
                    else
                    {
                        m_lstTagColIndex.Add(new IdValuePair(m_arrBodyFields[i].iMasterTypeId, Convert.ToInt16(fgStock.Columns.Count)));
                    }
                    col.Width = 200;
                    bReadOnly = false;
                    break;
                    case global::Focus.Common.DataStructs.MasterDataType.Boolean:
                    col.ColumnType = GridColumnType.CheckBox;
                    break;
                    case global::Focus.Common.DataStructs.MasterDataType.DateTime:
                    col.ColumnType = GridColumnType.Date;
                    break;
                    case global::Focus.Common.DataStructs.MasterDataType.Double:
                    col.ColumnType = GridColumnType.Text;
                    col.DataType = FControls.ColumnDataType.Decimal;
                    // Decimal columns show as many places as the default currency uses.
                    col.Precision = GlobalPref.DefaultCurrency.NoofDecimals;
                    col.Sort = true;
                    switch ((VTFIELDID)m_arrBodyFields[i].iFieldId)
                    {
                        case VTFIELDID.GROSS:
                            m_iGrossCol = Convert.ToInt16(fgStock.Columns.Count);
                            col.ShowTotal = true;
                            bReadOnly = false;
                            break;
                        case VTFIELDID.QUANTITY:
                            m_iQtyCol = Convert.ToInt16(fgStock.Columns.Count);
                            bReadOnly = false;
                            break;
                        case VTFIELDID.RATE:
                            m_iRateCol = Convert.ToInt16(fgStock.Columns.Count);
                            bReadOnly = false;
                            break;
                        case VTFIELDID.TODEBIT:
                            col.ShowTotal = true;
                            m_iDebitCol = Convert.ToInt16(fgStock.Columns.Count);
                            break;
                        case VTFIELDID.TOCREDIT:
                            col.ShowTotal = true;
                            m_iCreditCol = Convert.ToInt16(fgStock.Columns.Count);
                            break;
                        case VTFIELDID.AMOUNT:
                            col.ShowTotal = true;
                            m_iAmountCol = Convert.ToInt16(fgStock.Columns.Count);
                            break;
                        case VTFIELDID.BALANCEDEBITCREDIT:
                            col.ShowTotal = true;
                            break;
                    }
                    // iFieldId is tested as a bit mask. Fields with the SCREENDATAFIELD bit keep
                    // their column index and name so FillBodyData can fill them from a line's
                    // ScreenData, and they are shown.
                    if ((m_arrBodyFields[i].iFieldId & (int)VTFIELDID.SCREENDATAFIELD) > 0)
                    {
                        objScreenCol = new IdNamePair();
                        objScreenCol.ID = i;
                        objScreenCol.Name = m_arrBodyFields[i].sFieldName;
                        m_lstScreenColIndex.Add(objScreenCol);
                        bReadOnly = false;
                    }
                    break;
                    case global::Focus.Common.DataStructs.MasterDataType.Text:
                    col.ColumnType = GridColumnType.Text;
                    col.DataType = FControls.ColumnDataType.Number;
                    col.Sort = true;
                    break;
                    case global::Focus.Common.DataStructs.MasterDataType.Select:
                    col.ColumnType = GridColumnType.ComboBox;
                    col.DataType = FControls.ColumnDataType.Number;
                    col.Sort = true;
                    // sDefaultValue holds alternating id and caption values: for example
                    // "1,Open,2,Closed" gives the pairs (1, Open) and (2, Closed), with each id
                    // parsed as an integer.
                    string[] arrCaption = m_arrBodyFields[i].sDefaultValue.Split(',');
                    IdNamePair[] arrIdName = new IdNamePair[arrCaption.Length / 2];

                    for (int iItem = 0, id = 0; iItem < (arrCaption.Length); iItem += 2, id += 1)
                    {
                        arrIdName[id] = new IdNamePair(Convert.ToInt32(arrCaption[iItem]), (arrCaption[iItem + 1]));
                    }
                    col.ComboDataSource = arrIdName;
                    col.DisplayMember = "Name";
                    col.ValueMember = "ID";
                    break;
                    case global::Focus.Common.DataStructs.MasterDataType.MultiLine:
                    col.ColumnType = GridColumnType.ComboBox;
                    col.DataType = FControls.ColumnDataType.String;
                    // Multi-line fields offer each comma-separated part of sDefaultValue as a
                    // plain string choice.
                    string[] strMultiLine = m_arrBodyFields[i].sDefaultValue.Split(',');
                    col.ComboDataSource = strMultiLine;
                    break;
                    case global::Focus.Common.DataStructs.MasterDataType.eAtForm:
                    col.ColumnType = GridColumnType.TextArea;
                    break;
                    default:
                    // The batch column becomes a label when the field is read-only and its index
                    // is recorded; the lot number column is always a label.
                    if (m_arrBodyFields[i].iFieldId == (int)VTFIELDID.BATCH)
                    {
                        if (m_arrBodyFields[i].bReadOnly)
                        {
                            col.ColumnType = GridColumnType.Label;
                        }
                        m_iBatchCol = Convert.ToInt16(fgStock.Columns.Count);
                    }
                    else if (m_arrBodyFields[i].iFieldId == (int)VTFIELDID.LOTNO)
                    {
                        col.ColumnType = GridColumnType.Label;
                    }
                    else
                    {
                        col.ColumnType = GridColumnType.Text;
                    }
                    col.DataType = FControls.ColumnDataType.Number;
                    break;

                }
                col.Name = FConvert.GetValidName(m_arrBodyFields[i].sFieldName);
                // The caption is shown when it is not empty, otherwise the field name. The column
                // name is the valid-name form of the field name, which ApplyOnField uses to
                // address cells.
                col.HeaderText = m_arrBodyFields[i].sCaption.Length > 0 ? m_arrBodyFields[i].sCaption : m_arrBodyFields[i].sFieldName;
                col.Tag = m_arrBodyFields[i].iFieldId;
                col.Customizable = bReadOnly;
                col.Hidden = bReadOnly;
                fgStock.AddColumnToGrid(col);
            }
            fgStock.RowHeaderVisible = true;
            fgStock.ShowSerialNumber = true;
            fgStock.DataBind();
        }
        /// <summary>
        /// Filling the Grid data from bodyDate
        /// </summary>
        void FillBodyData()
        {
            int iCurrRow = 0;
            // The grid is sized to every body line, but only Normal lines are written, packed into
            // consecutive rows by iCurrRow; rows past the count of Normal lines stay empty.
            fgStock.Clear();
            if (m_objTrans.BodyData != null && m_objTrans.BodyData.Length > 0)
            {
                fgStock.GridRows = m_objTrans.BodyData.Length;
                fgStock.DataBind();
                for (int iBody = 0; iBody < m_objTrans.BodyData.Length; iBody++)
                {
                    if (m_objTrans.BodyData[iBody].RowType == _RowType.Normal)
                    {
                        // Values go into the indices recorded by InitializeGrid; the product is
                        // written even when its index is still 0.
                        if (m_iItemCol >= 0)
                        {
                            fgStock.SetCellText(iCurrRow, m_iItemCol, m_objTrans.BodyData[iBody].Sales.Product, true);
                        }
                        if (m_iUnitCol > 0)
                        {
                            fgStock.SetCellText(iCurrRow, m_iUnitCol, m_objTrans.BodyData[iBody].Sales.Unit, true);
                        }
                        if (m_iQtyCol > 0)
                        {
                            fgStock.SetCellText(iCurrRow, m_iQtyCol, m_objTrans.BodyData[iBody].Sales.Quantity, true);
                        }
                        if (m_iRateCol > 0)
                        {
                            fgStock.SetCellText(iCurrRow, m_iRateCol, m_objTrans.BodyData[iBody].Sales.Rate, true);
                        }
                        if (m_iCodeCol > 0)
                        {
                            fgStock.SetCellText(iCurrRow, m_iCodeCol, m_objTrans.BodyData[iBody].Code, false);
                        }
                        if (m_iGrossCol > 0)
                        {
                            fgStock.SetCellText(iCurrRow, m_iGrossCol, m_objTrans.BodyData[iBody].Sales.Gross, true);
                        }
                        else
                        {
                            fgStock.SetCellText(iCurrRow, m_iGrossCol, (m_objTrans.BodyData[iBody].Sales.Quantity * m_objTrans.BodyData[iBody].Sales.Rate), true);
                        }
                        // Each screen-data column is filled from the entry whose FieldName equals
                        // the name kept for that column.
                        if (m_objTrans.BodyData[iBody].Sales.ScreenData != null)
                        {
                            for (int i = 0; i < m_lstScreenColIndex.Count; i++)
                            {
                                for (int j = 0; j < m_objTrans.BodyData[iBody].Sales.ScreenData.Length; j++)
                                {
                                    if (m_lstScreenColIndex[i].Name == m_objTrans.BodyData[iBody].Sales.ScreenData[j].FieldName)
                                    {
                                        fgStock.SetCellText(iCurrRow, m_lstScreenColIndex[i].ID, m_objTrans.BodyData[iBody].Sales.ScreenData[j].Input, true);
                                    }
                                }
                            }
                        }//End of ScreenData not null

                        // Tags are matched by master type id to the tag columns. When a line has
                        // no tag array, its FATag and InvTag values go to the columns whose master
                        // type equals the company's FA and inventory tag types from CurrentData.
                        if (m_objTrans.BodyData[iBody].Tags != null && m_objTrans.BodyData[iBody].Tags.Length > 0)
                        {
                            for (int i = 0; i < m_lstTagColIndex.Count; i++)
                            {
                                for (int j = 0; j < m_objTrans.BodyData[iBody].Tags.Length; j++)
                                {
                                    if (m_lstTagColIndex[i].ID == m_objTrans.BodyData[iBody].Tags[j].ID)
                                    {
                                        fgStock.SetCellText(iCurrRow, Convert.ToInt32(m_lstTagColIndex[i].Value), (int)(m_objTrans.BodyData[iBody].Tags[j].Tag), false);
                                    }
                                }
                            }
                        }//End of Tages not null
                        else if (m_objTrans.BodyData[iBody].FATag > 0 || m_objTrans.BodyData[iBody].InvTag > 0)
                        {
                            for (int i = 0; i < m_lstTagColIndex.Count; i++)
                            {
                                if (m_lstTagColIndex[i].ID == CurrentData.get().FATag)
                                {
                                    fgStock.SetCellText(iCurrRow, Convert.ToInt32(m_lstTagColIndex[i].Value), (int)(m_objTrans.BodyData[iBody].FATag), false);
                                }
                                else if (m_lstTagColIndex[i].ID == CurrentData.get().InvTag)
                                {
                                    fgStock.SetCellText(iCurrRow, Convert.ToInt32(m_lstTagColIndex[i].Value), (int)(m_objTrans.BodyData[iBody].InvTag), false);
                                }
                            }
                        }

                        iCurrRow += 1;
                    }//End of Row type if condition
                }
            }
        }
        /// <summary>
        /// Posting the bodydata into respective voucher
        /// </summary>
        /// <returns>return true or false</returns>
        bool PostVoucher()
        {
            bool status = false;
            decimal dAmt;
            dAmt = 0;
            // The sum covers every grid row of the field-to-post column. With m_dAmount 100, cells
            // of 40 and 50 sum to 90 and the voucher is posted; 40 and 70 sum to 110, so the
            // message is shown and false is returned.
            for (int i = 0; i < fgStock.ArrayDataSource.Length; i++)
            {
                dAmt += Convert.ToDecimal(fgStock.GetText(i, m_iFieldToPost));
            }
            try
            {
                if (dAmt <= Convert.ToDecimal(m_dAmount))
                {
                    General gn = new General();
                    // Posts the whole m_objTrans, including the values btnOk wrote into its screen
                    // data; a failed post shows a message and returns false.
                    VoucherPostStatus postStatus = gn.PostVoucher(m_objTrans);
                    status = postStatus.Posted;
                    if (!postStatus.Posted)
                    {
                        FMessageBox.Show(GlobalPref.GetResourceValueResx("DataNotPosted"), this.Title, MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
                else
                {
                    FMessageBox.Show("Assigned amount should be less than or equal of total amount", this.Title, MessageBoxButton.OK, MessageBoxImage.Error);
                    status = false;
                }
            }
            catch (Exception ex)
            {
                // An exception while posting is shown and status stays false, so btnOk keeps the
                // window open.
                FMessageBox.Show(ex.Message, this.Title, MessageBoxButton.OK, MessageBoxImage.Error);
            }
            return status;
        }
        /// <summary>
        /// Keyboard navigation
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FPopupWindow_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            // Escape closes the window without validating or posting, like Cancel.
            if (e.Key == Key.Escape) // esc key code
            {
                this.Close();
            }
        }
    }
}
