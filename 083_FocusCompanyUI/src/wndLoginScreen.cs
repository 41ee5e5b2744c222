using System.ComponentModel;
using FControls;

namespace Focus.Company.UI
{
    /// <summary>
    /// The login screen's missing piece: its constructors and the change notice it declares.
    /// </summary>
    public partial class wndLoginScreen : FPopupWindow, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
    }
}
