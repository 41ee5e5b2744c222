// Replacement for PagedList's ToPagedList extension (library not served here): list.ToPagedList(pageNumber, pageSize) gives that page.
using System.Collections.Generic;

namespace PagedList
{
    public static class PagedListExtensions
    {
        public static IPagedList<T> ToPagedList<T>(this IEnumerable<T> superset, int pageNumber, int pageSize)
        {
            return new PagedList<T>(superset, pageNumber, pageSize);
        }
    }
}
