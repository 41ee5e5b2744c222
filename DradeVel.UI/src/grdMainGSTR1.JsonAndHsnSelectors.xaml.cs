/*
 * Groups credit/debit note rows and HSN rows into summaries and maps them to JSON objects for
 * GSTR-1, each method serving as a lambda in a LINQ pipeline. The grouping-key methods return
 * anonymous objects, whose value equality lets GroupBy merge rows that share those fields. The
 * matching summary method then reads the key back through dynamic binding and sums the tax
 * columns, so it works only with groups whose key carries every property it reads. JSON mappers
 * turn summary rows, or report rows for entries flagged "D", into CDNRJs or CDNURJs, and the
 * string-key methods each pass one field through PadNumbers.
 */
using DradeVel.DataStructs;
using TelsaRix.Schema.Models.GSTR1;
using System;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Markup;

namespace DradeVel.UI
{
	public partial class grdMainGSTR1 : Grid, IComponentConnector
	{
		private sealed partial class Selectors
		{
			/// <summary>
			/// Builds one note row per group, copying the identifying fields from the key and
			/// summing the five tax amounts over the group. Key is dynamic, so each property read
			/// is bound at run time, and a key without GSTIN or iPlaceofSupply throws. Groups from
			/// CdnurGroupKey lack both and can't be passed here. A null DocType also throws on
			/// Trim.
			/// </summary>
			internal CDNRCDNURInvoices ToCdnrSummary(IGrouping<dynamic, CDNRCDNURInvoices> y)
			{
				return new CDNRCDNURInvoices
				{
					InvNo = y.Key.InvNo,
					InvDate = y.Key.InvDate,
					InvValue = y.Key.InvValue,
					PlaceofSupply = y.Key.PlaceofSupply,
					DocType = y.Key.DocType.Trim(),
					AdjInvNo = y.Key.AdjInvNo,
					AdjInvDate = y.Key.AdjInvDate,
					GSTIN = y.Key.GSTIN,
					ReasonIssueNote = y.Key.ReasonIssueNote,
					PreGST = y.Key.PreGST,
					ReverseCharge = y.Key.ReverseCharge,
					iPlaceofSupply = y.Key.iPlaceofSupply,
					URType = y.Key.URType,
					Rate = Convert.ToDouble(y.Key.Rate),
					TaxableValue = y.Sum((CDNRCDNURInvoices z) => z.TaxableValue),
					CGST = y.Sum((CDNRCDNURInvoices z) => z.CGST),
					SGST = y.Sum((CDNRCDNURInvoices z) => z.SGST),
					IGST = y.Sum((CDNRCDNURInvoices z) => z.IGST),
					Cess = y.Sum((CDNRCDNURInvoices z) => z.Cess)
				};
			}

			/// <summary>
			/// val is recomputed as the taxable value plus all four tax amounts rather than taken
			/// from InvValue; e.g. taxable 1000, CGST 90, SGST 90, IGST 0 and Cess 0 give val 1180.
			/// </summary>
			internal CDNRJs ToCdnrJson(CDNRCDNURInvoices x)
			{
				return new CDNRJs
				{
					ctin = x.GSTIN,
					ntty = x.DocType,
					nt_num = x.InvNo,
					nt_dt = x.InvDate,
					inum = x.AdjInvNo,
					idt = x.AdjInvDate,
					val = Convert.ToDecimal(x.TaxableValue + x.CGST + x.SGST + x.IGST + x.Cess),
					rt = Convert.ToDecimal(x.Rate),
					txval = Convert.ToDecimal(x.TaxableValue),
					camt = Convert.ToDecimal(x.CGST),
					samt = Convert.ToDecimal(x.SGST),
					iamt = Convert.ToDecimal(x.IGST),
					csamt = Convert.ToDecimal(x.Cess),
					p_gst = x.PreGST
				};
			}

			/// <summary>
			/// Returns the note date run through PadNumbers; the note-number, note-type and GSTIN
			/// selectors below do the same for their own fields.
			/// </summary>
			internal string CdnrNoteDateKey(CDNRJs x)
			{
				return PadNumbers(x.nt_dt);
			}

