/*
 * A numeric up/down input: a text box holding a number, up and down buttons that step it by
 * Increment within Minimum and Maximun, and a timer that repeats the step while a button is held.
 * Button clicks and timer ticks read the text, add or subtract the step and write it back only if
 * the result stays in range, disabling the button that reached the limit and re-enabling the
 * other. Key and text-input filters limit typing to digits that keep the number at or below the
 * maximum. The Value dependency property pushes values into the text, and when keyboard focus
 * leaves the control it raises Leave and writes the text into the bound source property by
 * reflection.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;

namespace FControls
{
    /// <summary>
    /// Interaction logic for FSpinControl.xaml
    /// </summary>
    public partial class FSpinControl : UserControl
    {
        #region Event Arguments

        public class ValueChengedEventArgs : EventArgs
        {
            public ValueChengedEventArgs() { }
        }

        public class LeaveEventArgs : EventArgs
        {
            public LeaveEventArgs() { }
        }

        #endregion Event Arguments

        /// <summary>
        /// Drives repeated stepping while a button is pressed; it is started by the mouse-down
        /// handlers and stopped by the up-button mouse-up handler or when a tick would cross a
        /// limit.
        /// </summary>
        private DispatcherTimer dIntervalTimer;
        /// <summary>
        /// Direction for the timer: true adds Increment on each tick, false subtracts it.
        /// </summary>
        private bool bCheckIncreDecre;
        private bool bMandatory;
        private bool blnReadonly;     
        private Double dblMinimumDigit;
        private Double dblMaximunDigit;       
        private decimal dIncrementValue;

        /// <summary>
        /// Property-changed callback for Value: copies the new value into the text box as a string,
        /// so the text, not the dependency property, is what the buttons and the binding write-back
        /// work from.
        /// </summary>
        protected static void OnValuePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            FSpinControl numBox = sender as FSpinControl;

            if (e.NewValue != null)
            {
                numBox.Text = e.NewValue.ToString();
            }
            else
            {
                // A null Value shows as "0" rather than an empty box.
                numBox.Text = "0";
            }
        }
        
        
        public FSpinControl()
        {
            InitializeComponent();
            dIntervalTimer = new DispatcherTimer();
            dIntervalTimer.Tick += new EventHandler(dIntervalTimer_Tick);
            // TimeSpan counts 100-nanosecond ticks, so 1,000,000 ticks is 100 ms between repeat
            // steps.
            dIntervalTimer.Interval = new TimeSpan(1000000);//0.1 sec
        }

        /// <summary>
        /// Repeats one step per tick; an empty box is skipped, so no step happens until the text
        /// holds a number.
        /// </summary>
        private void dIntervalTimer_Tick(object sender, EventArgs e)
        {

            if (txtUpdown.Text.Length > 0)
            {
                Double dblValue = Convert.ToDouble(txtUpdown.Text);
                if (bCheckIncreDecre)
                {
                    dblValue += Convert.ToDouble(Increment);
                    // With text "4", Increment 2 and Maximun 5, the result 6 is over the limit, so
                    // the text stays "4" and the timer stops.
                    if (Convert.ToDouble(dblValue) <= dblMaximunDigit)
                    {
                        txtUpdown.Text = dblValue.ToString();
                    }
                    else
                    {
                        // Stepping up can stop only at the top, so the down button is made usable
                        // again.
                        btnDown.IsEnabled = true;
                        dIntervalTimer.Stop();
                    }
                }
                else
                {
                    dblValue -= Convert.ToDouble(Increment);
                    if (Convert.ToDouble(dblValue) >= dblMinimumDigit)
                    {
                        txtUpdown.Text = dblValue.ToString();
                    }
                    else
                    {
                        btnUp.IsEnabled = true;
                        dIntervalTimer.Stop();
                    }
                }
            }
        }

        public delegate void LeaveEventHandler(object Sndr, LeaveEventArgs e);
        public delegate void ValueChengedEventHandler(object Sndr, ValueChengedEventArgs e);

        public event LeaveEventHandler Leave;
        public event ValueChengedEventHandler ValueChanged;


        /// <summary>
        /// Raises Leave; any exception thrown by a subscriber is caught and discarded, so a handler
        /// failure never reaches the control.
        /// </summary>
        public void OnLeave(LeaveEventArgs e)
        {
            if (Leave != null)
            {
                try
                {
                    Leave(this, e);
                }
                catch
                { }
            }
        }

        /// <summary>
        /// Same pattern as OnLeave: subscriber exceptions are discarded.
        /// </summary>
        public void OnValueChanged(ValueChengedEventArgs e)
        {
            if (ValueChanged != null)
            {
                try
                {
                    ValueChanged(this, e);
                }
                catch
                { }
            }
        }

        /// <summary>
        /// Plain stored limits and step; setting them does not clamp or re-check the current text,
        /// which is only compared against them on the next step, keystroke or focus loss.
        /// </summary>
        public Double Minimum { get { return dblMinimumDigit; } set { dblMinimumDigit = value; } }
        public Double Maximun { get { return dblMaximunDigit; } set { dblMaximunDigit = value; } }
        public decimal Increment { get { return dIncrementValue; } set { dIncrementValue = value; } }

        public  bool Readonly 
        { 
            get{ return blnReadonly;} 
            set{ blnReadonly=value;} 
        }

        public bool IsMandatory
        {
            get { return bMandatory; }
            set { bMandatory = value; }
        }
        /// <summary>
        /// The getter trims whitespace, the setter writes the raw string.
        /// </summary>
        public string Text { get { return txtUpdown.Text.Trim(); }set { txtUpdown.Text = value; } }

        public static readonly DependencyProperty ValueProperty =
                   DependencyProperty.Register("Value", typeof(Object), typeof(FSpinControl),
                   new PropertyMetadata((Object)0, new PropertyChangedCallback(OnValuePropertyChanged)));

        /// <summary>
        /// The getter returns the trimmed text, so it reflects typing and stepping, while the
        /// setter goes through the dependency property and its callback.
        /// </summary>
        public Object Value { get { return Text; } set { this.SetValue(ValueProperty, value); } }

        private void btnUp_Click(object sender, RoutedEventArgs e)
        {
            // An empty box is filled with Minimum instead of being stepped.
            if (txtUpdown.Text.Trim() == string.Empty)
            {
                txtUpdown.Text = Minimum.ToString();
            }
            else
            {
                Double dblValue = Convert.ToDouble(txtUpdown.Text);
                // Here if condition of maximum number is done
                if (dblValue < Maximun)
                {
                    // Increment is a decimal and is converted to double for each step; a step that
                    // would pass Maximun is refused and the text is left unchanged.
                    dblValue += Convert.ToDouble(Increment);                
                    if (dblValue <= Maximun)
                    {
                        txtUpdown.Text = dblValue.ToString();
                        btnDown.IsEnabled = true;
                    }
                    else
                    {
                        btnUp.IsEnabled = false;
                    }
                }
                else
                {
                    btnUp.IsEnabled = false;
                }               
            }
        }

        private void btnDown_Click(object sender, RoutedEventArgs e)
        {
            // A string comparison: with Minimum 0 and text "0" the button is disabled without
            // parsing; text such as "0.0" falls through to the numeric check.
            if (txtUpdown.Text == Minimum.ToString())
            {
                btnDown.IsEnabled = false;
            }
            else
            {
                if (txtUpdown.Text.Length > 0)
                {
                    Double dblValue = Convert.ToDouble(txtUpdown.Text);
                    dblValue -= Convert.ToDouble(Increment);
                    // With text "1", Increment 2 and Minimum 0, the result -1 is below the limit,
                    // so the text stays "1" and the button is disabled.
                    if (dblValue >= Minimum)
                    {
                        txtUpdown.Text = dblValue.ToString();
                        btnUp.IsEnabled = true;
                    }
                    else
                    {
                        btnDown.IsEnabled = false;
                    }
                }
            }
        }

        /// <summary>
        /// Readonly, IsMandatory and Increment are applied here, so they take effect as of loading.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (Readonly)
            {
                txtUpdown.IsEnabled = false;
            }
            else
            {
                txtUpdown.IsEnabled = true;
            }

            if (IsMandatory)
            {
                rectMandatory.Visibility = Visibility.Visible;
            }
            else
            {
                rectMandatory.Visibility = Visibility.Collapsed;
            }

            if (txtUpdown.Text == string.Empty)
            {
                txtUpdown.Text = Minimum.ToString();
            }

            // A zero or negative step is replaced by 1, so stepping always changes the value.
            if (Increment <= 0)
            {
                Increment = 1;
            }
            txtUpdown.TextAlignment = TextAlignment.Left;
            // Subscribes the Leave/write-back handler once the control is loaded.
            this.LostFocus += new RoutedEventHandler(FNumericUpdown_LostFocus);
        }

        private void FNumericUpdown_LostFocus(object sender, RoutedEventArgs e)
        {
            // LostFocus also bubbles up when focus moves between the text box and the buttons;
            // this check skips those moves and acts only when focus leaves the whole control.
            if (!this.IsKeyboardFocusWithin)
            {
                OnLeave(new LeaveEventArgs());
                setBindedObjectValue();
            }
        }

        private void txtUpdown_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Only Delete, Backspace, Tab and the top-row and keypad digits pass; every other key,
            // including arrows, is marked handled and blocked.
            if (e.Key == Key.Delete || e.Key == Key.Back || e.Key == Key.Tab || (e.Key >= Key.D0 && e.Key <= Key.D9) || (e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9))
            {
                e.Handled = false;
            }
            else
                e.Handled = true;
        }

        private void txtUpdown_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Fires on every text change, including those made by the buttons, the timer and the
            // Value callback, not only on typing.
            OnValueChanged(new ValueChengedEventArgs()); 
        }

        private void setBindedObjectValue()
        {
            // Write-back to the source happens only when Value has a binding in Default or TwoWay
            // mode.
            BindingExpression expr = GetBindingExpression(ValueProperty);

            if (expr != null)
            {
                if (expr.ParentBinding.Mode == BindingMode.Default || expr.ParentBinding.Mode == BindingMode.TwoWay)
                {
                    try
                    {
                        // The binding path is looked up as a single property name on the data
                        // item; if no property is found the null access throws and the catch ends
                        // the write-back.
                        PropertyInfo propInfo = expr.DataItem.GetType().GetProperty(expr.ParentBinding.Path.Path);

                        String strValue = "0";

                        // An empty box is written to the source as 0.
                        if (!string.IsNullOrEmpty(txtUpdown.Text.Trim()))
                        {
                            strValue = txtUpdown.Text.Trim();
                        }
                        Object objValue=null ;

                        // Only byte, short, int and double targets are set; other property types
                        // are left untouched, and a string that does not parse, such as "3.5" for
                        // an int, throws and is discarded.
                        if (propInfo.PropertyType == typeof(byte))
                        {
                             objValue = Convert.ToByte(strValue);
                             propInfo.SetValue(expr.DataItem, objValue, null);
                        }
                        else if (propInfo.PropertyType == typeof(short))
                        {
                            objValue = Convert.ToInt16(strValue);
                             propInfo.SetValue(expr.DataItem, objValue, null);
                        }
                        else if (propInfo.PropertyType == typeof(int))
                        {
                             objValue = Convert.ToInt32(strValue);
                             propInfo.SetValue(expr.DataItem, objValue, null);
                        }
                        else if (propInfo.PropertyType == typeof(double))
                        {
                            objValue = Convert.ToDouble(strValue);
                            propInfo.SetValue(expr.DataItem, objValue, null);
                        }                      
                    }
                    catch
                    { }

                }
            }
        }

        private void btnDown_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Arms the timer to count down; a click on the same button also runs btnDown_Click,
            // which does its own single step.
            bCheckIncreDecre = false;

            dIntervalTimer.Start();
        }

        private void btnUp_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            bCheckIncreDecre = true;
            dIntervalTimer.Start();
        }

        private void btnUp_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Stops repeating when the up button is released.
            dIntervalTimer.Stop();
        }

        private void UserControl_LostFocus(object sender, RoutedEventArgs e)
        {
            if (!this.IsKeyboardFocusWithin)
            {
                string strText = txtUpdown.Text.Trim();
                // On leaving the control an empty box becomes "0" and a value over Maximun is cut
                // back to Maximun; values below Minimum are not raised.
                if (strText.Length == 0)
                {
                    txtUpdown.Text = "0";
                }
                else
                {
                    if (Convert.ToDouble(strText) > Maximun)
                    {
                        txtUpdown.Text = Maximun.ToString();
                    }
                }
            }
        }

        private void txtUpdown_TextInput(object sender, TextCompositionEventArgs e)
        {
            // Only the first character of the composed text is checked; anything other than a
            // digit is rejected.
            char chrText = e.Text[0];

            if (chrText >= '0' && chrText <= '9')
            {
                string strText = txtUpdown.Text.Trim();

                if (strText.Length > 0)
                {
                    // Rejects a digit that would push the number past the maximum: with text "12"
                    // and Maximun 100, typing 7 gives 127, so the input is dropped.
                    if (Convert.ToDouble(strText + chrText.ToString()) > Maximun)
                    {
                        e.Handled = true;
                    }
                }
            }
            else
            {
                e.Handled = true;
            }
        }
    }
}
