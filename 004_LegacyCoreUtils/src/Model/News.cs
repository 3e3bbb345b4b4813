using System.Collections.Generic;

namespace LegacyCore.Model
{
    /// <summary>
    /// The league news feed, oldest first.
    /// </summary>
    public static class News
    {
        private static readonly List<NewsItem> items = new List<NewsItem>();

        /// <summary>
        /// A copy of the feed, so callers may reorder or filter it.
        /// </summary>
        public static List<NewsItem> GetNews()
        {
            return new List<NewsItem>(items);
        }
    }
}
