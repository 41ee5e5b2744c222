using System;

namespace Focus.Printing.Reports
{
    /// <summary>
    /// The report levels a voucher field is offered at, as flags in the high byte of its field id
    /// (VWVoucherFields.iFieldId): the four bits 0x01000000–0x08000000 that 010's grid
    /// customisation also tests. No source names which bit is which level: in order.
    /// </summary>
    [Flags]
    public enum ReportRefLevel
    {
        Level1 = 0x01000000,
        Level2 = 0x02000000,
        Level3 = 0x04000000,
        LabelLevel = 0x08000000
    }
}
