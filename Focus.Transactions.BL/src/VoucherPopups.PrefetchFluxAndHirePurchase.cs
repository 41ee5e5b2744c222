using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using Focus.Common.DataStructs;
using Focus.DatabaseFactory;
using Focus.Transactions.DataStructs;
using Microsoft.Practices.EnterpriseLibrary.Data;
using static Focus.DatabaseFactory.ParameterizedSql;

namespace Focus.Transactions.BL
{
    /// <summary>
    /// Members of the voucher popups that the service (029) calls for the bill-adjustment popup's
    /// names, inward reservations, the exchange-rate fluctuation posting and hire-purchase sales.
    /// </summary>
    public partial class VoucherPopups
    {
        /// <summary>Handed to the posting of the vouchers this object posts (Transactions.bInfPresent).</summary>
        public bool bInfPresent;

        /// <summary>
        /// The names the bill-adjustment popup shows, one answer per request (ID 0 accounts, 1
        /// products, 2 tags of the master type iTagId, 3 currencies; Tag the List&lt;int&gt; of
        /// ids): the same ID with Tag a List&lt;IdNamePair&gt; holding every asked id with its name,
        /// empty when there is none (the popup hides an empty product). Other IDs are not answered.
        /// </summary>
        public List<IdNamePair> PreFetchData(List<IdNamePair> lstPreFetchIds, int iTagId, int iCompanyId)
        {
            Database objDb = DatabaseWrapper.GetDatabase(iCompanyId);
            List<IdNamePair> lstResult = new List<IdNamePair>();
            foreach (IdNamePair objRequest in lstPreFetchIds ?? new List<IdNamePair>())
            {
                string strSql;
                switch (objRequest.ID)
                {
                    case 0: strSql = "select iMasterId, sName from mCore_Account where iMasterId in ({0})"; break;
                    case 1: strSql = "select iMasterId, sName from mCore_Product where iMasterId in ({0})"; break;
                    case 2: strSql = "select iMasterId, sName from " + GetMasterTableName(ref objDb, iTagId, iCompanyId) + " where iMasterId in ({0})"; break;
                    case 3: strSql = "select iCurrencyId, sName from mCore_Currency where iCurrencyId in ({0})"; break;
                    default: continue;
                }
                List<int> lstIds = (objRequest.Tag as IEnumerable<int> ?? new int[0]).Distinct().ToList();
                Dictionary<int, string> dicNames = new Dictionary<int, string>();
                if (lstIds.Count > 0)
                {
                    List<object> lstValues = new List<object>();
                    string strIn = InList(lstIds.Cast<object>(), lstValues);
                    foreach (DataRow dr in Table(objDb, null, string.Format(strSql, strIn), lstValues.ToArray()).Rows)
                        dicNames[ToInt(dr[0])] = Convert.ToString(dr[1]);
                }
                lstResult.Add(new IdNamePair(objRequest.ID, lstIds.Select(i => new IdNamePair(i, dicNames.ContainsKey(i) ? dicNames[i] : "")).ToList()));
            }
            return lstResult;
        }

