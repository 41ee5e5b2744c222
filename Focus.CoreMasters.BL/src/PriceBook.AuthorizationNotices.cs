/*
 * Builds and sends authorization notices for a single price book entry, and resets authorization
 * state when that entry is edited. GetPricebookFieldsWithData reads the header and detail row for
 * one price book id and sequence number, plus company and user data, into named template field
 * groups. The two send helpers render those groups through a template id. One then saves a single
 * in-app alert with a detail per recipient; the other sends one plain-text email per recipient.
 * UndoAuthorizationOnEditing runs one SQL batch inside a transaction that clears authorization,
 * alert and approver status. The methods share the class field m_objDB, which
 * GetPricebookFieldsWithData reassigns from the company id, and use m_objCalType for dates.
 */
extern alias MailUtilities;

using System.Collections.Generic;
using System.Data;
using Focus.Masters.DataStructs;
using System;
using Focus.Common.DataStructs;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Focus.CoreMasters.DataStructs;
using Focus.DatabaseFactory;
using Focus.Common.BL;
using Focus.TranSettings.DataStructs;
using System.Data.Common;
using Focus.Masters.BL;

namespace Focus.CoreMasters.BL
{
    public partial class PriceBook: IPriceBook
    {
        /// <summary>
        /// Loads the template data for the entry, renders it with
        /// MasterCustomization.GetTemplateMessage and passes the text to SendAlerts. Neither step
        /// checks the error outputs, so the alert is still saved with whatever groups were
        /// collected and whatever text was rendered. The same strError is passed to both loading
        /// and rendering, so a message set by one can be replaced by the other.
        /// </summary>
        private void SendAlertOfSpecificTemplete(int iCompanyId, Focus.CoreMasters.DataStructs.PriceBookAuth objPriceBookAuth, int iTemplateId, int iUserId, List<IdNamePair> lstUserList, int iUserSelectionFlag, AlertPurpose eAlertPurpose, ref string strError, int iInvTag)
        {
           
            // iErrorNo is local to this method, so only strError carries a loading failure back to
            // the caller.
            int iErrorNo=0;
            HeaderGroup[] objHeaderGroup = GetPricebookFieldsWithData(iCompanyId,objPriceBookAuth,iInvTag,ref iErrorNo,ref strError).ToArray();
            
            MasterCustomization objMasterCust = new MasterCustomization();
            // Unlike the email path, this rendering call also receives the user id.
            string strMessage = objMasterCust.GetTemplateMessage(iTemplateId, objHeaderGroup, iUserId, iCompanyId, ref strError);
            SendAlerts(iCompanyId,objPriceBookAuth, strMessage, lstUserList, iUserSelectionFlag,eAlertPurpose);
        }

        /// <summary>
        /// Uses the same loading path as the alert helper, but renders through
        /// Common.BL.Utilities.GenerateTemplate, which takes no user id, and then mails the
        /// resulting text to every entry in lstUserList.
        /// </summary>
        private void SendEmailOfSpecificTemplete(int iCompanyId, Focus.CoreMasters.DataStructs.PriceBookAuth objPriceBookAuth, int iTemplateId, int iUserId, List<IdNamePair> lstUserList, SMTPSettings objMailSettings, ref string strError, int iInvTag)
        {
            int iErrorNo=0;
            HeaderGroup[] objHeaderGroup = GetPricebookFieldsWithData(iCompanyId,objPriceBookAuth,iInvTag,ref iErrorNo,ref strError).ToArray();
            MailUtilities::Focus.Common.DataStructs.Utilities objUtilities = new MailUtilities::Focus.Common.DataStructs.Utilities();

            Focus.Common.BL.Utilities objUtility = new Focus.Common.BL.Utilities();
            String strMessage = objUtility.GenerateTemplate(iTemplateId, objHeaderGroup, iCompanyId);

            SendEmail(objMailSettings, strMessage, lstUserList);
        }

