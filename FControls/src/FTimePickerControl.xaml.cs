/*
 * Implements a WPF time picker that holds hour, minute, second and an AM/PM flag in a four-slot
 * array and renders them into the text box txtTime through SetText. The array is written from four
 * directions: the Time and StringTime dependency properties (through OnTimePropertyChanged), key
 * presses in the text box, clicks on the labels of the drop-down popup grids that FillHour builds,
 * and the constructor's current-time seed. The AM/PM flag is kept in step with the 24-hour hour
 * after each of these edits. When keyboard focus leaves, the current Time and StringTime are
 * written back by reflection to the properties their bindings point at, and TimeChanged is raised.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Data;

using System.Reflection;
using System.Linq;
using System.Resources;

using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using System.Windows.Shapes;

namespace FControls
{
	/// <summary>
	/// Interaction logic for TimePicker.xaml
	/// </summary>
	public partial class FTimePickerControl : UserControl
	{
		#region Private Memembers
		/// <summary>
		/// Tags the popup labels; Hour, Minute and Second are 0, 1 and 2, so a clicked label's tag
		/// doubles as its index into m_arrTime, while Header-tagged labels are skipped by hover
		/// highlighting.
		/// </summary>
		private enum LabelType : byte
		{
			Hour = 0,
			Minute,
			Second,
			Header
		}

		/// <summary>
		/// Slot indices into m_arrTime, also used as the "current part" values for keyboard
		/// editing.
		/// </summary>
		private const int HOUR   = 0;
		private const int MINUTE = 1;
		private const int SECOND = 2;
		private const int AMPM   = 3;

		/// <summary>
		/// Slots are hour in 24-hour form (0–23, even when shown in 12-hour form), minute, second,
		/// and AM/PM flag (0 = AM, 1 = PM).
		/// </summary>
		private int[] m_arrTime	= new int[4];
        /// <summary>
        /// First digit of a two-key numeric entry; '\0' means no digit is pending.
        /// </summary>
        private char m_chDigit;
        /// <summary>
        /// Part being edited, recomputed from the text box caret at the start of each key press.
        /// </summary>
        private int m_iCurPart;

        /// <summary>
        /// Last popup label under the mouse, kept so its hover highlight can be cleared on the next
        /// move.
        /// </summary>
        private TextBlock	    m_tbPrevious	= new TextBlock();
		private LabelType     m_curType		    = LabelType.Header;
		#endregion

		#region Public Members
		/// <summary>
		/// Defaults to true; read by SetText and FillHour to choose 24-hour or 12-hour display and
		/// whether the 12–23 hour row is shown.
		/// </summary>
		public bool ShowIn24Hours
		{
			get 
			{
				return (bool)GetValue(ShowIn24HoursProperty);
			}
			set
			{
				SetValue(ShowIn24HoursProperty, value);
			}
		}

		/// <summary>
		/// Defaults to false; when off, seconds are neither shown nor offered in the popup, and the
		/// caret never maps to the second part.
		/// </summary>
		public bool EnableSecondsSelection
		{
			get 
			{
				return (bool)GetValue(EnableSecondsSelectionProperty);
			}
			set
			{
				SetValue(EnableSecondsSelectionProperty, value);
			}
		}

        /// <summary>
        /// Packs the time as hour&lt;&lt;16 | minute&lt;&lt;8 | second, e.g. 14:30:05 gives
        /// 14*65536 + 30*256 + 5 = 925189. The getter reads the array, so it reflects key and click
        /// edits that have not been pushed to the dependency property.
        /// </summary>
        public int Time
		{
			get 
			{
				return ( m_arrTime[0]<<16 | m_arrTime[1]<<8 | m_arrTime[2]);
			}
			set
			{
                this.SetValue(TimeProperty, value);

                // Unpacks the same layout, e.g. 0x0E1E05 gives hour 14, minute 30, second 5.
                m_arrTime[0]    = (value & 0xff0000)>>16;
                m_arrTime[1]    = (value & 0x00ff00)>>8;
                m_arrTime[2]    = (value & 0x0000ff);
                m_arrTime[3]    = (m_arrTime[0] < 12?0:1);

                SetText();

            }
		}
        /// <summary>
        /// The getter returns the rendered text, such as "02:30 PM", not the dependency property
        /// value; the setter goes through OnTimePropertyChanged, which parses the string into the
        /// array.
        /// </summary>
        public string StringTime
        {
            get
            {
                return txtTime.Text;
            }
            set
            {
                this.SetValue(StringTimeProperty, value);
            }
        }

        public bool IsFGridColumn { get; set; }
		#endregion

		#region Constructor

        /// <summary>
        /// The array starts at the current clock time; the text box is first filled when Loaded
        /// calls SetText.
        /// </summary>
        public FTimePickerControl()
		{

			InitializeComponent();

			//Initialize values with current time
			m_arrTime[0] = DateTime.Now.Hour;
			m_arrTime[1] = DateTime.Now.Minute;
			m_arrTime[2] = DateTime.Now.Second;
			m_arrTime[3] = DateTime.Now.Hour<12?0:1;
        }
		#endregion

		#region Event Handlers

		/// <summary>
		/// Anchors the Popup found below clock by generalMethods.FindVisualDescendantByType to the
		/// text box, and with StaysOpen off a click outside it closes it.
		/// </summary>
		private void UserControl_Loaded(object sender, RoutedEventArgs e)
		{
            Popup popupDropDown = generalMethods.FindVisualDescendantByType<Popup>(clock);
            if (popupDropDown !=null)
			{
                popupDropDown.PlacementTarget = txtTime;
                popupDropDown.StaysOpen    = false;
                popupDropDown.PopupAnimation = PopupAnimation.Scroll;
            }
			SetText();
		}

        private void UserControl_PreviewGotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // If the timepicker has the keyboard focus, but didn't itself (i.e. there are multiple controls)
            // listening for the GotFocus event, we give the focus to the TextBox
            if (e.OriginalSource == sender) 
            {
                txtTime.Focus();
                e.Handled = true;
            }
            else
                e.Handled = false;
        }

        private void UserControl_GotFocus(object sender, RoutedEventArgs e)
        {
            // Focus the TextBox
            this.txtTime.Focus();
        }

        /// <summary>
        /// Public way for callers to put keyboard focus in the text box.
        /// </summary>
        public void Focus1()
        {
            this.txtTime.Focus();
        }

        /// <summary>
        /// Runs only when focus has left the control and everything inside it, so moving between
        /// the text box and the drop button does not trigger the write-back.
        /// </summary>
        private void UserControl_LostFocus(object sender, RoutedEventArgs e)
		{
            // If the wrapper doesn't have the keyboard focus
            if (!this.IsKeyboardFocusWithin)
            {
                // Check for binding mode
                // Update the bound values of the time if the binding mode is TwoWay
                
                // First check if the Time property is bound
                BindingExpression be = null;
                PropertyInfo[] propInfoArr = null;
                be = GetBindingExpression(TimeProperty);
                if (be != null)
                {
                    // Default and TwoWay bindings are written back; OneWay, OneTime and
                    // OneWayToSource bindings are left alone.
                    if ((be.ParentBinding.Mode == BindingMode.Default) || (be.ParentBinding.Mode == BindingMode.TwoWay))
                    {
                        if (propInfoArr == null) propInfoArr = be.DataItem.GetType().GetProperties();

                        // A path that names no property of the data item is skipped here, so only
                        // a plain single-segment path is written.
                        var propertyInfo = propInfoArr.Where(p => p.Name == be.ParentBinding.Path.Path).FirstOrDefault();
                        if (propertyInfo != null)
                            propertyInfo.SetValue(be.DataItem, this.Time, null);
                    }
                }
                // Now check if the StringTime property is bound
                be = GetBindingExpression(StringTimeProperty);
                if (be != null)
                {
                    if((be.ParentBinding.Mode == BindingMode.Default) || (be.ParentBinding.Mode == BindingMode.TwoWay))
                    {
                        if (propInfoArr == null) propInfoArr = be.DataItem.GetType().GetProperties();

                        var propertyInfo = propInfoArr.Where(p => p.Name == be.ParentBinding.Path.Path).FirstOrDefault();
                        if (propertyInfo != null)
                            propertyInfo.SetValue(be.DataItem, this.StringTime, null);
                    }
                }

                // Raise our TimeChanged event also so any consumers can respond
                // accordingly
                if (TimeChanged != null)
                {
                    TimeChanged(sender, e);
                }
            }
		}

        /// <summary>
        /// While the popup is open, Tab or Enter re-renders the text, closes the popup and moves
        /// focus to the next element, starting from the logical parent, or the visual parent when
        /// there is none.
        /// </summary>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            if (clock.IsOpen == true)
            {
                if (e.Key == Key.Tab || e.Key == Key.Return)
                {
                    SetText();
                    clock.IsOpen = false;
                    UIElement parent = (this.Parent ?? VisualTreeHelper.GetParent(this)) as UIElement;
                    if (parent != null)
                        parent.MoveFocus(new System.Windows.Input.TraversalRequest(
                                        System.Windows.Input.FocusNavigationDirection.Next));
                }
            }
        }

        /// <summary>
        /// Writes back whenever focus leaves the text box, unless it moves to the drop button, so
        /// opening the popup does not push a half-chosen time.
        /// </summary>
        protected override void OnPreviewLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            if (e.OldFocus == txtTime && e.NewFocus != btnDrop)
            {
                CheckDataContextBindingProperties();
                
            }
        }

        /// <summary>
        /// Updating the bound properties of the DataContext(ViewModels) whenever
        /// a user explicitly updates the control (i.e. clicking / tapping on other controls)
        /// </summary>
        private void CheckDataContextBindingProperties()
        {
            // Unlike the LostFocus handler, the target property is resolved through
            // GetBindingSourceProperty, so RelativeSource paths of the form Owner.Property are
            // written too.
            BindingExpression be = null;
            PropertyInfo propertyInfo = null;
            object dataItem = null;
            
            // Check the StringTime property
            be = GetBindingExpression(StringTimeProperty);
            if (be != null)
            {
                // Make sure the binding isn't one-way
                if ((be.ParentBinding.Mode == BindingMode.Default) || (be.ParentBinding.Mode == BindingMode.TwoWay))
                {
                    propertyInfo = GetBindingSourceProperty(be, out dataItem);
                    // StringTime yields the rendered text, so the source receives e.g. "14:30" in
                    // 24-hour mode or "02:30:05 PM" in 12-hour mode with seconds.
                    propertyInfo.SetValue(dataItem, this.StringTime, null);
                }
            }
            // Check the Time property
            be = GetBindingExpression(TimeProperty);
            if (be != null)
            {
                if ((be.ParentBinding.Mode == BindingMode.Default) || (be.ParentBinding.Mode == BindingMode.TwoWay))
                {
                    propertyInfo = GetBindingSourceProperty(be, out dataItem);
                    propertyInfo.SetValue(dataItem, this.Time, null);
                }
            }
        }

        /// <summary>
        /// The property that a binding's source is written through, and in dataItem the object to
        /// write it on. With a RelativeSource binding and a two-segment path, "Owner.Property", the
        /// first segment is looked up on the ancestor type, or on the source's own type when no
        /// ancestor type is given, and read from DataItem; the second is looked up on that result.
        /// Otherwise the whole path names a single property on DataItem.
        /// </summary>
        private static PropertyInfo GetBindingSourceProperty(BindingExpression be, out object dataItem)
        {
            // Only RelativeSource bindings are split, e.g. "Owner.Start" gives ["Owner", "Start"];
            // paths with one segment or more than two fall through to the whole-path lookup.
            string[] propParts = be.ParentBinding.RelativeSource != null ? be.ParentBinding.Path.Path.Split('.') : null;
            if (propParts != null && propParts.Length == 2)
            {
                PropertyInfo propertyInfo = (be.ParentBinding.RelativeSource.AncestorType ?? be.DataItem.GetType()).GetProperty(propParts[0]);
                dataItem = propertyInfo.GetValue(be.DataItem, null);
                return dataItem.GetType().GetProperty(propParts[1]);
            }
            dataItem = be.DataItem;
            return be.DataItem.GetType().GetProperty(be.ParentBinding.Path.Path);
        }

        /// <summary>
        /// Applies one key to the part under the caret, reconciles hour and AM/PM, re-renders, then
        /// selects the two characters of the current part; marking the key handled keeps the
        /// TextBox from editing the text itself.
        /// </summary>
        private void txtTime_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            m_iCurPart = GetTimePart();
            int iPrevAmPm = m_arrTime[AMPM];

            //Determines the limit of current time part
            int limit = (m_iCurPart == HOUR ? 23 : (m_iCurPart == AMPM ? 1 : 59));

            // Tab leaves the key unhandled so normal focus traversal proceeds.
            if (e.Key == Key.Tab)
            {
                return;
            }
            else if ((e.Key >= Key.D0 && e.Key <= Key.D9) || 
                     (e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9))
            {
                // Key names end in their digit, e.g. "D7" or "NumPad7", so the last character is
                // the digit.
                String strKey = e.Key.ToString();
                char chDigit = strKey[strKey.Length-1];

                //Work around for A/P key and numbers in NumPad
                if (m_chDigit == '\0')
                {
                    m_chDigit = chDigit;

                    strKey = String.Format("{0}", chDigit);
                }
                else 
                {
                    strKey = String.Format("{0}{1}", m_chDigit, chDigit);

                    if (Convert.ToInt32(strKey) > limit)
                        strKey = String.Format("{0}", chDigit);
                    
                    m_chDigit = '\0';
                }

                m_arrTime[m_iCurPart] = Convert.ToInt32(strKey);
            }

            else if (e.Key == Key.Left || e.Key == Key.Back || e.Key == System.Windows.Input.Key.Delete)
            {
                // Steps back one part with wrap, HOUR going to the AM/PM slot; without seconds,
                // AM/PM steps to MINUTE (3 - 2 = 1). Only the selection set below uses this value,
                // and the next key press reads the part back from that selection.
                if (false == EnableSecondsSelection)
                {
                    m_iCurPart = ((m_iCurPart == HOUR) ? (m_arrTime.Length - 1) : ((m_iCurPart == (m_arrTime.Length - 1)) ? (m_iCurPart - 2) : (m_iCurPart - 1)));
                }
                else
                {
                    m_iCurPart = ((m_iCurPart == HOUR) ? (m_arrTime.Length - 1) : (m_iCurPart - 1));
                }
            }
            else if (e.Key == Key.Right)
            {
                // SECOND and the AM/PM slot wrap to HOUR; other parts step forward one.
                if (m_iCurPart == SECOND)
                    m_iCurPart = HOUR;
                else
                    m_iCurPart = ((m_iCurPart == (m_arrTime.Length - 1)) ? 0 : (m_iCurPart + 1));
            }
            else if (e.Key == Key.Up)
            {
                // Up wraps past the limit to 0 (minute 59 becomes 0); Down wraps below 0 to the
                // limit (hour 0 becomes 23).
                if (m_arrTime[m_iCurPart] >= limit)
                    m_arrTime[m_iCurPart] = 0;
                else
                    m_arrTime[m_iCurPart]++;
            }
            else if (e.Key == Key.Down)
            {
                if (m_arrTime[m_iCurPart] <= 0)
                    m_arrTime[m_iCurPart] = limit;
                else
                    m_arrTime[m_iCurPart]--;
            }

            // A changed AM/PM flag shifts the hour by 12 so it stays consistent, e.g. 09:15 AM
            // with Up on AM/PM gives flag 1 and hour 21, shown as "09:15 PM"; any other edit
            // derives the flag from the hour.
            if (m_iCurPart == AMPM && m_arrTime[AMPM] != iPrevAmPm)
                m_arrTime[HOUR] += ((m_arrTime[AMPM] == 0) ? -12 : 12);
            else
                m_arrTime[AMPM] = m_arrTime[HOUR] < 12?0:1;

            SetText();

			// Offsets match the "hh:mm:ss" layout; the AM/PM part is the last two characters, e.g.
			// offset 6 in "02:30 PM".
			int iStart = (m_iCurPart == HOUR ? 0 : (m_iCurPart == MINUTE ? 3 : (m_iCurPart == SECOND ? 6 : (txtTime.Text.Length-2))));

            txtTime.Select(iStart, 2);
            e.Handled = true;
        }
        #endregion

		#region Button Event Handlers

		/// <summary>
		/// Rebuilds the popup labels from the current time before toggling, so each opening
		/// highlights the stored values.
		/// </summary>
		private void Button_Click(object sender, RoutedEventArgs e)
		{
			FillHour();
			clock.IsOpen = !clock.IsOpen;
		}

		#endregion


		/// <summary>
		/// Recreates the label grids each call: hours 0–11 in one row (plus 12–23 in a second row
		/// in 24-hour mode), minutes and optionally seconds as 5×12 grids; each label's Tag records
		/// its part for the click handler.
		/// </summary>
		void FillHour()
		{
			byte row = 0;
			byte col = 0;
			
			// Refreshes the available hour choices 
			grdHour.Children.Clear();

			//AM hours
			for (col = 0; col < 12; col++)
			{
				TextBlock txtHour = new TextBlock();

				txtHour.Text = col.ToString();
				txtHour.TextAlignment = TextAlignment.Center;
				txtHour.VerticalAlignment = VerticalAlignment.Center;
				txtHour.Tag = LabelType.Hour;

				if (col == (m_arrTime[0] - (m_arrTime[3] == 1 ? 12 : 0)))
					txtHour.Background = Brushes.SkyBlue;

				Grid.SetColumn(txtHour, col);
				
				grdHour.Children.Add(txtHour);
			}

			//PM Hours
			if (ShowIn24Hours)
			{
				// The second hour row gets a height of 20 so the 12–23 labels are visible.
				grdHour.RowDefinitions[1].Height = new GridLength(20);

				for (col = 0; col < 12; col++)
				{
					TextBlock txtHour = new TextBlock();

					txtHour.Text = (col + 12).ToString();
					txtHour.TextAlignment = TextAlignment.Center;
					txtHour.VerticalAlignment = VerticalAlignment.Center;
					txtHour.Tag = LabelType.Hour;

					if ((col + 12) == (m_arrTime[0] - (m_arrTime[3] == 1 ? 12 : 0)))
						txtHour.Background = Brushes.SkyBlue;

					Grid.SetColumn(txtHour, col);
					Grid.SetRow(txtHour, 1);

					grdHour.Children.Add(txtHour);
				}
			}

			grdMinute.Children.Clear();

			for (row = 0; row < 5; row++)
			{
				for (col = 0; col < 12; col++)
				{
					TextBlock txtMinute = new TextBlock();

					// Label value is col + row*12, e.g. row 3, column 7 gives 43, covering 0–59
					// over 5 rows.
					txtMinute.Text = (col + row * 12).ToString();
					txtMinute.TextAlignment = TextAlignment.Center;
					txtMinute.VerticalAlignment = VerticalAlignment.Center;
					txtMinute.Tag = LabelType.Minute;

					if ((col + row * 12) == m_arrTime[1])
						txtMinute.Background = Brushes.SkyBlue;

					Grid.SetColumn(txtMinute, col);
					Grid.SetRow(txtMinute, row);

					grdMinute.Children.Add(txtMinute);
				}
			}

            //Seconds
            if (EnableSecondsSelection)
            {
                grdSecond.Children.Clear();

                for (row = 0; row < 5; row++)
                {
                    for (col = 0; col < 12; col++)
                    {
                        TextBlock txtSecond = new TextBlock();

                        txtSecond.Text = (col + row * 12).ToString();
                        txtSecond.TextAlignment = TextAlignment.Center;
                        txtSecond.VerticalAlignment = VerticalAlignment.Center;
                        txtSecond.Tag = LabelType.Second;

                        if ((col + row * 12) == m_arrTime[2])
                            txtSecond.Background = Brushes.SkyBlue;

                        Grid.SetColumn(txtSecond, col);
                        Grid.SetRow(txtSecond, row);

                        grdSecond.Children.Add(txtSecond);
                    }
                }
            }
            else
            {
                // Without seconds, row 5 of grdMain is collapsed to zero height.
                grdMain.RowDefinitions[5].Height = new GridLength(0);
            }
		}

		#region Clock Events

		/// <summary>
		/// A click that does not land directly on a TextBlock returns early and leaves the popup
		/// open.
		/// </summary>
		private void clock_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
            if (e.OriginalSource.GetType() == typeof(TextBlock))
                m_curType = (LabelType)Convert.ToByte(((TextBlock)e.OriginalSource).Tag);
            else
                return;

			switch (m_curType)
			{
				case LabelType.Hour:
				case LabelType.Minute:
				case LabelType.Second:
					{
                        // The label's type is its array slot, e.g. clicking minute label "45" sets
                        // slot 1 to 45; the AM/PM flag is then rederived from the hour.
                        m_arrTime[(int)m_curType] = Convert.ToInt32(((TextBlock)e.OriginalSource).Text);
                        m_arrTime[AMPM] = m_arrTime[HOUR] < 12 ? 0 : 1;
						break;
					}
			}
            SetText();

			clock.IsOpen = false;
		}

		/// <summary>
		/// Resets the previous label to white and highlights the label now under the mouse, except
		/// labels tagged Header.
		/// </summary>
		private void clock_PreviewMouseMove(object sender, MouseEventArgs e)
		{
			if (m_tbPrevious != null && Convert.ToByte(m_tbPrevious.Tag) != (byte)LabelType.Header)
				m_tbPrevious.Background = Brushes.White;

            if (e.OriginalSource.GetType() == typeof(TextBlock))
            {
                if (Convert.ToByte(((TextBlock)e.OriginalSource).Tag) != (byte)LabelType.Header)
                    ((TextBlock)e.OriginalSource).Background = Brushes.LightSkyBlue;

                m_tbPrevious = (TextBlock)e.OriginalSource;
            }
		}
		#endregion

		#region Helper Functions

		/// <summary>
		/// 12-hour mode subtracts 12 only above 12, so hour 14 shows "02:30 PM", 12 shows "12:30
		/// PM" and 0 shows "00:30 AM"; seconds go before the AM/PM suffix, e.g. "02:30:05 PM".
		/// </summary>
		void SetText()
		{
			if (ShowIn24Hours) 
                txtTime.Text = string.Format("{0:00}:{1:00}", m_arrTime[0], m_arrTime[1]);
			else 
                txtTime.Text = string.Format("{0:00}:{1:00}", ((m_arrTime[0] > 12) ? (m_arrTime[0] - 12) : m_arrTime[0]), m_arrTime[1]);
			
            if (EnableSecondsSelection) 
                txtTime.Text += string.Format(":{0:00}", m_arrTime[2]);
			if (!ShowIn24Hours) 
				txtTime.Text += string.Format(" {0}", m_arrTime[3] == 1 ? "PM" : "AM");
		}

		/// <summary>
		/// Maps the caret to a part using the "hh:mm:ss AM" layout: 0–1 hour, 2–4 minute, 5–7
		/// second only when seconds are enabled, any other position AM/PM.
		/// </summary>
		int GetTimePart()
		{
            if (txtTime.SelectionStart >= 0 && txtTime.SelectionStart<=1) 
                return HOUR;
			else if (txtTime.SelectionStart >= 2 && txtTime.SelectionStart<=4) 
                return MINUTE;
            else if (EnableSecondsSelection && txtTime.SelectionStart >= 5 && txtTime.SelectionStart <= 7)
                return SECOND;
			else 
                return AMPM;
		}

		/// <summary>
		/// Adds 12 to iVal1 when in 12-hour mode and strAmPm contains "PM"; 24-hour mode leaves it
		/// unchanged.
		/// </summary>
		private void EVAL(ref int iVal1, ref string strAmPm)
		{
			if (ShowIn24Hours == false)
			{
                if (strAmPm.Contains("PM"))
					iVal1 = iVal1 + 12;
			}     
        }
		#endregion

        #region Custom Events
        /// <summary>
        /// Raised from the LostFocus handler after the bound sources have been written.
        /// </summary>
        public event TimeChangedEventHandler TimeChanged;
        #endregion

        #region Dependency Properties
        public static readonly DependencyProperty EnableSecondsSelectionProperty =
            DependencyProperty.Register("EnableSecondsSelection", typeof(bool), typeof(FTimePickerControl), new FrameworkPropertyMetadata((bool)false, OnEnableSecondsSelectionChanged));

		/// <summary>
		/// Replaces the text with a zeroed placeholder without touching the array, so the next
		/// SetText call shows the stored time again.
		/// </summary>
		protected static void OnEnableSecondsSelectionChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			FTimePickerControl fTimePickControl = (FTimePickerControl)sender;
            fTimePickControl.txtTime.Text = "00:00";
            if (fTimePickControl.EnableSecondsSelection)
                fTimePickControl.txtTime.Text += ":00";
            fTimePickControl.txtTime.Text += "  AM";
		}

		public static readonly DependencyProperty ShowIn24HoursProperty =
			DependencyProperty.Register("ShowIn24Hours", typeof(bool), typeof(FTimePickerControl), new FrameworkPropertyMetadata((bool)true, OnShowIn24HoursChanged));

		/// <summary>
		/// The callback is empty, so a mode change shows only at the next SetText call.
		/// </summary>
		protected static void OnShowIn24HoursChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{

		}

        /// <summary>
        /// Time and StringTime share one change callback, which tells them apart by the new value's
        /// type.
        /// </summary>
        public static readonly DependencyProperty TimeProperty =
            DependencyProperty.Register("Time", typeof(int), typeof(FTimePickerControl), new FrameworkPropertyMetadata((int)0, OnTimePropertyChanged));

        public static readonly DependencyProperty StringTimeProperty =
            DependencyProperty.Register("StringTime", typeof(string), typeof(FTimePickerControl), new FrameworkPropertyMetadata((string)null, OnTimePropertyChanged));

        /// <summary>
        /// A null new value, such as StringTime's default, leaves the array and text unchanged.
        /// </summary>
        protected static void OnTimePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            FTimePickerControl fTimePickControl = (FTimePickerControl)sender;
            if (e.NewValue != null)
            {
                if (e.NewValue is int)
                {
                    int iNewVal = System.Convert.ToInt32(e.NewValue);
                    fTimePickControl.m_arrTime[0] = (iNewVal & 0xff0000) >> 16;
                    fTimePickControl.m_arrTime[1] = (iNewVal & 0x00ff00) >> 8;
                    fTimePickControl.m_arrTime[2] = (iNewVal & 0x0000ff);
                }
                else if (e.NewValue is string)
                {
                    // Format: hh:mm:ss
                    string[] strTimeArr = e.NewValue.ToString().Trim().Split(':');
                    // Each colon-separated piece fills slot i, e.g. "02:30 PM" gives ["02", "30
                    // PM"]; the second piece holds "PM", so it is split on the space and 30 is
                    // taken. A piece that is not a number makes Convert.ToInt32 throw
                    // FormatException.
                    for (int i = 0; i < strTimeArr.Length; i++)
                    {
                        // There is an am or pm at the end
                        if (strTimeArr[i].Contains("AM") || strTimeArr[i].Contains("PM"))
                        {

                            // There is a space, so split with spaces
                            strTimeArr = strTimeArr[i].Split(' ');
                            // Set the last time part
                            fTimePickControl.m_arrTime[i] = Convert.ToInt32(strTimeArr[0].Trim());
                        }
                        else
                        {
                            fTimePickControl.m_arrTime[i] = Convert.ToInt32(strTimeArr[i]);
                        }
                    }
                    // A trailing PM moves hours below 12 into the afternoon and a trailing AM maps 12
                    // to 0.
                    string strNewVal = e.NewValue.ToString();
                    if (strNewVal.Contains("PM") && fTimePickControl.m_arrTime[0] < 12)
                        fTimePickControl.m_arrTime[0] += 12;
                    else if (strNewVal.Contains("AM") && fTimePickControl.m_arrTime[0] == 12)
                        fTimePickControl.m_arrTime[0] = 0;
                }
                // For both kinds of value, the AM/PM flag is taken from the hour.
                fTimePickControl.m_arrTime[3] = (fTimePickControl.m_arrTime[0] < 12 ? 0 : 1);
                // Update the time display with the new value
                fTimePickControl.SetText();
            }
        }
        #endregion
    }

    /// <summary>
    /// Button subclass that declares nothing beyond an empty constructor.
    /// </summary>
    public class CButtonUsedOnlyForTimePickerControl : Button
    {
        public CButtonUsedOnlyForTimePickerControl()
        {
        }
    }
}
