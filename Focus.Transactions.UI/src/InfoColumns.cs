/*
 * Groups the info fields, as id and name pairs, under one column id. The list starts empty rather
 * than null, so callers can add to it straight away.
 */
using System.Collections.Generic;
using Focus.Common.DataStructs;

namespace Focus.Transactions.UI
{
    internal class InfoColumns
    {
        private int m_iColId;
        private List<IdNamePair> m_lstInfoFields;

        public InfoColumns()
        {
            m_lstInfoFields = new List<IdNamePair>();
        }

        public int ColId { get { return m_iColId; } set { m_iColId = value; } }
        public List<IdNamePair> InfoFields { get { return m_lstInfoFields; } set { m_lstInfoFields = value; } }
    }
}
