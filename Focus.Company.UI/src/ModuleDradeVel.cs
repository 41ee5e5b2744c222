namespace Focus.Common
{
    /// <summary>
    /// The organisation a GSTR-1 upload's exempt totals are computed for (015's grdMainGSTR1.SaveJson
    /// compares the screen's OrgID with G2BD). No source gives its members' values: G2BD, the one
    /// member named, is numbered first (0).
    /// </summary>
    public enum ModuleDradeVel
    {
        G2BD
    }
}
