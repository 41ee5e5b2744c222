/*
 * Serves a master form's list screen. GetFormListData reads the form's caption, module and default
 * view, then the grid column layout from GetTreeCustomization, then one page of rows and the form
 * layout. GetTreeCustomization returns the columns and also fills a FieldCustomize array through a
 * ref parameter. That array drives GetListDataInternal, which builds a count query and a paged row
 * query over the view named "vs" + module + "_" + form name. GetSearchData enters the same path
 * after setting FieldFormid. Search conditions come from RetrunFilterQuery, which joins the
 * FilterType conditions with "or". All methods share the m_db instance, which is created on first
 * use.
 */
using System;
using Focus.Masters.DataStructs;
using System.Data;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data.Common;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using Focus.Common.DataStructs;
using Focus.CoreMasters.DataStructs;

namespace Focus.Masters.BL
{

    // Class to access methods involved in reading and writing database
    public partial class  Forms
    {
        public CalendarType m_objCalType = CalendarType.Gregorian;
        /// <summary>
        /// Read once when the instance is created. It gates the optional log lines, such as the
        /// "Final Return" entry in GetFormListData.
        /// </summary>
        private bool bWriteLog = FConvert.ContainsLog();
        //database 
        Database m_db = null;
        /// <summary>
        /// GetFormListData sets m_iLanguageId, and GetTreeCustomization reads it for header
        /// captions. The caption language therefore follows the last GetFormListData call on the
        /// instance.
        /// </summary>
        int m_iLanguageId=0, m_iAltLanguageId=0, m_iAtlLang =0,m_iCompanyId = 0;
        byte m_iDefLangId = 0;
        int iFormTypeId = 0;
        FormAPI m_objFormAPI = null;
        List<FormAPIRules> m_lstFormRules;
        string m_StrMainTableName = "";
        DbTransaction m_Trans = null;
        DbConnection m_dbCon = null;
        bool bCreateNewRevision = false;
        bool bAdvanceImporting = false;
        bool m_bAllowRevisions = false;
        /// <summary>
        /// FormAPIListImporting fills this from the first record's form type, and it is then used
        /// for the whole batch.
        /// </summary>
        FormEntryTable[] m_arrFormTable = null;
        bool m_bMemory = false;
        bool m_bFormSearchType = false;
        string UniqueField = null;
        int m_iRevisionId = 0;
        bool m_GetFromRevisiontables = false;
        private int loginId;
        string strCompCode ="";
        /// <summary>
        /// Only GetSearchData sets this. A positive value limits both queries in
        /// GetListDataInternal to that one record. It keeps its value on the instance between
        /// calls.
        /// </summary>
        int FieldFormid = 0;
        int count = 0;
        List<SyncStatus> m_lstSyncStatus = new List<SyncStatus>();
        string FILEPATH = string.Empty;
        bool m_bIsExportFromMaster = true;
        List<MasterIdCollection> m_lstFormIdCollection = null;
        /// <summary>
        /// Does not open the database; m_db stays null until a method first needs it.
        /// </summary>
        public Forms(int iCompanyId)
        {

            // m_iCompanyId is assigned inside the argument, so the company code and the stored id
            // always come from the same value.
            strCompCode = Focus.Common.DataStructs.FConvert.CompanyCodeFromId(m_iCompanyId = iCompanyId);
        }
        /// <summary>
        /// Log file that RetrunFilterQuery writes its errors to.
        /// </summary>
        string strImportLogBC = "FormLogBC.txt";
        string striFormIds = "";
        string strFormName = "";
        public int m_iFormTypeId = 0;
        int m_iNewlyCreatedFormId = 0;
        public int m_iLevel = 0;
        bool bLevelAvailable = false;
        int m_iRecordModifiedDate = 0;
        Authorization objAuthorization = new Authorization();
        MasterCustomization objMasterCustomization = new MasterCustomization();


