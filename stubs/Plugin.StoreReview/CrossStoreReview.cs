// Stand-in for the Plugin.StoreReview package (not served here): a review request is recorded in
// CrossStoreReview.Requests and no store is opened.
using System.Collections.Generic;

namespace Plugin.StoreReview
{
    public static class CrossStoreReview
    {
        public static StoreReviewImplementation Current { get; } = new StoreReviewImplementation();

        /// <summary>
        /// The testMode flag of each review request, oldest first.
        /// </summary>
        public static List<bool> Requests { get; } = new List<bool>();
    }

    public sealed class StoreReviewImplementation
    {
        internal StoreReviewImplementation()
        {
        }

        public void RequestReview(bool testMode)
        {
            CrossStoreReview.Requests.Add(testMode);
        }
    }
}
