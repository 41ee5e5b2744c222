/*
 * A Grid-based search box that puts keyboard focus in its text box when loaded and on left mouse
 * presses, and can swap its image between a search icon and a cancel icon.
 */
using System.Windows.Controls;
using System.Windows.Input;
using System;
using System.Windows;

namespace FControls
{
    public partial class FSearchControl : Grid
    {
        public FSearchControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Write-only, so it can be set but not read back; true shows Search.png, false shows
        /// ButtonCancel.png.
        /// </summary>
        public bool ShowSearchImage
        {
            set
            {
                System.Windows.Media.Imaging.BitmapImage bitmapImage = new System.Windows.Media.Imaging.BitmapImage();

                // UriSource is set between BeginInit and EndInit so the image loads with the
                // chosen URI.
                bitmapImage.BeginInit();

                if (value == true)
                {
                    bitmapImage.UriSource = new Uri("pack://application:,,,/FControls;component/Resources/Search.png");
                }
                else
                {
                    bitmapImage.UriSource = new Uri("pack://application:,,,/FControls;component/Resources/ButtonCancel.png");
                }

                bitmapImage.EndInit();

                imgClose.Source = bitmapImage;
            }
        }

        private void txtSearch_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            txtSearch.Focus();
        }

        private void Grid_Loaded(object sender, RoutedEventArgs e)
        {
            txtSearch.Focus();
        }
    }
}
