using System.Collections.Generic;
using Symelor.Shared.Common.Fetching;
using Symelor.Shared.Common.Processing;
using Xunit;

namespace Symelor.Shared.Common.Tests
{
    public class FetchableDataTests
    {
        /// <summary>
        /// The first read asks once for loading (further reads while loading do not ask again),
        /// and SetValue makes the value available and tells the listeners.
        /// </summary>
        [Fact]
        public void ValueIsRequestedOnceAndAvailableWhenSet()
        {
            var data = new FetchableData<string>();
            var requests = 0;
            var changed = new List<string>();
            data.LoadRequested += (sender, e) => requests++;
            data.PropertyChanged += (sender, e) => changed.Add(e.PropertyName);

            Assert.Null(data.Value);
            Assert.Null(data.Value);
            Assert.Equal(1, requests);
            Assert.Equal(FetchState.Loading, data.FetchState);

            data.SetValue("loaded");
            Assert.Equal("loaded", data.Value);
            Assert.Equal(FetchState.Loaded, data.FetchState);
            Assert.Equal(1, requests);
            Assert.Equal(new[] { "FetchState", "FetchState", "Value" }, changed);
        }
    }
}
