using System;

namespace Focus.Common.DataStructs
{
    /// <summary>
    /// Where a tag (master) field shows, tested as bits of a voucher field id. No source gives the
    /// bits: they are placed here in order.
    /// </summary>
    [Flags]
    public enum TagOptions
    {
        DisplayInTransaction = 0x1,
        DisplayInReport = 0x2
    }
}
