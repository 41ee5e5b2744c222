/*
 * Builds a dialog in code with a master option control for iMasterTypeId and OK/Cancel buttons. OK
 * closes it only when the control reports a positive SelectedID, which it copies into SelectedId.
 * Cancel closes it through IsCancel, leaving SelectedId at 0.
 */
using System.Windows;
using System.Windows.Controls;
using Focus.Common.DataStructs;

namespace FControls
{
    /// <summary>
    /// Finds one master of a master type: the look-up box offers the masters whose name starts
    /// with the typed text; OK gives the chosen one's id in SelectedId.
    /// </summary>
    public class wndSerachMaster : FPopupWindow
    {
        private readonly FOptionControl m_optMaster;

        public wndSerachMaster(int iMasterTypeId)
        {
            Title = "Search";
            Width = 360;
            SizeToContent = SizeToContent.Height;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;

            // The control is kept in a field because btnOk_Click reads its SelectedID and the
            // Loaded handler focuses it.
            m_optMaster = new FOptionControl { OptionType = OptionControlType.Master, MasterTypeId = iMasterTypeId, Margin = new Thickness(8) };
            Button btnOk = new Button { Content = "OK", Width = 75, Margin = new Thickness(0, 0, 8, 8), IsDefault = true };
            Button btnCancel = new Button { Content = "Cancel", Width = 75, Margin = new Thickness(0, 0, 8, 8), IsCancel = true };
            btnOk.Click += btnOk_Click;

            StackPanel pnlButtons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            pnlButtons.Children.Add(btnOk);
            pnlButtons.Children.Add(btnCancel);
            StackPanel pnlMain = new StackPanel();
            pnlMain.Children.Add(m_optMaster);
            pnlMain.Children.Add(pnlButtons);
            Content = pnlMain;
            // Focus is set after Loaded, once the control has been laid out inside the window.
            Loaded += (s, e) => m_optMaster.Focus1();
        }

        public int SelectedId { get; private set; }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // An ID of zero or below means nothing was chosen, so the dialog stays open.
            if (m_optMaster.SelectedID <= 0)
                return;
            SelectedId = m_optMaster.SelectedID;
            // Setting DialogResult closes a window opened with ShowDialog and returns true to the
            // caller.
            DialogResult = true;
        }
    }
}
