/*
 * Tests that UIContextManager behaves as a stack of screens. Each Pop deactivates the top screen
 * and uncovers the one below. Popping the last pushed screen leaves MAIN_MENU on top, as the
 * bottom of the stack.
 */
using UnityEngine;
using Xunit;

namespace Lorvelin.Tests
{
    public class FrameScreenStackTests
    {
        [Fact]
        public void ScreenStackPopReturnsToTheScreenBelowAndToTheMainMenuAtTheBottom()
        {
            TestEngine.Reset();
            UIContextManager stack = new GameObject("ContextManager").AddComponent<UIContextManager>();
            GameObject shop = new GameObject("Shop");
            GameObject energy = new GameObject("Energy");
            stack.Push(shop, AnalyticsLogger.EScreenType.SHOP);
            stack.Push(energy, AnalyticsLogger.EScreenType.DIALOG_BUY_ENERGY);
            Assert.True(stack.HasScreenInStack(AnalyticsLogger.EScreenType.SHOP));

            stack.Pop();
            Assert.False(energy.activeSelf);
            Assert.Equal(AnalyticsLogger.EScreenType.SHOP, stack.TopScreenType);
            // After this second Pop, SHOP is gone from the whole stack, not only from the top.
            stack.Pop();
            Assert.Equal(AnalyticsLogger.EScreenType.MAIN_MENU, stack.TopScreenType);
            Assert.False(stack.HasScreenInStack(AnalyticsLogger.EScreenType.SHOP));
        }
    }
}