			internal string CdnrNoteNumberKey(CDNRJs x)
			{
				return PadNumbers(x.nt_num);
			}

			internal string CdnrNoteTypeKey(CDNRJs x)
			{
				return PadNumbers(x.ntty);
			}

			internal string CdnrGstinKey(CDNRJs x)
			{
				return PadNumbers(x.ctin);
			}

			/// <summary>
			/// Builds a CDNRJs entry flagged "D" from a report row, taking the note type from
			/// Document and the original invoice reference from inum and idt. val is the sum of the
			/// five amounts, as in ToCdnrJson.
			/// </summary>
			internal CDNRJs ToDeletedCdnrJson(GSTR1Report x)
			{
				return new CDNRJs
				{
					flag = "D",
					ctin = x.GSTIN,
					ntty = x.Document,
					nt_num = x.InvNo,
					nt_dt = x.InvDate,
					inum = x.inum,
					idt = x.idt,
					val = Convert.ToDecimal(x.TaxableValue + x.CGST + x.SGST + x.IGST + x.Cess),
					rt = Convert.ToDecimal(x.Rate),
					txval = Convert.ToDecimal(x.TaxableValue),
					camt = Convert.ToDecimal(x.CGST),
					samt = Convert.ToDecimal(x.SGST),
					iamt = Convert.ToDecimal(x.IGST),
					csamt = Convert.ToDecimal(x.Cess),
					p_gst = x.p_gst
				};
			}

			/// <summary>
			/// Gives the same result as CdnrNoteDateKey for the same entry, as do the three
			/// deleted-entry selectors that follow for their CDNR counterparts.
			/// </summary>
			internal string DeletedCdnrNoteDateKey(CDNRJs x)
			{
				return PadNumbers(x.nt_dt);
			}

			internal string DeletedCdnrNoteNumberKey(CDNRJs x)
			{
				return PadNumbers(x.nt_num);
			}

			internal string DeletedCdnrNoteTypeKey(CDNRJs x)
			{
				return PadNumbers(x.ntty);
			}

			internal string DeletedCdnrGstinKey(CDNRJs x)
			{
				return PadNumbers(x.ctin);
			}

			/// <summary>
			/// Mutates the row in place, keeping the first two characters of the trimmed value;
			/// e.g. "27-XYZ" becomes "27". Null or blank values are left alone. A value whose
			/// trimmed length is at most two, such as " 27 ", keeps its surrounding spaces because
			/// only the longer case is rewritten.
			/// </summary>
			internal void TrimPlaceOfSupply(CDNRCDNURInvoices x)
			{
				if (!string.IsNullOrWhiteSpace(x.PlaceofSupply) && x.PlaceofSupply.Trim().Length > 2)
				{
					x.PlaceofSupply = x.PlaceofSupply.Trim().Remove(2);
				}
			}

			/// <summary>
			/// Anonymous-type keys compare by value even when returned as object, so rows that
			/// agree on all eleven fields fall into one group. Rate and InvValue are part of the
			/// key, so a note carrying two tax rates splits into two groups.
			/// </summary>
			internal object CdnurGroupKey(CDNRCDNURInvoices x)
			{
				return new { x.InvNo, x.Rate, x.InvDate, x.PlaceofSupply, x.URType, x.DocType, x.InvValue, x.AdjInvNo, x.AdjInvDate, x.ReasonIssueNote, x.PreGST };
			}

