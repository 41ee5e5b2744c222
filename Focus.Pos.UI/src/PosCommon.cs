using System;
using System.ServiceModel;
using Focus.CoreTransaction.UI;
using Focus.CoreTransaction.UI.PosService;
using Focus.Pos.BusinessObjects;

namespace Focus.Pos.UI
{
    /// <summary>
    /// What the POS screens share: looking up, through the POS service, the voucher type of a
    /// voucher the POS preferences name (their posting vouchers are stored by voucher id).
    /// </summary>
    public static class PosCommon
    {
        /// <summary>
        /// The voucher type of the voucher with the given id; 0 when there is none or the service
        /// does not acknowledge.
        /// </summary>
        public static int GetVoucherType(int iVoucherId)
        {
            if (iVoucherId == 0)
                return 0;
            PosServicesClient objService = new PosServicesClient("wsHttpPos", new EndpointAddress(GlobalPref.PosEndPoint));
            try
            {
                RequestVoucher objRequest = new RequestVoucher();
                objRequest.AccessToken = string.Empty;
                objRequest.CompanyID = GlobalPref.CompId;
                objRequest.VoucherData = new Voucher { Id = iVoucherId };
                ResponseVoucher objResponse = objService.GetVoucherType(objRequest);
                if (objResponse.Acknowledge != AcknowledgeType.Success || objResponse.VoucherData == null)
                    return 0;
                return objResponse.VoucherData.VoucherType;
            }
            finally
            {
                if (objService.State == CommunicationState.Opened)
                    objService.Close();
                else
                    objService.Abort();
            }
        }
    }
}
