/*
 * A list view column, 150 wide by default, that shows the value at a named property path.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace FControls
{
    [Serializable()]
    public class OptionColumnDefinition : GridViewColumn
    {


        public OptionColumnDefinition()
        {
            Width = 150;
        }

        public OptionColumnDefinition(string header)
        {
            Width = 150;
            Header = header;
        }

        public OptionColumnDefinition(string header, string property)
        {
            Width = 150;
            Header = header;
            DataPropertyName = property;
        }

        public string DataPropertyName
        {
            // Throws if no Binding has been set yet, since the cast then yields null.
            get { return ((this.DisplayMemberBinding as Binding).Path.Path); }
            set
            {
                // Replaces any earlier display binding.
                DisplayMemberBinding = new Binding(value);
            }
        }
    }
}