        //*****************Device_API******************************************
        //Return List
        #region Method to Return List
        // <summary>
        /// Method to return modified form list forms data
        /// </summary>
        /// <returns> Formscreens object</returns>
        public FormScreenStructure GetFormListData(FormsRetrieval objFormRetrieval, int iCompanyId,int PageNo, ExModType objExModType = ExModType.EMT0)
        {
            // Stored on the instance before GetTreeCustomization runs, because that method reads
            // m_iLanguageId rather than taking a language parameter.
            m_iLanguageId = objFormRetrieval.LanguageId;
            m_iCompanyId = iCompanyId;
            // An existing database object is reused even if iCompanyId differs from the one it was
            // created for.
            if (m_db == null)
            {
                m_db = DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);

            }
            string strSql;
            string Errmsg = "";
            FormScreenStructure objFormScreenStructure = null;
            try
            {

                // Created first thing in the try block so that the catch block can return it
                // carrying the error message.
                objFormScreenStructure = new FormScreenStructure();
                objFormScreenStructure.ErrorMessage = "";
                //*********************************************************
                //get form details
                //*********************************************************
                strSql = string.Format(@"                             
					SELECT dbo.cCore_FormLanguage.sCaption,cCore_FormView.iViewId, 
                    dbo.cCore_FormDef.sFormName, dbo.cCore_FormDef.iFormTypeId,
					cCore_FormDef.sModule
					FROM  dbo.cCore_FormView  With (ReadUncommitted) INNER JOIN
					dbo.cCore_FormDef  With (ReadUncommitted) ON cCore_FormView.iFormId = dbo.cCore_FormDef.iFormTypeId
                    INNER JOIN
					dbo.cCore_FormLanguage  With (ReadUncommitted) ON dbo.cCore_FormLanguage.iLinkId = dbo.cCore_FormView.iFormId 
                            and cCore_FormLanguage.iLinkTypeId =0 and iLanguageId ={1}
					where dbo.cCore_FormDef.iFormTypeId={0} and  dbo.cCore_FormView.bDefault=1",
							objFormRetrieval.FormTypeId, objFormRetrieval.LanguageId);
                // The query is limited to the form's default view (bDefault=1) and to its caption
                // rows (iLinkTypeId 0) in the requested language.
                DbCommand dbCmd = m_db.GetSqlStringCommand(strSql);
                // A timeout of 0 makes the command wait with no time limit.
                dbCmd.CommandTimeout = 0;
                IDataReader reader = m_db.ExecuteReader(dbCmd);

                // If several rows match, the last one wins. If none match, FormName and Module
                // stay at their defaults and the view name built later is just "vs_".
                while (reader.Read())
                {
                    objFormScreenStructure.Caption = reader["sCaption"].ToString();
                    objFormScreenStructure.FormName = reader["sFormName"].ToString();
                    objFormScreenStructure.FormTypeId = Convert.ToInt32(reader["iFormTypeId"]);
                    objFormScreenStructure.Module = reader["sModule"].ToString();
                    objFormScreenStructure.FormViewId = Convert.ToInt32(reader["iViewId"]);
                   

                }
                reader.Close();





                // Passing 0 columns makes GetTreeCustomization select with "Top 100 Percent",
                // which returns every configured column.
                int iColumnCount = 0;
                FieldCustomize[] objFieldCustomize = null;
                //Getting tree customization details
                objFormScreenStructure.FormTreeCustomization = GetTreeCustomization(ref objFieldCustomize, objFormRetrieval.FormTypeId, iColumnCount, objFormRetrieval.IsReport, iCompanyId);




                // First-load settings: page size 15, no text search and starting at sequence 0, so
                // GetListDataInternal builds the plain paged query without search filters.
                GetListData objGetListData = new GetListData();
                objGetListData.FieldCustomize = objFieldCustomize;
                objGetListData.MasterName = objFormScreenStructure.FormName;
                objGetListData.Module = objFormScreenStructure.Module;
                objGetListData.PageNumber = PageNo;
                objGetListData.LastRowSequenceId = 0;
                objGetListData.SearchByText = false;
                objGetListData.NoOfRows = 15;
                objGetListData.ParentId = 0;
                objGetListData.IsGroupCreated= true;
                objGetListData.LanguageId= objFormRetrieval.LanguageId;
                objGetListData.AltLanguageId= objFormRetrieval.AltLanguageId;
                //Getting Getting List Data
                objGetListData.iUserId= objFormRetrieval.UserId;
                objGetListData.IsReport = objFormRetrieval.IsReport;
                objGetListData.IsPageLoad = objFormRetrieval.IsPageLoad;
                // GetListDataInternal returns null on any error instead of throwing. FormListData
                // can therefore be null while ErrorMessage stays empty.
                objFormScreenStructure.FormListData = GetListDataInternal(objGetListData, iCompanyId);
                objFormScreenStructure.Form = GetFormGeneration(objFormRetrieval.FormTypeId, objFormRetrieval.LanguageId, objFormRetrieval.UserId, iCompanyId);


            }


            catch (Exception ex)
            {
                // This error log is written whatever bWriteLog says; only the success log below is
                // gated.
                FConvert.LogFile("FormsLogBC.txt", string.Format("Form -Log:\t{0}\t METHOD:{1} \t  Message-:{2}", DateTime.Now, "GetFormListData", "Error -" + ex.Message));
                // Sets the structure's message and the local in one step. The partly filled
                // structure is returned, so earlier properties may already be set.
                Errmsg = objFormScreenStructure.ErrorMessage = ex.Message;
                return objFormScreenStructure;
            }
            objFormScreenStructure.ErrorMessage = Errmsg;
            // Written only when logging is switched on.
            if (bWriteLog) FConvert.LogFile("FormsLogBC.txt", string.Format("Form -Log:\t{0}\t METHOD:{1} \t  Message-:{2}", DateTime.Now, "GetFormListData", "Final Return"));
            return objFormScreenStructure;
        }

