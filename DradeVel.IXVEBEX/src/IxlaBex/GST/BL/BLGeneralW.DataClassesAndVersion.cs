/*
 * Reads company licensing, contact, turnover and SMS data from the ERP databases through a shared
 * BL_Registry instance, and writes turnover-alert rows back. It also declares plain property
 * classes used as data carriers for preferences, voucher triggers, categories, documents and
 * basic-customer records. Each query method builds SQL text, runs it with objBLreg.GetData or
 * GetExecute, reads the first table of the returned DataSet, and logs failures to VelteLor.log.
 * Most methods return null or a default value on failure rather than throwing. GetCustomersData
 * creates the cGST_BasicCustomers table when it is absent, and SaveTurnoverExceededCustData then
 * inserts or updates rows in it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using DradeVel.BL;
using DradeVel.DataStructs;
using Focus.Common.DataStructs;

namespace IxlaBex.GST.BL
{
    public partial class BLGeneralW
    {
        #region Variable Declaration


        /// <summary>
        /// Runs every SQL statement in this file; its GetData returns a DataSet or null and reports
        /// problems through a ref error string, and GetExecute returns an int result.
        /// </summary>
        BL_Registry objBLreg = new BL_Registry();
        BLPreferences objBLPreferences = new BLPreferences();
        BL_DateTime objBLDate = new BL_DateTime();
        BL_General objBLGen = new BL_General();
        List<ProvAsstProducts> objprodutlist = null;
        DradeVel.IXVEBEX.PreferenceVM objpreferenceweb = new DradeVel.IXVEBEX.PreferenceVM();
        List<IDNameTag> lstGSTShipFileds = new List<IDNameTag>();

        /// <summary>
        /// IsSMSEnableornot, GetUsedSMSCount and GetCustomersData's table-creation step pass this
        /// instance field by ref, so it keeps the last error from those calls across method calls
        /// on the same instance.
        /// </summary>
        string strError = "";
        /// <summary>
        /// Evaluated when each instance is constructed, so creating a BLGeneralW reads
        /// HttpContext.Current.Session["CompanyId"] and needs a current HTTP context; GetYearId
        /// must be static because a field initializer cannot call instance members.
        /// </summary>
        int YearId = GetYearId(Convert.ToInt32(HttpContext.Current.Session["CompanyId"]));

        #endregion

        #region ProductVersion classes

        /// <summary>
        /// Filled by GET_ProductVersion_GSTIN and GETProductVersion_GSTIN_OnPremises;
        /// iProductVersion holds the 0 or 1 computed by their SQL CASE, and sPIN is set only by the
        /// first method.
        /// </summary>
        public class UserVesrsionDetails
        {
            public int iProductVersion { get; set; }
            public string GSTIN { get; set; }
            public string sPIN { get; set; }
        }

        #endregion

        #region Variable class mapping
        
        /// <summary>
        /// Property bag of flags and ids grouped under one object; it is wrapped by DatMiscellneous
        /// and RootMiscellneousObject into a data list plus an integer result code.
        /// </summary>
        public class Miscellaneous
        {
            public bool AccountInLine { get; set; }
            public bool SelectBillsBeforeAmount { get; set; }
            public bool PostExchangeRate { get; set; }
            public int DefaultAccount2 { get; set; }
            public int DefaultAccount1 { get; set; }
            public int CurrencyPos { get; set; }
            public int ARAPBillAdj { get; set; }
            public bool InputExchangeRate { get; set; }
            public bool LocalExchangeRate { get; set; }
            public string Abbr { get; set; }
            public bool DetailedPosting { get; set; }
            public int NarrationFieldId { get; set; }
            public int VoucherType { get; set; }
            public bool MaintainChequeSeries { get; set; }
            public int DueDate { get; set; }
            public bool PostTDS { get; set; }
            public int ARAPOptions { get; set; }
            public bool PostSalesTax { get; set; }
            public bool UpdateFA { get; set; }
            public int PickEmailFrom { get; set; }
            public bool PostVAT { get; set; }
            public bool NoEditing { get; set; }
            public int MiscFlag { get; set; }
            public bool InputPaymentTerms { get; set; }
            public bool UpdateInventory { get; set; }
            public bool UpdateInvCanBeChanged { get; set; }
            public bool DontCheckCreditLimit { get; set; }
        }
        public class DatMiscellneous
        {
            public Miscellaneous miscellaneous { get; set; }
        }
        public class RootMiscellneousObject
        {
            public List<DatMiscellneous> data { get; set; }
            public int result { get; set; }
        }
        /// <summary>
        /// Field metadata nested inside AdvanceFilterQuery; the Name, FieldName and CompareText
        /// properties of that class are dynamic, so their runtime type is not fixed here.
        /// </summary>
        public class TreeData
        {
            public int FieldId { get; set; }
            public bool IsGroup { get; set; }
            public int ParentId { get; set; }
            public int DataType { get; set; }
            public int SubParentId { get; set; }
        }

        /// <summary>
        /// Describes one filter condition with conjunction, operator, compared field and value, and
        /// carries the TreeData of the field it refers to.
        /// </summary>
        public class AdvanceFilterQuery
        {
            public int QueryId { get; set; }
            public dynamic Name { get; set; }
            public int Conjunction { get; set; }
            public int Operator { get; set; }
            public int Value { get; set; }
            public dynamic FieldName { get; set; }
            public dynamic CompareText { get; set; }
            public int FieldId { get; set; }
            public string CompareValue { get; set; }
            public int CompareWith { get; set; }
            public int FilterId { get; set; }
            public int ValueType { get; set; }
            public TreeData TreeData { get; set; }
        }

        /// <summary>
        /// Settings for one voucher trigger, covering alert, SMS and email template ids and
        /// recipients; lists of these are wrapped by DataVoucherTriggers and RootVoucherTriggerObj,
        /// which adds a message to the result code.
        /// </summary>
        public class Vouchertrigger
        {
            public int AlertTemplate { get; set; }
            public int SendTo { get; set; }
            public int Action { get; set; }
            public int TriggerOn { get; set; }
            public int SmsTemplate { get; set; }
            public int NewDoc { get; set; }
            public bool SmsConfirm { get; set; }
            public int PhoneNoFieldId { get; set; }
            public int VoucherType { get; set; }
            public string Trigger { get; set; }
            public int EmailTemplate { get; set; }
            public int SendToType { get; set; }
            public int TriggerId { get; set; }
            public int RemoveFlag { get; set; }
            public List<object> SendToUsers { get; set; }
        }


        public class DataVoucherTriggers
        {
            public List<Vouchertrigger> vouchertriggers { get; set; }
        }

        public class RootVoucherTriggerObj
        {
            public List<DataVoucherTriggers> data { get; set; }
            public int result { get; set; }
            public string message { get; set; }
        }

        /// <summary>
        /// Id, name and description of one category; RootCategoriesObj wraps a list of them with a
        /// result code.
        /// </summary>
        public class CategoriesData
        {
            public string Description { get; set; }
            public int Id { get; set; }
            public string Name { get; set; }
        }
        public class RootCategoriesObj
        {
            public List<CategoriesData> data { get; set; }
            public int result { get; set; }
        }

        /// <summary>
        /// Pairs a sub-category id with its value, both kept as strings; CategoryData groups these
        /// under a category and SavePrefRootObject wraps the groups.
        /// </summary>
        public class PreferenceIdValue
        {
            public string SubCategoryId { get; set; }
            public string Value { get; set; }
        }

        public class CategoryData
        {
            public string CategoryId { get; set; }
            public string CategoryName { get; set; }
            public List<PreferenceIdValue> PreferenceIdValues { get; set; }
        }

        public class SavePrefRootObject
        {
            public List<CategoryData> data { get; set; }
            public int result { get; set; }
        }

        /// <summary>
        /// A result text with an integer value; ResultRootObject wraps a list of these with a
        /// result code and an untyped message.
        /// </summary>
        public class ResultData
        {
            public string Result { get; set; }
            public int Value { get; set; }
        }

        public class ResultRootObject
        {
            public List<ResultData> data { get; set; }
            public int result { get; set; }
            public object message { get; set; }
        }

        /// <summary>
        /// Placement of one master field on a voucher (group, position, sequence, dependent
        /// master); Documents holds a list of these along with the document's name and menu and
        /// workflow ids.
        /// </summary>
        public class VoucherMaster
        {
            public string FieldName { get; set; }
            public string Group { get; set; }
            public int VoucherType { get; set; }
            public int MasterType { get; set; }
            public int Position { get; set; }
            public int Sequence { get; set; }
            public int DependentMaster { get; set; }
            public int RemoveFlag { get; set; }
        }
        public class Documents
        {
            public dynamic Alias { get; set; }
            public dynamic BaseDoc { get; set; }
            public int MenuGroupId { get; set; }
            public List<VoucherMaster> VoucherMasters { get; set; }
            public int WorkFlowVoucher { get; set; }
            public int AltLanguageId { get; set; }
            public string Name { get; set; }
        }

        public class VoucherDocData
        {
            public Documents documents { get; set; }
        }
        public class VoucherDocRootObject
        {
            public List<VoucherDocData> data { get; set; }
            public int result { get; set; }
        }
        #endregion

        #region Lyte Customers

        /// <summary>
        /// Filled by GetLyteCompanyDetails; iAccountingDate keeps the raw integer date and
        /// sAccountingDate the same date already formatted by the query as dd-mm-yyyy text.
        /// </summary>
        public class LyteCompanyDetails
        {
            public string sFirstName { get; set; }
            public string sLastName { get; set; }
            public string sCompanyName { get; set; }
            public string sGSTINNo { get; set; }
            public string sTelNo { get; set; }
            public string sCompanyCode { get; set; }
            public string sAccountingDate { get; set; }
            public int iAccountingDate { get; set; }
            public string sEmail { get; set; }
        }

        /// <summary>
        /// One row of cGST_BasicCustomers; the bit columns are carried as int 0 or 1, as converted
        /// in GetCustomersData and written back by SaveTurnoverExceededCustData.
        /// </summary>
        public class BasicCustomers
        {
            public int iCompanyId { get; set; }
            public int bTurnoverExceed { get; set; } //Boolean
            public int iDate { get; set; }
            public int bEmail { get; set; } //Boolean
            public int iDays { get; set; }
            public int iDate_EmailSent { get; set; }
        }

        /// <summary>
        /// Returned by GetCustomersData; the list stays null when the query returns a null DataSet
        /// with no error text.
        /// </summary>
        public class ListBasicCust
        {
            public List<BasicCustomers> BasicCustomers { get; set; }
        }

        #endregion

        #region

        /// <summary>
        /// Looks up GSTIN, PIN and a product flag for the company's code and year, taking only the
        /// first matching row. It returns null when no row matches, when the query fails with error
        /// text, or on an exception. If GetData returns null with an empty error string, the method
        /// instead returns an object with default fields.
        /// </summary>
        public UserVesrsionDetails GET_ProductVersion_GSTIN(int iCompanyId)
        {
            UserVesrsionDetails userversion = new UserVesrsionDetails();

            var companycode = Focus.Common.DataStructs.FConvert.CompanyCodeFromId(iCompanyId);
            var YId = GetYearId(iCompanyId);

            string Error = string.Empty;

            try
            {
                // Joins company details, licence link, product licence and company details in the
                // Focus8Erp database; ProductName is 0 when iProductId equals 10001 and 1 for any
                // other id.
                string sql = string.Format(@"select mc.iCompanyKey,mld.sGSTINNo GSTIN,mld.sZipCode PIN,mlp.iProductId,CASE WHEN mlp.iProductId = 10001 THEN 0 ELSE 1 END as ProductName  from Focus8Erp.dbo.tCore_Company_Details tcd 
                                                join Focus8Erp.dbo.mCore_Company mc on tcd.iCompanyId=mc.iCompanyId 
                                                join Focus8Erp.dbo.mLMM_CompanyLicenseLink mcl on mc.iCompanyKey=mcl.iCompanyKey
                                                join Focus8Erp.dbo.mLMM_ProductLicense mlp on mcl.iCdId=mlp.iCdId 
                                                join Focus8Erp.dbo.mLMM_CompanyDetails mld on  mld.iCompanyKey=mc.iCompanyKey
                                                where tcd.sCompanyCode='{0}' and tcd.iYearId={1}", companycode, YId);
                // The last argument 0 is passed unchanged to BL_Registry.GetData by every query in
                // this file.
                DataSet data = objBLreg.GetData(sql, ref Error, 0);

                // A null DataSet with no error text skips both branches and falls through to
                // return the still-empty object.
                if (data != null)
                {
                    if (data.Tables[0].Rows.Count > 0)
                    {
                        userversion.iProductVersion = Convert.ToInt32(data.Tables[0].Rows[0]["ProductName"]);
                        userversion.GSTIN = Convert.ToString(data.Tables[0].Rows[0]["GSTIN"]);
                        userversion.sPIN = Convert.ToString(data.Tables[0].Rows[0]["PIN"]);
                    }
                    else
                    {
                        // A result with zero rows is reported as null, the same as a failure, so
                        // callers cannot tell an unlicensed or unknown company from an error.
                        return null;
                    }
                }
                else
                {
                    if (!string.IsNullOrEmpty(Error))
                    {
                        FConvert.LogFile("VelteLor.log", DateTime.Now.ToString() + "BLGeneralW:[GETProductVErsion_GSTIN] :" + Error);
                        return null;
                    }
                }

            }
            catch (Exception ex)
            {
                FConvert.LogFile("VelteLor.log", DateTime.Now.ToString() + "BLGeneralW:[GETProductVErsion_GSTIN] :" + ex.Message);
                return null;
            }

            return userversion;
        }

        /// <summary>
        /// Same lookup and failure rules as GET_ProductVersion_GSTIN, but only company details with
        /// iOnCloud = 0 match, and sPIN is never filled.
        /// </summary>
        public UserVesrsionDetails GETProductVersion_GSTIN_OnPremises(int iCompanyId)
        {
            UserVesrsionDetails userversion = new UserVesrsionDetails();

            var companycode = Focus.Common.DataStructs.FConvert.CompanyCodeFromId(iCompanyId);
            var YId = GetYearId(iCompanyId);

            string Error = string.Empty;

            try
            {
                // The extra mld.iOnCloud=0 condition is the only difference from the query in
                // GET_ProductVersion_GSTIN, apart from PIN not being selected.
                string sql = string.Format(@"select mc.iCompanyKey,mld.sGSTINNo GSTIN,mlp.iProductId,CASE WHEN mlp.iProductId = 10001 THEN 0 ELSE 1 END as ProductName  from Focus8Erp.dbo.tCore_Company_Details tcd 
                                                join Focus8Erp.dbo.mCore_Company mc on tcd.iCompanyId=mc.iCompanyId 
                                                join Focus8Erp.dbo.mLMM_CompanyLicenseLink mcl on mc.iCompanyKey=mcl.iCompanyKey
                                                join Focus8Erp.dbo.mLMM_ProductLicense mlp on mcl.iCdId=mlp.iCdId 
                                                join Focus8Erp.dbo.mLMM_CompanyDetails mld on  mld.iCompanyKey=mc.iCompanyKey
                                                where tcd.sCompanyCode='{0}' and tcd.iYearId={1} and mld.iOnCloud=0", companycode, YId);
                DataSet data = objBLreg.GetData(sql, ref Error, 0);

                if (data != null)
                {
                    if (data.Tables[0].Rows.Count > 0)
                    {
                        userversion.iProductVersion = Convert.ToInt32(data.Tables[0].Rows[0]["ProductName"]);
                        userversion.GSTIN = Convert.ToString(data.Tables[0].Rows[0]["GSTIN"]);
                    }
                    else
                    {
                        return null;
                    }
                }
                else
                {
                    if (!string.IsNullOrEmpty(Error))
                    {
                        FConvert.LogFile("VelteLor.log", DateTime.Now.ToString() + "BLGeneralW:[GETProductVErsion_GSTIN] :" + Error);
                        return null;
                    }
                }

            }
            catch (Exception ex)
            {
                FConvert.LogFile("VelteLor.log", DateTime.Now.ToString() + "BLGeneralW:[GETProductVErsion_GSTIN] :" + ex.Message);
                return null;
            }

            return userversion;
        }

        /// <summary>
        /// Reads contact and company fields plus the accounting date for one company id, using the
        /// first row; null is returned on no rows, on error text, or on an exception.
        /// </summary>
        public LyteCompanyDetails GetLyteCompanyDetails(int iCompanyId)
        {
            LyteCompanyDetails compdetails = new LyteCompanyDetails();

            string Error = string.Empty;

            try
            {
                // ISNULL turns missing text columns into empty strings, so the returned strings
                // are empty rather than null; style 105 in CONVERT formats the date produced by
                // fGST_IntToDate as dd-mm-yyyy.
                string sql = string.Format(@"SELECT ISNULL(lcd.sFirstName, '') sFirstName,ISNULL(lcd.sLastName, '') sLastName,ISNULL(lcd.sEmail, '') sEmail,ISNULL(lcd.sCompanyName, '') sCompanyName,ISNULL(lcd.sGSTINNo, '') sGSTINNo,ISNULL(lcd.sTelNo, '') sTelNo 
                                                ,ISNULL(ccd.sCompanyCode, '') sCompanyCode,ccd.iAccountingDate iAccountingDate, (CONVERT(VARCHAR(10), dbo.fGST_IntToDate(ccd.iAccountingDate), 105)) sAccountingDate
                                                FROM 
                                                Focus8Erp..mLMM_CompanyDetails lcd
                                                JOIN Focus8Erp..tCore_Company_Details ccd ON ccd.iCompanyId = lcd.iCompanyId WHERE lcd.iCompanyId ={0}", iCompanyId);
                DataSet data = objBLreg.GetData(sql, ref Error, 0);

                if (data != null)
                {
                    if (data.Tables[0].Rows.Count > 0)
                    {
                        compdetails.sFirstName = Convert.ToString(data.Tables[0].Rows[0]["sFirstName"]);
                        compdetails.sLastName = Convert.ToString(data.Tables[0].Rows[0]["sLastName"]);
                        compdetails.sCompanyName = Convert.ToString(data.Tables[0].Rows[0]["sCompanyName"]);
                        compdetails.sGSTINNo = Convert.ToString(data.Tables[0].Rows[0]["sGSTINNo"]);
                        compdetails.sTelNo = Convert.ToString(data.Tables[0].Rows[0]["sTelNo"]);
                        compdetails.sCompanyCode = Convert.ToString(data.Tables[0].Rows[0]["sCompanyCode"]);
                        // iAccountingDate is not wrapped in ISNULL in the query, so a NULL there
                        // makes Convert.ToInt32 throw; the catch block then logs the error and
                        // returns null.
                        compdetails.iAccountingDate = Convert.ToInt32(data.Tables[0].Rows[0]["iAccountingDate"]);
                        compdetails.sAccountingDate = Convert.ToString(data.Tables[0].Rows[0]["sAccountingDate"]);
                        compdetails.sEmail = Convert.ToString(data.Tables[0].Rows[0]["sEmail"]);
                    }
                    else
                    {
                        return null;
                    }
                }
                else
                {
                    if (!string.IsNullOrEmpty(Error))
                    {
                        FConvert.LogFile("VelteLor.log", DateTime.Now.ToString() + "BLGeneralW:[GETProductVErsion_GSTIN] :" + Error);
                        return null;
                    }
                }

            }
            catch (Exception ex)
            {
                FConvert.LogFile("VelteLor.log", DateTime.Now.ToString() + "BLGeneralW:[GETProductVErsion_GSTIN] :" + ex.Message);
                return null;
            }

            return compdetails;
        }

        /// <summary>
        /// Returns true only when the signed turnover summed over the date range is greater than
        /// 15000000; any error, empty result or exception yields false.
        /// </summary>
        public bool IsCompanyTurnoverExceeds(int iCompanyId, int iStartDate, int iEndDate)
        {
            bool bTurnover = false;

            string strError = string.Empty;

            try
            {
                // The year id selects which year's tCore_Header_ and tCore_Data_ tables the query
                // reads, through the {2} placeholder.
                int iYearId = FConvert.GetYearId(iCompanyId);

                // The voucher type masked with 0xff00 is compared with four codes. For each
                // voucher type, ABS(SUM(mAmount2)) is added for 3328 and 3840 and subtracted for
                // 1792 and 4096. Example: one group totals 10000000 and another -3000000 under
                // 1792, giving 10000000 - 3000000 = 7000000, which is not above 15000000, so
                // bTurnOver is 0. With no matching vouchers, the outer ISNULL makes the sum 0. The
                // date range is inclusive at both ends.
                string Sql = string.Format(@"SELECT CASE WHEN (ISNULL(SUM(t.TotalTurnover), 0) > 15000000) THEN 1 ELSE 0 END as bTurnOver
                                                FROM
                                                (
                                                    SELECT CASE WHEN (theader.iVoucherType&0xff00 = 3328) THEN ISNULL(ABS(SUM(tdata.mAmount2)),0) WHEN (theader.iVoucherType&0xff00 = 3840) THEN ISNULL(ABS(SUM(tdata.mAmount2)),0)
                                                    WHEN (theader.iVoucherType&0xff00 = 1792) THEN ISNULL(ABS(SUM(tdata.mAmount2)) * (-1),0) WHEN (theader.iVoucherType&0xff00 = 4096) THEN ISNULL(ABS(SUM(tdata.mAmount2)) * (-1),0)
                                                    ELSE 0.00 END as TotalTurnover  
                                                    FROM 
                                                    tCore_Header_{2} theader JOIN tCore_Data_{2} tdata ON tdata.iHeaderId = theader.iHeaderId WHERE theader.iVoucherType&0xff00 IN (3328,1792,3840,4096) AND (theader.iDate BETWEEN {0} AND {1}) 
                                                    GROUP BY theader.iVoucherType 
                                                )t", iStartDate, iEndDate, iYearId);

                DataSet data = objBLreg.GetData(Sql, ref strError, 0);

                if (data != null)
                {
                    if (data.Tables[0].Rows.Count > 0)
                    {
                        // bTurnOver is the integer 1 or 0 from the CASE, and Convert.ToBoolean
                        // maps it to true or false.
                        bTurnover = Convert.ToBoolean(data.Tables[0].Rows[0]["bTurnOver"]);
                    }
                }
                else
                {
                    if (!string.IsNullOrEmpty(strError))
                    {
                        FConvert.LogFile("VelteLor.log", DateTime.Now.ToString() + "BLGeneralW:[IsCompanyTurnoverExceeds] :" + strError);
                    }
                }
            }
            catch (Exception Exp)
            {
                FConvert.LogFile("VelteLor.log", DateTime.Now.ToString() + "BLGeneralW:[IsCompanyTurnoverExceeds] :" + Exp.Message);
            }

            // Also false when GetData returns null, since only the error text is logged on that
            // path.
            return bTurnover;
        }

        /// <summary>
        /// Makes sure cGST_BasicCustomers exists, then returns all its rows for the company. It
        /// returns null when there are no rows, when the select fails with error text, or on an
        /// exception.
        /// </summary>
        public ListBasicCust GetCustomersData(int iCompanyId)
        {

            ListBasicCust objbasic = new ListBasicCust();
            List<BasicCustomers> objlstbasic = new List<BasicCustomers>();

            string Error = string.Empty;

            try
            {
                // The CREATE TABLE runs through dynamic SQL only when INFORMATION_SCHEMA shows no
                // table of that name, so repeated calls leave an existing table and its rows
                // untouched.
                string createtabsql = @"DECLARE @SQLString NVARCHAR(MAX) IF NOT EXISTS(SELECT 1 FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME = 'cGST_BasicCustomers') BEGIN Set @SQLString = 'CREATE TABLE cGST_BasicCustomers ([iCompanyId] [int] NOT NULL,[bTurnoverExceed] [bit] NOT NULL,[iDate] [int] NOT NULL,[bEmail] [bit] NOT NULL,[iDays] [int] NOT NULL,[iDate_EmailSent] [int] NULL)' EXEC(@SQLString)END";

                // The result and any error text from this step are not checked, so the select
                // below runs even if table creation failed.
                int tabstatus = objBLreg.GetExecute(createtabsql, ref strError, 0);

                // The variable is reused for the select; the company id is formatted directly into
                // the statement.
                createtabsql = string.Format("Select iCompanyId,bTurnoverExceed,iDate,bEmail,iDays,iDate_EmailSent from cGST_BasicCustomers WHERE  iCompanyId = {0}", iCompanyId);

                DataSet data = objBLreg.GetData(createtabsql, ref Error, 0);

                if (data != null)
                {
                    if (data.Tables[0].Rows.Count > 0)
                    {
                        for (int i = 0; i < data.Tables[0].Rows.Count; i++)
                        {
                            BasicCustomers objbasiccust = new BasicCustomers();
                            objbasiccust.iCompanyId = Convert.ToInt32(data.Tables[0].Rows[i]["iCompanyId"]);
                            // bit columns arrive as booleans and Convert.ToInt32 turns them into 1
                            // or 0 to fit the int properties.
                            objbasiccust.bTurnoverExceed = Convert.ToInt32(data.Tables[0].Rows[i]["bTurnoverExceed"]);
                            objbasiccust.bEmail = Convert.ToInt32(data.Tables[0].Rows[i]["bEmail"]);
                            objbasiccust.iDate = Convert.ToInt32(data.Tables[0].Rows[i]["iDate"]);
                            objbasiccust.iDays = Convert.ToInt32(data.Tables[0].Rows[i]["iDays"]);
                            // iDate_EmailSent is the only nullable column in the created table; a
                            // NULL here makes Convert.ToInt32 throw, and the catch below then
                            // returns null for the whole list.
                            objbasiccust.iDate_EmailSent = Convert.ToInt32(data.Tables[0].Rows[i]["iDate_EmailSent"]);
                            objlstbasic.Add(objbasiccust);
                        }
                        objbasic.BasicCustomers = objlstbasic;
                    }
                    else
                    {
                        // No rows for the company yields null rather than an empty list.
                        return null;
                    }
                }
                else
                {
                    if (!string.IsNullOrEmpty(Error))
                    {
                        FConvert.LogFile("VelteLor.log", DateTime.Now.ToString() + "BLGeneralW:[GetCustomersData] :" + Error);
                        return null;
                    }
                }

            }
            catch (Exception ex)
            {
                FConvert.LogFile("VelteLor.log", DateTime.Now.ToString() + "BLGeneralW:[GetCustomersData] :" + ex.Message);
                return null;
            }

            return objbasic;
        }

        /// <summary>
        /// Writes one cGST_BasicCustomers row. It updates when iUpdate is 1 and inserts for any
        /// other value, and returns GetExecute's result, or 0 when an exception is thrown.
        /// </summary>
        public int SaveTurnoverExceededCustData(int iUpdate, BasicCustomers _BasicCustomers)
        {
            int iresult = 0;

            try
            {
                string strError = string.Empty;
                string insertsql = string.Empty;

                // The update changes only bEmail and iDate_EmailSent, matching rows on both iDays
                // and iCompanyId, so several rows for one company can coexist when their iDays
                // values differ.
                if (iUpdate == 1) //Update
                {
                    insertsql = @"UPDATE cGST_BasicCustomers SET bEmail=" + _BasicCustomers.bEmail.ToString() + ",iDate_EmailSent=" + _BasicCustomers.iDate_EmailSent.ToString() + " WHERE iDays=" + _BasicCustomers.iDays.ToString() + " and iCompanyId=" + _BasicCustomers.iCompanyId.ToString();
                    iresult = objBLreg.GetExecute(insertsql, ref strError, 0);
                }
                else //Insert
                {
                    // All values except iCompanyId are written as quoted strings; SQL Server
                    // converts them to the bit and int column types, with "1" or "0" becoming bit
                    // values.
                    insertsql = @"INSERT INTO cGST_BasicCustomers(iCompanyId,bTurnoverExceed,iDate,bEmail,iDays,iDate_EmailSent) values(" + _BasicCustomers.iCompanyId.ToString() + ",'" + _BasicCustomers.bTurnoverExceed.ToString() + "','" + _BasicCustomers.iDate.ToString() + "','" + _BasicCustomers.bEmail.ToString() + "','" + _BasicCustomers.iDays.ToString() + "','" + _BasicCustomers.iDate_EmailSent.ToString() + "')";
                    iresult = objBLreg.GetExecute(insertsql, ref strError, 0);
                }
            }
            catch (Exception exp)
            {
                FConvert.LogFile("VelteLor.log", DateTime.Now.ToString() + "BLGeneralW:[SaveTurnoverExceededCustData] :" + exp.Message);

                // The strError declared inside the try block is out of scope here, so this assigns
                // the instance field strError.
                strError = exp.Message;
            }

            return iresult;
        }

        /// <summary>
        /// Reads an appSettings value from web.config; the key must exist, because calling ToString
        /// on a missing entry's null throws.
        /// </summary>
        public static string GetWebConfigValue(string appKey)
        {
            String sConfigvaluewithprogram = System.Web.Configuration.WebConfigurationManager.AppSettings[appKey].ToString();

            // For the Focus8APIURL key only, a stored value of "0" is replaced with a fixed local
            // default API address.
            if (appKey == "Focus8APIURL" && sConfigvaluewithprogram == "0")
            {
                sConfigvaluewithprogram = "http://localhost/Focus8API";
            }
            return sConfigvaluewithprogram;
        }

        /// <summary>
        /// Returns whether SMS is enabled for the given year's voucher settings and, when it is,
        /// writes the count of released, unused SMS into TotalSMSCount. When SMS is disabled,
        /// TotalSMSCount keeps the caller's value. Exceptions are logged, and the enabled state
        /// reached so far is returned.
        /// </summary>
        public bool IsSMSEnableornot(int iYearid, ref int TotalSMSCount)
        {
            bool isEnable = false;
            int iRows = 0;
            int iToday = 0;

            try
            {
                string strSql = string.Format("select COUNT(*) iRowCount from cGST_SMSInfo");
                DataSet dSetValid = objBLreg.GetData(strSql, ref strError, 0);
                if (dSetValid != null)
                {
                    if (dSetValid.Tables[0].Rows.Count > 0)
                    {
                        iRows = Convert.ToInt32(dSetValid.Tables[0].Rows[0]["iRowCount"]);
                        // An empty cGST_SMSInfo table is seeded with one row of 10000, today's
                        // date as an integer, and 0, so the later SUM has a row to read.
                        if (iRows == 0)
                        {
                            iToday = Convert.ToInt32(objBLDate.DateToInt(System.DateTime.Now));
                            // The INSERT lists no column names, so it depends on the table having
                            // exactly these three columns in this order.
                            strSql = string.Format("INSERT INTO cGST_SMSInfo VALUES(10000,{0},0)", iToday);
                            int i = objBLreg.GetExecute(strSql, ref strError, 0);
                        }
                    }
                }
                // Uses the iYearid argument rather than the instance YearId field to pick the
                // year-specific settings table; any row with bSMS=1 turns SMS on.
                strSql = string.Format("select bSMS from cGST_Enable_CoreVouchersettings_{0} where bSMS=1", iYearid);
                dSetValid = objBLreg.GetData(strSql, ref strError, 0);
                if (dSetValid != null)
                {
                    if (dSetValid.Tables[0].Rows.Count > 0)
                    {
                        isEnable = Convert.ToBoolean(dSetValid.Tables[0].Rows[0]["bSMS"]);
                    }
                }
                // The released count is read only when SMS is enabled, which is why TotalSMSCount
                // is a ref parameter that may stay unchanged.
                if (isEnable)
                {
                    strSql = string.Format("SELECT SUM(iNoofSMS_Released) TotalSMSCount from cGST_SMSInfo where bUsed !=1");
                    dSetValid = objBLreg.GetData(strSql, ref strError, 0);
                    if (dSetValid != null)
                    {
                        if (dSetValid.Tables[0].Rows.Count > 0)
                        {
                            // If every row has bUsed equal to 1, SUM returns NULL, Convert.ToInt32
                            // throws, and the catch logs it while isEnable is still returned as
                            // true.
                            TotalSMSCount = Convert.ToInt32(dSetValid.Tables[0].Rows[0]["TotalSMSCount"]);
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                FConvert.LogFile("VelteLor.log", DateTime.Now.ToString() + " BLGeneralW : IsSMSEnableornot: " + exp.Message);
            }
            return isEnable;
        }

        /// <summary>
        /// Sums iSMSCount over all rows of tGST_SMSCount to give the number of SMS already used;
        /// any exception is logged and 0 is returned.
        /// </summary>
        public int GetUsedSMSCount()
        {
            int iUsedSMSCount = 0;
            try
            {
                string strSql = string.Format("select SUM(iSMSCount) SMSCount from tGST_SMSCount");
                DataSet dSetValid = objBLreg.GetData(strSql, ref strError, 0);
                if (dSetValid != null)
                {
                    if (dSetValid.Tables[0].Rows.Count > 0)
                    {
                        iUsedSMSCount = Convert.ToInt32(dSetValid.Tables[0].Rows[0]["SMSCount"]);
                    }
                }

            }
            catch (Exception exp)
            {
                FConvert.LogFile("VelteLor.log", DateTime.Now.ToString() + " BLGeneralW : GetUsedSMSCount: " + exp.Message);
            }
            return iUsedSMSCount;
        }

        /// <summary>
        /// Builds one ProvAsstProducts per array entry, all sharing the same iPAId. A null array
        /// gives an empty list.
        /// </summary>
        public List<ProvAsstProducts> GetProductList(string[] MAsterId, int iPaid)
        {
            List<ProvAsstProducts> objProducts = new List<ProvAsstProducts>();
            try
            {
                if (MAsterId != null)
                {
                    for (int i = 0; i < MAsterId.Length; i++)
                    {
                        ProvAsstProducts objProds = new ProvAsstProducts();
                        // Empty or null entries still add a product, but with iMasterId left
                        // unset; a non-numeric entry throws FormatException, so the catch returns
                        // only the products added before it.
                        if (!string.IsNullOrEmpty(MAsterId[i]))
                        {
                            int imasterId = Convert.ToInt32(MAsterId[i]);
                            objProds.iMasterId = imasterId;
                        }
                        objProds.iPAId = iPaid;
                        objProducts.Add(objProds);
                    }
                }
                return objProducts;
            }
            catch (Exception exp)
            {
                FConvert.LogFile("VelteLor.log", DateTime.Now.ToString() + " BLGeneralW : GetProductList: " + exp.Message);
                return objProducts;
            }
        }
        #endregion

    }

}
