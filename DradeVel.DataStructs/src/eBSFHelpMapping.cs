namespace DradeVel.DataStructs
{
    /// <summary>
    /// The placement of a mapped GST field (iHBSFM) as the GSTR-3B queries name it: 3 a body line field, 4 a footer field (016's triggers compare the same numbers).
    /// </summary>
    public enum eBSFHelpMapping
    {
        Constant = 3,
        UserDefined = 4
    }
}
