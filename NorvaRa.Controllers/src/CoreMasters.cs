namespace NorvaRa.Controllers
{
    /// <summary>
    /// The core masters' types (iMasterTypeId) that the GST pages look up: the sub-ledger is master
    /// type 50, as the other pages ask ClsTriggersW.GetMasterName for it.
    /// </summary>
    public enum CoreMasters
    {
        SUBLEDGER = 50
    }
}