        /// <summary>
        /// What each requested line can reserve of the goods still to come in: the open production
        /// orders (tMrp_ProdOrder{year}, not finished (status below 4), cancelled or rolled back)
        /// making the line's product as their main product, in the line's warehouse (iInvTag when
        /// bFilterOnInvTag is true, every warehouse when false, the line's own when null), due by
        /// the line's due date when bFilterOnDueDate; each order row with its quantity less what
        /// is reserved against it already (tCore_ReservedStock{year}, iInwardResTransId, type 11:
        /// reservations less releases; those of the voucher iHeaderId, being edited, left out).
        /// Rows with nothing left are left out; empty with the error on a failure.
        /// </summary>
        public List<Reservations> GetInwardResDetails(Reservations[] objReservations, int iInvTag, bool? bFilterOnInvTag, bool bFilterOnDueDate, int iCompanyId, int iHeaderId, ref int iErrorNo, ref string strErrorMsg)
        {
            List<Reservations> lstResult = new List<Reservations>();
            string y = FConvert.GetSuffix(iCompanyId);
            try
            {
                Database objDb = DatabaseWrapper.GetDatabase(iCompanyId);
                foreach (Reservations objLine in objReservations ?? new Reservations[0])
                {
                    int iWarehouse = bFilterOnInvTag == true ? iInvTag : bFilterOnInvTag == false ? 0 : objLine.InvTagId;
                    int iDueDate = bFilterOnDueDate && objLine.DueDate != null ? objLine.DueDate.Value : 0;
                    DataTable dt = Table(objDb, null, "select B.iMasterID, isnull(P.iWareHouseId, 0) iWareHouseId, P.iDueDate, B.fQuantity - isnull((select sum(case when R.bReserveOrRelease = 0 then R.fQuantity else -R.fQuantity end)" +
                        " from tCore_ReservedStock" + y + " R where R.iInwardResTransId = B.iMasterID and R.iType = 11 and R.iReqTransactionId not in (select D.iTransactionId from tCore_Data" + y + " D where D.iHeaderId = @p3)), 0) fLeft" +
                        " from tMrp_ProdOrder" + y + " P join tMrp_ProdOrderBody" + y + " B on B.iProdOrderId = P.iProdOrderId where B.bMainProduct = 1 and B.iItem = @p0 and P.iOrderStatus < 4" +
                        " and isnull(P.bCancelled, 0) = 0 and isnull(P.bRollBack, 0) = 0 and (@p1 = 0 or P.iWareHouseId = @p1) and (@p2 = 0 or P.iDueDate <= @p2) order by P.iDueDate, B.iMasterID",
                        objLine.ProductId, iWarehouse, iDueDate, iHeaderId);
                    foreach (DataRow dr in dt.Rows)
                    {
                        decimal dLeft = ToDec(dr["fLeft"]);
                        if (dLeft <= 0)
                            continue;
                        int iOrderDue = ToInt(dr["iDueDate"]);
                        lstResult.Add(new Reservations(objLine)
                        {
                            iTransactionId = Convert.ToInt64(dr["iMasterID"]),
                            InvTagId = ToInt(dr["iWareHouseId"]),
                            Quantity = dLeft,
                            DueDate = iOrderDue == 0 ? objLine.DueDate : new Date(iOrderDue, m_objCalType),
                            ResDocType = objLine.ResDocType,
                            iType = 11
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                iErrorNo = -1;
                strErrorMsg = ex.Message;
                return new List<Reservations>();
            }
            return lstResult;
        }

        /// <summary>
        /// Posts the exchange-rate fluctuation of the given accounts on iDate in vouchers of
        /// iVoucherType: per account and currency other than iBaseCurrency (per FA tag when
        /// bPostByTag, only the tags of arrTags when it holds any), the balance up to the date in
        /// the currency, at the date's rate (fCore_GetCurrencyRate(base, currency, date)), less its
        /// balance in the base currency is a gain (the account debited, iGainAcc credited) or a loss
        /// (iLossAcc debited, the account credited). The rows keep the account's currency with
        /// nothing in it (only its base value moves), or with bLocalCurrency the base currency.
        /// With bReverse a second voucher takes every row back the next day. All in one database
        /// transaction: the answer's first entry is the error (empty when posted), then the numbers
        /// of the vouchers posted (none when there was nothing to post).
        /// </summary>
        public string[] PostExchgRateFlux(int iDate, int iBaseCurrency, int iVoucherType, IdNamePair[] arrAccounts, bool bPostByTag, int iGainAcc, int iLossAcc, IdNamePair[] arrTags, int iLogId,
            bool bReverse, bool bLocalCurrency, int iLoginId, int iCompanyId)
        {
            string y = FConvert.GetSuffix(iCompanyId);
            Database objDb = DatabaseWrapper.GetDatabase(iCompanyId);
            List<string> lstResult = new List<string> { "" };
            List<int> lstTags = (arrTags ?? new IdNamePair[0]).Select(t => t.ID).ToList();
            string strError = InTransaction(objDb, objTran =>
            {
                List<TransBody> lstRows = new List<TransBody>();
                foreach (IdNamePair objAccount in arrAccounts ?? new IdNamePair[0])
                {
                    DataTable dt = Table(objDb, objTran, "select D.iCurrencyId, case when @p2 = 1 then D.iFaTag else 0 end iTag," +
                        " sum(case when D.iCode = @p0 then D.mAmount2 else -D.mAmount2 end) fCurrency, sum(case when D.iCode = @p0 then D.mAmount1 else -D.mAmount1 end) fBase" +
                        " from tCore_Data" + y + " D join tCore_Header" + y + " H on H.iHeaderId = D.iHeaderId where (D.iCode = @p0 or D.iBookNo = @p0) and H.iDate <= @p1 and D.iCurrencyId <> @p3" +
                        " and H.bSuspended = 0 and H.bCancelled = 0 and H.bUpdateFA = 1 group by D.iCurrencyId, case when @p2 = 1 then D.iFaTag else 0 end", objAccount.ID, iDate, bPostByTag, iBaseCurrency);
                    foreach (DataRow dr in dt.Rows)
                    {
                        int iCurrency = ToInt(dr["iCurrencyId"]);
                        int iTag = ToInt(dr["iTag"]);
                        if (bPostByTag && lstTags.Count > 0 && !lstTags.Contains(iTag))
                            continue;
                        decimal dRate = ToDec(Scalar(objDb, objTran, "select dbo.fCore_GetCurrencyRate(@p0, @p1, @p2)", iBaseCurrency, iCurrency, iDate));
                        decimal dDiff = Math.Round(ToDec(dr["fCurrency"]) * dRate - ToDec(dr["fBase"]), 2, MidpointRounding.AwayFromZero);
                        if (dDiff == 0)
                            continue;
                        lstRows.Add(FluxRow(dDiff > 0 ? objAccount.ID : iLossAcc, dDiff > 0 ? iGainAcc : objAccount.ID, Math.Abs(dDiff), bLocalCurrency ? Math.Abs(dDiff) : 0, iTag, bLocalCurrency ? iBaseCurrency : iCurrency, bLocalCurrency ? 1 : dRate, iDate));
                    }
                }
                if (lstRows.Count == 0)
                    return;
                lstResult.Add(PostFlux(lstRows, iVoucherType, iDate, iLogId, iLoginId, iCompanyId, objDb, objTran));
                if (bReverse)
                {
                    int iNextDay = (int)new Date(iDate, m_objCalType).Add(1, DateAdd.Day);
                    lstResult.Add(PostFlux(lstRows.Select(r => FluxRow(r.Book, r.Code, r.Amounts[0], r.OriginalAmounts[0], r.FATag, r.CurrencyId, r.ExchangeRate, iNextDay)).ToList(), iVoucherType, iNextDay, iLogId, iLoginId, iCompanyId, objDb, objTran));
                }
            });
            if (strError != "")
                return new[] { strError };
            return lstResult.ToArray();
        }

        /// <summary>A fluctuation row: iDebit debited and iCredit credited with the base amount (dOriginal in the row's currency).</summary>
        private static TransBody FluxRow(int iDebit, int iCredit, decimal dAmount, decimal dOriginal, int iTag, int iCurrency, decimal dRate, int iDate)
        {
            return new TransBody
            {
                Code = iDebit,
                Book = iCredit,
                Amounts = new decimal[] { dAmount, -dAmount },
                OriginalAmounts = new decimal[] { dOriginal, -dOriginal },
                FATag = iTag,
                CurrencyId = iCurrency,
                ExchangeRate = dRate,
                DueDate = iDate
            };
        }

        /// <summary>Posts one fluctuation voucher in the open database transaction; its number (throws with the refusal).</summary>
        private string PostFlux(List<TransBody> lstRows, int iVoucherType, int iDate, int iLogId, int iLoginId, int iCompanyId, Database objDb, System.Data.Common.DbTransaction objTran)
        {
            Transactions objTransactions = new Transactions { bInfPresent = bInfPresent, m_objCalType = m_objCalType };
            Transaction objVoucher = new Transaction
            {
                Header = new TransHeader { VoucherType = iVoucherType, Date = iDate, DocNo = "", EnteredBy = iLoginId, Flags = new VoucherFlags { UpdateFA = true } },
                BodyData = lstRows.ToArray()
            };
            string strError = "";
            VoucherPostStatus objStatus = objTransactions.PostVoucherWithTrans(objVoucher, iLogId, iCompanyId, iLoginId, ref strError, false, false, objDb, objTran);
            if (objStatus == null || !objStatus.Posted)
                throw new InvalidOperationException(strError);
            return objStatus.VoucherNo;
        }

        /// <summary>
        /// A hire-purchase sale with its parts (tables no source names, their columns named as the
        /// members they fill: tCore_HirePurchase the sale, tCore_HPDownPayment, tCore_HPExchange,
        /// tCore_HPExternalFinance, tCore_HPInstallment and tCore_HPInstallmentDetails by
        /// HirePurchaseId); null when there is none, or with the error on a failure.
        /// </summary>
        public HPData GetHirePurchaseSale(int iHirePurchaseId, int iCompanyId, ref int iErrorNo, ref string strErrorMsg)
        {
            try
            {
                Database objDb = DatabaseWrapper.GetDatabase(iCompanyId);
                HPData objSale = HPRows<HPData>(objDb, "tCore_HirePurchase", iHirePurchaseId).FirstOrDefault();
                if (objSale == null)
                    return null;
                objSale.listHPDownPaymentStruct = HPRows<HPDownPayment>(objDb, "tCore_HPDownPayment", iHirePurchaseId);
                objSale.listHPExchangeStruct = HPRows<HPExchange>(objDb, "tCore_HPExchange", iHirePurchaseId);
                objSale.HPExternalFinance = HPRows<HPExternalFinance>(objDb, "tCore_HPExternalFinance", iHirePurchaseId).FirstOrDefault();
                objSale.objHPInstallmentStruct = HPRows<HPInstallment>(objDb, "tCore_HPInstallment", iHirePurchaseId).FirstOrDefault();
                if (objSale.objHPInstallmentStruct != null)
                    objSale.objHPInstallmentStruct.HPInstallmentDetailsStruct = HPRows<HPInstallmentDetails>(objDb, "tCore_HPInstallmentDetails", iHirePurchaseId).ToArray();
                return objSale;
            }
            catch (Exception ex)
            {
                iErrorNo = -1;
                strErrorMsg = ex.Message;
                return null;
            }
        }

        /// <summary>The table's rows of the sale, each column copied into the writable member of its name.</summary>
        private static List<T> HPRows<T>(Database objDb, string strTable, int iHirePurchaseId) where T : new()
        {
            DataTable dt = Table(objDb, null, "select * from " + strTable + " where HirePurchaseId = @p0", iHirePurchaseId);
            List<T> lstRows = new List<T>();
            foreach (DataRow dr in dt.Rows)
            {
                T objRow = new T();
                foreach (DataColumn dc in dt.Columns)
                {
                    PropertyInfo objProp = typeof(T).GetProperty(dc.ColumnName, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                    if (objProp != null && objProp.CanWrite && dr[dc] != DBNull.Value)
                        objProp.SetValue(objRow, Convert.ChangeType(dr[dc], Nullable.GetUnderlyingType(objProp.PropertyType) ?? objProp.PropertyType));
                }
                lstRows.Add(objRow);
            }
            return lstRows;
        }
    }
}
