/*
 * Reconciles physical stock against system stock in two ways: from a spreadsheet or from an
 * existing voucher. For the spreadsheet path, LoadFieldNamesFromExcel asks for a sheet through
 * GetDataTableExcel, which reads it into the shared table field via ConvertListToDataTable, and
 * then binds the column captions to the mapping combo boxes. CalculateStockDifferenceUsingFile
 * checks those mappings and turns each table row into a StockDetails through
 * GetPhyStockDetailsFromExcel. It sends the sheet's product and tag keys, with a product-type
 * clause from MakeFilterStringForProductsRetrieval, to the server, copies the returned product ids
 * back onto the rows and hands everything to ShowStockDifference. The combo values are column
 * indexes into table, so the file must be loaded before the difference is calculated.
 * CalculateStockDifferenceUsingFocusVoucher instead asks the server for the difference against a
 * chosen voucher and fills the grid directly.
 */
using FControls;
using Focus.Common.DataStructs;
using Focus.Conn;
using Focus.CoreMasters.DataStructs;
using Focus.CoreTransaction.DataStructs;
using Focus.Export;
using Focus.Masters.DataStructs;
using Focus.Transactions.DataStructs;
using Focus.Transactions.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Linq;
using System.Windows;
using System.Windows.Controls;


namespace Focus.CoreTransaction.UI
{
    public partial class wndStockReconciliation : Grid
    {
        /// <summary>
        /// Method to load field names from Excel fields of selected excel file.
        /// </summary>
        private void LoadFieldNamesFromExcel()
        {
            OleDbConnection connection = null;
            List<IdNamePair> arrItemFields = new List<IdNamePair>();
            string strPath = txtFilePath.Text;
            // Cleared so that the sheet name is set again only when the sheet dialog in
            // GetDataTableExcel is confirmed.
            m_strSheetName = string.Empty;

            try
            {

                // GetDataTableExcel shows the sheet picker and returns the shared table field,
                // filled with up to 15 columns captioned from row 1 of the chosen sheet.
                DataTable dataTable = GetDataTableExcel(txtFilePath.Text, m_strSheetName);



                if (dataTable != null)
                {
                    // Each column becomes an IdNamePair whose ID is its zero-based position, so a
                    // combo's SelectedValue can index a DataRow directly in
                    // GetPhyStockDetailsFromExcel; for example the third column gets ID 2.
                    for (int index = 0; index < dataTable.Columns.Count; index++)
                    {
                        IdNamePair pair = new IdNamePair();
                        pair.ID = index;
                        pair.Name = dataTable.Columns[index].Caption.ToString();
                        arrItemFields.Add(pair);

                    }
                }
            }
            catch (Exception ex)
            {

                // On any read failure the error is shown and the path is cleared, which makes
                // CalculateStockDifferenceUsingFile stop at its empty-path check; the combos below
                // are still bound, to whatever columns were collected, possibly none.
                FMessageBox.Show(ex.Message, GlobalPref.GetResourceValueResx("msgErrorHead").ToString(),
                   MessageBoxButton.OK, MessageBoxImage.Error);
                txtFilePath.Text = "";
            }
            finally
            {
                if (connection != null && connection.State != ConnectionState.Closed)
                    connection.Close();

            }
            // Each combo gets its own array copy of the same column list, with ID as the selected
            // value and the caption as the display text.
            cmbChosenFieldForProd.ItemsSource = arrItemFields.ToArray();
            cmbChosenFieldForProd.SelectedValuePath = "ID";
            cmbChosenFieldForProd.DisplayMemberPath = "Name";

            cmbChosenFieldForQuantity.ItemsSource = arrItemFields.ToArray();
            cmbChosenFieldForQuantity.SelectedValuePath = "ID";
            cmbChosenFieldForQuantity.DisplayMemberPath = "Name";

            cmbChosenFieldForInvTag.ItemsSource = arrItemFields.ToArray();
            cmbChosenFieldForInvTag.SelectedValuePath = "ID";
            cmbChosenFieldForInvTag.DisplayMemberPath = "Name";

            cmbChosenFieldForUnit.ItemsSource = arrItemFields.ToArray();
            cmbChosenFieldForUnit.SelectedValuePath = "ID";
            cmbChosenFieldForUnit.DisplayMemberPath = "Name";

            cmbChosenFieldForBatch.ItemsSource = arrItemFields.ToArray();
            cmbChosenFieldForBatch.SelectedValuePath = "ID";
            cmbChosenFieldForBatch.DisplayMemberPath = "Name";

            cmbChosenFieldForBin.ItemsSource = arrItemFields.ToArray();
            cmbChosenFieldForBin.SelectedValuePath = "ID";
            cmbChosenFieldForBin.DisplayMemberPath = "Name";

            cmbChosenFieldForExpiryDate.ItemsSource = arrItemFields.ToArray();
            cmbChosenFieldForExpiryDate.SelectedValuePath = "ID";
            cmbChosenFieldForExpiryDate.DisplayMemberPath = "Name";
        }


