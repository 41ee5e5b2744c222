/*
 * Works out the scheme, host and port prefix that GST pages are reached under, either from the
 * current request or from the page that referred to it. GetValueofGSTHostName first maps the
 * referrer's path onto a folder beside the running site's base directory. When that folder passes
 * IsInsideFolder and exists, GET_ValueFrom_ConfigFile reads the GSTHostName entry from its
 * Web.config; otherwise the prefix is cut straight out of the referrer URL. Failures are logged
 * and turned into an empty string, except in sUrl, which lets them propagate.
 */
using DradeVel.DataStructs;
using DradeVel.UI;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Web;
using System.Web.Mvc;

namespace NorvaRa.Controllers
{
    public partial class GSTController : Controller
    {
        /// <summary>
        /// Joins the current request's scheme, host and port; the port is always written, even when
        /// it is the scheme's default.
        /// </summary>
        string sUrl()
        {
            try
            {
                string Var_Sheme = Request.Url.Scheme;
                string Var_Host = Request.Url.Host;
                int Var_Port = Request.Url.Port;
                return Var_Sheme + "://" + Var_Host + ":" + Var_Port;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Maps the theme setting to a string: lowercase "false" for 0 and capitalised "True" for
        /// any other value, negatives included.
        /// </summary>
        string IsFocusX(GSTPreferences objPref)
        {
            string _IsFocusX;
            if (objPref.iTheme == 0)
            {
                _IsFocusX = "false";
            }
            else
            {
                _IsFocusX = "True";
            }
            return _IsFocusX;
        }
        /// <summary>
        /// Same shape as sUrl but built from the Referer header; with no referrer, UrlReferrer is
        /// null, so the failure is logged and an empty string comes back.
        /// </summary>
        string GetAbsoluteUri()
        {
            try
            {
                string Var_Sheme = Request.UrlReferrer.Scheme;
                string Var_Host = Request.UrlReferrer.Host;
                int Var_Port = Request.UrlReferrer.Port;
                return Var_Sheme + "://" + Var_Host + ":" + Var_Port;
            }
            catch (Exception ex)
            {
                Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " " + "[Controller] GetAbsoluteUri : " + ex.Message.ToString());
                return string.Empty;
            }

        }
        string GetValueofGSTHostName()
        {
            try
            {
                string BaseDirUrl = AppDomain.CurrentDomain.BaseDirectory;
                // A missing GSTWriteLog setting makes ToString throw here, so the whole method
                // returns empty; only the value 1 turns on the diagnostic log lines.
                int _WriteLog = Convert.ToInt32((System.Configuration.ConfigurationManager.AppSettings["GSTWriteLog"]).ToString());
                string _GSTHostName = string.Empty;
                string _FocusAppsName = Request.UrlReferrer.AbsolutePath;

                if (_WriteLog == 1)
                {
                    Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTServer.log", DateTime.Now.ToString() + " " + "[Controller] BaseDirectoryPath Default Value : " + BaseDirUrl.ToString());
                    Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTServer.log", DateTime.Now.ToString() + " " + "[Controller] GetValueofGSTHostName Default Value : " + _FocusAppsName.ToString());
                }

                // Keeps the base directory up to its last NorvaRa, so a base of C:\Sites\NorvaRa\
                // gives C:\Sites\; without that name LastIndexOf is -1, Substring throws and the
                // method returns empty.
                BaseDirUrl = BaseDirUrl.Substring(0, BaseDirUrl.LastIndexOf("NorvaRa"));
                if (_WriteLog == 1)
                {
                    Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTServer.log", DateTime.Now.ToString() + " " + "[Controller] BaseDirectoryPath Final BaseDirectory: " + BaseDirUrl.ToString());
                }

                // Drops the leading slash of the referrer's path, so /App/Page becomes App/Page
                // and can be appended to the trimmed base directory.
                _FocusAppsName = _FocusAppsName.Remove(0, 1);
                if (_WriteLog == 1)
                {
                    Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTServer.log", DateTime.Now.ToString() + " " + "[Controller] GetValueofGSTHostName FinalApp Name : " + _FocusAppsName.ToString());
                }

                string _DirectoryPath = BaseDirUrl + _FocusAppsName;
                if (_WriteLog == 1)
                {
                    Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTServer.log", DateTime.Now.ToString() + " " + "[Controller] GetValueofGSTHostName Combain PathName : " + _DirectoryPath.ToString());
                }
                if (IsInsideFolder(BaseDirUrl, _DirectoryPath) && Directory.Exists(_DirectoryPath))
                {
                    _GSTHostName = GET_ValueFrom_ConfigFile(_DirectoryPath + "\\Web.config");
                }
                else //Web Application Path Captcher
                {
                    int delimiterIndex = 0;
                    if (Convert.ToString(Request.UrlReferrer).ToLower().IndexOf("/norvara") > 0)
                    {
                        delimiterIndex = Convert.ToString(Request.UrlReferrer).ToLower().IndexOf("/norvara");
                    }
                    else if (Convert.ToString(Request.UrlReferrer).ToLower().IndexOf("/valrenix") > 0)
                    {
                        delimiterIndex = Convert.ToString(Request.UrlReferrer).ToLower().IndexOf("/valrenix");
                    }
                    else if (Convert.ToString(Request.UrlReferrer).ToLower().IndexOf("/focus8w") > 0)
                    {
                        delimiterIndex = Convert.ToString(Request.UrlReferrer).ToLower().IndexOf("/focus8w");
                    }
                    else if (Convert.ToString(Request.UrlReferrer).ToLower().IndexOf("/focus9") > 0)
                    {
                        delimiterIndex = Convert.ToString(Request.UrlReferrer).ToLower().IndexOf("/focus9");
                    }
                    else
                    {
                        // This search is case-sensitive; if the path is not found the index is -1
                        // and the Substring below throws, giving an empty result.
                        delimiterIndex = Convert.ToString(Request.UrlReferrer).IndexOf("/" + _FocusAppsName + "");
                    }
                    _GSTHostName = Convert.ToString(Request.UrlReferrer).Substring(0, delimiterIndex);
                    if (_WriteLog == 1)
                    {
                        Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTServer.log", DateTime.Now.ToString() + " " + "[Controller] GetValueofGSTHostName GSTHostName : " + _GSTHostName.ToString());
                    }
                }

                return _GSTHostName;
            }
            catch (Exception ex)
            {
                Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " " + "[Controller] GetValueofGSTHostName : " + ex.Message.ToString());
                return string.Empty;
            }

        }

