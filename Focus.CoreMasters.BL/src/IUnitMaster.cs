using System.ServiceModel;
using Focus.CoreMasters.DataStructs;

namespace Focus.CoreMasters.BL
{
    /// <summary>
    /// Unit master contract; errors are returned through the ref error number and message.
    /// </summary>
    [ServiceContract]
    public interface IUnitMaster
    {
        /// <summary>
        /// Returns every unit for the company, taking no filter.
        /// </summary>
        [OperationContract]
        UnitMasterDs[] getAllUnits(int iCompanyId, ref int iErrorNo, ref string strErrorMsg);

        [OperationContract]
        void saveUnitMaster(int iCompanyId, UnitMasterDs[] objUnitMasterDs, ref int iErrorNo, ref string strErrorMsg);

        /// <summary>
        /// Function to get the count of unit being referred
        /// in UnitConversionDetails Table.
        /// </summary>
        /// <param name="iUnitId">Unit Id that needs to be checked.</param>
        /// <param name="iErrorNo">Return 0 for success and other value for failure</param>
        /// <param name="strErrorMsg">Error message on faliure.</param>
        /// <returns>Refercount</returns>
        [OperationContract]
        int getUnitConDetCount_andDelIfZero(int iCompanyId, int iUnitId, ref int iErrorNo, ref string strErrorMsg);

        /// <summary>
        /// Delete Unit Master based on the Unit Id
        /// </summary>
        /// <param name="iUnitId">Unit Id which need to be Deleted</param>
        /// <param name="iErrorNo">Return 0 for success and other value for failure</param>
        /// <param name="strErrorMsg">Error message on faliure.</param>
        [OperationContract]
        void deleteUnitMasterById(int iCompanyId, int iUnitId, ref int iErrorNo, ref string strErrorMsg);
    }
}
