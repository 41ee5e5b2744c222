// Replacement for PagedList's IPagedList<T> (library not served here): the items of one page.
using System.Collections.Generic;

namespace PagedList
{
    public interface IPagedList<out T> : IEnumerable<T>
    {
    }
}
