/*
 * Kinds of print detail, from DirectPrintResPos at 0 to PDF at 4.
 */
namespace Focus.Pos.BusinessObjects
{
    public enum PrintDetailsType
    { 
        DirectPrintResPos,
        PrintData,
        POSPrinterDetails,
        POSSocketInput,
        PDF
    }
}
