namespace Lorvelin.WelviNor
{
	public static class WelviNorUtils
	{
		// The PlayFab custom id (and "zenmerix" generic id) of a WelviNor user.
		public static string GetCustomId(string userid)
		{
			return string.Format("zenmerix_{0}", userid);
		}
	}
}
