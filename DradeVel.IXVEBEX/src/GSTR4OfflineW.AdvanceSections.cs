/*
 * Builds the advance-tax sections of the GSTR4 return for one month and year and stores them on
 * the JSONREturn passed in. One stored-procedure call supplies every row. Rows of nature "Advance
 * Tax" whose voucher lookup reports iStatus 1 are marked inactive, and the rows still active are
 * summed per place of supply, rate and supply type into atadj. Rows with DocumentType "Adjustment"
 * are summed the same way into at and again into ExcelATAdj. Separate report procedures fill
 * ExcelAT and DocDeatiledATAdj. Exceptions go to getEror.GetError and are not rethrown, so
 * jSONReturn keeps only the sections assigned before a failure.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Dynamic;
using System.Linq;
using FControls;
using Focus.Common.DataStructs;
using DradeVel.DataStructs;
using TelsaRix.Schema.Models.GSTR4;
using ClosedXML.Excel;
using DradeVel.BL;
using Focus.Transactions.Web;

namespace DradeVel.IXVEBEX
{
    public partial class GSTR4OfflineW
    {
        /// <summary>
        /// Month and year are used only as stored-procedure arguments, and the method returns
        /// nothing. ExcelATAdj is assigned on every run that doesn't throw, even as an empty list.
        /// atadj, ExcelAT, at and DocDeatiledATAdj are assigned only when their source rows exist.
        /// </summary>
        public void gsac(int month, int year, JSONREturn jSONReturn)
        {
            try
            {
                // The trailing 1 is passed to the procedure unchanged. Each column below is read
                // by name, so a column missing from the result throws and ends the method in the
                // catch.
                var d1 = _database.Fill("spGSTGetAutoPopulatedReportsParams", month, year, 1);
                List<ATADJInvoices> atadj = (from DataRow x in d1.Rows
                                             select new ATADJInvoices
                                             {
                                                 PlaceofSupply = Convert.ToString(x["PlaceofSupply"]),
                                                 VType = (int)x["VType"],
                                                 VoucherNo = Convert.ToString(x["VoucherNo"]),
                                                 SupplyType = Convert.ToString(x["SupplyType"]),
                                                 Rate = Convert.ToDouble(x["Rate"]),
                                                 TaxableValue = Convert.ToDouble(x["TaxableValue"]),
                                                 CGSTAmount = Convert.ToDouble(x["CGSTAmount"]),
                                                 SGSTAmount = Convert.ToDouble(x["SGSTAmount"]),
                                                 IGSTAmount = Convert.ToDouble(x["IGSTAmount"]),
                                                 CGSTRate = Convert.ToDouble(x["CGSTRate"]),
                                                 SGSTRate = Convert.ToDouble(x["SGSTRate"]),
                                                 IGSTRate = Convert.ToDouble(x["IGSTRate"]),
                                                 NatureofDocument = Convert.ToString(x["NatureofDocument"]),
                                                 DocumentType = Convert.ToString(x["DocumentType"]),
                                                 Document = Convert.ToString(x["Document"]),
                                                 Cess = Convert.ToDouble(x["Cess"]),
                                                 iStatus = Convert.ToInt32(x["iStatus"])
                                             }).ToList();
                // With no rows, none of atadj, ExcelAT, at or DocDeatiledATAdj is touched, and the
                // queries after this block run over an empty list.
                if (atadj.Count != 0)
                {
                    // Only "Advance Tax" rows are checked here. Rows of any other nature keep the
                    // iStatus the procedure gave them.
                    List<SelectedData> ListCheckTransaction = atadj.Where(x => x.NatureofDocument == "Advance Tax").Select(x => new SelectedData { VType = x.VType, InvNo = x.VoucherNo }).ToList();
                    if (ListCheckTransaction.Count > 0)
                    {
                        List<VoucherDocs> voucherDocs = GetVoucherTypeNames(ListCheckTransaction);
                        voucherDocs.ForEach(x =>
                        {
                            // Matching is on voucher type and number. When the looked-up document
                            // has iStatus 1, every atadj row of that voucher is set to iStatus 0.
                            // This runs before atadj is summed, so those rows are left out of the
                            // totals.
                            if (ListCheckTransaction.Any(y => y.VType == x.VoucherType && y.InvNo == x.VoucherNo && x.iStatus == 1))
                            {
                                var item = atadj.Where(y => y.VType == x.VoucherType && y.VoucherNo == x.VoucherNo);
                                item.ToList().ForEach(y =>
                                {
                                    y.iStatus = 0;
                                });
                            }
                        });
                    }
                    // Only active rows are summed, but there is no DocumentType filter, so active
                    // Adjustment rows count here too. Example: two active rows with the same
                    // place, rate and type and taxable values 1000 and 500 give one entry with
                    // ad_amt 1500.
                    List<ATADJG4Js> atgg4j = (from y in atadj.Where(x => x.iStatus == 1)
                                              group y by new { y.PlaceofSupply, y.Rate, y.SupplyType } into y
                                              select new ATADJG4Js
                                              {
                                                  flag = "A",
                                                  pos = y.Key.PlaceofSupply,
                                                  sply_ty = y.Key.SupplyType,
                                                  rt = y.Key.Rate,
                                                  ad_amt = y.Sum(z => z.TaxableValue),
                                                  camt = y.Sum(z => z.CGSTAmount),
                                                  samt = y.Sum(z => z.SGSTAmount),
                                                  iamt = y.Sum(z => z.IGSTAmount),
                                                  csamt = y.Sum(z => z.Cess)
                                              }).ToList();
                    // Grouping used the raw strings, so two places of supply sharing their first
                    // two characters stay separate entries even though both end up with the same
                    // pos.
                    atgg4j.ToList().ForEach(x =>
                    {
                        x.pos = PadNumbers(x.pos);
                        x.sply_ty = PadNumbers(x.sply_ty);
                        x.rt = Convert.ToDouble(x.rt);
                        // A value longer than two characters is trimmed and cut to its first two,
                        // so " 07-AB " becomes "07". A value of two characters or fewer is kept as
                        // PadNumbers returned it, untrimmed.
                        if (!string.IsNullOrWhiteSpace(x.pos) && x.pos.Trim().Length > 2)
                        {
                            x.pos = x.pos.Trim().Remove(2);
                        }
                        // "Inter State" becomes "INTER" and "Intra State" becomes "INTRA". Values
                        // of five characters or fewer keep their case.
                        if (!string.IsNullOrWhiteSpace(x.sply_ty) && x.sply_ty.Trim().Length > 5)
                        {
                            x.sply_ty = x.sply_ty.Trim().Remove(5).ToUpper();
                        }
                    });
                    jSONReturn.atadj = atgg4j;
                    // This comes straight from its own procedure, so the iStatus changes above
                    // don't reach it. It is fetched only when atadj had rows.
                    List<ExcelGSTR4ATInvoices> ExcelAT = _database.Fill("spGSTR4ATAETAReport", month, year).ToDataSet().ToList<ExcelGSTR4ATInvoices>();
                    jSONReturn.ExcelAT = ExcelAT;
                }
                List<ATInvoices> at = new List<ATInvoices>();
                // Unlike atadj, this selection ignores iStatus, so Adjustment rows set to 0 above
                // are still included.
                at = (from x in atadj.Where(x => x.DocumentType == "Adjustment")
                      select new ATInvoices
                      {
                          VType = x.VType,
                          VoucherNo = x.VoucherNo,
                          PlaceofSupply = x.PlaceofSupply,
                          SupplyType = x.SupplyType,
                          Rate = x.Rate,
                          TaxableValue = x.TaxableValue,
                          CGSTAmount = x.CGSTAmount,
                          SGSTAmount = x.SGSTAmount,
                          IGSTAmount = x.IGSTAmount,
                          Cess = x.Cess
                      }).ToList();
                if (at.Count != 0)
                {
                    // Uses the same grouping, sums and string shaping as atadj, but only over
                    // Adjustment rows.
                    List<ATG4Js> atgg4j = (from y in at
                                           group y by new { y.PlaceofSupply, y.Rate, y.SupplyType } into y
                                           select new ATG4Js
                                           {
                                               flag = "A",
                                               pos = y.Key.PlaceofSupply,
                                               sply_ty = y.Key.SupplyType,
                                               rt = y.Key.Rate,
                                               ad_amt = y.Sum(z => z.TaxableValue),
                                               camt = y.Sum(z => z.CGSTAmount),
                                               samt = y.Sum(z => z.SGSTAmount),
                                               iamt = y.Sum(z => z.IGSTAmount),
                                               csamt = y.Sum(z => z.Cess)
                                           }).ToList();
                    atgg4j.ToList().ForEach(x =>
                    {
                        x.pos = PadNumbers(x.pos);
                        x.sply_ty = PadNumbers(x.sply_ty);
                        x.rt = Convert.ToDouble(x.rt);
                        if (!string.IsNullOrWhiteSpace(x.pos) && x.pos.Trim().Length > 2)
                        {
                            x.pos = x.pos.Trim().Remove(2);
                        }
                        if (!string.IsNullOrWhiteSpace(x.sply_ty) && x.sply_ty.Trim().Length > 5)
                        {
                            x.sply_ty = x.sply_ty.Trim().Remove(5).ToUpper();
                        }
                    });
                    jSONReturn.at = atgg4j;

                    // Fetched only when at least one Adjustment row exists.
                    List<ExcelGSTR4DocDetailedInvoices> DocDeatiledATAdj = _database.Fill("spGSTR4DocDetailedATAdjReport", month, year).ToDataSet().ToList<ExcelGSTR4DocDetailedInvoices>();
                    jSONReturn.DocDeatiledATAdj = DocDeatiledATAdj;
                }
                List<ExcelGSTR4ATADJInvoices> ExcelATAdj = new List<ExcelGSTR4ATADJInvoices>();
                // A third summary of the same Adjustment rows. It keeps only taxable value and
                // cess per place, rate and type, and sets Action to "Add". The keys come from
                // Convert.ToString, which never returns null, so the ToString calls on them can't
                // throw.
                ExcelATAdj = (from x in atadj.Where(x => x.DocumentType == "Adjustment")
                                  .GroupBy(x => new { x.PlaceofSupply, x.Rate, x.SupplyType })
                                  .Select(y => new ATADJInvoices
                                  {
                                      PlaceofSupply = y.Key.PlaceofSupply.ToString(),
                                      SupplyType = y.Key.SupplyType.ToString(),
                                      Rate = Convert.ToDouble(y.Key.Rate),
                                      TaxableValue = y.Sum(z => z.TaxableValue),
                                      Cess = y.Sum(z => z.Cess)
                                  })
                              select new ExcelGSTR4ATADJInvoices
                              {
                                  PlaceofSupply = x.PlaceofSupply,
                                  SupplyType = x.SupplyType,
                                  Rate = x.Rate,
                                  TaxableValue = x.TaxableValue,
                                  Cess = x.Cess,
                                  Action = "Add"
                              }).ToList();

                // Applies the same padding and truncation as the JSON sections, so the Excel rows
                // carry the same pos and supply-type codes.
                ExcelATAdj.ToList().ForEach(x =>
                {
                    x.PlaceofSupply = PadNumbers(x.PlaceofSupply);
                    x.SupplyType = PadNumbers(x.SupplyType);
                    x.Rate = Convert.ToDouble(x.Rate);
                    if (!string.IsNullOrWhiteSpace(x.PlaceofSupply) && x.PlaceofSupply.Trim().Length > 2)
                    {
                        x.PlaceofSupply = x.PlaceofSupply.Trim().Remove(2);
                    }
                    if (!string.IsNullOrWhiteSpace(x.SupplyType) && x.SupplyType.Trim().Length > 5)
                    {
                        x.SupplyType = x.SupplyType.Trim().Remove(5).ToUpper();
                    }
                });
                jSONReturn.ExcelATAdj = ExcelATAdj;
            }
            catch (Exception ex)
            {

                // The message is held only in a local. Callers get no error signal and can tell a
                // failure only by which jSONReturn sections are left unset.
                var eror = getEror.GetError(ex);
                string Message = eror.Message;
            }
        }
    }
}