        /// <summary>
        /// Get the tree customization
        /// </summary>
        /// <param name="arrFieldCustomize"></param>
        /// <param name="iFormTypeId"></param>       
        /// <param name="iNumberOfColumns"></param>
        /// <param name="iCompanyId"></param>
        /// <returns></returns>
        TreeCustomization[] GetTreeCustomization(ref FieldCustomize[] arrFieldCustomize, int iFormTypeId, int iNumberOfColumns, bool IsReport, int iCompanyId)
        {

            DbCommand dbCmd = null;
            dbCmd = m_db.DbProviderFactory.CreateCommand();
            dbCmd.CommandType = CommandType.Text;
            // {1} becomes " Top 100 Percent " for 0 columns, otherwise "Top N" (for example, 5
            // gives "Top 5"). The header text prefers the field caption in m_iLanguageId (language
            // link type 2) and falls back to the stored header text. The data type falls back to 0
            // when no form field matches by name. Rows are filtered to bType 2 and ordered by
            // column index.
            string strSql = string.Format(@"Select distinct  {1}  iMasterTypeId,cCore_TreeCustomization.sFieldName,isnull(cCore_FormFields.sHeaderText,cCore_TreeCustomization.sHeaderText) sHeaderText ,
											iWidth,iColumnIndex,iAllignment, isnull(cCore_FormFields.iDataTypeId,0)iDataTypeId
                                            from cCore_TreeCustomization With (ReadUncommitted) 
											left join (Select cCore_Fields.iDataTypeId,sFieldName,cCore_FormLanguage.sCaption as sHeaderText  
															from cCore_Fields With (ReadUncommitted) inner join 
	                                            vmuCore_FormFields  
                                                on vmuCore_FormFields.iFieldId= cCore_Fields.iFieldId
                                                join cCore_FormLanguage With (ReadUncommitted) on cCore_FormLanguage.iLinkId = vmuCore_FormFields.iFieldId and cCore_FormLanguage.iLinkTypeId=2 and iLanguageId={3}
                                                    where iFormId={0} ) cCore_FormFields On cCore_TreeCustomization.sFieldName = cCore_FormFields.sFieldName
										Where cCore_TreeCustomization.iMasterTypeId={0} and bType={2}
                                             order by iColumnIndex asc",
                                                                 iFormTypeId,
                                           (iNumberOfColumns == 0 ? " Top 100 Percent " : "Top " + iNumberOfColumns.ToString()), 2, m_iLanguageId);

         

            // Exceptions from this query are not caught here; they reach the caller's catch block.
            dbCmd = m_db.GetSqlStringCommand(strSql);
            dbCmd.CommandTimeout = 0;
            IDataReader reader = m_db.ExecuteReader(dbCmd);
            List<TreeCustomization> lstTreeCustomization = new List<TreeCustomization>();
            List<FieldCustomize> arrFieldCust = new List<FieldCustomize>();
            // Each row yields a TreeCustomization and a matching FieldCustomize with the same
            // caption, name and type. The two arrays stay in the same column order.
            while (reader.Read())
            {
                TreeCustomization objTreeCustomization = new TreeCustomization();
                FieldCustomize objFieldCustomize = new FieldCustomize();
                objTreeCustomization.FieldName = reader["sFieldName"].ToString();
                objTreeCustomization.HeaderText = reader["sHeaderText"].ToString();
                objTreeCustomization.Width = Convert.ToInt32(reader["iWidth"]);
                objTreeCustomization.ColumnIndex = Convert.ToInt32(reader["iColumnIndex"]);
                objTreeCustomization.Allignment = Convert.ToInt32(reader["iAllignment"]);
                objTreeCustomization.DataType= Convert.ToInt32(reader["iDataTypeId"]);

                lstTreeCustomization.Add(objTreeCustomization);

                objFieldCustomize.Caption = objTreeCustomization.HeaderText;
                objFieldCustomize.FieldName = objTreeCustomization.FieldName;
                objFieldCustomize.DataType = objTreeCustomization.DataType;
                arrFieldCust.Add(objFieldCustomize);
            }
            reader.Close();

            // The ref array is replaced only after the reader finishes, so on an exception the
            // caller's array keeps its old value.
            arrFieldCustomize = arrFieldCust.ToArray();
            return lstTreeCustomization.ToArray();
        }

