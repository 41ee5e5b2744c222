/*
 * Declares WCF operations for unit conversion details, keyed by company, base unit and product:
 * list products, read the conversions for one pair, save an array of rows and delete by pair.
 * Errors come back through a ref number and a ref message.
 */
using System.Collections.Generic;
using System.ServiceModel;
using Focus.CoreMasters.DataStructs;

namespace Focus.CoreMasters.BL
{
    [ServiceContract]
    public interface IUnitConversion
    {
        [OperationContract]
        void DeleteUnitConversionDetails(int iCompanyId, int iBaseUnit, int iProduct, ref int iErrorNo, ref string strErrorMsg);

        [OperationContract]
        List<UnitConversionStruct> GetProducts(int iCompanyId, ref int iErrorNo, ref string strErrorMsg);

        [OperationContract]
        List<UnitConversionStruct> getUnitConversionDetailsList(int iCompanyId, int iBaseUnitId, int iProductId, ref int iErrorNo, ref string strErrorMsg);


        [OperationContract]
        void saveUnitConversionDet(int iCompanyId, UnitConversionStruct[] objUnitConversionStruct, ref int iErrorNo, ref string strErrorMsg);
    }
}
