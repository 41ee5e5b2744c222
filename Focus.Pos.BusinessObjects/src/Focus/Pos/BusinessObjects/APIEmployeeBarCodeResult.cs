/*
 * Result of an employee barcode lookup: an error message or the matched employee.
 */
using Focus.Common.DataStructs;

namespace Focus.Pos.BusinessObjects
{
    public class APIEmployeeBarCodeResult
    {
        public string ErrorMessage { get; set; }
        public EmployeeRecord Employee { get; set; }
        
    }
}