        /// <summary>
        /// Saves one AlertStruct for the whole call, with one AlertDetailsStruct per recipient,
        /// through a single SaveAlert call. An empty recipient list gives a zero-length detail
        /// array, and the alert is still saved.
        /// </summary>
        private void SendAlerts(int iCompanyId,Focus.CoreMasters.DataStructs.PriceBookAuth objPriceBookAuth, string strMessage, List<IdNamePair> lstUserIds, int iUserSelectionFlag, AlertPurpose eAlertPurpose)
        {
            //Generate Alert Details
            Focus.CoreTransaction.DataStructs.AlertDetailsStruct[] objAlertDetail = new Focus.CoreTransaction.DataStructs.AlertDetailsStruct[lstUserIds.Count];
            // The timestamp is taken separately for each recipient from NowLong using the calendar
            // type in m_objCalType.
            for (int i = 0; i < lstUserIds.Count; i++)
            {
                objAlertDetail[i] = new Focus.CoreTransaction.DataStructs.AlertDetailsStruct();
                objAlertDetail[i].UserId = lstUserIds[i].ID;
                objAlertDetail[i].DateTime = new FDateTime().NowLong(m_objCalType);
                objAlertDetail[i].iUserSelectionFlag = iUserSelectionFlag; //To Remeber wheater Alert rec by cc / to
                // RecordId holds the price book id, not the sequence number.
                // UndoAuthorizationOnEditing finds these alerts again by matching iRecordId to the
                // price book id.
                objAlertDetail[i].RecordId = objPriceBookAuth.PricebookId;
            }

            //Generate sParams
            List<int> lstParams = new List<int>();

            // The params are the price book id followed by the sequence number, in that order.
            lstParams.Add(objPriceBookAuth.PricebookId);
            lstParams.Add(objPriceBookAuth.SequenceNo);

   

            //Alert
            Focus.Masters.BL.Alert objAlert = new Focus.Masters.BL.Alert();
            Focus.CoreTransaction.DataStructs.AlertStruct objAlertStruct = new Focus.CoreTransaction.DataStructs.AlertStruct();
            objAlertStruct.Message = strMessage;
            // The module id 10 and the screen id set below are the same values the undo query uses
            // to find these alerts (iModuleId= 10 and @iScreenId). If either side changes alone,
            // editing stops resetting alerts saved here.
            objAlertStruct.ModuleId = 10; 
            objAlertStruct.ScreenId = objPriceBookAuth.ePbType == PriceBookType.Buying ? 13 : 7; // in org, it is 13/7 fpr price book screen for buying and Selling.
            objAlertStruct.AlertPurpose = eAlertPurpose;
            objAlertStruct.Params = lstParams;
            int iTblNo = 0;
            objAlertStruct.AlertDetails = objAlertDetail;

            // strError and iTblNo are local here, so a save failure reported by SaveAlert does not
            // reach the caller.
            string strError = string.Empty;
            objAlert.SaveAlert(objAlertStruct, ref iTblNo, ref strError, iCompanyId);

        }

        /// <summary>
        /// Sends a separate message to each recipient, using IdNamePair.Name as the only To
        /// address. The subject is the fixed text "Authorization", the body is plain text, and the
        /// sender is the FromUserName from the SMTP settings. There is no try/catch here, so an
        /// exception from SendEmail stops the loop and later recipients get nothing.
        /// </summary>
        private void SendEmail( SMTPSettings objMailSettings, string strMessage, List<IdNamePair> lstUserIds)
        {
            MailUtilities::Focus.Common.DataStructs.Utilities objUtilities = new MailUtilities::Focus.Common.DataStructs.Utilities();
            for (int i = 0; i < lstUserIds.Count; i++)
            {
                FMailMesseges mail = new FMailMesseges();
                mail.IsBodyHtml = false;
                mail.Subject = "Authorization";
                mail.TO = new string[] { lstUserIds[i].Name };
                mail.Messege = strMessage;
                mail.FromEmail = objMailSettings.FromUserName;
                objUtilities.SendEmail(mail, objMailSettings);
            }
        }