			/// <summary>
			/// Pairs with CdnurGroupKey and reads only properties that key carries, so these
			/// summaries have no GSTIN. Unlike ToCdnrSummary, it copies DocType untrimmed.
			/// </summary>
			internal CDNRCDNURInvoices ToCdnurSummary(IGrouping<dynamic, CDNRCDNURInvoices> y)
			{
				return new CDNRCDNURInvoices
				{
					InvNo = y.Key.InvNo,
					InvDate = y.Key.InvDate,
					InvValue = y.Key.InvValue,
					PlaceofSupply = y.Key.PlaceofSupply,
					DocType = y.Key.DocType,
					AdjInvNo = y.Key.AdjInvNo,
					AdjInvDate = y.Key.AdjInvDate,
					URType = y.Key.URType,
					ReasonIssueNote = y.Key.ReasonIssueNote,
					PreGST = y.Key.PreGST,
					Rate = Convert.ToDouble(y.Key.Rate),
					TaxableValue = y.Sum((CDNRCDNURInvoices z) => z.TaxableValue),
					CGST = y.Sum((CDNRCDNURInvoices z) => z.CGST),
					SGST = y.Sum((CDNRCDNURInvoices z) => z.SGST),
					IGST = y.Sum((CDNRCDNURInvoices z) => z.IGST),
					Cess = y.Sum((CDNRCDNURInvoices z) => z.Cess)
				};
			}

			/// <summary>
			/// Counterpart of ToCdnrJson for unregistered notes: typ comes from URType and no
			/// recipient GSTIN is set. val is again the sum of the five amounts.
			/// </summary>
			internal CDNURJs ToCdnurJson(CDNRCDNURInvoices x)
			{
				return new CDNURJs
				{
					typ = x.URType,
					ntty = x.DocType,
					inum = x.AdjInvNo,
					idt = x.AdjInvDate,
					nt_num = x.InvNo,
					nt_dt = x.InvDate,
					val = Convert.ToDecimal(x.TaxableValue + x.CGST + x.SGST + x.IGST + x.Cess),
					rt = Convert.ToDecimal(x.Rate),
					txval = Convert.ToDecimal(x.TaxableValue),
					iamt = Convert.ToDecimal(x.IGST),
					camt = Convert.ToDecimal(x.CGST),
					samt = Convert.ToDecimal(x.SGST),
					csamt = Convert.ToDecimal(x.Cess),
					p_gst = x.PreGST
				};
			}

			/// <summary>
			/// Same pattern as the CDNR selectors; CdnurTypeKey pads typ instead of a GSTIN.
			/// </summary>
			internal string CdnurNoteDateKey(CDNURJs x)
			{
				return PadNumbers(x.nt_dt);
			}

			internal string CdnurNoteNumberKey(CDNURJs x)
			{
				return PadNumbers(x.nt_num);
			}

			internal string CdnurNoteTypeKey(CDNURJs x)
			{
				return PadNumbers(x.ntty);
			}

			internal string CdnurTypeKey(CDNURJs x)
			{
				return PadNumbers(x.typ);
			}

			/// <summary>
			/// Flagged "D" like ToDeletedCdnrJson, with typ taken from the report row instead of a
			/// GSTIN.
			/// </summary>
			internal CDNURJs ToDeletedCdnurJson(GSTR1Report x)
			{
				return new CDNURJs
				{
					flag = "D",
					typ = x.typ,
					ntty = x.Document,
					nt_num = x.InvNo,
					nt_dt = x.InvDate,
					inum = x.inum,
					idt = x.idt,
					val = Convert.ToDecimal(x.TaxableValue + x.CGST + x.SGST + x.IGST + x.Cess),
					rt = Convert.ToDecimal(x.Rate),
					txval = Convert.ToDecimal(x.TaxableValue),
					iamt = Convert.ToDecimal(x.IGST),
					csamt = Convert.ToDecimal(x.Cess),
					p_gst = x.p_gst
				};
			}

			/// <summary>
			/// Each deleted-entry selector returns the same string as its CDNUR counterpart above
			/// for the same entry.
			/// </summary>
			internal string DeletedCdnurNoteDateKey(CDNURJs x)
			{
				return PadNumbers(x.nt_dt);
			}

			internal string DeletedCdnurNoteNumberKey(CDNURJs x)
			{
				return PadNumbers(x.nt_num);
			}

			internal string DeletedCdnurNoteTypeKey(CDNURJs x)
			{
				return PadNumbers(x.ntty);
			}

			internal string DeletedCdnurTypeKey(CDNURJs x)
			{
				return PadNumbers(x.typ);
			}

