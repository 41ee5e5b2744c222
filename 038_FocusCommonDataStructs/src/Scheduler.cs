using System;
using System.IO;
using System.Reflection;

namespace Focus.Common.DataStructs
{
    /// <summary>
    /// Runs the functions of external modules (add-in assemblies beside the program) that are
    /// hooked to program events.
    /// </summary>
    public class Scheduler
    {
        /// <summary>
        /// Calls strMethodName ("Class.Function") of the add-in assembly strDllName, found beside
        /// this assembly; its classes sit in the namespace named after the file ("Sales.Hooks.dll":
        /// "Sales.Hooks.Class"). The class is made with its parameterless constructor and the
        /// function gets arrParams; its return value comes back, null when the call failed (the
        /// failure is logged in ExternalModule.txt).
        /// </summary>
        public object DynamicDllFunctionInvoke(string strDllName, string strMethodName, params object[] arrParams)
        {
            try
            {
                string strDir = Path.GetDirectoryName(new Uri(Assembly.GetExecutingAssembly().GetName().CodeBase).LocalPath);
                Assembly objAssembly = Assembly.LoadFile(Path.Combine(strDir, strDllName));
                int iLastDot = strMethodName.LastIndexOf('.');
                string strClassName = strMethodName.Substring(0, iLastDot);
                string strFunction = strMethodName.Substring(iLastDot + 1);
                Type objType = objAssembly.GetType(Path.GetFileNameWithoutExtension(strDllName) + "." + strClassName);
                object objInstance = objType.GetConstructor(Type.EmptyTypes).Invoke(null);
                return objType.GetMethod(strFunction).Invoke(objInstance, arrParams);
            }
            catch (Exception ex)
            {
                FConvert.LogFile("ExternalModule.txt", "DynamicDllFunctionInvoke: " + strDllName + " " + strMethodName + ": " + ex.Message);
                return null;
            }
        }
    }
}
