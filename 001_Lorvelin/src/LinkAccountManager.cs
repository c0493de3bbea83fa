/*
 * Runs both account-link flows as coroutines on this singleton. The Facebook path asks for a
 * token, sends it once, and records the Facebook id only on success. The WelviNor path first asks
 * the server which account already owns the player's custom id. A different owner hands the choice
 * to LoginSelectBox; otherwise the custom id is linked and added as a generic id, and only after
 * both succeed is the partner link made and the WelviNor id recorded.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Facebook.Unity;
using Lorvelin.Net;
using Lorvelin.WelviNor;

/// <summary>
/// Links the player's account to Facebook or WelviNor. When the WelviNor account already belongs to
/// another player, LoginSelectBox lets the player keep this device's profile or take the cloud one.
/// </summary>
public class LinkAccountManager : MonoSingleton<LinkAccountManager>
{
	public void LinkFacebookAccount()
	{
		FB.LogInWithReadPermissions(new List<string> { "public_profile", "user_friends" }, r =>
		{
			// A login with no access token ends here and nothing is linked.
			if (r.AccessToken != null)
				StartCoroutine(RunLinkFacebookProcess(r.AccessToken));
		});
	}

	public void LinkWelviNorAccount()
	{
		MonoSingleton<WelviNorSDK>.instance.Login(user => StartCoroutine(RunLinkWelviNorProcess(user)), null, null);
	}

	private IEnumerator RunLinkFacebookProcess(AccessToken token)
	{
		var param = new LinkFacebookAccountParameter { facebookToken = token.TokenString };
		var link = NetworkManager.instance.SendMessage<ILinkFacebookAccountAPI, LinkFacebookAccountParameter, LinkFacebookAccountResult>(param);
		yield return StartCoroutine(link);
		// A server error ends the Facebook session; only a successful link stores the token's user
		// id.
		if (link.hasError)
			FB.LogOut();
		else
			LinkedAccountInfo.facebookId = token.UserId;
	}

	private IEnumerator RunLinkWelviNorProcess(Lorvelin.WelviNor.User user)
	{
		string customId = WelviNorUtils.GetCustomId(user.userid);
		var idsParam = new GetUserIdsWithGenericIdsParameter { serviceName = "zenmerix", genericIds = new List<string> { customId } };
		var ids = NetworkManager.instance.SendMessage<IGetUserIdsWithGenericIdsAPI, GetUserIdsWithGenericIdsParameter, GetUserIdsWithGenericIdsResult>(idsParam);
		yield return StartCoroutine(ids);
		if (ids.hasError)
			yield break;

		// The first returned id, if any, is the account that already holds this custom id; an
		// empty list means no account holds it.
		string owner = ids.result.ids.Count > 0 ? ids.result.ids[0].Value : null;
		if (owner != null && owner != UserProfile.current.account.id)
		{
			// Cloud: the login scene's cascade signs in the WelviNor user's account. Local: this device's profile stays, unlinked.
			LoginSelectBox.RunLinkToWelviNorAccountWithProgress = () => Application.LoadLevel("LoginScene");
			LoginSelectBox.RunLinkToWelviNorAccountToCurrentDevice = () => MonoSingleton<WelviNorSDK>.instance.Logout();
			// Closing the box takes the same path as choosing this device, so the WelviNor login
			// is undone either way.
			LoginSelectBox.CloseButtonCall = LoginSelectBox.RunLinkToWelviNorAccountToCurrentDevice;
			LoginSelectBox.Find();
			yield break;
		}

		var link = NetworkManager.instance.SendMessage<ILinkCustomIdAPI, LinkCustomIdParameter, LinkCustomIdResult>(new LinkCustomIdParameter { customId = customId });
		yield return StartCoroutine(link);
		var add = NetworkManager.instance.SendMessage<IAddGenericIdAPI, AddGenericIdParameter, AddGenericIdResult>(new AddGenericIdParameter { serviceName = "zenmerix", genericId = customId });
		yield return StartCoroutine(add);
		// Both requests are sent before either result is checked; an error in either one stops the
		// flow before the partner link.
		if (link.hasError || add.hasError)
			yield break;
		WelviNorAPI.LinkPartnerUserId("19", UserProfile.current.account.id, () => LinkedAccountInfo.welvinorId = user.userid, e => Debug.Log(e));
	}
}
