/*
 * Criteria for loading vouchers, explicitly numbered 0 to 6 starting with bill number.
 */
namespace Focus.Pos.BusinessObjects
{
    public enum LoadVoucherByType
    {
        ByBillNo=0,
        ByMember=1,
        ByDate=2,
        ByBetweenDate=3,
        BySalesman=4,
        ByCreditNoteNumber=5,
        BySalesReturnNumber=6
    }
}
