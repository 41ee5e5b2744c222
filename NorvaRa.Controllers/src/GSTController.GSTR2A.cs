using System.Collections.Generic;

namespace NorvaRa.Controllers
{
    public partial class GSTController
    {
        // The invoices for the GSTR-2 JSON that the GSTR-2A pieces (GSTR2AData, GSTR2ANotifyAndStatus,
        // GSTR2AOnlineOfflineReco) have
        // GSTR2AW.FillGSTR2Data hand back and read again; no piece declares it.
        List<DradeVel.DataStructs.B2BIMPRCMInvoices> lstB2BJSON = new List<DradeVel.DataStructs.B2BIMPRCMInvoices>();
    }
}
