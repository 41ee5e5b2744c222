using System;
using System.Web.Mvc;

namespace NorvaRa.Controllers
{
    /// <summary>
    /// GSTController's folder check, which piece 74's ANX-2 upload calls; the pending piece 47 holds the
    /// same method (left out, as 016's GSTR-1 offline members it also calls are): when 47 comes in, this
    /// copy goes.
    /// </summary>
    public partial class GSTController : Controller
    {
        /// <summary>
        /// Returns false only when CreateDirectory throws. A folder that already exists counts as
        /// success.
        /// </summary>
        public bool CreateFolderIfNeeded(string path)
        {
            bool result = true;
            if (!System.IO.Directory.Exists(path))
            {
                try
                {
                    System.IO.Directory.CreateDirectory(path);
                }
                catch (Exception)
                {
                    result = false;
                }
            }
            return result;
        }
    }
}