        /// <summary>
        /// Method to search form data
        /// </summary>
        /// <param name="objGetListData">List and search parameters</param>
        /// <param name="iCompanyId">Company Id for company database</param>
        /// <param name="iFormId">Get the records against this Form Id</param>
        /// <returns></returns>
        public FormListData GetSearchData(GetListData objGetListData, int iCompanyId, int iFormId)
        {
            // Stored on the instance rather than passed along. A positive id restricts both the
            // count and the row query to that record; 0 or less leaves all records.
            FieldFormid = iFormId;
            return GetListDataInternal(objGetListData, iCompanyId);


        }

        /// <summary>
        /// Method to return list
        /// </summary>
        /// <param name="objGetListData">List and search parameters</param>
        /// <param name="iCompanyId">Company Id for company database</param>
        /// <returns>object of type FormListData</returns>
        FormListData GetListDataInternal(GetListData objGetListData, int iCompanyId)
        {
            try
            {

                if (m_db == null)
                {
                    m_db = DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId);

                }
                // RetrunFilterQuery needs the default language to decide whether alias and
                // localized name columns are searched.
                int iDefaultLangId = GetDefaultLangId(iCompanyId);
                FormListData objFormListData = new FormListData();
                DbCommand dbCmd;
                string strSql = "";
                // strSqlMain collects the count query, strSqlBuilder the inner select over the
                // view, and strMainSqlBuilder the outer select over the numbered InnerTable.
                StringBuilder strSqlMain = new StringBuilder();
                StringBuilder strSqlBuilder = new StringBuilder();
                StringBuilder strMainSqlBuilder = new StringBuilder();
                StringBuilder strSqlRowCount = new StringBuilder();
                List<FieldCustomize> objFieldCall = new List<FieldCustomize>();
                string strInnerTable = "";
                string strOuterTable = "";
                string strThenInner = "";
                // For example, module "X" and master name "Item" give " vsX_Item ". The Replace
                // below strips the padding spaces, and any spaces inside module or name too.
                string strViewName = string.Format(" vs{0}_{1} ", objGetListData.Module, objGetListData.MasterName);

                strViewName = strViewName.Replace(" ", "");


                // Here it would be "sX_Item". RetrunFilterQuery only checks that its length is
                // non-zero.
                string strMasterTableName = string.Format("s{0}_{1}", objGetListData.Module, objGetListData.MasterName);                
               
                FieldCustomize objField;
                // In search mode the outer select gets no Top limit in these branches; rows are
                // bounded by the Sequence condition instead.
                if (objGetListData.SearchByText)
                {

                    string strOrderby = "";                   
                    strSqlMain.Append(strOrderby.ToString());
                    //*****************Start Building Query ******************************
                    if (objGetListData.SearchByText && objGetListData.SearchByFieldNames != null
                        && objGetListData.SearchByFieldNames.Length != 0 && objGetListData.SearchText.Length > 0)
                    {//if search by text
                        strMainSqlBuilder.Append("Select ");
                    }
                    else if (!objGetListData.SearchByText && objGetListData.SearchText.Length == 0)
                    {//just for fetching records with nullifying the search parameters
                        strMainSqlBuilder.Append(string.Format("Select  Top {0} ", objGetListData.NoOfRows));
                    }
                    else if (objGetListData.SearchByText && objGetListData.SearchText.Length == 0)
                    {//Search button clicked with Search Text as blank
                        strMainSqlBuilder.Append(string.Format("Select ", objGetListData.NoOfRows));
                    }

                    else if (objGetListData.SearchByText && objGetListData.SearchByFieldNames != null
                        && objGetListData.SearchByFieldNames.Length == 0 && objGetListData.SearchText.Length > 0)
                    {//for searching in all the fields, when we enter the search value 
                        strMainSqlBuilder.Append("Select ");
                    }


                }


                string strSearchTextCond = "";
                string strBetweenCond = "";

                //For Advance Search
                if (objGetListData.SearchByText && objGetListData.IsAdvanceSearch)
                {
                    if (objGetListData.SearchText.Length == 1)
                    {
                        strSearchTextCond = string.Format(@" And {0}", objGetListData.SearchText.Replace("'", "''"));
                    }
                    else
                    {
                        strSearchTextCond = string.Format(@" And {0}", objGetListData.SearchText);
                    }
                }
                if (objGetListData.SearchByText)
                {
                    // For text search, the count text opens with an InnerTable block. It numbers
                    // the view's rows by iSequenceNo and keeps positive form ids with iStatus
                    // below 5, plus any advance condition.
                    strSqlMain.Append(string.Format(@"
                            WITH InnerTable AS
                            (
                                Select  ROW_NUMBER() OVER(ORDER BY iSequenceNo asc)  Sequence , {0}.*
                               
                                From  {0} 
                                Where  {0}.iFormId>0 and iStatus<5  
                                {4}
                            )
                             "
                                                         , strViewName,
                                                         strMasterTableName,
                                                         objGetListData.LanguageId,
                                                         objGetListData.TreeId,
                                                     strSearchTextCond, strBetweenCond));

                }

                // The inner select always starts with the form id, a status where null becomes 0,
                // and two literal 'False' columns for bookmark and check state.
                strSqlBuilder.Append(string.Format("{0}.iFormId ,isnull(iStatus,0) iStatus, 'False' as bBookMark ,'False' as bIsChecked ", strViewName));
                // The page count is CEILING(total / page size). With 31 rows and 15 per page:
                // 31/15 = 2.07, giving 3 pages. The cast to decimal keeps the division from
                // truncating, and a page size of 0 is treated as 15.
                strSqlMain.Append(string.Format(@" select  CEILING( CAST( COUNT(*) as decimal(18,2))/{0}), COUNT(*) from ", objGetListData.NoOfRows == 0 ? 15 : objGetListData.NoOfRows));



                if (!objGetListData.SearchByText)
                {
                    // Without search, the outer select returns at most NoOfRows rows per page.
                    strMainSqlBuilder.Append(string.Format("Select  Top {0} ", objGetListData.NoOfRows));
                }



                // These four leading columns are in the same order as the four fixed
                // FieldCustomize entries below (status, bookmark, checked, form id). Column i of
                // each returned row therefore matches FieldCustomize[i].
                strMainSqlBuilder.Append("isnull(iStatus,0) iStatus,'False' as bBookMark, 'False' as bIsChecked, InnerTable.iFormId");


                //******************************************************************
                //*********** Adding hidden fields******************************
                //******************************************************************

                objField = new FieldCustomize();


                objField = new FieldCustomize();
                // Fixed descriptors for the hidden columns: status and form id use data type 1,
                // and the two flag columns use data type 2.
                objField.FieldName = "iStatus";
                objField.Caption = "Status";

                objField.DataType = 1;
                objFieldCall.Add(objField);
                objField = new FieldCustomize();
                objField.FieldName = "bBookMark";
                objField.Caption = "";
                objField.DataType = 2;
                objFieldCall.Add(objField);



                objField = new FieldCustomize();
                objField.FieldName = "bIsChecked";
                objField.Caption = "Select";
                objField.DataType = 2;
                objFieldCall.Add(objField);

                // Adding FormId at the end //
                objField = new FieldCustomize();
                objField.FieldName = "iFormId";
                objField.Caption = "Form Id";
                objField.DataType = 1;
                objFieldCall.Add(objField);


                // Fields with a null name, and the four fixed columns, are skipped so no column is
                // selected twice. Every other field adds one column to both selects and one
                // descriptor, which keeps rows and descriptors aligned. A null FieldCustomize
                // array throws, and the method then returns null.
                for (int i = 0; i < objGetListData.FieldCustomize.Length; i++)
                {

                    if (objGetListData.FieldCustomize[i].FieldName != null)
                    {

                        //To avoid adding the column twice

                        if (objGetListData.FieldCustomize[i].FieldName != "iFormId" && objGetListData.FieldCustomize[i].FieldName != "iStatus"
                        && objGetListData.FieldCustomize[i].FieldName != "bIsChecked"
                            && objGetListData.FieldCustomize[i].FieldName != "bBookMark")
                        {
                            // The inner select turns the code into text: null and 1 become
                            // 'Authorized', 0 'Pending', 2 and 4 'Rejected', 3 'Stopped'. Any
                            // other code gives null.
                            if (objGetListData.FieldCustomize[i].FieldName == "iAuthStatus")
                            {
                                strMainSqlBuilder.Append(", isnull(" + objGetListData.FieldCustomize[i].FieldName + ",1) " + objGetListData.FieldCustomize[i].FieldName);
                                strSqlBuilder.Append(", case isnull(" + objGetListData.FieldCustomize[i].FieldName + ",1) when 1 then 'Authorized' when 0 then 'Pending' when 2 then 'Rejected' when 3 then 'Stopped' when 4 then 'Rejected' end  " + objGetListData.FieldCustomize[i].FieldName);
                            }
                            else
                            {
                                // Fields of data type 13 or 6 default to 0 when null; every other
                                // field defaults to an empty string.
                                if (objGetListData.FieldCustomize[i].DataType == 13 || objGetListData.FieldCustomize[i].DataType == 6)
                                {
                                    strMainSqlBuilder.Append(", isnull(" + objGetListData.FieldCustomize[i].FieldName + ",0) " + objGetListData.FieldCustomize[i].FieldName);
                                    strSqlBuilder.Append(", isnull(" + objGetListData.FieldCustomize[i].FieldName + ",0) " + objGetListData.FieldCustomize[i].FieldName);
                                }
                                else
                                {
                                    strMainSqlBuilder.Append(", isnull(" + objGetListData.FieldCustomize[i].FieldName + ",'') " + objGetListData.FieldCustomize[i].FieldName);
                                    strSqlBuilder.Append(", isnull(" + objGetListData.FieldCustomize[i].FieldName + ",'') " + objGetListData.FieldCustomize[i].FieldName);
                                }
                            }
                            //To insert fields which has to be invisible in dropdown during API calling
                            objField = new FieldCustomize();
                            objField.FieldName = objGetListData.FieldCustomize[i].FieldName;
                            objField.Caption = objGetListData.FieldCustomize[i].Caption;
                            objField.DataType = objGetListData.FieldCustomize[i].DataType;
                            objFieldCall.Add(objField);


                        }
                    }

                }



                
                strSqlBuilder.Append(" From ");
                strSqlBuilder.Append(strViewName);
                // The view is read with ReadUncommitted, so uncommitted rows can be listed.
                strSqlBuilder.Append(" With (ReadUncommitted) ");
                string strRetrieveRevision = string.Empty;
               
                // A single-record request restricts the inner select and the count query alike.
                if (FieldFormid > 0)
                {
                    strSqlBuilder.Append(string.Format(" Where {0}.iFormId={1} ", strViewName, FieldFormid));
                    strSqlMain.Append(string.Format(" {0} With (ReadUncommitted) Where iFormId={2} {1}", strViewName, strRetrieveRevision, FieldFormid));
                }
                else
                {
                    strSqlBuilder.Append(string.Format(" Where {0}.iFormId>0 ", strViewName));
                    strSqlMain.Append(string.Format(" {0} With (ReadUncommitted) Where iFormId>0 {1}", strViewName, strRetrieveRevision));
                }
                // Plain search calls RetrunFilterQuery twice. bRowCount false gives view-qualified
                // names and the language alias columns for the row query; true gives bare names
                // for the count query. Both receive the text with single quotes doubled. Nothing
                // is added when no field names or no text are given.
                if (objGetListData.SearchByText)
                {
                    if (!objGetListData.IsAdvanceSearch)
                    {
                        if (objGetListData.SearchByFieldNames != null && objGetListData.SearchByFieldNames.Length != 0 && objGetListData.SearchText.Length > 0)
                        {
                            strSqlBuilder.Append(string.Format(@" And ({0}) ",
                                RetrunFilterQuery(objGetListData.SearchByFieldNames, objGetListData.SearchText.Replace("'", "''"), objGetListData.FilterCondition, strMasterTableName, strViewName, false, objGetListData.LanguageId, objGetListData.AltLanguageId, iDefaultLangId), strViewName));

                            strSqlMain.Append(string.Format(@" And ({0}) ",
                                RetrunFilterQuery(objGetListData.SearchByFieldNames, objGetListData.SearchText.Replace("'", "''"), objGetListData.FilterCondition, strMasterTableName, strViewName, true, objGetListData.LanguageId, objGetListData.AltLanguageId, iDefaultLangId), strViewName));

                        }
                    }
                    else
                    {
                        // The advance condition reaches the row query here. The count text
                        // received it inside the InnerTable block built earlier.
                        if (objGetListData.SearchText != string.Empty)
                        {
                            strSqlBuilder.Append(string.Format(@" And {0}", objGetListData.SearchText));
                        }
                    }

                }

                //For Authorization
                if (objGetListData.IsAuthorization)
                {
                    string sIds = "";
                    // Restricts the list to records this user may authorize. An empty id list
                    // becomes "0", so "in (0)" is still valid SQL and matches no positive form id.
                    sIds = GetUnAuthorizedFormIds(objGetListData.iUserId, objGetListData.MasterTypeId, iCompanyId);
                    if (sIds.Trim().Length == 0)
                    {
                        sIds = "0";
                    }

                    if (objGetListData.SearchByText)
                    {
                        strSqlMain.Append(string.Format(" and isnull(iAuthStatus,0) =0 and InnerTable.iFormId>0 and InnerTable.iFormId in ({1})",
                            strViewName, sIds));
                    }
                    else
                    {
                        strSqlMain.Append(string.Format(" and isnull(iAuthStatus,0) =0 and iFormId>0 and iFormId in ({1})",
                            strViewName, sIds));
                    }

                    // Only records whose authorization status is 0 or null are kept.
                    strSqlBuilder.Append(string.Format(" and isnull({0}.iAuthStatus,0) =0 and {0}.iFormId>0 and {0}.iFormId in ({1})",
                            strViewName, sIds));
                }

                // Closed records are those with a positive iClosingDate; nulls count as 0 and are
                // excluded.
                if (objGetListData.IsClosedRecords)
                {
                    if (!objGetListData.SearchByText)
                    {
                        strSqlMain.Append(string.Format(@" and isnull({0}.iClosingDate,0) >0 and iFormId>0 ", strViewName));
                    }
                    else
                    {
                        strSqlMain.Append(string.Format(@" and isnull(InnerTable.iClosingDate,0) >0 and InnerTable.iFormId>0 "));
                    }
                    strSqlBuilder.Append(string.Format(@" and isnull({0}.iClosingDate,0) >0 and {0}.iFormId>0 ", strViewName));
                }

           



                //******For Retriving Records************

                

                strSql = strSqlBuilder.ToString();
                // The descriptors are stored before either query runs, in the same order as the
                // outer select's columns.
                objFormListData.FieldCustomize = objFieldCall.ToArray();


                // A page number of 0 or less is treated as page 1.
                int iPageNo = 1;
                if (objGetListData.PageNumber > 0)
                {
                    iPageNo = objGetListData.PageNumber;
                }

                // Rows are numbered by iSequenceNo, and only those with Sequence > (page - 1) *
                // size are kept. For page 3 with 15 rows that is Sequence > 30; in non-search mode
                // Top 15 then returns sequences 31 to 45.
                strSql = string.Format(@" {6}
                            WITH InnerTable AS
                            (
                            Select  ROW_NUMBER() OVER(ORDER BY iSequenceNo asc)  Sequence ,{0} 
                            )
                            {1} from InnerTable
                            {5}
                            Where  Sequence>({2}-1)*{3} {7} order by Sequence asc
		                    ", strSqlBuilder.ToString(), strMainSqlBuilder.ToString(), iPageNo, objGetListData.NoOfRows == 0 ? 15 : objGetListData.NoOfRows, strInnerTable, strThenInner, strOuterTable, "");

                if (objGetListData.SearchByText)
                {
                    strSql = string.Format("{0} {1}", strSqlRowCount, strSql);
                }

                // The count query runs first. Its single row gives the page count and the total
                // row count; if it returns no row, both keep their defaults.
                dbCmd = m_db.GetSqlStringCommand(strSqlMain.ToString());
                dbCmd.CommandTimeout = 0;
                //We will get total number of pages here
                IDataReader rdPageCount = m_db.ExecuteReader(dbCmd);
                if (rdPageCount.Read())
                {
                    objFormListData.NumberOfPages = Convert.ToInt32(rdPageCount[0]);
                    objFormListData.RowCount = Convert.ToInt32(rdPageCount[1]);

                }
                rdPageCount.Close();
                // The connection is closed before the row query runs its own command.
                dbCmd.Connection.Close();
                IDataReader reader = null;                

                // Every row query is logged, whatever bWriteLog says.
                FConvert.LogFile("FormsLogBC.txt", string.Format("Form -Log:\t{0}\t METHOD:{1} \t  Message-:{2}", DateTime.Now, "GetListDataInternal", "Query - " + strSql));
                dbCmd = m_db.GetSqlStringCommand(strSql);
                List<object[]> lstValues = new List<object[]>();
                dbCmd.CommandTimeout = 0;

                reader = m_db.ExecuteReader(dbCmd);
                while (reader.Read())
                {
                    // Each row is copied into an object array in the outer select's column order,
                    // matching FieldCustomize.
                    object[] values = new object[reader.FieldCount];
                    reader.GetValues(values);
                    lstValues.Add(values);

                }
                reader.Close();
                dbCmd.Connection.Close();
                objFormListData.FieldsData = lstValues.ToArray();

                return objFormListData;

            }
            catch (Exception )
            {
                // Any error yields null, with no message and no log. Callers have to test for
                // null.
                return null;
            }
                   
        }


