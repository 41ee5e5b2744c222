using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace FControls
{
    /// <summary>
    /// A combo box that, when mandatory, is marked red while it is left without a choice.
    /// </summary>
    public class FComboBox : ComboBox
    {
        private Brush m_brBorder;

        public FComboBox()
        {
            LostFocus += FComboBox_LostFocus;
        }

        public bool IsMandatory { get; set; }

        private void FComboBox_LostFocus(object sender, RoutedEventArgs e)
        {
            if (m_brBorder == null)
                m_brBorder = BorderBrush;
            BorderBrush = IsMandatory && SelectedItem == null ? Brushes.Red : m_brBorder;
        }
    }
}
