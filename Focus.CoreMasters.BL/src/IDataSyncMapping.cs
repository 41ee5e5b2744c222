using System.Collections.Generic;
using Focus.CoreMasters.DataStructs;
using  Focus.Common.DataStructs;

namespace Focus.CoreMasters.BL
{
    /// <summary>
    /// This Interface is used for the below
    /// *  used to save,update and get the Mapping Masters to the master tables
    /// </summary>
    public interface IDataSyncMapping
    {
        /// <summary>
        /// To Get ProductName
        /// </summary>
        List<IdNamePair> GetProductNames(int iCompId);
        /// <summary>
        /// To Get all accounts
        /// </summary>
        List<IdNamePair> GetAccounts(int iCompId);
        /// <summary>
        /// To Get all vouchers
        /// </summary>
        List<IdNamePair> GetVouchers(int iCompId);
        /// <summary>
        /// To Set Mapping between Requested Company and Mapping Company
        /// </summary>
        void SaveMappingData(int iCompanyId, ref int iErrorNo,ref string strErrorMsg, ref Mapping objMappingStruct);

        /// <summary>
        /// To Delete the Mapping Details based on the Target Company and User
        /// </summary>
        void DeleteMappingData(int iCompanyId, int iMappingId, ref int iErrorNo, ref string strErrorMsg);
        /// <summary>
        /// To Update the MappingData
        /// </summary>
        void UpdateMappingData(int iCompanyId, ref int iErrorNo, ref string strErrorMsg,
                                            ref Mapping objMappingStruct,
                                            List<MasterMappingDetails> lstTagDeletedData,
                                            List<VoucherFieldIdsCollection> lstDeletedVchrs);
        
        /// <summary>
        /// To Get MappingData based on Target Company and User
        /// </summary>
        void GetMappingData(int iCompanyId,  ref int iErrorNo,  ref string strErrorMsg,
                                                ref Mapping objDataSyncMappingStruct);
        /// <summary>
        /// To Check whether Master Name Exist or Not in MasterIds
        /// if not exist it will get the  master_name from TableName
        /// </summary>
        string GetMasterTableName(int iMasterTypeId, int iCompId, ref string strError);

        /// <summary>
        /// The start and last-sent times are passed as long values, and the result reports the sync
        /// status.
        /// </summary>
        SyncStatus ExportEOD(SyncStatus objEODSync, int iToLocationId, long iStartDateTime, long iLastSentDateTime, int iCompanyID,ref string strErrorMsg, string strExportPath);

        /// <summary>
        /// lstMasterIdCollection is passed by ref so the import can hand back the master ids it
        /// touched.
        /// </summary>
        SyncStatus ImportEOD(int iCompanyID, string strImportPath, bool bIsServer, ref string strErrorMsg, ref List<MasterIdCollection> lstMasterIdCollection, ref int iErrorNo);
    }
}
