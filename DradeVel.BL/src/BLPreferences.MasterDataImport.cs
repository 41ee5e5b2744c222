/*
 * Imports supplier, purchaser, product and price-list master data into the company database, and
 * reads a few related settings. Lookups run SQL through the shared registry object (objBLReg) and
 * copy the result rows into lists. The Generate methods walk an imported list row by row: each
 * first checks whether the chosen code already exists, then builds a MasterAPI payload that
 * MasterGeneration.SaveMaster stores, collecting duplicate codes and save messages with 1-based
 * line numbers into a ref list. The rate import creates missing products, then serializes one
 * PriceBody per row under a single PriceHeader as JSON text for the caller. Other members refresh
 * an account's GST state from its GSTIN, remove section mappings whose voucher type is gone, and
 * store or read a single product-tour flag.
 */
using System;
using System.Reflection;
using System.Collections;
using System.Data;
using Focus.Conn;
using Focus.Common.DataStructs;
using System.Windows;
using System.Collections.Generic;
using DradeVel.DataStructs;

using Focus.Transactions.DataStructs;
using Focus.Masters.DataStructs;
using Focus.Masters.BL;
using System.Windows.Controls;
using System.Text.RegularExpressions;
using Focus.Transactions.BL;
using System.Linq;
using Newtonsoft.Json;
using static DradeVel.BL.BLPreferences;
using Focus.CoreMasters.BL;

namespace DradeVel.BL
{
    public partial class BLPreferences
    {
        /// <summary>
        /// Loads active accounts of account type 5 or 6 as supplier/purchaser rows. Returns null
        /// and sets strError when the query fails or throws; otherwise it returns a list, which is
        /// empty when no account matches.
        /// </summary>
        private List<SupplierOrPurchaseMaster> GetEWBSupplierOrPurchaseMaster(int iCompId, ref string strError)
        {
            try
            {
                string sError = string.Empty;
                var purchaseList = new List<SupplierOrPurchaseMaster>();

                // Address and contact columns equal to 0 come back as empty strings. Accounts
                // whose iAccountTypeName is 'Customer' are labelled 'Supplier' and all others
                // 'Purchaser'. Only five of the selected columns are copied into the list below.
                string strSQL = "select sCode as Identification,isnull(GSTIN,'')GSTIN,sName as Name, case when iAccountTypeName = 'Customer' then 'Supplier' else 'Purchaser' end Type,\r\n                                case when sAddress = 0 then '' else sAddress end Address,iCityName,case when sPin = 0 then '' else sPin end sPin,case when sTelNo = 0 then '' else sTelNo end sTelNo,case when sFaxNo = 0 then '' else sFaxNo end sFaxNo,case when sEMail = 0 then '' else sEMail end sEMail from vmCore_Account where iStatus = 0 and iMasterId != 0 and(iAccountType = 5 or  iAccountType = 6)";


                // GetData fills sError and returns null on failure; a non-null DataSet is read
                // through its first table only.
                var MsDataSet = objBLReg.GetData(strSQL, ref sError, iCompId);

                if (MsDataSet != null)
                {
                    // Each row of the first table becomes one entry, in the order the query
                    // returns them.
                    for (int liDataRow = 0; liDataRow < MsDataSet.Tables[0].Rows.Count; liDataRow++)
                    {
                        purchaseList.Add(new SupplierOrPurchaseMaster()
                        {
                            Identification = Convert.ToString(MsDataSet.Tables[0].Rows[liDataRow]["Identification"]),
                            GSTIN = Convert.ToString(MsDataSet.Tables[0].Rows[liDataRow]["GSTIN"]),
                            Name = Convert.ToString(MsDataSet.Tables[0].Rows[liDataRow]["Name"]),
                            Type = Convert.ToString(MsDataSet.Tables[0].Rows[liDataRow]["Type"]),
                            Address = Convert.ToString(MsDataSet.Tables[0].Rows[liDataRow]["Address"]),
                        });
                    }
                }
                else
                {
                    strError = sError;
                    return null;
                }

                return purchaseList;
            }
            catch (Exception e)
            {
                FConvert.LogFile("Almeno8GSTBL", DateTime.Now.ToString() + " [BLPreferences] GetEWBSupplierOrPurchaseMaster : " + e.Message);
                strError = e.Message;
                return null;
            }
        }

