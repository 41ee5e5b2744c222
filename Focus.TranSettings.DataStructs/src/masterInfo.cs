namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// A master type's names as the settings cache (_master) keeps them: table name, caption and
    /// the module whose views (vr{module}_{name}) hold it.
    /// </summary>
    public class masterInfo
    {
        public string masterName { get; set; }

        public string masterCaption { get; set; }

        public string moduleName { get; set; }
    }
}
