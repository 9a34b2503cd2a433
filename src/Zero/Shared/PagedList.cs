using System.Collections.Generic;

namespace FenbeRen.Zero.Shared
{
    /// <summary>
    /// One page of a list: its items, the page number (from 1), the page size and the count of all
    /// matching items.
    /// </summary>
    public class PagedList<T>
    {
        public PagedList(IList<T> items, int page, int pageSize, int totalCount)
        {
            Items = items;
            Page = page;
            PageSize = pageSize;
            TotalCount = totalCount;
        }

        public IList<T> Items { get; }
        public int Page { get; }
        public int PageSize { get; }
        public int TotalCount { get; }
    }
}
