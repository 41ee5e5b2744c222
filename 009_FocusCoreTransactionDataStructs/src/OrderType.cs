using System;

namespace Focus.CoreTransaction.DataStructs
{
    [Serializable]
    public enum OrderType
    {        
        /// <summary>
        /// All is -1 so it cannot collide with a real order kind starting at 0.
        /// </summary>
        All = -1,
        Dine = 0,
        Takeaway = 1,
        Homedelivery = 2,
        DriveThrough = 3,
        PhoneOrdering = 4,
        WebOrdering = 5,
        TableOrdering = 6,
        FoodCourtOrdering = 7
    }
}
