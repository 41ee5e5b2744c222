/*
 * Declares process-wide static slots on the application class for a resource dictionary collection
 * and one current dictionary.
 */
using System.Collections.ObjectModel;
using System.Windows;

namespace Focus.Company.UI
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App
    {
        #region Instance Variables
        internal static Collection<ResourceDictionary> appResources;
        internal static ResourceDictionary currentSkin;
        #endregion

        #region Constructor

        /// <summary>
        /// Runs once before App is first used; it assigns nothing, so both fields start null.
        /// </summary>
        static App()
        {
        }

        #endregion
    }
}