        /// <summary>
        /// Returns the template data as groups: the price book fields group, then the company group
        /// and the user group when those are not null. On any exception it sets iErrorNo to -1,
        /// copies the message into strErrorMsg and returns the groups added so far. For example, a
        /// failure inside GetUserData still returns the price book and company groups.
        /// </summary>
        public List<HeaderGroup> GetPricebookFieldsWithData(int iCompanyId, Focus.CoreMasters.DataStructs.PriceBookAuth objPriceBookAuth, int iInvTag, ref int iErrorNo, ref string strErrorMsg)
        {
            List<HeaderGroup> lstHeaderGroup = new List<HeaderGroup>();
            try
            {

                // Reassigns the shared m_objDB to this company's database, so later calls on this
                // instance, including UndoAuthorizationOnEditing, use it too.
                m_objDB = DatabaseWrapper.GetDatabase(iCompanyId);
                using (DbConnection objConn = m_objDB.CreateConnection()) objConn.Open();

                List<IdNamePair> lstFiled = new List<IdNamePair>();
                IdNamePair objTPair;
                // The table name ends with the year id from FConvert.GetYearId. Rows are kept only
                // when iFieldId modulo 2 equals the integer value of ePbType. For example, a type
                // whose value is 1 keeps field ids 1, 3, 5 and so on.
                string sbSql = string.Format("select iFieldId,sValue " +
                                 " from cCore_PreferenceText_{1} with (readuncommitted) where iCategory=16 and iFieldId % 2 = {0}", (int)objPriceBookAuth.ePbType, FConvert.GetYearId(iCompanyId));

                // Each row becomes an IdNamePair, with the field id in ID and the text in Tag.
                IDataReader objReader = m_objDB.ExecuteReader(CommandType.Text, sbSql.ToString());
                while (objReader.Read())
                {
                    objTPair = new IdNamePair();
                    objTPair.ID = Convert.ToInt32(objReader["iFieldId"]);
                    objTPair.Tag = Convert.ToString(objReader["sValue"]);
                    lstFiled.Add(objTPair);
                }
                objReader.Close();
                string strJoinforTags = string.Empty;
               
                string strSqlstr = string.Empty;
                string strMasterTable = string.Empty;
                string strinJoinTag=string.Empty;

                // With a positive iInvTag, the master table name is built as 'm' + sModule + '_' +
                // sMasterName for that master type. It is then LEFT JOINed on iTagId, skipping
                // rows with iStatus 5, so detail rows without a matching tag are still returned
                // with empty name and code through IsNull. With zero or a negative value, empty
                // literals are selected instead. In both cases the reader finds the TagName and
                // TagCode columns it reads later.
                if (iInvTag > 0)
                {
                    strSqlstr = string.Format("Select 'm'+sModule+'_'+sMasterName from cCore_MasterDef With (ReadUncommitted) where iMasterTypeId= {0}", iInvTag);
                    strMasterTable = Convert.ToString(m_objDB.ExecuteScalar(CommandType.Text, strSqlstr));

                    strJoinforTags = string.Format("LEFT JOIN {0} T ON T.iMasterId = D.iTagId AND T.iStatus <> 5", strMasterTable);

                    strinJoinTag = ", IsNull(T.sName,'') TagName, IsNull(T.sCode,'') TagCode";
                }
                else
                {
                    strJoinforTags=string.Empty;
                    strinJoinTag = " ,'' TagName, '' TagCode";
                }

                // Buying and selling price books live in separate header and detail tables, and
                // their counterparty column differs: iVendorTagId for buying, iAccountId for
                // selling.
                string strPriceBookTableName = objPriceBookAuth.ePbType == PriceBookType.Buying ?
                    "mCore_BuyingPriceBookHeader" : "mCore_SellingPriceBookHeader";
                string strPriceBookDetailTableName = objPriceBookAuth.ePbType == PriceBookType.Buying ?
                    "mCore_BuyingPriceBookDetails" : "mCore_SellingPriceBookDetails";
                string strMasterIdColumnName = objPriceBookAuth.ePbType == PriceBookType.Buying ?
                    "iVendorTagId" : "iAccountId";
               
                string sql = string.Format("select iValue from cCore_PreferenceVal_{0} with (readuncommitted)" +
                    " where iCategory ={1} and iFieldId ={2};", FConvert.GetYearId(iCompanyId),
                    Convert.ToInt32(PreferenceCategories.Account), Convert.ToInt32(Tags.UsePriceBookandDis));

                int iTagValint = Convert.ToInt32(m_objDB.ExecuteScalar(CommandType.Text, sql));
            

                // IsSubLedger decides whether the counterparty joined as A is read from
                // mCore_SubLedger or from mCore_Account.
                string strSubLedgerTableName = IsSubLedger(iCompanyId, m_objDB) ? "mCore_SubLedger" : "mCore_Account";

               
                // The placeholders are: {0} header table, {1} detail table, {2} counterparty
                // column, {3} tag join, {4} price book id, {5} sequence number, {6} tag columns
                // and {7} counterparty table. The inner joins drop any detail row with no matching
                // product, counterparty, currency or unit. Only rows whose header and detail are
                // both not marked deleted are returned. The line starting with -- is a SQL
                // comment, so the {3} text substituted there has no effect.
                string strPriceBookSql = string.Format(@"
                select H.sPriceBookName, H.sAbbr, 
                H.iPriceBookId, iProductId, {2}, iTagId,P.sName ProductName,A.sName AccName, C.sName Currency, iStartDate, iEndDate, fMinQty, fMaxQty, U.sName Unit, 
                fVal0, fVal1, fVal2, fVal3, fVal4, fVal5, fVal6, fVal7, fVal8, fVal9, fVal10, fVal11, fVal12, fVal13,D.iModifiedDate, D.iCreatedBy, D.iModifiedBy,
                p.sCode ProductCode,U.sCode UnitCode, A.sCode AccCode {6}
                 from {0} H with (readuncommitted)
                inner join  {1} D with (readuncommitted) on D.iPriceBookId = H.iPriceBookId
                inner join mCore_Product P  on P.iMasterId = D.iProductId 
                inner join {7} A  on A.iMasterId = D.{2}
                {3}
                --left join {3} T with (readuncommitted) on T.iMasterId = D.iTagId AND T.iStatus <> 5
                inner join mCore_Currency C with (readuncommitted) on C.iCurrencyId = D.iCurrency
                inner join mCore_Units U with (readuncommitted) on U.iMasterId = D.iUnit
                where D.iPriceBookId={4} and H.bMarkDeleted=0 and D.bMarkDeleted=0 and D.iSequenceNumber = {5}",
                strPriceBookTableName, strPriceBookDetailTableName, strMasterIdColumnName,
                strJoinforTags, objPriceBookAuth.PricebookId, objPriceBookAuth.SequenceNo, strinJoinTag, strSubLedgerTableName);

                IDataReader objPriceBookReader = m_objDB.ExecuteReader(CommandType.Text,strPriceBookSql);

                List<object> tVal0 = new List<object>();
                List<object> tVal1 = new List<object>();
                List<object> tVal2 = new List<object>();
                List<object> tVal3 = new List<object>();
                List<object> tVal4 = new List<object>();
                List<object> tVal5 = new List<object>();
                List<object> tVal6 = new List<object>();
                List<object> tVal7 = new List<object>();
                List<object> tVal8 = new List<object>();
                List<object> tVal9 = new List<object>();
                List<object> tVal10 = new List<object>();
                List<object> tVal11 = new List<object>();
                List<object> tVal12 = new List<object>();
                List<object> tVal13 = new List<object>();

                // These are parallel lists with one entry per result row. The same index in every
                // list refers to the same detail row, and the template field arrays depend on that
                // alignment.
                List<object> strPriceBookName = new List<object>();
                List<object> strProductName = new List<object>();
                List<object> strAccountName = new List<object>();
                List<object> strTagName = new List<object>();
                List<object> iStartDate = new List<object>();
                List<object> iEndDate = new List<object>();
                List<object> fMinQty = new List<object>();
                List<object> fMaxQty = new List<object>();
                List<object> fVal0 = new List<object>();
                List<object> fVal1 = new List<object>();
                List<object> fVal2 = new List<object>();
                List<object> fVal3 = new List<object>();
                List<object> fVal4 = new List<object>();
                List<object> fVal5 = new List<object>();
                List<object> fVal6 = new List<object>();
                List<object> fVal7 = new List<object>();
                List<object> fVal8 = new List<object>();
                List<object> fVal9 = new List<object>();
                List<object> fVal10 = new List<object>();
                List<object> fVal11 = new List<object>();
                List<object> fVal12 = new List<object>();
                List<object> fVal13 = new List<object>();
                List<object> dtModifiedDate = new List<object>();
                List<object> iCreatedBy = new List<object>();
                List<object> iModifiedBy = new List<object>();
                List<object> strCurrency = new List<object>();
                List<object> strUnitName = new List<object>();
                List<object> strProductCode = new List<object>();
                List<object> strAccountCode = new List<object>();
                List<object> strTagCode = new List<object>();
                List<object> strUnitCode = new List<object>();

                // The using block disposes the reader when the loop ends or throws.
                using (objPriceBookReader)
                while (objPriceBookReader.Read())
                {
                    strPriceBookName.Add(objPriceBookReader["sPriceBookName"].ToString());
                    strProductName.Add(objPriceBookReader["ProductName"].ToString());
                    strAccountName.Add(objPriceBookReader["AccName"].ToString());
                    strTagName.Add(objPriceBookReader["TagName"].ToString());
                    // Stored dates are integers. Date.IntToDate converts them using the calendar
                    // type in m_objCalType, and the result is formatted as dd-MMM-yyyy.
                    iStartDate.Add(new Date(m_objCalType).IntToDate(Convert.ToInt32(objPriceBookReader["iStartDate"])).ToString(
                      "dd-MMM-yyyy"));
                    iEndDate.Add(new Date(m_objCalType).IntToDate(Convert.ToInt32(objPriceBookReader["iEndDate"])).ToString(
                       "dd-MMM-yyyy"));
                    // Values are stored as strings through ToString, so a DBNull column becomes an
                    // empty string. Numbers are formatted with the current culture.
                    fMinQty.Add(objPriceBookReader["fMinQty"].ToString());
                    fMaxQty.Add(objPriceBookReader["fMaxQty"].ToString());
                    fVal0.Add(objPriceBookReader["fVal0"].ToString());
                    fVal1.Add(objPriceBookReader["fVal1"].ToString());
                    fVal2.Add(objPriceBookReader["fVal2"].ToString());
                    fVal3.Add(objPriceBookReader["fVal3"].ToString());
                    fVal4.Add(objPriceBookReader["fVal4"].ToString());
                    fVal5.Add(objPriceBookReader["fVal5"].ToString());
                    fVal6.Add(objPriceBookReader["fVal6"].ToString());
                    fVal7.Add(objPriceBookReader["fVal7"].ToString());
                    fVal8.Add(objPriceBookReader["fVal8"].ToString());
                    fVal9.Add(objPriceBookReader["fVal9"].ToString());
                    fVal10.Add(objPriceBookReader["fVal10"].ToString());
                    fVal11.Add(objPriceBookReader["fVal11"].ToString());
                    fVal12.Add(objPriceBookReader["fVal12"].ToString());
                    fVal13.Add(objPriceBookReader["fVal13"].ToString());
                    dtModifiedDate.Add(objPriceBookReader["iModifiedDate"].ToString());
                    iCreatedBy.Add(objPriceBookReader["iCreatedBy"].ToString());
                    iModifiedBy.Add(objPriceBookReader["iModifiedBy"].ToString());
                    strCurrency.Add(objPriceBookReader["Currency"].ToString());
                    strUnitName.Add(objPriceBookReader["Unit"].ToString());
                    strProductCode.Add(objPriceBookReader["ProductCode"].ToString());
                    strAccountCode.Add(objPriceBookReader["AccCode"].ToString());
                    strTagCode.Add(objPriceBookReader["TagCode"].ToString());
                    strUnitCode.Add(objPriceBookReader["UnitCode"].ToString());
                   
               
                }

                // Each TemplateFields pairs a placeholder name with the per-row values. fVal0 is
                // exposed as "Rate" and fVal1 to fVal13 as Val1 to Val13. The ProductGroup and
                // AccountGroup entries reuse the product name and account name arrays.
                var objlstTemplateFields = new List<TemplateFields>();
                
                objlstTemplateFields.Add(new TemplateFields() { Name = "PriceBookName", Values = strPriceBookName.ToArray() });
                objlstTemplateFields.Add(new TemplateFields() { Name = "ProductName", Values = strProductName.ToArray() });
                objlstTemplateFields.Add(new TemplateFields() { Name = "ProductCode", Values = strProductCode.ToArray() });
                objlstTemplateFields.Add(new TemplateFields() { Name = "ProductGroup", Values = strProductName.ToArray() });

                objlstTemplateFields.Add(new TemplateFields() { Name = "AccountName", Values = strAccountName.ToArray() });
                objlstTemplateFields.Add(new TemplateFields() { Name = "AccountCode", Values = strAccountCode.ToArray() });
                objlstTemplateFields.Add(new TemplateFields() { Name = "AccountGroup", Values = strAccountName.ToArray() });
                objlstTemplateFields.Add(new TemplateFields() { Name = "Unit", Values = strUnitName.ToArray() });
                objlstTemplateFields.Add(new TemplateFields() { Name = "Currency", Values = strCurrency.ToArray() });
                objlstTemplateFields.Add(new TemplateFields() { Name = "Tag", Values = strTagName.ToArray() });
                objlstTemplateFields.Add(new TemplateFields() { Name = "StartDate", Values = iStartDate.ToArray() });
                objlstTemplateFields.Add(new TemplateFields() { Name = "EndDate", Values = iEndDate.ToArray() });
                objlstTemplateFields.Add(new TemplateFields() { Name = "MinQty", Values = fMinQty.ToArray() });
                objlstTemplateFields.Add(new TemplateFields() { Name = "MaxQty", Values = fMaxQty.ToArray() });
                objlstTemplateFields.Add(new TemplateFields() { Name = "Rate", Values = fVal0.ToArray() });
                objlstTemplateFields.Add(new TemplateFields() { Name = "Val1", Values = fVal1.ToArray() });
                objlstTemplateFields.Add(new TemplateFields() { Name = "Val2", Values = fVal2.ToArray() });
                objlstTemplateFields.Add(new TemplateFields() { Name = "Val3", Values = fVal3.ToArray() });
                objlstTemplateFields.Add(new TemplateFields() { Name = "Val4", Values = fVal4.ToArray() });
                objlstTemplateFields.Add(new TemplateFields() { Name = "Val5", Values = fVal5.ToArray() });
                objlstTemplateFields.Add(new TemplateFields() { Name = "Val6", Values = fVal6.ToArray() });
                objlstTemplateFields.Add(new TemplateFields() { Name = "Val7", Values = fVal7.ToArray() });
                objlstTemplateFields.Add(new TemplateFields() { Name = "Val8", Values = fVal8.ToArray() });
                objlstTemplateFields.Add(new TemplateFields() { Name = "Val9", Values = fVal9.ToArray() });
                objlstTemplateFields.Add(new TemplateFields() { Name = "Val10", Values = fVal10.ToArray() });
                objlstTemplateFields.Add(new TemplateFields() { Name = "Val11", Values = fVal11.ToArray() });
                objlstTemplateFields.Add(new TemplateFields() { Name = "Val12", Values = fVal12.ToArray() });
                objlstTemplateFields.Add(new TemplateFields() { Name = "Val13", Values = fVal13.ToArray() });



            
                // The group name "Pricebook Fields" is the header under which these fields appear
                // to the template renderers.
                HeaderGroup objGroupHeader = new HeaderGroup() { GroupName = "Pricebook Fields", Fields = objlstTemplateFields.ToArray() };
                lstHeaderGroup.Add(objGroupHeader);

               // The company and user groups are added only when the helpers return a non-null
               // group. The user group is requested with the company id and the literal 1.
               objGroupHeader = GetCompanyData(iCompanyId);
                
                if(objGroupHeader!=null)
                {
                    lstHeaderGroup.Add(objGroupHeader);
                }

               objGroupHeader = GetUserData(iCompanyId,1);
                if(objGroupHeader!=null)
                {
                    lstHeaderGroup.Add(objGroupHeader);
                }


                return lstHeaderGroup;
            }
            catch (Exception ex)
            {
                iErrorNo = -1;
                strErrorMsg = ex.Message;
                return lstHeaderGroup;
            }
        }

