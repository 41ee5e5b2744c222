/*
 * Loads one credit-limit approval flow's levels, together with the users attached to each level,
 * in a single database round trip. GetCreditApprovalDefinitionDetails sends two queries as one
 * command. ReadLevel turns the first result set into level objects row by row, reading every
 * column through Value so that a NULL becomes zero or false. The second result set is grouped by
 * level detail id and then attached to the matching level. Failures come back through the ref
 * error message rather than being thrown.
 */
namespace Focus.CreditManagement.BL
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.Common;
    using Focus.Common.DataStructs;
    using Focus.DatabaseFactory;
    using Focus.Masters.DataStructs;
    using Microsoft.Practices.EnterpriseLibrary.Data;

    /// <summary>
    /// The credit-limit approval flows (mCore_CreditLimitAuth) and their levels
    /// (mCore_CreditLimitAuthDtls) that ManageCredit matches a requested limit against.
    /// </summary>
    public class CreditApprovalDef
    {
        /// <summary>
        /// The levels of a flow in level order, each with the users who may approve at it. The
        /// columns are those ManageCredit reads for one level; whether a band is in percent
        /// (bValueInPercentage) and the level's users (mCore_CreditLimitAuthUserDtls) have no
        /// source naming them. An error comes back in strErrorMsg, with null.
        /// </summary>
        public List<CreditApprovalDefinition> GetCreditApprovalDefinitionDetails(int CompanyId, ref string strErrorMsg, int FlowId)
        {
            // Filled in the order of the first result set, which the query sorts by iLevel, so
            // callers can walk the levels from the lowest up.
            List<CreditApprovalDefinition> lstDefinitions = new List<CreditApprovalDefinition>();
            // Users per level detail id (iCrLmtAuthDtlsId), built from the second result set
            // before they are handed to the levels.
            Dictionary<int, List<int>> dicUsers = new Dictionary<int, List<int>>();
            try
            {
                Database objDB = DatabaseWrapper.GetDatabase(CompanyId);
                // Both statements filter on the same @iFlowId, so one parameter serves both. The
                // first joins through the flow header, so a flow id with no header row yields no
                // levels. The second returns one row per level-and-user pair for every level of
                // the flow. Both read without shared locks (readuncommitted), so rows of an
                // uncommitted change can show up.
                DbCommand objCommand = objDB.GetSqlStringCommand(@"select D.* from mCore_CreditLimitAuth A with (readuncommitted)
                    join mCore_CreditLimitAuthDtls D with (readuncommitted) on D.iCrLmtAuthId = A.iCrLmtAuthId
                    where A.iCrLmtAuthId = @iFlowId order by D.iLevel;
                    select U.iCrLmtAuthDtlsId, U.iUserId from mCore_CreditLimitAuthUserDtls U with (readuncommitted)
                    join mCore_CreditLimitAuthDtls D with (readuncommitted) on D.iCrLmtAuthDtlsId = U.iCrLmtAuthDtlsId
                    where D.iCrLmtAuthId = @iFlowId");
                objDB.AddInParameter(objCommand, "@iFlowId", DbType.Int32, FlowId);
                using (IDataReader dr = objDB.ExecuteReader(objCommand))
                {
                    while (dr.Read())
                    {
                        lstDefinitions.Add(ReadLevel(dr, FlowId));
                    }
                    // The user rows are reachable only after all level rows are consumed.
                    // NextResult is false if the second statement produced no result set, and then
                    // every level ends with an empty user list.
                    if (dr.NextResult())
                    {
                        while (dr.Read())
                        {
                            int iDetailId = Convert.ToInt32(dr["iCrLmtAuthDtlsId"]);
                            // Example: rows (7,3), (7,9) and (8,3) give 7 → [3, 9] and 8 → [3].
                            if (!dicUsers.ContainsKey(iDetailId))
                            {
                                dicUsers[iDetailId] = new List<int>();
                            }
                            dicUsers[iDetailId].Add(Convert.ToInt32(dr["iUserId"]));
                        }
                    }
                    dr.Close();
                }
                foreach (CreditApprovalDefinition objLevel in lstDefinitions)
                {
                    List<int> lstUsers;
                    // A level with no user rows gets an empty array rather than null, so callers
                    // can enumerate RestrictedUsers without a null check.
                    objLevel.RestrictedUsers = dicUsers.TryGetValue(objLevel.CreditAuthorizationDetailId, out lstUsers) ? lstUsers.ToArray() : new int[0];
                }
                return lstDefinitions;
            }
            catch (Exception ex)
            {
                // Any failure ends here, whether from the connection, the SQL, a column missing
                // from D.* or a value that cannot convert. The caller must check for null and read
                // strErrorMsg.
                strErrorMsg = ex.Message;
                return null;
            }
        }

        /// <summary>
        /// Maps the current row of the first result set to one level; the flow id comes from the
        /// argument, not from the row. Every column goes through Value, so a NULL column becomes 0
        /// and the boolean flags become false.
        /// </summary>
        private static CreditApprovalDefinition ReadLevel(IDataRecord dr, int FlowId)
        {
            CreditApprovalDefinition objLevel = new CreditApprovalDefinition();
            objLevel.FlowId = FlowId;
            objLevel.CreditAuthorizationId = Convert.ToInt32(Value(dr, "iCrLmtAuthId"));
            objLevel.CreditAuthorizationDetailId = Convert.ToInt32(Value(dr, "iCrLmtAuthDtlsId"));
            objLevel.ApprovalLevel = Convert.ToInt16(Value(dr, "iLevel"));
            objLevel.UserSelection = Convert.ToBoolean(Value(dr, "bAllUser"));
            objLevel.IsValueInPercentage = Convert.ToBoolean(Value(dr, "bValueInPercentage"));
            objLevel.FromValue = Convert.ToDecimal(Value(dr, "dFromValue"));
            objLevel.ToValue = Convert.ToDecimal(Value(dr, "dToValue"));
            objLevel.PercentageFrom = Convert.ToDecimal(Value(dr, "dPercFrom"));
            objLevel.PercentageTo = Convert.ToDecimal(Value(dr, "dPercTo"));
            objLevel.CreditDays = Convert.ToInt32(Value(dr, "iCreditDays"));
            objLevel.GotoNextLevel = Convert.ToBoolean(Value(dr, "bGotoNextLevel"));
            objLevel.NoAuthAllowedPerCustomer = Convert.ToInt32(Value(dr, "iNoAuthAllowedPerCustomer"));
            objLevel.FrequencyPerCustomer = Convert.ToInt16(Value(dr, "iFreqPerCustomer"));
            objLevel.NoAuthAllowedOverAll = Convert.ToInt32(Value(dr, "iNoAuthAllowedOverAll"));
            objLevel.FrequencyOverAll = Convert.ToInt16(Value(dr, "iFreqOverAll"));
            objLevel.MaxValueCustomer = Convert.ToDecimal(Value(dr, "dMaxValueCustomer"));
            objLevel.FrequencyMaxValueCustomer = Convert.ToInt16(Value(dr, "iFreqMaxValueCustomer"));
            objLevel.MaxValueOverAll = Convert.ToDecimal(Value(dr, "dMaxValueOverAll"));
            objLevel.FrequencyMaxValueOverAll = Convert.ToInt16(Value(dr, "iFreqMaxValueOverAll"));
            objLevel.Recieved = Convert.ToBoolean(Value(dr, "bReceived"));
            objLevel.ReceivedAlert = Convert.ToInt32(Value(dr, "iReceivedAlertMsg"));
            objLevel.ReceivedRecipientId = Convert.ToInt32(Value(dr, "iReceivedRecipientId"));
            objLevel.ReceivedEmailTemplateId = Convert.ToInt32(Value(dr, "iReceivedEmailTemplateId"));
            objLevel.ReceivedSMSTemplateId = Convert.ToInt32(Value(dr, "iReceivedSMSTemplateId"));
            objLevel.Approved = Convert.ToBoolean(Value(dr, "bApproved"));
            objLevel.ApprovedAlert = Convert.ToInt32(Value(dr, "iApprovedAlertMsg"));
            objLevel.ApprovedRecipientId = Convert.ToInt32(Value(dr, "iApprovedRecipientId"));
            objLevel.ApprovedEmailTemplateId = Convert.ToInt32(Value(dr, "iApprovedEmailTemplateId"));
            objLevel.ApprovedSMSTemplateId = Convert.ToInt32(Value(dr, "iApprovedSMSTemplateId"));
            objLevel.Rejected = Convert.ToBoolean(Value(dr, "bRejected"));
            objLevel.RejectedAlert = Convert.ToInt32(Value(dr, "iRejectedAlertMsg"));
            objLevel.RejectedRecipientId = Convert.ToInt32(Value(dr, "iRejectedRecipientId"));
            objLevel.RejectedEmailTemplateId = Convert.ToInt32(Value(dr, "iRejectedEmailTemplateId"));
            objLevel.RejectedSMSTemplateId = Convert.ToInt32(Value(dr, "iRejectedSMSTemplateId"));
            return objLevel;
        }

        private static object Value(IDataRecord dr, string strColumn)
        {
            object objValue = dr[strColumn];
            // DBNull is replaced by a boxed int 0, which every Convert call in ReadLevel accepts:
            // Convert.ToBoolean(0) is false and Convert.ToDecimal(0) is 0. A column name the row
            // lacks still throws on the indexer.
            return objValue == DBNull.Value ? 0 : objValue;
        }
    }
}
