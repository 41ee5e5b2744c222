/*
 * Period over which an employee discount limit applies; EachBill holds zero.
 */
namespace Focus.Pos.BusinessObjects
{
    public enum EmployeeDiscountRestrictionType
    {
        EachBill, ForthePeriod, EachDay
    }
}
