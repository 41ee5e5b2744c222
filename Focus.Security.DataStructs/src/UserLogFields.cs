namespace Focus.Security.DataStructs
{
    /// <summary>
    /// The user fields whose changes the user audit logs (iFieldId of tSec_Users_LogDetails).
    /// </summary>
    public enum UserLogFields
    {
        USER = 1,
        ROLE = 2,
        POLICY = 3,
        PASSWORD = 4,
        FULLNAME = 5,
        ABBREV = 6,
        SECQUES = 7,
        SECANS = 8,
        DOMUSER = 9,
        USERVAL0 = 10,
        USERVAL1 = 11,
        USERVAL2 = 12,
        USERVAL3 = 13,
        USERVAL4 = 14,
        EMAIL = 15,
        EMAILPASSWORD = 16,
        PHONE = 17,
        MOBILE = 18,
        LANGUAGE = 19,
        ALTLANGUAGE = 20,
        /// <summary>
        /// The image fields keep the ids the audit shows for image rows (48 user image, 49 signature).
        /// </summary>
        USERIMAGE = 48,
        SIGNIMAGE = 49,
        LINKTYPE = 50,
        TIMEZONE = 51,
        ACCTDISABLED = 52,
        NOTLOCKED = 53,
        MULTILOGIN = 54,
        EMAILNOTIFY = 55,
        EMAILLOGINSUCCESS = 56,
        EMAILLOGINFAILURE = 57,
        CRMROLE = 58,
        RSTRSTARTDT = 59,
        RSTRENDDT = 60,
        RSTRSTARTTM = 61,
        RSTRENDTM = 62,
        RSTSTARTTM = 63,
        RSTENDTM = 64,
        RSTWEEK = 65
    }
}