			/// <summary>
			/// Copies an online HSN row into the spreadsheet row shape field by field, passing HSN
			/// and UQC through Convert.ToString.
			/// </summary>
			internal G2ExcelHSN OnlineHsnToExcel(G2OnlineHSN y)
			{
				return new G2ExcelHSN
				{
					HSN = Convert.ToString(y.HSN),
					Description = y.Description,
					UQC = Convert.ToString(y.UQC),
					Rate = y.Rate,
					TotalQuantity = y.TotalQuantity,
					TotalValue = y.TotalValue,
					TaxableValue = y.TaxableValue,
					IGST = y.IGST,
					CGST = y.CGST,
					SGST = y.SGST,
					Cess = y.Cess
				};
			}

			/// <summary>
			/// Uses an exact, case-sensitive match, so "b2cs" or "B2CS " is not selected.
			/// </summary>
			internal bool IsB2cs(B2BB2CEXPInvoices X)
			{
				return X.BusinessType == "B2CS";
			}

			/// <summary>
			/// Groups B2CS invoice lines by HSN, unit, product and rate; the product becomes the
			/// summary's Description.
			/// </summary>
			internal object B2csHsnGroupKey(B2BB2CEXPInvoices x)
			{
				return new { x.HSN, x.Units, x.Product, x.Rate };
			}

			/// <summary>
			/// Rebuilds TotalValue from the summed taxable value and tax amounts instead of using
			/// any stored invoice total; e.g. two lines with taxable 100 and 200 and IGST 18 and 36
			/// give TotalValue 354.
			/// </summary>
			internal G2ExcelHSN ToB2csHsnSummary(IGrouping<dynamic, B2BB2CEXPInvoices> y)
			{
				G2ExcelHSN g2ExcelHSN = new G2ExcelHSN();
				g2ExcelHSN.HSN = Convert.ToString(y.Key.HSN);
				g2ExcelHSN.Description = y.Key.Product;
				g2ExcelHSN.UQC = Convert.ToString(y.Key.Units);
				g2ExcelHSN.Rate = y.Key.Rate;
				g2ExcelHSN.TotalQuantity = y.Sum((B2BB2CEXPInvoices z) => z.Quantity);
				g2ExcelHSN.TotalValue = y.Sum((B2BB2CEXPInvoices z) => z.TaxableValue) + y.Sum((B2BB2CEXPInvoices z) => z.IGSTAmount) + y.Sum((B2BB2CEXPInvoices z) => z.CGSTAmount) + y.Sum((B2BB2CEXPInvoices z) => z.SGSTAmount) + y.Sum((B2BB2CEXPInvoices z) => z.Cess);
				g2ExcelHSN.TaxableValue = y.Sum((B2BB2CEXPInvoices z) => z.TaxableValue);
				g2ExcelHSN.IGST = y.Sum((B2BB2CEXPInvoices z) => z.IGSTAmount);
				g2ExcelHSN.CGST = y.Sum((B2BB2CEXPInvoices z) => z.CGSTAmount);
				g2ExcelHSN.SGST = y.Sum((B2BB2CEXPInvoices z) => z.SGSTAmount);
				g2ExcelHSN.Cess = y.Sum((B2BB2CEXPInvoices z) => z.Cess);
				return g2ExcelHSN;
			}

			/// <summary>
			/// Uses the same four fields as HsnTotalsGroupKey, HsnExportGroupKey and
			/// HsnExcelGroupKey, so grouping by any of them splits rows the same way.
			/// </summary>
			internal object HsnGroupKey(G2ExcelHSN x)
			{
				return new { x.HSN, x.UQC, x.Description, x.Rate };
			}

			/// <summary>
			/// Sums each row's stored TotalValue, while ToHsnTotals recomputes it from the tax
			/// columns. The two agree only when each input's TotalValue already equals its own
			/// taxable value plus taxes.
			/// </summary>
			internal G2ExcelHSN ToHsnSummary(IGrouping<dynamic, G2ExcelHSN> y)
			{
				return new G2ExcelHSN
				{
					HSN = y.Key.HSN,
					Description = y.Key.Description,
					UQC = y.Key.UQC,
					Rate = y.Key.Rate,
					TotalQuantity = y.Sum((G2ExcelHSN z) => z.TotalQuantity),
					TotalValue = y.Sum((G2ExcelHSN z) => z.TotalValue),
					TaxableValue = y.Sum((G2ExcelHSN z) => z.TaxableValue),
					IGST = y.Sum((G2ExcelHSN z) => z.IGST),
					CGST = y.Sum((G2ExcelHSN z) => z.CGST),
					SGST = y.Sum((G2ExcelHSN z) => z.SGST),
					Cess = y.Sum((G2ExcelHSN z) => z.Cess)
				};
			}

