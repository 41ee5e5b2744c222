using Focus.CoreTransaction.DataStructs;

namespace Focus.CoreTransaction.UI
{
    /// <summary>
    /// The day end opened by another screen has posted: whether it was saved, and the day-end
    /// summary it saved.
    /// </summary>
    public delegate void ExternalEODCall(bool bSaved, EOD objEOD);
}
