namespace Focus.Common.DataStructs
{
    /// <summary>
    /// Fields of the ProngHorn preference category: whether the socket server is used and which
    /// of its caches are on. The stored numbers are not in the source; numbered in order.
    /// </summary>
    public enum ProngHornPreferenceField
    {
        EnableSocket,
        EnableBatch,
        EnableLink,
        EnableMaster,
        EnablePreferences,
        EnablePriceBook,
        EnableReservation,
        EnableStock,
        EnableVouchWizard
    }
}
