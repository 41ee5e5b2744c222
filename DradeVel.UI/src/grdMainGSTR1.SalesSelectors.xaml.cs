/*
 * Holds the per-row delegates that LINQ queries over CDNRCDNURInvoices rows use to filter, group,
 * total and reshape them into GSTR1Report, G2OnlineHSN, B2BB2CEXPInvoices and VoucherDocs rows.
 * Each ...Key method builds a tuple for GroupBy, and its matching To... method collapses one
 * IGrouping into a single row. That row sums the tax and amount fields and copies the rest from
 * the key or the group's first element. The Is... predicates split rows on iStatus, iFilingStatus,
 * ProdCategory, CustBType, Document and iNoteSupplyType, and the Round... methods change a
 * finished report row in place. The class holds no state, so calls need no order, but a key method
 * and its To... partner must share one tuple shape.
 */
using DradeVel.DataStructs;
using System;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Markup;

namespace DradeVel.UI
{
    /// <summary>
    /// Interaction logic for grdMainGSTR1.xaml
    /// </summary>
	public partial class grdMainGSTR1 : Grid, IComponentConnector
	{
		/// <summary>
		/// Stateless container: it declares no fields, so one instance can serve any number of
		/// queries at once.
		/// </summary>
		[Serializable]
		private sealed class SalesSelectors
		{
			/// <summary>
			/// Collapses one group into a single CDNR row. Descriptive fields, including InvValue,
			/// come from the group's first element, so they should be equal across the group. Every
			/// money field, including RoundOff, OtherCharges and Discount, is summed. A group
			/// produced by GroupBy is never empty, so First does not throw here.
			/// </summary>
			internal CDNRCDNURInvoices ToCdnrInvoice<TKey>(IGrouping<TKey, CDNRCDNURInvoices> y)
			{
				CDNRCDNURInvoices first = y.First();
				CDNRCDNURInvoices cdnrcdnurinvoices = new CDNRCDNURInvoices();
				cdnrcdnurinvoices.iFilingStatus = first.iFilingStatus;
				cdnrcdnurinvoices.VType = first.VType;
				cdnrcdnurinvoices.VName = first.VName;
				cdnrcdnurinvoices.InvNo = first.InvNo;
				cdnrcdnurinvoices.InvDate = first.InvDate;
				cdnrcdnurinvoices.GSTIN = first.GSTIN;
				cdnrcdnurinvoices.InvValue = first.InvValue;
				cdnrcdnurinvoices.TaxableValue = y.Sum(delegate (CDNRCDNURInvoices z)
				{
					return z.TaxableValue;
				});
				cdnrcdnurinvoices.CustomerVendor = first.CustomerVendor;
				// The source BusinessType is ignored and the section is always forced to CDNR.
				cdnrcdnurinvoices.BusinessType = "CDNR";
				cdnrcdnurinvoices.CGST = y.Sum(delegate (CDNRCDNURInvoices z)
				{
					return z.CGST;
				});
				cdnrcdnurinvoices.SGST = y.Sum(delegate (CDNRCDNURInvoices z)
				{
					return z.SGST;
				});
				cdnrcdnurinvoices.IGST = y.Sum(delegate (CDNRCDNURInvoices z)
				{
					return z.IGST;
				});
				cdnrcdnurinvoices.Cess = y.Sum(delegate (CDNRCDNURInvoices z)
				{
					return z.Cess;
				});
				cdnrcdnurinvoices.RoundOff = y.Sum(delegate (CDNRCDNURInvoices z)
				{
					return z.RoundOff;
				});
				cdnrcdnurinvoices.OtherCharges = y.Sum(delegate (CDNRCDNURInvoices z)
				{
					return z.OtherCharges;
				});
				cdnrcdnurinvoices.Discount = y.Sum(delegate (CDNRCDNURInvoices z)
				{
					return z.Discount;
				});
				cdnrcdnurinvoices.SalesPurAccount = first.SalesPurAccount;
				cdnrcdnurinvoices.PlaceofSupply = first.PlaceofSupply;
				cdnrcdnurinvoices.ReverseCharge = first.ReverseCharge;
				cdnrcdnurinvoices.iPlaceofSupply = first.iPlaceofSupply;
				cdnrcdnurinvoices.NoteSupplyType = first.NoteSupplyType;
				cdnrcdnurinvoices.JsonNoteSupplyType = first.JsonNoteSupplyType;
				cdnrcdnurinvoices.Document = first.Document;
				return cdnrcdnurinvoices;
			}

