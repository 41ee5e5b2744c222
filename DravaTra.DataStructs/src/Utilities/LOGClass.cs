using System;
using System.IO;
using System.Diagnostics;
using Microsoft.Win32;
namespace DravaTra.DataStructs.Utilities
{
    /// <summary>
    /// This class logs the given exception message.
    /// </summary>
    public static class LOGClass
    {
        /// <summary>
        /// LogMessage() Method  - It is Used to Log the Given Exception Message.
        /// </summary>
        /// <param name="MethodIndex">It Specifies the Index of Current Method.</param>
        /// <param name="FileName">It Specifies the File Name of Particular Proc Name or C#.Net File.</param>
        /// <param name="message">It Specifies the Exception Message.</param>
        public static void LogMessage(int MethodIndex, string FileName, string message, string source)
        {
            // The registry value is read once and cached. After it has been read, changes to it
            // take effect only on restart. If it is missing, it is checked again on each call.
            if (objValue == null)
            {
                if (key != null)
                {
                    objValue = key.GetValue("MRPLOG");
                }
            }
            if (objValue != null)
            {
                // Only the value "1" turns logging on. Any other value leaves every call as a
                // no-op.
                if (objValue.ToString() == "1")
                {
                    // Clamping to 0 makes sure at least one method name is collected, so the
                    // trailing ", " trim in GetMethodNames always has text to cut.
                    if (MethodIndex < 0)
                    {
                        MethodIndex = 0;
                    }
                    string myDocPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData) + "\\AppLog\\";
                    if (!Directory.Exists(myDocPath))
                    {
                        Directory.CreateDirectory(myDocPath);
                    }
                    myDocPath = myDocPath + @"LOGMRPBL.txt";
                    // Opened in append mode, so every entry goes to the end of the same file under
                    // the user's application data folder.
                    StreamWriter sw = new StreamWriter(myDocPath, true);
                    string Method = GetMethodNames(MethodIndex);
                    // "hh" is a 12-hour clock with no AM/PM marker.
                    sw.WriteLine("/*******************************************************/ \r\n" + DateTime.Now.ToString("yyyy-M-dd hh:mm:ss ") + "\r\nFile Name   **(" + FileName + ")**\r\nMethod Name **(" +
                        Method + ")**\r\nSource      **(" + source + ")**\r\nError       **(" + message + ")** \r\n/*************************/");
                    sw.Close();
                }
            }
        }
        /// <summary>
        /// GetMethodNames() Method is Used to Get the Particular Method Names.
        /// </summary>
        /// <returns>It will return method names.</returns>
        private static string GetMethodNames(int MethodIndex)
        {
            string methodName = string.Empty;
            // Names are listed from the outermost requested frame down to the direct caller of
            // LogMessage, separated by ", ".
            for (int i = MethodIndex; i >= 0; i--)
            {
                // The offset of 3 skips the frames for GetMethodNameByIndex, GetMethodNames and
                // LogMessage, so index 0 is the method that called LogMessage.
                methodName = methodName + GetMethodNameByIndex(i + 3) + ", ";
            }
            return methodName.Substring(0, methodName.Length - 2);
        }
        /// <summary>
        /// GetMethodNameByIndex() Method is Used to Get the Particular Method Name based on Given Method Index.
        /// </summary>
        /// <param name="index">It specifies the Current Method index.</param>
        /// <returns>It will return the particular method name.</returns>
        public static string GetMethodNameByIndex(int index)
        {
            return new StackTrace().GetFrame(index).GetMethod().Name;
        }

        /// <summary>
        /// Static fields are initialised in text order, and key needs OurKey to be set first, so
        /// these two lines must stay in this order.
        /// </summary>
        private static RegistryKey OurKey = Registry.LocalMachine.OpenSubKey("SOFTWARE");
        private static RegistryKey key = OurKey.OpenSubKey("LOGMRP");
        public static Object objValue { get; private set; }
    }
}
