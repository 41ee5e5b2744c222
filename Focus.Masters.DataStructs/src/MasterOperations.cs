namespace Focus.Masters.DataStructs
{
    /// <summary>
    /// The link kinds the master customisation stores with rules, external modules and captions
    /// (iLinkType / iLinkTypeId), as its queries write them: a master is 1 in the "view" place and
    /// 0 in the field place, a field 2, a field of the master's view 3 (cCore_MasterLanguage also
    /// keeps field captions under 2, view-field captions under 3 and tab captions under 4).
    /// </summary>
    public static class MasterOperations
    {
        public static class ExternalModuleLinkTypes
        {
            public const int FIELD = 2;
        }

        public static class ExternalModuleLinkSource
        {
            public const int MASTERFORM = 3;
        }

        public static class RuleLinkType
        {
            public const int FIELD = 2;
        }

        public static class RuleSource
        {
            public const int MASTERFORM = 3;
        }

        public static class LanguageLinkType
        {
            public const int FIELDS = 2;
        }
    }
}
