/*
 * Lets code start a coroutine through an interface; no handle is returned.
 */
namespace RentaBex.Common.Plugin.Manager.Coroutine
{
    public interface ICoroutineManager
    {
        void StartCoroutine(System.Collections.IEnumerator coroutine);
    }
}
