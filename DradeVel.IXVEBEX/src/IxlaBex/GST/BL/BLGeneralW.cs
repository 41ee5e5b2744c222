/*
 * Reads company, account and product master data through objBLreg.GetData and copies the result
 * rows into lists of small data objects. Each method builds its own SQL string, runs it for a
 * company id and walks the first table of the returned DataSet row by row. Most methods pass the
 * shared strError by reference, so it can be changed by any of these calls. The methods do not
 * depend on each other or on call order. Failures are caught, logged to a file, and answered with
 * an empty string or with whatever list had been built so far, never with an exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.IO.Compression;
using System.Data.SqlClient;
using Focus.Common.DataStructs;
using System.Security.Cryptography;
using IxlaBex.GST.BL;
using DradeVel.BL;
using DradeVel.DataStructs;
using Focus.Masters.BL;
using Focus.Masters.DataStructs;
using ClosedXML.Excel;

namespace IxlaBex.GST.BL
{
    public partial class BLGeneralW
    {
        /// <summary>
        /// Returns the iCompanyKey of the given company id as a string, or "" when no row matches,
        /// the DataSet is null, or the query throws.
        /// </summary>
        public string GETCDID(int CompId)
        {
            try
            {
                // The id is an int, so appending its text gives only digits in the SQL; for CompId
                // 3 the filter reads iCompanyId=3.
                string strQry = "select iCompanyKey from Focus8Erp.dbo.mLMM_CompanyDetails where iCompanyId=" + CompId.ToString();

                DataSet DT = objBLreg.GetData(strQry, ref strError, CompId);

                if (DT != null)
                {
                    // Only the first column of the first row is read; any further matching rows
                    // are ignored.
                    if (DT.Tables[0].Rows.Count > 0)
                        return Convert.ToString(DT.Tables[0].Rows[0][0]);
                }
                return "";

            }
            catch (Exception ex)
            {
                FConvert.LogFile("NorvaRaBL.log", DateTime.Now.ToString() + " GETCDID : " + ex.Message.ToString());
                return "";
            }
        }

        /// <summary>
        /// Uses the same filter as GetAccountPost but caps the result at 100 rows; ordering by
        /// iMasterId makes those the 100 lowest ids.
        /// </summary>
        public List<AccountTopost> GetAccountPostPreferences(int iCompId)
        {
            List<AccountTopost> lstobjAccountTopost = new List<AccountTopost>();
            try
            {
                // Excludes status 1 and 5, group nodes (bGroup=0) and account types 5, 6 and 7;
                // GetCustomerAccounts and GetVendorAccounts select exactly those types.
                DataSet DT = objBLreg.GetData("SELECT TOP 100 iMasterId,sName from vmCore_Account where (iStatus <> 1 and iStatus <> 5) and bGroup=0 and iTreeId = 0 and iAccountType not in (5,6,7) order by iMasterId", ref strError, iCompId);

                // There is no null check on DT here, so a missing DataSet throws and is handled by
                // the catch, which returns the still empty list.
                for (int i = 0; i < DT.Tables[0].Rows.Count; i++)
                {
                    AccountTopost objResp = new AccountTopost();

                    // Going through ToString means a DBNull id becomes "" and Convert.ToInt32
                    // throws, so the loop stops and the rows added before it are returned from the
                    // catch.
                    objResp.iMasterId = Convert.ToInt32(DT.Tables[0].Rows[i]["iMasterId"].ToString());
                    objResp.sName = DT.Tables[0].Rows[i]["sName"].ToString();

                    lstobjAccountTopost.Add(objResp);
                }

                return lstobjAccountTopost;
            }
            catch (Exception ex)
            {
                FConvert.LogFile("NorvaRaBL", DateTime.Now.ToString() + " BLGeneralW : GetAccountPostPreferences: " + ex.Message);
                return lstobjAccountTopost;
            }
        }

        /// <summary>
        /// Returns every account that passes the filter, with no row limit, ordered by iMasterId.
        /// </summary>
        public List<AccountTopost> GetAccountPost(int iCompId)
        {
            List<AccountTopost> lstobjAccountTopost = new List<AccountTopost>();
            try
            {
                DataSet DT = objBLreg.GetData("SELECT iMasterId,sName from vmCore_Account where (iStatus <> 1 and iStatus <> 5) and bGroup=0 and iTreeId = 0 and iAccountType not in (5,6,7) order by iMasterId", ref strError, iCompId);

                for (int i = 0; i < DT.Tables[0].Rows.Count; i++)
                {
                    AccountTopost objResp = new AccountTopost();

                    objResp.iMasterId = Convert.ToInt32(DT.Tables[0].Rows[i]["iMasterId"].ToString());
                    objResp.sName = DT.Tables[0].Rows[i]["sName"].ToString();

                    lstobjAccountTopost.Add(objResp);
                }

                return lstobjAccountTopost;
            }
            catch (Exception ex)
            {
                FConvert.LogFile("NorvaRaBL.log", DateTime.Now.ToString() + " BLGeneralW : GetAccountPost: " + ex.Message);
                return lstobjAccountTopost;
            }
        }

        /// <summary>
        /// Selects at most one product, the active one with the lowest iMasterId, and always
        /// queries with company id 0 rather than a caller-supplied one.
        /// </summary>
        public List<clscorProducts> GetProductsPreferences()
        {
            List<clscorProducts> lstobjAccountTopost = new List<clscorProducts>();
            try
            {
                DataSet DT = objBLreg.GetData("select TOP 1 iMasterId,sName,sCode from vmCore_Product where (iStatus <> 1 and iStatus <> 5) and iTreeId = 0 order by iMasterId", ref strError, 0);

                for (int i = 0; i < DT.Tables[0].Rows.Count; i++)
                {
                    clscorProducts objResp = new clscorProducts();

                    objResp.iMasterId = Convert.ToInt32(DT.Tables[0].Rows[i]["iMasterId"].ToString());
                    objResp.sName = DT.Tables[0].Rows[i]["sName"].ToString();
                    objResp.sCode = DT.Tables[0].Rows[i]["sCode"].ToString();

                    lstobjAccountTopost.Add(objResp);
                }

                return lstobjAccountTopost;
            }
            catch (Exception ex)
            {
                FConvert.LogFile("NorvaRaBL.log", DateTime.Now.ToString() + " BLGeneralW GetProductsPreferences: " + ex.Message);
                return lstobjAccountTopost;
            }
        }

        /// <summary>
        /// Same product filter as GetProductsPreferences without the TOP limit, run for the given
        /// company.
        /// </summary>
        public List<clscorProducts> GetProducts(int iCompId)
        {
            List<clscorProducts> lstobjAccountTopost = new List<clscorProducts>();
            try
            {
                DataSet DT = objBLreg.GetData("select iMasterId,sName,sCode from vmCore_Product where (iStatus <> 1 and iStatus <> 5) and iTreeId = 0 order by iMasterId", ref strError, iCompId);

                for (int i = 0; i < DT.Tables[0].Rows.Count; i++)
                {
                    clscorProducts objResp = new clscorProducts();

                    objResp.iMasterId = Convert.ToInt32(DT.Tables[0].Rows[i]["iMasterId"].ToString());
                    objResp.sName = DT.Tables[0].Rows[i]["sName"].ToString();
                    objResp.sCode = DT.Tables[0].Rows[i]["sCode"].ToString();

                    lstobjAccountTopost.Add(objResp);
                }

                return lstobjAccountTopost;
            }
            catch (Exception ex)
            {
                FConvert.LogFile("NorvaRaBL.log", DateTime.Now.ToString() + " BLGeneralW GetProducts: " + ex.Message);
                return lstobjAccountTopost;
            }
        }
        /// <summary>
        /// Returns leaf products (bGroup=0) with their default base unit, ordered by iSequence
        /// instead of by id.
        /// </summary>
        public List<ItemUnit> GetProductsNotinGroup()
        {
            List<ItemUnit> returnList = new List<ItemUnit>();

            try
            {
                string CompName = string.Empty;

                // ISNULL turns null columns into 0 or '', so the Convert calls below never see
                // DBNull and cannot fail on a null field.
                string sQry = "select ISNULL(iMasterId,0)iMasterId,ISNULL(sName,'')sName,ISNULL(iDefaultBaseUnit,0)iDefaultBaseUnit,ISNULL(iDefaultBaseUnitName,'')iDefaultBaseUnitName from vmCore_Product where  (iStatus <> 1 and iStatus <> 5) and iTreeId = 0 and bGroup=0 and iTreeId=0 order by iSequence ";

                // CompName is passed as the by-reference string argument and is not read again;
                // the query runs with company id 0.
                DataTable Tmp = objBLreg.GetData(sQry, ref CompName, 0).Tables[0];

                if (Tmp != null)
                {
                    for (int n = 0; n < Tmp.Rows.Count; n++)
                    {
                        returnList.Add(new ItemUnit
                        {
                            ID = Convert.ToInt32(Tmp.Rows[n]["iMasterId"]),
                            Name = Convert.ToString(Tmp.Rows[n]["sName"]),
                            UnitId = Convert.ToInt32(Tmp.Rows[n]["iDefaultBaseUnit"]),
                            UnitName = Convert.ToString(Tmp.Rows[n]["iDefaultBaseUnitName"])
                        });
                    }

                    // Both this return and the one after the catch hand back the same list, so a
                    // failure midway yields the products read up to that point.
                    return returnList;
                }
            }
            catch (Exception ex)
            {
                FConvert.LogFile("Focus8GSTBL.log", DateTime.Now.ToString() + " [BLGeneral] GetSectionDetailsColumns : " + ex.Message);
            }
            return returnList;
        }

        /// <summary>
        /// Lists customer-side accounts, type 5 or 7, from the sub-ledger view when bSubLedger is
        /// true and from the account view otherwise.
        /// </summary>
        public List<AccountTopost> GetCustomerAccounts(int iCompId, bool bSubLedger)
        {
            List<AccountTopost> lstobjAccountTopost = new List<AccountTopost>();
            // This blank entry with id 0 is added before the query, so the result always has at
            // least one item, even when the query fails.
            lstobjAccountTopost.Add(new AccountTopost { iMasterId = 0, sName = "" });

            try
            {
                string strQry = string.Empty;

                if (bSubLedger)
                {
                    // Unlike the product and account queries above, status must equal 0 exactly,
                    // and there is no ORDER BY, so the row order is not set by the query.
                    strQry = "SELECT iMasterId,sName from vmCore_SubLedger where (iAccountType=5 or iAccountType=7) and iStatus =0 and bGroup=0 and iTreeId = 0";
                }
                else
                {
                    strQry = "SELECT iMasterId,sName from vmCore_Account where (iAccountType=5 or iAccountType=7) and iStatus =0 and bGroup=0 and iTreeId = 0";
                }

                DataSet DT = objBLreg.GetData(strQry, ref strError, iCompId);

                if (DT != null)
                {
                    // With zero rows the list holds only the blank entry; for two matching
                    // accounts it holds three items, the blank first.
                    if (DT.Tables[0].Rows.Count > 0)
                    {
                        for (int i = 0; i < DT.Tables[0].Rows.Count; i++)
                        {
                            AccountTopost objResp = new AccountTopost();

                            objResp.iMasterId = Convert.ToInt32(DT.Tables[0].Rows[i]["iMasterId"].ToString());
                            objResp.sName = DT.Tables[0].Rows[i]["sName"].ToString();

                            lstobjAccountTopost.Add(objResp);
                        }
                    }
                }

                return lstobjAccountTopost;
            }
            catch (Exception ex)
            {
                FConvert.LogFile("NorvaRaBL.log", DateTime.Now.ToString() + " BLGeneralW : GetCustomerAccounts: " + ex.Message);
                return lstobjAccountTopost;
            }
        }
        /// <summary>
        /// Mirrors GetCustomerAccounts for type 6 or 7; type 7 accounts therefore appear in both
        /// the customer and the vendor list.
        /// </summary>
        public List<AccountTopost> GetVendorAccounts(int iCompId, bool bSubLedger)
        {
            List<AccountTopost> lstobjAccountTopost = new List<AccountTopost>();
            // The leading id 0 entry with an empty name makes the list non-empty even on failure,
            // as in GetCustomerAccounts.
            lstobjAccountTopost.Add(new AccountTopost { iMasterId = 0, sName = "" });

            try
            {
                string strQry = string.Empty;

                // bSubLedger picks vmCore_SubLedger over vmCore_Account; the filter is otherwise
                // identical in both branches.
                if (bSubLedger)
                {
                    strQry = "SELECT iMasterId,sName from vmCore_SubLedger where (iAccountType=6 or iAccountType=7) and iStatus =0 and bGroup=0 and iTreeId = 0";
                }
                else
                {
                    strQry = "SELECT iMasterId,sName from vmCore_Account where (iAccountType=6 or iAccountType=7) and iStatus =0 and bGroup=0 and iTreeId = 0";
                }

                DataSet DT = objBLreg.GetData(strQry, ref strError, iCompId);

                if (DT != null)
                {
                    if (DT.Tables[0].Rows.Count > 0)
                    {
                        for (int i = 0; i < DT.Tables[0].Rows.Count; i++)
                        {
                            AccountTopost objResp = new AccountTopost();

                            objResp.iMasterId = Convert.ToInt32(DT.Tables[0].Rows[i]["iMasterId"].ToString());
                            objResp.sName = DT.Tables[0].Rows[i]["sName"].ToString();

                            lstobjAccountTopost.Add(objResp);
                        }
                    }
                }

                return lstobjAccountTopost;
            }
            catch (Exception ex)
            {
                // Any exception, including a DBNull id that fails conversion, is logged here and
                // the list returned holds the blank entry plus rows read before the failure.
                FConvert.LogFile("NorvaRaBL.log", DateTime.Now.ToString() + " BLGeneralW : GetAccountPost: " + ex.Message);
                return lstobjAccountTopost;
            }
        }
    }
}
