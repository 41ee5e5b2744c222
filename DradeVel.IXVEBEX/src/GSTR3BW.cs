/*
 * Resolves a state code in two lookups: the company and tag pick a master table, then the master
 * id is looked up in that table.
 */
using ClosedXML.Excel;
using Focus.Common.DataStructs;
using DradeVel.BL;
using DradeVel.DataStructs;
using System;
using System.Web.Script.Serialization;

namespace DradeVel.IXVEBEX
{
    public partial class GSTR3BW
    {
        public string GetStateCodefromMultipleEntity(int iCompId, int iMulEntTag, int iStMasterId)
        {
            string sMstTableName;
            string sStateCode = string.Empty;

            try
            {
                // The second lookup depends on this table name.
                sMstTableName = objBLGen.GetMasterTableName(iCompId, iMulEntTag, ref sError);
                sStateCode = objBLGen.GetMultipleEntityStateCode(sMstTableName, iStMasterId);
                return sStateCode;
            }
            catch (Exception ex)
            {
                // Errors are logged rather than thrown, so callers get an empty string and must
                // treat it as no state code.
                FConvert.LogFile("NorvaRaBL.log", DateTime.Now.ToString() + " GSTR3BW  GetStateCodefromMultipleEntity : " + ex.Message);
                return sStateCode;
            }
        }
    }
}
