using System.Windows.Controls;

namespace Focus.TranSettings.UI
{
    /// <summary>
    /// A tab of the voucher settings: a panel over the voucher type's settings (m_VArrSource) that
    /// shows them when setFlags is called.
    /// </summary>
    public class FVoucherGrid : Grid
    {
        public CVArrSource m_VArrSource;

        public virtual void setFlags()
        {
        }
    }
}
