using System.Collections.Generic;
using MemoryDispatcher;
using Xunit;

namespace Lorvelin.Tests
{
    public class FrameTests
    {
        [Fact]
        public void EventReachesItsListenerOnTheNextTickAndNotAfterRemoval()
        {
            var received = new List<object>();
            EventDispatcher.EventCallback listener = e => received.Add(e.eventValue);
            EventDispatcher.Instance.RegistEventListener("FrameTestEvent", listener);

            EventDispatcher.Instance.DispatchEvent("FrameTestEvent", 1);
            Assert.Empty(received);
            EventDispatcher.Instance.OnTick();
            Assert.Equal(new object[] { 1 }, received);
            EventDispatcher.Instance.OnTick();
            Assert.Single(received);

            EventDispatcher.Instance.DispatchEvent("FrameTestEvent", 2);
            EventDispatcher.Instance.RemoveEventListener("FrameTestEvent", listener);
            EventDispatcher.Instance.OnTick();
            Assert.Single(received);
        }

        [Fact]
        public void LocalizationGivesTheTableTextAndTheKeyWhenNotInTheTable()
        {
            Assert.Equal("Retry", LocalizationManager.Get("LOC_RETRY"));
            Assert.Equal("LOC_NOT_IN_TABLE", LocalizationManager.Get("LOC_NOT_IN_TABLE"));
            Assert.Null(LocalizationManager.Get(null));
        }
    }
}
