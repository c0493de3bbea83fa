/*
 * Contracts for a game network client and its typed APIs. The client is initialized, reports
 * finish and error through callbacks, and hands out APIs by type. Each API runs one typed
 * parameter through Execute and returns an AsyncResult.
 */
namespace Lorvelin.Net
{
    public interface INetGameAPIClient
    {
        NetCallback onFinish { get; set; }

        NetCallback onError { get; set; }
		

        bool initialized { get; }

        void Initialize();
        
        T GetAPI<T>() where T:INetGameAPI;
     }

    public interface INetGameAPI<ParameterType, ResultType, ErrorType> : INetAPI, INetGameAPI
        where ParameterType : NetParameter
        where ResultType : NetResult
        where ErrorType : NetError
    {
        NetResultCallback<ResultType> onResult { get; set; }

        /// <summary>
        /// This error callback is typed by ErrorType, unlike the client's parameterless onError.
        /// </summary>
        NetworkErrorCallback<ErrorType> onError { get; set; }
		
        AsyncResult<ParameterType, ResultType, ErrorType> Execute(ParameterType param);
    }

    public static class NetAPISettings
    {
        /// <summary>
        /// Namespace-qualified class name of a client implementation, kept as a plain string
        /// constant.
        /// </summary>
        public const string NET_GAME_API_CLIENT_CLASS = "Lorvelin.Net.PlayFabImpl.Game.GameAPIClientImpl";
    }
}
