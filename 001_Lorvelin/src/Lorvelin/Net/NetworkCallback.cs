/*
 * Delegate shapes for network callbacks: result and error handlers in typed and untyped forms,
 * plus plain callbacks taking zero to three arguments.
 */
namespace Lorvelin.Net
{
    public delegate void NetResultCallback<ResultType>(ResultType result) where ResultType : NetResult;

    public delegate void NetworkErrorCallback<ErrorType>(ErrorType error) where ErrorType:NetError;

    public delegate void NetResultCallback(NetResult result);

    public delegate void NetworkErrorCallback(NetError error);

    public delegate void NetCallback();

    public delegate void NetCallback<T0>(T0 t0);

    public delegate void NetCallback<T0, T1>(T0 t0, T1 t1);

    public delegate void NetCallback<T0, T1, T2>(T0 t0, T1 t1, T2 t2);
}
