/*
 * Builds JSON export files from product, price-book, account and sales/purchase data. Each master
 * reader runs one SQL query through objBLReg.GetData and maps the rows of the first result table
 * into a list of data objects. On a null DataSet or an exception, a reader returns null with the
 * error text in strError, and exceptions are also logged to Focus8GSTWBL.log. GenerateExportJSON
 * calls the readers picked by its flags in a fixed order: items, rates, suppliers/purchasers, then
 * sales and purchases. It writes one file per list into a new timestamped folder and returns each
 * file's path and name. GetSellerPriceBookHeaders stands apart and builds a column list for
 * price-book display.
 */
using Focus.Common.DataStructs;
using DradeVel.BL;
using DradeVel.DataStructs;
using Focus.Transactions.BL;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;

namespace DradeVel.IXVEBEX
{
    public partial class DataImportExportW
    {
        object comboBox1;
        #region ConvertToEWay
        /// <summary>
        /// Reads products with iStatus 0, skipping iMasterId 0, into ItemMaster objects. A query
        /// with no rows gives an empty list, not null; null means the DataSet itself was null or
        /// something threw, and strError then holds the reason.
        /// </summary>
        private List<ItemMaster> GetEWBItemMaster(ref string strError)
        {
            try
            {
                // GetData fills this by reference; its text reaches strError only when the
                // returned DataSet is null.
                string tmpStr = string.Empty;
                List<ItemMaster> itemMasters = new List<ItemMaster>();
                string Query = "select scode as ItemID,ISNULL(HSNSAC,'') HSNCode,sName ItemDesc from vmCore_Product where iStatus=0 and iMasterId !=0";
                // The third argument is 0 here and in the other two readers, while
                // GetSellerPriceBookHeaders passes the company ID.
                DataSet dt = objBLReg.GetData(Query, ref tmpStr, 0);
                if (dt != null)
                {
                    // Only the first table is read; a DataSet with no tables makes this index
                    // throw, which the catch turns into a null result.
                    for (int i = 0; i < dt.Tables[0].Rows.Count; i++)
                    {
                        itemMasters.Add(

                            new ItemMaster
                            {
                                ItemID = Convert.ToString(dt.Tables[0].Rows[i]["ItemID"]),
                                HSNCode = Convert.ToString(dt.Tables[0].Rows[i]["HSNCode"]),
                                ItemDesc = Convert.ToString(dt.Tables[0].Rows[i]["ItemDesc"])

                            }
                         );
                    }
                }
                else
                {
                    strError = tmpStr;
                    return null;
                }
                return itemMasters;
            }
            catch (Exception ex)
            {
                // The log line carries the current time and the method name; the caller learns of
                // the failure only through strError and the null return.
                FConvert.LogFile("Focus8GSTWBL.log", DateTime.Now.ToString() + " [DataImportExportW] GetEWBItemMaster : " + ex.Message);
                strError = ex.Message;
                return null;
            }
        }

        /// <summary>
        /// Lists one TaxRate per product row of every active, not-deleted selling price book,
        /// joined to active products. A product that appears in several active price books yields
        /// several entries with the same ItemID.
        /// </summary>
        private List<RateMaster> GetEWBRateMaster(ref string strError)
        {
            try
            {
                string tmpStr = string.Empty;
                List<RateMaster> itemMasters = new List<RateMaster>();
                // The CASE picks fVal4 when it is above zero, else the sum of fVal2 and fVal3.
                // Example: fVal4 0, fVal2 9, fVal3 9 gives 18; fVal4 18 gives 18 whatever the
                // others hold.
                string Query = "select  P.sCode as ItemID,ISNULL(P.HSNSAC,'') HSNCode ,case when spb.fVal4 <= 0 then spb.fVal2+spb.fVal3 else fVal4 end as TaxRate " +
                               " from mCore_SellingPriceBookDetails spb join mCore_SellingPriceBookHeader sph " +
                               " on sph.iPriceBookId=spb.iPriceBookId join  vmCore_Product P on P.iMasterId=spb.iProductId" +
                               " where sph.bActive=1 and sph.bMarkDeleted=0 and P.iStatus=0";
                DataSet dt = objBLReg.GetData(Query, ref tmpStr, 0);
                if (dt != null)
                {
                    for (int i = 0; i < dt.Tables[0].Rows.Count; i++)
                    {
                        itemMasters.Add(

                            new RateMaster
                            {
                                ItemID = Convert.ToString(dt.Tables[0].Rows[i]["ItemID"]),
                                HSNCode = Convert.ToString(dt.Tables[0].Rows[i]["HSNCode"]),
                                TaxRate = Convert.ToDecimal(string.Format("{0:F2}", dt.Tables[0].Rows[i]["TaxRate"]))

                            }
                         );
                    }
                }
                else
                {
                    strError = tmpStr;
                    return null;
                }
                return itemMasters;
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTWBL.log", DateTime.Now.ToString() + " [DataImportExportW] GetEWBRateMaster : " + ex.Message);
                strError = ex.Message;
                return null;
            }
        }