        /// <summary>
        /// Method to return filter query      
        /// </summary>
        /// <param name="arrFeildName"></param>
        /// <param name="strSearchText"></param>
        /// <param name="iFilterType"></param>
        /// <param name="strTableName"></param>
        /// <param name="strViewName"></param>
        /// <param name="bRowCount"></param>
        /// <param name="LoginLangId"></param>
        /// <param name="DefLangId"></param>
        /// <returns></returns>
        private string RetrunFilterQuery(string[] arrFeildName, string strSearchText, int iFilterType, string strTableName,
            string strViewName, Boolean bRowCount, int LoginLangId, int LoginAltLangId, int DefLangId)
        {
            StringBuilder strSql = new StringBuilder();
            bool bSearchNameCulture = false;
            // Localized name columns are added only for the row query, and only when sName is
            // searched, Alias is not, and the login language differs from the default.
            if (!bRowCount)
            {
                if (arrFeildName != null && arrFeildName.Length != 0
                    && arrFeildName.Where(s => s == "Alias").Count() == 0
                    && LoginLangId != DefLangId)
                {
                    if (arrFeildName.Where(s => s == "sName").Count() > 0)
                        bSearchNameCulture = true;
                }
            }

            try
            {
                // Conditions are joined with " or "; the caller wraps the whole text in
                // parentheses.
                for (int i = 0; i < arrFeildName.Length; i++)
                {
                    if (i > 0)
                    {
                        strSql.Append(" or ");
                    }
                    //if more than one table has the same field name then only the first table will be returned
                    //For other table we need to append the Masterand fieldname
                    if ((strTableName.Length > 0) && string.Compare(arrFeildName[i].ToString(), "sName") == 0)
                    {

                        if (bRowCount)
                        {
                            string strName = string.Format("sName");
                            strSql.Append(FilterType(iFilterType, strSearchText, strName));

                        }
                        else
                        {
                            string strName = string.Format("{0}.sName", strViewName);
                            strSql.Append(FilterType(iFilterType, strSearchText, strName));
                        }


                    }
                    else if (string.Compare(arrFeildName[i].ToString(), "Alias") == 0)
                    {
                        // The count query filters the Alias column directly. The row query uses
                        // the language alias tables: AL{login}.sName when the login language is
                        // not the default, and AL{alt}.sName when the alternate language differs
                        // from both.
                        if (bRowCount)
                        {
                            string strName = string.Format("Alias");
                            strSql.Append(FilterType(iFilterType, strSearchText, strName));
                        }
                        else
                        {
                            string strColumnName = "";
                            if (LoginLangId != DefLangId)
                            {
                                strColumnName = string.Format("AL{0}.sName", LoginLangId);
                                strSql.Append(FilterType(iFilterType, strSearchText, strColumnName));
                            }
                            if (LoginAltLangId != DefLangId && LoginAltLangId != LoginLangId)
                            {
                                strColumnName = string.Format("AL{0}.sName", LoginAltLangId);
                                strSql.Append(FilterType(iFilterType, strSearchText, strColumnName));
                            }
                        }
                    }
                    else
                    {
                        // Any other field is passed through QuoteTableName and compared directly.
                        strSql.Append(FilterType(iFilterType, strSearchText, QuoteTableName(arrFeildName[i])));
                    }

                }
                // Example: login language 2, alternate 3, default 1, fields {"sName"}. This gives
                // the view's sName condition, then "or" the AL2.sName condition, then "or" the
                // AL3.sName condition.
                if (bSearchNameCulture && !bRowCount)
                {

                    string strColumnName = string.Format("AL{0}.sName", LoginLangId);
                    strSql.Append(" or " + FilterType(iFilterType, strSearchText, strColumnName));
                    if (LoginAltLangId != DefLangId && LoginAltLangId != LoginLangId)
                    {
                        strColumnName = string.Format("AL{0}.sName", LoginAltLangId);
                        strSql.Append(" or " + FilterType(iFilterType, strSearchText, strColumnName));
                    }

                }
            }
            catch (System.Exception ex)
            {

                // On error the message goes to strImportLogBC and an empty condition is returned.
                FConvert.LogFile(strImportLogBC, string.Format("Master -Log:\t{0}\t METHOD:{1} \t  Message-:{2}",
                        DateTime.Now, System.Reflection.MethodBase.GetCurrentMethod().Name, "Errro: " + ex.ToString()));

                return "";
            }
            return strSql.ToString();
        }




    

