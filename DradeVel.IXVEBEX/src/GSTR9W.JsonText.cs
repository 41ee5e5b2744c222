using System;
using DradeVel.BL;
using DradeVel.DataStructs;
using TelsaRix.Schema;
using TelsaRix.Schema.Models.GSTR9;
using Focus.Common.DataStructs;

namespace DradeVel.IXVEBEX
{
    public partial class GSTR9W
    {
        #region "Save GSTR9 Data"
        public string CreateJSON(string sYear, string sPrefGSTIN, string sLegalNameCompanyName, LstGSTR9 lstGSTR9, ref string sJSONErrorMSg)
        {
            string sFilePath = string.Empty;
            try
            {

                string sFileDate = sYear.Replace(" ", "_").Replace("-", "_");

                // sYear must contain a '-'; without it finYear[1] throws, and the caller gets the
                // exception message in sJSONErrorMSg and an empty path.
                string[] finYear = sYear.Split('-');
                string GSTStYear = finYear[0];
                string GSTEnYear = finYear[1];


                Save_GSTR9 Save_GSTR9obj = PrepareJSONData(lstGSTR9);

                // When PrepareJSONData returns null nothing is uploaded and an empty path is
                // returned.
                if (Save_GSTR9obj != null)
                {
                    Save_GSTR9obj.gstin = sPrefGSTIN;
                    // Filing period is "03" plus the year's second part, so "2019-2020" gives
                    // "032020". It assumes sYear is split on '-', with the end year last.
                    Save_GSTR9obj.fp = "03" + GSTEnYear;

                    sError = string.Empty;
                    string jsonReq = "";
                    sFilePath = objBLG9.UploadGSTR9JsonData(Save_GSTR9obj, ref jsonReq, ref sError);
                }
            }
            catch (Exception ee)
            {
                FConvert.LogFile("NorvaRaBL.log", DateTime.Now.ToString() + " [GSTR9W] CreateJSON :" + ee.Message);
                // Errors come back through sJSONErrorMSg, and the returned path is empty.
                sJSONErrorMSg = ee.Message;
                return string.Empty;
            }
            return sFilePath;
        }
        #endregion
    }
}
