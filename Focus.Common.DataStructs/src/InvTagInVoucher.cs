namespace Focus.Common.DataStructs
{
    /// <summary>
    /// InvTagInVoucher: the names 028's voucher entry screen uses; no source gives their numbers: numbered in name order.
    /// </summary>
    public enum InvTagInVoucher
    {
        NO = 1,
        YES = 2,
        YES_BODY = 3,
        // 028's inward reservation: the inventory tag does not apply to the voucher (NO), or it is
        // assigned in its header (YES); a tag per row (YES_BODY) applies but is not assigned
        DoNotApply = NO,
        InvTagAssigned = YES,
        // 028's reservation popups: the tag assigned in the voucher's header (Yes, InvVch), and a
        // full tagging (Full, numbered on), which the reservation takes as Yes
        Yes = YES,
        InvVch = YES,
        Full = 4,
    }
}
