/*
 * Reads tax-return rows for one voucher type and number, builds one ClsReturnsTax per row with a
 * computed invoice amount, and returns them as a list. The query text comes from
 * GetDetailsByVTForSIQuery and runs through objBLReg.GetData. When the caller passes -1 as the
 * year, a second pass reads the previous year. That pass first rebuilds the screen-field mapping
 * from the closed-database voucher mapping. After the first pass that yields rows, the first row's
 * amount is adjusted for round-off, other charges and footer discount. Any exception is logged and
 * copied to strError, and the rows gathered so far are still returned.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using DradeVel.DataStructs;
namespace DradeVel.BL
{
	public partial class BLPreferences
	{
		/// <summary>
		/// iSelectediYear of -1 asks for the year held in GetiYearID and the one before it; any
		/// other value reads only that year. strError receives the exception message on failure,
		/// and lstScreenFlds and sBType may be replaced during the second pass.
		/// </summary>
		public List<DradeVel.DataStructs.ClsReturnsTax> GetDetailsByVTForSI(int iCompId, int iSelectediYear, int iVtype, string sVNO, List<DradeVel.DataStructs.GSTFieldsMapping> lstScreenFlds, string sBType, ref string strError, int iBookNo = 0)
		{
			// Created before the try block so that the catch can return whatever rows were already
			// added.
			List<DradeVel.DataStructs.ClsReturnsTax> lstReturnsTax = new List<DradeVel.DataStructs.ClsReturnsTax>();
			ClsReturnsTax clsReturnsTax = new ClsReturnsTax();
			try
			{
				string sFooterAmount = string.Empty;
				string sInvoiceValue = string.Empty;
				string sQuery = string.Empty;
				string sRowValue = string.Empty;
				string sRowText = string.Empty;
				string sIGSTAmount = string.Empty;
				string sCGSTAmount = string.Empty;
				string sSGSTAmount = string.Empty;
				string sTaxableValue = string.Empty;
				string sCess = string.Empty;
				string sReadError = string.Empty;
				int iYearID = GetiYearID.iYearID;
				// 0 means a single pass, 1 means two passes (i = 0 and i = 1).
				int iLastPass = 0;
				// Example: with GetiYearID.iYearID = 5, iSelectediYear becomes 4 and two passes
				// run, on year 5 and then year 4; with iYearID = 0, a single pass runs on year 0.
				if (iSelectediYear == -1)
				{
					if (iYearID > 0)
					{
						iSelectediYear = iYearID - 1;
						iLastPass = 1;
					}
					else
					{
						iSelectediYear = iYearID;
					}
				}
				for (int i = 0; i <= iLastPass; i++)
				{
					// With one pass this picks iSelectediYear; with two passes, i = 0 keeps the
					// held year and i = 1 switches to iSelectediYear, the previous year.
					iYearID = ((iLastPass == 0 || i == 1) ? iSelectediYear : iYearID);
					if (i >= 1)
					{
						// Only the previous-year pass gets here; the first section name it returns
						// replaces sBType for that year's query.
						List<VoucherMapping> cloesDBSectionsDataforPostReturnValues = GetCloseDBSectionsDataforPostReturnValues(iCompId, iYearID, iVtype, ref sReadError);
						if (cloesDBSectionsDataforPostReturnValues != null && 0 < cloesDBSectionsDataforPostReturnValues.Count())
						{
							sBType = cloesDBSectionsDataforPostReturnValues[0].sSectionName;
							List<GSTFieldsMapping> lstPriorYearFlds = GetCloseDBVoucherMappingDatabyRnVtBt(iCompId, iYearID, iVtype, sBType, ref sReadError);
							if (lstPriorYearFlds == null)
							{
								 TelsaRix.Schema.SetLog.Log("DradeVelUI", System.DateTime.Now.ToString() + " PostReturnsValues - " + sReadError);
							}
							// Keeps the first mapping for each focus field, column and table
							// combination, so repeated entries don't produce repeated parameters.
							lstPriorYearFlds = (from x in lstPriorYearFlds
							group x by new
							{
								sFocusFieldName = x.sFocusFieldName,
								sColumn = x.sColumn,
								sTableName = x.sTableName
							} into y
							select y.First()).ToList();
							List<string> lstFlds = new List<string>
							{
								"CGSTInp",
								"SGSTInp",
								"IGSTInp",
								"CessInp",
								"Taxable ValueInp"
							};
							// Only the five input-side tax fields are kept; every other mapping is
							// dropped before the screen fields are rebuilt.
							lstPriorYearFlds = (from y in lstPriorYearFlds
							where lstFlds.Any((string x) => x == y.sFocusFieldName)
							select y).ToList();
							List<string> lstParameters = new List<string>
							{
								"CGST",
								"SGST",
								"IGST",
								"Cess",
								"Taxable Value"
							};
							// When the incoming list has entries it is swapped for a new one,
							// leaving the caller's list untouched; an empty incoming list is
							// filled in place.
							if (0 < lstScreenFlds.Count())
							{
								lstScreenFlds = new List<GSTFieldsMapping>();
							}
							// Each of the five parameters gets exactly one entry, with an empty
							// column when the prior year has no mapping for it, so the query
							// always sees all five names.
							foreach (string sParameter in lstParameters)
							{
								if (0 < lstPriorYearFlds.Where((GSTFieldsMapping x) => x.sFocusFieldName == sParameter + "Inp").Count())
								{
									string sInputColumn = lstPriorYearFlds.Where((GSTFieldsMapping x) => x.sFocusFieldName == sParameter + "Inp").ToList()[0].sColumn;
									if (!string.IsNullOrEmpty(sInputColumn))
									{
										lstScreenFlds.Add(new GSTFieldsMapping
										{
											sColumn = sInputColumn,
											sParameterName = sParameter
										});
									}
								}
								else
								{
									lstScreenFlds.Add(new GSTFieldsMapping
									{
										sColumn = "",
										sParameterName = sParameter
									});
								}
							}
						}
					}
					sQuery = GetDetailsByVTForSIQuery(iCompId, iYearID, iVtype, sVNO, lstScreenFlds, sBType, iBookNo, ref strError);
					DataSet dsDetails = objBLReg.GetData(sQuery, ref sReadError, iCompId);
					// A null DataSet skips this year entirely; the loop moves on to the next pass,
					// if any.
					if (dsDetails == null)
					{
						continue;
					}
					// The count before this pass decides below whether this is the first pass to
					// contribute rows.
					int iRowsBefore = lstReturnsTax.Count();
					for (int j = 0; j <= dsDetails.Tables[0].Rows.Count - 1; j++)
					{
						clsReturnsTax = new ClsReturnsTax();
						sRowText = Convert.ToString(dsDetails.Tables[0].Rows[j]["sAbbr"]);
						clsReturnsTax.sVt = sRowText;
						sRowText = Convert.ToString(dsDetails.Tables[0].Rows[j]["sName"]);
						clsReturnsTax.VoucherType = sRowText;
						sRowValue = Convert.ToString(dsDetails.Tables[0].Rows[j]["iVoucherType"]);
						if (sRowValue != "")
						{
							int iVType = Convert.ToInt32(dsDetails.Tables[0].Rows[j]["iVoucherType"]);
							clsReturnsTax.iVType = iVType;
						}
						sRowValue = Convert.ToString(dsDetails.Tables[0].Rows[j]["InvoiceNo"]);
						clsReturnsTax.sInvoiceNo = sRowValue;
						// iDate, IsIGST and iBookNo are converted without a blank check, so a
						// DBNull there raises and ends in the catch block.
						int iDate = Convert.ToInt32(dsDetails.Tables[0].Rows[j]["iDate"]);
						clsReturnsTax.iDate = iDate;
						sInvoiceValue = Convert.ToString(dsDetails.Tables[0].Rows[j]["InvoiceValue"]);
						sIGSTAmount = Convert.ToString(dsDetails.Tables[0].Rows[j]["IGSTAmount"]);
						sCGSTAmount = Convert.ToString(dsDetails.Tables[0].Rows[j]["CGSTAmount"]);
						sSGSTAmount = Convert.ToString(dsDetails.Tables[0].Rows[j]["SGSTAmount"]);
						sCess = Convert.ToString(dsDetails.Tables[0].Rows[j]["Cess"]);
						sTaxableValue = Convert.ToString(dsDetails.Tables[0].Rows[j]["TaxableValue"]);
						// Example: with InvoiceValue 120, TaxableValue 100, CGST 9, SGST 9, IGST 0
						// and Cess 0, the amount is the component sum 118. A TaxableValue of 0
						// falls back to the invoice value, 120. The sum path converts every tax
						// string.
						if (sInvoiceValue != "")
						{
							if (Convert.ToString(sTaxableValue) != "")
							{
								if (!(Convert.ToDecimal(sTaxableValue) == 0m))
								{
									decimal dAmount = Convert.ToDecimal(sIGSTAmount) + Convert.ToDecimal(sCGSTAmount) + Convert.ToDecimal(sSGSTAmount) + Convert.ToDecimal(sCess) + Convert.ToDecimal(sTaxableValue);
									clsReturnsTax.dAmount = dAmount;
								}
								else
								{
									decimal dAmount = Convert.ToDecimal(sInvoiceValue);
									clsReturnsTax.dAmount = dAmount;
								}
							}
							else if (Convert.ToString(sInvoiceValue) != "")
							{
								decimal dAmount = Convert.ToDecimal(sInvoiceValue);
								clsReturnsTax.dAmount = dAmount;
							}
						}
						else if (Convert.ToString(sTaxableValue) != "")
						{
							if (!(Convert.ToDecimal(sTaxableValue) == 0m))
							{
								decimal dAmount = Convert.ToDecimal(sIGSTAmount) + Convert.ToDecimal(sCGSTAmount) + Convert.ToDecimal(sSGSTAmount) + Convert.ToDecimal(sCess) + Convert.ToDecimal(sTaxableValue);
								clsReturnsTax.dAmount = dAmount;
							}
						}
						else
						{
							clsReturnsTax.dAmount = 0m;
						}
						sRowValue = Convert.ToString(dsDetails.Tables[0].Rows[j]["PlaceofSupply"]);
						if (sRowValue != "")
						{
							int iStateCode = Convert.ToInt32(dsDetails.Tables[0].Rows[j]["PlaceofSupply"]);
							clsReturnsTax.iStateCode = iStateCode;
						}
						sRowText = Convert.ToString(dsDetails.Tables[0].Rows[j]["SPReturnsType"]);
						clsReturnsTax.sType = sRowText;
						clsReturnsTax.iYearID = iYearID;
						int iIsIGST = Convert.ToInt32(dsDetails.Tables[0].Rows[j]["IsIGST"]);
						clsReturnsTax.iIsIGST = iIsIGST;
						int iBook = Convert.ToInt32(dsDetails.Tables[0].Rows[j]["iBookNo"]);
						clsReturnsTax.iBook = iBook;
						// Footer columns are optional in the result set, so each is looked up by
						// name first; the flag is read even when the matching amount column is
						// absent.
						if (dsDetails.Tables[0].Columns.Contains("bFooterRoundOff"))
						{
							clsReturnsTax.bFooterRoundOff = Convert.ToInt32(dsDetails.Tables[0].Rows[j]["bFooterRoundOff"]);
							if (dsDetails.Tables[0].Columns.Contains("RoundOff"))
							{
								sFooterAmount = Convert.ToString(dsDetails.Tables[0].Rows[j]["RoundOff"]);
								if (!string.IsNullOrWhiteSpace(sFooterAmount))
								{
									// NumberStyles.Any lets the text carry signs, thousands
									// separators or currency symbols under the current culture.
									decimal roundOff = decimal.Parse(sFooterAmount, NumberStyles.Any);
									clsReturnsTax.RoundOff = roundOff;
								}
							}
						}
						if (dsDetails.Tables[0].Columns.Contains("bFooterOthChg"))
						{
							clsReturnsTax.bFooterOthChg = Convert.ToInt32(dsDetails.Tables[0].Rows[j]["bFooterOthChg"]);
							if (dsDetails.Tables[0].Columns.Contains("OtherCharges"))
							{
								sFooterAmount = Convert.ToString(dsDetails.Tables[0].Rows[j]["OtherCharges"]);
								if (!string.IsNullOrWhiteSpace(sFooterAmount))
								{
									decimal otherCharges = decimal.Parse(sFooterAmount, NumberStyles.Any);
									clsReturnsTax.OtherCharges = otherCharges;
								}
							}
						}
						if (dsDetails.Tables[0].Columns.Contains("bFooterDiscount"))
						{
							clsReturnsTax.bFooterDiscount = Convert.ToInt32(dsDetails.Tables[0].Rows[j]["bFooterDiscount"]);
							if (dsDetails.Tables[0].Columns.Contains("Discount"))
							{
								sFooterAmount = Convert.ToString(dsDetails.Tables[0].Rows[j]["Discount"]);
								if (!string.IsNullOrWhiteSpace(sFooterAmount))
								{
									decimal discount = decimal.Parse(sFooterAmount, NumberStyles.Any);
									clsReturnsTax.Discount = discount;
								}
							}
						}
						lstReturnsTax.Add(clsReturnsTax);
					}
					// The adjustment below runs once, after the pass that first puts rows in the
					// list, and always on lstReturnsTax[0].
					if (0 >= lstReturnsTax.Count() || iRowsBefore > 0)
					{
						continue;
					}
					// Example: with dAmount 1000, bFooterRoundOff 1 with RoundOff 0.40,
					// bFooterOthChg 0 with row other charges 10 and 5, and bFooterDiscount 1 with
					// Discount -20, the first row ends at 1000 + 0.40 + 15 - 20 = 995.40.
					decimal dFirstRowAmount = lstReturnsTax[0].dAmount;
					if (lstReturnsTax[0].bFooterRoundOff == 1)
					{
						dFirstRowAmount += lstReturnsTax[0].RoundOff;
					}
					else
					{
						// Without a footer round-off, the round-offs of every row in the list are
						// summed, and at this point all of them come from this pass.
						decimal dRoundOffSum = lstReturnsTax.Sum((ClsReturnsTax x) => x.RoundOff);
						dFirstRowAmount += dRoundOffSum;
					}
					// Footer other charges are counted once from the first row; otherwise the
					// other charges of every row are summed.
					if (lstReturnsTax[0].bFooterOthChg == 1)
					{
						dFirstRowAmount += lstReturnsTax[0].OtherCharges;
					}
					else
					{
						decimal dOtherChargesSum = lstReturnsTax.Sum((ClsReturnsTax x) => x.OtherCharges);
						dFirstRowAmount += dOtherChargesSum;
					}
					// The discount is subtracted as an absolute value, so a stored -20 or 20 both
					// reduce the amount by 20; non-footer discounts are not applied here.
					if (lstReturnsTax[0].bFooterDiscount == 1)
					{
						dFirstRowAmount -= Math.Abs(lstReturnsTax[0].Discount);
					}
					lstReturnsTax[0].dAmount = dFirstRowAmount;
				}
				return lstReturnsTax;
			}
			catch (Exception ex)
			{
				// The message goes to a log file and to strError; callers should check strError,
				// since a partial list is returned the same way as a full one.
				Focus.Common.DataStructs.FConvert.LogFile("Almeno8GSTBL.log", System.DateTime.Now.ToString() + " [BLPreferences] GetDetailsByVTForSI : " + ex.Message);
				strError = ex.Message;
				return lstReturnsTax;
			}
		}
	}
}
