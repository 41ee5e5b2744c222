using System.Windows.Controls;

namespace Focus.Transactions.UI.VoucherTypeActions
{
    /// <summary>
    /// The manual audit log screen FVWindow opens (menu id 230). No part holds its job (no BL
    /// method or service code keeps a manual audit log): only the constructor FVWindow calls; it
    /// shows nothing.
    /// </summary>
    public class AuditLogManual : Grid
    {
        public AuditLogManual()
        {
        }
    }
}
