using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Focus.Common.DataStructs;
using WelneTor;

namespace Focus.Masters.UI
{
    /// <summary>
    /// The masters of one master type as a tree with check boxes (FControls' MasterTree), for the
    /// screens that let the user pick the masters a job runs on.
    /// </summary>
    public class ucMasterHome : UserControl
    {
        private readonly MasterTree m_trMasters = new MasterTree();
        private readonly StackPanel m_pnlSelectAll = new StackPanel { Orientation = Orientation.Horizontal, Visibility = Visibility.Collapsed };

        public ucMasterHome()
        {
            Button btnSelectAll = new Button { Content = "Select All", Margin = new Thickness(2) };
            btnSelectAll.Click += (s, e) => SelectAllMasters(true);
            Button btnClearAll = new Button { Content = "Clear All", Margin = new Thickness(2) };
            btnClearAll.Click += (s, e) => SelectAllMasters(false);
            m_pnlSelectAll.Children.Add(btnSelectAll);
            m_pnlSelectAll.Children.Add(btnClearAll);
            DockPanel pnlMain = new DockPanel();
            DockPanel.SetDock(m_pnlSelectAll, Dock.Top);
            pnlMain.Children.Add(m_pnlSelectAll);
            pnlMain.Children.Add(m_trMasters);
            Content = pnlMain;
        }

        /// <summary>
        /// The tree picker, view picker and bookmarks of the masters screen: this control shows
        /// only the masters, so these keep what the screen asks and show nothing.
        /// </summary>
        public Visibility ShowSelectTree { get; set; }
        public Visibility ShowSelectView { get; set; }
        public Visibility ShowBookmarks { get; set; }

        /// <summary>
        /// Shows the buttons that check or uncheck every master.
        /// </summary>
        public bool VisibleSelectAllButtons
        {
            get { return m_pnlSelectAll.Visibility == Visibility.Visible; }
            set { m_pnlSelectAll.Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
        }

        /// <summary>
        /// The masters the user has checked (id and name).
        /// </summary>
        public IdNamePair[] SelectedMasters
        {
            get { return m_trMasters.SelectedMasters; }
        }

        /// <summary>
        /// Checks (or unchecks) every master.
        /// </summary>
        public void SelectAllMasters(bool bSelect)
        {
            m_trMasters.CheckAllMaster(bSelect);
        }

        /// <summary>
        /// True where the control only picks masters for a report or job, not for editing them.
        /// </summary>
        public bool IsReportView { get; set; }

        public int MasterTypeId
        {
            get { return m_trMasters.MasterTypeId; }
            set { m_trMasters.MasterTypeId = value; }
        }

        /// <summary>
        /// The ids of the masters the user has checked.
        /// </summary>
        public IEnumerable<int> GetCheckedRowsMasterIds()
        {
            IdNamePair[] arrSelected = m_trMasters.SelectedMasters;
            return arrSelected == null ? new int[0] : arrSelected.Select(p => p.ID).ToArray();
        }
    }
}
