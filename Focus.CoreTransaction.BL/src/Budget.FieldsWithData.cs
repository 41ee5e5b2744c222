/*
 * Builds the data for a budget authorisation entry. It reads the company's decimal and tag
 * preferences, queries the matching budget and revise detail rows, and returns them as named field
 * groups for a printing template. GetBudgetFieldsWithData first reads preferences through the
 * current m_objDB. It then replaces m_objDB with a new company database before running the union
 * query, so later calls on this instance use that database. Each result column becomes one
 * TemplateFields whose Values array holds one entry per row; these go in a "Budget Fields"
 * HeaderGroup, followed by company and user groups. The instance fields bSummaryMail and strSeqNos
 * decide whether one detail id or a comma-separated list is matched, and GetSafeIdList reduces
 * that list to numeric ids before it enters the SQL.
 */
using System;
using System.Collections.Generic;
using Focus.CoreTransaction.DataStructs;

using System.Data;
using Microsoft.Practices.EnterpriseLibrary.Data;

using Focus.Common.DataStructs;
using Focus.Printing;
using Focus.DatabaseFactory;

namespace Focus.CoreTransaction.BL
{
    #region Budget
    public partial class Budget : IBudget
    {
        #region GetBudgetFieldsWithData
        /// <summary>
        /// The returned list puts the budget fields group first, then company and user groups when
        /// those lookups return non-null. iErrorNo and strErrorMsg are written only when something
        /// throws; on success they keep the values passed in, so callers should set them before the
        /// call.
        /// </summary>
        public List<HeaderGroup> GetBudgetFieldsWithData(int iCompanyId, BudgetAuth objBudgetAuth, ref int iErrorNo, ref string strErrorMsg)
        {
            // Created before the try so the catch block can still return it; groups are added only
            // near the end of the success path.
            List<HeaderGroup> hGroup = new List<HeaderGroup>();
            // Declared outside the try so the finally block can dispose it on every exit path; it
            // stays null if a failure happens before ExecuteReader.
            System.Data.IDataReader objReader = null;
            try
            {
                // AND fragments for the three query branches: strSeqWhere filters budget detail
                // ids, strSeqWhere1 filters revise detail ids, and strSeqWhere2 selects the revise
                // row whose id is one above the requested one.
                string strSeqWhere = string.Empty;
                string strSeqWhere1 = string.Empty;
                string strSeqWhere2 = string.Empty;

                string sSQL = "";
                bool bRoundOff = false;
                int iDecimals, iQtyDecimals;

                // Preferences live in a per-year table whose suffix comes from GetYearId for the
                // company, and each lookup reads one iValue by category and field id. A missing
                // row makes ExecuteScalar return null, which Convert.ToBoolean reads as false.
                sSQL = string.Format("select iValue  from cCore_PreferenceVal_{0} where iCategory={1} and iFieldId={2}", Convert.ToString(Focus.Common.DataStructs.FConvert.GetYearId(iCompanyId)), 4, 12);
                bRoundOff = Convert.ToBoolean(m_objDB.ExecuteScalar(CommandType.Text, sSQL));

                int iCurrency = 0;
                // This currency id is used only to look up that currency's decimal count. A
                // missing preference row yields null, which Convert.ToInt32 turns into 0.
                sSQL = string.Format("select iValue  from cCore_PreferenceVal_{0} where iCategory={1} and iFieldId={2}", Convert.ToString(Focus.Common.DataStructs.FConvert.GetYearId(iCompanyId)), 4, 10);
                iCurrency = Convert.ToInt32(m_objDB.ExecuteScalar(CommandType.Text, sSQL));
                // iDecimals and iQtyDecimals are later passed to Math.Round, which throws for
                // counts outside 0 to 28. A DBNull result here throws on conversion. Both failures
                // end in the catch block.
                sSQL = string.Format("select iNoOfDecimals from mCore_Currency where iCurrencyId = {0}", iCurrency);
                iDecimals = Convert.ToInt32(m_objDB.ExecuteScalar(CommandType.Text, sSQL));
                sSQL = string.Format("select iValue  from cCore_PreferenceVal_{0} where iCategory={1} and iFieldId={2}", Convert.ToString(Focus.Common.DataStructs.FConvert.GetYearId(iCompanyId)), 6, 0);
                iQtyDecimals = Convert.ToInt32(m_objDB.ExecuteScalar(CommandType.Text, sSQL));

                string sTag1Inner1 = "";
                string sTag1Select1 = "";
                string strTag1TableName = "";
                // Each tag block reads which master type is configured for its tag slot. A value
                // of 0, or no row at all, means the slot is unused and no join is added.
                sSQL = string.Format("select iValue from cCore_PreferenceVal_{0} where iCategory ={1} and iFieldId ={2};", Convert.ToString(Focus.Common.DataStructs.FConvert.GetYearId(iCompanyId)), Convert.ToInt32(Focus.TranSettings.DataStructs.PreferenceCategories.Accounts), Convert.ToInt32(Focus.TranSettings.DataStructs.Budgets.Tag1option));
                int iTag1 = Convert.ToInt32(m_objDB.ExecuteScalar(CommandType.Text, sSQL));
                // With a configured tag, the block adds an inner join on BD.iTag1 and a select of
                // the tag name. Detail rows whose tag id has no matching master row, or whose
                // master has iStatus 5, drop out of the result.
                if (iTag1 > 0)
                {
                    // The table name is assembled as 'm' + module + '_' + master name, so module X
                    // and master Y give mX_Y. It is pasted directly into the join text.
                    sSQL = string.Format("select 'm'+sModule + '_'+sMasterName from cCore_MasterDef where iMasterTypeId={0}", iTag1);
                    strTag1TableName = Convert.ToString(m_objDB.ExecuteScalar(CommandType.Text, sSQL));

                    sTag1Inner1 = string.Format(" join {0} Tag1 on Tag1.iMasterId = BD.iTag1 and Tag1.iStatus<>5 ", strTag1TableName);
                    sTag1Select1 = " , Tag1.sName Tag1Name ";
                    // strTag1TableName is then overwritten with the bare master name, which
                    // becomes the Tag1 field label in the template. When the slot is unused it
                    // stays an empty string.
                    sSQL = string.Format("Select sMasterName from cCore_MasterDef With (ReadUncommitted) where iMasterTypeId= {0}", iTag1);
                    strTag1TableName = Convert.ToString(m_objDB.ExecuteScalar(CommandType.Text, sSQL));
                }
                else
                {
                    // Without a join, the select still emits an empty Tag1Name column, so all
                    // three union branches and the reader see the same column set whether or not
                    // the tag is configured.
                    sTag1Select1 = " , '' Tag1Name  ";
                }

                // Same steps as the Tag1 block, applied to slot 2 and the column BD.iTag2.
                string sTag2Inner1 = "";
                string sTag2Select1 = "";
                string strTag2TableName = "";
                sSQL = string.Format("select iValue from cCore_PreferenceVal_{0} where iCategory ={1} and iFieldId ={2};", Convert.ToString(Focus.Common.DataStructs.FConvert.GetYearId(iCompanyId)), Convert.ToInt32(Focus.TranSettings.DataStructs.PreferenceCategories.Accounts), Convert.ToInt32(Focus.TranSettings.DataStructs.Budgets.Tag2option));
                int iTag2 = Convert.ToInt32(m_objDB.ExecuteScalar(CommandType.Text, sSQL));
                if (iTag2 > 0)
                {
                    sSQL = string.Format("select 'm'+sModule + '_'+sMasterName from cCore_MasterDef where iMasterTypeId={0}", iTag2);
                    strTag2TableName = Convert.ToString(m_objDB.ExecuteScalar(CommandType.Text, sSQL));

                    sTag2Inner1 = string.Format(" join {0} Tag2 on Tag2.iMasterId = BD.iTag2 and Tag2.iStatus<>5 ", strTag2TableName);
                    sTag2Select1 = " , Tag2.sName Tag2Name ";
                    sSQL = string.Format("Select sMasterName from cCore_MasterDef With (ReadUncommitted) where iMasterTypeId= {0}", iTag2);
                    strTag2TableName = Convert.ToString(m_objDB.ExecuteScalar(CommandType.Text, sSQL));
                }
                else
                {
                    sTag2Select1 = " , '' Tag2Name  ";
                }

                // Same steps as the Tag1 block, applied to slot 3 and the column BD.iTag3.
                string sTag3Inner = "";
                string sTag3Select = "";
                string strTag3TableName = "";
                sSQL = string.Format("select iValue from cCore_PreferenceVal_{0} where iCategory ={1} and iFieldId ={2};", Convert.ToString(Focus.Common.DataStructs.FConvert.GetYearId(iCompanyId)), Convert.ToInt32(Focus.TranSettings.DataStructs.PreferenceCategories.Accounts), Convert.ToInt32(Focus.TranSettings.DataStructs.Budgets.Tag3option));
                int iTag3 = Convert.ToInt32(m_objDB.ExecuteScalar(CommandType.Text, sSQL));
                if (iTag3 > 0)
                {
                    sSQL = string.Format("select 'm'+sModule + '_'+sMasterName from cCore_MasterDef where iMasterTypeId={0}", iTag3);
                    strTag3TableName = Convert.ToString(m_objDB.ExecuteScalar(CommandType.Text, sSQL));

                    sTag3Inner = string.Format(" join {0} Tag3 on Tag3.iMasterId = BD.iTag3 and Tag3.iStatus<>5 ", strTag3TableName);
                    sTag3Select = " , Tag3.sName Tag3Name";
                    sSQL = string.Format("Select sMasterName from cCore_MasterDef With (ReadUncommitted) where iMasterTypeId= {0}", iTag3);
                    strTag3TableName = Convert.ToString(m_objDB.ExecuteScalar(CommandType.Text, sSQL));

                }
                else
                {
                    sTag3Select = " , '' Tag3Name ";
                }

                // bSummaryMail picks the filter: false matches the single objBudgetAuth.DetailId,
                // and true matches every id in strSeqNos. For DetailId 40 the single case produces
                // BD.iBudgetDetailId = 40, BD.iReviseDetailId = 40 and BD.iReviseDetailId - 1 =
                // 40; the last of these picks revise row 41.
                if (!bSummaryMail)
                {
                    strSeqWhere = string.Format("AND BD.iBudgetDetailId = {0}", objBudgetAuth.DetailId);
                    strSeqWhere1 = string.Format("AND BD.iReviseDetailId = {0}", objBudgetAuth.DetailId);
                    strSeqWhere2 = string.Format("AND BD.iReviseDetailId - 1 = {0}", objBudgetAuth.DetailId);
                }
                else
                {
                    // strSeqNos goes through GetSafeIdList so only numeric ids reach the IN lists.
                    // If no id survives, each IN list is left empty.
                    string strSafeSeqNos = GetSafeIdList(strSeqNos);
                    strSeqWhere = string.Format("AND BD.iBudgetDetailId in ({0})", strSafeSeqNos);
                    strSeqWhere1 = string.Format("AND BD.iReviseDetailId in ({0})", strSafeSeqNos);
                    strSeqWhere2 = string.Format("AND BD.iReviseDetailId - 1 in ({0})", strSafeSeqNos);
                }


                // The preference and master lookups above run on the existing m_objDB. From here
                // on the field points to a fresh company database, which the detail query and
                // reader below use.
                m_objDB = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
                // The first branch reads the budget's own detail rows and labels them screen type
                // 3. The second reads revise rows whose iMainBudgetConfirmId is 0 and links them
                // to a confirmed row through their own iBudgetConfirmId. The third reads revise
                // rows linked through iMainBudgetConfirmId. The {9} detail filter applies to the
                // first branch and {8} to the second. The third takes the linked row saved right
                // after each requested row (detail id plus 1) through {10}. Column order and
                // aliases must match across all three branches for Union All.
                string sSqlStr = string.Format
                    (@"
                Select B.iBudgetId, B.sPlanName, CONVERT(varchar, dbo.IntToDate(B.iValidFrom), 103)  iValidFrom, CONVERT(varchar, dbo.IntToDate(B.iValidTo), 103) iValidTo, 
                3 ScreenType, Account.sName AccountName , Product.sName ProductName, 
                    BD.fValue, BD.fQuantity,BD.iBudgetType, CONVERT(varchar, dbo.IntToDate(BR.iDate), 103) LastUpdatedDate,
                    BR.sRevisionNo Version, CONVERT(varchar, dbo.IntToDate(BR.iCreatedDate), 103) CreatedDate,
                    BD.iStatus, BR.sRemarks Narration, BR.sRevisionNo iReviseNo ,Users.sLoginName {5} {6} {7} 
                from mCore_Budget_Details BD with (readuncommitted) 
                Join mCore_Budget_Revisions BR with (readuncommitted) on BD.iRevisionId = BR.iRevisionId
                Join mCore_Budget B with (readuncommitted) on B.iBudgetId = BR.iBudgetId
                Join mSec_Users Users with (readuncommitted) on Users.iUserId = BR.iCreatedby
                Join mCore_Account Account on Account.iMasterId = BD.iAccountId 
                Join mCore_Product Product on Product.iMasterId = BD.iProductId {2} {3} {4}
                where BD.iRevisionId = {0} {9}
                Union All  
                select B.iBudgetId, B.sPlanName, CONVERT(varchar, dbo.IntToDate(B.iValidFrom), 103)  iValidFrom, CONVERT(varchar, dbo.IntToDate(B.iValidTo), 103) iValidTo, 
                a.iType ScreenType, Account.sName AccountName , Product.sName ProductName, 
                BD.fValue, BD.fQuantity,CBD.iBudgetType, CONVERT(varchar, dbo.IntToDate(BR.iDate), 103) LastUpdatedDate,
                    BR.sRevisionNo Version, CONVERT(varchar, dbo.IntToDate(BR.iCreatedDate), 103) CreatedDate,
                    BD.iStatus, BR.sRemarks Narration, a.iReviseNo,Users.sLoginName  {5} {6} {7} 
                from mCore_ReviseBudget_Details BD with (readuncommitted)
                Join mCore_ReviseBudget a with (readuncommitted) On a.iReviseId = BD.iReviseId
                Join mCore_ConfirmedBudget_Details CBD with (readuncommitted) on CBD.iBudgetConfirmId = BD.iBudgetConfirmId and BD.iMainBudgetConfirmId =0
                Join mCore_Budget_Revisions BR with (readuncommitted) on CBD.iRevisionId = BR.iRevisionId
                Join mCore_Budget B with (readuncommitted) on B.iBudgetId = BR.iBudgetId
                Join mSec_Users Users with (readuncommitted) on Users.iUserId = a.iCreatedby
                Join mCore_Account Account on Account.iMasterId = BD.iAccountId 
                Join mCore_Product Product on Product.iMasterId = BD.iProductId {2} {3} {4}
                where BD.iReviseId = {0} {8}
                Union All
                select B.iBudgetId, B.sPlanName, CONVERT(varchar, dbo.IntToDate(B.iValidFrom), 103)  iValidFrom, CONVERT(varchar, dbo.IntToDate(B.iValidTo), 103) iValidTo, 
                a.iType ScreenType, Account.sName AccountName , Product.sName ProductName,
                BD.fValue, BD.fQuantity,CBD.iBudgetType, CONVERT(varchar, dbo.IntToDate(BR.iDate), 103) LastUpdatedDate,
                    BR.sRevisionNo Version, CONVERT(varchar, dbo.IntToDate(BR.iCreatedDate), 103) CreatedDate,
                    BD.iStatus, BR.sRemarks Narration, a.iReviseNo,Users.sLoginName {5} {6} {7}  
                from mCore_ReviseBudget_Details BD with (readuncommitted)
                Join mCore_ReviseBudget a with (readuncommitted) On a.iReviseId = BD.iReviseId
                Join mCore_ConfirmedBudget_Details CBD with (readuncommitted) on CBD.iBudgetConfirmId = BD.iMainBudgetConfirmId
                Join mCore_Budget_Revisions BR with (readuncommitted) on CBD.iRevisionId = BR.iRevisionId
                Join mCore_Budget B with (readuncommitted) on B.iBudgetId = BR.iBudgetId
                Join mSec_Users Users with (readuncommitted) on Users.iUserId = a.iCreatedby
                Join mCore_Account Account on Account.iMasterId = BD.iAccountId 
                Join mCore_Product Product on Product.iMasterId = BD.iProductId {2} {3} {4}
                where BD.iReviseId = {0} {10}"
                , objBudgetAuth.RevisonReviseId, objBudgetAuth.DetailId, sTag1Inner1, sTag2Inner1, sTag3Inner, sTag1Select1, sTag2Select1, sTag3Select, strSeqWhere1, strSeqWhere, strSeqWhere2);

                // The reader runs on the newly assigned m_objDB. The query has no ORDER BY, so the
                // row order within and across branches is whatever the database returns.
                objReader = m_objDB.ExecuteReader(CommandType.Text, sSqlStr);

                // Parallel lists, one per output column, each extended once per reader row, so
                // index i across the lists normally describes row i.
                List<object> BudgetId = new List<object>();
                List<object> PlanName = new List<object>();
                List<object> ValidFrom = new List<object>();
                List<object> ValidTo = new List<object>();
                List<object> ScreenType = new List<object>();
                List<object> AccName = new List<object>();
                List<object> ProName = new List<object>();
                List<object> Tag1Name = new List<object>();
                List<object> Tag2Name = new List<object>();
                List<object> Tag3Name = new List<object>();
                List<object> InValue = new List<object>();
                List<object> InQty = new List<object>();
                List<object> InType = new List<object>();
                List<object> LastUpdatedDate = new List<object>();

                List<object> REVersionNo = new List<object>();
                List<object> RECreatedDate = new List<object>();
                List<object> REStatus = new List<object>();
                List<object> Narration = new List<object>();
                List<object> ForwardedBy = new List<object>();
                List<object> ReviseNo = new List<object>();



                // Each iteration converts one row. A DBNull in a numeric column makes
                // Convert.ToInt32 or Convert.ToDecimal throw, which ends the loop in the catch
                // block.
                while (objReader.Read())
                {
                    BudgetId.Add(Convert.ToInt32(objReader["iBudgetId"]));
                    PlanName.Add(objReader["sPlanName"].ToString());
                    ValidFrom.Add(Convert.ToString(objReader["iValidFrom"]));
                    ValidTo.Add(Convert.ToString(objReader["iValidTo"]));
                    // ScreenType is mapped to a display label for four BudgetScreenType values.
                    // The first union branch always yields 3, and the other two yield the revise
                    // row's iType. A value matching none of the four adds no entry for that row.
                    if (Convert.ToInt32(objReader["ScreenType"]) == (int)BudgetScreenType.AppendBudget)
                    {
                        ScreenType.Add("Append Budget");
                    }
                    else if (Convert.ToInt32(objReader["ScreenType"]) == (int)BudgetScreenType.AddReduceBudget)
                    {
                        ScreenType.Add("Add/Reduce Budget");
                    }
                    else if (Convert.ToInt32(objReader["ScreenType"]) == (int)BudgetScreenType.TransferBudget)
                    {
                        ScreenType.Add("Transfer Budget");
                    }
                    else if (Convert.ToInt32(objReader["ScreenType"]) == (int)BudgetScreenType.DefineBudget)
                    {
                        ScreenType.Add("Define Budget");
                    }

                    AccName.Add(Convert.ToString(objReader["AccountName"]));
                    ProName.Add(Convert.ToString(objReader["ProductName"]));
                    Tag1Name.Add(Convert.ToString(objReader["Tag1Name"]));
                    Tag2Name.Add(Convert.ToString(objReader["Tag2Name"]));
                    Tag3Name.Add(Convert.ToString(objReader["Tag3Name"]));
                    // Values are rounded to the currency's decimal count and quantities to the
                    // quantity preference, using Math.Round's default to-even rule on midpoints.
                    // With 2 decimals, 12.345 becomes 12.34 and 12.355 becomes 12.36.
                    InValue.Add(Math.Round(Convert.ToDecimal(objReader["fValue"]), iDecimals));
                    InQty.Add(Math.Round(Convert.ToDecimal(objReader["fQuantity"]), iQtyDecimals));
                    // The budget type is stored as the enum value itself rather than as a text
                    // label. Types other than Both, Value and Quantity add no entry for that row.
                    if (Convert.ToInt32(objReader["iBudgetType"]) == (int)BudgetType.Both)
                    {
                        InType.Add(BudgetType.Both);
                    }
                    else if (Convert.ToInt32(objReader["iBudgetType"]) == (int)BudgetType.Value)
                    {
                        InType.Add(BudgetType.Value);
                    }
                    else if (Convert.ToInt32(objReader["iBudgetType"]) == (int)BudgetType.Quantity)
                    {
                        InType.Add(BudgetType.Quantity);
                    }

                    LastUpdatedDate.Add(Convert.ToString(objReader["LastUpdatedDate"]));
                    REVersionNo.Add(Convert.ToString(objReader["Version"]));
                    RECreatedDate.Add(Convert.ToString(objReader["CreatedDate"]));

                    // Status 0 reads as Pending, and the Authorised and Rejected enum values get
                    // their own labels. Any other status adds no entry for that row.
                    if (Convert.ToInt32(objReader["iStatus"]) == 0)
                    {
                        REStatus.Add("Pending");
                    }
                    else if (Convert.ToInt32(objReader["iStatus"]) == (int)BudgetAuthStatus.Authorised)
                    {
                        REStatus.Add("Authorized");
                    }
                    else if (Convert.ToInt32(objReader["iStatus"]) == (int)BudgetAuthStatus.Rejected)
                    {
                        REStatus.Add("Rejected");
                    }

                    Narration.Add(Convert.ToString(objReader["Narration"]));
                    ForwardedBy.Add(Convert.ToString(objReader["sLoginName"]));
                    ReviseNo.Add(Convert.ToString(objReader["iReviseNo"]));
                }
                // The order of these Add calls fixes the order in which the template receives the
                // fields. Each Values array is copied from its list here, after every row has been
                // read. With no rows, every array is empty but all fields are still present.
                List<TemplateFields> tFields = new List<TemplateFields>();
                tFields.Add(new TemplateFields
                {
                    Name = "Budget Plan",
                    Values = PlanName.ToArray()
                });
                tFields.Add(new TemplateFields
                {
                    Name = "Valid From",
                    Values = ValidFrom.ToArray()
                });
                tFields.Add(new TemplateFields
                {
                    Name = "Valid To",
                    Values = ValidTo.ToArray()
                });
                tFields.Add(new TemplateFields
                {
                    Name = "Screen Type",
                    Values = ScreenType.ToArray()
                });
                tFields.Add(new TemplateFields
                {
                    Name = "Account Name",
                    Values = AccName.ToArray()
                });
                tFields.Add(new TemplateFields
                {
                    Name = "Product Name",
                    Values = ProName.ToArray()
                });

                // Tag fields use the master name read earlier as their label. When the slot is
                // unused, the label is empty and each value is an empty string.
                tFields.Add(new TemplateFields
                {
                    Name = strTag1TableName,
                    Values = Tag1Name.ToArray()
                });
                tFields.Add(new TemplateFields
                {
                    Name = strTag2TableName,
                    Values = Tag2Name.ToArray()
                });
                tFields.Add(new TemplateFields
                {
                    Name = strTag3TableName,
                    Values = Tag3Name.ToArray()
                });
                tFields.Add(new TemplateFields
                {
                    Name = "Budget Value",
                    Values = InValue.ToArray()
                });
                tFields.Add(new TemplateFields
                {
                    Name = "Budget Quantity",
                    Values = InQty.ToArray()
                });
                tFields.Add(new TemplateFields
                {
                    Name = "Budget Type",
                    Values = InType.ToArray()
                });
                tFields.Add(new TemplateFields
                {
                    Name = "Last Updated Date",
                    Values = LastUpdatedDate.ToArray()
                });
                tFields.Add(new TemplateFields
                {
                    Name = "Version",
                    Values = REVersionNo.ToArray()
                });
                tFields.Add(new TemplateFields
                {
                    Name = "Created Date",
                    Values = RECreatedDate.ToArray()
                });
                tFields.Add(new TemplateFields
                {
                    Name = "Status",
                    Values = REStatus.ToArray()
                });
                tFields.Add(new TemplateFields
                {
                    Name = "Narration",
                    Values = Narration.ToArray()
                });
                tFields.Add(new TemplateFields
                {
                    Name = "Request sent By",
                    Values = ForwardedBy.ToArray()
                });
                tFields.Add(new TemplateFields
                {
                    Name = "Revision No",
                    Values = ReviseNo.ToArray()
                });

                // All budget columns go into a single group, added first so it precedes the
                // company and user data in the result.
                HeaderGroup hdr = new HeaderGroup
                {
                    GroupName = "Budget Fields",
                    Fields = tFields.ToArray()
                };
                hGroup.Add(hdr);


                // GetCompanyData and GetUserData can return null, in which case their group is
                // left out. They run while the reader is still open, since it is disposed only in
                // finally.
                hdr = GetCompanyData(iCompanyId);
                if (hdr != null)
                {
                    hGroup.Add(hdr);
                }

                hdr = GetUserData(iCompanyId, 1);
                if (hdr != null)
                {
                    hGroup.Add(hdr);
                }
                return hGroup;
            }
            catch (Exception ex)
            {
                // Any failure, including SQL, conversion and Math.Round range errors, is reported
                // through the ref values instead of being thrown. The hGroup returned here holds
                // only the groups added before the failure.
                iErrorNo = -1;
                strErrorMsg = ex.Message;
                return hGroup;
            }
            finally
            {
                // Runs on both the success and catch paths, so the reader is released even when
                // reading or the later lookups throw.
                if (objReader != null)
                {
                    objReader.Dispose();
                }
            }
        }
        #endregion

        /// <summary>
        /// Turns a comma-separated id string into a comma-separated list of only the tokens that
        /// parse as 64-bit integers, in input order and with duplicates kept. For " 12, 7,x,,003"
        /// it returns "12,7,3". Null or all-invalid input returns an empty string.
        /// </summary>
        private static string GetSafeIdList(string strIds)
        {
            List<string> lstIds = new List<string>();
            // Null is treated as an empty string, which Split turns into one empty token that then
            // fails to parse.
            foreach (string strId in (strIds ?? string.Empty).Split(','))
            {
                long lId;
                // Trim allows spaces around each id. long.TryParse with its default style also
                // accepts a leading sign, so "-5" is kept as -5, while tokens such as "1.5" or
                // numbers beyond the long range are dropped.
                if (long.TryParse(strId.Trim(), out lId))
                {
                    // Writing the parsed number back out, rather than the original token, removes
                    // leading zeros and padding, so "003" becomes "3".
                    lstIds.Add(lId.ToString());
                }
            }
            // Joining with commas only and no spaces gives text that fits directly between the
            // parentheses of the caller's IN clauses.
            return string.Join(",", lstIds);
        }

    }
    #endregion
}