			/// <summary>
			/// InvValue is recomputed as taxable plus all four taxes rather than copied. For
			/// example, 1000 + 90 + 90 + 0 + 0 gives 1180. RoundOff, OtherCharges and Discount are
			/// dropped, so they affect neither the value nor the report row.
			/// </summary>
			internal GSTR1Report ToCdnrReport(CDNRCDNURInvoices x)
			{
				return new GSTR1Report
				{
					iFilingStatus = x.iFilingStatus,
					VType = x.VType,
					VName = x.VName,
					InvNo = x.InvNo,
					InvDate = x.InvDate,
					GSTIN = x.GSTIN,
					CustomerVendor = x.CustomerVendor,
					SalesPurAccount = x.SalesPurAccount,
					InvValue = x.TaxableValue + x.CGST + x.SGST + x.IGST + x.Cess,
					TaxableValue = x.TaxableValue,
					CGST = x.CGST,
					SGST = x.SGST,
					IGST = x.IGST,
					Cess = x.Cess,
					PlaceofSupply = x.PlaceofSupply,
					BusinessType = x.BusinessType,
					ReverseCharge = x.ReverseCharge,
					Document = x.Document
				};
			}

			/// <summary>
			/// Rounds InvValue to a whole number and moves the same adjustment into TaxableValue,
			/// so the gap between them stays constant. The fraction is read from the text form of
			/// the number, so nothing happens when the current culture prints no '.'.
			/// Convert.ToInt32 throws OverflowException outside the int range.
			/// </summary>
			internal void RoundCdnrValue(GSTR1Report x)
			{
				// The second test skips whole values whose text still contains a dot.
				if ((x.InvValue.ToString().IndexOf(".") > -1) && (x.InvValue - Convert.ToInt32(x.InvValue) != 0.0))
				{
					// The fractional digits are padded to at least two, so 0.6 is read as "60".
					// The power d is then 100.
					string s = x.InvValue.ToString().Substring(x.InvValue.ToString().IndexOf(".") + 1).PadRight(2, '0');
					double d = Math.Pow(10.0, s.Length);
					// num is the distance up to the next whole unit. num <= d/2 means the fraction
					// is at least one half.
					double num = d - Convert.ToDouble(s);
					// A fraction of one half or more rounds up. For example, 123.60 gives s =
					// "60", d = 100 and num = 40, so 0.40 is added and the result is 124.
					if (num <= d / 2.0)
					{
						x.TaxableValue = x.TaxableValue + num / d;
						x.InvValue = x.InvValue + num / d;
						return;
					}
					// A fraction below one half rounds down. For example, 123.45 gives s = "45"
					// and num = 55 > 50, so 0.45 is subtracted and the result is 123.
					x.TaxableValue = x.TaxableValue - Convert.ToDouble(s) / d;
					x.InvValue = x.InvValue - Convert.ToDouble(s) / d;
				}
			}

			internal string CdnrInvDate(GSTR1Report x)
			{
				return x.InvDate;
			}

			internal int CdnrVType(GSTR1Report x)
			{
				return x.VType;
			}

			internal string CdnrPaddedInvNo(GSTR1Report x)
			{
				// Delegates to grdMainGSTR1.PadNumbers, which is shared by the other
				// ...PaddedInvNo selectors.
				return grdMainGSTR1.PadNumbers(x.InvNo);
			}

			/// <summary>
			/// Grouping key for one report row per note and per Rate. Because InvValue is part of
			/// the key, lines of the same note that carry different InvValue values end up in
			/// separate groups.
			/// </summary>
			internal (int VType, string VName, string InvNo, string InvDate, double Rate, string GSTIN, string CustomerVendor, string PlaceofSupply, string ReverseCharge, string Document, double InvValue) CdnrNoteKey(CDNRCDNURInvoices x)
			{
				return (x.VType, x.VName, x.InvNo, x.InvDate, x.Rate, x.GSTIN, x.CustomerVendor, x.PlaceofSupply, x.ReverseCharge, x.Document, x.InvValue);
			}

