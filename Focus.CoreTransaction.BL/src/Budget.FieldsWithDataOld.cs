/*
 * Builds the data for a budget report viewer. It reads year-scoped preferences for decimal places
 * and for up to three budget tag master types, then builds SQL fragments that join each configured
 * tag's master table. It runs one Union All query over a defined budget row and grouped revise
 * rows, and turns the rows into named columns of values. Those columns form a "Budget Fields"
 * header group, followed by company and user groups when their helpers return one. The method
 * shares the m_objDB field with the rest of the partial class, and reports failures through its
 * ref parameters instead of throwing.
 */
using System;
using System.Data;
using System.Collections.Generic;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Linq;
using Focus.DatabaseFactory;
using System.Data.Linq;
using System.Data.SqlClient;
using Focus.Common.BL;
using Focus.CoreTransaction;
using Focus.CoreTransaction.DataStructs;
using Focus.Common.DataStructs;
using Focus.TranSettings.DataStructs;

namespace Focus.CoreTransaction.BL
{
    public partial class Budget : IBudget
    {
        ///<summary>
        /// This method gets the template fields along with the data records for Budget reports viewer.                         
        /// This is used by the famework to get the data to be populated in the reports viewer.        
        ///</summary> 
        public List<HeaderGroup> GetBudgetFieldsWithData_old(int iCompanyId, BudgetAuth objBudgetAuth, ref int iErrorNo, ref string strErrorMsg)
        {
            // Holds every header group returned. On failure the catch block returns it as it
            // stands, which can be empty or hold only the groups added before the exception.
            List<HeaderGroup> objHeaders = new List<HeaderGroup>();//collection of headerGroups that holds the template fields along with data records
            // Declared outside the try so the finally block can dispose the reader whether the
            // query succeeded or threw.
            IDataReader dRetReader = null;
            
            try
            {
                // The shared database field is created only when it is still null. It is fetched
                // again unconditionally before the main query.
                if (m_objDB == null)
                {
                    m_objDB = DatabaseWrapper.GetDatabase(iCompanyId);
                }
                // Each preference query targets a per-year table whose name is suffixed with
                // FConvert.GetYearId, so the same company can read different values per year.
                string strQuery
                    = string.Format("select iValue  from cCore_PreferenceVal_{0} where iCategory={1} and iFieldId={2}", FConvert.GetYearId(iCompanyId), 4, 12);
                // The boolean result of this scalar query is not stored, so nothing below depends
                // on it. A failed conversion would still throw into the catch block.
                Convert.ToBoolean(m_objDB.ExecuteScalar(CommandType.Text, strQuery));
                int iDecimalPlaces = 0;
                strQuery
                   = string.Format("select iValue  from cCore_PreferenceVal_{0} where iCategory={1} and iFieldId={2}", FConvert.GetYearId(iCompanyId), 4, 10);
                // Convert.ToInt32 of a null scalar, as when no preference row matches, gives 0.
                iDecimalPlaces = Convert.ToInt32(m_objDB.ExecuteScalar(CommandType.Text, strQuery));                

                int iValueDecimalPlaces = 0;
                // The preference value read just above is used as the iCurrencyId here. That
                // currency's iNoOfDecimals becomes the rounding precision for budget values.
                strQuery = string.Format("select iNoOfDecimals from mCore_Currency where iCurrencyId = {0}", iDecimalPlaces);
                iValueDecimalPlaces = Convert.ToInt32(m_objDB.ExecuteScalar(CommandType.Text, strQuery));

                strQuery
                   = string.Format("select iValue  from cCore_PreferenceVal_{0} where iCategory={1} and iFieldId={2}", FConvert.GetYearId(iCompanyId), 6, 0);
                // Rounding precision for quantities comes straight from this preference,
                // independent of the currency lookup.
                int iQuantDecimalPlaces = Convert.ToInt32(m_objDB.ExecuteScalar(CommandType.Text, strQuery));
                        

                // Each tag has a join fragment and a select fragment. These stay empty when the
                // tag is not configured, so the query still formats with blank placeholders.
                string sTag1Join = string.Empty;
                string sTag2Join = string.Empty;
                string sTag3Join = string.Empty;
                string sSelTag1Name = string.Empty;
                string sSelTag2Name = string.Empty;
                string sSelTag3Name = string.Empty;

                // Used first as the tag's master table name, then overwritten with the plain
                // master name. The plain name becomes the tag's column header.
                string sTag1Type = string.Empty;
                string sTag2Type = string.Empty;
                string sTag3Type = string.Empty;

                // Accumulates the tag columns for the target leg of the query. Each tag appends
                // its pair in the same order as the source legs, so the Union All columns line up.
                string sFocusTagUnion = string.Empty;

                strQuery = string.Format("select iValue from cCore_PreferenceVal_{0} where iCategory ={1} and iFieldId ={2};", FConvert.GetYearId(iCompanyId), Convert.ToInt32(PreferenceCategories.Budget), Convert.ToInt32(Budgets.BudTag1));
                // A value above 0 is treated as a master type id, meaning tag 1 is configured. A
                // missing preference converts to 0 and takes the empty branch.
                int iBudTag1Type = Convert.ToInt32(m_objDB.ExecuteScalar(CommandType.Text, strQuery));
                if (iBudTag1Type > 0)
                {
                    // Builds the table name by concatenating "m", the module, an underscore and
                    // the master name from cCore_MasterDef.
                    strQuery = string.Format("select 'm'+sModule + '_'+sMasterName from cCore_MasterDef where iMasterTypeId={0}", iBudTag1Type);
                    sTag1Type = Convert.ToString(m_objDB.ExecuteScalar(CommandType.Text, strQuery));
                    // Inner join on the tag master, excluding rows whose iStatus is 5. A detail
                    // row with no matching tag master row drops out of the result.
                    sTag1Join = string.Format(" join {0} Tag1 on Tag1.iMasterId = BD.iTag1 and Tag1.iStatus<>5 ", sTag1Type);
                    // Source legs put the tag name in Tag1Name and an empty string in ToTag1Name.
                    sSelTag1Name = " , Tag1.sName Tag1Name ,  '' ToTag1Name";
                    // The target leg does the reverse, so max over the group picks up each side's
                    // name.
                    sFocusTagUnion += " , '' Tag1Name ,  Tag1.sName ToTag1Name";
                    strQuery = string.Format("Select sMasterName from cCore_MasterDef With (ReadUncommitted) where iMasterTypeId= {0}", iBudTag1Type);
                    // Overwrites the table name with only sMasterName. This value is used below as
                    // the "Budget Fields" column name for this tag.
                    sTag1Type = Convert.ToString(m_objDB.ExecuteScalar(CommandType.Text, strQuery));   
                }
                    else
                    {
                        // With no tag configured, both columns are still emitted as empty strings.
                        // This keeps the column count equal across every leg of the union.
                        sSelTag1Name = " , '' Tag1Name, '' ToTag1Name ";
                        // The target-leg fragment mirrors the empty pair for the same column-count
                        // reason.
                        sFocusTagUnion += " , '' Tag1Name ,  '' ToTag1Name";
                    }

                    strQuery = string.Format("select iValue from cCore_PreferenceVal_{0} where iCategory ={1} and iFieldId ={2};", FConvert.GetYearId(iCompanyId), Convert.ToInt32(PreferenceCategories.Budget), Convert.ToInt32(Budgets.BudTag2));
                    // Same steps as tag 1, using the BudTag2 preference and the Tag2 alias.
                    int iBudTag2Type = Convert.ToInt32(m_objDB.ExecuteScalar(CommandType.Text, strQuery));
                    if (iBudTag2Type > 0)
                    {
                        strQuery = string.Format("select 'm'+sModule + '_'+sMasterName from cCore_MasterDef where iMasterTypeId={0}", iBudTag2Type);
                        sTag2Type = Convert.ToString(m_objDB.ExecuteScalar(CommandType.Text, strQuery));
                        // Joined on BD.iTag2. Like tag 1, it filters out master rows with iStatus
                        // 5.
                        sTag2Join = string.Format(" join {0} Tag2 on Tag2.iMasterId = BD.iTag2 and Tag2.iStatus<>5 ", sTag2Type);
                        sSelTag2Name = " , Tag2.sName Tag2Name ,  '' ToTag2Name  ";
                        sFocusTagUnion += " , '' Tag2Name ,  Tag2.sName ToTag2Name";
                        strQuery = string.Format("Select sMasterName from cCore_MasterDef With (ReadUncommitted) where iMasterTypeId= {0}", iBudTag2Type);
                        // Replaced by the bare master name for the tag 2 column header.
                        sTag2Type = Convert.ToString(m_objDB.ExecuteScalar(CommandType.Text, strQuery)); 
                    }
                    else
                    {
                        // Keeps Tag2Name and ToTag2Name present as empty columns when tag 2 is not
                        // set.
                        sSelTag2Name = " , '' Tag2Name, '' ToTag2Name ";
                        sFocusTagUnion += " , '' Tag2Name ,  '' ToTag2Name";
                    }

                    strQuery = string.Format("select iValue from cCore_PreferenceVal_{0} where iCategory ={1} and iFieldId ={2};", FConvert.GetYearId(iCompanyId), Convert.ToInt32(PreferenceCategories.Budget), Convert.ToInt32(Budgets.BudTag3));
                    // Same steps again for the third tag, using the BudTag3 preference and the
                    // Tag3 alias.
                    int iBudTag3Type = Convert.ToInt32(m_objDB.ExecuteScalar(CommandType.Text, strQuery));
                    if (iBudTag3Type > 0)
                    {
                        strQuery = string.Format("select 'm'+sModule + '_'+sMasterName from cCore_MasterDef where iMasterTypeId={0}", iBudTag3Type);
                        sTag3Type = Convert.ToString(m_objDB.ExecuteScalar(CommandType.Text, strQuery));
                        // Joined on BD.iTag3, excluding master rows with iStatus 5.
                        sTag3Join = string.Format(" join {0} Tag3 on Tag3.iMasterId = BD.iTag3 and Tag3.iStatus<>5 ", sTag3Type);
                        sSelTag3Name = "  ,Tag3.sName Tag3Name ,  '' ToTag3Name";
                        sFocusTagUnion += " , '' Tag3Name ,  Tag3.sName ToTag3Name";
                        strQuery = string.Format("Select sMasterName from cCore_MasterDef With (ReadUncommitted) where iMasterTypeId= {0}", iBudTag3Type);
                        // Becomes the header of the tag 3 column and, with a "To" prefix, of its
                        // target column.
                        sTag3Type = Convert.ToString(m_objDB.ExecuteScalar(CommandType.Text, strQuery)); 
                    }
                    else
                    {
                        // Empty pair for an unconfigured tag 3, matching the column layout of the
                        // other legs.
                        sSelTag3Name = " , '' Tag3Name, '' ToTag3Name ";
                        sFocusTagUnion += " , '' Tag3Name ,  '' ToTag3Name";
                    }

                    // Replaces the shared database object even if one already existed, then
                    // creates a connection on it before the main query runs.
                    m_objDB = DatabaseWrapper.GetDatabase(iCompanyId);
                    m_objDB.CreateConnection();

                // The first leg returns one Define Budget row (ScreenType 3) for the given
                // revision and detail. The second leg takes revise rows, where a source leg fills
                // the plain names and a target leg fills the To names from the To row saved right
                // after the given From row (its detail id plus 1), and groups them by budget,
                // plan, type and validity. Each grouped row then carries both sides, because max
                // picks the filled name over an empty string. Every leg must yield the same
                // columns in the same order for Union All to work, which is why the tag fragments
                // are built in pairs.
                strQuery = string.Format(@"
                Select B.iBudgetId, B.sPlanName, CONVERT(varchar, dbo.IntToDate(B.iValidFrom), 103)  iValidFrom, CONVERT(varchar, dbo.IntToDate(B.iValidTo), 103) iValidTo, 
                    3 ScreenType, Account.sName AccountName , Product.sName ProductName, 
                    BD.fValue, BD.fQuantity ,'' ToAccountName , '' ToProductName, BD.iBudgetType, CONVERT(varchar, dbo.IntToDate(BR.iDate), 103) LastUpdatedDate,
                    BR.sRevisionNo Version, CONVERT(varchar, dbo.IntToDate(BR.iCreatedDate), 103) CreatedDate,
                    BD.iStatus, BR.sRemarks Narration  {5} {6} {7}
                from mCore_Budget_Details BD with (readuncommitted) 
                Join mCore_Budget_Revisions BR with (readuncommitted) on BD.iRevisionId = BR.iRevisionId
                Join mCore_Budget B with (readuncommitted) on B.iBudgetId = BR.iBudgetId
                Join mCore_Account Account on Account.iMasterId = BD.iAccountId 
                Join mCore_Product Product on Product.iMasterId = BD.iProductId {2} {3} {4}
                where BD.iRevisionId = {0} AND BD.iBudgetDetailId = {1}

                Union All 
 
                select  iBudgetId, sPlanName, iValidFrom, iValidTo,  iType ScreenType, 
                max(AccountName) AccountName , max(ProductName) ProductName, max(fValue) fValue, max(fQuantity) fQuantity,
                max(ToAccountName) ToAccountName, max(ToProductName) ToProductName, max(iBudgetType) iBudgetType, max(LastUpdatedDate) LastUpdatedDate, 
                max(iReviseNo) Version, max(CreatedDate) CreatedDate, max(iStatus) iStatus, max(sRemarks) Narration, 
                max(Tag1Name) Tag1Name, max(ToTag1Name) ToTag1Name, max(Tag2Name) Tag2Name, max(ToTag2Name) ToTag2Name, 
                max(Tag3Name) Tag3Name, max(ToTag3Name) ToTag3Name 
                from
                (	
                    select B.iBudgetId, B.sPlanName, CONVERT(varchar, dbo.IntToDate(B.iValidFrom), 103)  iValidFrom, CONVERT(varchar, dbo.IntToDate(B.iValidTo), 103) iValidTo, 
                        a.iType, Account.sName AccountName , Product.sName ProductName, CBD.iBudgetType, '' LastUpdatedDate,
                    BD.fValue, BD.fQuantity , '' ToAccountName ,'' ToProductName, a.iReviseNo, CONVERT(varchar, dbo.IntToDate(a.iCreatedDate), 103) CreatedDate,
                    BD.iStatus, BD.sRemarks {5} {6} {7} 
                    from mCore_ReviseBudget_Details BD with (readuncommitted)
                    Join mCore_ReviseBudget a with (readuncommitted) On a.iReviseId = BD.iReviseId
                    Join mCore_ConfirmedBudget_Details CBD with (readuncommitted) on CBD.iBudgetConfirmId = BD.iBudgetConfirmId
                    Join mCore_Budget_Revisions BR with (readuncommitted) on CBD.iRevisionId = BR.iRevisionId
                    Join mCore_Budget B with (readuncommitted) on B.iBudgetId = BR.iBudgetId
                    Join mCore_Account Account on Account.iMasterId = BD.iAccountId 
                    Join mCore_Product Product on Product.iMasterId = BD.iProductId {2} {3} {4}
                    where BD.iReviseId = {0} AND BD.iReviseDetailId = {1}
                
                    Union all

                    select B.iBudgetId, B.sPlanName, CONVERT(varchar, dbo.IntToDate(B.iValidFrom), 103)  iValidFrom, CONVERT(varchar, dbo.IntToDate(B.iValidTo), 103) iValidTo, a.iType
                        , '' AccountName , '' ProductName,  CBD.iBudgetType, '' LastUpdatedDate, BD.fValue, BD.fQuantity , 
                        Account.sName ToAccountName ,Product.sName ToProductName, a.iReviseNo, 
                        CONVERT(varchar, dbo.IntToDate(a.iCreatedDate), 103) CreatedDate, BD.iStatus, BD.sRemarks {8} 
                    from mCore_ReviseBudget_Details BD with (readuncommitted)
                    Join mCore_ReviseBudget a with (readuncommitted) On a.iReviseId = BD.iReviseId
                    Join mCore_ConfirmedBudget_Details CBD with (readuncommitted) on CBD.iBudgetConfirmId = BD.iMainBudgetConfirmId
                    Join mCore_Budget_Revisions BR with (readuncommitted) on CBD.iRevisionId = BR.iRevisionId
                    Join mCore_Budget B with (readuncommitted) on B.iBudgetId = BR.iBudgetId
                    Join mCore_Account Account on Account.iMasterId = BD.iAccountId 
                    Join mCore_Product Product on Product.iMasterId = BD.iProductId {2} {3} {4}
                    where BD.iReviseId = {0} AND BD.iReviseDetailId - 1 = {1}
                ) B
                group by iBudgetId, sPlanName, iType, iValidFrom, iValidTo
", objBudgetAuth.RevisonReviseId, objBudgetAuth.DetailId, sTag1Join, sTag2Join, sTag3Join, sSelTag1Name, sSelTag2Name, sSelTag3Name, sFocusTagUnion);
                // Placeholders 0 and 1 take the revision or revise id and the detail id.
                // Placeholders 2 to 4 take the tag joins, 5 to 7 the source select fragments, and
                // 8 the target fragment.
                dRetReader = m_objDB.ExecuteReader(CommandType.Text, strQuery);
                // One list per output column. Rows are appended in reader order, and each list
                // later becomes the Values array of one template field, so a value's index matches
                // its row.
                List<object> iBudgetId = new List<object>();
                List<object> strPlanName = new List<object>();
                List<object> iValidFrom = new List<object>();
                List<object> iValidTo = new List<object>();
                List<object> screenType = new List<object>();
                List<object> accountName = new List<object>();
                List<object> productName = new List<object>();
                List<object> tag1Name = new List<object>();
                List<object> tag2Name = new List<object>();
                List<object> tag3Name = new List<object>();
                List<object> fValue = new List<object>();
                List<object> fQuantity = new List<object>();
                List<object> toAccountName1 = new List<object>();
                List<object> toProductName1 = new List<object>();
                List<object> toTag1Name1 = new List<object>();
                List<object> toTag2Name1 = new List<object>();
                List<object> toTag3Name1 = new List<object>();
                List<object> iBudgetType = new List<object>();
                List<object> LastUpdatedDate = new List<object>();
                List<object> Version = new List<object>();
                List<object> CreatedDate = new List<object>();
                List<object> iStatus = new List<object>();
                List<object> Narration = new List<object>();
                // Typically one row comes from the Define Budget leg and one per revise group, but
                // every returned row is read.
                while (dRetReader.Read())
                {
                    // Convert.ToInt32 throws on DBNull. Any such failure in this loop ends in the
                    // catch block with iErrorNo set to -1.
                    iBudgetId.Add(Convert.ToInt32(dRetReader["iBudgetId"]));
                    strPlanName.Add(dRetReader["sPlanName"].ToString());
                    iValidFrom.Add(Convert.ToString(dRetReader["iValidFrom"]));
                    iValidTo.Add(Convert.ToString(dRetReader["iValidTo"]));
                    // Type codes 0 to 3 map to labels. The Define Budget leg always yields 3,
                    // while revise rows carry the revise header's iType.
                    if (Convert.ToInt32(dRetReader["ScreenType"]) == 0)
                    {
                        screenType.Add("Append Budget");
                    }
                    else if (Convert.ToInt32(dRetReader["ScreenType"]) == 1)
                    {
                        screenType.Add("Add/Reduce Budget");
                    }
                    else if (Convert.ToInt32(dRetReader["ScreenType"]) == 2)
                    {
                        screenType.Add("Transfer Budget");
                    }
                    else if (Convert.ToInt32(dRetReader["ScreenType"]) == 3)
                    {
                        screenType.Add("Define Budget");
                    }

                    // Convert.ToString turns a DBNull name into an empty string, so missing names
                    // show as blanks, not errors.
                    accountName.Add(Convert.ToString(dRetReader["AccountName"]));
                    productName.Add(Convert.ToString(dRetReader["ProductName"]));
                    tag1Name.Add(Convert.ToString(dRetReader["Tag1Name"]));
                    tag2Name.Add(Convert.ToString(dRetReader["Tag2Name"]));
                    tag3Name.Add(Convert.ToString(dRetReader["Tag3Name"]));
                    // Math.Round on a decimal uses round-half-to-even. With 2 places, 12.345
                    // becomes 12.34 and 12.355 becomes 12.36.
                    fValue.Add(Math.Round(Convert.ToDecimal(dRetReader["fValue"]), iValueDecimalPlaces)); 
                    // Quantities round to their own precision. With 0 places, 2.5 becomes 2 and
                    // 3.5 becomes 4.
                    fQuantity.Add(Math.Round(Convert.ToDecimal(dRetReader["fQuantity"]), iQuantDecimalPlaces));
					
                   
                    // Target-side names are filled only by the target leg of revise rows. For the
                    // Define Budget row they are always empty strings.
                    toAccountName1.Add(Convert.ToString(dRetReader["ToAccountName"]));
                    toProductName1.Add(Convert.ToString(dRetReader["ToProductName"]));
                    toTag1Name1.Add(Convert.ToString(dRetReader["ToTag1Name"]));
                    toTag2Name1.Add(Convert.ToString(dRetReader["ToTag2Name"]));
                    toTag3Name1.Add(Convert.ToString(dRetReader["ToTag3Name"]));

                    // Codes 0 to 2 map to BudgetType values.
                    if (Convert.ToInt32(dRetReader["iBudgetType"]) == 0)
                    {
                        iBudgetType.Add(BudgetType.Actual);
                    }
                    else if (Convert.ToInt32(dRetReader["iBudgetType"]) == 1)
                    {
                        iBudgetType.Add(BudgetType.Balance);
                    }
                    else if (Convert.ToInt32(dRetReader["iBudgetType"]) == 2)
                    {
                        iBudgetType.Add(BudgetType.TotalBudget);
                    }

                    // Empty for revise rows, whose legs select '' for LastUpdatedDate. Only the
                    // Define Budget row carries the revision date.
                    LastUpdatedDate.Add(Convert.ToString(dRetReader["LastUpdatedDate"]));
                    // For the Define Budget row this is the revision's sRevisionNo. For revise
                    // rows it is the max of iReviseNo in the group.
                    Version.Add(Convert.ToString(dRetReader["Version"]));
                    // Already formatted in SQL with style 103, so it arrives as a day/month/year
                    // string.
                    CreatedDate.Add(Convert.ToString(dRetReader["CreatedDate"]));

                    // Codes 0 to 2 map to the labels Pending, Authorized and Rejected.
                    if (Convert.ToInt32(dRetReader["iStatus"]) == 0)
                    {
                        iStatus.Add("Pending");
                    }
                    else if (Convert.ToInt32(dRetReader["iStatus"]) == 1)
                    {
                        iStatus.Add("Authorized");
                    }
                    else if (Convert.ToInt32(dRetReader["iStatus"]) == 2)
                    {
                        iStatus.Add("Rejected");
                    }
                    // Revise rows take the max of the detail remarks across the source and target
                    // rows of the group.
                    Narration.Add(Convert.ToString(dRetReader["Narration"]));                  

                    
                }
                //Template Fields
                List<TemplateFields> templateFields = new List<TemplateFields>();               
                               
                //Fields
                templateFields.Add(new TemplateFields { Name = "Budget Plan", Values = strPlanName.ToArray() });
                // Valid dates were formatted in SQL with style 103 and are passed through as text.
                templateFields.Add(new TemplateFields { Name = "Valid From", Values = iValidFrom.ToArray() });
                templateFields.Add(new TemplateFields { Name = "Valid To", Values = iValidTo.ToArray() });
                templateFields.Add(new TemplateFields { Name = "Screen Type", Values = screenType.ToArray() });
                templateFields.Add(new TemplateFields { Name = "Account Name", Values = accountName.ToArray() });
                templateFields.Add(new TemplateFields { Name = "Product Name", Values = productName.ToArray() });
                // Named by the tag's master name. When the tag is not configured, the name is an
                // empty string and the values are blanks.
                templateFields.Add(new TemplateFields { Name = sTag1Type, Values = tag1Name.ToArray() });
                templateFields.Add(new TemplateFields { Name = sTag2Type, Values = tag2Name.ToArray() });
                templateFields.Add(new TemplateFields { Name = sTag3Type, Values = tag3Name.ToArray() });

                // The rounded decimal values are passed through as they are, not converted to
                // strings.
                templateFields.Add(new TemplateFields { Name = "Budget Value", Values = fValue.ToArray() });
                templateFields.Add(new TemplateFields { Name = "Budget Quantity", Values = fQuantity.ToArray() });



                // The target-side fields mirror the source fields above, with "To" prefixed names.
                templateFields.Add(new TemplateFields { Name = "ToAccount Name", Values = toAccountName1.ToArray() });
                templateFields.Add(new TemplateFields { Name = "ToProduct Name", Values = toProductName1.ToArray() });
                // With tag 1 unset, this name is just "To".
                templateFields.Add(new TemplateFields { Name = "To" + sTag1Type, Values = toTag1Name1.ToArray() });
                templateFields.Add(new TemplateFields { Name = "To" + sTag2Type, Values = toTag2Name1.ToArray() });
                templateFields.Add(new TemplateFields { Name = "To" + sTag3Type, Values = toTag3Name1.ToArray() });

                // Holds BudgetType enum values, not text labels.
                templateFields.Add(new TemplateFields { Name = "Budget Type", Values = iBudgetType.ToArray() });
                templateFields.Add(new TemplateFields { Name = "Last Updated Date", Values = LastUpdatedDate.ToArray() });
                templateFields.Add(new TemplateFields { Name = "Version", Values = Version.ToArray() });
                templateFields.Add(new TemplateFields { Name = "Created Date", Values = CreatedDate.ToArray() });
                templateFields.Add(new TemplateFields { Name = "Status", Values = iStatus.ToArray() });
                templateFields.Add(new TemplateFields { Name = "Narration", Values = Narration.ToArray() });
               
                // All budget columns go into one group, in the order they were added above.
                HeaderGroup objHeaderGroup = new HeaderGroup() { GroupName = "Budget Fields", Fields = templateFields.ToArray() };
                objHeaders.Add(objHeaderGroup);
                
                    //company details
                    objHeaderGroup = GetCompanyData(iCompanyId);
                    // The company group is added only when GetCompanyData returns one.
                    if (objHeaderGroup != null)
                    {
                        objHeaders.Add(objHeaderGroup);
                    }

                //user details
                objHeaderGroup = GetUserData(iCompanyId, 1);
                // The user group is likewise optional and is added after the company group.
                if (objHeaderGroup != null)
                {
                    objHeaders.Add(objHeaderGroup);
                }
                // On success the ref error parameters are left as the caller passed them.
                return objHeaders;
            }
            catch (Exception ex)
            {
                //return error message and an empty value            
                iErrorNo = -1;
                // Only the exception message is passed back, and the -1 error number marks
                // failure.
                strErrorMsg = ex.Message;
                return objHeaders;
            }
            finally
            {
                // Disposes the reader on every path, including when ExecuteReader itself threw and
                // the reader is still null.
                if (dRetReader != null)
                {
                    dRetReader.Dispose();
                }
            }
        }
    }
}
