/*
 * Shows text in a read-only TextBox inside a dark grey box with a thin black border, so the text
 * can be selected and copied but not edited. The TextBox has a transparent background and border,
 * so only the Border's colours show.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace FControls
{
    class CopyBox : Border
    {
        private TextBox txt_value;

        public CopyBox()
        {
            this.Background = new SolidColorBrush(Color.FromRgb(51, 51, 51));
            this.BorderBrush = Brushes.Black;
            this.BorderThickness = new Thickness(1);
            this.txt_value = new TextBox();
            this.txt_value.Background = Brushes.Transparent;
            this.txt_value.BorderBrush = Brushes.Transparent;
            this.txt_value.Margin = new Thickness(3, 1, 3, 1);
            this.txt_value.HorizontalAlignment = HorizontalAlignment.Stretch;
            this.txt_value.VerticalAlignment = VerticalAlignment.Center;
            this.txt_value.Foreground = Brushes.White;
            this.txt_value.IsReadOnly = true;
            this.Child = txt_value;
        }
        public String Text
        {
            // Write-only: callers can set the shown text but cannot read it back through this
            // property.
            set { this.txt_value.Text = value; }
        }
    }
}
