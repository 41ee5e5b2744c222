namespace Focus.QC.DataStructs
{
    /// <summary>
    /// The screens whose extra (user-defined) fields GetTableName finds the tables of; their ids
    /// are the MRP screens' numbers, as the loads pass them (9 test definition, 11 requisition,
    /// 12 sample testing, 13 total test, 14 quantity breakup, 15 modify result; the BOM is MRP
    /// screen 2).
    /// </summary>
    public enum QCScreenId
    {
        BOM = 2,
        TestDefinition = 9,
        Requisition = 11,
        Sample = 12,
        TotalTest = 13,
        QuantityBreakup = 14,
        ModifyResults = 15
    }
}
