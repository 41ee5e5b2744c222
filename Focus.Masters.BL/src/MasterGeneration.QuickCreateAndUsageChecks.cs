/*
 * Supplies data for master screens: a stock back-track summary of opening balances, issues and
 * receipts per month or per day, the reports linked to a master type, the quick-create field
 * layout together with an existing master's saved values, and yes/no usage checks for depreciation
 * postings and warehouse skids. Most methods build a SQL string, run it on the shared m_db
 * database object, which several of them open on first use from the company id, and map the rows
 * into data structures. Year-dependent tables are addressed by appending
 * FConvert.GetYearId(iCompanyId) to the table name. GetQuickCreate is the main chain: it reads the
 * search type, then the field metadata, then the incremental settings, and finally calls
 * GetQuickCreateData, which relies on GetViewNameByMasterTypeId and QuoteQuickCreateColumn.
 * Exceptions caught in the try blocks are written to the strImportLogBC log file and come back as
 * a message string or a ref argument.
 */
namespace Focus.Masters.BL
{
    using Focus.Common.DataStructs;
    using Focus.Masters.DataStructs;
    using Focus.DatabaseFactory;
    using Microsoft.Practices.EnterpriseLibrary.Data;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.Common;
    using System.Linq;
    using System.Reflection;
    using System.Text;
using Focus.Pronghorn.BL;

