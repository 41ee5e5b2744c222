/*
 * A list box item that keeps its IsChecked dependency property in step with the CheckBox named
 * chkSelect in its template. Changes to the box flow back into IsChecked through its Checked and
 * Unchecked events. Property changes reach the box only after the first render size change, which
 * also copies the current value across. Clicks near the box's left edge and the Space key toggle
 * it unless ReadOnly is set.
 */
using System.Windows.Controls;
using System.Windows;
using System.Windows.Input;

namespace FControls
{
    public class FChkListBoxItem : ListBoxItem
    {
        public static readonly DependencyProperty IsCheckedProperty =
            DependencyProperty.Register ("IsChecked", typeof (bool), typeof (FChkListBoxItem),
                new PropertyMetadata (false, OnIsChecked));

        public bool IsChecked {
            get { return (bool) GetValue (IsCheckedProperty); }
            set { SetValue (IsCheckedProperty, value); }
        }

        /// <summary>
        /// Before the first size change the value stays only in the property, for
        /// OnRenderSizeChanged to copy later.
        /// </summary>
        public static void OnIsChecked (DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            FChkListBoxItem chkListItem = (FChkListBoxItem) sender;
            if (chkListItem.chk != null && chkListItem.bSizeChanged)
                chkListItem.chk.IsChecked = chkListItem.IsChecked;
        }

        public bool ReadOnly { get; set; }

        CheckBox chk;

        /// <summary>
        /// Set on the first render size change and never cleared.
        /// </summary>
        bool bSizeChanged;
        public FChkListBoxItem ()
        {
            bSizeChanged = false;
        }

        /// <summary>
        /// Makes the default style lookup use this type's own style, whose template is expected to
        /// supply chkSelect.
        /// </summary>
        static FChkListBoxItem ()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata (typeof (FChkListBoxItem),
                new FrameworkPropertyMetadata (typeof (FChkListBoxItem)));
        }

        public override void OnApplyTemplate ()
        {
            // Without a chkSelect part, clicks and keys do nothing and IsChecked only holds its
            // value.
            chk = GetTemplateChild ("chkSelect") as CheckBox;
            if (ReadOnly) {
                if (chk != null) {
                    chk.IsEnabled = false;
                }
            }

            if (chk != null) {
                chk.Checked += (s, e) => {
                    IsChecked = true;
                };
                chk.Unchecked += (s, e) => {
                    IsChecked = false;
                };
            }
        }

        protected override void OnRenderSizeChanged (SizeChangedInfo sizeInfo)
        {
            if (!bSizeChanged) {
                bSizeChanged = !bSizeChanged;
                if (chk != null)
                    chk.IsChecked = IsChecked;
            }

            base.OnRenderSizeChanged (sizeInfo);
        }

        protected override void OnPreviewMouseLeftButtonUp (MouseButtonEventArgs e)
        {
            if (chk != null) {
                Point pt = e.GetPosition ((UIElement) chk);
                // Only clicks whose X offset from the checkbox's left edge is 0 to 18 toggle it; X
                // = 25 is ignored.
                if ((pt.X >= 0.0) && (pt.X <= 18.0)) {
                    if (!ReadOnly)
                        chk.IsChecked = !chk.IsChecked;
                }
            }
        }

        protected override void OnPreviewKeyUp (KeyEventArgs e)
        {
            if ((e.Key == Key.Space) && (chk != null)) {
                if (!ReadOnly)
                    chk.IsChecked = !chk.IsChecked;
            }
        }
    }
}
