/*
 * A serializable, flat record with no logic, filled property by property.
 */
using System;
using Focus.Common.DataStructs;

namespace Focus.Transactions.DataStructs
{
	[Serializable]
    public class PaymentTermForReport
	{
        public string Code { get; set; }
        public string Description { get; set; }
        public string Account { get; set; }
        public string AccountCode { get; set; }
        public string AccountAlias { get; set; }
        /// <summary>
        /// Due and discount dates are strings, so they must be formatted before being set.
        /// </summary>
        public string DueDate { get; set; }
        public string DiscountDate { get; set; }
        /// <summary>
        /// The three date and percentage pairs (unsuffixed, 1 and 2) are not linked or
        /// range-checked.
        /// </summary>
        public double DiscountPercentage { get; set; }
        public string DiscountDate1 { get; set; }
        public double DiscountPercentage1 { get; set; }
        public string DiscountDate2 { get; set; }
        public double DiscountPercentage2 { get; set; }        
	}

	
}
