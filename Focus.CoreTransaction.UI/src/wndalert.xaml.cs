/*
 * A Grid that shows the user's alerts as a three-level tree of modules, alert types and individual
 * alerts, refreshed at load and every five minutes. GetAlerts receives the flat alert list in
 * ReturnData and the grouped module list in Status. It localizes module names and builds each
 * type's label with GetAlertPurpostText. On later refreshes it copies each node's IsExpanded flag
 * from the old tree to the matching new node, so reloading does not collapse what the user opened.
 * Double-clicking a type node or a non-informational alert raises OnAlertClick. Double-clicking an
 * informational alert marks it Read instead. Selecting an alert records it, and changes its server
 * status when Status is 4. ColorToBrushConverter turns a bound brush value into a new
 * SolidColorBrush.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Focus.Common.DataStructs;
using Focus.CoreTransaction.DataStructs;
using Focus.Conn;
using System.Windows.Data;
using System.Globalization;
using FControls;

namespace Focus.CoreTransaction.UI
{
    /// <summary>
    /// Interaction logic for wndAlert.xaml
    /// </summary>
    public partial class wndAlert : Grid
    {
        /// <summary>
        /// Raised with a two-element array for a type node and a three-element array for a single
        /// alert.
        /// </summary>
        public event AlertGridClick OnAlertClick;
        /// <summary>
        /// Id of the last selected alert; the selection handler resets it to 0 when the selection
        /// is cleared.
        /// </summary>
        private int m_iAlertId;
        private OnScreenAlerts m_objAlertsForSnozing = new OnScreenAlerts();

        private System.Windows.Threading.DispatcherTimer objDTimer;
        public Brush MessageColor
        {
            get
            {
                return m_MessageColor;
            }
            set
            {
                m_MessageColor = value;
            }
        }
        private Brush m_MessageColor = Brushes.Black;
        public wndAlert()
        {
            this.InitializeComponent();
            try
            {
                // Loads the tree once before the timer starts, so the first data does not wait
                // five minutes.
                GetAlerts(false);
                objDTimer = new System.Windows.Threading.DispatcherTimer();
                objDTimer.Interval = new TimeSpan(0, 5, 0);
                objDTimer.Tick += new EventHandler(objDTimer_Tick);
                objDTimer.Start();
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, GlobalPref.GetResourceValueResx("wndAlerts").ToString(), MessageBoxButton.OK);
            }
        }
        /// <summary>
        /// Delegates compare by target and method, so this new delegate removes the handler
        /// attached in the constructor and later ticks no longer call GetAlerts.
        /// </summary>
        public void StopTimer()
        {
            objDTimer.Tick -= new EventHandler(objDTimer_Tick);
        }
        private void GetAlerts(bool bIsForceRefresh)
        {
            try
            {
                List<OnScreenAlerts> lstAlert = new List<OnScreenAlerts>();
                // Also sends the language id. ReturnData carries the flat alert list and Status
                // carries the grouped List<AlertModules>.
                Output res = (Output)Conn.Connection.CallServeRequest(ServiceType.Master,new object[] { MastersMethods.GetAlerts, Convert.ToInt32(GlobalPref.UserId), Convert.ToInt32(GlobalPref.CompId), Convert.ToInt32(GlobalPref.LanguageId) });
                if (res != null)
                {
                    lstAlert = (List<OnScreenAlerts>)res.ReturnData;

                    // With no alerts, an empty list is bound so the tree clears, and the grouping
                    // step is skipped.
                    if (lstAlert == null || (lstAlert != null && lstAlert.Count <= 0))
                    {
                        lstModuleTypes.ItemsSource = new List<AlertModules>();
                        return;
                    }

                    List<AlertModules> lstNewModuleTypes = (List<AlertModules>)res.Status;
                    List<AlertModules> lst;

                    // Each module name comes from its resource key, and each type node gets the
                    // text built by GetAlertPurpostText.
                    for (int iGroup = 0; iGroup < lstNewModuleTypes.Count(); iGroup++)
                    {
                        lstNewModuleTypes[iGroup].ModuleName = GlobalPref.GetResourceValueResx(lstNewModuleTypes[iGroup].ModuleResourceName).ToString();
                        for (int iChild = 0; iChild < lstNewModuleTypes[iGroup].AlertTypes.Count(); iChild++)
                        {
                            lstNewModuleTypes[iGroup].AlertTypes[iChild].AlertPurposeText = GetAlertPurpostText(lstNewModuleTypes[iGroup].AlertTypes[iChild]);
                        }
                    }

                    // Null only before anything was bound; after an empty result this is the empty
                    // list, so the merge below runs and every node starts collapsed.
                    lst = (List<AlertModules>)lstModuleTypes.ItemsSource;

                    // On first load the server's list is bound as is, keeping whatever expansion
                    // flags it carries.
                    if (lst == null)
                        lstModuleTypes.ItemsSource = (List<AlertModules>)res.Status;
                    else
                    {
                        List<OnScreenAlerts> lstSrcAlerts = new List<OnScreenAlerts>();
                        // Gathers every type node of the old tree across all modules, so new type
                        // nodes can look up their previous state.
                        List<AlertTypes> lstAlertTypes = new List<AlertTypes>();
                        for (int iGroup = 0; iGroup < lst.Count; iGroup++)
                        {
                            for (int iChild = 0; iChild < lst[iGroup].AlertTypes.Count; iChild++)
                            {
                                lstSrcAlerts = lstSrcAlerts.Concat(lst[iGroup].AlertTypes[iChild].Alerts).ToList();
                            }
                            lstAlertTypes = lstAlertTypes.Concat(lst[iGroup].AlertTypes).ToList();
                        }
                        for (int i = 0; i < lstNewModuleTypes.Count; i++)
                        {
                            for (int j = 0; j < lstNewModuleTypes[i].AlertTypes.Count; j++)
                            {
                                // A type node matches on purpose, module id and screen id
                                // together; with no match FirstOrDefault gives false, so new types
                                // appear collapsed. For example, an expanded Authorization node
                                // for module 2, screen 15 stays expanded after a refresh.
                                lstNewModuleTypes[i].AlertTypes[j].IsExpanded = lstAlertTypes.Where(p => p.AlertPurpose == lstNewModuleTypes[i].AlertTypes[j].AlertPurpose
                                                                                                                        & p.ModuleId == lstNewModuleTypes[i].AlertTypes[j].ModuleId 
                                                                                                                        & p.ScreenId == lstNewModuleTypes[i].AlertTypes[j].ScreenId)
                                                                                                     .Select(p=>p.IsExpanded).FirstOrDefault();
                            }
                            // A module node matches on ModuleId alone.
                            lstNewModuleTypes[i].IsExpanded = lst.Where(p => p.ModuleId == lstNewModuleTypes[i].ModuleId).Select(p => p.IsExpanded).FirstOrDefault();
                        }


                        // Binding the new list rebuilds the tree with the restored flags.
                        lstModuleTypes.ItemsSource = lstNewModuleTypes;

                    }

                }
            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message, GlobalPref.GetResourceValueResx("wndAlerts").ToString(), MessageBoxButton.OK);
            }
        }

        /// <summary>
        /// Builds a type node's label from a screen label: the resource value of ScreenResourceName
        /// when that name is non-empty, otherwise ScreenName. Informational gives label, a space,
        /// then the info text. Reports gives label plus "s". Transaction or Printing with
        /// Authorization gives label followed directly by the authorization text, with no space.
        /// All other cases give "label(s) to " plus the resource whose key is "enumAlert" followed
        /// by the purpose's enum name.
        /// </summary>
        public string GetAlertPurpostText(AlertTypes objAlertType)
        {
            string sText = string.Empty;
            try
            {
                if (objAlertType.AlertPurpose == AlertPurpose.Informational)
                {
                    sText = string.Format("{0} {1}",(objAlertType.ScreenResourceName.Length>0?GlobalPref.GetResourceValueResx(objAlertType.ScreenResourceName):objAlertType.ScreenName) , GlobalPref.GetResourceValueResx("enumAlertInfo"));
                }
                else if (objAlertType.ModuleId == (int)ModuleList.Reports)
                {
                    sText = string.Format("{0}s", (objAlertType.ScreenResourceName.Length > 0 ? GlobalPref.GetResourceValueResx(objAlertType.ScreenResourceName) : objAlertType.ScreenName));
                }
                else if(objAlertType.ModuleId==(int)ModuleList.Transaction || objAlertType.ModuleId == (int)ModuleList.Printing)
                {
                    if (objAlertType.AlertPurpose == AlertPurpose.Authorization)
                    {
                        sText = string.Format("{0}{1}", (objAlertType.ScreenResourceName.Length > 0 ? GlobalPref.GetResourceValueResx(objAlertType.ScreenResourceName) : objAlertType.ScreenName), GlobalPref.GetResourceValueResx("enumAlertAuthorization"));
                    }
                    else
                    {
                        // Same format as the final else branch, so transaction and printing
                        // purposes other than Authorization are labeled like those of any other
                        // module.
                        sText = string.Format("{0}(s) to {1}", (objAlertType.ScreenResourceName.Length > 0 ? GlobalPref.GetResourceValueResx(objAlertType.ScreenResourceName) : objAlertType.ScreenName), GlobalPref.GetResourceValueResx("enumAlert" + objAlertType.AlertPurpose));
                    }

                }
                else
                {
                    sText = string.Format("{0}(s) to {1}", (objAlertType.ScreenResourceName.Length > 0 ? GlobalPref.GetResourceValueResx(objAlertType.ScreenResourceName) : objAlertType.ScreenName), GlobalPref.GetResourceValueResx("enumAlert" + objAlertType.AlertPurpose));
                }
                return sText;
            }
            catch (Exception)
            {
                // sText is only assigned after string.Format succeeds, so any exception during
                // formatting returns an empty label.
                return sText;
            }
        }

        void objDTimer_Tick(object sender, EventArgs e)
        {
            GetAlerts(false);
        }

        private void btnSnooze_Click(object sender, RoutedEventArgs e)
        {

        }

        private void tvAlert_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (((TreeView)sender).SelectedItem != null)
                {
                    // The exact type check means only AlertTypes nodes take this path. They open
                    // the screen with 0 in place of params and without an alert id.
                    if (((TreeView)sender).SelectedItem.GetType() == typeof(AlertTypes))
                    {
                        AlertTypes objAlertTypes = new AlertTypes();
                        objAlertTypes = ((TreeView)sender).SelectedItem as AlertTypes;
                        if (OnAlertClick != null)
                        {
                            OnAlertClick.Invoke(objAlertTypes.ModuleId, objAlertTypes.ScreenId,
                                            new object[] {  0,
                                                            objAlertTypes.AlertPurpose});
                        }
                        return;
                    }
                    OnScreenAlerts objAlert = ((TreeView)sender).SelectedItem as OnScreenAlerts;
                    int iAlertId = objAlert.AlertId;
                    int iModule = objAlert.ModuleId;
                    int iScreenId = objAlert.ScreenId;
                    object oParam = objAlert.Params;
                    // Informational alerts open no screen; they are marked Read on the server and
                    // the tree is reloaded.
                    if (objAlert.Purpose == AlertPurpose.Informational)
                    {
                        Connection.CallServeRequest(ServiceType.Master, new object[] { MastersMethods.SetAlertStatus, AlertStatus.Read, Convert.ToInt32(GlobalPref.UserId), objAlert.AlertId });
                        GetAlerts(true);
                        return;
                    }

                    if (OnAlertClick != null)
                    {
                        OnAlertClick.Invoke(iModule, iScreenId,
                                            new object[] {  oParam,
                                                            objAlert.Purpose,
                                                            iAlertId});
                    }

                    // Stored under the key "iAlertId" so the opened screen can read which alert
                    // started it.
                    Application.Current.Properties["iAlertId"] = iAlertId;

                    if (iModule != (int)ModuleList.Reports)
                    {
                        if ((bool)new Output { ReturnData = false }.ReturnData)
                        {
                            GetAlerts(false);
                        }
                    }
                    else
                    {
                        // For report alerts the tree is reloaded right after the click.
                        GetAlerts(false);
                    }

                }

            }
            catch (Exception ex)
            {
                FMessageBox.Show(ex.Message,GlobalPref.GetResourceValueResx("wndAlerts").ToString(), MessageBoxButton.OK);
            }
        }

        private void tvAlerts_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            try
            {
                if (((TreeView)sender).SelectedItem != null)
                {
                    // Selecting a type node keeps the previously recorded alert id and alert.
                    if (((TreeView)sender).SelectedItem.GetType() == typeof(AlertTypes))
                    {
                        return;
                    }

                    m_objAlertsForSnozing = ((TreeView)sender).SelectedItem as OnScreenAlerts;
                    m_iAlertId = m_objAlertsForSnozing.AlertId;

                    // When the selected alert's Status equals 4, the server is asked to set it
                    // Unread and the tree is reloaded.
                    if (((OnScreenAlerts)((TreeView)sender).SelectedItem).Status == 4)
                    {
                        Connection.CallServeRequest(ServiceType.Master, new object[] { MastersMethods.SetAlertStatus, AlertStatus.Unread, Convert.ToInt32(GlobalPref.UserId), m_iAlertId });
                        GetAlerts(true);
                        

                    }
                }
                else
                {
                    // A cleared selection resets the recorded id to 0.
                    m_iAlertId = 0;
                }
            }
            catch (Exception ex)
            {
                
            }
        }

    }
    /// <summary>
    /// Null yields a black brush; otherwise the value is cast to SolidColorBrush and its color is
    /// copied into a new brush, so any other brush type throws InvalidCastException. ConvertBack
    /// throws, so it suits one-way bindings only.
    /// </summary>
    public class ColorToBrushConverter : IValueConverter 
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) 
        {
            if (value == null) 
            {
                return Brushes.Black;
            }
            return new SolidColorBrush(((SolidColorBrush)value).Color);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) 
        {
            throw new NotSupportedException();
        }

    }

}
