/*
 * Checks how the menu logs in at start and on reopening: a saved manual user the server knows or
 * not, no server, a new Play Games player registered and saved, and a sign-in started by the
 * achievements button. Whether the high score and daily game buttons are interactable shows the
 * outcome.
 */
using System.Text.RegularExpressions;
using GooglePlayGames;
using UnityEngine;
using Xunit;

public class LoginTests : MenuTest {
	[Fact]
	public void SavedManualUserKnownToTheServerLogsIn(){
		StartServer(Users);
		SaveUser(1, "anna", "Manual");
		Start();
		Assert.True(ApplicationModel.UserInfo.IsOnline);
		Assert.True(menu.highScoreBtn.interactable);
		Assert.True(menu.startDailyGameBtn.interactable);
	}

	[Fact]
	public void SavedManualUserUnknownToTheServerHasNoHighScores(){
		StartServer(Users);
		SaveUser(9, "ghost", "Manual");
		Start();
		// An id the server doesn't know still allows the daily game but not high scores.
		Assert.False(menu.highScoreBtn.interactable);
		Assert.True(menu.startDailyGameBtn.interactable);
	}

	[Fact]
	public void ServerDownLeavesDailyAndHighScoreOff(){
		Start();
		Assert.False(ApplicationModel.UserInfo.IsOnline);
		Assert.False(menu.highScoreBtn.interactable);
		Assert.False(menu.startDailyGameBtn.interactable);
	}

	[Fact]
	public void NewUserWithGooglePlayIsRegisteredAndSaved(){
		StartServer(Users);
		PlayGamesPlatform.StandInPlayer = "g7:Gina";
		Start();
		Assert.Equal(4, UserService.Instance.GetUserID("g7", UserInfo.LoginMode.Social));
		Assert.Equal(4, ApplicationModel.UserInfo.UserID);
		Assert.Equal(4, PlayerPrefs.GetInt("UserIDV1", -1));
		Assert.Equal("Social", PlayerPrefs.GetString("LoginMode", null));
		Assert.True(menu.highScoreBtn.interactable);
	}

	[Fact]
	public void ReopenChecksHealthAndLogsInAgainOnlyWhenOffline(){
		StartServer(Users);
		SaveUser(1, "anna", "Manual");
		Start();
		Do("menu");
		// Reopening while the server is up adds no second login line; after the server stops it
		// does, and the user is left offline.
		Assert.Single(Regex.Matches(log.ToString(), "Login: "));
		Assert.True(menu.startDailyGameBtn.interactable);

		server.Stop();
		Do("menu");
		Assert.Equal(2, Regex.Matches(log.ToString(), "Login: ").Count);
		Assert.False(ApplicationModel.UserInfo.IsOnline);
		Assert.False(menu.highScoreBtn.interactable);
	}

	[Fact]
	public void AchievementsSignInAndSwitchToThePlayer(){
		Start();
		Do("OnShowAchievementsClicked");
		Assert.Contains("sign-in refused", log.ToString());
		Assert.False(menu.highScoreBtn.interactable);

		StartServer(Users);
		PlayGamesPlatform.StandInPlayer = "g1:Alice";
		Do("OnShowAchievementsClicked");
		Assert.Contains("PlayGames: achievements shown", log.ToString());
		Assert.Equal(2, ApplicationModel.UserInfo.UserID);
		Assert.Equal(2, PlayerPrefs.GetInt("UserIDV1", -1));
		Assert.True(menu.highScoreBtn.interactable);
	}
}
