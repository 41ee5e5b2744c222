namespace Focus.Common.DataStructs
{
    /// <summary>
    /// Ids of the user fields of a print template, in bands: 0-5 the current user, 10-14 the next
    /// authoriser, 20-26 the authorising user, 30-31 creator and modifier
    /// (TransactionPrintCommon.GetUserSpecificFields).
    /// </summary>
    public enum USER_FIELD
    {
        LOGIN_NAME = 0,
        MOBILE_NO = 1,
        PHONE_NO = 2,
        EMAIL_ID = 3,
        SIGNATURE = 4,
        EMPLOYEE_ID = 5,
        NEXT_USER_NAME = 10,
        NEXT_MOBILE_NO = 11,
        NEXT_PHONE_NO = 12,
        NEXT_EMAIL_ID = 13,
        NEXT_SIGNATURE = 14,
        AUTH_USER_NAME = 20,
        AUTH_MOBILE_NO = 21,
        AUTH_PHONE_NO = 22,
        AUTH_EMAIL_ID = 23,
        AUTH_SIGNATURE = 24,
        AUTH_BY = 25,
        AUTH_REMARKS = 26,
        CREATED_SIGNATURE = 30,
        MODIFIED_SIGNATURE = 31
    }
}
