namespace Focus.Common.DataStructs
{
    /// <summary>
    /// An external module attached to a voucher field, as the Pronghorn cache hands it out.
    /// </summary>
    public class ExternalModulesRec
    {
        public int OnEvent { get; set; }
        public string ButtonCaption { get; set; }
        public int ModuleType { get; set; }
        public string ModuleName { get; set; }
        public string ClassName { get; set; }
        public string FunctionName { get; set; }
        public int CallingOrder { get; set; }
        public int AvailableIn { get; set; }
        public bool ExecuteOnServer { get; set; }
    }
}