			/// <summary>
			/// Builds one report row per note and rate from a CdnrNoteKey group. Only the tax
			/// amounts are summed. InvValue is taken from the key, so every rate row of a note
			/// shows the note's full value.
			/// </summary>
			internal GSTR1Report ToCdnrNoteReport(IGrouping<(int VType, string VName, string InvNo, string InvDate, double Rate, string GSTIN, string CustomerVendor, string PlaceofSupply, string ReverseCharge, string Document, double InvValue), CDNRCDNURInvoices> y)
			{
				return new GSTR1Report
				{
					VType = y.Key.VType,
					VName = y.Key.VName,
					InvNo = y.Key.InvNo,
					InvDate = y.Key.InvDate,
					Rate = Convert.ToDouble(y.Key.Rate),
					GSTIN = y.Key.GSTIN,
					CustomerVendor = y.Key.CustomerVendor,
					InvValue = y.Key.InvValue,
					TaxableValue = y.Sum(delegate (CDNRCDNURInvoices z)
					{
						return z.TaxableValue;
					}),
					CGST = y.Sum(delegate (CDNRCDNURInvoices z)
					{
						return z.CGST;
					}),
					SGST = y.Sum(delegate (CDNRCDNURInvoices z)
					{
						return z.SGST;
					}),
					IGST = y.Sum(delegate (CDNRCDNURInvoices z)
					{
						return z.IGST;
					}),
					Cess = y.Sum(delegate (CDNRCDNURInvoices z)
					{
						return z.Cess;
					}),
					PlaceofSupply = y.Key.PlaceofSupply,
					ReverseCharge = y.Key.ReverseCharge,
					BusinessType = "CDNR",
					Document = (string.IsNullOrWhiteSpace(y.Key.Document) ? "" : ((y.Key.Document.Length > 0) ? y.Key.Document.Substring(0, 1) : "")),
					iFilingStatus = 1
				};
			}

			internal void RoundCdnrNoteValue(GSTR1Report x)
			{
				// Same rounding as the CDNR rows; see RoundCdnrValue.
				RoundCdnrValue(x);
			}

			internal string CdnrNoteInvDate(GSTR1Report x)
			{
				return x.InvDate;
			}

			internal int CdnrNoteVType(GSTR1Report x)
			{
				return x.VType;
			}

			internal string CdnrNotePaddedInvNo(GSTR1Report x)
			{
				return grdMainGSTR1.PadNumbers(x.InvNo);
			}

			/// <summary>
			/// Only iStatus 1 counts as active. Any other value, including 0, is excluded.
			/// </summary>
			internal bool IsActive(CDNRCDNURInvoices x)
			{
				return x.iStatus == 1;
			}

			/// <summary>
			/// The next four selectors chain into a duplicate check. Rows are projected to (InvNo,
			/// VType), grouped by InvNo, groups with more than one member are kept, and their InvNo
			/// is read back. The same InvNo under two VTypes therefore counts as a duplicate.
			/// </summary>
			internal (string InvNo, int VType) ToInvNoVType(CDNRCDNURInvoices x)
			{
				return (x.InvNo, x.VType);
			}

			internal string InvNoOf((string InvNo, int VType) x)
			{
				return x.InvNo;
			}

			internal bool HasDuplicates(IGrouping<string, (string InvNo, int VType)> g)
			{
				return g.Count() > 1;
			}

			internal string GroupKey(IGrouping<string, (string InvNo, int VType)> y)
			{
				return y.Key;
			}

			internal string VNameOf(CDNRCDNURInvoices x)
			{
				return x.VName;
			}

			/// <summary>
			/// Statuses 1, 2 and 3 count as filed and 0 as not filed. Any other value matches
			/// neither predicate.
			/// </summary>
			internal bool IsFiled(CDNRCDNURInvoices x)
			{
				return x.iFilingStatus == 1 || x.iFilingStatus == 2 || x.iFilingStatus == 3;
			}

			internal bool IsNotFiled(CDNRCDNURInvoices x)
			{
				return x.iFilingStatus == 0;
			}