        /// <summary>
        /// Returns 1 when the price book entry has an authorization row with status 1 or 2, whether
        /// or not anything was reset. It returns 0 when there is no such row, and -1 with iErrorNo
        /// and strErrorMsg set when anything throws. The query runs on a connection and a
        /// ReadCommitted transaction created from the current m_objDB. The finally block closes
        /// that connection on every path.
        /// </summary>
        private int UndoAuthorizationOnEditing(int iCompanyId, Focus.CoreMasters.DataStructs.PriceBookAuth objPricebookAuth, ref int iErrorNo, ref string strErrorMsg)
        {
            DbConnection objCon = m_objDB.CreateConnection();
            objCon.Open();
            DbTransaction objDbTransaction = objCon.BeginTransaction(IsolationLevel.ReadCommitted);
            try
            {
                string strPricebookDetailsTable = objPricebookAuth.ePbType == PriceBookType.Buying ?
                    "mCore_BuyingPriceBookDetails" : "mCore_SellingPriceBookDetails";
                if (m_objDB == null)
                {
                    m_objDB = DatabaseWrapper.GetDatabase(iCompanyId);
                }

                // The batch takes the highest iAuthNodeId among open authorization rows for this
                // type, id and sequence, then reads that node's authorization id, undo flag and
                // level. Any flag above 0 sets iAuthStatus to 0 on the matching detail rows. Flag
                // 1 also sets status 0 on alert details, approver rows and authorization rows for
                // every node at or below the current level. Flag 2 does this only for the level
                // one below. For example, at level 3, flag 1 covers levels 1 to 3 and flag 2
                // covers only level 2. Any other positive flag resets only the detail rows.
                string strQry = string.Format(@"
                declare @iPricebookTypeId int={0};
                declare @iPricebookId int={1};
                declare @iSequenceNo int={2};
                declare @iAuthNodeId int=0
                declare @iUndoAutherizationonEdit tinyint=0
                declare @iLevel  int=0
                declare @iAuthorizationId int=0
                declare @iScreenId int= {3} 
                SELECT @iAuthNodeId=max(iAuthNodeId) FROM tCore_PriceBookAuth where bPriceBookTypeId = @iPricebookTypeId and iPriceBookId=@iPricebookId and iSequenceNumber=@iSequenceNo and iStatus in (1,2)
                if isnull(@iAuthNodeId,0)>0
                begin
                    Select @iAuthorizationId=iAuthorizationId, @iUndoAutherizationonEdit=iUndoAutherizationonEdit, @iLevel=iLevel from mCore_AuthorizationDetails_0 where iAuthorizationDetailId=@iAuthNodeId

	                if isnull(@iUndoAutherizationonEdit,0)>0
	                begin
		                Update {4} Set iAuthStatus=0 where iPriceBookId=  @iPricebookId and iSequenceNumber= @iSequenceNo
		
                        if isnull(@iUndoAutherizationonEdit,0) = 1
		                begin
								
			                Update mCore_AlertDetails set iStatus=0 
			                From   mCore_AlertDetails inner join 
					                mCore_Alert on mCore_Alert.iAlertId =mCore_AlertDetails.iAlertId  
			                Where  iScreenId=@iScreenId and iRecordId=@iPricebookId and  iModuleId= 10 and mCore_AlertDetails.iUserId in(
			                Select iRoleOrUserId from tCore_PriceBookAuthUsers where iAuthId in( Select iAuthId from tCore_PriceBookAuth where  bPriceBookTypeId = @iPricebookTypeId and iPriceBookId=@iPricebookId and iSequenceNumber=@iSequenceNo 
			                and  iAuthNodeId in(Select iAuthorizationDetailId from mCore_AuthorizationDetails_0 
			                where iLevel<=@iLevel and iAuthorizationId=@iAuthorizationId) ))

			                update tCore_PriceBookAuthUsers set iStatus =0 where iAuthId in( Select iAuthId from tCore_PriceBookAuth where bPriceBookTypeId = @iPricebookTypeId and iPriceBookId=@iPricebookId and iSequenceNumber=@iSequenceNo 
			                and  iAuthNodeId in(Select iAuthorizationDetailId from mCore_AuthorizationDetails_0 where iLevel<=@iLevel and iAuthorizationId=@iAuthorizationId) )
		                    
			                Update tCore_PriceBookAuth set iStatus =0 where bPriceBookTypeId = @iPricebookTypeId and iPriceBookId=@iPricebookId and iSequenceNumber=@iSequenceNo  
			                and  iAuthNodeId in(Select iAuthorizationDetailId from mCore_AuthorizationDetails_0 where iLevel<=@iLevel and iAuthorizationId=@iAuthorizationId)
								

		                end
		                else if isnull(@iUndoAutherizationonEdit,0) = 2
		                begin
								
			                Update mCore_AlertDetails set iStatus=0 
			                From   mCore_AlertDetails inner join 
					                mCore_Alert on mCore_Alert.iAlertId =mCore_AlertDetails.iAlertId  
			                Where  iScreenId=@iScreenId and iRecordId=@iPricebookId and  iModuleId= 10 and mCore_AlertDetails.iUserId in(
			                Select iRoleOrUserId from tCore_PriceBookAuthUsers where iAuthId in( Select iAuthId from tCore_PriceBookAuth where bPriceBookTypeId = @iPricebookTypeId and iPriceBookId=@iPricebookId and iSequenceNumber=@iSequenceNo  
			                and  iAuthNodeId in(Select iAuthorizationDetailId from mCore_AuthorizationDetails_0 
			                where iLevel=@iLevel-1 and iAuthorizationId=@iAuthorizationId) ))

			                update tCore_PriceBookAuthUsers set iStatus =0 where iAuthId in( Select iAuthId from tCore_PriceBookAuth where bPriceBookTypeId = @iPricebookTypeId and iPriceBookId=@iPricebookId and iSequenceNumber=@iSequenceNo 
			                and  iAuthNodeId in(Select iAuthorizationDetailId from mCore_AuthorizationDetails_0 where iLevel=@iLevel-1 and iAuthorizationId=@iAuthorizationId) )
			
			                Update tCore_PriceBookAuth set iStatus =0 where bPriceBookTypeId = @iPricebookTypeId and iPriceBookId=@iPricebookId and iSequenceNumber=@iSequenceNo  
			                and  iAuthNodeId in(Select iAuthorizationDetailId from mCore_AuthorizationDetails_0 where iLevel=@iLevel-1 and iAuthorizationId=@iAuthorizationId)
		                end
                        Select 1;
	                end
                    else
                    Begin
                        Select 1;
                    end
                end
                else
                Begin
                    Select 0;
                end
                ", (int)objPricebookAuth.ePbType, objPricebookAuth.PricebookId, objPricebookAuth.SequenceNo,
                    objPricebookAuth.ePbType == PriceBookType.Buying ? 13 : 7,
                    strPricebookDetailsTable);
                // The variable assignments and updates return no result set, so ExecuteScalar
                // receives the closing Select 1 or Select 0. It runs inside objDbTransaction, and
                // the transaction is committed only after the whole batch succeeds.
                int iResult = Convert.ToInt32(m_objDB.ExecuteScalar(objDbTransaction, CommandType.Text, strQry));
                objDbTransaction.Commit();
                return iResult;
                
            }
            catch (Exception ex)
            {
                // On failure the transaction is not committed, and -1 tells the caller that the
                // batch did not complete.
                iErrorNo = -1;
                strErrorMsg = ex.Message;
                return -1;
            }
             finally
            {
                // The connection was opened by hand rather than in a using block, so this close
                // runs whether the method returned normally or through the catch.
                if (objCon.State == ConnectionState.Open)
                {
                    objCon.Close();
                }
            }        
        }
    }
}
