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
        FoodCourtOrdering = 7,
        // The order kinds the POS printer configuration lists: the restaurant's take-away, tables
        // and home delivery and online ordering are the kinds above; the others take the next
        // numbers (no source gives them)
        RESTOTAKEAWAY = Takeaway,
        RESTOTABLES = TableOrdering,
        RESTOHOMEDELIVERY = Homedelivery,
        ONLINEORDERING = WebOrdering,
        POSORDER = 8,
        POSBILL,
        RESTODELIVERYCOLLECTION,
        AGGREGATORS,
        ACCOUNTORDER
    }
}
