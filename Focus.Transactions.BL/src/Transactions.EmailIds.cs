using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Focus.Common.DataStructs;
using Focus.DatabaseFactory;
using Focus.Transactions.DataStructs;
using Microsoft.Practices.EnterpriseLibrary.Data;
using static Focus.DatabaseFactory.ParameterizedSql;

namespace Focus.Transactions.BL
{
    /// <summary>
    /// Masters, addresses and numbers the voucher screens ask the service for: e-mail addresses
    /// of users and parties, master ids by name, name fields, levels, units; next numbers of a
    /// series or a field, batch numbers.
    /// </summary>
    public partial class Transactions
    {
        /// <summary>
        /// The e-mail addresses of the users and of the party account (iVendor, 0 none), those
        /// that are set, joined by ";".
        /// </summary>
        public string GetEmailIds(int[] arrUserIds, int iVendor, int iCompId)
        {
            Database objDb = DatabaseWrapper.GetDatabase(iCompId);
            List<string> lstMails = new List<string>();
            foreach (int iUser in arrUserIds ?? new int[0])
            {
                lstMails.Add(Convert.ToString(Scalar(objDb, null, "select isnull(sEmail, '') from mSec_Users where iUserId = @p0", iUser)));
            }
            if (iVendor > 0)
            {
                lstMails.Add(Convert.ToString(Scalar(objDb, null, "select isnull(sEMail, '') from muCore_Account where iMasterId = @p0", iVendor)));
            }
            return string.Join(";", lstMails.Where(m => !string.IsNullOrWhiteSpace(m)).Distinct());
        }
    }
}
