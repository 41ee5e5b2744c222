using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using DradeVel.DataStructs;

namespace DradeVel.UI
{
    /// <summary>
    /// The GSTR-2 Excel/CSV/JSON window's summary panel (wndGSTR2ExcelCSVJSON.populateControls):
    /// an expander, titled HeaderText, listing each mapped field (its parameter, the program's
    /// field and table, and the sections whose vouchers map it), then the bill and bill-of-entry
    /// fields apart.
    /// </summary>
    public class D2ExpanderForSummary : Expander
    {
        public D2ExpanderForSummary(List<GSTFieldsMapping> lstFields, List<GSTFieldsMapping> lstBillFields, List<VoucherMapping> lstVouchers)
        {
            IsExpanded = true;
            StackPanel sp = new StackPanel();
            sp.Children.Add(Rows(lstFields.Where(x => !lstBillFields.Contains(x)), lstVouchers));
            if (lstBillFields.Count > 0)
            {
                sp.Children.Add(new Label { Content = "Bill / Bill of Entry" });
                sp.Children.Add(Rows(lstBillFields, lstVouchers));
            }
            Content = sp;
        }

        public string HeaderText
        {
            get { return Header as string; }
            set { Header = value; }
        }

        private static DataGrid Rows(IEnumerable<GSTFieldsMapping> lstFields, List<VoucherMapping> lstVouchers)
        {
            return new DataGrid
            {
                IsReadOnly = true,
                AutoGenerateColumns = true,
                ItemsSource = lstFields.Select(f => new
                {
                    Parameter = f.sParameterName,
                    Field = string.IsNullOrEmpty(f.sFocusFieldCaption) ? f.sFocusFieldName : f.sFocusFieldCaption,
                    Table = f.sTableName,
                    Sections = string.Join(", ", lstVouchers.Where(v => v.GSTFieldsMap != null && v.GSTFieldsMap.Any(m => m.sFocusFieldName == f.sFocusFieldName && m.sColumn == f.sColumn && m.sTableName == f.sTableName)).Select(v => v.sSectionName).Distinct())
                }).ToList()
            };
        }
    }
}
