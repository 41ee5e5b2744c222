namespace Focus.Common.DataStructs
{
    /// <summary>
    /// VoucherExternalModuleEvents: the names 028's voucher entry screen uses; no source gives their numbers: numbered in name order.
    /// </summary>
    public enum VoucherExternalModuleEvents
    {
        BeforeDeleting = 1,
        External_10_ID = 2,
        External_11_ID = 3,
        External_12_ID = 4,
        External_1_ID = 5,
        External_2_ID = 6,
        External_3_ID = 7,
        External_4_ID = 8,
        External_5_ID = 9,
        External_6_ID = 10,
        External_7_ID = 11,
        External_8_ID = 12,
        External_9_ID = 13,
        OnClickingInternalButton = 14,
        Print_LablePrint = 15,
    }
}
