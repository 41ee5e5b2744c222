/*
 * Condenses e-way bill line rows into print rows. First, rows that share an HSN code and unit are
 * all given one product name. Then rows that match on every header, party, transport, item, rate
 * and footer field are merged, with their quantity, value and tax amounts summed. The renaming
 * runs on the caller's own objects and must come before the grouping. Because Product is part of
 * the grouping key, giving those rows one name is what lets differently named lines with the same
 * HSN and unit collapse into one row. Any failure is written to a log file and reported to the
 * caller as a null list, not as an exception.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Web.Script.Serialization;
using System.Web;

using Microsoft.Practices.EnterpriseLibrary.Data;

using Focus.Conn;
using Focus.DatabaseFactory;
using Focus.Common.DataStructs;
using DradeVel.DataStructs;
namespace DradeVel.BL
{
    public partial class BLEWaybill
    {
        /// <summary>
        /// Returns one row per distinct combination of the grouped fields. Example: row A (HSN H1,
        /// unit U1, product Bolt, quantity 2) and row B (H1, U1, Screw, 3) are on the same invoice,
        /// with all other fields equal. They come out as a single Bolt row with quantity 5, and B's
        /// Product in the input list now reads Bolt too. An empty list yields an empty list.
        /// </summary>
        public List<EWayBillExcelJSON> GenerateEINVEWBPrintJSON(List<EWayBillExcelJSON> lstEWayBillData, Boolean bProductName, Boolean bReport, ref string sError, ref string sLogManMsg, ref Boolean bPurchase, Boolean bValidateHSN = true)
        {
            // The renaming pass is inside this try as well. If a later step fails, some input rows
            // may already have been renamed even though null is returned.
            try
            {
                // A null list throws at this Count check and ends in the catch with a null result.
                // An empty list skips the renaming, and the grouping below then runs over nothing.
                if (lstEWayBillData.Count > 0)
                {
                    string strvcHSN = string.Empty;
                    string strvcUQC = string.Empty;
                    List<EWayBillExcelJSON> lstEWayBillSum = new List<EWayBillExcelJSON>();

                    // Distinct on an anonymous type compares both members by value. Each HSN and
                    // unit combination therefore appears once, in the order it first occurs in the
                    // list.
                    var hsnUnitPairs = (from data in lstEWayBillData
                                select new
                                {
                                    sHSN = data.HSN,
                                    sUQC = data.Units
                                }).Distinct();

                    // hsnUnitPairs is lazy and reads HSN and Units, not Product, so rewriting Product
                    // inside the loop does not change the pairs being enumerated.
                    foreach (var item in hsnUnitPairs)
                    {
                        string sHSN = item.sHSN;
                        string sUQC = item.sUQC;

                        if (strvcHSN != sHSN || strvcUQC != sUQC)
                        {
                            List<EWayBillExcelJSON> lstEWayBillDataTemp = (from x in lstEWayBillData where x.HSN == sHSN && x.Units == sUQC select x).ToList();
                            if (lstEWayBillDataTemp.Count > 0)
                            {
                                lstEWayBillSum = lstEWayBillSum.Concat(lstEWayBillDataTemp).ToList();
                            }


                            // The first row in list order with this HSN and unit supplies the
                            // name. The query always has at least one match, because the pair was
                            // taken from these same rows, so indexing [0] does not throw.
                            string sProd = (from x in lstEWayBillData where x.HSN == sHSN && x.Units == sUQC select x).ToList()[0].Product;
                            List<EWayBillExcelJSON> lstEWayBillDataWithProd = (from x in lstEWayBillData where x.HSN == sHSN && x.Units == sUQC select x).ToList();
                            // Overwrites Product on the caller's objects. After the call, every
                            // input row with this HSN and unit carries that first name, whatever
                            // its own name was.
                            foreach (EWayBillExcelJSON x in lstEWayBillDataWithProd)
                            {
                                x.Product = sProd;
                            }


                            // Remembers the pair just handled, for the comparison at the top of
                            // the next pass.
                            strvcHSN = sHSN;
                            strvcUQC = sUQC;
                        }
                    }
                }

                // Every field listed here must match for rows to merge. Tax rates (IGST, CGST,
                // SGST, Cess) and footer values such as RoundOff, OtherCharges or Discount are
                // part of the key. They are copied from the group, not added, so two rows that
                // differ only in a rate stay separate rows. A field of EWayBillExcelJSON that is
                // neither in this key nor assigned below comes out with its default value.
                var lstEWayBillDistinct = (from data in lstEWayBillData
                                           group data
                                           by new { data.sBType, data.ExportType, data.VType, data.VName, data.PrefGSTIN, data.SupplyTypeAbbr, data.SupplyType, data.SubTypeCode, data.SubType, data.SubSupplyDescription,
                                                    data.DocTypeAbbr, data.DocType, data.TransactionTypeCode, data.TransactionType, data.InvNo, data.InvDate, data.iInvDate, data.PrefCompName, data.PrefAddress1, data.PrefAddress2, data.PrefCity,
                                                    data.PrefPIN, data.PrefStateCode, data.PrefStateName, data.ActualPrefStateCode, data.ActualPrefStateName, data.CustGSTIN, data.CustName, data.CustAddress1, data.CustAddress2, data.CustCity, 
                                                    data.CustPIN, data.CustStateCode, data.CustState, data.ActualCustStateCode, data.ActualCustState, data.CustVenStateCode, data.CustVenState, 
                                                    data.TransModeCode, data.TransMode, data.ApproxKM, data.TransName, data.TransId, data.iTransDate, data.TransDocNo, data.TransDate, data.VehicleNo, data.vehicleType, data.VouPlaceofSupplyCode, 
                                                    data.Product, data.ProductCode, data.HSN, data.Units,
                                                    data.IGST, data.CGST, data.SGST, data.Cess,
                                                    data.bFooterRoundOff, data.RoundOff, data.bFooterOthChg, data.OtherCharges, data.bFooterDiscount, data.Discount, data.bFooterCesNonAdVal, data.CesNonAdVal, data.bFooterStateCes, data.StateCesRate, data.StateCesAmt, data.bFooterStateCesNonAdvlAmt, data.StateCesNonAdvlAmt
                                               } into y
                                           select new EWayBillExcelJSON()
                                            {
                                                // Only Quantity, InvValue, TaxableValue and the four
                                                // tax amounts are summed across merged rows;
                                                // everything else is taken from the shared key.
                                                // SubTypeCode leaves one higher than it came in, so
                                                // 0 becomes 1. Carriage-return and line-feed
                                                // characters are removed from the four address
                                                // lines. A null address throws inside the query and
                                                // ends in the catch with a null result.
                                                sBType = y.Key.sBType,
                                                ExportType = y.Key.ExportType,
                                                VType = y.Key.VType,
                                                VName = y.Key.VName,
                                                Quantity = y.Sum(z => z.Quantity),
                                                InvValue = y.Sum(z => z.InvValue),
                                                TaxableValue = y.Sum(z => z.TaxableValue),
                                                IGSTAmount = y.Sum(z => z.IGSTAmount),
                                                CGSTAmount = y.Sum(z => z.CGSTAmount),
                                                SGSTAmount = y.Sum(z => z.SGSTAmount),
                                                CessAmount = y.Sum(z => z.CessAmount),

                                                PrefGSTIN = Convert.ToString(y.Key.PrefGSTIN),
                                                SupplyTypeAbbr = Convert.ToString(y.Key.SupplyTypeAbbr),
                                                SupplyType = Convert.ToString(y.Key.SupplyType),
                                                SubTypeCode = Convert.ToInt32(y.Key.SubTypeCode) + 1,
                                                SubType = Convert.ToString(y.Key.SubType),
                                                SubSupplyDescription = Convert.ToString(y.Key.SubSupplyDescription),

                                                DocTypeAbbr = Convert.ToString(y.Key.DocTypeAbbr),
                                                DocType = Convert.ToString(y.Key.DocType),
                                                TransactionTypeCode = Convert.ToInt32(y.Key.TransactionTypeCode),
                                                TransactionType = Convert.ToString(y.Key.TransactionType),
                                                InvNo = Convert.ToString(y.Key.InvNo),
                                                InvDate = Convert.ToString(y.Key.InvDate),
                                                iInvDate = Convert.ToInt32(y.Key.iInvDate),

                                                PrefCompName = Convert.ToString(y.Key.PrefCompName),
                                                PrefAddress1 = Convert.ToString(y.Key.PrefAddress1.Replace("\r", "").Replace("\n", "")),
                                                PrefAddress2 = Convert.ToString(y.Key.PrefAddress2.Replace("\r", "").Replace("\n", "")),
                                                PrefCity = Convert.ToString(y.Key.PrefCity),
                                                PrefPIN = Convert.ToString(y.Key.PrefPIN),
                                                PrefStateCode = Convert.ToInt32(y.Key.PrefStateCode),
                                                PrefStateName = Convert.ToString(y.Key.PrefStateName),
                                                ActualPrefStateCode = Convert.ToInt32(y.Key.ActualPrefStateCode),
                                                ActualPrefStateName = Convert.ToString(y.Key.ActualPrefStateName),

                                                CustGSTIN = Convert.ToString(y.Key.CustGSTIN),
                                                CustName = Convert.ToString(y.Key.CustName),
                                                CustAddress1 = Convert.ToString(y.Key.CustAddress1.Replace("\r", "").Replace("\n", "")),
                                                CustAddress2 = Convert.ToString(y.Key.CustAddress2.Replace("\r", "").Replace("\n", "")),
                                                CustCity = Convert.ToString(y.Key.CustCity),
                                                CustPIN = Convert.ToString(y.Key.CustPIN),
                                                CustStateCode = Convert.ToInt32(y.Key.CustStateCode),
                                                CustState = Convert.ToString(y.Key.CustState),
                                                ActualCustStateCode = Convert.ToInt32(y.Key.ActualCustStateCode),
                                                ActualCustState = Convert.ToString(y.Key.ActualCustState),

                                                CustVenStateCode = Convert.ToInt32(y.Key.CustVenStateCode),
                                                CustVenState = Convert.ToString(y.Key.CustVenState),

                                                TransModeCode = Convert.ToInt32(y.Key.TransModeCode),
                                                TransMode = Convert.ToString(y.Key.TransMode),
                                                ApproxKM = Convert.ToInt32(y.Key.ApproxKM),
                                                TransName = Convert.ToString(y.Key.TransName),
                                                TransId = Convert.ToString(y.Key.TransId),
                                                TransDocNo = Convert.ToString(y.Key.TransDocNo),
                                                TransDate = Convert.ToString(y.Key.TransDate),
                                                iTransDate = Convert.ToInt32(y.Key.iTransDate),
                                                VehicleNo = Convert.ToString(y.Key.VehicleNo),
                                                vehicleType = Convert.ToString(y.Key.vehicleType),
                                                VouPlaceofSupplyCode = Convert.ToString(y.Key.VouPlaceofSupplyCode),

                                                Product = Convert.ToString(y.Key.Product),
                                                ProductCode = Convert.ToString(y.Key.ProductCode),
                                                HSN = Convert.ToString(y.Key.HSN),
                                                Units = Convert.ToString(y.Key.Units),
                                                IGST = Convert.ToDecimal(y.Key.IGST),
                                                CGST = Convert.ToDecimal(y.Key.CGST),
                                                SGST = Convert.ToDecimal(y.Key.SGST),
                                                Cess = Convert.ToDecimal(y.Key.Cess),

                                                bFooterRoundOff = Convert.ToInt32(y.Key.bFooterRoundOff),
                                                RoundOff = Convert.ToDecimal(y.Key.RoundOff),
                                                bFooterOthChg = Convert.ToInt32(y.Key.bFooterOthChg),
                                                OtherCharges = Convert.ToDecimal(y.Key.OtherCharges),
                                                bFooterDiscount = Convert.ToInt32(y.Key.bFooterDiscount),
                                                Discount = Convert.ToDecimal(y.Key.Discount),
                                                bFooterCesNonAdVal = Convert.ToInt32(y.Key.bFooterCesNonAdVal),
                                                CesNonAdVal = Convert.ToDecimal(y.Key.CesNonAdVal),
                                                bFooterStateCes = Convert.ToInt32(y.Key.bFooterStateCes),
                                                StateCesRate = Convert.ToDecimal(y.Key.StateCesRate),
                                                StateCesAmt = Convert.ToDecimal(y.Key.StateCesAmt),
                                                bFooterStateCesNonAdvlAmt = Convert.ToInt32(y.Key.bFooterStateCesNonAdvlAmt),
                                                StateCesNonAdvlAmt = Convert.ToDecimal(y.Key.StateCesNonAdvlAmt)
                                            }
                               ).ToList();

                // ToList above runs the whole query inside the try. Errors raised while grouping,
                // summing or converting are therefore caught below instead of surfacing later in
                // the caller.
                return lstEWayBillDistinct;
            }
            catch(Exception exc)
            {
                // Only the current time, the method name and the exception message are appended to
                // this log file. The stack trace and the exception type are not kept.
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLEWaybill] GenerateEINVEWBPrintJSON : " + exc.Message);
                // Callers must test for null, which here means failure. It is distinct from the
                // empty list returned for empty input.
                return null;
            }
        }
    }
}
