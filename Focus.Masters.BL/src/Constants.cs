namespace Focus.Masters
{
    /// <summary>
    /// Constants of the masters' business logic (in Focus.Masters: under Focus.Masters.BL it would
    /// clash with 041's Focus.TranSettings.DataStructs.Constants in 030's files, which import both).
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// The link types of customisation items (cCore_ExternalModule.iLinkType): a form's fields
        /// and views take 10 (FormsCustomization.UpdateField and UpdateFormInfo save them so).
        /// </summary>
        public enum ModuleType
        {
            FormFields = 10
        }
    }
}
