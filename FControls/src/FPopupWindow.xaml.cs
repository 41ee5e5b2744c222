/*
 * A borderless Window subclass whose title bar, caption buttons and resize edges come from named
 * parts in its control template. OnApplyTemplate creates the interop helper and then looks up each
 * part; missing parts are skipped and the rest get click, drag or resize handlers. Resize edges
 * pass the window handle to the system sizing command, so they work only after the template has
 * been applied. A colorize link opens a second instance of this class as a modal picker and copies
 * the picked colour or image onto the main border. F1 opens a help index keyed by the window
 * title, and Escape can close the window.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Shapes;
using Path = System.Windows.Shapes.Path;

namespace FControls
{
	/// <summary>
	/// This control is the modified window type that customizes TITLE bar, resizer and close,
	/// maximize, minimize buttons follwing to the application's title bar style
	/// </summary>
	[TemplatePart(Name = "PART_CloseButton", Type = typeof(Button))]
	[TemplatePart(Name = "PART_MinimizeButton", Type = typeof(Button))]
	[TemplatePart(Name = "PART_MaximizeButton", Type = typeof(Button))]
	[TemplatePart(Name = "PART_NResizer", Type = typeof(Path))]
	[TemplatePart(Name = "PART_SResizer", Type = typeof(Path))]
	[TemplatePart(Name = "PART_EResizer", Type = typeof(Path))]
	[TemplatePart(Name = "PART_WResizer", Type = typeof(Path))]
	[TemplatePart(Name = "PART_NWResizer", Type = typeof(Rectangle))]
	[TemplatePart(Name = "PART_NEResizer", Type = typeof(Rectangle))]
	[TemplatePart(Name = "PART_SWResizer", Type = typeof(Rectangle))]
	[TemplatePart(Name = "PART_SEResizer", Type = typeof(Rectangle))]
	[TemplatePart(Name = "PART_TitleBar", Type = typeof(Panel))]
	public class FPopupWindow : Window
	{
		#region defintion
		/// <summary>
		/// Created in OnApplyTemplate; its Handle is read only when a resize or MoveWindow call
		/// runs, by which time the window has a native handle.
		/// </summary>
		private WindowInteropHelper _interopHelper;

		public static readonly DependencyProperty CanChangeSkinProperty =
			DependencyProperty.Register("CanChangeSkin", typeof(Visibility), typeof(FPopupWindow),
												   new PropertyMetadata(Visibility.Visible));

		public static readonly DependencyProperty MinimizeBtnVisibleProperty =
			DependencyProperty.Register("MinimizeBtnVisible", typeof(Visibility), typeof(FPopupWindow),
				new PropertyMetadata(Visibility.Hidden));

		public static readonly DependencyProperty MaximizeBtnVisibleProperty =
			DependencyProperty.Register("MaximizeBtnVisible", typeof(Visibility), typeof(FPopupWindow),
				new PropertyMetadata(Visibility.Hidden));

		public static readonly DependencyProperty CloseBtnVisibleProperty =
			DependencyProperty.Register("CloseBtnVisible", typeof(Visibility), typeof(FPopupWindow),
				new PropertyMetadata(Visibility.Visible));

		public static readonly DependencyProperty IsPopUPProperty =
			DependencyProperty.Register("IsPopUP", typeof(bool), typeof(FPopupWindow),
				new PropertyMetadata(false));

		public static readonly DependencyProperty CloseButtonPopUpVisibleProperty =
			DependencyProperty.Register("CloseButtonPopUpVisible", typeof(Visibility), typeof(FPopupWindow),
				new PropertyMetadata(Visibility.Collapsed));

		public static readonly DependencyProperty CloseOnEscapeProperty =
			DependencyProperty.Register("CloseOnEscape", typeof(bool), typeof(FPopupWindow),
				new PropertyMetadata(true));

		/// <summary>
		/// Registered as object with a white default, but the BGColor getter casts it to Color, so
		/// any value stored here must be a Color.
		/// </summary>
		public static readonly DependencyProperty BGColorProperty =
			DependencyProperty.Register("BGColor", typeof(object), typeof(FPopupWindow) ,
				new PropertyMetadata(Colors.White));


		/// <summary>
		/// The default brush is built once, when the property is registered, so every window that
		/// keeps the default shares that one brush instance.
		/// </summary>
		public static readonly DependencyProperty BGColorBrushProperty =
			DependencyProperty.Register("BGColorBrush", typeof(object), typeof(FPopupWindow),
				new PropertyMetadata(GetColor() , OnSetBGColorBrush));

		public static readonly DependencyProperty IMGBrushProperty =
			DependencyProperty.Register("IMGBrush", typeof(object), typeof(FPopupWindow),
				new PropertyMetadata(null));

		/// <summary>
		/// The template's main Border, refreshed by the BGColor and BGColorBrush setters.
		/// </summary>
		private Border brdMain;
		#endregion
		[DllImport("user32.dll", CharSet = CharSet.Auto)]
		private static extern IntPtr SendMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);

		[DllImport("user32")]
		private static extern bool MoveWindow(IntPtr hWnd, Int32 x, Int32 y, Int32 nWidth, Int32 nHeight, bool bRepaint);

		/// <summary>
		/// A sizing direction is chosen by adding a SizingAction value to this base, as DragSize
		/// does.
		/// </summary>
		const int SC_SIZE = 0xF000;
		const int WM_SYSCOMMAND = 0x0112;

		static FPopupWindow()
		{
			// Makes WPF apply the default style keyed by this type, which supplies the template
			// holding the PART_ elements.
			DefaultStyleKeyProperty.OverrideMetadata(typeof(FPopupWindow), new FrameworkPropertyMetadata(typeof(FPopupWindow)));
		}

		public FPopupWindow()
		{
            // The command is bound only to this window, so F1 opens help only while focus is
            // inside it.
            RoutedCommand command = new RoutedCommand();
            command.InputGestures.Add(new KeyGesture(Key.F1));
            CommandBindings.Add(new CommandBinding(command, HelpCommand_Executed));
        }

        /// <summary>
        /// Any exception from the help viewer is swallowed, so a broken or missing help setup never
        /// takes the window down.
        /// </summary>
        private void HelpCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // The window title is used as the keyword looked up in the help index.
                this.OpenHelp(this.Title); 
            }
            catch (Exception)
            {
            }
        }

        private void OpenHelp(string strIndex)
        {
            // The path is built from the process working directory, not the executable's folder,
            // so a changed working directory makes the file not found.
            string dir = Directory.GetCurrentDirectory() + @"\focus8.chm";
            // When the file is absent nothing happens and no error is shown.
            if (File.Exists(dir))
            {
                System.Windows.Forms.Help.ShowHelp(null, dir, System.Windows.Forms.HelpNavigator.KeywordIndex, strIndex);
            }
        }

        /// <summary>
        /// Runs before the window is shown, so Owner is already set when CenterOwner placement is
        /// computed.
        /// </summary>
        protected override void OnInitialized(EventArgs e)
		{
			if (Application.Current != null && this != Application.Current.MainWindow)
			{
				// Every window except the main one is owned by the main window, so it stays above
				// it and centres on it.
				Owner = Application.Current.MainWindow;
			}

			base.OnInitialized(e);
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			// Base handling runs first, so a control that marks the key as handled can stop the
			// Escape close below.
			base.OnKeyDown(e);

			if (this.CloseOnEscape && e.Key == Key.Escape)
			{
                // Escape closes the window on key down, unless a control inside already handled it.
                // A dialog closed this way returns false from ShowDialog.
                Close();
			}
		}

		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();

			_interopHelper = new WindowInteropHelper(this);

			// Must run after base.OnApplyTemplate, because the parts it looks up exist only once
			// the template is applied.
			AttachToVisualTree();
		}

		
		public Visibility CanChangeSkin
		{
			get { return (Visibility)this.GetValue(CanChangeSkinProperty); }
			set { this.SetValue(CanChangeSkinProperty, value); }
		}

		public static SolidColorBrush GetColor()
		{
			// Parses an #AARRGGBB string into a new brush on each call.
			return new SolidColorBrush((Color)(ColorConverter.ConvertFromString("#D4B61414")));
		}
		
		/// <summary>
		/// Only assignments through this setter repaint the border; a value set by binding or style
		/// goes straight to the property store and leaves the background unchanged.
		/// </summary>
		public System.Windows.Media.ImageBrush IMGBrush
		{
			get
			{
				return (System.Windows.Media.ImageBrush)this.GetValue(FPopupWindow.IMGBrushProperty);
			}
			set
			{
				this.SetValue(FPopupWindow.IMGBrushProperty, value);
				// A local lookup that does not update the brdMain field; if the template is not
				// applied yet, the value is stored but not shown.
				Border brdMain = this.GetChildControl<Border>("brdMain");
				if (brdMain != null)
				{
					brdMain.Background = IMGBrush;
				}
			}
		}

		public Color BGColor
		{
			get
			{
				return (Color)this.GetValue(FPopupWindow.BGColorProperty);
			}
			// The border is repainted only when this setter is called and the template has already
			// been applied.
			set
			{
				this.SetValue(FPopupWindow.BGColorProperty, value);
				brdMain = this.GetChildControl<Border>("brdMain");

				if (brdMain != null)
				{
					var converter = new BrushConverter();
					// The colour goes through its string form and back, e.g. Colors.White becomes
					// "#FFFFFFFF" and then a white SolidColorBrush.
					brdMain.Background = (Brush)converter.ConvertFromString(this.BGColor.ToString());
				}
			}
		}

		public static void OnSetBGColorBrush(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			var x = (FPopupWindow)sender;
		}
		Border m_brd;
		/// <summary>
		/// Its setter stores the brush and looks up the border, but does not change the border's
		/// background.
		/// </summary>
		public SolidColorBrush BGColorBrush
		{
			get
			{
				return (SolidColorBrush)this.GetValue(FPopupWindow.BGColorBrushProperty);
			}
			set
			{
				this.SetValue(FPopupWindow.BGColorBrushProperty, value);
				m_brd = this.GetChildControl<Border>("brdMain");
				brdMain = m_brd;
			}
		}

        public Visibility MinimizeBtnVisible
        {
            get { return (Visibility)this.GetValue(MinimizeBtnVisibleProperty); }
            // ReSharper disable once UnusedMember.Global
            set { this.SetValue(MinimizeBtnVisibleProperty, value); }
        }

        public Visibility MaximizeBtnVisible
        {
            get { return (Visibility)this.GetValue(MaximizeBtnVisibleProperty); }
            // ReSharper disable once UnusedMember.Global
            set { this.SetValue(MaximizeBtnVisibleProperty, value); }
        }

        public Visibility CloseBtnVisible
        {
            get { return (Visibility)this.GetValue(CloseBtnVisibleProperty); }
            // ReSharper disable once UnusedMember.Global
            set { this.SetValue(CloseBtnVisibleProperty, value); }
        }

        /// <summary>
        /// True for the picker window opened by OnColorizeButtonClick; AttachToVisualTree reads it
        /// to collapse the minimize and maximize buttons and to choose which close button shows.
        /// </summary>
        public bool IsPopUp
        {
            get { return (bool)this.GetValue(IsPopUPProperty); }
            // ReSharper disable once UnusedMember.Global
            set { this.SetValue(IsPopUPProperty, value); }
        }

        public Visibility CloseButtonPopUpVisible
        {
            get { return (Visibility)this.GetValue(CloseButtonPopUpVisibleProperty); }
            // ReSharper disable once UnusedMember.Global
            set { this.SetValue(CloseButtonPopUpVisibleProperty, value); }
        }

        public bool CloseOnEscape
        {
            get { return (bool)this.GetValue(CloseOnEscapeProperty); }
            // ReSharper disable once UnusedMember.Global
            set { this.SetValue(CloseOnEscapeProperty, value); }
        }

        /// <summary>
        /// Visibility values are copied onto the buttons once, here; changing MinimizeBtnVisible
        /// and the similar properties later does not reach the buttons through this code.
        /// </summary>
        private void AttachToVisualTree()
		{
			// The colorize link is optional; without it the background can still be set through
			// BGColor and IMGBrush.
			var ItemColor = this.GetChildControl<FLinkLabel>("Part_Colorize");
            if (ItemColor != null)
            {
                ItemColor.Click += OnColorizeButtonClick;
            }

			m_brd = this.GetChildControl<Border>("brdMain");
			if (m_brd != null)
			{
				// TryFindResource searches this window, its parents and the application resources.
				m_brd.Background = this.TryFindResource("FWindowBGBrush") as Brush;

				// The found brush is kept only when this window's own Resources dictionary has the
				// key; otherwise the fixed colour below replaces it.
				if (this.Resources.Contains("FWindowBGBrush"))
				{
					m_brd.Background = this.TryFindResource("FWindowBGBrush") as Brush;
				}
				else
				{
					var converter = new BrushConverter();
					var brush = (Brush)converter.ConvertFromString("#FFD0D2A9");
					m_brd.Background = brush;
				}
			}

			var closeButton = this.GetChildControl<Button>("PART_CloseButton");
			if (closeButton != null)
			{
				closeButton.Visibility = CloseBtnVisible;
				closeButton.Click += OnCloseButtonClick;
			}

			var closeButtonp = this.GetChildControl<Button>("PART_CloseButton");
			if (closeButtonp != null)
			{
				closeButtonp.Visibility = CloseBtnVisible;
				closeButtonp.Click += OnCloseButtonClick;
			}

			// In a popup the regular close button is collapsed and this one is shown according to
			// CloseButtonPopUpVisible; in other windows this one also follows
			// CloseButtonPopUpVisible.
			var closeButtonPopUp = this.GetChildControl<Button>("PART_CloseButtonPopUp");
            if (closeButtonPopUp != null)
            {
                if (IsPopUp)
                {
                    closeButtonp.Visibility = Visibility.Collapsed;
                    closeButtonPopUp.Visibility = CloseButtonPopUpVisible;
                }
                else
                {
                    closeButtonPopUp.Visibility = CloseButtonPopUpVisible;
                }
                closeButtonPopUp.Click += this.closeButton_Click;
            }

			// Minimize button
			var minimizeButton = this.GetChildControl<Button>("PART_MinimizeButton");
            // Popups always hide minimize, whatever MinimizeBtnVisible says.
            if (minimizeButton != null)
            {
                if (IsPopUp)
                {
                    minimizeButton.Visibility = Visibility.Collapsed;
                }
                else
                {
                    minimizeButton.Visibility = MinimizeBtnVisible;
                }
                minimizeButton.Click += OnMinimizeButtonClick;
            }

			// Maximize button
			var maximizeButton = this.GetChildControl<Button>("PART_MaximizeButton");
            // Popups always hide maximize, whatever MaximizeBtnVisible says.
            if (maximizeButton != null)
            {
                if (IsPopUp)
                {
                    maximizeButton.Visibility = Visibility.Collapsed;
                }
                else
                {
                    maximizeButton.Visibility = MaximizeBtnVisible;
                }
                maximizeButton.Click += OnMaximizeButtonClick;
            }

			// With NoResize no edge handlers are attached, so the edges do nothing even if the
			// template shows them.
			if (ResizeMode != ResizeMode.NoResize)
			{
				// Resizer
				var sResizer = this.GetChildControl<Path>("PART_SResizer");
				if (sResizer != null)
				{
					sResizer.MouseDown += OnSizeSouth;
				}

				var nResizer = this.GetChildControl<Path>("PART_NResizer");
				if (nResizer != null)
				{
					nResizer.MouseDown += OnSizeNorth;
				}

				var eResizer = this.GetChildControl<Path>("PART_EResizer");
				if (eResizer != null)
				{
					eResizer.MouseDown += OnSizeEast;
				}

				var wResizer = this.GetChildControl<Path>("PART_WResizer");
				if (wResizer != null)
				{
					wResizer.MouseDown += OnSizeWest;
				}

				var seResizer = this.GetChildControl<Rectangle>("PART_SEResizer");
				if (seResizer != null)
				{
					seResizer.MouseDown += OnSizeSouthEast;
				}

				var swResizer = this.GetChildControl<Rectangle>("PART_SWResizer");
				if (swResizer != null)
				{
					swResizer.MouseDown += OnSizeSouthWest;
				}

				var neResizer = this.GetChildControl<Rectangle>("PART_NEResizer");
				if (neResizer != null)
				{
					neResizer.MouseDown += OnSizeNorthEast;
				}

				var nwResizer = this.GetChildControl<Rectangle>("PART_NWResizer");
				if (nwResizer != null)
				{
					nwResizer.MouseDown += OnSizeNorthWest;
				}
			}

			// Without a title bar part the window cannot be dragged or maximized by double-click
			// through this code.
			var titleBar = this.GetChildControl<Panel>("PART_TitleBar");
			if (titleBar != null)
			{
				titleBar.MouseLeftButtonDown += OnTitleBarMouseDown;
			}
		}

		private void closeButton_Click(object sender, RoutedEventArgs e)
		{
			Close();
		}


        private void OnColorizeButtonClick(object sender, RoutedEventArgs e)
        {
            // The picker is itself an FPopupWindow: IsPopUp hides minimize and maximize, and
            // NoResize leaves its edges unwired.
            var w = new FPopupWindow()
            {
                Width = 225,
                Height = 225,
                ResizeMode = System.Windows.ResizeMode.NoResize,
                IsPopUp = true,
                Title = "Select Color or Image",
                ShowInTaskbar = false,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
            };

            var selectClorImage = new FSelectColorImage();
            w.CanChangeSkin = Visibility.Collapsed;
            w.Content = selectClorImage;		
          
			// Blocks until the picker closes; the picker's results are read only after that.
			w.ShowDialog();

            // A chosen colour takes priority; the image is applied only when no colour was chosen
            // and an image exists; otherwise the background is left unchanged.
            if (selectClorImage.ColorImage == true)
            {
                BGColor = selectClorImage.ColorString;
            }
            else if (selectClorImage.BgImage != null)
            {
                IMGBrush = selectClorImage.BgImage;
            }
        }

		private void OnMaximizeButtonClick(object sender, RoutedEventArgs e)
		{
			this.ToggleMaximize();
		}

		/// <summary>
		/// Any state other than Maximized, including Minimized, switches to Maximized.
		/// </summary>
		private void ToggleMaximize()
		{
			this.WindowState = this.WindowState == WindowState.Maximized ? 
				WindowState.Normal : 
				WindowState.Maximized;
		}

		private void OnTitleBarMouseDown(object sender, MouseButtonEventArgs e)
		{
			// A double-click toggles maximize only on resizable windows; on NoResize windows every
			// press, double-clicks included, starts a drag.
			if (ResizeMode != ResizeMode.NoResize && e.ClickCount == 2)
			{
				this.ToggleMaximize();
			}
			else
			{
				// DragMove needs the left button held down, which this MouseLeftButtonDown handler
				// ensures.
				DragMove();
			}
		}

		/// <summary>
		/// Returns null when the part is missing or has another type, which is why every caller
		/// checks the result.
		/// </summary>
		protected T GetChildControl<T>(string ctrlName) where T : DependencyObject
		{
			return 
				GetTemplateChild(ctrlName) as T;
		}

		/// <summary>
		/// Fractions are dropped by the int casts, e.g. a Left of 10.7 becomes 10; the window is
		/// not repainted by the call, and the template must have been applied first.
		/// </summary>
		protected void MoveWindow(Rect rect)
		{
			MoveWindow(_interopHelper.Handle, (int)rect.Left, (int)rect.Top, (int)rect.Width, (int)rect.Height, false);
		}

		private void OnCloseButtonClick(object sender, RoutedEventArgs e)
		{
		   this.Close();
	}

		private void OnMinimizeButtonClick(object sender, RoutedEventArgs e)
		{
			WindowState = WindowState.Minimized;
		}

		/// <summary>
		/// The eight edge handlers differ only in the direction they pass to DragSize.
		/// </summary>
		private void OnSizeSouth(object sender, MouseButtonEventArgs e)
		{
			DragSize(_interopHelper.Handle, SizingAction.South);
		}

		private void OnSizeNorth(object sender, MouseButtonEventArgs e)
		{
			DragSize(_interopHelper.Handle, SizingAction.North);
		}

		private void OnSizeEast(object sender, MouseButtonEventArgs e)
		{
			DragSize(_interopHelper.Handle, SizingAction.East);
		}

		private void OnSizeWest(object sender, MouseButtonEventArgs e)
		{
			DragSize(_interopHelper.Handle, SizingAction.West);
		}

		private void OnSizeNorthWest(object sender, MouseButtonEventArgs e)
		{
			DragSize(_interopHelper.Handle, SizingAction.NorthWest);
		}

		private void OnSizeNorthEast(object sender, MouseButtonEventArgs e)
		{
			DragSize(_interopHelper.Handle, SizingAction.NorthEast);
		}

		private void OnSizeSouthEast(object sender, MouseButtonEventArgs e)
		{
			DragSize(_interopHelper.Handle, SizingAction.SouthEast);
		}

		private void OnSizeSouthWest(object sender, MouseButtonEventArgs e)
		{
			DragSize(_interopHelper.Handle, SizingAction.SouthWest);
		}

		/// <summary>
		/// MouseDown fires for every button, so the check limits sizing to the left button.
		/// </summary>
		private void DragSize(IntPtr handle, SizingAction sizingAction)
		{
			if (System.Windows.Input.Mouse.LeftButton == MouseButtonState.Pressed)
			{
				// Starts the system sizing loop for one edge, e.g. SouthEast gives 0xF000 + 8 =
				// 0xF008.
				SendMessage(handle, WM_SYSCOMMAND, (IntPtr)(SC_SIZE + (int)sizingAction), IntPtr.Zero);
				// SendMessage waits for the window to process each message, so this second message
				// is sent only after the sizing command returns.
				SendMessage(handle, 0x0202, IntPtr.Zero, IntPtr.Zero);
			}
		}

		/// <summary>
		/// Each value is added to SC_SIZE to choose the edge or corner the system sizing loop
		/// drags.
		/// </summary>
		public enum SizingAction
		{
			North = 3,
			South = 6,
			East = 2,
			West = 1,
			NorthEast = 5,
			NorthWest = 4,
			SouthEast = 8,
			SouthWest = 7
		}
	}
}
