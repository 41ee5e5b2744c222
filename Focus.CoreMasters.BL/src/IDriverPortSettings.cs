/*
 * Declares an assembly-internal WCF contract that saves and reads a company's POS driver port
 * settings. Only the save reports errors.
 */
using Focus.CoreMasters.DataStructs;
using System.ServiceModel;


namespace Focus.CoreMasters.BL
{
    [ServiceContract]
    interface IDriverPortSettings
    {
        [OperationContract]
        bool SavePOSConfSettings(DriverPortSettingsStruct objDriverPortSettings, int iCompanyId, ref int iErrorNo,
         ref string strErrorMsg);

        [OperationContract]
        DriverPortSettingsStruct GetPOSConfSettings( int iCompanyId);
    }
}
