using UnityEngine;

/// <summary>
/// Keeps the user whose achievements the game reports.
/// </summary>
public static class AchievementsService {
	public static UserInfo UserInfo { get; private set; }

	public static void Init(UserInfo userInfo){
		UserInfo = userInfo;
		Debug.Log("Achievements for user " + userInfo.UserID);
	}
}