        /// <summary>
        /// Reads active accounts whose iAccountType is 5 or 6 into SupplierOrPurchaseMaster
        /// objects. Type is 'Purchaser' when iAccountTypeName is 'Customer' and 'Supplier' for
        /// anything else.
        /// </summary>
        private List<SupplierOrPurchaseMaster> GetEWBSupplierOrPurchaseMaster(ref string strError)
        {
            try
            {
                string tmpStr = string.Empty;
                List<SupplierOrPurchaseMaster> itemMasters = new List<SupplierOrPurchaseMaster>();
                // For address, pin, phone, fax, e-mail and mobile, both a stored '0' and NULL
                // become an empty string. iCityName has no such mapping and is passed through as
                // stored.
                string Query = @"select sCode as Identification,isnull(GSTIN,'')GSTIN,sName as Name,case when iAccountTypeName = 'Customer' then 'Purchaser' else 'Supplier' end Type,case when sAddress = '0' then '' else ISNULL(sAddress,'') end Address,
                                    iCityName,case when sPin = '0' then '' else ISNULL(sPin,'') end sPin,
                                    case when sTelNo = '0' then '' else ISNULL(sTelNo,'') end sTelNo,
                                    case when sFaxNo = '0' then '' else ISNULL(sFaxNo,'') end sFaxNo,
                                    case when sEMail = '0' then '' else ISNULL(sEMail,'') end sEMail,
                                    case when MobileNumber = '0' then '' else ISNULL(MobileNumber,'') end MobileNumber from vmCore_Account
                                    where iStatus = 0 and iMasterId != 0 and(iAccountType = 5 or  iAccountType = 6)";
                DataSet dt = objBLReg.GetData(Query, ref tmpStr, 0);
                if (dt != null)
                {
                    for (int i = 0; i < dt.Tables[0].Rows.Count; i++)
                    {
                        string tmpStr2 = string.Empty;
                        string strAddress = Convert.ToString(dt.Tables[0].Rows[i]["Address"]);
                        // Only line feeds are removed; any carriage returns in the stored address
                        // stay in the text.
                        strAddress = strAddress.Replace("\n", string.Empty);

                        // The parts are joined with single spaces even when empty. Example:
                        // address "12 Main Rd", city "Springfield" and the other four parts empty
                        // give "12 Main Rd Springfield" followed by four spaces. A NULL city
                        // arrives as DBNull, not null, so ?. never short-circuits, and DBNull's
                        // text is empty.
                        tmpStr2 = strAddress + " " + dt.Tables[0].Rows[i]["iCityName"]?.ToString() + " " +
                                              dt.Tables[0].Rows[i]["sPin"]?.ToString() + " " +
                                              dt.Tables[0].Rows[i]["sTelNo"]?.ToString() + " " +
                                              dt.Tables[0].Rows[i]["sEMail"]?.ToString() + " " +
                                              dt.Tables[0].Rows[i]["MobileNumber"]?.ToString();

                        // The fax number is selected by the query but left out of the combined
                        // Address.
                        itemMasters.Add(

                            new SupplierOrPurchaseMaster
                            {
                                Identification = Convert.ToString(dt.Tables[0].Rows[i]["Identification"]),
                                GSTIN = Convert.ToString(dt.Tables[0].Rows[i]["GSTIN"]),
                                Name = Convert.ToString(dt.Tables[0].Rows[i]["Name"]),
                                Type = Convert.ToString(dt.Tables[0].Rows[i]["Type"]),
                                Address = Convert.ToString(tmpStr2)

                            }
                         );
                    }
                }
                else
                {
                    strError = tmpStr;
                    return null;
                }
                return itemMasters;
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTWBL.log", DateTime.Now.ToString() + " [DataImportExportW] GetEWBSupplierOrPurchaseMaster : " + ex.Message);
                strError = ex.Message;
                return null;
            }
        }

