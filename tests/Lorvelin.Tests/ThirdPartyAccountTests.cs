using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Lorvelin.Net;
using Xunit;

namespace Lorvelin.WelviNor
{
    // Resolves the parameter and result names as WelviNorAPI does.
    public class ThirdPartyAccountTests
    {
        static T Await<T>(Action<Action<T>> call) where T : class
        {
            T answer = null;
            call(r => answer = r);
            for (int i = 0; i < 10 && answer == null; i++) Headless.Step();
            return answer;
        }

        [Fact]
        public void LoginNGetsItsTokenFromTheAccountServerAfterSignUp_AndAWrongPasswordIsRefused()
        {
            Lorvelin.Tests.TestEngine.Reset();
            string name = "player" + Guid.NewGuid().ToString("N").Substring(0, 8);
            var connected = Await<object>(done => WelviNorAPI.ConnectN(new ConnectParameter(), r => done(r), e => done(e)));
            Assert.IsType<ConnectResult>(connected);
            var signedUp = Await<object>(done => WelviNorAPI.SignUpWithAccessTokenN(
                new SignUpParameter { email = name + "@mail.example", login_name = name, password = "secret1" }, r => done(r), e => done(e)));
            Assert.Equal(name, Assert.IsType<SignUpResult>(signedUp).user.username);

            var login = Await<object>(done => WelviNorAPI.LoginN(new LoginParameter { username = name, password = "secret1" }, r => done(r), e => done(e)));
            var result = Assert.IsType<LoginResult>(login);
            Assert.False(string.IsNullOrEmpty(result.accessToken));
            Assert.False(string.IsNullOrEmpty(result.refreshToken));

            var refused = Await<object>(done => WelviNorAPI.LoginN(new LoginParameter { username = name, password = "wrong" }, r => done(r), e => done(e)));
            Assert.Equal(400, Assert.IsType<Lorvelin.Net.NetError>(refused).status);
        }
    }
}
