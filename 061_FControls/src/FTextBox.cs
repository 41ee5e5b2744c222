using System.Windows;
using System.Windows.Controls;

namespace FControls
{
    public class FTextBox : TextBox
    {
        public enum FTextBoxType
        {
            Normal,
            Integer,
            Decimal
        }
    }
}