    public partial class MasterGeneration : IMaster
    {
        /// <summary>
        /// Builds a back-track summary for the product in objBackTrackSaving. With IsMonth set it
        /// returns one row per year and month across the current year's data. Otherwise it returns
        /// one row per day within SelectedMonth of SelectedYear. The BackTrack array goes into
        /// messege.Data and Saved becomes true. On failure the exception message goes into
        /// ErrorMessege, and this method leaves Saved unset.
        /// </summary>
        private ReturnMessege GetProdBackTrack(BackTrackLoad objBackTrackSaving, int iCompanyId)
        {
            ReturnMessege messege = new ReturnMessege();
            // Starts empty, so a non-empty value means the try block failed.
            messege.ErrorMessege = "";
            try
            {
                List<BackTrack> list = new List<BackTrack>();
                string strStockTransferFilter = string.Empty;
                // When stock transfers are to be ignored, an extra condition masks the header
                // voucher type with 0xff00 to keep only its high byte, and it drops rows whose
                // masked value equals the stock-transfer type. The text fills slot {2} or {4} of
                // the queries below, so an empty string leaves them unfiltered.
                if (objBackTrackSaving.IsIgnoreStockTransfer)
                {
                    strStockTransferFilter = string.Format("and (header.iVoucherType&0xff00)<>{0}", Convert.ToInt16(VTTYPE.VT_STOCKTRANSFER));
                }
                // m_db is shared by every method of the class and is opened lazily for the given
                // company, so a value set by an earlier call is reused even if iCompanyId differs.
                if (this.m_db == null)
                {
                    this.m_db = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
                }
                string strBackTrackQuery = "";
                if (objBackTrackSaving.IsMonth)
                {
                    // Monthly form. The inner query groups by iDate, the sign of fQuantityInBase
                    // and iVoucherType. Rows whose masked voucher type is 512 go into OpeningBal
                    // by summing mAmount1; other negative quantities go into Issues, and positive
                    // quantities go into Receipts. The outer query regroups by year and month.
                    // Placeholders: {0} is the product id passed to fCore_GetProductTreeSequence,
                    // {1} the year-table suffix and {2} the optional transfer filter. Example:
                    // issues of -3 and -2 in one month sum to -5, and abs turns that into 5.
                    strBackTrackQuery = string.Format("Select Year_, InnerQuery.Month_,abs(sum(OpeningBal)) OpeningBal,abs(SUM(Issues)) Issues,\r\n                                            SUM(Receipts) Receipts \r\n                                            from\r\n                                            (\r\n                                            select\r\n                                             --substring(cast(dbo.IntToDate(iDate) as varchar(11)),8,4)Year_,\r\n                                            DATEPART(year, dbo.IntToDate(iDate)) AS Year_,\r\n                                            --substring(cast(dbo.IntToDate(iDate)as varchar(11)),6,2)   Month_,\r\n                                            DATEPART(month, dbo.IntToDate(iDate)) AS Month_,\r\n                                            case when ((iVoucherType&0xff00)=512) then sum(mAmount1) else 0 end OpeningBal,\r\n                                            case when ((iVoucherType&0xff00)=512) then 0 else case when Sign(fQuantityInBase) =-1 \r\n                                            then sum(fQuantityInBase) else 0 end end  Issues,\r\n                                            case when Sign(fQuantityInBase) =1 then sum(fQuantityInBase)   else 0 end Receipts\r\n                                            from tCore_Data_{1} data   \r\n                                               join tCore_Indta_{1} indta   on data.iBodyId=indta.iBodyId\r\n                                            inner join tCore_Header_{1} header   on data.iHeaderId=  header.iHeaderId\r\n                                            inner join dbo.fCore_GetProductTreeSequence( {0} ,0) Tree on indta.iProduct=Tree.iMasterId\r\n                                            --where indta.iProduct={0} --Product Id18572   \r\n                                            and bUpdateStocks=1 {2}\r\n                                            group by iDate,Sign(fQuantityInBase),iVoucherType\r\n\r\n                                            )\r\n                                            InnerQuery\r\n                                            group by Year_,Month_\r\n                                            order by Year_,Month_ --,  Receipts ", objBackTrackSaving.SelectedRowId, FConvert.GetYearId(iCompanyId), strStockTransferFilter);
                }
                else
                {
                    // Daily form with the same inner aggregation, restricted by DATEPART to
                    // SelectedMonth ({1}) and SelectedYear ({2}) and grouped per day. Here the
                    // year suffix is {3} and the transfer filter {4}, so the object array's order
                    // must match these slots.
                    strBackTrackQuery = string.Format("Select Year_, Month_,InnerQuery.Date_,abs(sum(OpeningBal)) OpeningBal,\r\n                                abs(SUM(Issues)) Issues, SUM(Receipts) Receipts \r\n                                from(select \r\n                                --substring(cast(dbo.IntToDate(iDate) as varchar(11)),8,4)Year_,\r\n                                DATEPART(year, dbo.IntToDate(iDate)) AS Year_,\r\n                                --substring(cast(dbo.IntToDate(iDate)as varchar(11)),6,2)   Month_,\r\n                                DATEPART(month, dbo.IntToDate(iDate)) AS Month_,\r\n                                --substring(cast(dbo.IntToDate(iDate)as varchar(11)),7,2)   Date_,\r\n                                DATEPART(day, dbo.IntToDate(iDate)) AS Date_,\r\n                                case when ((iVoucherType&0xff00)=512) then sum(mAmount1) else 0 end OpeningBal,\r\n                                case when ((iVoucherType&0xff00)=512) then 0 else case when Sign(fQuantityInBase) =-1 then sum(fQuantityInBase) else 0 end end  Issues,\r\n                                case when Sign(fQuantityInBase) =1 then sum(fQuantityInBase)   else 0 end Receipts\r\n                                from  tCore_Data_{3} data    \r\n                                join tCore_Indta_{3} indta   on data.iBodyId=indta.iBodyId   --   and data.Date_/32=775 \r\n                                inner join tCore_Header_{3} header   on data.iHeaderId=  header.iHeaderId \r\n                                inner join dbo.fCore_GetProductTreeSequence( {0} ,0) Tree on indta.iProduct=Tree.iMasterId\r\n                                --where iProduct={0} --Product ID 18572\r\n                                and \r\n                                --substring(cast(dbo.IntToDate(iDate) as varchar(11)),5,2)={1} --ex 2 Month\r\n                                DATEPART(month, dbo.IntToDate(iDate))={1}\r\n                                and \r\n                                --substring(cast(dbo.IntToDate(iDate) as varchar(11)),8,4)={2} --ex 2011 Year \r\n                                DATEPART(year, dbo.IntToDate(iDate))={2}\r\n                                and bUpdateStocks=1 {4}\r\n                                group by iDate,Sign(fQuantityInBase),iVoucherType\r\n                                ) InnerQuery\r\n                                group by Year_,Month_,Date_\r\n                                order by Year_,Month_,Date_", new object[] { objBackTrackSaving.SelectedRowId, objBackTrackSaving.SelectedMonth, objBackTrackSaving.SelectedYear, FConvert.GetYearId(iCompanyId), strStockTransferFilter });
                }
                DbCommand sqlStringCommand = this.m_db.GetSqlStringCommand(strBackTrackQuery);
                // A CommandTimeout of 0 removes the ADO.NET time limit, so a scan of a large year
                // table is not cut off.
                sqlStringCommand.CommandTimeout = 0;
                IDataReader reader = this.m_db.ExecuteReader(sqlStringCommand);
                while (reader.Read())
                {
                    // Each row becomes one BackTrack built with the class's calendar type object;
                    // OpeningBal and Issues arrive already made positive by abs in SQL.
                    BackTrack item = new BackTrack(this.m_objCalType);
                    item.Year = Convert.ToInt32(reader["Year_"]);
                    item.Month = Convert.ToInt32(reader["Month_"]);
                    item.OpeningBalance = Convert.ToDecimal(reader["OpeningBal"]);
                    item.Issues = Convert.ToDecimal(reader["Issues"]);
                    item.Receipts = Convert.ToDecimal(reader["Receipts"]);
                    // Date_ exists only in the daily query's result, so reading it in monthly mode
                    // would throw; in monthly mode Day is left unset.
                    if (!objBackTrackSaving.IsMonth)
                    {
                        item.Day = Convert.ToInt32(reader["Date_"]);
                    }
                    list.Add(item);
                }
                // The reader is closed before the command's connection, so both are released
                // before the list is handed back.
                reader.Close();
                sqlStringCommand.Connection.Close();
                // Data and Saved are assigned only after the whole result has been read, so a
                // failure mid-read leaves both unset.
                messege.Data = list.ToArray();
                messege.Saved = true;
            }
            catch (Exception exception)
            {
                // The log line carries the method name taken through reflection; the returned
                // messege holds the exception message and no Data.
                FConvert.LogFile(this.strImportLogBC, string.Format("Master -Log:\t{0}\t METHOD:{1} \t  Message-:{2}", DateTime.Now, MethodBase.GetCurrentMethod().Name, "Errro: " + exception.ToString()));
                messege.ErrorMessege = exception.Message;
                return messege;
            }
            return messege;
        }

