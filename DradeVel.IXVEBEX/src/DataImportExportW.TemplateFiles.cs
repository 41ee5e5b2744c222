/*
 * Builds blank Excel import templates with ClosedXML, one workbook per requested kind: account
 * master, product master, rate master, sales and purchase. Each workbook gets a styled header row
 * built from field metadata. Some columns also get an in-cell dropdown whose values sit in a
 * hidden DropDownValues sheet. GetFileList first creates a dated folder under the temp directory
 * and hands it back through Directrypath. It then builds and saves the enabled workbooks in that
 * fixed order, collecting each saved path. Writing any dropdown list depends on the DropDownValues
 * sheet already existing, and each template creates that sheet at a different point. Any exception
 * is logged and the whole result becomes an empty list.
 */
using ClosedXML.Excel;
using Focus.Common.DataStructs;
using DradeVel.DataStructs;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using AlmenoAccounts = Focus.Accounts;

namespace DradeVel.IXVEBEX
{
    public partial class DataImportExportW
    {
        /// <summary>
        /// Each boolean flag adds one template, and the returned list follows the order account,
        /// product, rate, sales, purchase. iCompId and strError reach only the rate-master header
        /// lookup. Directrypath receives the dated output folder. A template whose field lookup
        /// yields nothing (apart from the rate master) is skipped without error, so the list may
        /// hold fewer entries than flags set.
        /// </summary>
        public List<IDNameTag> GetFileList(int iCompId,
           bool itmMster,
           bool Ratemster,
           bool supplyPurchaseMster,
           bool SalesData,
           bool PurchaseData,
          ref string strError,
          
           ref string Directrypath)
        {
            // Reassigned for every workbook saved, so after the method it holds only the last
            // template's full path.
            string path = string.Empty;
            // The folder chain is built by plain string concatenation with backslash separators,
            // so the resulting paths assume Windows-style separators.
            string filepath = Path.GetTempPath() + "DataImportExport";
            var TemplateList = new List<IDNameTag>();
            try
            {
                // Each level of the chain is checked and created in turn: the base folder, then
                // "DataImportExport Excel" under it, then the dated subfolder.
                if (!Directory.Exists(filepath))
                {
                    Directory.CreateDirectory(filepath);
                }
                filepath += "\\DataImportExport Excel";
                if (!Directory.Exists(filepath))
                {
                    Directory.CreateDirectory(filepath);
                }
                // Formats day, month and year and strips slashes, giving eight digits (two for
                // day, two for month, four for year) when the culture's date separator is a slash.
                // Replace only removes literal slashes, so any other separator character stays in
                // the folder name.
                string Date = DateTime.Now.ToString("dd/MM/yyyy").Replace("/", "");
                filepath = filepath + "\\" + Date;
                // Directrypath is set before the dated folder is created. If creation fails, the
                // ref parameter still carries the path while the method returns an empty list from
                // the catch.
                Directrypath = filepath;
                if (!Directory.Exists(filepath))
                {
                    Directory.CreateDirectory(filepath);
                }
                string masterfilePath = string.Empty;
                // Account master template. Its DropDownValues sheet is only created inside the
                // "Account Type" branch, which shapes the order rules further down.
                if (supplyPurchaseMster == true)
                {
                    // Argument 1 selects the field list used for this template. A null or empty
                    // result skips the whole account workbook and no file is written.
                    var collection = GetMasterFieldsDataForExcelTemplate(1);
                    if (collection != null && collection.Count > 0)
                    {
                        // The DataTable is used only as a set of header names. Its columns become
                        // the sheet's headers in the same order as the fields.
                        DataTable dt = new DataTable();
                        foreach (MasterFieldsforExcel item in collection)
                        {
                            string s = Convert.ToString(item.sCaption);
                            try
                            {
                                // DataTable column names must be unique, so a caption repeated by
                                // an earlier field makes Add throw. The catch then falls back to
                                // the field's own name. If that name also clashes, the second Add
                                // throws out of the method to the outer catch.
                                dt.Columns.Add(s);
                            }
                            catch (Exception)
                            {
                                dt.Columns.Add(item.sFieldName);
                            }
                        }
                        // The using block disposes the workbook after SaveAs, so nothing from it
                        // is held once the file is written.
                        using (XLWorkbook i_wb = new XLWorkbook())
                        {
                            // All headers go on row 1; column tracks the sheet column and advances
                            // once per DataTable column, so it always equals i + 1.
                            int row = 1;
                            int column = 1;

                            var worksheet = i_wb.Worksheets.Add("Account Master");
                            for (int i = 0; i < dt.Columns.Count; i++)
                            {
                                // The first column receives the same header styling as the others
                                // but skips the name checks, so a dropdown field placed first
                                // never gets a list.
                                if (i == 0)
                                {
                                    worksheet.Cell(row, column).Value = dt.Columns[i].ColumnName;
                                    worksheet.Cell(row, column).Style.Font.Bold = true;
                                    worksheet.Cell(row, column).Style.Font.FontName = "arial";
                                    worksheet.Cell(row, column).Style.Font.FontSize = 9;
                                    worksheet.Cell(row, column).Style.Font.FontColor = XLColor.White;
                                    worksheet.Column(column).Width = 20;
                                    worksheet.Cell(row, column).Style.Fill.BackgroundColor = XLColor.FromHtml("#666699");
                                    worksheet.Cell(row, column).Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Center);
                                    worksheet.Cell(row, column).Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);
                                    worksheet.Cell(row, column).Style.Alignment.WrapText = true;
                                }
                                else
                                {
                                    worksheet.Cell(row, column).Value = dt.Columns[i].ColumnName;
                                    worksheet.Cell(row, column).Style.Alignment.WrapText = true;
                                    worksheet.Cell(row, column).Style.Font.Bold = true;
                                    worksheet.Cell(row, column).Style.Font.FontName = "arial";
                                    worksheet.Cell(row, column).Style.Font.FontSize = 9;
                                    worksheet.Cell(row, column).Style.Font.FontColor = XLColor.White;
                                    worksheet.Column(column).Width = 20;
                                    worksheet.Cell(row, column).Style.Fill.BackgroundColor = XLColor.FromHtml("#666699");
                                    worksheet.Cell(row, column).Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Center);
                                    worksheet.Cell(row, column).Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);
                                    // Dropdown columns are chosen by exact header text, so a
                                    // caption that differs in spelling or case gets no list. Each
                                    // list goes into its own fixed column of DropDownValues: A for
                                    // account types, then D, E, F and G for the others.
                                    if (dt.Columns[i].ColumnName == "Account Type")
                                    {
                                        DataTable maintable1 = new DataTable();
                                        maintable1.Columns.Add("AccountType");
                                        // The TableName becomes the worksheet name when the table
                                        // is added as a sheet below. That is how the hidden
                                        // DropDownValues sheet comes into being for this template.
                                        maintable1.TableName = "DropDownValues";
                                        var list = ColumnType("Account");
                                        foreach (var item in list)
                                        {
                                            DataRow dr = maintable1.NewRow();
                                            dr["AccountType"] = item;
                                            maintable1.Rows.Add(dr);
                                        }
                                        // AddWorksheet with a DataTable creates a sheet named
                                        // after the table and places the table at A1. Its header
                                        // is on row 1 and the values start on row 2.
                                        var refsheet = i_wb.AddWorksheet(maintable1);
                                        // The last value row is the item count plus one for the
                                        // header row. For example, 3 account types occupy A2:A4,
                                        // so the range string becomes "A2:A4".
                                        int temprow = list.Count + 1;
                                        int i_row = row;
                                        int i_col = column;
                                        // The list rule is applied to the whole column, including
                                        // the header cell. Unlike the product, sales and purchase
                                        // templates, this template never overrides the header cell
                                        // afterwards. The true argument shows the in-cell dropdown
                                        // arrow.
                                        worksheet.Column(i_col).SetDataValidation().List(refsheet.Range("A2:A" + temprow), true);
                                    }
                                    else if (dt.Columns[i].ColumnName == "State Name")
                                    {
                                        DataTable maintable1 = new DataTable();
                                        maintable1.Columns.Add("States");
                                        var list = ColumnType("State");
                                        foreach (var item in list)
                                        {
                                            DataRow dr = maintable1.NewRow();
                                            dr["States"] = item;
                                            maintable1.Rows.Add(dr);
                                        }
                                        // Looks up DropDownValues by name, so it depends on the
                                        // "Account Type" column having appeared earlier in the
                                        // field order and created that sheet. The state table
                                        // starts at D1, leaving columns B and C of the value sheet
                                        // empty.
                                        i_wb.Worksheet("DropDownValues").Cell(1, 4).InsertTable(maintable1);
                                        int temprow = list.Count + 1;
                                        int i_row = row;
                                        int i_col = column;
                                        // With 10 states the table fills D1:D11 and the validation
                                        // range is D2:D11, matching the rows written by
                                        // InsertTable.
                                        worksheet.Column(i_col).SetDataValidation().List(i_wb.Worksheet("DropDownValues").Range("D2:D" + temprow), true);
                                    }
                                    else if (dt.Columns[i].ColumnName == "Country")
                                    {
                                        DataTable maintable1 = new DataTable();
                                        maintable1.Columns.Add("Country");
                                        var list = ColumnType("Country");
                                        foreach (var item in list)
                                        {
                                            DataRow dr = maintable1.NewRow();
                                            dr["Country"] = item;
                                            maintable1.Rows.Add(dr);
                                        }
                                        // Countries go in column E of the value sheet, using the
                                        // same header-plus-values layout as the state list.
                                        i_wb.Worksheet("DropDownValues").Cell(1, 5).InsertTable(maintable1);
                                        int temprow = list.Count + 1;
                                        int i_row = row;
                                        int i_col = column;
                                        worksheet.Column(i_col).SetDataValidation().List(i_wb.Worksheet("DropDownValues").Range("E2:E" + temprow), true);
                                    }
                                    else if (dt.Columns[i].ColumnName == "Business Types")
                                    {
                                        DataTable maintable1 = new DataTable();
                                        maintable1.Columns.Add("BusinessType");
                                        var list = ColumnType("BusinessType");
                                        foreach (var item in list)
                                        {
                                            DataRow dr = maintable1.NewRow();
                                            dr["BusinessType"] = item;
                                            maintable1.Rows.Add(dr);
                                        }
                                        // Business types use column F. Each category keeps a fixed
                                        // column, so two different lists never overlap regardless
                                        // of field order.
                                        i_wb.Worksheet("DropDownValues").Cell(1, 6).InsertTable(maintable1);
                                        int temprow = list.Count + 1;
                                        int i_row = row;
                                        int i_col = column;
                                        worksheet.Column(i_col).SetDataValidation().List(i_wb.Worksheet("DropDownValues").Range("F2:F" + temprow), true);
                                    }
                                    else if (dt.Columns[i].ColumnName == "Type of Tax payers")
                                    {
                                        DataTable maintable1 = new DataTable();
                                        maintable1.Columns.Add("Taxpayers");
                                        var list = ColumnType("Taxpayers");
                                        foreach (var item in list)
                                        {
                                            DataRow dr = maintable1.NewRow();
                                            dr["Taxpayers"] = item;
                                            maintable1.Rows.Add(dr);
                                        }
                                        // Taxpayer types use column G, the last fixed column this
                                        // template writes.
                                        i_wb.Worksheet("DropDownValues").Cell(1, 7).InsertTable(maintable1);
                                        int temprow = list.Count + 1;
                                        int i_row = row;
                                        int i_col = column;
                                        worksheet.Column(i_col).SetDataValidation().List(i_wb.Worksheet("DropDownValues").Range("G2:G" + temprow), true);
                                    }

                                }
                                column = column + 1;
                            }
                            // Hiding needs DropDownValues to exist. A field list without an
                            // "Account Type" column other than in first place therefore fails
                            // here, and the outer catch turns the whole call into an empty list.
                            i_wb.Worksheet("DropDownValues").Hide();
                            int totalcol = column - 1;
                            // The name adds the digit date stamp and a six-digit time to
                            // "AccountMasterTemplate". The other templates use different prefixes,
                            // so those built in the same second get distinct names.
                            string fileName = "AccountMasterTemplate" + DateTime.Now.ToString("dd/MM/yyyy").Replace("/", "") + DateTime.Now.ToString("HHmmss");

                            path = filepath + "\\" + fileName + ".xlsx";

                            i_wb.SaveAs(path);
                            // Name carries the full saved path and Tag carries only the file name
                            // with its extension.
                            TemplateList.Add(new IDNameTag() { Name = path, Tag = fileName + ".xlsx" });
                        }
                    }
                }

                // Product master template. Here the value sheet is created up front, so its
                // dropdown columns have no ordering dependency on one another.
                if (itmMster == true)
                {
                    // Argument 2 selects this template's field list. Null or empty skips the
                    // product workbook.
                    var collection = GetMasterFieldsDataForExcelTemplate(2);
                    if (collection != null && collection.Count > 0)
                    {
                        DataTable dt = new DataTable();
                        foreach (MasterFieldsforExcel item in collection)
                        {
                            string s = Convert.ToString(item.sCaption);
                            try
                            {
                                dt.Columns.Add(s);
                            }
                            catch (Exception)
                            {
                                dt.Columns.Add(item.sFieldName);
                            }
                        }
                        using (XLWorkbook i_wb = new XLWorkbook())
                        {
                            int row = 1;
                            int column = 1;

                            var worksheet = i_wb.Worksheets.Add("Product Master");
                            // Creating DropDownValues before the loop means every list branch can
                            // write to it by reference, and the Hide call after the loop always
                            // finds it.
                            var worksheet1 = i_wb.Worksheets.Add("DropDownValues");
                            for (int i = 0; i < dt.Columns.Count; i++)

                            {
                                if (i == 0)
                                {
                                    worksheet.Cell(row, column).Value = dt.Columns[i].ColumnName;
                                    worksheet.Cell(row, column).Style.Font.Bold = true;
                                    worksheet.Cell(row, column).Style.Font.FontName = "arial";
                                    worksheet.Cell(row, column).Style.Font.FontSize = 9;
                                    worksheet.Cell(row, column).Style.Font.FontColor = XLColor.White;
                                    worksheet.Column(column).Width = 20;
                                    worksheet.Cell(row, column).Style.Fill.BackgroundColor = XLColor.FromHtml("#666699");
                                    worksheet.Cell(row, column).Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Center);
                                    worksheet.Cell(row, column).Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);
                                    worksheet.Cell(row, column).Style.Alignment.WrapText = true;
                                }
                                else
                                {
                                    worksheet.Cell(row, column).Value = dt.Columns[i].ColumnName;
                                    worksheet.Cell(row, column).Style.Alignment.WrapText = true;
                                    worksheet.Cell(row, column).Style.Font.Bold = true;
                                    worksheet.Cell(row, column).Style.Font.FontName = "arial";
                                    worksheet.Cell(row, column).Style.Font.FontSize = 9;
                                    worksheet.Cell(row, column).Style.Font.FontColor = XLColor.White;
                                    worksheet.Column(column).Width = 20;
                                    worksheet.Cell(row, column).Style.Fill.BackgroundColor = XLColor.FromHtml("#666699");
                                    worksheet.Cell(row, column).Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Center);
                                    worksheet.Cell(row, column).Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);
                                    // Each matched caption has a fixed column on the value sheet:
                                    // product type A, valuation method B, base unit C, category D.
                                    if (dt.Columns[i].ColumnName == "Product Type")
                                    {
                                        DataTable datatable = new DataTable();
                                        datatable.Columns.Add("ProductType");
                                        var list = ColumnType("ProductType");
                                        foreach (var item in list)
                                        {
                                            DataRow dr = datatable.NewRow();
                                            dr["ProductType"] = item;
                                            datatable.Rows.Add(dr);
                                        }

                                        // The table is inserted at A1 with its header on row 1, so
                                        // the values start on row 2 and end on row count + 1.
                                        worksheet1.Cell(1, 1).InsertTable(datatable);
                                        int temprow = list.Count + 1;
                                        int i_row = row;
                                        int i_col = column;
                                        worksheet.Column(i_col).SetDataValidation().List(worksheet1.Range("A2:A" + temprow), true);
                                        // Replaces the column's list rule on the header cell with
                                        // an empty list that has no in-cell arrow. Only product
                                        // type and valuation method get this, so base unit and
                                        // category keep the list rule on their header cells too.
                                        worksheet.Cell(1, i_col).SetDataValidation().List(string.Empty, false);
                                    }
                                    else if (dt.Columns[i].ColumnName == "Valuation Method")
                                        {
                                        DataTable datatable = new DataTable();
                                        datatable.Columns.Add("ValuationMethod");
                                        var list = ColumnType("ValuationMethod");
                                        foreach (var item in list)
                                        {
                                            DataRow dr = datatable.NewRow();
                                            dr["ValuationMethod"] = item;
                                            datatable.Rows.Add(dr);
                                        }

                                        worksheet1.Cell(1, 2).InsertTable(datatable);
                                        int temprow = list.Count + 1;
                                        int i_row = row;
                                        int i_col = column;
                                        // For example, 4 valuation methods land in B2:B5, and that
                                        // is the range attached to the product column.
                                        worksheet.Column(i_col).SetDataValidation().List(worksheet1.Range("B2:B" + temprow), true);
                                        worksheet.Cell(1, i_col).SetDataValidation().List(string.Empty, false);
                                    }
                                    else if (dt.Columns[i].ColumnName == "Default Base Unit")
                                    {
                                        DataTable datatable = new DataTable();
                                        datatable.Columns.Add("Units");
                                        var list = ColumnType("Units");
                                        foreach (var item in list)
                                        {
                                            DataRow dr = datatable.NewRow();
                                            dr["Units"] = item;
                                            datatable.Rows.Add(dr);
                                        }
                                        worksheet1.Cell(1, 3).InsertTable(datatable);
                                        int temprow = list.Count + 1;
                                        int i_row = row;
                                        int i_col = column;
                                        // No header-cell override follows, unlike the two branches
                                        // above.
                                        worksheet.Column(i_col).SetDataValidation().List(worksheet1.Range("C2:C" + temprow), true);
                                    }
                                    else if (dt.Columns[i].ColumnName == "Product Category")
                                    {
                                        DataTable datatable = new DataTable();
                                        datatable.Columns.Add("ProductCategory");
                                        var list = ColumnType("ProductCategory");
                                        foreach (var item in list)
                                        {
                                            DataRow dr = datatable.NewRow();
                                            dr["ProductCategory"] = item;
                                            datatable.Rows.Add(dr);
                                        }
                                        worksheet1.Cell(1, 4).InsertTable(datatable);
                                        int temprow = list.Count + 1;
                                        int i_row = row;
                                        int i_col = column;
                                        worksheet.Column(i_col).SetDataValidation().List(worksheet1.Range("D2:D" + temprow), true);
                                    }
                                }
                                column = column + 1;
                            }
                            // The main sheet stays visible, so the workbook keeps at least one
                            // visible sheet after the value sheet is hidden.
                            worksheet1.Hide();
                            int totalcol = column - 1;
                            string fileName = "ProductMasterTemplate" + DateTime.Now.ToString("dd/MM/yyyy").Replace("/", "") + DateTime.Now.ToString("HHmmss");
                            path = filepath + "\\" + fileName + ".xlsx";
                            i_wb.SaveAs(path);
                            TemplateList.Add(new IDNameTag() { Name = path, Tag = fileName + ".xlsx" });
                        }
                    }
                }
                // Rate master template. It has headers only, with no dropdowns or value sheet.
                // Unlike the other templates there is no empty check, so an empty header
                // collection still saves a workbook with a blank sheet.
                if (Ratemster == true)
                {
                    // iCompId and strError are used only for this lookup; whatever it writes into
                    // strError is passed back to the caller through the ref parameter.
                    var collection = GetSellerPriceBookHeaders(iCompId, ref strError);
                    DataTable dt = new DataTable();
                    foreach (PriceBookHeader item in collection)
                    {
                        string s = Convert.ToString(item.DisplayColumn);
                        try
                        {
                            // The same caption-first, then API-name fallback applies here when a
                            // display name repeats.
                            dt.Columns.Add(s);
                        }
                        catch (Exception)
                        {
                            dt.Columns.Add(item.sAPIName);
                        }
                    }
                    using (XLWorkbook i_wb = new XLWorkbook())
                    {
                        int row = 1;
                        int column = 1;
                        // The sheet name is used exactly as written in the string.
                        var worksheet = i_wb.Worksheets.Add("Rate Msster");

                        for (int i = 0; i < dt.Columns.Count; i++)
                        {
                            if (i == 0)
                            {
                                worksheet.Cell(row, column).Value = dt.Columns[i].ColumnName;
                                worksheet.Cell(row, column).Style.Font.Bold = true;
                                worksheet.Cell(row, column).Style.Font.FontName = "arial";
                                worksheet.Cell(row, column).Style.Font.FontSize = 9;
                                worksheet.Cell(row, column).Style.Font.FontColor = XLColor.White;
                                worksheet.Column(column).Width = 20;
                                worksheet.Cell(row, column).Style.Fill.BackgroundColor = XLColor.FromHtml("#666699");
                                worksheet.Cell(row, column).Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Center);
                                worksheet.Cell(row, column).Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);
                                worksheet.Cell(row, column).Style.Alignment.WrapText = true;
                            }
                            else
                            {
                                worksheet.Cell(row, column).Value = dt.Columns[i].ColumnName;
                                worksheet.Cell(row, column).Style.Alignment.WrapText = true;
                                worksheet.Cell(row, column).Style.Font.Bold = true;
                                worksheet.Cell(row, column).Style.Font.FontName = "arial";
                                worksheet.Cell(row, column).Style.Font.FontSize = 9;
                                worksheet.Cell(row, column).Style.Font.FontColor = XLColor.White;
                                worksheet.Column(column).Width = 20;
                                worksheet.Cell(row, column).Style.Fill.BackgroundColor = XLColor.FromHtml("#666699");
                                worksheet.Cell(row, column).Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Center);
                                worksheet.Cell(row, column).Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);
                            }
                            column = column + 1;
                        }
                        int totalcol = column - 1;
                        string fileName = "RateMasterTemplate" + DateTime.Now.ToString("dd/MM/yyyy").Replace("/", "") + DateTime.Now.ToString("HHmmss");

                        path = filepath + "\\" + fileName + ".xlsx";
                        i_wb.SaveAs(path);
                        TemplateList.Add(new IDNameTag() { Name = path, Tag = fileName + ".xlsx" });
                    }
                }


                // Sales template. Headers come straight from the voucher fields in list order,
                // with no intermediate DataTable, and some field names are skipped or handled
                // specially.
                if (SalesData == true)
                {
                    // The voucher type constant is passed to the field lookup. An empty list skips
                    // the sales workbook.
                    List<VoucherFields> _SalesDataTemplateFields = GetVoucherFields((int)AlmenoAccounts.DataStructs.LedgerConstants.VoucherTypes.Sales);
                    if (_SalesDataTemplateFields.Count > 0)
                    {
                        using (XLWorkbook i_wb = new XLWorkbook())
                        {
                            int row = 1;
                            int column = 1;
                            int companyId = 1;
                            int sheetcolumn = 1;
                            // dropdowncol is incremented before each use, so the first list goes
                            // into column 2 (B) of the value sheet and column A stays empty.
                            // companyId, sheetcolumn and totalcol take no part in building the
                            // sheet.
                            int dropdowncol = 1;

                            IXLWorksheet worksheet = i_wb.Worksheets.Add("Sales Template");
                            for (int i = 0; i < _SalesDataTemplateFields.Count; i++)
                            {
                                // A field named "JSON" gets no column. Because continue also skips
                                // the column increment, the next field takes its place and leaves
                                // no gap.
                                if (_SalesDataTemplateFields[i].sFieldName == "JSON")
                                {
                                    continue;
                                }
                                else if (i == 0)
                                {
                                    worksheet.Cell(row, column).Value = _SalesDataTemplateFields[i].sCaption;
                                    worksheet.Cell(row, column).Style.Font.Bold = true;
                                    worksheet.Cell(row, column).Style.Font.FontName = "arial";
                                    worksheet.Cell(row, column).Style.Font.FontSize = 9;
                                    worksheet.Cell(row, column).Style.Font.FontColor = XLColor.White;
                                    worksheet.Column(column).Width = 20;
                                    worksheet.Cell(row, column).Style.Fill.BackgroundColor = XLColor.FromHtml("#666699");
                                    worksheet.Cell(row, column).Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Center);
                                    worksheet.Cell(row, column).Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);
                                    worksheet.Cell(row, column).Style.Alignment.WrapText = true;

                                    sheetcolumn = column;
                                }
                                else
                                {
                                    // A "Code" field creates the DropDownValues sheet instead of a
                                    // header, and continue again leaves column unchanged. Every
                                    // later list write and the Hide after the loop need that
                                    // sheet, so "Code" must appear in the field list (not first)
                                    // before any dropdown field. A second "Code" would try to add
                                    // another sheet with the same name.
                                    if (_SalesDataTemplateFields[i].sFieldName == "Code")
                                    {
                                        IXLWorksheet TempSheet = i_wb.AddWorksheet("DropDownValues");
                                        continue;
                                    }
                                    else
                                    {
                                        worksheet.Cell(row, column).Value = _SalesDataTemplateFields[i].sCaption;
                                        worksheet.Cell(row, column).Style.Alignment.WrapText = true;
                                        worksheet.Cell(row, column).Style.Font.Bold = true;
                                        worksheet.Cell(row, column).Style.Font.FontName = "arial";
                                        worksheet.Cell(row, column).Style.Font.FontSize = 9;
                                        worksheet.Cell(row, column).Style.Font.FontColor = XLColor.White;
                                        worksheet.Column(column).Width = 20;
                                        worksheet.Cell(row, column).Style.Fill.BackgroundColor = XLColor.FromHtml("#666699");
                                        worksheet.Cell(row, column).Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Center);
                                        worksheet.Cell(row, column).Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);
                                        // Date fields get a day-month-year number format on the
                                        // whole column, which shapes how dates typed into the
                                        // template are displayed.
                                        if (_SalesDataTemplateFields[i].iDataTypeId == (int)FMasterConstants.DataTypes.Date)
                                        {
                                            worksheet.Column(column).Style.NumberFormat.Format = "dd-MM-yyyy";
                                        }
                                        // This is a separate if from the date check, so a date
                                        // field that also carries default values can get a
                                        // dropdown as well.
                                        if (_SalesDataTemplateFields[i].iDataTypeId == (int)FMasterConstants.DataTypes.Dropdown ||
                                            !string.IsNullOrEmpty(_SalesDataTemplateFields[i].sDefaultValues))
                                        {
                                            // BookNo and Product columns never receive a dropdown,
                                            // even when they are dropdown typed.
                                            if (_SalesDataTemplateFields[i].sFieldName != "BookNo" && _SalesDataTemplateFields[i].sFieldName != "Product")
                                            {
                                                DataTable maintable1 = new DataTable();
                                                maintable1.Columns.Add(_SalesDataTemplateFields[i].sFieldName);
                                                List<string> list = new List<string>();
                                                // The transaction lookup for the field name is tried
                                                // first. The default-values fallback runs only when
                                                // that returns nothing and the caption is non-empty.
                                                // Note that the condition tests the caption, not
                                                // sDefaultValues.
                                                list = GetSalesTransactionDropDownlst(_SalesDataTemplateFields[i].sFieldName, (int)AlmenoAccounts.DataStructs.LedgerConstants.VoucherTypes.Sales);
                                                if (list.Count <= 0 && !string.IsNullOrEmpty(_SalesDataTemplateFields[i].sCaption))
                                                {
                                                    list = GetExtrafieldDropDownValues(_SalesDataTemplateFields[i].sDefaultValues);
                                                }

                                                // Fields whose lists come back empty get no
                                                // value-sheet column, so dropdowncol advances only
                                                // for lists actually written.
                                                if (list.Count > 0)
                                                {
                                                    // For example, the first list with 4 items is
                                                    // written to B1:B5 and validated against B2:B5; the
                                                    // next list starts in column C.
                                                    dropdowncol++;
                                                    foreach (var item in list)
                                                    {
                                                        DataRow dr = maintable1.NewRow();
                                                        dr[_SalesDataTemplateFields[i].sFieldName] = item;

                                                        maintable1.Rows.Add(dr);
                                                    }
                                                    int temprow = list.Count + 1;
                                                    int i_row = row;
                                                    int i_col = column;
                                                    i_wb.Worksheet("DropDownValues").Cell(1, dropdowncol).InsertTable(maintable1);
                                                    // Range takes first row, first column, last row and
                                                    // last column, so this selects the single value
                                                    // column from row 2 down to row count + 1.
                                                    worksheet.Column(i_col).SetDataValidation().List(i_wb.Worksheet("DropDownValues").Range(2, dropdowncol, temprow, dropdowncol), true);

                                                    // Replaces the header cell's list rule with an empty
                                                    // list that has no in-cell arrow, so only the data
                                                    // rows keep the dropdown.
                                                    worksheet.Cell(1, i_col).SetDataValidation().List(string.Empty, false);
                                                }
                                            }
                                        }



                                    }

                                }
                                column = column + 1;
                            }
                            // Fails if no "Code" field created the value sheet, which makes the
                            // whole call return an empty list.
                            i_wb.Worksheet("DropDownValues").Hide();
                            int totalcol = column - 1;
                            string fileName = "SalesTemplate" + DateTime.Now.ToString("dd/MM/yyyy").Replace("/", "") + DateTime.Now.ToString("HHmmss");

                            path = filepath + "\\" + fileName + ".xlsx";
                            i_wb.SaveAs(path);
                            TemplateList.Add(new IDNameTag() { Name = path, Tag = fileName + ".xlsx" });
                        }

                    }
                }

                // Purchase template. It is built like sales but with a null check on the field
                // list, no "JSON" skip, and a different position for the "Code" test.
                if (PurchaseData == true)
                {
                    List<VoucherFields> _PurchaseDataTemplateFields = GetVoucherFields((int)AlmenoAccounts.DataStructs.LedgerConstants.VoucherTypes.Purchase);
                    if (_PurchaseDataTemplateFields != null && _PurchaseDataTemplateFields.Count > 0)
                    {
                        using (XLWorkbook i_wb = new XLWorkbook())
                        {
                            int row = 1;
                            int column = 1;
                            int companyId = 1;
                            int sheetcolumn = 1;
                            int dropdowncol = 1;
                            IXLWorksheet worksheet = i_wb.Worksheets.Add("Purchase Template");
                            // Every field, including any named "JSON", gets a header here.
                            for (int i = 0; i < _PurchaseDataTemplateFields.Count; i++)
                            {
                                if (i == 0)
                                {
                                    worksheet.Cell(row, column).Value = _PurchaseDataTemplateFields[i].sCaption;
                                    worksheet.Cell(row, column).Style.Font.Bold = true;
                                    worksheet.Cell(row, column).Style.Font.FontName = "arial";
                                    worksheet.Cell(row, column).Style.Font.FontSize = 9;
                                    worksheet.Cell(row, column).Style.Font.FontColor = XLColor.White;
                                    worksheet.Column(column).Width = 20;
                                    worksheet.Cell(row, column).Style.Fill.BackgroundColor = XLColor.FromHtml("#666699");
                                    worksheet.Cell(row, column).Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Center);
                                    worksheet.Cell(row, column).Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);
                                    worksheet.Cell(row, column).Style.Alignment.WrapText = true;
                                    sheetcolumn = column;
                                }
                                else
                                {
                                    // The caption is written before the "Code" test further down,
                                    // so a "Code" field does get a header cell at first.
                                    worksheet.Cell(row, column).Value = _PurchaseDataTemplateFields[i].sCaption;
                                    worksheet.Cell(row, column).Style.Alignment.WrapText = true;
                                    worksheet.Cell(row, column).Style.Font.Bold = true;
                                    worksheet.Cell(row, column).Style.Font.FontName = "arial";
                                    worksheet.Cell(row, column).Style.Font.FontSize = 9;
                                    worksheet.Cell(row, column).Style.Font.FontColor = XLColor.White;
                                    worksheet.Column(column).Width = 20;
                                    worksheet.Cell(row, column).Style.Fill.BackgroundColor = XLColor.FromHtml("#666699");
                                    worksheet.Cell(row, column).Style.Alignment.SetHorizontal(XLAlignmentHorizontalValues.Center);
                                    worksheet.Cell(row, column).Style.Alignment.SetVertical(XLAlignmentVerticalValues.Center);

                                    // Unlike sales this is else-if, so a date field never receives
                                    // a dropdown even when it carries default values.
                                    if (_PurchaseDataTemplateFields[i].iDataTypeId == (int)FMasterConstants.DataTypes.Date)
                                    {
                                        worksheet.Column(column).Style.NumberFormat.Format = "dd-MM-yyyy";
                                    }
                                    else if (_PurchaseDataTemplateFields[i].iDataTypeId == (int)FMasterConstants.DataTypes.Dropdown ||
                                        !string.IsNullOrEmpty(_PurchaseDataTemplateFields[i].sDefaultValues))
                                    {
                                        // "Code" is only seen here when it is dropdown typed or
                                        // has default values and is not a date; otherwise the
                                        // value sheet is never created and the Hide after the loop
                                        // fails. The continue skips the column increment, so the
                                        // next field's caption overwrites the "Code" header in the
                                        // same cell.
                                        if (_PurchaseDataTemplateFields[i].sFieldName == "Code")
                                        {
                                            IXLWorksheet TempSheet = i_wb.AddWorksheet("DropDownValues");
                                            continue;
                                        }
                                        else
                                        {
                                            // As in sales, BookNo and Product are excluded from
                                            // dropdowns. List lookup and fallback follow the same
                                            // rules, with the purchase voucher type.
                                            if (_PurchaseDataTemplateFields[i].sFieldName != "BookNo" && _PurchaseDataTemplateFields[i].sFieldName != "Product")
                                            {
                                                List<string> list = new List<string>();
                                                DataTable maintable1 = new DataTable();
                                                maintable1.Columns.Add(_PurchaseDataTemplateFields[i].sFieldName);
                                                list = GetSalesTransactionDropDownlst(_PurchaseDataTemplateFields[i].sFieldName, (int)AlmenoAccounts.DataStructs.LedgerConstants.VoucherTypes.Purchase);
                                                if (list.Count <= 0 && !string.IsNullOrEmpty(_PurchaseDataTemplateFields[i].sCaption))
                                                {
                                                    list = GetExtrafieldDropDownValues(_PurchaseDataTemplateFields[i].sDefaultValues);

                                                }
                                                if (list.Count > 0)
                                                {
                                                    // As in sales, the first written list lands in
                                                    // value-sheet column B, and each further list takes
                                                    // the next column.
                                                    dropdowncol++;
                                                    foreach (var item in list)
                                                    {
                                                        DataRow dr = maintable1.NewRow();
                                                        dr[_PurchaseDataTemplateFields[i].sFieldName] = item;

                                                        maintable1.Rows.Add(dr);
                                                    }
                                                    int temprow = list.Count + 1;
                                                    int i_row = row;
                                                    int i_col = column;
                                                    i_wb.Worksheet("DropDownValues").Cell(1, dropdowncol).InsertTable(maintable1);
                                                    worksheet.Column(i_col).SetDataValidation().List(i_wb.Worksheet("DropDownValues").Range(2, dropdowncol, temprow, dropdowncol), true);

                                                    // Replaces the header cell's list rule with an empty
                                                    // list that has no in-cell arrow, so only the data
                                                    // rows keep the dropdown.
                                                    worksheet.Cell(1, i_col).SetDataValidation().List(string.Empty, false);
                                                }
                                            }
                                        }
                                    }
                                }
                                column = column + 1;
                            }
                            // Requires the value sheet created by the "Code" branch; without it
                            // the call ends in the catch.
                            i_wb.Worksheet("DropDownValues").Hide();
                            string fileName = "PurchaseTemplate" + DateTime.Now.ToString("dd/MM/yyyy").Replace("/", "") + DateTime.Now.ToString("HHmmss");

                            // The file lands in the same dated folder as the other templates,
                            // distinguished by its "PurchaseTemplate" prefix.
                            path = filepath + "\\" + fileName + ".xlsx";
                            i_wb.SaveAs(path);
                            TemplateList.Add(new IDNameTag() { Name = path, Tag = fileName + ".xlsx" });
                        }
                    }
                }


            }
            catch (Exception ex)
            {
                // Logs the message with a timestamp and the method name, then returns an empty
                // list. Workbooks already saved by earlier sections stay on disk but are not
                // reported to the caller.
                FConvert.LogFile("Almeno8GSTWBL.log", DateTime.Now.ToString() + " [DataImportExportW]: GetFileList:- " + ex.Message);
                return new List<IDNameTag>();
            }

            // Reached only when every enabled section succeeded; holds one entry per workbook
            // actually saved.
            return TemplateList;
        }

    }
}
