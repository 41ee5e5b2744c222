using System;
using System.Collections.Generic;
using Focus.Common.DataStructs;
using Focus.CoreTransaction.BL;
using Focus.CoreTransaction.DataStructs;

namespace Focus.Masters.Web
{
    /// <summary>
    /// The core-transaction codes of 010's allocation screens (wndAssignedUsers,
    /// AssignedUsersQuantitywise, wndLoadSummary, wndEmployeeDocDetails, wndMove), handed to
    /// clsAssignedUsers for the session's company.
    /// </summary>
    public partial class MasterServices
    {
        /// <summary>
        /// The parameters follow the code in the order the windows send them; an error comes back
        /// as the Message. Other codes go to the budget planning (MasterServices.BudgetPlanning.cs).
        /// </summary>
        private static Param ServeAllocations(Object[] arrParams, Common.DataStructs.Session objSession)
        {
            int iCompanyId = objSession.CompanyId;
            int iErrorNo = 0;
            string strErrorMsg = string.Empty;
            clsAssignedUsers objAllocation = new clsAssignedUsers();
            switch ((CoreTransactionsMethods)arrParams[0])
            {
                // wndAssignedUsers: a page of the documents of an allocation type (nothing, columns,
                // rows a page, page, type, assigned or not); the columns come with the first row.
                // AssignedUsersQuantitywise: a page by lines (page, type, assigned or not, with the
                // columns, filter, carton-wise).
                case CoreTransactionsMethods.GetAssignedUsersDetails:
                case CoreTransactionsMethods.GetAssignedUsers:
                    AssignedUsers[] arrDocs;
                    if (arrParams[1] == null)
                        arrDocs = objAllocation.LoadAllocatedUserDetails(Convert.ToInt32(arrParams[2]), Convert.ToInt32(arrParams[3]), Convert.ToInt32(arrParams[4]),
                            (AllocationType)arrParams[5], Convert.ToBoolean(arrParams[6]), true, iCompanyId, 0, ref strErrorMsg, Convert.ToInt32(arrParams[8]));
                    else
                        arrDocs = objAllocation.LoadAllocatedUserDetailsLinewise(Convert.ToInt32(arrParams[1]), (AllocationType)arrParams[2], Convert.ToBoolean(arrParams[3]),
                            Convert.ToBoolean(arrParams[4]), iCompanyId, (AllocationDataFilter)arrParams[5], ref strErrorMsg, Convert.ToInt32(arrParams[7]), Convert.ToBoolean(arrParams[8]));
                    return Compression.Convert(new Output { ReturnData = arrDocs, Message = strErrorMsg ?? string.Empty, Status = string.IsNullOrEmpty(strErrorMsg) });

                // the documents given to users (documents, type, user); ReturnData 0 when saved.
                // AssignedUsersQuantitywise's save (SetAllocationProgress) sends the lines as well
                // (documents, lines, type, line-wise, user).
                case CoreTransactionsMethods.SaveAssignedUsers:
                    int iSaved = objAllocation.SaveAllocateUsersDetails(iCompanyId, (List<AllocationData>)arrParams[1], (AllocationType)arrParams[3], ref strErrorMsg,
                        Convert.ToInt32(arrParams[4]));
                    return Compression.Convert(new Output { ReturnData = iSaved, Message = strErrorMsg ?? string.Empty, Status = iSaved });

                case CoreTransactionsMethods.SetAllocationProgress:
                    int iSavedLines = objAllocation.SaveAllocateUsersDetailsNew(iCompanyId, (List<AllocationData>)arrParams[1], (List<AllocationLineWise>)arrParams[2],
                        (AllocationType)arrParams[4], Convert.ToBoolean(arrParams[5]), ref strErrorMsg, Convert.ToInt32(arrParams[6]));
                    return Compression.Convert(new Output { ReturnData = iSavedLines, Message = strErrorMsg ?? string.Empty, Status = iSavedLines });

                // the grids' columns (columns, type; AssignedUsersQuantitywise: body or header).
                case CoreTransactionsMethods.SetSelectedColumns:
                    int iColumns = objAllocation.SaveAllocateUserCustomization(iCompanyId, (List<GridCustomization>)arrParams[1], (AllocationType)arrParams[2], ref strErrorMsg);
                    return Compression.Convert(new Output { ReturnData = iColumns, Message = strErrorMsg ?? string.Empty, Status = iColumns });

                case CoreTransactionsMethods.SetAssignedUsersCustomization:
                    int iBodyColumns = objAllocation.SaveAllocateUserCustomizationNew(iCompanyId, (List<GridCustomization>)arrParams[1], (AllocationType)arrParams[2],
                        Convert.ToBoolean(arrParams[3]), ref strErrorMsg);
                    return Compression.Convert(new Output { ReturnData = iBodyColumns, Message = strErrorMsg ?? string.Empty, Status = iBodyColumns });

                // a document's lines (voucher type, document, assigned or not, type, with the
                // columns, filter) and one line's allocated quantities (the quantity, user, status
                // of each).
                case CoreTransactionsMethods.GetAssignedUsersLinewise:
                case CoreTransactionsMethods.GetAllocationLines:
                    List<AllocationLineWise> lstLines = objAllocation.GetAllocationLineWise(Convert.ToInt32(arrParams[1]), Convert.ToInt32(arrParams[2]), Convert.ToBoolean(arrParams[3]),
                        (AllocationType)arrParams[4], Convert.ToBoolean(arrParams[5]), (AllocationDataFilter)arrParams[6], iCompanyId, ref strErrorMsg, Convert.ToInt32(arrParams[8]));
                    return Compression.Convert(new Output { ReturnData = lstLines, Message = strErrorMsg ?? string.Empty, Status = string.IsNullOrEmpty(strErrorMsg) });

                case CoreTransactionsMethods.GetAllocationsQtyData:
                    object[][] arrQty = objAllocation.GetAllocationQtyDetails((AllocationLineWise)arrParams[1], iCompanyId, ref strErrorMsg);
                    return Compression.Convert(new Output { ReturnData = arrQty, Message = strErrorMsg ?? string.Empty, Status = string.IsNullOrEmpty(strErrorMsg) });

                // the allocations of the documents (and lines) taken off (documents, lines, type);
                // Status 0 when done.
                case CoreTransactionsMethods.RemoveAllocation:
                    int iRemoved = objAllocation.DeleteAllocateUserDetails((List<AllocationData>)arrParams[1], (List<AllocationLineWise>)arrParams[2], iCompanyId, ref iErrorNo,
                        ref strErrorMsg, (AllocationType)arrParams[4]);
                    return Compression.Convert(new Output { ReturnData = iRemoved, Message = strErrorMsg ?? string.Empty, Status = iRemoved });

                // wndLoadSummary: each employee's pending work (by lines on the new screen);
                // wndEmployeeDocDetails: an employee's documents.
                case CoreTransactionsMethods.LoadSummaryGet:
                    LoadSummary[] arrSummary = arrParams.Length > 1 && Convert.ToBoolean(arrParams[1])
                        ? objAllocation.LoadSummaryLinewise(iCompanyId, ref strErrorMsg) : objAllocation.LoadSummary(iCompanyId, ref strErrorMsg);
                    return Compression.Convert(new Output { ReturnData = arrSummary, Message = strErrorMsg ?? string.Empty, Status = string.IsNullOrEmpty(strErrorMsg) });

                case CoreTransactionsMethods.GetEmployeeDocDetails:
                    LoadEmpDocDetails[] arrEmpDocs = arrParams.Length > 2 && Convert.ToBoolean(arrParams[2])
                        ? objAllocation.LoadDetailsbyEmpIdLinewise(iCompanyId, ref strErrorMsg, Convert.ToInt32(arrParams[1]))
                        : objAllocation.LoadDetailsbyEmpId(iCompanyId, ref strErrorMsg, Convert.ToInt32(arrParams[1]));
                    return Compression.Convert(new Output { ReturnData = arrEmpDocs, Message = strErrorMsg ?? string.Empty, Status = string.IsNullOrEmpty(strErrorMsg) });

                // wndMove: the skids in a location (the from-location) and the moves saved (moves,
                // user); Status 2 when the stock voucher was not posted.
                case CoreTransactionsMethods.GetMoveDetails:
                    MoveData[] arrMoves = objAllocation.LoadMoveDetails((Move)arrParams[1], iCompanyId, strErrorMsg);
                    return Compression.Convert(new Output { ReturnData = arrMoves, Message = strErrorMsg ?? string.Empty, Status = arrMoves != null });

                case CoreTransactionsMethods.SaveMovehdr:
                    int iMoved = objAllocation.SaveMoveDetails((List<Move>)arrParams[1], iCompanyId, Convert.ToInt32(arrParams[3]), ref strErrorMsg, ref iErrorNo);
                    return Compression.Convert(new Output { ReturnData = iMoved, Message = strErrorMsg ?? string.Empty, Status = iMoved != 0 ? 2 : iErrorNo });

                // the test buttons' mobile lists: pending work (base and target voucher types,
                // columns, rows a page, page, status, assigned or not, user, language, bin,
                // document, today only), the counts of voucher types (types, status, assigned or
                // not, user, bin, today only), a document's allocated lines (voucher type, number,
                // document, user, status, group, assigned or not), an allocation type's count
                // (type, status, assigned or not, user), its columns (type, language), a page of it
                // (columns, rows a page, page, type, status, assigned or not, user, language) and
                // the documents' progress saved (documents, type, user).
                case CoreTransactionsMethods.GetPendingWork:
                    MobileVoucherList objPending = objAllocation.GetMobileVoucherList(Convert.ToInt32(arrParams[1]), Convert.ToInt32(arrParams[2]), Convert.ToInt32(arrParams[3]),
                        Convert.ToInt32(arrParams[4]), Convert.ToInt32(arrParams[5]), (AllocationStatus)arrParams[6], Convert.ToBoolean(arrParams[7]), Convert.ToInt32(arrParams[8]),
                        iCompanyId, ref strErrorMsg, Convert.ToInt32(arrParams[10]), Convert.ToInt32(arrParams[11]), Convert.ToInt32(arrParams[12]), Convert.ToBoolean(arrParams[13]));
                    return Compression.Convert(new Output { ReturnData = objPending, Message = strErrorMsg ?? string.Empty, Status = string.IsNullOrEmpty(strErrorMsg) });

                case CoreTransactionsMethods.GetProgress:
                    object[][] arrCounts = objAllocation.GetVouchersCounts((int[])arrParams[1], (AllocationStatus)arrParams[2], Convert.ToBoolean(arrParams[3]), Convert.ToInt32(arrParams[4]),
                        iCompanyId, Convert.ToInt32(arrParams[6]), Convert.ToBoolean(arrParams[7]), ref strErrorMsg);
                    return Compression.Convert(new Output { ReturnData = arrCounts, Message = strErrorMsg ?? string.Empty, Status = string.IsNullOrEmpty(strErrorMsg) });

                case CoreTransactionsMethods.GetPending:
                    List<AllocatedLine> lstAllocated = objAllocation.GetAllocatedLines(Convert.ToInt32(arrParams[1]), Convert.ToString(arrParams[2]), Convert.ToInt32(arrParams[3]),
                        Convert.ToInt32(arrParams[4]), (AllocationStatus)arrParams[5], iCompanyId, Convert.ToString(arrParams[7]), Convert.ToBoolean(arrParams[8]), ref strErrorMsg);
                    return Compression.Convert(new Output { ReturnData = lstAllocated, Message = strErrorMsg ?? string.Empty, Status = string.IsNullOrEmpty(strErrorMsg) });

                case CoreTransactionsMethods.SetAllocationStatus:
                    int iCount = objAllocation.GetVouchersCount((AllocationType)arrParams[1], (AllocationStatus)arrParams[2], Convert.ToBoolean(arrParams[3]), Convert.ToInt32(arrParams[4]),
                        iCompanyId, ref strErrorMsg);
                    return Compression.Convert(new Output { ReturnData = iCount, Message = strErrorMsg ?? string.Empty, Status = iCount });

                case CoreTransactionsMethods.GetAssignedCount:
                    List<GridCustomization> lstColumns = objAllocation.LoadCustomization((AllocationType)arrParams[1], iCompanyId, ref strErrorMsg, Convert.ToInt32(arrParams[3]));
                    return Compression.Convert(new Output { ReturnData = lstColumns, Message = strErrorMsg ?? string.Empty, Status = string.IsNullOrEmpty(strErrorMsg) });

                case CoreTransactionsMethods.GetAssignedProgress:
                    object[][] arrPage = objAllocation.LoadAllocationData(Convert.ToInt32(arrParams[1]), Convert.ToInt32(arrParams[2]), Convert.ToInt32(arrParams[3]), (AllocationType)arrParams[4],
                        (AllocationStatus)arrParams[5], Convert.ToBoolean(arrParams[6]), Convert.ToInt32(arrParams[7]), iCompanyId, ref strErrorMsg, Convert.ToInt32(arrParams[9]));
                    return Compression.Convert(new Output { ReturnData = arrPage, Message = strErrorMsg ?? string.Empty, Status = string.IsNullOrEmpty(strErrorMsg) });

                case CoreTransactionsMethods.SaveAllocationProgress:
                case CoreTransactionsMethods.SaveAssignedStatus:
                    int iUpdated = objAllocation.UpdateAllocateUser((List<AllocationProgress>)arrParams[1], (AllocationType)arrParams[2], Convert.ToInt32(arrParams[3]), ref strErrorMsg, iCompanyId);
                    return Compression.Convert(new Output { ReturnData = iUpdated, Message = strErrorMsg ?? string.Empty, Status = iUpdated });

                // wndAssignedUsersNew (ucAssignedUsers): the deletion of allocations (documents, lines,
                // type); ReturnData 0 when deleted. Its pages by lines and a document's lines are
                // GetAssignedUsers' and GetAllocationLines' requests under other names.
                case CoreTransactionsMethods.DeleteAssignedUsers:
                    int iDeleted = objAllocation.DeleteAllocateUserDetails((List<AllocationData>)arrParams[1], (List<AllocationLineWise>)arrParams[2], iCompanyId, ref iErrorNo, ref strErrorMsg,
                        (AllocationType)arrParams[4]);
                    return Compression.Convert(new Output { ReturnData = iDeleted, Message = strErrorMsg ?? string.Empty, Status = iDeleted });

                // its test button: the pending documents with their progress (as GetPendingWork,
                // without bin, document or today's filter), the counts of voucher types (types,
                // status, assigned or not, user, today only) and a document's allocated lines
                // (voucher type, number, document, user, status); the documents' progress saved is
                // SaveAssignedStatus' request.
                case CoreTransactionsMethods.GetVouchersCountwithAllocProgress:
                    MobileVoucherList objProgressList = objAllocation.GetMobileVoucherList(Convert.ToInt32(arrParams[1]), Convert.ToInt32(arrParams[2]), Convert.ToInt32(arrParams[3]),
                        Convert.ToInt32(arrParams[4]), Convert.ToInt32(arrParams[5]), (AllocationStatus)arrParams[6], Convert.ToBoolean(arrParams[7]), Convert.ToInt32(arrParams[8]),
                        iCompanyId, ref strErrorMsg, Convert.ToInt32(arrParams[10]), 0, 0, false);
                    return Compression.Convert(new Output { ReturnData = objProgressList, Message = strErrorMsg ?? string.Empty, Status = string.IsNullOrEmpty(strErrorMsg) });

                case CoreTransactionsMethods.GetLoadSummary:
                    object[][] arrTypeCounts = objAllocation.GetVouchersCounts((int[])arrParams[1], (AllocationStatus)arrParams[2], Convert.ToBoolean(arrParams[3]), Convert.ToInt32(arrParams[4]),
                        iCompanyId, 0, Convert.ToBoolean(arrParams[6]), ref strErrorMsg);
                    return Compression.Convert(new Output { ReturnData = arrTypeCounts, Message = strErrorMsg ?? string.Empty, Status = string.IsNullOrEmpty(strErrorMsg) });

                case CoreTransactionsMethods.GetAllocationProgress:
                    List<AllocatedLine> lstProgress = objAllocation.GetAllocatedLines(Convert.ToInt32(arrParams[1]), Convert.ToString(arrParams[2]), Convert.ToInt32(arrParams[3]),
                        Convert.ToInt32(arrParams[4]), (AllocationStatus)arrParams[5], iCompanyId, string.Empty, true, ref strErrorMsg);
                    return Compression.Convert(new Output { ReturnData = lstProgress, Message = strErrorMsg ?? string.Empty, Status = string.IsNullOrEmpty(strErrorMsg) });

                default:
                    return ServeBudgetPlanning(arrParams, objSession);
            }
        }
    }
}
