/*
 * User control whose code-behind adds no behaviour; the constructor only builds the content
 * declared in its XAML markup.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.ServiceModel;
using System.Resources;
using Transitionals;
using Transitionals.Controls;
using Transitionals.Transitions;

namespace FControls
{
    public partial class SchedulingRectangle : UserControl
    {
        public SchedulingRectangle()
        {
            InitializeComponent();
        }
    }
}