			internal object HsnTotalsGroupKey(G2ExcelHSN x)
			{
				return new { x.HSN, x.UQC, x.Description, x.Rate };
			}

			/// <summary>
			/// Ignores the inputs' TotalValue and recomputes it, so rows with taxable 500, CGST 45,
			/// SGST 45 and a TotalValue of 0 still yield 590.
			/// </summary>
			internal G2ExcelHSN ToHsnTotals(IGrouping<dynamic, G2ExcelHSN> y)
			{
				G2ExcelHSN g2ExcelHSN = new G2ExcelHSN();
				g2ExcelHSN.HSN = Convert.ToString(y.Key.HSN);
				g2ExcelHSN.Description = y.Key.Description;
				g2ExcelHSN.UQC = Convert.ToString(y.Key.UQC);
				g2ExcelHSN.Rate = y.Key.Rate;
				g2ExcelHSN.TotalQuantity = y.Sum((G2ExcelHSN z) => z.TotalQuantity);
				g2ExcelHSN.TotalValue = y.Sum((G2ExcelHSN z) => z.TaxableValue) + y.Sum((G2ExcelHSN z) => z.IGST) + y.Sum((G2ExcelHSN z) => z.CGST) + y.Sum((G2ExcelHSN z) => z.SGST) + y.Sum((G2ExcelHSN z) => z.Cess);
				g2ExcelHSN.TaxableValue = y.Sum((G2ExcelHSN z) => z.TaxableValue);
				g2ExcelHSN.IGST = y.Sum((G2ExcelHSN z) => z.IGST);
				g2ExcelHSN.CGST = y.Sum((G2ExcelHSN z) => z.CGST);
				g2ExcelHSN.SGST = y.Sum((G2ExcelHSN z) => z.SGST);
				g2ExcelHSN.Cess = y.Sum((G2ExcelHSN z) => z.Cess);
				return g2ExcelHSN;
			}

			internal object HsnExportGroupKey(G2ExcelHSN x)
			{
				return new { x.HSN, x.UQC, x.Description, x.Rate };
			}

			/// <summary>
			/// Prefixes an apostrophe to HSN, e.g. "0401" becomes "'0401". These rows no longer
			/// share a key with unprefixed rows, so regrouping them together would not merge
			/// matching HSNs.
			/// </summary>
			internal G2ExcelHSN ToHsnExport(IGrouping<dynamic, G2ExcelHSN> y)
			{
				return new G2ExcelHSN
				{
					HSN = "'" + Convert.ToString(y.Key.HSN),
					Description = y.Key.Description,
					UQC = y.Key.UQC,
					Rate = y.Key.Rate,
					TotalQuantity = y.Sum((G2ExcelHSN z) => z.TotalQuantity),
					TotalValue = y.Sum((G2ExcelHSN z) => z.TotalValue),
					TaxableValue = y.Sum((G2ExcelHSN z) => z.TaxableValue),
					IGST = y.Sum((G2ExcelHSN z) => z.IGST),
					CGST = y.Sum((G2ExcelHSN z) => z.CGST),
					SGST = y.Sum((G2ExcelHSN z) => z.SGST),
					Cess = y.Sum((G2ExcelHSN z) => z.Cess)
				};
			}

			/// <summary>
			/// Rows with equal HSN, UQC, Description and Rate fall into one group, exactly as with
			/// the other HSN keys.
			/// </summary>
			internal object HsnExcelGroupKey(G2ExcelHSN x)
			{
				return new { x.HSN, x.UQC, x.Description, x.Rate };
			}
		}
	}
}
