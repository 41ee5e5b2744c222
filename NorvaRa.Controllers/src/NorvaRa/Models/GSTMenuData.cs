namespace NorvaRa.Models
{
    /// <summary>
    /// The screens of the new GST returns (the `screen` the returns pages are opened with):
    /// 1–3 the normal return and its annexures, 4–6 Sugam's, 7–9 Sahaj's (the return, ANX-1 with
    /// the B2C and reverse-charge tables of BLGeneralW.BindTableName(8), ANX-2 with screen 9's
    /// inward B2B table), 10 PMT-08. Only Sahaj's screens are named by the code.
    /// </summary>
    public enum GSTMenuData
    {
        SahajReturn2 = 7,
        SahajAnnexure1 = 8,
        SahajAnnexure2 = 9
    }
}
