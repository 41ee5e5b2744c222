namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// Additional properties of a company (preference types and natures).
    /// </summary>
    public static class AddProperties
    {
        public enum Types
        {
            PROJECTCOMPANIES
        }

        public enum Natures
        {
            PROJECTCOMPANY,
            PROJECTLEVELMASTERTYPES
        }
    }
}
