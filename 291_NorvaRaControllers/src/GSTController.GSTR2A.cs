using System.Collections.Generic;

namespace NorvaRa.Controllers
{
    public partial class GSTController
    {
        // The invoices for the GSTR-2 JSON that the GSTR-2A pieces (31, 33, 34) have
        // GSTR2AW.FillGSTR2Data hand back and read again; no piece declares it.
        List<DradeVel.DataStructs.B2BIMPRCMInvoices> lstB2BJSON = new List<DradeVel.DataStructs.B2BIMPRCMInvoices>();
    }
}
