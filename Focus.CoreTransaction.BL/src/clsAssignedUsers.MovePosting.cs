/*
 * Records a batch of stock moves. It builds one voucher of type 9984 with a body line per move and
 * posts it through the transactions layer. Only if posting succeeds does it insert each move into
 * cCore_Move and save line-wise user allocations of type Move. The inserts run in a ReadCommitted
 * transaction on the class's m_Connection, which is opened here and closed in the finally block.
 * Results come back through strErrorMsg, iErrorNo and the return code: 0 when nothing throws, a
 * SQL error number, or -1.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.Common;
using System.Data;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Focus.CoreTransaction.DataStructs;
using System.Data.SqlClient;
using Focus.Common.DataStructs;
using Focus.Transactions.BL;
using Focus.Transactions.DataStructs;
using Focus.TranSettings.DataStructs;

namespace Focus.CoreTransaction.BL
{
    public partial class clsAssignedUsers : iAllocatedUsers
    {
        public int SaveMoveDetails(List<Move> lstMove, int iCompanyId, int iCreatedBy, ref String strErrorMsg, ref int iErrorNo)
        {
            try
            {
                // Declared outside the inner try so the catch blocks can roll back; it stays null
                // until posting succeeds, so earlier failures skip the rollback.
                DbTransaction transaction = null;
                try
                {
                    objDB = DatabaseFactory.DatabaseWrapper.GetDatabase(iCompanyId, -1, false);
                    m_Connection = objDB.CreateConnection();
                    m_Connection.Open();
                    #region Posting for InventoryDetails & InventoryTransaction
                    Transaction transcs = null;
                    List<TransBody> lstBodyDetails = new List<TransBody>() { };
                    transcs = new Transaction();

                    // The header uses today's date in the class's calendar type and an empty
                    // document number.
                    transcs.Header = FillHeaderDetails(9984, new Date().GetToday(m_objCalType).Value, "", iCreatedBy);
                    VoucherFlags Flags = new VoucherFlags();
                    Flags.Suspended = false;
                    transcs.Header.Flags = Flags;

                    lstBodyDetails = new List<TransBody>() { };

                    // Field 1 of the InventoryParams category, read from the year-specific
                    // preference table, becomes each line's InvTag; if no row exists,
                    // ExecuteScalar gives null and Convert.ToInt32 turns it into 0.
                    String strSQL = string.Format("select iValue from cCore_PreferenceVal_{0} with (ReadUncommitted) where iCategory ={1} and iFieldId ={2};", FConvert.GetYearId(iCompanyId), Convert.ToInt32(PreferenceCategories.InventoryParams), 1);
                    int StockTag = Convert.ToInt32(objDB.ExecuteScalar(CommandType.Text, strSQL));

                    // Field 0 of the same category becomes each line's FATag.
                    strSQL = string.Format("select iValue from cCore_PreferenceVal_{0} with (ReadUncommitted) where iCategory ={1} and iFieldId ={2};", FConvert.GetYearId(iCompanyId), Convert.ToInt32(PreferenceCategories.InventoryParams), 0);
                    int FATag = Convert.ToInt32(objDB.ExecuteScalar(CommandType.Text, strSQL));

                    // Each move gives one line carrying its entered quantity and its destination
                    // bin.
                    for (int i = 0; i < lstMove.Count; i++)
                    {
                        lstBodyDetails.Add(FillBodyDetails(lstMove[i].iProductId, StockTag, FATag,
                            lstMove[i].iQtyEntry, lstMove[i].iToLocationId));
                    }
                    transcs.BodyData = lstBodyDetails.ToArray();
                    Focus.Transactions.BL.Transactions objTranscs = new Focus.Transactions.BL.Transactions();
                    VoucherPostStatus objPosting = null;
                    // PostVoucher is not given the transaction begun below.
                    objPosting = objTranscs.PostVoucher(transcs, 0, iCompanyId, iCreatedBy, ref strErrorMsg, false, false, 0);

                    #endregion

                    if (objPosting != null && objPosting.Posted)
                    {
                        String strSQLQuery = String.Empty;
                        transaction = m_Connection.BeginTransaction(IsolationLevel.ReadCommitted);
                        for (int i = 0; i < lstMove.Count(); i++)
                        {
                            // The insert is positional, so these 13 values must follow the column
                            // order of cCore_Move; they are written straight into the SQL text.
                            strSQLQuery = string.Format(" insert into cCore_Move values({0},{1},{2},{3},{4},{5},{6},{7},{8},{9},{10},{11},{12}) ",
                                lstMove[i].iSkidId, lstMove[i].iProductId,
                                lstMove[i].iBaseQty, lstMove[i].iUnit,
                                lstMove[i].iQtyUnitwise, lstMove[i].iQtyEntry,
                                lstMove[i].iQtyCalculated, lstMove[i].iToEmployee,
                                lstMove[i].iFromLocationId, lstMove[i].iToLocationId, lstMove[i].iFromTransId,
                                lstMove[i].iToTransId, lstMove[i].iHeaderId);
                            objDB.ExecuteNonQuery(transaction, CommandType.Text, strSQLQuery);
                        }

                        List<AllocationData> lstAllocationData = new List<AllocationData>();
                        List<AllocationLineWise> lstAllocationLinevW = new List<AllocationLineWise>();
                        AllocationData objAllocationData = new AllocationData();
                        //fill in the header Table
                        objAllocationData.HeaderId = lstMove[0].iHeaderId;
                        objAllocationData.UserId = iCreatedBy;
                        objAllocationData.LineWiseAllocation = true;

                        lstAllocationData.Add(objAllocationData);
                        //fill in the line table
                        AllocationLineWise objAllocationLinevW = new AllocationLineWise();
                        for (int i = 0; i < lstMove.Count; i++)
                        {
                            objAllocationLinevW = new AllocationLineWise();
                            objAllocationLinevW.HeaderId = lstMove[i].iHeaderId;
                            objAllocationLinevW.TransactionId = lstMove[i].iFromTransId;
                            objAllocationLinevW.BinId = lstMove[i].iFromLocationId;
                            objAllocationLinevW.ToBinId = lstMove[i].iToLocationId;
                            objAllocationLinevW.ToTransactionId = lstMove[i].iToTransId;
                            objAllocationLinevW.AllocatedUserId = lstMove[i].iToEmployee;
                            lstAllocationLinevW.Add(objAllocationLinevW);
                        }

                        // Its return value is not checked, so Commit follows whatever it reports;
                        // it can overwrite strErrorMsg.
                        SaveAllocateUsersDetailsNew(iCompanyId, lstAllocationData, lstAllocationLinevW,
                            AllocationType.Move, true, ref strErrorMsg, iCreatedBy);
                        transaction.Commit();
                    }
                    else
                    {
                        // No rows are inserted here, and the method still returns 0, so callers
                        // tell this case apart by iErrorNo 2.
                        strErrorMsg = "Posting Failed";
                        iErrorNo = 2;
                    }
                }
                catch (SqlException sqlErr)
                {
                    if (transaction != null)
                        transaction.Rollback();
                    strErrorMsg = sqlErr.Message;
                    // Returns the SQL Server error number as the result code.
                    return sqlErr.Number;
                }
                catch (Exception ex)
                {
                    if (transaction != null)
                        transaction.Rollback();
                    strErrorMsg = ex.Message;
                    return -1;
                }
                finally
                {
                    // Runs on every path, including the early returns from the catch blocks.
                    if (m_Connection.State == ConnectionState.Open)
                    {
                        m_Connection.Close();
                    }
                }

                return 0;
            }
            catch (Exception)
            {
                return -1;
            }
        }

        /// <summary>
        /// Builds one sale line for a single bin with an empty batch. Quantity keeps its sign while
        /// BaseQuantity and the bin quantity are absolute; for Qty -5 they are -5, 5 and 5.
        /// </summary>
        private TransBody FillBodyDetails(int iProduct, int InvTag, int FATag, decimal Qty, int iBinId)
        {
            TransBody objTransBody = new TransBody();

            TransSales sales = new TransSales();
            sales.Product = iProduct;
            sales.BaseQuantity = Math.Abs(Qty);
            sales.Quantity = Qty;
            BinsQuantity[] binsTemp = new BinsQuantity[1];
            binsTemp[0] = new BinsQuantity();
            binsTemp[0].BinId = iBinId;
            binsTemp[0].Batch = "";
            binsTemp[0].Quantity = Math.Abs(Qty);
            sales.BinsData = binsTemp;
            objTransBody.Sales = sales;
            objTransBody.FATag = FATag;
            objTransBody.InvTag = InvTag;
            objTransBody.DueDate = new Date().GetToday(m_objCalType).Value;

            return objTransBody;
        }

        /// <summary>
        /// Builds the voucher header with UpdateFA set; the document number is stored exactly as
        /// passed.
        /// </summary>
        private TransHeader FillHeaderDetails(int iVoucherType, int iDate, string strReassignedVNo, int iUserId)
        {
            TransHeader objHeader = new TransHeader();

            VoucherFlags Flags = new VoucherFlags();
            Flags.UpdateFA = true;
            objHeader.Flags = Flags;
            objHeader.DocNo = strReassignedVNo;
            objHeader.VoucherType = iVoucherType;
            objHeader.Date = iDate;
            objHeader.EnteredBy = iUserId;

            return objHeader;
        }
    }
}
