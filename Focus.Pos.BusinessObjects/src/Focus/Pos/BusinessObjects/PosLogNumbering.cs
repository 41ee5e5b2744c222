/*
 * Kinds of POS log, from PosErrorLog at 0 to ItemQueryAndResponseLog at 6.
 */
namespace Focus.Pos.BusinessObjects
{
    public enum PosLogNumbering
    {
        PosErrorLog,
        PosQueryLog,
        RMSPrintLog,
        RmsPrintingInputLog,
        DayInEndLog,
        DetailedStepLog,
        ItemQueryAndResponseLog
    }
}