			internal VoucherDocs ToVoucherDoc(CDNRCDNURInvoices x)
			{
				return new VoucherDocs
				{
					VoucherType = x.VType,
					VoucherNo = x.InvNo,
					NatureofDocument = x.NatureofDocument,
					NumericPrefix = x.NumericPrefix,
					iStatus = x.iStatus
				};
			}

			/// <summary>
			/// Selects lines whose HSN is not the literal "Y" and whose Document is exactly
			/// "CN-Sales". A null HSN passes the first test.
			/// </summary>
			internal bool IsCreditNoteHsn(CDNRCDNURInvoices x)
			{
				return x.HSN != "Y" && x.Document == "CN-Sales";
			}

			/// <summary>
			/// Negates quantity, value and every tax amount, so these lines reduce any HSN totals
			/// they are summed into. ToDebitNoteHsn keeps the signs positive.
			/// </summary>
			internal G2OnlineHSN ToCreditNoteHsn(CDNRCDNURInvoices y)
			{
				return new G2OnlineHSN
				{
					VType = y.VType,
					InvNo = y.InvNo,
					HSN = Convert.ToString(y.HSN),
					Description = y.Product,
					UQC = Convert.ToString(y.Units),
					Rate = y.Rate,
					TotalQuantity = y.Quantity * -1.0,
					TotalValue = y.InvValue * -1.0,
					TaxableValue = y.TaxableValue * -1.0,
					IGST = y.IGST * -1.0,
					CGST = y.CGST * -1.0,
					SGST = y.SGST * -1.0,
					Cess = y.Cess * -1.0
				};
			}

			internal bool IsDebitNoteHsn(CDNRCDNURInvoices x)
			{
				return x.HSN != "Y" && x.Document == "DN-Sales";
			}

			internal G2OnlineHSN ToDebitNoteHsn(CDNRCDNURInvoices y)
			{
				return new G2OnlineHSN
				{
					VType = y.VType,
					InvNo = y.InvNo,
					HSN = Convert.ToString(y.HSN),
					Description = y.Product,
					UQC = Convert.ToString(y.Units),
					Rate = y.Rate,
					TotalQuantity = y.Quantity,
					TotalValue = y.InvValue,
					TaxableValue = y.TaxableValue,
					IGST = y.IGST,
					CGST = y.CGST,
					SGST = y.SGST,
					Cess = y.Cess
				};
			}

			/// <summary>
			/// Exempted, Non-GST and Nil are matched by exact, case-sensitive comparison.
			/// IsExemptProduct tests the same set, and IsTaxableCategory is its exact complement.
			/// </summary>
			internal bool IsExemptCategory(CDNRCDNURInvoices x)
			{
				string prodCategory = x.ProdCategory;
				return prodCategory == "Exempted" || prodCategory == "Non-GST" || prodCategory == "Nil";
			}

			/// <summary>
			/// Copies TaxableValue but zeroes all four taxes, so the row contributes value without
			/// tax.
			/// </summary>
			internal B2BB2CEXPInvoices ToExemptB2CSInvoice(CDNRCDNURInvoices x)
			{
				return new B2BB2CEXPInvoices
				{
					VType = x.VType,
					InvNo = x.InvNo,
					Document = x.Document,
					iPlaceofSupply = x.iPlaceofSupply,
					CViState = x.CViState,
					GSTIN = x.GSTIN,
					TaxableValue = x.TaxableValue,
					IGST = 0.0,
					CGST = 0.0,
					SGST = 0.0,
					Cess = 0.0,
					ProdCategory = x.ProdCategory
				};
			}

			/// <summary>
			/// iNoteSupplyType 2 and the group 3–5 are separate buckets. Values such as 0 or 1 fall
			/// into neither.
			/// </summary>
			internal bool IsSecondNoteSupplyType(CDNRCDNURInvoices x)
			{
				return x.iNoteSupplyType == 2;
			}

			internal bool IsLaterNoteSupplyType(CDNRCDNURInvoices x)
			{
				return x.iNoteSupplyType == 3 || x.iNoteSupplyType == 4 || x.iNoteSupplyType == 5;
			}

