/*
 * Serializable short-backed order types; All is -1 and the channels run 0 to 7, so the default is
 * Dine.
 */
using System;

namespace Focus.Pos.BusinessObjects
{
    [Serializable]
    public enum POSOrderType : short
    {
        All=-1,
        Dine = 0,
        TakeAway = 1,
        HomeDelivery = 2,
        DriveThrough = 3,
        PhoneOrdering = 4,
        WebOrdering = 5,
        TableOrdering = 6,
        FoodCourtOrdering = 7
    }
}
