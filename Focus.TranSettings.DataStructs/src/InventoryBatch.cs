namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// Preference field ids of the batch category (cCore_PreferenceVal.iFieldId); no source gives the numbers, numbered in order.
    /// </summary>
    public enum InventoryBatch
    {
        ExpiredInventories,
        EnableBatch,
        CaptureExpDate,
        CaptureMfgDate,
        ShowBatchRate,
        BatchRateCaption1,
        BatchRateCaption2,
        /// <summary>008's day-end names the batch setting so.</summary>
        EnableBatchNo = EnableBatch
    }
}
