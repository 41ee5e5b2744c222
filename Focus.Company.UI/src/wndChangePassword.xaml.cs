using System;
using System.Windows;
using Focus.Common.DataStructs;

namespace Focus.Company.UI
{
    /// <summary>
    /// The window the login shows the change-password screen in (its Content); it closes when
    /// the screen asks to close (ITabMdi.CloseInitiated).
    /// </summary>
    public partial class wndChangePassword : Window
    {
        public wndChangePassword()
        {
            InitializeComponent();
        }

        protected override void OnContentChanged(object oldContent, object newContent)
        {
            base.OnContentChanged(oldContent, newContent);
            ITabMdi objScreen = newContent as ITabMdi;
            if (objScreen != null)
            {
                Title = objScreen.Title;
                objScreen.CloseInitiated += (sender, e) => Close();
            }
        }
    }
}
