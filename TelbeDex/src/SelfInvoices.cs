/*
 * Holds one invoice line as a mutable record: reference and adjustment voucher fields, a rate and
 * an amount for each tax head, quantity and gross, and return-format fields such as flag, chksum,
 * elg, sply_ty, Action and Filing. Unlike B2BISDInvoices, it keeps a rate beside each head's
 * amount and has a single ValidRate flag instead of a Valid* companion for most values.
 */
using System;

namespace TelbeDex
{
	public class SelfInvoices
	{
                public int PurType { get; set; }
                /// <summary>
                /// The reference voucher type is an int, and its name is kept separately in
                /// RefAdjVName; the two are not kept in step.
                /// </summary>
                public int RefAdjVType { get; set; }
                public string RefAdjVName { get; set; }
                public string VName { get; set; }
                public int VType { get; set; }
                public string InvNo { get; set; }
                /// <summary>
                /// Formatted
                /// </summary>
                public string InvDate { get; set; }
                public string CustomerVendor { get; set; }
                /// <summary>
                /// AdjInvVt is a string, while VType and RefAdjVType are ints.
                /// </summary>
                public string AdjInvVt { get; set; }
                public string AdjInvNo { get; set; }
                public double InvValue { get; set; }
                public string ProdCategory { get; set; }
                public string EComProduct { get; set; }
                /// <summary>
                /// STK Items or Non STK Items only and If it is NOS then consider it as 'OTH'
                /// </summary>
                public string ProdType { get; set; }
                public string FUnits { get; set; }
                public string Units { get; set; }
                public string ReverseCharge { get; set; }
                public string GSTIN { get; set; }
                public double CGSTRate { get; set; }
                public double CGSTAmount { get; set; }
                public double SGSTRate { get; set; }
                public double SGSTAmount { get; set; }
                public double IGSTRate { get; set; }
                public double IGSTAmount { get; set; }
                public double Cess { get; set; }
                /// <summary>
                /// Rate is independent of the per-head rates: a line with CGSTRate 9 and SGSTRate 9
                /// does not get Rate 18 from this type, so whoever fills it must set Rate
                /// explicitly.
                /// </summary>
                public double Rate { get; set; }
                public int ValidRate { get; set; }
                public double TaxableValue { get; set; }
                public double Quantity { get; set; }
                public double Gross { get; set; }
                public string BillNo { get; set; }
                public string BillDate { get; set; }
                public string VNo { get; set; }
                public string BusinessType { get; set; }
                /// <summary>
                /// Consider it as C or P depending on Sales OR Purchase
                /// </summary>
                public string flag { get; set; }
                public string chksum { get; set; }
                public string TypeofPurchase { get; set; }
                /// <summary>
                /// Consider it as 'ip','is','no'
                /// </summary>
                public string elg { get; set; }
                /// <summary>
                /// Consider it as 'ISD'
                /// </summary>
                public string sply_ty { get; set; }
                public string SupplyType { get; set; }
                public string PlaceofSupply { get; set; }
                /// <summary>
                /// This is the integer counterpart of PlaceofSupply and must be updated alongside
                /// it.
                /// </summary>
                public int iPlaceofSupply { get; set; }
                public int Action { get; set; }
                public int Filing { get; set; }
                /// <summary>
                /// The month is held as a string with no format fixed by this type.
                /// </summary>
                public string sMonth { get; set; }
            }
}
