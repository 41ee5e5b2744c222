/*
 * Appends a block of text to a log file in a per-day subfolder of the system temp directory,
 * creating the folders and file when absent, prefixing every line with the current date, time and
 * an upload tag, and returns the file's full path.
 */
using System;
using System.IO;
using System.Web;

using Newtonsoft.Json;
using System.Web.Script.Serialization;
using System.Data.SqlClient;
using System.Security.Cryptography;
using StackExchange.Redis;

namespace DradeVel.IXVEBEX
{
    public partial class GSTR2AW
    {
        /// <summary>
        /// Content must not be null, since Replace is called on it; sFileName is joined to the day
        /// folder exactly as given.
        /// </summary>
        public string GSTR2UploadLog(string content, string sFileName)
        {
            string sLogFolder = string.Empty;
            sLogFolder = System.IO.Path.GetTempPath() + "GSTR2 UploadLog";

            if (!System.IO.Directory.Exists(sLogFolder))
            {
                System.IO.Directory.CreateDirectory(sLogFolder);
            }

            //Compose the name of the folder for the current date
            string sYear = DateTime.Now.ToString("dd-MM-yyyy");
            // Naming the subfolder day-month-year gives each calendar day its own folder, so one
            // file name can repeat across days without clashing.
            sLogFolder = sLogFolder + "\\" + sYear;
            //if current date directory is not found in the folder then create it
            if (!System.IO.Directory.Exists(sLogFolder))
            {
                System.IO.Directory.CreateDirectory(sLogFolder);
            }

            string destCompleteFileName = sLogFolder + "\\" + sFileName;

            //Create the writer for data.
            System.IO.FileStream fs = new System.IO.FileStream(destCompleteFileName,
            System.IO.FileMode.OpenOrCreate, System.IO.FileAccess.ReadWrite);


            System.IO.StreamWriter w = new System.IO.StreamWriter(fs);

            // OpenOrCreate starts at position zero, so without this seek new text would overwrite
            // the existing log instead of appending.
            w.BaseStream.Seek(0, System.IO.SeekOrigin.End);


            // Each line after the first gets the prefix here and the first gets it below, so "a"
            // newline "b" becomes two prefixed lines.
            content = content.Replace(Environment.NewLine, Environment.NewLine + System.DateTime.Now.ToShortDateString() + "-" + System.DateTime.Now.ToShortTimeString() + " [GSTR2A Upload] ");
            w.WriteLine(System.DateTime.Now.ToShortDateString() + "-" + System.DateTime.Now.ToShortTimeString() + " [GSTR2A Upload] " + content);

            w.Flush();

            w.Close();

            return destCompleteFileName;
        }
    }
}
