/*
 * Collects the fields of a budget revise request for display and works out summed budget values
 * for a filter. GetReviseBudgetFieldsData first reads preferences with scalar queries: the base
 * currency's decimals, the quantity decimals and the master types set for dimensions 4 to 6. From
 * those it builds join and column fragments for one revise-detail query. It turns each result
 * column into a parallel list, wraps the lists as named TemplateFields in a "Budget Fields" group,
 * and adds company and user groups when they exist. GetBudgetInfo returns one decimal, either from
 * a query chosen by the split type of matching confirmed lines or from GetBudgetDataset. Both
 * methods share the m_objDB field and report failures through ref parameters instead of throwing.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Data.Common;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Focus.CoreTransaction.DataStructs;
using Focus.Common.BL;
using Focus.Common.DataStructs;
using Focus.TranSettings.DataStructs;
using Focus.DatabaseFactory;
namespace Focus.CoreTransaction.BL
{
    public partial class Budget : IBudget
    {
        #region GetReviseBudgetFieldsData
        /// <summary>
        /// Returns the header groups for the revise request whose id is
        /// objBudgetAuth.RevisonReviseId. On an exception inside the try block, iErrorNo becomes -1
        /// and strErrorMsg takes the message. The returned list then holds only the groups added
        /// before the failure, so it is often empty.
        /// </summary>
        public List<HeaderGroup> GetReviseBudgetFieldsData(int iCompanyId, BudgetAuth objBudgetAuth, ref int iErrorNo, ref string strErrorMsg)
        {
            List<HeaderGroup> headerGroupList = new List<HeaderGroup>();
            // Starts at 0 for the opening UpdateLog call. The row id that call returns is kept so
            // the closing call in finally updates the same log entry instead of adding a new one.
            int iRowId = 0;

            // bAuditLog gates both the opening entry here and the closing entry in finally, so the
            // two calls always come as a pair.
            if (bAuditLog)
            {
                objUtilities = new Utilities();
                objSecurityLog = new SecurityLog();
                objSecurityLog.ActionId = LogActions.ViewRecord;
                objSecurityLog.ActionType = AuditActionType.Information;
                objSecurityLog.ModuleId = MenuTypes.Budget;
                // The record logged is the revise id, which is also the id the main query filters
                // on.
                objSecurityLog.RecordId = objBudgetAuth.RevisonReviseId;
                objSecurityLog.ScreenId = (Int32)TransactionScreen.ViewBudgetStatus;
                objSecurityLog.LogId = iLogId;
                objSecurityLog.Source = iActionSource;
                // objUtilities and objSecurityLog are created only in this branch, and the finally
                // block uses them only under the same bAuditLog test.
                iRowId = objUtilities.UpdateLog(objSecurityLog, iCompanyId, iRowId, m_objCalType);
            }

            String strQuery;
            Nullable<Boolean> bBudgetValue = null;
            Int32 iBudgetValue = 0;
            Int32 decimalValue = 0;
            Int32 quantityDecimalValue = 0;
            // Declared outside the try block so the finally block can dispose it whether or not
            // the query succeeded.
            IDataReader objReader = null;
            try
            {
                // An existing database object is reused for the preference lookups. One is created
                // only when none is set yet.
                if (m_objDB == null)
                {
                    m_objDB = DatabaseWrapper.GetDatabase(iCompanyId);
                }

                // Preferences are read from the table for the current year; a missing row makes
                // ExecuteScalar return null, which the conversions turn into false or 0.
                strQuery = string.Format("select iValue  from cCore_PreferenceVal_{0} where iCategory={1} and iFieldId={2}",
                                FConvert.GetYearId(iCompanyId), (int)(PreferenceCategories.Financials), (int)Financials.ShowBudget);

                bBudgetValue = Convert.ToBoolean(m_objDB.ExecuteScalar(CommandType.Text, strQuery));

                strQuery = string.Format("select iValue  from cCore_PreferenceVal_{0} where iCategory={1} and iFieldId={2}", FConvert.GetYearId(iCompanyId),
                                                         (int)PreferenceCategories.Financials, (int)Financials.BaseCurrency);
                // The BaseCurrency preference holds a currency id, which the next query uses to
                // look up that currency's number of decimals.
                iBudgetValue = System.Convert.ToInt32(m_objDB.ExecuteScalar(CommandType.Text, strQuery));

                strQuery = string.Format("select iNoOfDecimals from mCore_Currency where iCurrencyId = {0}", iBudgetValue);

                // Convert.ToInt32 of a null scalar gives 0. If the currency row is missing, values
                // are therefore rounded to whole numbers.
                decimalValue = Convert.ToInt32(m_objDB.ExecuteScalar(CommandType.Text, strQuery));

                strQuery = string.Format("select iValue  from cCore_PreferenceVal_{0} where iCategory={1} and iFieldId={2}",
                                                            FConvert.GetYearId(iCompanyId), (int)PreferenceCategories.Calendar, (int)Calendar.QtyDecimal);
                // This preference sets the rounding of quantities and of the quantity totals. A
                // missing row gives 0 decimals.
                quantityDecimalValue = Convert.ToInt32(m_objDB.ExecuteScalar(CommandType.Text, strQuery));

                // For each dimension the master name first holds a table name and later the
                // display name. The Join, Select and Blank strings are the SQL fragments fed into
                // the main query's format arguments.
                String strMasterNameDim4 = String.Empty;
                String strMasterNameDim5 = String.Empty;
                String strMasterNameDim6 = String.Empty;

                String strTableNameDim4Join = String.Empty;
                String strTableNameDim5Join = String.Empty;
                String strTableNameDim6Join = String.Empty;

                String strTableNameDim4Select = String.Empty;
                String strTableNameDim5Select = String.Empty;
                String strTableNameDim6Select = String.Empty;

                String strTableNameDim4Blank = String.Empty;
                String strTableNameDim5Blank = String.Empty;
                String strTableNameDim6Blank = String.Empty;

                Int32 iTag1Values = 0;
                Int32 iTag2Values = 0;
                Int32 iTag3Values = 0;

                //Getting Tagname for Dimesnion 4 (Tag1)
                strQuery = String.Format("select iValue from cCore_PreferenceVal_{0} where iCategory ={1} and iFieldId ={2};", FConvert.GetYearId(iCompanyId),
                                            Convert.ToInt32(PreferenceCategories.Todolists), Convert.ToInt32(Budgets.Dimension4));
                // A missing preference row converts to 0, which the test below treats as
                // "dimension not configured".
                iTag1Values = Convert.ToInt32(m_objDB.ExecuteScalar(CommandType.Text, strQuery));
                // A preference value of 0 or less means no Dimension 4 is configured: no join is
                // added, both Tag1 columns come back as empty strings, and the header name stays
                // String.Empty.
                if (iTag1Values > 0)
                {
                    // Builds the master table name by concatenating 'm', the module, '_' and the
                    // master name. For instance, module Core with master Branch gives
                    // mCore_Branch.
                    strQuery = String.Format("select 'm'+sModule + '_'+sMasterName from cCore_MasterDef where iMasterTypeId={0}", iTag1Values);
                    strMasterNameDim4 = Convert.ToString(m_objDB.ExecuteScalar(CommandType.Text, strQuery));
                    // An inner join, so a revision line whose Tag1 master is missing or has
                    // iStatus 5 is dropped from the result; the same holds for Tag2 and Tag3
                    // below.
                    strTableNameDim4Join = String.Format(" join {0} Tag1 on Tag1.iMasterId = BD.iTag1 and Tag1.iStatus<>5 ", strMasterNameDim4);
                    // The aliases Tag1Name and ToTag1Name must match the names the reader loop
                    // looks up, so any change here must be made there too.
                    strTableNameDim4Select = " , Tag1.sName Tag1Name ,  '' ToTag1Name";
                    strTableNameDim4Blank += " , '' Tag1Name ,  Tag1.sName ToTag1Name";

                    // Overwrites the table name built above with the bare master name, because
                    // from here on strMasterNameDim4 is only used as the display header for the
                    // Tag1 column.
                    strQuery = String.Format("Select sMasterName from cCore_MasterDef With (ReadUncommitted) where iMasterTypeId= {0}", iTag1Values);
                    strMasterNameDim4 = Convert.ToString(m_objDB.ExecuteScalar(CommandType.Text, strQuery));
                }
                else
                {
                    // Literal '' columns keep the Tag1Name and ToTag1Name aliases in the result,
                    // so the reader lookups by name still succeed without a join.
                    strTableNameDim4Select = " , '' Tag1Name, '' ToTag1Name ";
                    strTableNameDim4Blank += " , '' Tag1Name ,  '' ToTag1Name";
                }


                //Getting Tagname for Dimesnion 5 (Tag2)
                strQuery = String.Format("select iValue from cCore_PreferenceVal_{0} where iCategory ={1} and iFieldId ={2};", FConvert.GetYearId(iCompanyId),
                                            Convert.ToInt32(PreferenceCategories.Todolists), Convert.ToInt32(Budgets.Dimension5));
                // Same pattern as Dimension 4, for Tag2 joined on BD.iTag2.
                iTag2Values = Convert.ToInt32(m_objDB.ExecuteScalar(CommandType.Text, strQuery));
                if (iTag2Values > 0)
                {
                    strQuery = String.Format("select 'm'+sModule + '_'+sMasterName from cCore_MasterDef where iMasterTypeId={0}", iTag2Values);
                    strMasterNameDim5 = Convert.ToString(m_objDB.ExecuteScalar(CommandType.Text, strQuery));
                    // The alias Tag2 is fixed, so the select fragment below can name Tag2.sName.
                    strTableNameDim5Join = String.Format(" join {0} Tag2 on Tag2.iMasterId = BD.iTag2 and Tag2.iStatus<>5 ", strMasterNameDim5);
                    strTableNameDim5Select = " , Tag2.sName Tag2Name ,  '' ToTag2Name  ";

                    strTableNameDim5Blank += " , '' Tag2Name ,  Tag2.sName ToTag2Name";
                    strQuery = String.Format("Select sMasterName from cCore_MasterDef With (ReadUncommitted) where iMasterTypeId= {0}", iTag2Values);
                    strMasterNameDim5 = Convert.ToString(m_objDB.ExecuteScalar(CommandType.Text, strQuery));
                }
                else
                {
                    strTableNameDim5Select = " , '' Tag2Name, '' ToTag2Name ";
                    strTableNameDim5Blank += " , '' Tag2Name ,  '' ToTag2Name";
                }

                //Getting Tagname for Dimesnion 6 (Tag3)
                strQuery = String.Format("select iValue from cCore_PreferenceVal_{0} where iCategory ={1} and iFieldId ={2};", FConvert.GetYearId(iCompanyId),
                                            Convert.ToInt32(PreferenceCategories.Todolists), Convert.ToInt32(Budgets.Dimension6));
                // Same pattern again, for Tag3 joined on BD.iTag3.
                iTag3Values = Convert.ToInt32(m_objDB.ExecuteScalar(CommandType.Text, strQuery));
                if (iTag3Values > 0)
                {
                    strQuery = String.Format("select 'm'+sModule + '_'+sMasterName from cCore_MasterDef where iMasterTypeId={0}", iTag3Values);
                    strMasterNameDim6 = Convert.ToString(m_objDB.ExecuteScalar(CommandType.Text, strQuery));
                    // The alias Tag3 is fixed, so the select fragment below can name Tag3.sName.
                    strTableNameDim6Join = String.Format(" join {0} Tag3 on Tag3.iMasterId = BD.iTag3 and Tag3.iStatus<>5 ", strMasterNameDim6);
                    strTableNameDim6Select = "  ,Tag3.sName Tag3Name ,  '' ToTag3Name";
                    strTableNameDim6Blank += " , '' Tag3Name ,  Tag3.sName ToTag3Name";
                    strQuery = String.Format("Select sMasterName from cCore_MasterDef With (ReadUncommitted) where iMasterTypeId= {0}", iTag3Values);
                    strMasterNameDim6 = Convert.ToString(m_objDB.ExecuteScalar(CommandType.Text, strQuery));
                }
                else
                {
                    strTableNameDim6Select = " , '' Tag3Name, '' ToTag3Name ";
                    strTableNameDim6Blank += " , '' Tag3Name ,  '' ToTag3Name";
                }

                // Reassigns the database object unconditionally, even when one was already set
                // before the preference lookups above.
                m_objDB = DatabaseWrapper.GetDatabase(iCompanyId);
                // The connection is opened on the freshly obtained database object before the
                // reader query runs.
                m_objDB.CreateConnection();

                // The positional arguments {1} and {8}..{10} are supplied but never referenced in
                // the format string, so only the join clauses {2}..{4} and the "From" select
                // columns {5}..{7} reach the query; the "To" dimension columns therefore always
                // come from the Select strings, which set them to ''.
                strQuery = string.Format(@"	
                    select B.iBudgetId, B.sPlanName, B.iValidFrom , B.iValidTo, 
                        a.iType as ScreenType, Account.sName AccountName , Product.sName ProductName, CBD.iBudgetType, '' LastUpdatedDate,
                    BD.fValue, BD.fQuantity , '' ToAccountName ,'' ToProductName, a.iReviseNo as Version, a.iCreatedDate,
                    BD.iStatus, BD.sRemarks as Narration, a.iReviseNo,Users.sLoginName  {5} {6} {7} 
                    from mCore_ReviseBudget_Details BD with (readuncommitted)
                    Join mCore_ReviseBudget a with (readuncommitted) On a.iReviseId = BD.iReviseId
                    Join mCore_ConfirmedBudget_Details CBD with (readuncommitted) on CBD.iBudgetConfirmId = BD.iBudgetConfirmId
                    Join mCore_Budget_Revisions BR with (readuncommitted) on CBD.iRevisionId = BR.iRevisionId
                    Join mCore_Budget B with (readuncommitted) on B.iBudgetId = BR.iBudgetId
                    Join mSec_Users Users with (readuncommitted) on Users.iUserId = a.iCreatedby
                    Join mCore_Account Account on Account.iMasterId = BD.iAccountId 
                    Join mCore_Product Product on Product.iMasterId = BD.iProductId {2} {3} {4}
                    where BD.iReviseId = {0}                 
",
                     objBudgetAuth.RevisonReviseId, objBudgetAuth.DetailId, strTableNameDim4Join, strTableNameDim5Join, strTableNameDim6Join,
                     strTableNameDim4Select, strTableNameDim5Select, strTableNameDim6Select, strTableNameDim4Blank, strTableNameDim5Blank, strTableNameDim6Blank);

                // The reader yields one row per revise detail of the given revise id. It follows
                // the detail through its confirmed line, revision and budget to the creating user,
                // account and product. Because these are inner joins, a detail whose linked record
                // is missing yields no row.
                objReader = m_objDB.ExecuteReader(CommandType.Text, strQuery);
                // Each list becomes the Values array of one TemplateField. The lists work as the
                // columns of a table filled row by row, so index i in each list describes the same
                // detail row.
                List<object> ListAddBudgetValues = new List<object>();
                List<object> ListBudgetPlan = new List<object>();
                List<object> ListValidFrom = new List<object>();
                List<object> ListValidTo = new List<object>();
                List<object> ListScreenType = new List<object>();
                List<object> ListAccountName = new List<object>();
                List<object> ListProductName = new List<object>();
                List<object> ListTag1Name = new List<object>();
                List<object> ListTag2Name = new List<object>();
                List<object> ListTag3Name = new List<object>();
                List<object> ListBudgetValue = new List<object>();
                List<object> ListBudgetQuantity = new List<object>();
                List<object> ListToAccountName = new List<object>();
                List<object> ListToProductName = new List<object>();
                List<object> ListToTag1Name = new List<object>();
                List<object> ListToTag2Name = new List<object>();
                List<object> ListToTag3Name = new List<object>();
                List<object> ListBudgetType = new List<object>();
                List<object> ListUpdatedDate = new List<object>();
                List<object> ListVersion = new List<object>();
                List<object> ListCreatedDate = new List<object>();
                List<object> ListBudgetStatus = new List<object>();
                List<object> ListNarration = new List<object>();
                List<object> ListTotalValue = new List<object>();
                List<object> ListTotalQuantity = new List<object>();
                List<object> ListTotalValue1 = new List<object>();
                List<object> ListTotalQuantity1 = new List<object>();
                List<object> ListTotalValue2 = new List<object>();
                List<object> ListTotalQuantity2 = new List<object>();
                List<object> ListSendBy = new List<object>();
                List<object> ListrevisionNo = new List<object>();
                // The "1" sums collect positive amounts and the "2" sums collect negative ones.
                // They stay unrounded until the totals are added after the loop.
                Decimal TotalValue1 = 0;
                Decimal TotalQuantity1 = 0;
                Decimal TotalValue2 = 0;
                Decimal TotalQuantity2 = 0;
                Int32 iScreenType = 0;
                // Every List built here gains exactly one entry per row, with the exception of
                // ListScreenType, ListBudgetType and ListBudgetStatus, which gain nothing for
                // codes outside the handled range. Those three arrays can then be shorter than the
                // others and fall out of step with them.
                while (objReader.Read())
                {
                    ListAddBudgetValues.Add(Convert.ToInt32(objReader["iBudgetId"]));
                    ListBudgetPlan.Add(objReader["sPlanName"].ToString());
                    // Stored dates are integers that the Date type decodes in the current calendar
                    // type; the "-" separators are replaced with "/" for display.
                    Focus.Common.DataStructs.Date Date = new Date((int)Convert.ToInt64(objReader["iValidFrom"]), m_objCalType);
                    ListValidFrom.Add(Date.ToString().Replace("-", "/"));
                    Date = new Date((int)Convert.ToInt64(objReader["iValidTo"]), m_objCalType);
                    ListValidTo.Add(Date.ToString().Replace("-", "/"));
                    // Maps the revise type code to a label: 0 Append, 1 Add/Reduce, 2 Transfer, 3
                    // Define. Each branch reads and converts the column again.
                    if (Convert.ToInt32(objReader["ScreenType"]) == 0)
                    {
                        ListScreenType.Add("Append Budget");
                    }
                    else if (Convert.ToInt32(objReader["ScreenType"]) == 1)
                    {
                        ListScreenType.Add("Add/Reduce Budget");
                        // iScreenType keeps the value from the last row that was type 1 or 2;
                        // types 0 and 3 leave it unchanged. This means the totals layout below
                        // follows the last such row read, and falls back to the plain layout when
                        // there is none.
                        iScreenType = 1;
                    }
                    else if (Convert.ToInt32(objReader["ScreenType"]) == 2)
                    {
                        ListScreenType.Add("Transfer Budget");
                        iScreenType = 2;
                    }
                    else if (Convert.ToInt32(objReader["ScreenType"]) == 3)
                    {
                        ListScreenType.Add("Define Budget");
                    }
                    // Account and product names always come from the inner joins, so a row is
                    // present only when both masters exist.
                    ListAccountName.Add(Convert.ToString(objReader["AccountName"]));
                    ListProductName.Add(Convert.ToString(objReader["ProductName"]));
                    // These come from the Select fragments, so they are the master's sName when
                    // the dimension is configured and '' when it is not.
                    ListTag1Name.Add(Convert.ToString(objReader["Tag1Name"]));
                    ListTag2Name.Add(Convert.ToString(objReader["Tag2Name"]));
                    ListTag3Name.Add(Convert.ToString(objReader["Tag3Name"]));
                    // Rounded to the number of decimals of the base currency read above;
                    // quantities use the quantity decimal preference instead.
                    ListBudgetValue.Add(Math.Round(Convert.ToDecimal(objReader["fValue"]), decimalValue));
                    // Positive and negative values are summed separately. For instance, rows of
                    // 100, -40 and 25 give TotalValue1 = 125 and TotalValue2 = -40. Zero rows are
                    // counted in neither sum. The sums use the unrounded values and are rounded
                    // only once, at the end.
                    if (Convert.ToDecimal(objReader["fValue"]) > 0)
                    {
                        TotalValue1 = TotalValue1 + Convert.ToDecimal(objReader["fValue"]);
                    }
                    else if (Convert.ToDecimal(objReader["fValue"]) < 0)
                    {
                        TotalValue2 = TotalValue2 + Convert.ToDecimal(objReader["fValue"]);
                    }
                    // Rounded to the quantity decimals. With 3 decimals, 12.34567 becomes 12.346.
                    // Math.Round here uses banker's rounding, so 2.345 at 2 decimals gives 2.34.
                    ListBudgetQuantity.Add(Math.Round(Convert.ToDecimal(objReader["fQuantity"]), quantityDecimalValue));
                    // Quantities are split by sign in the same way as values, and zero quantities
                    // add to neither sum.
                    if (Convert.ToDecimal(objReader["fQuantity"]) > 0)
                    {
                        TotalQuantity1 = TotalQuantity1 + Convert.ToDecimal(objReader["fQuantity"]);
                    }
                    else if (Convert.ToDecimal(objReader["fQuantity"]) < 0)
                    {
                        TotalQuantity2 = TotalQuantity2 + Convert.ToDecimal(objReader["fQuantity"]);
                    }
                    // The query selects ToAccountName and ToProductName as the literal '', so
                    // these entries are empty strings on every row.
                    ListToAccountName.Add(Convert.ToString(objReader["ToAccountName"]));
                    ListToProductName.Add(Convert.ToString(objReader["ToProductName"]));
                    ListToTag1Name.Add(Convert.ToString(objReader["ToTag1Name"]));
                    ListToTag2Name.Add(Convert.ToString(objReader["ToTag2Name"]));
                    ListToTag3Name.Add(Convert.ToString(objReader["ToTag3Name"]));
                    // Maps the confirmed line's budget type: 0 Free, 1 BudgetItem, 2 Limit. Unlike
                    // the screen type and status, the enum value is stored rather than a text
                    // label.
                    if (Convert.ToInt32(objReader["iBudgetType"]) == 0)
                    {
                        ListBudgetType.Add(BudgetType.Free);
                    }
                    else if (Convert.ToInt32(objReader["iBudgetType"]) == 1)
                    {
                        ListBudgetType.Add(BudgetType.BudgetItem);
                    }
                    else if (Convert.ToInt32(objReader["iBudgetType"]) == 2)
                    {
                        ListBudgetType.Add(BudgetType.Limit);
                    }
                    // LastUpdatedDate is the literal '' in the query, so this list holds only
                    // empty strings.
                    ListUpdatedDate.Add(Convert.ToString(objReader["LastUpdatedDate"]));
                    // Version and iReviseNo both come from a.iReviseNo, so the "Version" and
                    // "Revision No" fields show the same value.
                    ListVersion.Add(Convert.ToString(objReader["Version"]));
                    // The creation date of the revise header is decoded in the same way as the
                    // validity dates.
                    Date = new Date((int)Convert.ToInt64(objReader["iCreatedDate"]), m_objCalType);
                    ListCreatedDate.Add(Date.ToString().Replace("-", "/"));
                    // Maps the detail line's own status: 0 Pending, 1 Authorized, 2 Rejected.
                    if (Convert.ToInt32(objReader["iStatus"]) == 0)
                    {
                        ListBudgetStatus.Add("Pending");
                    }
                    else if (Convert.ToInt32(objReader["iStatus"]) == 1)
                    {
                        ListBudgetStatus.Add("Authorized");
                    }
                    else if (Convert.ToInt32(objReader["iStatus"]) == 2)
                    {
                        ListBudgetStatus.Add("Rejected");
                    }
                    ListNarration.Add(Convert.ToString(objReader["Narration"]));
                    // The login name of the user who created the revise, taken from the join on
                    // a.iCreatedby.
                    ListSendBy.Add(Convert.ToString(objReader["sLoginName"]));
                    ListrevisionNo.Add(Convert.ToString(objReader["iReviseNo"]));
                }
                // A decimal zero gives the placeholder totals the same type as the real totals.
                // Math.Round of 0 at any number of decimals stays 0.
                Decimal Zero = 0;

                // A Transfer (2) shows only the positive sum as Total Value, presumably the amount
                // moved. An Add/Reduce (1) splits the figures into add and reduce totals and
                // zeroes Total Value. Every other type follows the Transfer layout. Each total
                // list always receives exactly one entry.
                if (iScreenType == 2)
                {
                    // For instance, a transfer with rows +500 and -500 gives Total Value 500 and
                    // Total Quantity from the positive quantities, while every add and reduce
                    // total is 0.
                    ListTotalValue.Add(Math.Round(TotalValue1, decimalValue));
                    ListTotalQuantity.Add(Math.Round(TotalQuantity1, quantityDecimalValue));
                    ListTotalValue1.Add(Math.Round(Zero, decimalValue));
                    ListTotalQuantity1.Add(Math.Round(Zero, quantityDecimalValue));
                    ListTotalValue2.Add(Math.Round(Zero, decimalValue));
                    ListTotalQuantity2.Add(Math.Round(Zero, quantityDecimalValue));
                }
                else if (iScreenType == 1)
                {
                    // For instance, rows of 300 and -120 give TotalAdd Value 300 and TotalReduce
                    // Value -120, keeping the minus sign, while Total Value is 0.
                    ListTotalValue1.Add(Math.Round(TotalValue1, decimalValue));
                    ListTotalQuantity1.Add(Math.Round(TotalQuantity1, quantityDecimalValue));
                    ListTotalValue2.Add(Math.Round(TotalValue2, decimalValue));
                    ListTotalQuantity2.Add(Math.Round(TotalQuantity2, quantityDecimalValue));
                    ListTotalValue.Add(Math.Round(Zero, decimalValue));
                    ListTotalQuantity.Add(Math.Round(Zero, quantityDecimalValue));
                }
                else
                {
                    // Also covers an empty result. With no rows read, every sum is still 0 and all
                    // six totals are 0.
                    ListTotalValue.Add(Math.Round(TotalValue1, decimalValue));
                    ListTotalQuantity.Add(Math.Round(TotalQuantity1, quantityDecimalValue));
                    ListTotalValue1.Add(Math.Round(Zero, decimalValue));
                    ListTotalQuantity1.Add(Math.Round(Zero, quantityDecimalValue));
                    ListTotalValue2.Add(Math.Round(Zero, decimalValue));
                    ListTotalQuantity2.Add(Math.Round(Zero, quantityDecimalValue));
                }

                // The order of the Add calls below sets the order of Fields in the returned group.
                // Row fields carry one value per row; the six total fields carry one value each.
                List<TemplateFields> individualHeaderFields = new List<TemplateFields>();
                individualHeaderFields.Add(new TemplateFields() { Name = "Budget Plan", Values = ListBudgetPlan.ToArray() });
                individualHeaderFields.Add(new TemplateFields() { Name = "Valid From", Values = ListValidFrom.ToArray() });
                individualHeaderFields.Add(new TemplateFields() { Name = "Valid To", Values = ListValidTo.ToArray() });
                individualHeaderFields.Add(new TemplateFields() { Name = "Screen Type", Values = ListScreenType.ToArray() });
                individualHeaderFields.Add(new TemplateFields() { Name = "Account Name", Values = ListAccountName.ToArray() });
                individualHeaderFields.Add(new TemplateFields() { Name = "Product Name", Values = ListProductName.ToArray() });
                // The dimension header names come from the master definitions; when a dimension is
                // not configured, the name is String.Empty and its values are all empty strings.
                individualHeaderFields.Add(new TemplateFields() { Name = strMasterNameDim4, Values = ListTag1Name.ToArray() });
                individualHeaderFields.Add(new TemplateFields() { Name = strMasterNameDim5, Values = ListTag2Name.ToArray() });
                individualHeaderFields.Add(new TemplateFields() { Name = strMasterNameDim6, Values = ListTag3Name.ToArray() });
                individualHeaderFields.Add(new TemplateFields() { Name = "Budget Value", Values = ListBudgetValue.ToArray() });
                individualHeaderFields.Add(new TemplateFields() { Name = "Budget Quantity", Values = ListBudgetQuantity.ToArray() });
                individualHeaderFields.Add(new TemplateFields() { Name = "ToAccount Name", Values = ListToAccountName.ToArray() });
                individualHeaderFields.Add(new TemplateFields() { Name = "ToProduct Name", Values = ListToProductName.ToArray() });
                // The "To" prefix joins directly to the master name. When a dimension is not
                // configured, the header is just "To".
                individualHeaderFields.Add(new TemplateFields() { Name = "To" + strMasterNameDim4, Values = ListToTag1Name.ToArray() });
                individualHeaderFields.Add(new TemplateFields() { Name = "To" + strMasterNameDim5, Values = ListToTag2Name.ToArray() });
                individualHeaderFields.Add(new TemplateFields() { Name = "To" + strMasterNameDim6, Values = ListToTag3Name.ToArray() });
                individualHeaderFields.Add(new TemplateFields() { Name = "Budget Type", Values = ListBudgetType.ToArray() });
                individualHeaderFields.Add(new TemplateFields() { Name = "Last Updated Date", Values = ListUpdatedDate.ToArray() });
                individualHeaderFields.Add(new TemplateFields() { Name = "Version", Values = ListVersion.ToArray() });
                individualHeaderFields.Add(new TemplateFields() { Name = "Created Date", Values = ListCreatedDate.ToArray() });
                individualHeaderFields.Add(new TemplateFields() { Name = "Status", Values = ListBudgetStatus.ToArray() });
                individualHeaderFields.Add(new TemplateFields() { Name = "Narration", Values = ListNarration.ToArray() });
                // These six fields always hold exactly one value, the rounded totals chosen above.
                individualHeaderFields.Add(new TemplateFields() { Name = "Total Value", Values = ListTotalValue.ToArray() });
                individualHeaderFields.Add(new TemplateFields() { Name = "Total Quantity", Values = ListTotalQuantity.ToArray() });
                individualHeaderFields.Add(new TemplateFields() { Name = "TotalAdd Value", Values = ListTotalValue1.ToArray() });
                individualHeaderFields.Add(new TemplateFields() { Name = "TotalAdd Quantity", Values = ListTotalQuantity1.ToArray() });
                individualHeaderFields.Add(new TemplateFields() { Name = "TotalReduce Value", Values = ListTotalValue2.ToArray() });
                individualHeaderFields.Add(new TemplateFields() { Name = "TotalReduce Quantity", Values = ListTotalQuantity2.ToArray() });
                individualHeaderFields.Add(new TemplateFields() { Name = "Request sent By", Values = ListSendBy.ToArray() });
                individualHeaderFields.Add(new TemplateFields() { Name = "Revision No", Values = ListrevisionNo.ToArray() });
                // This group is built and added first, so it is always element 0 of the list when
                // the method succeeds.
                HeaderGroup individualHeadergroup = new HeaderGroup()
                {
                    GroupName = "Budget Fields",
                    Fields = individualHeaderFields.ToArray()
                };

                // The group is added only after all fields are built, so a failure inside the loop
                // leaves the list empty.
                headerGroupList.Add(individualHeadergroup);

                // The company and user groups are appended only when available, so a caller must
                // not assume that the list always holds three groups.
                individualHeadergroup = this.GetCompanyData(iCompanyId);
                if (individualHeadergroup != null)
                {
                    headerGroupList.Add(individualHeadergroup);
                }


                // Requests the data for the current user by passing the LogUsers.CurrentUser code.
                individualHeadergroup = this.GetUserData(iCompanyId, (int)LogUsers.CurrentUser);
                if (individualHeadergroup != null)
                {
                    headerGroupList.Add(individualHeadergroup);
                }
            }
            catch (Exception ex)
            {
                // Failures are reported only through the ref parameters. The caller must check
                // iErrorNo, because the method still returns normally.
                iErrorNo = -1;
                strErrorMsg = ex.Message;
            }
            finally
            {
                if (objReader != null)
                {
                    // Disposing the reader here releases it on both the success and the exception
                    // paths.
                    objReader.Dispose();
                }
                // Runs on the success and failure paths alike and records Success either way,
                // updating the log row whose id was returned by the first UpdateLog call.
                if (bAuditLog)
                {
                    objSecurityLog.ActionType = AuditActionType.Success;
                    objSecurityLog.Result = -1;
                    iRowId = objUtilities.UpdateLog(objSecurityLog, iCompanyId, iRowId, m_objCalType);
                }
            }
            // Returns the groups built so far. That is up to three groups on success, and fewer
            // when a group is unavailable or an exception stopped the build.
            return headerGroupList;


        }
        #endregion

        #region GetBudgetInfo

        /// <summary>
        /// Returns the summed budget value that matches the filter, or 0 when nothing matches or an
        /// error occurs; in the error case the message is put in strErrorMsg. When bFromReport is
        /// false, the query text comes from GetBudgetDataset, and m_objDB must already be set.
        /// </summary>
        public decimal GetBudgetInfo(BudgetFilter objBudgetFilter, DataSetType iDataSetType, ref string strErrorMsg, Int32 iCompanyId, Boolean bFromReport = false)
        {
            // Holds the SQL text that is finally executed. In the report path it is first the
            // split-type query and is then replaced by the matching sum query.
            string Condition = "";
            decimal value = 0;
            IDataReader idaReader = null;
            // Built from Condition so a timeout can be set on it before execution.
            DbCommand cmd = null;

            try
            {

                // Report calls build the query here from the filter. Other calls take the query
                // text from GetBudgetDataset.
                if (bFromReport)
                {
                    // Only this path creates the database object when it is missing.
                    if (m_objDB == null)
                    {
                        m_objDB = DatabaseWrapper.GetDatabase(iCompanyId);
                    }

                    // Reads the split type of one matching confirmed line, taken from the latest
                    // revision of each active budget. When there is no match, the result is null,
                    // which converts to 0, so the plain yearly sum is used.
                    Condition = string.Format(@" select Top 1 c.iSplitType from mCore_Budget a with (readuncommitted) Join 
                                                    (Select Max(iRevisionId) iRevisionId,iBudgetid From mCore_Budget_Revisions with (readuncommitted)
														   group by iBudgetid) b on b.iBudgetId =a.iBudgetId join 
                                                    mCore_ConfirmedBudget_Details c with (readuncommitted) on c.iRevisionId =b.iRevisionId
                                                Where (({6} between a.iValidFrom and a.iValidTo) Or ({0} between a.iValidFrom and a.iValidTo)) and bActive = 1 and c.iAccountId = {1} and
                                                        c.iTag1 = {2} and c.iTag2 = {3} and c.iTag3 ={4} and iProductId in ({5},0)", objBudgetFilter.EndDate, objBudgetFilter.AccountId, objBudgetFilter.Tag1,
                                                        objBudgetFilter.Tag2, objBudgetFilter.Tag3, objBudgetFilter.ProductId, objBudgetFilter.StartDate);

                    // A budget matches when the filter's start or end date lies within its
                    // validity. With filter 10 to 20, a budget valid 15 to 30 matches through the
                    // end date, while one valid 12 to 18 lies inside both dates and matches
                    // neither test. iProductId in (ProductId, 0) also takes lines stored with
                    // product 0.
                    Int32 iSplitType = Convert.ToInt32(m_objDB.ExecuteScalar(CommandType.Text, Condition));

                    // 0 sums the whole fValue of each confirmed line. 1 and 2 instead sum the
                    // quarterly or monthly rows whose iFromDate falls within the filter range. Any
                    // other split type leaves Condition holding the split-type query, whose column
                    // is not named Value.
                    if (iSplitType == 0)
                    {
                        // Sums the whole fValue of every matching confirmed line. IsNull turns an
                        // empty sum into 0, so the single row always carries a Value.
                        Condition = string.Format(@" select IsNull(sum(fValue),0) Value from mCore_Budget a with (readuncommitted) Join 
                                                    (Select Max(iRevisionId) iRevisionId,iBudgetid From mCore_Budget_Revisions with (readuncommitted)
														   group by iBudgetid) b on b.iBudgetId =a.iBudgetId join 
                                                    mCore_ConfirmedBudget_Details c with (readuncommitted) on c.iRevisionId =b.iRevisionId
                                                Where (({6} between a.iValidFrom and a.iValidTo) Or ({0} between a.iValidFrom and a.iValidTo)) and bActive = 1 and c.iAccountId = {1} and
                                                        c.iTag1 = {2} and c.iTag2 = {3} and c.iTag3 ={4} and iProductId in ({5},0)", objBudgetFilter.EndDate, objBudgetFilter.AccountId, objBudgetFilter.Tag1,
                                                        objBudgetFilter.Tag2, objBudgetFilter.Tag3, objBudgetFilter.ProductId, objBudgetFilter.StartDate);
                    }

                    else if (iSplitType == 1)
                    {
                        // Quarterly rows are selected by iFromDate lying between the filter's
                        // start and end dates, and this query has no test on the budget's validity
                        // range. For instance, a filter over one quarter sums only the quarter
                        // rows that begin inside it.
                        Condition = string.Format(@" select IsNull(sum(d.fValue),0) Value from mCore_Budget a with (readuncommitted) Join 
                                                    (Select Max(iRevisionId) iRevisionId,iBudgetid From mCore_Budget_Revisions with (readuncommitted)
														   group by iBudgetid) b on b.iBudgetId =a.iBudgetId join 
                                                    mCore_ConfirmedBudget_Details c with (readuncommitted) on c.iRevisionId =b.iRevisionId Join
                                                    mCore_Budget_Quarterly d with (readuncommitted) On d.iBudgetConfirmId = c.iBudgetConfirmId
                                                Where (iFromDate between {6} and {0}) and bActive = 1 and c.iAccountId = {1} and
                                                        c.iTag1 = {2} and c.iTag2 = {3} and c.iTag3 ={4} and iProductId in ({5},0)", objBudgetFilter.EndDate, objBudgetFilter.AccountId, objBudgetFilter.Tag1,
                                                        objBudgetFilter.Tag2, objBudgetFilter.Tag3, objBudgetFilter.ProductId, objBudgetFilter.StartDate);
                    }

                    else if (iSplitType == 2)
                    {
                        // Same as the quarterly case, but over monthly rows. A filter spanning two
                        // months sums the two month rows whose iFromDate falls inside it.
                        Condition = string.Format(@" select IsNull(sum(d.fValue),0) Value from mCore_Budget a with (readuncommitted) Join 
                                                    (Select Max(iRevisionId) iRevisionId,iBudgetid From mCore_Budget_Revisions with (readuncommitted)
														   group by iBudgetid) b on b.iBudgetId =a.iBudgetId join 
                                                    mCore_ConfirmedBudget_Details c with (readuncommitted) on c.iRevisionId =b.iRevisionId Join
                                                    mCore_Budget_Monthly d with (readuncommitted) On d.iBudgetConfirmId = c.iBudgetConfirmId
                                                Where (iFromDate between {6} and {0}) and bActive = 1 and c.iAccountId = {1} and
                                                        c.iTag1 = {2} and c.iTag2 = {3} and c.iTag3 ={4} and iProductId in ({5},0)", objBudgetFilter.EndDate, objBudgetFilter.AccountId, objBudgetFilter.Tag1,
                                                        objBudgetFilter.Tag2, objBudgetFilter.Tag3, objBudgetFilter.ProductId, objBudgetFilter.StartDate);
                    }
                }
                else
                {
                    // The text returned here must yield a column named Value, which the reader
                    // loop below looks up by name.
                    Condition = GetBudgetDataset(objBudgetFilter, iDataSetType, iCompanyId);
                }

                // When logging is enabled, the final query text is written to this file before it
                // runs.
                if (FConvert.ContainsLog())
                    FConvert.LogFile("BudgetInfoPanelQuery.txt", Condition);

                // The command runs on m_objDB as plain SQL text, whichever path built it.
                cmd = m_objDB.GetSqlStringCommand(Condition);
                // A timeout of 0 lets the command run with no time limit.
                cmd.CommandTimeout = 0;
                idaReader = m_objDB.ExecuteReader(cmd);

                // The query returns one aggregate row, so the loop keeps the last value read; an
                // empty result leaves value at 0.
                while (idaReader.Read())
                {
                    // The value is turned into a string and then parsed as a decimal. The parse
                    // uses the current culture's number format.
                    value = Convert.ToDecimal(idaReader["Value"].ToString());
                }
                // The reader is closed only on the success path; if an exception is raised, it is
                // left open.
                idaReader.Close();
                // Returns the last Value read, or 0 when the reader produced no rows.
                return value;

            }
            catch (Exception ex)
            {
                // A zero returned after a failure looks like a zero budget. Callers tell the two
                // apart only by checking strErrorMsg.
                strErrorMsg = ex.Message;
                return 0;
            }
        }
        #endregion

    }
}
