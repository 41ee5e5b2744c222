/*
 * Lists post-dated receipt cheques that can still be discounted and records the chosen ones as
 * discounted, inside the partial PDCToVoucherConversion class. GetPDRDiscountDetails scans every
 * yearly table set up to the company's current year. It returns one page of rows, a total row
 * count, grid column headings and the bank accounts with their discount limits. SavePDRDiscount
 * then marks the selected cheques and links each to its discounting transaction in
 * cCore_ChequeDiscounting, all in one database transaction on the shared m_objDB and m_Connection
 * fields. The private helpers build voucher headers and bodies and read preference values for the
 * older reversal posting routine.
 */
using System.Data.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data;
using Focus.Common.BL;
using Focus.Common.DataStructs;
using Focus.Transactions.DataStructs;
using System.Text;
using Focus.Transactions.BL;
using System.ServiceModel;
using Focus.Common;
using Focus.CoreTransaction.DataStructs;
using Focus.TranSettings.DataStructs;
using Focus.CoreMasters.BL;
using Focus.Masters.DataStructs;
using Focus.RD.DataStructs;
using Focus.CoreMasters.DataStructs;

namespace Focus.CoreTransaction.BL
{
    public partial class PDCToVoucherConversion : IPDCToVoucherConversion
    {
        #region Cheque Discounting
        /// <summary>
        /// Returns one page of discountable cheques for the filters in objChequeDiscounting,
        /// searching each year from 0 to the current year id. Element 0 of the result carries
        /// everything: DataArray holds the raw rows as object arrays in the column order of the
        /// paging select, plus lstTreeCustomization and lstBanks. iTotalRecordCount receives the
        /// summed count over all years. On any exception strErrorMsg gets the message and null is
        /// returned.
        /// </summary>
        public ChequeDiscountingData[] GetPDRDiscountDetails(ChequeDiscounting objChequeDiscounting, int iCompanyId, int iUserId, int iPageNo, ref int iTotalRecordCount, ref string strErrorMsg)
        {
            #region Variables
            Database objDB;
            string stQuery = null;
            List<ChequeDiscountingData> chequeDiscountingDataList = new List<ChequeDiscountingData>();
            DbCommand dbCommand = null;
            ChequeDiscountingData objChequeDiscountingData = null;
            #endregion
            try
            {
                objDB = DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
                objDB.CreateConnection();
                dbCommand = objDB.DbProviderFactory.CreateCommand();

                stQuery = null;
                // The current year id sets the upper bound of the year loop below, and each year's
                // tables carry it as a suffix, for example tCore_Data_3.
                int iYearId = FConvert.GetYearId(iCompanyId);
                using (objDB.CreateConnection())
                {
                    int iLogIds = 0;
                    // An Enter entry is written to the security log before any query runs; a
                    // matching Exit entry is written just before the successful return.
                    if (bAuditLog)
                    {
                        objUtilities = new Utilities();
                        objSecurityLog = new SecurityLog();
                        objSecurityLog.ActionId = LogActions.History;
                        objSecurityLog.ActionType = AuditActionType.Enter;
                        objSecurityLog.LogId = iLogId;
                        objSecurityLog.ModuleId = MenuTypes.Payroll;
                        objSecurityLog.RecordId = 0;
                        objSecurityLog.ScreenId = 25;
                        iLogIds = objUtilities.UpdateLog(objSecurityLog, iCompanyId, iLogIds, m_objCalType);
                    }

                    IDataReader objReader;
                    List<object[]> lstResult = new List<object[]>();

                    string stCountQuery = string.Empty;
                    // Today's date in the active calendar is returned in every row as PostOnDate.
                    int iBSDate = (int)(new Date()).GetToday(m_objCalType);
                    // Decides whether the customer comes from the sub-ledger tag iTag50 on the
                    // data tags table or from the account code iCode; both the filter and the join
                    // below follow this choice.
                    bool bSubLedger = IsSubLedger(iCompanyId, objDB);
                    int iYrId;
                    int iYears;
                    // Each pass builds and runs a paged query against one year's tables and
                    // appends that year's count query to stCountQuery. The page window is applied
                    // per year, so rows from several years are concatenated in lstResult.
                    for (iYears = 0; iYears <= iYearId; iYears++)
                    {
                        iYrId = iYears;
                        stQuery = null;

                        StringBuilder sbFilter = new StringBuilder();
                        // Optional filters: a value of 0 or less for bank, customer or date leaves
                        // that condition out. Dates are compared as integers against the header
                        // date, and both bounds are inclusive.
                        if (objChequeDiscounting.iBankId > 0)
                            sbFilter.Append(string.Format(" and tCore_Data_{0}.iBookNo={1} ", iYrId, objChequeDiscounting.iBankId));
                        if (objChequeDiscounting.iCustAccId > 0)
                        {
                            // With sub-ledgers the customer filter refers to the dTags alias,
                            // which exists only because sqlHaving adds that join in the same case.
                            if (bSubLedger)
                                sbFilter.Append(string.Format(" and dTags.iTag50={1} ", iYrId, objChequeDiscounting.iCustAccId));
                            else
                                sbFilter.Append(string.Format(" and tCore_Data_{0}.iCode={1} ", iYrId, objChequeDiscounting.iCustAccId));
                        }
                        if (objChequeDiscounting.iStartDate > 0)
                            sbFilter.Append(string.Format(" and (tCore_Header_{0}.iDate >= {1}) ", iYrId, objChequeDiscounting.iStartDate));
                        if (objChequeDiscounting.iEndDate > 0)
                            sbFilter.Append(string.Format(" and (tCore_Header_{0}.iDate <= {1}) ", iYrId, objChequeDiscounting.iEndDate));

                        // Reads the preferred tag values for customer account and sales person
                        // from this year's preference table; a missing row converts to 0.
                        string stPrefQuery = string.Format(@"select iValue from cCore_PreferenceVal_{0} where iCategory ={1} and iFieldId ={2};", iYrId, Convert.ToInt32(PreferenceCategories.Tags), Convert.ToInt32(Tags.CustomerAccount));
                        int iPrefTagValueCustomerAccount = Convert.ToInt32(objDB.ExecuteScalar(CommandType.Text, stPrefQuery));
                        stPrefQuery = string.Format(@"select iValue from cCore_PreferenceVal_{0} where iCategory ={1} and iFieldId ={2};", iYrId, Convert.ToInt32(PreferenceCategories.Tags), Convert.ToInt32(Tags.SalesPerson));
                        int iPrefTagValueSalesPerson = Convert.ToInt32(objDB.ExecuteScalar(CommandType.Text, stPrefQuery));


                        List<MasterRights> lstMasterRightsCustomerAccount;
                        List<FieldData> lstFieldsValue = new List<FieldData>();
                        Focus.CoreMasters.BL.PriceBook objPriceBook = new Focus.CoreMasters.BL.PriceBook();
                        // Fetches the user's role-based master rights for masters 1, 3, 5 and 7.
                        // If one of them has the ID of the customer account tag preference,
                        // stQuery limits rows to its allowed iFaTag values. When several rights
                        // match, the last one wins; with none, stQuery stays null and adds
                        // nothing.
                        lstMasterRightsCustomerAccount = (objPriceBook.CheckRoleMasters(iUserId, string.Format("{0},{1},{2},{3}", "1", "3", "5", "7"), ref lstFieldsValue, m_objDB, iCompanyId));
                        if (lstMasterRightsCustomerAccount != null && lstMasterRightsCustomerAccount.Count > 0)
                        {
                            foreach (MasterRights objMasterRights in lstMasterRightsCustomerAccount)
                            {
                                if (objMasterRights.ID == iPrefTagValueCustomerAccount)
                                    stQuery = string.Format(@" And tCore_Data_{0}.iFaTag  In ({1})", iYrId, objMasterRights.Tag);
                            }
                        }

                        dbCommand.CommandType = CommandType.Text;

                        StringBuilder sbCommand = new StringBuilder();
                        // The paged query wraps the main select in a CTE that numbers rows with
                        // DENSE_RANK over iTransactionId. Rows of the same transaction therefore
                        // share one RowNumber.
                        sbCommand.Append(string.Format(@"
                                                declare @TotalRecords int
                                                ;with temp as (select DENSE_RANK() over(order by iTransactionId) as RowNumber,* from ("));
                        string sqlHaving = "";
                        // sqlHaving holds the customer join, not a HAVING clause: the sub-ledger
                        // master through tCore_Data_Tags, or mCore_Account through iCode.
                        if (bSubLedger == true)
                        {
                            sqlHaving = string.Format(@"inner join tCore_Data_Tags_{0} dTags on tCore_Data_{0}.iBodyId=dTags.iBodyId
                                                            inner join mCore_SubLedger CustAcc on CustAcc.iMasterId =dTags.iTag50", iYrId);
                        }
                        else
                        {
                            sqlHaving = string.Format(@"Inner join mCore_Account CustAcc on CustAcc.iMasterId=tCore_Data_{0}.iCode", iYrId);
                        }
                        // Selects authorised lines whose voucher type masked with 65280 is 5888,
                        // that are neither discounted nor PDC-flagged, and whose header is not
                        // suspended. MaturityDate falls back to the header date when iDueDate is
                        // 0. Amount is mAmount1 divided by the exchange rate, or by 1 when there
                        // is no FX row. Limit comes from a bank-and-customer limit row
                        // (bDontAllowCustomerLimit = 0) or a bank-wide row (customer 0, flag 1);
                        // with neither it is 0.
                        sbCommand.Append(string.Format(@" SELECT distinct 0 as bSelected,  tCore_Header_{0}.iHeaderId,tCore_Data_{0}.iTransactionId,CustAcc.iMasterId CustAccId, CustAcc.sName as CustomerAC,
                            --tCore_Header_{0}.iVoucherType, 
                            tCore_Header_{0}.sVoucherNo, 
                            (case when tCore_Data_{0}.iDueDate = 0 then tCore_Header_{0}.iDate else  tCore_Data_{0}.iDueDate end) MaturityDate,
                            --(case when vCore_TranData_{0}.sChequeNo = '' then 
                           -- (select Top 1 vCore_TranData_{0}.sChequeNo from vCore_TranData_{0} Inner Join  tCore_Data_{0} Data ON vCore_TranData_{0}.iBodyId  = Data.iBodyId 
                           -- where  Data.iHeaderId=tCore_Data_{0}.iHeaderId) 
                          --  else vCore_TranData_{0}.sChequeNo end) as sChequeNo,
                            IsNull(vCore_TranData_{0}.sChequeNo, '') as sChequeNo,
                            tCore_Data_{0}.mAmount1/IsNull(tCore_Data_FX_{0}.fExchangeRate,1) Amount, isnull(TPDCD.fLimit,0) as Limit,
                            0 DiscAmount, DiscountAcc.iMasterId BankAccId, 0 MarginAccId, 0 MarginAmount, {4} PostOnDate, DiscountAcc.iPDCDiscountedAC iPDCDiscountedAC

                            --,CASE WHEN tCore_Data_{0}.mAmount2 > 0 THEN (tCore_Data_{0}.mAmount2/tCore_Data_FX_{0}.fExchangeRate) ELSE (tCore_Data_{0}.mAmount1/tCore_Data_FX_{0}.fExchangeRate) END AS Amount

                            FROM tCore_Header_{0} 
                            --Inner Join  vCore_HeaderData_{0} ON tCore_Header_{0}.iHeaderId = vCore_HeaderData_{0}.iHeaderId 
                            Inner Join  tCore_Data_{0} ON tCore_Header_{0}.iHeaderId = tCore_Data_{0}.iHeaderId  and tCore_Data_{0}.iAuthStatus=1
                            Inner Join  vCore_TranData_{0}  ON vCore_TranData_{0}.iBodyId  = tCore_Data_{0}.iBodyId
                            Inner join vmCore_Account DiscountAcc on DiscountAcc.iMasterId=tCore_Data_{0}.iBookNo
                            {5}
                            left Join tCore_Data_FX_{0} on tCore_Data_FX_{0}.iBodyId=tCore_Data_{0}.iBodyId
                            Inner Join mCore_Currency on mCore_Currency.iCurrencyId=tCore_Data_{0}.iCurrencyId
                            left join tCore_AssignPDCDiscountDetails TPDCD on TPDCD.iBankActId=tCore_Data_{0}.iBookNo 
                                    and ((TPDCD.iCustomerActId=tCore_Data_{0}.iCode and TPDCD.bDontAllowCustomerLimit = 0) Or (TPDCD.iCustomerActId=0 and TPDCD.bDontAllowCustomerLimit = 1))
                        
                            WHERE tCore_Header_{0}.iVoucherType&{1} IN ({3}) 
                            and isnull(tCore_Data_{0}.bPDCDisc,0)=0  and isnull(tCore_Data_{0}.bPdc,0)=0 
                            And tCore_Header_{0}.bSuspended=0 {2}
                            ", iYrId, 65280, stQuery, 5888, iBSDate, sqlHaving));
                        sbCommand.Append(sbFilter.ToString());

                        sbCommand.Append(Environment.NewLine);
                        // Paging: with 20 records per page and iPageNo 3, the select keeps
                        // RowNumber > 40 and takes the top 20 rows, which are ranks 41 to 60.
                        // iPageNo must be 1 or more, since page 0 gives a negative offset.
                        sbCommand.Append(string.Format(@" )A)
                            select top {0} bSelected,iHeaderId ,iTransactionId,CustAccId,CustomerAC , sVoucherNo, MaturityDate, sChequeNo,Amount,Limit,DiscAmount,BankAccId,MarginAccId,MarginAmount, PostOnDate, iPDCDiscountedAC
                            from temp where RowNumber>{1} 
                            ", m_iRecordsPerPage, (iPageNo - 1) * m_iRecordsPerPage));

                        dbCommand = objDB.GetSqlStringCommand(sbCommand.ToString());
                        // A timeout of 0 lets the query run without a time limit.
                        dbCommand.CommandTimeout = 0;
                        objReader = objDB.ExecuteReader(dbCommand);
                        if (objReader != null)
                        {
                            while (objReader.Read())
                            {
                                // Each row is copied as an object array into lstResult. A
                                // ChequeDiscountingData is also added per row, but only element 0
                                // is filled in later.
                                object[] arrResult = new object[objReader.FieldCount];
                                objReader.GetValues(arrResult);
                                lstResult.Add(arrResult);
                                objChequeDiscountingData = new ChequeDiscountingData();
                                chequeDiscountingDataList.Add(objChequeDiscountingData);
                            }
                        }
                        objReader.Close();

                        // The count query repeats the main filters and joins without paging or the
                        // cheque and FX joins. It counts joined rows, not distinct transactions,
                        // and years are joined with UNION ALL so the outer query can sum them.
                        stCountQuery = stCountQuery + string.Format(@"
                        select count(*) TotalCount
                        FROM tCore_Header_{0} 
                        Inner Join  tCore_Data_{0} ON tCore_Header_{0}.iHeaderId = tCore_Data_{0}.iHeaderId  and tCore_Data_{0}.iAuthStatus=1  
                        {3}                      
                        WHERE tCore_Header_{0}.iVoucherType&65280 IN (5888) 
                        and isnull(tCore_Data_{0}.bPDCDisc,0)=0  and isnull(tCore_Data_{0}.bPdc,0)=0 
                        And tCore_Header_{0}.bSuspended=0 {1} {2} ", iYrId, stQuery, sbFilter.ToString(), sqlHaving);
                        if (iYrId < iYearId)
                            stCountQuery = stCountQuery + " Union All ";

                    }
                    // Whether or not rows were found, element 0 must exist, because DataArray, the
                    // grid headings and the bank list are all attached to it. With no rows an
                    // empty holder is added and given an empty array.
                    if (lstResult != null && lstResult.Count > 0)
                        chequeDiscountingDataList[0].DataArray = lstResult.ToArray();
                    else
                    {
                        objChequeDiscountingData = new ChequeDiscountingData();
                        chequeDiscountingDataList.Add(objChequeDiscountingData);
                        chequeDiscountingDataList[0].DataArray = lstResult.ToArray();
                    }

                    // Wraps the per-year counts in a derived table and sums them, for example 12
                    // rows in year 0 and 30 in year 1 give 42.
                    iTotalRecordCount = Convert.ToInt32(objDB.ExecuteScalar(CommandType.Text, string.Format(@"select sum(TotalCount) TotalCount from ({0}) A", stCountQuery)));

                    StringBuilder stb = new StringBuilder();
                    // Builds the grid column definitions as constant rows: field id, internal
                    // name, field name and header text for the 16 columns of the result grid. The
                    // format call contains no placeholders, so its argument has no effect on the
                    // SQL.
                    stb = stb.Append(string.Format(@" select 1 iFieldId,'bSelected' sInternalFieldName,'bSelected' sFieldName,'Select' sHeaderText
													union
													Select 2,'iHeaderId','iHeaderId','iHeaderId'                                                                                                       
													union 
                                                    Select 3,'iTransactionId','iTransactionId','iTransactionId' 
													union
                                                    Select 4,'iCustAccId','iCustAccId','iCustAccId' 
													union 
                                                    Select 5,'CustomerAC','CustomerAC', 'Customer'
													union 
                                                    Select 6,'sVoucherNo','sVoucherNo','Voucher Number'                                                                                                       
                                                    union
                                                    Select 7,'MaturityDate','MaturityDate','Maturity Date'
                                                    union 
                                                    Select 8,'sChequeNo','sChequeNo','Cheque No'
                                                    union
                                                    Select 9,'Amount','Amount','Amount'
                                                    union 
                                                    Select 10,'Limit','Limit','Discount Limit'
                                                    union
                                                    Select 11,'DiscAmount','DiscAmount','Discount Amount' 
                                                    union
                                                    Select 12,'iBankAccId','iBankAccId','Bank' 
                                                    union
                                                    Select 13,'MarginAccId','MarginAccId','Margin Account' 
                                                    union
                                                    Select 14,'MarginAmount','MarginAmount','Margin %'
                                                    union
                                                    Select 15,'PostOnDate','PostOnDate','Post On Date'
                                                    union
                                                    Select 16,'iPDCDiscountedAC','iPDCDiscountedAC','iPDCDiscountedAC'
													", FConvert.GetYearId(iCompanyId)));
                    dbCommand = objDB.GetSqlStringCommand(stb.ToString());
                    objReader = objDB.ExecuteReader(dbCommand);
                    List<GridCustomization> gridCustomizeFieldsHeader = new List<GridCustomization>();
                    if (objReader != null)
                    {
                        while (objReader.Read())
                        {
                            GridCustomization gridCustomHeadDet = new GridCustomization();
                            // Only FieldId, FieldName and HeaderText are copied;
                            // sInternalFieldName is read by the query but not used.
                            gridCustomHeadDet.Exist = true;
                            gridCustomHeadDet.FieldId = Convert.ToInt32(objReader["iFieldId"]);
                            gridCustomHeadDet.FieldName = Convert.ToString(objReader["sFieldName"]);
                            gridCustomHeadDet.HeaderText = Convert.ToString(objReader["sHeaderText"]);
                            gridCustomizeFieldsHeader.Add(gridCustomHeadDet);
                        }
                    }
                    objReader.Close();
                    dbCommand.Connection.Close();

                    // Loads accounts with iAccountType 2 as the bank list; each IdNamePair's Tag
                    // carries that account's cheque discount limit, with a missing limit read as
                    // 0.
                    stQuery = string.Format(@"select iMasterId, sName, sCode,isnull(fChequeDiscountLimit,0) fChequeDiscountLimit  from vmCore_Account where iAccountType=2");
                    IDataReader readerBank = objDB.ExecuteReader(CommandType.Text, stQuery);
                    List<IdNamePair> lstBanks = new List<IdNamePair>();
                    IdNamePair objBank = new IdNamePair();
                    while (readerBank.Read())
                    {
                        objBank = new IdNamePair
                        {
                            ID = Convert.ToInt32(readerBank["iMasterId"]),
                            Name = Convert.ToString(readerBank["sName"]),
                            Tag = Convert.ToDecimal(readerBank["fChequeDiscountLimit"])

                        };
                        lstBanks.Add(objBank);
                    }
                    readerBank.Close();

                    // The headings and the bank list go on element 0 only, next to DataArray.
                    chequeDiscountingDataList[0].lstTreeCustomization = gridCustomizeFieldsHeader;
                    chequeDiscountingDataList[0].lstBanks = lstBanks;

                    if (bAuditLog)
                    {
                        objSecurityLog = new SecurityLog();
                        objSecurityLog.ActionId = LogActions.History;
                        objSecurityLog.ActionType = AuditActionType.Exit;
                        objSecurityLog.LogId = iLogId;
                        objSecurityLog.ModuleId = MenuTypes.Payroll;
                        objSecurityLog.RecordId = 0;
                        objSecurityLog.ScreenId = 25;
                        iLogIds = objUtilities.UpdateLog(objSecurityLog, iCompanyId, iLogIds, m_objCalType);
                    }
                    return chequeDiscountingDataList.ToArray();
                }
            }
            catch (Exception objException)
            {
                // Any failure, including one after the Enter log entry was written, ends with a
                // null result and only the exception message.
                strErrorMsg = objException.Message;
                return null;
            }
        }

        /// <summary>
        /// Marks each listed cheque as discounted and records its link row, all inside one
        /// ReadCommitted transaction on m_Connection. Returns 0 on success, the SQL error number on
        /// a SqlException, and -1 on any other failure; any failure rolls back the whole batch. An
        /// empty list begins no transaction, so the Commit call throws and the method returns -1.
        /// </summary>
        public int SavePDRDiscount(List<ChequeDiscounting> lstTransactionIds, int iCompanyId, string strErrorMsg)
        {
            try
            {
                DbTransaction objDbTransaction = null;
                try
                {
                    m_objDB = DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
                    m_Connection = m_objDB.CreateConnection();
                    m_Connection.Open();

                    // When this preference is set, the per-cheque book account update below is
                    // skipped.
                    bool bCashAccountSettingsGlobalLevel = Convert.ToBoolean(GetPrefVal(Convert.ToInt32(PreferenceCategories.CashChequeDiscounting), Convert.ToInt32(PDC.CashAccountSettingsGlobalLevel), ref m_objDB, iCompanyId));

                    string stQuery = string.Empty;
                    for (int iLp = 0; iLp < lstTransactionIds.Count(); iLp++)
                    {
                        // Get Year from PDR TransactionId
                        var iPDRYear = Math.Truncate(lstTransactionIds[iLp].iTransactionId / Math.Pow(2, 56));
                        // Transaction ids carry their year in the bits above 2^56. The year id is
                        // moved back by the difference from the current year: with company id 105,
                        // current year 5 and cheque year 3, iPDRCompanyId is 105 - (5 - 3) = 103.
                        // That id is then used to pick the year suffix of the tables.
                        int iPDRCompanyId = iCompanyId;
                        if (iPDRYear > -1)
                            iPDRCompanyId = iCompanyId - (FConvert.GetYearId(Convert.ToInt32(iCompanyId)) - (int)iPDRYear);

                        // The same arithmetic on iTransIdDiscounted gives the company id used to
                        // read the discounting transaction's year tables.
                        var iChangeDiscYear = Math.Truncate(lstTransactionIds[iLp].iTransIdDiscounted / Math.Pow(2, 56));
                        int iCDCompanyId = iCompanyId;
                        if (iPDRYear > -1)
                            iCDCompanyId = iCompanyId - (FConvert.GetYearId(Convert.ToInt32(iCompanyId)) - (int)iChangeDiscYear);

                        // The transaction starts on the first item only; every later statement
                        // joins it, so the whole list commits or rolls back together.
                        if (objDbTransaction == null)
                            objDbTransaction = m_Connection.BeginTransaction(IsolationLevel.ReadCommitted);
                        // Update PDR discounted Flag
                        stQuery = string.Format(@" UPDATE tCore_Data_{1} SET bPDCDisc = 1 WHERE iTransactionId={0} ; ",
                                          lstTransactionIds[iLp].iTransactionId, FConvert.GetYearId(iPDRCompanyId));
                        // Setting bPDCDisc to 1 removes the cheque from later
                        // GetPDRDiscountDetails results, which only list rows where this flag is
                        // 0.
                        m_objDB.ExecuteNonQuery(objDbTransaction, CommandType.Text, stQuery);

                        // Insert to ChequeDiscounting
                        stQuery = string.Format(@" insert into cCore_ChequeDiscounting(iPDRTransId,iChangeDiscTransId,iChangeDiscHeaderId,iMarginTransId) values({0},{1},{2},{3}) ",
                                            lstTransactionIds[iLp].iTransactionId, lstTransactionIds[iLp].iTransIdDiscounted, lstTransactionIds[iLp].iHeaderId, lstTransactionIds[iLp].iMarginTransId);
                        // The link row joins the cheque to its discounting transaction, header and
                        // margin transaction; the reversal routine below reads iChangeDiscTransId
                        // from it.
                        m_objDB.ExecuteNonQuery(objDbTransaction, CommandType.Text, stQuery);

                        stQuery = string.Format(@" Select bUpdateFA  from cCore_ChequeDiscounting join 
                                                               tCore_Data_{0} on tCore_Data_{0}.iTransactionId = cCore_ChequeDiscounting.iPDRTransId Join
                                                               tCore_Header_{0} On tCore_Header_{0}.iHeaderId = tCore_Data_{0}.iHeaderId
                                                       Where  iPDRTransId = {1} ", FConvert.GetYearId(iPDRCompanyId), lstTransactionIds[iLp].iTransactionId);

                        bool bUpdateFA = Convert.ToBoolean(m_objDB.ExecuteScalar(objDbTransaction, CommandType.Text, stQuery));

                        if (!bCashAccountSettingsGlobalLevel)
                        {
                            stQuery = string.Format(@"select iValue from cCore_PreferenceVal_{0} with (ReadUncommitted) where iCategory ={1} and iFieldId ={2};", FConvert.GetYearId(iPDRCompanyId),
                                Convert.ToInt32(PreferenceCategories.CashChequeDiscounting), (int)PDC.PDCDiscountingVoucherType);
                            // This preference read runs on m_objDB outside the open transaction
                            // and reads the cheque year's preference table.
                            int iVoucherType = Convert.ToInt32(m_objDB.ExecuteScalar(CommandType.Text, stQuery));
                            // If the discounting voucher type masked with 65280 is 4608, the
                            // cheque's iBookNo becomes the book account of the discounting line.
                            // Otherwise it becomes the iCode of the transaction whose id is one
                            // greater than iTransIdDiscounted.
                            if ((iVoucherType & 65280) == 4608)
                            {
                                //Update Book Account
                                stQuery = string.Format(@"Update tCore_Data_{0} Set iBookNo = (Select iBookNo from tCore_Data_{1} where iTransactionId = {2}) where iTransactionId ={3}"
                                                      , FConvert.GetYearId(iPDRCompanyId), FConvert.GetYearId(iCDCompanyId), lstTransactionIds[iLp].iTransIdDiscounted, lstTransactionIds[iLp].iTransactionId);

                            }
                            else
                            {
                                //Update Account Code
                                stQuery = string.Format(@"Update tCore_Data_{0} Set iBookNo = (Select iCode from tCore_Data_{1} where iTransactionId = {2}) where iTransactionId ={3}"
                                                     , FConvert.GetYearId(iPDRCompanyId), FConvert.GetYearId(iCDCompanyId), (lstTransactionIds[iLp].iTransIdDiscounted + 1), lstTransactionIds[iLp].iTransactionId);

                            }
                            m_objDB.ExecuteNonQuery(objDbTransaction, CommandType.Text, stQuery);
                        }

                    }
                    // All items succeeded, so every flag update, link row and book change is
                    // committed together.
                    objDbTransaction.Commit();
                }
                catch (System.Data.SqlClient.SqlException sqlException)
                {
                    // The transaction may still be null if the failure happened before the first
                    // item, such as while opening the connection or reading the preference.
                    if (objDbTransaction != null)
                    {
                        objDbTransaction.Rollback();
                    }
                    strErrorMsg = sqlException.Message;
                    // The SQL Server error number is returned as the status, so a caller can tell
                    // it apart from the generic -1.
                    return sqlException.Number;
                }
                catch (Exception objException)
                {
                    if (objDbTransaction != null)
                    {
                        objDbTransaction.Rollback();
                    }
                    strErrorMsg = objException.Message;
                    return -1;
                }
                finally
                {
                    // The connection closes on every path, after the commit or rollback has run.
                    if (m_Connection.State == ConnectionState.Open)
                    {
                        m_Connection.Close();
                    }

                }

                return 0;
            }
            catch (Exception ex)
            {
                return -1;
            }
        }
        #endregion

        /// <summary>
        /// Builds a voucher header with the financial-update flag set, the given document number,
        /// voucher type, date and entering user.
        /// </summary>
        private TransHeader FillHeaderDetails(int iVoucherType, int iDate, string strReassignedVNo, int iUserId)
        {
            TransHeader objTransHeader = new TransHeader();
            VoucherFlags objVoucherFlags = new VoucherFlags();
            objVoucherFlags.UpdateFA = true;
            objTransHeader.Flags = objVoucherFlags;
            objTransHeader.DocNo = strReassignedVNo;
            objTransHeader.VoucherType = iVoucherType;
            objTransHeader.Date = iDate;
            objTransHeader.EnteredBy = iUserId;

            return objTransHeader;
        }
        /// <summary>
        /// Builds a single two-sided voucher line: iDebitAcc goes to Code and iCreditAcc to Book,
        /// and the amount is stored positive then negated. For example 500 gives Amounts and
        /// OriginalAmounts of [500, -500].
        /// </summary>
        private TransBody FillBodyDetails(int iDebitAcc, int iCreditAcc, decimal mDebitAmt, int iFATag, int iInvTag)
        {
            decimal[] arrAmounts = new decimal[2];
            TransBody objTransBody = new TransBody();
            objTransBody.Code = iDebitAcc;
            arrAmounts[0] = mDebitAmt;
            objTransBody.Book = iCreditAcc;
            arrAmounts[1] = arrAmounts[0] * -1;
            objTransBody.OriginalAmounts = new decimal[] { mDebitAmt, arrAmounts[1] };
            objTransBody.Amounts = arrAmounts;
            objTransBody.FATag = iFATag;
            objTransBody.InvTag = iInvTag;
            // The due date comes from the iVoucherDate field, not from a parameter, so it must be
            // set before this is called.
            objTransBody.DueDate = iVoucherDate;

            return objTransBody;
        }
        /// <summary>
        /// Reads one integer preference from the current year's preference table for the given
        /// category and field. When no row matches, ExecuteScalar returns null and Convert.ToInt32
        /// turns it into 0.
        /// </summary>
        public int GetPrefVal(int iCategory, int iFieldId, ref Database objDB, int iCompanyId)
        {
            string stQuery = string.Format(@"select iValue from cCore_PreferenceVal_{0} where iCategory ={1} and iFieldId ={2};", FConvert.GetYearId(iCompanyId), iCategory, iFieldId);
            return Convert.ToInt32(objDB.ExecuteScalar(CommandType.Text, stQuery));
        }
        /// <summary>
        /// Posts a voucher that reverses the cash side of a discounted cheque, then stores the new
        /// header id on the cheque's link row. Returns true when there is nothing to reverse or the
        /// posting succeeds, and false on a posting failure or any exception, with strErrorMsg
        /// filled on a posting failure.
        /// </summary>
        private bool ReversePosingChequeDiscounting_old(ChequeDiscounting chq, int iCompanyId, DbTransaction objDbTransaction, ref string strErrorMsg)
        {
            try
            {
                m_objDB = DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
                // Both preferences come from the cheque-discounting category. iCashAccGLId holds
                // the discounting voucher type, used below as the header's voucher type and for
                // the 4608 test.
                int iBankAccGLId = GetPrefVal(Convert.ToInt32(PreferenceCategories.CashChequeDiscounting), Convert.ToInt32(PDC.BankAccount), ref m_objDB, iCompanyId);
                int iCashAccGLId = GetPrefVal(Convert.ToInt32(PreferenceCategories.CashChequeDiscounting), Convert.ToInt32(PDC.PDCDiscountingVoucherType), ref m_objDB, iCompanyId);

                // Get Cash difference
                string stQuery = string.Format(@"select iCode,iBookNo,abs(mAmount1) mAmount from tCore_Data_{0}  where iTransactionId= (select iChangeDiscTransId from cCore_ChequeDiscounting with (readuncommitted) where iPDRTransId={1}) "
                    , FConvert.GetYearId(iCompanyId), chq.iTransactionId);
                // Reads the account, book and absolute amount of the discounting transaction
                // linked to this cheque. If several rows come back, the last one's values are
                // kept.
                IDataReader objReader = m_objDB.ExecuteReader(CommandType.Text, stQuery);
                int iCashAccountId = 0;
                int iBookAccountId = 0;
                decimal mCashAmount = 0;
                while (objReader.Read())
                {
                    iCashAccountId = Convert.ToInt32(objReader["iCode"]);
                    iBookAccountId = Convert.ToInt32(objReader["iBookNo"]);
                    mCashAmount = Convert.ToInt32(objReader["mAmount"]);
                }
                objReader.Close();
                // A cash account id of 0 means no linked discounting line was found, so no
                // reversal voucher is needed.
                if (iCashAccountId == 0)
                {
                    return true;
                }


                VoucherPostStatus status = new VoucherPostStatus();

                Transaction tran = new Transaction();
                TransBody objTransBody = new TransBody();
                Focus.Transactions.BL.Transactions objTransactions = new Focus.Transactions.BL.Transactions();

                // Enter Transaction Header values
                tran.Header = FillHeaderDetails(iCashAccGLId, (int)(new Date()).GetToday(m_objCalType), "", 0);

                // Enter Transaction Body values
                List<TransBody> objTempListBody = new List<TransBody>();

                // With a voucher type that masks to 4608, one line moves the amount from the bank
                // preference account to the book account. Otherwise two lines are posted against
                // account 1: the book account for the amount and the bank account for its
                // negative.
                if ((iCashAccGLId & 65280) == 4608)
                {
                    objTempListBody.Add(FillBodyDetails(iBookAccountId, iBankAccGLId, Convert.ToDecimal(mCashAmount), 0, 0));
                }
                else
                {
                    //Let Bank Account to Receipt as Credit Account
                    objTempListBody.Add(FillBodyDetails(iBookAccountId, 1, Convert.ToDecimal(mCashAmount), 0, 0));

                    objTempListBody.Add(FillBodyDetails(iBankAccGLId, 1, -Convert.ToDecimal(mCashAmount), 0, 0));
                }
                tran.BodyData = objTempListBody.ToArray();

                //Add all the classes in hierarchy under Transaction (Header, Body and extended classes) and pass it as parameter.
                objTransactions.bInfPresent = true;
                // The voucher is posted locally in post-only mode through the Transactions layer.
                // Only the header-id update afterwards runs in the caller's objDbTransaction.
                status = objTransactions.PostVoucher(tran, (int)Transport.Local, iCompanyId, (int)VoucherPostMode.PostOnly, ref strErrorMsg, false, false, 0);
                if (!status.Posted)
                {
                    // If PostVoucher gave no error text, the first status message is used so the
                    // caller still gets a reason.
                    if (strErrorMsg.Trim() == "")
                    {
                        strErrorMsg = Convert.ToString(status.Messages[0]);
                    }
                    return false;
                }
                else
                {
                    // Stores the posted voucher's header id as iReverseReceiptHeaderId on the link
                    // row for this cheque.
                    stQuery = string.Format(@"update cCore_ChequeDiscounting set iReverseReceiptHeaderId={1} where iPDRTransId={0}",
                        chq.iTransactionId,
                        status.HeaderId
                        );
                    m_objDB.ExecuteNonQuery(objDbTransaction, CommandType.Text, stQuery);
                }

                return true;

            }
            catch (Exception ex)
            {
                // Any exception, including one from the reader or the preference reads, yields
                // false without setting strErrorMsg.
                return false;
            }
        }
    }
}
