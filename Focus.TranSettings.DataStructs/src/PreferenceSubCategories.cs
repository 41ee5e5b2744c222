namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// Preferences within a category, by id (the id sent with the category).
    /// </summary>
    public enum PreferenceSubCategories
    {
        /// <summary>
        /// Mobile POS: outlet and counter are assigned by the machine's unique id (MAC address).
        /// </summary>
        AssignUserUnqueID
    }
}
