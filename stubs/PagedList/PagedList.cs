// Replacement for PagedList's PagedList<T> (library not served here): takes page PageNumber of PageSize items out of a list.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace PagedList
{
    public class PagedList<T> : IPagedList<T>
    {
        private readonly List<T> m_lstItems;

        public PagedList(IEnumerable<T> superset, int pageNumber, int pageSize)
        {
            if (pageNumber < 1)
                throw new ArgumentOutOfRangeException("pageNumber", pageNumber, "Page numbers start at 1.");
            if (pageSize < 1)
                throw new ArgumentOutOfRangeException("pageSize", pageSize, "A page holds at least one item.");

            List<T> lstAll = superset.ToList();
            PageNumber = pageNumber;
            PageSize = pageSize;
            TotalItemCount = lstAll.Count;
            PageCount = (TotalItemCount + pageSize - 1) / pageSize;
            m_lstItems = lstAll.Skip((pageNumber - 1) * pageSize).Take(pageSize).ToList();
        }

        public int PageNumber { get; private set; }

        public int PageSize { get; private set; }

        public int TotalItemCount { get; private set; }

        public int PageCount { get; private set; }

        public IEnumerator<T> GetEnumerator()
        {
            return m_lstItems.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
