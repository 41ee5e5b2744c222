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
		/// Returns one entry per row that the generated query yields; on any exception it logs,
		/// puts the message in strError and returns the rows collected so far, so callers must
		/// check strError rather than rely on an empty list.
		/// </summary>
		public List<DradeVel.DataStructs.ClsReturnsTax> GetDetailsByVTForSI(int iCompId, int iSelectediYear, int iVtype, string sVNO, List<DradeVel.DataStructs.GSTFieldsMapping> lstScreenFlds, string sBType, ref string strError, int iBookNo = 0)
		{
			List<DradeVel.DataStructs.ClsReturnsTax> list = new List<DradeVel.DataStructs.ClsReturnsTax>();
			ClsReturnsTax clsReturnsTax = new ClsReturnsTax();
			try
			{
				string empty = string.Empty;
				string empty2 = string.Empty;
				string empty3 = string.Empty;
				string empty10 = string.Empty;
				string empty12 = string.Empty;
				string empty14 = string.Empty;
				string empty15 = string.Empty;
				string empty16 = string.Empty;
				string empty17 = string.Empty;
				string empty18 = string.Empty;
				string text = string.Empty;
				int iYearID = GetiYearID.iYearID;
				int val = 0;
				// A year of -1 asks for the year before the current one as well; when the current
				// year id is above zero, the loop below runs twice, first on the current year,
				// then on the prior year.
				if (iSelectediYear == -1)
				{
					if (iYearID > 0)
					{
						iSelectediYear = iYearID - 1;
						val = 1;
					}
					else
					{
						iSelectediYear = iYearID;
					}
				}
				for (int i = 0; i <= val; i++)
				{
					// On the first pass of a two-year run iYearID keeps the current year; every
					// other pass uses iSelectediYear, so each row's iYearID records the year it
					// came from.
					iYearID = ((val == 0 || i == 1) ? iSelectediYear : iYearID);
					if (i >= 1)
					{
						List<VoucherMapping> cloesDBSectionsDataforPostReturnValues = GetCloseDBSectionsDataforPostReturnValues(iCompId, iYearID, iVtype, ref text);
						if (cloesDBSectionsDataforPostReturnValues != null && 0 < cloesDBSectionsDataforPostReturnValues.Count())
						{
							sBType = cloesDBSectionsDataforPostReturnValues[0].sSectionName;
							List<GSTFieldsMapping> list2 = GetCloseDBVoucherMappingDatabyRnVtBt(iCompId, iYearID, iVtype, sBType, ref text);
							if (list2 == null)
							{
								 TelsaRix.Schema.SetLog.Log("DradeVelUI", System.DateTime.Now.ToString() + " PostReturnsValues - " + text);
							}
							// Keeps the first mapping for each field, column and table, so a field
							// mapped twice to the same column yields one screen field.
							list2 = (from x in list2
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
							list2 = (from y in list2
							where lstFlds.Any((string x) => x == y.sFocusFieldName)
							select y).ToList();
							List<string> list3 = new List<string>
							{
								"CGST",
								"SGST",
								"IGST",
								"Cess",
								"Taxable Value"
							};
							// Any incoming screen fields are dropped so the prior year's columns
							// replace them rather than being added after them.
							if (0 < lstScreenFlds.Count())
							{
								lstScreenFlds = new List<GSTFieldsMapping>();
							}
							foreach (string item2 in list3)
							{
								// Each of the five parameters is still added with an empty column
								// when the prior year has no input mapping for it, so the query
								// always gets all five names; a mapping found with an empty column
								// adds nothing.
								if (0 < list2.Where((GSTFieldsMapping x) => x.sFocusFieldName == item2 + "Inp").Count())
								{
									string item = list2.Where((GSTFieldsMapping x) => x.sFocusFieldName == item2 + "Inp").ToList()[0].sColumn;
									if (!string.IsNullOrEmpty(item))
									{
										lstScreenFlds.Add(new GSTFieldsMapping
										{
											sColumn = item,
											sParameterName = item2
										});
									}
								}
								else
								{
									lstScreenFlds.Add(new GSTFieldsMapping
									{
										sColumn = "",
										sParameterName = item2
									});
								}
							}
						}
					}
					empty3 = GetDetailsByVTForSIQuery(iCompId, iYearID, iVtype, sVNO, lstScreenFlds, sBType, iBookNo, ref strError);
					DataSet data = objBLReg.GetData(empty3, ref text, iCompId);
					// A failed read skips this year but keeps rows already gathered from an
					// earlier pass.
					if (data == null)
					{
						continue;
					}
					int iRowsBefore = list.Count();
					for (int j = 0; j <= data.Tables[0].Rows.Count - 1; j++)
					{
						clsReturnsTax = new ClsReturnsTax();
						empty12 = Convert.ToString(data.Tables[0].Rows[j]["sAbbr"]);
						clsReturnsTax.sVt = empty12;
						empty12 = Convert.ToString(data.Tables[0].Rows[j]["sName"]);
						clsReturnsTax.VoucherType = empty12;
						empty10 = Convert.ToString(data.Tables[0].Rows[j]["iVoucherType"]);
						if (empty10 != "")
						{
							int iVType = Convert.ToInt32(data.Tables[0].Rows[j]["iVoucherType"]);
							clsReturnsTax.iVType = iVType;
						}
						empty10 = Convert.ToString(data.Tables[0].Rows[j]["InvoiceNo"]);
						clsReturnsTax.sInvoiceNo = empty10;
						int iDate = Convert.ToInt32(data.Tables[0].Rows[j]["iDate"]);
						clsReturnsTax.iDate = iDate;
						empty2 = Convert.ToString(data.Tables[0].Rows[j]["InvoiceValue"]);
						empty14 = Convert.ToString(data.Tables[0].Rows[j]["IGSTAmount"]);
						empty15 = Convert.ToString(data.Tables[0].Rows[j]["CGSTAmount"]);
						empty16 = Convert.ToString(data.Tables[0].Rows[j]["SGSTAmount"]);
						empty18 = Convert.ToString(data.Tables[0].Rows[j]["Cess"]);
						empty17 = Convert.ToString(data.Tables[0].Rows[j]["TaxableValue"]);
						// With a nonzero taxable value the amount is rebuilt as IGST + CGST + SGST
						// + Cess + taxable, e.g. 18 + 0 + 0 + 0 + 100 = 118, ignoring
						// InvoiceValue; a zero taxable value falls back to InvoiceValue when it is
						// present.
						if (empty2 != "")
						{
							if (Convert.ToString(empty17) != "")
							{
								if (!(Convert.ToDecimal(empty17) == 0m))
								{
									decimal dAmount = Convert.ToDecimal(empty14) + Convert.ToDecimal(empty15) + Convert.ToDecimal(empty16) + Convert.ToDecimal(empty18) + Convert.ToDecimal(empty17);
									clsReturnsTax.dAmount = dAmount;
								}
								else
								{
									decimal dAmount = Convert.ToDecimal(empty2);
									clsReturnsTax.dAmount = dAmount;
								}
							}
							else if (Convert.ToString(empty2) != "")
							{
								decimal dAmount = Convert.ToDecimal(empty2);
								clsReturnsTax.dAmount = dAmount;
							}
						}
						else if (Convert.ToString(empty17) != "")
						{
							// With no invoice value and a zero taxable value, dAmount is left at
							// its default.
							if (!(Convert.ToDecimal(empty17) == 0m))
							{
								decimal dAmount = Convert.ToDecimal(empty14) + Convert.ToDecimal(empty15) + Convert.ToDecimal(empty16) + Convert.ToDecimal(empty18) + Convert.ToDecimal(empty17);
								clsReturnsTax.dAmount = dAmount;
							}
						}
						else
						{
							clsReturnsTax.dAmount = 0m;
						}
						empty10 = Convert.ToString(data.Tables[0].Rows[j]["PlaceofSupply"]);
						if (empty10 != "")
						{
							int iStateCode = Convert.ToInt32(data.Tables[0].Rows[j]["PlaceofSupply"]);
							clsReturnsTax.iStateCode = iStateCode;
						}
						empty12 = Convert.ToString(data.Tables[0].Rows[j]["SPReturnsType"]);
						clsReturnsTax.sType = empty12;
						clsReturnsTax.iYearID = iYearID;
						int iIsIGST = Convert.ToInt32(data.Tables[0].Rows[j]["IsIGST"]);
						clsReturnsTax.iIsIGST = iIsIGST;
						int iBook = Convert.ToInt32(data.Tables[0].Rows[j]["iBookNo"]);
						clsReturnsTax.iBook = iBook;
						// The footer flags and their amounts are read only when the query returned
						// those columns; otherwise they keep their defaults.
						if (data.Tables[0].Columns.Contains("bFooterRoundOff"))
						{
							clsReturnsTax.bFooterRoundOff = Convert.ToInt32(data.Tables[0].Rows[j]["bFooterRoundOff"]);
							if (data.Tables[0].Columns.Contains("RoundOff"))
							{
								empty = Convert.ToString(data.Tables[0].Rows[j]["RoundOff"]);
								if (!string.IsNullOrWhiteSpace(empty))
								{
									decimal roundOff = decimal.Parse(empty, NumberStyles.Any);
									clsReturnsTax.RoundOff = roundOff;
								}
							}
						}
						if (data.Tables[0].Columns.Contains("bFooterOthChg"))
						{
							clsReturnsTax.bFooterOthChg = Convert.ToInt32(data.Tables[0].Rows[j]["bFooterOthChg"]);
							if (data.Tables[0].Columns.Contains("OtherCharges"))
							{
								empty = Convert.ToString(data.Tables[0].Rows[j]["OtherCharges"]);
								if (!string.IsNullOrWhiteSpace(empty))
								{
									decimal otherCharges = decimal.Parse(empty, NumberStyles.Any);
									clsReturnsTax.OtherCharges = otherCharges;
								}
							}
						}
						if (data.Tables[0].Columns.Contains("bFooterDiscount"))
						{
							clsReturnsTax.bFooterDiscount = Convert.ToInt32(data.Tables[0].Rows[j]["bFooterDiscount"]);
							if (data.Tables[0].Columns.Contains("Discount"))
							{
								empty = Convert.ToString(data.Tables[0].Rows[j]["Discount"]);
								if (!string.IsNullOrWhiteSpace(empty))
								{
									decimal discount = decimal.Parse(empty, NumberStyles.Any);
									clsReturnsTax.Discount = discount;
								}
							}
						}
						list.Add(clsReturnsTax);
					}
					// The adjustment below runs once, after the pass that first puts rows in the
					// list, and always on list[0].
					if (0 >= list.Count() || iRowsBefore > 0)
					{
						continue;
					}
					decimal dAmount2 = list[0].dAmount;
					// A footer round-off is counted once from the first row; otherwise round-off
					// from every row is summed, e.g. 0.20 + 0.30 adds 0.50 to the first entry.
					if (list[0].bFooterRoundOff == 1)
					{
						dAmount2 += list[0].RoundOff;
					}
					else
					{
						decimal roundOff2 = list.Sum((ClsReturnsTax x) => x.RoundOff);
						dAmount2 += roundOff2;
					}
					// Footer other charges are counted once from the first row; otherwise the
					// other charges of every row are summed.
					if (list[0].bFooterOthChg == 1)
					{
						dAmount2 += list[0].OtherCharges;
					}
					else
					{
						decimal otherCharges2 = list.Sum((ClsReturnsTax x) => x.OtherCharges);
						dAmount2 += otherCharges2;
					}
					if (list[0].bFooterDiscount == 1)
					{
						// The discount is always subtracted by its absolute value, so -5 and 5
						// both lower the amount by 5; without a footer discount nothing is taken
						// off.
						dAmount2 -= Math.Abs(list[0].Discount);
					}
					list[0].dAmount = dAmount2;
				}
				return list;
			}
			catch (Exception ex)
			{
				Focus.Common.DataStructs.FConvert.LogFile("Almeno8GSTBL.log", System.DateTime.Now.ToString() + " [BLPreferences] GetDetailsByVTForSI : " + ex.Message);
				strError = ex.Message;
				return list;
			}
		}
	}
}
