/*
 * Declares the base parameter and result types, plus a static entry that builds the game client by
 * reflection. Initialize must run before GetAPI, which reads the client that Initialize creates.
 */
using UnityEngine;
using System;

namespace Lorvelin.Net
{
	public class NetResult
	{
		public NetResult(){}
		public string		message			{get; internal set;}
	}
	
	public class NetParameter
	{
		public NetParameter(){}
	}
}

namespace Lorvelin.Net
{
	public static class NetAPI
	{
		public static NetCallback onFinish = null;
		public static NetCallback onError = null;
		private static INetGameAPIClient _gameApi = null;
		public static void Initialize()
		{
			// Passing true makes a missing type throw instead of returning null.
			Type type = Type.GetType("Lorvelin.Net.PlayFabImpl.Game.GameAPIClientImpl", true);
			_gameApi = Activator.CreateInstance(type) as INetGameAPIClient;
			_gameApi.Initialize();
		}
		
		public static T GetAPI<T>() where T : INetGameAPI
		{
			return _gameApi.GetAPI<T>();
		}
		
	}
}
