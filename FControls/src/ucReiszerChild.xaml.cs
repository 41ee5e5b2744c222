using System.Windows;
using System.Windows.Controls;

namespace FControls
{
    /// <summary>
    /// One item of ucResizer shown inline: the item's header over its control. ucResizer hands the
    /// control to the item's popup (RemoveChildControl) and takes it back (ChildControl).
    /// </summary>
    public partial class ucReiszerChild : UserControl
    {
        private FrameworkElement m_Control;

        public ucReiszerChild(ResizerItems objResizerItems, double dMaxWidth, ref FrameworkElement feChild)
        {
            InitializeComponent();
            tbHeader.Text = objResizerItems.Header;
            this.MaxWidth = dMaxWidth;
            ChildControl = feChild;
        }

        /// <summary>
        /// Places the element in this child; null empties it.
        /// </summary>
        public FrameworkElement ChildControl
        {
            get { return m_Control; }
            set
            {
                m_Control = value;
                grdCtrlHost.Children.Clear();
                if (m_Control != null)
                    grdCtrlHost.Children.Add(m_Control);
            }
        }

        /// <summary>
        /// Takes the element out of this child so another parent can hold it.
        /// </summary>
        public FrameworkElement RemoveChildControl
        {
            set
            {
                if (value != null && grdCtrlHost.Children.Contains(value))
                    grdCtrlHost.Children.Remove(value);
            }
        }
    }
}
