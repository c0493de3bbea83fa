/*
 * Lazily creates one GameCloudManager object that survives scene loads, together with a
 * NetworkPlayer, on the first read of Instance. player and GetNetWorkPlayer both return that
 * NetworkPlayer, which stays null until Instance has been read.
 */
using UnityEngine;

namespace Lorvelin.Network {
	public class GameCloudManager : MonoBehaviour {
		private static GameCloudManager _instance;
		private static NetworkPlayer m_player;

        public static GameCloudManager Instance {
			get {
				if (_instance == null) {
					GameObject go = new GameObject("GameCloudManager");
					_instance = go.AddComponent<GameCloudManager>();
					m_player = new NetworkPlayer();
					
					DontDestroyOnLoad(_instance);
				}
				return _instance;
			}
		}
		
		public NetworkPlayer player
		{
			get
			{
				return m_player;
			}
		}

		public NetworkPlayer GetNetWorkPlayer(){
			return m_player;
		}

		void Awake() {
		}

		void Update () {
		}

        void OnDestroy() {
		}
	}
}
