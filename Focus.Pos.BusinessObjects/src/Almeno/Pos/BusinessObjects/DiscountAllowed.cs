/*
 * Byte-backed choice of who may get a discount, with captions in Description attributes;
 * SalesmanAndWaiter holds zero.
 */
using System.ComponentModel;

namespace Focus.Pos.BusinessObjects
{
    public enum DiscountAllowed:byte
    {
        [Description("Salesman(Retail) Waiter(RMS)")]
        SalesmanAndWaiter,
        [Description("Employee(Scheme) as Customer")]
        EmployeeAsCustomer
    }
}
