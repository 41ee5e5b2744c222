/*
 * Decompresses one service request, reads an operation code from element 0 of its parameter array,
 * and dispatches to the matching transaction method of this partial class, then wraps the result
 * in an Output and compresses it for the reply. Every case unboxes its arguments by fixed
 * position, so each code's array length and element types form its contract with the client.
 * Counter-check codes are handed to ServeCounterChecks first, and
 * ClassFactory.Instance.CreateTransactionObject runs once per request before the switch. The load
 * cases record loaded header ids per session company in the shared lstLoadedVoucher under
 * thisLock, and the post case releases them through UnloadVoucher.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using Focus.Transactions.DataStructs;
using Focus.Common.DataStructs;
using Focus.Transactions.BL;
using Focus.Common.BL;
using Focus.TranSettings.DataStructs;
using System.Linq;
using Focus.MRP.DataStructs;
using DravaTra.DataStructs;
using Focus.QC.DataStructs;


namespace Focus.Transactions.Web
{
    public partial class Transaction : ITransaction, ISessionMgmt
    {
        #region ITransaction Members

        /// <summary>
        /// Entry point for every transaction call. Params decompresses to an Input whose Params is
        /// an object array. Element 0 is the TransMethods code and the rest are the positional
        /// arguments for that code. Each case unboxes its arguments by position, so the client must
        /// send exactly those types in that order. Results are wrapped in Output and compressed
        /// again. An unknown code returns null.
        /// </summary>
        public Param ServeRequest(Param Params, string strSessionId)
        {
            // The decoded Input must carry an object array in Params, or the casts in every case
            // fail.
            Input input = (Input)Compression.DeConvert(Params);
            // 004's POS logins send their counter checks as core-transaction codes
            // (Transaction.CounterChecks.cs).
            if (((Object[])input.Params)[0] is CoreTransactionsMethods)
                return ServeCounterChecks((Object[])input.Params);
            // Unboxing to the enum works when element 0 is the enum itself or a boxed value of its
            // underlying type.
            TransMethods method = (TransMethods)((Object[])input.Params)[0];

            // This runs before the try block. Anything it throws, including an
            // InvalidSessionException, escapes without being wrapped in the service fault below.
            ClassFactory.Instance.CreateTransactionObject();

            // message is declared at method scope so that the UpdateDBConfiguration case can pass
            // it by ref. No other case reads or writes it, so it carries nothing between cases or
            // between requests.
            string message;

            // The try block covers only the switch. Decoding the request, the counter-check
            // hand-off and the cast of element 0 to TransMethods all happen above it, so an
            // exception from any of them also reaches the caller without being turned into the
            // invalid-session fault.
            try
            {

                // Every handled code returns from inside its case. Only the default label reaches
                // the null return at the end.
                switch (method)
                {
                    #region TranAppWiseSerialization

                    // Index 1 must be an actual string array at run time. An object array that
                    // happens to hold strings fails this cast, because array covariance only works
                    // from string[] to object[], not the other way.
                    case TransMethods.UpdateDBConfiguration:
                        // The Output is built step by step here, so Status and Message keep their
                        // default values and only ReturnData is filled.
                        Output UDBCOutput = new Output();
                        // The reset gives the ref argument a definite starting value of an empty
                        // string on every call, which the compiler requires before a variable is
                        // passed by ref.
                        message = string.Empty;
                        // This call takes no session id. Only ReturnData is sent back.
                        UDBCOutput.ReturnData = UpdateDBConfiguration((string[])((Object[])input.Params)[1], ref message);
                        return Compression.Convert(UDBCOutput);

                    #endregion

                    #region TestConnectionMethod

                    // This case still depends on CreateTransactionObject having succeeded, because
                    // that call precedes the switch for every code. A failing factory call
                    // therefore makes the connectivity check fail too, even though the case itself
                    // reads no arguments.
                    case TransMethods.TestConnection:

                        // This is a connectivity check. It reads no arguments and always reports
                        // Status true.
                        return Compression.Convert(new Common.DataStructs.Output { Status = true });

                    #endregion

                    #region Transactions

                    // 028's home views window loads a view (GetTransView)
                    case TransMethods.GetTransView:
                    // GetTransView and GetTransVoucherDetails share one layout: an IdNamePair at
                    // index 1 and a boxed Int32 at index 2, for example { GetTransView, pair, 4 }.
                    // A null at index 2 throws NullReferenceException on unboxing, while a null
                    // IdNamePair passes its cast and reaches the method.
                    case TransMethods.GetTransVoucherDetails:
                        TransView transView = GetTransVoucherDetails((IdNamePair)((Object[])input.Params)[1], (Int32)((Object[])input.Params)[2], strSessionId);
                        // The TransView is returned in ReturnData as GetTransVoucherDetails
                        // produced it; Status and Message stay at their defaults.
                        return Compression.Convert(new Output { ReturnData = transView });

                    // 028's home views window
                    case TransMethods.AddTransView:
                    // AddTransView and SaveTransHomeView both send the TransView to save at index
                    // 1. Whatever SaveTransHomeView returns goes back in ReturnData unchanged, and
                    // a null TransView passes the cast and reaches the method.
                    case TransMethods.SaveTransHomeView:
                        return Compression.Convert(new Output { ReturnData = SaveTransHomeView((TransView)((Object[])input.Params)[1], strSessionId) });

                    case TransMethods.GetViews:
                        // GetViews reads a single boxed Int32 at index 1 and returns an IdNamePair
                        // array. A request of only { GetViews } throws IndexOutOfRangeException,
                        // which is not wrapped as a fault.
                        IdNamePair[] views = GetViews((Int32)((Object[])input.Params)[1], strSessionId);
                        return Compression.Convert(new Output { ReturnData = views });

                    case TransMethods.DeleteTransVoucherDetails:
                        // DeleteTransVoucherDetails takes one boxed Int32 at index 1. The client
                        // learns the outcome only from the Boolean in ReturnData; a boxed long or
                        // short id fails the unboxing before anything is deleted.
                        Boolean bViewDeleted = DeleteTransVoucherDetails((Int32)((Object[])input.Params)[1], strSessionId);
                        return Compression.Convert(new Output { ReturnData = bViewDeleted });

                    case TransMethods.CheckStrings:
                        // CheckStrings needs an Int32 array at index 1, a string at index 2 and a
                        // boxed Int32 at index 3. The array and the string may be null as far as
                        // these casts go, the Int32 may not.
                        Int32[] intIds = CheckStrings((Int32[])((Object[])input.Params)[1],
                                                       (String)((Object[])input.Params)[2],
                                                       (Int32)((Object[])input.Params)[3], strSessionId);
                        return Compression.Convert(new Output { ReturnData = intIds });

                    case TransMethods.GetVoucherData:
                        // Index 5 is cast only to fill the out argument, and GetVoucherData
                        // overwrites it. The slot must still hold a boxed Int32 or the cast
                        // throws. The found flag the method sets is returned in Status.
                        Int32 isFound = (Int32)((Object[])input.Params)[5];
                        // Index 7 is passed through the named parameter iKeyField and must be a
                        // boxed Byte. A boxed Int32 holding 1 fails the unboxing even though the
                        // value would fit in a byte, so the client must send the exact type.
                        GridFieldDetail gridFieldDetail = GetVoucherData((Int32)((Object[])input.Params)[1],
                                                                                (Int32)((Object[])input.Params)[2],
                                                                                (Int32)((Object[])input.Params)[3],
                                                                                (Int32)((Object[])input.Params)[4],
                                                                                 ref isFound, (Int32)((Object[])input.Params)[6],
                                                                                iKeyField: (Byte)((Object[])input.Params)[7], strSessionId: strSessionId);
                        // Status carries the found flag as a boxed Int32, so the client reads it
                        // from Status rather than from the GridFieldDetail in ReturnData.
                        return Compression.Convert(new Output { ReturnData = gridFieldDetail, Status = isFound });

                    case TransMethods.GetViewFieldInfo:
                        // GetViewFieldInfo reads three boxed Int32 values at indices 1 to 3.
                        // Elements after index 3 are ignored, and each of the three must be an
                        // exact boxed Int32.
                        TranGridField tranGridField = GetViewFieldInfo((Int32)((Object[])input.Params)[1],
                                                                            (Int32)((Object[])input.Params)[2],
                                                                            (Int32)((Object[])input.Params)[3], strSessionId);

                        return Compression.Convert(new Output { ReturnData = tranGridField });

                    case TransMethods.GetTranHomeData:
                        // A one-element array serves as the out target. Its value is returned in
                        // Status.
                        int[] intsFound = new int[1];
                        // Because intsFound[0] is passed by ref, GetTranHomeData writes straight
                        // into the array slot, and the read for Status below sees that write.
                        // Index 1 must be a TranHomeFilterData.
                        Object[][] objData = GetTranHomeData((TranHomeFilterData)((Object[])input.Params)[1], ref intsFound[0], strSessionId);


                        return Compression.Convert(new Output { ReturnData = objData, Status = intsFound[0] });


                    // 028's product label window (GetProductsForBarCode; its trailing session id is
                    // not read)
                    case TransMethods.GetProductsForBarCode:
                    // Both codes use the layout boxed Int32, string, string and Int32 array at
                    // indices 1 to 4. The session id handed to GetProductLabelData is always the
                    // one passed to ServeRequest, whatever the request array holds after index 4.
                    case TransMethods.GetProductLabelData:
                        int intLabelStatus = 0;
                        IdNamePair[] dtData = GetProductLabelData((Int32)((Object[])input.Params)[1],
                                                                (String)((Object[])input.Params)[2],
                                                                (String)((Object[])input.Params)[3],
                                                                (Int32[])((Object[])input.Params)[4], strSessionId);


                        return Compression.Convert(new Output { ReturnData = dtData, Status = intLabelStatus });

                    case TransMethods.GetNewVoucherNoEx:
                        // GetNewVoucherNoEx needs a boxed Int32 at index 1 and a SeriesValues at
                        // index 2. Unlike GetNewVoucherNo, it returns a string array rather than a
                        // single string, and that array goes back in ReturnData.
                        string[] strVoucherNoEx = GetNewVoucherNoEx((Int32)((Object[])input.Params)[1], (SeriesValues)((Object[])input.Params)[2], strSessionId);
                        return Compression.Convert(new Output { ReturnData = strVoucherNoEx });

                    // 028's voucher entry's next number after the typed one (GetNextDocNo)
                    case TransMethods.GetNextDocNo:
                    case TransMethods.GetNextVoucherNoInSeries:
                        // Both codes send a boxed Int32 at index 1 and the typed number as a
                        // string at index 2. The next number comes back as a string in ReturnData.
                        string strNextVoucherNoInSeries = GetNextVoucherNoInSeries((Int32)((Object[])input.Params)[1], (String)((Object[])input.Params)[2], strSessionId);
                        return Compression.Convert(new Output { ReturnData = strNextVoucherNoInSeries });

                    case TransMethods.GetNewBatchNo:
                        // GetNewBatchNo needs a BatchCodeGeneration array at index 1 and an
                        // IdNamePair array at index 2. Either may be null as far as these casts
                        // go, and the generated numbers come back as a string array.
                        string[] newBatchNumber = GetNewBatchNo((BatchCodeGeneration[])((Object[])input.Params)[1], (IdNamePair[])((Object[])input.Params)[2], strSessionId);
                        return Compression.Convert(new Output { ReturnData = newBatchNumber });

                    // 028's new document number (get_DocNo, GetVoucherNo: voucher type, series
                    // values; the resync window's GetVoucherNo sends voucher types and dates
                    // instead, which no case takes)
                    case TransMethods.get_DocNo:
                    case TransMethods.GetVoucherNo:
                    // 028's voucher entry's new number (voucher type, series values)
                    case TransMethods.GetNewDoc:
                    case TransMethods.GetNewNumberingSeries:
                    case TransMethods.GetNewVoucherNo:
                        // Five codes share GetNewVoucherNo with a boxed Int32 at index 1 and a
                        // SeriesValues at index 2. A request whose index 2 holds a value of
                        // another type, such as a date, fails the SeriesValues cast and the call
                        // never runs.
                        string strVoucherNo = GetNewVoucherNo((Int32)((Object[])input.Params)[1], (SeriesValues)((Object[])input.Params)[2], strSessionId);
                        return Compression.Convert(new Output { ReturnData = strVoucherNo });

                    case TransMethods.EraseAll:
                        // EraseAll takes two Booleans at indices 1 and 2 and returns nothing, so
                        // the reply is an empty Output. The client learns of a failure only
                        // through an exception.
                        EraseAll((Boolean)((Object[])input.Params)[1], (Boolean)((Object[])input.Params)[2], strSessionId);
                        return Compression.Convert(new Output());

                    // 028's repost-vouchers popup
                    case TransMethods.RePostRange:
                    case TransMethods.RePostVouchers:
                        string strMessage = string.Empty;
                        // RePostVouchers needs a RePostData at index 1 and a boxed Int32 at index
                        // 2, and its result goes back in ReturnData.
                        return Compression.Convert(new Output { ReturnData = RePostVouchers((RePostData)((Object[])input.Params)[1], (Int32)((Object[])input.Params)[2], strSessionId), Message = strMessage });

                    // the voucher saves of 028 (SaveVoucher, NewTrans, SaveTransaction,
                    // SaveTrnsactionData), 013 (VoucherPost) and 015 (SaveTransactions): voucher,
                    // log id[, triggers]
                    case TransMethods.SaveVoucher:
                    case TransMethods.NewTrans:
                    case TransMethods.SaveTransaction:
                    case TransMethods.SaveTrnsactionData:
                    case TransMethods.VoucherPost:
                    case TransMethods.SaveTransactions:
                    case TransMethods.PostVoucher:
                        // strKey starts empty and is filled by PostVoucher through its ref
                        // parameter. The filled value is what the client receives in Message next
                        // to the post status.
                        string strKey = "";
                        // The header id is read from the incoming transaction before posting. The
                        // unload afterwards therefore uses the id the client sent. A new voucher
                        // with HeaderId 0 is never unloaded here.
                        int headerIdByID = ((Transactions.DataStructs.Transaction)((object[])input.Params)[1]).Header.HeaderId;
                        // Voucher trigger settings are optional. They are read from index 3 only
                        // when the array has more than 3 elements, and are null otherwise.
                        VWVoucherTriggers[] voucherTriggerSettings = ((object[])input.Params).Length > 3 ? (VWVoucherTriggers[])((object[])input.Params)[3] : null;
                        // Index 2 must be a boxed Int32 and any trigger array at index 3 a real
                        // VWVoucherTriggers array. The false argument is the import flag, which
                        // the NewTransVersion and ImportPostVoucher case passes as true.
                        VoucherPostStatus voucherPostStatus =
                            PostVoucher((Transactions.DataStructs.Transaction)((Object[])input.Params)[1],
                                       (Int32)((Object[])input.Params)[2], voucherTriggerSettings, false, strSessionId, ref strKey);
                        // The condition reads only the header id captured before posting;
                        // voucherPostStatus is not consulted. A client header id of 12 therefore
                        // leads to UnloadVoucher(12, session, 0) whatever the post reported.
                        if(headerIdByID>0)
                        {
                            // After a successful post of an existing voucher, it is released from
                            // the loaded set with company id 0.
                            UnloadVoucher(headerIdByID, strSessionId, 0);
                        }

                            // Message carries the key string PostVoucher wrote into strKey, and
                            // ReturnData the VoucherPostStatus.
                            return Compression.Convert(new Output { ReturnData = voucherPostStatus, Message = strKey });

                    // wndVoidAdjustment's credit note or journal and wndDayEnd's sales vouchers (the
                    // voucher, the user): posted as PostVoucher posts it, by the session's login
                    // under its log id.
                    case TransMethods.PostTransaction:
                    case TransMethods.SaveTransSales:
                        string strPostMsg = "";
                        // Only index 1 is read here. The log id is the constant 0, the triggers
                        // are null and the import flag is false, and no UnloadVoucher follows,
                        // even when the voucher already has a header id.
                        VoucherPostStatus postStatus = PostVoucher((Transactions.DataStructs.Transaction)((Object[])input.Params)[1], 0, null, false, strSessionId, ref strPostMsg);
                        return Compression.Convert(new Output { ReturnData = postStatus, Message = strPostMsg });

                    // 028's voucher entry saves a new version as NewTransVersion (voucher, log id,
                    // triggers): posted with the version flag
                    case TransMethods.NewTransVersion:
                    case TransMethods.ImportPostVoucher:
                        string strMsg = "";
                        // This is the same call as PostVoucher except that the import flag is true
                        // and nothing is unloaded afterwards.
                        VWVoucherTriggers[] voucherTriggerSettings1 = ((object[])input.Params).Length > 3 ? (VWVoucherTriggers[])((object[])input.Params)[3] : null;
                        VoucherPostStatus status =
                        PostVoucher((Transactions.DataStructs.Transaction)((Object[])input.Params)[1],
                                    (Int32)((Object[])input.Params)[2], voucherTriggerSettings1, true, strSessionId, ref strMsg);
                        // Message carries what PostVoucher wrote to strMsg. For example, a request
                        // { NewTransVersion, voucher, 3 } has only three elements and therefore
                        // posts with null triggers.
                        return Compression.Convert(new Output { ReturnData = status, Message = strMsg });
                        
                    // 013's GST vouchers load a posted voucher by number (LoadVoucherByVoucherNo:
                    // voucher type, number, company)
                    case TransMethods.LoadVoucherByVoucherNo:
                    case TransMethods.LoadVoucher:
                        // intCompanyId stays 0 unless index 3 holds a boxed Int32, and a value of
                        // 0 or more later means no cached header ids are passed to LoadVoucher.
                        int intCompanyId = 0;
                        bool isTransactionalLinkForInvoice = false;
                        // Index 3 is overloaded by its runtime type. A boxed bool sets the
                        // invoice-link flag and leaves the company id at 0. Anything else must be
                        // a boxed Int32 company id. Index 4, the audit flag, is read only when the
                        // array has more than 4 elements, so index 3 must then be present as well.
                        if (((object[])input.Params).Length > 3)
                        {
                            // The is-test looks at the runtime type, so a boxed bool goes one way
                            // and every other value, including null, goes to the Int32 cast. A
                            // null at index 3 therefore throws NullReferenceException on unboxing.
                            if(((object[])input.Params)[3] is bool)
                            {
                                isTransactionalLinkForInvoice = (bool)((object[])input.Params)[3];
                            }
                            else
                            {
                                // A boxed long or short company id fails this unboxing. Only an
                                // exact boxed Int32, such as -1 or 5, is accepted.
                                intCompanyId = (Int32)((Object[])input.Params)[3];
                            }
                        }
                        List<int> lstHeaderId = null;
                        // The cache is looked up by the session's company, not by intCompanyId.
                        // The caller's company id only decides, through its sign, whether the
                        // cached ids are passed on.
                        int iSessionCompId = GetCompanyId(strSessionId);
                        // lstLoadedVoucher holds one IdNamePair per company. ID is the company id
                        // and Tag is a List<int> of loaded header ids. Only the first match is
                        // used. A Tag of another type yields null through the as-cast.
                        IdNamePair[] idNamePairs;
                        // ToArray enumerates the query fully inside the lock, so no other request
                        // can add to lstLoadedVoucher while it is being scanned. The resulting
                        // array is a snapshot that can go stale once the lock is released.
                        lock (thisLock)
                        {
                            idNamePairs = lstLoadedVoucher.Where(p => p.ID == iSessionCompId).ToArray();
                        }
                        // Only the first entry for the company is looked at. A null Tag, or no
                        // entry at all, leaves lstHeaderId null.
                        if (idNamePairs.Length > 0 && idNamePairs[0].Tag != null)
                        {
                            // The as-cast yields the very List object stored in the Tag, not a
                            // copy, so later Add calls on lstHeaderId change the shared entry in
                            // place.
                            lstHeaderId = idNamePairs[0].Tag as List<int>;
                        }
                        // The header ids cached for this company are passed to LoadVoucher only
                        // when the caller gives a negative company id. The default of 0, any
                        // positive id and the bool form of index 3 all send null.
                        if (intCompanyId >= 0)
                        {
                            lstHeaderId = null;
                        }
                        bool isFromAudit = false;
                        // The audit flag defaults to false and must be a boxed bool when present.
                        if (((object[])input.Params).Length > 4)
                        {
                            isFromAudit = (bool)((Object[])input.Params)[4];
                        }
                        // Index 1 is a boxed Int32 and index 2 the voucher number as a string. The
                        // company id, invoice-link flag, cached ids and audit flag passed after
                        // them all come from the steps above.
                        Transactions.DataStructs.Transaction tran = LoadVoucher((Int32)((Object[])input.Params)[1],
                                                 (String)((Object[])input.Params)[2], intCompanyId, isTransactionalLinkForInvoice,
                                                 strSessionId, lstHeaderId, isFromAudit);

                        // A null result skips registration entirely and is returned to the client
                        // as a null ReturnData.
                        if (tran != null)
                        {
                            // lstLoadedVoucher is shared across requests. Every change to it, and
                            // to the lists held in its Tags, happens under thisLock.
                            lock (thisLock)
                            {
                                // Only a voucher with a real header id that this call loaded for
                                // the first time is recorded. A voucher flagged AlreadyLoaded, or
                                // one with HeaderId 0 or less, leaves lstLoadedVoucher as it is.
                                if (tran.Header.HeaderId > 0 && tran.Header.Flags.AlreadyLoaded == false)
                                {
                                    // Both branches rely on the idNamePairs snapshot taken again
                                    // under the lock. If an entry exists, the list is written back
                                    // to the first entry with this session's company id. Otherwise
                                    // a new entry is appended. When lstHeaderId was nulled above,
                                    // the fresh one-item list replaces whatever ids that entry
                                    // held. When it came from the entry's Tag, Add changes the
                                    // stored list in place.
                                    idNamePairs = lstLoadedVoucher.Where(p => p.ID == iSessionCompId).ToArray();
                                    if (idNamePairs.Length > 0)
                                    {
                                        if (lstHeaderId == null)
                                            lstHeaderId = new List<int>();
                                        // Example: the session company 3 has an entry whose Tag is
                                        // [10, 11]. With company id -1 the cached list was passed,
                                        // so loading header 12 extends it to [10, 11, 12]. With
                                        // company id 0 lstHeaderId was null, so a new list is made
                                        // and the entry ends up holding only [12].
                                        lstHeaderId.Add(tran.Header.HeaderId);
                                        // The loop writes to the first entry whose ID matches,
                                        // which is the same object as idNamePairs[0], and then
                                        // stops. Later entries with the same ID are never touched.
                                        for (int i = 0; i < lstLoadedVoucher.Count; i++)
                                        {
                                            if (lstLoadedVoucher[i].ID == iSessionCompId)
                                            {
                                                lstLoadedVoucher[i].Tag = lstHeaderId;
                                                break;
                                            }

                                        }
                                    }
                                    else
                                    {
                                        if (lstHeaderId == null)
                                            lstHeaderId = new List<int>();
                                        // Example: there is no entry for company 5 and header 40
                                        // is loaded, so the list becomes [40] and a new pair with
                                        // ID 5 and that list as Tag is appended.
                                        lstHeaderId.Add(tran.Header.HeaderId);
                                        IdNamePair idNamePair = new IdNamePair
                                        {
                                            ID = iSessionCompId,
                                            Tag = lstHeaderId
                                        };
                                        lstLoadedVoucher.Add(idNamePair);
                                    }
                                }
                            }
                        }
                        // The transaction is returned whether or not it was recorded above, so the
                        // client cannot tell from the reply whether the cache changed.
                        return Compression.Convert(new Output { ReturnData = tran });


                    // Parameter layout: 1 is an Int32, 2 is a boxed Int64 (a boxed int fails the
                    // cast), and 3 is a LoadTransactionBy.
                    // 028's General.LoadVoucherById sends GetVoucherDataById in this form
                    case TransMethods.GetVoucherDataById:
                    case TransMethods.LoadVoucherById:
                        // intCompanyIdByID stays 0 unless the array has at least five elements. A
                        // value of 0 or more means the cached ids are not sent.
                        int intCompanyIdByID = 0;
                        // Index 4 is the company id. It is read only when the array has more than
                        // 4 elements, and unlike LoadVoucher it is always a boxed Int32. The audit
                        // flag at index 5 needs index 4 to be present.
                        if (((object[])input.Params).Length > 4)
                        {
                            intCompanyIdByID = (Int32)((Object[])input.Params)[4];
                        }
                        List<int> lstHeaderIdByID = null;
                        // As in the LoadVoucher case, the cache is keyed by the session's company,
                        // and the snapshot of matching entries is taken under thisLock.
                        int iSessionCompIdByID = GetCompanyId(strSessionId);
                        IdNamePair[] idNamePairsByID;
                        lock (thisLock)
                        {
                            idNamePairsByID = lstLoadedVoucher.Where(p => p.ID == iSessionCompIdByID).ToArray();
                        }
                        if (idNamePairsByID.Length > 0 && idNamePairsByID[0].Tag != null)
                        {
                            // The as-cast aliases the stored list, so additions below change that
                            // entry in place whenever the cache was passed.
                            lstHeaderIdByID = idNamePairsByID[0].Tag as List<int>;
                        }
                        // As in LoadVoucher, the cached header ids are passed only for a negative
                        // company id. The default of 0 sends null.
                        if (intCompanyIdByID >= 0)
                        {
                            lstHeaderIdByID = null;
                        }
                        bool isByIdFromAudit = false;
                        if (((object[])input.Params).Length > 5)
                        {
                            isByIdFromAudit = (bool)((Object[])input.Params)[5];
                        }
                        // LoadVoucherById receives the boxed Int32 at index 1, the Int64 at index
                        // 2, the LoadTransactionBy at index 3, the company id, the session id, the
                        // cached ids or null, and the audit flag, in that order.
                        Transactions.DataStructs.Transaction tranById = LoadVoucherById((Int32)((Object[])input.Params)[1],
                                                 (Int64)((Object[])input.Params)[2], (LoadTransactionBy)((Object[])input.Params)[3], intCompanyIdByID,
                                                 strSessionId, lstHeaderIdByID, isByIdFromAudit);
                        // Unlike LoadVoucher, the null check on the loaded transaction sits inside
                        // the lock. The registration rules are otherwise the same: positive header
                        // id, not AlreadyLoaded, and an update of the first company entry or an
                        // append.
                        lock (thisLock)
                        {
                            // With a null result the whole condition is false, so nothing is
                            // recorded and null is returned below.
                            if (tranById != null && tranById.Header.HeaderId > 0 && tranById.Header.Flags.AlreadyLoaded == false)
                            {
                                idNamePairsByID = lstLoadedVoucher.Where(p => p.ID == iSessionCompIdByID).ToArray();
                                if (idNamePairsByID.Length > 0)
                                {
                                    if (lstHeaderIdByID == null)
                                        lstHeaderIdByID = new List<int>();
                                    // Example: company 3 holds Tag [10] and the cache was passed
                                    // because the company id was -1. Loading header 15 turns that
                                    // same list into [10, 15].
                                    lstHeaderIdByID.Add(tranById.Header.HeaderId);
                                    for (int i = 0; i < lstLoadedVoucher.Count; i++)
                                    {
                                        if (lstLoadedVoucher[i].ID == iSessionCompIdByID)
                                        {
                                            lstLoadedVoucher[i].Tag = lstHeaderIdByID;
                                            break;
                                        }

                                    }
                                }
                                else
                                {
                                    if (lstHeaderIdByID == null)
                                        lstHeaderIdByID = new List<int>();
                                    // With no entry for the session company, a pair holding a list
                                    // with just this header id is appended.
                                    lstHeaderIdByID.Add(tranById.Header.HeaderId);
                                    IdNamePair idNamePair = new IdNamePair
                                    {
                                        ID = iSessionCompIdByID,
                                        Tag = lstHeaderIdByID
                                    };
                                    lstLoadedVoucher.Add(idNamePair);
                                }
                            }
                        }
                        // The loaded transaction, or null, is returned whatever happened to the
                        // cache.
                        return Compression.Convert(new Output { ReturnData = tranById });

                    // 010's PDC windows and 013's BL_General.LoadVoucher load a voucher to show or
                    // repost it (voucher type, header id, load by, the year's company id, then the
                    // log id, which is not read): loaded as LoadVoucherById loads it, without being
                    // kept as open for editing.
                    case TransMethods.LoadTransaction:
                    case TransMethods.LoadTransactionVoucher:
                        // Index 4 is read without a length check, so this layout needs at least
                        // five elements. Cached ids are null, the audit flag is false, and
                        // lstLoadedVoucher is left unchanged.
                        return Compression.Convert(new Output
                        {
                            ReturnData = LoadVoucherById((Int32)((Object[])input.Params)[1], (Int64)((Object[])input.Params)[2], (LoadTransactionBy)((Object[])input.Params)[3],
                                                         (Int32)((Object[])input.Params)[4], strSessionId, null, false)
                        });

                    case TransMethods.GetMasterValues:
                        // GetMasterValues takes three boxed Int32 values at indices 1 to 3 and
                        // returns a single IdNamePair in ReturnData.
                        IdNamePair idName = GetMasterValues((Int32)((Object[])input.Params)[1],
                                                            (Int32)((Object[])input.Params)[2],
                                                            (Int32)((Object[])input.Params)[3], strSessionId);
                        return Compression.Convert(new Output { ReturnData = idName });


                    // 028's tag and bin names (GetNameOrAbbrForTag, GetNamebyMastertypesandId:
                    // master type, id, language)
                    case TransMethods.GetNameOrAbbrForTag:
                    case TransMethods.GetNamebyMastertypesandId:
                    case TransMethods.GetMasterName:

                        // Three codes share GetMasterName with three boxed Int32 values at indices
                        // 1 to 3. The name comes back as a string.
                        string strMasterName = GetMasterName((Int32)((Object[])input.Params)[1],
                                                (Int32)((Object[])input.Params)[2],
                                                (Int32)((Object[])input.Params)[3], strSessionId);
                        return Compression.Convert(new Output { ReturnData = strMasterName });


                    case TransMethods.UpdateTransactionStatus:
                        // Index 1 is a TransactionStatus, index 2 an IdValuePair and index 3 a
                        // Boolean. The enum cast also accepts a boxed value of the enum's
                        // underlying type, and the resulting string goes back in ReturnData.
                        string strStatusUpdateResult = UpdateTransactionStatus(
                            (TransactionStatus)((Object[])input.Params)[1],
                            (IdValuePair)((Object[])input.Params)[2],
                            (Boolean)((Object[])input.Params)[3], strSessionId);
                        return Compression.Convert(new Output { ReturnData = strStatusUpdateResult });


                    // 015's GST self-invoice delete (DeleteByPrefix: voucher type, number, log id;
                    // ClsDradeVel.ReverseChargeExceed, not yet in the build)
                    case TransMethods.DeleteByPrefix:
                    // 015's unregistered-dealer purchase deletes its voucher in this form
                    // (DeleteTransactions)
                    case TransMethods.DeleteTransactions:
                    case TransMethods.DeleteVoucher:
                        // Three codes share this layout: a boxed Int32, the voucher number as a
                        // string and a boxed Int32 at index 3. A single VoucherDeleteStatus is
                        // returned.
                        VoucherDeleteStatus vds =
                            DeleteVoucher((Int32)((Object[])input.Params)[1],
                                          (String)((Object[])input.Params)[2], (Int32)((Object[])input.Params)[3],
                                          strSessionId);
                        return Compression.Convert(new Output { ReturnData = vds });

                    // 015's GST self-invoices delete theirs (DeleteVouchers: voucher type, the
                    // numbers joined by commas, log id; ClsDradeVel.ReverseChargeDelete): each deleted in turn, the
                    // status of the last, or of the first that failed
                    case TransMethods.DeleteVouchers:
                        VoucherDeleteStatus vdsAll = null;
                        // Split drops empty pieces but does not trim. "101,,102," yields 101 and
                        // 102, while "101, 102" yields 101 and " 102" with its leading space,
                        // which reaches DeleteVoucher as typed.
                        foreach (string strDelVoucherNo in ((String)((Object[])input.Params)[2]).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                        {
                            // The guard lets the first number through and then continues only
                            // after a Deleted result. Example: A is deleted, B is not, and C is
                            // never attempted, so vdsAll holds B's status. A string with no
                            // numbers at all leaves vdsAll null.
                            if (vdsAll == null || vdsAll.Deleted)
                                vdsAll = DeleteVoucher((Int32)((Object[])input.Params)[1], strDelVoucherNo, (Int32)((Object[])input.Params)[3], strSessionId);
                        }
                        return Compression.Convert(new Output { ReturnData = vdsAll });

                    case TransMethods.DeleteVoucherById:
                        // DeleteVoucherById takes three boxed Int32 values. Unlike DeleteVoucher,
                        // the voucher is named by an id at index 2 instead of a number string.
                        VoucherDeleteStatus vdsById =
                            DeleteVoucherById((Int32)((Object[])input.Params)[1],
                                          (Int32)((Object[])input.Params)[2], (Int32)((Object[])input.Params)[3],
                                          strSessionId);
                        return Compression.Convert(new Output { ReturnData = vdsById });

                    case TransMethods.DeletedChequeSeriesDetailsByAccountId:
                    case TransMethods.DeleteChequeSeries:

                        // Both codes delete by a single boxed Int32 at index 1 and report the
                        // outcome only as a Boolean.
                        Boolean isDeleted = DeleteChequeSeries((Int32)((Object[])input.Params)[1], strSessionId);
                        return Compression.Convert(new Output { ReturnData = isDeleted });

                    // 028's used/unused cheque numbers window (GetAllChequeUsage: the bank account)
                    case TransMethods.GetAllChequeUsage:
                    case TransMethods.LoadChequeDetails:
                        // LoadChequeDetails takes one boxed Int32 and returns an IdNamePair array.
                        IdNamePair[] dtChequeDetails = LoadChequeDetails((Int32)((Object[])input.Params)[1], strSessionId);
                        return Compression.Convert(new Output { ReturnData = dtChequeDetails });

                    case TransMethods.SetChequeSeriesDetailsByAccountId:
                    case TransMethods.SaveChequeSeries:
                        // Both codes save the ChequeSeriesDefinition at index 1 and return a
                        // Boolean.
                        Boolean isSaved = SaveChequeSeries((ChequeSeriesDefinition)((Object[])input.Params)[1], strSessionId);
                        return Compression.Convert(new Output { ReturnData = isSaved });

                    // 028's cancel-cheque and series definition windows ask the bank's series
                    // (GetChequeSeries)
                    case TransMethods.GetChequeSeries:
                    // 028's cheque series definition: …ByAccountId
                    case TransMethods.GetChequeSeriesDetailsByAccountId:
                    case TransMethods.GetChequeSeriesDetails:
                        // Three codes read the series for one boxed Int32 at index 1, and the
                        // ChequeSeriesDefinition goes back in ReturnData.
                        ChequeSeriesDefinition objchequeSeriesDefinition =
                            GetChequeSeriesDetails((Int32)((Object[])input.Params)[1], strSessionId);
                        return Compression.Convert(new Output { ReturnData = objchequeSeriesDefinition });

                    case TransMethods.CheckSeriesNumber:
                        // Convert.ToInt32 accepts any convertible boxed number here and maps null
                        // to 0. The direct (Int32) casts used elsewhere need an exact boxed int
                        // and throw on null.
                        Int32 seriesCount = CheckSeriesNumber((String)((Object[])input.Params)[1], Convert.ToInt32(((Object[])input.Params)[2]), strSessionId);
                        return Compression.Convert(new Output { ReturnData = seriesCount });

                    // 028's cancel-cheque screen
                    case TransMethods.SaveCancelCheque:
                    case TransMethods.SaveCancelledCheque:

                        // SaveCancelledCheque takes a boxed Int32 at index 1 and the cheque number
                        // as a string at index 2, and returns a Boolean.
                        Boolean isSavedCheque = SaveCancelledCheque((Int32)((Object[])input.Params)[1], (String)((Object[])input.Params)[2], strSessionId);

                        return Compression.Convert(new Output { ReturnData = isSavedCheque });

                    // 028's cancel-cheque screen asks whether the number is used or cancelled
                    case TransMethods.IsChequeNoInTransaction:
                        // Here the string comes first: the cheque number at index 1 and a boxed
                        // Int32 at index 2, the reverse order of SaveCancelledCheque above.
                        return Compression.Convert(new Output { ReturnData = IsChequeNoInTransaction((String)((Object[])input.Params)[1], (Int32)((Object[])input.Params)[2], strSessionId) });

                    // 028's voucher column customization (SaveVoucherHeaderFields)
                    case TransMethods.SaveVoucherHeaderFields:
                    case TransMethods.SaveTransHomeCustomization:
                        // Both codes send three boxed Int32 values and a GridFieldInfo array at
                        // indices 1 to 4, and the save result goes back in ReturnData.
                        return Compression.Convert(new Output
                        {
                            ReturnData =
                                SaveTransHomeCustomization((Int32)((Object[])input.Params)[1],
                                                           (Int32)((Object[])input.Params)[2],
                                                           (Int32)((Object[])input.Params)[3],
                                                           (GridFieldInfo[])((Object[])input.Params)[4], strSessionId)
                        });

                    case TransMethods.GetTransHomeCustomization:
                        // GetTransHomeCustomization reads one boxed Int32 and returns an
                        // IdNamePair array.
                        IdNamePair[] IdNamePairs = GetTransHomeCustomization((Int32)((Object[])input.Params)[1], strSessionId);
                        return Compression.Convert(new Output { ReturnData = IdNamePairs });

                    // 028's copy-document window pages the vouchers (GetIdVouchers)
                    case TransMethods.GetIdVouchers:
                    case TransMethods.CopyDocGetVoucherData:
                        // A null at index 4 is read as screen id 0. The id is passed by ref, and
                        // whatever value the call leaves is returned in Status.
                        int copyIntScreenIdTemp = ((Object[])input.Params)[4] == null ? 0 : (Int32)((Object[])input.Params)[4];
                        GridFieldDetail copyGridFieldDetail
                            = CopyDocGetVoucherData((Int32)((Object[])input.Params)[1],
                                                     (Int32)((Object[])input.Params)[2],
                                                     (Int32)((Object[])input.Params)[3],
                                                     ref copyIntScreenIdTemp,
                                                     (AdvanceFilterQuery[])((Object[])input.Params)[5], strSessionId);

                        // Status holds the screen id as CopyDocGetVoucherData left it; for example
                        // it stays 0 when index 4 was null and the call did not change it.
                        return Compression.Convert(new Output { ReturnData = copyGridFieldDetail, Status = copyIntScreenIdTemp });

                    case TransMethods.GetBodyData:
                        // GetBodyData needs an Int64 array at index 1; an Int32 array fails the
                        // cast. Index 2 is a boxed Int32.
                        TransBody[] objBody = GetBodyData((Int64[])((Object[])input.Params)[1],
                                                          (Int32)((Object[])input.Params)[2], strSessionId);
                        return Compression.Convert(new Output { ReturnData = objBody });

                    // 028's batch pick asks the batches' row extras (GetBodyExtra)
                    case TransMethods.GetBodyExtra:
                    case TransMethods.GetBodyDataByBatchId:
                        // Both codes pass an Int64 array at index 1 to GetBodyDataByBatchId and
                        // return its TransBody array.
                        TransBody[] objBody1 = GetBodyDataByBatchId((Int64[])((Object[])input.Params)[1], strSessionId);
                        return Compression.Convert(new Output { ReturnData = objBody1 });

                    case TransMethods.GetTransBodyData:
                        // GetTransBodyData takes a TranFilterData filter at index 1 and returns a
                        // TransBody array.
                        TransBody[] objBodies = GetTransBodyData((TranFilterData)((Object[])input.Params)[1], strSessionId);
                        return Compression.Convert(new Output { ReturnData = objBodies });

                    // 028's voucher rate formulas ask the item's last rate in this form
                    // (ItemRateList)
                    case TransMethods.ItemRateList:
                    case TransMethods.GetLastRate:
                        // Two codes share this layout: three boxed Int32 values and a Boolean at
                        // indices 1 to 4. The rate comes back as a decimal.
                        decimal rate = GetLastRate((Int32)((Object[])input.Params)[1], (Int32)((Object[])input.Params)[2],
                                                   (Int32)((Object[])input.Params)[3], (Boolean)((Object[])input.Params)[4],
                                                   strSessionId);
                        return Compression.Convert(new Output { ReturnData = rate });

                    // 028's voucher formulas stkv and the stock rates ask the stock and value of a
                    // row's item in this form (StockAndValueByCode)
                    case TransMethods.StockAndValueByCode:
                    case TransMethods.GetStock:
                    // wndDayEnd's wastage entry asks the stock of a product in the same form.
                    case TransMethods.GetStockEntry:
                    // 028's below-cost check asks it too (the rate in Internal), through the masters service.
                    case TransMethods.GetStockInfo:
                        // The three quantities start at zero. They are filled by ref and copied
                        // into the returned StockData, with the method result in Internal.
                        decimal decQuantity = default(decimal);
                        decimal dcmltValue = default(decimal);
                        decimal decalteQty = default(decimal);
                        // StockData gathers the by-ref results of GetStock, so one object carries
                        // the quantity, value, alternate quantity and the method result.
                        Focus.Common.DataStructs.StockData stockDetail = new Common.DataStructs.StockData();
                        Int64 intSyncID = 0;
                        // Optional trailing arguments: index 8 is the sync id (default 0), index 9
                        // the send-info flag (default true) and index 10 an initial quantity
                        // (default 0). Each is read through Convert, so any convertible boxed type
                        // is accepted.
                        if (((Object[])input.Params).Length > 8)
                        {
                            // Convert.ToInt64 accepts a boxed int, a boxed long or a numeric
                            // string, and a null gives 0.
                            intSyncID = Convert.ToInt64(((Object[])input.Params)[8]);
                        }
                        bool blnCanSendInfo = true;
                        if (((Object[])input.Params).Length > 9)
                        {
                            // A null at index 9 becomes false through Convert.ToBoolean, unlike
                            // the true default used when the index is absent altogether.
                            blnCanSendInfo = Convert.ToBoolean(((Object[])input.Params)[9]);
                        }
                        if (((Object[])input.Params).Length > 10)
                        {
                            // The value at index 10 seeds decQuantity before it is passed by ref,
                            // so GetStock starts from it. For example, an 11-element request with
                            // 2.5 at index 10 passes 2.5 in.
                            decQuantity = Convert.ToDecimal(((Object[])input.Params)[10]);
                        }
                        // Indices 4 and 5 go through Convert.ToInt32 and accept any numeric type.
                        // Indices 6 and 7 are direct casts, so they must be a boxed Int64 and a
                        // boxed Decimal.
                        stockDetail.Internal = GetStock((Int32)((Object[])input.Params)[1], (Int32)((Object[])input.Params)[2], ref decQuantity, ref dcmltValue,
                                                        (Boolean)((Object[])input.Params)[3], Convert.ToInt32(((Object[])input.Params)[4]), Convert.ToInt32(((Object[])input.Params)[5]), ref decalteQty,
                                                        (Int64)((Object[])input.Params)[6], (Decimal)((Object[])input.Params)[7], intSyncID, blnCanSendInfo, strSessionId);
                        // The three by-ref values are copied only after GetStock returns, so they
                        // show what the call wrote, not the seeds.
                        stockDetail.Quantity = decQuantity;
                        stockDetail.Value = dcmltValue;
                        stockDetail.AltQuantity = decalteQty;
                        return Compression.Convert(new Output
                        {
                            ReturnData = stockDetail
                        });

                    // 028's voucher formula rstk asks the stock rate of an item (item, date,
                    // warehouse): GetStock's rate, rounded as GetStock rounds by default.
                    case TransMethods.RateStock:
                        // The three by-ref targets start at zero and are passed only because
                        // GetStock's signature requires them.
                        decimal decRstkQty = 0, decRstkValue = 0, decRstkAltQty = 0;
                        // Index 3 goes through Convert.ToInt32 and GetStock's other arguments are
                        // constants. Only the method's result goes back in ReturnData; the
                        // quantities it writes by ref are not sent.
                        return Compression.Convert(new Output
                        {
                            ReturnData = GetStock((Int32)((Object[])input.Params)[1], (Int32)((Object[])input.Params)[2], ref decRstkQty, ref decRstkValue, true,
                                                  Convert.ToInt32(((Object[])input.Params)[3]), 0, ref decRstkAltQty, 0, 0, 0, true, strSessionId)
                        });

                    // 028's voucher formula stkc asks an item's stock in GetStock's own order (item,
                    // date, rate only, warehouse, FA tag, transaction, quantity used, batch)
                    case TransMethods.StockForCost:
                        decimal decStkcQty = 0, decStkcValue = 0, decStkcAltQty = 0;
                        // Index 8 is a required direct Int64 cast here, unlike the GetStock case,
                        // where it is optional and read through Convert, and the send-info flag is
                        // fixed at true. Only the method result is returned.
                        return Compression.Convert(new Output
                        {
                            ReturnData = GetStock((Int32)((Object[])input.Params)[1], (Int32)((Object[])input.Params)[2], ref decStkcQty, ref decStkcValue, (Boolean)((Object[])input.Params)[3],
                                                  Convert.ToInt32(((Object[])input.Params)[4]), Convert.ToInt32(((Object[])input.Params)[5]), ref decStkcAltQty,
                                                  (Int64)((Object[])input.Params)[6], (Decimal)((Object[])input.Params)[7], (Int64)((Object[])input.Params)[8], true, strSessionId)
                        });

                    // 028's voucher formula stkq and 010's stock reconciliation ask an item's stock
                    // in this form (product, date, warehouse, transaction, batch)
                    case TransMethods.SingleStockByCode:
                    case TransMethods.GetStockForAdjustment:
                    case TransMethods.GetStockQty:
                        // Three codes share this layout. Index 3 goes through Convert, while
                        // indices 4 and 5 must be boxed Int64 values, and a boxed Int32 there
                        // throws.
                        decimal decStockBatchQty = GetStockQty((Int32)((Object[])input.Params)[1], (Int32)((Object[])input.Params)[2],
                                                               Convert.ToInt32(((Object[])input.Params)[3]),
                                                               (Int64)((Object[])input.Params)[4], (Int64)((Object[])input.Params)[5], strSessionId);
                        return Compression.Convert(new Output
                        {
                            ReturnData = decStockBatchQty
                        });

                    // 028's voucher formula asks the budget in this form (BudgetCalc)
                    case TransMethods.BudgetCalc:
                    case TransMethods.GetBudgetValue:
                        // Index 3 is read through Convert.ToInt32 and indices 1, 2 and 4 to 7 are
                        // direct Int32 casts, so only index 3 tolerates another numeric type.
                        decimal budget = GetBudgetValue((Int32)((Object[])input.Params)[1], (Int32)((Object[])input.Params)[2],
                                                        Convert.ToInt32(((Object[])input.Params)[3]),
                                                        (Int32)((Object[])input.Params)[4], (Int32)((Object[])input.Params)[5],
                                                        (Int32)((Object[])input.Params)[6], (Int32)((Object[])input.Params)[7], strSessionId);
                        return Compression.Convert(new Output { ReturnData = budget });

                    case TransMethods.GetClearStock:
                        // The by-ref quantity, value and alternate quantity start at zero.
                        decimal decClearQuantity = default(decimal);
                        decimal decClearValue = default(decimal);
                        decimal decAltClearQty = default(decimal);
                        Int64 intClearSyncID = 0;
                        if (((Object[])input.Params).Length > 8)
                        {
                            // Unlike GetStock, the optional sync id is a direct cast and must be a
                            // boxed Int64.
                            intClearSyncID = (Int64)((Object[])input.Params)[8];
                        }
                        // Indices 4 and 5 are direct Int32 casts here, while the GetStock case
                        // converts them, so a boxed long that GetStock accepts fails in this case.
                        decimal decSOutStanding = GetClearStock((Int32)((Object[])input.Params)[1], (Int32)((Object[])input.Params)[2], ref decClearQuantity,
                                                        ref decClearValue,
                                                        (Boolean)((Object[])input.Params)[3], (Int32)((Object[])input.Params)[4],
                                                        (Int32)((Object[])input.Params)[5], ref decAltClearQty,
                                                        (Int64)((Object[])input.Params)[6], (Decimal)((Object[])input.Params)[7], intClearSyncID, strSessionId);

                        // Only the returned outstanding value is sent back. The by-ref quantity,
                        // value and alternate quantity filled by the call are dropped.
                        return Compression.Convert(new Output { ReturnData = decSOutStanding });



                    case TransMethods.GetReservedQty:
                        // GetReservedQty takes three boxed Int32 values and returns a decimal.
                        decimal decReservedQty = GetReservedQty((Int32)((Object[])input.Params)[1], (Int32)((Object[])input.Params)[2], (Int32)((Object[])input.Params)[3], strSessionId);
                        return Compression.Convert(new Output { ReturnData = decReservedQty });



                    // Company and login ids come from the session, not from the request. Only
                    // index 1 is read from the client.
                    case TransMethods.LoadStockData:
                        decimal width = default(decimal);
                        decimal height = default(decimal);
                        decimal length = default(decimal);
                        var objoutput = new Output();
                        var stockData = new StockData();
                        // The session's company and login ids are looked up before index 1 is
                        // cast, so the lookups run even for a badly shaped request.
                        int companyId = GetCompanyId(strSessionId);
                        int loginId = GetLoginId(strSessionId);
                        // GetStockData receives these ids in place of the session id, and only its
                        // result is put in the reply.
                        objoutput.ReturnData = GetStockData((InputStockData)((Object[])input.Params)[1], companyId, loginId);
                        stockData.Quantity = width;
                        stockData.Value = height;
                        stockData.AltQuantity = length;
                        return Compression.Convert(objoutput);


                    case TransMethods.LoadTagwiseData:
                        var tagwiseOutput = new Output();
                        // Company and login ids are taken from the session.
                        int companyId1 = GetCompanyId(strSessionId);
                        int loginid1 = GetLoginId(strSessionId);
                        // LoadTagwiseData takes a boxed Int32, a Boolean and a boxed Int32 from
                        // indices 1 to 3, in that order.
                        tagwiseOutput.ReturnData = LoadTagwiseData((Int32)((Object[])input.Params)[1], (Boolean)((Object[])input.Params)[2],
                                                                (Int32)((Object[])input.Params)[3], companyId1, loginid1);
                        return Compression.Convert(tagwiseOutput);

                    case TransMethods.LoadBinwiseData:
                        var binwiseOutput = new Output();
                        // Company and login ids are taken from the session.
                        int companyId2 = GetCompanyId(strSessionId);
                        int loginId2 = GetLoginId(strSessionId);
                        // LoadBinwiseData takes two boxed Int32 values from indices 1 and 2,
                        // followed by the session's company and login ids.
                        binwiseOutput.ReturnData = LoadBinwiseData((Int32)((Object[])input.Params)[1], (Int32)((Object[])input.Params)[2],
                                                               companyId2,loginId2);
                        return Compression.Convert(binwiseOutput);


                    // 028's voucher formulas (accbal) ask an account's balance as AccountBalance
                    case TransMethods.AccountBalance:
                    case TransMethods.GetAccountBalance:
                        // Two codes share this layout: three boxed Int32 values and a BalanceType
                        // at indices 1 to 4. The balance comes back as a decimal.
                        decimal balance = GetAccountBalance((Int32)((Object[])input.Params)[1], (Int32)((Object[])input.Params)[2],
                                                            (Int32)((Object[])input.Params)[3],
                                                            (BalanceType)((Object[])input.Params)[4], strSessionId);
                        return Compression.Convert(new Output { ReturnData = balance });

                    // 028's voucher formula clr asks the closing balance of the book (cash or bank)
                    // account in another order (account, FA tag, date), as accbal asks it.
                    case TransMethods.CashBankBalance:
                        // Indices 2 and 3 are passed in swapped order and the balance type is
                        // fixed. Example: { CashBankBalance, 7, 2, 20 } calls GetAccountBalance(7,
                        // 20, 2, _Closing).
                        return Compression.Convert(new Output
                        {
                            ReturnData = GetAccountBalance((Int32)((Object[])input.Params)[1], (Int32)((Object[])input.Params)[3], (Int32)((Object[])input.Params)[2],
                                                           BalanceType._Closing, strSessionId)
                        });

                    // The batches are loaded first, with the adjusted batches as the client sent
                    // them. Only afterwards are adjusted entries without an id (BatchId of 0 or
                    // less) resolved by batch number. Column 2 of the first matching row is taken
                    // as the batch id. When nothing matches, the id is left as it was.
                    case TransMethods.GetBatchWiseData:
                        // objParameters is the object deserialized from the request, so changes to
                        // its AdjustedBatch entries below are what goes back in Status.
                        BatchParameters objParameters = (BatchParameters)((Object[])input.Params)[1];
                        // LoadBatchWiseData runs before any id is resolved, so it sees the
                        // adjusted batches with the ids as the client sent them.
                        Batches objBatches = LoadBatchWiseData(objParameters, strSessionId);
                        if (objParameters.AdjustedBatch != null && objParameters.AdjustedBatch.Length > 0)
                        {
                            for (int intIndex = 0; intIndex < objParameters.AdjustedBatch.Length; intIndex++)
                            {
                                if (objParameters.AdjustedBatch[intIndex].BatchId <= 0)
                                {
                                    // The lookup uses the product, tag and voucher date of the
                                    // request with the batch number of the entry, and passes 0, 0
                                    // and an empty string for the rest, the same defaults as the
                                    // short form of the GetBatchDetails case.
                                    List<object[]> lstObjects = GetBatchDetails(
                                    objParameters.iProductId, objParameters.iTagId, objParameters.iVoucherDate,
                                    objParameters.AdjustedBatch[intIndex].BatchNo, 0, strSessionId, 0, "");
                                    if (lstObjects != null && lstObjects.Count > 0)
                                    {
                                        // A null in column 2 converts to 0, so the id stays
                                        // non-positive. A value Convert.ToInt64 cannot handle
                                        // throws, and that exception is not wrapped as a fault.
                                        objParameters.AdjustedBatch[intIndex].BatchId = Convert.ToInt64(lstObjects[0][2]);
                                    }
                                }
                            }
                        }

                        // Status carries the caller's AdjustedBatch array, now holding any ids
                        // resolved above. It is null when the client sent none.
                        return Compression.Convert(new Output { ReturnData = objBatches , Status = objParameters.AdjustedBatch});

                    // 028's RMA window and RMA search (GetRMA, GetSavedRMAs) ask the line's serials
                    // in this form
                    case TransMethods.GetRMA:
                    case TransMethods.GetSavedRMAs:
                    case TransMethods.GetRMASearchData:
                        // Three codes share this layout: three boxed Int32 values, a boxed Int64,
                        // a string, another boxed Int64 and a boxed int at indices 1 to 7.
                        RMASearchData[] objsearchData = GetRMASearchData((Int32)((Object[])input.Params)[1], (Int32)((Object[])input.Params)[2], (Int32)((Object[])input.Params)[3],
                                                                           (Int64)((Object[])input.Params)[4], (string)((Object[])input.Params)[5], (Int64)((Object[])input.Params)[6], (int)((Object[])input.Params)[7], strSessionId);
                        return Compression.Convert(new Output { ReturnData = objsearchData });


                    // 028's RMA window's outward duplicate check (CheckRMAOutWardDuplicate)
                    case TransMethods.CheckRMAOutWardDuplicate:
                    case TransMethods.CheckRMAExist:
                        // Both codes send two Booleans, a string array, three boxed ints and a
                        // string at indices 1 to 7. The int array result is returned.
                        int[] returnValue = CheckRMAExist((bool)((Object[])input.Params)[1], (bool)((Object[])input.Params)[2], (string[])((Object[])input.Params)[3], (int)((Object[])input.Params)[4], (int)((Object[])input.Params)[5]
                                                            , (int)((Object[])input.Params)[6], (String)((Object[])input.Params)[7], strSessionId);
                        return Compression.Convert(new Output { ReturnData = returnValue });

                    // 028's RMA window
                    case TransMethods.GetRMAGridHeader:
                    case TransMethods.GetRMAColumns:
                        // No request element after the code is read; the column headers depend
                        // only on the session.
                        GridHeaderDetails[] header = GetRMAColumns(strSessionId);
                        return Compression.Convert(new Output { ReturnData = header });

                    case TransMethods.SaveDeptAppropriation:

                        // Index 1 must be a DeptAppropriation array and index 2 a boxed Int32. The
                        // Boolean result goes back in ReturnData.
                        Boolean isSaved1 = SaveDeptAppropriation((DeptAppropriation[])((Object[])input.Params)[1], (Int32)((Object[])input.Params)[2], strSessionId);

                        return Compression.Convert(new Output { ReturnData = isSaved1 });

                    // 028's department appropriation popup
                    case TransMethods.GetDeptAppropriationInfo:
                    case TransMethods.LoadDeptAppropriation:

                        // Both codes load the appropriation rows for one boxed Int32 at index 1.
                        DeptAppropriation[] items =
                            LoadDeptAppropriation((Int32)((Object[])input.Params)[1], strSessionId);

                        return Compression.Convert(new Output { ReturnData = items });

                    case TransMethods.AdjustNewReferences:
                        string strAlert = "";
                        // strAlert starts empty; whatever AdjustNewReferences writes to it is
                        // returned in Message beside the integer result.
                        int intResult = AdjustNewReferences((NewReferences)((Object[])input.Params)[1], ref strAlert, strSessionId);
                        return Compression.Convert(new Output { ReturnData = intResult, Message = strAlert });

                    // 028's adjustment by bill and client-side AutoAdjustBills ask the pending bills of
                    // their filter as GetPendingBills (026's AutoAdjustBills loads them here)
                    case TransMethods.GetPendingBills:
                    case TransMethods.LoadBillAdjustments:

                        // Both codes pass a BillFilter at index 1 and return the matching
                        // BillAdjustment array.
                        BillAdjustment[] adjustments = LoadBillAdjustments((BillFilter)((Object[])input.Params)[1], strSessionId);

                        return Compression.Convert(new Output { ReturnData = adjustments });

                    case TransMethods.AutoAdjustBills:
                        // Indices 15 and 16 are never read, while index 17 is. The client array
                        // needs at least 18 elements even though only 16 of them are used.
                        List<object> objNewDueBills = AutoAdjustBills(
                             (long)((Object[])input.Params)[1],
                             (BillAdjustment[])((Object[])input.Params)[2],
                             (BillAdjustment[])((Object[])input.Params)[3],
                             (ReferenceType)((Object[])input.Params)[4],
                             (bool)((Object[])input.Params)[5],
                             (Int32)((Object[])input.Params)[6],
                             (bool)((Object[])input.Params)[7],
                             (Int32)((Object[])input.Params)[8],
                             (Int32)((Object[])input.Params)[9],
                             (Int32)((Object[])input.Params)[10],
                             (Int32)((Object[])input.Params)[11],
                             (AccountTypes)((Object[])input.Params)[12],
                             (CallingType)((Object[])input.Params)[13],
                             (string)((Object[])input.Params)[14],
                             (bool)((Object[])input.Params)[17],
                             strSessionId);

                        return Compression.Convert(new Output { ReturnData = objNewDueBills });

                    case TransMethods.LoadAdjustmentsForPendingBills:

                        // Index 1 is a boxed int, index 2 a string array and index 3 an int array.
                        BillAdjustment[] pendingAdjustments = LoadAdjustmentsForPendingBills((int)((Object[])input.Params)[1], (string[])((Object[])input.Params)[2], (int[])((Object[])input.Params)[3], strSessionId);
                        return Compression.Convert(new Output { ReturnData = pendingAdjustments });

                    // 028's bill adjustments ask the instalments already adjusted of a bill's row
                    // (RowCountOfInstallmentsPaid, GetMinNooftargetInstallments,
                    // GetBodyDatesBetweenInstallment: the body id)
                    case TransMethods.RowCountOfInstallmentsPaid:
                    case TransMethods.GetMinNooftargetInstallments:
                    case TransMethods.GetBodyDatesBetweenInstallment:
                    case TransMethods.CheckMinimumInstallments:
                        // Four codes share CheckMinimumInstallments with a single boxed Int32 at
                        // index 1, and the count comes back as an int.
                        int intValidInstallments = CheckMinimumInstallments((Int32)((Object[])input.Params)[1], strSessionId);
                        return Compression.Convert(new Output { ReturnData = intValidInstallments });

                    case TransMethods.CanChangeCurrency:
                        // CanChangeCurrency takes a boxed int and a Boolean and returns a bool.
                        bool canChangeCurrency = CanChangeCurrency((int)((Object[])input.Params)[1], (bool)((Object[])input.Params)[2], strSessionId);
                        return Compression.Convert(new Output { ReturnData = canChangeCurrency });

                    // 028's auto adjustment asks the vouchers that adjusted its new references
                    // (GetAdjustedFromNewRef)
                    case TransMethods.GetAdjustedFromNewRef:
                    // 028's adjustment by bill asks the adjusted vouchers as GetAdjVouchers
                    case TransMethods.GetAdjVouchers:
                    case TransMethods.GetAdjustedVouchers:

                        // Three codes share this layout: an Int64 array at index 1 and a boxed
                        // Int32 at index 2.
                        AdjustedVouchers[] vouchers = GetAdjustedVouchers((Int64[])((Object[])input.Params)[1], (Int32)((Object[])input.Params)[2], strSessionId);

                        return Compression.Convert(new Output { ReturnData = vouchers });

                    // 028's bill adjustment asks the vouchers adjusted against a row's new reference
                    case TransMethods.GetAdjustedVouchersAgainstReference:
                        // Only one boxed Int32 is read, and the result is returned as it is.
                        return Compression.Convert(new Output { ReturnData = GetAdjustedVouchersAgainstReference((Int32)((Object[])input.Params)[1], strSessionId) });


                    case TransMethods.CanbeSuspended:
                        // CanbeSuspended takes one string at index 1 and returns a bool.
                        bool canbeSuspend = CanbeSuspended((string)((Object[])input.Params)[1], strSessionId);

                        return Compression.Convert(new Output { ReturnData = canbeSuspend });

                    case TransMethods.LoadBillAdjustmentForCreditManagement:

                        // Only a single boxed Int32 is read.
                        BillAdjustment[] creditAdjustments = LoadBillAdjustmentForCreditManagement((Int32)((Object[])input.Params)[1],
                                                                                                    strSessionId);

                        return Compression.Convert(new Output { ReturnData = creditAdjustments });

                    case TransMethods.SaveGridCustomization:

                        // The GridCustomizationHeader at index 1 is saved and a string result
                        // returned.
                        string strGridCustomizationHeader = SaveGridCustomization((GridCustomizationHeader)((Object[])input.Params)[1], strSessionId);
                        return Compression.Convert(new Output { ReturnData = strGridCustomizationHeader });

                    case TransMethods.LoadGridCustomization:

                        // LoadGridCustomization takes one boxed int and returns one
                        // GridCustomizationHeader.
                        GridCustomizationHeader objLoadGridCustomize = LoadGridCustomization((int)((Object[])input.Params)[1], strSessionId);
                        return Compression.Convert(new Output { ReturnData = objLoadGridCustomize });

                    // 028's unadjusted-cheque window
                    case TransMethods.GetUnadjustChequeList:
                    case TransMethods.LoadUnadjustChequeData:

                        // Both codes send two boxed ints and a string at indices 1 to 3.
                        UnadjustCheque[] objUnadjustCheque = LoadUnadjustChequeData((int)((Object[])input.Params)[1],
                                                                                    (int)((Object[])input.Params)[2],
                                                                                    (string)((Object[])input.Params)[3], strSessionId);
                        return Compression.Convert(new Output { ReturnData = objUnadjustCheque });

                    // 028's unadjusted-cheque windows move the bounced cheque's bills to the new
                    // lines (UpdateBosunCreditRef)
                    case TransMethods.UpdateBosunCreditRef:
                    case TransMethods.CallBouncedChequeAdjustments:
                        // Both codes send two Int32 arrays and a Boolean, and the result is a
                        // string.
                        string adjustAmount = CallBouncedChequeAdjustments((Int32[])((Object[])input.Params)[1],
                                                                          (Int32[])((Object[])input.Params)[2],
                                                                          (bool)((Object[])input.Params)[3],
                                                                          strSessionId);

                        return Compression.Convert(new Output { ReturnData = adjustAmount });

                    case TransMethods.GetProfit:
                        // GetProfit takes four boxed Int32 values and returns a decimal.
                        decimal profit = GetProfit((Int32)((Object[])input.Params)[1], (Int32)((Object[])input.Params)[2],
                                                    (Int32)((Object[])input.Params)[3], (Int32)((Object[])input.Params)[4],
                                                    strSessionId);
                        return Compression.Convert(new Output { ReturnData = profit });

                    case TransMethods.GetProfits:
                        // GetProfits takes an Int32 array and three boxed Int32 values and returns
                        // a decimal array.
                        decimal[] objDecimals = GetProfits((Int32[])((Object[])input.Params)[1], (Int32)((Object[])input.Params)[2],
                                                   (Int32)((Object[])input.Params)[3], (Int32)((Object[])input.Params)[4],
                                                   strSessionId);
                        return Compression.Convert(new Output { ReturnData = objDecimals });

                    case TransMethods.ExportTransaction:
                        // Every export call appends a line with the local time to TransLog.txt. No
                        // session id is passed to ExportTransactions.
                        Focus.Common.DataStructs.FConvert.LogFile("TransLog.txt", string.Format("Called ExportTransaction - {0}", DateTime.Now));
                        var ErrMsg = string.Empty;
                        // From index 9 on, this layout has two boxed Int32 values, two strings and
                        // a boxed Int64 at index 13.
                        SyncStatus[] SyncTrankTrans = ExportTransactions((AdvanceFilterQuery[])((Object[])input.Params)[1],
                                                                 (Int32)((Object[])input.Params)[2],
                                                                 (Int32)((Object[])input.Params)[3],
                                                                 (Int32)((Object[])input.Params)[4],
                                                                 (Int32)((Object[])input.Params)[5],
                                                                 (Int32)((Object[])input.Params)[6],
                                                                 (Int32)((Object[])input.Params)[7], ref ErrMsg,
                                                                 (SyncStatus[])((Object[])input.Params)[8],
                                                                 (Int32)((Object[])input.Params)[9],
                                                                 (Int32)((Object[])input.Params)[10],
                                                                 (String)((Object[])input.Params)[11],
                                                                 (String)((Object[])input.Params)[12],
                                                                 (Int64)((Object[])input.Params)[13]);
                        // Message carries the error text ExportTransactions wrote into ErrMsg.
                        return Compression.Convert(new Output { ReturnData = SyncTrankTrans, Message = ErrMsg });

                    case TransMethods.ExportTransVoucherType:
                        var ErrMsg1 = string.Empty;
                        // The layout matches ExportTransaction through index 8. Indices 9 to 11
                        // are strings here, and index 12 is a boxed Int64.
                        var SyncTransVoucherType = ExportTrans((AdvanceFilterQuery[])((Object[])input.Params)[1],
                                                                 (Int32)((Object[])input.Params)[2],
                                                                 (Int32)((Object[])input.Params)[3],
                                                                 (Int32)((Object[])input.Params)[4],
                                                                 (Int32)((Object[])input.Params)[5],
                                                                 (Int32)((Object[])input.Params)[6],
                                                                 (Int32)((Object[])input.Params)[7], ref ErrMsg1,
                                                                 (SyncStatus[])((Object[])input.Params)[8],
                                                                 (String)((Object[])input.Params)[9],
                                                                 (String)((Object[])input.Params)[10],
                                                                 (String)((Object[])input.Params)[11],
                                                                 (Int64)((Object[])input.Params)[12]);
                        // Message carries the error text written into ErrMsg1.
                        return Compression.Convert(new Output { ReturnData = SyncTransVoucherType, Message = ErrMsg1 });

                    case TransMethods.ExportEInvoiceTransaction:
                        var errMessage = string.Empty;
                        // This calls the same ExportTransactions as the plain export, but every
                        // argument sits one slot later: index 1 is never read and the filter
                        // starts at index 2. For example, the SyncStatus array is index 9 here and
                        // index 8 in ExportTransaction.
                        SyncStatus[] syncEInvoiceTrans = ExportTransactions((AdvanceFilterQuery[])((Object[])input.Params)[2],
                                                                 (Int32)((Object[])input.Params)[3],
                                                                 (Int32)((Object[])input.Params)[4],
                                                                 (Int32)((Object[])input.Params)[5],
                                                                 (Int32)((Object[])input.Params)[6],
                                                                 (Int32)((Object[])input.Params)[7],
                                                                 (Int32)((Object[])input.Params)[8], ref errMessage,
                                                                 (SyncStatus[])((Object[])input.Params)[9],
                                                                 (Int32)((Object[])input.Params)[10],
                                                                 (Int32)((Object[])input.Params)[11],
                                                                 (String)((Object[])input.Params)[12],
                                                                 (String)((Object[])input.Params)[13],
                                                                 (Int64)((Object[])input.Params)[14]);
                        // The error text from errMessage goes back in Message.
                        return Compression.Convert(new Output { ReturnData = syncEInvoiceTrans, Message = errMessage });


                    case TransMethods.LoadProductData:
                        // LoadProductData takes a ReOrderDataInput at index 1.
                        Transactions.DataStructs.ItemReOrderData productData = LoadProductData((ReOrderDataInput)((Object[])input.Params)[1], strSessionId);
                        return Compression.Convert(new Output { ReturnData = productData });

                    case TransMethods.ExportTransVoucherData:
                        // ExportTransVoucherData takes an int array and returns its export as a
                        // string.
                        string sbTransData = ExportTransVoucherData((int[])((Object[])input.Params)[1], strSessionId);
                        return Compression.Convert(new Output { ReturnData = sbTransData });

                    case TransMethods.ImportTransactions:
                        // The collections start as null, so Status is null unless
                        // ImportTransactions assigns an array.
                        MasterIdCollection[] arMasterIdCollections = null;
                        // The master id collections produced by the import are returned in Status
                        // beside the import status.
                        var voucherImportStatus = ImportTransactions((String)((Object[])input.Params)[1],
                                                                     (MasterIDs[])((Object[])input.Params)[2],
                                                                     ref arMasterIdCollections,
                                                                     (VoucherImportType)((Object[])input.Params)[3],
                                                                     strSessionId,
                                                                     (Int32)((Object[])input.Params)[4],
                                                                     (Int32)((Object[])input.Params)[5],
                                                                     (String)((Object[])input.Params)[6],
                                                                     (Int32)((Object[])input.Params)[7],
                                                                     (bool)((Object[])input.Params)[8],
                                                                     (string)((Object[])input.Params)[9]);
                        return Compression.Convert(new Output { ReturnData = voucherImportStatus, Status = arMasterIdCollections });

                    case TransMethods.ImportTrans:
                        // These collections also start as null, and the import status goes in
                        // ReturnData.
                        MasterIdCollection[] eInvoiceMasterIdCollections = null;
                        // Unlike ImportTransactions, this call takes no session id. Its master id
                        // collections also go back in Status.
                        var voucherImportStatu = ImportTrans((String)((Object[])input.Params)[1],
                                                                     (MasterIDs[])((Object[])input.Params)[2],
                                                                     ref eInvoiceMasterIdCollections,
                                                                     (VoucherImportType)((Object[])input.Params)[3],
                                                                     (Int32)((Object[])input.Params)[4],
                                                                     (Int32)((Object[])input.Params)[5],
                                                                     (Int32)((Object[])input.Params)[6],
                                                                     (Int32)((Object[])input.Params)[7],
                                                                     (String)((Object[])input.Params)[8],
                                                                     (Int32)((Object[])input.Params)[9],
                                                                     (bool)((Object[])input.Params)[10],
                                                                     (string)((Object[])input.Params)[11]);
                        return Compression.Convert(new Output { ReturnData = voucherImportStatu, Status = eInvoiceMasterIdCollections });

                    case TransMethods.SaveTranAuditTrail:
                        // SaveTranAuditTrail takes an AuditLog and a boxed Int32 and returns a
                        // string.
                        string strSaveTranAuditTrail = SaveTranAuditTrail((AuditLog)((Object[])input.Params)[1], (Int32)((Object[])input.Params)[2], strSessionId);
                        return Compression.Convert(new Output { ReturnData = strSaveTranAuditTrail });

                    case TransMethods.SettingsAuditLogDetails:
                        // SettingsAuditLogDetails takes a SettingAuditLog and an IdNamePair array
                        // and returns a string.
                        string strSettingsAuditLogReport = SettingsAuditLogDetails((SettingAuditLog)((Object[])input.Params)[1], (IdNamePair[])((Object[])input.Params)[2], strSessionId);
                        return Compression.Convert(new Output { ReturnData = strSettingsAuditLogReport });

                    // 028's bins popup
                    case TransMethods.GetBinsDetails:
                    case TransMethods.LoadBinDetails:
                        // Both codes pass a BinsParam at index 1 and return the BinsData.
                        BinsData binsData = LoadBinDetails((BinsParam)((Object[])input.Params)[1], strSessionId);
                        return Compression.Convert(new Output { ReturnData = binsData });

                    case TransMethods.AuditLogDelete:
                        // AuditLogDelete takes an AuditLogInput and returns a string.
                        string strDeleteAuditLog = AuditLogDelete((AuditLogInput)((Object[])input.Params)[1], strSessionId);
                        return Compression.Convert(new Output { ReturnData = strDeleteAuditLog });

                    case TransMethods.ReSaveVoucher:
                        // ReSaveVoucher takes an AuditLogInput and a boxed int and returns a
                        // string.
                        string SaveTransaction = ReSaveVoucher((AuditLogInput)((Object[])input.Params)[1], (int)((Object[])input.Params)[2], strSessionId);
                        return Compression.Convert(new Output { ReturnData = SaveTransaction });

                    // 028's document history previews a version (voucher type, audit id) as GetTransaction
                    case TransMethods.GetTransaction:
                    case TransMethods.GetTransactionFromAudit:
                        // Both codes send two boxed ints at indices 1 and 2.
                        return Compression.Convert(new Output { ReturnData = GetTransactionFromAudit((int)((Object[])input.Params)[1], (int)((Object[])input.Params)[2], strSessionId) });

                    case TransMethods.GetOpeningBalanceofBin:
                        // No request element is read; the value depends only on the session.
                        string openingBalance = GetOpeningBalanceofBin(strSessionId);
                        return Compression.Convert(new Output { ReturnData = openingBalance });

                    #endregion Transactions

                    #region SkidDefinition

                    case TransMethods.CheckSkidAllocationSetting:
                        // CheckSkidAllocationSetting takes a boxed int and two strings.
                        SkidAllocationRestriction post = CheckSkidAllocationSetting((int)((Object[])input.Params)[1], (string)((Object[])input.Params)[2]
                            , (string)((Object[])input.Params)[3], strSessionId);
                        return Compression.Convert(new Output() { ReturnData = post });

                    #endregion SkidDefinition

                    #region DocHistory

                    // 028's document history window
                    case TransMethods.GetTransactionHistory:
                    case TransMethods.LoadDocHistory:
                        int intLoadDocument = 0;
                        // The load-document value defaults to 0 when index 3 is absent.
                        if (((Object[])input.Params).Length > 3)
                        {
                            intLoadDocument = (Int32)((Object[])input.Params)[3];
                        }
                        // Index 1 is a boxed Int32 and index 2 a string. For example, {
                        // LoadDocHistory, 5, "A1" } passes 0 as the load-document value.
                        var docHistory = LoadDocHistory((Int32)((Object[])input.Params)[1], (string)((Object[])input.Params)[2], intLoadDocument, strSessionId);
                        return Compression.Convert(new Output { ReturnData = docHistory });

                    case TransMethods.SaveDocHistoy:
                        // SaveDocHistoy takes three boxed Int32 values.
                        var rltDocHstoryStatus = SaveDocHistoy((Int32)((Object[])input.Params)[1], (Int32)((Object[])input.Params)[2], (Int32)((Object[])input.Params)[3], strSessionId);
                        return Compression.Convert(new Output { ReturnData = rltDocHstoryStatus });

                    #endregion DocHistory

                    #region Links

                    case TransMethods.LoadLinkData:
                        // LoadLinkData needs nine values: five boxed Int32 values, an IdNamePair
                        // array, an Int32 array, a Boolean and a boxed Int64 at index 9.
                        Links[] objLinksNew = LoadLinkData((Int32)((Object[])input.Params)[1], (Int32)((Object[])input.Params)[2],
                                                        (Int32)((Object[])input.Params)[3], (Int32)((Object[])input.Params)[4],
                                                        (Int32)((Object[])input.Params)[5], (IdNamePair[])((Object[])input.Params)[6],
                                                        (Int32[])((Object[])input.Params)[7],
                                                        (Boolean)((Object[])input.Params)[8], (Int64)((Object[])input.Params)[9],
                                                        strSessionId);
                        return Compression.Convert(new Output { ReturnData = objLinksNew });

                    // 028's link of a typed base voucher number asks its pending lines in this form
                    // (LoadData)
                    case TransMethods.LoadData:
                    case TransMethods.GetLinkData:
                        // Both codes send two boxed Int32 values, a string and two more boxed
                        // Int32 values at indices 1 to 5.
                        Links[] objLinks = GetLinkData((Int32)((Object[])input.Params)[1], (Int32)((Object[])input.Params)[2],
                                                        (string)((Object[])input.Params)[3], (Int32)((Object[])input.Params)[4], (Int32)((Object[])input.Params)[5], strSessionId);
                        return Compression.Convert(new Output { ReturnData = objLinks });

                    // 028's pending-links popup (LoadPendingTransactions)
                    case TransMethods.LoadPendingTransactions:
                    case TransMethods.LoadDetailedLinkData:
                        // Index 4 must be a boxed Byte, so a boxed Int32 there fails; index 5 is
                        // an Int32 array.
                        DetailedPendingLink[] objDetaillink = LoadDetailedLinkData((Int32)((Object[])input.Params)[1], (Int32)((Object[])input.Params)[2],
                                                        (Int32)((Object[])input.Params)[3], (Byte)((Object[])input.Params)[4],
                                                        (Int32[])((Object[])input.Params)[5],
                                                        strSessionId);
                        return Compression.Convert(new Output { ReturnData = objDetaillink });

                    #endregion Links

                    case TransMethods.GetHirePurchaseSale:
                        int isCheck = 0; string strHPMsg = string.Empty;
                        // The session id is passed second here, followed by the by-ref check flag
                        // and message, which go back in Status and Message.
                        HPData hpArray = GetHirePurchaseSale((Int32)((Object[])input.Params)[1], strSessionId, ref isCheck, ref strHPMsg);
                        return Compression.Convert(new Output { ReturnData = hpArray, Message = strHPMsg, Status = isCheck });

                    // 028's hire-purchase window loads the deal of its voucher (the header id)
                    case TransMethods.GetHpDealsDetailsList:
                        int iHpDealStatus = 0; string strHpDealMsg = string.Empty;
                        // The same pattern: one boxed Int32 at index 1, then the by-ref status and
                        // message, returned in Status and Message.
                        HPData hpDeal = GetHpDealsDetailsList((Int32)((Object[])input.Params)[1], strSessionId, ref iHpDealStatus, ref strHpDealMsg);
                        return Compression.Convert(new Output { ReturnData = hpDeal, Message = strHpDealMsg, Status = iHpDealStatus });

                    #region Preferences

                    case TransMethods.ReleaseMutex:
                        // ReleaseMutex reads nothing from the request beyond the code.
                        bool releaseMutex = ReleaseMutex(strSessionId);
                        return Compression.Convert(new Output { ReturnData = releaseMutex });

                    case TransMethods.LoadPreference:
                        // LoadPreference reads nothing after the code.
                        CompanyPreferences objCompPref = LoadPreference(strSessionId);
                        return Compression.Convert(new Output { ReturnData = objCompPref });

                    case TransMethods.SavePreference:
                        // SavePreference takes the CompanyPreferences at index 1 and returns a
                        // ReturnStatus.
                        ReturnStatus objPrefStatus = SavePreference((CompanyPreferences)((Object[])input.Params)[1],
                        strSessionId);
                        return Compression.Convert(new Output { ReturnData = objPrefStatus });

                    case TransMethods.LoadPreferenceAuditLog:
                        // LoadPreferenceAuditLog takes a boxed Int32 and returns a list of string
                        // arrays.
                        List<string[]> strings = LoadPreferenceAuditLog((Int32)((Object[])input.Params)[1], strSessionId);
                        return Compression.Convert(new Output { ReturnData = strings });

                    case TransMethods.TranSettingsValidation:
                        // TranSettingsValidation takes an IdValuePair array.
                        return Compression.Convert(new Output { ReturnData = TranSettingsValidation((IdValuePair[])((Object[])input.Params)[1], strSessionId) });

                    case TransMethods.Preferencechange:
                        // Index 2 is passed as an uncast object, so any type the client sends
                        // there is accepted by this case.
                        return Compression.Convert(new Output { ReturnData = Preferencechange((Int32)((Object[])input.Params)[1], ((Object[])input.Params)[2], strSessionId) });

                    case TransMethods.ExportPreference:
                    // 004's template company asks them under this name, through the masters service.
                    case TransMethods.GetCompanyPreferences:
                        // Both codes call ExportPreference with no request arguments.
                        CompanyPreferences objExportPref = ExportPreference(strSessionId);
                        return Compression.Convert(new Output { ReturnData = objExportPref });

                    case TransMethods.ImportPreference:
                        // The start value is -1 cast to ReturnStatus. The client receives it for
                        // any array length other than 2 or 3, because ImportPreference is then not
                        // called.
                        ReturnStatus objImportPref = unchecked((Focus.Common.DataStructs.ReturnStatus)(-1));
                        // A 2-element array imports with 0 as the third argument. A 3-element
                        // array passes index 2, which must be a boxed int.
                        if (((Object[])input.Params).Length == 2)
                        {
                            // For example, { ImportPreference, prefs } imports with 0, and {
                            // ImportPreference, prefs, 1 } imports with 1.
                            objImportPref = ImportPreference((CompanyPreferences)((Object[])input.Params)[1], strSessionId, 0);
                        }
                        else if (((Object[])input.Params).Length == 3)
                        {
                            objImportPref = ImportPreference((CompanyPreferences)((Object[])input.Params)[1], strSessionId, (int)((Object[])input.Params)[2]);
                        }
                        return Compression.Convert(new Output { ReturnData = objImportPref });

                    case TransMethods.LoadVouchers:
                        // LoadVouchers reads nothing after the code.
                        IdNamePair[] dtVouchers = LoadVouchers(strSessionId);
                        return Compression.Convert(new Output { ReturnData = dtVouchers });

                    case TransMethods.GetDefaultReportsName:
                        // Nothing after the code is read.
                        IdNamePair[] dtDefaultReportsName = GetDefaultReportsName(strSessionId);
                        return Compression.Convert(new Output { ReturnData = dtDefaultReportsName });

                    // grdTabItem's name of the same (no arguments)
                    case TransMethods.GetExportVoucherSettings:
                    case TransMethods.LoadVoucherTree:
                        // Both codes call LoadVoucherTree with no request arguments.
                        VWVoucherTree[] voucherTree = LoadVoucherTree(strSessionId);
                        return Compression.Convert(new Output { ReturnData = voucherTree });

                    // the voucher entry's, the PDC conversion's and the reservation's names of the same (voucher type)
                    case TransMethods.GetVoucherSettings:
                    case TransMethods.GetVoucherSetting:
                    case TransMethods.get_VoucherSetting:
                    case TransMethods.GetVWVoucherSettings:
                    case TransMethods.LoadVoucherSettings:
                        // Five codes share LoadVoucherSettings with a boxed Int32 at index 1.
                        VWVoucherSettings voucherSettings = LoadVoucherSettings((Int32)((Object[])input.Params)[1], strSessionId);
                        return Compression.Convert(new Output { ReturnData = voucherSettings });

                    case TransMethods.LoadVoucherFields:
                        // LoadVoucherFields takes an IdNamePair array, a boxed Int32 and a
                        // Boolean.
                        VWVoucherSettings voucherFields = LoadVoucherFields((IdNamePair[])((Object[])input.Params)[1], (Int32)((Object[])input.Params)[2], (Boolean)((Object[])input.Params)[3], strSessionId);
                        return Compression.Convert(new Output { ReturnData = voucherFields });

                    // 028's General.LoadGridCustomization: the same (screen id)
                    case TransMethods.GetGridProperties:
                    case TransMethods.LoadGridCustomizationOnScreenId:

                        // Both codes pass one boxed int at index 1.
                        GridCustomizationHeader[] objGridHeader = LoadGridCustomizationOnScreenId((int)((Object[])input.Params)[1], strSessionId);
                        return Compression.Convert(new Output { ReturnData = objGridHeader });

                    // 028's General.SaveGridCustomization: the same (layouts, screen id)
                    case TransMethods.SaveGridProperties:
                    case TransMethods.SaveGridCustmozation:
                        // Both codes send the GridCustomizationHeader array and a boxed int.
                        bool isGridSaved = SaveGridCustmozation((GridCustomizationHeader[])((Object[])input.Params)[1], (int)((Object[])input.Params)[2], strSessionId);

                        return Compression.Convert(new Output { ReturnData = isGridSaved });

                    case TransMethods.SaveVoucherSettings:
                        // SaveVoucherSettings takes the settings object and two boxed Int32
                        // values.
                        ReturnStatus status1 = SaveVoucherSettings((VWVoucherSettings)((Object[])input.Params)[1], (Int32)((Object[])input.Params)[2], (Int32)((Object[])input.Params)[3], strSessionId);
                        return Compression.Convert(new Output { ReturnData = status1 });

                    // 013's self-invoice voucher type (BLPreferences.RCMSelfInvoiceSetup): its mandatory GST fields
                    case TransMethods.GESTSaveMandateGST:
                    case TransMethods.SaveVoucherScreenFields:
                        int intScreenId = 0;
                        // intScreenId starts at 0 and is passed by ref. Only the integer result is
                        // returned, not the screen id the call leaves.
                        int intSaveVSF = SaveVoucherScreenFields((VWVoucherFields)((Object[])input.Params)[1], ref intScreenId, strSessionId);
                        return Compression.Convert(new Output { ReturnData = intSaveVSF });

                    // 028's voucher entry adds a missing row field (AddVoucherHeaderDetail,
                    // AddtionalColumn, set_CreateFieldInsert: the field, true; the id created back)
                    case TransMethods.AddVoucherHeaderDetail:
                    case TransMethods.AddtionalColumn:
                    case TransMethods.set_CreateFieldInsert:
                    case TransMethods.GESTSaveCommonGST:
                    case TransMethods.SaveVoucherFields:
                        // Five codes share SaveVoucherFields with a VWVoucherFields at index 1. A
                        // trailing element, such as a flag, is not read.
                        int intSaveVF = SaveVoucherFields((VWVoucherFields)((Object[])input.Params)[1], strSessionId);
                        return Compression.Convert(new Output { ReturnData = intSaveVF });

                    case TransMethods.UpdateFieldsOrder:
                        // UpdateFieldsOrder takes an IdNamePair array, a boxed int and a Boolean.
                        int intUpdateFieldsOrder = UpdateFieldsOrder((IdNamePair[])((Object[])input.Params)[1],
                                                                      (int)((Object[])input.Params)[2],
                                                                      (bool)((Object[])input.Params)[3],
                                                                      strSessionId);
                        return Compression.Convert(new Output { ReturnData = intUpdateFieldsOrder });

                    case TransMethods.SaveVoucherTriggers:
                        // SaveVoucherTriggers takes one VWVoucherTriggers object, not an array.
                        int intSaveVT = SaveVoucherTriggers((VWVoucherTriggers)((Object[])input.Params)[1], strSessionId);
                        return Compression.Convert(new Output { ReturnData = intSaveVT });

                    // 010's grid customisations ask a voucher type's fields (type, company, 0)
                    case TransMethods.GetListofVWVoucherFields:
                    case TransMethods.GetVTDetailsField:
                    // Examples of the fallback: { code, 12 } calls GetDocFields(12, 0, 0); { code,
                    // 12, 5 } calls GetDocFields(12, 0, 5); { code, 12, 5, 9 } calls
                    // GetDocFields(12, 5, 0) and ignores index 3; five elements with a non-string
                    // index 2 give (12, 0, 0). Only a string at index 2, such as { code, 12, "en"
                    // }, reaches GetVoucherFields.
                    case TransMethods.GetVoucherFields:
                        // The screens (010, 013, 028) send a voucher type, with a language or with a
                        // company and a login, for its fields as GetDocFields gives them
                        if (((Object[])input.Params).Length < 3 || !(((Object[])input.Params)[2] is String))
                            return Compression.Convert(new Output { ReturnData = GetDocFields((Int32)((Object[])input.Params)[1], ((Object[])input.Params).Length == 4 ? (Int32)((Object[])input.Params)[2] : 0,
                                ((Object[])input.Params).Length == 3 ? (Int32)((Object[])input.Params)[2] : 0, strSessionId) });
                        // A string at index 2 selects GetVoucherFields, which returns an
                        // IdNamePair array instead of the VWVoucherFields array the fallback
                        // returns.
                        IdNamePair[] objVFields = GetVoucherFields((int)((Object[])input.Params)[1], (String)((Object[])input.Params)[2], strSessionId);
                        return Compression.Convert(new Output { ReturnData = objVFields });

                    case TransMethods.SaveVoucherViewFields:
                        // SaveVoucherViewFields takes a VWViews object and a boxed Int32.
                        return Compression.Convert(new Output { ReturnData = SaveVoucherViewFields((VWViews)((Object[])input.Params)[1], (Int32)((Object[])input.Params)[2], strSessionId) });

                    case TransMethods.SaveVoucherReport:
                        // SaveVoucherReport takes a VoucherReport array and a boxed Int32 and
                        // returns a string.
                        string saveVouRpt = SaveVoucherReport((VoucherReport[])((Object[])input.Params)[1], (Int32)((Object[])input.Params)[2], strSessionId);
                        return Compression.Convert(new Output { ReturnData = saveVouRpt });

                    case TransMethods.LoadVoucherReport:
                        // One boxed Int32 is read.
                        VoucherReport[] getVouRpt = LoadVoucherReport((Int32)((Object[])input.Params)[1], strSessionId);
                        return Compression.Convert(new Output { ReturnData = getVouRpt });

                    case TransMethods.DeleteVoucherField:
                        // Index 2 must be a boxed Byte; a boxed Int32 holding the same value
                        // fails.
                        string xstrMessage = DeleteVoucherField((VWVoucherFields)((Object[])input.Params)[1], (Byte)((Object[])input.Params)[2], strSessionId);
                        return Compression.Convert(new Output { ReturnData = xstrMessage });

                    case TransMethods.DeleteLayoutVoucherFields:
                        // DeleteLayoutVoucherFields takes a boxed Int32 and a Boolean and returns
                        // a bool.
                        bool layoutStatus = DeleteLayoutVoucherFields((Int32)((Object[])input.Params)[1], (Boolean)((Object[])input.Params)[2], strSessionId);
                        return Compression.Convert(new Output { ReturnData = layoutStatus });


                    case TransMethods.DeleteScreenVoucherFields:
                        // The same layout as DeleteLayoutVoucherFields, but the result here is a
                        // string.
                        string deleteStatus = DeleteScreenVoucherFields((Int32)((Object[])input.Params)[1], (Boolean)((Object[])input.Params)[2], strSessionId);
                        return Compression.Convert(new Output { ReturnData = deleteStatus });


                    case TransMethods.GESTCreateVoucher:
                    case TransMethods.CreateNewVoucher:
                        // Both codes create the voucher from a VWVoucherTree at index 1.
                        string strSatus = CreateNewVoucher((VWVoucherTree)((Object[])input.Params)[1], strSessionId);
                        return Compression.Convert(new Output { ReturnData = strSatus });

                    case TransMethods.DeleteVoucherSettings:
                        // DeleteVoucherSettings takes a VWVoucherSettings object.
                        string strRstatus = DeleteVoucherSettings((VWVoucherSettings)((Object[])input.Params)[1], strSessionId);
                        return Compression.Convert(new Output { ReturnData = strRstatus });

                    case TransMethods.DeleteVoucherView:
                        // DeleteVoucherView takes one boxed Int32.
                        bool strVstatus = DeleteVoucherView((Int32)((Object[])input.Params)[1], strSessionId);
                        return Compression.Convert(new Output { ReturnData = strVstatus });

                    case TransMethods.DeleteVoucherTrigger:
                        // DeleteVoucherTrigger takes one boxed Int32.
                        bool strRVstatus = DeleteVoucherTrigger((Int32)((Object[])input.Params)[1], strSessionId);
                        return Compression.Convert(new Output { ReturnData = strRVstatus });

                    case TransMethods.LoadGeneralSettings:
                        // LoadGeneralSettings takes one boxed Int32.
                        GeneralVoucherSettings objGeneral = LoadGeneralSettings((Int32)((Object[])input.Params)[1], strSessionId);
                        return Compression.Convert(new Output { ReturnData = objGeneral });

                    // 028's unadjusted-cheque windows ask the fields of the payment/receipt types
                    // (GetMapListForPrinting: voucher type, language)
                    case TransMethods.GetMapListForPrinting:
                    // the voucher entry's, quotation analysis', copy document's, hire purchase's, PDC grid's and day end's names of the same (voucher type, language)
                    case TransMethods.get_TranFields:
                    case TransMethods.eGetFieldList:
                    case TransMethods.GetVoucherFieldsByVoucherTypeByLang:
                    case TransMethods.GetVoucherFieldsDataForAllLayout:
                    case TransMethods.GetVoucherFieldsByVoucherType:
                    case TransMethods.FetchVouchrFieldsByVouchertype:
                    case TransMethods.GetDocFields:
                        var tempIntScreenIdFields = 0;
                        // Index 3 is read only when the array has exactly 4 elements. With 5 or
                        // more it is ignored and 0 is used. Index 2 falls back to 0 when the array
                        // has fewer than 3 elements.
                        if (((Object[])input.Params).Length == 4)
                        {
                            tempIntScreenIdFields = (int)((Object[])input.Params)[3];
                        }
                        // Example: { GetDocFields, 12, 3, 7 } calls GetDocFields(12, 7, 3); {
                        // GetDocFields, 12, 3 } calls (12, 0, 3); { GetDocFields, 12 } calls (12,
                        // 0, 0). This differs from the GetVoucherFields fallback, which uses index
                        // 2 as the screen id.
                        VWVoucherFields[] objDocFields = GetDocFields((Int32)((Object[])input.Params)[1], tempIntScreenIdFields, ((Object[])input.Params).Length < 3 ? 0 : (Int32)((Object[])input.Params)[2], strSessionId);
                        return Compression.Convert(new Output { ReturnData = objDocFields });
                    case TransMethods.GetDocFieldsForFilter:
                        // GetDocFieldsForFilter follows the same index rules as GetDocFields, with
                        // index 3 read only for exactly four elements.
                        var tempIntScreenIdFilterFields = 0;
                        if (((Object[])input.Params).Length == 4)
                        {
                            tempIntScreenIdFilterFields = (int)((Object[])input.Params)[3];
                        }
                        VWVoucherFields[] objFilterDocFields = GetDocFieldsForFilter((Int32)((Object[])input.Params)[1], tempIntScreenIdFilterFields, ((Object[])input.Params).Length < 3 ? 0 : (Int32)((Object[])input.Params)[2], strSessionId);
                        return Compression.Convert(new Output { ReturnData = objFilterDocFields });

                    case TransMethods.GetDocFieldsForHome:
                        var tempIntScreenIdHome = 0;
                        if (((Object[])input.Params).Length == 4)
                        {
                            tempIntScreenIdHome = (int)((Object[])input.Params)[3];
                        }
                        // Unlike GetDocFields and GetDocFieldsForFilter, index 2 has no fallback
                        // here, so the array needs at least 3 elements.
                        VWVoucherFields[] objHomeDocFields = GetDocFieldsForHome((Int32)((Object[])input.Params)[1], tempIntScreenIdHome, (Int32)((Object[])input.Params)[2], strSessionId);
                        return Compression.Convert(new Output { ReturnData = objHomeDocFields });

                    // the voucher entry's name of the same (voucher type, view)
                    case TransMethods.get_TransVouchView:
                    case TransMethods.GetViewFields:
                        // Both codes send two boxed Int32 values.
                        VWViewData objveDocNameValues = GetViewFields((Int32)((Object[])input.Params)[1], (Int32)((Object[])input.Params)[2], strSessionId);
                        return Compression.Convert(new Output { ReturnData = objveDocNameValues });

                    // 028's voucher views window (voucher type, user)
                    case TransMethods.GetVouchersView:
                    case TransMethods.GetViewsForUser:
                        // Both codes send two boxed Int32 values.
                        IdNamePair[] objViews = GetViewsForUser((Int32)((Object[])input.Params)[1],
                                                                 (Int32)((Object[])input.Params)[2], strSessionId);
                        return Compression.Convert(new Output { ReturnData = objViews });

                    case TransMethods.DeleteViewMasterField:
                        // DeleteViewMasterField takes an IdNamePair array.
                        string strDMasterField = DeleteViewMasterField((IdNamePair[])((Object[])input.Params)[1], strSessionId);
                        return Compression.Convert(new Output { ReturnData = strDMasterField });

                    case TransMethods.LoadExtraFields:
                        // LoadExtraFields takes a boxed Int32 and two Booleans.
                        IdNamePair[] arrExtraFields = LoadExtraFields((Int32)((Object[])input.Params)[1],
                                                                        (Boolean)((Object[])input.Params)[2],
                                                                        (Boolean)((Object[])input.Params)[3], strSessionId);
                        return Compression.Convert(new Output { ReturnData = arrExtraFields });

                    case TransMethods.LoadDocumentMasters:
                        // LoadDocumentMasters takes one boxed int.
                        VWDocument objVWDocument = LoadDocumentMasters((int)((Object[])input.Params)[1], strSessionId);
                        return Compression.Convert(new Output { ReturnData = objVWDocument });

                    case TransMethods.ExportVoucherWizard:
                        // ExportVoucherWizard takes a boxed int and a string.
                        string strExportVouWiz = ExportVoucherWizard((int)((Object[])input.Params)[1],
                                                                     (string)((Object[])input.Params)[2],
                                                                     strSessionId);

                        return Compression.Convert(new Output { ReturnData = strExportVouWiz });

                    case TransMethods.ImportVoucherWizard:
                        // Only index 2 is read; index 1 is left untouched.
                        string strImportWiz = ImportVoucherWizard((String)((Object[])input.Params)[2],
                                                                                        strSessionId);
                        return Compression.Convert(new Output { ReturnData = strImportWiz });

                    case TransMethods.LoadMaster:
                        // LoadMaster reads nothing after the code.
                        IdNamePair[] objMasteres = LoadMaster(strSessionId);
                        return Compression.Convert(new Output { ReturnData = objMasteres });

                    case TransMethods.GetRecentItems:

                        // GetRecentItems takes one boxed int.
                        RecentItem[] objRecentItems = GetRecentItems((int)((Object[])input.Params)[1], strSessionId);
                        return Compression.Convert(new Output { ReturnData = objRecentItems });

                    case TransMethods.SaveCalendar:
                        // SaveCalendar takes a CalendarMaster.
                        string strCalendarSaveResult = SaveCalendar((CalendarMaster)((Object[])input.Params)[1], strSessionId);
                        return Compression.Convert(new Output { ReturnData = strCalendarSaveResult });

                    case TransMethods.LoadCalendarInfomation:
                        // LoadCalendarInfomation reads nothing after the code.
                        IdNamePair[] dtCalendar = LoadCalendarInfomation(strSessionId);
                        return Compression.Convert(new Output { ReturnData = dtCalendar });

                    case TransMethods.LoadCalendar:
                        // One boxed Int32 is read.
                        CalendarMaster calender = LoadCalendar((Int32)((Object[])input.Params)[1], strSessionId);
                        return Compression.Convert(new Output { ReturnData = calender });

                    case TransMethods.DeleteCalendar:
                        // One boxed Int32 is read.
                        bool DeleteCalendarStatus = DeleteCalendar((Int32)((Object[])input.Params)[1], strSessionId);
                        return Compression.Convert(new Output { ReturnData = DeleteCalendarStatus });

                    case TransMethods.GetHolidayList:
                        // GetHolidayList takes three boxed ints and a bool.
                        ListofHolidays[] arrHolidays = GetHolidayList((int)((Object[])input.Params)[1], (int)((Object[])input.Params)[2],
                            (int)((Object[])input.Params)[3], (bool)((Object[])input.Params)[4], strSessionId);
                        return Compression.Convert(new Output { ReturnData = arrHolidays });

                    // 028's voucher import asks the names of the file's voucher types
                    // (GetDistinctVouchers; its trailing session id is not read)
                    case TransMethods.GetDistinctVouchers:
                    case TransMethods.GetVoucherName:
                        // Both codes pass a string array at index 1.
                        IdNamePair[] vouName = GetVoucherName((string[])((Object[])input.Params)[1], strSessionId);
                        return Compression.Convert(new Output { ReturnData = vouName });

                    case TransMethods.SaveTDSWizard:
                        // SaveTDSWizard takes one boxed Int32, as SaveGSTWizard and SaveMRPWizard
                        // below do.
                        return Compression.Convert(new Output { ReturnData = SaveTDSWizard((Int32)((Object[])input.Params)[1], strSessionId) });

                    case TransMethods.SaveGSTWizard:
                        return Compression.Convert(new Output { ReturnData = SaveGSTWizard((Int32)((Object[])input.Params)[1], strSessionId) });

                    case TransMethods.SaveEInvoiceWizard:
                        // SaveEInvoiceWizard reads nothing from the request.
                        return Compression.Convert(new Output { ReturnData = SaveEInvoiceWizard( strSessionId) });

                    case TransMethods.VATPreloadValue:
                        // VATPreloadValue takes a boxed int and a bool; GetFormulaFields below
                        // uses the same layout.
                        return Compression.Convert(new Output { ReturnData = VATPreloadValue((int)((Object[])input.Params)[1], (bool)((Object[])input.Params)[2], strSessionId) });

                    case TransMethods.GetFormulaFields:
                        return Compression.Convert(new Output { ReturnData = GetFormulaFields((int)((Object[])input.Params)[1], (bool)((Object[])input.Params)[2], strSessionId) });

                    case TransMethods.SaveVATWizard:
                        // SaveVATWizard takes a boxed Int32 and a VATFields array.
                        return Compression.Convert(new Output { ReturnData = SaveVATWizard((Int32)((Object[])input.Params)[1], (VATFields[])((Object[])input.Params)[2], strSessionId) });

                    case TransMethods.SaveSettingsWizard:
                        // SaveSettingsWizard takes a boxed Int32 and a bool.
                        return Compression.Convert(new Output { ReturnData = SaveSettingsWizard((Int32)((Object[])input.Params)[1], (bool)((Object[])input.Params)[2], strSessionId) });

                    case TransMethods.SaveMRPWizard:
                        return Compression.Convert(new Output { ReturnData = SaveMRPWizard((Int32)((Object[])input.Params)[1], strSessionId) });

                    // 028's skid definition saves its last number (UpdateSkidLabelLastNumber:
                    // count, quantity, skid, prefix)
                    case TransMethods.UpdateSkidLabelLastNumber:
                    case TransMethods.SaveSkidDefinition:
                        // Both codes send three boxed Int32 values and a string, in the order the
                        // call takes them.
                        return Compression.Convert(new Output { ReturnData = SaveSkidDefinition((Int32)((Object[])input.Params)[1], (Int32)((Object[])input.Params)[2], (Int32)((Object[])input.Params)[3]
                            , (string)((Object[])input.Params)[4], strSessionId) });

                    // 028's skid definition
                    case TransMethods.GetSkidPrefixAndMaxCount:
                    case TransMethods.LoadSkidNumber:
                        // Convert.ToBoolean maps a null at index 1 to false instead of throwing.
                        return Compression.Convert(new Output
                        {
                            ReturnData = LoadSkidNumber(strSessionId, Convert.ToBoolean(((Object[])input.Params)[1]))
                        });

                    // 028's carton RFID generator: GetCartonPrefix, CreateCarton
                    case TransMethods.GetCartonPrefix:
                    case TransMethods.LoadCartonRFIDPrefix:
                        // Convert.ToInt32 turns a null at index 1 into 0 and accepts other numeric
                        // types.
                        return Compression.Convert(new Output
                        {
                            ReturnData = LoadCartonRFIDPrefix(Convert.ToInt32(((Object[])input.Params)[1]), strSessionId)
                        });

                    // Convert.ToString turns a null at index 2 into an empty string.
                    case TransMethods.CreateCarton:
                    case TransMethods.SaveCartonRFID:
                        return Compression.Convert(new Output
                        {
                            ReturnData = SaveCartonRFID(Convert.ToInt32(((Object[])input.Params)[1]), Convert.ToString(((Object[])input.Params)[2]), strSessionId)
                        });

                    // 028's voucher layout asks the letter-of-credit rows as GetLCTerms
                    case TransMethods.GetLCTerms:
                    case TransMethods.GetLCDetails:
                        // Convert.ToString turns a null at index 1 into an empty string.
                        return Compression.Convert(new Output
                        {
                            ReturnData = GetLCDetails(Convert.ToString(((Object[])input.Params)[1]), strSessionId)
                        });

                    // 028's voucher print asks the voucher's payment term (GetPayterms)
                    case TransMethods.GetPayterms:
                    case TransMethods.GetPaymentTermDetails:
                        // Convert.ToInt32 accepts any convertible value at index 1 and maps null
                        // to 0.
                        return Compression.Convert(new Output
                        {
                            ReturnData = GetPaymentTermDetails(Convert.ToInt32(((object[])input.Params)[1]), strSessionId)
                        });

                    case TransMethods.CheckLinkExists:
                        // Both indices go through Convert.ToInt32, so nulls become 0.
                        return Compression.Convert(new Output
                        {
                            ReturnData = CheckLinkExists(Convert.ToInt32(((object[])input.Params)[1]), Convert.ToInt32(((object[])input.Params)[2]), strSessionId)
                        });

                    case TransMethods.GetVoucherLinkId:
                        // As in CheckLinkExists, both values are converted and nulls become 0.
                        return Compression.Convert(new Output
                        {
                            ReturnData = GetVoucherLinkId(Convert.ToInt32(((object[])input.Params)[1]), Convert.ToInt32(((object[])input.Params)[2]), strSessionId)
                        });

                    case TransMethods.SaveCurrentRateMaster:
                    case TransMethods.SaveCurrentRateDetails:
                        // Both codes save one CurrentRate object.
                        return Compression.Convert(new Output { ReturnData = SaveCurrentRateDetails((CurrentRate)((Object[])input.Params)[1], strSessionId) });

                    case TransMethods.ImportCurRate:
                    case TransMethods.SaveAllProductRateDetails:
                        // Both codes save a CurrentRate array.
                        return Compression.Convert(new Output { ReturnData = SaveAllProductRateDetails((CurrentRate[])((Object[])input.Params)[1], strSessionId) });

                    case TransMethods.LoadLinksData:
                        // LoadLinksData takes a DataLinkInput.
                        return Compression.Convert(new Output { ReturnData = LoadLinksData((DataLinkInput)((Object[])input.Params)[1], strSessionId) });

                    // 028's current rate window: GetCurrentRateMaster, SaveCurrentRateMaster,
                    // EditCurrentRateMaster, ImportCurRate
                    case TransMethods.GetCurrentRateMaster:
                    case TransMethods.GetCurrentRateDetails:
                        // Both codes read one boxed Int32.
                        return Compression.Convert(new Output { ReturnData = GetCurrentRateDetails((Int32)((Object[])input.Params)[1], strSessionId) });

                    case TransMethods.EditCurrentRateMaster:
                    case TransMethods.EditCurrentRateDetails:
                        // Both codes send a CurrentRate and a boxed Int32.
                        return Compression.Convert(new Output { ReturnData = EditCurrentRateDetails((CurrentRate)((Object[])input.Params)[1], (Int32)((Object[])input.Params)[2], strSessionId) });

                    case TransMethods.GetDocumentViewFieldData:
                        // GetDocumentViewFieldData takes an IdNamePair array.
                        return Compression.Convert(new Output { ReturnData = GetDocumentViewFieldData((IdNamePair[])((Object[])input.Params)[1], strSessionId) });

                    // 028's voucher layout asks the masters' attachment fields (GetAttachmentField)
                    case TransMethods.GetAttachmentField:
                    case TransMethods.GetMasterImageFields:
                        // Both codes pass an int array.
                        return Compression.Convert(new Output { ReturnData = GetMasterImageFields((int[])((Object[])input.Params)[1], strSessionId) });

                    // 028's current rate window deletes a row (DeleteCurrentRateMaster: its
                    // effective date, the product)
                    case TransMethods.DeleteCurrentRateMaster:
                    case TransMethods.DeleteCurrentRateDetails:
                        // Both codes send two boxed Int32 values.
                        return Compression.Convert(new Output { ReturnData = DeleteCurrentRateDetails((Int32)((Object[])input.Params)[1], (Int32)((Object[])input.Params)[2], strSessionId) });

                    case TransMethods.SAVE_EDITEMPLATEDATA:
                    case TransMethods.SaveEDIData:
                        // Both codes save an EDIData object.
                        return Compression.Convert(new Output { ReturnData = SaveEDIData((EDIData)((Object[])input.Params)[1], strSessionId) });

                    case TransMethods.DELETE_EDITEMPLATEDATA:
                    case TransMethods.DeleteEDIData:
                        // Both codes delete by one boxed Int32.
                        return Compression.Convert(new Output { ReturnData = DeleteEDIData((Int32)((Object[])input.Params)[1], strSessionId) });

                    case TransMethods.LaodEDIVoucherHeaders:
                        // LaodEDIVoucherHeaders takes three boxed Int32 values.
                        return Compression.Convert(new Output 
                        { ReturnData = LaodEDIVoucherHeaders((Int32)((Object[])input.Params)[1], (Int32)((Object[])input.Params)[2], (Int32)((Object[])input.Params)[3], strSessionId) });

                    // 028's EDI window: GET_EDITEMPLATES, GET_EDITEMPLATEDATA, SAVE_EDITEMPLATEDATA, DELETE_EDITEMPLATEDATA
                    case TransMethods.GET_EDITEMPLATES:
                    case TransMethods.LoadEDITemplates:
                        // No request arguments are read.
                        return Compression.Convert(new Output { ReturnData = LoadEDITemplates(strSessionId) });

                    case TransMethods.GET_EDITEMPLATEDATA:
                    case TransMethods.LoadEDIData:
                        // One boxed Int32 is read.
                        return Compression.Convert(new Output { ReturnData = LoadEDIData((Int32)((Object[])input.Params)[1], strSessionId) });

                    case TransMethods.LoadInventoryVouchers:

                        // Nothing after the code is read.
                        return Compression.Convert(new Output { ReturnData = LoadInventoryVouchers(strSessionId) });

                    case TransMethods.UpdateInventoryVouchers:

                        // Two IdNamePair arrays are read.
                        return Compression.Convert(new Output { ReturnData = UpdateInventoryVouchers((IdNamePair[])((Object[])input.Params)[1], (IdNamePair[])((Object[])input.Params)[2], strSessionId) });

                    case TransMethods.UpdateFinancialAccount:
                        // UpdateFinancialAccount takes four arrays: CurrencyPrefData,
                        // ArapPrefDate, IdNamePair and PostingPrefData.
                        return Compression.Convert(new Output { ReturnData = UpdateFinancialAccount((CurrencyPrefData[])((Object[])input.Params)[1], (ArapPrefDate[])((Object[])input.Params)[2], (IdNamePair[])((Object[])input.Params)[3], (PostingPrefData[])((Object[])input.Params)[4], strSessionId) });

                    case TransMethods.LoadFinancialDocument:
                        // The LoadFinancial cases and LoadInventoryStock each read one boxed int.
                        return Compression.Convert(new Output { ReturnData = LoadFinancialDocument((int)((Object[])input.Params)[1], strSessionId) });

                    case TransMethods.LoadFinancialCurrency:
                        return Compression.Convert(new Output { ReturnData = LoadFinancialCurrency((int)((Object[])input.Params)[1], strSessionId) });

                    case TransMethods.LoadFinancialARAP:
                        return Compression.Convert(new Output { ReturnData = LoadFinancialARAP((int)((Object[])input.Params)[1], strSessionId) });

                    case TransMethods.LoadFinancialPosting:
                        return Compression.Convert(new Output { ReturnData = LoadFinancialPosting((int)((Object[])input.Params)[1], strSessionId) });

                    case TransMethods.LoadInventoryStock:
                        return Compression.Convert(new Output { ReturnData = LoadInventoryStock((int)((Object[])input.Params)[1], strSessionId) });

                    case TransMethods.LoadIfImported:
                        // This and the following check cases read nothing after the code and
                        // depend only on the session.
                        return Compression.Convert(new Output { ReturnData = LoadIfImported(strSessionId) });

                    case TransMethods.CheckBatchProductCount:
                        return Compression.Convert(new Output { ReturnData = CheckBatchProductCount(strSessionId) });

                    case TransMethods.CheckRMAProductCount:
                        return Compression.Convert(new Output { ReturnData = CheckRMAProductCount(strSessionId) });

                    case TransMethods.CheckBinValue:
                        return Compression.Convert(new Output { ReturnData = CheckBinValue(strSessionId) });

                    case TransMethods.CheckReservedStock:
                        return Compression.Convert(new Output { ReturnData = CheckReservedStock(strSessionId) });

                    case TransMethods.ValidationBatchRMA:
                        return Compression.Convert(new Output { ReturnData = ValidationBatchRMA(strSessionId) });

                    case TransMethods.LoadDefCurrencyData:
                        return Compression.Convert(new Output { ReturnData = LoadDefCurrencyData(strSessionId) });

                    case TransMethods.IsPreferencesCheck:
                        return Compression.Convert(new Output { ReturnData = IsPreferencesCheck(strSessionId) });

                    case TransMethods.RaiseAutoIndent:
                        Output raiseAutoIndent = new Output();
                        // The user id comes from the session login, not from the request.
                        int intUserId = GetLoginId(strSessionId);
                        raiseAutoIndent.ReturnData = RaiseAutoIndent(intUserId, strSessionId);
                        return Compression.Convert(raiseAutoIndent);

                    case TransMethods.UpdateAutoIndent:
                        Output updAutoIndent = new Output();
                        // The user id comes from the session login, not from the request.
                        int intUserIds = GetLoginId(strSessionId);
                        updAutoIndent.ReturnData = UpdateAutoIndent(intUserIds, strSessionId);
                        return Compression.Convert(updAutoIndent);

                    // 028's last batch of the voucher type and warehouse (GetNextBatchNo)
                    case TransMethods.GetNextBatchNo:
                    case TransMethods.GetLastBatchUsed:
                        // Both codes send two boxed ints.
                        return Compression.Convert(new Output { ReturnData = GetLastBatchUsed((int)((Object[])input.Params)[1], (int)((Object[])input.Params)[2], strSessionId) });
                    // 028's stock reservation popup (GetReservationEntry) and reservation after an
                    // authorization difference (ReservStock) send these same parameters
                    case TransMethods.GetReservationEntry:
                    case TransMethods.ReservStock:
                    case TransMethods.GetReservationDetails:
                        int resStatus = 0;
                        // Index 4 is a nullable bool, so the client may send null there.
                        string strResMessage = "";
                        // ReturnData is assigned before Message and Status in the initializer, so
                        // those two read the values GetReservationDetails wrote by ref. A null at
                        // index 4 arrives as a null bool?, while a null at index 5 throws.
                        return Compression.Convert(new Output()
                        {
                            ReturnData = GetReservationDetails((Reservations[])((Object[])input.Params)[1],
                                (ResPrefVWSettings)((Object[])input.Params)[2],
                                (int)((Object[])input.Params)[3],
                                (bool?)((Object[])input.Params)[4],
                                (bool)((Object[])input.Params)[5],
                                (int)((Object[])input.Params)[6],
                                (int)((Object[])input.Params)[7],
                                (ResCallType)((Object[])input.Params)[8],
                                ref resStatus, ref strResMessage, strSessionId)
                                ,
                            Message = strResMessage,
                            Status = resStatus
                        });
                    // 028's reservation asks a row's reserve type with its lines (GetReservationType)
                    case TransMethods.GetReservationType:
                    case TransMethods.GetProductDetailsForReserveStock:
                        int stockReservationStatus = 0;
                        string stockReservationMessage = "";
                        // Initializer order again lets Message and Status see the by-ref values
                        // written during the call.
                        return Compression.Convert(new Output()
                        {
                            ReturnData = GetProductDetailsForReserveStock((Reservations[])((Object[])input.Params)[1],
                                ref stockReservationStatus, ref stockReservationMessage, strSessionId)
                            ,
                            Message = stockReservationMessage,
                            Status = stockReservationStatus
                        });
                    // 028's reservation delete popup (DeleteReservationDate: the date)
                    case TransMethods.DeleteReservationDate:
                    case TransMethods.DeleteReservationWithDate:
                        int deleteReservationStatus = 0;
                        string deleteMessage = "";
                        // Index 1 is a boxed int; the status and message come back by ref.
                        return Compression.Convert(new Output()
                        {
                            ReturnData = DeleteReservationWithDate((int)((Object[])input.Params)[1], ref deleteReservationStatus, ref deleteMessage, strSessionId)
                            ,
                            Message = deleteMessage,
                            Status = deleteReservationStatus
                        });


                    case TransMethods.GetStockAllocation:
                        int resErrorStatus = 0;
                        string strErrorMessage = "";
                        // GetStockAllocation takes a StockAllocation and a boxed int; its by-ref
                        // status and message fill Status and Message.
                        return Compression.Convert(new Output()
                        {
                            ReturnData = GetStockAllocation((StockAllocation)((Object[])input.Params)[1],
                                                                            (int)((Object[])input.Params)[2],
                                                                            ref resErrorStatus, ref strErrorMessage, strSessionId)
                                ,
                            Message = strErrorMessage,
                            Status = resErrorStatus
                        });

                    case TransMethods.GetInwardResDetails:
                        int resInwardStatus = 0;
                        string strInwResMessage = "";
                        // Index 3 is a nullable bool, so null is accepted there, while index 4 is
                        // a plain bool that must not be null.
                        return Compression.Convert(new Output()
                        {
                            ReturnData = GetInwardResDetails((Reservations[])((Object[])input.Params)[1],
                                (int)((Object[])input.Params)[2],
                                (bool?)((Object[])input.Params)[3],
                                (bool)((Object[])input.Params)[4],
                                (int)((Object[])input.Params)[5],
                                ref resInwardStatus, ref strInwResMessage, strSessionId)
                                ,
                            Message = strInwResMessage,
                            Status = resInwardStatus
                        });
                    // 028's inward reservation window asks its lines' inward stock as
                    // GetReservationDetails_117, with its reservation settings at index 2, which the
                    // inward details do not read
                    case TransMethods.GetReservationDetails_117:
                        int resInward117Status = 0;
                        string strInwRes117Message = "";
                        // Indices 3 to 6 here carry what the GetInwardResDetails case reads from
                        // indices 2 to 5.
                        return Compression.Convert(new Output()
                        {
                            ReturnData = GetInwardResDetails((Reservations[])((Object[])input.Params)[1], (int)((Object[])input.Params)[3], (bool?)((Object[])input.Params)[4],
                                (bool)((Object[])input.Params)[5], (int)((Object[])input.Params)[6], ref resInward117Status, ref strInwRes117Message, strSessionId),
                            Message = strInwRes117Message,
                            Status = resInward117Status
                        });
                    // 028's inward reservation cancels its lines as CancelReservations_112
                    case TransMethods.CancelReservations_112:
                    case TransMethods.CancelReservation:
                        int intStatus = 0;
                        string strCancelMessage = "";
                        // Both codes send an Int64 array; an Int32 array fails the cast.
                        return Compression.Convert(new Output()
                        {
                            ReturnData = CancelReservation((Int64[])((Object[])input.Params)[1],
                                ref intStatus,
                                ref strCancelMessage, strSessionId)
                                ,
                            Message = strCancelMessage,
                            Status = intStatus
                        });
                    case TransMethods.PreFetchData:
                        // Index 1 must be a List of IdNamePair; an IdNamePair array does not pass
                        // this cast.
                        return Compression.Convert(new Output()
                        {
                            ReturnData = PreFetchData((List<IdNamePair>)((Object[])input.Params)[1],
                                    (int)((Object[])input.Params)[2], strSessionId)
                        });
                    // Only index 1 is read.
                    case TransMethods.GetReservedStock:
                        int stockStatus = 0;
                        string stockMessage = "";
                        return Compression.Convert(new Output()
                        {
                            ReturnData = GetReservedStock((int)((Object[])input.Params)[1], strSessionId),
                            Message = stockMessage,
                            Status = stockStatus
                        });

                    // 028's maximum release of a link row (GetMaxQty: the base transaction, the
                    // link)
                    case TransMethods.GetMaxQty:
                    case TransMethods.GetReservedQtyRemaining:
                        // Index 1 must be a boxed long and index 2 a boxed int.
                        return Compression.Convert(new Output()
                        {
                            ReturnData = GetReservedQtyRemaining((long)((Object[])input.Params)[1], (int)((Object[])input.Params)[2], strSessionId)
                        });

                    case TransMethods.LoadLinkedVouchers:
                        // One boxed Int32 is read.
                        IdNamePair[] linkedVouchers = LoadLinkedVouchers((Int32)((Object[])input.Params)[1], strSessionId);
                        return Compression.Convert(new Output { ReturnData = linkedVouchers });


                    case TransMethods.ExportVoucherWizardData:
                    // 004's template company asks it under this name with no closing flag, through the masters service.
                    case TransMethods.GetExportData:
                        // The && short-circuits, so with two elements index 2 is never read and
                        // false is passed; a null at index 2 also gives false through Convert.
                        ExportVoucherWizard exportVoucher = ExportVoucherWizardData((ExportVoucherSettings[])((Object[])input.Params)[1], strSessionId, ((Object[])input.Params).Length > 2 && Convert.ToBoolean(((Object[])input.Params)[2]));
                        return Compression.Convert(new Output { ReturnData = exportVoucher });

                    case TransMethods.ImportVoucherWizardData:
                        bool isSavedVoucher = false;
                        // Only array lengths 2 and 4 are handled. Any other length returns false
                        // without calling ImportVoucherWizardData. A 2-element array passes 0 for
                        // both trailing arguments.
                        if (((Object[])input.Params).Length == 2)
                        {
                            isSavedVoucher = false;
                            // The two-element form passes 0 and 0.
                            isSavedVoucher = ImportVoucherWizardData((ExportVoucherWizard)((Object[])input.Params)[1], strSessionId, 0, 0);
                        }
                        else if (((Object[])input.Params).Length == 4)
                        {
                            isSavedVoucher = false;
                            // The four-element form passes indices 2 and 3, which must be boxed
                            // Int32 values.
                            isSavedVoucher = ImportVoucherWizardData((ExportVoucherWizard)((Object[])input.Params)[1], strSessionId, (Int32)((Object[])input.Params)[2], (Int32)((Object[])input.Params)[3]);
                        }
                        return Compression.Convert(new Output { ReturnData = isSavedVoucher });

                    // 028's voucher entry (VoucherAuthorize, RejectAuthorize, StopAuthorization) and
                    // line-wise authorisation (Authorize, Disapprove, StopApprove)
                    case TransMethods.VoucherAuthorize:
                    case TransMethods.Authorize:
                    case TransMethods.AuthorizeVoucher:
                        // Three codes share AuthorizeVoucher with the transaction at index 1 and
                        // an AuthData array at index 2.
                        IdNamePair[] transAuthorize = AuthorizeVoucher((Transactions.DataStructs.Transaction)((Object[])input.Params)[1],
                                                         (AuthData[])((Object[])input.Params)[2], strSessionId);
                        return Compression.Convert(new Output { ReturnData = transAuthorize });

                    case TransMethods.RejectAuthorize:
                    case TransMethods.Disapprove:
                    case TransMethods.RejectVoucher:
                        // Rejection uses the same layout and returns an empty Output.
                        RejectVoucher((Transactions.DataStructs.Transaction)((Object[])input.Params)[1], (AuthData[])((Object[])input.Params)[2],
                                     strSessionId);
                        return Compression.Convert(new Output());

                    case TransMethods.StopAuthorization:
                    case TransMethods.StopApprove:
                    case TransMethods.StopVoucher:
                        // Stopping uses the same layout and also returns an empty Output.
                        StopVoucher((Transactions.DataStructs.Transaction)((Object[])input.Params)[1],
                                     (AuthData[])((Object[])input.Params)[2], strSessionId);
                        return Compression.Convert(new Output());

                    // the voucher entry's name of the same (voucher type)
                    case TransMethods.get_TransVouchTriggersByVoucher:
                    case TransMethods.LoadVoucherTriggers:
                        // Both codes read one boxed Int32.
                        VWVoucherTriggers[] arVoucher = LoadVoucherTriggers((Int32)((Object[])input.Params)[1], strSessionId);
                        return Compression.Convert(new Output
                        {
                            ReturnData = arVoucher
                        });

                    // 028's GlobalPref.GetMasterValue/GetMasterCode ask a master's name and code in
                    // this form (GetMasterValue: master id, master type, language)
                    case TransMethods.GetMasterValue:
                    case TransMethods.GetFieldName:
                        // Convert.ToInt64 lets index 1 arrive as either a boxed int or a boxed
                        // long.
                        var strFielsId = GetFieldName(Convert.ToInt64(((Object[])input.Params)[1]), (int)((Object[])input.Params)[2], (int)((Object[])input.Params)[3], strSessionId);
                        return Compression.Convert(new Output { ReturnData = strFielsId });

                    // 028's current rate import asks the products of the sheet's names or codes
                    // (GetProductIdFromExcel)
                    case TransMethods.GetProductIdFromExcel:
                    case TransMethods.GetMasterId:
                        // Both codes send a string array, a boxed int and two Booleans.
                        var FieldToMasterMaps = GetMasterId((string[])((Object[])input.Params)[1], (int)((Object[])input.Params)[2], (Boolean)((Object[])input.Params)[3], (Boolean)((Object[])input.Params)[4], strSessionId);
                        return Compression.Convert(new Output { ReturnData = FieldToMasterMaps });

                    case TransMethods.GetCurrencyId:
                        // GetCurrencyId takes a string array.
                        IdNamePair[] currencyIdNamePairs = GetCurrencyId((string[])((Object[])input.Params)[1], strSessionId);
                        return Compression.Convert(new Output { ReturnData = currencyIdNamePairs });

                    case TransMethods.GetSelectedMasterId:
                        // GetSelectedMasterId takes a string array, two boxed Int32 values and a
                        // Boolean.
                        IdNamePair[] objIdNamePair = GetSelectedMasterId((string[])((Object[])input.Params)[1], (Int32)((Object[])input.Params)[2], (Int32)((Object[])input.Params)[3], (Boolean)((Object[])input.Params)[4], strSessionId);
                        return Compression.Convert(new Output { ReturnData = objIdNamePair });

                    case TransMethods.GetAccountType:
                        // GetAccountType reads one boxed Int32.
                        var objId = GetAccountType((Int32)((Object[])input.Params)[1], strSessionId);
                        return Compression.Convert(new Output { ReturnData = objId });


                    case TransMethods.GetAccountDetails:
                        // GetAccountDetails takes three boxed Int32 values.
                        var transBody = GetAccountDetails((Int32)((Object[])input.Params)[1], (Int32)((Object[])input.Params)[2], (Int32)((Object[])input.Params)[3], strSessionId);
                        return Compression.Convert(new Output { ReturnData = transBody });

                    // 028's voucher entry picks up the invoices of a typed number
                    // (StockPickupTransByDocNo: the number, purchase)
                    case TransMethods.StockPickupTransByDocNo:
                    // and the sales invoice's of the invoice number typed (GetLedgerTransactions:
                    // the number alone, so not purchase)
                    case TransMethods.GetLedgerTransactions:
                    case TransMethods.LoadInvoicesFromReturns:
                        // The && short-circuits: { GetLedgerTransactions, "INV9" } passes false
                        // without reading index 2, while a three-element request must hold a boxed
                        // Boolean there.
                        var voucherId_s = LoadInvoicesFromReturns((string)((Object[])input.Params)[1], ((Object[])input.Params).Length > 2 && (Boolean)((Object[])input.Params)[2], strSessionId);
                        return Compression.Convert(new Output { ReturnData = voucherId_s });

                    // 028's posting details popup (GetAllNames: account ids)
                    case TransMethods.GetAllNames:
                    case TransMethods.GetAccountNames:
                        // Both codes pass an int array.
                        var accnames = GetAccountNames((int[])((Object[])input.Params)[1], strSessionId);
                        return Compression.Convert(new Output { ReturnData = accnames });

                    // 028's adjustment by bill names the customer as GetLedgerName
                    case TransMethods.GetLedgerName:
                    case TransMethods.GetCustomerName:
                        // Both codes read one boxed Int32.
                        string customerName = GetCustomerName((Int32)((Object[])input.Params)[1], strSessionId);
                        return Compression.Convert(new Output { ReturnData = customerName });

                    // 028's bill mode takes the amount left of the loaded voucher's references
                    // (GetBillAmountForVoucher)
                    case TransMethods.GetBillAmountForVoucher:
                    case TransMethods.GetRefrenceBalanceAmount:
                        // Both codes read one boxed Int32 and return a decimal.
                        decimal amount = GetRefrenceBalanceAmount((Int32)((Object[])input.Params)[1], strSessionId);
                        return Compression.Convert(new Output { ReturnData = amount });

                    // the voucher entry's name of the same (voucher type)
                    case TransMethods.get_TranInfoPanel:
                    case TransMethods.GetInfoPanelDetails:
                        // Both codes read one boxed int.
                        var objInfoPanels = GetInfoPanelDetails((int)((Object[])input.Params)[1], strSessionId);
                        return Compression.Convert(new Output { ReturnData = objInfoPanels });

                    case TransMethods.GetVariableValue:
                        // GetVariableValue takes the transaction, a VWInfoPanelVariable array and
                        // a boxed Int32.
                        var objValues = GetVariableValue(
                            (Transactions.DataStructs.Transaction)((Object[])input.Params)[1], (VWInfoPanelVariable[])((Object[])input.Params)[2],
                            (Int32)((Object[])input.Params)[3], strSessionId);
                        return Compression.Convert(new Output { ReturnData = objValues });

                    // 028's cost-of-sale lines (GetCostOfSale)
                    case TransMethods.GetCostOfSale:
                    case TransMethods.GetCOGSDetails:
                        // Index 2 is an AverageRateType and index 5 a DefaultCurrency; indices 3
                        // and 4 are boxed Int32 values.
                        var objCOGSCostItems = GetCOGSDetails(
                            (Transactions.DataStructs.Transaction)((Object[])input.Params)[1], (Focus.Common.DataStructs.AverageRateType)((Object[])input.Params)[2],
                            (Int32)((Object[])input.Params)[3], (Int32)((Object[])input.Params)[4], (Focus.Common.DataStructs.DefaultCurrency)((Object[])input.Params)[5], strSessionId);
                        return Compression.Convert(new Output { ReturnData = objCOGSCostItems });

                    #endregion Preferences

                    case TransMethods.UpdateServerSettings:
                        string strServerSettingsMessage = "";
                        // No session id is passed. The out message is not returned, and the client
                        // receives an empty Output.
                        UpdateServerSettings((ServSetting)((Object[])input.Params)[1], ref strServerSettingsMessage);
                        return Compression.Convert(new Output());

                    case TransMethods.GetFilterVoucherTypeId:
                        // The company id comes from the session and is passed in place of the
                        // session id.
                        int filterCompanyId = GetCompanyId(strSessionId);
                        // The int array at index 1 is followed by three boxed Int32 values.
                        IdNamePair[] filterVoucherTypes = GetFilterVoucherTypeId((int[])((Object[])input.Params)[1], (Int32)((Object[])input.Params)[2],
                                                                                (Int32)((Object[])input.Params)[3], (Int32)((Object[])input.Params)[4], filterCompanyId);
                        return Compression.Convert(new Output { ReturnData = filterVoucherTypes });

                    // 028's resync-missing-vouchers popup
                    case TransMethods.GetVoucherTypeForSync:
                    case TransMethods.GetSyncVoucherTypes:
                        // Both codes read nothing after the code.
                        IdNamePair syncVoucherTypes = GetSyncVoucherTypes(strSessionId);
                        return Compression.Convert(new Output { ReturnData = syncVoucherTypes });

                    // 028's COGS repost window's first date
                    case TransMethods.OldestDocDate:
                        // No request argument is read.
                        return Compression.Convert(new Output { ReturnData = GetOldestDocDate(strSessionId) });

                    // 028's resync-missing-vouchers popup
                    case TransMethods.ReSyncMissingVoucher:
                    case TransMethods.ReSyncVoucher:
                        // Both codes pass an IdNamePair array and return an empty Output.
                        ReSyncVoucher((IdNamePair[])((Object[])input.Params)[1], strSessionId);
                        return Compression.Convert(new Output());

                    case TransMethods.GetProdAccount:
                    case TransMethods.GetProductAccount:
                        // Both codes send a boxed Int32 and a ProdAccountTypes value.
                        int intProductAccount = GetProductAccount((Int32)((Object[])input.Params)[1], (ProdAccountTypes)((Object[])input.Params)[2], strSessionId);
                        return Compression.Convert(new Output { ReturnData = intProductAccount });

                    case TransMethods.GetExhaustedLinkData:
                        // Index 1 is a boxed Int64 and index 2 a boxed Int32.
                        Links exhaustedLink = GetExhaustedLinkData((Int64)((Object[])input.Params)[1], (Int32)((Object[])input.Params)[2], strSessionId);
                        return Compression.Convert(new Output { ReturnData = exhaustedLink });

                    // 028's pending link status (PendingLinksReport)
                    case TransMethods.PendingLinksReport:
                    case TransMethods.GetAllLinkData:
                        // Both codes read one boxed Int32.
                        Links[] allLinks = GetAllLinkData((Int32)((Object[])input.Params)[1], strSessionId);
                        return Compression.Convert(new Output { ReturnData = allLinks });

                    case TransMethods.UpdatePendingLinkStatus:
                        // UpdatePendingLinkStatus takes a Links array and two boxed Int32 values.
                        string strPendingLinkStatus = UpdatePendingLinkStatus((Links[])((Object[])input.Params)[1], (Int32)((Object[])input.Params)[2], (Int32)((Object[])input.Params)[3], strSessionId);
                        return Compression.Convert(new Output { ReturnData = strPendingLinkStatus });

                    case TransMethods.VoidRows:
                        // VoidRows takes a boxed Int32, a string, an Int32 array, a Boolean and a
                        // boxed Int32.
                        VoucherPostStatus voidRowsStatus = VoidRows((Int32)((Object[])input.Params)[1], (String)((Object[])input.Params)[2], (Int32[])((Object[])input.Params)[3],
                                                                    (Boolean)((Object[])input.Params)[4], (Int32)((Object[])input.Params)[5], strSessionId);
                        return Compression.Convert(new Output { ReturnData = voidRowsStatus });

                    case TransMethods.DeleteRows:
                        // DeleteRows has the VoidRows layout without the Boolean.
                        VoucherPostStatus deleteRowsStatus = DeleteRows((Int32)((Object[])input.Params)[1], (String)((Object[])input.Params)[2], (Int32[])((Object[])input.Params)[3],
                                                                        (Int32)((Object[])input.Params)[4], strSessionId);
                        return Compression.Convert(new Output { ReturnData = deleteRowsStatus });

                    case TransMethods.CancelVoucher:
                        // CancelVoucher uses the same layout as DeleteRows.
                        VoucherPostStatus cancelVoucherStatus = CancelVoucher((Int32)((Object[])input.Params)[1], (String)((Object[])input.Params)[2], (Int32[])((Object[])input.Params)[3],
                                                                              (Int32)((Object[])input.Params)[4], strSessionId);
                        return Compression.Convert(new Output { ReturnData = cancelVoucherStatus });

                    case TransMethods.AppendVoucher:
                        // AppendVoucher takes a boxed Int32, a string, a TransBody array, a
                        // FooterData array and a boxed Int32.
                        VoucherPostStatus appendVoucherStatus = AppendVoucher((Int32)((Object[])input.Params)[1], (String)((Object[])input.Params)[2], (TransBody[])((Object[])input.Params)[3],
                                                                              (FooterData[])((Object[])input.Params)[4], (Int32)((Object[])input.Params)[5], strSessionId);
                        return Compression.Convert(new Output { ReturnData = appendVoucherStatus });

                    case TransMethods.GetRemainingToIssue:
                        // Two boxed Int32 values are read.
                        TransBody[] remainingToIssue = GetRemainingToIssue((Int32)((Object[])input.Params)[1], (Int32)((Object[])input.Params)[2], strSessionId);
                        return Compression.Convert(new Output { ReturnData = remainingToIssue });

                    case TransMethods.GetBinsDisplay:
                        // GetBinsDisplay takes a BinsQuantity array and returns a string.
                        string strBinsDisplay = GetBinsDisplay((BinsQuantity[])((Object[])input.Params)[1], strSessionId);
                        return Compression.Convert(new Output { ReturnData = strBinsDisplay });

                    case TransMethods.GetWMSProductDetail:
                        // The session id is passed second and the Boolean from index 2 last.
                        WMSItemDetail wmsItemDetail = GetWMSProductDetail((Int32)((Object[])input.Params)[1], strSessionId, (Boolean)((Object[])input.Params)[2]);
                        return Compression.Convert(new Output { ReturnData = wmsItemDetail });

                    case TransMethods.GetWMSLocationDetail:
                        // The WMS location and skid cases each read one boxed Int32.
                        WMSBinDetail wmsBinDetail = GetWMSLocationDetail((Int32)((Object[])input.Params)[1], strSessionId);
                        return Compression.Convert(new Output { ReturnData = wmsBinDetail });

                    case TransMethods.GetWMSSkidDetail:
                        WMSSkidDetail wmsSkidDetail = GetWMSSkidDetail((Int32)((Object[])input.Params)[1], strSessionId);
                        return Compression.Convert(new Output { ReturnData = wmsSkidDetail });

                    case TransMethods.LoadPIO:
                        // LoadPIO takes a string.
                        PIOData pioData = LoadPIO((String)((Object[])input.Params)[1], strSessionId);
                        return Compression.Convert(new Output { ReturnData = pioData });

                    case TransMethods.DeletePIO:
                        // DeletePIO takes a string and a boxed Int32.
                        string strDeletePIO = DeletePIO((String)((Object[])input.Params)[1], (Int32)((Object[])input.Params)[2], strSessionId);
                        return Compression.Convert(new Output { ReturnData = strDeletePIO });

                    case TransMethods.DeleteProductionOrder:
                        Output objDeleteProductionOrder = new Output();
                        string strDeleteProductionOrder = string.Empty;
                        // The by-ref message starts empty and is copied to Message after the call.
                        objDeleteProductionOrder.ReturnData = DeleteProductionOrder((string[])((Object[])input.Params)[1], ref strDeleteProductionOrder, strSessionId);
                        objDeleteProductionOrder.Message = strDeleteProductionOrder;
                        return Compression.Convert(objDeleteProductionOrder);

                    case TransMethods.SavePIO:
                        // The session id sits between index 2 and the ProdPreferences from index
                        // 3.
                        string strSavePIO = SavePIO((PIOData)((Object[])input.Params)[1], (Int32)((Object[])input.Params)[2], strSessionId, (ProdPreferences)((Object[])input.Params)[3]);
                        return Compression.Convert(new Output { ReturnData = strSavePIO });

                    case TransMethods.RaisePendingPO:
                        // RaisePendingPO takes an IdNamePair array and a boxed Int32.
                        string strRaisePendingPO = RaisePendingPO((IdNamePair[])((Object[])input.Params)[1], (Int32)((Object[])input.Params)[2], strSessionId);
                        return Compression.Convert(new Output { ReturnData = strRaisePendingPO });

                    case TransMethods.PendingProductionOrder:
                        // Nothing after the code is read.
                        ProductionOrderHeader[] pendingProductionOrders = PendingProductionOrder(strSessionId);
                        return Compression.Convert(new Output { ReturnData = pendingProductionOrders });

                    case TransMethods.MakeToOrder:
                        // MakeToOrder takes a ProductionOrderBody array and a boxed Int32.
                        IdNamePair[] makeToOrder = MakeToOrder((ProductionOrderBody[])((Object[])input.Params)[1], (Int32)((Object[])input.Params)[2], strSessionId);
                        return Compression.Convert(new Output { ReturnData = makeToOrder });

                    case TransMethods.GetMenuId:
                        // GetMenuId takes a string.
                        int intMenuId = GetMenuId((String)((Object[])input.Params)[1], strSessionId);
                        return Compression.Convert(new Output { ReturnData = intMenuId });

                    case TransMethods.GetBomName:
                        // GetBomName takes one boxed Int32.
                        string strBomName = GetBomName((Int32)((Object[])input.Params)[1], strSessionId);
                        return Compression.Convert(new Output { ReturnData = strBomName });

                    case TransMethods.GetIssueDocData:
                    // 028's production voucher asks its lines for the size typed by its header
                    // field 8, the production order (BOMDetails: order, size, options, flag)
                    case TransMethods.BOMDetails:
                    case TransMethods.GetProductionOrderDataForIssue:
                        // Conversions through Convert let the client send any numeric type for the
                        // id and quantity. The list at index 3 is a direct cast.
                        ProductionReturnData issueData = GetProductionOrderDataForIssue(Convert.ToInt64(((Object[])input.Params)[1]), Convert.ToDecimal(((Object[])input.Params)[2]),
                                                                                        (List<IdNamePair>)((Object[])input.Params)[3], Convert.ToBoolean(((Object[])input.Params)[4]), strSessionId);
                        return Compression.Convert(new Output { ReturnData = issueData });

                    // 028's production voucher asks its lines for the size typed, of the header's
                    // process (BOMDetailsWithParameter: order, process, size, options, flag)
                    case TransMethods.BOMDetailsWithParameter:
                    case TransMethods.GetPartialIssueDocData:
                    case TransMethods.GetProductionOrderDataForIssueProcessWise:
                        // Each value goes through Convert except the list at index 4. A boxed int
                        // 7 at index 1 becomes the long 7, and a null flag at index 5 becomes
                        // false.
                        ProductionReturnData issueDataProcessWise = GetProductionOrderDataForIssueProcessWise(Convert.ToInt64(((Object[])input.Params)[1]), Convert.ToInt32(((Object[])input.Params)[2]),
                                                                                        Convert.ToDecimal(((Object[])input.Params)[3]), (List<IdNamePair>)((Object[])input.Params)[4],
                                                                                        Convert.ToBoolean(((Object[])input.Params)[5]), strSessionId);
                        return Compression.Convert(new Output { ReturnData = issueDataProcessWise });

                    case TransMethods.FetchProdOutPutCostingData:
                    case TransMethods.GetCostPercentageForOutPutProducts:
                        // Both codes convert index 1 to Int64 and index 2 to Int32.
                        List<ProdOutPutCostingPerData> costPercentages = GetCostPercentageForOutPutProducts(Convert.ToInt64(((Object[])input.Params)[1]), Convert.ToInt32(((Object[])input.Params)[2]), strSessionId);
                        return Compression.Convert(new Output { ReturnData = costPercentages });

                    // 028's voucher entry's BOM lines: a BOM variant (sent negated) exploded for the quantity
                    // (variant, quantity, its merge-item preferences and a flag, which no source gives a use for)
                    case TransMethods.RequestBOM:
                        // Only indices 1 and 2 are read and converted; anything after them is
                        // ignored.
                        return Compression.Convert(new Output { ReturnData = BOMDetails(Convert.ToInt64(((Object[])input.Params)[1]), Convert.ToDecimal(((Object[])input.Params)[2]), strSessionId) });

                    // 028's voucher entry's receipt from production: the order's output lines, in this case's form
                    case TransMethods.GetReceiptDocData:
                    // 028's production voucher asks its output lines for the size typed
                    // (ProdStructDetails: order, size, preferences)
                    case TransMethods.ProdStructDetails:
                    case TransMethods.GetProductionOrderDataForReciept:
                        // Indices 1 and 2 are converted, while the ProdPreferences at index 3 is a
                        // direct cast.
                        object[] recieptData = GetProductionOrderDataForReciept(Convert.ToInt64(((Object[])input.Params)[1]), Convert.ToDecimal(((Object[])input.Params)[2]),
                                                                                (ProdPreferences)((Object[])input.Params)[3], strSessionId);
                        return Compression.Convert(new Output { ReturnData = recieptData });

                    case TransMethods.GetPartialReceiptDocData:
                    // and of the header's process (ProdStructDetailsWithParameter)
                    case TransMethods.ProdStructDetailsWithParameter:
                    case TransMethods.GetProductionOrderDataForRecieptProcessWise:
                        // Three codes share this layout: a converted Int64, Int32 and decimal at
                        // indices 1 to 3, then a ProdPreferences.
                        object[] recieptDataProcessWise = GetProductionOrderDataForRecieptProcessWise(Convert.ToInt64(((Object[])input.Params)[1]), Convert.ToInt32(((Object[])input.Params)[2]),
                                                                                Convert.ToDecimal(((Object[])input.Params)[3]), (ProdPreferences)((Object[])input.Params)[4], strSessionId);
                        return Compression.Convert(new Output { ReturnData = recieptDataProcessWise });

                    case TransMethods.SaveProductionOrder:
                        ProdPreferences prodPreferences = null;
                        // Production preferences are passed only when the array has exactly 6
                        // elements, and null otherwise. Index 4, the alternatives list, is always
                        // read.
                        if (((Object[])input.Params).Length == 6)
                        {
                            prodPreferences = (ProdPreferences)((Object[])input.Params)[5];
                        }
                        // Example: a five-element request passes null preferences, a six-element
                        // one passes index 5, and a seven-element one again passes null.
                        IdNamePair savedProductionOrder = SaveProductionOrder((ProductionOrderHeader)((Object[])input.Params)[1], (Int32)((Object[])input.Params)[2], (Boolean)((Object[])input.Params)[3],
                                                                              strSessionId, (List<ProductionOrderAlternative>)((Object[])input.Params)[4], prodPreferences);
                        return Compression.Convert(new Output { ReturnData = savedProductionOrder });

                    case TransMethods.LoadProductionOrderAlternative:
                        // Index 1 must be a boxed Int64.
                        List<ProductionOrderAlternative> productionOrderAlternatives = LoadProductionOrderAlternative((Int64)((Object[])input.Params)[1], strSessionId);
                        return Compression.Convert(new Output { ReturnData = productionOrderAlternatives });

                    case TransMethods.LoadProductionOrder:
                        // LoadProductionOrder takes a string and a Boolean.
                        ProductionOrderHeader productionOrder = LoadProductionOrder((String)((Object[])input.Params)[1], (Boolean)((Object[])input.Params)[2], strSessionId);
                        return Compression.Convert(new Output { ReturnData = productionOrder });

                    case TransMethods.SearchPIRDocno:
                        // SearchPIRDocno takes a search string.
                        POIdName[] pirDocNos = SearchPIRDocno((String)((Object[])input.Params)[1], strSessionId);
                        return Compression.Convert(new Output { ReturnData = pirDocNos });

                    case TransMethods.SearchProductionOrder:
                        // SearchProductionOrder takes a search string.
                        POIdName[] productionOrderNos = SearchProductionOrder((String)((Object[])input.Params)[1], strSessionId);
                        return Compression.Convert(new Output { ReturnData = productionOrderNos });

                    case TransMethods.ExportProductionOrder:
                        string strExportPOMessage = string.Empty;
                        // Index 8 is a single SyncStatus, not the array the transaction exports
                        // take, and the session id comes last, after the by-ref message.
                        SyncStatus exportPOStatus = ExportProductionOrder((AdvanceFilterQuery[])((Object[])input.Params)[1],
                                                                 (Int32)((Object[])input.Params)[2],
                                                                 (Int32)((Object[])input.Params)[3],
                                                                 (Int32)((Object[])input.Params)[4],
                                                                 (Int32)((Object[])input.Params)[5],
                                                                 (Int32)((Object[])input.Params)[6],
                                                                 (Int32)((Object[])input.Params)[7],
                                                                 (SyncStatus)((Object[])input.Params)[8],
                                                                 (Int32)((Object[])input.Params)[9],
                                                                 (String)((Object[])input.Params)[10],
                                                                 (String)((Object[])input.Params)[11],
                                                                 (Int64)((Object[])input.Params)[12], ref strExportPOMessage, strSessionId);
                        // Message carries the text written to strExportPOMessage.
                        return Compression.Convert(new Output { Message = strExportPOMessage, ReturnData = exportPOStatus });

                    case TransMethods.ImportProductionOrder:
                        string strImportPOMessage = string.Empty;
                        List<MasterIdCollection> lstImportPOMasterIds = new List<MasterIdCollection>();
                        int intImportPOCount = 0;
                        // The session id is passed first. The master id list and the count are
                        // filled by ref, but only the status and message go back.
                        SyncStatus importPOStatus = ImportProductionOrder(strSessionId, (Boolean)((Object[])input.Params)[1], (String)((Object[])input.Params)[2],
                                                                          ref lstImportPOMasterIds, ref intImportPOCount, ref strImportPOMessage);
                        return Compression.Convert(new Output { Message = strImportPOMessage, ReturnData = importPOStatus });

                    case TransMethods.SaveDocSetData:
                    case TransMethods.SaveDocumentSet:
                        // Both codes save a DocumentSetHeader.
                        string strSaveDocumentSet = SaveDocumentSet((DocumentSetHeader)((Object[])input.Params)[1], strSessionId);
                        return Compression.Convert(new Output { ReturnData = strSaveDocumentSet });

                    case TransMethods.GetDocumentSet:
                    case TransMethods.LoadDocumentSet:
                        // Both codes read one boxed Int32.
                        DocumentSetHeader documentSet = LoadDocumentSet((Int32)((Object[])input.Params)[1], strSessionId);
                        return Compression.Convert(new Output { ReturnData = documentSet });

                    case TransMethods.GetDocSetList:
                    case TransMethods.LoadAllDocumentSet:
                        // Both codes read one boxed Int32.
                        IdNamePair[] allDocumentSets = LoadAllDocumentSet((Int32)((Object[])input.Params)[1], strSessionId);
                        return Compression.Convert(new Output { ReturnData = allDocumentSets });

                    // 028's document set window: DeleteDocSet, GetDocumentSet, GetDocSetList, SaveDocSetData
                    case TransMethods.DeleteDocSet:
                    case TransMethods.DeleteDocumentSet:
                        // Both codes delete by one boxed Int32.
                        string strDeleteDocumentSet = DeleteDocumentSet((Int32)((Object[])input.Params)[1], strSessionId);
                        return Compression.Convert(new Output { ReturnData = strDeleteDocumentSet });

                    case TransMethods.CheckRMAUsage:
                        // CheckRMAUsage takes two boxed Int32 values, a string array and two more
                        // boxed Int32 values.
                        bool[] rmaUsage = CheckRMAUsage((Int32)((Object[])input.Params)[1], (Int32)((Object[])input.Params)[2], (string[])((Object[])input.Params)[3],
                                                        (Int32)((Object[])input.Params)[4], (Int32)((Object[])input.Params)[5], strSessionId);
                        return Compression.Convert(new Output { ReturnData = rmaUsage });

                    // 028's exchange adjustment window (AdjustPayment)
                    case TransMethods.AdjustPayment:
                    case TransMethods.PostExchgRateFlux:
                        // Eleven values are read: three boxed Int32 values, an IdNamePair array, a
                        // Boolean, two boxed Int32 values, another IdNamePair array, a boxed Int32
                        // and two Booleans.
                        string[] exchgRateFlux = PostExchgRateFlux((Int32)((Object[])input.Params)[1], (Int32)((Object[])input.Params)[2], (Int32)((Object[])input.Params)[3],
                                                                   (IdNamePair[])((Object[])input.Params)[4], (Boolean)((Object[])input.Params)[5], (Int32)((Object[])input.Params)[6],
                                                                   (Int32)((Object[])input.Params)[7], (IdNamePair[])((Object[])input.Params)[8], (Int32)((Object[])input.Params)[9],
                                                                   (Boolean)((Object[])input.Params)[10], (Boolean)((Object[])input.Params)[11], strSessionId);
                        return Compression.Convert(new Output { ReturnData = exchgRateFlux });

                    // 028's display of a source row asks its voucher's header (DisplaySourceTrans:
                    // transaction id)
                    case TransMethods.DisplaySourceTrans:
                    case TransMethods.LoadExtraHeaderFldsByBodyId:
                        // Both codes send one boxed Int64.
                        Transactions.DataStructs.Transaction extraHeaderTran = LoadExtraHeaderFldsByBodyId((Int64)((Object[])input.Params)[1], strSessionId);
                        return Compression.Convert(new Output { ReturnData = extraHeaderTran });

                    // 028's display of a source row asks its footer (DisplayBody: body id, year)
                    case TransMethods.DisplayBody:
                    case TransMethods.LoadFooterData:
                        int footerScreenId = -1;
                        // The screen id defaults to -1 when index 2 is absent.
                        if (((Object[])input.Params).Length > 2)
                        {
                            footerScreenId = (Int32)((Object[])input.Params)[2];
                        }
                        // Example: { DisplayBody, 9 } passes -1 as the screen id; the session id
                        // is passed before it.
                        FooterData[] footerData = LoadFooterData((Int32)((Object[])input.Params)[1], strSessionId, footerScreenId);
                        return Compression.Convert(new Output { ReturnData = footerData });

                    case TransMethods.AuthorizeVouchers:
                        // AuthorizeVouchers takes a boxed Int32, an Int32 array and a string.
                        return Compression.Convert(new Output { ReturnData = AuthorizeVouchers((Int32)((Object[])input.Params)[1], (Int32[])((Object[])input.Params)[2], (String)((Object[])input.Params)[3], strSessionId) });

                    case TransMethods.AuthorizeVouchersByNo:
                        // The string-array overload is chosen by the cast; it returns nothing, so
                        // the reply is empty.
                        AuthorizeVouchers((Int32)((Object[])input.Params)[1], (string[])((Object[])input.Params)[2], strSessionId);
                        return Compression.Convert(new Output());

                    case TransMethods.RejectVouchers:
                        // RejectVouchers by ids mirrors AuthorizeVouchers but returns nothing.
                        RejectVouchers((Int32)((Object[])input.Params)[1], (Int32[])((Object[])input.Params)[2], (String)((Object[])input.Params)[3], strSessionId);
                        return Compression.Convert(new Output());

                    case TransMethods.RejectVouchersByNo:
                        // Rejection by numbers uses the string-array overload.
                        RejectVouchers((Int32)((Object[])input.Params)[1], (string[])((Object[])input.Params)[2], strSessionId);
                        return Compression.Convert(new Output());

                    case TransMethods.StopVouchers:
                        // StopVouchers by ids takes a boxed Int32 and an Int32 array.
                        StopVouchers((Int32)((Object[])input.Params)[1], (Int32[])((Object[])input.Params)[2], strSessionId);
                        return Compression.Convert(new Output());

                    case TransMethods.StopVouchersByNo:
                        // The by-number form casts index 2 to a string array.
                        StopVouchers((Int32)((Object[])input.Params)[1], (string[])((Object[])input.Params)[2], strSessionId);
                        return Compression.Convert(new Output());

                    case TransMethods.SuspendVouchers:
                        // SuspendVouchers takes a boxed Int32, an Int32 array and a boxed Int32.
                        return Compression.Convert(new Output { ReturnData = SuspendVouchers((Int32)((Object[])input.Params)[1], (Int32[])((Object[])input.Params)[2], (Int32)((Object[])input.Params)[3], strSessionId) });

                    case TransMethods.CanChangeTag:
                        // Index 1 must be a boxed Byte.
                        bool canChangeTag = CanChangeTag((Byte)((Object[])input.Params)[1], (Int32)((Object[])input.Params)[2], strSessionId);
                        return Compression.Convert(new Output { ReturnData = canChangeTag });

                    case TransMethods.ChangeTag:
                        // Index 1 is again a boxed Byte, followed by two boxed Int32 values.
                        bool isTagChanged = ChangeTag((Byte)((Object[])input.Params)[1], (Int32)((Object[])input.Params)[2], (Int32)((Object[])input.Params)[3], strSessionId);
                        return Compression.Convert(new Output { ReturnData = isTagChanged });

                    // 028's voucher layout's advance-filtered rows (GetAdvanceFilteredRows)
                    case TransMethods.GetAdvanceFilteredRows:
                    case TransMethods.CheckTransaction:
                        // Example: with three elements the flag is false; with four, index 3
                        // passes through Convert.ToBoolean, so a null gives false.
                        bool[] checkTransaction = CheckTransaction((AdvanceFilterQuery[])((Object[])input.Params)[1], (Transactions.DataStructs.Transaction)((Object[])input.Params)[2],
                                                                   ((Object[])input.Params).Length > 3 ? Convert.ToBoolean(((Object[])input.Params)[3]) : false, strSessionId);
                        return Compression.Convert(new Output { ReturnData = checkTransaction });

                    case TransMethods.GetMaxLevelOfMaster:
                        // Index 2 is optional and defaults to 0.
                        return Compression.Convert(new Output { ReturnData = GetMaxLevelOfMaster((Int32)((Object[])input.Params)[1], ((Object[])input.Params).Length > 2 ? (Int32)((Object[])input.Params)[2] : 0, strSessionId) });

                    case TransMethods.GetLevelWiseMasters:
                        // GetLevelWiseMasters takes a boxed Int32 and two Int32 arrays.
                        return Compression.Convert(new Output { ReturnData = GetLevelWiseMasters((Int32)((Object[])input.Params)[1], (Int32[])((Object[])input.Params)[2], (Int32[])((Object[])input.Params)[3], strSessionId) });

                    // 028's set product rows (GetSchemeSetData: set, warehouse, date, currency)
                    case TransMethods.GetSchemeSetData:
                    case TransMethods.GetSetsDetails:
                        // Both codes send four boxed Int32 values.
                        return Compression.Convert(new Output { ReturnData = GetSetsDetails((Int32)((Object[])input.Params)[1], (Int32)((Object[])input.Params)[2], (Int32)((Object[])input.Params)[3], (Int32)((Object[])input.Params)[4], strSessionId) });

                    // 028's voucher layout counts prints and mails as UpdatePrintCount/UpdateEmailCount
                    // (the company id after them is not read)
                    case TransMethods.UpdatePrintCount:
                    case TransMethods.IncrementPrintCount:
                        // Both codes send a boxed Int32, a string and a boxed Int32.
                        return Compression.Convert(new Output { ReturnData = IncrementPrintCount((Int32)((Object[])input.Params)[1], (String)((Object[])input.Params)[2], (Int32)((Object[])input.Params)[3], strSessionId) });

                    case TransMethods.UpdateEmailCount:
                    case TransMethods.IncrementEmailCount:
                        Output objEmailCount = new Output();
                        // Six values are read; the call returns nothing and the reply is empty.
                        IncrementEmailCount((Int32)((Object[])input.Params)[1], (String)((Object[])input.Params)[2], (Int32)((Object[])input.Params)[3],
                                            (String)((Object[])input.Params)[4], (Int32)((Object[])input.Params)[5], (Int32)((Object[])input.Params)[6], strSessionId);
                        return Compression.Convert(objEmailCount);

                    case TransMethods.IncrementPrintEmailCount:
                        Output objPrintEmailCount = new Output();
                        // IncrementPrintEmailCount uses the same six-value layout and also returns
                        // an empty Output.
                        IncrementPrintEmailCount((Int32)((Object[])input.Params)[1], (String)((Object[])input.Params)[2], (Int32)((Object[])input.Params)[3],
                                                 (String)((Object[])input.Params)[4], (Int32)((Object[])input.Params)[5], (Int32)((Object[])input.Params)[6], strSessionId);
                        return Compression.Convert(objPrintEmailCount);

                    // 028's e-mail history window
                    case TransMethods.GetEmailSentHistory:
                    case TransMethods.LoadEmailsSent:
                        // Both codes read one boxed Int32.
                        return Compression.Convert(new Output { ReturnData = LoadEmailsSent((Int32)((Object[])input.Params)[1], strSessionId) });

                    // 028's close-link of the loaded lines (CloseLink)
                    case TransMethods.CloseLink:
                    case TransMethods.OpenCloseLinks:
                        // Both codes send an Int64 array, a Boolean and two boxed Int32 values.
                        return Compression.Convert(new Output { ReturnData = OpenCloseLinks((Int64[])((Object[])input.Params)[1], (Boolean)((Object[])input.Params)[2], (Int32)((Object[])input.Params)[3], (Int32)((Object[])input.Params)[4], strSessionId) });

                    // 028's voucher status asks the users who authorize next
                    // (GetTemplateAuthPreferenceUsers)
                    case TransMethods.GetTemplateAuthPreferenceUsers:
                    case TransMethods.GetNextAuthUsers:
                        // Both codes read one boxed Int32.
                        return Compression.Convert(new Output { ReturnData = GetNextAuthUsers((Int32)((Object[])input.Params)[1], strSessionId) });

                    // 028's link filter (GetLinkFilterFields)
                    case TransMethods.GetLinkFilterFields:
                    case TransMethods.LoadLinkMasterFields:
                        // Both codes send two boxed Int32 values.
                        return Compression.Convert(new Output { ReturnData = LoadLinkMasterFields((Int32)((Object[])input.Params)[1], (Int32)((Object[])input.Params)[2], strSessionId) });

                    // 028's voucher formula ordrt (GetMaxOrderRate)
                    case TransMethods.GetMaxOrderRate:
                    case TransMethods.GetOrderRate:
                        // Both codes send three boxed Int32 values.
                        return Compression.Convert(new Output { ReturnData = GetOrderRate((Int32)((Object[])input.Params)[1], (Int32)((Object[])input.Params)[2], (Int32)((Object[])input.Params)[3], strSessionId) });

                    // 028's voucher entry's production quantities: the size issued to the order
                    // (with a process, that issued in it and the ordered quantity)
                    case TransMethods.GetMaxQtyToReceipFromProd:
                    case TransMethods.GetRemainingProdQty:
                        Output objRemainingProdQty = new Output();
                        // An array of exactly 3 elements takes the plain quantity call. Any other
                        // length takes the process-wise call, which also reads index 3, so a
                        // 2-element array throws.
                        if (((Object[])input.Params).Length == 3)
                        {
                            // Example: { GetRemainingProdQty, 4, 100 } takes this branch, and
                            // index 2 may be a boxed int or a boxed long.
                            objRemainingProdQty.ReturnData = GetRemainingProdQty((Int32)((Object[])input.Params)[1], Convert.ToInt64(((Object[])input.Params)[2]), strSessionId);
                        }
                        else
                        {
                            // Example: { GetRemainingProdQty, 4, 100, 2 } reads the process from
                            // index 3.
                            objRemainingProdQty.ReturnData = GetRemainingProdQtyProcessWise((Int32)((Object[])input.Params)[1], Convert.ToInt64(((Object[])input.Params)[2]), (Int32)((Object[])input.Params)[3], strSessionId);
                        }
                        return Compression.Convert(objRemainingProdQty);

                    // 028's voucher entry fills the cheque number of the chosen bank
                    // (GetLedgerChequeSeries)
                    case TransMethods.GetLedgerChequeSeries:
                    case TransMethods.GetNextChequeNo:
                        // Both codes read one boxed Int32.
                        return Compression.Convert(new Output { ReturnData = GetNextChequeNo((Int32)((Object[])input.Params)[1], strSessionId) });

                    case TransMethods.GetNextChequeNoSeries:
                        // GetNextChequeNoSeries reads one boxed Int32.
                        return Compression.Convert(new Output { ReturnData = GetNextChequeNoSeries((Int32)((Object[])input.Params)[1], strSessionId) });

                    // 028's cheque number checks against the account's series
                    // (CheckIssuedChqNoDetails, BillStyleValidateChequeNo)
                    case TransMethods.CheckIssuedChqNoDetails:
                    case TransMethods.BillStyleValidateChequeNo:
                    case TransMethods.IsChequeValid:
                        // Three codes share IsChequeValid: a boxed Int32, a string and a boxed
                        // Int32.
                        return Compression.Convert(new Output { ReturnData = IsChequeValid((Int32)((Object[])input.Params)[1], (String)((Object[])input.Params)[2], (Int32)((Object[])input.Params)[3], strSessionId) });

                    // 028's voucher formulas sqlf/sqlfa (GetExpressionsValueAt)
                    case TransMethods.GetExpressionsValueAt:
                    case TransMethods.GetSqlFnValue:
                        bool blnSqlFnFlag = false;
                        // The trailing flag at index 4 is optional, defaults to false and is read
                        // through Convert.ToBoolean.
                        if (((Object[])input.Params).Length > 4)
                        {
                            blnSqlFnFlag = Convert.ToBoolean(((Object[])input.Params)[4]);
                        }
                        // Example: a four-element request passes false; a five-element request
                        // converts index 4.
                        return Compression.Convert(new Output { ReturnData = GetSqlFnValue((Transactions.DataStructs.Transaction)((Object[])input.Params)[1], (Int32)((Object[])input.Params)[2], (Int32)((Object[])input.Params)[3], blnSqlFnFlag, strSessionId) });

                    // 028's other sqlf formulas (GetExpressionsValue)
                    case TransMethods.GetExpressionsValue:
                    case TransMethods.GetSqlFnValueString:
                        // Both codes send the transaction and two boxed Int32 values, without the
                        // trailing flag.
                        return Compression.Convert(new Output { ReturnData = GetSqlFnValueString((Transactions.DataStructs.Transaction)((Object[])input.Params)[1], (Int32)((Object[])input.Params)[2], (Int32)((Object[])input.Params)[3], strSessionId) });

                    case TransMethods.GetMastersData:
                        // Index 4 must be a boxed Int16 and index 7 a boxed Byte; a boxed Int32 at
                        // either position fails.
                        return Compression.Convert(new Output
                        {
                            ReturnData = GetMastersData((Int32)((Object[])input.Params)[1], (GroupType)((Object[])input.Params)[2], (String)((Object[])input.Params)[3],
                                                        (Int16)((Object[])input.Params)[4], (String)((Object[])input.Params)[5], (String)((Object[])input.Params)[6],
                                                        (Byte)((Object[])input.Params)[7], (Int32)((Object[])input.Params)[8], (Int32)((Object[])input.Params)[9],
                                                        (Int32)((Object[])input.Params)[10], (Boolean)((Object[])input.Params)[11], strSessionId)
                        });

                    case TransMethods.GetUnitsData:
                        // Index 3 must be a boxed Int16.
                        return Compression.Convert(new Output { ReturnData = GetUnitsData((Int32)((Object[])input.Params)[1], (Int32)((Object[])input.Params)[2], (Int16)((Object[])input.Params)[3], (String)((Object[])input.Params)[4], strSessionId) });

                    case TransMethods.GetMastersDataByName:
                        Output objMastersData = new Output();
                        string strMastersDataFilter = string.Empty;
                        // The filter at index 7 is optional and defaults to an empty string. This
                        // case calls the string-keyed GetMastersData overload.
                        if (((Object[])input.Params).Length > 7)
                        {
                            strMastersDataFilter = (String)((Object[])input.Params)[7];
                        }
                        // Indices 1 to 4 are strings, index 5 a boxed Int16 and index 6 a string.
                        objMastersData.ReturnData = GetMastersData((String)((Object[])input.Params)[1], (String)((Object[])input.Params)[2], (String)((Object[])input.Params)[3],
                                                                   (String)((Object[])input.Params)[4], (Int16)((Object[])input.Params)[5], (String)((Object[])input.Params)[6],
                                                                   strMastersDataFilter, strSessionId);
                        return Compression.Convert(objMastersData);

                    case TransMethods.GetAlertDetail:
                        // One boxed Int32 is read.
                        return Compression.Convert(new Output { ReturnData = GetAlertDetail((Int32)((Object[])input.Params)[1], strSessionId) });

                    case TransMethods.GetMasterHierarchy:
                        // Two boxed Int32 values are read.
                        return Compression.Convert(new Output { ReturnData = GetMasterHierarchy((Int32)((Object[])input.Params)[1], (Int32)((Object[])input.Params)[2], strSessionId) });

                    case TransMethods.GetDependantMasters:
                        // One Int32 array is read.
                        return Compression.Convert(new Output { ReturnData = GetDependantMasters((Int32[])((Object[])input.Params)[1], strSessionId) });

                    // 028's bill adjustments ask the local currency in this form
                    // (GetFATagLocalCurrencyRate, GetLocalCurrencyTagForInvoice,
                    // GetLocalCurrencyValues)
                    case TransMethods.GetFATagLocalCurrencyRate:
                    case TransMethods.GetLocalCurrencyTagForInvoice:
                    case TransMethods.GetLocalCurrencyValues:
                    case TransMethods.GetLocalCurrencyDetails:
                        // Four codes share this layout: four boxed Int32 values and a boxed Int64
                        // at index 5.
                        return Compression.Convert(new Output
                        {
                            ReturnData = GetLocalCurrencyDetails((Int32)((Object[])input.Params)[1], (Int32)((Object[])input.Params)[2], (Int32)((Object[])input.Params)[3],
                                                                 (Int32)((Object[])input.Params)[4], (Int64)((Object[])input.Params)[5], strSessionId)
                        });

                    // 028's adjustment by bill reads a currency's decimals from it
                    case TransMethods.GetCurrencyNoofDecimals:
                    case TransMethods.GetCurrencyDetails:
                        // Both codes read one boxed Int32.
                        return Compression.Convert(new Output { ReturnData = GetCurrencyDetails((Int32)((Object[])input.Params)[1], strSessionId) });

                    // 028's transfer-balances-to-P&L popup
                    case TransMethods.TransferBal2PL:
                    case TransMethods.TransBalancesToPnL:
                        // Both codes send an Int32 array and three boxed Int32 values.
                        return Compression.Convert(new Output { ReturnData = TransBalancesToPnL((Int32[])((Object[])input.Params)[1], (Int32)((Object[])input.Params)[2], (Int32)((Object[])input.Params)[3], (Int32)((Object[])input.Params)[4], strSessionId) });

                    // 028's repost-COGS popup
                    case TransMethods.ReDoCogs:
                    case TransMethods.RepostCogs:
                        // Both codes send two boxed Int32 values.
                        return Compression.Convert(new Output { ReturnData = RepostCogs((Int32)((Object[])input.Params)[1], (Int32)((Object[])input.Params)[2], strSessionId) });

                    case TransMethods.DeleteVoucherRule:
                        // One boxed Int32 is read.
                        int intDeleteVoucherRule = DeleteVoucherRule((Int32)((Object[])input.Params)[1], strSessionId);
                        return Compression.Convert(new Output { ReturnData = intDeleteVoucherRule });

                    // 028's RMA window checks a typed or pasted number (IsRMANoValid)
                    case TransMethods.IsRMANoValid:
                    case TransMethods.CheckForValidRMA:
                        Output objValidRMA = new Output();
                        // The overload is chosen by the runtime type name of index 3. Exactly
                        // "String[]" selects the array form, and any other value is cast to a
                        // single string. Index 3 must not be null, because GetType is called on
                        // it.
                        if (((Object[])input.Params)[3].GetType().Name == "String[]")
                        {
                            // Both overloads read the same boxed Int32 values at indices 1, 2, 4
                            // and 5 and a boxed Int64 at index 6; only index 3 differs.
                            objValidRMA.ReturnData = CheckForValidRMA((Int32)((Object[])input.Params)[1], (Int32)((Object[])input.Params)[2], (string[])((Object[])input.Params)[3],
                                                                      (Int32)((Object[])input.Params)[4], (Int32)((Object[])input.Params)[5], (Int64)((Object[])input.Params)[6], strSessionId);
                        }
                        else
                        {
                            // Example: an index 3 of "R001" takes this branch. An object array at
                            // index 3 has the type name "Object[]", so it also lands here and
                            // fails the string cast.
                            objValidRMA.ReturnData = CheckForValidRMA((Int32)((Object[])input.Params)[1], (Int32)((Object[])input.Params)[2], (String)((Object[])input.Params)[3],
                                                                      (Int32)((Object[])input.Params)[4], (Int32)((Object[])input.Params)[5], (Int64)((Object[])input.Params)[6], strSessionId);
                        }
                        return Compression.Convert(objValidRMA);

                    // 028's PDC conversion as direct (ConvertPDCAsDirect)
                    case TransMethods.ConvertPDCAsDirect:
                    case TransMethods.MarkConverted:
                        // Both codes send an Int64 array.
                        return Compression.Convert(new Output { ReturnData = MarkConverted((Int64[])((Object[])input.Params)[1], strSessionId) });

                    case TransMethods.GetVoucherCountsByAcc:
                        // One boxed Int32 is read.
                        return Compression.Convert(new Output { ReturnData = GetVoucherCountsByAcc((Int32)((Object[])input.Params)[1], strSessionId) });

                    case TransMethods.GetAllDocFields:
                        return Compression.Convert(new Output { ReturnData = GetAllDocFields((Int32)((Object[])input.Params)[1], strSessionId) });

                    case TransMethods.GetAllVoucherSettings:
                        // No request arguments are read.
                        return Compression.Convert(new Output { ReturnData = GetAllVoucherSettings(strSessionId) });

                    case TransMethods.GetRFIDData:
                        // Index 1 must not be null, because ToString is called on it.
                        return Compression.Convert(new Output { ReturnData = GetRFIDData(((Object[])input.Params)[1].ToString(), strSessionId) });

                    case TransMethods.CheckForValidBatch:
                        // Index 5 must be a boxed Int64 and index 6 a boxed Decimal; a boxed
                        // double there fails.
                        return Compression.Convert(new Output
                        {
                            ReturnData = CheckForValidBatch((Int32)((Object[])input.Params)[1], (Int32)((Object[])input.Params)[2], (Int32)((Object[])input.Params)[3],
                                                            (Int32)((Object[])input.Params)[4], (Int64)((Object[])input.Params)[5], (Decimal)((Object[])input.Params)[6],
                                                            (String)((Object[])input.Params)[7], strSessionId)
                        });

                    case TransMethods.GetBatchDetails:
                        Output objBatchDetails = new Output();
                        // With more than 7 elements, indices 6 and 7 are passed. Otherwise 0 and
                        // an empty string are used, the same defaults GetBatchWiseData uses when
                        // resolving batch ids.
                        if (((Object[])input.Params).Length > 7)
                        {
                            // Example: an eight-element request passes indices 6 and 7, while a
                            // seven-element one uses 0 and an empty string.
                            objBatchDetails.ReturnData = GetBatchDetails((Int32)((Object[])input.Params)[1], (Int32)((Object[])input.Params)[2], (Int32)((Object[])input.Params)[3],
                                                                         (String)((Object[])input.Params)[4], (Int32)((Object[])input.Params)[5], strSessionId,
                                                                         (Int32)((Object[])input.Params)[6], (String)((Object[])input.Params)[7]);
                        }
                        else
                        {
                            objBatchDetails.ReturnData = GetBatchDetails((Int32)((Object[])input.Params)[1], (Int32)((Object[])input.Params)[2], (Int32)((Object[])input.Params)[3],
                                                                         (String)((Object[])input.Params)[4], (Int32)((Object[])input.Params)[5], strSessionId, 0, "");
                        }
                        return Compression.Convert(objBatchDetails);

                    case TransMethods.SkidIdExists:
                        // SkidIdExists takes a string.
                        return Compression.Convert(new Output { ReturnData = SkidIdExists((String)((Object[])input.Params)[1], strSessionId) });

                    case TransMethods.SaveBatchCodeGeneration:
                        // SaveBatchCodeGeneration takes a BatchCodeGeneration array.
                        return Compression.Convert(new Output { ReturnData = SaveBatchCodeGeneration((BatchCodeGeneration[])((Object[])input.Params)[1], strSessionId) });

                    case TransMethods.LoadBatchCodeGeneration:
                        return Compression.Convert(new Output { ReturnData = LoadBatchCodeGeneration(strSessionId) });

                    // 028's negative-stock warning of a row (QuantityLeftBalanceNegative)
                    case TransMethods.QuantityLeftBalanceNegative:
                    case TransMethods.CheckStock:
                        // Both codes send the transaction and a boxed Int32.
                        return Compression.Convert(new Output { ReturnData = CheckStock((Transactions.DataStructs.Transaction)((Object[])input.Params)[1], (Int32)((Object[])input.Params)[2], strSessionId) });

                    case TransMethods.MenuIndexUpdate:
                        // Two boxed Int32 values are read.
                        return Compression.Convert(new Output { ReturnData = MenuIndexUpdate((Int32)((Object[])input.Params)[1], (Int32)((Object[])input.Params)[2], strSessionId) });

                    case TransMethods.LoadDefaultLayoutForVoucher:
                        // LoadDefaultLayoutForVoucher takes a LayoutFromMasterInput.
                        return Compression.Convert(new Output { ReturnData = LoadDefaultLayoutForVoucher((LayoutFromMasterInput)((Object[])input.Params)[1], strSessionId) });

                    case TransMethods.EnableWMS:
                        return Compression.Convert(new Output { ReturnData = EnableWMS(strSessionId) });

                    case TransMethods.LoadPartialTrans:
                        // The Int32-array overload of LoadPartialTrans is chosen by this cast.
                        return Compression.Convert(new Output { ReturnData = LoadPartialTrans((Int32[])((Object[])input.Params)[1], strSessionId) });

                    case TransMethods.LoadPartialTransByIds:
                        // The IdNamePair-array overload is chosen here, under a separate code.
                        return Compression.Convert(new Output { ReturnData = LoadPartialTrans((IdNamePair[])((Object[])input.Params)[1], strSessionId) });

                    case TransMethods.GetLinkTransactionId:
                        // Two boxed Int32 values and a boxed Int64 are read.
                        return Compression.Convert(new Output { ReturnData = GetLinkTransactionId((Int32)((Object[])input.Params)[1], (Int32)((Object[])input.Params)[2], (Int64)((Object[])input.Params)[3], strSessionId) });

                    // 028's voucher entry releases the server's loaded copy as RemoveLoaded and
                    // DeleteFromMem, and its print loop the documents it loaded as UpdateLoadFlag
                    // (header id)
                    case TransMethods.RemoveLoaded:
                    case TransMethods.DeleteFromMem:
                    case TransMethods.UpdateLoadFlag:
                    // 028's voucher loads (General.LoadVoucher…) unload the previous voucher as UnLoadVoucher
                    case TransMethods.UnLoadVoucher:
                    case TransMethods.UnloadVoucher:
                        Output objUnloadVoucher = new Output();
                        int intUnloadCompanyId = 0;
                        // The company id defaults to 0 when index 2 is absent.
                        if (((Object[])input.Params).Length > 2)
                        {
                            intUnloadCompanyId = (Int32)((Object[])input.Params)[2];
                        }
                        // Example: { UnloadVoucher, 12 } unloads header 12 with company id 0. The
                        // reply is an empty Output.
                        UnloadVoucher((Int32)((Object[])input.Params)[1], strSessionId, intUnloadCompanyId);
                        return Compression.Convert(objUnloadVoucher);

                    case TransMethods.CheckCreditLimit:
                        // CheckCreditLimit takes the transaction at index 1.
                        return Compression.Convert(new Output { ReturnData = CheckCreditLimit((Transactions.DataStructs.Transaction)((Object[])input.Params)[1], strSessionId) });

                    case TransMethods.GetCreditLimitRemaining:
                        // Three boxed Int32 values are read.
                        return Compression.Convert(new Output { ReturnData = GetCreditLimitRemaining((Int32)((Object[])input.Params)[1], (Int32)((Object[])input.Params)[2], (Int32)((Object[])input.Params)[3], strSessionId) });

                    case TransMethods.CanReturnCheque:
                        // Index 3 goes through Convert.ToBoolean, so a null gives false.
                        return Compression.Convert(new Output { ReturnData = CanReturnCheque((Int32)((Object[])input.Params)[1], (String)((Object[])input.Params)[2], Convert.ToBoolean(((Object[])input.Params)[3]), strSessionId) });

                    case TransMethods.GetMasterNameFieldId:
                        // One boxed Int32 is read.
                        return Compression.Convert(new Output { ReturnData = GetMasterNameFieldId((Int32)((Object[])input.Params)[1], strSessionId) });

                    // 028's display of source rows asks their dates (GetCostingRates: body ids)
                    case TransMethods.GetCostingRates:
                    case TransMethods.GetVoucherDates:
                        // Both codes send an Int32 array.
                        return Compression.Convert(new Output { ReturnData = GetVoucherDates((Int32[])((Object[])input.Params)[1], strSessionId) });

                    // 028's local exchange rate fields (GetCurExgRate, GetExchangeRate)
                    case TransMethods.GetCurExgRate:
                    case TransMethods.GetExchangeRate:
                    // 028's voucher entry (option id, currency, local currency preference, date, time)
                    case TransMethods.GetLocalExchangeRate:
                    case TransMethods.GetExchRateForLocalCurr:
                        // Four codes share this layout: five boxed Int32 values at indices 1 to 5.
                        return Compression.Convert(new Output
                        {
                            ReturnData = GetExchRateForLocalCurr((Int32)((Object[])input.Params)[1], (Int32)((Object[])input.Params)[2], (Int32)((Object[])input.Params)[3],
                                                                 (Int32)((Object[])input.Params)[4], (Int32)((Object[])input.Params)[5], strSessionId)
                        });

                    case TransMethods.CheckValidCarton:
                        // The carton cases here and below each take one string.
                        return Compression.Convert(new Output { ReturnData = CheckValidCarton((String)((Object[])input.Params)[1], strSessionId) });

                    case TransMethods.GetDataForOutwardCarton:
                        return Compression.Convert(new Output { ReturnData = GetDataForOutwardCarton((String)((Object[])input.Params)[1], strSessionId) });

                    case TransMethods.GetDataForInwardCarton:
                        return Compression.Convert(new Output { ReturnData = GetDataForInwardCarton((String)((Object[])input.Params)[1], strSessionId) });

                    case TransMethods.SaveHoldStock:
                        // SaveHoldStock takes a HoldStock array.
                        return Compression.Convert(new Output { ReturnData = SaveHoldStock((HoldStock[])((Object[])input.Params)[1], strSessionId) });

                    // 028's hold/unhold stock popup: GetHoldStock, UpdateHoldStock
                    case TransMethods.GetHoldStock:
                    case TransMethods.LoadHoldStock:
                        // Both codes send a HoldStockInput.
                        return Compression.Convert(new Output { ReturnData = LoadHoldStock((HoldStockInput)((Object[])input.Params)[1], strSessionId) });

                    case TransMethods.UpdateHoldStock:
                    case TransMethods.UpdateHoldStatus:
                        // Both codes send an IdNamePair array.
                        return Compression.Convert(new Output { ReturnData = UpdateHoldStatus((IdNamePair[])((Object[])input.Params)[1], strSessionId) });

                    case TransMethods.CheckFixedAssestsTagUsed:
                        // One boxed Int32 is read.
                        return Compression.Convert(new Output { ReturnData = CheckFixedAssestsTagUsed((Int32)((Object[])input.Params)[1], strSessionId) });

                    case TransMethods.GetEmailIds:
                        // Two boxed Int32 values are read.
                        return Compression.Convert(new Output { ReturnData = GetEmailIds((Int32)((Object[])input.Params)[1], (Int32)((Object[])input.Params)[2], strSessionId) });

                    // 028's voucher print asks the mail senders under the name DefaultEmails
                    case TransMethods.DefaultEmails:
                    case TransMethods.GetDefaultEmails:
                        // Both codes read one boxed Int32.
                        return Compression.Convert(new Output { ReturnData = GetDefaultEmails((Int32)((Object[])input.Params)[1], strSessionId) });

                    // 028's voucher entry asks an account's overdue bills (account, tag, date) as GetOverdueBills
                    case TransMethods.GetOverdueBills:
                    case TransMethods.CheckOverdueBills:
                        // Both codes send three boxed Int32 values.
                        return Compression.Convert(new Output { ReturnData = CheckOverdueBills((Int32)((Object[])input.Params)[1], (Int32)((Object[])input.Params)[2], (Int32)((Object[])input.Params)[3], strSessionId) });

                    // 028's transfer linked from a transfer asks its second warehouse (InvTag2) of the
                    // source rows as GetWorkflowStatusGroups: the warehouse of each row's pair
                    case TransMethods.GetWorkflowStatusGroups:
                    case TransMethods.GetOtherWarehouse:
                        // Both codes send an Int32 array.
                        return Compression.Convert(new Output { ReturnData = GetOtherWarehouse((Int32[])((Object[])input.Params)[1], strSessionId) });

                    // 028's voucher status line lists the bills adjusted (GetBillWiseDetails)
                    case TransMethods.GetBillWiseDetails:
                    case TransMethods.GetAdjustedBillsNos:
                        // Both codes send a boxed Int32 and a Boolean.
                        return Compression.Convert(new Output { ReturnData = GetAdjustedBillsNos((Int32)((Object[])input.Params)[1], (Boolean)((Object[])input.Params)[2], strSessionId) });

                    case TransMethods.GetAlternateItems:
                        // Four boxed Int32 values are read.
                        return Compression.Convert(new Output { ReturnData = GetAlternateItems((Int32)((Object[])input.Params)[1], (Int32)((Object[])input.Params)[2], (Int32)((Object[])input.Params)[3], (Int32)((Object[])input.Params)[4], strSessionId) });

                    // 028's repost-vouchers popup asks the ongoing repost as GetPostingInfo
                    case TransMethods.GetPostingInfo:
                    case TransMethods.GetOngoingRepost:
                        // Both codes read nothing after the code.
                        return Compression.Convert(new Output { ReturnData = GetOngoingRepost(strSessionId) });

                    case TransMethods.GetUpdateCogsDate:
                        return Compression.Convert(new Output { ReturnData = GetUpdateCogsDate(strSessionId) });

                    case TransMethods.UpdateBinSkidAfterMove:
                        Output objBinSkidAfterMove = new Output();
                        // Index 7 is optional. When the array has fewer than 8 elements, -1 is
                        // passed in its place.
                        if (((Object[])input.Params).Length >= 8)
                        {
                            // Example: an eight-element request passes index 7, while a
                            // seven-element request passes -1. Indices 3 and 6 are Int32 arrays.
                            UpdateBinSkidAfterMove((Int32)((Object[])input.Params)[1], (Int32)((Object[])input.Params)[2], (Int32[])((Object[])input.Params)[3], (Int32)((Object[])input.Params)[4],
                                                   (Int32)((Object[])input.Params)[5], (Int32[])((Object[])input.Params)[6], (Int32)((Object[])input.Params)[7], strSessionId);
                        }
                        else
                        {
                            UpdateBinSkidAfterMove((Int32)((Object[])input.Params)[1], (Int32)((Object[])input.Params)[2], (Int32[])((Object[])input.Params)[3], (Int32)((Object[])input.Params)[4],
                                                   (Int32)((Object[])input.Params)[5], (Int32[])((Object[])input.Params)[6], -1, strSessionId);
                        }
                        return Compression.Convert(objBinSkidAfterMove);

                    case TransMethods.CanReservedStockBeMoved:
                        // Two boxed Int32 values and an Int32 array are read.
                        return Compression.Convert(new Output { ReturnData = CanReservedStockBeMoved((Int32)((Object[])input.Params)[1], (Int32)((Object[])input.Params)[2], (Int32[])((Object[])input.Params)[3], strSessionId) });

                    case TransMethods.GetPendingLinkValue:
                        // Indices 1 and 2 must be boxed Int64 values.
                        return Compression.Convert(new Output { ReturnData = GetPendingLinkValue((Int64)((Object[])input.Params)[1], (Int64)((Object[])input.Params)[2], (Int32)((Object[])input.Params)[3], strSessionId) });

                    case TransMethods.GetMaxNoForForeCast:
                        // The forecast cases take a string, a ForecastHeader or a boxed Int32 as
                        // their single argument.
                        return Compression.Convert(new Output { ReturnData = GetMaxNoForForeCast((String)((Object[])input.Params)[1], strSessionId) });

                    case TransMethods.GetForeCastDtls:
                        return Compression.Convert(new Output { ReturnData = GetForeCastDtls((String)((Object[])input.Params)[1], strSessionId) });

                    case TransMethods.SaveForeCastData:
                        return Compression.Convert(new Output { ReturnData = SaveForeCastData((ForecastHeader)((Object[])input.Params)[1], strSessionId) });

                    case TransMethods.DeleteForeCastData:
                        return Compression.Convert(new Output { ReturnData = DeleteForeCastData((Int32)((Object[])input.Params)[1], strSessionId) });

                    case TransMethods.SearchForecast:
                        // Index 4 must be a boxed DateTime.
                        return Compression.Convert(new Output { ReturnData = SearchForecast((String)((Object[])input.Params)[1], (Int32)((Object[])input.Params)[2], (Int32)((Object[])input.Params)[3], (DateTime)((Object[])input.Params)[4], strSessionId) });

                    #region QC

                    case TransMethods.GetMaxNoForQCTestDef:
                        // GetMaxNoForQCTestDef takes a string.
                        return Compression.Convert(new Output { ReturnData = GetMaxNoForQCTestDef((String)((Object[])input.Params)[1], strSessionId) });

                    case TransMethods.GetQCTestDefDtls:
                        Output objQCTestDefDtls = new Output();
                        string strQCTestDefMessage = string.Empty;
                        // Index 5 seeds the record count passed by ref. The count the call leaves
                        // there comes back in Status, next to the message from the out argument.
                        int intQCTestDefRecords = (Int32)((Object[])input.Params)[5];
                        // Index 3 is a RecordOrder value and index 4 a boxed Int32; the by-ref
                        // message fills Message.
                        objQCTestDefDtls.ReturnData = GetQCTestDefDtls((Int32)((Object[])input.Params)[1], (String)((Object[])input.Params)[2], ref strQCTestDefMessage,
                                                                       (RecordOrder)((Object[])input.Params)[3], (Int32)((Object[])input.Params)[4], ref intQCTestDefRecords, strSessionId);
                        objQCTestDefDtls.Message = strQCTestDefMessage;
                        objQCTestDefDtls.Status = intQCTestDefRecords;
                        return Compression.Convert(objQCTestDefDtls);

                    case TransMethods.SaveQCTestDefDtls:
                        Output objSaveQCTestDef = new Output();
                        string strSaveQCTestDefMessage = string.Empty;
                        // The by-ref message starts empty and is copied into Message.
                        objSaveQCTestDef.ReturnData = SaveQCTestDefDtls((TestDefinitionHeader)((Object[])input.Params)[1], ref strSaveQCTestDefMessage, strSessionId);
                        objSaveQCTestDef.Message = strSaveQCTestDefMessage;
                        return Compression.Convert(objSaveQCTestDef);

                    case TransMethods.DeleteQCTestDefDtls:
                        Output objDeleteQCTestDef = new Output();
                        string strDeleteQCTestDefMessage = string.Empty;
                        // Index 1 must be a List of TestDefinitionHeader, not an array.
                        objDeleteQCTestDef.ReturnData = DeleteQCTestDefDtls((List<TestDefinitionHeader>)((Object[])input.Params)[1], ref strDeleteQCTestDefMessage, strSessionId);
                        objDeleteQCTestDef.Message = strDeleteQCTestDefMessage;
                        return Compression.Convert(objDeleteQCTestDef);

                    case TransMethods.CheckTestNameExists:
                        // A single string is read.
                        return Compression.Convert(new Output { ReturnData = CheckTestNameExists((String)((Object[])input.Params)[1], strSessionId) });

                    case TransMethods.GetMaxNoForQCRequisition:
                        // A single string is read.
                        return Compression.Convert(new Output { ReturnData = GetMaxNoForQCRequisition((String)((Object[])input.Params)[1], strSessionId) });

                    case TransMethods.QCGetRequisitionDtls:
                        Output objQCRequisitionDtls = new Output();
                        string strQCRequisitionMessage = string.Empty;
                        // Same paging pattern as GetQCTestDefDtls, with one extra Int32 at index 6
                        // passed after the session id.
                        int intQCRequisitionRecords = (Int32)((Object[])input.Params)[5];
                        objQCRequisitionDtls.ReturnData = QCGetRequisitionDtls((Int32)((Object[])input.Params)[1], (String)((Object[])input.Params)[2], ref strQCRequisitionMessage,
                                                                               (RecordOrder)((Object[])input.Params)[3], (Int32)((Object[])input.Params)[4], ref intQCRequisitionRecords,
                                                                               strSessionId, (Int32)((Object[])input.Params)[6]);
                        objQCRequisitionDtls.Message = strQCRequisitionMessage;
                        objQCRequisitionDtls.Status = intQCRequisitionRecords;
                        return Compression.Convert(objQCRequisitionDtls);

                    case TransMethods.SaveQcRequisitionData:
                        // SaveQcRequisitionData takes a QcRequisitionHeader.
                        return Compression.Convert(new Output { ReturnData = SaveQcRequisitionData((QcRequisitionHeader)((Object[])input.Params)[1], strSessionId) });

                    case TransMethods.DeleteQCRequisitionData:
                        Output objDeleteQCRequisition = new Output();
                        string strDeleteQCRequisitionMessage = string.Empty;
                        // Index 1 must be a List of QcRequisitionHeader.
                        objDeleteQCRequisition.ReturnData = DeleteQCRequisitionData((List<QcRequisitionHeader>)((Object[])input.Params)[1], ref strDeleteQCRequisitionMessage, strSessionId);
                        objDeleteQCRequisition.Message = strDeleteQCRequisitionMessage;
                        return Compression.Convert(objDeleteQCRequisition);

                    case TransMethods.SaveRequisionSetting:
                        // SaveRequisionSetting takes a RequisionSettings and a boxed Int32.
                        return Compression.Convert(new Output { ReturnData = SaveRequisionSetting((RequisionSettings)((Object[])input.Params)[1], (Int32)((Object[])input.Params)[2], strSessionId) });

                    case TransMethods.LoadRequisionSetting:
                        // Three boxed Int32 values are read.
                        return Compression.Convert(new Output { ReturnData = LoadRequisionSetting((Int32)((Object[])input.Params)[1], (Int32)((Object[])input.Params)[2], (Int32)((Object[])input.Params)[3], strSessionId) });

                    case TransMethods.LoadRequisionSettingsBasedOnProduct:
                        // Three boxed Int32 values, a string and a boxed Int64 at index 5 are
                        // read.
                        return Compression.Convert(new Output
                        {
                            ReturnData = LoadRequisionSettingsBasedOnProduct((Int32)((Object[])input.Params)[1], (Int32)((Object[])input.Params)[2], (Int32)((Object[])input.Params)[3],
                                                                             (String)((Object[])input.Params)[4], (Int64)((Object[])input.Params)[5], strSessionId)
                        });

                    case TransMethods.LoadVoucherDataToPrint:
                        // Index 4 must be a boxed Int64 and index 5 a VWVoucherFields array.
                        return Compression.Convert(new Output
                        {
                            ReturnData = LoadVoucherDataToPrint((Int32)((Object[])input.Params)[1], (Int32)((Object[])input.Params)[2], (String)((Object[])input.Params)[3],
                                                                (Int64)((Object[])input.Params)[4], (VWVoucherFields[])((Object[])input.Params)[5], strSessionId)
                        });

                    case TransMethods.LoadQCEnabledVocherTypes:
                        // No request arguments are read.
                        return Compression.Convert(new Output { ReturnData = LoadQCEnabledVocherTypes(strSessionId) });

                    case TransMethods.LoadExistingProductsOnTestSelection:
                        // One boxed Int32 is read, as in LoadGroupProducts below.
                        return Compression.Convert(new Output { ReturnData = LoadExistingProductsOnTestSelection((Int32)((Object[])input.Params)[1], strSessionId) });

                    case TransMethods.LoadGroupProducts:
                        return Compression.Convert(new Output { ReturnData = LoadGroupProducts((Int32)((Object[])input.Params)[1], strSessionId) });

                    case TransMethods.SaveMapTestToProduct:
                        // Index 1 must be a List of QCMapTestToProduct.
                        return Compression.Convert(new Output { ReturnData = SaveMapTestToProduct((List<QCMapTestToProduct>)((Object[])input.Params)[1], strSessionId) });

                    case TransMethods.DeleteQCMapProduct:
                        // One boxed Int32 is read.
                        return Compression.Convert(new Output { ReturnData = DeleteQCMapProduct((Int32)((Object[])input.Params)[1], strSessionId) });

                    case TransMethods.GetMaxNoForSampleCheck:
                        // A single string is read.
                        return Compression.Convert(new Output { ReturnData = GetMaxNoForSampleCheck((String)((Object[])input.Params)[1], strSessionId) });

                    case TransMethods.GetQCSampleCheckData:
                        Output objQCSampleCheck = new Output();
                        string strQCSampleCheckMessage = string.Empty;
                        // Index 5 seeds the by-ref record count, and its final value is returned
                        // in Status.
                        int intQCSampleCheckRecords = (Int32)((Object[])input.Params)[5];
                        objQCSampleCheck.ReturnData = GetQCSampleCheckData((Int32)((Object[])input.Params)[1], (String)((Object[])input.Params)[2], ref strQCSampleCheckMessage,
                                                                           (RecordOrder)((Object[])input.Params)[3], (Int32)((Object[])input.Params)[4], ref intQCSampleCheckRecords, strSessionId);
                        objQCSampleCheck.Message = strQCSampleCheckMessage;
                        objQCSampleCheck.Status = intQCSampleCheckRecords;
                        return Compression.Convert(objQCSampleCheck);

                    case TransMethods.GetQcSampleCheckParamData:
                        // One boxed Int32 is read.
                        return Compression.Convert(new Output { ReturnData = GetQcSampleCheckParamData((Int32)((Object[])input.Params)[1], strSessionId) });

                    case TransMethods.SaveQcSampleCheckData:
                        // A QcSampleCheckHeader and a List of int are read.
                        return Compression.Convert(new Output { ReturnData = SaveQcSampleCheckData((QcSampleCheckHeader)((Object[])input.Params)[1], (List<int>)((Object[])input.Params)[2], strSessionId) });

                    case TransMethods.DeleteQCSampleCheckData:
                        Output objDeleteQCSampleCheck = new Output();
                        string strDeleteQCSampleCheckMessage = string.Empty;
                        // Index 1 must be a List of IdNamePair; the by-ref message goes to
                        // Message.
                        objDeleteQCSampleCheck.ReturnData = DeleteQCSampleCheckData((List<IdNamePair>)((Object[])input.Params)[1], ref strDeleteQCSampleCheckMessage, strSessionId);
                        objDeleteQCSampleCheck.Message = strDeleteQCSampleCheckMessage;
                        return Compression.Convert(objDeleteQCSampleCheck);

                    case TransMethods.GetQcRequistionTestStatusData:
                        // One boxed Int32 is read.
                        return Compression.Convert(new Output { ReturnData = GetQcRequistionTestStatusData((Int32)((Object[])input.Params)[1], strSessionId) });

                    #endregion QC

                    #region MRP Planning

                    case TransMethods.GetReleaseProductionOrderData:
                        // Index 1 must be a boxed Int64, as in GetReleasePrefPOData below.
                        return Compression.Convert(new Output { ReturnData = GetReleaseProductionOrderData((Int64)((Object[])input.Params)[1], strSessionId) });

                    case TransMethods.GetReleasePrefPOData:
                        return Compression.Convert(new Output { ReturnData = GetReleasePrefPOData((Int64)((Object[])input.Params)[1], strSessionId) });

                    case TransMethods.SaveReleaseProductionOrderData:
                        Output objReleaseProductionOrder = new Output();
                        // The message and data array are seeded from indices 3 and 2 and passed by
                        // ref. Only the method result goes back to the client; their updated
                        // values are not returned.
                        string strReleaseMessage = (String)((Object[])input.Params)[3];
                        string[] arReleaseData = (string[])((Object[])input.Params)[2];
                        // Index 1 is cast to Param, the same wrapper type this method receives,
                        // and index 4 is a boxed Int32.
                        objReleaseProductionOrder.ReturnData = SaveReleaseProductionOrderData((Param)((Object[])input.Params)[1], ref arReleaseData, ref strReleaseMessage,
                                                                                              (Int32)((Object[])input.Params)[4], strSessionId);
                        return Compression.Convert(objReleaseProductionOrder);

                    // 028's voucher entry: a production order whose purchase is pending stops the voucher
                    case TransMethods.IsPOExistsForAProduction:
                    case TransMethods.CheckIfProcurementIsDoneForPO:
                        // Both codes send a boxed Int64.
                        return Compression.Convert(new Output { ReturnData = CheckIfProcurementIsDoneForPO((Int64)((Object[])input.Params)[1], strSessionId) });

                    case TransMethods.GetMRPDocsData:
                        // The session id is passed before index 10, and index 7 must be a List of
                        // FocusTags.
                        return Compression.Convert(new Output
                        {
                            ReturnData = GetMRPDocsData((Int32)((Object[])input.Params)[1], (Int32)((Object[])input.Params)[2], (Int32)((Object[])input.Params)[3],
                                                        (Int32)((Object[])input.Params)[4], (Int32)((Object[])input.Params)[5], (Int32)((Object[])input.Params)[6],
                                                        (List<FocusTags>)((Object[])input.Params)[7], (Int32)((Object[])input.Params)[8], (Int32)((Object[])input.Params)[9],
                                                        strSessionId, (Int32)((Object[])input.Params)[10])
                        });

                    case TransMethods.GetProductsPolicyInfo:
                        // A string and a boxed Int32 are read.
                        return Compression.Convert(new Output { ReturnData = GetProductsPolicyInfo((String)((Object[])input.Params)[1], (Int32)((Object[])input.Params)[2], strSessionId) });

                    case TransMethods.MRPRaisePO:
                        // A List of MRPOrdersToRaise and a boxed Int32 are read.
                        return Compression.Convert(new Output { ReturnData = MRPRaisePO((List<MRPOrdersToRaise>)((Object[])input.Params)[1], (Int32)((Object[])input.Params)[2], strSessionId) });

                    case TransMethods.MRPSavePIOForBOMandPRT:
                        // Index 1 must be a List of MRPPRTBOMData.
                        return Compression.Convert(new Output { ReturnData = MRPSavePIOForBOMandPRT((List<MRPPRTBOMData>)((Object[])input.Params)[1], strSessionId) });

                    case TransMethods.MRPGetProductionDetails:
                        // One boxed Int32 is read.
                        return Compression.Convert(new Output { ReturnData = MRPGetProductionDetails((Int32)((Object[])input.Params)[1], strSessionId) });

                    case TransMethods.MRPSaveIssueToProductionNew:
                        // Index 1 must be a List of MRPIssToProd.
                        return Compression.Convert(new Output { ReturnData = MRPSaveIssueToProductionNew((List<MRPIssToProd>)((Object[])input.Params)[1], strSessionId) });

                    case TransMethods.UpdatePDRQuantity:
                        Output objUpdatePDRQuantity = new Output();
                        // Index 2 must be a boxed Decimal.
                        UpdatePDRQuantity((Int32)((Object[])input.Params)[1], (Decimal)((Object[])input.Params)[2], (Int32)((Object[])input.Params)[3], strSessionId);
                        // ReturnData is the constant 1 once UpdatePDRQuantity returns. Any failure
                        // other than an invalid session propagates as an exception, so 1 only
                        // means the call completed.
                        objUpdatePDRQuantity.ReturnData = 1;
                        return Compression.Convert(objUpdatePDRQuantity);

                    case TransMethods.UpdateMRPDoneStatus:
                        Output objUpdateMRPDoneStatus = new Output();
                        // Index 1 must be a boxed Int64.
                        UpdateMRPDoneStatus((Int64)((Object[])input.Params)[1], strSessionId);
                        // As with UpdatePDRQuantity, 1 means only that the call returned without
                        // throwing.
                        objUpdateMRPDoneStatus.ReturnData = 1;
                        return Compression.Convert(objUpdateMRPDoneStatus);

                    case TransMethods.MRPGetMaxLeadTimeForRM:
                        // Index 1 must be a List of MRPProductionDetails.
                        return Compression.Convert(new Output { ReturnData = MRPGetMaxLeadTimeForRM((List<MRPProductionDetails>)((Object[])input.Params)[1], strSessionId) });

                    case TransMethods.CorrectPDRTableData:
                        Output objCorrectPDRTableData = new Output();
                        // Index 1 must be a boxed Int64.
                        CorrectPDRTableData((Int64)((Object[])input.Params)[1], strSessionId);
                        // The fixed 1 signals completion only. The method itself returns nothing.
                        objCorrectPDRTableData.ReturnData = 1;
                        return Compression.Convert(objCorrectPDRTableData);

                    case TransMethods.MRPRaiseIssueToProduction:
                        Output objRaiseIssueToProduction = new Output();
                        // Index 1 must be a List of MRPIssueToProduction.
                        MRPRaiseIssueToProduction((List<MRPIssueToProduction>)((Object[])input.Params)[1], strSessionId);
                        // The fixed 1 signals completion only. The method itself returns nothing.
                        objRaiseIssueToProduction.ReturnData = 1;
                        return Compression.Convert(objRaiseIssueToProduction);

                    case TransMethods.MRPInsertInProdOrderLinksTable:
                        // Index 1 must be a List of MRPProductionOrderLinks.
                        return Compression.Convert(new Output { ReturnData = MRPInsertInProdOrderLinksTable((List<MRPProductionOrderLinks>)((Object[])input.Params)[1], strSessionId) });

                    case TransMethods.MRPRaiseStockReservation:
                        // Index 1 must be a List of MRPStockReservation.
                        return Compression.Convert(new Output { ReturnData = MRPRaiseStockReservation((List<MRPStockReservation>)((Object[])input.Params)[1], strSessionId) });

                    case TransMethods.MRPRaiseDependentOrders:
                        // Three lists are read: MRPPurchaseOrder, MRPStockReservation and
                        // MRPIssueToProduction.
                        return Compression.Convert(new Output
                        {
                            ReturnData = MRPRaiseDependentOrders((List<MRPPurchaseOrder>)((Object[])input.Params)[1], (List<MRPStockReservation>)((Object[])input.Params)[2],
                                                                 (List<MRPIssueToProduction>)((Object[])input.Params)[3], strSessionId)
                        });

                    case TransMethods.MRPRaisePurchaseOrder:
                        // The status flag is seeded from index 4 and the count from index 5, and
                        // both are passed by ref. The updated flag goes back in Status and the
                        // message in Message; the count is not returned.
                        bool blnPOStatus = (Boolean)((Object[])input.Params)[4];
                        string strPOMessage = "";
                        int intPOCount = (Int32)((Object[])input.Params)[5];
                        // ReturnData is assigned first, so Status and Message read the by-ref
                        // values the call wrote.
                        return Compression.Convert(new Output
                        {
                            ReturnData = MRPRaisePurchaseOrder((List<MRPPurchaseOrder>)((Object[])input.Params)[1], (List<MRPStockReservation>)((Object[])input.Params)[2],
                                                               (List<MRPIssueToProduction>)((Object[])input.Params)[3], ref blnPOStatus, ref strPOMessage, ref intPOCount, strSessionId),
                            Status = blnPOStatus,
                            Message = strPOMessage
                        });

                    case TransMethods.MRPRaiseProductionOrder:
                        // Index 4 seeds the status string passed by ref. Its updated value is
                        // returned in Status.
                        string strProdOrderStatus = (String)((Object[])input.Params)[4];
                        // ReturnData is assigned before Status, so Status holds the string as
                        // MRPRaiseProductionOrder left it.
                        return Compression.Convert(new Output
                        {
                            ReturnData = MRPRaiseProductionOrder((List<MRPProductionOrder>)((Object[])input.Params)[1], (List<MRPStockReservation>)((Object[])input.Params)[2],
                                                                 (List<MRPIssueToProduction>)((Object[])input.Params)[3], ref strProdOrderStatus, strSessionId),
                            Status = strProdOrderStatus
                        });

                    case TransMethods.MRPGetBOMExplodedWithAlternative:
                        // Indices 3 and 4 must be boxed Double values; a boxed Decimal fails.
                        // Eleven values are read in all.
                        return Compression.Convert(new Output
                        {
                            ReturnData = MRPGetBOMExplodedWithAlternative((Int64)((Object[])input.Params)[1], (Int64)((Object[])input.Params)[2], (Double)((Object[])input.Params)[3],
                                                                          (Double)((Object[])input.Params)[4], (Int64)((Object[])input.Params)[5], (Boolean)((Object[])input.Params)[6],
                                                                          (Int32)((Object[])input.Params)[7], (Int32)((Object[])input.Params)[8], (Int32)((Object[])input.Params)[9],
                                                                          (Boolean)((Object[])input.Params)[10], (Boolean)((Object[])input.Params)[11], strSessionId)
                        });

                    case TransMethods.GetAvalableStockToReserve:
                        // Index 1 must be a List of StockStruct, as in GetStocksToReserve below.
                        return Compression.Convert(new Output { ReturnData = GetAvalableStockToReserve((List<StockStruct>)((Object[])input.Params)[1], strSessionId) });

                    case TransMethods.GetStocksToReserve:
                        return Compression.Convert(new Output { ReturnData = GetStocksToReserve((List<StockStruct>)((Object[])input.Params)[1], strSessionId) });

                    case TransMethods.UpdateVariantId:
                        // Three boxed Int32 values, three Booleans and a boxed Int32 are read.
                        return Compression.Convert(new Output
                        {
                            ReturnData = UpdateVariantId((Int32)((Object[])input.Params)[1], (Int32)((Object[])input.Params)[2], (Int32)((Object[])input.Params)[3],
                                                         (Boolean)((Object[])input.Params)[4], (Boolean)((Object[])input.Params)[5], (Boolean)((Object[])input.Params)[6],
                                                         (Int32)((Object[])input.Params)[7], strSessionId)
                        });

                    case TransMethods.MRPSavePDR:
                        // A single MRPPRTBOMData, not a list, is read.
                        return Compression.Convert(new Output { ReturnData = MRPSavePDR((MRPPRTBOMData)((Object[])input.Params)[1], strSessionId) });

                    case TransMethods.DeleteExtraPDR:
                        // One boxed Int32 is read.
                        return Compression.Convert(new Output { ReturnData = DeleteExtraPDR((Int32)((Object[])input.Params)[1], strSessionId) });

                    case TransMethods.GetDependentRequirementData:
                        // A boxed Int32, a boxed Int64 and a boxed Int32 are read, and the
                        // constant 1 is passed last, where the GetDependentProductionRequirement
                        // case passes 2.
                        return Compression.Convert(new Output { ReturnData = GetDependentRequirementData((Int32)((Object[])input.Params)[1], (Int64)((Object[])input.Params)[2], (Int32)((Object[])input.Params)[3], strSessionId, 1) });

                    case TransMethods.GetProcurementPosting:
                        Output objProcurementPosting = new Output();
                        // The order list goes in by ref and may be replaced. Status returns
                        // whatever list the call left in lstOrdersToRaise. The remaining arguments
                        // are read out of index order: 2, 4, 5, 6, then 3, 7, 8, 9.
                        List<MRPOrderToRaiseDPR> lstOrdersToRaise = (List<MRPOrderToRaiseDPR>)((Object[])input.Params)[1];
                        objProcurementPosting.ReturnData = GetProcurementPosting(ref lstOrdersToRaise, (List<MRPStockReservation>)((Object[])input.Params)[2], (Int32)((Object[])input.Params)[4],
                                                                                 (string[])((Object[])input.Params)[5], (Int32)((Object[])input.Params)[6], (FocusTagStruct)((Object[])input.Params)[3],
                                                                                 (Int32)((Object[])input.Params)[7], (Int32)((Object[])input.Params)[8], (Int32)((Object[])input.Params)[9], strSessionId);
                        objProcurementPosting.Status = lstOrdersToRaise;
                        return Compression.Convert(objProcurementPosting);

                    case TransMethods.GetRecentVendorHistory:
                        // One boxed Int32 is read.
                        return Compression.Convert(new Output { ReturnData = GetRecentVendorHistory((Int32)((Object[])input.Params)[1], strSessionId) });

                    case TransMethods.SaveProductionOrderSeries:
                        // SaveProductionOrderSeries takes a ProductionOrderSeriesNew; the other
                        // series cases below read nothing after the code.
                        return Compression.Convert(new Output { ReturnData = SaveProductionOrderSeries((ProductionOrderSeriesNew)((Object[])input.Params)[1], strSessionId) });

                    case TransMethods.LoadProductionOrderSeries:
                        return Compression.Convert(new Output { ReturnData = LoadProductionOrderSeries(strSessionId) });

                    case TransMethods.GetProductionOrderSeries:
                        return Compression.Convert(new Output { ReturnData = GetProductionOrderSeries(strSessionId) });

                    case TransMethods.DeleteProductionOrderSeries:
                        return Compression.Convert(new Output { ReturnData = DeleteProductionOrderSeries(strSessionId) });

                    case TransMethods.GetProductionOrderLanding:
                        Output objProductionOrderLanding = new Output();
                        string strLandingMessage = string.Empty;
                        // Index 3 seeds the by-ref record count, and its final value goes back in
                        // Status. Indices 4 and 5 are a Boolean and an Int32.
                        int intLandingRecords = (Int32)((Object[])input.Params)[3];
                        objProductionOrderLanding.ReturnData = GetProductionOrderLanding((Int32)((Object[])input.Params)[1], ref strLandingMessage, (Int32)((Object[])input.Params)[2],
                                                                                         ref intLandingRecords, (Boolean)((Object[])input.Params)[4], (Int32)((Object[])input.Params)[5], strSessionId);
                        objProductionOrderLanding.Message = strLandingMessage;
                        objProductionOrderLanding.Status = intLandingRecords;
                        return Compression.Convert(objProductionOrderLanding);

                    case TransMethods.GetProductionOrderLandingAllRecords:
                        Output objLandingAllRecords = new Output();
                        string strLandingAllMessage = string.Empty;
                        // Same layout as GetProductionOrderLanding: index 3 seeds the by-ref count
                        // that is returned in Status.
                        int intLandingAllRecords = (Int32)((Object[])input.Params)[3];
                        objLandingAllRecords.ReturnData = GetProductionOrderLandingAllRecords((Int32)((Object[])input.Params)[1], ref strLandingAllMessage, (Int32)((Object[])input.Params)[2],
                                                                                              ref intLandingAllRecords, (Boolean)((Object[])input.Params)[4], (Int32)((Object[])input.Params)[5], strSessionId);
                        objLandingAllRecords.Message = strLandingAllMessage;
                        objLandingAllRecords.Status = intLandingAllRecords;
                        return Compression.Convert(objLandingAllRecords);

                    case TransMethods.GetAdvanceFilterProdOrderLanding:
                        Output objAdvanceFilterLanding = new Output();
                        string strAdvanceFilterMessage = string.Empty;
                        // Index 4 seeds the by-ref record count returned in Status. Message is
                        // always the empty string set above.
                        int intAdvanceFilterRecords = (Int32)((Object[])input.Params)[4];
                        objAdvanceFilterLanding.ReturnData = GetAdvanceFilterProdOrderLanding((Int32)((Object[])input.Params)[1], (Int32)((Object[])input.Params)[2], (Int32)((Object[])input.Params)[3],
                                                                                              ref intAdvanceFilterRecords, (String)((Object[])input.Params)[5], (String)((Object[])input.Params)[6],
                                                                                              (Boolean)((Object[])input.Params)[7], strSessionId);
                        objAdvanceFilterLanding.Message = strAdvanceFilterMessage;
                        objAdvanceFilterLanding.Status = intAdvanceFilterRecords;
                        return Compression.Convert(objAdvanceFilterLanding);

                    case TransMethods.GetMaxMRPProductionOrder:
                        // Nothing after the code is read.
                        return Compression.Convert(new Output { ReturnData = GetMaxMRPProductionOrder(strSessionId) });

                    case TransMethods.GetMRPProductionOrders:
                        // A boxed Int64 and a string are read.
                        return Compression.Convert(new Output { ReturnData = GetMRPProductionOrders((Int64)((Object[])input.Params)[1], (String)((Object[])input.Params)[2], strSessionId) });

                    case TransMethods.SaveRaisePO:
                        // A boxed Int64, two Booleans and two strings are read.
                        return Compression.Convert(new Output
                        {
                            ReturnData = SaveRaisePO((Int64)((Object[])input.Params)[1], (Boolean)((Object[])input.Params)[2], (Boolean)((Object[])input.Params)[3],
                                                     (String)((Object[])input.Params)[4], (String)((Object[])input.Params)[5], strSessionId)
                        });

                    case TransMethods.GetSellingAndBuyingrates:
                        // One boxed Int32 is read.
                        return Compression.Convert(new Output { ReturnData = GetSellingAndBuyingrates((Int32)((Object[])input.Params)[1], strSessionId) });

                    case TransMethods.GetRaisedProductionOrder:
                        // Index 1 must be a boxed Int64.
                        return Compression.Convert(new Output { ReturnData = GetRaisedProductionOrder((Int64)((Object[])input.Params)[1], strSessionId) });

                    case TransMethods.GetDependentProductionRequirement:
                        // Index 2 goes through Convert.ToInt64, so a boxed int is accepted there,
                        // and the constant 2 is passed last.
                        return Compression.Convert(new Output
                        {
                            ReturnData = GetDependentProductionRequirement((Int32)((Object[])input.Params)[1], Convert.ToInt64(((Object[])input.Params)[2]),
                                                                           (Int32)((Object[])input.Params)[3], (Int32)((Object[])input.Params)[4], strSessionId, 2)
                        });

                    case TransMethods.DeleteMRPProductionOrder:
                        Output objDeleteMRPProductionOrder = new Output();
                        string strDeleteMRPProductionOrder = string.Empty;
                        objDeleteMRPProductionOrder.ReturnData = DeleteMRPProductionOrder((Int64[])((Object[])input.Params)[1], ref strDeleteMRPProductionOrder, strSessionId);
                        // Trailing commas are stripped from the message, for example "12,13,"
                        // becomes "12,13".
                        objDeleteMRPProductionOrder.Message = strDeleteMRPProductionOrder.TrimEnd(',');
                        return Compression.Convert(objDeleteMRPProductionOrder);

                    case TransMethods.CloseMRPProductionOrder:
                        // The session id is passed second, before indices 2 to 4.
                        return Compression.Convert(new Output
                        {
                            ReturnData = CloseMRPProductionOrder((Int64)((Object[])input.Params)[1], strSessionId, (Int32)((Object[])input.Params)[2],
                                                                 (Int32)((Object[])input.Params)[3], (ProdPreferences)((Object[])input.Params)[4])
                        });

                    case TransMethods.GetProductionBOMBody:
                        // A Boolean, a boxed Int32 and a boxed Decimal are read.
                        return Compression.Convert(new Output { ReturnData = GetProductionBOMBody((Boolean)((Object[])input.Params)[1], (Int32)((Object[])input.Params)[2], (Decimal)((Object[])input.Params)[3], strSessionId) });

                    case TransMethods.GetBomAuthorization:
                        // One boxed Int32 is read.
                        return Compression.Convert(new Output { ReturnData = GetBomAuthorization((Int32)((Object[])input.Params)[1], strSessionId) });

                    case TransMethods.UpdateAllBomAuthorize:
                        // A List of BomAuthorization and a boxed Int32 are read.
                        return Compression.Convert(new Output { ReturnData = UpdateAllBomAuthorize((List<BomAuthorization>)((Object[])input.Params)[1], (Int32)((Object[])input.Params)[2], strSessionId) });

                    case TransMethods.GetBOMDetails:
                        Output objBOMDetails = new Output();
                        string strBOMDetailsMessage = string.Empty;
                        // Index 5 seeds the by-ref record count returned in Status. The Boolean at
                        // index 6 is optional and defaults to false.
                        int intBOMDetailsRecords = (Int32)((Object[])input.Params)[5];
                        bool blnBOMDetailsFlag = false;
                        if (((Object[])input.Params).Length > 6)
                        {
                            blnBOMDetailsFlag = (Boolean)((Object[])input.Params)[6];
                        }
                        // Index 3 is a RecordOrderBom value. Example: a six-element request passes
                        // false, and a seven-element one passes the boxed Boolean at index 6.
                        objBOMDetails.ReturnData = GetBOMDetails((Int32)((Object[])input.Params)[1], (Int32)((Object[])input.Params)[2], ref strBOMDetailsMessage,
                                                                 (RecordOrderBom)((Object[])input.Params)[3], (Int32)((Object[])input.Params)[4], ref intBOMDetailsRecords,
                                                                 strSessionId, blnBOMDetailsFlag);
                        objBOMDetails.Message = strBOMDetailsMessage;
                        objBOMDetails.Status = intBOMDetailsRecords;
                        return Compression.Convert(objBOMDetails);

                    case TransMethods.GetPIODetails:
                        Output objPIODetails = new Output();
                        string strPIODetailsMessage = string.Empty;
                        // Index 5 seeds the by-ref record count returned in Status. Index 6 must
                        // be present here, because it is read without a length check.
                        int intPIODetailsRecords = (Int32)((Object[])input.Params)[5];
                        // Index 3 is a RecordOrderPIO value, and the Boolean from index 6 is
                        // passed before the by-ref count.
                        objPIODetails.ReturnData = GetPIODetails((Int32)((Object[])input.Params)[1], (String)((Object[])input.Params)[2], ref strPIODetailsMessage,
                                                                 (RecordOrderPIO)((Object[])input.Params)[3], (Int32)((Object[])input.Params)[4], (Boolean)((Object[])input.Params)[6],
                                                                 ref intPIODetailsRecords, strSessionId);
                        objPIODetails.Message = strPIODetailsMessage;
                        objPIODetails.Status = intPIODetailsRecords;
                        return Compression.Convert(objPIODetails);

                    case TransMethods.GetMaxPIO:
                        // A single string is read.
                        return Compression.Convert(new Output { ReturnData = GetMaxPIO((String)((Object[])input.Params)[1], strSessionId) });

                    case TransMethods.GetPIOData:
                        // A boxed Int32 and a string are read.
                        return Compression.Convert(new Output { ReturnData = GetPIOData((Int32)((Object[])input.Params)[1], (String)((Object[])input.Params)[2], strSessionId) });

                    case TransMethods.SaveMRPPIO:
                        // An MRPPIO and a Boolean are read.
                        return Compression.Convert(new Output { ReturnData = SaveMRPPIO((MRPPIO)((Object[])input.Params)[1], (Boolean)((Object[])input.Params)[2], strSessionId) });

                    case TransMethods.DeleteMRPPIO:
                        string strDeleteMRPPIO = string.Empty;
                        // ReturnData is assigned before Message in the initializer, so Message
                        // holds what DeleteMRPPIO wrote into strDeleteMRPPIO.
                        return Compression.Convert(new Output { ReturnData = DeleteMRPPIO((Int32[])((Object[])input.Params)[1], ref strDeleteMRPPIO, strSessionId), Message = strDeleteMRPPIO });

                    case TransMethods.GetFocusTags:
                        Output objFocusTags = new Output();
                        int intFocusTagType = 0;
                        // The tag type defaults to 0 unless the array has at least 3 elements.
                        if (((Object[])input.Params).Length >= 3)
                        {
                            intFocusTagType = (Int32)((Object[])input.Params)[2];
                        }
                        // Example: { GetFocusTags, 4 } passes tag type 0; the session id is passed
                        // before the tag type.
                        objFocusTags.ReturnData = GetFocusTags((Int32)((Object[])input.Params)[1], strSessionId, intFocusTagType);
                        return Compression.Convert(objFocusTags);

                    case TransMethods.GetPIOPlannedStatus:
                        Output objPIOPlannedStatus = new Output();
                        decimal decPlannedQty = default(decimal);
                        // decPlannedQty starts at zero before the by-ref call.
                        objPIOPlannedStatus.ReturnData = GetPIOPlannedStatus((Int32)((Object[])input.Params)[1], ref decPlannedQty, strSessionId);
                        // The planned quantity from the out argument is returned in Status.
                        objPIOPlannedStatus.Status = decPlannedQty;
                        return Compression.Convert(objPIOPlannedStatus);

                    case TransMethods.GetSearchPIOData:
                        Output objSearchPIOData = new Output();
                        int intSearchPIORecords = (Int32)((Object[])input.Params)[4];
                        // Index 4 seeds the by-ref record count; only ReturnData is sent back.
                        objSearchPIOData.ReturnData = GetSearchPIOData((Int32)((Object[])input.Params)[1], (Int32)((Object[])input.Params)[2], (Int32)((Object[])input.Params)[3],
                                                                       ref intSearchPIORecords, strSessionId);
                        return Compression.Convert(objSearchPIOData);

                    case TransMethods.SaveRouting:
                        Output objSaveRouting = new Output();
                        int intRoutingStatus = 0;
                        string strRoutingMessage = string.Empty;
                        // The by-ref status and message start at 0 and empty and are copied to
                        // Status and Message; the Boolean from index 2 follows them.
                        objSaveRouting.ReturnData = SaveRouting((RoutingHeader)((Object[])input.Params)[1], ref intRoutingStatus, ref strRoutingMessage,
                                                                (Boolean)((Object[])input.Params)[2], strSessionId);
                        objSaveRouting.Status = intRoutingStatus;
                        objSaveRouting.Message = strRoutingMessage;
                        return Compression.Convert(objSaveRouting);

                    case TransMethods.ScheduleTheHierarchy:
                        Output objScheduleHierarchy = new Output();
                        string strScheduleMessage = string.Empty;
                        // Index 1 is a Hierarchy array, index 2 an FDateTime and index 3 a
                        // Boolean; the by-ref message fills Message.
                        objScheduleHierarchy.ReturnData = ScheduleTheHierarchy((Hierarchy[])((Object[])input.Params)[1], (FDateTime)((Object[])input.Params)[2], ref strScheduleMessage,
                                                                               (Boolean)((Object[])input.Params)[3], strSessionId);
                        objScheduleHierarchy.Message = strScheduleMessage;
                        return Compression.Convert(objScheduleHierarchy);

                    case TransMethods.ProductCosting:
                        Output objProductCosting = new Output();
                        string strProductCostingMessage = string.Empty;
                        // Eight values are read, including four lists and two boxed Int32 values
                        // at indices 6 and 7.
                        objProductCosting.ReturnData = ProductCosting((Costing)((Object[])input.Params)[1], (List<TotalPlannedDetailsAtThisLevel>)((Object[])input.Params)[2],
                                                                      (List<ExtraFields>)((Object[])input.Params)[3], (List<ExtraFields>)((Object[])input.Params)[4],
                                                                      (Boolean)((Object[])input.Params)[5], (Int32)((Object[])input.Params)[6], (Int32)((Object[])input.Params)[7],
                                                                      (List<DetailCosting>)((Object[])input.Params)[8], strSessionId);
                        objProductCosting.Message = strProductCostingMessage;
                        return Compression.Convert(objProductCosting);

                    case TransMethods.GetRoutingData:
                        Output objRoutingData = new Output();
                        string strRoutingDataMessage = string.Empty;
                        // One boxed Int32 is read.
                        objRoutingData.ReturnData = GetRoutingData((Int32)((Object[])input.Params)[1], strSessionId);
                        objRoutingData.Message = strRoutingDataMessage;
                        return Compression.Convert(objRoutingData);

                    case TransMethods.UpdateRouting:
                        Output objUpdateRouting = new Output();
                        int intUpdateRoutingStatus = 0;
                        string strUpdateRoutingMessage = string.Empty;
                        // A RoutingHeader is read; the by-ref status starts at 0.
                        objUpdateRouting.ReturnData = UpdateRouting((RoutingHeader)((Object[])input.Params)[1], ref intUpdateRoutingStatus, strSessionId);
                        objUpdateRouting.Message = strUpdateRoutingMessage;
                        return Compression.Convert(objUpdateRouting);

                    case TransMethods.DeleteSchedule:
                        // Index 1 must be a boxed Int64.
                        return Compression.Convert(new Output { ReturnData = DeleteSchedule((Int64)((Object[])input.Params)[1], strSessionId) });

                    case TransMethods.RefreshProductionRates:
                        Output objRefreshRates = new Output();
                        // With fewer than 4 elements the three-argument overload is used.
                        // Otherwise index 3 must be a boxed Int64 and selects the four-argument
                        // overload.
                        if (((Object[])input.Params).Length < 4)
                        {
                            // Example: { RefreshProductionRates, data, prefs } takes this
                            // overload.
                            objRefreshRates.ReturnData = RefreshProductionRates((RefreshRatesData)((Object[])input.Params)[1], (ProdPreferences)((Object[])input.Params)[2], strSessionId);
                        }
                        else
                        {
                            // Example: { RefreshProductionRates, data, prefs, 9L } passes 9 as the
                            // fourth argument.
                            objRefreshRates.ReturnData = RefreshProductionRates((RefreshRatesData)((Object[])input.Params)[1], (ProdPreferences)((Object[])input.Params)[2], strSessionId,
                                                                                (Int64)((Object[])input.Params)[3]);
                        }
                        return Compression.Convert(objRefreshRates);

                    #endregion MRP Planning

                    #region RD

                    // LoadTaxRates reads nothing after the code.
                    case TransMethods.LoadTaxRates: return Compression.Convert(new Output { ReturnData = LoadTaxRates(strSessionId) });

                    #endregion RD

                    #region POS

                    case TransMethods.PrintWebVoucher:
                        // Index 1 must be a PrintLayoutInput.
                        return Compression.Convert(new Output { ReturnData = PrintWebVoucher((Focus.RD.DataStructs.PrintLayoutInput)((Object[])input.Params)[1], strSessionId) });
                    case TransMethods.PrintVoucherAPI:
                        // Index 6 is an optional byte array: with six elements null is passed,
                        // with seven the array at index 6. Indices 1 to 5 are int, string, int,
                        // int and string.
                        return Compression.Convert(new Output { ReturnData = PrintVoucherAPI((int)((Object[])input.Params)[1], (string)((Object[])input.Params)[2],
                            (int)((Object[])input.Params)[3], (int)((Object[])input.Params)[4], (string)((Object[])input.Params)[5],
                            ((Object[])input.Params).Length > 6 ? (byte[])((Object[])input.Params)[6] : null, strSessionId) });

                    #endregion POS

                    #region MRP

                    case TransMethods.loadBomDetails:
                        // Indices 1, 2, 3 and 5 are read, and index 4 is skipped.
                        return Compression.Convert(new Output { ReturnData = loadBomDetails((Int32)((Object[])input.Params)[1], (string)((Object[])input.Params)[2],
                                                                                           (string)((Object[])input.Params)[3], (Int32)((Object[])input.Params)[5], strSessionId) });
                    case TransMethods.SaveBomProcessData:
                        Output obSaveBomProcessData = new Output();
                        int intSaveBomProcessData = 0;
                        // The by-ref int starts at 0 and is not returned; the session id precedes
                        // the boxed Int32 from index 2.
                        obSaveBomProcessData.ReturnData = SaveBomProcessData((BOMProcess)((Object[])input.Params)[1], ref intSaveBomProcessData, strSessionId, (Int32)((Object[])input.Params)[2]);
                        return Compression.Convert(obSaveBomProcessData);

                    case TransMethods.GetBomProcessData:
                        // Three boxed Int32 values are read.
                        return Compression.Convert(new Output
                        {
                            ReturnData = GetBomProcessData((Int32)((Object[])input.Params)[1], (Int32)((Object[])input.Params)[2], (Int32)((Object[])input.Params)[3], strSessionId)
                        });

                    case TransMethods.DeleteBOMProcess:
                        Output obDeleteBOMProcess = new Output();
                        string strDeleteBOMProcess = string.Empty;
                        // The by-ref message starts empty and goes back in Message.
                        obDeleteBOMProcess.ReturnData = DeleteBOMProcess((Int32)((Object[])input.Params)[1], ref strDeleteBOMProcess, strSessionId);
                        obDeleteBOMProcess.Message = strDeleteBOMProcess;
                        return Compression.Convert(obDeleteBOMProcess);



                    case TransMethods.LoadBomExtraFieldData:
                        {
                            Output obLoadBomExtraFieldData = new Output();
                            IdNamePair[] refFieldIds = (IdNamePair[])((Object[])input.Params)[2];
                            // Index 2 seeds refFieldIds only to satisfy the cast; the out argument
                            // overwrites it. The reply is a two-item object array: the method
                            // result first and the field ids second.
                            obLoadBomExtraFieldData.ReturnData = new object[] { LoadBomExtraFieldData((Int32)((Object[])input.Params)[1], ref refFieldIds, strSessionId), refFieldIds };
                            return Compression.Convert(obLoadBomExtraFieldData);
                        }
                    case TransMethods.LoadBom:
                        // The session id is passed fourth, before the bool from index 4 and the
                        // Int32 from index 5.
                        return Compression.Convert(new Output { ReturnData = LoadBom((Int32)((Object[])input.Params)[1], (string)((Object[])input.Params)[2],
                                                                                      (string)((Object[])input.Params)[3], strSessionId, (bool)((Object[])input.Params)[4], (Int32)((Object[])input.Params)[5]) });
                    case TransMethods.SaveBom:
                        Output objSaveBom = new Output();
                        // Index 4 seeds the BOM id passed by ref. The id left after saving, which
                        // may be newly assigned, is returned in Status.
                        int intBomId = (Int32)((Object[])input.Params)[4];
                        // Indices 1 to 3 and 6 are arrays of the CoreMasters structures, and index
                        // 5 is a string passed after the by-ref id.
                        objSaveBom.ReturnData = SaveBom((CoreMasters.DataStructs.SaveNewBomHeader[])((Object[])input.Params)[1], (CoreMasters.DataStructs.SaveBomBody[])((Object[])input.Params)[2],
                            (CoreMasters.DataStructs.SaveVariantDetails[])((Object[])input.Params)[3], ref intBomId, (string)((Object[])input.Params)[5], (CoreMasters.DataStructs.ExtraFieldsHeadersPrepared[])((Object[])input.Params)[6], strSessionId);
                        objSaveBom.Status = intBomId;
                        return Compression.Convert(objSaveBom);
                    case TransMethods.SaveBOMFromXL:

                        Output objxleSaveBOMFromXL = new Output();
                        int intCode = 0;
                        string strXlErrorMessage = "";
                        // Index 1 must be a List of BOMXL and indices 2 and 3 boxed Int32 values.
                        objxleSaveBOMFromXL.ReturnData = SaveBOMFromXL((List<CoreMasters.DataStructs.BOMXL>)((Object[])input.Params)[1], (Int32)((Object[])input.Params)[2],(Int32)((Object[])input.Params)[3], strSessionId);
                        objxleSaveBOMFromXL.Message = strXlErrorMessage;
                        objxleSaveBOMFromXL.Status = intCode;
                        return Compression.Convert(objxleSaveBOMFromXL);

                    case TransMethods.GetExplodeBOM:
                        // Indices 3 and 4 must be boxed decimals; the other five values are boxed
                        // Int32.
                        return Compression.Convert(new Output
                        {
                            ReturnData = GetExplodeBOM((Int32)((Object[])input.Params)[1], (Int32)((Object[])input.Params)[2],
                                                         (decimal)((Object[])input.Params)[3], (decimal)((Object[])input.Params)[4],
                                                         (Int32)((Object[])input.Params)[5], (Int32)((Object[])input.Params)[6], (Int32)((Object[])input.Params)[7], strSessionId)
                        });

                    case TransMethods.DeleteBom:
                        string strDeleteBomMessage = string.Empty;
                        // ReturnData is assigned first, so Message holds the text DeleteBom wrote
                        // by ref; the session id sits between index 4 and index 5.
                        return Compression.Convert(new Output
                        {
                            ReturnData = DeleteBom((Int32)((Object[])input.Params)[1], (string)((Object[])input.Params)[2],
                                                       (string)((Object[])input.Params)[3], (bool)((Object[])input.Params)[4], strSessionId, (Int32)((Object[])input.Params)[5], (Int32)((Object[])input.Params)[6], (Int64)((Object[])input.Params)[7], ref strDeleteBomMessage)
                                   ,
                            Message = strDeleteBomMessage
                        });

                    case TransMethods.GetBOMExplodedDataAtFirstLevel:
                        // Index 3 must be a boxed decimal.
                        return Compression.Convert(new Output { ReturnData = GetBOMExplodedDataAtFirstLevel((Int32)((Object[])input.Params)[1], (Int32)((Object[])input.Params)[2], (decimal)((Object[])input.Params)[3], strSessionId) });

                    case TransMethods.GetAverageRateForBOM:
                        // An Int32 array and a boxed Int32 are read.
                        return Compression.Convert(new Output { ReturnData = GetAverageRateForBOM((Int32[])((Object[])input.Params)[1], (Int32)((Object[])input.Params)[2], strSessionId) });

                    case TransMethods.CheckBOMAlreadyExistforProduct:
                        // One boxed Int32 is read.
                        return Compression.Convert(new Output { ReturnData = CheckBOMAlreadyExistforProduct((Int32)((Object[])input.Params)[1], strSessionId) });

                    case TransMethods.LoadBOMLanding:
                        // Two boxed Int32 values are read.
                        return Compression.Convert(new Output { ReturnData = LoadBOMLanding((Int32)((Object[])input.Params)[1], (Int32)((Object[])input.Params)[2], strSessionId) });

                    case TransMethods.GetBomIdFromVariantId:
                        return Compression.Convert(new Output { ReturnData = GetBomIdFromVariantId((Int32)((Object[])input.Params)[1], strSessionId) });

                    case TransMethods.BOMExportToExcel:
                        return Compression.Convert(new Output { ReturnData = BOMExportToExcel((Int32)((Object[])input.Params)[1], (Int32)((Object[])input.Params)[2], strSessionId) });

                    case TransMethods.BOMPrintingData:
                        // Two boxed Int32 values and a Boolean are read.
                        return Compression.Convert(new Output { ReturnData = BOMPrintingData((Int32)((Object[])input.Params)[1], (Int32)((Object[])input.Params)[2], (Boolean)((Object[])input.Params)[3], strSessionId) });

                    case TransMethods.CheckIsBomUsed:
                        // One boxed int is read.
                        return Compression.Convert(new Output { ReturnData = CheckIsBomUsed((int)((Object[])input.Params)[1], strSessionId) });

                    case TransMethods.CheckBOMCodeExistsOrNot:
                        // One string is read.
                        return Compression.Convert(new Output { ReturnData = CheckBOMCodeExistsOrNot((string)((Object[])input.Params)[1], strSessionId) });


                    case TransMethods.GetProdOrderSeries:
                        // An MRPOrdersToRaise, a bool and a boxed Int32 are read.
                        return Compression.Convert(new Output { ReturnData = GetProdOrderSeries((MRPOrdersToRaise)((Object[])input.Params)[1], (bool)((Object[])input.Params)[2], (Int32)((Object[])input.Params)[3], strSessionId) });

                    case TransMethods.ProductionCalendarOrders:
                        {
                            Output obproductionCalendarOrders = new Output();
                            string strProductionCalendarOrders = string.Empty;
                            // Two boxed Int32 values are read.
                            obproductionCalendarOrders.ReturnData = ProductionCalendarOrders((Int32)((Object[])input.Params)[1], (Int32)((Object[])input.Params)[2], strSessionId);
                            obproductionCalendarOrders.Message = strProductionCalendarOrders;
                            return Compression.Convert(obproductionCalendarOrders);
                        }


                    case TransMethods.MRPGetCloseProdOrderData:
                        {
                            Output objmrpCloseProdOrderdata = new Output();
                            string strCloseProdOrderMessage = string.Empty;
                            // Index 1 must be a boxed Int64.
                            objmrpCloseProdOrderdata.ReturnData = MRPGetCloseProdOrderData((Int64)((Object[])input.Params)[1], strSessionId);
                            objmrpCloseProdOrderdata.Message = strCloseProdOrderMessage;
                            return Compression.Convert(objmrpCloseProdOrderdata);
                        }


                    case TransMethods.CancelMRPPO:
                        {
                            Output objmrpCancelPO = new Output();
                            string strCancelPOMessage = "";
                            // A new POCancelStatus is passed by ref, and whatever the call leaves
                            // there goes back in Status.
                            POCancelStatus poCancelStatus = new POCancelStatus();
                            // Index 4 must be a boxed decimal, and the boxed int from index 6 is
                            // passed after the two by-ref values.
                            objmrpCancelPO.ReturnData = CancelMRPPO((MRPPurchaseOrderPostingStructReplan)((Object[])input.Params)[1],
                                                              (int)((Object[])input.Params)[2], (int)((Object[])input.Params)[3],
                                                              (decimal)((Object[])input.Params)[4], (int)((Object[])input.Params)[5],
                                                              ref strCancelPOMessage, ref poCancelStatus, (int)((Object[])input.Params)[6], strSessionId);
                            objmrpCancelPO.Message = strCancelPOMessage;
                            objmrpCancelPO.Status = poCancelStatus;
                            return Compression.Convert(objmrpCancelPO);
                        }

                    case TransMethods.AdjustCloseMRPPO:
                        {
                            Output objmrpAdjustClosePO = new Output();
                            string strAdjustMessage = "";
                            // Index 1 goes through Convert.ToInt64, so a boxed int works; index 3
                            // must be a boxed decimal.
                            objmrpAdjustClosePO.ReturnData = AdjustCloseMRPPO(Convert.ToInt64(((Object[])input.Params)[1]), (int)((Object[])input.Params)[2],
                                                                    (decimal)((Object[])input.Params)[3], (int)((Object[])input.Params)[4],
                                                                    (MRPPurchaseOrderPostingStructReplan)((Object[])input.Params)[5], ref strAdjustMessage, strSessionId);
                            objmrpAdjustClosePO.Message = strAdjustMessage;
                            return Compression.Convert(objmrpAdjustClosePO);
                        }

                    case TransMethods.SaveRoutingTemplate:
                        // A RoutingHeader is read.
                        return Compression.Convert(new Output
                        {
                            ReturnData = SaveRoutingTemplate((RoutingHeader)((Object[])input.Params)[1], strSessionId)
                        });

                    case TransMethods.DeleteRoutingTemplate:
                        // One boxed int is read.
                        return Compression.Convert(new Output
                        {
                            ReturnData = DeleteRoutingTemplate((int)((Object[])input.Params)[1], strSessionId)
                        });

                    case TransMethods.GetTemplateData:
                        // One boxed int is read.
                        return Compression.Convert(new Output
                        {
                            ReturnData = GetTemplateData((int)((Object[])input.Params)[1], strSessionId)
                        });


                    #endregion MRP

                    #region POS

                    // 028's RMA window's outward document of each serial
                    // (GetRMAOutWardDuplicateCheckOrInfo)
                    case TransMethods.GetRMAOutWardDuplicateCheckOrInfo:
                    case TransMethods.CheckRMAOutwordDateAndVoucherNo:
                        // Both codes send a boxed Int32 and a Boolean.
                        return Compression.Convert(new Output { ReturnData = CheckRMAOutwordDateAndVoucherNo((Int32)((Object[])input.Params)[1], (Boolean)((Object[])input.Params)[2], strSessionId) });

                    #endregion POS

                    #region API

                    case TransMethods.InitializeSocket:
                        // The session id is passed first, then the Boolean from index 1.
                        return Compression.Convert(new Output { ReturnData = InitializeSocket(strSessionId, (Boolean)((Object[])input.Params)[1]) });

                    case TransMethods.DisableSocket:
                        // No request argument is read.
                        return Compression.Convert(new Output { ReturnData = DisableSocket(strSessionId) });

                    case TransMethods.LoadMasterFieldValue:
                        // A single IdNamePair is read.
                        return Compression.Convert(new Output { ReturnData = LoadMasterFieldValue((IdNamePair)((Object[])input.Params)[1], strSessionId) });
                    // 028's account dependency (FetchGroupSP, four elements) and account filter
                    // (GetMastersWithParent, five: the filter column) of a master-details field
                    case TransMethods.FetchGroupSP:
                    case TransMethods.GetMastersWithParent:
                    case TransMethods.GetMasterTreeValue:
                        Output getMasterTreeValue = new Output();
                        bool getExactMatch = false;
                        // Exact matching is switched on whenever the array has more than 4
                        // elements. The value at index 4 is never looked at, so sending false
                        // there still yields an exact match.
                        if (((Object[])input.Params).Length > 4)
                        {
                            getExactMatch = true;
                        }
                        // Example: { FetchGroupSP, 1, 2, "x" } matches loosely, while {
                        // GetMastersWithParent, 1, 2, "x", false } matches exactly.
                        getMasterTreeValue.ReturnData = GetMasterTreeValue((int)((Object[])input.Params)[1], (int)((Object[])input.Params)[2], (string)((Object[])input.Params)[3], getExactMatch, strSessionId);
                        return Compression.Convert(getMasterTreeValue);


                    case TransMethods.GetNextNumberForField:
                        // Two boxed ints, a string and a bool are read.
                        return Compression.Convert(new Output { ReturnData = GetNextNumberForField((int)((Object[])input.Params)[1], (int)((Object[])input.Params)[2], (string)((Object[])input.Params)[3], (bool)((Object[])input.Params)[4], strSessionId) });

                    case TransMethods.ValidateBatchProcureDate:
                        // Index 1 must be a long array.
                        return Compression.Convert(new Output { ReturnData = ValidateBatchProcureDate((long[])((Object[])input.Params)[1], (int)((Object[])input.Params)[2], strSessionId) });

                    #endregion API

                    #region BatchCodeCustomization

                    case TransMethods.DeleteMultipleBom:
                        // A List of DualIdNamePair, two boxed ints and a boxed long are read.
                        return Compression.Convert(new Output { ReturnData = DeleteMultipleBom((List<DualIdNamePair>)((Object[])input.Params)[1], (int)((Object[])input.Params)[2], (int)((Object[])input.Params)[3], (long)((Object[])input.Params)[4], strSessionId) });

                    // 028's batch popup fields (SaveBatchRequisition; the width each pair carries
                    // in Tag is not kept by 225's table)
                    case TransMethods.SaveBatchRequisition:
                    case TransMethods.SaveBatchCustomization:
                        // Both codes send an IdNamePair array.
                        return Compression.Convert(new Output { ReturnData = SaveBatchCustomization((Focus.Common.DataStructs.IdNamePair[])((Object[])input.Params)[1], strSessionId) });

                    // 028's batch popup fields (RetriveBatchRequisition)
                    case TransMethods.RetriveBatchRequisition:
                    case TransMethods.LoadBatchCustomization:
                        // Both codes read nothing after the code.
                        return Compression.Convert(new Output { ReturnData = LoadBatchCustomization(strSessionId) });

                    #endregion BatchCodeCustomization

                    #region Mrp

                    case TransMethods.ValidateProdOrdOnReceipt:
                        // Index 1 must be a boxed long here, unlike the next case, which converts
                        // it.
                        return Compression.Convert(new Output { ReturnData = ValidateProdOrdOnReceipt((long)((Object[])input.Params)[1], (int)((Object[])input.Params)[2], strSessionId) });

                    // 028's voucher entry's raw-material return asks, for the order and the date (the date picker's int), [0] whether
                    // something was issued to it and [1] whether the date is in order: ValidateProdOrdOnReceipt's [2] and [1]
                    case TransMethods.IsIssueToProductionExistsForAProduction:
                        bool[] arrReceiptChecks = ValidateProdOrdOnReceipt(Convert.ToInt64(((Object[])input.Params)[1]), Convert.ToInt32(((Object[])input.Params)[2]), strSessionId);
                        // Example: a result of { a, b, c } is returned as { c, b }. A result with
                        // fewer than three elements throws IndexOutOfRangeException.
                        return Compression.Convert(new Output { ReturnData = new[] { arrReceiptChecks[2], arrReceiptChecks[1] } });

                    case TransMethods.BOMAllExportToExcel:
                        // The session id is passed first and the int array second.
                        return Compression.Convert(new Output { ReturnData = BOMAllExportToExcel(strSessionId, (int[])((Object[])input.Params)[1]) });

                    case TransMethods.GetIssuesAlternatesforProduct:
                        // Index 1 is a boxed Int64 and index 5 a boxed Decimal; the other six are
                        // boxed ints.
                        return Compression.Convert(new Output { ReturnData = GetIssuesAlternatesforProduct((Int64)((Object[])input.Params)[1], (int)((Object[])input.Params)[2], (int)((Object[])input.Params)[3], (int)((Object[])input.Params)[4],
                            (Decimal)((Object[])input.Params)[5], (int)((Object[])input.Params)[6], (int)((Object[])input.Params)[7], (int)((Object[])input.Params)[8], strSessionId) });

                    // 028's document order window: SaveDocOrder and FetchDocOrder (its log id after the list is not read)
                    case TransMethods.SaveDocOrder:
                    case TransMethods.SaveDocumentOrder:
                        // Both codes send a List of IdValuePair.
                        return Compression.Convert(new Output { ReturnData = SaveDocumentOrder((List<IdValuePair>)((Object[])input.Params)[1], strSessionId) });

                    case TransMethods.FetchDocOrder:
                    case TransMethods.LoadDocumentOrder:
                        // Both codes read nothing after the code.
                        return Compression.Convert(new Output { ReturnData = LoadDocumentOrder(strSessionId) });

                    // 028's voucher entry's line details
                    case TransMethods.GetLineDetails:
                    case TransMethods.GetLineinfo:
                        // Both codes send a boxed Int64.
                        return Compression.Convert(new Output { ReturnData = GetLineinfo((Int64)((Object[])input.Params)[1], strSessionId) });

                    // 028's voucher toolbar's update-stock-value button (SynchStockWithBranches)
                    case TransMethods.SynchStockWithBranches:
                    case TransMethods.UpdateStockVal:
                        // Both codes send one boxed Int32.
                        return Compression.Convert(new Output { ReturnData = UpdateStockVal((Int32)((Object[])input.Params)[1], strSessionId) });

                    #endregion

                    #region WMS

                    // 028's target-bin column asks the source rows' bins (GetBinsQuantity)
                    case TransMethods.GetBinsQuantity:
                    case TransMethods.LoadBins2Data:
                        // Both codes send an Int64 array.
                        return Compression.Convert(new Output { ReturnData = LoadBins2Data((Int64[])((Object[])input.Params)[1] ,strSessionId) });

                    #endregion

                    // An unrecognised operation code breaks out of the switch, and the caller gets
                    // null instead of a compressed Output.
                    default:
                        // Leaving the switch here skips every return statement inside it, so
                        // control reaches the null return after the catch.
                        break;
                }
            }

            catch (InvalidSessionException ex)
            {
                // Only InvalidSessionException is turned into a typed WCF fault here, with the
                // reason "Invalid Session", so the client can tell an expired or unknown session
                // from other failures. Any other exception leaves this method unchanged. That
                // includes an InvalidCastException or IndexOutOfRangeException from a badly shaped
                // parameter array.
                throw new System.ServiceModel.FaultException<InvalidSessionException>(ex, new FaultReason("Invalid Session"));
            }

            // This is reached only through the default label of the switch.
            return null;
        }

        #endregion
    }
}
