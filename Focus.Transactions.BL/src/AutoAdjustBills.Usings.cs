#region Namespace

using System.Data.Common;
using Focus.Common.DataStructs;
using Focus.TranSettings.BL;
using Focus.TranSettings.DataStructs;
using Focus.Transactions.DataStructs;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Focus.Common;
using CoreMasterDs = Focus.CoreMasters.DataStructs;
using Focus.CreditManagement.BL;
using Focus.CreditManagement.DataStructs;
using Focus.CreditManagement.Tasks;
using Focus.Masters.DataStructs;
using Focus.Masters.BL;

#endregion

namespace Focus.Transactions.BL
{
    public partial class AutoAdjustBills
    {
    }
}
