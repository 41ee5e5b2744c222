/*
 * Imports accounts, products or a price book from an uploaded Excel template. The file is saved to
 * the temp Uploads folder, read into a DataTable by exceldata, and then rebuilt so that sheet row
 * 1 supplies the column names and rows from 2 onward become data rows. For accounts and products
 * the caller passes the sheet column names to use. For price books the PBMapping JSON maps API
 * field names to sheet columns. Each row is checked and saved through MasterGeneration.SaveMaster.
 * A bad row adds a message to ListErrors and is skipped without stopping the loop. The messages
 * are written to a log whose name comes back as LogFound. Price rows are gathered into one payload
 * and posted to SellerPriceBook.
 */
using DocumentFormat.OpenXml.Presentation;
using DradeVel.BL;
using DradeVel.DataStructs;
using DradeVel.UI;
using IxlaBex.GST.BL;
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Security.Policy;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Mvc;
using System.Web.Script.Serialization;
using DradeVel.IXVEBEX;
using ClosedXML.Excel;
using System.IO.Compression;
using ClosedXML;
using Focus.Common.DataStructs;
using Focus.Masters.DataStructs;
using Focus.Masters.BL;


namespace NorvaRa.Controllers
{
    public partial class GSTController : Controller
    {

        /// <summary>
        /// Mast_TransType selects the import: 2 accounts, 3 products, 4 price book. PrdName,
        /// PrdCode, hsnCode, Type and Address are header texts from the sheet, not values.
        /// Responses carry IsSucceeded, ClientMessage and strLogFilm, or Success and ErrorMessage
        /// when reading or number checks fail.
        /// </summary>
        [HttpPost]
        public ActionResult ImportMastersDataFromTemplate(HttpPostedFileBase ExcelTemplate, string PBMapping, int Mast_TransType, string PrdCode, String hsnCode, string PrdName,string Type,string Address,string TaxRate,string sStartDate,int iCompId, string SessionId = "", int LoginId = 1)
        {
            // LogFile collects the error-log name from whichever branch ran. It is declared
            // outside the try so the final response after the catch can report it.
            string LogFile = string.Empty;
            try
            {
                string id = string.Empty, fileData = string.Empty;
                string Error1 = string.Empty; string LogFileString = string.Empty;
                List<string> ListErrors = new List<string>();
                // The upload goes into the temp Uploads folder under its own file name, so an
                // earlier upload with the same name is replaced.
                string file_savepath = System.IO.Path.GetTempPath() + "Uploads";
                DataImportExportW objDataImportMap = new DataImportExportW();
                string uploadFileName = System.IO.Path.GetFileName(ExcelTemplate.FileName);
                // SaveAs runs only when CreateFolderIfNeeded returns true. The checks below still
                // look for the file under the same path.
                if (CreateFolderIfNeeded(file_savepath))
                {
                    ExcelTemplate.SaveAs(System.IO.Path.Combine(file_savepath, uploadFileName));
                }
                string xfg = System.IO.Path.GetTempPath() + "Uploads\\" + uploadFileName;
                DirectoryInfo info = new DirectoryInfo(file_savepath);
                // The folder must contain some .xlsx file and also the uploaded file itself. If no
                // .xlsx is there the action returns null, which MVC sends as an empty response.
                FileInfo[] MyFile = info.GetFiles("*.xlsx");
                if (MyFile != null && MyFile.Count() > 0)
                {
                    if (System.IO.File.Exists(xfg))
                    {
                        string ClientMessage = string.Empty;
                        id = System.IO.File.ReadAllText(xfg);
                        // exceldata reports problems through ClientMessage. A non-empty message
                        // stops the import before any row is touched.
                        DataTable csvData = exceldata(xfg, ref ClientMessage);
                        // The whole Uploads folder is deleted here, including any other files in
                        // it. This must stay after exceldata, which still needs the file on disk.
                        info.Delete(true);
                        if (!string.IsNullOrWhiteSpace(ClientMessage))
                        {
                            return Json(new { Success = false, ErrorMessage = ClientMessage });
                        }
                        if (csvData != null)
                        {
                                // The account, product and price-book branches are separate ifs,
                                // but each value of Mast_TransType matches only one of them.
                                if (Mast_TransType == 2)
                                {
                                    DataTable ProductData = new DataTable();
                                    for (var i = 0; i < csvData.Rows.Count; i++)
                                    {
                                        // Sheet row 0 is skipped, row 1 becomes the column names,
                                        // and later rows are copied as data. Example: sheet rows 0
                                        // to 3 give columns from row 1 and ProductData rows 0 and
                                        // 1 from sheet rows 2 and 3.
                                        if (i == Convert.ToInt32(1))
                                        {
                                            for (var j = 0; j < csvData.Columns.Count; j++)
                                            {
                                                ProductData.Columns.Add(Convert.ToString(csvData.Rows[i][j]));
                                            }
                                        }
                                        else if (i > 1)
                                            ProductData.Rows.Add(csvData.Rows[i].ItemArray);
                                    }
                                    List<Account> lstAccountMap = new List<Account>();

                                    List<MasterFieldsforExcel> lstmapdata = objDataImportMap.GetMasterFieldsDataForExcelTemplate(1);
                                    for (int i = 0; i < ProductData.Rows.Count; i++)
                                    {

                                        //******work for importing From mapped excel file
                                        Focus.Masters.DataStructs.MasterAPI mdMAPI = new Focus.Masters.DataStructs.MasterAPI();
                                       
                                        // Cells are looked up by the header text passed in. A
                                        // header that is not in the sheet makes the DataRow
                                        // indexer throw, and the outer catch answers with
                                        // IsSucceeded false.
                                        if (Convert.ToString(ProductData.Rows[i][PrdName]) != "")
                                            mdMAPI.Name = Convert.ToString(ProductData.Rows[i][PrdName]);
                                        else
                                        {
                                            int LineNo = i;
                                            int LineNo1 = LineNo + 1;
                                            Error1 = "Name is mandatory for Account Master Creation in line no  " + LineNo1 + "";
                                            ListErrors.Add(Error1);
                                            continue;
                                        }
                                        // A row without a name or a code is skipped entirely. Its
                                        // message is kept, and the loop moves on to the next row.
                                        if (Convert.ToString(ProductData.Rows[i][PrdCode]) != "")
                                            mdMAPI.Code = Convert.ToString(ProductData.Rows[i][PrdCode]);
                                        else
                                        {
                                            int LineNo = i;
                                            int LineNo1 = LineNo + 1;
                                            Error1 = "Code is mandatory for Account Master Creation in line no " + LineNo1 + "";
                                            ListErrors.Add(Error1);
                                            continue;
                                            
                                        }
                                        var enumValue = Convert.ToString(ProductData.Rows[i][Type]);
                                        // Enum.IsDefined matches member names exactly and is
                                        // case-sensitive, so only values spelled exactly as an
                                        // AccountType member pass. The ignoreCase flag on
                                        // Enum.Parse therefore never changes the outcome.
                                        bool isequal= Enum.IsDefined(typeof(AccountType), enumValue);
                                        if (isequal)
                                            mdMAPI.AccountType = (AccountType)Enum.Parse(typeof(AccountType), enumValue, true);
                                        else
                                        {
                                            int LineNo = i;
                                            int LineNo1 = LineNo + 1;
                                            Error1 = "Mapped Account Type value not matched with Focus Account Type in line no " + LineNo1 + "";
                                            ListErrors.Add(Error1);
                                            continue;
                                           
                                        }
                                        // The hsnCode column is read as the GSTIN for accounts. An
                                        // empty cell skips the field, but a non-empty value that
                                        // IsValidGSTIN rejects skips the whole row.
                                        if (!String.IsNullOrWhiteSpace(Convert.ToString(ProductData.Rows[i][hsnCode])))
                                        {
                                            BussinessEntities objvalid = new BussinessEntities();
                                            if (!objvalid.IsValidGSTIN(Convert.ToString(ProductData.Rows[i][hsnCode])))
                                            {
                                                int LineNo = i;
                                                int LineNo1 = LineNo + 1;
                                                Error1 = "GSTIN Number is not correctformate for LineNo:" + LineNo1 + "";
                                                ListErrors.Add(Error1);
                                                continue;
                                            }

                                                mdMAPI.HeaderData.MAPIDataRow.AddField("GSTIN", ProductData.Rows[i][hsnCode]);
                                        }
                                        // Address is optional. The cell is read only when the
                                        // caller passed an address column name and the cell is not
                                        // blank.
                                        if (!string.IsNullOrWhiteSpace(Address))
                                            if (!String.IsNullOrWhiteSpace(Convert.ToString(ProductData.Rows[i][Address])))
                                            {
                                                mdMAPI.HeaderData.MAPIDataRow.AddField("sAddress", ProductData.Rows[i][Address]);
                                        }

                                        mdMAPI.MasterTypeId = 1;//Account master
                                        mdMAPI.LanguageId = 0;
                                        mdMAPI.UserId = 1;
                                       // A new MasterGeneration is made for each row. A save
                                       // message is logged against the row, but the loop
                                       // continues, so one failing account does not stop the rest.
                                       MasterGeneration objBLGen = new MasterGeneration(iCompId);
                                        string strExceptMsg = string.Empty;
                                        int iAcmstid = objBLGen.SaveMaster(mdMAPI, ref strExceptMsg, iCompId, LoginId);
                                        if (!string.IsNullOrWhiteSpace(strExceptMsg))
                                        {
                                            int LineNo = i;
                                            int LineNo1 = LineNo + 1;
                                            
                                            Error1 = strExceptMsg + "  For line Number " + LineNo1 + "";
                                            ListErrors.Add(Error1);
                                        }
                                    }
                                  
                                    // Account errors are joined with a newline after each. The log
                                    // file is named by the current time (HHmmss), so two imports
                                    // within the same second share a name.
                                    if (ListErrors.Count > 0)
                                    {
                                        for (int m = 0; m < ListErrors.Count; m++)
                                        {
                                            LogFileString += ListErrors[m] + "\n";
                                        }
                                    }
                                    if (!string.IsNullOrWhiteSpace(LogFileString))
                                    {
                                        string LogFilename = "DataImportExport_" + System.DateTime.Now.ToString("HHmmss") + ".log";
                                        LogFile = objDataImportMap.ShowErrorLog(LogFilename, LogFileString);
                                    }
                                }

                                // Products use the same header handling as accounts, with row 1 as
                                // names and row 2 onward as data.
                                if (Mast_TransType == 3)
                                {
                                    DataTable ProductData = new DataTable();
                                    for (var i = 0; i < csvData.Rows.Count; i++)
                                    {
                                        if (i == Convert.ToInt32(1))
                                        {
                                            for (var j = 0; j < csvData.Columns.Count; j++)
                                            {
                                                ProductData.Columns.Add(Convert.ToString(csvData.Rows[i][j]));
                                            }
                                        }
                                        else if (i > 1)
                                            ProductData.Rows.Add(csvData.Rows[i].ItemArray);
                                    }
                                    List<GSTController.Account> lstAccountMap = new List<Account>();
                                    List<MasterFieldsforExcel> lstmapdata = objDataImportMap.GetMasterFieldsDataForExcelTemplate(2);
                                    Focus.Masters.DataStructs.MasterAPI[] ItemMasterAPIs = new Focus.Masters.DataStructs.MasterAPI[ProductData.Rows.Count];
                                   
                                    for (int i = 0; i < ProductData.Rows.Count; i++)
                                    {

                                        //******work for importing From mapped excel file

                                        var idpairs = new List<IdNamePair>();
              
                                        // masterGenerator saves both the product and any HSN
                                        // master created for it, while objBLGen is used for the
                                        // HSN checks and the lookup by code.
                                        var masterGenerator = new Focus.Masters.BL.MasterGeneration(iCompId);

                                        Focus.Masters.DataStructs.MasterAPI mdMAPI = new Focus.Masters.DataStructs.MasterAPI();

                                        if (!string.IsNullOrWhiteSpace(Convert.ToString(ProductData.Rows[i][PrdName])))
                                            mdMAPI.Name = Convert.ToString(ProductData.Rows[i][PrdName]);
                                        else
                                        {
                                            int LineNo = i;
                                            int LineNo1 = LineNo + 1;
                                            Error1 = "Name is mandatory for Product Master Creation in line no  " + LineNo1 + "";
                                            ListErrors.Add(Error1);
                                            continue;
                                        }
                                        if (!string.IsNullOrWhiteSpace(Convert.ToString(ProductData.Rows[i][PrdCode])))
                                            mdMAPI.Code = Convert.ToString(ProductData.Rows[i][PrdCode]);
                                        else
                                        {
                                            int LineNo = i;
                                            int LineNo1 = LineNo + 1;
                                            Error1 = "Code is mandatory for Product Master Creation in line no " + LineNo1 + "";
                                            ListErrors.Add(Error1);
                                            continue;
                                        }
                                        // An HSN code is mandatory for products. It must be all
                                        // digits (char.IsDigit also accepts other Unicode digits),
                                        // contain no character flagged by
                                        // GetSpecialCharIndexforHSNSAC, and be 2 to 8 characters
                                        // long. Example: "0402" passes, while "9" and "123456789"
                                        // are rejected.
                                        if (!string.IsNullOrWhiteSpace(Convert.ToString(ProductData.Rows[i][hsnCode])))
                                        {
                                            if (!Convert.ToString(ProductData.Rows[i][hsnCode]).All(Char.IsDigit))
                                            {
                                                int LineNo = i;
                                                int LineNo1 = LineNo + 1;
                                                Error1 =  "Product HSNSAC Line:" + LineNo1 + ") code accepts numbers only.";
                                                ListErrors.Add(Error1);
                                                continue;
                                            }
                                            if (objBLGen.GetSpecialCharIndexforHSNSAC(Convert.ToString(ProductData.Rows[i][hsnCode]))>-1)
                                            {
                                                int LineNo = i;
                                                int LineNo1 = LineNo + 1;
                                                Error1 =  "Product HSNSAC Line:" + LineNo1 + ") code is not valid as per GST.";
                                                ListErrors.Add(Error1);
                                                continue;
                                            }
                                            if (Convert.ToString(ProductData.Rows[i][hsnCode]).Length < 2)
                                            {
                                                int LineNo = i;
                                                int LineNo1 = LineNo + 1;
                                                Error1 =  "Product HSNSAC Line:" + LineNo1 + ") code length must be atleast 2 digits.";
                                                ListErrors.Add(Error1);
                                                continue;                                               
                                            }
                                            if (Convert.ToString(ProductData.Rows[i][hsnCode]).Length > 8)
                                            {
                                                int LineNo = i;
                                                int LineNo1 = LineNo + 1;
                                                Error1 =  "Product HSNSAC Line:" + LineNo1 + ") code length must not exceed 8 digits.";
                                                ListErrors.Add(Error1);
                                                continue;                                               
                                            }
                                            string strHSNCode = Convert.ToString(ProductData.Rows[i][hsnCode]);
                                            MasterField mfHSN = new MasterField();
                                            // When no HSN master exists for the code, one is
                                            // created with master type 3001, using the code as
                                            // both code and name. A creation error is logged, but
                                            // the row still goes on with whatever id SaveMaster
                                            // returned.
                                            int iHSNMasterId = objBLGen.GetMasterIdByCode(iCompId, "vmCore_HSNSACCode", strHSNCode, ref strError);
                       
                                            if (!(iHSNMasterId > 0))//if master id not availabe then new hsn code is master will be created                                   
                                            {
                                                Focus.Masters.DataStructs.MasterAPI hsnmasterAPI = new Focus.Masters.DataStructs.MasterAPI();
                                                string strErr = string.Empty;
                                                hsnmasterAPI.MasterTypeId = 3001;
                                                hsnmasterAPI.LanguageId = 0;
                                                hsnmasterAPI.UserId = 1;
                                                hsnmasterAPI.Code = strHSNCode;
                                                hsnmasterAPI.Name = strHSNCode;
                                                iHSNMasterId = masterGenerator.SaveMaster(hsnmasterAPI, ref strErr, iCompId, LoginId);
                                                if (!string.IsNullOrWhiteSpace(strErr))
                                                {
                                                    int LineNo = i;
                                                    int LineNo1 = LineNo + 1;
                                                    Error1 = LineNo1 + "-" + strErr;
                                                    ListErrors.Add(Error1);
                                                }
                                            }
                                            mfHSN.MasterId = iHSNMasterId;
                                            // The HSN master id is linked to the product through
                                            // field id 303714, and the raw code is also stored as
                                            // HSNSAC.
                                            idpairs.Add(new IdNamePair(303714, "HSN", mfHSN));

                                            mdMAPI.HeaderData.MAPIDataRow.AddField(idpairs);
                                            mdMAPI.HeaderData.MAPIDataRow.AddField("HSNSAC", Convert.ToString(ProductData.Rows[i][hsnCode]));
                                            // The length check above guarantees at least two
                                            // characters here. A code starting with "99" marks the
                                            // product as a service, anything else as goods.
                                            // Example: "998311" gives Service and "0402" gives
                                            // Goods.
                                            var prefix = strHSNCode.Substring(0, 2); if (prefix == "99") { mdMAPI.ProductType = ProductType.Service; } else { mdMAPI.ProductType = ProductType.Goods; }
                                            mfHSN = new MasterField();
                                            mfHSN.Name = "NOS";
                                            mfHSN.MasterId = 70;//need to get from master                                           
                                            List<IdNamePair> listIdNP = new List<IdNamePair>();
                                            // Every product gets the same default base unit, the
                                            // NOS master with id 70, through field id 300033.
                                            listIdNP.Add(new IdNamePair(300033, "iDefaultBaseUnit", mfHSN));

                                            mdMAPI.HeaderData.MAPIDataRow.AddField(listIdNP);
                                        }
                                        else
                                        {
                                            int LineNo = i;
                                            int LineNo1 = LineNo + 1;
                                            Error1 = "HSN Code value mandatory for Product Master Creation in line no " + LineNo1 + "";
                                            ListErrors.Add(Error1);
                                            continue;
                                        }
                                        // The product is saved only after all of its HSN checks
                                        // have passed. A save message is logged against the row,
                                        // and the loop continues.
                                        mdMAPI.MasterTypeId = 2;//Item master
                                        mdMAPI.LanguageId = 0;
                                        mdMAPI.UserId = 1;
                                        
                                        string responseMsg = string.Empty;
                                        int iProdMstId = masterGenerator.SaveMaster(mdMAPI, ref responseMsg, iCompId, LoginId);
                                        if (!string.IsNullOrWhiteSpace(responseMsg))
                                        {
                                            int LineNo = i;
                                            int LineNo1 = LineNo + 1;
                                            
                                            Error1 = responseMsg + "  For line Number " + LineNo1 + "";
                                            ListErrors.Add(Error1);
                                        }
                                    }
                                    // Unlike the account branch, product errors are joined with no
                                    // separator before being written to the log.
                                    if (ListErrors.Count > 0)
                                    {
                                        for (int m = 0; m < ListErrors.Count; m++)
                                        {
                                            LogFileString += ListErrors[m];
                                        }
                                    }
                                    if (!string.IsNullOrWhiteSpace(LogFileString))
                                    {
                                        string LogFilename = "DataImportExport_" + System.DateTime.Now.ToString("HHmmss") + ".log";
                                        LogFile = objDataImportMap.ShowErrorLog(LogFilename, LogFileString);
                                    }
                                }

                            #region Dumping and Updating Price book Data using API Code.
                            // For price books, each sheet row becomes one price line. Unknown
                            // products are created on the fly, and all lines are posted together
                            // as a single price book.
                            if (Mast_TransType == 4)
                            {
                               
                                // PBMapping is a JSON list that pairs an API field name (sAPIName)
                                // with a sheet column (sMapName). ItemName, HSNSACCode and Val0 to
                                // Val13 are the names read here.
                                var jsonList = JsonConvert.DeserializeObject<List<DradeVel.DataStructs.PriceBookHeader>>(PBMapping);
                                BLPreferences.PriceBody obj = null;
                                BLPreferences.PriceHeader Priceheader = new BLPreferences.PriceHeader();
                                List<BLPreferences.PriceBody> pricebodylist = new List<BLPreferences.PriceBody>();

                                DataTable PrdData = new DataTable();
                                BL_DateTime objbldate = new BL_DateTime();
                                // The single start date is converted once and later used as both
                                // StartDate and EndDate of every price line.
                                int iSDate = objbldate.StringToIntDate(sStartDate);
                                for (var i = 0; i < csvData.Rows.Count; i++)
                                {
                                    if (i == Convert.ToInt32(1))
                                    {
                                        for (var j = 0; j < csvData.Columns.Count; j++)
                                        {
                                            PrdData.Columns.Add(Convert.ToString(csvData.Rows[i][j]));
                                        }
                                    }
                                    else if (i > 1)
                                        PrdData.Rows.Add(csvData.Rows[i].ItemArray);
                                }
                                for (int i = 0; i < PrdData.Rows.Count; i++)
                                {
                                    // SingleOrDefault throws when a name appears twice and returns
                                    // null when it is missing. Either way the exception reaches
                                    // the outer catch. The PrdName and hsnCode parameters are
                                    // replaced here by the mapped column names.
                                    PrdName = jsonList.Where(x => x.sAPIName == "ItemName").SingleOrDefault().sMapName;
                                    hsnCode = jsonList.Where(x => x.sAPIName == "HSNSACCode").SingleOrDefault().sMapName;
                                    int iMasterID = 0;

                                    var idpairs1 = new List<IdNamePair>();
                                    MasterGeneration masterGenerator = new Focus.Masters.BL.MasterGeneration(iCompId);
                                    if (!string.IsNullOrWhiteSpace(Convert.ToString(PrdData.Rows[i][PrdName])))
                                    {
                                        string strItemName = Convert.ToString(PrdData.Rows[i][PrdName]);
                                        // The product is looked up by name. Only when none is
                                        // found is a new one created, with the name used as both
                                        // name and code and Goods as the default type. Existing
                                        // products skip the HSN checks altogether.
                                        iMasterID = objDataImportMap.GetMasterIdByName("vmCore_Product", strItemName, 1, ref strError);
                                        
                                        if (!(iMasterID > 0))
                                        {
                                            var prodmasterAPI = new Focus.Masters.DataStructs.MasterAPI();
                                            prodmasterAPI.MasterTypeId = 2;
                                            prodmasterAPI.LanguageId = 0;
                                            prodmasterAPI.UserId = 1;
                                            prodmasterAPI.Name = Convert.ToString(PrdData.Rows[i][PrdName]);
                                            prodmasterAPI.Code = Convert.ToString(PrdData.Rows[i][PrdName]);
                                            prodmasterAPI.ProductType = ProductType.Goods;
                                            // New products go through the same HSN rules as the
                                            // product import. Failing any of them skips the row,
                                            // so it gets no price line. A blank HSN cell creates
                                            // the product with no HSN fields.
                                            if (!string.IsNullOrWhiteSpace(Convert.ToString(PrdData.Rows[i][hsnCode])))//create master for Product projected along with hsncode
                                            {
                                                if (!Convert.ToString(PrdData.Rows[i][hsnCode]).All(Char.IsDigit))
                                                {
                                                    int LineNo = i;
                                                    int LineNo1 = LineNo + 1;
                                                    Error1 = "Product HSNSAC Line:" + LineNo1 + ") code accepts numbers only.";
                                                    ListErrors.Add(Error1);
                                                    continue;
                                                }
                                                if (!string.IsNullOrWhiteSpace(Convert.ToString(PrdData.Rows[i][hsnCode])))
                                                {
                                                    if (objBLGen.GetSpecialCharIndexforHSNSAC(Convert.ToString(PrdData.Rows[i][hsnCode])) > -1)
                                                    {
                                                        int LineNo = i;
                                                        int LineNo1 = LineNo + 1;
                                                        Error1 = "Product HSNSAC Line:" + LineNo1 + ") code is not valid as per GST.";
                                                        ListErrors.Add(Error1);
                                                        continue;
                                                    }
                                                    if (Convert.ToString(PrdData.Rows[i][hsnCode]).Length < 2)
                                                    {
                                                        int LineNo = i;
                                                        int LineNo1 = LineNo + 1;
                                                        Error1 = "Product HSNSAC Line:" + LineNo1 + ") code length must be atleast 2 digits.";
                                                        ListErrors.Add(Error1);
                                                        continue;                                                        
                                                    }
                                                    if (Convert.ToString(PrdData.Rows[i][hsnCode]).Length > 8)
                                                    {
                                                        int LineNo = i;
                                                        int LineNo1 = LineNo + 1;
                                                        Error1 = "Product HSNSAC Line:" + LineNo1 + ") code length must not exceed 8 digits.";
                                                        ListErrors.Add(Error1);
                                                        continue;
                                                        
                                                    }
                                                    string strHSNCode = Convert.ToString(PrdData.Rows[i][hsnCode]);
                                                    MasterField mfHSN = new MasterField();
                                                    int iHSNMasterId = objBLGen.GetMasterIdByCode(iCompId, "vmCore_HSNSACCode", strHSNCode, ref strError);

                                                    if (!(iHSNMasterId > 0))//if master id not availabe then new hsn code is master will be created                                   
                                                    {
                                                        Focus.Masters.DataStructs.MasterAPI hsnmasterAPI = new Focus.Masters.DataStructs.MasterAPI();
                                                        string strErr = string.Empty;
                                                        hsnmasterAPI.MasterTypeId = 3001;
                                                        hsnmasterAPI.LanguageId = 0;
                                                        hsnmasterAPI.UserId = 1;
                                                        hsnmasterAPI.Code = strHSNCode;
                                                        hsnmasterAPI.Name = strHSNCode;
                                                        iHSNMasterId = masterGenerator.SaveMaster(hsnmasterAPI, ref strErr, iCompId, LoginId);
                                                        if (!string.IsNullOrWhiteSpace(strErr))
                                                        {
                                                            int LineNo = i;
                                                            int LineNo1 = LineNo + 1;
                                                            Error1 = LineNo1 + "-" + strErr;
                                                            ListErrors.Add(Error1);
                                                        }
                                                    }
                                                    mfHSN.MasterId = iHSNMasterId;
                                                    idpairs1.Add(new IdNamePair(303714, "HSN", mfHSN));

                                                    prodmasterAPI.HeaderData.MAPIDataRow.AddField(idpairs1);
                                                    prodmasterAPI.HeaderData.MAPIDataRow.AddField("HSNSAC", Convert.ToString(PrdData.Rows[i][hsnCode]));
                                                    // The first two digits decide between service and
                                                    // goods exactly as in the product import, which
                                                    // overrides the Goods default set above.
                                                    var prefix = strHSNCode.Substring(0, 2); if (prefix == "99") { prodmasterAPI.ProductType = ProductType.Service; } else { prodmasterAPI.ProductType = ProductType.Goods; }
                                                    mfHSN = new MasterField();
                                                    mfHSN.Name = "NOS";
                                                    mfHSN.MasterId = 70;//need to get from master                                           
                                                    List<IdNamePair> listIdNP = new List<IdNamePair>();
                                                    listIdNP.Add(new IdNamePair(300033, "iDefaultBaseUnit", mfHSN));

                                                    prodmasterAPI.HeaderData.MAPIDataRow.AddField(listIdNP);
                                                }
                                            }

                                            var masterGenerator1 = new Focus.Masters.BL.MasterGeneration(iCompId);
                                            string responseMsgProd = string.Empty;
                                            // If the product cannot be created, the row is logged
                                            // and skipped without a price line. A blank name cell,
                                            // by contrast, leaves iMasterID at 0, and the row
                                            // still produces a price line carrying that id.
                                            iMasterID = masterGenerator1.SaveMaster(prodmasterAPI, ref responseMsgProd, iCompId, LoginId);
                                            if (!string.IsNullOrWhiteSpace(responseMsgProd))
                                            {
                                                int LineNo = i;
                                                int LineNo1 = LineNo + 1;
                                                
                                                Error1 = responseMsgProd + "  For line Number " + LineNo1 + "";
                                                ListErrors.Add(Error1);
                                                continue;
                                            }
                                        }
                                    }
                                    // Each Val mapping entry must exist, or SingleOrDefault
                                    // returns null and reading sMapName throws. A blank sMapName
                                    // means that price column is not mapped and is treated as 0
                                    // below.
                                    string column0 = jsonList.Where(x => x.sAPIName == "Val0").SingleOrDefault().sMapName;
                                    string column1 = jsonList.Where(x => x.sAPIName == "Val1").SingleOrDefault().sMapName;
                                    string column2 = jsonList.Where(x => x.sAPIName == "Val2").SingleOrDefault().sMapName;
                                    string column3 = jsonList.Where(x => x.sAPIName == "Val3").SingleOrDefault().sMapName;
                                    string column4 = jsonList.Where(x => x.sAPIName == "Val4").SingleOrDefault().sMapName;
                                    string column5 = jsonList.Where(x => x.sAPIName == "Val5").SingleOrDefault().sMapName;
                                    string column6 = jsonList.Where(x => x.sAPIName == "Val6").SingleOrDefault().sMapName;
                                    string column7 = jsonList.Where(x => x.sAPIName == "Val7").SingleOrDefault().sMapName;
                                    string column8 = jsonList.Where(x => x.sAPIName == "Val8").SingleOrDefault().sMapName;
                                    string column9 = jsonList.Where(x => x.sAPIName == "Val9").SingleOrDefault().sMapName;
                                    string column10 = jsonList.Where(x => x.sAPIName == "Val10").SingleOrDefault().sMapName;
                                    string column11 = jsonList.Where(x => x.sAPIName == "Val11").SingleOrDefault().sMapName;
                                    string column12 = jsonList.Where(x => x.sAPIName == "Val12").SingleOrDefault().sMapName;
                                    string column13 = jsonList.Where(x => x.sAPIName == "Val13").SingleOrDefault().sMapName;

                                    string strtaxRate = string.Empty;

                                    List<string> strvals = new List<string>()
                                    {
                                        column0, column1, column2, column3, column4, column5, column6, column7,column8, column9, column10, column11, column12, column13,
                                    };
                                    // Each mapped, non-blank cell must parse as a decimal. Every
                                    // failure replaces strtaxRate rather than adding to it, so the
                                    // message names the last bad column of this row.
                                    foreach (string strval in strvals)
                                    {
                                        if (!string.IsNullOrWhiteSpace(strval))
                                        {//Converting any cell value for Number format check
                                            if (!string.IsNullOrWhiteSpace(PrdData.Rows[i][strval].ToString()))
                                            {
                                                decimal ibcSttRate;
                                                if (!decimal.TryParse(PrdData.Rows[i][strval].ToString(), out ibcSttRate))
                                                {
                                                    strtaxRate = strval + ",";
                                                }
                                            }
                                        }
                                    }

                                    // One non-numeric cell ends the whole import at once with
                                    // ErrorMessage. Products created for earlier rows stay saved,
                                    // and nothing is posted or logged.
                                    if (!string.IsNullOrWhiteSpace(strtaxRate))
                                    {
                                        if (strtaxRate.EndsWith(","))
                                        {
                                            strtaxRate = strtaxRate.Substring(0, strtaxRate.Length - 1);
                                        }
                                        return Json(new { Success = false, ErrorMessage = strtaxRate + " accepts numbers only." });
                                    }

                                    // An unmapped column or a blank cell gives 0, and any other
                                    // cell goes through Convert.ToDecimal under the current
                                    // culture. Example: "12.5" gives 12.5 and "" gives 0.
                                    decimal dropdown0 = !string.IsNullOrWhiteSpace(column0) ? Convert.ToDecimal(string.IsNullOrWhiteSpace(PrdData.Rows[i][column0].ToString()) ? "0" : PrdData.Rows[i][column0]) : 0;
                                    decimal dropdown1 = !string.IsNullOrWhiteSpace(column1) ? Convert.ToDecimal(string.IsNullOrWhiteSpace(PrdData.Rows[i][column1].ToString()) ? "0" : PrdData.Rows[i][column1]) : 0;
                                    decimal dropdown2 = !string.IsNullOrWhiteSpace(column2) ? Convert.ToDecimal(string.IsNullOrWhiteSpace(PrdData.Rows[i][column2].ToString()) ? "0" : PrdData.Rows[i][column2]) : 0;
                                    decimal dropdown3 = !string.IsNullOrWhiteSpace(column3) ? Convert.ToDecimal(string.IsNullOrWhiteSpace(PrdData.Rows[i][column3].ToString()) ? "0" : PrdData.Rows[i][column3]) : 0;
                                    decimal dropdown4 = !string.IsNullOrWhiteSpace(column4) ? Convert.ToDecimal(string.IsNullOrWhiteSpace(PrdData.Rows[i][column4].ToString()) ? "0" : PrdData.Rows[i][column4]) : 0;
                                    decimal dropdown5 = !string.IsNullOrWhiteSpace(column5) ? Convert.ToDecimal(string.IsNullOrWhiteSpace(PrdData.Rows[i][column5].ToString()) ? "0" : PrdData.Rows[i][column5]) : 0;
                                    decimal dropdown6 = !string.IsNullOrWhiteSpace(column6) ? Convert.ToDecimal(string.IsNullOrWhiteSpace(PrdData.Rows[i][column6].ToString()) ? "0" : PrdData.Rows[i][column6]) : 0;
                                    decimal dropdown7 = !string.IsNullOrWhiteSpace(column7) ? Convert.ToDecimal(string.IsNullOrWhiteSpace(PrdData.Rows[i][column7].ToString()) ? "0" : PrdData.Rows[i][column7]) : 0;
                                    decimal dropdown8 = !string.IsNullOrWhiteSpace(column8) ? Convert.ToDecimal(string.IsNullOrWhiteSpace(PrdData.Rows[i][column8].ToString()) ? "0" : PrdData.Rows[i][column8]) : 0;
                                    decimal dropdown9 = !string.IsNullOrWhiteSpace(column9) ? Convert.ToDecimal(string.IsNullOrWhiteSpace(PrdData.Rows[i][column9].ToString()) ? "0" : PrdData.Rows[i][column9]) : 0;
                                    decimal dropdown10 = !string.IsNullOrWhiteSpace(column10) ? Convert.ToDecimal(string.IsNullOrWhiteSpace(PrdData.Rows[i][column10].ToString()) ? "0" : PrdData.Rows[i][column10]) : 0;
                                    decimal dropdown11 = !string.IsNullOrWhiteSpace(column11) ? Convert.ToDecimal(string.IsNullOrWhiteSpace(PrdData.Rows[i][column11].ToString()) ? "0" : PrdData.Rows[i][column11]) : 0;
                                    decimal dropdown12 = !string.IsNullOrWhiteSpace(column12) ? Convert.ToDecimal(string.IsNullOrWhiteSpace(PrdData.Rows[i][column12].ToString()) ? "0" : PrdData.Rows[i][column12]) : 0;
                                    decimal dropdown13 = !string.IsNullOrWhiteSpace(column13) ? Convert.ToDecimal(string.IsNullOrWhiteSpace(PrdData.Rows[i][column13].ToString()) ? "0" : PrdData.Rows[i][column13]) : 0;
                                    // Each price line carries fixed status and audit values, the
                                    // product id found or created above, and the fourteen rate
                                    // values.
                                    obj = new BLPreferences.PriceBody();
                                    obj.EndDate = Convert.ToString(iSDate);
                                    obj.EditedFromDetails = "False";
                                    obj.AuthStatus = "1";
                                    obj.CreatedBy = "1";
                                    obj.MarkDeletedDetails = "False";
                                    obj.ProductId__Id = Convert.ToString(iMasterID);
                                    obj.SyncReceivedDateDetails = "0";
                                    obj.Val0 = Convert.ToString(dropdown0);
                                    obj.Val1 = Convert.ToString(dropdown1);
                                    obj.Val2 = Convert.ToString(dropdown2);
                                    obj.Val3 = Convert.ToString(dropdown3);
                                    obj.Val4 = Convert.ToString(dropdown4);
                                    obj.Val5 = Convert.ToString(dropdown5);
                                    obj.Val6 = Convert.ToString(dropdown6);
                                    obj.Val7 = Convert.ToString(dropdown7);
                                    obj.Val8 = Convert.ToString(dropdown8);
                                    obj.Val9 = Convert.ToString(dropdown9);
                                    obj.Val10 = Convert.ToString(dropdown10);
                                    obj.Val11 = Convert.ToString(dropdown11);
                                    obj.Val12 = Convert.ToString(dropdown12);
                                    obj.Val13 = Convert.ToString(dropdown13);
                                    obj.StartDate = Convert.ToString(iSDate);
                                    obj.ModifiedBy = "0";
                                    obj.EditingLocation = "0";
                                    pricebodylist.Add(obj);
                                }
                                // Price-book row errors are joined with no separator and written
                                // to a timestamped log before the payload is sent.
                                if (ListErrors.Count > 0)
                                {
                                    for (int m = 0; m < ListErrors.Count; m++)
                                    {
                                        LogFileString += ListErrors[m];
                                    }
                                }
                                if (!string.IsNullOrWhiteSpace(LogFileString))
                                {
                                    string LogFilename = "DataImportExport_" + System.DateTime.Now.ToString("HHmmss") + ".log";
                                    LogFile = objDataImportMap.ShowErrorLog(LogFilename, LogFileString);
                                }
                                // for price book heder
                                if (pricebodylist.Count > 0)
                                {
                                    Priceheader = new BLPreferences.PriceHeader();
                                    Priceheader.EditedFrom = "False";
                                    Priceheader.SyncReceivedDate = "0";
                                    Priceheader.MarkDeleted = "False";
                                    // The price book name and abbreviation come from the current
                                    // local time with slashes, colons and spaces removed. Two
                                    // imports in the same second therefore produce the same name.
                                    Priceheader.PriceBookName = System.DateTime.Now.ToString("dd/Mm/yyyy HH:mm:ss").Replace("/", "").Replace(":", "").Replace(" ", "");
                                    Priceheader.Abbrevtion = System.DateTime.Now.ToString("dd/Mm/yyyy HH:mm:ss").Replace("/", "").Replace(":", "").Replace(" ", "");
                                    Priceheader.EditingLocation = "0";
                                    Priceheader.bActive = "True";

                                    // The payload holds one Datum made of this header and every
                                    // collected price line, wrapped in a RootObject under data.
                                    BLPreferences.Datum datum = new BLPreferences.Datum();
                                    datum.Body = pricebodylist.ToList();
                                    datum.Header = Priceheader;

                                    List<BLPreferences.Datum> lstdata = new List<BLPreferences.Datum>();
                                    lstdata.Add(datum);
                                    BLPreferences.RootObject rt = new BLPreferences.RootObject();
                                    rt.data = lstdata;

                                    string data = Newtonsoft.Json.JsonConvert.SerializeObject(rt, Newtonsoft.Json.Formatting.None);
                                    // Regex.Unescape turns backslash escapes in the serialized
                                    // JSON back into the characters they stand for, and the result
                                    // is sent as is.
                                    data = System.Text.RegularExpressions.Regex.Unescape(data);

                                    using (var client = new WebClient())
                                    {

                                        string url = IxlaBex.GST.BL.BLGeneralW.GetWebConfigValue("Focus8APIURL");

                                        if (!string.IsNullOrWhiteSpace(data))
                                        {
                                            client.Headers.Add("Content-Type", "application/json");
                                            client.Headers.Add("fsessionid", SessionId);

                                            // These ServicePointManager settings are process-wide
                                            // and stay in effect for all later outgoing requests.
                                            ServicePointManager.Expect100Continue = true;
                                            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                                            // The price book is sent as a POST with the caller's
                                            // session id in the fsessionid header, and the raw
                                            // reply is logged.
                                            string id1 = client.UploadString(url + "/CoreMasters/SellerPriceBook", data);

                                            FConvert.LogFile("DataImportRateMaster.log", System.DateTime.Now.ToString() + "ImportMaster_fromJSON : " + id1);

                                            JavaScriptSerializer ser_in = new JavaScriptSerializer();
                                            // The reply's message is returned with IsSucceeded
                                            // true. The error log written above is not part of
                                            // this response, even when some rows were skipped.
                                            var Msg = ser_in.Deserialize<RootObjectData>(id1);
                                            FConvert.LogFile("DataImportRateMaster.log", System.DateTime.Now.ToString() + "ImportMaster_fromJSON : " + Msg.message);
                                            return Json(new { IsSucceeded = true, ClientMessage = "Success", strLogFilm = Msg.message });

                                        }
                                    }
                                }
                            }
                            #endregion Dumping and Updating Price book Data using API Code.

                        }
                    }
                    else
                        return null;
                   
                }

            }
            catch (Exception e)
            {
                // Any exception, such as a missing column, a bad mapping entry or a failed
                // request, is logged and returned with ClientMessage "Error" and the exception
                // text.
                FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " [Controller] ImportMastersDataFromTemplate :" + e.Message);
                return Json(new { IsSucceeded = false, ClientMessage = "Error", strLogFilm = e.Message });
            }
            // For accounts and products, any written error log turns the result into LogFound,
            // even when other rows were saved.
            if (!string.IsNullOrWhiteSpace(LogFile))
                return Json(new { IsSucceeded = false, ClientMessage = "LogFound", strLogFilm = LogFile});
            return Json(new { IsSucceeded = true, ClientMessage = "Success", strLogFilm = string.Empty });
        }
    }
}
