namespace Focus.Common.DataStructs
{
    /// <summary>
    /// The POS sale's own fields a posting line is tagged by (an IdNamePair's ID in
    /// TransBody.Tags, with the outlet or counter id as its Tag); a tag preference that names
    /// the outlet field makes the outlet the posting's tag (010's day end). Numbered from 1; no
    /// source gives them.
    /// </summary>
    public enum SaleFields
    {
        Outlet = 1,
        Counter = 2
    }
}