        private DataTable ConvertListToDataTable(List<string[]> list, List<string[]> liststr)
        {
            // table is a shared field that GetDataTableExcel returns and
            // GetPhyStockDetailsFromExcel copies, so it is emptied of rows and columns before each
            // new sheet is loaded.
            table.Rows.Clear();
            table.Columns.Clear();

            // Get max columns.


            int columns = 0;
            // The column count is the longest row length; rows from GetDataTableExcel are always
            // 15 cells, so it is 15, and with no data rows it is 0 and the table gets no columns
            // at all.
            foreach (var array in list)
            {
                if (array.Length > columns)
                {
                    columns = array.Length;
                }
            }

            for (int i = 0; i < columns; i++)
            {
                // Columns are named from the header row; DataTable gives an empty caption a
                // default name, while a repeated non-empty caption makes Add throw, which reaches
                // the catch in LoadFieldNamesFromExcel.
                table.Columns.Add(liststr[0][i]);
            }



            // Add rows.
            foreach (var array in list)
            {
                // Rows.Add with a string array fills the columns by position, one cell per column.
                table.Rows.Add(array);
            }
            return table;
        }


          public DataTable GetDataTableExcel(string strFileName, string Table)
        {

            List<IdNamePair> arrSheets = new List<IdNamePair>();
            IdNamePair objSheet;
            FExcel obFe = new FExcel(strFileName, false, false);
            // Sheet names are listed in workbook order, and each gets its position as ID for the
            // selection dialog.
            string[] m_strLists = obFe.SheetsName(strFileName);

            for (int i = 0; i < m_strLists.Length; i++)
            {
                objSheet = new IdNamePair();
                objSheet.ID = i;
                objSheet.Name = m_strLists[i];
                arrSheets.Add(objSheet);


            }
            // If the dialog is cancelled the index stays 0, so the first sheet is read, and
            // m_strSheetName keeps its cleared value.
            int selectedSheetIndex = 0;
            wndSelectSheet objSelectSheet = new wndSelectSheet(arrSheets.ToArray());
            objSelectSheet.ShowDialog();

            if (objSelectSheet.DialogResult == true)
            {
                m_strSheetName = objSelectSheet.SelectedText;
                selectedSheetIndex = objSelectSheet.SelectedIndex;
            }




            obFe = new FExcel(strFileName, false, false);
            // The dialog's zero-based index is shifted up by one for SelectWorkSheet, so the first
            // listed sheet is selected as 1.
            obFe.SelectWorkSheet(selectedSheetIndex + 1);

            List<string> list = new List<string>();
            List<string[]> listas = new List<string[]>();
            List<string[]> liststr = new List<string[]>();
            try
            {
                // Data starts at row 2 because row 1 holds the headers read below; each row is
                // read as the text of cells 1 to 15, and reading ends at the first row whose
                // leading cells are empty or before row 65565.
                for (int rowindex = 2; rowindex < 65565; rowindex++)
                {
                    for (int ColDexcel = 1; ColDexcel <= 15; ColDexcel++) //15 columns
                    {
                        list.Add(obFe.GetCellText(rowindex, ColDexcel).ToString());
                    }

                    // A blank row ends the scan even if filled rows follow it, and that blank row
                    // is not added to the data.
                    if (list[0] == "" && list[1] == "" && list[2] == "" && list[3] == "" && list[4] == "" && list[4] == "")
                        break;


                    listas.Add(list.ToArray());
                    // list is reused for every row, so it must be cleared after its cells are
                    // copied out with ToArray.
                    list.Clear();


                }


                //added to get header
                list.Clear();
                // Row 1 is read separately over the same 15 columns and becomes the only entry of
                // liststr, giving ConvertListToDataTable its column names.
                for (int rowindex = 1; rowindex <= 1; rowindex++)
                {
                    for (int ColDexcel = 1; ColDexcel <= 15; ColDexcel++) //15 columns
                    {
                        list.Add(obFe.GetCellText(rowindex, ColDexcel).ToString());
                    }

                }
                liststr.Add(list.ToArray());
                // The return value is not needed here because ConvertListToDataTable fills the
                // shared table field that is returned below.
                ConvertListToDataTable(listas, liststr);
            }
            finally
            {
                // The workbook opened for reading is closed even when a cell read throws; the
                // exception still reaches LoadFieldNamesFromExcel.
                obFe.Close();
            }
            return table;
        }
        /// <summary>
        /// Method to get physical stock details from Excel selected file.
        /// </summary>
        /// <returns>Returns set of StockDetails</returns>
        private StockDetails[] GetPhyStockDetailsFromExcel()
        {
            List<StockDetails> stockdetails = new List<StockDetails>();
            try
            {


                // A fresh DataSet has no tables, so the first branch runs and a copy of the shared
                // table becomes Tables[0]; the rows below are read from that copy.
                DataSet dts = new DataSet();
                if (dts.Tables.Count <= 0)
                {
                    dts.Tables.Add(table.Copy());
                }
                else
                {
                    dts.Tables.Remove(table);
                    dts.Tables.Add(table.Copy());
                }

                try
                {
                    int prodName = 0;
                    int prodCode = 0;
                    int invTagCode = 0;
                    int invTagName = 0;
                    // Each mapped field is a column index taken from its combo; Convert.ToInt32
                    // turns a null SelectedValue into 0, so an unselected product, batch, expiry
                    // or bin combo reads column 0, while unit and inv tag use -1 to mean not
                    // mapped.
                    int quantity = Convert.ToInt32(cmbChosenFieldForQuantity.SelectedValue);
                    int UnitId = ((cmbChosenFieldForUnit.SelectedValue == null) ? -1 : Convert.ToInt32(cmbChosenFieldForUnit.SelectedValue));
                    int batchNo = 0;
                    int binNo = 0;
                    int expDate = 0;
                    // Batch and expiry columns are resolved only when batching is on, and the bin
                    // column only when bins are on; otherwise they stay 0 and are not read.
                    if (chkByBatch.IsChecked == true)
                    {
                        batchNo = Convert.ToInt32(cmbChosenFieldForBatch.SelectedValue);
                        expDate = Convert.ToInt32(cmbChosenFieldForExpiryDate.SelectedValue);
                    }

                    if (chkByBin.IsChecked == true)
                    {
                        binNo = Convert.ToInt32(cmbChosenFieldForBin.SelectedValue);
                    }
                    // Both branches read the product code and the product name from the same
                    // chosen column; cmbExistingField only decides later, in
                    // CalculateStockDifferenceUsingFile, which of the two is matched.
                    if(Convert.ToInt32(cmbExistingField.SelectedValue) == 0)
                    {
                        prodName = Convert.ToInt32(cmbChosenFieldForProd.SelectedValue);
                        prodCode = Convert.ToInt32(cmbChosenFieldForProd.SelectedValue);
                    }
                    else
                    {
                        prodName = Convert.ToInt32(cmbChosenFieldForProd.SelectedValue);
                        prodCode = Convert.ToInt32(cmbChosenFieldForProd.SelectedValue);
                    }
                    if (GlobalPref.Pref.InvTagName != null || GlobalPref.Pref.InvTagName != "")
                    {
                        if (Convert.ToInt32(cmbInvTagField.SelectedValue) == 0)
                        {
                            // The inv tag code and name also share one column, and -1 when none is
                            // chosen leaves both empty in every row.
                            invTagName = ((cmbChosenFieldForInvTag.SelectedValue == null) ? -1 : Convert.ToInt32(cmbChosenFieldForInvTag.SelectedValue));
                            invTagCode = invTagName;
                        }
                        else
                        {
                            invTagName = ((cmbChosenFieldForInvTag.SelectedValue == null) ? -1 : Convert.ToInt32(cmbChosenFieldForInvTag.SelectedValue));
                            invTagCode = invTagName;

                        }
                    }

                    // Date ConversionType : Gregorian or Arabic
                    FDateTime expiryDate = new FDateTime(GlobalPref.CalenderType);

                    for (int iIndex = 0; iIndex < dts.Tables[0].Rows.Count; iIndex++)
                    {
                        // Blank quantities count as zero: the text with dashes turned to spaces is
                        // trimmed only to test for emptiness, so an empty cell or a lone dash
                        // gives 0, while -5 keeps its sign because the trimmed original is used.
                        string qty = dts.Tables[0].Rows[iIndex][quantity].ToString();
                        qty = qty.Replace('-',' ').Trim().Length ==0 ? "0" : qty.Trim();

                        // assign blank date if no date mapping between file and focus
                        if (chkByBatch.IsChecked == true)
                        {
                            // Each row starts from a default FDateTime in the preference calendar,
                            // so a blank or unparsable expiry cell gives that default instead of
                            // the previous row's date.
                            string strExpDate = dts.Tables[0].Rows[iIndex][expDate].ToString();
                            string[] strDate = null;

                            //Assume ExpDate From ExcelSheet in DD-MM-YYYY format  
                            expiryDate = new FDateTime(GlobalPref.CalenderType);
                            if (strExpDate.Length > 0)
                            {
                                // The text is split on dashes first and then on slashes; with at
                                // least three parts [d, m, y] a Gregorian date is built as year y,
                                // month m, day d, and a non-numeric part makes Convert.ToInt32
                                // throw into the catch below.
                                strDate = strExpDate.Split('-');
                                if (strDate != null && strDate.Length >= 3)
                                {
                                    expiryDate = new FDateTime(Convert.ToInt32(strDate[2]), Convert.ToInt32(strDate[1]), Convert.ToInt32(strDate[0]), CalendarType.Gregorian);
                                }
                                else
                                {
                                    strDate = strExpDate.Split('/');
                                    if (strDate != null && strDate.Length >= 3)
                                    {
                                        expiryDate = new FDateTime(Convert.ToInt32(strDate[2]), Convert.ToInt32(strDate[1]), Convert.ToInt32(strDate[0]), CalendarType.Gregorian);

                                    }
                                }
                            }
                        }

                        // Unmapped unit and inv tag fields become empty strings, batch and bin are
                        // empty unless their boxes are checked, and ExpiryDate is Date.DateToInt
                        // of the parsed date, or 0 without batching.
                        stockdetails.Add(new StockDetails
                        {
                            ProductCode = Convert.ToString(dts.Tables[0].Rows[iIndex][prodCode]),
                            ProductName = Convert.ToString(dts.Tables[0].Rows[iIndex][prodName]),
                            InvTagCode = ((invTagCode > -1) ? Convert.ToString(dts.Tables[0].Rows[iIndex][invTagCode]) : ""),
                            InvTagName = ((invTagName > -1) ? Convert.ToString(dts.Tables[0].Rows[iIndex][invTagName]) : ""),
                            Quantity = Convert.ToDecimal(qty),
                            UnitName = ((UnitId > -1) ? Convert.ToString(dts.Tables[0].Rows[iIndex][UnitId]) : ""),

                            BatchNo = (chkByBatch.IsChecked == true ? Convert.ToString(dts.Tables[0].Rows[iIndex][batchNo]) : ""),
                            Bin = (chkByBin.IsChecked == true ? Convert.ToString(dts.Tables[0].Rows[iIndex][binNo]) : ""),
                            ExpiryDate = (chkByBatch.IsChecked == true ? Date.DateToInt(expiryDate.DateTime) : 0)
                        });
                    }
                }
                catch (Exception)
                {
                    // A bad value in any single row discards every row already read and shows the
                    // field-mapping message, so the caller gets an empty array rather than a
                    // partial list.
                    stockdetails.Clear();
                    FMessageBox.Show(GlobalPref.GetResourceValueResx("msgChkFld_SR").ToString(), GlobalPref.GetResourceValueResx("msgErrorHead").ToString(),
                       MessageBoxButton.OK, MessageBoxImage.Error);
                }

            }


            catch (Exception ex)
            {
                // Failures outside the row loop, such as copying the table, show the raw exception
                // text and return whatever was collected so far.
                FMessageBox.Show(ex.Message, GlobalPref.GetResourceValueResx("msgErrorHead").ToString(),
                   MessageBoxButton.OK, MessageBoxImage.Error);
            }

            // Rows keep the sheet order, which CalculateStockDifferenceUsingFile relies on when it
            // pairs them with its key list by index.
            return stockdetails.ToArray();
        }

