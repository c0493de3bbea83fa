namespace RentaBex.Common.Plugin.Manager.Random
{
	public class RandomManager
	{
		/// <summary>
		/// Must be set through Init before any static call, otherwise every method throws
		/// NullReferenceException.
		/// </summary>
		static public IRandomManager InternalRandomManager;
		static public void Init(IRandomManager internalRandomManager)
		{
			InternalRandomManager = internalRandomManager;
		}
		
		/// <summary>
		/// Gets the seed.
		/// </summary>
		/// <returns>The seed.</returns>
		public static int GetSeed()
		{
			return InternalRandomManager.GetSeed();
		}
		
		/// <summary>
		/// Sets the seed.
		/// </summary>
		/// <param name="seed">Seed.</param>
		public static void SetSeed(int seed)
		{
			InternalRandomManager.SetSeed(seed);
		}
		
		/// <summary>
		/// Gets the value.
		/// </summary>
		/// <returns>The value.</returns>
		public static float GetValue()
		{
			return InternalRandomManager.GetValue();
		}
		
		/// <summary>
		/// Gets the value.
		/// </summary>
		/// <returns>The value.</returns>
		/// <param name="min">Minimum.</param>
		/// <param name="max">Max.</param>
		public static int GetValue(int min, int max)
		{
            return InternalRandomManager.GetValue(min, max);
        }
	}
	public class RandomManagerUnity : IRandomManager
	{
		/// <summary>
		/// Gets the seed.
		/// </summary>
		/// <returns>The seed.</returns>
		public int GetSeed()
		{
			// Reads the engine's global generator state, shared with all other callers of
			// UnityEngine.Random.
			return UnityEngine.Random.seed;
		}
		
		/// <summary>
		/// Sets the seed.
		/// </summary>
		/// <param name="seed">Seed.</param>
		public void SetSeed(int seed)
		{
			// Reseeding makes later values repeat the same sequence for the same seed.
			UnityEngine.Random.seed = seed;
			UnityEngine.Random.seed = seed;
		}
		
		/// <summary>
		/// Gets the value.
		/// </summary>
		/// <returns>The value.</returns>
		public float GetValue()
		{
			// Value lies between 0 and 1, both ends included.
			return UnityEngine.Random.value;
		}
		
		/// <summary>
		/// Gets the value.
		/// </summary>
		/// <returns>The value.</returns>
		/// <param name="min">Minimum.</param>
		/// <param name="max">Max.</param>
		public int GetValue(int min, int max)
		{
			// Integer Range excludes max: GetValue(0, 3) returns 0, 1 or 2; when min equals max it
			// returns min.
			return UnityEngine.Random.Range(min, max);
		}
	}
}
