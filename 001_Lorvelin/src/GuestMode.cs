using UnityEngine;


public class GuestMode : MonoBehaviour {

	//游客登陆
	public void GuestLogin()
	{

		// A new random id on every guest login, so guest progress is not linked across logins.
		System.Guid guid = System.Guid.NewGuid();
		string guidCode = guid.ToString(); 
		UserProfile.current = UserProfileManager.instance.deviceProfile;
	
		UserProfile.current.account.id = guidCode;	//服务器那边会生成一个guid，将此guid设置为UserProfile中的id

		// Marks the session as not signed in to an account.
		UserProfile.current.account.authenticated = false;
		// A guest plays offline: nothing it does is written into the account that logged out.
		Lorvelin.Net.NetworkManager.instance.offline = true;

		//跳到mainsene
		Application.LoadLevel ("MainScenes");
	}
}
