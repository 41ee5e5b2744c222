/*
 * An IPv4 address entry built from four text boxes, txtOct1 to txtOct4, one for each dotted part.
 * The key handlers let through only digits, Delete, Backspace and Tab. Period, Decimal and the
 * arrow keys move focus between neighbouring boxes, and a box that reaches three characters passes
 * focus on by itself. When a box loses focus it is reset to "0" unless it holds a number up to
 * 255, and when it gains focus its text is selected. The Text property joins the four boxes with
 * dots when read and splits a dotted string across them when written.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace FControls
{
    /// <summary>
    /// Interaction logic for IPControl.xaml
    /// </summary>
    public partial class IPControl : UserControl
    {
        public IPControl()
        {
            InitializeComponent();

        }

        /// <summary>
        /// Keys outside the allowed set are marked handled so the box never receives them; the
        /// period and the arrows are among them, so they only move focus and never reach the text.
        /// </summary>
        private void txtOct1_PreviewKeyDown(object sender, KeyEventArgs e)
        {

            if (e.Key == Key.Delete || e.Key == Key.Back || e.Key == Key.Tab || (e.Key >= Key.D0 && e.Key <= Key.D9) || (e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9))
            {
                e.Handled = false;
            }
            else
            {
                e.Handled = true;
            }
            if (e.Key == Key.OemPeriod || e.Key == Key.Decimal || e.Key == Key.Right)
            {
                this.txtOct2.Focus();
            }

        }

        /// <summary>
        /// Same filter as the first box, with Left added to step back to the previous box.
        /// </summary>
        private void txtOct2_PreviewKeyDown(object sender, KeyEventArgs e)
        {

            if (e.Key == Key.Delete || e.Key == Key.Back || e.Key == Key.Tab || (e.Key >= Key.D0 && e.Key <= Key.D9) || (e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9))
            {
                e.Handled = false;
            }
            else
            {
                e.Handled = true;
            }
            if (e.Key == Key.OemPeriod || e.Key == Key.Decimal || e.Key == Key.Right)
            {
                this.txtOct3.Focus();
            }
            if (e.Key == Key.Left)
            {
                this.txtOct1.Focus();
            }
        }

        private void txtOct3_PreviewKeyDown(object sender, KeyEventArgs e)
        {

            if (e.Key == Key.Delete || e.Key == Key.Back || e.Key == Key.Tab || (e.Key >= Key.D0 && e.Key <= Key.D9) || (e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9))
            {
                e.Handled = false;
            }
            else
            {
                e.Handled = true;
            }
            if (e.Key == Key.OemPeriod || e.Key == Key.Decimal || e.Key == Key.Right)
            {
                this.txtOct4.Focus();
            }
            if (e.Key == Key.Left)
            {
                this.txtOct2.Focus();
            }
        }

        /// <summary>
        /// Last box: there is no forward jump, only Left back to the third box.
        /// </summary>
        private void txtOct4_PreviewKeyDown(object sender, KeyEventArgs e)
        {

            if (e.Key == Key.Delete || e.Key == Key.Back || e.Key == Key.Tab || (e.Key >= Key.D0 && e.Key <= Key.D9) || (e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9))
            {
                e.Handled = false;
            }
            else
            {
                e.Handled = true;
            }
            if (e.Key == Key.Left)
            {
                this.txtOct3.Focus();
            }
        }

        private void txtOct_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox val;
            string str;
            val = (TextBox)sender;
            str = val.Text;
            // A blank value fails to parse and becomes "0". MaxLength is 3, so typed input is at
            // most 999 and fits in Int32.
            int num;
            // Example: "300" parses but exceeds 255 and becomes "0", while "42" is kept as typed.
            if (!int.TryParse(str, out num) || num > 255)
            {
                str = "0";
            }
            val.Text = str;
        }

        private void txtOct_GotFocus(object sender, RoutedEventArgs e)
        {
            TextBox val = (TextBox)sender;
            // Selecting all lets the next digit typed replace the whole part instead of appending
            // to it.
            val.Select(0, val.Text.Length);
        }

        /// <summary>
        /// Advances after the third character; the fourth box has no such handler because nothing
        /// follows it.
        /// </summary>
        private void txtOct1_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (this.txtOct1.Text.Length == 3)
            {
                this.txtOct2.Focus();
            }
        }

        private void txtOct2_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (this.txtOct2.Text.Length == 3)
            {
                this.txtOct3.Focus();
            }
        }

        private void txtOct3_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (this.txtOct3.Text.Length == 3)
            {
                this.txtOct4.Focus();
            }
        }

        public string Text
        {
            get
            {
                if (txtOct1.Text == "")
                {
                    txtOct1.Text = "0";
                }
                if (txtOct2.Text == "")
                {
                    txtOct2.Text = "0";
                }
                if (txtOct3.Text == "")
                {
                    txtOct3.Text = "0";
                }
                if (txtOct4.Text == "")
                {
                    txtOct4.Text = "0";
                }
                return txtOct1.Text + "." + txtOct2.Text + "." + txtOct3.Text + "." + txtOct4.Text;
            }
            set
            {
                int index;
                // Three successive IndexOf calls check that the value holds at least three dots; a
                // shorter string such as "1.2.3" resets all four boxes to "0".
                index = value.IndexOf('.', 0);
                if (index == -1)
                {
                    txtOct1.Text = "0";
                    txtOct2.Text = "0";
                    txtOct3.Text = "0";
                    txtOct4.Text = "0";
                    return;
                }
                index = value.IndexOf('.', index + 1);
                if (index == -1)
                {
                    txtOct1.Text = "0";
                    txtOct2.Text = "0";
                    txtOct3.Text = "0";
                    txtOct4.Text = "0";
                    return;
                }
                index = value.IndexOf('.', index + 1);
                if (index == -1)
                {
                    txtOct1.Text = "0";
                    txtOct2.Text = "0";
                    txtOct3.Text = "0";
                    txtOct4.Text = "0";
                    return;
                }
                // Parts are copied as they are, so range and digits are not checked here; with
                // more than three dots, as in "1.2.3.4.5", only the first four parts are used.
                // Setting a three-character part raises TextChanged, which moves focus to the next
                // box.
                string[] doct = value.Split('.');
                txtOct1.Text = doct[0].ToString();
                txtOct2.Text = doct[1].ToString();
                txtOct3.Text = doct[2].ToString();
                txtOct4.Text = doct[3].ToString();
            }

        }
    }
}