        /// <summary>
        /// Lists the reports linked to a master type by joining cCore_MasterReportsLink with
        /// cCore_Reports in the current year's tables. On failure it returns an empty array rather
        /// than null.
        /// </summary>
        public MasterReports[] GetMasterReports(int iMasterTypeId, int iUserId)
        {
            int iYearId = Focus.Common.DataStructs.FConvert.GetYearId(this.m_iCompanyId);
            List<MasterReports> list = new List<MasterReports>();
            try
            {
                // The left join keeps a link whose report row is missing. isnull turns a null name
                // into an empty string and a null iModule into 2, so the Convert calls below never
                // meet DBNull.
                string sqlString = string.Format(string.Format("select MR.iReportId, isnull(R.sReportName,'')sReportName,isnull(iModule,2) iModule from cCore_MasterReportsLink_{0} MR WITH (READUNCOMMITTED) \r\n                left join cCore_Reports_{1} R  WITH (READUNCOMMITTED) on R.iReportId =MR.iReportId \r\n                where MR.iMasterTypeId={2}", iYearId, iYearId, iMasterTypeId), new object[0]);
                // m_db must already be set: unlike most methods here, this one does not open it.
                DbCommand sqlStringCommand = this.m_db.GetSqlStringCommand(sqlString);
                sqlStringCommand.CommandTimeout = 0;
                IDataReader reader = this.m_db.ExecuteReader(sqlStringCommand);
                MasterReports item = new MasterReports();
                while (reader.Read())
                {
                    item = new MasterReports();
                    item.ReportId = Convert.ToInt32(reader["iReportId"]);
                    item.ModuleTypeId = Convert.ToInt32(reader["iModule"]);
                    item.ReportCaption = Convert.ToString(reader["sReportName"]);
                    // ReportName is the caption with spaces removed, for example Stock Ledger
                    // becomes StockLedger.
                    item.ReportName = item.ReportCaption.Replace(" ", "");
                    list.Add(item);
                }
                reader.Close();
                return list.ToArray();
            }
            catch (Exception exception)
            {
                FConvert.LogFile(this.strImportLogBC, string.Format("Master -Log:\t{0}\t METHOD:{1} \t  Message-:{2}", DateTime.Now, MethodBase.GetCurrentMethod().Name, "Errro: " + exception.ToString()));
                // Rows read before the failure are discarded, so a caller never receives a partial
                // list.
                list.Clear();
                return list.ToArray();
            }
        }