        /// <summary>
        /// Normalises both paths and tests a case-insensitive prefix; the separator appended to the
        /// base stops C:\Site from matching C:\SiteOther. Any path that GetFullPath rejects counts
        /// as outside.
        /// </summary>
        private static bool IsInsideFolder(string baseDir, string path)
        {
            try
            {
                string fullBase = Path.GetFullPath(baseDir);
                if (!fullBase.EndsWith(Path.DirectorySeparatorChar.ToString()))
                {
                    fullBase += Path.DirectorySeparatorChar;
                }
                string fullPath = Path.GetFullPath(path);
                return fullPath.StartsWith(fullBase, StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Loads the config file as a DataSet with an inferred schema and scans its second table
        /// for a row holding GSTHostName in any column, taking that row's value column. If several
        /// rows match, the last one wins, and a missing file returns empty.
        /// </summary>
        string GET_ValueFrom_ConfigFile(string filePath)
        {
            try
            {
                string _GSTHostName = string.Empty;
                if (System.IO.File.Exists(filePath))
                {
                    System.Data.DataSet myDataSet = new System.Data.DataSet();
                    myDataSet.Clear();
                    myDataSet.ReadXml(filePath);

                    for (int Var_i = 0; Var_i < myDataSet.Tables[1].Rows.Count; Var_i++)
                    {
                        foreach (object m in myDataSet.Tables[1].Rows[Var_i].ItemArray)
                            if (m.ToString() == "GSTHostName")
                            {
                                _GSTHostName = Convert.ToString(myDataSet.Tables[1].Rows[Var_i]["value"]);
                                Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " " + "[Controller] GET_GSTHostNameConfigFile : " + _GSTHostName.ToString());
                                // Cuts the configured value at its first /NorvaRa, keeping only
                                // the prefix; a value without it throws and the method returns
                                // empty.
                                _GSTHostName = _GSTHostName.Substring(0, _GSTHostName.IndexOf("/NorvaRa"));
                            }
                    }
                }
                return _GSTHostName;
            }
            catch (Exception ex)
            {
                Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTWUI.log", DateTime.Now.ToString() + " " + "[Controller] GET_GSTHostNameConfigFile : " + ex.Message.ToString());
                return string.Empty;
            }

        }
    }

}
