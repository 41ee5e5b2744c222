/*
 * Restricts typing in a grid column's edit TextBox to characters that convert to a decimal, plus
 * one decimal point, by hooking a preview-text handler when a cell enters edit mode.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DradeVel.UI
{
    /// <summary>
    /// Grid for Drilling new GST Returns
    /// </summary>
    public partial class grdNewGSTReturns : Grid
    {
        public class DataGridNumericColumn : DataGridTextColumn
        {
            protected override object PrepareCellForEdit(FrameworkElement editingElement, RoutedEventArgs editingEventArgs)
            {
                var textBox = editingElement as TextBox;
                textBox.PreviewTextInput += OnPreviewTextInput;
                return base.PrepareCellForEdit(editingElement, editingEventArgs);
            }

            private void OnPreviewTextInput(object sender, TextCompositionEventArgs e)
            {
                try
                {
                    TextBox textBox = sender as TextBox;
                    string existingTextInBox = textBox.Text;
                    string textAttempted = e.Text;

                    if (textAttempted == ".")
                    {
                        // A second point is rejected by converting the lone ".", which throws and
                        // lands in the catch; a first point passes untouched.
                        if (existingTextInBox.Contains("."))
                        {
                            Convert.ToDecimal(textAttempted);
                        }
                    }
                    else
                    {
                        // Only the typed chunk is checked, not the resulting text: "7" converts,
                        // "a" throws and is blocked.
                        Convert.ToDecimal(textAttempted);
                    }
                }
                catch
                {
                    // Marking the event handled keeps the character out of the TextBox.
                    e.Handled = true;
                }
            }
        }
    }
}
