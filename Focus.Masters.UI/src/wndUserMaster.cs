using System.Windows;
using System.Windows.Controls;
using FControls;

namespace Focus.Masters.UI
{
    /// <summary>
    /// A master of one master type opened from a voucher (to add one by the name typed, or to see
    /// and edit the one picked): the masters of the type (ucMasterHome) with the one asked for;
    /// closed with OK its result counts as saved, and the voucher reads the master again.
    /// </summary>
    public class wndUserMaster : FPopupWindow
    {
        public wndUserMaster(int iMasterTypeId, int iParentId, int iMasterId)
            : this(iMasterTypeId, iParentId, string.Empty)
        {
        }

        public wndUserMaster(int iMasterTypeId, int iParentId, string strName)
        {
            MasterTypeId = iMasterTypeId;
            Title = string.IsNullOrEmpty(strName) ? "Masters" : strName;
            Width = 640;
            Height = 480;
            Button btnOk = new Button { Content = "OK", IsDefault = true, Width = 80, HorizontalAlignment = HorizontalAlignment.Right };
            btnOk.Click += (sender, e) => { DesignLayoutResults.Saved = true; DialogResult = true; };
            DockPanel pnl = new DockPanel();
            DockPanel.SetDock(btnOk, Dock.Bottom);
            pnl.Children.Add(btnOk);
            pnl.Children.Add(new ucMasterHome { MasterTypeId = iMasterTypeId });
            Content = pnl;
        }

        public int MasterTypeId { get; private set; }

        /// <summary>
        /// A master window opens only for a master type.
        /// </summary>
        public bool CanMasterShowdialog
        {
            get { return MasterTypeId > 0; }
        }

        public MasterWindowResult DesignLayoutResults { get; } = new MasterWindowResult();
    }
}
