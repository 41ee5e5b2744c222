using Focus.Common.DataStructs;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace Focus.Security.BL
{
    /// <summary>
    /// The state the user operations share within one Users object.
    /// </summary>
    public partial class Users
    {
        /// <summary>
        /// The company database a login works on.
        /// </summary>
        private Database dbWrapper;

        /// <summary>
        /// The company's calendar; read from the company when it is first needed.
        /// </summary>
        private CalendarType m_objCalType = CalendarType.UnSpecified;

        /// <summary>
        /// Minutes a one-time password stays valid (the user's iOTPExpiry, 2 when not set).
        /// </summary>
        private int m_iOTPExpiryTime;

        /// <summary>
        /// Whether the import steps are logged (to strFileName).
        /// </summary>
        private bool bWriteLog = FConvert.ContainsLog();

        private string strFileName = "SecurityImport.Log";

        /// <summary>
        /// The message of the last error a user operation caught.
        /// </summary>
        private string m_strCatchError;

        /// <summary>
        /// Set when the login is by e-mail id (LoginFromEMail): the login then looks the user up
        /// by e-mail.
        /// </summary>
        private bool m_bEMail;

        /// <summary>
        /// The domain of the last login, logged again when its one-time password is checked.
        /// </summary>
        private string m_strDomain;
    }
}
