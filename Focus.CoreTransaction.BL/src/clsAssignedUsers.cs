/*
 * Saves user allocations and allocation-screen grid customization to the company's database,
 * opening a new connection and transaction on each call. SaveAllocateUsersDetails runs one SQL
 * batch per allocation. Each batch keeps a single active row (status 0) per header in a
 * year-specific table. SaveAllocateUserCustomization deletes the stored layout for a screen type
 * and inserts the new one in one parameterized batch. Both methods store the database and
 * transaction in instance fields, return 0 on success, and on failure roll back and return -1 with
 * the exception text.
 */
#region NameSpaces used

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data.Common;
using Focus.Common.DataStructs;
using Focus.DatabaseFactory;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data;
using System.ServiceModel;
using System.Data.SqlClient;
using Focus.CoreTransaction.DataStructs;
using Focus.Common;
#endregion
namespace Focus.CoreTransaction.BL
{
    public partial class clsAssignedUsers:iAllocatedUsers
    {
        #region class variables

        /// <summary>
        /// Calendar type passed to FDateTime when building the created and modified timestamps.
        /// </summary>
        public CalendarType m_objCalType;
        private Database objDB;
        /// <summary>
        /// Set by whichever save method ran last; each catch block rolls back through this field.
        /// </summary>
        private DbTransaction m_Trans = null;
        private DbConnection m_Connection = null;
        public ActionSource iActionSource;
        public int LogId = 0;
        #endregion

        #region SaveAllocatedUserDetails

        public int SaveAllocateUsersDetails(int iCompanyId, List<AllocationData> objLstAssignedUsers, AllocationType AUType, ref string strErrorMsg, int CreatedBy)
        {
            objDB = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);

            string strQuery = "";
            using (DbConnection oConnection = objDB.CreateConnection())
            {
                try
                {
                    oConnection.Open();
                    m_Trans = oConnection.BeginTransaction();
                    // One timestamp is taken before the loop, so every row written in this call
                    // has the same created date.
                    long iCreatedDate = new FDateTime().NowLong(m_objCalType);
                    long iModifiedDate = iCreatedDate;
                    foreach (AllocationData objAUsers in objLstAssignedUsers)
                    {
                        // The table suffix is the company's year id. For example, if header 10 has
                        // active user 5 and the new user is 7, all rows for header 10 get status 4
                        // and user 7 is inserted with status 0. If the new user is 5, nothing
                        // changes. If there is no active row, the user is simply inserted.
                        strQuery = string.Format(@"
                        if(select count(*) from tCore_AllocateUser_{6} where iHeaderId={0} and iStatus=0)>0
                        begin
	                        if not({1}=(select iAllocatedUserId from tCore_AllocateUser_{6} where iHeaderId={0} and iStatus=0))
							begin
		                        update tCore_AllocateUser_{6} set iModifiedBy={2}, iStatus=4, iModifiedDate={4} ,iEditingLocation=0 where iHeaderId={0} 
		                        insert into tCore_AllocateUser_{6}(iHeaderId,iAllocatedUserId,iStatus,iCreatedBy,
                                iModifiedBy,iCreatedDate,iModifiedDate,iSyncReceivedDate,iLocationId,iEditingLocation,bEditedFrom)
                                VALUES({0},{1},0,{2},0,{3},0,0,0,0,0);
                            end	                        
                        end
                        else
                        begin
                                insert into tCore_AllocateUser_{6}(iHeaderId,iAllocatedUserId,iStatus,iCreatedBy,
                                iModifiedBy,iCreatedDate,iModifiedDate,iSyncReceivedDate,iLocationId,iEditingLocation,bEditedFrom)
                                VALUES({0},{1},0,{2},0,{3},0,0,0,0,0);
                        end ", objAUsers.HeaderId, objAUsers.UserId, CreatedBy, iCreatedDate, iModifiedDate, 0, FConvert.GetYearId(iCompanyId));
                        objDB.ExecuteNonQuery(m_Trans, System.Data.CommandType.Text, strQuery);

                    }
                    // Commits only after every allocation succeeds, so one failure leaves the
                    // whole list unsaved; an empty list commits nothing and returns 0.
                    m_Trans.Commit();
                    return 0;
                }
                catch (Exception ex)
                {
                    // Rolls back every statement from this call, then returns the full exception
                    // text, stack included, through strErrorMsg.
                    if (m_Trans != null)
                        m_Trans.Rollback();
                    strErrorMsg = ex.ToString();
                    return -1;
                }
                finally
                {
                    if (oConnection.State == ConnectionState.Open)
                    { oConnection.Close(); }
                }
            }
        }
        #endregion

