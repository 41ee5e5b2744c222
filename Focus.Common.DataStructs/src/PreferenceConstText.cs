namespace Focus.Common.DataStructs
{
    /// <summary>
    /// Text preferences of the alert settings (iFieldId in cCore_PreferenceText).
    /// </summary>
    public enum PreferenceConstText
    {
        /// <summary>
        /// The e-mail address alerts are sent from.
        /// </summary>
        AlertFrom
    }
}
