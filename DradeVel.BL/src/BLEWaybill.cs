/*
 * Unifies product names, merges matching lines and validates a batch of e-way bill rows.
 * GenerateJSONandExcelData first gives every row that shares an HSN and unit pair the product name
 * of the first such row, changing those row objects in place. It then groups the rows on all
 * header, party, transport, product, rate and footer fields and sums the quantity and amount
 * columns, so lines that agree on all of them collapse into one. Last, the first grouped row's
 * voucher type decides whether the batch counts as a purchase. One of two validators then runs,
 * and the method returns the grouped list, or null on rejection or any exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FControls;
using Focus.Common.DataStructs;
using DradeVel.DataStructs;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace DradeVel.BL
{
    public partial class BLEWaybill
    {
        /// <summary>
        /// Takes raw rows and returns consolidated rows, or null when validation rejects them or an
        /// exception is thrown. bPurchase is written whenever at least one grouped row exists, so
        /// callers read it as an output. sError is handed to the voucher-type lookup and sLogManMsg
        /// to the validators. bProductName and bValidateHSN pass unchanged to whichever validator
        /// runs, and bReport chooses between them. An empty input list yields an empty list without
        /// validation, and bPurchase then keeps whatever the caller set.
        /// </summary>
        public List<EWayBillExcelJSON> GenerateJSONandExcelData(List<EWayBillExcelJSON> lstEWayBillData, bool bProductName, bool bReport, ref string sError, ref string sLogManMsg, ref bool bPurchase, bool bValidateHSN = true)
        {
            // Everything, including both queries and validation, runs inside this try. Any
            // failure, such as a null input list or a null address field reaching Replace, ends in
            // the catch below as a logged null result.
            try
            {
                // The product-unification pass only runs for a non-empty list. The grouping below
                // still runs regardless and simply produces an empty list from an empty input.
                if (lstEWayBillData.Count > 0)
                {
                    // sTempHSN and sTempUQC hold the HSN and unit of the previous row, so a run of
                    // consecutive rows with the same pair is handled once, on its first row.
                    string sTempHSN = string.Empty;
                    string sTempUQC = string.Empty;
                    List<EWayBillExcelJSON> lstTemp = new List<EWayBillExcelJSON>();
                    List<EWayBillExcelJSON> lstEWayBillDataOrdered = lstEWayBillData;
                    // Rows with the same HSN and unit that are not adjacent are handled again when
                    // the pair reappears after a different one. That repeat leaves names
                    // unchanged, because the first matching row already carries the shared product
                    // name.
                    for (int i = 0; i < lstEWayBillData.Count; i++)
                    {
                        string sHSN = lstEWayBillData[i].HSN;
                        string sUQC = lstEWayBillData[i].Units;

                        // Example: rows (1001, NOS), (1001, NOS), (2002, KGS), (1001, NOS) enter
                        // this block at the first, third and fourth rows but not at the second.
                        if (sTempHSN != sHSN || sTempUQC != sUQC)
                        {
                            List<EWayBillExcelJSON> lstHSNTemp = (from x in lstEWayBillDataOrdered
                                                                  where x.HSN == sHSN && x.Units == sUQC
                                                                  select x).ToList();
                            if (lstHSNTemp.Count > 0)
                            {
                                lstTemp = lstTemp.Concat(lstHSNTemp).ToList();
                            }
                            // Taking element zero cannot fail here, because row i itself matches
                            // its own HSN and unit. The first match in list order supplies the
                            // name for the whole pair.
                            string sPdt = (from x in lstEWayBillData
                                           where x.HSN == sHSN && x.Units == sUQC
                                           select x).ToList()[0].Product;
                            List<EWayBillExcelJSON> lstHSN = (from x in lstEWayBillData
                                                              where x.HSN == sHSN && x.Units == sUQC
                                                              select x).ToList();
                            // Every row with this HSN and unit gets that one product name. For
                            // example, rows named "Bolt" and "Screw" under the same HSN and unit
                            // both become "Bolt" if "Bolt" comes first. These are the caller's own
                            // row objects, so the caller's list sees the renamed products as well.
                            foreach (EWayBillExcelJSON itm in lstHSN)
                            {
                                itm.Product = sPdt;
                            }
                            // Remember the pair just processed so the next row is compared against
                            // it rather than against the first row.
                            sTempHSN = sHSN;
                            sTempUQC = sUQC;

                        }
                    }

                }

                // Grouping on the full set of descriptive, rate and footer fields, Product
                // included, means rows merge only when every one of them matches. Because product
                // names were just unified, same-HSN-and-unit lines of one invoice with equal rates
                // and footer values collapse into a single line. Example: two such rows with
                // quantities 2 and 3 and taxable values 100 and 150 become one row with quantity 5
                // and taxable value 250.
                List<EWayBillExcelJSON> lstEWayBillDataTemp = (from x in lstEWayBillData
                                                               group x by new
                                                               {
                                                                   x.sBType,
                                                                   x.ExportType,
                                                                   x.VType,
                                                                   x.VName,
                                                                   x.PrefGSTIN,
                                                                   x.SupplyTypeAbbr,
                                                                   x.SupplyType,
                                                                   x.SubTypeCode,
                                                                   x.SubType,
                                                                   x.SubSupplyDescription,
                                                                   x.DocTypeAbbr,
                                                                   x.DocType,
                                                                   x.TransactionTypeCode,
                                                                   x.TransactionType,
                                                                   x.InvNo,
                                                                   x.InvDate,
                                                                   x.iInvDate,
                                                                   x.PrefCompName,
                                                                   x.PrefAddress1,
                                                                   x.PrefAddress2,
                                                                   x.PrefCity,
                                                                   x.PrefPIN,
                                                                   x.PrefStateCode,
                                                                   x.PrefStateName,
                                                                   x.ActualPrefStateCode,
                                                                   x.ActualPrefStateName,
                                                                   x.CustGSTIN,
                                                                   x.CustName,
                                                                   x.CustAddress1,
                                                                   x.CustAddress2,
                                                                   x.CustCity,
                                                                   x.CustPIN,
                                                                   x.CustStateCode,
                                                                   x.CustState,
                                                                   x.ActualCustStateCode,
                                                                   x.ActualCustState,
                                                                   x.CustVenStateCode,
                                                                   x.CustVenState,
                                                                   x.TransModeCode,
                                                                   x.TransMode,
                                                                   x.ApproxKM,
                                                                   x.TransName,
                                                                   x.TransId,
                                                                   x.iTransDate,
                                                                   x.TransDocNo,
                                                                   x.TransDate,
                                                                   x.VehicleNo,
                                                                   x.vehicleType,
                                                                   x.VouPlaceofSupplyCode,
                                                                   x.Product,
                                                                   x.ProductCode,
                                                                   x.HSN,
                                                                   x.Units,
                                                                   x.IGST,x.CGST,x.SGST,x.Cess,x.bFooterRoundOff,x.RoundOff,x.bFooterOthChg,x.OtherCharges,x.bFooterDiscount,x.Discount,x.bFooterCesNonAdVal,x.CesNonAdVal,
                                                                   x.bFooterStateCes,x.StateCesRate,x.StateCesAmt,x.bFooterStateCesNonAdvlAmt,x.StateCesNonAdvlAmt
                                                               } into y
                                                               select new EWayBillExcelJSON
                                                               {
                                                                   // Only Quantity, InvValue, TaxableValue and the four
                                                                   // tax amount columns are summed; every other field
                                                                   // is copied from the group key. SubTypeCode is
                                                                   // stored one higher than the key value, so a key of
                                                                   // 0 becomes 1. The four address lines have carriage
                                                                   // returns and line feeds removed, so each stays on a
                                                                   // single line in the output.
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
                                                                   RoundOff= Convert.ToDecimal(y.Key.RoundOff),
                                                                   bFooterOthChg = Convert.ToInt32(y.Key.bFooterOthChg),
                                                                   OtherCharges= Convert.ToDecimal(y.Key.OtherCharges),
                                                                   bFooterDiscount = Convert.ToInt32(y.Key.bFooterDiscount),
                                                                   Discount= Convert.ToDecimal(y.Key.Discount),
                                                                   bFooterCesNonAdVal= Convert.ToInt32(y.Key.bFooterCesNonAdVal),
                                                                   CesNonAdVal= Convert.ToDecimal(y.Key.CesNonAdVal),
                                                                   bFooterStateCes= Convert.ToInt32(y.Key.bFooterStateCes),
                                                                   StateCesRate = Convert.ToDecimal(y.Key.StateCesRate),
                                                                   StateCesAmt= Convert.ToDecimal(y.Key.StateCesAmt),
                                                                   bFooterStateCesNonAdvlAmt = Convert.ToInt32(y.Key.bFooterStateCesNonAdvlAmt),
                                                                   StateCesNonAdvlAmt= Convert.ToDecimal(y.Key.StateCesNonAdvlAmt)
                                                               }).ToList();
                // The purchase check and validation happen only when grouping produced rows; an
                // empty result skips both and is returned as is.
                if (lstEWayBillDataTemp.Count > 0)
                {
                    // bPurchase is reset before the lookup so that a value passed in by the caller
                    // does not survive when the voucher type is not found or the lookup returns
                    // null.
                    bPurchase = false;
                    // The lookup returns voucher type IDs for the listed base voucher type codes,
                    // with any error text written into sError. The trailing zero is passed through
                    // as given.
                    List<IdNamePair> lstTypes = objBLgen.GetVTypesByBaseVType("2560,1280,768,2304,7936,8192", ref sError, 0);
                    if (lstTypes != null)
                    {
                        // Only the first grouped row's VType is checked, so that one row decides
                        // whether the whole batch is validated as a purchase.
                        if ((from x in lstTypes where x.ID == lstEWayBillDataTemp[0].VType select x).Count() > 0)
                        {
                            bPurchase = true;
                        }
                    }
                    // bReport selects the report-side validator. Both validators receive the
                    // grouped rows rather than the raw input, so they see summed quantities and
                    // the unified product names.
                    if (bReport == true)
                    {
                        if (!CheckValidDataReportLog(lstEWayBillDataTemp, bPurchase, bProductName, ref sLogManMsg, bValidateHSN))
                        {
                            // The caller gets null, the same result as the exception path below.
                            return null;
                        }
                    }
                    else
                    {
                        // The non-report validator receives exactly the same arguments as the
                        // report one.
                        if (!CheckValidDataLog(lstEWayBillDataTemp, bPurchase, bProductName, ref sLogManMsg, bValidateHSN))
                        {
                            return null;
                        }
                    }
                }
                // The returned rows are new objects built by the grouping, separate from the input
                // rows whose product names were changed above.
                return lstEWayBillDataTemp;

            }
            catch (Exception ex)
            {
                // Only the exception message is written, with a timestamp and the method name, to
                // a fixed log file; the stack trace is not kept. sError is not set on this path,
                // so callers cannot tell this failure from a validation failure by sError alone.
                FConvert.LogFile("Almeno8GSTBL.log", DateTime.Now.ToString() + " [BLEWaybill] GenerateJSONandExcelData : " + ex.Message);
                return null;
            }
        }
    }
}
