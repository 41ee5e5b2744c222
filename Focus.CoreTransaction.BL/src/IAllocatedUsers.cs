/*
 * Declares the contract for allocating users: loading summaries and per-employee document details,
 * saving allocations of a given AllocationType (with a variant that also takes line-wise body
 * rows), and paging allocated-user rows. Failures come back through the ref strErrorMsg argument,
 * so callers pass a variable and read it after each call.
 */
using System.Collections.Generic;
using System.Data.SqlClient;
using Focus.CoreTransaction.DataStructs;


namespace Focus.CoreTransaction.BL
{
    public interface iAllocatedUsers
    {
        LoadSummary[] LoadSummary(int iCompanyId, ref string strErrorMsg); 
        LoadEmpDocDetails[] LoadDetailsbyEmpId(int iCompanyId, ref string strErrorMsg, int iEmpId);
        int SaveAllocateUsersDetails(int iCompanyId, List<AllocationData> objLstAssignedUsers, AllocationType AUType, ref string strErrorMsg, int CreatedBy);
        int SaveAllocateUsersDetailsNew(int iCompanyId, List<AllocationData> objLstAssignedUsers, List<AllocationLineWise> lstAssignedUsersLineWiseBodyDet, AllocationType AUType, bool bLineWiseAlloc, ref string strErrorMsg, int CreatedBy);
        AssignedUsers[] LoadAllocatedUserDetails(int iColumnCount, int iNoOfColumnsInPage, int iPageNo, AllocationType AUType, bool bAllocated, bool bGetCustomization, int iCompanyId, int iUserId, ref string strErrorMsg, int iLanguageId);
    }
}
