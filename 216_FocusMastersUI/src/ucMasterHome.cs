using System.Collections.Generic;
using System.Linq;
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

        public ucMasterHome()
        {
            Content = m_trMasters;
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
