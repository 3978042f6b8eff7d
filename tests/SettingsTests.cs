/*
 * Checks that choices made in the settings panel come back on a second Start on the same device,
 * that quitting saves them only while the panel is open, that Google Play sign-in follows the
 * toggle, and on which openings the rate prompt shows.
 */
using GooglePlayGames;
using UnityEngine;
using Xunit;

public class SettingsTests : MenuTest {
	[Fact]
	public void SavedOnLeavingAndRestoredAtTheNextStart(){
		Start();
		Do("ShowSettingsContainer");
		Do("set musicVolumeSlider -30");
		Do("set sfxVolumeSlider -10");
		float volume;
		menu.musicMixerGroup.audioMixer.GetFloat("MusicVolume", out volume);
		// The music slider at -30 puts -80 on its mixer, while the sfx slider's -10 reaches its
		// mixer unchanged, as checked after the restart.
		Assert.Equal(-80f, volume);
		Do("set relativeToggle true");
		Do("set directToggle false");
		Do("set vibrateOnToggle false");
		Do("set vibrateOffToggle true");
		Do("OnNextLanguageClicked");
		Assert.Equal("EINSTELLUNGEN", menu.settingsHeaderTxt.text);
		Do("HideSettingsContainer");

		// This second Start keeps the data path and PlayerPrefs of the first, so it acts as a
		// restart of the same app.
		Start();
		Assert.Equal("SPIELEN", menu.startGameBtnTxt.text);
		menu.musicMixerGroup.audioMixer.GetFloat("MusicVolume", out volume);
		Assert.Equal(-80f, volume);
		menu.sfxMixerGroup.audioMixer.GetFloat("SfxVolume", out volume);
		Assert.Equal(-10f, volume);
		Do("ShowSettingsContainer");
		Assert.True(menu.relativeToggle.isOn);
		Assert.True(menu.vibrateOffToggle.isOn);
		Assert.Equal("DEUTSCH", menu.languageTxt.text);
	}

	[Fact]
	public void QuitSavesOnlyWhileTheSettingsAreOpen(){
		Start();
		Do("set sfxVolumeSlider -5");
		// With the panel closed, quitting writes no SfxVolume key.
		Do("quit");
		Assert.False(PlayerPrefs.HasKey("SfxVolume"));
		Do("ShowSettingsContainer");
		Do("set sfxVolumeSlider -5");
		Do("quit");
		Assert.Equal(-5f, PlayerPrefs.GetFloat("SfxVolume", 0f));
	}

	[Fact]
	public void GooglePlaySignOutIsKeptAndSignInWorks(){
		PlayGamesPlatform.StandInPlayer = "g1:Alice";
		Start();
		Do("ShowSettingsContainer");
		Assert.Equal("Sign out of Google Play", menu.settingsGooglePlaySignInOutTxt.text);
		Do("ToggleGooglePlaySignIn");
		Assert.False(Social.localUser.authenticated);
		Assert.Equal("Sign in to Google Play", menu.settingsGooglePlaySignInOutTxt.text);

		Start();
		// The sign-out is remembered, and the restart does not sign back in.
		Assert.False(Social.localUser.authenticated);
		Do("ShowSettingsContainer");
		Do("ToggleGooglePlaySignIn");
		Assert.True(Social.localUser.authenticated);
		Assert.True(ApplicationModel.Settings.GooglePlay);
	}

	[Fact]
	public void RatePromptOnTheDueOpeningUntilAnswered(){
		for(int i = 1; i <= 5; i++){
			Start();
			// Only the fifth opening of each round of five shows the prompt.
			Assert.Equal(i == 5, menu.rateAppOverlay.activeSelf);
		}
		// Answer 1 hides the prompt and the count starts over; answer 0 below opens the store
		// page, and the prompt stays away for the next five openings.
		Do("RateAppReaction 1");
		Assert.False(menu.rateAppOverlay.activeSelf);
		for(int i = 1; i <= 5; i++){
			Start();
			Assert.Equal(i == 5, menu.rateAppOverlay.activeSelf);
		}
		Do("RateAppReaction 0");
		Assert.Contains("Application.OpenURL(market://", log.ToString());
		for(int i = 1; i <= 5; i++){
			Start();
			Assert.False(menu.rateAppOverlay.activeSelf);
		}
	}
}
