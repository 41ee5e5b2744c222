/*
 * Dialog for editing an RGB color in three text boxes, reading and writing it as a "0x"-prefixed,
 * comma-separated string. Assigning RGBColor splits that string into the boxes and then runs
 * FTextBox_LostFocus, which clamps each box to 0–255 and paints an opaque preview on txtRGBColor.
 * OK stores the boxes as zero-padded text and sets DialogResult to true, while Cancel closes
 * without changing the stored string.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace FControls {
    /// <summary>
    /// wndCustomColor.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class wndCustomColor : FPopupWindow {
        private string HEX_PREFIX = "0x";
        private string m_strRGBColor;

        public wndCustomColor() {
            InitializeComponent();
        }

        public string RGBColor {
            get { return m_strRGBColor; }
            set {
                m_strRGBColor = value;

                // A null or empty value is stored but leaves the boxes alone, and missing parts
                // default to "0": "0x010,200" gives red "010", green "200", blue "0".
                if (!string.IsNullOrEmpty(m_strRGBColor)) {
                    string[] rgb = m_strRGBColor.Replace(HEX_PREFIX, string.Empty).Split(',');
                    this.txtRed.Text = rgb.Length > 0 ? System.Convert.ToString(rgb[0]) : "0";
                    this.txtGreen.Text = rgb.Length > 1 ? System.Convert.ToString(rgb[1]) : "0";
                    this.txtBlue.Text = rgb.Length > 2 ? System.Convert.ToString(rgb[2]) : "0";
                    // The handler ignores its arguments, so nulls suffice to normalize the boxes
                    // and repaint the preview.
                    this.FTextBox_LostFocus(null, null);
                }
            }
        }

        private void btnOK_Click(object sender, RoutedEventArgs e) {
            // Each component is padded to three digits, so 5, 200 and 30 become "0x005,200,030".
            m_strRGBColor = string.Format("0x{0,3},{1,3},{2,3}", System.Convert.ToInt32(this.txtRed.Text).ToString("D3"), System.Convert.ToInt32(this.txtGreen.Text).ToString("D3"), System.Convert.ToInt32(this.txtBlue.Text).ToString("D3"));

            DialogResult = true;
            Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e) {
            Close();
        }

        private void FTextBox_LostFocus(object sender, RoutedEventArgs e) {
            int n;
            // Text that int.TryParse rejects, including overflow, becomes "0". After that the
            // clamp turns "300" into "255" and "-4" into "0", which keeps Convert.ToByte below in
            // range.
            if (!int.TryParse(txtRed.Text, out n)) txtRed.Text = "0";
            txtRed.Text = System.Convert.ToInt32(txtRed.Text) > 255 ? "255" : txtRed.Text;
            txtRed.Text = System.Convert.ToInt32(txtRed.Text) < 0 ? "0" : txtRed.Text;

            if (!int.TryParse(txtGreen.Text, out n)) txtGreen.Text = "0";
            txtGreen.Text = System.Convert.ToInt32(txtGreen.Text) > 255 ? "255" : txtGreen.Text;
            txtGreen.Text = System.Convert.ToInt32(txtGreen.Text) < 0 ? "0" : txtGreen.Text;

            if (!int.TryParse(txtBlue.Text, out n)) txtBlue.Text = "0";
            txtBlue.Text = System.Convert.ToInt32(txtBlue.Text) > 255 ? "255" : txtBlue.Text;
            txtBlue.Text = System.Convert.ToInt32(txtBlue.Text) < 0 ? "0" : txtBlue.Text;

            Color c = new Color();
            c.A = (byte)255;
            c.R = System.Convert.ToByte(txtRed.Text);
            c.G = System.Convert.ToByte(txtGreen.Text);
            c.B = System.Convert.ToByte(txtBlue.Text);

            SolidColorBrush b = new SolidColorBrush();
            b.Color = c;

            txtRGBColor.Background = b;
        }
    }
}
