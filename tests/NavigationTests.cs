/*
 * Walks the menu through its panel slides and timed events, stepping the engine clock by set
 * amounts of seconds and checking which containers are active, where the panels sit and what
 * reached the log.
 */
using System;
using UnityEngine;
using Xunit;

public class NavigationTests : MenuTest {
	[Fact]
	public void StartPanelSlidesInAndEscapeSlidesBack(){
		Start();
		// Execute is called directly instead of Do, so the clock does not move and the Escape
		// below lands while the slide is still running.
		menu = MenuScene.Execute(menu, "ShowStartGameContainer");
		EngineLoop.Press(KeyCode.Escape);
		EngineLoop.Run(0.2f);
		Assert.True(menu.homeContainer.activeSelf);
		Assert.True(menu.startGameContainer.activeSelf);
		// After 0.7 s in all, home is hidden and the start panel rests at y 0, so the Escape
		// pressed mid-slide did not turn it back.
		EngineLoop.Run(0.5f);
		Assert.False(menu.homeContainer.activeSelf);
		Assert.Equal(0f, menu.startGamePanel.anchoredPosition.y);
		Assert.Equal(-480f, menu.homePanel.anchoredPosition.y);

		Do("escape");
		Assert.True(menu.homeContainer.activeSelf);
		Assert.False(menu.startGameContainer.activeSelf);
		Assert.Equal(0f, menu.homePanel.anchoredPosition.y);
	}

	[Fact]
	public void CreditsReturnToSettingsAndBackReturnsHome(){
		Start();
		Do("ShowSettingsContainer");
		Do("ShowCreditsContainer");
		// Credits replace settings on screen, so the first escape goes back to settings rather
		// than home.
		Assert.False(menu.settingsContainer.activeSelf);
		Assert.Equal(0f, menu.creditsPanel.anchoredPosition.x);

		Do("escape");
		Assert.True(menu.settingsContainer.activeSelf);
		Assert.False(menu.creditsContainer.activeSelf);
		Assert.Equal(0f, menu.settingsPanel.anchoredPosition.x);

		Do("escape");
		Assert.True(menu.homeContainer.activeSelf);
		Assert.False(menu.settingsContainer.activeSelf);
		Assert.Equal(0f, menu.homePanel.anchoredPosition.x);
	}

	[Fact]
	public void EscapeOnHomeQuits(){
		Start();
		bool quit = false;
		Action onQuit = () => quit = true;
		Application.quitting += onQuit;
		Do("escape");
		// The handler is removed before the assertion so that no handler from this test stays on
		// the static event.
		Application.quitting -= onQuit;
		Assert.True(quit);
	}

	[Fact]
	public void UnicornSpeaksAfterTwoAndAHalfSecondsForFour(){
		Start();
		// Start has already run 1 s, so the bubble is still hidden at 2.4 s, shows at 2.6 s and is
		// gone again by 6.6 s.
		EngineLoop.Run(1.4f);
		Assert.False(menu.unicornSpeechBubble.gameObject.activeSelf);
		EngineLoop.Run(0.2f);
		Assert.True(menu.unicornSpeechBubble.gameObject.activeSelf);
		Assert.DoesNotContain("unicorn.", menu.unicornSpeechBubbleTxt.text);
		Assert.NotEmpty(menu.unicornSpeechBubbleTxt.text);
		EngineLoop.Run(4f);
		Assert.False(menu.unicornSpeechBubble.gameObject.activeSelf);
	}

	[Fact]
	public void MoreGamesOpensTheCrossPromotion(){
		Start();
		Do("ShowMoreGames");
		Assert.Contains("NoodleNews: more games page opened", log.ToString());
	}
}
