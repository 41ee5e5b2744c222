/*
 * User control showing a progress title, initially "Loading..", in lblTitle.
 */
using System.Windows;
using System.Windows.Controls;

namespace FControls
{
    public partial class LoadingAnimation : UserControl
    {
        string m_strProgressTitle = "Loading..";

        public LoadingAnimation()
        {
            InitializeComponent();
        }

        public string ProgressTitle
        {
            get { return m_strProgressTitle; }
            // The setter copies the value into lblTitle at once; the getter returns the stored
            // field.
            set { m_strProgressTitle = value; lblTitle.Text = m_strProgressTitle; }
        }
    }
}
