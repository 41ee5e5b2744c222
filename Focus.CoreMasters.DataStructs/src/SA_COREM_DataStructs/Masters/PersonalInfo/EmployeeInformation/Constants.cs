namespace Focus.CoreMasters.DataStructs.SA_COREM_DataStructs.Masters.PersonalInfo.EmployeeInformation
{
    /// <summary>
    /// The marks an extra field's id carries (tested with &amp;, 028's ucHirePurchaseCtrl): a
    /// personal-information field, whose label shows its caption, and a field no one may edit.
    /// No source gives their bits: free bits above the voucher field ids' marks.
    /// </summary>
    public static class Constants
    {
        public const int PERSONALINFO = 0x400000;
        public const int NONEDITABLE = 0x800000;
    }
}
