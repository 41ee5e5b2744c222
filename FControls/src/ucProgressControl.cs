using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace FControls
{
    /// <summary>
    /// Runs a piece of work (OnProgressWork) behind a progress display placed over a window, then
    /// reports the end (OnProgressComplated). As a dialog (DialogType) the window waits until the
    /// work is done. The work runs on the window's thread, at DiapatcherProp, once the display
    /// is shown; OnUpdateProgress passes the percentage the work reports through UpdateProgress.
    /// </summary>
    public class ucProgressControl : UserControl
    {
        private readonly TextBlock m_txtTitle = new TextBlock { Margin = new Thickness(0, 0, 0, 6) };
        private readonly ProgressBar m_pbProgress = new ProgressBar { Height = 16, Width = 240, Minimum = 0, Maximum = 100 };

        public event FProgress OnProgressWork;
        public event FProgress OnProgressComplated;
        public event FUpdateProgress OnUpdateProgress;

        public ucProgressControl()
        {
            DiapatcherProp = DispatcherPriority.Background;
            StackPanel objPanel = new StackPanel { Margin = new Thickness(12) };
            objPanel.Children.Add(m_txtTitle);
            objPanel.Children.Add(m_pbProgress);
            Content = objPanel;
        }

        public ProgressType Type { get; set; }

        public bool DialogType { get; set; }

        public string Title { get; set; }

        public UIElement PlacementTarget { get; set; }

        public DispatcherPriority DiapatcherProp { get; set; }

        /// <summary>
        /// Shows the progress and runs the work.
        /// </summary>
        public void StartProgress()
        {
            m_txtTitle.Text = Title ?? string.Empty;
            m_pbProgress.IsIndeterminate = true;
            Window objOwner = PlacementTarget as Window ?? (PlacementTarget != null ? Window.GetWindow(PlacementTarget) : null);
            Window objWindow = new Window
            {
                Content = this,
                SizeToContent = SizeToContent.WidthAndHeight,
                WindowStyle = WindowStyle.ToolWindow,
                ResizeMode = ResizeMode.NoResize,
                ShowInTaskbar = false,
                Title = Title ?? string.Empty,
                WindowStartupLocation = objOwner != null ? WindowStartupLocation.CenterOwner : WindowStartupLocation.CenterScreen
            };
            if (objOwner != null && objOwner.IsVisible)
                objWindow.Owner = objOwner;
            objWindow.ContentRendered += (sender, e) => Dispatcher.BeginInvoke(DiapatcherProp, new Action(() =>
            {
                try
                {
                    if (OnProgressWork != null)
                        OnProgressWork(this, EventArgs.Empty);
                }
                finally
                {
                    objWindow.Close();
                }
                if (OnProgressComplated != null)
                    OnProgressComplated(this, EventArgs.Empty);
            }));
            if (DialogType)
                objWindow.ShowDialog();
            else
                objWindow.Show();
        }

        /// <summary>
        /// Shows how far the work has got (0 to 100) and passes it on to OnUpdateProgress.
        /// </summary>
        public void UpdateProgress(int iProgressPercent)
        {
            m_pbProgress.IsIndeterminate = false;
            m_pbProgress.Value = iProgressPercent;
            if (OnUpdateProgress != null)
                OnUpdateProgress(iProgressPercent);
        }
    }
}
