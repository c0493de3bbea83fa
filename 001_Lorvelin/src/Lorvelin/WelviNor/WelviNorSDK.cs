/*
 * Keeps the signed-in WelviNor user and connects the login and sign-up panels to the API calls.
 * Login and SignUp only attach handlers and show a panel; the network work runs when the player
 * presses the panel's button. Save stores the user id, the name and the current refresh token as
 * three newline-joined parts, which Initialize splits back apart; Logout clears them. GetFriends
 * maps friends to game account ids.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Lorvelin.Net;
using Lorvelin.Net.Channel;
using Lorvelin.WelviNor.UI;

namespace Lorvelin.WelviNor
{
	/// <summary>
	/// Drives WelviNorAPI and the WelviNorUI panels: log in, sign up and its confirmation. The signed-in
	/// user and its refresh token are kept in PlayerPrefs, so the next start finds them.
	/// </summary>
	public class WelviNorSDK : MonoSingleton<WelviNorSDK>
	{
		private const string PREFS_KEY = "WelviNorUser";

		public User user { get; private set; }

		public bool isLogedIn { get { return user != null; } }

		public void Initialize()
		{
			string[] saved = PlayerPrefs.GetString(PREFS_KEY).Split('\n');
			// Fewer than three parts means nothing usable is stored; for example, the empty value
			// that Logout writes splits into a single part.
			if (saved.Length < 3)
				return;
			user = new User { userid = saved[0], username = saved[1] };
			// The user is set before the refresh completes; a successful refresh calls Save,
			// storing whatever refresh token WelviNorAPI then holds.
			WelviNorAPI.LoginWithRefreshToken(saved[2], t => Save(), e => Debug.Log(e));
		}

		public void Login(Action<User> successHandle, Action cancelHandle, Action<string> errorHandle)
		{
			WelviNorUI ui = WelviNorUI.Find();
			WelviNorLoginUI panel = ui.uiLogin;
			panel.onClickClose = p => { if (cancelHandle != null) cancelHandle(); };
			panel.onClickLogin = (p, username, password, unused) =>
			{
				// Shared failure path for both the login and the detail request: ends the loading
				// state, shows the message on the panel and forwards it.
				Action<string> fail = e => { p.loading = false; p.status = e; if (errorHandle != null) errorHandle(e); };
				p.loading = true;
				// The user detail is fetched only after login succeeds, and the panel object is
				// destroyed only after the user has been saved.
				WelviNorAPI.Login(username, password, t => WelviNorAPI.GetUserDetail(detail =>
				{
					user = new User { userid = detail["user_id"].ToString(), username = detail["login_name"].ToString() };
					Save();
					p.loading = false;
					Destroy(ui.gameObject);
					if (successHandle != null) successHandle(user);
				}, fail), fail);
			};
			panel.Show();
		}

		public void SignUp(Action<User> successHandle, Action cancelHandle, Action<string> errorHandle)
		{
			WelviNorUI ui = WelviNorUI.Find();
			ui.uiSignUp.onClickSignUp = (p, email, username, password) =>
			{
				Action<string> fail = e => { p.loading = false; p.status = e; if (errorHandle != null) errorHandle(e); };
				p.loading = true;
				// Sign-up first needs a connect token. On success this panel hides, the login
				// panel gets the name, and the confirmation panel shows; nothing is logged in or
				// saved.
				WelviNorAPI.Connect(t => WelviNorAPI.SignUpWithAccessTokenN(new SignUpParameter { email = email, login_name = username, password = password }, r =>
				{
					p.loading = false;
					p.Hide();
					ui.uiLogin.username = username;
					ui.uiSignUpConfirm.Show();
					if (successHandle != null) successHandle(r.user);
				}, e => fail(e.message)), fail);
			};
			ui.uiSignUp.Show();
		}

		public void Logout()
		{
			user = null;
			PlayerPrefs.SetString(PREFS_KEY, string.Empty);
		}

		public void GetFriends(Action<List<Friend>> successHandle, Action<NetError> errorHandle)
		{
			// Buddies are matched to their PlayFab ids through the "zenmerix" generic id; one without a game account is left out.
			WelviNorAPI.GetFriendList(users =>
			{
				var param = new GetUserIdsWithGenericIdsParameter { serviceName = "zenmerix", genericIds = users.ConvertAll(u => WelviNorUtils.GetCustomId(u.userid)) };
				// Each returned pair's Key is matched back to the friend with that custom id, and
				// its Value becomes the Friend's internalId.
				NetworkManager.instance.SendMessage<IGetUserIdsWithGenericIdsAPI, GetUserIdsWithGenericIdsParameter, GetUserIdsWithGenericIdsResult>(param, r => successHandle(r.ids.ConvertAll(id =>
				{
					User u = users.Find(x => WelviNorUtils.GetCustomId(x.userid) == id.Key);
					return new Friend { userid = u.userid, name = u.username, internalId = id.Value };
				})), e => errorHandle(e));
			}, e => errorHandle(new NetError("GetFriends", e)));
		}

		private void Save()
		{
			// The join order must match Initialize's indexes: 0 is id, 1 is name, 2 is refresh
			// token.
			PlayerPrefs.SetString(PREFS_KEY, string.Join("\n", user.userid, user.username, WelviNorAPI.refreshToken));
			PlayerPrefs.Save();
		}
	}
}
