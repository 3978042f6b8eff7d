using UnityEngine;
using Xunit;

public class RunTests : MenuTest {
	[Fact]
	public void NormalRunKeepsDevInputAndRequestsLevelOne(){
		Start();
		// Dev input set before starting has to survive into ApplicationModel.DevInput, with the
		// room kept as text.
		Do("set room 3");
		Do("set isTestBoss true");
		Do("StartGameNormal");
		Assert.Equal("3", ApplicationModel.DevInput.Room);
		Assert.True(ApplicationModel.DevInput.IsTestBoss);
		Assert.Equal(GameMode.Normal, ApplicationModel.CurrentGameMode);
		Assert.Same(ApplicationModel.UserInfo, AchievementsService.UserInfo);
		Assert.True(menu.levelLoadingContainer.activeSelf);
		Assert.DoesNotContain("loading_message", menu.loadingDisclaimer.text);
		Assert.Equal(1, Application.loadedLevel);
	}

	[Fact]
	public void DailyRunNeedsTodaysSeed(){
		StartServer(Users);
		SaveUser(1, "anna", "Manual");
		Start();
		Do("StartGameDaily");
		Assert.Equal(GameMode.DailyRun, ApplicationModel.CurrentGameMode);
		Assert.NotNull(ApplicationModel.Seed);
		Assert.Equal(1, Application.loadedLevel);

		server.Stop();
		// Reset here so the check below can show that the failed daily start loads no level.
		Application.loadedLevel = 0;
		Do("StartGameDaily");
		Assert.Null(ApplicationModel.Seed);
		Assert.False(menu.levelLoadingContainer.activeSelf);
		Assert.Contains("No connection to the server.", Screen());
		Assert.Equal(0, Application.loadedLevel);
	}

	[Fact]
	public void NameFormRegistersAGoodFreeName(){
		StartServer(Users);
		Start();
		Do("StartGameDaily");
		Assert.True(menu.nameChangeContainer.activeSelf);
		Do("set nameInput !!!");
		Do("OnCreateManualUserBtnClicked");
		Assert.Contains("Use letters or digits in your name.", Screen());
		// Each error dialog has to be closed with ok before the form takes new input.
		Do("ok");
		Do("set nameInput anna");
		Do("OnCreateManualUserBtnClicked");
		Assert.Contains("This name is taken.", Screen());
		Do("ok");
		Do("set nameInput ben");
		Do("OnCreateManualUserBtnClicked");
		Assert.False(menu.nameChangeContainer.activeSelf);
		// Users already holds IDs 1 to 3, and the test expects the new name to get 4.
		Assert.Equal(4, PlayerPrefs.GetInt("UserIDV1", -1));
		Assert.Equal("ben", PlayerPrefs.GetString("UserNameV1", null));
		Assert.Equal(GameMode.DailyRun, ApplicationModel.CurrentGameMode);
		Assert.Equal(1, Application.loadedLevel);
	}

	[Fact]
	public void NameFormOfflineThenCancelled(){
		StartServer(Users);
		Start();
		// The server stops after Start, so the registration below finds no connection.
		server.Stop();
		Do("StartGameDaily");
		Do("set nameInput zed");
		Do("OnCreateManualUserBtnClicked");
		Assert.Contains("No connection to the server.", Screen());
		Do("ok");
		Do("OnCreateManualUserCancelBtnClicked");
		// Cancelling leaves the device with no user, ID -1, and no level loaded.
		Assert.Equal(-1, ApplicationModel.UserInfo.UserID);
		Assert.True(UserService.Instance.IsNewUser());
		Assert.Equal(0, Application.loadedLevel);
	}
}
