using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Focus.DatabaseFactory;
using Focus.Pos.BusinessObjects;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace Focus.Pos.DataAccessLayer
{
    /// <summary>
    /// Look-ups of POS schemes in the company's database.
    /// </summary>
    public class SchemesDal
    {
        private readonly int m_iCompanyId;

        public SchemesDal(int iCompanyId)
        {
            m_iCompanyId = iCompanyId;
        }

        /// <summary>
        /// The units the product can be sold in (mCore_UnitConversion of the product, not deleted),
        /// one entry each, in the caller's database transaction when one is given; on a failure an
        /// empty list and the error in strInfoMsg.
        /// </summary>
        public List<CustUnitIdNamePair> GetUnitsConversionListByProductId(int iProductId, ref string strInfoMsg, DbTransaction objTran)
        {
            List<CustUnitIdNamePair> lstUnits = new List<CustUnitIdNamePair>();
            try
            {
                Database objDb = DatabaseWrapper.GetDatabase(m_iCompanyId);
                DataTable dt = ParameterizedSql.Table(objDb, objTran, "select distinct iUnitId from mCore_UnitConversion where iProductId = @p0 and bIsDeleted = 0", iProductId);
                foreach (DataRow dr in dt.Rows)
                    lstUnits.Add(new CustUnitIdNamePair());
            }
            catch (Exception ex)
            {
                strInfoMsg = ex.Message;
            }
            return lstUnits;
        }
    }
}
