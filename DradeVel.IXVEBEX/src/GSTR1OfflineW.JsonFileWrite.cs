using System;
using System.IO;

namespace DradeVel.IXVEBEX
{
    /// <summary>
    /// The member of GSTR1OfflineW that its callers use and no piece holds (016's GSTR2AW.JsonGeneration writes
    /// the GSTR-2 upload file through it).
    /// </summary>
    public partial class GSTR1OfflineW
    {
        /// <summary>
        /// Writes the return's JSON to the file (the name given and ".json"); an empty JSON writes
        /// nothing. False when the file could not be written (logged).
        /// </summary>
        public bool CreateJSONFile(string sJson, string sFileName)
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(sJson))
                {
                    File.WriteAllText(sFileName + ".json", sJson + Environment.NewLine);
                }
            }
            catch (Exception ex)
            {
                Focus.Common.DataStructs.FConvert.LogFile("Focus8GSTWBL.log", DateTime.Now.ToString() + " [GSTR1OfflineW] CreateJSONFile : " + ex.Message);
                return false;
            }
            return true;
        }
    }
}