        /// <summary>
        /// Assembles what a quick-create form needs for one master type and language. That means
        /// the search type flag, the ordered quick-create fields with their validation data and
        /// incremental settings for fields of behaviour 5. When objDefaultFields.iMasterId is
        /// positive, it also includes that master's saved values. A failure ends the method early
        /// with create.ErrorMessege set, keeping whatever parts were already filled in.
        /// </summary>
        public QuickCreate GetQuickCreate(DefaultFields objDefaultFields, int iCompanyId)
        {
            if (this.m_db == null)
            {
                this.m_db = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            }
            QuickCreate create = new QuickCreate();
            create.ErrorMessege = "";
            List<FieldsDtls> list = new List<FieldsDtls>();
            try
            {
                string searchTypeMessage = "";
                // GetMasterSearchTypeByMasterTypeId returns false both for a false flag and after
                // an exception, so the ref message is its only error signal; a non-empty message
                // aborts before the field query runs.
                create.SearchType = this.GetMasterSearchTypeByMasterTypeId(objDefaultFields.iMasterTypeId, iCompanyId, ref searchTypeMessage);
                if (searchTypeMessage.Length > 0)
                {
                    create.ErrorMessege = searchTypeMessage;
                    return create;
                }
                // Reads only fields flagged bIncludeInQuickCreate with bHidden=0, with captions in
                // iLanguageId. Rows come ordered with main-table fields first, then by table name
                // and iFieldOrder, and create.FieldsDtls keeps that order.
                string sqlString = string.Format("SELECT  dbo.cCore_MasterLanguage.iLinkTypeId, cCore_MasterFields.iFieldId, cCore_MasterFields.bAuditTrial,\r\n                                    dbo.cCore_MasterTabs.iMasterId, dbo.cCore_MasterTables.sTableName, \r\n                                    iDisplayControlType,dbo.cCore_MasterLanguage.sCaption, dbo.cCore_MasterFields.sFieldName,\r\n                                    dbo.cCore_MasterLanguage.iLanguageId, dbo.cCore_MasterFields.bIncludeInQuickCreate,\r\n                                   ISNULL(  dbo.cCore_MasterFields.sDefaultValue,'')sDefaultValue,\r\n                                   dbo.cCore_MasterFields.bHidden,dbo.cCore_Fields.iDataTypeId,\r\n                                    dbo.cCore_MasterTables.bMainTable, dbo.cCore_MasterFields.iFieldOrder, \r\n                                   ISNULL( dbo.cCore_MasterFields.iLinkMasterId,0)iLinkMasterId , ISNULL(  dbo.cCore_MasterFields.sExternalTableName,'') sExternalTableName,\r\n                                   ISNULL(  dbo.cCore_MasterFields.sExternalValueMember,'')sExternalValueMember,\r\n                                   ISNULL(  dbo.cCore_MasterFields.sExternalDisplayMember,'')sExternalDisplayMember, \r\n                                    ISNULL( dbo.cCore_MasterFields.sFilterCondition,'')sFilterCondition,\r\n                                     ISNULL( dbo.cCore_MasterFields.sMandatoryFields,'')sMandatoryFields,\r\n                                    dbo.cCore_MasterFields.bMandatory,isnull(dbo.cCore_MasterFields.bMandatoryinRevision,0) bMandatoryinRevision,\r\n                                    dbo.cCore_MasterFields.bInternalStdField,\r\n                                     ISNULL(dbo.cCore_MasterFields.sToolTip,'')sToolTip ,\r\n                                    ISNULL( dbo.cCore_MasterFields.sBannerText,'')sBannerText,\r\n                                     dbo.cCore_MasterFields.dMinimumValue, \r\n                                    dbo.cCore_MasterFields.dMaximumValue, \r\n                                    dbo.cCore_MasterFields.iDisplayControlType, dbo.cCore_MasterFields.iMaxSize, \r\n                                    dbo.cCore_MasterFields.sRegularExpression, \r\n                                    dbo.cCore_MasterFields.sErrorMessage, dbo.cCore_MasterFields.bReadOnly, \r\n                                    dbo.cCore_MasterFields.iBehaviour, dbo.cCore_MasterFields.iRowSpan\r\n                                    FROM      \r\n                                    dbo.cCore_MasterTabs  With (ReadUncommitted) INNER JOIN\r\n                                    dbo.cCore_MasterTables  With (ReadUncommitted) ON dbo.cCore_MasterTabs.iTabId = dbo.cCore_MasterTables.iTabId INNER JOIN\r\n                                    dbo.cCore_MasterFields  With (ReadUncommitted) ON dbo.cCore_MasterTables.iTableId = dbo.cCore_MasterFields.iTableId INNER JOIN\r\n                                    dbo.cCore_MasterLanguage  With (ReadUncommitted) ON dbo.cCore_MasterFields.iFieldId = dbo.cCore_MasterLanguage.iLinkId INNER JOIN\r\n                                    dbo.cCore_Fields  With (ReadUncommitted) ON dbo.cCore_MasterFields.iFieldId = dbo.cCore_Fields.iFieldId\r\n                                    WHERE     (dbo.cCore_MasterLanguage.iLinkTypeId = 2) AND (dbo.cCore_MasterLanguage.iLanguageId = {0}) AND\r\n                                    (dbo.cCore_MasterFields.bIncludeInQuickCreate = 1) AND \r\n                                    (dbo.cCore_MasterTabs.iMasterId = {1}) and bHidden=0\r\n                                    ORDER BY dbo.cCore_MasterTables.bMainTable DESC,dbo.cCore_MasterTables.sTableName ,dbo.cCore_MasterFields.iFieldOrder", objDefaultFields.iLanguageId, objDefaultFields.iMasterTypeId);
                DbCommand sqlStringCommand = this.m_db.GetSqlStringCommand(sqlString);
                sqlStringCommand.CommandTimeout = 0;
                IDataReader reader = this.m_db.ExecuteReader(sqlStringCommand);
                while (reader.Read())
                {
                    FieldsDtls item = new FieldsDtls();
                    item.TableName = reader["sTableName"].ToString();
                    item.FieldId = Convert.ToInt32(reader["iFieldId"]);
                    item.IsAuditTrail = Convert.ToBoolean(reader["bAuditTrial"]);
                    item.DisplayControlId = Convert.ToInt32(reader["iDisplayControlType"]);
                    item.Caption = reader["sCaption"].ToString();
                    item.FieldName = reader["sFieldName"].ToString();
                    // sDefaultValue and the external-link columns are already wrapped in ISNULL by
                    // the query, so SQL never hands them over as NULL.
                    item.DefaultValue = (reader["sDefaultValue"] == null) ? "" : reader["sDefaultValue"].ToString();
                    item.IsHidden = Convert.ToBoolean(reader["bHidden"]);
                    item.DataTypeId = Convert.ToInt32(reader["iDataTypeId"]);
                    item.linkMasterID = (reader["iLinkMasterId"] == null) ? 0 : Convert.ToInt32(reader["iLinkMasterId"]);
                    item.ExternalTableName = (reader["sExternalTableName"] == null) ? "" : reader["sExternalTableName"].ToString();
                    item.ValueMember = (reader["sExternalValueMember"] == null) ? "" : reader["sExternalValueMember"].ToString();
                    item.DisplayMenmber = (reader["sExternalDisplayMember"] == null) ? "" : reader["sExternalDisplayMember"].ToString();
                    item.MandatoryFields = (reader["sMandatoryFields"] == null) ? "" : reader["sMandatoryFields"].ToString();
                    item.IsMandatory = Convert.ToBoolean(reader["bMandatory"]);
                    item.MandatoryRevision = Convert.ToBoolean(reader["bMandatoryinRevision"]);
                    item.ToolTip = (reader["sDefaultValue"] == null) ? "" : reader["sToolTip"].ToString();
                    item.BannerText = (reader["sDefaultValue"] == null) ? "" : reader["sBannerText"].ToString();
                    // Numeric and flag columns that may be NULL are tested against DBNull.Value
                    // and fall back to 0 or false, because Convert cannot turn DBNull into a
                    // number.
                    item.MinVal = (reader["dMinimumValue"] == DBNull.Value) ? 0.0 : Convert.ToDouble(reader["dMinimumValue"]);
                    item.MaxVal = (reader["dMaximumValue"] == DBNull.Value) ? 0.0 : Convert.ToDouble(reader["dMaximumValue"]);
                    item.MaxSize = (reader["iMaxSize"] == DBNull.Value) ? 0 : Convert.ToInt32(reader["iMaxSize"]);
                    item.ReadOnly = (reader["bReadOnly"] != DBNull.Value) && Convert.ToBoolean(reader["bReadOnly"]);
                    item.Behaviour = (reader["iBehaviour"] == DBNull.Value) ? 0 : Convert.ToInt32(reader["iBehaviour"]);
                    item.IsMainTable = Convert.ToBoolean(reader["bMainTable"]);
                    item.RegularExpression = (reader["sRegularExpression"] == null) ? "" : reader["sRegularExpression"].ToString();
                    item.ErrorMessege = (reader["sErrorMessage"] == null) ? "" : reader["sErrorMessage"].ToString();
                    item.RowSpan = (reader["iRowSpan"] == DBNull.Value) ? 0 : Convert.ToInt32(reader["iRowSpan"]);
                    // GetFilterCriteria is called once per field row, while this reader is still
                    // open.
                    item.QcFieldCriteria = this.GetFilterCriteria(item.FieldId, ref searchTypeMessage);
                    list.Add(item);
                }
                reader.Close();
                create.FieldsDtls = list.ToArray();
                sqlStringCommand.Connection.Close();
                string strIncre = "";
                List<IdNamePair> lstIncrementData = new List<IdNamePair>();
                // Collects incremental settings. Each field whose Behaviour is 5 yields an
                // IdNamePair holding the field id, the field name, and in Tag the conditions from
                // GetIncrementalConditions. With bWriteLog set, two log lines are written for
                // every field, not only for matching ones.
                if ((create.FieldsDtls != null) && (create.FieldsDtls.Length > 0))
                {
                    for (int i = 0; i < create.FieldsDtls.Length; i++)
                    {
                        if (this.bWriteLog)
                        {
                            FConvert.LogFile("PosQuickCreate.txt", "Quick create increment");
                        }
                        if (create.FieldsDtls[i].Behaviour == 5)
                        {
                            IdNamePair pair = new IdNamePair();
                            pair.ID = create.FieldsDtls[i].FieldId;
                            pair.Name = create.FieldsDtls[i].FieldName;
                            pair.Tag = this.GetIncrementalConditions(pair.ID, ref strIncre);
                            lstIncrementData.Add(pair);
                        }
                        if (this.bWriteLog)
                        {
                            FConvert.LogFile("PosQuickCreate.txt", "Quick create increment End");
                        }
                    }
                }
                // IncrementData is assigned only when at least one field matched; otherwise it
                // keeps the value QuickCreate starts with.
                if ((lstIncrementData != null) && (lstIncrementData.Count > 0))
                {
                    create.IncrementData = lstIncrementData;
                    if (this.bWriteLog)
                    {
                        FConvert.LogFile("PosQuickCreate.txt", "Quick create increment setting data to structure");
                    }
                }
                // Saved values are loaded only for an existing master. GetQuickCreateData clears
                // strIncre on entry, so the check below reacts only to its own errors and not to
                // messages left by GetIncrementalConditions. It reads the columns listed in
                // objDefaultFields.FieldsDtls, not the list built above.
                if (objDefaultFields.iMasterId > 0)
                {
                    IdNamePair[] quickCreateData = this.GetQuickCreateData(objDefaultFields, iCompanyId, ref strIncre);
                    if (strIncre.Trim().Length > 0)
                    {
                        create.ErrorMessege = strIncre;
                        return create;
                    }
                    if (quickCreateData != null)
                    {
                        create.IdNamepair = quickCreateData;
                    }
                }
            }
            catch (Exception exception)
            {
                FConvert.LogFile(this.strImportLogBC, string.Format("Master -Log:\t{0}\t METHOD:{1} \t  Message-:{2}", DateTime.Now, MethodBase.GetCurrentMethod().Name, "Errro: " + exception.ToString()));
                create.ErrorMessege = exception.Message;
                return create;
            }
            return create;
        }

