using System;

namespace DradeVel.Help
{
    /// <summary>
    /// Helpers of the GST web site (the GST controllers' "About" page and patch check).
    /// </summary>
    public class ClsGSTHelp
    {
        /// <summary>
        /// Reads the assembly version of the given DLL without loading it. It returns an empty
        /// string if the file is missing or unreadable.
        /// </summary>
        public string GetVersionFromDll(string dllFilePath)
        {
            try
            {
                System.Reflection.AssemblyName an = System.Reflection.AssemblyName.GetAssemblyName(dllFilePath);
                return an.Version.ToString();
            }
            catch (Exception ex)
            {
                Focus.Common.DataStructs.FConvert.LogFile("DradeVelBL", DateTime.Now.ToString() + " GetVersionFromDll : " + ex.Message.ToString());
                return string.Empty;
            }
        }
    }
}