        /// <summary>
        /// Returns the column list for a seller price-book view, ordered by sIndex. Three fixed
        /// columns come first: Item Name at -2, HSN/SAC Code at -1 and Rate (Val0) at 0. After them
        /// come up to 13 value columns, numbered from 1, taken from category-16 preference texts
        /// with odd field IDs 7 to 31.
        /// </summary>
        public List<PriceBookHeader> GetSellerPriceBookHeaders(int iCompId, ref string strError)
        {
            try
            {
                // The year ID picks which yearly preference table the query reads, through the
                // cCore_PreferenceText_{iYearID} name.
                int iYearID = IxlaBex.GST.BL.BLGeneralW.GetYearId(iCompId);
                string tmpStr = string.Empty;
                List<PriceBookHeader> itemMasters = new List<PriceBookHeader>();
                // ROW_NUMBER over iFieldId numbers the rows found 1, 2, 3 and so on, even when
                // some field IDs are absent. A blank sValue shows as "Val n", e.g. "Val 1", and
                // the API name is always "Val" plus the number. CAST to VARCHAR with no length
                // keeps at most 30 characters. UNION drops duplicate rows, and the closing ORDER
                // BY sorts the combined result.
                string Query = $@"select  'Item Name' as DisplayColumn, 'ItemName' sAPIName,-2 sIndex
                                Union
                                select  'HSN/SAC Code' as DisplayColumn, 'HSNSACCode' sAPIName,-1 sIndex
                                Union
                                select  'Rate' as DisplayColumn, 'Val0' sAPIName,0 sIndex
                                Union
                                select case when tab1.sValue = '' then  'Val ' + CAST(tab1.sIndex AS VARCHAR) else CAST(tab1.sValue AS VARCHAR) end DisplayColumn , 'Val' + CAST(sIndex AS VARCHAR) sAPIName, sIndex from (
                                SELECT sValue,ROW_NUMBER() OVER(ORDER BY iFieldId ASC) AS sIndex 
                                FROM cCore_PreferenceText_{iYearID} where iCategory=16 and iFieldId in (7,9,11,13,15,17,19,21,23,25,27,29,31))tab1 order by sIndex";

                // Unlike the readers above, this call passes the company ID as the third argument.
                DataSet dt = objBLReg.GetData(Query, ref tmpStr, iCompId);
                if (dt != null)
                {
                    for (int i = 0; i < dt.Tables[0].Rows.Count; i++)
                    {
                        itemMasters.Add(

                            new PriceBookHeader
                            {
                                DisplayColumn = Convert.ToString(dt.Tables[0].Rows[i]["DisplayColumn"]),
                                sAPIName = Convert.ToString(dt.Tables[0].Rows[i]["sAPIName"]),
                                sIndex = Convert.ToInt32(dt.Tables[0].Rows[i]["sIndex"])
                            }
                         );
                    }
                }
                else
                {
                    strError = tmpStr;
                    return null;
                }
                return itemMasters;
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTWBL.log", DateTime.Now.ToString() + " [DataImportExportW] GetSellerPriceBookHeaders : " + ex.Message);
                strError = ex.Message;
                return null;
            }
        }

