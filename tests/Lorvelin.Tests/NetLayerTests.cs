/*
 * Sends requests through NetworkManager.SendMessage, naming the API interface as a type argument,
 * and steps engine frames until the AsyncResult finishes. The constructor gives each test a fresh
 * engine, server file and NetAPI registry. Send records whatever the error callback receives in
 * `seen`. The last test finds API interfaces by reflection and checks that GetAPI gives an
 * instance of each.
 */
using System;
using System.IO;
using System.Linq;
using Lorvelin.Net;
using PlayFab.Internal;
using UnityEngine;
using Xunit;

namespace Lorvelin.Tests
{
    // The game's request chain: NetworkManager.SendMessage -> NetAPI.GetAPI -> Impl -> PlayFab stand-in, over frames.
    public class NetLayerTests
    {
        /// <summary>
        /// Holds the NetError given to the error callback, and stays null when no error occurs.
        /// </summary>
        NetError seen;

        public NetLayerTests()
        {
            TestEngine.Reset();
            TitleServer.Reset(Path.Combine(Path.GetTempPath(), "net-test-" + Environment.ProcessId + ".json"));
            NetAPI.Initialize();
        }

        AsyncResult<P, R, NetError> Send<A, P, R>(P param) where A : INetGameAPI<P, R, NetError> where P : NetParameter where R : NetResult
        {
            // The error callback stores the error in `seen`; the test then compares it with the
            // result's own error.
            var async = NetworkManager.instance.SendMessage<A, P, R>(param, null, e => seen = e, false);
            for (int i = 0; i < 300 && !async.finished; i++) Headless.Step();
            Assert.True(async.finished);
            return async;
        }

        AsyncResult<LoginWithDeviceIdParameter, LoginResult, NetError> Login(bool create)
        {
            // A fresh Guid gives each call a device the server has never seen.
            var param = new LoginWithDeviceIdParameter { deviceId = "net-" + Guid.NewGuid().ToString("N"), deviceModel = "test", os = "test", createAccount = create };
            return Send<ILoginWithDeviceIdAPI, LoginWithDeviceIdParameter, LoginResult>(param);
        }

        [Fact]
        public void LoginOfAnUnknownDeviceWithoutCreateReachesTheErrorCallbackAsAccountNotFound()
        {
            var async = Login(false);
            // The callback received the same error object the AsyncResult holds.
            Assert.Same(seen, async.error);
            Assert.Equal(ErrorCode.AccountNotFound, async.error.code);
        }

        [Fact]
        public void CombinedInfoGivesTheGemsFromHCAndTheGoldFromSC()
        {
            Login(true);
            var info = Send<IGetUserCombinedInfoAPI, GetUserCombinedInfoParameter, GetUserCombinedInfoResult>(new GetUserCombinedInfoParameter());
            Assert.Equal(new[] { TitleServer.Balance(TitleServer.Me, "HC"), TitleServer.Balance(TitleServer.Me, "SC") }, new[] { info.result.gem, info.result.gold });
        }

        [Fact]
        public void GetApiGivesAnInstanceOfEveryApiInterface()
        {
            // Collects the Lorvelin.Net interfaces that extend a closed INetGameAPI<,,>.
            var apis = typeof(INetGameAPI).Assembly.GetTypes()
                .Where(t => t.IsInterface && t.Namespace == "Lorvelin.Net" && t.GetInterfaces().Any(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(INetGameAPI<,,>)))
                .ToList();
            // The count of 75 fixes the set, so adding or removing an API interface fails this
            // test until the number changes.
            Assert.Equal(75, apis.Count);
            // GetAPI is static and generic, so it is closed over each interface and invoked with a
            // null target.
            var getApi = typeof(NetAPI).GetMethod("GetAPI");
            foreach (var api in apis)
                Assert.IsAssignableFrom(api, getApi.MakeGenericMethod(api).Invoke(null, null));
        }
    }
}
