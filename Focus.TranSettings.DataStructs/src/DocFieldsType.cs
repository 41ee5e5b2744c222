using System;

namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// Which of a voucher's fields are asked for (VoucherWiz.GetDocFieldsInernal). Values nothing
    /// gives are numbered in order.
    /// </summary>
    public enum DocFieldsType
    {
        ALL,
        DTypeAdd,
        DTypeBodyGrid,
        DTypeSession,
        Layout,
        Report,
        dashboard,
        filter,
        registration_and_report
    }
}
