/*
 * Checks the high score screen against 25 served scores: global pages of twenty rows with a second
 * page loaded on scrolling, the user's best highlighted, a daily list, local scores from
 * PlayerPrefs, a friends filter after a Play Games sign-in and an empty table once the server
 * stops.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class HighScoreTests : MenuTest {
	// 25 scores of 10 to 250 points over users 1 to 3; every fifth one is today's.
	private static readonly string Scores = "'scores': [" + string.Join(",", Enumerable.Range(1, 25).Select(i => "{'UserID': " + (i % 3 + 1)
		+ ", 'Points': " + i * 10 + ", 'Date': '" + (i % 5 == 0 ? DateTime.UtcNow.ToString("yyyy-MM-dd") : "2020-01-01") + "'}")) + "]";

	private List<HighScoreRow> Rows(){
		Transform table = menu.highScoreTableContainer.transform;
		return Enumerable.Range(0, table.childCount).Select(i => table.GetChild(i).GetComponent<HighScoreRow>()).ToList();
	}

	[Fact]
	public void GlobalPagesOfTwentyWithTheUsersBestHighlighted(){
		StartServer(Users + "," + Scores);
		SaveUser(1, "anna", "Manual");
		Start();
		Do("HighScoreBtnClicked");
		Assert.Equal(20, Rows().Count);
		// Scores rank highest first, so 250 (i = 25) is rank 1 and user 1's best, 240 (i = 24, 24
		// % 3 + 1 = 1), is rank 2, the only highlighted row.
		Assert.Equal(new[]{ "1", "250" }, new[]{ Rows()[0].rankTxt.text, Rows()[0].pointsTxt.text });
		Assert.Equal(new[]{ "2" }, Rows().Where(r => r.highlight.activeSelf).Select(r => r.rankTxt.text));
		Assert.False(menu.highScoreActivity.activeSelf);

		// Scrolling near the bottom adds the last five rows; row 21 holds 250 - 20 × 10 = 50
		// points, and scrolling again a second later must add no more rows.
		Do("set highScoreScrollRect 0.1");
		Assert.Equal(25, Rows().Count);
		Assert.Equal(new[]{ "21", "50" }, new[]{ Rows()[20].rankTxt.text, Rows()[20].pointsTxt.text });
		Do("wait 1");
		Do("set highScoreScrollRect 0.1");
		Assert.Equal(25, Rows().Count);

		// Today's scores are i = 5, 10, 15, 20 and 25, so the daily list runs from 250 down to 50.
		Do("LoadDailyHighScore");
		Assert.Equal(new[]{ "250", "200", "150", "100", "50" }, Rows().Select(r => r.pointsTxt.text));
	}

	[Fact]
	public void LocalScoresHighestFirst(){
		SaveUser(1, "anna", "Manual");
		PlayerPrefs.SetString("LocalHighScores", "5,70,30");
		Start();
		Do("HighScoreBtnClicked");
		Do("LoadLocalHighScore");
		Assert.Equal(new[]{ "70", "30", "5" }, Rows().Select(r => r.pointsTxt.text));
		Assert.Equal("anna", Rows()[0].aliasTxt.text);
	}

	[Fact]
	public void FriendsShowOnlyThemAndTheUserUntilAllIsChosen(){
		StartServer(Users + "," + Scores);
		GooglePlayGames.PlayGamesPlatform.StandInPlayer = "g1:Alice;g2:Bob";
		Start();
		Do("HighScoreBtnClicked");
		Assert.True(menu.friendsOptions.activeSelf);
		Assert.Equal("FRIENDS", menu.friendsOptionsTxt.text);
		Assert.DoesNotContain("ANNA", Rows().Select(r => r.aliasTxt.text));
		Assert.Contains("BOB", Rows().Select(r => r.aliasTxt.text));

		Do("NextFriendOptionClicked");
		Assert.Equal("ALL", menu.friendsOptionsTxt.text);
		Assert.Contains("ANNA", Rows().Select(r => r.aliasTxt.text));
	}

	[Fact]
	public void ServerDownShowsNoRows(){
		StartServer(Users + "," + Scores);
		SaveUser(1, "anna", "Manual");
		Start();
		server.Stop();
		Do("HighScoreBtnClicked");
		Assert.Empty(Rows());
		Assert.False(menu.highScoreActivity.activeSelf);
	}
}
