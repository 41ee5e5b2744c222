using System;

namespace Focus.Common.DataStructs
{
    /// <summary>
    /// A line of an imported bank statement (010's wndBRSImport, read from a sheet, XML or ODBC
    /// source): its tick, date (as an int date and as the text read), cheque number, amount
    /// (debit and credit where the statement keeps them apart) and type; the lines no voucher
    /// matches go to the missing entries (wndMissingEntries).
    /// </summary>
    [Serializable]
    public class BankData
    {
        public bool IsSelected { get; set; }

        public int Date { get; set; }

        public string strDate { get; set; }

        public string ChequeNo { get; set; }

        public decimal Amount { get; set; }

        public decimal DebitAmount { get; set; }

        public decimal CreditAmount { get; set; }

        public string Type { get; set; }
    }
}