        /// <summary>
        /// Returns the bSearchBy setting of a master type. When sockets are in use and masters are
        /// enabled for them, the value comes from the ProngHorn socket definition; otherwise it
        /// comes from cCore_MasterDef. On the SQL path m_db must already be set, since this method
        /// does not open it.
        /// </summary>
        private bool GetMasterSearchTypeByMasterTypeId(int iMasterTypeId, int iCompanyId, ref string strError)
        {
            bool flag = false;
            try
            {
                if (ProngHorn.USESOCKET(iCompanyId) && ProngHorn.GetSocketFlag(iCompanyId).MastersEnabled)
                {
                    MasterDefRec rec = ProngHorn.LoadMasterDefSocket(iMasterTypeId, iCompanyId);
                    flag = rec.SearchBy;
                }
                else
                {
                    string sqlString = string.Format(" select bSearchBy  from cCore_MasterDef  With (ReadUncommitted) where iMasterTypeId={0}; ", iMasterTypeId);
                    DbCommand sqlStringCommand = null;
                    sqlStringCommand = this.m_db.DbProviderFactory.CreateCommand();
                    sqlStringCommand.CommandType = CommandType.Text;
                    sqlStringCommand = this.m_db.GetSqlStringCommand(sqlString);
                    sqlStringCommand.CommandTimeout = 0;
                    object objSearchBy = this.m_db.ExecuteScalar(sqlStringCommand);
                    // ExecuteScalar yields null when no row matches and DBNull.Value when
                    // bSearchBy is NULL; both short-circuit to false before Convert.ToBoolean
                    // runs.
                    flag = (objSearchBy != DBNull.Value) && ((objSearchBy != null) && Convert.ToBoolean(objSearchBy));
                }
                return flag;
            }
            catch (Exception exception)
            {
                FConvert.LogFile(this.strImportLogBC, string.Format("Master -Log:\t{0}\t METHOD:{1} \t  Message-:{2}", DateTime.Now, MethodBase.GetCurrentMethod().Name, "Errro: " + exception.ToString()));
                // The caller can tell a real false from a failure only through strError.
                strError = exception.Message;
                return false;
            }
        }

