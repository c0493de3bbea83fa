/*
 * Exercises two plugin managers through their static entry points. The random manager, seeded with
 * 42 twice, must give the same twenty draws, each from 0 to 2. The coroutine manager must start
 * coroutines at once and keep running them on a manager that is still enabled.
 */
using System.Collections;
using System.Collections.Generic;
using RentaBex.Common.Plugin.Manager.Coroutine;
using RentaBex.Common.Plugin.Manager.Random;
using UnityEngine;
using Xunit;

namespace Lorvelin.Tests
{
    public class PluginTests
    {
        [Fact]
        public void RandomManagerRepeatsItsSequenceForTheSameSeedAndStaysBelowMax()
        {
            RandomManager.Init(new RandomManagerUnity());
            RandomManager.SetSeed(42);
            var first = new int[20];
            for (int i = 0; i < first.Length; i++) first[i] = RandomManager.GetValue(0, 3);
            RandomManager.SetSeed(42);
            for (int i = 0; i < first.Length; i++)
            {
                int v = RandomManager.GetValue(0, 3);
                Assert.Equal(first[i], v);
                Assert.InRange(v, 0, 2);
            }
        }

        [Fact]
        public void CoroutineManagerRunsACoroutineAcrossFramesOnTheMostRecentlyEnabledManager()
        {
            TestEngine.Reset();
            // Second is enabled last, so both coroutines below run on it, and disabling first does
            // not stop them.
            var first = new GameObject("first").AddComponent<CoroutineManagerUnity>();
            var second = new GameObject("second").AddComponent<CoroutineManagerUnity>();
            var frames = new List<int>();
            IEnumerator Count()
            {
                for (int i = 0; i < 3; i++) { frames.Add(Time.frameCount); yield return null; }
            }
            CoroutineManager.StartCoroutine(Count());
            CoroutineManager.StartCoroutine(Count());
            Assert.Equal(2, frames.Count);
            first.gameObject.SetActive(false);
            Headless.Step();
            Assert.Equal(4, frames.Count);
            second.gameObject.SetActive(false);
            Headless.Step();
            Headless.Step();
            // Disabling second halts both coroutines: two more frames add nothing, so their third
            // entries are never recorded.
            Assert.Equal(new[] { 0, 0, 1, 1 }, frames);
        }
    }
}