        private string FilterType(int iFilterType, string strValue, string strFeildName)
        {
            string strWhere = "";
            // Each case compares lower-cased field and value, with the value written as an N''
            // literal. The value is inserted as given; the callers double single quotes first.
            // Example: Containing, field "sName", value "ab" gives LOWER(sName) Like
            // LOWER(N'%ab%').
            switch (iFilterType)
            {
                case (int)DataStructs.Searchcondition.Equalsto:
                    strWhere = string.Format("LOWER({0})=LOWER( N'{1}')", strFeildName, strValue);
                    break;
                case (int)DataStructs.Searchcondition.Containing:
                    strWhere = string.Format("LOWER({0}) Like LOWER(N'%{1}%')", strFeildName, strValue);
                    break;
                case (int)DataStructs.Searchcondition.NotEqual:
                    strWhere = string.Format("LOWER({0})<> LOWER(N'{1}')", strFeildName, strValue);
                    break;
                case (int)DataStructs.Searchcondition.StartsWith:
                    strWhere = string.Format("LOWER({0}) Like LOWER(N'{1}%') ", strFeildName, strValue);
                    break;
                case (int)DataStructs.Searchcondition.EndsWith:
                    strWhere = string.Format("LOWER({0}) Like LOWER(N'%{1}') ", strFeildName, strValue);
                    break;
                // Any unknown filter type falls back to the same "contains" match.
                default:
                    strWhere = string.Format("LOWER({0}) Like LOWER(N'%{1}%') ", strFeildName, strValue);
                    break;

            }
            return strWhere;

        }
        #endregion
    }
}
