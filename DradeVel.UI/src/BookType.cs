namespace DradeVel.UI
{
    /// <summary>
    /// The company's tag a tag master is (the Tag BL_General.GetFAInventoryTagMasters gives: the tag preference's field, 0 the accounting (FA) tag, 1 the inventory tag).
    /// </summary>
    public enum BookType
    {
        FA = 0,
        Inventory = 1
    }
}
