/*
 * A small picture box with a Browse button below it. The constructor stacks a fixed-height image
 * over the button, and a click opens a file dialog. The chosen file is loaded into the image
 * through ImageSource.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Microsoft.Win32;

namespace FControls
{
    /// <summary>
    /// Shows a picture and lets the user choose one from a file (Browse); ImageSource is the picture.
    /// </summary>
    public class FImageCtrl : UserControl
    {
        /// <summary>
        /// Uniform keeps the picture's aspect ratio inside the fixed 80-unit height.
        /// </summary>
        private readonly Image m_img = new Image { Height = 80, Stretch = Stretch.Uniform };

        public FImageCtrl()
        {
            Button btnBrowse = new Button { Content = "Browse...", HorizontalAlignment = HorizontalAlignment.Left };
            btnBrowse.Click += btnBrowse_Click;
            StackPanel pnl = new StackPanel();
            pnl.Children.Add(m_img);
            pnl.Children.Add(btnBrowse);
            Content = pnl;
        }

        public ImageSource ImageSource
        {
            get { return m_img.Source; }
            set { m_img.Source = value; }
        }

        private void btnBrowse_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog dlgOpen = new OpenFileDialog { Filter = "Images|*.png;*.jpg;*.jpeg;*.bmp;*.gif" };
            // ShowDialog returns false or null when the user cancels, so only a confirmed choice
            // replaces the picture.
            if (dlgOpen.ShowDialog() == true)
                ImageSource = new BitmapImage(new Uri(dlgOpen.FileName));
        }
    }
}
