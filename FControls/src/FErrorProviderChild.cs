/*
 * Builds a 12-unit red circle showing a white "!" and uses the public text block as its tooltip,
 * so setting that block's text sets the hover message.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace FControls
{
    /// <summary>
    /// The error mark put beside a control that failed validation; tbToolTip holds the message.
    /// </summary>
    public class FErrorProviderChild : UserControl
    {
        public TextBlock tbToolTip;

        public FErrorProviderChild()
        {
            // Created before the border, because the border's initializer assigns it as the
            // tooltip.
            tbToolTip = new TextBlock();
            Border brdMark = new Border
            {
                Width = 12,
                Height = 12,
                CornerRadius = new CornerRadius(6),
                Background = Brushes.Red,
                Child = new TextBlock { Text = "!", Foreground = Brushes.White, FontWeight = FontWeights.Bold, HorizontalAlignment = HorizontalAlignment.Center, FontSize = 9 },
                ToolTip = tbToolTip
            };
            Content = brdMark;
        }
    }
}