        #region SaveAllocateUserCustomization
        /// <summary>
        /// Save allocated User Gird customization
        /// </summary>
        /// <param name="iCompanyId"></param>
        /// <param name="lstTreeCustomization"></param>
        /// <param name="strErrorMsg"></param>
        /// <returns></returns>
        public int SaveAllocateUserCustomization(int iCompanyId, List<GridCustomization> lstTreeCustomization, AllocationType AUType, ref string strErrorMsg)
        {

            objDB = DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
            string strQuery = "";
            DbCommand cmd = null;
            using (DbConnection oConnection = objDB.CreateConnection())
            {
                try
                {
                    // A null list returns 0 and leaves the stored customization untouched.
                    if (lstTreeCustomization != null)
                    {
                        oConnection.Open();
                        // The same command runs the delete first and then the insert batch, inside
                        // the same transaction.
                        cmd = new SqlCommand();
                        m_Trans = oConnection.BeginTransaction();

                        // Rows are deleted by the screen type from AUType, but inserts take
                        // ScreenTypeId from each item.
                        string strDelQuery = string.Format(@"Delete from cCore_AllocateUserCustomization where iScreenTypeId='{0}'", Convert.ToInt16(AUType));
                        cmd.CommandText = strDelQuery;
                        objDB.ExecuteNonQuery(cmd, m_Trans);

                        StringBuilder builder = new StringBuilder();
                        for (int i = 0; i < lstTreeCustomization.Count; ++i)
                        {
                            strQuery = "";
                            // Field name and header text go in as parameters named with the row
                            // index to keep them unique within the batch, so row 2 uses
                            // @sFieldName2 and @sHeaderText2. Width is formatted directly into the
                            // text, and the column index is the item's position in the list.
                            strQuery = string.Format(@"insert into cCore_AllocateUserCustomization
                                    (iScreenTypeId,sFieldName,sHeaderText,iWidth,iColumnIndex) 
                                    Values ({0},@sFieldName{4},@sHeaderText{4},{3},{4}) ;", lstTreeCustomization[i].ScreenTypeId, lstTreeCustomization[i].FieldName, lstTreeCustomization[i].HeaderText, lstTreeCustomization[i].Width, i);
                            // A null field name or header text is stored as a database NULL.
                            objDB.AddInParameter(cmd, "@sFieldName" + i, DbType.String, (object)lstTreeCustomization[i].FieldName ?? DBNull.Value);
                            objDB.AddInParameter(cmd, "@sHeaderText" + i, DbType.String, (object)lstTreeCustomization[i].HeaderText ?? DBNull.Value);
                            builder.Append(strQuery);
                        }
                        // All inserts run as one command and one round trip, with every parameter
                        // added in the loop.
                        cmd.CommandText = builder.ToString();
                        objDB.ExecuteNonQuery(cmd, m_Trans);
                        m_Trans.Commit();
                        return 0;
                    }
                    else
                    {
                        return 0;
                    }
                }
                catch (Exception ex)
                {
                    if (m_Trans != null)
                        m_Trans.Rollback();
                    strErrorMsg = ex.ToString();
                    return -1;
                }
                finally
                {
                    if (oConnection.State == ConnectionState.Open)
                    { oConnection.Close(); }
                }
            }
        }//End
        #endregion

    }
}
