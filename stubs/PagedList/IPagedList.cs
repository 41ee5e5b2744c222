// Replacement for PagedList's IPagedList<T> (library not served here): the items of one page and where that page lies in the whole list.
using System.Collections.Generic;

namespace PagedList
{
    public interface IPagedList<out T> : IEnumerable<T>
    {
        // 1-based number of this page.
        int PageNumber { get; }

        int PageSize { get; }

        // Items in the whole list, over all pages.
        int TotalItemCount { get; }

        int PageCount { get; }
    }
}
