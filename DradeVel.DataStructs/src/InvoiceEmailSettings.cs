/*
 * Holds an int category, field id and value as one setting.
 */
namespace DradeVel.DataStructs
{
    public class InvoiceEmailSettings
    {
        public int iCategory { get; set; }
        public int iFieldId { get; set; }
        public int iValue { get; set; }
    }
}