			/// <summary>
			/// EXP rows pass regardless of product category. Any other row passes only when its
			/// category is outside the exempt set.
			/// </summary>
			internal bool IsExportOrTaxable(CDNRCDNURInvoices x)
			{
				return x.BusinessType == "EXP" || (x.ProdCategory != "Exempted" && x.ProdCategory != "Non-GST" && x.ProdCategory != "Nil");
			}

			/// <summary>
			/// Plain one-to-one copy with BusinessType forced to CDNUR. Unlike ToCdnrReport, it
			/// keeps the stored InvValue, RoundOff, OtherCharges and Discount.
			/// </summary>
			internal GSTR1Report ToCdnurReport(CDNRCDNURInvoices x)
			{
				return new GSTR1Report
				{
					VType = x.VType,
					VName = x.VName,
					InvNo = x.InvNo,
					InvDate = x.InvDate,
					GSTIN = x.GSTIN,
					CustomerVendor = x.CustomerVendor,
					SalesPurAccount = x.SalesPurAccount,
					InvValue = x.InvValue,
					RoundOff = x.RoundOff,
					OtherCharges = x.OtherCharges,
					Discount = x.Discount,
					TaxableValue = x.TaxableValue,
					CGST = x.CGST,
					SGST = x.SGST,
					IGST = x.IGST,
					Cess = x.Cess,
					PlaceofSupply = x.PlaceofSupply,
					BusinessType = "CDNUR",
					ReverseCharge = x.ReverseCharge,
					Document = x.Document
				};
			}

			/// <summary>
			/// Requires both CustBType "B2C" and an exempt category. A B2C row in a taxable
			/// category is rejected.
			/// </summary>
			internal bool IsB2CExempt(CDNRCDNURInvoices x)
			{
				return x.CustBType == "B2C" && (x.ProdCategory == "Exempted" || x.ProdCategory == "Non-GST" || x.ProdCategory == "Nil");
			}

			/// <summary>
			/// ReverseCharge carries the marker "EXEMPTCDN" instead of a reverse-charge flag, and
			/// BusinessType is forced to EXEMPT.
			/// </summary>
			internal GSTR1Report ToB2CExemptReport(CDNRCDNURInvoices x)
			{
				return new GSTR1Report
				{
					VType = x.VType,
					VName = x.VName,
					InvNo = x.InvNo,
					InvDate = x.InvDate,
					GSTIN = x.GSTIN,
					CustomerVendor = x.CustomerVendor,
					SalesPurAccount = x.SalesPurAccount,
					InvValue = x.InvValue,
					RoundOff = x.RoundOff,
					OtherCharges = x.OtherCharges,
					Discount = x.Discount,
					TaxableValue = x.TaxableValue,
					CGST = x.CGST,
					SGST = x.SGST,
					IGST = x.IGST,
					Cess = x.Cess,
					PlaceofSupply = x.PlaceofSupply,
					BusinessType = "EXEMPT",
					ReverseCharge = "EXEMPTCDN",
					Document = x.Document
				};
			}

			/// <summary>
			/// RoundOff, OtherCharges and Discount are part of the key, so ToNoteTotal adds them
			/// once per note instead of once per line. Lines of one note whose values differ split
			/// into separate groups.
			/// </summary>
			internal (string InvNo, int VType, double RoundOff, double OtherCharges, double Discount) ToNoteTotalsKey(CDNRCDNURInvoices y)
			{
				return (y.InvNo, y.VType, y.RoundOff, y.OtherCharges, y.Discount);
			}

			/// <summary>
			/// Returns a row holding only InvNo, VType and a total InvValue. For example, lines of
			/// 100 and 50 with RoundOff 0.4, OtherCharges 10 and Discount -5 give 155.4. Discount
			/// is added with whatever sign it is stored with.
			/// </summary>
			internal CDNRCDNURInvoices ToNoteTotal(IGrouping<(string InvNo, int VType, double RoundOff, double OtherCharges, double Discount), CDNRCDNURInvoices> y)
			{
				CDNRCDNURInvoices result = new CDNRCDNURInvoices
				{
					InvNo = y.Key.InvNo,
					VType = y.Key.VType,
					InvValue = y.Sum(delegate (CDNRCDNURInvoices z)
					{
						return z.InvValue;
					})
				};
				result.InvValue = result.InvValue + Convert.ToDouble(y.Key.RoundOff) + Convert.ToDouble(y.Key.OtherCharges) + Convert.ToDouble(y.Key.Discount);
				return result;
			}

