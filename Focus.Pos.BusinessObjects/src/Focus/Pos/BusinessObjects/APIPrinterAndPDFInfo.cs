/*
 * Holds a PDF file, the default printer and a transaction status.
 */
namespace Focus.Pos.BusinessObjects
{
    public class APIPrinterAndPDFInfo
    {
        public string PDFFile { get; set; }
        public string DefaultPrinter { get; set; }
        public string TransactionStatus { get; set; }
    }
}
