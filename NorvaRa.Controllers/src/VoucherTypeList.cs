namespace NorvaRa.Controllers
{
    /// <summary>
    /// The kinds of voucher an e-way bill row carries (EWayBillExcelJSON.iTypeOfVoucher, as
    /// BLPreferences' e-way bill query sets it from the voucher type's class): 1 sales, 2 purchase,
    /// 3 the 1792 class, 4 the 6400 class (the places the e-way bill page takes for them are those
    /// 015's popup takes for its types 3 and 4).
    /// </summary>
    public enum VoucherTypeList
    {
        Sales = 1,
        Purchase = 2,
        EWaybill = 3,
        JobWorkOutChallan = 4
    }
}