			/// <summary>
			/// Grouping key for unregistered-note rows. DocType, AdjInvNo and AdjInvDate only
			/// separate groups. URType and BusinessType also separate groups, but ToCdnurInvoice
			/// does not copy them into its result.
			/// </summary>
			internal (int VType, string VName, string InvNo, string InvDate, string PlaceofSupply, string URType, string CustomerVendor, string BusinessType, string DocType, string AdjInvNo, string AdjInvDate, string ReasonIssueNote, string PreGST, string Document, double InvValue, int iPlaceofSupply, string NoteSupplyType, string JsonNoteSupplyType) ToCdnurKey(CDNRCDNURInvoices x)
			{
				return (x.VType, x.VName, x.InvNo, x.InvDate, x.PlaceofSupply, x.URType, x.CustomerVendor, x.BusinessType, x.DocType, x.AdjInvNo, x.AdjInvDate, x.ReasonIssueNote, x.PreGST, x.Document, x.InvValue, x.iPlaceofSupply, x.NoteSupplyType, x.JsonNoteSupplyType);
			}

			/// <summary>
			/// Sums the tax and taxable amounts per group and copies InvValue from the key. GSTIN
			/// and ReverseCharge are blanked and BusinessType is forced to CDNUR.
			/// </summary>
			internal CDNRCDNURInvoices ToCdnurInvoice(IGrouping<(int VType, string VName, string InvNo, string InvDate, string PlaceofSupply, string URType, string CustomerVendor, string BusinessType, string DocType, string AdjInvNo, string AdjInvDate, string ReasonIssueNote, string PreGST, string Document, double InvValue, int iPlaceofSupply, string NoteSupplyType, string JsonNoteSupplyType), CDNRCDNURInvoices> y)
			{
				return new CDNRCDNURInvoices
				{
					VType = y.Key.VType,
					VName = y.Key.VName,
					InvNo = y.Key.InvNo,
					InvDate = y.Key.InvDate,
					GSTIN = "",
					InvValue = y.Key.InvValue,
					TaxableValue = y.Sum(delegate (CDNRCDNURInvoices z)
					{
						return z.TaxableValue;
					}),
					CustomerVendor = y.Key.CustomerVendor,
					BusinessType = "CDNUR",
					CGST = y.Sum(delegate (CDNRCDNURInvoices z)
					{
						return z.CGST;
					}),
					SGST = y.Sum(delegate (CDNRCDNURInvoices z)
					{
						return z.SGST;
					}),
					IGST = y.Sum(delegate (CDNRCDNURInvoices z)
					{
						return z.IGST;
					}),
					Cess = y.Sum(delegate (CDNRCDNURInvoices z)
					{
						return z.Cess;
					}),
					PlaceofSupply = y.Key.PlaceofSupply,
					NoteSupplyType = y.Key.NoteSupplyType,
					JsonNoteSupplyType = y.Key.JsonNoteSupplyType,
					ReasonIssueNote = y.Key.ReasonIssueNote,
					PreGST = y.Key.PreGST,
					iPlaceofSupply = y.Key.iPlaceofSupply,
					ReverseCharge = "",
					Document = y.Key.Document
				};
			}

			/// <summary>
			/// One-to-one copy that keeps the row's own BusinessType and ReverseCharge. RoundOff,
			/// OtherCharges and Discount are not carried over.
			/// </summary>
			internal GSTR1Report ToCdnurInvoiceReport(CDNRCDNURInvoices x)
			{
				return new GSTR1Report
				{
					VType = x.VType,
					VName = x.VName,
					InvNo = x.InvNo,
					InvDate = x.InvDate,
					GSTIN = x.GSTIN,
					CustomerVendor = x.CustomerVendor,
					SalesPurAccount = x.SalesPurAccount,
					InvValue = x.InvValue,
					TaxableValue = x.TaxableValue,
					CGST = x.CGST,
					SGST = x.SGST,
					IGST = x.IGST,
					Cess = x.Cess,
					PlaceofSupply = x.PlaceofSupply,
					BusinessType = x.BusinessType,
					ReverseCharge = x.ReverseCharge,
					Document = x.Document
				};
			}

