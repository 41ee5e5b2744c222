/*
 * User control with no logic of its own; the constructor just loads its XAML content.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.ServiceModel;
using System.Resources;

namespace FControls
{
    public partial class ScheduledRectangle : UserControl
    {
        public ScheduledRectangle()
        {
            InitializeComponent();
        }
    }
}
