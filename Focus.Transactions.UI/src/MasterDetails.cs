using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Focus.Common.DataStructs;

namespace Focus.Transactions.UI
{
    /// <summary>
    /// The master details popup of the voucher entry's body: a master's fields (caption and
    /// value) in rows, with a close button (CloseClick). With IsDisplayMultipledetails each
    /// field keeps a row of its own even when its value is empty.
    /// </summary>
    public class MasterDetails : Border
    {
        private readonly StackPanel m_pnlFields = new StackPanel { Margin = new Thickness(4) };
        private IdNamePair[] m_arrMasterData;

        public MasterDetails()
        {
            Background = Brushes.White;
            BorderBrush = Brushes.Gray;
            BorderThickness = new Thickness(1);
            DockPanel pnl = new DockPanel();
            Button btnClose = new Button { Content = "x", HorizontalAlignment = HorizontalAlignment.Right };
            btnClose.Click += (sender, e) => { if (CloseClick != null) CloseClick(this, e); };
            DockPanel.SetDock(btnClose, Dock.Top);
            pnl.Children.Add(btnClose);
            pnl.Children.Add(m_pnlFields);
            Child = pnl;
        }

        public bool IsDisplayMultipledetails { get; set; }

        public RoutedEventHandler CloseClick { get; set; }

        public IdNamePair[] MasterData
        {
            get { return m_arrMasterData; }
            set
            {
                m_arrMasterData = value;
                m_pnlFields.Children.Clear();
                if (value == null)
                    return;
                foreach (IdNamePair objField in value)
                {
                    string strValue = System.Convert.ToString(objField.Tag);
                    if (string.IsNullOrEmpty(strValue) && !IsDisplayMultipledetails)
                        continue;
                    m_pnlFields.Children.Add(new TextBlock { Text = objField.Name + ": " + strValue });
                }
            }
        }
    }
}