        /// <summary>
        /// Reads every row of the e-way bill credentials table into GSTEWayBill objects. A failed
        /// query leaves sError as GetData set it and still returns the empty list, while an
        /// exception returns null, so callers must handle both outcomes.
        /// </summary>
        public List<GSTEWayBill> GetMETagEWBMastersData(int iCompId, ref string sError)
        {
            List<GSTEWayBill> eWayBillList = new List<GSTEWayBill>();
            try
            {
                // A null GSTIN is returned as an empty string, so sGSTIN is never null for rows
                // read here.
                string strSQL = "SELECT iTagMasterId,sEWBUserName,sEWBPassword,ISNULL(sGSTIN, '') sGSTIN FROM cGST_EWBCredentials";
                var MsDataSet = objBLReg.GetData(strSQL, ref sError, iCompId);
                if (MsDataSet != null)
                {
                    for (int i = 0; i < MsDataSet.Tables[0].Rows.Count; i++)
                    {
                        GSTEWayBill eWayBillObj = new GSTEWayBill();
                        DataRow wfDataRow = MsDataSet.Tables[0].Rows[i];
                        // A null iTagMasterId makes Convert.ToInt32 throw, which sends the whole
                        // call to the catch and returns null.
                        eWayBillObj.iTagMasterId = Convert.ToInt32(wfDataRow["iTagMasterId"]);
                        eWayBillObj.UserName = Convert.ToString(wfDataRow["sEWBUserName"]);
                        eWayBillObj.Password = Convert.ToString(wfDataRow["sEWBPassword"]);
                        eWayBillObj.sGSTIN = Convert.ToString(wfDataRow["sGSTIN"]);
                        eWayBillList.Add(eWayBillObj);
                    }
                }
            }
            catch (Exception e)
            {
                FConvert.LogFile("Almeno8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] GetMETagEWBMastersData : " + e.Message);
                sError = e.Message;
                return null;
            }
            return eWayBillList;
        }

