namespace NorvaRa.Controllers
{
    /// <summary>
    /// The follow-up actions on an e-way bill that the e-way bill page posts as iAPI (-1 asks for
    /// the bill itself): 0 vehicle update (Part-B), 1 cancel, 2 reject, 3 transporter change,
    /// 4 validity extension, as GSTTriggersController.EWayBillJson names their files.
    /// </summary>
    public enum EWayBillAPIs
    {
        VEHEWB = 0,
        CANEWB = 1,
        REJEWB = 2,
        UPDATETRANSPORTER = 3,
        EXTENDVALIDITY = 4
    }
}
