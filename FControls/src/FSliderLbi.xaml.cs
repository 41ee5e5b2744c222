/*
 * A WPF user control that exposes four dependency properties for its XAML and callers to bind to.
 * Only IsSelected has a change callback, which restyles the whole control's font size and text
 * colour.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace FControls
{
    /// <summary>
    /// Interaction logic for FSliderLbi.xaml
    /// </summary>
    public partial class FSliderLbi : UserControl
    {
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(FSliderLbi), new UIPropertyMetadata(null));
        /// <summary>
        /// Defaults to false. WPF does not run the callback for a default value, so a new control
        /// keeps its inherited font and colour until IsSelected first changes.
        /// </summary>
        public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register("IsSelected", typeof(bool), typeof(FSliderLbi), new UIPropertyMetadata(false, OnIsSelectedPropertyPropertyChanged));
        /// <summary>
        /// BorderMargin defaults to zero thickness and BorderMaxWidth to 0.0, and neither has a
        /// callback.
        /// </summary>
        public static readonly DependencyProperty BorderMarginProperty = DependencyProperty.Register("BorderMargin", typeof(Thickness), typeof(FSliderLbi), new UIPropertyMetadata(new Thickness(0)));
        public static readonly DependencyProperty BorderMaxWidthProperty = DependencyProperty.Register("BorderMaxWidth", typeof(double), typeof(FSliderLbi), new UIPropertyMetadata(0.0));


        /// <summary>
        /// Selected sets 14 and blue, and deselected sets 12 and black. These are local values, so
        /// they override any styled or inherited FontSize and Foreground.
        /// </summary>
        protected static void OnIsSelectedPropertyPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var fSlider = (FSliderLbi)sender;
            if (e.NewValue != null)
            {
                if (Convert.ToBoolean(e.NewValue))
                {
                    fSlider.FontSize = 14;
                    fSlider.Foreground = Brushes.Blue;
                }
                else
                {

                    fSlider.FontSize = 12;
                    fSlider.Foreground = Brushes.Black;
                }
            }
        }

        public FSliderLbi()
        {
            InitializeComponent();
        }

        public Thickness BorderMargin
        {
            get => (Thickness)GetValue(BorderMarginProperty);
            set => SetValue(BorderMarginProperty, value);
        }

        public double BorderMaxWidth
        {
            get => (double)GetValue(BorderMaxWidthProperty);
            set => SetValue(BorderMaxWidthProperty, value);
        }

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        /// <summary>
        /// Bindings call SetValue directly and skip these wrappers, so any change logic belongs in
        /// the callback, not here.
        /// </summary>
        public bool IsSelected
        {
            get => (bool)GetValue(IsSelectedProperty);
            set => SetValue(IsSelectedProperty, value);
        }
    }
}
