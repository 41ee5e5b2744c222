/*
 * Holds the small functions that LINQ grouping, projection, filtering and in-place update steps
 * run over credit and debit note rows (CDNRCDNURInvoices) to build the GSTR-4 Excel sheets and
 * JSON payload. One path groups rows by a header tuple, rebuilds one row per group with summed tax
 * amounts, and then converts each group to an Excel row marked Action "Add" or to a JSON note
 * flagged "A". Several string keys are run through PadNumbers. Other members classify rows by
 * Document, PreGST, BusinessType and PurType, and derive ReverseCharge, SupplyType, State fields
 * and totals by changing the row in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using FControls;
using DradeVel.BL;
using DradeVel.DataStructs;
using TelsaRix.Schema.Models.GSTR4;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace DradeVel.UI;

public partial class wndGSTR4ExcelCSVJSON : FPopupWindow
{
	private sealed partial class afq
	{
		/// <summary>
		/// Groups are keyed by note number, voucher type and RoundOff. The RoundOff is added once
		/// per group, not once per row. For example, rows of 100.40 and 50.00 with a RoundOff of
		/// 0.60 give 151.00. Only these three fields are set, and every other field keeps its
		/// default.
		/// </summary>
		internal CDNRCDNURInvoices aedy(IGrouping<dc<string, int, double>, CDNRCDNURInvoices> y)
		{
			return new CDNRCDNURInvoices
			{
				InvNo = y.Key.InvNo,
				VType = y.Key.VType,
				InvValue = y.Sum((CDNRCDNURInvoices z) => z.InvValue) + Convert.ToDouble(y.Key.RoundOff)
			};
		}

		/// <summary>
		/// InvValue is part of the key, so rows of one note with different stored values fall into
		/// separate groups instead of being merged.
		/// </summary>
		internal dn<string, double, string, string, string, double, string, string, string, string, string, string, string> aeea(CDNRCDNURInvoices x)
		{
			return new dn<string, double, string, string, string, double, string, string, string, string, string, string, string>(x.InvNo, x.Rate, x.InvDate, x.PlaceofSupply, x.DocType, x.InvValue, x.AdjInvNo, x.AdjInvDate, x.ReasonIssueNote, x.PreGST, x.SupplyType, x.InwardSupplyType, x.ReverseCharge);
		}

		/// <summary>
		/// Header fields come from the key and the five tax amounts are summed over the group.
		/// GSTIN and VType are not in the key, so they stay at their defaults.
		/// </summary>
		internal CDNRCDNURInvoices aeeb(IGrouping<dn<string, double, string, string, string, double, string, string, string, string, string, string, string>, CDNRCDNURInvoices> y)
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
				SupplyType = y.Key.SupplyType,
				InwardSupplyType = y.Key.InwardSupplyType,
				ReverseCharge = y.Key.ReverseCharge,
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
		/// GSTIN is in the key, so rows are kept apart per party even though the unregistered Excel
		/// row built from the group has no GSTIN column.
		/// </summary>
		internal dp<string, string, string, string, string, string, string, string, string, string, double, double> aeeh(CDNRCDNURInvoices x)
		{
			return new dp<string, string, string, string, string, string, string, string, string, string, double, double>(x.GSTIN, x.InvNo, x.InvDate, x.AdjInvNo, x.AdjInvDate, x.PreGST, x.DocType, x.ReasonIssueNote, x.SupplyType, x.InwardSupplyType, x.Rate, x.InvValue);
		}

		/// <summary>
		/// Only TaxableValue and Cess are summed here, so CGST, SGST and IGST are not carried onto
		/// this sheet's rows.
		/// </summary>
		internal ExcelGSTR4CDNURInvoices aeei(IGrouping<dp<string, string, string, string, string, string, string, string, string, string, double, double>, CDNRCDNURInvoices> y)
		{
			return new ExcelGSTR4CDNURInvoices
			{
				InvNo = y.Key.InvNo,
				InvDate = y.Key.InvDate,
				AdjInvNo = y.Key.AdjInvNo,
				AdjInvDate = y.Key.AdjInvDate,
				DocType = y.Key.DocType,
				SupplyType = y.Key.SupplyType,
				InwardSupplyType = y.Key.InwardSupplyType,
				InvValue = y.Key.InvValue,
				Rate = y.Key.Rate,
				TaxableValue = y.Sum((CDNRCDNURInvoices z) => z.TaxableValue),
				Cess = y.Sum((CDNRCDNURInvoices z) => z.Cess)
			};
		}

		/// <summary>
		/// Builds a new object rather than changing the input, and tags every row with Action
		/// "Add".
		/// </summary>
		internal ExcelGSTR4CDNURInvoices aeel(ExcelGSTR4CDNURInvoices x)
		{
			return new ExcelGSTR4CDNURInvoices
			{
				InvNo = x.InvNo,
				InvDate = x.InvDate,
				AdjInvNo = x.AdjInvNo,
				AdjInvDate = x.AdjInvDate,
				DocType = x.DocType,
				SupplyType = x.SupplyType,
				InwardSupplyType = x.InwardSupplyType,
				InvValue = x.InvValue,
				Rate = x.Rate,
				TaxableValue = x.TaxableValue,
				Cess = x.Cess,
				Action = "Add"
			};
		}

		/// <summary>
		/// String key for the note date, produced by PadNumbers.
		/// </summary>
		internal string aeem(ExcelGSTR4CDNURInvoices x)
		{
			return wndGSTR4ExcelCSVJSON.PadNumbers(x.InvDate);
		}

		/// <summary>
		/// String key for the note number, produced by PadNumbers.
		/// </summary>
		internal string aeen(ExcelGSTR4CDNURInvoices x)
		{
			return wndGSTR4ExcelCSVJSON.PadNumbers(x.InvNo);
		}

		/// <summary>
		/// The "." test uses the current culture's ToString, so where the decimal separator is a
		/// comma no rounding happens. Convert.ToInt32 throws OverflowException beyond the Int32
		/// range. Whole values are left alone. TaxableValue moves by the same amount as InvValue,
		/// so the gap between them is kept. Negative values also go to the nearest rupee: -12.6
		/// floors to -13, so text is 40, num is 60 and 0.40 is taken off, giving -13.00.
		/// </summary>
		internal void aeeo(ExcelGSTR4CDNURInvoices x)
		{
			if (x.InvValue.ToString().IndexOf(".") > -1 && x.InvValue - (double)Convert.ToInt32(x.InvValue) != 0.0)
			{
				// Takes the fraction after the point in hundredths, so 12.5 gives 50 and 12.345
				// gives 34.5.
				var text = Math.Round((x.InvValue - Math.Floor(x.InvValue)) * 100, 10);
				var num = 100 - text;
				// Rounds to the nearest whole rupee: 12.60 gives text 60, num 40, so 0.40 is
				// added to reach 13.00. 12.30 gives num 70, so 0.30 is taken off to reach 12.00.
				// Exactly .50 rounds up.
				if (num <= 50)
				{
					x.TaxableValue += Convert.ToDouble(num) / 100.0;
					x.InvValue += Convert.ToDouble(num) / 100.0;
				}
				else
				{
					x.TaxableValue -= Convert.ToDouble(text) / 100.0;
					x.InvValue -= Convert.ToDouble(text) / 100.0;
				}
			}
		}

		/// <summary>
		/// This key differs from the Excel one by also holding ReverseCharge and InwardSupplyType,
		/// so rows that differ in these split into separate JSON notes.
		/// </summary>
		internal dq<string, string, string, string, string, string, string, string, string, string, string, double, double> aeep(CDNRCDNURInvoices x)
		{
			return new dq<string, string, string, string, string, string, string, string, string, string, string, double, double>(x.GSTIN, x.InvNo, x.InvDate, x.AdjInvNo, x.AdjInvDate, x.PreGST, x.InwardSupplyType, x.DocType, x.ReasonIssueNote, x.SupplyType, x.ReverseCharge, x.Rate, x.InvValue);
		}

		/// <summary>
		/// Calling ToString on a null ReasonIssueNote in the key throws NullReferenceException.
		/// GSTIN and ReverseCharge are in the key but are not copied to the result.
		/// </summary>
		internal CDNRCDNURInvoices aeeq(IGrouping<dq<string, string, string, string, string, string, string, string, string, string, string, double, double>, CDNRCDNURInvoices> y)
		{
			return new CDNRCDNURInvoices
			{
				InvNo = y.Key.InvNo,
				InvDate = y.Key.InvDate,
				InvValue = y.Key.InvValue,
				AdjInvNo = y.Key.AdjInvNo,
				AdjInvDate = y.Key.AdjInvDate,
				PreGST = y.Key.PreGST,
				DocType = y.Key.DocType,
				ReasonIssueNote = y.Key.ReasonIssueNote.ToString(),
				SupplyType = y.Key.SupplyType,
				InwardSupplyType = y.Key.InwardSupplyType,
				Rate = y.Key.Rate,
				TaxableValue = y.Sum((CDNRCDNURInvoices z) => z.TaxableValue),
				CGST = y.Sum((CDNRCDNURInvoices z) => z.CGST),
				SGST = y.Sum((CDNRCDNURInvoices z) => z.SGST),
				IGST = y.Sum((CDNRCDNURInvoices z) => z.IGST),
				Cess = y.Sum((CDNRCDNURInvoices z) => z.Cess)
			};
		}

		/// <summary>
		/// Note fields map to JSON names: InvNo to nt_num, AdjInvNo and AdjInvDate to inum and idt,
		/// DocType to ntty, PreGST to p_gst and InwardSupplyType to typ. ReasonIssueNote is not
		/// carried over.
		/// </summary>
		internal CDNURG4Js aeew(CDNRCDNURInvoices x)
		{
			return new CDNURG4Js
			{
				flag = "A",
				nt_num = x.InvNo,
				nt_dt = x.InvDate,
				sply_ty = x.SupplyType,
				val = x.InvValue,
				inum = x.AdjInvNo,
				idt = x.AdjInvDate,
				ntty = x.DocType,
				p_gst = x.PreGST,
				typ = x.InwardSupplyType,
				rt = x.Rate,
				txval = x.TaxableValue,
				camt = x.CGST,
				samt = x.SGST,
				iamt = x.IGST,
				csamt = x.Cess
			};
		}

		/// <summary>
		/// String key for the JSON note date, produced by PadNumbers.
		/// </summary>
		internal string aeex(CDNURG4Js x)
		{
			return wndGSTR4ExcelCSVJSON.PadNumbers(x.nt_dt);
		}

		/// <summary>
		/// String key for the JSON note number, produced by PadNumbers.
		/// </summary>
		internal string aeey(CDNURG4Js x)
		{
			return wndGSTR4ExcelCSVJSON.PadNumbers(x.nt_num);
		}

		/// <summary>
		/// String key for the JSON note type, produced by PadNumbers.
		/// </summary>
		internal string aeez(CDNURG4Js x)
		{
			return wndGSTR4ExcelCSVJSON.PadNumbers(x.ntty);
		}

		/// <summary>
		/// Shortens values to their first character after trimming, so "Credit" gives "C" and "Yes"
		/// gives "Y". A value that is one character after trimming keeps its surrounding spaces.
		/// Only the exact text "Intra State" becomes "INTRA", and any other non-blank text becomes
		/// "INTER". Because of this, running the method twice turns "INTRA" into "INTER". Null or
		/// blank values are left unchanged.
		/// </summary>
		internal void aefa(CDNURG4Js x)
		{
			if (!string.IsNullOrWhiteSpace(x.ntty) && x.ntty.Trim().Length > 1)
			{
				x.ntty = x.ntty.Trim().Remove(1);
			}
			if (!string.IsNullOrWhiteSpace(x.p_gst) && x.p_gst.Trim().Length > 1)
			{
				x.p_gst = x.p_gst.Trim().Remove(1);
			}
			if (!string.IsNullOrWhiteSpace(x.sply_ty))
			{
				x.sply_ty = ((x.sply_ty == "Intra State") ? "INTRA" : "INTER");
			}
		}

		/// <summary>
		/// Key of the referenced adjustment voucher type.
		/// </summary>
		internal int aefb(CDNRCDNURInvoices x)
		{
			return x.RefAdjVType;
		}

		/// <summary>
		/// Keeps only rows that have a product name.
		/// </summary>
		internal bool aefc(CDNRCDNURInvoices x)
		{
			return !string.IsNullOrEmpty(x.Product);
		}

		/// <summary>
		/// Copies the product fields needed to check the product. ProdType goes to IsServc.
		/// </summary>
		internal ValidateProduct aefd(CDNRCDNURInvoices x)
		{
			return new ValidateProduct
			{
				Name = x.Product,
				HSN = x.HSN,
				Units = x.Units,
				FUnits = x.FUnits,
				ProductCode = x.ProductCode,
				ProdCategory = x.ProdCategory,
				IsServc = x.ProdType
			};
		}

		/// <summary>
		/// True only for the four note Document kinds when PreGST is exactly "No". The comparisons
		/// are ordinal and case-sensitive.
		/// </summary>
		internal bool aefe(CDNRCDNURInvoices x)
		{
			if ((x.Document == "CN-Purchase" || x.Document == "DN-Purchase" || x.Document == "CN-Sales" || x.Document == "DN-Sales") && x.PreGST == "No")
			{
				return true;
			}
			return false;
		}

		internal bool aeff(CDNRCDNURInvoices x)
		{
			if (x.Document == "CN-Purchase" && x.Document == "DN-Purchase" && x.Document != "CN-Sales" && x.Document != "DN-Sales")
			{
				return x.PreGST == "Yes";
			}
			return true;
		}

		/// <summary>
		/// Key of the referenced voucher type and number. Grouping on it and selecting with the
		/// next method gives each distinct reference pair once.
		/// </summary>
		internal bi<int, string> aefg(CDNRCDNURInvoices y)
		{
			return new bi<int, string>(y.RefAdjVType, y.RefAdjNo);
		}

		/// <summary>
		/// The result row carries only the two reference fields and nothing else.
		/// </summary>
		internal CDNRCDNURInvoices aefh(IGrouping<bi<int, string>, CDNRCDNURInvoices> y)
		{
			return new CDNRCDNURInvoices
			{
				RefAdjVType = y.Key.RefAdjVType,
				RefAdjNo = y.Key.RefAdjNo
			};
		}

		/// <summary>
		/// Same reference-pair key as aefg.
		/// </summary>
		internal bi<int, string> aefi(CDNRCDNURInvoices y)
		{
			return new bi<int, string>(y.RefAdjVType, y.RefAdjNo);
		}

		internal CDNRCDNURInvoices aefj(IGrouping<bi<int, string>, CDNRCDNURInvoices> y)
		{
			return new CDNRCDNURInvoices
			{
				RefAdjVType = y.Key.RefAdjVType,
				RefAdjNo = y.Key.RefAdjNo
			};
		}

		/// <summary>
		/// Same reference-pair key as aefg.
		/// </summary>
		internal bi<int, string> aefk(CDNRCDNURInvoices y)
		{
			return new bi<int, string>(y.RefAdjVType, y.RefAdjNo);
		}

		internal CDNRCDNURInvoices aefl(IGrouping<bi<int, string>, CDNRCDNURInvoices> y)
		{
			return new CDNRCDNURInvoices
			{
				RefAdjVType = y.Key.RefAdjVType,
				RefAdjNo = y.Key.RefAdjNo
			};
		}

		/// <summary>
		/// Only rows with PreGST "Yes" are changed. For non-B2B rows, ValidGSTIN is 0 when a GSTIN
		/// is present and 1 when it is empty. B2B rows get the reverse. Party state text and code
		/// then replace State and iState.
		/// </summary>
		internal void aefm(CDNRCDNURInvoices x)
		{
			if (x.PreGST == "Yes")
			{
				if (x.BusinessType != "B2B")
				{
					if (!string.IsNullOrEmpty(x.GSTIN))
					{
						x.ValidGSTIN = 0;
					}
					else
					{
						x.ValidGSTIN = 1;
					}
				}
				else if (x.BusinessType == "B2B")
				{
					if (string.IsNullOrEmpty(x.GSTIN))
					{
						x.ValidGSTIN = 0;
					}
					else
					{
						x.ValidGSTIN = 1;
					}
				}
				x.State = x.CVState;
				x.iState = x.CViState;
			}
		}

		/// <summary>
		/// True for B2B rows whose PurType is not 1.
		/// </summary>
		internal bool aefn(CDNRCDNURInvoices x)
		{
			if (x.BusinessType == "B2B")
			{
				return x.PurType != 1;
			}
			return false;
		}

		/// <summary>
		/// IMP and B2C rows always pass. B2B rows pass only with PurType 1, the opposite of aefn.
		/// Any other BusinessType fails both.
		/// </summary>
		internal bool aefo(CDNRCDNURInvoices x)
		{
			if (x.BusinessType != "IMP" && x.BusinessType != "B2C")
			{
				if (x.BusinessType == "B2B")
				{
					return x.PurType == 1;
				}
				return false;
			}
			return true;
		}

		/// <summary>
		/// Value read for summing note values.
		/// </summary>
		internal double aefp(CDNRCDNURInvoices x)
		{
			return x.InvValue;
		}

		/// <summary>
		/// CGST and SGST are combined into one amount to sum.
		/// </summary>
		internal double aefq(CDNRCDNURInvoices x)
		{
			return x.CGST + x.SGST;
		}

		/// <summary>
		/// IGST amount to sum.
		/// </summary>
		internal double aefr(CDNRCDNURInvoices x)
		{
			return x.IGST;
		}

		/// <summary>
		/// Keeps rows whose iStatus is 1.
		/// </summary>
		internal bool aefs(CDNRCDNURInvoices x)
		{
			return x.iStatus == 1;
		}

		/// <summary>
		/// Projects the voucher identity and numbering fields into a VoucherDocs entry.
		/// </summary>
		internal VoucherDocs aeft(CDNRCDNURInvoices x)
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
		/// True for sales-side notes only.
		/// </summary>
		internal bool aefu(CDNRCDNURInvoices x)
		{
			if (!(x.Document == "CN-Sales"))
			{
				return x.Document == "DN-Sales";
			}
			return true;
		}

		/// <summary>
		/// SupplyType compares the numeric place of supply with iState. Since aefm overwrites
		/// iState for pre-GST rows, the result depends on whether that ran first. With no taxable
		/// value and no rate, cess is folded into both values: InvValue 100 and Cess 5 give 105 for
		/// each. Otherwise InvValue is rebuilt from its parts: 1000 + 90 + 90 + 0 + 0 gives 1180.
		/// </summary>
		internal void aefv(CDNRCDNURInvoices x)
		{
			if (x.ProdCategory == "Reverse Charge")
			{
				x.ReverseCharge = "Yes";
			}
			else
			{
				x.ReverseCharge = "No";
			}
			if (x.iPlaceofSupply == x.iState)
			{
				x.SupplyType = "Intra State";
			}
			else
			{
				x.SupplyType = "Inter State";
			}
			if (x.TaxableValue == 0.0 && x.Rate == 0.0)
			{
				double num = x.InvValue + x.Cess;
				x.InvValue = num;
				x.TaxableValue = num;
			}
			else
			{
				x.InvValue = x.TaxableValue + x.CGST + x.SGST + x.IGST + x.Cess;
			}
		}

		/// <summary>
		/// Key of note number, voucher type and RoundOff, used with aefx.
		/// </summary>
		internal dc<string, int, double> aefw(CDNRCDNURInvoices y)
		{
			return new dc<string, int, double>(y.InvNo, y.VType, y.RoundOff);
		}

		/// <summary>
		/// Same result as aedy. RoundOff is added once per group.
		/// </summary>
		internal CDNRCDNURInvoices aefx(IGrouping<dc<string, int, double>, CDNRCDNURInvoices> y)
		{
			return new CDNRCDNURInvoices
			{
				InvNo = y.Key.InvNo,
				VType = y.Key.VType,
				InvValue = y.Sum((CDNRCDNURInvoices z) => z.InvValue) + Convert.ToDouble(y.Key.RoundOff)
			};
		}

		/// <summary>
		/// Key for registered notes. It includes VType, GSTIN and PlaceofSupply, so these survive
		/// into the regrouped row.
		/// </summary>
		internal dl<string, int, double, string, string, string, string, double, string, string, string, string, string, string> aefz(CDNRCDNURInvoices x)
		{
			return new dl<string, int, double, string, string, string, string, double, string, string, string, string, string, string>(x.InvNo, x.VType, x.Rate, x.InvDate, x.PlaceofSupply, x.GSTIN, x.DocType, x.InvValue, x.AdjInvNo, x.AdjInvDate, x.ReasonIssueNote, x.PreGST, x.SupplyType, x.ReverseCharge);
		}

		/// <summary>
		/// Header fields come from the key and the five tax amounts are summed per group.
		/// </summary>
		internal CDNRCDNURInvoices aega(IGrouping<dl<string, int, double, string, string, string, string, double, string, string, string, string, string, string>, CDNRCDNURInvoices> y)
		{
			return new CDNRCDNURInvoices
			{
				VType = y.Key.VType,
				GSTIN = y.Key.GSTIN,
				InvNo = y.Key.InvNo,
				InvDate = y.Key.InvDate,
				AdjInvNo = y.Key.AdjInvNo,
				AdjInvDate = y.Key.AdjInvDate,
				PreGST = y.Key.PreGST,
				DocType = y.Key.DocType,
				ReasonIssueNote = y.Key.ReasonIssueNote,
				SupplyType = y.Key.SupplyType,
				ReverseCharge = y.Key.ReverseCharge,
				InvValue = y.Key.InvValue,
				PlaceofSupply = y.Key.PlaceofSupply,
				Rate = Convert.ToDouble(y.Key.Rate),
				TaxableValue = y.Sum((CDNRCDNURInvoices z) => z.TaxableValue),
				CGST = y.Sum((CDNRCDNURInvoices z) => z.CGST),
				SGST = y.Sum((CDNRCDNURInvoices z) => z.SGST),
				IGST = y.Sum((CDNRCDNURInvoices z) => z.IGST),
				Cess = y.Sum((CDNRCDNURInvoices z) => z.Cess)
			};
		}

		/// <summary>
		/// Key for registered Excel rows, split per party GSTIN and per rate.
		/// </summary>
		internal dm<string, string, string, string, string, string, string, string, string, string, double, double> aegg(CDNRCDNURInvoices x)
		{
			return new dm<string, string, string, string, string, string, string, string, string, string, double, double>(x.GSTIN, x.InvNo, x.InvDate, x.AdjInvNo, x.AdjInvDate, x.PreGST, x.DocType, x.ReasonIssueNote, x.SupplyType, x.ReverseCharge, x.Rate, x.InvValue);
		}

		/// <summary>
		/// Calling ToString on a null GSTIN in the key throws NullReferenceException. Only
		/// TaxableValue and Cess are summed.
		/// </summary>
		internal ExcelGSTR4CDNRInvoices aegh(IGrouping<dm<string, string, string, string, string, string, string, string, string, string, double, double>, CDNRCDNURInvoices> y)
		{
			return new ExcelGSTR4CDNRInvoices
			{
				GSTIN = y.Key.GSTIN.ToString(),
				InvNo = y.Key.InvNo,
				InvDate = y.Key.InvDate,
				AdjInvNo = y.Key.AdjInvNo,
				AdjInvDate = y.Key.AdjInvDate,
				DocType = y.Key.DocType,
				SupplyType = y.Key.SupplyType,
				ReverseCharge = y.Key.ReverseCharge,
				InvValue = y.Key.InvValue,
				Rate = y.Key.Rate,
				TaxableValue = y.Sum((CDNRCDNURInvoices z) => z.TaxableValue),
				Cess = y.Sum((CDNRCDNURInvoices z) => z.Cess)
			};
		}

		/// <summary>
		/// Builds a new object and tags every row with Action "Add". The input is not changed.
		/// </summary>
		internal ExcelGSTR4CDNRInvoices aegk(ExcelGSTR4CDNRInvoices x)
		{
			return new ExcelGSTR4CDNRInvoices
			{
				GSTIN = x.GSTIN,
				InvNo = x.InvNo,
				InvDate = x.InvDate,
				AdjInvNo = x.AdjInvNo,
				AdjInvDate = x.AdjInvDate,
				DocType = x.DocType,
				SupplyType = x.SupplyType,
				ReverseCharge = x.ReverseCharge,
				InvValue = x.InvValue,
				Rate = x.Rate,
				TaxableValue = x.TaxableValue,
				Cess = x.Cess,
				Action = "Add"
			};
		}

		/// <summary>
		/// String key for the note date, produced by PadNumbers.
		/// </summary>
		internal string aegl(ExcelGSTR4CDNRInvoices x)
		{
			return wndGSTR4ExcelCSVJSON.PadNumbers(x.InvDate);
		}

		/// <summary>
		/// String key for the note number, produced by PadNumbers.
		/// </summary>
		internal string aegm(ExcelGSTR4CDNRInvoices x)
		{
			return wndGSTR4ExcelCSVJSON.PadNumbers(x.InvNo);
		}

		internal void aegn(ExcelGSTR4CDNRInvoices x)
		{
			// Same whole-rupee rounding as for unregistered notes; see that method for worked
			// numbers and the culture limit.
			if (x.InvValue.ToString().IndexOf(".") > -1 && x.InvValue - (double)Convert.ToInt32(x.InvValue) != 0.0)
			{
				var text = Math.Round((x.InvValue - Math.Floor(x.InvValue)) * 100, 10);
				var num = 100 - text;
				if (num <= 50)
				{
					x.TaxableValue += Convert.ToDouble(num) / 100.0;
					x.InvValue += Convert.ToDouble(num) / 100.0;
				}
				else
				{
					x.TaxableValue -= Convert.ToDouble(text) / 100.0;
					x.InvValue -= Convert.ToDouble(text) / 100.0;
				}
			}
		}

		/// <summary>
		/// Same key fields as aegg, used on the JSON path.
		/// </summary>
		internal dm<string, string, string, string, string, string, string, string, string, string, double, double> aego(CDNRCDNURInvoices x)
		{
			return new dm<string, string, string, string, string, string, string, string, string, string, double, double>(x.GSTIN, x.InvNo, x.InvDate, x.AdjInvNo, x.AdjInvDate, x.PreGST, x.DocType, x.ReasonIssueNote, x.SupplyType, x.ReverseCharge, x.Rate, x.InvValue);
		}

		/// <summary>
		/// Calling ToString on a null GSTIN or ReasonIssueNote in the key throws
		/// NullReferenceException. The tax amounts are summed per group.
		/// </summary>
		internal CDNRCDNURInvoices aegp(IGrouping<dm<string, string, string, string, string, string, string, string, string, string, double, double>, CDNRCDNURInvoices> y)
		{
			return new CDNRCDNURInvoices
			{
				GSTIN = y.Key.GSTIN.ToString(),
				InvNo = y.Key.InvNo,
				InvDate = y.Key.InvDate,
				AdjInvNo = y.Key.AdjInvNo,
				AdjInvDate = y.Key.AdjInvDate,
				PreGST = y.Key.PreGST,
				DocType = y.Key.DocType,
				ReasonIssueNote = y.Key.ReasonIssueNote.ToString(),
				SupplyType = y.Key.SupplyType,
				ReverseCharge = y.Key.ReverseCharge,
				InvValue = y.Key.InvValue,
				Rate = y.Key.Rate,
				TaxableValue = y.Sum((CDNRCDNURInvoices z) => z.TaxableValue),
				CGST = y.Sum((CDNRCDNURInvoices z) => z.CGST),
				SGST = y.Sum((CDNRCDNURInvoices z) => z.SGST),
				IGST = y.Sum((CDNRCDNURInvoices z) => z.IGST),
				Cess = y.Sum((CDNRCDNURInvoices z) => z.Cess)
			};
		}

		/// <summary>
		/// Unlike the unregistered JSON object, this one carries the party GSTIN as ctin and
		/// ReverseCharge as rchrg, and has no typ.
		/// </summary>
		internal CDNRG4Js aegv(CDNRCDNURInvoices x)
		{
			return new CDNRG4Js
			{
				flag = "A",
				ctin = x.GSTIN,
				nt_num = x.InvNo,
				nt_dt = x.InvDate,
				sply_ty = x.SupplyType,
				val = x.InvValue,
				inum = x.AdjInvNo,
				idt = x.AdjInvDate,
				ntty = x.DocType,
				p_gst = x.PreGST,
				rt = x.Rate,
				txval = x.TaxableValue,
				camt = x.CGST,
				samt = x.SGST,
				iamt = x.IGST,
				csamt = x.Cess,
				rchrg = x.ReverseCharge
			};
		}

		/// <summary>
		/// String key for the JSON note date, produced by PadNumbers.
		/// </summary>
		internal string aegw(CDNRG4Js x)
		{
			return wndGSTR4ExcelCSVJSON.PadNumbers(x.nt_dt);
		}

		/// <summary>
		/// String key for the JSON note number, produced by PadNumbers.
		/// </summary>
		internal string aegx(CDNRG4Js x)
		{
			return wndGSTR4ExcelCSVJSON.PadNumbers(x.nt_num);
		}

		/// <summary>
		/// String key for the JSON note type, produced by PadNumbers.
		/// </summary>
		internal string aegy(CDNRG4Js x)
		{
			return wndGSTR4ExcelCSVJSON.PadNumbers(x.ntty);
		}

		/// <summary>
		/// String key for the party GSTIN, produced by PadNumbers.
		/// </summary>
		internal string aegz(CDNRG4Js x)
		{
			return wndGSTR4ExcelCSVJSON.PadNumbers(x.ctin);
		}
	}
}
