/*
 * Turns in-memory record lists into DataTables and flat selection lists for the GSTR2A screens,
 * and wraps the upload-log display. A generic reflection converter makes one column per public
 * property of any element type. A grid builder maps G2ExcelData rows into a fixed column layout
 * chosen by a category string, and names the table after the target grid. The DNA category also
 * looks up vendor names by GSTIN. Saved report rows are copied into SelectedData items, with a
 * null flag normalised to an empty status.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using DradeVel.BL;
using DradeVel.DataStructs;
using Focus.Common.DataStructs;
namespace DradeVel.IXVEBEX
{
    public partial class GSTR2AW
    {
        /// <summary>
        /// Builds a table whose columns mirror the public instance properties of T and whose rows
        /// hold each item's property values, read by reflection.
        /// </summary>
        public static DataTable ToDataTable<T>(List<T> items)
        {
            // The table name is the simple type name, so a List<Invoice> would yield a table named
            // Invoice.
            DataTable dataTable = new DataTable(typeof(T).Name);

            //Get all the properties
            PropertyInfo[] Props = typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance);
            foreach (PropertyInfo prop in Props)
            {
                //Setting column names as Property names
                Type colType = prop.PropertyType;

                // A DataColumn cannot be typed as Nullable<T>, so a property of type int? becomes
                // an int column. A null value is then stored in that column as a missing value.
                if ((colType.IsGenericType) && (colType.GetGenericTypeDefinition()
       == typeof(Nullable<>)))
                {
                    colType = colType.GetGenericArguments()[0];
                }
                dataTable.Columns.Add(prop.Name, colType);
            }
            // An empty list gives a table that has all the columns and no rows.
            foreach (T item in items)
            {
                // Values go in by position. values[i] belongs to column i only because columns
                // were added in the same Props order.
                var values = new object[Props.Length];
                for (var i = 0; i < Props.Length; i++)
                {
                    //inserting property values to datatable rows
                    values[i] = Props[i].GetValue(item, null);
                }
                dataTable.Rows.Add(values);
            }
            return dataTable;
        }
        /// <summary>
        /// Copies each saved report row into a SelectedData item that carries voucher type, invoice
        /// and bill identifiers, GSTIN, business type and status. A null list gives an empty list.
        /// Any conversion failure is logged and gives null.
        /// </summary>
        public List<SelectedData> GetCheckedVnoVTypeBType(List<GSTRReportDataSaving> fg)
        {
            try
            {
                List<SelectedData> aList = new List<SelectedData>();
                string StrFlag = string.Empty;

                // Null input skips the loop, and the caller gets an empty list rather than null.
                if (fg != null)
                {
                    for (int i = 0; i < fg.Count; i++)
                    {
                        // A null Flag becomes an empty Status, so callers can compare Status
                        // without a null check.
                        if (fg[i].Flag == null)
                        {
                            StrFlag = "";
                        }
                        else
                        {
                            StrFlag = fg[i].Flag;
                        }
                        // Convert.ToInt32 on Vtype throws if the value is not numeric. That
                        // exception is caught below and the whole call returns null, not a partial
                        // list.
                        aList.Add(new SelectedData { VType = Convert.ToInt32(fg[i].Vtype), InvNo = Convert.ToString(fg[i].InvoiceNo), InvDate = Convert.ToString(fg[i].InvoiceDate), GSTIN = Convert.ToString(fg[i].GSTIN), BillNo = Convert.ToString(fg[i].BillNo), BillDate = Convert.ToString(fg[i].BillDate), BusinessType = Convert.ToString(fg[i].BusinessType), Status = StrFlag });
                    }

                }
                return aList.ToList();
            }
            catch (Exception ex)
            {
                // The message is written to a log file. Control then falls through to return null.
                FConvert.LogFile("NorvaRaBL.log", System.DateTime.Now.ToString() + "GetCheckedVnoVTypeBType " + "GetCheckedVnoVTypeBType : " + ex.Message);
            }

            // Callers must tell null (a conversion or other exception) apart from an empty list
            // (null or empty input).
            return null;

        }
        /// <summary>
        /// Builds the table for one GSTR2A grid. TypeofGrid picks the column layout and the table
        /// name, and every item in list becomes one row. list must be non-null because its Count is
        /// read before any branch. An unmatched TypeofGrid adds no columns.
        /// </summary>
        public DataTable GetGSTR2ATablefromList(int iCompId, string TypeofGrid, List<G2ExcelData> list)
        {

            DataTable data = new DataTable();
            
            string records = string.Empty;
            // Each known grid branch ends in break, so its columns and rows are built exactly
            // once. For an unknown TypeofGrid the loop runs list.Count + 1 times and does nothing.
            for (int i = 0; i <= list.Count; i++)
           
            {
                // The matched layout has voucher fields first, then vendor and business type, six
                // double amount columns, and finally the bill number and date.
                if (TypeofGrid == "MatchedData")
                {
                    data.Columns.Add("Vtype");
                    data.Columns.Add("VNo");
                    data.Columns.Add("VDate");
                    data.Columns.Add("GSTIN");
                    data.Columns.Add("Vendor");
                    data.Columns.Add("Business Type");
                    data.Columns.Add("Invoice Value", typeof(double));
                    data.Columns.Add("Taxable Value", typeof(double));
                    data.Columns.Add("CGST", typeof(double));
                    data.Columns.Add("SGST", typeof(double));
                    data.Columns.Add("IGST", typeof(double));
                    data.Columns.Add("Cess", typeof(double));
                    data.Columns.Add("Bill No");
                    data.Columns.Add("Bill Date");

                    foreach (G2ExcelData FG2data in list)
                    {
                        // The column was added as VDate and is written here as Vdate. A DataRow
                        // name lookup falls back to a case-insensitive match when there is no
                        // exact one, so the write reaches the VDate column.
                        DataRow row1 = data.NewRow();
                        row1["Vtype"] = FG2data.VName;
                        row1["VNo"] = FG2data.VNo;
                        // The voucher date is stored as a string with a leading apostrophe, not as
                        // the bare VDate value.
                        row1["Vdate"] = "\'" + FG2data.VDate;
                        row1["GSTIN"] = FG2data.GSTIN;
                        row1["Vendor"] = FG2data.Vendor;
                        row1["Business Type"] = FG2data.BusinessType;
                        row1["Invoice Value"] = FG2data.InvValue;
                        row1["Taxable Value"] = FG2data.TaxableValue;
                        row1["CGST"] = FG2data.CGST;
                        row1["SGST"] = FG2data.SGST;
                        row1["IGST"] = FG2data.IGST;
                        row1["Cess"] = FG2data.Cess;
                        row1["Bill No"] = FG2data.BillNo;
                        row1["Bill Date"] = FG2data.BillDate;
                        data.Rows.Add(row1);
                    }
                    // The table name tells callers which grid the table belongs to, so each branch
                    // sets a different name.
                    data.TableName = "fgMatchedData";
                    break;
                }
                else if (TypeofGrid == "MismatchedData")
                {
                    // Same columns and row mapping as the matched grid. Only the table name
                    // differs.
                    data.Columns.Add("Vtype");
                    data.Columns.Add("VNo");
                    data.Columns.Add("Vdate");
                    data.Columns.Add("GSTIN");
                    data.Columns.Add("Vendor");
                    data.Columns.Add("Business Type");
                    data.Columns.Add("Invoice Value", typeof(double));
                    data.Columns.Add("Taxable Value", typeof(double));
                    data.Columns.Add("CGST", typeof(double));
                    data.Columns.Add("SGST", typeof(double));
                    data.Columns.Add("IGST", typeof(double));
                    data.Columns.Add("Cess", typeof(double));
                    data.Columns.Add("Bill No");
                    data.Columns.Add("Bill Date");
                    foreach (G2ExcelData FG2data in list)
                    {
                        DataRow row1 = data.NewRow();
                        row1["Vtype"] = FG2data.VName;
                        row1["VNo"] = FG2data.VNo;
                        row1["Vdate"] = "\'" + FG2data.VDate;
                        row1["GSTIN"] = FG2data.GSTIN;
                        row1["Vendor"] = FG2data.Vendor;
                        row1["Business Type"] = FG2data.BusinessType;
                        row1["Invoice Value"] = FG2data.InvValue;
                        row1["Taxable Value"] = FG2data.TaxableValue;
                        row1["CGST"] = FG2data.CGST;
                        row1["SGST"] = FG2data.SGST;
                        row1["IGST"] = FG2data.IGST;
                        row1["Cess"] = FG2data.Cess;
                        row1["Bill No"] = FG2data.BillNo;
                        row1["Bill Date"] = FG2data.BillDate;
                        data.Rows.Add(row1);
                    }
                    data.TableName = "fgMisMatchedData";
                    break;
                }
                else if (TypeofGrid == "DNAData")
                {
                    // The DNA layout has no voucher number or date columns and no separate bill
                    // columns. The voucher number and date are written into Bill No and Bill Date
                    // instead.
                    data.Columns.Add("Vtype");
                    data.Columns.Add("Bill No");
                    data.Columns.Add("Bill Date");
                    data.Columns.Add("GSTIN");
                    data.Columns.Add("Vendor");
                    data.Columns.Add("Business Type");
                    data.Columns.Add("Invoice Value", typeof(double));
                    data.Columns.Add("Taxable Value", typeof(double));
                    data.Columns.Add("CGST", typeof(double));
                    data.Columns.Add("SGST", typeof(double));
                    data.Columns.Add("IGST", typeof(double));
                    data.Columns.Add("Cess", typeof(double));

                    foreach (G2ExcelData FG2data in list)
                    {
                        DataRow row1 = data.NewRow();
                        row1["Vtype"] = FG2data.VName;
                        // VNo goes into Bill No, and the quoted VDate goes into Bill Date two
                        // lines below.
                        row1["Bill No"] = FG2data.VNo;
                        row1["Bill Date"] = "\'" + FG2data.VDate;
                        row1["GSTIN"] = FG2data.GSTIN;
                        // An empty GSTIN skips the lookup and leaves Vendor unset in that row. A
                        // non-empty GSTIN takes the vendor name from the lookup when it finds one.
                        if (FG2data.GSTIN != "")
                        {
                            // The lookup runs once per row. records is passed by ref and shared by
                            // every row in this call.
                            List<GSTR2DNAVendorDetails> VenderList = objBLG2.GetVendorData(iCompId, FG2data.GSTIN, ref records);

                            // When the lookup returns one or more matches, the first match's name
                            // wins. With no match, the name from the source row is kept.
                            if (VenderList.Count() > 0)
                            {
                                row1["Vendor"] = VenderList[0].sMasterName;
                            }
                            else
                            {
                                row1["Vendor"] = FG2data.Vendor;
                            }
                        }

                        row1["Business Type"] = FG2data.BusinessType;
                        row1["Invoice Value"] = FG2data.InvValue;
                        row1["Taxable Value"] = FG2data.TaxableValue;
                        row1["CGST"] = FG2data.CGST;
                        row1["SGST"] = FG2data.SGST;
                        row1["IGST"] = FG2data.IGST;
                        row1["Cess"] = FG2data.Cess;

                        data.Rows.Add(row1);
                    }
                    data.TableName = "fgDNAAccounts";
                    break;

                }

                else if (TypeofGrid == "DAAData")
                {
                    // Same layout and mapping as the matched grid, stored under the DA accounts
                    // table name.
                    data.Columns.Add("Vtype");
                    data.Columns.Add("VNo");
                    data.Columns.Add("Vdate");
                    data.Columns.Add("GSTIN");
                    data.Columns.Add("Vendor");
                    data.Columns.Add("Business Type");
                    data.Columns.Add("Invoice Value", typeof(double));
                    data.Columns.Add("Taxable Value", typeof(double));
                    data.Columns.Add("CGST", typeof(double));
                    data.Columns.Add("SGST", typeof(double));
                    data.Columns.Add("IGST", typeof(double));
                    data.Columns.Add("Cess", typeof(double));
                    data.Columns.Add("Bill No");
                    data.Columns.Add("Bill Date");
                    foreach (G2ExcelData FG2data in list)
                    {
                        DataRow row1 = data.NewRow();
                        row1["Vtype"] = FG2data.VName;
                        row1["VNo"] = FG2data.VNo;
                        row1["Vdate"] = "\'" + FG2data.VDate;
                        row1["GSTIN"] = FG2data.GSTIN;
                        row1["Vendor"] = FG2data.Vendor;
                        row1["Business Type"] = FG2data.BusinessType;
                        row1["Invoice Value"] = FG2data.InvValue;
                        row1["Taxable Value"] = FG2data.TaxableValue;
                        row1["CGST"] = FG2data.CGST;
                        row1["SGST"] = FG2data.SGST;
                        row1["IGST"] = FG2data.IGST;
                        row1["Cess"] = FG2data.Cess;
                        row1["Bill No"] = FG2data.BillNo;
                        row1["Bill Date"] = FG2data.BillDate;
                        data.Rows.Add(row1);
                    }
                    data.TableName = "fgDAAccounts";
                    break;
                }
                else if (TypeofGrid == "IMPData")
                {
                    // The imports layout has IGST and Cess but no CGST or SGST columns. Assigning
                    // those two fields here would fail, since the columns do not exist.
                    data.Columns.Add("Vtype");
                    data.Columns.Add("VNo");
                    data.Columns.Add("Vdate");
                    data.Columns.Add("GSTIN");
                    data.Columns.Add("Vendor");
                    data.Columns.Add("Business Type");
                    data.Columns.Add("Invoice Value", typeof(double));
                    data.Columns.Add("Taxable Value", typeof(double));
                    data.Columns.Add("IGST", typeof(double));
                    data.Columns.Add("Cess", typeof(double));
                    data.Columns.Add("Bill No");
                    data.Columns.Add("Bill Date");
                    foreach (G2ExcelData FG2data in list)
                    {
                        DataRow row1 = data.NewRow();
                        row1["Vtype"] = FG2data.VName;
                        row1["VNo"] = FG2data.VNo;
                        row1["Vdate"] = "\'" + FG2data.VDate;
                        row1["GSTIN"] = FG2data.GSTIN;
                        row1["Vendor"] = FG2data.Vendor;
                        row1["Business Type"] = FG2data.BusinessType;
                        row1["Invoice Value"] = FG2data.InvValue;
                        row1["Taxable Value"] = FG2data.TaxableValue;
                        row1["IGST"] = FG2data.IGST;
                        row1["Cess"] = FG2data.Cess;
                        row1["Bill No"] = FG2data.BillNo;
                        row1["Bill Date"] = FG2data.BillDate;
                        data.Rows.Add(row1);
                    }
                    data.TableName = "fgImports";
                    break;
                }
                else if (TypeofGrid == "URDData")
                {
                    // Same columns as the matched grid, stored under the reverse-charge table
                    // name.
                    data.Columns.Add("Vtype");
                    data.Columns.Add("VNo");
                    data.Columns.Add("Vdate");
                    data.Columns.Add("GSTIN");
                    data.Columns.Add("Vendor");
                    data.Columns.Add("Business Type");
                    data.Columns.Add("Invoice Value", typeof(double));
                    data.Columns.Add("Taxable Value", typeof(double));
                    data.Columns.Add("CGST", typeof(double));
                    data.Columns.Add("SGST", typeof(double));
                    data.Columns.Add("IGST", typeof(double));
                    data.Columns.Add("Cess", typeof(double));
                    data.Columns.Add("Bill No");
                    data.Columns.Add("Bill Date");
                    foreach (G2ExcelData FG2data in list)
                    {
                        DataRow row1 = data.NewRow();
                        row1["Vtype"] = FG2data.VName;
                        row1["VNo"] = FG2data.VNo;
                        row1["Vdate"] = "\'" + FG2data.VDate;
                        row1["GSTIN"] = FG2data.GSTIN;
                        row1["Vendor"] = FG2data.Vendor;
                        row1["Business Type"] = FG2data.BusinessType;
                        row1["Invoice Value"] = FG2data.InvValue;
                        row1["Taxable Value"] = FG2data.TaxableValue;
                        row1["CGST"] = FG2data.CGST;
                        row1["SGST"] = FG2data.SGST;
                        row1["IGST"] = FG2data.IGST;
                        row1["Cess"] = FG2data.Cess;
                        row1["Bill No"] = FG2data.BillNo;
                        row1["Bill Date"] = FG2data.BillDate;
                        data.Rows.Add(row1);
                    }
                    data.TableName = "fgReverseCharge";
                    break;
                }
                else if (TypeofGrid == "OthersData")
                {
                    // The tax columns are replaced by a single text column, Other Type, which is
                    // filled from the product category.
                    data.Columns.Add("Vtype");
                    data.Columns.Add("VNo");
                    data.Columns.Add("Vdate");
                    data.Columns.Add("GSTIN");
                    data.Columns.Add("Vendor");
                    data.Columns.Add("Business Type");
                    data.Columns.Add("Invoice Value", typeof(double));
                    data.Columns.Add("Taxable Value", typeof(double));
                    data.Columns.Add("Other Type");
                    data.Columns.Add("Bill No");
                    data.Columns.Add("Bill Date");
                    foreach (G2ExcelData FG2data in list)
                    {
                        DataRow row1 = data.NewRow();
                        row1["Vtype"] = FG2data.VName;
                        row1["VNo"] = FG2data.VNo;
                        row1["Vdate"] = "\'" + FG2data.VDate;
                        row1["GSTIN"] = FG2data.GSTIN;
                        row1["Vendor"] = FG2data.Vendor;
                        row1["Business Type"] = FG2data.BusinessType;
                        row1["Invoice Value"] = FG2data.InvValue;
                        row1["Taxable Value"] = FG2data.TaxableValue;
                        // ProdCategory is the only field this layout reads that no other branch
                        // reads.
                        row1["Other Type"] = FG2data.ProdCategory;
                        row1["Bill No"] = FG2data.BillNo;
                        row1["Bill Date"] = FG2data.BillDate;
                        data.Rows.Add(row1);
                    }
                    data.TableName = "fgNilRatedData";
                    break;
                }
                else if (TypeofGrid == "APRCMData")
                {
                    // The advance payment layout keeps all four tax amounts but has no Bill No or
                    // Bill Date columns, so only voucher fields and amounts are copied.
                    data.Columns.Add("Vtype");
                    data.Columns.Add("VNo");
                    data.Columns.Add("Vdate");
                    data.Columns.Add("GSTIN");
                    data.Columns.Add("Vendor");
                    data.Columns.Add("Business Type");
                    data.Columns.Add("Invoice Value", typeof(double));
                    data.Columns.Add("Taxable Value", typeof(double));
                    data.Columns.Add("CGST", typeof(double));
                    data.Columns.Add("SGST", typeof(double));
                    data.Columns.Add("IGST", typeof(double));
                    data.Columns.Add("Cess", typeof(double));
                    foreach (G2ExcelData FG2data in list)
                    {
                        DataRow row1 = data.NewRow();
                        row1["Vtype"] = FG2data.VName;
                        row1["VNo"] = FG2data.VNo;
                        row1["Vdate"] = "\'" + FG2data.VDate;
                        row1["GSTIN"] = FG2data.GSTIN;
                        row1["Vendor"] = FG2data.Vendor;
                        row1["Business Type"] = FG2data.BusinessType;
                        row1["Invoice Value"] = FG2data.InvValue;
                        row1["Taxable Value"] = FG2data.TaxableValue;
                        row1["CGST"] = FG2data.CGST;
                        row1["SGST"] = FG2data.SGST;
                        row1["IGST"] = FG2data.IGST;
                        row1["Cess"] = FG2data.Cess;
                        data.Rows.Add(row1);

                    }
                    data.TableName = "fgAdvPaymentsRCMsupplies";
                    break;
                }
            }

            // For an unknown TypeofGrid this is a column-less table with an empty name. Otherwise
            // it is the named table of the chosen grid.
            return data;
        }
        /// <summary>
        /// Returns the text produced by GSTR2UploadLog for a transactions log. A null or empty log
        /// returns an empty string and makes no call.
        /// </summary>
        public string ShowErrorLog(string sLogFileName, string sTransactionsLog)
        {
            string sMistake = string.Empty;
            // Both arguments go to GSTR2UploadLog, with the transactions log first and the log
            // file name second, the reverse of this method's parameter order.
            if (!string.IsNullOrEmpty(sTransactionsLog))
            {
                //Show Log
                sMistake = GSTR2UploadLog(sTransactionsLog, sLogFileName);
            }
            // sMistake stays empty unless the upload log was processed.
            return sMistake;
        }

    }
}
