using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Focus.Common.DataStructs;

namespace FControls
{
    /// <summary>
    /// Lets the user tick which filter fields wndFilterAdv shows as its default filter. Opens with
    /// the fields flagged IsDefault ticked. OK rewrites IsDefault to the ticks, lists the ticked
    /// fields (Id, header) in ExistingScreenFields and sets Result; Cancel changes nothing.
    /// </summary>
    public partial class wndLoadDefaultFilter : Window
    {
        private FilterClass.DynamicFilterFields[] m_arrDataSource;
        private List<CheckBox> m_lstChecks = new List<CheckBox>();

        public wndLoadDefaultFilter(FilterClass.DynamicFilterFields[] arrDataSource, wndFilterAdv objParent)
        {
            InitializeComponent();
            m_arrDataSource = arrDataSource;
            this.Owner = Window.GetWindow(objParent);
            for (int i = 0; i < m_arrDataSource.Length; i++)
            {
                CheckBox chk = new CheckBox();
                chk.Content = m_arrDataSource[i].FieldHeader;
                chk.IsChecked = m_arrDataSource[i].IsDefault;
                chk.Margin = new Thickness(2);
                m_lstChecks.Add(chk);
                stkFields.Children.Add(chk);
            }
        }

        public int ScreenId { get; set; }
        public bool Result { get; private set; }
        public List<IdNameTag> ExistingScreenFields { get; private set; }
        public FilterClass.DynamicFilterFields[] GetDataSource { get { return m_arrDataSource; } }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            ExistingScreenFields = new List<IdNameTag>();
            for (int i = 0; i < m_arrDataSource.Length; i++)
            {
                m_arrDataSource[i].IsDefault = m_lstChecks[i].IsChecked == true;
                if (m_arrDataSource[i].IsDefault)
                    ExistingScreenFields.Add(new IdNameTag(m_arrDataSource[i].Id, m_arrDataSource[i].FieldHeader, null));
            }
            Result = true;
            Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
