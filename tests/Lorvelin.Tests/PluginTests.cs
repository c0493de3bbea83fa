using RentaBex.Common.Plugin.Manager.Random;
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
    }
}
