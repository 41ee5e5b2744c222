namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// The fields of the bin preferences 028's bins popup reads (PreferenceCategories.Others; the
    /// voucher precision under General): the number of decimals, the inward category and bin
    /// allocation, the picking allocation, the order bins are filled and emptied in, the expiry
    /// checks. No source gives their ids: numbered in order.
    /// </summary>
    public enum OthersPreferences
    {
        VoucherPrecision,
        HidisplayFreeSpaceQuantityInInwardVoucher1,
        InwardCategoryAllocation,
        InwardCategoryCheck,
        InwardCategoryAllocationCheck,
        PickingAllocation,
        BinsgriddisplayExpirydateinoutwardvoucher14,
        InwardBinAllocation,
        InwardBatchWise,
        PalceItemInward,
        PlaceItemInwardLoadedBinFirst,
        PlaceItemOutwardFreeSpaceFirst,
        OutwardExpiryDateIssueCheck,
        PalceItemOutward,
        PlaceItemOutwardExpiryDate,
        PlaceItemOutwardManufacturingDate,
        EnableOutwardExpiryDateValidation,
        MultipleAttributeAndDescrInDiffBins,
        UnitCheck
    }
}
