namespace Focus.TranSettings.DataStructs
{
    /// <summary>
    /// Body voucher fields or screen fields: the link types of their external modules and incremental
    /// series (ModuleLinksType: screen field 6, layout field 7), as the wizard's queries write them.
    /// </summary>
    public enum VCFIELDTYPE
    {
        SCREENFIELDS = 6,
        VOUCHERFIELDS = 7
    }
}
