/*
 * A TextBox that draws a 2-pixel gray border and marks the preview keyboard-focus event handled,
 * which cancels the focus change.
 */
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows;

namespace FControls
{
   public class FCalctextBox : TextBox
   {      
      protected override void OnRender(System.Windows.Media.DrawingContext drawingContext)
      {        
         BorderThickness = new Thickness(2);
         BorderBrush = System.Windows.Media.Brushes.Gray;
         base.OnRender(drawingContext);
      }

       protected override void OnPreviewGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
       {
           // Because of this the box never takes keyboard focus by itself.
           e.Handled = true;
           base.OnPreviewGotKeyboardFocus(e);
       }
   }
}
