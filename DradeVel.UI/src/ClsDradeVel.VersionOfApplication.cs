using System.Reflection;

namespace DradeVel.UI
{
    /// <summary>
    /// The piece of ClsDradeVel the downloader window's header reads that no piece holds.
    /// </summary>
    public partial class ClsDradeVel
    {
        /// <summary>
        /// The running program's version (its entry assembly's, as GetVersionFromDll reads Focus.Company.UI.exe's);
        /// empty when there is no entry assembly.
        /// </summary>
        public string GetVersionOfApplication()
        {
            Assembly objEntry = Assembly.GetEntryAssembly();
            return objEntry == null ? string.Empty : objEntry.GetName().Version.ToString();
        }
    }
}
