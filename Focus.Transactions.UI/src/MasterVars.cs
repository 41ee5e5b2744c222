/*
 * Carries one Value of any type for Var, keyed by master type, master id and row id.
 */
namespace Focus.Transactions.UI
{
    public class MasterVars
    {
        public int MasterTypeId { get; set; }
        public int MasterId { get; set; }
        public int RowId { get; set; }
        public string Var { get; set; }
        public object Value { get; set; }
    }
}
