namespace Focus.Transactions.DataStructs
{
    /// <summary>
    /// A bin's kind (BinsDetails.Type, muCore_Bins.iType): a cuboidal bin holds no more than its
    /// capacity (028's bins popup clamps its load). No source gives the number: 1, the type the
    /// WMS bin view lists.
    /// </summary>
    public enum BinsTypes
    {
        Cuboidal = 1
    }
}
