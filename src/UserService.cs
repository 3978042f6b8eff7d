using System;
using Newtonsoft.Json.Linq;
using UnityEngine;

public class UserService {
	public static readonly UserService Instance = new UserService();

	// No user is saved on this device.
	public bool IsNewUser(){
		return !PlayerPrefs.HasKey("UserIDV1");
	}

	public void SaveUserInfo(string userName, UserInfo.LoginMode mode, string alias, Action<int, BackendService.ErrorType> callback){
		BackendService.ErrorType error;
		JToken user = BackendService.Request("users", new { UserName = userName, Mode = mode.ToString(), Alias = alias }, out error);
		callback(user == null ? -1 : (int)user["UserID"], error);
	}

	/// <summary>
	/// The server's ID of that user, -1 when the server doesn't know it or can't be reached.
	/// </summary>
	public int GetUserID(string userName, UserInfo.LoginMode? mode){
		BackendService.ErrorType error;
		JToken user = BackendService.Request("users?userName=" + Uri.EscapeDataString(userName ?? "") + "&mode=" + mode, null, out error);
		return user == null || user.Type == JTokenType.Null ? -1 : (int)user["UserID"];
	}

	/// <summary>
	/// Today's seed, null when the server can't be reached.
	/// </summary>
	public string GetDailySeed(string userName, string mode){
		BackendService.ErrorType error;
		JToken seed = BackendService.Request("seed?userName=" + Uri.EscapeDataString(userName ?? "") + "&mode=" + mode, null, out error);
		string result = seed == null ? null : (string)seed["Seed"];
		Debug.Log("Daily seed: " + result);
		return result;
	}
}