			internal bool IsTaxableCategory(CDNRCDNURInvoices x)
			{
				string prodCategory = x.ProdCategory;
				return prodCategory != "Exempted" && prodCategory != "Non-GST" && prodCategory != "Nil";
			}

			/// <summary>
			/// Same copy as ToCdnurReport, but with BusinessType forced to B2CS.
			/// </summary>
			internal GSTR1Report ToB2CSReport(CDNRCDNURInvoices x)
			{
				return new GSTR1Report
				{
					VType = x.VType,
					VName = x.VName,
					InvNo = x.InvNo,
					InvDate = x.InvDate,
					GSTIN = x.GSTIN,
					CustomerVendor = x.CustomerVendor,
					SalesPurAccount = x.SalesPurAccount,
					InvValue = x.InvValue,
					RoundOff = x.RoundOff,
					OtherCharges = x.OtherCharges,
					Discount = x.Discount,
					TaxableValue = x.TaxableValue,
					CGST = x.CGST,
					SGST = x.SGST,
					IGST = x.IGST,
					Cess = x.Cess,
					PlaceofSupply = x.PlaceofSupply,
					BusinessType = "B2CS",
					ReverseCharge = x.ReverseCharge,
					Document = x.Document
				};
			}

			internal bool IsExemptProduct(CDNRCDNURInvoices x)
			{
				string prodCategory = x.ProdCategory;
				return prodCategory == "Exempted" || prodCategory == "Non-GST" || prodCategory == "Nil";
			}

			/// <summary>
			/// Identical to ToB2CExemptReport. Only the predicate used beside it differs, since
			/// IsExemptProduct does not check CustBType.
			/// </summary>
			internal GSTR1Report ToExemptReport(CDNRCDNURInvoices x)
			{
				return new GSTR1Report
				{
					VType = x.VType,
					VName = x.VName,
					InvNo = x.InvNo,
					InvDate = x.InvDate,
					GSTIN = x.GSTIN,
					CustomerVendor = x.CustomerVendor,
					SalesPurAccount = x.SalesPurAccount,
					InvValue = x.InvValue,
					RoundOff = x.RoundOff,
					OtherCharges = x.OtherCharges,
					Discount = x.Discount,
					TaxableValue = x.TaxableValue,
					CGST = x.CGST,
					SGST = x.SGST,
					IGST = x.IGST,
					Cess = x.Cess,
					PlaceofSupply = x.PlaceofSupply,
					BusinessType = "EXEMPT",
					ReverseCharge = "EXEMPTCDN",
					Document = x.Document
				};
			}

			/// <summary>
			/// Grouping key by note number and type. Unlike ToNoteTotalsKey, ToInvoiceTotal adds no
			/// RoundOff, OtherCharges or Discount.
			/// </summary>
			internal (string InvNo, int VType) ToInvoiceKey(CDNRCDNURInvoices y)
			{
				return (y.InvNo, y.VType);
			}

			internal CDNRCDNURInvoices ToInvoiceTotal(IGrouping<(string InvNo, int VType), CDNRCDNURInvoices> y)
			{
				return new CDNRCDNURInvoices
				{
					InvNo = y.Key.InvNo,
					VType = y.Key.VType,
					InvValue = y.Sum(delegate (CDNRCDNURInvoices z)
					{
						return z.InvValue;
					})
				};
			}

			/// <summary>
			/// Like ToCdnurKey, but it also splits on SalesPurAccount and EcomTIN. DocType,
			/// AdjInvNo, AdjInvDate, ReasonIssueNote and PreGST only separate groups.
			/// </summary>
			internal (int VType, string VName, string InvNo, string InvDate, string PlaceofSupply, string URType, string CustomerVendor, string SalesPurAccount, string BusinessType, string DocType, string AdjInvNo, string AdjInvDate, string ReasonIssueNote, string PreGST, string Document, double InvValue, string EcomTIN) ToEcomCdnurKey(CDNRCDNURInvoices x)
			{
				return (x.VType, x.VName, x.InvNo, x.InvDate, x.PlaceofSupply, x.URType, x.CustomerVendor, x.SalesPurAccount, x.BusinessType, x.DocType, x.AdjInvNo, x.AdjInvDate, x.ReasonIssueNote, x.PreGST, x.Document, x.InvValue, x.EcomTIN);
			}

