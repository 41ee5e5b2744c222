namespace Focus.Common.DataStructs
{
    public enum ReportRowType
    {
    }
}
