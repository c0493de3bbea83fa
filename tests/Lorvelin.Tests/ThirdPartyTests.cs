using System.Reflection;
using UnityEngine;
using Xunit;

namespace Lorvelin.Tests
{
    // Callers of the outside-library stand-ins in stubs/, run through the game's own code over frames.
    public class ThirdPartyTests
    {
        static void Set(object target, string field, object value) =>
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);

        [Fact]
        public void CardIndicatorFadesInSlidesToTheCardAndFadesOutThroughChainedCompletions()
        {
            TestEngine.Reset();
            var indicator = new GameObject("Indicator").AddComponent<UICardIndicator>();
            Set(indicator, "_sidePadding", 30f);
            var bg = indicator.transform.Find("_rtfBg").GetComponent<RectTransform>();
            var marker = indicator.transform.Find("_rtfIndicator").GetComponent<RectTransform>();
            var group = indicator.transform.Find("_canvasGroup").GetComponent<CanvasGroup>();
            bg.sizeDelta = new Vector2(760, 40);
            marker.sizeDelta = new Vector2(100, 40);
            Headless.Step();
            indicator.Init(10);

            indicator.EaseInAndMoveIndicator(4);
            Headless.Run(0.3f);
            Assert.Equal(1f, group.alpha, 3);
            Headless.Run(0.6f);
            Assert.Equal(-100f, marker.localPosition.x, 2);
            Assert.Equal(1f, group.alpha, 3);
            Headless.Run(0.6f);
            Assert.Equal(0f, group.alpha, 3);
        }

        [Fact]
        public void TextHintPopsUpThenItsCompletionFadesItOutAndTheHintIsRemoved()
        {
            TestEngine.Reset();
            var template = new GameObject("TextHint");
            template.AddComponent<CanvasGroup>();
            template.AddComponent<GlobalTextHint>();
            var hints = MonoSingleton<GlobalUIHint>.instance;
            Set(hints, "textHintObject", template);

            hints.ShowTextHint("Saved", 1f, 1, GlobalUIHint.EHintTextPos.CENTER, 0.5f, 0.5f);
            var shown = hints.transform.GetChild(hints.transform.childCount - 1);
            Assert.True(hints.hasHint);
            Headless.Run(0.6f);
            Assert.Equal(1f, shown.localScale.x, 3);
            Assert.Equal(1f, shown.GetComponent<CanvasGroup>().alpha, 3);
            Headless.Run(1.5f);
            Assert.Equal(0f, shown.GetComponent<CanvasGroup>().alpha, 3);
            Assert.False(hints.hasHint);
            Headless.Step();
            Assert.True(shown == null);
        }

        [Fact]
        public void RewardedVideoThroughFyberManagerEndsAsFinishedAndGrantsTheReward()
        {
            TestEngine.Reset();
            var fyber = MonoSingleton<FyberManager>.instance;
            fyber.Initialize("player-1");
            Headless.Step();
            Headless.Step();
            Assert.True(fyber.IsRewardedAdAvailable());
            int rewarded = 0, failed = 0;
            fyber.OnRewardAcquired = () => rewarded++;
            fyber.OnRewardFailed = () => failed++;

            fyber.ShowRewardedVedio();
            Headless.Run(0.2f);
            Assert.Equal(1, rewarded);
            Assert.Equal(0, failed);
            Assert.False(fyber.IsRewardedAdAvailable());
        }

    }
}