			/// <summary>
			/// Sums the amounts per group while keeping URType, SalesPurAccount and EcomTIN from
			/// the key. GSTIN and ReverseCharge are blanked and BusinessType is forced to CDNUR.
			/// </summary>
			internal CDNRCDNURInvoices ToEcomCdnurInvoice(IGrouping<(int VType, string VName, string InvNo, string InvDate, string PlaceofSupply, string URType, string CustomerVendor, string SalesPurAccount, string BusinessType, string DocType, string AdjInvNo, string AdjInvDate, string ReasonIssueNote, string PreGST, string Document, double InvValue, string EcomTIN), CDNRCDNURInvoices> y)
			{
				return new CDNRCDNURInvoices
				{
					VType = y.Key.VType,
					VName = y.Key.VName,
					InvNo = y.Key.InvNo,
					InvDate = y.Key.InvDate,
					GSTIN = "",
					URType = y.Key.URType,
					InvValue = y.Key.InvValue,
					TaxableValue = y.Sum(delegate (CDNRCDNURInvoices z)
					{
						return z.TaxableValue;
					}),
					CustomerVendor = y.Key.CustomerVendor,
					BusinessType = "CDNUR",
					CGST = y.Sum(delegate (CDNRCDNURInvoices z)
					{
						return z.CGST;
					}),
					SGST = y.Sum(delegate (CDNRCDNURInvoices z)
					{
						return z.SGST;
					}),
					IGST = y.Sum(delegate (CDNRCDNURInvoices z)
					{
						return z.IGST;
					}),
					Cess = y.Sum(delegate (CDNRCDNURInvoices z)
					{
						return z.Cess;
					}),
					SalesPurAccount = y.Key.SalesPurAccount,
					PlaceofSupply = y.Key.PlaceofSupply,
					ReverseCharge = "",
					Document = y.Key.Document,
					EcomTIN = y.Key.EcomTIN
				};
			}

			/// <summary>
			/// One-to-one copy as in ToCdnurInvoiceReport, with EcomTIN added.
			/// </summary>
			internal GSTR1Report ToEcomCdnurReport(CDNRCDNURInvoices x)
			{
				return new GSTR1Report
				{
					VType = x.VType,
					VName = x.VName,
					InvNo = x.InvNo,
					InvDate = x.InvDate,
					GSTIN = x.GSTIN,
					CustomerVendor = x.CustomerVendor,
					SalesPurAccount = x.SalesPurAccount,
					InvValue = x.InvValue,
					TaxableValue = x.TaxableValue,
					CGST = x.CGST,
					SGST = x.SGST,
					IGST = x.IGST,
					Cess = x.Cess,
					PlaceofSupply = x.PlaceofSupply,
					BusinessType = x.BusinessType,
					ReverseCharge = x.ReverseCharge,
					Document = x.Document,
					EcomTIN = x.EcomTIN
				};
			}

			internal void RoundEcomCdnurValue(GSTR1Report x)
			{
				// Same in-place rounding as RoundCdnrValue; TaxableValue moves with InvValue.
				RoundCdnrValue(x);
			}

			internal string EcomCdnurInvDate(GSTR1Report x)
			{
				return x.InvDate;
			}

			internal int EcomCdnurVType(GSTR1Report x)
			{
				return x.VType;
			}

			internal string EcomCdnurPaddedInvNo(GSTR1Report x)
			{
				return grdMainGSTR1.PadNumbers(x.InvNo);
			}

			internal void RoundSummaryValue(GSTR1Report x)
			{
				// Summary rows use the same rounding as the CDNR rows.
				RoundCdnrValue(x);
			}

			internal string SummaryInvDate(GSTR1Report x)
			{
				return x.InvDate;
			}

			internal int SummaryVType(GSTR1Report x)
			{
				return x.VType;
			}

			internal string SummaryPaddedInvNo(GSTR1Report x)
			{
				// Delegates to grdMainGSTR1.PadNumbers like the other padded-number selectors.
				return grdMainGSTR1.PadNumbers(x.InvNo);
			}
		}
	}
}
