/*
 * Which front end calls the POS (retail or restaurant, plain, web or app), valued 0 to 5 by
 * position.
 */
using System;

namespace Focus.Pos.BusinessObjects
{
    [Serializable]
    public enum PosCalling
    { 
        Retail, 
        Restaurant, 
        RetailWeb,
        RestaurantWeb,
        RetailApp,
        RestaurantApp
    }
}
