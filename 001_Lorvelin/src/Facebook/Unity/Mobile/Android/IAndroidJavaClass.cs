/*
 * Internal abstraction over static calls on a Java class, either returning a typed value or
 * passing variadic arguments.
 */
namespace Facebook.Unity.Mobile.Android
{
    internal interface IAndroidJavaClass
    {
        T CallStatic<T>(string methodName);

        void CallStatic(string methodName, params object[] args);
    }
}
