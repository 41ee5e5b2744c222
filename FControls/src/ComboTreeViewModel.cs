using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Media;

namespace FControls
{
    /// <summary>
    /// A node of the field and date-range trees of the advanced filter: its caption, its id, the
    /// field it stands for (leaf nodes), and its child nodes, which get this node as their Parent.
    /// </summary>
    public class ComboTreeViewModel : INotifyPropertyChanged
    {
        private bool m_bExpanded;

        public event PropertyChangedEventHandler PropertyChanged;

        public ComboTreeViewModel(string strTitle, List<ComboTreeViewModel> lstChildren)
        {
            Title = strTitle;
            Children = lstChildren;
            if (lstChildren != null)
            {
                foreach (ComboTreeViewModel objChild in lstChildren)
                    objChild.Parent = this;
            }
        }

        public string Title { get; set; }
        public int Id { get; set; }
        public List<ComboTreeViewModel> Children { get; set; }
        public ComboTreeViewModel Parent { get; set; }
        public bool IsParent { get; set; }
        public ImageSource ItemImage { get; set; }
        public FilterClass.DynamicFilterFields DynamicField { get; set; }

        public bool IsExpanded
        {
            get { return m_bExpanded; }
            set
            {
                m_bExpanded = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("IsExpanded"));
            }
        }

        public override string ToString()
        {
            return Title;
        }
    }
}
