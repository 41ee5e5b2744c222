namespace Focus.TranSettings.DataStructs
{
    public enum InfoType
    {
        // the voucher entry screen's names; no source gives their numbers: numbered on
        SIP_IMG = 0,
        SIP_LNK = 1,
        SIP_RPT = 2,
        SIP_RPT_CHART = 3,
        SIP_RPT_GRAPH = 4,
        SIP_RPT_LIST = 5,
        SIP_RPT_LIST_CHART = 6,
    }
}
