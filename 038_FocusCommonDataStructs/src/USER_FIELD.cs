namespace Focus.Common.DataStructs
{
    public enum USER_FIELD
    {
        NEXT_USER_NAME,
        AUTH_USER_NAME,
        CREATED_SIGNATURE,
        LOGIN_NAME,
        MOBILE_NO,
        PHONE_NO,
        EMAIL_ID,
        SIGNATURE,
        EMPLOYEE_ID,
        NEXT_MOBILE_NO,
        NEXT_PHONE_NO,
        NEXT_EMAIL_ID,
        NEXT_SIGNATURE,
        AUTH_MOBILE_NO,
        AUTH_PHONE_NO,
        AUTH_EMAIL_ID,
        AUTH_SIGNATURE,
        AUTH_BY,
        AUTH_REMARKS,
        MODIFIED_SIGNATURE
    }
}
