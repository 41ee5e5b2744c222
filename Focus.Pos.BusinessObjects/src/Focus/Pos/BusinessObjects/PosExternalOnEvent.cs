/*
 * Names the moments in POS work that external code is tied to: before or after a voucher save,
 * after day end, a sales return save or logout, around scheme calling, on card payment, for bill,
 * reprint, return and day end printing, as a main screen button, and before bill settlement. Each
 * member has a short value from 0 to 13 with no gaps and its own Description text.
 */
using System.ComponentModel;

namespace Focus.Pos.BusinessObjects
{
    public enum PosExternalOnEvent : short
    {
        [Description("Before Voucher Save")]
        BeforeVoucherSave = 0,
        [Description("After Voucher Save")]
        AfterVoucherSave = 1,
        [Description("After Day End")]
        AfterDayEnd = 2,
        [Description("After Sales Return Save")]
        AfterSalesReturnSave = 3,
        [Description("After Logout")]
        AfterLogout = 4,
        [Description("Before Calling Schemes")]
        BeforeCallingSchemes = 5,
        [Description("After Calling Schemes")]
        AfterCallingSchemes = 6,
        [Description("When Credit/Debit Card Pay")]
        WhenCreditDebitCardPay = 7,
        [Description("For Printing Bill")]
        ForPrintingBill = 8,
        [Description("For Reprint Bill")]
        ForRePrintingBill = 9,
        [Description("For Printing Sales Return")]
        ForPrintingSalesReturn = 10,
        [Description("As a Shortcut Button on Main Screen")]
        AsShortcutButtonOnMainScreen = 11,
        [Description("For Day End Printing")]
        ForDayEndPrinting = 12,
        [Description("Before Bill Settlement")]
        BeforeBillSettlement = 13
    }
}
