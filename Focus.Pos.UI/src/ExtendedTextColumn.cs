/*
 * Extends the WPF DataGridTextColumn so that display and editing cells follow one
 * HorizontalAlignment setting. The display element gets the value directly, while the editing
 * TextBox gets the matching TextAlignment, because a TextBox aligns its text through that
 * property.
 */
using System.Windows;
using System.Windows.Controls;

namespace Focus.Pos.UI
{
    /// <summary>
    /// A grid text column whose cells stand aligned as HorizontalAlignment says (010's day end:
    /// the reported card amounts, right-aligned).
    /// </summary>
    public class ExtendedTextColumn : DataGridTextColumn
    {
        /// <summary>
        /// Defaults to Left, the enum's first value, when not set.
        /// </summary>
        public HorizontalAlignment HorizontalAlignment { get; set; }

        protected override FrameworkElement GenerateElement(DataGridCell cell, object dataItem)
        {
            FrameworkElement objElement = base.GenerateElement(cell, dataItem);
            objElement.HorizontalAlignment = HorizontalAlignment;
            return objElement;
        }

        protected override FrameworkElement GenerateEditingElement(DataGridCell cell, object dataItem)
        {
            FrameworkElement objElement = base.GenerateEditingElement(cell, dataItem);
            // Stretch, the one value not tested, falls through to TextAlignment.Left; for example,
            // Right gives Right and Center gives Center. Elements that are not a TextBox are
            // returned unchanged.
            if (objElement is TextBox)
                ((TextBox)objElement).TextAlignment = HorizontalAlignment == HorizontalAlignment.Right ? TextAlignment.Right : HorizontalAlignment == HorizontalAlignment.Center ? TextAlignment.Center : TextAlignment.Left;
            return objElement;
        }
    }
}
