using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class LoginController : MonoBehaviour {

	/// <summary>
	/// The user saved on this device, with ID -1 and nulls when there is none.
	/// </summary>
	public UserInfo LoadUserPrefs(){
		UserInfo.LoginMode? mode = null;
		if(PlayerPrefs.HasKey("LoginMode")){
			mode = (UserInfo.LoginMode)Enum.Parse(typeof(UserInfo.LoginMode), PlayerPrefs.GetString("LoginMode", null));
		}
		return new UserInfo(PlayerPrefs.GetInt("UserIDV1", -1), PlayerPrefs.GetString("UserNameV1", null), mode, PlayerPrefs.GetString("Alias", null), false);
	}

	public IEnumerator DoHealthCheck(Action<bool> callback){
		BackendService.ErrorType error;
		BackendService.Request("health", null, out error);
		Debug.Log("Health check: " + (error == BackendService.ErrorType.None ? "online" : "offline"));
		callback(error == BackendService.ErrorType.None);
		yield break;
	}

	/// <summary>
	/// Sets ApplicationModel.UserInfo and ends in exactly one outcome: a saved manual user is verified on the
	/// server; a saved social user needs the Google Play sign-in and the server; a new user is registered with
	/// the signed-in player. The sign-in is skipped when the saved settings say the user signed out.
	/// </summary>
	public IEnumerator DoLogin(Action socialRegisterFailed, Action socialRegisterSuccess, Action socialLoginFailed, Action socialLoginSuccess, Action manualLoginFailed, Action manualLoginSuccess, Action friendsLoaded){
		UserInfo user = LoadUserPrefs();
		ApplicationModel.UserInfo = user;
		yield return StartCoroutine(DoHealthCheck((bool online) => user.IsOnline = online));

		bool isNewUser = UserService.Instance.IsNewUser();
		if(!isNewUser && user.Mode == UserInfo.LoginMode.Manual){
			bool known = IsKnownOnServer(user);
			Debug.Log("Login: manual user " + (known ? "verified" : "not verified"));
			(known ? manualLoginSuccess : manualLoginFailed)();
			yield break;
		}

		bool? signedIn = false;
		if(ApplicationModel.Settings.GooglePlay){
			signedIn = null;
			Social.localUser.Authenticate((bool success) => signedIn = success);
		}
		while(signedIn == null){
			yield return null;
		}

		if(isNewUser){
			bool registered = signedIn.Value && SaveSocialUser();
			Debug.Log("Login: social registration " + (registered ? "done" : "failed"));
			(registered ? socialRegisterSuccess : socialRegisterFailed)();
		}
		else{
			bool known = signedIn.Value && IsKnownOnServer(user);
			Debug.Log("Login: social user " + (known ? "verified" : "not verified"));
			(known ? socialLoginSuccess : socialLoginFailed)();
		}
		if(signedIn.Value){
			Social.localUser.LoadFriends((bool success) => friendsLoaded());
		}
	}

	private bool IsKnownOnServer(UserInfo user){
		return user.IsOnline && UserService.Instance.GetUserID(user.UserName, user.Mode) == user.UserID;
	}

	/// <summary>
	/// Shows the achievements; signs in first when needed and then switches this device to that player.
	/// </summary>
	public void HandleShowAchievements(Action switchSuccess, Action switchFailed, Action friendsLoaded){
		if(Social.localUser.authenticated){
			Social.ShowAchievementsUI();
			return;
		}
		Social.localUser.Authenticate((bool success) => {
			if(success && SaveSocialUser()){
				switchSuccess();
				Social.ShowAchievementsUI();
				Social.localUser.LoadFriends((bool loaded) => friendsLoaded());
			}
			else{
				switchFailed();
			}
		});
	}

	/// <summary>
	/// Finds or registers the signed-in player on the server and saves it as this device's user.
	/// </summary>
	private bool SaveSocialUser(){
		ILocalUser player = Social.localUser;
		int userID = UserService.Instance.GetUserID(player.id, UserInfo.LoginMode.Social);
		if(userID == -1){
			UserService.Instance.SaveUserInfo(player.id, UserInfo.LoginMode.Social, player.userName, delegate(int id, BackendService.ErrorType error) {
				userID = id;
			});
		}
		if(userID == -1){
			return false;
		}
		PlayerPrefs.SetInt("UserIDV1", userID);
		PlayerPrefs.SetString("UserNameV1", player.id);
		PlayerPrefs.SetString("LoginMode", UserInfo.LoginMode.Social.ToString());
		PlayerPrefs.SetString("Alias", player.userName);
		ApplicationModel.UserInfo = new UserInfo(userID, player.id, UserInfo.LoginMode.Social, player.userName, true);
		return true;
	}
}
