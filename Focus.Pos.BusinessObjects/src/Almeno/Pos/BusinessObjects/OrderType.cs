/*
 * Order channels with display captions; None is -1, so the zero default is DineIn, not None.
 */
using System.ComponentModel;

namespace Focus.Pos.BusinessObjects
{
    public enum OrderType
    {
        None = -1,
        [Description("Dine In")]
        DineIn = 0,
        [Description("Take Away")]
        TakeAway = 1,
        [Description("Home Delivery")]
        HomeDelivery = 2,
        [Description("Drive Through")]
        DriveThrough = 3,
        [Description("Phone Ordering")]
        PhoneOrdering = 4, 
        [Description("Web Ordering")]
        WebOrdering = 5,
        [Description("Table Ordering")]
        TableOrdering = 6,
        [Description("Food Court")]
        FoodCourt = 7,
        /// <summary>
        /// Values 0 to 7 match POSOrderType from Dine onward; AllOrders, PreOrder and Dynamic (8 to
        /// 10) have no counterpart there.
        /// </summary>
        [Description("All Orders")]
        AllOrders = 8,
        [Description("Pre Order")]
        PreOrder = 9,
        Dynamic=10
    }
}
