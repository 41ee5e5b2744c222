/*
 * Fills a combo box with the names of the public static properties of Colors and shows it as the
 * control's content. SelectedColor turns between a chosen name and a Color value in both
 * directions.
 */
using System.Linq;
using System.Reflection;
using System.Windows.Controls;
using System.Windows.Media;

namespace FControls
{
    /// <summary>
    /// A drop-down of the named colours; SelectedColor is the chosen colour.
    /// </summary>
    public class CustomColorPicker : UserControl
    {
        private readonly ComboBox m_cmbColors = new ComboBox();

        public CustomColorPicker()
        {
            m_cmbColors.ItemsSource = typeof(Colors).GetProperties(BindingFlags.Public | BindingFlags.Static).Select(p => p.Name).ToList();
            Content = m_cmbColors;
        }

        /// <summary>
        /// The chosen colour; transparent while none is chosen.
        /// </summary>
        public Color SelectedColor
        {
            get
            {
                string strName = m_cmbColors.SelectedItem as string;
                // A selected name is converted back to a Color by parsing it with ColorConverter.
                return strName == null ? Colors.Transparent : (Color)ColorConverter.ConvertFromString(strName);
            }
            set
            {
                // Scans the named colours for an exact colour match, taking the first name found
                // if several share a value. A colour with no name clears the selection.
                PropertyInfo objNamed = typeof(Colors).GetProperties(BindingFlags.Public | BindingFlags.Static)
                    .FirstOrDefault(p => (Color)p.GetValue(null, null) == value);
                m_cmbColors.SelectedItem = objNamed == null ? null : objNamed.Name;
            }
        }
    }
}
