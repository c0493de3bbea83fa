/*
 * A seedable random source that can read and set its seed and return floats or integers in a
 * range.
 */
namespace RentaBex.Common.Plugin.Manager.Random
{
	public interface IRandomManager
	{
		int GetSeed();
		void SetSeed(int seed);
		float GetValue();
		int GetValue(int min, int max);
	}
}
