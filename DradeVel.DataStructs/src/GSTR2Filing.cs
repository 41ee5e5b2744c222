using System.Data.SqlClient;

namespace DradeVel.DataStructs
{
    /// <summary>
    /// What BLGSTR2B's GSTR-2 filing reads (FillInvoices, FillB2BInvoices, GetGSTVouchers): the open
    /// connection, the section and paging (Param: section name, offset, first row, rows per file),
    /// the folder the JSON files go to, the period (yyyy-MM-dd texts), the branches and the
    /// voucher types left out.
    /// </summary>
    public class GSTR2Filing
    {
        public SqlConnection Conn { get; set; }
        public string[] Param { get; set; }
        public string Path { get; set; }
        public string FromDate { get; set; }
        public string ToDate { get; set; }
        public int[] Branch { get; set; }
        public GSTR2FilingVoucherTypes Products { get; set; }
    }
}
