/*
 * Collects GST sales and purchase invoice rows for one company into a SalesPurchaseData, alongside
 * helpers that write JSON text to a file, map DataTable rows onto typed objects and look up a
 * master id by name. GetSalesPurchaseData reads the company's section mapping and narrows it with
 * LoadSalesPurchaseVouchers. For each mapped voucher and section it then builds SQL fragments:
 * extra select columns, header columns used and a business-type filter. It passes these to
 * GetSalesInvoiceRate or GetPurchaseInvoicesData, converts each returned table with ConvertToList
 * and appends the rows to a running list. The methods share the class fields strError and
 * objBLGen, and every failure is logged and turned into a null, false, empty or zero result rather
 * than thrown.
 */
using Focus.Common.DataStructs;
using Newtonsoft.Json;
using System;
using Common = Focus.Common;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.IO;
using DradeVel.DataStructs;
using DradeVel.BL;
using System.Reflection;
using FControls;

namespace DradeVel.IXVEBEX
{
    public partial class DataImportExportW
    {
        /// <summary>
        /// Returns null on any failed lookup, missing mapping or exception, and rows already
        /// collected are discarded. Otherwise each list holds the rows from every mapped voucher on
        /// its side, and a list stays null when no query for that side returned a table.
        /// </summary>
        public SalesPurchaseData GetSalesPurchaseData(int iCompId, bool Sales, bool Purchase, GSTPreferences objPref, int iPrefPlaceofSupply, ref string sLogPath, string MenuName)
        {
            try
            {

                var objdata = new SalesPurchaseData();
                var obj_blPref = new BLPreferences();

                var objblgstr3b = new BLGSTR3B();


                var objWblgen = new IxlaBex.GST.BL.BLGeneralW();
                int ishippingDetails = 0;
                int iShipAddIsASeperateMaster = -1;
                String sPlaceofSupply = String.Empty;
                String sPortCode = String.Empty;

                String sBTypeJoin = String.Empty;
                String sColVal = String.Empty;
                String sColValWhere = String.Empty;

                List<GSTFieldsMapping> objgstfields = null;
                List<GSTFieldsMapping> lstgstfields = new List<GSTFieldsMapping>();
                List<GSTFieldsMapping> GRBTotal = new List<GSTFieldsMapping>();

                var salesData = new List<SalesData>();
                var purchaseData = new List<PurchaseData>();
                string sectionname = String.Empty;
                string returntype = String.Empty;
                int VoucherType = 0;

                List<VoucherMapping> lstSalesPUrcdet = new List<VoucherMapping>();
                List<VoucherMapping> lstgetnature = new List<VoucherMapping>();



                ishippingDetails = objPref.iShippingDetails;
                iShipAddIsASeperateMaster = objPref.iShipAddIsASeperateMaster;

                // A null list means the lookup failed and strError holds the reason. An empty list
                // means nothing is mapped. Both end the call with null.
                lstSalesPUrcdet = objblgstr3b.GetSectionsDatafor3B(iCompId, ref strError);

                if (lstSalesPUrcdet == null)
                {
                    Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTWBL.log", DateTime.Now.ToString() + " [DataImportExport] GetSalesPurchaseData :" + strError);
                    return null;
                }

                if (lstSalesPUrcdet.Count <= 0)
                {
                    Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTWBL.log", DateTime.Now.ToString() + " [DataImportExport] GetSalesPurchaseData :No vouchers are mapped in Voucher Mapping screen under preferences level.");
                    return null;
                }

                // Keeps only mapped entries whose voucher type is among those returned for
                // "3328,768". An empty result skips the loop, so the call returns a
                // SalesPurchaseData with both lists null.
                lstgetnature = LoadSalesPurchaseVouchers(lstSalesPUrcdet);

                List<IdNamePair> lstvoucherToRIVouchers = new List<IdNamePair>();
                List<IdNamePair> lstPSVouchers = new List<IdNamePair>();

                // Voucher types listed under "768" are the ones marked "Inward" below. A null list
                // aborts the call.
                lstvoucherToRIVouchers = objBLGen.GetVoucherByVType("768", ref strError);

                if (lstvoucherToRIVouchers == null)
                {
                    Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTWBL.log", DateTime.Now.ToString() + " [DataImportExport] GetSalesPurchaseData :" + strError);
                    return null;
                }

                lstPSVouchers = objBLGen.GetVoucherByVType("3328", ref strError);

                // The flag is written onto the shared VoucherMapping objects, so the loop below
                // reads "Inward" as sRetrunName for these entries. Other entries keep the value
                // from the mapping.
                foreach (var item in lstgetnature)
                {
                    if (lstvoucherToRIVouchers.Where(x => x.ID == item.iVoucherType).Count() > 0)
                    {
                        item.sRetrunName = "Inward";
                    }
                }
                
                // Each entry is one voucher type with one section. The fragment strings are reset
                // first so columns or filters from the previous section never reach the next
                // query.
                for (int i = 0; i < lstgetnature.Count; i++)
                {
                    VoucherType = lstgetnature[i].iVoucherType;
                    sectionname = lstgetnature[i].sSectionName;
                    returntype = lstgetnature[i].sRetrunName;
                    int iBusType = -1;

                    sBTypeJoin = string.Empty;
                    sColValWhere = string.Empty;
                    sColVal = string.Empty;
                    sPortCode = string.Empty;

                    // These codes match the CASE expressions below, which turn BusinessTypes 0, 1,
                    // 2 and anything else back into B2B, B2C, EXP and IMP. Any other section name
                    // leaves iBusType at -1, so no business-type columns or filter are added.
                    switch (sectionname)
                    {
                        case "B2B":
                            iBusType = 0;
                            break;
                        case "B2C":
                            iBusType = 1;
                            break;
                        case "EXP":
                            iBusType = 2;
                            break;
                        case "IMP":
                            iBusType = 3;
                            break;
                    }


                    // Field mapping for this voucher type and section. A null aborts the whole
                    // call, not just this section.
                    objgstfields = obj_blPref.GetVoucherMappingDatabyRnVtBt(iCompId, VoucherType, sectionname, ref strError);

                    if (objgstfields == null)
                    {
                        Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTWBL.log", DateTime.Now.ToString() + " [DataImportExport] GetSalesPurchaseData :" + strError);
                        return null;
                    }
                    // Keeps the first mapping for each combination of sRemarks, sGSTR1Columns and
                    // sType, so repeated rows from the mapping do not add duplicate columns.
                    objgstfields = objgstfields.GroupBy(x => new { x.sRemarks, x.sGSTR1Columns, x.sType }).Select(t => t.First()).ToList();
                    GRBTotal.AddRange(objgstfields.Where(x => x.sRemarks != "CGSTSGSTIGSTCESS"));
                    if (iBusType > -1)
                    {
                        // A result of -1 or lower is treated as a failed lookup and ends the call.
                        int iVBusiness = objBLGen.GetBusinessTypeFrom(VoucherType, sectionname, ref strError);
                        if (iVBusiness <= -1)
                        {
                            Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTWBL.log", DateTime.Now.ToString() + " [DataImportExport] GetSalesPurchaseData :" + strError);
                            return null;
                        }

                        // When the business type source is 0 and more than one mapped entry is one
                        // of these account voucher types, each row's type is read from the
                        // transaction header (LogType 0). Otherwise it comes from the party
                        // account (LogType 1). CustBType turns whichever value is used back into a
                        // section name.
                        if (iVBusiness == 0 && lstgetnature.Where(x => x.iVoucherType == Accounts.SalesInvoice || x.iVoucherType == Accounts.PurchaseInvoice || x.iVoucherType == Accounts.SalesReturn || x.iVoucherType == Accounts.PurchaseReturn || x.iVoucherType == Accounts.DeliveryNote || x.iVoucherType == Accounts.ReceiptNote || x.iVoucherType == Accounts.cCreditNoteVoucher || x.iVoucherType == Accounts.cDebitNoteVoucher).Count() > 1)
                        {
                            sBTypeJoin = ",0 LogType,CASE WHEN (ISNULL(theader.BusinessTypes,0) = 0) THEN 'B2B' WHEN (ISNULL(theader.BusinessTypes,0) = 1) THEN 'B2C' WHEN (ISNULL(theader.BusinessTypes,0) = 2) THEN 'EXP' ELSE 'IMP' END as CustBType";
                            sColVal += " ,theader.BusinessTypes";

                            // Inward B2B leaves sColValWhere empty, so every row of that voucher
                            // type is read whatever its business type.
                            if (returntype == "Inward" && sectionname == "B2B")
                            {
                            }
                            else
                            {
                                // Section EXP gives iBusType 2, so rows pass when the header type
                                // is 2 or the party's TypeofTaxpayers is 8 or 14. Section B2C
                                // gives " and ISNULL(theader.BusinessTypes, 0) = 1 ".
                                if (sectionname == "EXP")
                                    sColValWhere = " and (ISNULL(theader.BusinessTypes, 0) = " + iBusType + " OR (ISNULL(vmCore_Account.TypeofTaxpayers, 0) = 8 OR ISNULL(vmCore_Account.TypeofTaxpayers, 0) = 14)) ";
                                else
                                    sColValWhere = " and ISNULL(theader.BusinessTypes, 0) = " + iBusType + " ";
                            }
                        }
                        else
                        {
                            sBTypeJoin = ",1 LogType,CASE WHEN (ISNULL(vmCore_Account.BusinessTypes,0) = 0) THEN 'B2B' WHEN (ISNULL(vmCore_Account.BusinessTypes,0) = 1) THEN 'B2C' WHEN (ISNULL(vmCore_Account.BusinessTypes,0) = 2) THEN 'EXP' ELSE 'IMP' END as CustBType";
                            sColVal += " ,vmCore_Account.BusinessTypes";
                            if (returntype == "Inward" && sectionname == "B2B")
                            {
                            }
                            else
                            {
                                // Same filter as above, applied to the party account's business
                                // type instead of the header's.
                                if (sectionname == "EXP")
                                    sColValWhere = " and (ISNULL(vmCore_Account.BusinessTypes, 0) = " + iBusType + " OR (ISNULL(vmCore_Account.TypeofTaxpayers, 0) = 8 OR ISNULL(vmCore_Account.TypeofTaxpayers, 0) = 14)) ";
                                else
                                    sColValWhere = " and ISNULL(vmCore_Account.BusinessTypes, 0) = " + iBusType;
                            }
                        }
                        // The queried section name also becomes the BusinessType column, so each
                        // row carries the section it was fetched for.
                        sBTypeJoin = sBTypeJoin + ",'" + sectionname + "' as BusinessType";
                    }


                    // Inward and outward sections select different column sets. Columns that do
                    // not apply are filled with constants and a Valid flag of 1, so every section
                    // of one kind yields the same column names.
                    if (returntype == "Inward")
                    {
                        if (sectionname == "B2B")
                        {
                            // ValidPlaceofSupply is 1 only when the header has a place of supply
                            // above 0.
                            sBTypeJoin += " ,CASE WHEN(ISNULL(theader.PlaceofSupply, 0) > 0) THEN 1 ELSE 0 END as ValidPlaceofSupply";
                            sBTypeJoin += " ,'' BillofEntryNo,1 ValidBillofEntryNo";
                            sBTypeJoin += " ,'' BillofEntryDate";
                            sBTypeJoin += " ,CAST(ISNULL(0, 0) as decimal(20,2)) BillofEntryVal,1 ValidBillofEntryVal";
                            sBTypeJoin += " ,0 IsIGST,1 ValidIsIGST";

                            // The header column for the bill number comes from the first BILDETAIL
                            // mapping. When it is unmapped or blank, BillNo is empty and
                            // ValidBillNo is 0, so the row is flagged.
                            if (objgstfields.Where(x => x.sRemarks == Remarks.BILDETAIL).Count() > 0)
                            {
                                var str = objgstfields.Where(x => x.sRemarks == Remarks.BILDETAIL).ToList()[0].sColumn;
                                if (!string.IsNullOrEmpty(str))
                                {
                                    sBTypeJoin += " ,ISNULL(theader." + str + ", '') BillNo,CASE WHEN(ISNULL(theader." + str + ", '') <> '') THEN 1 ELSE 0 END as ValidBillNo";
                                    // Every header column referenced in the select list is also
                                    // added to sColVal, which travels to the query builder with
                                    // sBTypeJoin.
                                    sColVal = sColVal + " ,theader." + str;
                                }
                                else
                                {
                                    sBTypeJoin += " ,'' BillNo,0 ValidBillNo";
                                }
                            }
                            else
                            {
                                sBTypeJoin += " ,'' BillNo,0 ValidBillNo";
                            }

                            if (objgstfields.Where(x => x.sRemarks == Remarks.BILDATE).Count() > 0)
                            {
                                var str = objgstfields.Where(x => x.sRemarks == Remarks.BILDATE).ToList()[0].sColumn;
                                if (!string.IsNullOrEmpty(str))
                                {
                                    // The mapped date column is passed through dbo.fGST_GetDate.
                                    // An unmapped date gives an empty BillDate, which has no
                                    // validity flag.
                                    sBTypeJoin = sBTypeJoin + " , dbo.fGST_GetDate(theader." + str + ") BillDate";
                                    sColVal = sColVal + " ,theader." + str;

                                }
                                else
                                {
                                    sBTypeJoin += " ,'' BillDate";
                                }
                            }
                            else
                            {
                                sBTypeJoin += " ,'' BillDate";
                            }
                        }
                        else if (sectionname == "IMP")
                        {
                            // For imports the IGST flag comes from the header, and ValidIsIGST is
                            // 1 only when it equals 1. Bill number and bill date do not apply and
                            // are marked valid.
                            sBTypeJoin += " ,1 ValidPlaceofSupply,ISNULL(theader.IsIGST, 0) IsIGST,CASE WHEN(ISNULL(theader.IsIGST, 0) = 1) THEN 1 ELSE 0 END as ValidIsIGST ";
                            sBTypeJoin += " ,'' BillNo,1 ValidBillNo";
                            sBTypeJoin += " ,'' BillDate";

                            // The bill of entry number is taken from the first BILNUMBER mapping.
                            // When it is missing or blank, ValidBillofEntryNo is 0.
                            if (objgstfields.Where(x => x.sRemarks == Remarks.BILNUMBER).Count() > 0)
                            {
                                var str = objgstfields.Where(x => x.sRemarks == Remarks.BILNUMBER).ToList()[0].sColumn;
                                if (!string.IsNullOrEmpty(str))
                                {
                                    sBTypeJoin += " ,ISNULL(theader." + str + ", '') BillofEntryNo, CASE WHEN(ISNULL(theader." + str + ", '') <> '') THEN 1 ELSE 0 END as ValidBillofEntryNo ";
                                    sColVal = sColVal + " ,theader." + str + "";
                                }
                                else
                                {
                                    sBTypeJoin += " ,'' BillofEntryNo,0 ValidBillofEntryNo";
                                }
                            }
                            else
                            {
                                sBTypeJoin += " ,'' BillofEntryNo,0 ValidBillofEntryNo";
                            }

                            if (objgstfields.Where(x => x.sRemarks == Remarks.BILDATE).Count() > 0)
                            {
                                var str = objgstfields.Where(x => x.sRemarks == Remarks.BILDATE).ToList()[0].sColumn;
                                if (!string.IsNullOrEmpty(str))
                                {
                                    sBTypeJoin += " , dbo.fGST_GetDate(theader." + str + ") BillofEntryDate";
                                    sColVal = sColVal + " ,theader." + str;
                                }
                                else
                                {
                                    sBTypeJoin += " ,'' BillofEntryDate";
                                }
                            }
                            else
                            {
                                sBTypeJoin += " ,'' BillofEntryDate";
                            }

                            if (objgstfields.Where(x => x.sRemarks == Remarks.BILVALUE).Count() > 0)
                            {
                                var str = objgstfields.Where(x => x.sRemarks == Remarks.BILVALUE).ToList()[0].sColumn;
                                if (!string.IsNullOrEmpty(str))
                                {
                                    // The value is cast to decimal(20,2), so 1500.456 comes out as
                                    // 1500.46. A null or 0 value gives ValidBillofEntryVal 0.
                                    sBTypeJoin += " ,CAST(ISNULL(theader." + str + ", 0) as decimal(20,2)) BillofEntryVal,CASE WHEN(ISNULL(theader." + str + ", 0) > 0) THEN 1 ELSE 0 END as ValidBillofEntryVal ";
                                    sColVal = sColVal + " ,theader." + str;
                                }
                                else
                                {
                                    sBTypeJoin += " ,CAST(0 as decimal(20,2)) BillofEntryVal,0 ValidBillofEntryVal";
                                }
                            }
                            else
                            {
                                sBTypeJoin += " ,CAST(0 as decimal(20,2)) BillofEntryVal,0 ValidBillofEntryVal";
                            }
                            // IsIGST is selected for every import row regardless of mapping, so it
                            // is always added to the header columns.
                            sColVal = sColVal + " ,theader.IsIGST";
                        }
                    }
                    else
                    {
                        if (sectionname == "B2B" || sectionname == "B2C")
                        {
                            // Outward B2B and B2C rows get a fixed 'OE' e-commerce type, a
                            // 'Regular' invoice type, and empty export and shipping fields that
                            // count as valid.
                            sBTypeJoin += " ,'OE' as EcomType , '' as EcomTIN,CASE WHEN(ISNULL(theader.PlaceofSupply, 0) > 0) THEN 1 ELSE 0 END as ValidPlaceofSupply";
                            sBTypeJoin += " ,'Regular' as InvType";
                            sBTypeJoin += " ,'' ExportType";
                            sBTypeJoin += " ,'' PortCode,1 ValidPortCode";
                            sBTypeJoin += " ,'' ShippingBillNo,1 ValidShippingBillNo";
                            sBTypeJoin += " ,'' ShippingBillDate";
                        }
                        else if (sectionname == "EXP")
                        {
                            // An ex_tp of null, 0 or 1 counts as a plain export, and place of
                            // supply is not required. Any other ex_tp needs a place of supply
                            // above 0.
                            sBTypeJoin += " ,'OE' as EcomType , '' as EcomTIN,CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (0,1)) THEN 1 ELSE (CASE WHEN(ISNULL(theader.PlaceofSupply, 0) > 0) THEN 1 ELSE 0 END) END as ValidPlaceofSupply";
                            // Null or 0 maps to 'WPAY' and 1 maps to 'WOPAY'. Values 2 to 4 get
                            // their SEZ or deemed labels, and anything else gives an empty
                            // InvType. ExportType is 'EXP' for null, 0 or 1 and 'B2B' otherwise.
                            sBTypeJoin += " ,CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (0)) THEN 'WPAY' WHEN (theader.ex_tp = 1) THEN 'WOPAY' WHEN (theader.ex_tp = 2) THEN 'SEZ supplies with payment' WHEN(theader.ex_tp = 3) THEN 'SEZ supplies without payment' WHEN(theader.ex_tp = 4) THEN 'Deemed Exp' ELSE '' END as InvType ";
                            sBTypeJoin += " ,CASE WHEN (theader.ex_tp IS NULL OR theader.ex_tp IN (0,1)) THEN 'EXP' ELSE 'B2B' END as ExportType ";
                            // A port code is required only when ex_tp is null, 0 or 1. For
                            // example, ex_tp 2 with an empty code still gets ValidPortCode 1. A
                            // shipping bill number is required for every export row.
                            sBTypeJoin += " ,ISNULL(theader.sbpcode,'') PortCode,CASE WHEN (ISNULL(theader.sbpcode,'') <> '' OR ISNULL(theader.ex_tp,0) NOT IN (0,1)) then 1 else 0 END ValidPortCode ";
                            sBTypeJoin += " ,ISNULL(theader.sbnum,'') ShippingBillNo,CASE WHEN (ISNULL(theader.sbnum,'') <> '') then 1 else 0 END ValidShippingBillNo ";
                            sBTypeJoin += " ,dbo.fGST_GetDate(theader.sbdt) ShippingBillDate ";
                            sColVal = sColVal + " ,theader.ex_tp,theader.sbpcode,theader.sbnum,theader.sbdt ";
                        }
                    }

                    // A second pass keeps one mapping per sRemarks. The fragments above already
                    // used the first match per remark, and the query builders see the same first
                    // match.
                    objgstfields = objgstfields.GroupBy(x => x.sRemarks).Select(t => t.First()).ToList();

                    // Mappings whose column is one of these tax amount names are dropped. If
                    // nothing remains, the whole call fails with a log entry.
                    List<string> lstCheckColumns = new List<string>()
                    {
                        "CGSTInp", "CGST", "SGSTInp", "SGST", "IGSTInp", "IGST", "CessInp", "Cess", "Taxable ValueInp"
                    };
                    lstgstfields = objgstfields.Where(x => !lstCheckColumns.Contains(x.sColumn)).ToList();

                    if (lstgstfields.Count <= 0)
                    {
                        Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTWBL.log", DateTime.Now.ToString() + " [DataImportExport] GetSalesPurchaseData :GST rate fields are not mapped in Voucher Mapping level.");
                        return null;
                    }

                    // Outward B2B, B2C and EXP go to the sales query, and inward B2B and IMP go to
                    // the purchase query. Any other pair, such as outward IMP or inward EXP,
                    // fetches nothing.
                    if ((sectionname == "B2B" || sectionname == "B2C" || sectionname == "EXP") && returntype != "Inward")
                    {
                        var dt = GetSalesInvoiceRate(iCompId, VoucherType, sectionname, lstgstfields, objPref.iTag, sPlaceofSupply, sColValWhere, iBusType, sPortCode, sBTypeJoin, sColVal, ref strError);

                        if (dt != null)
                        {
                            if (dt.Rows.Count > 0)
                            {
                                // ConvertToList returns null when conversion fails. Reading
                                // plist.Count then throws, and the outer catch logs it and returns
                                // null for the whole call.
                                var plist = ConvertToList<SalesData>(dt);
                                if (plist.Count != 0)
                                {
                                    // Rows from every section accumulate in salesData, and the
                                    // object is pointed at the growing list after each section.
                                    salesData = salesData.Concat(plist).ToList();

                                    objdata._lstSalesData = salesData;
                                }
                            }
                            else
                            {
                                // An empty table only makes sure the list exists. Rows from
                                // earlier sections are never cleared, and a null table leaves the
                                // list as it was.
                                if (objdata._lstSalesData == null)
                                {
                                    objdata._lstSalesData = new List<SalesData>();
                                }
                                else if (objdata._lstSalesData.Count <= 0)
                                {
                                    objdata._lstSalesData = new List<SalesData>();
                                }
                            }
                        }
                    }
                    else
                    {
                        if ((sectionname == "B2B" || sectionname == "IMP") && returntype == "Inward")
                        {
                            var dt = GetPurchaseInvoicesData(iCompId, VoucherType, sectionname, lstgstfields, sPlaceofSupply, objPref.iTag, sPortCode, sColValWhere, iBusType, sPortCode, sBTypeJoin, sColVal, ishippingDetails, iShipAddIsASeperateMaster, ref strError);

                            if (dt != null)
                            {
                                if (dt.Rows.Count > 0)
                                {
                                    var plist = ConvertToList<PurchaseData>(dt);
                                    // As on the sales side, a null from ConvertToList throws here
                                    // and ends in the outer catch. Rows accumulate across sections
                                    // the same way.
                                    purchaseData = purchaseData.Concat(plist).ToList();
                                    objdata._lstPurchaseData = purchaseData;
                                }
                                else
                                {
                                    if (objdata._lstPurchaseData == null)
                                    {
                                        objdata._lstPurchaseData = new List<PurchaseData>();
                                    }
                                    else if (objdata._lstPurchaseData.Count <= 0)
                                    {
                                        objdata._lstPurchaseData = new List<PurchaseData>();
                                    }
                                }
                            }
                        }
                    }
                }
                return objdata;
            }
            catch (Exception ex)
            {
                // Any exception, from lookups, query building or conversion, is logged with its
                // message and turns into a null result.
                Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTWBL.log", DateTime.Now.ToString() + " [DataImportExport] GetSalesPurchaseData : " + ex.Message.ToString());
                return null;
            }
        }
        /// <summary>
        /// Returns false only when creating or writing the file throws, after logging the message.
        /// </summary>
        public bool CreateJSONFile(string sG1Json, string sFileName)
        {
            try
            {
                // Blank or whitespace-only text writes no file but still returns true.
                if (!string.IsNullOrWhiteSpace(sG1Json))
                {
                    // ".json" is appended to the given name. A StreamWriter opened on a path
                    // creates the file or overwrites it, and WriteLine adds a trailing newline.
                    using (StreamWriter sw = new StreamWriter(sFileName + ".json")) // create json file
                    {
                        sw.WriteLine(sG1Json);
                    }
                }
            }
            catch (Exception ex)
            {
                Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTWBL.log", DateTime.Now.ToString() + " [DataImportExport] CreateJSONFile : " + ex.Message);
                return false;
            }
            return true;
        }
        /// <summary>
        /// Maps each row to a new T by matching column names to public property names. It returns
        /// null when anything throws.
        /// </summary>
        public List<T> ConvertToList<T>(DataTable dt)
        {
            try
            {
                // Matching uses List.Contains, which is case-sensitive. Properties with no column
                // of the same name keep whatever the constructor set.
                var columnNames = dt.Columns.Cast<DataColumn>()
                  .Select(c => c.ColumnName)
                  .ToList();
                var properties = typeof(T).GetProperties();
                // ToList runs inside the try, so every row is converted here and a conversion
                // error is caught rather than escaping later during enumeration.
                return dt.AsEnumerable().Select(row =>
                {
                    // T needs a public parameterless constructor. Without one, this throws on the
                    // first row and the result is null.
                    var objT = Activator.CreateInstance<T>();
                    foreach (var pro in properties)
                    {
                        if (columnNames.Contains(pro.Name))
                        {
                            PropertyInfo pI = objT.GetType().GetProperty(pro.Name);
                            // DBNull becomes null, and other values are converted to the property
                            // type, or to the inner type of a Nullable. For example, a decimal
                            // 7.00 into an int? property becomes 7. A value that cannot convert
                            // throws and fails the whole table.
                            pro.SetValue(objT, row[pro.Name] == DBNull.Value ? null : Convert.ChangeType(row[pro.Name], Nullable.GetUnderlyingType(pI.PropertyType) ?? pI.PropertyType));
                        }
                    }
                    return objT;
                }).ToList();
            }
            catch (Exception ex)
            {
                Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTWBL.log", DateTime.Now.ToString() + " DataImportExport ConvertToList : " + ex.Message);
                return null;
            }
        }
        /// <summary>
        /// Filters mappings to voucher types found under "3328,768". It returns an empty list when
        /// that lookup is null or when an exception is logged.
        /// </summary>
        public List<VoucherMapping> LoadSalesPurchaseVouchers(List<VoucherMapping> lstgetnature)
        {
            List<VoucherMapping> loadSalPurVouchers = new List<VoucherMapping>();
            try
            {
                List<IdNamePair> lstPurSalRV = objBLGen.GetVoucherByVType("3328,768", ref strError);
                if (lstPurSalRV == null)
                    return loadSalPurVouchers;

                // Input order is kept, and the same objects are returned. Later changes such as
                // setting sRetrunName are therefore visible through the caller's list too.
                loadSalPurVouchers = lstgetnature.Where(x => lstPurSalRV.Any(y => y.ID == x.iVoucherType)).ToList();
            }
            catch (Exception ex)
            {
                Common.DataStructs.FConvert.LogFile("Focus8GSTWBL.log", DateTime.Now.ToString() + " DataImportExport : LoadSalesPurchaseVouchers: " + ex.Message);
            }
            return loadSalPurVouchers;
        }
        /// <summary>
        /// Returns the iMasterId of the first active, nonzero row whose sName equals sName. It
        /// returns 0 when no row matches or the lookup fails, with sError carrying any message.
        /// </summary>
        public int GetMasterIdByName(string sTableName, string sName, int iVouchertype, ref string sError)
        {
            BL_Registry objRegistryBL = new BL_Registry();
            string strErr = string.Empty;
            int iMasterId = 0;
            try
            {
                string strQry = string.Empty;
                // A null name becomes empty, and each single quote is doubled so it stays inside
                // the SQL literal: a'b is sent as a''b.
                string sSafeName = (sName ?? string.Empty).Replace("'", "''");

                // 3328 adds iAccountType = 5, 768 adds iAccountType = 6, and 1 adds no account
                // type condition. Any other value leaves strQry empty, and it is still passed to
                // GetData.
                if (iVouchertype == 3328)
                {
                    strQry = string.Format("SELECT iMasterId,sCode FROM {0} WHERE sName = '{1}' And iStatus = 0 and iMasterId != 0 and iAccountType = 5", sTableName, sSafeName);
                }
                else if (iVouchertype == 768)
                {
                    strQry = string.Format("SELECT iMasterId,sCode FROM {0} WHERE sName = '{1}' And iStatus = 0 and iMasterId != 0 and iAccountType = 6 ", sTableName, sSafeName);
                }
                else if (iVouchertype == 1)
                {
                    strQry = string.Format("SELECT iMasterId,sCode FROM {0} WHERE sName = '{1}' And iStatus = 0 and iMasterId != 0", sTableName, sSafeName);
                }

                // GetData fills sError through the ref parameter. A null result is logged with
                // that text and leaves iMasterId at 0.
                var dsCode = objRegistryBL.GetData(strQry, ref sError);
                if (dsCode != null)
                {
                    if (dsCode.Tables[0].Rows.Count > 0)
                    {
                        // When several rows match, only the first one's iMasterId is used. No rows
                        // leaves 0.
                        iMasterId = Convert.ToInt32(dsCode.Tables[0].Rows[0]["iMasterId"]);
                    }
                }
                else
                {
                    strErr = sError;
                    Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTWBL.log", DateTime.Now.ToString() + " [DataImportExport] GetMasterIdByCode : GetData " + strErr);
                }

            }
            catch (Exception ex)
            {
                Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTWBL.log", DateTime.Now.ToString() + " [DataImportExport] GetMasterIdByCode : " + strErr);

                // The exception text is returned through sError, and the method still returns the
                // current iMasterId, 0 unless it was already set.
                sError = ex.Message;
            }
            return iMasterId;
        }
    }
}