        /// <summary>
        /// Writes one JSON file per selected data set into a fresh folder and returns entries whose
        /// Name is the full file path and Tag the file name. Directrypath receives the folder
        /// before any data is read. If any reader fails, the method returns null, but files already
        /// written stay in that folder. With no flags set, it returns an empty list.
        /// </summary>
        public List<DradeVel.DataStructs.IDNameTag> GenerateExportJSON(int CompId, bool itmMster, bool Ratemster, bool supplyPurchaseMster, bool SalesData, bool PurchaseData, ref string strError, ref string Directrypath)
        {
            try
            {
                string Adrs = string.Empty;
                // The folder chain is <temp>\DataImportExport\DataImportExport Json\<timestamp>,
                // and each level is created only if missing.
                string strFile = System.IO.Path.GetTempPath() + "DataImportExport";

                List<DradeVel.DataStructs.IDNameTag> lstPath = new List<DradeVel.DataStructs.IDNameTag>();
                if (!Directory.Exists(strFile))
                {
                    Directory.CreateDirectory(strFile);
                }
                strFile += "\\DataImportExport Json";
                if (!Directory.Exists(strFile))
                {
                    Directory.CreateDirectory(strFile);
                }

                // The folder name is day, month and four-digit year, then an underscore and a
                // 24-hour hhmmss time. The "/" in the format is the culture's date separator, so
                // Replace strips it only when that separator is a slash.
                string dt = System.DateTime.Now.ToString("dd/MM/yyyy").Replace("/", "") + "_" + System.DateTime.Now.ToString("HHmmss");

                strFile = strFile + "\\" + dt;
                // Set before any data is fetched, so the caller gets the folder path even when the
                // method later returns null.
                Directrypath = strFile;
                if (!Directory.Exists(strFile))
                {
                    Directory.CreateDirectory(strFile);
                }


                // One error buffer is shared by all three master readers; each failure copies it
                // to strError and ends the export at once.
                string strError1 = string.Empty;
                string json;
                bool result;
                if (itmMster)
                {

                    var list = GetEWBItemMaster(ref strError1);
                    if (list == null)
                    {
                        strError = strError1;
                        return null;
                    }
                    // Output is compact JSON, and properties holding null are left out of the file
                    // entirely.
                    json = JsonConvert.SerializeObject(list, Newtonsoft.Json.Formatting.None, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
                    // File names use the prefix plus the date and time with no underscore. Now is
                    // read again here, so a name can differ by a second or more from the folder's
                    // timestamp.
                    string pa = "ItemMaster" + System.DateTime.Now.ToString("dd/MM/yyyy").Replace("/", "") + System.DateTime.Now.ToString("HHmmss");
                    // CreateJSONFile gets the path without an extension. A false result only skips
                    // the list entry and raises no error.
                    result = CreateJSONFile(json, strFile + "\\" + pa);
                    if (result == true)
                    {
                        string fullAddress = strFile + "\\" + pa + ".json";

                        // The entry records the given base path with ".json" appended.
                        lstPath.Add(new DradeVel.DataStructs.IDNameTag
                        {
                            Name = fullAddress,
                            Tag = pa + ".json"
                        });

                    }
                }
                if (Ratemster)
                {
                    // Same read, serialize and record sequence as the item master, producing a
                    // RateMaster file.
                    var list = GetEWBRateMaster(ref strError1);
                    if (list == null)
                    {
                        strError = strError1;
                        return null;
                    }
                    json = JsonConvert.SerializeObject(list, Newtonsoft.Json.Formatting.None, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
                    string strFilename = "RateMaster" + System.DateTime.Now.ToString("dd/MM/yyyy").Replace("/", "") + System.DateTime.Now.ToString("HHmmss");
                    result = CreateJSONFile(json, strFile + "\\" + strFilename);
                    if (result == true)
                    {
                        string fullAddress = strFile + "\\" + strFilename + ".json";
                        lstPath.Add(new DradeVel.DataStructs.IDNameTag
                        {
                            Name = fullAddress,
                            Tag = strFilename + ".json"
                        });

                    }
                }
                if (supplyPurchaseMster)
                {
                    // Same sequence again for accounts, producing a SupplyPurchaseMaster file.
                    var list = GetEWBSupplierOrPurchaseMaster(ref strError1);
                    if (list == null)
                    {
                        strError = strError1;
                        return null;
                    }
                    json = JsonConvert.SerializeObject(list, Newtonsoft.Json.Formatting.None, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
                    string strFilename = "SupplyPurchaseMaster" + System.DateTime.Now.ToString("dd/MM/yyyy").Replace("/", "") + System.DateTime.Now.ToString("HHmmss");
                    result = CreateJSONFile(json, strFile + "\\" + strFilename);
                    if (result == true)
                    {
                        string fullAddress = strFile + "\\" + strFilename + ".json";
                        lstPath.Add(new DradeVel.DataStructs.IDNameTag
                        {
                            Name = fullAddress,
                            Tag = strFilename + ".json"
                        });

                    }
                }
                // Sales and purchases come from one combined fetch that needs the company's GST
                // preferences for the current year.
                if (SalesData || PurchaseData)
                {
                    BLPreferences objBlPre = new BLPreferences();
                    GSTPreferences gsp = new GSTPreferences();
                    GSTR3BW objGSTR3BW = new GSTR3BW();
                    string strError2 = string.Empty;
                    int iYear = IxlaBex.GST.BL.BLGeneralW.GetYearId(CompId);
                    // If this returns null, reading gsp.iStateName below throws, and the catch
                    // returns null with the exception message.
                    gsp = objBlPre.GetPreferencesDetails(CompId, iYear, ref strError1);
                    SalesPurchaseData objData;
                    objData = GetSalesPurchaseData(CompId, SalesData, PurchaseData, gsp, gsp.iStateName, ref strError2, "Import/Export");

                    // A null result aborts the whole export, as a failed master read does, even
                    // when only one of the two sets was requested.
                    if (objData == null)
                    {
                        strError = strError1;
                        return null;
                    }

                    if (SalesData == true)
                    {
                        #region Sales Begin
                        // An empty sales list writes no file and adds no entry, without any error.
                        if (objData._lstSalesData.Count > 0)
                        {
                            // Sums InvValue over the rows of each invoice number. Example: invoice
                            // A with rows of 100 and 50 gives a total of 150.
                            var result1 = objData._lstSalesData.GroupBy(l => l.InvNo).Select(cl => new
                            {
                                Invoice = cl.First().InvNo,
                                Total = cl.Sum(c => c.InvValue),
                            }).ToList();


                            // Overwrites every row's InvValue with its invoice total, so both rows
                            // of invoice A now hold 150. Every row's InvNo forms a group, so the
                            // fallback to the row's own value does not come into play.
                            objData._lstSalesData.ForEach(s => s.InvValue = result1.Where(z => z.Invoice == s.InvNo).Count() > 0 ? result1.Where(z => z.Invoice == s.InvNo).ToList()[0].Total : s.InvValue);

                            List<SalesData> tmpSalesData = objData._lstSalesData.ToList();
                            List<MainSalesData> lstItems = new List<MainSalesData>();

                            // foreach walks the list object taken at the start, while tmpSalesData
                            // is reassigned to a filtered copy below. Trace with rows A1, A2, B1:
                            // A1 gathers A1 and A2 and removes invoice A; A2 then finds nothing
                            // and is skipped; B1 gathers B1. The result is one entry per invoice,
                            // in order of first appearance.
                            foreach (SalesData tbl in tmpSalesData)
                            {
                                List<Items> lst = new List<Items>();
                                string sInvNo = tbl.InvNo;
                                List<SalesData> tmpSalesData1 = tmpSalesData.Where(x => x.InvNo == sInvNo)
                               .Select(x => x)
                               .ToList();
                                if (tmpSalesData1.Count > 0)
                                {
                                    foreach (SalesData tbl1 in tmpSalesData1)
                                    {
                                        // Each source row becomes one line item; CessRate is
                                        // written to the Cess property.
                                        lst.Add(new Items
                                        {
                                            HSN = tbl1.HSN,
                                            ItemDescription = tbl1.ItemDescription,
                                            ItemValue = tbl1.ItemValue,
                                            Quantity = tbl1.Quantity,
                                            UnitQuantityCode = tbl1.UnitQuantityCode,
                                            Rate = tbl1.Rate,
                                            TaxableValue = tbl1.TaxableValue,
                                            CGST = tbl1.CGST,
                                            SGST = tbl1.SGST,
                                            IGST = tbl1.IGST,
                                            Cess = tbl1.CessRate
                                        });

                                    }
                                    // Header fields come from the invoice's first row; InvValue is
                                    // already the invoice total set above.
                                    lstItems.Add(new MainSalesData
                                    {
                                        InvNo = tmpSalesData1[0].InvNo,
                                        InvDate = tmpSalesData1[0].InvDate,
                                        PlaceofSupply = tmpSalesData1[0].PlaceofSupply,
                                        GSTIN = tmpSalesData1[0].GSTIN,
                                        IsIGST = tmpSalesData1[0].IsIGST,
                                        InvValue = tmpSalesData1[0].InvValue,
                                        Items = lst
                                    });
                                    // Removing the handled invoice is what makes later rows of the
                                    // same invoice find no matches.
                                    tmpSalesData = tmpSalesData
                                    .Where(x => x.InvNo != sInvNo)
                                    .Select(x => x)
                                    .ToList();
                                }
                            }

                            // The grouped invoices, not the flat rows, are serialized into the
                            // SalesFormate file.
                            json = JsonConvert.SerializeObject(lstItems, Newtonsoft.Json.Formatting.None, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
                            string strFilename = "SalesFormate" + System.DateTime.Now.ToString("dd/MM/yyyy").Replace("/", "") + System.DateTime.Now.ToString("HHmmss");
                            result = CreateJSONFile(json, strFile + "\\" + strFilename);
                            if (result == true)
                            {
                                string fullAddress = strFile + "\\" + strFilename + ".json";
                                lstPath.Add(new DradeVel.DataStructs.IDNameTag
                                {
                                    Name = fullAddress,
                                    Tag = strFilename + ".json"
                                });

                            }
                        }
                        #endregion

                    }
                    if (PurchaseData == true)
                    {
                        #region PURCHASE
                        // Purchases are grouped the same way but keyed on PurchaseID, with no
                        // recalculation of any total value.
                        if (objData._lstPurchaseData.Count > 0)
                        {
                            List<PurchaseData> tmpPRData = objData._lstPurchaseData.ToList();
                            List<MainPurchaseData> lstItems = new List<MainPurchaseData>();

                            // Same walk-and-remove pattern as the sales loop: each PurchaseID is
                            // emitted once, at its first row.
                            foreach (PurchaseData tbl in tmpPRData)
                            {
                                List<PurItems> lst = new List<PurItems>();
                                string sInvNo = tbl.PurchaseID;
                                List<PurchaseData> tmpSalesData1 = tmpPRData.Where(x => x.PurchaseID == sInvNo)
                               .Select(x => x)
                               .ToList();
                                if (tmpSalesData1.Count > 0)
                                {
                                    foreach (PurchaseData tbl1 in tmpSalesData1)
                                    {
                                        // Purchase line items carry no ItemValue, unlike sales
                                        // items.
                                        lst.Add(new PurItems
                                        {
                                            HSN = tbl1.HSN,
                                            ItemDescription = tbl1.ItemDescription,
                                            Quantity = tbl1.Quantity,
                                            UnitQuantityCode = tbl1.UnitQuantityCode,
                                            TaxableValue = tbl1.TaxableValue,
                                            Rate = tbl1.Rate,
                                            CGST = tbl1.CGST,
                                            SGST = tbl1.SGST,
                                            IGST = tbl1.IGST,
                                            Cess = tbl1.CessRate
                                        });

                                    }
                                    // Header values come from the first row; Date is taken from
                                    // InvDate, and PO number, PO date and bill number are copied
                                    // as stored.
                                    lstItems.Add(new MainPurchaseData
                                    {
                                        PurchaseID = tmpSalesData1[0].PurchaseID,
                                        Date = tmpSalesData1[0].InvDate,
                                        PONo = tmpSalesData1[0].PONo,
                                        PODate = tmpSalesData1[0].PODate,
                                        BillNo = tmpSalesData1[0].BillNo,
                                        PlaceofSupply = tmpSalesData1[0].PlaceofSupply,
                                        GSTIN = tmpSalesData1[0].GSTIN,
                                        IsIGST = tmpSalesData1[0].IsIGST,
                                        Items = lst
                                    });
                                    tmpPRData = tmpPRData
                                    .Where(x => x.PurchaseID != sInvNo)
                                    .Select(x => x)
                                    .ToList();
                                }
                            }

                            json = JsonConvert.SerializeObject(lstItems, Newtonsoft.Json.Formatting.None, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
                            string strFilename = "PurchaseFormate" + System.DateTime.Now.ToString("dd/MM/yyyy").Replace("/", "") + System.DateTime.Now.ToString("HHmmss");
                            result = CreateJSONFile(json, strFile + "\\" + strFilename);
                            if (result == true)
                            {
                                string fullAddress = strFile + "\\" + strFilename + ".json";
                                lstPath.Add(new DradeVel.DataStructs.IDNameTag
                                {
                                    Name = fullAddress,
                                    Tag = strFilename + ".json"
                                });

                            }

                        }
                        #endregion
                    }
                }
                // Lists only files whose creation reported success, in the order items, rates,
                // accounts, sales, purchases.
                return lstPath;
            }
            catch (Exception ex)
            {
                // Any exception, including a failed folder creation or a null list inside the
                // sales or purchase data, ends here and returns null with the message in strError.
                FConvert.LogFile("Focus8GSTWBL.log", DateTime.Now.ToString() + " [DataImportExportW] GenerateExportJSON : " + ex.Message);
                strError = ex.Message;
                return null;
            }
        }
        #endregion



    }

}
