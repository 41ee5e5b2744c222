/*
 * A WPF grid that re-raises its child controls' events as its own public events, so the hosting
 * window holds the logic. Button clicks are turned into a ClickButtonType read from the clicked
 * button's Tag. Checkbox clicks and prefix text box events pass their original sender and
 * arguments through unchanged.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Focus.Common;
using Focus.Common.UI;
using Focus.TranSettings.DataStructs;
using System.Windows.Controls.Primitives;

namespace Focus.Transactions.UI
{
    public partial class grdSkidDefiniton : Grid
    {
        public delegate void OnButtonSelect(object Sender, ClickButtonType e);
        public event OnButtonSelect ButtonClicked;

        public grdSkidDefiniton()
        {
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // With no subscribers the event is null, so the click is ignored instead of invoked.
            if (ButtonClicked != null)
                ButtonClicked(this, (ClickButtonType)(Convert.ToByte((sender as Button).Tag)));
        }

        public delegate void OnCheckBoxClicked(object sender, RoutedEventArgs e);
        public event OnCheckBoxClicked EnableRePrintChecked;

        private void chkEnableRePrint_Click(object sender, RoutedEventArgs e)
        {
            if (EnableRePrintChecked != null)
                EnableRePrintChecked(sender, e);
        }

        public delegate void OnTextBoxLostFocus(object sender, RoutedEventArgs e);
        public event OnTextBoxLostFocus TextBoxLostFocus;

        private void txtPrefix_LostFocus(object sender, RoutedEventArgs e)
        {
            if (TextBoxLostFocus != null)
                TextBoxLostFocus(sender, e);
        }

        public delegate void OnTextBoxPreviewTextInput(object sender, TextCompositionEventArgs e);
        public event OnTextBoxPreviewTextInput TextBoxPreviewTextInput;

        /// <summary>
        /// The same TextCompositionEventArgs object reaches subscribers, so one that sets e.Handled
        /// stops the typed text from entering the text box.
        /// </summary>
        private void txtPrefix_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (TextBoxPreviewTextInput != null)
                TextBoxPreviewTextInput(sender, e);
        }

    }
}
