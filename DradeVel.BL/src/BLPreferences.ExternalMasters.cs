using System;
using System.Data;
using DradeVel.DataStructs;
using Focus.Common.DataStructs;

namespace DradeVel.BL
{
    public partial class BLPreferences
    {
        /// <summary>
        /// The "update masters" page's save (032's SaveMastersData): for each kind ticked, the code
        /// typed is added to the seed table the module's look-ups read (the tables the seed loads of
        /// BLPreferences.SeedData fill): an HSN/SAC code to cGST_HSNSAC (iType 2 for a service code,
        /// starting 99, else 1), a port code to cGST_PortCodes, a PIN code with its state to
        /// cGST_Pincodes (an existing PIN takes the new state). A code already there is left as it
        /// is. Each kind answers its own flag and message; the login is not kept (no column names
        /// it). Values go in as parameters.
        /// </summary>
        public UpdateExternalMasterResponse SaveAddUpdateMastersData(int iCompId, int iLoginId, UpdateExternalMaster objMaster, ref string sError)
        {
            UpdateExternalMasterResponse objResponse = new UpdateExternalMasterResponse();
            string sHSNSAC = (objMaster.sHSNSAC ?? string.Empty).Trim();
            string sPortCode = (objMaster.sPortCode ?? string.Empty).Trim();
            if (objMaster.bHSNSAC)
            {
                objResponse.bHSNSAC = SaveExternalMaster(iCompId, "if object_id('cGST_HSNSAC') is null create table cGST_HSNSAC(iType int, sHSNSAC varchar(20))"
                    + " if not exists(select 1 from cGST_HSNSAC where sHSNSAC = @sCode) insert into cGST_HSNSAC(iType, sHSNSAC) values(@iType, @sCode) select @@ROWCOUNT",
                    sHSNSAC != string.Empty, "HSN/SAC code", ref sError, "@sCode", sHSNSAC, "@iType", sHSNSAC.StartsWith("99") ? 2 : 1);
                objResponse.sHSNSACMsg = sError;
            }
            if (objMaster.bPortCode)
            {
                objResponse.bPortCode = SaveExternalMaster(iCompId, "if object_id('cGST_PortCodes') is null create table cGST_PortCodes(sPortCode varchar(20), sPortName varchar(200))"
                    + " if not exists(select 1 from cGST_PortCodes where sPortCode = @sCode) insert into cGST_PortCodes(sPortCode, sPortName) values(@sCode, '') select @@ROWCOUNT",
                    sPortCode != string.Empty, "Port code", ref sError, "@sCode", sPortCode);
                objResponse.sPortCodeMsg = sError;
            }
            if (objMaster.bPinCode)
            {
                objResponse.bPinCode = SaveExternalMaster(iCompId, "if object_id('cGST_Pincodes') is null create table cGST_Pincodes(iPincode int, sStatename varchar(100))"
                    + " if exists(select 1 from cGST_Pincodes where iPincode = @iPin) update cGST_Pincodes set sStatename = @sState where iPincode = @iPin"
                    + " else insert into cGST_Pincodes(iPincode, sStatename) values(@iPin, @sState) select @@ROWCOUNT",
                    objMaster.iPincode >= 100000 && objMaster.iPincode <= 999999 && !string.IsNullOrWhiteSpace(objMaster.sState), "PIN code", ref sError,
                    "@iPin", objMaster.iPincode, "@sState", (objMaster.sState ?? string.Empty).Trim());
                objResponse.sPinCodeMsg = sError;
            }
            return objResponse;
        }

        // Runs one add of SaveAddUpdateMastersData when its value is valid: true with the saved
        // message, else false with the reason (the value is not valid, or the query failed).
        private bool SaveExternalMaster(int iCompId, string sSql, bool bValid, string sName, ref string sError, params object[] arrParams)
        {
            sError = string.Empty;
            if (!bValid)
            {
                sError = "Enter a valid " + sName + ".";
                return false;
            }
            DataSet ds = objBLReg.GetData(sSql, ref sError, iCompId, arrParams);
            if (ds == null)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLPreferences] SaveAddUpdateMastersData : " + sError);
                return false;
            }
            sError = sName + " saved successfully.";
            return true;
        }
    }
}