        /// <summary>
        /// Creates one product master per imported row. PrdCode, HsnCode and itemName each name the
        /// ItemMaster property (ItemID, HSNCode or ItemDesc) that supplies the code, the HSN and
        /// the name. Returns the id from the last SaveMaster call, or -1 when none ran. Duplicate
        /// codes, save messages and an exception text go back through refsMasterError, which is
        /// only assigned when at least one message exists.
        /// </summary>
        public int GenearateItemMsterFields(int iCompId, int LoginId, List<ItemMaster> LstItmMster, string PrdCode, string HsnCode, string itemName, ref List<string> refsMasterError)
        {

            // The generator is built for the company held in the web session, not for iCompId. The
            // same session value is passed to every SaveMaster below, while the lookups use
            // iCompId.
            MasterGeneration objmastergenrate = new MasterGeneration(Convert.ToInt32(System.Web.HttpContext.Current.Session["CompanyId"]));

            BL_General objBLGen = new BL_General();
            string strError = string.Empty;
            string Msg = string.Empty;
            int sAliasiMasterId = -1;
            int iMasterID = 0;
            string sMsgSaveOrUPdate = string.Empty;
            List<string> lstMsNoop = new List<string>();
            int iExistId = -1;
            string ItemChk;
            string itmCode;
            string itmHsnCode;
            string itmName;
            try
            {
                // Rows are processed strictly in list order, and iCount + 1 is the line number
                // shown in every message.
                for (int iCount = 0; iCount < LstItmMster.Count; iCount++)
                {
                    // An unrecognised PrdCode falls back to ItemDesc. Likewise HsnCode falls back
                    // to ItemDesc and itemName falls back to ItemID.
                    if (PrdCode == "ItemID")
                    {
                        itmCode = Convert.ToString(LstItmMster[iCount].ItemID);
                    }
                    else if (PrdCode == "HSNCode")
                    {
                        itmCode = Convert.ToString(LstItmMster[iCount].HSNCode);
                    }
                    else
                    {
                        itmCode = Convert.ToString(LstItmMster[iCount].ItemDesc);
                    }

                    if (HsnCode == "HSNCode")
                    {
                        itmHsnCode = Convert.ToString(LstItmMster[iCount].HSNCode);
                    }
                    else if (HsnCode == "ItemID")
                    {
                        itmHsnCode = Convert.ToString(LstItmMster[iCount].ItemID);
                    }
                    else
                    {
                        itmHsnCode = Convert.ToString(LstItmMster[iCount].ItemDesc);
                    }

                    if (itemName == "ItemDesc")
                    {
                        itmName = Convert.ToString(LstItmMster[iCount].ItemDesc);
                    }
                    else if (itemName == "HSNCode")
                    {
                        itmName = Convert.ToString(LstItmMster[iCount].HSNCode);
                    }
                    else
                    {
                        itmName = Convert.ToString(LstItmMster[iCount].ItemID);
                    }

                    // Rows whose chosen code is empty are skipped without any message.
                    if (itmCode != "")
                    {
                        // An id above 0 means the code is already taken, so the row is reported
                        // and not saved. For example, the third row (iCount 2) is reported as line
                        // no 3.
                        iExistId = objBLGen.GetMasterIdByCode(iCompId, "vmCore_Product", itmCode, ref strError);
                        if (iExistId > 0)
                        {
                            var count = iCount;
                            var Lcount = count + 1;
                            sMsgSaveOrUPdate = "Code is already exist in Product Master(*Code must be unique)  in line no  " + Lcount;
                            lstMsNoop.Add(sMsgSaveOrUPdate);
                        }
                        else
                        {
                            MasterAPI objPayLoad = new MasterAPI();
                            MasterAPI objUQCLoad = new MasterAPI();
                            MasterField objmasFld = new MasterField()
                            {
                            };
                            List<IdNamePair> IdNPar = new List<IdNamePair>();
                            List<IdNamePair> IdNPar1 = new List<IdNamePair>();
                            objPayLoad.MasterTypeId = 2;
                            objPayLoad.LanguageId = 0;
                            objPayLoad.UserId = 1;
                            objPayLoad.Code = itmCode;
                            // When the name column is empty, the code doubles as the name.
                            if (string.IsNullOrEmpty(itmName))
                            {
                                itmName = itmCode;
                            }

                            objPayLoad.Name = itmName;

                            // The HSN is linked as a master reference. The existing HSN/SAC master
                            // is looked up by code; if none exists, a new one of master type 3001
                            // is saved with the HSN as both code and name. Its id is then attached
                            // under field id 303714.
                            if (!string.IsNullOrEmpty(itmHsnCode))
                            {
                                objmasFld = new MasterField();
                                iMasterID = objBLGen.GetMasterIdByCode(iCompId, "vmCore_HSNSACCode", itmHsnCode, ref strError);

                                // A lookup result of 0 or less means no HSN master exists yet.
                                // iMasterID is shared across rows but is overwritten here for
                                // every row that has an HSN.
                                if (iMasterID <= 0)
                                {
                                    objUQCLoad.MasterTypeId = 3001;
                                    objUQCLoad.LanguageId = 0;
                                    objUQCLoad.UserId = 1;
                                    objUQCLoad.Code = itmHsnCode;
                                    objUQCLoad.Name = itmHsnCode;
                                    iMasterID = objmastergenrate.SaveMaster(objUQCLoad, ref Msg, Convert.ToInt32(System.Web.HttpContext.Current.Session["CompanyId"]), LoginId);
                                }

                                objmasFld.MasterId = iMasterID;
                                IdNPar1.Add(new IdNamePair(303714, "HSN", objmasFld));
                                objPayLoad.HeaderData.MAPIDataRow.AddField(IdNPar1);
                            }

                            // The HSNSAC text field is added for every row, as an empty string
                            // when no HSN was mapped.
                            objPayLoad.HeaderData.MAPIDataRow.AddField("HSNSAC", Convert.ToString(itmHsnCode));

                            // The first two HSN characters pick the product type and category. For
                            // example, "998314" gives "99", which sets ProductType 1 with
                            // ProductCategory "4". Any other prefix sets ProductType 4,
                            // iProductType "4" and ProductCategory "0". An HSN shorter than two
                            // characters makes Substring throw, which ends the loop through the
                            // catch below.
                            if (!string.IsNullOrEmpty(itmHsnCode))
                            {
                                ItemChk = itmHsnCode.Substring(0, 2);
                                if (ItemChk == "99")
                                {
                                    objPayLoad.ProductType = (Focus.Masters.DataStructs.ProductType)1;
                                    objPayLoad.HeaderData.MAPIDataRow.AddField("ProductCategory", "4");
                                }
                                else
                                {
                                    objPayLoad.ProductType = (Focus.Masters.DataStructs.ProductType)4;
                                    objPayLoad.HeaderData.MAPIDataRow.AddField("iProductType", "4");
                                    objPayLoad.HeaderData.MAPIDataRow.AddField("ProductCategory", "0");

                                }

                            }
                            else
                            {
                                objPayLoad.HeaderData.MAPIDataRow.AddField("iProductType", "1");//service
                                objPayLoad.HeaderData.MAPIDataRow.AddField("ProductCategory", "0");
                            }

                            // Every created product gets the same default base unit reference,
                            // name "NOS" with master id 70, under field id 300033.
                            objmasFld = new MasterField()
                            {
                            };
                            objmasFld.Name = "NOS";
                            objmasFld.MasterId = 70;
                            IdNPar.Add(new IdNamePair(300033, "iDefaultBaseUnit", objmasFld));
                            objPayLoad.HeaderData.MAPIDataRow.AddField(IdNPar);

                            // The returned id overwrites sAliasiMasterId on each save, so only the
                            // last row's result reaches the caller.
                            sAliasiMasterId = objmastergenrate.SaveMaster(objPayLoad, ref Msg, Convert.ToInt32(System.Web.HttpContext.Current.Session["CompanyId"]), LoginId);
                            // A non-empty Msg after saving is recorded together with the row's
                            // 1-based line number.
                            if (!string.IsNullOrEmpty(Msg))
                            {
                                var count = iCount;
                                var Lcount = count + 1;
                                sMsgSaveOrUPdate = Msg + "Line no :" + Lcount;
                                lstMsNoop.Add(sMsgSaveOrUPdate);
                            }

                        }
                    }
                }
            }
            catch (Exception e)
            {
                // The exception message is appended to the messages collected so far, and no later
                // rows are processed.
                string errEwyBl = e.Message.ToString();
                lstMsNoop.Add(errEwyBl);
                refsMasterError = lstMsNoop;
            }
            if (lstMsNoop.Count > 0)
            {
                refsMasterError = lstMsNoop;
            }

            return sAliasiMasterId;
        }
        /// <summary>
        /// Creates one account master per imported supplier/purchaser row. Code, GSTIN, Name and
        /// Address each name the SupplierOrPurchaseMaster property that feeds that field; any
        /// unrecognised name falls back to Address. Returns the id from the last save, or -1 when
        /// none ran. Duplicate codes and save messages go back through refStringError only when
        /// some exist.
        /// </summary>
        public int GenearateAccountMsterFields(int iCompId, int LoginId, List<SupplierOrPurchaseMaster> LstSalPur, string Code, string GSTIN, string Name, string Type, string Address, ref List<string> refStringError)
        {

            MasterGeneration objmastergenrate = new MasterGeneration(iCompId);

            BL_General objBLGen = new BL_General();
            string strError = string.Empty;
            string Msg = string.Empty;
            string sMsgSaveOrUPdate = string.Empty;
            string gstin = string.Empty;
            List<string> lstMsNoop = new List<string>();
            int sAliasiMasterId = -1;
            int iExistId = -1;
            string itmCode;
            string itmName;
            string itmGSTIN;
            string sAddress;
            try
            {
                // The four column choices are resolved again for every row, in the same order.
                for (int iCount = 0; iCount < LstSalPur.Count; iCount++)
                {
                    if (Code == "Identification")
                    {
                        itmCode = Convert.ToString(LstSalPur[iCount].Identification);
                    }
                    else if (Code == "GSTIN")
                    {
                        itmCode = Convert.ToString(LstSalPur[iCount].GSTIN);
                    }
                    else if (Code == "Name")
                    {
                        itmCode = Convert.ToString(LstSalPur[iCount].Name);
                    }
                    else if (Code == "Type")
                    {
                        itmCode = Convert.ToString(LstSalPur[iCount].Type);
                    }
                    else
                    {
                        itmCode = Convert.ToString(LstSalPur[iCount].Address);
                    }

                    if (GSTIN == "Identification")
                    {
                        itmGSTIN = Convert.ToString(LstSalPur[iCount].Identification);
                    }
                    else if (GSTIN == "GSTIN")
                    {
                        itmGSTIN = Convert.ToString(LstSalPur[iCount].GSTIN);
                    }
                    else if (GSTIN == "Name")
                    {
                        itmGSTIN = Convert.ToString(LstSalPur[iCount].Name);
                    }
                    else if (GSTIN == "Type")
                    {
                        itmGSTIN = Convert.ToString(LstSalPur[iCount].Type);
                    }
                    else
                    {
                        itmGSTIN = Convert.ToString(LstSalPur[iCount].Address);
                    }

                    if (Name == "Identification")
                    {
                        itmName = Convert.ToString(LstSalPur[iCount].Identification);
                    }
                    else if (Name == "GSTIN")
                    {
                        itmName = Convert.ToString(LstSalPur[iCount].GSTIN);
                    }
                    else if (Name == "Name")
                    {
                        itmName = Convert.ToString(LstSalPur[iCount].Name);
                    }
                    else if (Name == "Type")
                    {
                        itmName = Convert.ToString(LstSalPur[iCount].Type);
                    }
                    else
                    {
                        itmName = Convert.ToString(LstSalPur[iCount].Address);
                    }

                    if (Address == "Identification")
                    {
                        sAddress = Convert.ToString(LstSalPur[iCount].Identification);
                    }
                    else if (Address == "GSTIN")
                    {
                        sAddress = Convert.ToString(LstSalPur[iCount].GSTIN);
                    }
                    else if (Address == "Name")
                    {
                        sAddress = Convert.ToString(LstSalPur[iCount].Name);
                    }
                    else if (Address == "Type")
                    {
                        sAddress = Convert.ToString(LstSalPur[iCount].Type);
                    }
                    else
                    {
                        sAddress = Convert.ToString(LstSalPur[iCount].Address);
                    }


                    // Both the chosen name and the chosen code must be non-empty; otherwise the
                    // row is skipped silently.
                    if (itmName != "" && itmCode != "")
                    {
                        // This call uses the class's own GetMasterIdByCode, which only matches
                        // active accounts of type 5, 6 or 7.
                        iExistId = GetMasterIdByCode(iCompId, "vmCore_Account", itmCode, ref strError);
                        if (iExistId > 0)
                        {
                            var count = iCount;
                            var Lcount = count + 1;
                            sMsgSaveOrUPdate = "Code is already exist in Account Master(*Code must be unique)  in line no  " + Lcount;
                            lstMsNoop.Add(sMsgSaveOrUPdate);
                        }
                        else
                        {


                            MasterAPI objPayLoad = new MasterAPI();

                            // Only name, code, account type and three text fields are set on the
                            // payload, and the user id is fixed at 1.
                            objPayLoad.MasterTypeId = 1;
                            objPayLoad.LanguageId = 0;
                            objPayLoad.UserId = 1;
                            objPayLoad.Name = itmName;
                            objPayLoad.Code = itmCode;

                            // The account type follows the row's Type property, not the mapped
                            // columns. "Supplier" gives AccountType 6, and anything else gives 5.
                            if (LstSalPur[iCount].Type == "Supplier")
                                objPayLoad.AccountType = (AccountType)6;
                            else
                                objPayLoad.AccountType = (AccountType)5;

                            // GSTIN and address go in as plain text fields, and BusinessTypes is
                            // always "0".
                            objPayLoad.HeaderData.MAPIDataRow.AddField("GSTIN", Convert.ToString(itmGSTIN));
                            objPayLoad.HeaderData.MAPIDataRow.AddField("BusinessTypes", "0");
                            objPayLoad.HeaderData.MAPIDataRow.AddField("sAddress", sAddress);

                            // Saving uses the session company id, while the duplicate check above
                            // used iCompId.
                            sAliasiMasterId = objmastergenrate.SaveMaster(objPayLoad, ref Msg, Convert.ToInt32(System.Web.HttpContext.Current.Session["CompanyId"]), LoginId);

                            if (!string.IsNullOrEmpty(Msg))
                            {
                                var count = iCount;
                                var Lcount = count + 1;
                                sMsgSaveOrUPdate = Msg + " Line No- " + Lcount;
                                lstMsNoop.Add(sMsgSaveOrUPdate);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // On an exception, the messages gathered so far are only logged, not copied to
                // refStringError, and the last saved id is returned.
                FConvert.LogFile("Almeno8GSTBLW.log", DateTime.Now.ToString() + " [Controller] GenearateItemMsterFields : CallServeRequest - " + e.Message);
                return sAliasiMasterId;
            }
            if (lstMsNoop.Count > 0)
            {
                refStringError = lstMsNoop;
            }
            return sAliasiMasterId;
        }

        /// <summary>
        /// Loads account master iMasterId and checks its GSTIN. It then points the account's
        /// GSTStateName field at the state master that matches the GSTIN's first two digits, and
        /// saves the account. Returns false only when a GSTIN is present and fails IsValidGSTIN.
        /// Every other path returns true, including a missing master, an empty GSTIN, a failed save
        /// or an exception.
        /// </summary>
        public bool GSTINStateLoad(int ICompId, int LoginId, int MasterTypeId, int iMasterId)
        {
           
            try
            {
                BussinessEntities objbusent = new BussinessEntities();
                // An id of 0 or less skips all work and falls through to the final return true.
                if (iMasterId > 0)
                {
                    MasterGeneration objmastergenrate = new MasterGeneration(ICompId);
                    string msg = string.Empty;
                   
                    MasterAPI paloadobj = new MasterAPI();

                    // The account's table info is read first and passed into GetMasterAPIData;
                    // both calls report errors through the same msg variable.
                    paloadobj = objmastergenrate.GetMasterAPIData(1, iMasterId, 1, 0, 0, objmastergenrate.GetTableInfo(1, iMasterId, ref msg), false, ref msg, Convert.ToInt32(System.Web.HttpContext.Current.Session["CompanyId"]));

                    if (paloadobj != null)
                    {
                        var GetValueGSTIN1 = paloadobj.HeaderData.MAPIDataRow.GetField("GSTIN");
                        if (GetValueGSTIN1 != null)
                        {
                            IdNamePair _Gstin = (IdNamePair)GetValueGSTIN1;


                            // The GSTIN text is carried in the field's Tag.
                            string gstin = Convert.ToString(_Gstin.Tag);
                            if (!string.IsNullOrEmpty(gstin))
                            {

                                bool value = objbusent.IsValidGSTIN(gstin.ToString());
                                // An invalid GSTIN is logged with the account's name and code, and
                                // the account is not saved.
                                if (!value)
                                {
                                    FConvert.LogFile("Almeno8GSTWBL.log", DateTime.Now.ToString() + " [BLPreference] GSTINStateLoad : Customer/Vendor (" + paloadobj.Name + "-" + paloadobj.Code + ") GSTIN is not valid.");
                                    return false;
                                }


                                    // The first two GSTIN characters are the state code, converted
                                    // to a number: "27..." gives 27 and "07..." gives 7. That
                                    // number is then resolved to the state master id. objBLGen
                                    // here is the class-level instance.
                                    int iMID = objBLGen.GetPOSStateiMasterId(Convert.ToInt32(gstin.Substring(0, 2)));

                                // The state is changed by updating MasterId on the MasterField
                                // already inside the loaded payload, so the save below carries the
                                // new state. If the field is absent, the account is saved
                                // unchanged.
                                var GetValueField = paloadobj.HeaderData.MAPIDataRow.GetField("GSTStateName");
                                if (GetValueField != null)
                                {
                                    IdNamePair v = (IdNamePair)GetValueField;
                                    MasterField bl = (MasterField)v.Tag;
                                    bl.MasterId = Convert.ToInt32(iMID);
                                }

                                string strMsg = string.Empty;
                                // The save counts as successful when it returns an id above 0. A
                                // message from SaveMaster is logged but does not change the
                                // result.
                                var res = Convert.ToInt32(objmastergenrate.SaveMaster(paloadobj, ref msg, ICompId, LoginId));
                                if (!string.IsNullOrEmpty(msg))
                                {
                                    FConvert.LogFile("Almeno8GSTUI.log", DateTime.Now.ToString() + " [BLPreferences] GSTINStateLoad : CallServeRequest - " + msg);
                                }

                                int ret = Convert.ToInt32(res);
                                if (ret > 0)
                                {
                                    FConvert.LogFile("Almeno8GSTUI.log", DateTime.Now.ToString() + " [ClsDradeVel] GSTINStateLoad : Customer/Vendor (" + paloadobj.Name + "-" + paloadobj.Code + ") State updated successfully.");
                                    return true;

                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                FConvert.LogFile("Almeno8GSTUI.log", DateTime.Now.ToString() + " [ClsDradeVel] GSTINStateLoad : " + e.Message);
            }
            return true;

        }

        /// <summary>
        /// Builds a price-book JSON from rate rows and creates any products that do not exist yet.
        /// Only each row's ItemID, HSNCode and TaxRate are read. Returns the JSON text, or an empty
        /// string when the list is empty or an exception occurs.
        /// </summary>
        public string GenearateRateMsterFields(int iCompId, int LoginId, List<RateMaster> LstRatemster, string Code, string GSTIN, string Name, string Type, string Address, ref List<string> refStringError, string strtdate)
        {

            MasterGeneration objmastergenrate = new MasterGeneration(Convert.ToInt32(System.Web.HttpContext.Current.Session["CompanyId"]));

            BL_General objBLGen = new BL_General();
            string strError = string.Empty;
            string Msg = string.Empty;
            int sAliasiMasterId = -1;
            string sMsgSaveOrUPdate = string.Empty;
            int iRateMaster = -1;
            string Msg1 = string.Empty;
            string pdtCode;
            string strName;
            string IGST;



            PriceBody postingbody = null;
            PriceBook objPriceBookController = new PriceBook();
            BL_DateTime objBLDate = new BL_DateTime();
            PriceHeader priceHeaderObj = new PriceHeader();

            List<PriceBody> listConsignmentOrderBodies = new List<PriceBody>();
            try
            {
                // Dashes become slashes before the date is converted to the integer form that
                // StartDate carries.
                strtdate = strtdate.Replace("-", "/").ToString();

                var strstartdate = objBLDate.StringToIntDate(strtdate);


                for (int i = 0; i < LstRatemster.Count(); i++)
                {
                    // iExistId is reset to -1 for each row, so one product's id never carries over
                    // to the next.
                    int iExistId = -1;

                    string sErr = string.Empty;
                    string sGenJson = string.Empty;
                    string sHsnCode = string.Empty;

                    sHsnCode = LstRatemster[i].HSNCode;
                    pdtCode = LstRatemster[i].ItemID;
                    // The item code is matched only against non-group products with iTreeId 0
                    // whose status is neither 1 nor 5. Doubling single quotes keeps a code that
                    // contains an apostrophe inside the SQL literal.
                    string QueryString1 = string.Format("select iMasterId,sName,sCode,HSNSAC from vmCore_Product WHERE sCode='{0}' and  (iStatus <> 1 and iStatus <> 5) AND bGroup=0 and iTreeId = 0", (pdtCode ?? string.Empty).Replace("'", "''"));
                    var MsDataSet = objBLReg.GetData(QueryString1, ref sErr, iCompId);
                    if (MsDataSet != null)
                    {
                        if (MsDataSet.Tables[0].Rows.Count > 0)
                        {
                            iExistId = Convert.ToInt32(MsDataSet.Tables[0].Rows[0]["iMasterId"]);
                        }
                        else
                        {
                            // A missing product is created with the item code as both code and
                            // name, ProductType 4, the row's HSN and base unit "BAGS". Its new id
                            // is not kept, so iExistId stays -1 and is resolved by the lookup
                            // below.
                            MasterAPI objPayLoad = new MasterAPI();
                            objPayLoad.MasterTypeId = 2;
                            objPayLoad.LanguageId = 0;
                            objPayLoad.UserId = 1;
                            objPayLoad.Name = pdtCode;
                            objPayLoad.Code = pdtCode;
                            objPayLoad.ProductType = (Focus.Masters.DataStructs.ProductType)4;
                            objPayLoad.HeaderData.MAPIDataRow.AddField("HSNSAC", Convert.ToString(sHsnCode));
                            objPayLoad.HeaderData.MAPIDataRow.AddField("iDefaultBaseUnit", "BAGS");
                            // A save message is only logged; the row still gets a price line,
                            // using whatever id the later lookup finds.
                            int iNewProductId = objmastergenrate.SaveMaster(objPayLoad, ref Msg, Convert.ToInt32(System.Web.HttpContext.Current.Session["CompanyId"]), LoginId);
                            if (!string.IsNullOrEmpty(Msg))
                            {
                                FConvert.LogFile("Almeno8GSTBLW.log", DateTime.Now.ToString() + " [DataImportExportW] setSalDate : - " + Msg);
                            }
                        }

                    }
                    // When the product was just created, or the query failed, the id is read again
                    // by code through BL_General.
                    if (!(iExistId > -1))
                    {
                        iExistId = objBLGen.GetMasterIdByCode(iCompId, "vmCore_Product", pdtCode, ref strError);
                    }


                    // The tax rate is split in half: a rate of 18 gives Val4 "18" and both Val2
                    // and Val3 "9". Convert.ToDecimal throws on a non-numeric rate, which aborts
                    // the whole import with an empty result.
                    decimal IGSTRate = Convert.ToDecimal(LstRatemster[i].TaxRate);
                    decimal intCGST = (IGSTRate / 2);
                    string strIGST = Convert.ToString(intCGST);
                    string strCGST = Convert.ToString(intCGST);

                    // All other price values are zero and EndDate is "0". Each line carries the
                    // product id found above and the shared start date.
                    postingbody = new PriceBody();

                    postingbody.Val9 = "0.00";
                    postingbody.Val8 = "0.00";
                    postingbody.Rate = "0.00";
                    postingbody.EndDate = Convert.ToString(0);
                    postingbody.EditedFromDetails = "False";
                    postingbody.AuthStatus = "1";
                    postingbody.CreatedBy = "1";
                    postingbody.Val5 = "0.00";
                    postingbody.MarkDeletedDetails = "False";
                    postingbody.ProductId__Id = Convert.ToString(iExistId);
                    postingbody.Val6 = "0.00";
                    postingbody.Val12 = "0.00";
                    postingbody.Val4 = Convert.ToString(IGSTRate);
                    postingbody.Val10 = "0.00";
                    postingbody.Val11 = "0.00";
                    postingbody.Val2 = Convert.ToString(strIGST);
                    postingbody.Val13 = "0.00";
                    postingbody.Val1 = "0.00";
                    postingbody.SyncReceivedDateDetails = "0";
                    postingbody.Val0 = "0.00";
                    postingbody.Val7 = "0.00";
                    postingbody.StartDate = Convert.ToString(strstartdate);
                    postingbody.ModifiedBy = "0";
                    postingbody.Val3 = Convert.ToString(strCGST);
                    postingbody.EditingLocation = "0";
                    listConsignmentOrderBodies.Add(postingbody);
                }

                // Every row becomes one body line under a single header. The header's name and
                // abbreviation are the start date with all slashes and dashes removed.
                if (listConsignmentOrderBodies.Count > 0)
                {
                    priceHeaderObj = new PriceHeader();
                    objPriceBookController = new PriceBook();
                    priceHeaderObj.EditedFrom = "False";
                    priceHeaderObj.bActive = "True";
                    priceHeaderObj.SyncReceivedDate = "0";
                    priceHeaderObj.MarkDeleted = "False";
                    priceHeaderObj.PriceBookName = strtdate.Replace("/", "").Replace("-", "");
                    priceHeaderObj.Abbrevtion = strtdate.Replace("/","").Replace("-","");
                    priceHeaderObj.EditingLocation = "0";

                    Datum datum = new Datum();
                    // The body list is copied into a new list before it is attached to the datum.
                    datum.Body = listConsignmentOrderBodies.Select(x => x).ToList();
                    datum.Header = priceHeaderObj;
                    List<Datum> datalist = new List<Datum>();
                    datalist.Add(datum);

                    RootObject rootObject = new RootObject();
                    rootObject.data = datalist;

                    string StrJsonval = JsonConvert.SerializeObject(rootObject, Newtonsoft.Json.Formatting.None);
                    StrJsonval = Regex.Unescape(StrJsonval);

                    return StrJsonval.ToString();
                }
            }
            catch (Exception e)
            {
                FConvert.LogFile("Almeno8GSTBLW.log", DateTime.Now.ToString() + " [Controller] GenearateItemMsterFields : CallServeRequest - " + e.Message);

                return string.Empty;
            }
            return string.Empty;

        }

        /// <summary>
        /// DateTime.Parse follows the current culture and throws on text it cannot read, so callers
        /// get an exception rather than a fallback value.
        /// </summary>
        public int getStrDateToInt(string dDate)
        {
            DateTime dte = DateTime.Parse(dDate);
            return objBLDate.DateToInt(dte);
        }

        /// <summary>
        /// Returns the id of the first row in sTableName whose sCode matches, with iStatus 0, a
        /// non-zero id and iAccountType 5, 6 or 7. Returns 0 when nothing matches or on failure,
        /// with sError set by GetData or to the exception message.
        /// </summary>
        public int GetMasterIdByCode(int iCompId, string sTableName, string sCode, ref string sError)
        {
            BL_Registry objBLReg = new BL_Registry();
            string strError = string.Empty;
            int iMasterID = 0;

            try
            {
                // The table name is inserted into the SQL as given, so the table must have iStatus
                // and iAccountType columns for the query to run.
                string strSQL = string.Format("SELECT iMasterId,sCode FROM {0} WHERE sCode = '{1}' And iStatus = 0 and iMasterId != 0 and(iAccountType = 5 or  iAccountType = 6 or  iAccountType = 7) ", sTableName, (sCode ?? string.Empty).Replace("'", "''"));
                DataSet MsDataSet = objBLReg.GetData(strSQL, ref sError, iCompId);
                if (MsDataSet != null)
                {
                    // When several rows match, only the first row's id is used.
                    if (MsDataSet.Tables[0].Rows.Count > 0)
                    {
                        iMasterID = Convert.ToInt32(MsDataSet.Tables[0].Rows[0]["iMasterId"]);
                    }
                }
                else
                {
                    FConvert.LogFile("Almeno8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] GetMasterIdByCode : GetData " + strError);
                    strError = sError;
                }
            }
            catch (Exception e)
            {
                FConvert.LogFile("Almeno8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] GetMasterIdByCode : " + strError);
                sError = e.Message;
            }
            return iMasterID;
        }

        public void PostSalPurVoucherData(int iVoucherType, List<SalesData> LstSalPur)
        {
            int iAccountDrId = 0;
            int iMSCr = 0;
            string strStatus = "";
            try
            {
                if (iVoucherType == 3328)
                {
                    FConvert.LogFile("NorvaRaDataImportExport.log", DateTime.Now.ToString() + " DataImportExportW : PostSalPurVoucherData: Sales Order posting started");

                }

                Focus.Transactions.BL.Transactions objTrans = new Focus.Transactions.BL.Transactions();
                Transaction panel = null;

                VoucherPostStatus rslt = null;
                Transaction panelTran = null;
                TransBody transBody = null;
                List<TransBody> currentPNlTranBody = new List<TransBody>();
                List<IdNamePair> attList = new List<IdNamePair>();
                List<IdNamePair> attList1 = new List<IdNamePair>();
                FooterData panelsectionFooterdata = new FooterData();
                List<FooterData> refPNLFooterdatalist1 = new List<FooterData>();

                List<ScreenData> PNLScreenData = new List<ScreenData>();
                ScreenData pnlScreenData = new ScreenData();

                panelTran = new Transaction();
                panelTran.Header = new TransHeader();
                transBody = new TransBody();
                currentPNlTranBody = new List<TransBody>();
                attList = new List<IdNamePair>();
                attList1 = new List<IdNamePair>();
                refPNLFooterdatalist1 = new List<FooterData>();
                int refSales = 0;
                PNLScreenData = new List<ScreenData>();
            }
            catch (Exception e)
            {
                FConvert.LogFile("NorvaRaDataImportExport.log", DateTime.Now.ToString() + " BLPreference : PostSalPurVoucherData: " + e.Message);
            }
        }

        /// <summary>
        /// Finds GST sections of the current financial year whose voucher type no longer exists in
        /// that year's voucher table, and deletes the mapping data of each. Returns true when at
        /// least one such section was found. Returns false when none was found, the query failed or
        /// an exception occurred. Counts from DeleteVoucherMappingData do not affect the result.
        /// </summary>
        public bool VouchersChecking(int iCompId)
        {

            List<string> SectionValues = new List<string>();
            bool bCheck = false;
            int iYearId = FConvert.GetYearId(iCompId);
            string strError = string.Empty;
            int count = 0;
            try
            {
                // The year id from FConvert.GetYearId is appended to both table names, so the
                // query reads the per-year section and voucher tables.
                string strQuery = "Select iSId from cGST_Sections_" + iYearId + " s where s.iVoucherType NOT IN ( Select iVoucherType from cCore_Vouchers_" + iYearId + ")";
                var MsDataSet = objBLReg.GetData(strQuery, ref strError, iCompId);
                if (MsDataSet != null)
                {
                    for (int iDataRow = 0; iDataRow < MsDataSet.Tables[0].Rows.Count; iDataRow++)
                    {
                        string strSectionValues = string.Empty;
                        DataRow wfMUSRow = MsDataSet.Tables[0].Rows[iDataRow];
                        strSectionValues = Convert.ToString(wfMUSRow["iSId"]);
                        SectionValues.Add(strSectionValues);
                    }
                }
                else
                {
                    FConvert.LogFile("Almeno8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] VouchersChecking : " + strError);
                    return bCheck;
                }

                // Each section id is deleted one by one; count holds only the last call's result,
                // and strError is shared across calls.
                if (SectionValues.Count > 0)
                {
                    for (int i = 0; i < SectionValues.Count; i++)
                    {
                        count = DeleteVoucherMappingData(iCompId, SectionValues[i], ref strError);

                    }
                    return bCheck = true;
                }
                return bCheck;
            }
            catch (Exception e)
            {
                FConvert.LogFile("Almeno8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] VouchersChecking : " + e.Message);
                return bCheck;
            }
        }

        /// <summary>
        /// Replaces the contents of cGST_ProductTour with one row holding checkedval, in a single
        /// batch that deletes first and inserts second. Returns GetExecute's result when it is
        /// above 0; otherwise, and on exception, returns -1.
        /// </summary>
        public int SaveProducttour(int iCompId, int checkedval)
        {
            try
            {
                int RefVal = 0;

                string sError = string.Empty;

                string QueryString = "delete cGST_ProductTour insert into cGST_ProductTour values(" + checkedval + ")";
                RefVal = objBLReg.GetExecute(QueryString, ref sError, iCompId);
                if (RefVal <= 0)
                {
                    FConvert.LogFile("Almeno8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] Dontshowagain : GetExecute - " + sError);
                    return -1;
                }

                return RefVal;
            }
            catch (Exception e)
            {
                FConvert.LogFile("Almeno8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] Dontshowagain : " + e.Message);
                return -1;
            }
        }

        /// <summary>
        /// Returns the first column of the first row of cGST_ProductTour. Returns 0 when the table
        /// is empty, the query fails or an exception occurs.
        /// </summary>
        public int GetProducttour(int iCompId)
        {
            int reSval = 0;
            Hashtable ht8x8 = new Hashtable();
            DataSet MsDataSet = new DataSet();
            string QueryString = string.Empty;

            string strError = string.Empty;

            try
            {

                QueryString = "select * from cGST_ProductTour";
                MsDataSet = objBLReg.GetData(QueryString, ref strError, iCompId);
                if (MsDataSet != null && MsDataSet.Tables.Count > 0)
                {
                    if (MsDataSet.Tables[0].Rows.Count > 0)
                    {
                        // A value that cannot be converted to an integer throws here, and the
                        // catch returns 0.
                        reSval = Convert.ToInt32(MsDataSet.Tables[0].Rows[0][0]);
                    }
                }
                else
                {
                    FConvert.LogFile("Almeno8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] GetProducttour : GetProducttour - " + strError);

                    return reSval;
                }

            }
            catch (Exception)
            {

                return reSval;
            }
            return reSval;
        }
    }
}
