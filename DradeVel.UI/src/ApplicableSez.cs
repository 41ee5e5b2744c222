namespace DradeVel.UI
{
    /// <summary>
    /// The places and natures ClsDradeVel's e-way bill checks compare: the other country's state code 96 (as 013's e-invoice sets it) and the other territory's 97; no source gives the SEZ unit and deemed export natures of document: numbered on after them.
    /// </summary>
    public enum ApplicableSez
    {
        OTHERCOUNTRY = 96,
        OTHERTERRITORY = 97,
        SEZUNIT = 98,
        DEEMEDEXPORT = 99
    }
}
