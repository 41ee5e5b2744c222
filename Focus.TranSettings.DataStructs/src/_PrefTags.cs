namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// _PrefTags: the tags 028's voucher entry screen reads a row's value of; the allocation tag is
    /// the tag id the screen passes for it elsewhere (1006, as the batch popup's allocation tag).
    /// </summary>
    public enum _PrefTags
    {
        AllocationTAG = 1006,
    }
}
