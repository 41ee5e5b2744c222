namespace Focus.Common.DataStructs
{
    /// <summary>
    /// Texts the voucher forms recognise in their settings.
    /// </summary>
    public static class FormConstants
    {
        /// <summary>
        /// The ending of a dependency master's name that names a multiple-master list (its masters
        /// are fetched as a list, as the account dependencies ending in "__" are).
        /// </summary>
        public const string MULTIPLEMASTERSLTEXT = "__";
    }
}
