/*
 * Declares saving and loading of POS printer configuration per company; loading returns a
 * dictionary keyed by integer with untyped object values, so callers must cast each entry.
 */
using Focus.DatabaseFactory;
using System.Data.SqlClient;
using System.Collections.Generic;
using Focus.Common;
using System.ServiceModel;
using Focus.Common.DataStructs;
using Focus.CoreTransaction.DataStructs;


namespace Focus.CoreTransaction.BL
{
    public interface IPOSPrinterConfiguration
    {
        [OperationContract]
        bool SavePosPrinterConfiguration(PrinterConfigHeader PCHeader, string strDeletedRecords, ref string strErrorMsg, int iCompnayId);

        [OperationContract]
        Dictionary<int, object> GetPosPrinterConfiguration(ref string strErrorMsg, int iCompnayId);
    }
}