        /// <summary>
        /// Method to calculate difference between system stock and physical stock
        /// </summary>
        private void CalculateStockDifferenceUsingFile()
        {
            // The two check boxes pick the grouping sent to the server; both unchecked, or a box
            // in the indeterminate state, leave it at None.
            BatchBinType batchbintype = BatchBinType.None;
            if (chkByBatch.IsChecked == true && chkByBin.IsChecked == true)
            {
                batchbintype = BatchBinType.BatchAndBin;
            }
            else if (chkByBatch.IsChecked == true && chkByBin.IsChecked == false)
            {
                batchbintype = BatchBinType.Batch;
            }
            else if (chkByBatch.IsChecked == false && chkByBin.IsChecked == true)
            {
                batchbintype = BatchBinType.Bin;
            }
            try
            {
                // The checks run in order and stop at the first missing input: file path, product
                // column, quantity column, then the batch and bin columns only when those boxes
                // are checked.
                if (txtFilePath.Text.Length == 0)
                {
                    FMessageBox.Show(GlobalPref.GetResourceValueResx("msgFilePath_SR").ToString(), GlobalPref.GetResourceValueResx("msgInformationHead").ToString(),
                       MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    return;
                }
                if (cmbChosenFieldForProd.SelectedIndex == -1)
                {
                    FMessageBox.Show(GlobalPref.GetResourceValueResx("msgMapPrdFldMap_SR").ToString(), GlobalPref.GetResourceValueResx("msgInformationHead").ToString(),
                       MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    return;
                }
                if (cmbChosenFieldForQuantity.SelectedIndex == -1)
                {
                    FMessageBox.Show(GlobalPref.GetResourceValueResx("msgQtyFldMap_SR").ToString(), GlobalPref.GetResourceValueResx("msgErrorHead").ToString(),
                       MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    return;
                }

                if (chkByBatch.IsChecked == true && cmbChosenFieldForBatch.SelectedIndex == -1)
                {
                    FMessageBox.Show(GlobalPref.GetResourceValueResx("msgBatchFldMap_SR").ToString(), GlobalPref.GetResourceValueResx("msgErrorHead").ToString(),
                       MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    return;
                }
                if (chkByBin.IsChecked == true && cmbChosenFieldForBin.SelectedIndex == -1)
                {
                    FMessageBox.Show(GlobalPref.GetResourceValueResx("msgBinFldMap_SR").ToString(), GlobalPref.GetResourceValueResx("msgErrorHead").ToString(),
                       MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    return;
                }
                // A one-element array holding an empty StockDetails is sent to the server; it is
                // replaced below by the server's matched details.
                StockDetails[] stkDetails = new StockDetails[1] { new StockDetails() };

                // objFilterAdv.FilterString is sent as it is, while
                // MakeFilterStringForProductsRetrieval builds a separate product-type clause from
                // the same filter control.
                string strFilter = objFilterAdv.FilterString;
                string strProductsFilterString = string.Empty;

                #region  GetPhyStockDetailsFromExcel

                // This may be empty if a row failed to parse; the server is still called, and the
                // empty result is caught by the length check after the matching loops.
                StockDetails[] arrPhyStockDetails = GetPhyStockDetailsFromExcel();

                #endregion

                bool isProductNameUsed = false;
                bool isInvTagNameUsed = false;
                List<string> lstSheetProducts = new List<string>();
                List<string> arrInvTagNames = new List<string>();
                // A value of 0 in cmbExistingField means products are matched by code, any other
                // value by name; the list keeps one entry per sheet row, duplicates included, in
                // row order.
                if (Convert.ToInt32(cmbExistingField.SelectedValue) == 0)
                {
                    isProductNameUsed = false;
                    lstSheetProducts = arrPhyStockDetails.Select(p => p.ProductCode).ToList();
                }
                else
                {
                    isProductNameUsed = true;
                    lstSheetProducts = arrPhyStockDetails.Select(p => p.ProductName).ToList();
                }
                // Inv tag keys are chosen the same way but made distinct, so the server gets each
                // tag once.
                if (Convert.ToInt32(cmbInvTagField.SelectedValue) == 0)
                {
                    isInvTagNameUsed = false;
                    arrInvTagNames = arrPhyStockDetails.Select(p => p.InvTagCode).ToList().Distinct().ToList();
                }
                else
                {
                    isInvTagNameUsed = true;
                    arrInvTagNames = arrPhyStockDetails.Select(p => p.InvTagName).ToList().Distinct().ToList();
                }

                #region  MakeFilterStringForProductsRetrieval

                strProductsFilterString = MakeFilterStringForProductsRetrieval();

                #endregion


                #region GetStockDifference

                // The request is a positional object array led by the method identifier, carrying
                // the filters, placeholder details, user id, grouping, match mode and the sheet
                // keys.
                Output output = Connection.CallServeRequest(ServiceType.CoreTransaction, new object[] 
                { CoreTransactionsMethods.GetStockDifferenceUsingFile, strFilter, strProductsFilterString,
                    stkDetails, GlobalPref.UserId, batchbintype,isProductNameUsed,lstSheetProducts,isInvTagNameUsed,arrInvTagNames });

                #endregion

                // A null result stops the method with the no-data message.
                if (output.ReturnData == null)
                {
                    FMessageBox.Show(GlobalPref.GetResourceValueResx("msgNoData_SR").ToString(), GlobalPref.GetResourceValueResx("msgInformationHead").ToString(),
                       MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    return;
                }
                // The result holds two arrays: index 0 is the product list passed on for display
                // and index 1 the stock details used to look up product ids.
                List<StockDetails[]> lstVouchers = (List<StockDetails[]>)output.ReturnData;
                StockDetails[] arrProducts = lstVouchers[0];
                stkDetails = lstVouchers[1];

                if (Convert.ToInt32(cmbExistingField.SelectedValue) == 0)
                {
                    // lstSheetProducts[iIndex] is the key of arrPhyStockDetails[iIndex], so each
                    // sheet row takes the ProductId and stored code of the server record with the
                    // same code; unmatched rows keep their defaults, and two records with one code
                    // make SingleOrDefault throw into the catch below.
                    for (int iIndex = 0; iIndex < arrPhyStockDetails.Length; iIndex++)
                    {
                        StockDetails objProdId = stkDetails.Where(p => p.ProductCode == lstSheetProducts[iIndex]).SingleOrDefault();

                        if (objProdId != null)
                        {
                            arrPhyStockDetails[iIndex].ProductId = objProdId.ProductId;
                            arrPhyStockDetails[iIndex].ProductCode = objProdId.ProductCode;
                        }

                    }
                }
                else
                {
                    for (int iIndex = 0; iIndex < arrPhyStockDetails.Length; iIndex++)
                    {
                        // Same matching by product name; the row also takes the stored name from
                        // the server record.
                        StockDetails objProdId = stkDetails.Where(p => p.ProductName == lstSheetProducts[iIndex]).SingleOrDefault();

                        if (objProdId != null)
                        {
                            arrPhyStockDetails[iIndex].ProductId = objProdId.ProductId;
                            arrPhyStockDetails[iIndex].ProductName = objProdId.ProductName;
                        }

                    }
                }
                // Matching has already run by this point, so an empty sheet result or an empty
                // product list from the server ends with the no-data message before
                // ShowStockDifference.
                if (arrPhyStockDetails.Length == 0 || arrProducts.Length == 0)
                {
                    FMessageBox.Show(GlobalPref.GetResourceValueResx("msgNoData_SR").ToString(), GlobalPref.GetResourceValueResx("msgInformationHead").ToString(),
                       MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    return;
                }
                // ShowStockDifference receives the sheet rows with their ids, the server's
                // products and details, and the same grouping that was sent.
                ShowStockDifference(arrPhyStockDetails, arrProducts, stkDetails, batchbintype);


            }
            catch (Exception ex)
            {
                // Any exception in this method, including the cast of the server result, is shown
                // with its raw message.
                FMessageBox.Show(ex.Message, GlobalPref.GetResourceValueResx("msgErrorHead").ToString(),
                   MessageBoxButton.OK, MessageBoxImage.Error);
            }

        }

        /// <summary>
        /// Method to make filter string based on selection made in filters.
        /// </summary>
        /// <returns>Returns Search Filter string</returns>
        private string MakeFilterStringForProductsRetrieval()
        {
            // Operator codes from the advanced filter map to SQL comparison text; codes 6 and 7
            // already include an empty-string literal.
            Hashtable hshRelationalOperators = new Hashtable();
            hshRelationalOperators.Add(0, "=");
            hshRelationalOperators.Add(1, "<>");
            hshRelationalOperators.Add(2, "<");
            hshRelationalOperators.Add(3, ">");
            hshRelationalOperators.Add(4, "<=");
            hshRelationalOperators.Add(5, ">=");
            hshRelationalOperators.Add(6, "=''");
            hshRelationalOperators.Add(7, "<>''");

            // Conjunction codes map to SQL joiners, some carrying brackets for grouping
            // conditions.
            Hashtable hshConjunctions = new Hashtable();
            hshConjunctions.Add(0, "WHERE");
            hshConjunctions.Add(1, "WHERE(");
            hshConjunctions.Add(2, "AND");
            hshConjunctions.Add(3, "AND(");
            hshConjunctions.Add(4, ") AND");
            hshConjunctions.Add(5, ") AND (");
            hshConjunctions.Add(6, "OR");
            hshConjunctions.Add(7, "OR (");
            hshConjunctions.Add(8, ") OR");
            hshConjunctions.Add(9, ") OR (");
            hshConjunctions.Add(10, ")");

            string strVTNo = string.Empty;
            try
            {
                // The default clause always holds because -1 = -1 is true, so all product types
                // pass when no product-type filter is set.
                strVTNo = "WHERE iProductTypeId = -1 OR -1 = -1";
                if (objFilterAdv.AdvanceFilterQuery != null)
                {

                    AdvanceFilterQuery[] arrFilterQuery;
                    // Only advanced filter rows with FieldId 3 are used, and every one of them is
                    // written against iProductTypeId.
                    arrFilterQuery = objFilterAdv.AdvanceFilterQuery.Where(p => p.FieldId == 3).ToArray();
                    if (arrFilterQuery.Length > 0)
                    {
                        // The first row replaces the default clause and ignores its own
                        // conjunction, so the clause always starts with WHERE.
                        strVTNo = string.Format("WHERE iProductTypeId {0} {1} ", hshRelationalOperators[arrFilterQuery[0].Operator],
                            arrFilterQuery[0].CompareValue);
                    }
                    for (int iIndex = 1; iIndex < arrFilterQuery.Length; iIndex++)
                    {
                        // Later rows append conjunction, column, operator and value; rows
                        // (operator 0, value 5) then (conjunction 6, operator 0, value 7) give
                        // WHERE iProductTypeId = 5 OR iProductTypeId = 7. A code missing from
                        // either table formats as an empty string.
                        strVTNo += string.Format("{0} iProductTypeId {1} {2}", hshConjunctions[arrFilterQuery[iIndex].Conjunction], hshRelationalOperators[arrFilterQuery[iIndex].Operator],
                            arrFilterQuery[iIndex].CompareValue);
                    }
                }
            }
            catch (Exception ex)
            {
                // On error the message is shown and whatever clause was built so far is returned.
                FMessageBox.Show(ex.Message, GlobalPref.GetResourceValueResx("msgErrorHead").ToString(),
                   MessageBoxButton.OK, MessageBoxImage.Error);
            }
            return strVTNo;
        }

        /// <summary>
        /// Method to calculate difference in stock between physical stock details entered and using Focus Voucher
        /// </summary>
        private void CalculateStockDifferenceUsingFocusVoucher()
        {
            try
            {
                // The grouping is chosen from the same two check boxes as in
                // CalculateStockDifferenceUsingFile.
                BatchBinType batchbintype = BatchBinType.None;
                if (chkByBatch.IsChecked == true && chkByBin.IsChecked == true)
                {
                    batchbintype = BatchBinType.BatchAndBin;
                }
                else if (chkByBatch.IsChecked == true && chkByBin.IsChecked == false)
                {
                    batchbintype = BatchBinType.Batch;
                }
                else if (chkByBatch.IsChecked == false && chkByBin.IsChecked == true)
                {
                    batchbintype = BatchBinType.Bin;
                }

                #region GetStockDataFromDB
                // The server compares against the voucher chosen in optVoucherType and
                // optVoucherNum, and also gets the advanced filter string, the grouping and the
                // user id.
                Output output = Connection.CallServeRequest(ServiceType.CoreTransaction, new object[] 
                { CoreTransactionsMethods.GetStockDifferenceUsingFocusVoucher, optVoucherType.SelectedID,optVoucherNum.SelectedID,objFilterAdv.FilterString,batchbintype, GlobalPref.UserId  });
                #endregion

                // ReturnData is cast to a StockReconciliationDetails array; an empty array leads
                // to the status checks below.
                StockReconciliationDetails[] arrStockReconciliationDetails = (StockReconciliationDetails[])output.ReturnData;


                #region ShowDatainGrid
                if (arrStockReconciliationDetails.Length != 0)
                {
                    if (arrStockReconciliationDetails.Length != 0)
                    {
                        // With rdoAllItems checked every row is shown; otherwise only rows whose
                        // Difference is non-zero.
                        if (rdoAllItems.IsChecked == true)
                        {
                            grdStockReconciliation.DataSource = (object[])arrStockReconciliationDetails;
                        }
                        else
                        {
                            StockReconciliationDetails[] arrDifferenceStock = arrStockReconciliationDetails.Where(p => p.Difference != 0).ToArray();
                            if (arrDifferenceStock.Length != 0)
                            {
                                grdStockReconciliation.DataSource = (object[])arrDifferenceStock;
                            }
                            else
                            {
                                // When nothing differs, the grid gets a single blank row and
                                // ResetPublicVariables is called, as on the other empty outcomes
                                // here.
                                grdStockReconciliation.DataSource = (object[])new StockReconciliationDetails[1] { new StockReconciliationDetails() };
                                ResetPublicVariables();
                            }
                        }
                    }
                    else
                    {
                        grdStockReconciliation.DataSource = (object[])new StockReconciliationDetails[1] { new StockReconciliationDetails() };
                        ResetPublicVariables();
                    }
                }
                else if (!Convert.ToBoolean(output.Status))
                {
                    // An empty result with a false Status is treated as a server failure, and the
                    // server's own message is shown as an error.
                    grdStockReconciliation.DataSource = (object[])new StockReconciliationDetails[1] { new StockReconciliationDetails() };
                    FMessageBox.Show(output.Message, GlobalPref.GetResourceValueResx("msgErrorHead").ToString(),
                       MessageBoxButton.OK, MessageBoxImage.Error);
                    ResetPublicVariables();
                }
                else
                {
                    // An empty result with a true Status means there is no data, reported as
                    // information.
                    grdStockReconciliation.DataSource = (object[])new StockReconciliationDetails[1] { new StockReconciliationDetails() };
                    FMessageBox.Show(GlobalPref.GetResourceValueResx("msgNoData_SR").ToString(), GlobalPref.GetResourceValueResx("msgInformationHead").ToString(),
                       MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    ResetPublicVariables();
                }
                #endregion ShowDatainGrid
            }
            catch (Exception ex)
            {
                // Failures, including a missing or wrongly typed result, show the raw exception
                // text.
                FMessageBox.Show(ex.Message, GlobalPref.GetResourceValueResx("msgErrorHead").ToString(),
                   MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }



        
    }
}
