using System;
using Focus.Common.DataStructs;
using Focus.CoreTransaction.BL;

namespace Focus.Transactions.Web
{
    /// <summary>
    /// 004's POS logins send their counter checks to this service as core-transaction codes (piece
    /// 4 hands them here before it reads a TransMethods code), before there is a session: user,
    /// counter, company. Whether the counter is free of another user's open day (the day out flag
    /// and that user), and the other counter the user still has an open day on; other codes
    /// answer null.
    /// </summary>
    public partial class Transaction
    {
        private static Param ServeCounterChecks(Object[] arrParams)
        {
            int iUserId = Convert.ToInt32(arrParams[1]), iCounterId = Convert.ToInt32(arrParams[2]), iCompanyId = Convert.ToInt32(arrParams[3]);
            switch ((CoreTransactionsMethods)arrParams[0])
            {
                case CoreTransactionsMethods.CheckUserBussinessDayClosing:
                case CoreTransactionsMethods.GetDayFLUser:
                    return Compression.Convert(new Output { ReturnData = new DayInDayOut().GetUserEODStatus(iUserId, iCounterId, iCompanyId), Message = string.Empty });

                case CoreTransactionsMethods.GetUserLogedMachineName:
                    return Compression.Convert(new Output { ReturnData = new DayInDayOut().RestrictPosUserToLoginOnAnotherCounter(iUserId, iCounterId, iCompanyId), Message = string.Empty });

                default:
                    return null;
            }
        }
    }
}
