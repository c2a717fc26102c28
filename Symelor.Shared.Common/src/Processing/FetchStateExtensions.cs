namespace Symelor.Shared.Common.Processing
{
    public static class FetchStateExtensions
    {
        /// <summary>
        /// Loaded, or Loading (a request is already under way), counts as available.
        /// </summary>
        public static bool IsAvailable(this FetchState fetchState)
        {
            return fetchState == FetchState.Loaded || fetchState == FetchState.Loading;
        }
    }
}
