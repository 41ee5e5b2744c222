namespace DradeVel.UI
{
    /// <summary>
    /// An e-way bill's sub supply type as the voucher's SubType field stores it (013's BLPreferences.EWayBillFieldsCreation lists it: 0 Supply … 11 Exhibition or Fairs).
    /// </summary>
    public enum EWBSubtype
    {
        Supply = 0,
        Import = 1,
        Export = 2,
        Job_Work = 3,
        For_Own_Use = 4,
        Job_Work_Returns = 5,
        Sales_Return = 6,
        Others = 7,
        SKD_CKD_Lots = 8,
        Line_Sales = 9,
        Recipient_Not_Known = 10,
        Exhibition_Orfairs = 11
    }
}
