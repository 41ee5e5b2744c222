namespace DradeVel.DataStructs
{
    /// <summary>
    /// The account master's type of taxpayers (TypeofTaxpayers) that the GSTR-2B checks name, with
    /// the numbers of the field's option list (0 Normal, 3 Non-Res, 8 SEZ Unit, 9 UIN Holder,
    /// 13 Unregistered, as the preferences create the field): a registered vendor, a non-resident
    /// supplier of online services (OIDAR), an SEZ unit, a UN body/embassy receiver (UIN holder)
    /// and an unregistered person.
    /// </summary>
    public enum TypeofTaxpayer
    {
        Registered = 0,
        OIDAR = 3,
        SEZ = 8,
        UADReceiver = 9,
        URP = 13
    }
}
