/*
 * Gives the controls static access to session settings and the option service. Most properties
 * return a value assigned through their setter when one is set, otherwise read an entry from
 * Application.Current.Properties, and fall back to 0, false, Gregorian or a fixed address when
 * there is no application, the entry is missing or the cast fails. GetResourceValueResx resolves a
 * text through a binding on one shared TextBlock, and the two CallServeRequest methods wrap their
 * arguments in an Input and send it to Connection.ServeRequest as an option-service request.
 */
using System;
using Focus.Common.DataStructs;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;
using FControls.Conn;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data ;

namespace FControls
{
    [Serializable]
    public partial class GlobalPref
    {
        #region resource

        /// <summary>
        /// Shared by every call to GetResourceValueResx, which rebinds it each time; as a WPF
        /// object it can only be used from the thread that created it, and calls from other threads
        /// end in the catch and get the key back.
        /// </summary>
        private static TextBlock resourceText = new TextBlock();

        /// <summary>
        /// Binds the key as a path on the "Resource" application resource and returns the resolved
        /// text; if no application exists, the text is empty or anything throws, the key itself is
        /// returned, so a non-null key always yields a non-null string.
        /// </summary>
        public static string GetResourceValueResx(string strKey)
        {
            try
            {
                if (Application.Current != null)
                {
                    Binding bd = new Binding(strKey) { Source = Application.Current.TryFindResource("Resource") };
                    resourceText.SetBinding(TextBlock.TextProperty, bd);
                    
                    if(resourceText.Text.Length > 0)
                        return resourceText.Text.ToString();
                    else
                        return strKey;
                }
                else
                    return strKey;
            }
            catch (Exception)
            {
                return strKey;
            }
        }
        #endregion

        #region webservice call
        /// <summary>
        /// Copies each argument into a new Input.Params array in order and returns the response's
        /// ReturnData, or null when no response comes back.
        /// </summary>
        public static object CallServeRequest(params object[] arrParams)
        {
            Byte iCount = 0;
            Input objInput = null;
            Output objReturn = null;

            objInput = new Input();
            objInput.Params = new object[arrParams.Length];

            for (iCount = 0; iCount < arrParams.Length; iCount++)
                ((object[])objInput.Params)[iCount] = arrParams[iCount];

            // A failure in building the request, such as a null arrParams array, is passed
            // on to the caller. Connection.ServeRequest answers a failed request itself with
            // null.
            objReturn = Connection.ServeRequest(ServiceType.Option, objInput);

            return objReturn != null ? objReturn.ReturnData : null;
        }

        /// <summary>
        /// Sends the same request as CallServeRequest, but takes the array directly rather than as
        /// params and awaits the call on a pool thread.
        /// </summary>
        public async static Task<object> CallServeRequestAsync(object[] arrParams)
        {
            Byte iCount = 0;
            Input objInput = null;
            Output objReturn = null;

            objInput = new Input();
            objInput.Params = new object[arrParams.Length];

            for (iCount = 0; iCount < arrParams.Length; iCount++)
                ((object[])objInput.Params)[iCount] = arrParams[iCount];

            // The request runs on the thread pool so the UI thread is not blocked, and
            // failures are passed on exactly as in the synchronous version.
            objReturn = await Task.Run<Output>(() => 
                {
                    return Connection.ServeRequest(ServiceType.Option, objInput);
                });

            return objReturn != null ? objReturn.ReturnData : null;
        }

        #endregion

        #region company,login,and url info
        /// <summary>
        /// A non-zero value set through iCompId overrides the "CompId" application property.
        /// </summary>
        private static int m_iComp = 0;
        public static int iCompId
        {
            get
            {
                try
                {
                    if (Application.Current != null)
                    {
                        // A missing "CompId" entry makes the cast to int throw, and the catch
                        // returns 0.
                        if (m_iComp == 0)
                            return (int)Application.Current.Properties["CompId"];
                        else
                            return m_iComp;
                    }
                    else
                        return m_iComp;
                }
                catch
                {
                    return 0;
                }
            }
            set
            {
                m_iComp = value;
            }
        }

        /// <summary>
        /// A non-empty assigned value overrides the "CommonServer" application property.
        /// </summary>
        private static string m_strUrl = null;
        public static string Url
        {
            get
            {
        
                try
                {
                    if (Application.Current != null)
                    {
                        if (String.IsNullOrEmpty(m_strUrl))
                            return (string)Application.Current.Properties["CommonServer"];
                        else
                            return m_strUrl;
                    }
                    else
                        return m_strUrl;
                }
                catch
                {
                    // Reached when the stored entry is not a string; a missing entry returns null
                    // instead of this default.
                    return "http://localhost/Focus.Common.Web/OptionService.svc";
                }
            }
            set
            {
                m_strUrl = value;
            }
        }

        /// <summary>
        /// Zero means unset: the getter then reads "UserId", and returns 0 when there is no
        /// application or the entry is missing.
        /// </summary>
        private static int m_iUser = 0;
        public static int LoginId
        {
            get
            {
                try
                {
                    if (m_iUser == 0)
                    {
                        if (Application.Current != null)
                            return (int)Application.Current.Properties["UserId"];
                        else
                            return 0;
                    }
                    else
                        return m_iUser;
                }
                catch
                {
                    return 0;
                }
            }
            set
            {
                m_iUser = value;
            }
        }

        /// <summary>
        /// Follows the same rule as LoginId, reading "LanguageId".
        /// </summary>
        private static int m_iLangId = 0;
        public static int LanguageId
        {
            get
            {
                try
                {
                    if (m_iLangId == 0)
                    {
                        if (Application.Current != null)
                            return (int)Application.Current.Properties["LanguageId"];
                        else
                            return 0;
                    }
                    else
                        return m_iLangId;
                }
                catch
                {
                    return 0;
                }
            }
            set
            {
                m_iLangId = value;
            }
        }

        /// <summary>
        /// Read-only and always taken from "AlternateLanguageId", giving 0 when it cannot be read.
        /// </summary>
        public static int AlternateLanguageId
        {
            get
            {
                try
                {
                    if (Application.Current != null)
                        return (int)Application.Current.Properties["AlternateLanguageId"];
                    else
                        return 0;
                }
                catch
                {
                    return 0;
                }
            }
        }

        /// <summary>
        /// Unlike the other getters this one has no catch: a missing entry gives 0, but an entry
        /// that is not an int throws to the caller.
        /// </summary>
        public static int OnEnterFormula
        {
            get
            {
                if (Application.Current != null && Application.Current.Properties["DisplayFormulaDialog"] != null)
                    return (int)Application.Current.Properties["DisplayFormulaDialog"];
                else
                    return 0;
            }
        }

        /// <summary>
        /// Falls back to Gregorian when the entry is missing or of another type; the FDateTime
        /// calls in FStatusControl use this value.
        /// </summary>
        public static CalendarType CalType
        {
            get
            {
                try
                {
                    if (Application.Current != null && Application.Current.Properties["CalendarType"] != null)
                        return (CalendarType)Application.Current.Properties["CalendarType"];
                    else
                        return CalendarType.Gregorian;
                }
                catch
                {
                    return CalendarType.Gregorian;
                }
            }
        }

        /// <summary>
        /// Gives false when there is no application or the entry is missing or not a Boolean.
        /// </summary>
        public static Boolean NoCustomize
        {
            get
            {
                try
                {
                    if (Application.Current != null && Application.Current.Properties["NoCustomize"] != null)
                        return (Boolean)Application.Current.Properties["NoCustomize"];
                    else
                        return false;
                }
                catch
                {
                    return false;
                }
            }
        }
        #endregion
    }
}
