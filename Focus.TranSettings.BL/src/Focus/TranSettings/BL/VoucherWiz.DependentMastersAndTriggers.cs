/*
 * Saves and loads two kinds of per-document-type settings, each kept in tables whose names end in
 * the company suffix from FConvert.GetSuffix. The first kind is the dependent-master list, held as
 * an account array and a product array. SaveDependentMaster rewrites that list by deleting and
 * then inserting rows, and LoadDependentMaster reads it back by splitting rows on iMasterType. The
 * second kind is triggers: a row in cCore_VoucherTriggers plus child rows for filters, field maps
 * and recipients. LoadVoucherTriggers rebuilds each trigger from all four tables, and
 * SaveVoucherTriggers inserts or updates the parent row and then replaces every child row inside
 * one transaction. Failures surface differently per method: as a returned message, a null
 * document, an escaping exception, or a 0 id with the message in m_strCatchException.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Data;
using System.Data.Common;
using Microsoft.Practices.EnterpriseLibrary.Data;

using Focus.Common.DataStructs;
using Focus.TranSettings.DataStructs;
using Focus.DatabaseFactory;

namespace Focus.TranSettings.BL
{
    public partial class VoucherWiz : FBase, IVoucherWiz
    {

        #region Document Dependent Master

        /// <summary>
        /// Account and product dependencies are each replaced as a whole: the rows of that master
        /// type are deleted, then one row is inserted per array entry. Either array must be
        /// non-null, even if it is empty.
        /// </summary>
        private String SaveDependentMaster(Focus.TranSettings.DataStructs.VWDocument objDoc, int iVoucherType, int iComp)
        {
            // objDB stays null until GetDatabase succeeds. Every command below is created and run
            // through it, so all the deletes and inserts go to the same company database.
            Database objDB = null;
            DbCommand objSqlCmd = null;
            String strQuery = string.Empty;
            String strRetVal = string.Empty;
            // strSuffix is appended to every table name in this method, which is how the rows of
            // company iComp are kept apart from other companies' tables.
            string strSuffix = FConvert.GetSuffix(iComp);
            int iLoop = 0;

            try
            {
                objDB = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iComp);

                // The delete only removes rows of one master type, so dependencies of other types
                // for the same voucher type stay untouched.
                strQuery = string.Format("DELETE cCore_VoucherDependentMaster{0} WHERE iVoucherType = {1} AND iMasterType = {2}",
                                            strSuffix, iVoucherType, (int)MasterType.Account);

                // Deleting before inserting makes the save a full replacement. An entry left out
                // of AccountDepandencyMaster disappears from the table, and saving the same array
                // twice still leaves one row per entry, not two.
                objSqlCmd = objDB.GetSqlStringCommand(strQuery);
                Convert.ToInt32(objDB.ExecuteNonQuery(objSqlCmd));

                // Each entry becomes one row whose iMasterType is the entry's own Tag, not the
                // Account constant used in the delete. LoadDependentMaster later puts a row back
                // into the account array only when that stored value equals MasterType.Account.
                for (iLoop = 0; iLoop < objDoc.AccountDepandencyMaster.Length; iLoop++)
                {
                    // Voucher type, Tag and ID are numbers formatted straight into the statement
                    // text, and only the free-text name goes through a parameter. For example,
                    // voucher type 12, Tag 3 and ID 40 give VALUES ( 12, 3, @sDependentName, 40).
                    strQuery = string.Format(@"INSERT INTO cCore_VoucherDependentMaster{0} ( iVoucherType, iMasterType, sDependentName, iDependentId ) 
                                               VALUES ( {1}, {2}, @sDependentName, {3})", strSuffix, iVoucherType, objDoc.AccountDepandencyMaster[iLoop].Tag,
                                               objDoc.AccountDepandencyMaster[iLoop].ID);
                    // A fresh command is built for every row, so the @sDependentName parameter is
                    // added once per command and never meets the value from the previous row.
                    objSqlCmd = objDB.GetSqlStringCommand(strQuery);
                    // A null name is stored as an empty string.
                    objDB.AddInParameter(objSqlCmd, "@sDependentName", DbType.String, objDoc.AccountDepandencyMaster[iLoop].Name ?? string.Empty);
                    // The statements run one at a time with no transaction around them. If one
                    // throws, the catch ends the method at that point, and the rows deleted or
                    // written before it stay as they are.
                    objDB.ExecuteNonQuery(objSqlCmd);
                }

                // The product delete runs only after every account row has been written, so an
                // exception in the account part leaves the product rows untouched.
                strQuery = string.Format("DELETE cCore_VoucherDependentMaster{0} WHERE iVoucherType = {1} AND iMasterType = {2}",
                                            strSuffix, iVoucherType, (int)MasterType.Product);

                objSqlCmd = objDB.GetSqlStringCommand(strQuery);
                Convert.ToInt32(objDB.ExecuteNonQuery(objSqlCmd));

                // Product entries follow the same replace pattern. An empty
                // ProductDepandencyMaster array leaves the product rows for this voucher type
                // deleted and writes nothing new.
                for (iLoop = 0; iLoop < objDoc.ProductDepandencyMaster.Length; iLoop++)
                {
                    strQuery = string.Format(@"INSERT INTO cCore_VoucherDependentMaster{0} ( iVoucherType, iMasterType, sDependentName, iDependentId ) 
                                               VALUES ( {1}, {2}, @sDependentName, {3})", strSuffix, iVoucherType, objDoc.ProductDepandencyMaster[iLoop].Tag,
                                               objDoc.ProductDepandencyMaster[iLoop].ID);
                    objSqlCmd = objDB.GetSqlStringCommand(strQuery);
                    objDB.AddInParameter(objSqlCmd, "@sDependentName", DbType.String, objDoc.ProductDepandencyMaster[iLoop].Name ?? string.Empty);
                    objDB.ExecuteNonQuery(objSqlCmd);
                }
            }
            catch (Exception exp)
            {
                // Any failure, from GetDatabase through the last insert, is returned as its
                // message text instead of being thrown to the caller.
                strRetVal = exp.Message;
            }
            // An empty string means every delete and insert ran. Any other value is the text of
            // the exception that stopped the save.
            return strRetVal;
        }

        /// <summary>
        /// The result holds Account rows in AccountDepandencyMaster and every other row up to
        /// Product in ProductDepandencyMaster.
        /// </summary>
        private VWDocument LoadDependentMaster(int iVoucherType, Database objDB, int iComp)
        {
            DbCommand objSqlCmd = null;
            IDataReader iResult = null;
            String strQuery = string.Empty;
            String strSuffix = FConvert.GetSuffix(iComp);
            
            VWDocument objDoc = null;
            IdNamePair objPair = null;
            List<IdNamePair> arrList = new List<IdNamePair>();
            List<IdNamePair> arrList1 = new List<IdNamePair>();
            try
            {
                objDB = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iComp);

                // The filter iMasterType <= Product keeps only account and product rows. This
                // assumes no other master type has a smaller value.
                strQuery = string.Format("SELECT iMasterType, sDependentName, iDependentId FROM cCore_VoucherDependentMaster{0} with (readuncommitted) WHERE iVoucherType = {1} AND iMasterType <= {2}",
                                            strSuffix, iVoucherType, (int)MasterType.Product);

                objSqlCmd = objDB.GetSqlStringCommand(strQuery);
                // The reader is consumed row by row, and the two arrays keep the order in which
                // rows arrive. The query has no ORDER BY, so that order is whatever the database
                // returns.
                iResult = objDB.ExecuteReader(objSqlCmd);

                // objDoc is created only after the reader opens, so a failure in GetDatabase or in
                // the query leaves it null, and null is what the caller receives.
                objDoc = new VWDocument();
                while (iResult.Read())
                {
                    objPair = new IdNamePair();
                    // Tag holds the master type as a boxed int, which is why the comparison below
                    // converts it back with Convert.ToInt32 before testing it.
                    objPair.Tag = Convert.ToInt32(iResult["iMasterType"]);
                    // Convert.ToString turns a DBNull name into an empty string, which matches how
                    // SaveDependentMaster stores a null name.
                    objPair.Name = Convert.ToString(iResult["sDependentName"]);
                    objPair.ID = Convert.ToInt32(iResult["iDependentId"]);
                    // Any tag that is not Account goes to the product list.
                    if (Convert.ToInt32(objPair.Tag) == (int)MasterType.Account)
                    {
                        arrList.Add(objPair);
                    }
                    else
                    {
                        arrList1.Add(objPair);
                    }
                }
                // Both arrays are assigned even when no row matches, so the caller gets empty
                // arrays rather than null. SaveDependentMaster can then take the document back and
                // call Length on both without a null check.
                objDoc.AccountDepandencyMaster = arrList.ToArray();
                objDoc.ProductDepandencyMaster = arrList1.ToArray();
                iResult.Close();
            }
            catch { }
            // The empty catch swallows every exception, so the caller can only tell that something
            // failed from a null result.
            return objDoc;
        }

        #endregion Document Dependent Master

        #region Voucher Triggets


        /// <summary>
        /// Rebuilds every trigger defined for iVoucherType. One outer read goes over
        /// cCore_VoucherTriggers, and for each trigger row three further queries fill in its
        /// filters, field maps and recipients before the trigger is added to the result.
        /// </summary>
        public VWVoucherTriggers[] LoadVoucherTriggers(int iVoucherType, int iCompId, int iUserId)
        {
            Database objDB = null;
            DbCommand objSqlCmd = null;
            IDataReader iResult = null;
            List<VWVoucherTriggers> arrRetVal = new List<VWVoucherTriggers>();
            TreeHierarchyDetails oTreeHierarchyData = null;
            AdvanceFilterQuery oSubCondition = null;

            // There is no try block in this method, so a failure in any of the queries reaches the
            // caller as an exception.
            objDB = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iCompId);

            // Missing template ids load as -1. Missing flags, types and phone fields load as 0 or
            // empty, so the conversions below never see DBNull.
            string sQuery = string.Format(@"SELECT iTriggerId, sTrigger, iSendTo, iNewDoc, ISNULL(iEmailTemplate, -1) iEmailTemplate, 
                                            ISNULL(iSmsTemplate, -1) iSmsTemplate, ISNULL(iAlertTemplate, -1) iAlertTemplate, iAction, ISNULL(iSendToType, 0) iSendToType, ISNULL(iTriggerOn, 0)[iTriggerOn], ISNULL(bSmsConfirm,0)[bSmsConfirm], ISNULL(iPhoneNoField, 0)[iPhoneNoField], ISNULL(bSmsOnEdit,0)[bSmsOnEdit], ISNULL(sAlertDateFormula,'') sAlertDateFormula, ISNULL(bLinewise, 0) bLinewise, ISNULL(bConsolidate, 0) bConsolidate
                                            FROM cCore_VoucherTriggers{0} with (ReadUncommitted) 
                                            WHERE iVoucherType = {1}", FConvert.GetSuffix(iCompId), iVoucherType);

            objSqlCmd = objDB.GetSqlStringCommand(sQuery);
            // The outer reader stays open until every trigger, with all its child rows, has been
            // built. It is closed only after the loop.
            iResult = objDB.ExecuteReader(objSqlCmd);

            while (iResult.Read())
            {
                // For each trigger the filters, field maps and recipients are read with separate
                // queries while the outer reader is still open.
                VWVoucherTriggers oTrigger = new VWVoucherTriggers()
                {
                    iTriggerId = Convert.ToInt32(iResult["iTriggerId"]),
                    sTrigger = iResult["sTrigger"].ToString(),
                    iSendTo = Convert.ToInt32(iResult["iSendTo"]),
                    iNewDoc = Convert.ToInt32(iResult["iNewDoc"]),
                    iEmailTemplate = Convert.ToInt32(iResult["iEmailTemplate"]),
                    iSmsTemplate = Convert.ToInt32(iResult["iSmsTemplate"]),
                    iAlertTemplate = Convert.ToInt32(iResult["iAlertTemplate"]),
                    iAction = Convert.ToByte(iResult["iAction"]),
                    iSendToType = (byte)(Convert.ToByte(iResult["iSendToType"])),
                    TriggerOn = (DataStructs.TriggersFireOn)(Convert.ToByte(iResult["iTriggerOn"])),
                    bSmsConfirm = Convert.ToBoolean(iResult["bSmsConfirm"]),
                    PhoneNoFieldId = Convert.ToInt32(iResult["iPhoneNoField"]),
                    bSmsOnEdit = Convert.ToBoolean(iResult["bSmsOnEdit"]),
                    sAlertDateFormula = Convert.ToString(iResult["sAlertDateFormula"]),
                    bLineWiseChecking = Convert.ToBoolean(iResult["bLinewise"]),
                    bConsolidate = Convert.ToBoolean(iResult["bConsolidate"])
                };

                // Missing parent ids load as -1, so they can be told apart from a stored 0.
                sQuery = string.Format(@"SELECT iSeq, iConjuction, iField, iOperator, iCompareWith, sValue, ISNULL(iParentId, -1) iParentId, ISNULL(iSubParentId, -1)iSubParentId, ISNULL(iValue, 0) iValue FROM cCore_VoucherTriggersFilter{0} with (ReadUncommitted) 
                                           WHERE iTriggerId = {1}", FConvert.GetSuffix(iCompId), oTrigger.iTriggerId);
                // objCommand and iResult2 are reused for the three child queries of the current
                // trigger. Each reader is read to the end and closed before the variable is
                // pointed at the next query.
                DbCommand objCommand = objDB.GetSqlStringCommand(sQuery);
                IDataReader iResult2 = objDB.ExecuteReader(objCommand);
                List<AdvanceFilterQuery> oAdvanceFilterQuery = new List<AdvanceFilterQuery>();
                // Each filter row becomes one AdvanceFilterQuery with its own
                // TreeHierarchyDetails, and conditions are appended in the order the reader
                // returns them.
                while (iResult2.Read())
                {
                    oTreeHierarchyData = new TreeHierarchyDetails();
                    oSubCondition = new AdvanceFilterQuery()
                    {
                        Conjunction = Convert.ToInt32(iResult2["iConjuction"]),
                        FieldId = Convert.ToInt32(iResult2["iField"]),
                        Operator = Convert.ToInt32(iResult2["iOperator"]),
                        CompareWith = Convert.ToInt32(iResult2["iCompareWith"]),
                        CompareValue = iResult2["sValue"].ToString()
                    };
                    oTreeHierarchyData.ParentId = Convert.ToInt32(iResult2["iParentId"]);
                    oTreeHierarchyData.SubParentId = Convert.ToInt32(iResult2["iSubParentId"]);
                    // The tree data repeats the condition's FieldId, so both objects name the same
                    // field.
                    oTreeHierarchyData.FieldId = oSubCondition.FieldId;
                    oSubCondition.TreeData = oTreeHierarchyData;
                    // A null iValue in the table arrives here as 0 because of the ISNULL in the
                    // query.
                    oSubCondition.iValue = Convert.ToInt32(iResult2["iValue"]);
                    oAdvanceFilterQuery.Add(oSubCondition);
                }
                // Each inner reader is closed before the next query runs on it.
                if (iResult2 != null && !iResult2.IsClosed)
                {
                    iResult2.Close();
                }

                // A trigger with no filter rows still gets an empty array, not null.
                oTrigger.AdvanceFilterQuery = oAdvanceFilterQuery.ToArray();

                // Field-map rows read sValue and iMapType through ISNULL, so a missing value
                // becomes an empty string and a missing map type becomes 0.
                sQuery = string.Format(@"SELECT iNewDocFieldId, iCurrDocFieldId, ISNULL(sValue, '')sValue, ISNULL(iMapType, 0)iMapType FROM cCore_VoucherTriggersFldMap{0} with (ReadUncommitted) 
                                            WHERE iTriggerId = {1}", FConvert.GetSuffix(iCompId), oTrigger.iTriggerId);
                objCommand = objDB.GetSqlStringCommand(sQuery);
                iResult2 = objDB.ExecuteReader(objCommand);
                List<VWVoucherTriggersFldMap> arrTriggerFieldMap = new List<VWVoucherTriggersFldMap>();
                while (iResult2.Read())
                {
                    // Each row pairs a field id of the new document with a field id of the current
                    // one, along with the sValue and MapType that SaveVoucherTriggers wrote for
                    // that pair.
                    VWVoucherTriggersFldMap oMap = new VWVoucherTriggersFldMap()
                    {
                        iNewDocFieldId = Convert.ToInt32(iResult2["iNewDocFieldId"]),
                        iCurrDocFieldId = Convert.ToInt32(iResult2["iCurrDocFieldId"]),
                        sValue = Convert.ToString(iResult2["sValue"]),
                        MapType = (MapType)iResult2["iMapType"]
                    };
                    arrTriggerFieldMap.Add(oMap);
                }
                if (iResult2 != null && !iResult2.IsClosed)
                {
                    iResult2.Close();
                }
                oTrigger.ArrFldMap = arrTriggerFieldMap.ToArray();
                // Null user, role and level columns come back as 0, which is also what
                // SaveVoucherTriggers writes for the shorter of the two lists. For example, saved
                // rows (5,3) and (7,0) load as users {5, 7} and roles {3, 0}.
                sQuery = string.Format(@"SELECT ISNULL(iSendToUser,0)[iSendToUser], ISNULL(iSendToRole,0)[iSendToRole], ISNULL(iSendToAuthorizationLevel,0)[iSendToAuthorizationLevel] 
                FROM cCore_VoucherTriggersSendTo{0}  with (ReadUncommitted)  WHERE iTriggerId = {1}", FConvert.GetSuffix(iCompId), oTrigger.iTriggerId);
                objCommand = objDB.GetSqlStringCommand(sQuery);
                iResult2 = objDB.ExecuteReader(objCommand);
                List<int> SendtoUsers = new List<int>();
                List<int> SendtoRoles = new List<int>();
                // Users and roles are read back in row order and keep 0 for the empty side of a
                // pair. The authorization level comes from the last row read.
                while (iResult2.Read())
                {
                    SendtoUsers.Add(Convert.ToInt32(iResult2["iSendToUser"]));
                    SendtoRoles.Add(Convert.ToInt32(iResult2["iSendToRole"]));
                    oTrigger.SendToAuthorizationLevel = Convert.ToInt32(iResult2["iSendToAuthorizationLevel"]);
                }
                oTrigger.SendToUsers = SendtoUsers.ToArray();
                oTrigger.SendToRoles = SendtoRoles.ToArray();
                if (iResult2 != null && !iResult2.IsClosed)
                {
                    iResult2.Close();
                }
                // A trigger is added only after all three child lists are filled, so every entry
                // in the result is complete.
                arrRetVal.Add(oTrigger);
            }
            if (iResult != null && !iResult.IsClosed)
            {
                iResult.Close();
            }
            // A voucher type with no triggers returns null, not an empty array.
            return arrRetVal.Count != 0 ? arrRetVal.ToArray() : null;
        }

        /// <summary>
        /// Returns the saved trigger id, or 0 on failure. The id is also written back into
        /// m_trigger.
        /// </summary>
        public int SaveVoucherTriggers(VWVoucherTriggers m_trigger, int iComp)
        {
            Database objDB = null;
            DbTransaction Trans = null;
            DbCommand objSqlCmd = null;
            DbConnection objConn = null;
            string strSql = null;
            string strSuffix = FConvert.GetSuffix(iComp);
            byte iLoop = 0;
            
            try
            {
                objDB = Focus.DatabaseFactory.DatabaseWrapper.GetDatabase(iComp);
                // A dedicated connection is opened so that the parent row and every child row can
                // share one DbTransaction.
                objConn = objDB.CreateConnection();
                objConn.Open();

                // Every command below is run with Trans, so the whole save either commits or rolls
                // back as one unit.
                Trans = objConn.BeginTransaction();
                strSql = string.Empty;

                // An id of zero or less means a new trigger. Otherwise the existing row is updated
                // and its child rows are rebuilt from scratch.
                if (m_trigger.iTriggerId <= 0)
                {
                    // @@IDENTITY comes back in the same batch as the insert. Its value becomes the
                    // parent id for the field map, filter and send-to rows written below.
                    strSql = string.Format(@"INSERT INTO cCore_VoucherTriggers{0}(iVoucherType,sTrigger,iSendTo,iNewDoc,iEmailTemplate,iSmsTemplate,iAlertTemplate,iAction, iSendToType,iTriggerOn, bSmsConfirm, iPhoneNoField, bSmsOnEdit,sAlertDateFormula, bLinewise, bConsolidate) VALUES ({1},@sTrigger,{2},{3},{4},{5},{6},{7},{8},{9},{10},{11},{12},@sAlertDateFormula, {13}, {14});SELECT @@IDENTITY",
                                             strSuffix, m_trigger.iVoucherType, m_trigger.iSendTo, m_trigger.iNewDoc, m_trigger.iEmailTemplate,
                                             m_trigger.iSmsTemplate, m_trigger.iAlertTemplate, m_trigger.iAction, m_trigger.iSendToType, (byte)m_trigger.TriggerOn, (m_trigger.bSmsConfirm ? 1 : 0), m_trigger.PhoneNoFieldId, (m_trigger.bSmsOnEdit ? 1 : 0),
                                             (m_trigger.bLineWiseChecking ? 1 : 0), (m_trigger.bConsolidate ? 1 : 0));
                    objSqlCmd = objDB.GetSqlStringCommand(strSql);
                    // The two text columns go through parameters, and a null string is saved as
                    // empty. Every other column is a number or a 0/1 flag written into the SQL
                    // text.
                    objDB.AddInParameter(objSqlCmd, "@sTrigger", DbType.String, m_trigger.sTrigger ?? string.Empty);
                    objDB.AddInParameter(objSqlCmd, "@sAlertDateFormula", DbType.String, m_trigger.sAlertDateFormula ?? string.Empty);
                    // ExecuteScalar returns the result of the trailing SELECT @@IDENTITY. For
                    // example, if the new row gets identity 57, iTriggerId becomes 57, and every
                    // child row below is written with iTriggerId 57.
                    m_trigger.iTriggerId = Convert.ToInt32(objDB.ExecuteScalar(objSqlCmd, Trans));
                }
                else
                {
                    //Update Trigger Definiton
                    strSql = string.Format(@"UPDATE cCore_VoucherTriggers{0} SET iSendTo = {1}, iNewDoc = {2}, iEmailTemplate = {3}, iSmsTemplate = {4}, 
                                            iAlertTemplate = {5}, iAction = {6}, iSendToType = {8}, iTriggerOn = {9}, bSmsConfirm = {10}, iPhoneNoField = {11}, bSmsOnEdit = {12}, sAlertDateFormula = @sAlertDateFormula, bLinewise = {13}, bConsolidate = {14} 
                                            WHERE iTriggerId = {7};SELECT {7}", strSuffix, m_trigger.iSendTo, m_trigger.iNewDoc, m_trigger.iEmailTemplate,
                                            m_trigger.iSmsTemplate, m_trigger.iAlertTemplate, m_trigger.iAction, m_trigger.iTriggerId, m_trigger.iSendToType, (byte)m_trigger.TriggerOn,
                                             (m_trigger.bSmsConfirm ? 1 : 0), m_trigger.PhoneNoFieldId, (m_trigger.bSmsOnEdit ? 1 : 0), (m_trigger.bLineWiseChecking ? 1 : 0), (m_trigger.bConsolidate ? 1 : 0));
                    // The update sets only the columns in its SET list. iVoucherType and sTrigger
                    // are not among them, so their stored values stay as they are on this path.
                    objSqlCmd = objDB.GetSqlStringCommand(strSql);
                    objDB.AddInParameter(objSqlCmd, "@sAlertDateFormula", DbType.String, m_trigger.sAlertDateFormula ?? string.Empty);
                    // The batch ends by selecting the id itself, so the scalar equals the incoming
                    // iTriggerId whether or not a row matched the update. The id therefore stays
                    // nonzero, and the child rows are rebuilt.
                    m_trigger.iTriggerId = Convert.ToInt32(objDB.ExecuteScalar(objSqlCmd, Trans));

                    //Delete Existing Triggers Field Map
                    strSql = string.Format("DELETE FROM cCore_VoucherTriggersFldMap{0} WHERE iTriggerId = {1}", strSuffix, m_trigger.iTriggerId);
                    objSqlCmd = objDB.GetSqlStringCommand(strSql);
                    // The three child tables are cleared for this id before the shared insert code
                    // below writes them again, so an update never mixes old and new child rows.
                    objDB.ExecuteNonQuery(objSqlCmd, Trans);

                    //Delete Existing Triggers Filter
                    strSql = string.Format("DELETE FROM cCore_VoucherTriggersFilter{0} WHERE iTriggerId = {1}", strSuffix, m_trigger.iTriggerId);
                    objSqlCmd = objDB.GetSqlStringCommand(strSql);
                    objDB.ExecuteNonQuery(objSqlCmd, Trans);

                    //Delete Existing Send TO
                    strSql = string.Format("DELETE FROM cCore_VoucherTriggersSendTo{0} WHERE iTriggerId = {1}", strSuffix, m_trigger.iTriggerId);
                    objSqlCmd = objDB.GetSqlStringCommand(strSql);
                    objDB.ExecuteNonQuery(objSqlCmd, Trans);
                }

                // The trigger id is 0 here only if the insert or update returned nothing usable.
                // Then every write in this transaction is rolled back and the caller gets 0.
                if (m_trigger.iTriggerId != 0)
                {
                    //Save Trigger Field Map
                    if (m_trigger.ArrFldMap != null && m_trigger.ArrFldMap.Length != 0)
                    {
                        // Field-map rows are written in array order, each on its own command so
                        // that the @sValue parameter starts fresh for every row.
                        for (iLoop = 0; iLoop < m_trigger.ArrFldMap.Length; iLoop++)
                        {
                            strSql = string.Format(@"INSERT INTO cCore_VoucherTriggersFldMap{0}( iTriggerId, iNewDocFieldId, iCurrDocFieldId, sValue, iMapType)
                                            VALUES ( {1}, {2}, {3}, @sValue, {4} )", strSuffix, m_trigger.iTriggerId, m_trigger.ArrFldMap[iLoop].iNewDocFieldId,
                                            m_trigger.ArrFldMap[iLoop].iCurrDocFieldId, (int)m_trigger.ArrFldMap[iLoop].MapType);
                            objSqlCmd = objDB.GetSqlStringCommand(strSql);
                            objDB.AddInParameter(objSqlCmd, "@sValue", DbType.String, m_trigger.ArrFldMap[iLoop].sValue ?? string.Empty);
                            objDB.ExecuteNonQuery(objSqlCmd, Trans);
                        }
                    }

                    //Save Trigger Filter
                    if (m_trigger.AdvanceFilterQuery != null && m_trigger.AdvanceFilterQuery.Length != 0)
                    {
                        for (iLoop = 0; iLoop < m_trigger.AdvanceFilterQuery.Length; iLoop++)
                        {
                            // iSeq is the position in the array. When no TreeData is given, both
                            // parent ids are stored as 0.
                            strSql = string.Format(@"INSERT INTO cCore_VoucherTriggersFilter{0} ( iTriggerId, iSeq, iConjuction, iField, iOperator, iCompareWith, sValue, iParentId, iSubParentId, iValue ) 
                                                        VALUES ({1},{2},{3},{4},{5},{6},@sValue,{7},{8}, {9})", strSuffix, m_trigger.iTriggerId, iLoop, m_trigger.AdvanceFilterQuery[iLoop].Conjunction,
                                                          m_trigger.AdvanceFilterQuery[iLoop].FieldId, m_trigger.AdvanceFilterQuery[iLoop].Operator, m_trigger.AdvanceFilterQuery[iLoop].CompareWith,
                                                          m_trigger.AdvanceFilterQuery[iLoop].TreeData != null ? m_trigger.AdvanceFilterQuery[iLoop].TreeData.ParentId : 0, m_trigger.AdvanceFilterQuery[iLoop].TreeData != null ? m_trigger.AdvanceFilterQuery[iLoop].TreeData.SubParentId : 0, m_trigger.AdvanceFilterQuery[iLoop].iValue);
                            // A 0 written here for a missing TreeData reads back as 0 in
                            // LoadVoucherTriggers. Only a null column turns into -1 there.
                            objSqlCmd = objDB.GetSqlStringCommand(strSql);
                            objDB.AddInParameter(objSqlCmd, "@sValue", DbType.String, m_trigger.AdvanceFilterQuery[iLoop].CompareValue ?? string.Empty);
                            objDB.ExecuteNonQuery(objSqlCmd, Trans);
                        }
                    }

                    //Save Trigger SendTo
                    if ((m_trigger.SendToUsers != null && m_trigger.SendToUsers.Length != 0) ||
                        (m_trigger.SendToRoles != null && m_trigger.SendToRoles.Length != 0) ||
                        m_trigger.SendToAuthorizationLevel > 0)
                    {
                        // With no or an empty user list the starting count is 1. A longer role
                        // list then raises it to the role count.
                        int iFinalLength = m_trigger.SendToUsers != null && m_trigger.SendToUsers.Length > 0 ? m_trigger.SendToUsers.Length : 1;

                        // For example, users {4} with roles {8, 9, 10} give a count of 3. No users
                        // and no roles with an authorization level of 2 give a count of 1, which
                        // writes the single row (0, 0, 2).
                        iFinalLength = m_trigger.SendToRoles != null && m_trigger.SendToRoles.Length > iFinalLength ? m_trigger.SendToRoles.Length : iFinalLength;

                        // Each row pairs the user and the role at the same index. Once one list
                        // runs out, that column is written as 0, so users {5, 7} with roles {3}
                        // give the rows (5,3) and (7,0). Every row carries the same authorization
                        // level.
                        for (iLoop = 0; iLoop < iFinalLength; iLoop++)
                        {
                            strSql = string.Format(@"INSERT INTO cCore_VoucherTriggersSendTo{0} (iTriggerId, iSendToUser, iSendToRole, iSendToAuthorizationLevel) 
                                                    VALUES ( {1}, {2}, {3}, {4} )", strSuffix, m_trigger.iTriggerId, (m_trigger.SendToUsers != null && iLoop < m_trigger.SendToUsers.Length ? m_trigger.SendToUsers[iLoop] : 0),
                                                          (m_trigger.SendToRoles != null && iLoop < m_trigger.SendToRoles.Length ? m_trigger.SendToRoles[iLoop] : 0), m_trigger.SendToAuthorizationLevel);
                            objSqlCmd = objDB.GetSqlStringCommand(strSql);
                            // Every send-to row is written inside the same transaction as the
                            // parent, so a failure here also undoes the parent insert or update.
                            objDB.ExecuteNonQuery(objSqlCmd, Trans);
                        }
                    }
                    // The commit is reached only after the parent row and every child insert have
                    // succeeded.
                    Trans.Commit();
                }
                else
                {
                    Trans.Rollback();
                    m_trigger.iTriggerId = 0;
                }
            }
            catch (Exception e)
            {
                // The message is kept in m_strCatchException, the same field GetDocFieldsInernal
                // sets when it fails.
                m_strCatchException = e.Message;
                if (Trans != null)
                {
                    // Trans is null only if the failure came before BeginTransaction, and then
                    // there is nothing to roll back.
                    Trans.Rollback();
                }
                // Resetting the id also removes any new identity already written into m_trigger,
                // so the caller's object does not carry the id of a rolled-back row.
                m_trigger.iTriggerId = 0;
            }
            finally
            {
                // The connection is closed whether the save committed or rolled back.
                if (objConn != null && objConn.State == ConnectionState.Open)
                {
                    // The connection is closed here whether the save committed, rolled back, or
                    // failed before the transaction began.
                    objConn.Close();
                }
            }
            // The caller gets the value now in m_trigger.iTriggerId: the new or existing id after
            // a commit, and 0 after any rollback.
            return m_trigger.iTriggerId;
        }
        #endregion
    }
}
