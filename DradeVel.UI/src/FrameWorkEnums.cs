namespace DradeVel.UI
{
    /// <summary>
    /// The background checks the access point's taxpayer check is told of (CheckTaxpayer.iCheckEnable);
    /// no source gives them: numbered in order.
    /// </summary>
    public static class FrameWorkEnums
    {
        public enum BackgroundTask
        {
            BackgroundTaskSalesInvEdit = 0
        }
    }
}