        /// <summary>
        /// Tells whether any depreciation posting exists for asset iMasterId. The query returns 1
        /// when mFixA_PostDepreciation_0 has at least one row for it and 0 otherwise, and
        /// Convert.ToBoolean maps 1 to true. Unlike the year-based tables elsewhere, this table
        /// name has the fixed suffix 0. Failures return false with strError set.
        /// </summary>
        public bool CheckDepreciationPosted(int iMasterId, int iCompanyId, ref string strError)
        {
            bool flag = false;
            try
            {
                string sqlString = string.Format("Select  case when count(*)>0 then 1 else 0 end DepreciationPosted from mFixA_PostDepreciation_0  WITH (READUNCOMMITTED) where iAssetId={0} ", iMasterId);
                DbCommand sqlStringCommand = null;
                if (this.m_db == null)
                {
                    this.m_db = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
                }
                sqlStringCommand = this.m_db.DbProviderFactory.CreateCommand();
                sqlStringCommand.CommandType = CommandType.Text;
                sqlStringCommand = this.m_db.GetSqlStringCommand(sqlString);
                sqlStringCommand.CommandTimeout = 0;
                object objDepreciationPosted = this.m_db.ExecuteScalar(sqlStringCommand);
                flag = (objDepreciationPosted != DBNull.Value) && ((objDepreciationPosted != null) && Convert.ToBoolean(objDepreciationPosted));
                return flag;
            }
            catch (Exception exception)
            {
                FConvert.LogFile(this.strImportLogBC, string.Format("Master -Log:\t{0}\t METHOD:{1} \t  Message-:{2}", DateTime.Now, MethodBase.GetCurrentMethod().Name, "Errro: " + exception.ToString()));
                strError = exception.Message;
                return false;
            }
        }

