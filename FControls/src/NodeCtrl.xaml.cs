/*
 * Loads the control's XAML-defined content through InitializeComponent and adds no behaviour of
 * its own.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace FControls
{
    /// <summary>
    /// Interaction logic for NodeCtrl.xaml
    /// </summary>
    public partial class NodeCtrl : UserControl
    {
        public NodeCtrl()
        {
            InitializeComponent();
        }
    }
}
