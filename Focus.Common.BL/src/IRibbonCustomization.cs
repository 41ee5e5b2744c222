/*
 * Declares a WCF contract to save, fetch and delete ribbon customization. Saving and fetching are
 * per user and company; deletion is by voucher type and company.
 */
using System.ServiceModel;
using Focus.Common.DataStructs;
namespace Focus.Common.BL
{
     [ServiceContract]
    public interface IRibbonCustomization
    {
         [OperationContract]
         void SaveRibbonDetails(RibbonStructure objData, int iUserId, int CompanyId);

         [OperationContract]
         RibbonStructure GetRibbonDetails(string strFormName, int iUserId, int iCompanyId);

         [OperationContract]
         bool DeleteRibbonDetails(int iVoucherType,int iCompId);
    }
}
