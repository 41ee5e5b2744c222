namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// Miscellaneous: the options of a voucher's miscellaneous settings 028's voucher entry screen
    /// tests (RulesOptions: when a voucher's rules run, the bits of Misc.RuleOption); no source
    /// gives them: bits in name order.
    /// </summary>
    public static class Miscellaneous
    {
        [System.Flags]
        public enum RulesOptions : byte
        {
            RunLoadingSet = 0x01,
            RunWhenCalledByExternalModule = 0x02,
            RunWhenLoadingLinkedEntry = 0x04
        }
    }
}
