// Replacement for PagedList's PagedList<T> (library not served here): takes page pageNumber of pageSize items out of a list.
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
            m_lstItems = superset.Skip((pageNumber - 1) * pageSize).Take(pageSize).ToList();
        }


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
