using System;

namespace Focus.Common.DataStructs
{
    /// <summary>
    /// Which of a user's voucher favourites is saved.
    /// </summary>
    public enum UserFavoriteType
    {
        View,
        Layout,
        BarcodeLayout,
        SmsTemplate,
        IsDraftMode
    }
}
