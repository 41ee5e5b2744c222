namespace Focus.Common.DataStructs
{
    /// <summary>
    /// Fields of the SMS/OTP preferences (FPreferenceCategory.SMSOTP).
    /// </summary>
    public enum FOTPPreferences
    {
        /// <summary>
        /// The SMS gateway's URL the one-time passwords are sent through.
        /// </summary>
        OTPUrl
    }
}
