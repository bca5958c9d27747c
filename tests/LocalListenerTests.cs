/*
 * Starts the local listener, then reads its maximum envelope size, raises it and reads it back
 * through static WSManProxyBase helpers. The overload with an out parameter also returns raw
 * output naming MaxEnvelopeSizekb.
 */
using Xunit;

namespace wsmanutilities.Tests
{
    public class LocalListenerTests
    {
        [Fact]
        public void EnvelopeSizeIsReadAndChangedOnTheLocalListener()
        {
            Controller.StartLocalListener();
            string output;
            Assert.Equal(500, WSManProxyBase.GetMaxEnvSize(out output));
            Assert.Contains("MaxEnvelopeSizekb", output);

            Assert.True(WSManProxyBase.SetMaxEnvSize(1024));
            Assert.Equal(1024, WSManProxyBase.GetMaxEnvSize());
        }
    }
}