        /// <summary>
        /// Tells whether any used skid refers to the master by counting rows in the current year's
        /// tCore_Skid table with iRefMasterId equal to iMasterId and bUsed=1. For example, 3 such
        /// rows give a count of 3, the case returns 1 and the method returns true, while no rows
        /// give 0 and false. Failures return false with strError set.
        /// </summary>
        public bool CheckWmsSkidUsed(int iMasterId, int iCompanyId, ref string strError)
        {
            bool flag = false;
            try
            {
                int yearId = FConvert.GetYearId(iCompanyId);
                string sqlString = string.Format("Select  case when count(*)>0 then 1 else 0 end SkidUsed from tCore_Skid_{0}  WITH (READUNCOMMITTED) where iRefMasterId={1} and bUsed=1", yearId, iMasterId);
                DbCommand sqlStringCommand = null;
                if (this.m_db == null)
                {
                    this.m_db = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
                }
                sqlStringCommand = this.m_db.DbProviderFactory.CreateCommand();
                sqlStringCommand.CommandType = CommandType.Text;
                sqlStringCommand = this.m_db.GetSqlStringCommand(sqlString);
                sqlStringCommand.CommandTimeout = 0;
                object objSkidUsed = this.m_db.ExecuteScalar(sqlStringCommand);
                flag = (objSkidUsed != DBNull.Value) && ((objSkidUsed != null) && Convert.ToBoolean(objSkidUsed));
                return flag;
            }
            catch (Exception exception)
            {
                FConvert.LogFile(this.strImportLogBC, string.Format("Master -Log:\t{0}\t METHOD:{1} \t  Message-:{2}", DateTime.Now, MethodBase.GetCurrentMethod().Name, "Errro: " + exception.ToString()));
                strError = exception.Message;
                return false;
            }
        }

        /// <summary>
        /// Derives a master type's view name as v, then the master name, an underscore and the year
        /// id, padded with a space on each side so it can be dropped straight into a FROM clause;
        /// master name Item with year id 3 gives " vItem_3 ". An error reported by GetMasterName
        /// stays in strError for the caller, and an exception returns an empty string.
        /// </summary>
        public string GetViewNameByMasterTypeId(int iMasterTypeId, int iCompanyId, ref string strError)
        {
            string str = "";
            try
            {
                if (this.m_db == null)
                {
                    this.m_db = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
                }
                int yearId = FConvert.GetYearId(iCompanyId);
                string masterName = this.GetMasterName(iMasterTypeId, iCompanyId, ref strError);
                str = string.Format(" v{0}_{1} ", masterName, yearId);
            }
            catch (Exception exception)
            {
                FConvert.LogFile(this.strImportLogBC, string.Format("Master -Log:\t{0}\t METHOD:{1} \t  Message-:{2}", DateTime.Now, MethodBase.GetCurrentMethod().Name, "Errro: " + exception.ToString()));
                strError = exception.Message;
            }
            return str;
        }

