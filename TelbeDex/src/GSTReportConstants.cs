/*
 * Exposes one process-wide static flag, false until some caller sets it.
 */
namespace TelbeDex
{
    public class GSTReportConstants
    {
        public static bool InvoiceRoundOff;

        public GSTReportConstants()
        { }
    }
}
