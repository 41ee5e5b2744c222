namespace Focus.CoreMasters.DataStructs
{
    /// <summary>
    /// The voucher fields a link matches on (LinkFields.FieldId): the account, the item (field
    /// 23, as the masters' link migration writes it) and the eight tags, numbered on from it.
    /// </summary>
    public enum LinkFieldsValues
    {
        Account = 1,
        Product = 23,
        Tag1,
        Tag2,
        Tag3,
        Tag4,
        Tag5,
        Tag6,
        Tag7,
        Tag8
    }
}
