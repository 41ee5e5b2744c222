/*
 * A user control that shows a header and a message; the second constructor copies strHeader into
 * TBOption and strMessage into TBMessege after InitializeComponent builds them.
 */
using System.Windows;
using System.Windows.Controls;

namespace FControls
{
    /// <summary>
    /// Interaction logic for COptionMessageCtrl.xaml
    /// </summary>
    public partial class COptionMessageCtrl : UserControl
    {
        public COptionMessageCtrl()
        {
            InitializeComponent();
        }
        public COptionMessageCtrl(CHeaderMessage obj)
        {
            InitializeComponent();
            this.TBMessege.Text = obj.strMessage;
            this.TBOption.Text = obj.strHeader;

        }

    }
}
