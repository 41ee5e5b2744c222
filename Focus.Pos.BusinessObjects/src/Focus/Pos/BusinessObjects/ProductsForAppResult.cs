/*
 * Products returned to the app, with a MaxRecordCount value and error text.
 */
#region Namespaces
using System.Collections.Generic;
using Focus.Common.DataStructs;
#endregion

namespace Focus.Pos.BusinessObjects
{
    public class ProductsForAppResult
    {
        public List<Product> Products { get; set; }
        public int MaxRecordCount { get; set; }
        public string ErrorMsg { get; set; }
    }
}
