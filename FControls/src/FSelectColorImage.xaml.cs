/*
 * Lets the user choose a background as either a picked color or an image, and exposes the choice
 * through public properties for the host to read. The picker's change event and the OK button copy
 * the color into ColorString. Apply records in ColorImage whether the color option was checked,
 * wraps the shown image into BgImage, and closes the hosting FPopupWindow.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace FControls
{
    /// <summary>
    /// Interaction logic for FSelectColorImage.xaml
    /// </summary>
    public partial class FSelectColorImage : UserControl
    {
        public FSelectColorImage()
        {
            InitializeComponent();
        }

        private void rbtColor_Checked(object sender, RoutedEventArgs e)
        {

        }

        public Color ColorString { set; get; }
        public Brush BGColor { set; get; }
        public Boolean ColorImage { set; get; }

        /// <summary>
        /// Keeps ColorString in step with each picker change, so it is current before any button is
        /// pressed.
        /// </summary>
        private void fPicker_SelectedColorChanged(Color obj)
        {
            ColorString = obj;
        }

        public ImageBrush BgImage { set; get; }
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            ColorString = fPicker.SelectedColor;

        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            (this.Parent as FPopupWindow).Close();
        }

        private void BtnApply_Click(object sender, RoutedEventArgs e)
        {

            // IsChecked is a nullable bool, so an unset (null) state counts as the image choice.
            if (rbtColor.IsChecked == true)
            {
                ColorImage = true;
            }
            else
            {
                ColorImage = false;
            }
            ConvertImageBrush();
            (this.Parent as FPopupWindow).Close();
        }

        private void ConvertImageBrush()
        {
            // With no image loaded, BgImage keeps its previous value, which may be null.
            if (ImgControl.ImageSource != null)
            {
                BgImage = new ImageBrush();
                BgImage.ImageSource = ImgControl.ImageSource;
                
            }


        }
    }
}
