/*
 * A static facade forwards coroutine starts to the last registered ICoroutineManager, which is the
 * Unity component after each OnEnable.
 */
namespace RentaBex.Common.Plugin.Manager.Coroutine
{
    public static class CoroutineManager
    {
        static private ICoroutineManager _internalCoroutineManager;

        static public void Init(ICoroutineManager internalCoroutineManager)
        {
            _internalCoroutineManager = internalCoroutineManager;
        }
        
        /// <summary>
        /// Throws if no manager was registered through Init.
        /// </summary>
        static public void StartCoroutine(System.Collections.IEnumerator coroutine)
        {
            _internalCoroutineManager.StartCoroutine(coroutine);
        }
    }
    public class CoroutineManagerUnity : UnityEngine.MonoBehaviour, ICoroutineManager
    {
        private void OnEnable()
        {
            CoroutineManager.Init(this);
        }

        public void StartCoroutine(System.Collections.IEnumerator coroutine)
        {
            // Without base, this call would bind to this method and recurse.
            base.StartCoroutine(coroutine);
        }
    }
}