        /// <summary>
        /// Reads one master's saved values for the fields in objDefaultFields.FieldsDtls and
        /// returns them as name/value pairs in field order, followed by a last pair named Alias
        /// holding the master's name in AltLanguageId. Returns null when the view name could not be
        /// resolved and an empty array when no master row was read. After an exception it returns
        /// the pairs collected so far, with strError set.
        /// </summary>
        public IdNamePair[] GetQuickCreateData(DefaultFields objDefaultFields, int iCompanyId, ref string strError)
        {
            // Clearing strError on entry keeps messages from the caller's earlier steps from
            // counting as failures of this method.
            strError = "";
            StringBuilder builder = new StringBuilder();
            StringBuilder sbColumns = new StringBuilder();
            // FieldsDtls must not be null: ToList throws here, outside the try block, so that
            // exception reaches the caller instead of strError.
            List<FieldsDtls> list = objDefaultFields.FieldsDtls.ToList<FieldsDtls>();
            List<IdNamePair> lstFieldValues = new List<IdNamePair>();
            if (this.m_db == null)
            {
                this.m_db = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            }
            try
            {
                string viewNameByMasterTypeId = this.GetViewNameByMasterTypeId(objDefaultFields.iMasterTypeId, iCompanyId, ref strError);
                if (strError.Trim().Length > 0)
                {
                    return null;
                }
                // The master name doubles as the base table name, and with Language appended it
                // names the table holding aliases.
                string masterName = this.GetMasterName(objDefaultFields.iMasterTypeId, iCompanyId, ref strError);
                // Fetches the alias by joining the master's Language table to the master table on
                // iMasterId, for language AltLanguageId, and skips rows whose iStatus is 5 or
                // more. Slot {3} receives the table hint text from NonReadUncommited. If several
                // rows match, the loop keeps the last sName; with no row, strAlias stays empty.
                string sqlString = string.Format("Select isnull({0}Language.sName,'') sName  from {0}Language With (ReadUncommitted) \r\n                    join {0}  {3} on {0}.iMasterId={0}Language.iMasterId where iLanguageId={1}\r\n                    and {0}.iMasterId={2} and {0}.iStatus<5", new object[] { masterName, objDefaultFields.AltLanguageId, objDefaultFields.iMasterId, this.NonReadUncommited(0, masterName) });
                DbCommand sqlStringCommand = this.m_db.GetSqlStringCommand(sqlString);
                sqlStringCommand.CommandTimeout = 0;
                IDataReader reader = this.m_db.ExecuteReader(sqlStringCommand);
                string strAlias = "";
                while (reader.Read())
                {
                    strAlias = Convert.ToString(reader["sName"]);
                }
                reader.Close();
                IdNamePair pair = new IdNamePair();
                builder.Append(" Select ");
                // Column names are bracket-quoted and comma-joined; for example, fields Code and
                // Rate give [Code],[Rate]. With an empty field list no data query runs and an
                // empty array comes back.
                if ((list != null) && (list.Count > 0))
                {
                    for (int i = 0; i < list.Count; i++)
                    {
                        if (i > 0)
                        {
                            sbColumns.Append(",");
                        }
                        sbColumns.Append(QuoteQuickCreateColumn(list[i].FieldName));
                    }
                    // The view is filtered with the same iStatus<5 condition, so the data row and
                    // the alias obey the same status rule.
                    builder.Append(string.Format(" {0} from {1}  where iMasterId = {2} and iStatus<5 ", sbColumns.ToString(), viewNameByMasterTypeId, objDefaultFields.iMasterId));
                    sqlStringCommand = this.m_db.GetSqlStringCommand(builder.ToString());
                    sqlStringCommand.CommandTimeout = 0;
                    reader = this.m_db.ExecuteReader(sqlStringCommand);
                    // Only the first row is read. Each value is looked up by FieldName, which must
                    // be a column of the view or the indexer throws. For DataTypeId 7 or 10 the
                    // raw object is kept in Tag; every other type is converted to a string, and
                    // DBNull becomes an empty string.
                    if (reader.Read())
                    {
                        for (int j = 0; j < list.Count; j++)
                        {
                            pair = new IdNamePair();
                            pair.Name = list[j].FieldName;
                            if ((list[j].DataTypeId == 7) || (list[j].DataTypeId == 10))
                            {
                                pair.Tag = reader[list[j].FieldName];
                            }
                            else
                            {
                                pair.Tag = Convert.ToString(reader[list[j].FieldName]);
                            }
                            lstFieldValues.Add(pair);
                        }
                    }
                    reader.Close();
                }
                // Alias is appended only when field values were read, so an empty result carries
                // no alias either.
                if (lstFieldValues.Count > 0)
                {
                    pair = new IdNamePair();
                    pair.Name = "Alias";
                    pair.Tag = strAlias;
                    lstFieldValues.Add(pair);
                }
            }
            catch (Exception exception)
            {
                FConvert.LogFile(this.strImportLogBC, string.Format("Master -Log:\t{0}\t METHOD:{1} \t  Message-:{2}", DateTime.Now, MethodBase.GetCurrentMethod().Name, "Errro: " + exception.ToString()));
                strError = exception.Message;
            }
            return lstFieldValues.ToArray();
        }

        /// <summary>
        /// Wraps a field name in square brackets for use as a SQL Server identifier and doubles any
        /// closing bracket inside it, so the name cannot end the identifier early; null becomes [].
        /// Example: Rate]X becomes [Rate]]X].
        /// </summary>
        private static string QuoteQuickCreateColumn(string strFieldName)
        {
            return "[" + (strFieldName ?? string.Empty).Replace("]", "]]") + "]";
        }
    }
}
