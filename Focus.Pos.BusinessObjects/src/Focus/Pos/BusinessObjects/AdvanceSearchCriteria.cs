/*
 * Lists of id-name pairs naming the fields offered for advanced searches on items, members and
 * transactions.
 */
using System;
using System.Collections.Generic;

using Focus.Common.DataStructs;

namespace Focus.Pos.BusinessObjects
{
    [System.Serializable()]
    public class AdvanceSearchCriteria
    {
        public List<IdNamePair> ItemFields { get; set; }
        public List<IdNamePair> MemberFields { get; set; }
        public List<IdNamePair> TransactionFields { get; set; }
    }

}
